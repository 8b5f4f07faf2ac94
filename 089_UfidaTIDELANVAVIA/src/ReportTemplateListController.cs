/*
 * Lists report templates beside a menu tree supplied through ITree. The tree takes its nodes from
 * the IDE menu service and uses menu IDs as node values. Clicking a node filters templates whose
 * idMenu is that menu or any menu whose InID contains the clicked menu's code followed by an
 * underscore. InitAjaxProcess builds this filter through GetMenuWhere for the base list flow,
 * while AjaxClickEvent builds the same IN list itself and pages the result directly. The _old
 * members filter by DTO package, and GetData2 builds the tree from parent codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.BAP.Web.BaseInfo.List;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Data;
using System.Collections;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.BAP.Web.Manager;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.BAP.Web.Base.Utilities;
using Ufida.T.EAP.Aop;

namespace Ufida.T.IDE.LANVAVIA
{
    [ClientObject("Ufida.T.IDE.Client.ReportTemplateList")]
    public class ReportTemplateListController : BaseInfoListController<IReportTemplateService, ReportTemplate>, ITree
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
            if (!IsPostBack)
            {
                // On first load the filter matches every row.
                DefaultWhereSql = "(1=1) ";
            }
        }
        #endregion

        #region 查询方法
        protected override void InitSearchSql()
        {
            // The base search SQL is set first, and advanced search or export then replaces it
            // with the ReportTemplate search.
            base.InitSearchSql();
            if (GetQueryString("searchStyle") == SearchStyle.Advanced.ToString() || Action == "Export")
            {
                SearchSql = SearchControlManager.GetSeachSql("ReportTemplate", SearchStyle.Advanced);

            }
        }
        #endregion

        #region 前台操作
        protected override void InitAjaxProcess(Dictionary<string, object> data)
        {
            base.InitAjaxProcess(data);
            if (data.ContainsKey("NodeValue"))//树型单击
            {
                string moduleCode = data["NodeValue"].ToString();
                // On a node click, templates are filtered by the selected menu and its descendants,
                // as in AjaxClickEvent.
                SearchSql = moduleCode == "root" ? "1=1 " : GetMenuWhere(moduleCode);
                SearchSql += OrderSql;
            }
            
        }

        /// <summary>
        /// Loads every menu and finds the clicked one by ID, ignoring case. If the service result
        /// is not a List, the as-cast yields null; that case and an unknown ID both return (1=2),
        /// which matches nothing.
        /// </summary>
        private string GetMenuWhere(string code)
        {
            var menuSer = ServiceFactory.getService(typeof(IIDEMenuService)) as IIDEMenuService;
            List<MenuInfoDTO> menuList = menuSer.FindListWithAll() as List<MenuInfoDTO>;
            MenuInfoDTO node = menuList == null ? null : menuList.Find(o => o.ID.ToString().Equals(code, StringComparison.CurrentCultureIgnoreCase));
            if (node == null)
                return "(1=2)";
            // For a node with Code 01, this keeps the node itself plus each menu whose InID
            // contains "01_". The result is ReportTemplate.idMenu in ('id1','id2').
            string[] ids = menuList.FindAll(o => o.InID.Contains(node.Code + "_") || o.ID.ToString().Equals(node.ID.ToString(), StringComparison.CurrentCultureIgnoreCase)).Select(o => "'" + o.ID.ToString() + "'").ToArray();
            return string.Format("ReportTemplate.idMenu in ({0})", string.Join(",", ids));
        }

        public string AddUrl
        {
            get { return ""; }
        }

        public ResponseData AjaxClickEvent_old(Dictionary<string, object> data)
        {
            string moduleCode = data["NodeValue"].ToString();
            // Filters by the MainEntity names of DTOs in the clicked package. A column-set order
            // replaces the default OrderSql.
            string where = moduleCode == "root" ? "(1=1)" : "ReportTemplate.MainEntity in(select name from eap_DTO where IDPackage ='" + moduleCode.Replace("'", "''") + "')";
            string orderStr = string.IsNullOrEmpty(ColumnSetOrderSql) ? OrderSql : " order by " + ColumnSetOrderSql;
            where += orderStr;
            string mReport = ColumnSetHelp.GetSelectFieldsByColumnSet("ReportTemplate", "ReportTemplate", BusinessCode);
            PageIndex = Convert.ToInt32(data["PageIndex"]);
            PageSize = Convert.ToInt32(data["PageSize"]);
            UpdatePageSize();
            UFTable table = FindPage(mReport, where);
            return new ResponseData { Data = table };
        }

        /// <summary>
        /// 前台单击树节点方法
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public ResponseData AjaxClickEvent(Dictionary<string, object> data)
        {
            // A non-root click builds a quoted, comma-separated list of the node's ID and its
            // descendants' IDs; "root" keeps (1=1).
            string code = data["NodeValue"].ToString();
            string where = "(1=1)";
            if (code != "root")
            {
                var menuSer = ServiceFactory.getService(typeof(IIDEMenuService)) as IIDEMenuService;
                List<MenuInfoDTO> menuList = menuSer.FindListWithAll() as List<MenuInfoDTO>;
                MenuInfoDTO node = menuList.Find(o => o.ID.ToString().Equals(code.ToString(), StringComparison.CurrentCultureIgnoreCase));
                List<MenuInfoDTO> allChildNodes = menuList.FindAll(o => o.InID.Contains(node.Code + "_") || o.ID.ToString().Equals(node.ID.ToString(), StringComparison.CurrentCultureIgnoreCase));
                StringBuilder menuIDs = new StringBuilder();
                foreach (var n in allChildNodes)
                {
                    // A comma goes before every ID after the first, giving 'a','b'.
                    if (menuIDs.Length > 0)
                        menuIDs.Append(",");
                    menuIDs.AppendFormat("'{0}'", n.ID.ToString());

                }
                // An empty ID list falls back to (1=2), so the page comes back empty rather than
                // unfiltered.
                if (menuIDs.Length > 0)
                    where = string.Format("ReportTemplate.idMenu in ({0})", menuIDs.ToString());
                else
                    where = "(1=2)";
            }
            string orderStr = "";
            // The column-set order, when present, overrides OrderSql. Either way the order clause
            // is appended after the where text.
            if (string.IsNullOrEmpty(ColumnSetOrderSql))
            {
                orderStr = OrderSql;
            }
            else
            {
                orderStr = " order by " + ColumnSetOrderSql;
            }
            where += orderStr;
            string mReport = ColumnSetHelp.GetSelectFieldsByColumnSet("ReportTemplate", "ReportTemplate", BusinessCode);

            // Paging comes from the request, and UpdatePageSize runs before FindPage pages the
            // query.
            PageIndex = Convert.ToInt32(data["PageIndex"]);
            PageSize = Convert.ToInt32(data["PageSize"]);
            UpdatePageSize();
            UFTable table = FindPage(mReport, where);
            return new ResponseData { Data = table };
        }


        #endregion

        #region 树型设置
        public void Delete(object value, int level)
        {
            // The root node has no record behind it. Any other value is treated as a DTO package
            // ID, and that package is loaded and deleted.
            if (value.ToString() == "root")
                return;
            IDTOPackageService packageService = ServiceFactory.getService(typeof(IDTOPackageService)) as IDTOPackageService;
            DTOPackageDTO package = packageService.FindById(value);
            packageService.Delete(package);
        }

        public string FunctionCode
        {
            get { return ""; }
        }

        public IList<TreeNodeInfo> GetData_old(object value, int level)
        {
            IDTOPackageService packageService = ServiceFactory.getService(typeof(IDTOPackageService)) as IDTOPackageService;
            // Builds nodes from DTO packages under the given parent, with "root" mapped to an
            // empty parent. The title is the text, the ID is the value, and IsEndNode equal to 1
            // marks a leaf.
            UFTable packageTable = packageService.FindTableByParent("ID,Name,title,IsEndNode", value.ToString() == "root" ? "" : value.ToString());
            IList<TreeNodeInfo> list = new List<TreeNodeInfo>();

            if (packageTable != null && packageTable.Count > 0)
            {
                for (int row = 0; row < packageTable.Count; row++)
                {
                    list.Add(new TreeNodeInfo
                    {
                        IsLeaf = Convert.ToInt32(packageTable[row]["IsEndNode"]) == 1,
                        Text = string.Format("{0}", packageTable[row]["title"]),
                        Value = packageTable[row]["ID"].ToString()
                    });
                }
            }
            return list;
        }

        public IList<TreeNodeInfo> GetData(object value, int level)
        {
            IList<TreeNodeInfo> list = new List<TreeNodeInfo>();
            var menuSer = ServiceFactory.getService(typeof(IIDEMenuService)) as IIDEMenuService;
            // The service receives value and level as they are. A null list yields an empty tree.
            // Each node's value is the menu ID that GetMenuWhere and AjaxClickEvent look up.
            List<MenuInfoDTO> menuList = menuSer.FindListWithAll(value, level) as List<MenuInfoDTO>;
            if (menuList == null) return list;
            foreach (var item in menuList)
            {
                TreeNodeInfo node = new TreeNodeInfo
                {
                    IsLeaf = item.EndGrade,
                    Text = item.Name,
                    Value = item.ID.ToString()
                };
                list.Add(node);
            }
            return list;
        }

        /// <summary>
        /// 根据value和level获取菜单节点树菜单
        /// </summary>
        /// <param name="value"></param>
        /// <param name="level"></param>
        /// <returns></returns>
        public IList<TreeNodeInfo> GetData2(object value, int level)
        {
            IList<TreeNodeInfo> list = new List<TreeNodeInfo>();
            var menuSer = ServiceFactory.getService(typeof(IIDEMenuService)) as IIDEMenuService;
            List<MenuInfoDTO> menuList = menuSer.FindListWithAll() as List<MenuInfoDTO>;
            if (menuList == null) return list;
            List<MenuInfoDTO> plist = menuList;
            // "root" shows the Grade 0 menus. Otherwise the clicked menu is found by ID, and the
            // menus whose SupMenuID equals its Code are listed, ignoring case.
            if (value.ToString() == "root")
            {
                plist = menuList.FindAll(o => o.Grade == 0);
            }
            else
            {
                var node = plist.Find(o => o.ID.ToString().Equals(value.ToString(), StringComparison.CurrentCultureIgnoreCase));
                plist = plist.FindAll(o => o.SupMenuID.Equals(node.Code, StringComparison.CurrentCultureIgnoreCase));
            }
            foreach (var item in plist)
            {

                // A menu is a leaf when no other menu names its Code as SupMenuID.
                TreeNodeInfo node = new TreeNodeInfo
                {
                    IsLeaf = !menuList.Exists(o => o.SupMenuID.Equals(item.Code, StringComparison.CurrentCultureIgnoreCase)),
                    Text = item.Name,
                    Value = item.ID.ToString()
                };
                list.Add(node);
            }
            return list;
        }



        public string RootName
        {
            // This is the label shown for the tree's root node.
            get { return "报表模板"; }
        }

        public bool Visible
        {
            get { return true; }
        }
        #endregion
    }
}
