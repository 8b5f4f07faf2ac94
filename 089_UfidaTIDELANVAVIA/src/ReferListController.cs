/*
 * Lists reference settings beside a tree of DTO packages and serves that tree through ITree.
 * GetData returns the child packages of a node. AjaxClickEvent builds a filter from the clicked
 * node and pages the grid. For "root" the filter matches everything. Otherwise the node is looked
 * up as a DTO object or a package, depending on the "isDTO" flag, and the filter matches settings
 * whose category data or category tree refers to it. Delete does nothing, and the add URL and
 * function code are empty.
 */
using System;
using System.Collections.Generic;
using Ufida.T.IDE.Interface;
using Ufida.T.BAP.Web.BaseInfo.List;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.Data;
using Ufida.T.BAP.Web.Base.AjaxAction;
using System.Web.UI;
using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Domain.Base;
using Ufida.T.EAP.Domains;
using Ufida.T.BAP.Web.Extend;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.BAP.Web.Manager;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Aop;

namespace Ufida.T.IDE.LANVAVIA
{
    [ClientObject("Ufida.T.IDE.Client.ReferListController")]
    public class ReferListController : BaseInfoListController<IReferService, RefSetDTO>, ITree
    {
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            AddJsFile(this.ControllerConfigFolder + "../Js/ReferListController.js");
        }

        protected override void InitTemplateInfo()
        {
            base.InitTemplateInfo();
        }

        protected override void InitAjaxProcess(Dictionary<string, object> data)
        {
            base.InitAjaxProcess(data);
        }
        #region 高级查询

        protected override void InitSearchSql()
        {
            base.InitSearchSql();
            // After the base runs, SearchSql is always replaced by the advanced search saved for
            // this template, whatever the request style.
            this.SearchSql = SearchControlManager.GetSeachSql(GetTemplateId(), SearchStyle.Advanced);
        }

        #endregion

        #region ITree 成员

        public string AddUrl
        {
            get { return ""; }
        }

        public ResponseData AjaxClickEvent(Dictionary<string, object> data)
        {
            string where="";
            ColumnSetSolutionDTO columnDto = new ColumnSetSolutionDTO();
            string tArgument = data["NodeValue"].ToString();
            // "1=1" matches every reference setting.
            if (tArgument == "root")
            {
                where = "1=1";
            }
            else
            {
                // The flag is compared case-insensitively, so "true" and "True" both select the
                // DTO-object branch. This key must be present when the node is not root.
                if(data["isDTO"].ToString().ToUpper() == "TRUE")
                {
                    string id = "";
                    IDTOObjService service = ServiceFactory.getService(typeof(IDTOObjService)) as IDTOObjService;
                    // The ID read from the service record is used in the filter. The three OR'd
                    // clauses each pair one display type ID with a category data or category tree
                    // reference to that object.
                    DTOObjDTO dto = service.FindById(tArgument);
                    id = dto.ID.ToString();
                    where = " (RefSetDTO.DisplayTypeEnum.ID = '99E8334A-D032-4F18-8D56-8EE640DA97AF' and RefSetDTO.CategoryDataDTO.ID ='" + id + "') OR ";
                    where = where + " (RefSetDTO.DisplayTypeEnum.ID = '22F0330A-4931-4440-8208-0260C422EFA6' and RefSetDTO.CategoryDataDTO.ID ='" + id + "') OR ";
                    where = where + " (RefSetDTO.DisplayTypeEnum.ID = '847C48ED-4BC0-4D40-BABB-F65C2F0C75B4' and RefSetDTO.CategoryTreeDTO.ID ='" + id + "')";
                }
                else
                {
                    string id = "";
                    IDTOPackageService service = ServiceFactory.getService(typeof(IDTOPackageService)) as IDTOPackageService;
                    // This is the same three-clause filter, but it matches on the package that
                    // owns the category data or category tree.
                    DTOPackageDTO dto = service.FindById(tArgument);
                    id = dto.ID.ToString();
                    where = " (RefSetDTO.DisplayTypeEnum.ID = '99E8334A-D032-4F18-8D56-8EE640DA97AF' and RefSetDTO.CategoryDataDTO.Package.ID ='" + id + "') OR ";
                    where = where + " (RefSetDTO.DisplayTypeEnum.ID = '22F0330A-4931-4440-8208-0260C422EFA6' and RefSetDTO.CategoryDataDTO.Package.ID ='" + id + "') OR ";
                    where = where + " (RefSetDTO.DisplayTypeEnum.ID = '847C48ED-4BC0-4D40-BABB-F65C2F0C75B4' and RefSetDTO.CategoryTreeDTO.Package.ID ='" + id + "')";
                }
            }
            where += this.OrderSql;
            var fields = ColumnSetHelp.GetSelectFieldsByColumnSet("RefSetDTO", "RefSetDTO", BusinessCode);

            // The paging values come from the request and go through UpdatePageSize before
            // FindPage runs.
            PageIndex = Convert.ToInt32(data["PageIndex"]);
            PageSize = Convert.ToInt32(data["PageSize"]);
            UpdatePageSize();

            UFTable table = base.FindPage(fields, where);
            return new Ufida.T.BAP.Web.Base.AjaxAction.ResponseData
            {
                Data = table
            };
        }

        public void Delete(object value, int level)
        {
        }

        public string FunctionCode
        {
            get { return ""; }
        }

        public System.Collections.Generic.IList<TreeNodeInfo> GetData(object value, int level)
        {
            IDTOPackageService service = ServiceFactory.getService(typeof(IDTOPackageService)) as IDTOPackageService;
            // The root is asked for with an empty string as parent, not null.
            UFTable table = service.FindDTOTableByParent("ID,Name,title,IsEndNode", value.ToString() == "root" ? "" : value.ToString());
            IList<TreeNodeInfo> tnodeInfo = new List<TreeNodeInfo>();
            if (table != null && table.Count > 0)
            {
                for (int i = 0; i < table.Count; i++)
                {
                    // A node is a leaf when IsEndNode converts to 1. The text comes from the
                    // lowercase "title" column.
                    TreeNodeInfo tinfo = new TreeNodeInfo()
                    {
                        IsLeaf = Convert.ToInt32(table[i]["IsEndNode"]) == 1,
                        Text = string.Format("{0}", table[i]["title"]),
                        Value = table[i]["ID"].ToString(),
                    };
                    tnodeInfo.Add(tinfo);
                }
            }
            return tnodeInfo;
        }

        public string RootName
        {
            get { return "实体包"; }
        }

        public bool Visible
        {
            get { return true; }
        }

        #endregion


    }
}
