// Stand-in for the platform's report page controller with a simple search (Ufida.T.BAP.Web.Report.ReportWithSimpleSearch):
// the page's report context, its search manager and controls, and the steps the report host runs in order (Init, InitPage,
// InitColumn, the simple-search events, the report through its factory, Render); a page overrides the steps it changes. The base
// Init reads the report's solution and the user's current plan of its search; the base Render builds the page's model: the rows of
// the report's work table, its columns as the model-building hooks leave them, and the header and footer items the user shows.
using System;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.UI;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.Report;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Report.DTO;

namespace Ufida.T.BAP.Web.Report
{
    public class ReportWithSimpleSearch
    {
        public System.Web.SessionState.HttpSessionState Session
        {
            get { return HttpContext.Current == null ? null : HttpContext.Current.Session; }
        }
        /// <summary>A carried item as the header/footer item the report model shows.</summary>
        public Ufida.T.EAP.Report.DTO.ReportDataItem ConvertToReportDataItem(CarriedItemInfo item)
        {
            return new Ufida.T.EAP.Report.DTO.ReportDataItem { ShowedName = item.ShowedName, ShowedValue = item.ShowedValue };
        }
        /// <summary>Keeps a carried item for the report being built (the print model reads them).</summary>
        public void InsertReportUserDef(CarriedItemInfo item)
        {
            CarriedItems.Add(item);
        }
        /// <summary>The page's filter bar: its filter controls ("filter table" mode).</summary>
        public Ufida.T.EAP.SearchControl.SearchPlanControl ReportControl { get { return SearchManager.SearchControl; } }
        /// <summary>The filter bar's pick-lists depend on each other.</summary>
        public bool IsFilterLinkage { get; set; }
        /// <summary>The report checks a row's link before it opens it.</summary>
        public bool IsCheckLinkUrl { get; set; }
        public List<CarriedItemInfo> CarriedItems = new List<CarriedItemInfo>();
        public ReportWithSimpleSearch()
        {
            SearchManager = new SearchManager();
        }

        public TReportControllerContext Context { get; set; }
        public SearchManager SearchManager { get; set; }
        public Ufida.T.EAP.SearchControl.SearchPlanControl SearchControl
        {
            get { return SearchManager.SearchControl; }
        }
        public SearchStyle CurrentSearchStyle { get; set; }
        /// <summary>The page changed the report solution (the host saves it); a page may work it out itself.</summary>
        protected virtual bool ReportSolutionChange { get; set; }
        /// <summary>The page the report shows on.</summary>
        public Page UIPage { get; set; }

        public HttpRequest Request
        {
            get { return HttpContext.Current == null ? null : HttpContext.Current.Request; }
        }

        /// <summary>Takes the page's context; a context without a solution or plan gets the report's solution and the user's current
        /// plan of its search, one plan object for both.</summary>
        public virtual void Init(TReportControllerContext reportContext)
        {
            Context = reportContext;
            if (Context.ReportSolution == null)
                Context.ReportSolution = Ufida.T.EAP.ReportModel.TReportControler.GetReportSolutionFromName(Context.ReportName, Context.UserID);
            if (string.IsNullOrEmpty(Context.SearchName))
                Context.SearchName = Context.ReportSolution.SearchName ?? Context.ReportName;
            SearchManager.SearchName = Context.SearchName;
            if (Context.SearchPlanInfo == null || Context.SearchPlanInfo.SearchPlanItems.Count == 0)
            {
                SearchPlanInfo plan = Context.SearchService.GetCurrentSearchPlan(Context.SearchName, SearchStyle.Report, Context.UserID);
                if (plan.GroupItemInfos.Count == 0 && Context.ReportSolution.SearchPlanInfo != null)
                    plan.GroupItemInfos = Context.ReportSolution.SearchPlanInfo.GroupItemInfos;
                Context.SearchPlanInfo = plan;
            }
            Context.ReportSolution.SearchPlanInfo = Context.SearchPlanInfo;
        }

        public virtual void InitPage()
        {
        }

        public virtual void InitColumn()
        {
        }

        public virtual void InitSearchInfo()
        {
        }

        public virtual void SetState()
        {
        }

        /// <summary>Builds the page's model (CreateReportModel) from the report's rows.</summary>
        public virtual void Render()
        {
            CreateReportModel();
        }

        public virtual FilterContext GetFilterContext()
        {
            return null;
        }

        public virtual UserDefinedInfo GetUserDefinedInfo()
        {
            return new UserDefinedInfo();
        }

        protected virtual void AddAndSetReportParameterDefine()
        {
        }

        protected virtual void AddDelegateMethodToReportHelper()
        {
        }

        protected virtual void RegisterEventAndHandleSimpleSearch()
        {
        }

        protected virtual void ClearSimpleSearchValueWhenAdvancedSearchClick()
        {
        }

        protected virtual IList<CarriedItemInfo> HandleTable_UserDef(IList<CarriedItemInfo> userDefs)
        {
            return userDefs;
        }

        protected virtual void HandleAssociateSearch(CarriedItemInfo item)
        {
        }

        protected virtual void SetCtxStateWhenViewInit(Dictionary<string, bool> state)
        {
        }

        /// <summary>The rows' answer of the report service for this page (rows in its work table, flags for the page).</summary>
        public Ufida.T.BAP.Base.Report.ReportQueryResult QueryResult { get; set; }

        public virtual void InitReportControl()
        {
        }

        /// <summary>The rows of the report's work table, its columns (hooked pages change them first) and its header and footer items.</summary>
        public virtual void CreateReportModel()
        {
            ReportColumns = new List<Ufida.T.EAP.ReportModel.ReportTableColumnInfo>();
            foreach (Ufida.T.EAP.ReportModel.ReportTableColumnInfo column in Context.ReportSolution.Columns)
                ReportColumns.Add(column.Clone());
            var groups = Ufida.T.EAP.ReportModel.TReportControler.GetGroupColumnInfoCollectionFromReportSolution(Context.ReportSolution).GroupColumnInfos;
            Context.ReportHelper.Instance.BeforeModelBuilded(groups, ReportColumns);
            ReportData = QueryResult == null || string.IsNullOrEmpty(QueryResult.DbTempTableName) ? new DataTable()
                : Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findDataTable("select * from " + QueryResult.DbTempTableName + " order by rowindex");
            BuildTable_UserDef();
        }

        /// <summary>The rows the report gave, as the page shows them.</summary>
        public DataTable ReportData { get; private set; }
        /// <summary>The report's columns, as the page shows them.</summary>
        public List<Ufida.T.EAP.ReportModel.ReportTableColumnInfo> ReportColumns { get; private set; }

        /// <summary>The user's header and footer items of the report, with the values the page gives them.</summary>
        protected virtual void BuildTable_UserDef()
        {
            var service = (Ufida.T.EAP.Report.Interface.IReportCarriedItem)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.Report.Interface.IReportCarriedItem));
            IList<CarriedItemInfo> items = service.GetShowedDefinedCarriedItems(Context.ReportName, Context.UserID);
            foreach (CarriedItemInfo item in items)
                HandleAssociateSearch(item);
            items = HandleTable_UserDef(items);
            if (items == null)
                return;
            foreach (CarriedItemInfo item in items)
            {
                if (item.Position == (int)Ufida.T.EAP.Report.Model.ReportPosition.Footer)
                    Context.ReportHelper.Instance.TableFooter_UserDef.Add(ConvertToReportDataItem(item));
                else
                    Context.ReportHelper.Instance.TableHeader_UserDef.Add(ConvertToReportDataItem(item));
                InsertReportUserDef(item);
            }
        }

        /// <summary>
        /// Runs the report page the way the platform's report page does: PreLoad, Init, the view's states, the search steps, InitPage
        /// and InitColumn, the report through its factory (with the page's filter context and user-defined info), the report
        /// parameters and model hooks, the toolbar's action the page posted (__ACTION, to OperateEntry), Render; a changed solution is saved. The controller stays in the session for the page's
        /// ajax calls.
        /// </summary>
        public void Execute(TReportControllerContext context, IReportQuery factory, ReportSearchType searchType)
        {
            if (this is ReportBasic)
                ((ReportBasic)this).PreLoad();
            Init(context);
            SetCtxStateWhenViewInit(Context.CtxState);
            InitSearchInfo();
            SearchManager.BindSearchPlan(Context.SearchPlanInfo);
            InitPage();
            RegisterEventAndHandleSimpleSearch();
            if (CurrentSearchStyle != SearchStyle.Simple)
                ClearSimpleSearchValueWhenAdvancedSearchClick();
            SetState();
            InitColumn();
            var query = new ReportQueryContext
            {
                ReportName = Context.ReportName, UserID = Context.UserID, SearchPlanInfo = Context.SearchPlanInfo, ReportSolution = Context.ReportSolution,
                UrlString = ToQueryString(Context.QueryString), ReportSearchType = searchType, FilterContext = GetFilterContext(), UserDefinedInfo = GetUserDefinedInfo()
            };
            if (Context.CtxState["CanShowReportData"])
            {
                QueryResult = factory.Execute(query);
                ReadColumnsTheRunLaidOut();
            }
            AddAndSetReportParameterDefine();
            AddDelegateMethodToReportHelper();
            InitReportControl();
            string action = Request == null ? null : Request.Form["__ACTION"];
            if (!string.IsNullOrEmpty(action))
                OperateEntry(UIPage, new ActionEventArgs(action));
            Render();
            if (ReportSolutionChange)
                Context.ReportService.EditReportSolution(Context.ReportSolution);
            if (Session != null)
                Session[GetType().FullName] = this;
        }

        /// <summary>A report whose run lays out its solution's columns anew (stock age's brackets, capital occupancy's periods) shows the
        /// columns as the run left them; those it kept keep what the page set on them.</summary>
        private void ReadColumnsTheRunLaidOut()
        {
            List<Ufida.T.EAP.ReportModel.ReportTableColumnInfo> stored = Ufida.T.EAP.ReportModel.TReportControler.GetReportSolutionFromName(Context.ReportName, Context.UserID).Columns;
            var shown = new Dictionary<string, Ufida.T.EAP.ReportModel.ReportTableColumnInfo>();
            foreach (Ufida.T.EAP.ReportModel.ReportTableColumnInfo column in Context.ReportSolution.Columns)
                if (column.id != null)
                    shown[column.id] = column;
            if (stored.Count == 0 || stored.Count == shown.Count && stored.TrueForAll(c => shown.ContainsKey(c.id)))
                return;
            List<Ufida.T.EAP.ReportModel.ReportTableColumnInfo> columns = stored.ConvertAll(c => shown.ContainsKey(c.id) ? shown[c.id] : c);
            columns.AddRange(Context.ReportSolution.Columns.FindAll(c => c.id == null));
            Context.ReportSolution.Columns = columns;
        }

        private static string ToQueryString(System.Collections.Specialized.NameValueCollection values)
        {
            var parts = new List<string>();
            foreach (string key in values.AllKeys)
                if (key != null)
                    parts.Add(HttpUtility.UrlEncode(key) + "=" + HttpUtility.UrlEncode(values[key]));
            return string.Join("&", parts.ToArray());
        }

        protected virtual void OperateEntry(object sender, ActionEventArgs args)
        {
        }

        /// <summary>The url, menu code and title a drill-down from a row opens: as they come, unless the page changes them.</summary>
        public virtual string[] SetBeforeAssociateSpecialInfo(Ufida.T.BAP.Web.Util.UrlInfo url, string code, string title)
        {
            return new string[] { url == null ? null : url.Url, code, title };
        }
    }
}
