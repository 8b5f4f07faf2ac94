/*
 * List controller for search plans, with a one-level tree of search types. During Ajax processing,
 * SearchSql and DefaultWhereSql are set to a filter that keeps plans whose userID is null or
 * equals the fixed GUID written in it. Only the root expands. Its children are leaves whose values
 * are search types. A click on one pages the plans whose search info has that type, combined with
 * SearchSql and ordering.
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
    /// SearchPlanInfo列表界面
    /// </summary>
    [ClientObject("Ufida.T.IDE.Client.SearchPlanInfoList")]
    public class SearchPlanInfoListController : Ufida.T.BAP.Web.BaseInfo.List.BaseInfoListController<ISearchPlanInfoService, SearchPlanInfoAA>, ITree
    {
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            AddJsFile(this.ControllerConfigFolder + "../Js/SearchPlanInfoList.js");
        }

        protected override void InitTemplateInfo()
        {
            base.InitTemplateInfo();
            if (!IsPostBack)
            {
                // On the first request the default filter matches every row.
                base.DefaultWhereSql = " 1=1 ";
            }
        }

        protected override void InitSearchSql()
        {
            // Only advanced search or export replaces SearchSql with the saved quick-search SQL.
            // Other requests leave it unchanged.
            if (this.GetQueryString("searchStyle") == "Advanced" || this.Action == "Export")
            {
                base.SearchSql = SearchControlManager.GetSeachSql("SearchPlanList", SearchStyle.Fast);
            }
        }

        protected override void InitAjaxProcess(Dictionary<string, object> data)
        {
            InitAjaxProcess_New(data);
        }
        protected void InitAjaxProcess_New(Dictionary<string, object> data)
        {
            base.InitAjaxProcess(data);

            // Set after base processing, so it replaces whatever the base left. The default filter
            // is made identical to it.
            base.SearchSql = " (userID is null or UserID='00000000-0000-0000-0000-000000000000') ";
            base.DefaultWhereSql = base.SearchSql;
        }

        #region ITree 接口
        public string AddUrl
        {
            get { return ""; }
        }

        public Ufida.T.BAP.Web.Base.AjaxAction.ResponseData AjaxClickEvent(Dictionary<string, object> data)
        {
            return AjaxClickEvent_New(data);
        }
        public ResponseData AjaxClickEvent_New(Dictionary<string, object> data)
        {
            string nodeValue = data["NodeValue"].ToString();//方案类型;
            string whereSql = " 1=1 ";
            // Non-root nodes keep only plans whose linked search info has the clicked SearchType.
            // The value is escaped before being placed inside quotes.
            if (nodeValue != "root")
                whereSql = "idSearchInfo in (select ID from Eap_SearchInfo_Ext where  SearchType='" + EscapeSql(nodeValue) + "')";

            // SearchSql is joined with "and", so it has to hold a complete condition such as the
            // user filter set by `InitAjaxProcess_New`.
            whereSql = whereSql + " and " + SearchSql;
            whereSql += OrderSql; //排序

            string selectFields = ColumnSetHelp.GetSelectFieldsByColumnSet("SearchPlanInfoAA", "SearchPlanInfoAA", this.BusinessCode); 
            // The page index and size are taken from the request and applied with `UpdatePageSize`
            // before the paged query.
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
            return GetData_New(value, level);
        }
        public IList<TreeNodeInfo> GetData_New(object value, int level)
        {
            IList<TreeNodeInfo> lst = new List<TreeNodeInfo>();
            // Only the root expands. A null or any other value gives no children, which keeps the
            // tree one level deep.
            if (value == null || value.ToString() != "root") return lst;

            ISearchPlanInfoService svc = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(ISearchPlanInfoService)) as ISearchPlanInfoService;
            Ufida.T.EAP.Data.UFTable dt = svc.FindTableByParent("ID,SearchType,Code,Title,EndGrade", "");
            if (dt == null || dt.Count == 0) return lst;

            for (int i = 0; i < dt.Count; i++)
            {
                // Every node is a leaf. It shows Code and Title separated by a space, and its
                // value is the SearchType that `AjaxClickEvent_New` reads back as NodeValue.
                TreeNodeInfo item = new TreeNodeInfo()
                {
                    IsLeaf = true,
                    Text = string.Format("{0} {1}", dt[i]["Code"], dt[i]["Title"]),
                    Value = dt[i]["SearchType"].ToString()
                };
                lst.Add(item);
            }

            return lst;
        }

        public string RootName
        {
            get { return "查询"; }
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
            // A null value stays null. Otherwise single quotes are doubled so the value stays one
            // SQL string literal.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
