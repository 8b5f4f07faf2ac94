/*
 * Serves the report solution list page together with a navigation tree built from menus that have
 * reports. GetData supplies the tree nodes. A click on a node reaches AjaxClickEvent, which limits
 * the list to default solutions whose template belongs to that menu or to its descendants, then
 * pages the result with the page's column set and ordering.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.BAP.Web.BaseInfo.List;
using Ufida.T.IDE.Client.Common;
using Ufida.T.EAP.Aop;
using Ufida.T.IDE.Interface;
using Ufida.T.BAP.Web.Base;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Query.Interface;
using Ufida.T.EAP.Data;

namespace Ufida.T.IDE.LANVAVIA
{
    /// <summary>
    /// ReportSolution列表页面的交互逻辑
    /// </summary>
    [ClientObject("Ufida.T.IDE.Client.ReportSolutionList")]
    public class ReportSolutionListController : BaseInfoListController<IReportSolutionService, ReportSolution>, ITree
    {
        /// <summary>
        /// 引入模型层面的客户端脚本
        /// </summary>
        protected override void ImportJsFile()
        {
            // UMP里默认会引入新增、编辑页面对应模型层面的Js文件，如果需自行处理，可以时重载此方法，但要自行调用 AddJsFile 增加对应Js文件
            // 注意，引入的文件应该是本页面共用的，而不是本人自己写的

            // 标准引入（无需特殊处理），新增、编辑页面默认会引入模型层面目录下的标准JS文件
            base.ImportJsFile();
            // 自行增加（每增加一个文件，调用一次）
            AddJsFile(ControllerConfigFolder + @"../Js/ReportSolutionList.js");
        }
        /// <summary>
        /// Only on the first load, a condition that is always true becomes the default filter, so
        /// every solution is listed.
        /// </summary>
        protected override void InitTemplateInfo()
        {
            base.InitTemplateInfo();
            if (!IsPostBack)
            {
                //当页面第一次初始化时，设置默认查询条件
                DefaultWhereSql = "(1=1) ";
            }
        }
        protected override void InitSearchSql()
        {
            base.InitSearchSql();
        }
        /// <summary>
        /// When the Ajax data carries NodeValue, "root" clears the search filter; any other value
        /// filters on the template ID, with single quotes doubled. OrderSql is appended in both
        /// cases.
        /// </summary>
        protected override void InitAjaxProcess(Dictionary<string, object> data)
        {
            base.InitAjaxProcess(data);
            if (data.ContainsKey("NodeValue"))
            {
                string nodeValue = data["NodeValue"].ToString();
                SearchSql = nodeValue == "root" ? "" : "ReportSolution.ReportTemplate.id = '" + nodeValue.Replace("'", "''") + "'";
                SearchSql += OrderSql;
            }
        }

        #region 生成报表树信息

        public string AddUrl
        {
            get
            {
                return "";
            }
        }
        /// <summary>
        /// Here "root" selects solutions that have no template, and any other node filters on its
        /// template ID.
        /// </summary>
        public ResponseData AjaxClickEvent_old(Dictionary<string, object> data)
        {
            string nodeValue = data["NodeValue"].ToString();
            string sql = nodeValue == "root" ? "ReportSolution.ReportTemplate.id IS NULL " : "ReportTemplate.id ='" + nodeValue.Replace("'", "''") + "'";
            sql += OrderSql;
            string columns = ColumnSetHelp.GetSelectFieldsByColumnSet("ReportSolution", "ReportSolution", BusinessCode);
            PageIndex = Convert.ToInt32(data["PageIndex"]);
            PageSize = Convert.ToInt32(data["PageSize"]);
            UpdatePageSize();
            UFTable datatable = base.FindPage(columns, sql);
            return new ResponseData() { Data = datatable };
        }
        /// <summary>
        /// Always restricts the list to rows with isdefault=1. For a non-root node it finds the
        /// clicked menu by ID, case-insensitively. It then collects that menu plus every menu whose
        /// InID contains the node's Code followed by "_"; for example, a node with code 01 also
        /// takes menus whose InID contains "01_". An ID missing from the list leaves node null, and
        /// the next line throws NullReferenceException.
        /// </summary>
        public ResponseData AjaxClickEvent(Dictionary<string, object> data)
        {
            string code = data["NodeValue"].ToString();
            string sql = "(1=1) and isdefault=1";
            if (code != "root")
            {
                IIDEMenuService idemenuService = ServiceFactory.getService(typeof(IIDEMenuService)) as IIDEMenuService;
                var list = idemenuService.FindListWhichHasReport() as List<MenuInfoDTO>;
                var node = list.Find(o => o.ID.ToString().Equals(code.ToString(), StringComparison.CurrentCultureIgnoreCase));
                var trees = list.FindAll(o => o.InID.Contains(node.Code + "_") || o.ID.ToString().Equals(node.ID.ToString(), StringComparison.CurrentCultureIgnoreCase));
                StringBuilder gs = new StringBuilder();
                foreach (MenuInfoDTO dto in trees)
                {
                    if (gs.Length > 0)
                        gs.Append(",");
                    // Builds a quoted, comma-separated ID list such as 'a','b' for the IN clause
                    // below.
                    gs.AppendFormat("'{0}'", dto.ID.ToString());
                }
                if (gs.Length > 0)
                {
                    sql+= string.Format(" and ReportTemplate.id in (select id from eap_reporttemplate where idMenu in({0}))", gs.ToString());
                }
            }
            sql += OrderSql;
            string columns = ColumnSetHelp.GetSelectFieldsByColumnSet("ReportSolution", "ReportSolution", BusinessCode);
            // PageIndex and PageSize come from the request and are parsed with Convert.ToInt32, so
            // a missing key or a non-numeric value throws.
            PageIndex = Convert.ToInt32(data["PageIndex"]);
            PageSize = Convert.ToInt32(data["PageSize"]);
            UpdatePageSize();
            UFTable datatable = base.FindPage(columns, sql);
            return new ResponseData() { Data = datatable };
        }
        public void Delete(object value, int level)
        {
        }


        public string FunctionCode
        {
            get
            {
                return "";
            }
        }
        /// <summary>
        /// Lists report templates under the given parent ("root" means an empty parent) as leaf
        /// nodes, using the title as the text and the ID as the value.
        /// </summary>
        public IList<TreeNodeInfo> GetData_old(object value, int level)
        {
            IReportTemplateService reportTemplateService = ServiceFactory.getService(typeof(IReportTemplateService)) as IReportTemplateService;
            UFTable table = reportTemplateService.FindTableByParent("ID,Name,title", value.ToString() == "root" ? "" : value.ToString());
            IList<TreeNodeInfo> menuList = new List<TreeNodeInfo>();
            if (table != null && table.Count > 0)
            {
                for (int i = 0; i < table.Count; i++)
                {
                    TreeNodeInfo tree = new TreeNodeInfo();
                    tree.IsLeaf = true;
                    tree.Text = String.Format("{0}", table[i]["title"]);
                    tree.Value = table[i]["ID"].ToString();
                    menuList.Add(tree);
                }
            }
            return menuList;
        }

        /// <summary>
        /// Builds one tree node for each menu the service returns for this value and level.
        /// EndGrade decides whether a node can be expanded, and a null result gives an empty list.
        /// </summary>
        public IList<TreeNodeInfo> GetData(object value, int level)
        {
            IList<TreeNodeInfo> menuList = new List<TreeNodeInfo>();
            IIDEMenuService idemenuService = ServiceFactory.getService(typeof(IIDEMenuService)) as IIDEMenuService;
            var list = idemenuService.FindListWhichHasReport(value, level) as List<MenuInfoDTO>;
            if (list == null) return menuList;
            foreach (MenuInfoDTO dto in list)
            {
                TreeNodeInfo tree = new TreeNodeInfo();
                tree.IsLeaf = dto.EndGrade;
                tree.Text = dto.Name;
                tree.Value = dto.ID.ToString();
                menuList.Add(tree);
            }
            return menuList;
        }

        /// <summary>
        /// Text of the tree's root node, which the click handlers recognize by the value "root".
        /// </summary>
        public string RootName
        {
            get { return "报表方案"; }
        }

        public bool Visible
        {
            get
            {
                return true;
            }
        }
        #endregion
    }
}
