/*
 * Server side of the search-item edit card, a card controller over SearchItemAA records. Its
 * AjaxPro methods let page script look up DTO, report and search-plan data, and change carried
 * report filter items, without a full postback. Three service fields are resolved when the
 * controller is constructed and shared by several methods, while other methods fetch a service per
 * call. InitVoucher reads the SearchName, ReportType and ID query parameters to seed the
 * searchname field and to lock or unlock card controls. FindById accepts either a search item id
 * or a plan item id.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.BAP.Web.BaseInfo.Card;
using Ufida.T.BAP.Web.MVC;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.BAP.Base;

using Ufida.T.EAP.Aop;
using Ufida.T.EAP.LANVAVIA;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.Report.Interface;
using AjaxPro;
using Ufida.T.EAP.QueryExt.Interface;

namespace Ufida.T.IDE.LANVAVIA
{
    [ClientObject("Ufida.T.IDE.Client.SearchItemEdit")]
    public class SearchItemEditController : BaseInfoCardController<ISearchItemService,SearchItemAA>
    {
        /// <summary>
        /// Resolved once per controller instance through the as operator, so each field is null
        /// when the factory returns an object of another type.
        /// </summary>
        ISearchService searchInfoService = ServiceFactory.getService(typeof(Ufida.T.EAP.QueryExt.Interface.ISearchService)) as Ufida.T.EAP.QueryExt.Interface.ISearchService;
        IVoucherFieldService voucherService = ServiceFactory.getService(typeof(IVoucherFieldService)) as IVoucherFieldService;
        ICarriedItemInfo carriedItemInfoService = ServiceFactory.getService(typeof(ICarriedItemInfo)) as ICarriedItemInfo;
        [AjaxPro.AjaxMethod]
        public string GetDtoNameByDtoPropertyId(string DtoPropertyId)
        {
            // Makes two lookups: the DTO property by its id, then the DTO object named by its
            // IdDTO, whose Name is returned. An empty id short-circuits to an empty string.
            if (string.IsNullOrEmpty(DtoPropertyId))
                return "";
            IDTOPropertyService entityService = ServiceFactory.getService<IDTOPropertyService>();
            DTOPropertyDTO dtoAttr = entityService.FindById(DtoPropertyId);
            IDTOObjService dtoService = ServiceFactory.getService<IDTOObjService>();
            DTOObjDTO dto = dtoService.FindById(dtoAttr.IdDTO);
            return dto.Name;
        }
        [AjaxPro.AjaxMethod]
        public string GetReportFieldNameDTO(string reportname)
        {
            // Returns the DTOName of the report's main relation entity, or an empty string when no
            // report name is given.
            if (string.IsNullOrEmpty(reportname))
                return "";
            IReportService reportService = ServiceFactory.getService<IReportService>() as IReportService;
            ReportRelationEntityDTO dto = reportService.GetReportMainEntity(reportname);
            return dto.DTOName;
        }

        [AjaxPro.AjaxMethod]
        public string GetSearchidBysearchname(string searchname)
        {
            if (string.IsNullOrEmpty(searchname))
                return "";
            ISearchItemService searchitemservice = ServiceFactory.getService(typeof(ISearchItemService)) as ISearchItemService;
            string searchitemid = searchitemservice.GetSearchidBySearchName(searchname);
            return searchitemid;
            
        }
        [AjaxPro.AjaxMethod]
        public string GetReportColumnName(string reportname, string dtoname)
        {
            // Returns early only when both arguments are empty. If just one is empty, the call
            // still reaches the template service.
            if (string.IsNullOrEmpty(reportname) && string.IsNullOrEmpty(dtoname))
                return "";
            IReportTemplateService reporttemplateservice = ServiceFactory.getService<IReportTemplateService>();
            string entityname = reporttemplateservice.GetEntityName(reportname, dtoname);
            return entityname;
        }
        /// <summary>
        /// 获取状态当前参照类型的主实体
        /// </summary>
        /// <param name="refdatasource"></param>
        /// <param name="vouchername"></param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod]
        public string GetVoucherMainDTO(string refdatasource,string vouchername)
        {
            // Only refdatasource is checked, and vouchername may be empty. The service resolves
            // the detail DTO name for that data source and voucher.
            if (string.IsNullOrEmpty(refdatasource))
                return "";
            ISearchItemService searchservice = ServiceFactory.getService(typeof(ISearchItemService)) as ISearchItemService;
            string dtoname = searchservice.GetVoucherDetailDto(refdatasource, vouchername);
            return dtoname;
        }

        /// <summary>
        /// 根据查询方案名称获取最大显示序号
        /// </summary>
        /// <param name="searchname">查询方案名称</param>
        /// <returns>int</returns>
        [AjaxPro.AjaxMethod]
        public int GetOrderNum(string searchname)
        {
            // Returns -1 to tell the client the plan name is missing. Otherwise it returns the
            // next free position, so a current maximum of 4 returns 5.
            if (String.IsNullOrEmpty(searchname))
                return -1;
 
            int ordernum = searchInfoService.GetSearchItemMaxOrderBySearchName(searchname);
            return ordernum+1;
        }

        /// <summary>
        /// 从DTO全路径中获取DTO名称
        /// </summary>
        /// <param name="refdatasource">DTO全路径</param>
        /// <returns>DTO名称</returns>
        [AjaxPro.AjaxMethod]
        public string GetDTOName(string refdatasource)
        {
            if (string.IsNullOrEmpty(refdatasource))
                return "";
            string dtoname = searchInfoService.GetDTONameByRefDataSource(refdatasource);
            return dtoname;
        }

        /// <summary>
        /// 判断是否存在简单方案
        /// </summary>
        /// <param name="searchname">查询方案名称</param>
        /// <param name="searchitemid">查询项Id</param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod]
        public bool IsExistSimpPlandItem(string searchname, string searchitemid)
        {
            // Returns false only when both arguments are empty. searchitemid is first passed
            // through GetSearchItemIdByPlandItemId, and that result, held as plandid, is checked
            // together with the plan name.
            if (string.IsNullOrEmpty(searchname) && string.IsNullOrEmpty(searchitemid))
                return false;
            string plandid = searchInfoService.GetSearchItemIdByPlandItemId(searchitemid);
            bool flag = searchInfoService.IsExistPlandItem(searchname, plandid);
            return flag;
        }

        /// <summary>
        /// 获取是否是报表条件项
        /// </summary>
        /// <param name="searchname">查询方案名称</param>
        /// <param name="fieldname">字段名称</param>
        /// <param name="fieldtitle">字段标题</param>
        /// <returns>bool</returns>
        [AjaxPro.AjaxMethod]
        public bool GetIsReportFilterItem(string searchname,string fieldname,string fieldtitle)
        {
            if (string.IsNullOrEmpty(searchname))
                return false;
            // Asks whether the field, identified by name and title, is a carried filter item of
            // the named plan. A blank plan name answers false without calling the service.
            ICarriedItemInfo itemservice = ServiceFactory.getService(typeof(ICarriedItemInfo)) as ICarriedItemInfo;
            bool IsCarried = itemservice.GetIsSearchCarriedItem(searchname, fieldname, fieldtitle);
            return IsCarried;
        }

        /// <summary>
        /// 查询方案为报表查询时设置为携带条件项
        /// </summary>
        /// <param name="searchname">查询方案</param>
        /// <param name="fieldname">字段名称</param>
        /// <param name="fieldtitle">字段标题</param>
        [AjaxPro.AjaxMethod]
        public void SetIsReportFilterItem(string searchname,string fieldname,string fieldtitle,bool isDelete)
        {
            if (string.IsNullOrEmpty(searchname))
                return;
            ICarriedItemInfo itemservice = ServiceFactory.getService(typeof(ICarriedItemInfo)) as ICarriedItemInfo;
            bool IsCarried = itemservice.GetIsSearchCarriedItem(searchname, fieldname, fieldtitle);
            // Writes only when a change is needed or a delete is requested. If the item is not yet
            // carried, the add or delete proceeds; if it is already carried and isDelete is false,
            // nothing is written.
            if (true != IsCarried || isDelete)
            {
                carriedItemInfoService.SetIsSearchCarriedItem(searchname, fieldname, fieldtitle,isDelete);
            }
        }
        
        /// <summary>
        /// 检验查询方案中是否已经存在当前查询项
        /// </summary>
        /// <param name="searchname"></param>
        /// <param name="fieldname"></param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod]
        public bool GetIsExistsearchItem(string searchname, string fieldname)
        {
            // The non-short-circuit & evaluates both IsNullOrEmpty calls and gives the same result
            // as &&: false is returned only when both names are empty.
            if (string.IsNullOrEmpty(searchname) & string.IsNullOrEmpty(fieldname))
                return false;
            ISearchItemService searchitemservice = ServiceFactory.getService(typeof(ISearchItemService)) as ISearchItemService;
            bool flag= searchitemservice.GetIsExistSearchItem(searchname, fieldname);
            return flag;
            
        }
        /// <summary>
        /// 编辑查询项前同步删除对应的简单方案字段
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod]
        public bool Delete(string Id)
        {
            // Only a null Id is rejected, so an empty string still reaches the service. Any
            // exception from the delete is rethrown to the AjaxPro caller, so true means the
            // delete call returned normally.
            if (Id == null)
                return false;
            try
            {
                searchInfoService.SearchPlanInfoDeleteByID(Id);
            }
            catch (Exception exc)
            {
                throw exc;
            }
            return true;
        }
      
        /// <summary>
        /// 引入JS文件
        /// </summary>
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            // The card's own script is added after the base scripts, using a path relative to the
            // controller's configuration folder.
            AddJsFile(ControllerConfigFolder + "../Js/SearchItemEdit.js");
        }
        protected override void InitControl()
        {
            base.InitControl();

        }
       
        /// <summary>
        /// 查看处理
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public override SearchItemAA FindById(object id)
        {
            // The incoming id is first treated as a plan item id. If the service maps it to a
            // non-empty search item id, that record is loaded; otherwise the id is used directly
            // as a search item id.
            string searchitemid = searchInfoService.GetSearchItemIdByPlandItemId(id.ToString());
            if (!String.IsNullOrEmpty(searchitemid))
            {
                return base.FindById(searchitemid);
            }
            else
            {
                return base.FindById(id);
            }
        
        }

        /// <summary>
        /// 保存之后处理
        /// </summary>
        /// <param name="dto"></param>
        public override void SetDTO(SearchItemAA dto)
        {
            base.SetDTO(dto);
        }
        protected override void InitVoucher()
        {
            base.InitVoucher();
            // Copies the SearchName query parameter into the searchname dynamic field of the card.
            if (Request.QueryString["SearchName"] != null)
                VoucherInfo.SetDynamicFieldValue("searchname", Request.QueryString["SearchName"]);
            // When ReportType is absent or "0", IsSimple and IsReportFilterItem are locked in both
            // add and edit modes. Any other value leaves them as the base setup made them.
            if (Request.QueryString["ReportType"] == null || Request.QueryString["ReportType"] == "0")
            {
                VoucherInfo.FindLabelControl("IsSimple").AddReadOnly = true;
                VoucherInfo.FindLabelControl("IsSimple").EditReadOnly = true;
                VoucherInfo.FindLabelControl("IsReportFilterItem").AddReadOnly = true;
                VoucherInfo.FindLabelControl("IsReportFilterItem").EditReadOnly = true;
            }
            if (Request.QueryString["ID"] != null)
            {
                // Loads the record through the overridden FindById, so a plan item id also works.
                // A RepelGroup that is not the empty string, null included, unlocks
                // PrefixCheckCtrlStyle, RepelGroup and planddefaultCheck.
                SearchItemAA dto = FindById(Request.QueryString["ID"]);
                if(dto.RepelGroup!="")
                {
                    VoucherInfo.FindLabelControl("PrefixCheckCtrlStyle").AddReadOnly = false;
                    VoucherInfo.FindLabelControl("RepelGroup").AddReadOnly = false;
                    VoucherInfo.FindLabelControl("planddefaultCheck").AddReadOnly = false;
                    VoucherInfo.FindLabelControl("PrefixCheckCtrlStyle").EditReadOnly = false;
                    VoucherInfo.FindLabelControl("RepelGroup").EditReadOnly = false;
                    VoucherInfo.FindLabelControl("planddefaultCheck").EditReadOnly = false;
                }
                // ComboBox unlocks EnumName, and the three reference control types unlock
                // RefDataSource, RefShowField and RefWhere. Other control types leave all of these
                // as set up.
                if (dto.ControlType == "ComboBox")
                {
                    VoucherInfo.FindLabelControl("EnumName").AddReadOnly = false;
                    VoucherInfo.FindLabelControl("EnumName").EditReadOnly = false;
                }
                else if (dto.ControlType == "RefComboBox" || dto.ControlType == "RefTextBox" || dto.ControlType == "MultiRefTextBox")
                {
                    VoucherInfo.FindLabelControl("RefDataSource").AddReadOnly = false;
                    VoucherInfo.FindLabelControl("RefShowField").AddReadOnly = false;
                    VoucherInfo.FindLabelControl("RefWhere").AddReadOnly = false;
                    VoucherInfo.FindLabelControl("RefDataSource").EditReadOnly = false;
                    VoucherInfo.FindLabelControl("RefShowField").EditReadOnly = false;
                    VoucherInfo.FindLabelControl("RefWhere").EditReadOnly = false;
                }
            }


        }

        /// <summary>
        /// Empty override, so none of the base class's toolbar state handling runs.
        /// </summary>
        protected override void SetToolbarState()
        {
            
        }

        protected override void RegisterClientEvent()
        {
            base.RegisterClientEvent();
            // The strings name the client script functions called on reference changes and on
            // value changes.
            VoucherInfo.OnRefChanged = "OnRefChangedHandler";
             VoucherInfo.OnValueChange = "onValueChangeHandler";
        }

        /// <summary>
        /// Empty overrides here and below skip the base class's voucher control and voucher state
        /// handling.
        /// </summary>
        protected override void SetVoucherControlState()
        {
        }

        protected override void SetVoucherState()
        {
             
        }

    }
}
