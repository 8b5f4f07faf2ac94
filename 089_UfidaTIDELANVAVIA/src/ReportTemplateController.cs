/*
 * Lists rows of the MenuDTO column set beside a menu tree. The tree asks the IDE menu service for
 * children by parent code, and clicking a node narrows the list to menus whose SupMenuID equals
 * that node's code. The code "root" stands for top-level menus, whose SupMenuID is null or empty.
 * The filter lives in DefaultWhereSql and SearchSql, which the base list controller consumes.
 * Advanced search and export replace the filter with SQL from the search control manager for
 * MenuList.
 */
using System;
using System.Collections.Generic;
using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.BAP.Web.BaseInfo.List;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.IDE.Interface;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Aop;

namespace Ufida.T.IDE.LANVAVIA
{
    [ClientObject("Ufida.T.IDE.Client.ReportTemplateList")]
    class ReportTemplateController : BaseInfoListController<IReportTemplateService, ReportTemplate>
    {
        #region 导入className文件
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            AddJsFile(ControllerConfigFolder + "../Js/ReporttemplateList.js");

        }
        #endregion
        #region 基本信息
        protected override void InitTemplateInfo()
        {
            base.InitTemplateInfo();
            // Only the first load sets the default filter to top-level menus; postbacks keep the
            // filter they already have.
            if (!IsPostBack)
            {
                DefaultWhereSql = " (MenuDTO.SupMenuID IS NULL OR MenuDTO.SupMenuID='') ";
            }
        }
        #endregion
        #region 查询方法
        protected override void InitSearchSql()
        {
            // Advanced search and export take their SQL from the MenuList search control; any
            // other request leaves SearchSql as it is.
            if (GetQueryString("searchStyle") == SearchStyle.Advanced.ToString() || Action == "Export")
            {
                SearchSql = Ufida.T.BAP.Web.Manager.SearchControlManager.GetSeachSql("MenuList", SearchStyle.Advanced);
            }

        }
        #endregion
        #region 前台操作
        protected override void InitAjaxProcess(Dictionary<string, object> data)
        {
            base.InitAjaxProcess(data);
            if (data.ContainsKey("NodeValue"))//树型单击
            {

                string code = data["NodeValue"].ToString();
                // A node code such as A'1 yields MenuDTO.SupMenuID ='A''1', with the quote
                // doubled, and OrderSql is appended after the condition.
                SearchSql = code == "root" ? "MenuDTO.SupMenuID IS NULL OR MenuDTO.SupMenuID=''" : "MenuDTO.SupMenuID ='" + code.Replace("'", "''") + "'";
                SearchSql += OrderSql;
            }
            else if (!data.ContainsKey("Action"))
            {
                DefaultWhereSql = " (MenuDTO.SupMenuID IS NULL OR MenuDTO.SupMenuID='') ";
            }
        }

        public string AddUrl
        {
            get { return ""; }
        }

        public ResponseData AjaxClickEvent(Dictionary<string, object> data)
        {

            // Builds the same parent-code filter as InitAjaxProcess, but runs the query itself and
            // returns the resulting page.
            string code = data["NodeValue"].ToString();
            string where = code == "root" ? "MenuDTO.SupMenuID IS NULL OR MenuDTO.SupMenuID=''" : "MenuDTO.SupMenuID ='" + code.Replace("'", "''") + "'";
            where += OrderSql;

            string mMenuDTO = ColumnSetHelp.GetSelectFieldsByColumnSet("MenuDTO", "MenuDTO", BusinessCode);
            // Paging comes from the request, and UpdatePageSize runs before FindPage so the query
            // uses these values.
            PageIndex = Convert.ToInt32(data["PageIndex"]);
            PageSize = Convert.ToInt32(data["PageSize"]);
            UpdatePageSize();
            UFTable table = FindPage(mMenuDTO, where);
            return new ResponseData { Data = table };
        }


        #endregion

        #region 树型设置
        public void Delete(object value, int level)
        {
        }

        public string FunctionCode
        {
            get { return ""; }
        }

        public IList<TreeNodeInfo> GetData(object value, int level)
        {
            IIDEMenuService service = ServiceFactory.getService(typeof(IIDEMenuService)) as IIDEMenuService;
            // "root" becomes an empty parent code, which the service receives as the parent for
            // the top-level query.
            UFTable table = service.FindTableByParent("ID,Code,Name,EndGrade" , value.ToString() == "root" ? "" : value.ToString());
            IList<TreeNodeInfo> list = new List<TreeNodeInfo>();

            if (table != null && table.Count > 0)
            {
                for (int i = 0; i < table.Count; i++)
                {
                    // The node value is the menu Code, which the click handlers compare against
                    // SupMenuID. EndGrade equal to 1 marks a leaf, and the text reads "Code Name".
                    TreeNodeInfo node = new TreeNodeInfo
                    {
                        IsLeaf = Convert.ToInt32(table[i]["EndGrade"]) == 1,
                        Text = string.Format("{0} {1}", table[i]["Code"], table[i]["Name"]),
                        Value = table[i]["Code"].ToString()
                    };
                    list.Add(node);
                }
            }
            return list;
        }

        public string RootName
        {
            // This is the label shown for the tree's root node.
            get { return "菜单"; }
        }

        public bool Visible
        {
            get { return true; }
        }
        #endregion
    }
}
