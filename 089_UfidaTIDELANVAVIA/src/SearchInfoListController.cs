/*
 * List controller for search-info records, with a category tree. Every filter it builds leaves out
 * four built-in category names: either that exclusion alone, or the exclusion added with "and"
 * after the quick-search SQL or a SearchType condition. Tree nodes come from `FindTableByParent`,
 * where "root" maps to an empty parent. A node click runs a paged query filtered by the node
 * value, with page index and size taken from the Ajax data.
 */
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.LANVAVIA;
using Ufida.T.IDE.Interface;
using System.Collections.Generic;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.IDE.SystemObject;
using Ufida.T.IDE.MetaInfo;
using System;
using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Web.Manager;
using System.Web.Services;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.Query;
using Ufida.T.EAP.Domains;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.Composition;

namespace Ufida.T.IDE.LANVAVIA
{
    /// <summary>
    /// SearchInfo列表界面
    /// </summary>
    [ClientObject("Ufida.T.IDE.Client.SearchInfoList")]
    public class SearchInfoListController : Ufida.T.BAP.Web.BaseInfo.List.BaseInfoListController<ISearchInfoService, SearchInfoAA>, ITree
    {
        /// <summary>
        /// Exclusion of four built-in names. It is the filter used when there is no other
        /// condition.
        /// </summary>
        private const string defaultWhere = " SearchInfoAA.Name not in('基础档案','选单列表','单据','报表') ";
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            AddJsFile(this.ControllerConfigFolder + "../Js/SearchInfoList.js");
        }

        protected override void InitTemplateInfo()
        {
            base.InitTemplateInfo();
            // Runs only on the first request, not on postbacks.
            if (!IsPostBack)
            {
                // If the quick search gives no SQL, the exclusion is used alone. Otherwise it is
                // added with "and" so both apply.
                base.DefaultWhereSql = SearchControlManager.GetSeachSql("SearchInfo", SearchStyle.Fast);
                if (string.IsNullOrEmpty(base.DefaultWhereSql))
                {
                    base.DefaultWhereSql = defaultWhere;
                }
                else
                {
                    base.DefaultWhereSql += " and  SearchInfoAA.Name not in('基础档案','选单列表','单据','报表') ";
                }
            }
        }

        protected override void InitSearchSql()
        {
            // Same rule as the default filter: quick-search SQL plus the exclusion, or the
            // exclusion alone.
            base.SearchSql = SearchControlManager.GetSeachSql("SearchInfo", SearchStyle.Fast);
            if (string.IsNullOrEmpty(base.SearchSql))
            {
                base.SearchSql = defaultWhere;
            }
            else
            {
                base.SearchSql += " and  SearchInfoAA.Name not in('基础档案','选单列表','单据','报表') ";
            }
        }

        protected override void InitAjaxProcess(Dictionary<string, object> data)
        {
            // Runs after base processing and replaces whatever SearchSql held before. Without
            // NodeValue the result is the exclusion followed by OrderSql.
            base.InitAjaxProcess(data);
            SearchSql = defaultWhere;
            SearchSql += OrderSql;
            if (data.ContainsKey("NodeValue"))
            {
                string nodeValue = data["NodeValue"].ToString();
                // A search action on the root that did not come from a node click uses the bare
                // exclusion with no OrderSql. Action and ClickNode are compared in lower case, so
                // "Search" or "False" also match.
                if (nodeValue == "root" && data.ContainsKey("Action") && data["Action"].ToString().ToLower() == "search" && data.ContainsKey("ClickNode") && data["ClickNode"].ToString().ToLower() == "false")
                {
                    SearchSql = defaultWhere;
                }
                else
                {
                    // Any other node filters on SearchType equal to the escaped node value, while
                    // root uses the exclusion. OrderSql is added in both cases.
                    SearchSql = (nodeValue == "root" ? defaultWhere : "SearchInfoAA.SearchType ='" + EscapeSql(nodeValue) + "' and  SearchInfoAA.Name not in('基础档案','选单列表','单据','报表') ");
                    SearchSql += OrderSql;
                }
            }
        }
        #region ITree 接口
        public string AddUrl
        {
            get { return ""; }
        }

        public Ufida.T.BAP.Web.Base.AjaxAction.ResponseData AjaxClickEvent(Dictionary<string, object> data)
        {
            // NodeValue, PageIndex and PageSize are read by indexing the dictionary, so each key
            // must be present or the lookup throws.
            string nodeValue = data["NodeValue"].ToString();
            // The root here uses the same exclusion, so a root click hides the four built-in categories
            // as the other paths do.
            string whereSql = nodeValue == "root" ? defaultWhere : "SearchInfoAA.SearchType ='" + EscapeSql(nodeValue) + "' and  SearchInfoAA.Name not in('基础档案','选单列表','单据','报表') ";
            whereSql += OrderSql;
            // The selected columns follow the list's column settings for this business code.
            string selectFields = ColumnSetHelp.GetSelectFieldsByColumnSet("SearchInfoAA", "SearchInfoAA", this.BusinessCode); 
            // The page index and size are set and applied with `UpdatePageSize` before `FindPage`,
            // so the query returns that page.
            PageIndex = Convert.ToInt32(data["PageIndex"]);
            PageSize = Convert.ToInt32(data["PageSize"]);
            UpdatePageSize();
            Ufida.T.EAP.Data.UFTable dt = this.FindPage(selectFields, whereSql);
            return new ResponseData()
            {
                Data = dt
            };
        }


        /// <summary>
        /// Tree deletion is accepted but does nothing.
        /// </summary>
        public void Delete(object value, int level)
        {

        }

        public string FunctionCode
        {
            get { return ""; }
        }


        public IList<TreeNodeInfo> GetData(object value, int level)
        {
            ISearchInfoService svc = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(ISearchInfoService)) as ISearchInfoService;
            // An empty parent selects the top level of the tree.
            Ufida.T.EAP.Data.UFTable dt = svc.FindTableByParent("ID,Name,title,EndGrade", value.ToString() == "root" ? "" : value.ToString());
            IList<TreeNodeInfo> lst = new List<TreeNodeInfo>();
            if (dt != null && dt.Count > 0)
            {
                for (int i = 0; i < dt.Count; i++)
                {
                    // A node is a leaf when EndGrade is 1. It shows the title and carries the row
                    // ID as its value.
                    TreeNodeInfo item = new TreeNodeInfo()
                    {
                        IsLeaf = Convert.ToInt32(dt[i]["EndGrade"]) == 1 ? true : false,
                        Text = string.Format("{0}", dt[i]["title"]),
                        Value = dt[i]["ID"].ToString()
                    };
                    lst.Add(item);
                }
            }
            return lst;

        }

        public string RootName
        {
            get { return "查询分类树"; }
        }

        public bool Visible
        {
            get { return true; }
        }
        #endregion

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
