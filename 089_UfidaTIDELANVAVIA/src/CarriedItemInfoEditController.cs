/*
 * Card controller for report carried-item settings, which keeps each carried item paired with a
 * per-user record. Create stores the item and then a user record that points to it, and Update
 * changes both. FindById and the Ajax Delete take a user-record id and follow it to the item. On
 * Load, SetDTO reads ID or reportsolutionId from the referring page's query string, either to open
 * an existing item or to prefill a new one for a report solution.
 */
using System;
using System.IO;

using Microsoft.Practices.EnterpriseLibrary.Data;
using AjaxPro;

using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.Schema;
using Ufida.T.EAP.LANVAVIA.FileSystemConfiguration.DTO;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Performance.UI;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.VCache;

using Ufida.T.BAP.Web.BaseInfo.Card;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.BAP.Manager;
using Ufida.T.BAP.Web.Manager;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.BAP.Web.Base;
using Ufida.T.DI.AppBase;
using Ufida.T.BAP.QueryExt;

using Ufida.T.Performance;
using Ufida.T.IDE.Interface;

namespace Ufida.T.IDE.LANVAVIA
{
    [ClientObject("Ufida.T.IDE.Client.CarriedItemInfoEditController")]
    public class CarriedItemInfoEditController : BaseInfoCardController<ICarriedItemInfo, CarriedItemInfo>
    {
        /// <summary>
        /// The three services are resolved once per controller instance when it is constructed.
        /// </summary>
        ICarriedItemInfo carriedItemService = (Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(ICarriedItemInfo))) as ICarriedItemInfo;
        IReportUserCarriedItemService userCarriedItemService = (Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IReportUserCarriedItemService))) as IReportUserCarriedItemService;
        IReportSolutionService reportSolutionService = (Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IReportSolutionService))) as IReportSolutionService;
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            this.AddJsFile(this.ControllerConfigFolder + "../Js/CarriedItemInfoEditController.js");
        }

        public override void Delete(CarriedItemInfo dto)
        {
            base.Delete(dto);
        }


        protected override void SetToolbarState()
        {
        }

        protected override void InitCulture()
        {
            // The title is set before the base culture setup runs.
            View.Title = "报表查询带入项设置";
            base.InitCulture();
        }
        protected override void SetVoucherControlState()
        {
        }

        protected override void SetVoucherState()
        {
        }

        public override void Create(CarriedItemInfo dto)
        {
            ReportUserCarriedItemDTO userdto = new ReportUserCarriedItemDTO();
            // SolutionID is copied from the incoming value before the lookup below may replace
            // dto.Ideap_reportsolution.
            userdto.SolutionID = dto.Ideap_reportsolution.ToString();


            // If a public default solution with this report name exists, its id replaces the
            // incoming one. Otherwise the incoming id is kept.
            ReportSolution reportSolution = reportSolutionService.FindByNamePublicDefault(dto.ReportName);
            dto.ID = System.Guid.NewGuid().ToString(); ;
            if (reportSolution != null)
                dto.Ideap_reportsolution = reportSolution.ID;

            // The item is created first because the user record below needs its freshly assigned
            // ID.
            carriedItemService.Create(dto);

            userdto.CarriedItemID = dto.ID;
            userdto.Display        = dto.Display;
            userdto.DisplayName    = dto.DisplayName;
            userdto.DisplayValue = dto.DisplayValue;
            // A new user record starts with the FrontRight name alignment.
            userdto.NameAlign = (int)CarriedItemAlign.FrontRight;

            userCarriedItemService.Create(userdto);

        }

        public override void Update(CarriedItemInfo dto)
        {
            carriedItemService.Update(dto);
            // When no user record refers to the item, only the item itself is updated.
            ReportUserCarriedItemDTO userdto = userCarriedItemService.FindByCarriedItemID(dto.ID.ToString());
            if (userdto != null)
            {
                userdto.CarriedItemID = dto.ID;
                userdto.Display = dto.Display;
                userdto.DisplayName = dto.DisplayName;
                userdto.DisplayValue = dto.DisplayValue;

                userCarriedItemService.Update(userdto);

            }
            
        }



        public override Ufida.T.EAP.Report.DTO.CarriedItemInfo FindById(object id)
        {
            // The id is tried first as a user-record id and then as an item id, so both kinds
            // resolve to the item.
            ReportUserCarriedItemDTO dto = userCarriedItemService.FindById(id);
            if (dto != null) return carriedItemService.FindById(dto.CarriedItemID);
            else
                return carriedItemService.FindById(id);
        }

        public override void SetDTO(Ufida.T.EAP.Report.DTO.CarriedItemInfo dto)
        {
            if (Action == "Load")
            {
                string solutionID = string.Empty;
                string id = string.Empty;
                // The parameters are read from the referring page's query string; a request
                // without a referrer has none.
                string url = Request.UrlReferrer != null ? Request.UrlReferrer.Query : string.Empty;
                // Plain text search of the query: "?ID=abc&mode=1" gives "abc". The value is not
                // URL-decoded.
                if (url.IndexOf("ID=") != -1)
                {
                    id = url.Substring(url.IndexOf("ID=") + "ID=".Length);
                    if(id.IndexOf("&")>-1)
                        id = id.Substring(0,id.IndexOf("&"));
                    Ufida.T.EAP.Report.DTO.CarriedItemInfo userdto = carriedItemService.FindById(id);
                    // If no item has that id, execution falls through to the reportsolutionId
                    // check.
                    if (userdto != null)
                    {
                        base.SetDTO(userdto);
                        return;
                    }

                }

       
                if (url.IndexOf("reportsolutionId=") != -1)

                {
                    solutionID = url.Substring(url.IndexOf("reportsolutionId=") + "reportsolutionId=".Length);
                    if (solutionID.IndexOf("&") > -1)
                        solutionID = solutionID.Substring(0, solutionID.IndexOf("&"));
                    // A found solution yields a new, unsaved DTO prefilled with the report name
                    // and solution id.
                    ReportSolution reportSolution = reportSolutionService.FindById(solutionID);
                    if (reportSolution != null)
                    {
                            Ufida.T.EAP.Report.DTO.CarriedItemInfo userdto = new CarriedItemInfo();
                            userdto.ReportName = reportSolution.Name;
                            userdto.Ideap_reportsolution = reportSolution.ID;
                            base.SetDTO(userdto);
                            return;
                    }

                }
            }
            
            // Other actions, or a Load whose referrer matches neither case, keep the DTO that was
            // passed in.
            base.SetDTO(dto);
        }


        [AjaxPro.AjaxMethod]
        public string GetColumnNameByID(string SearchItemId)
        {
            string ColumnName = string.Empty;
            ISearchItemService searchService = (Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(ISearchItemService))) as ISearchItemService;


            SearchItemAA dto = searchService.FindById(SearchItemId);
            if (dto != null)
                ColumnName = dto.ColumnName + "_____" + dto.FieldTitle;
            return ColumnName;
        }

        [AjaxPro.AjaxMethod]
        public bool CheckExists(string ReportName, string ColumnName)
        {
            return carriedItemService.CheckExists(ReportName, ColumnName );

        }


        [AjaxPro.AjaxMethod]
        public bool Delete(string Id)
        {
            // Id is a user-record id. When it isn't found the method returns false. Otherwise it
            // deletes the item first and then the user record.
            ReportUserCarriedItemDTO userdto = userCarriedItemService.FindById(Id);
            if (userdto == null)
                return false;
            carriedItemService.Delete(userdto.CarriedItemID);
            userCarriedItemService.Delete(userdto.ID);

            return true;
        }
    }
    

}
