// Stand-in for the platform's report page controller with a simple search (Ufida.T.BAP.Web.Report.ReportWithSimpleSearch):
// the page's report context, its search manager and controls, and the steps the report host runs in order (Init, InitPage,
// InitColumn, the simple-search events, Render); a page overrides the steps it changes. The steps' own work (the
// platform's page model) is absent, so the base steps do nothing.
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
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

        public virtual void Init(TReportControllerContext reportContext)
        {
            Context = reportContext;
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

        public virtual void Render()
        {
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

        public virtual void CreateReportModel()
        {
        }

        protected virtual void BuildTable_UserDef()
        {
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
