// Stand-in for the platform's report page context (Ufida.T.BAP.Web.Report.TReportControllerContext): the report a page
// shows, for whom, with which plan and solution, and the report and search services and helper the page works with.
using System.Collections.Generic;
using System.Collections.Specialized;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.EAP.ReportModel;

namespace Ufida.T.BAP.Web.Report
{
    public class TReportControllerContext
    {
        public TReportControllerContext()
        {
            QueryString = new NameValueCollection();
            SearchPlanInfo = new SearchPlanInfo();
            CtxState = new Dictionary<string, bool> { { "CanShowReportData", true }, { "IsReportAssociate", false }, { "IsReportSearchClicked", false }, { "UseDefaultUserSolution", true } };
            ReportService = new TReportService();
            ReportHelper = new TReportHelper();
            SearchService = new SearchService();
        }

        public string ReportName { get; set; }
        public string SearchName { get; set; }
        public string UserID { get; set; }
        public NameValueCollection QueryString { get; set; }
        public SearchPlanInfo SearchPlanInfo { get; set; }
        public ReportSolution ReportSolution { get; set; }
        /// <summary>Page states by name: the report's rows are shown, the page was opened by a drill-down, the user clicked search,
        /// the user's default solution is used.</summary>
        public Dictionary<string, bool> CtxState { get; set; }
        public TReportService ReportService { get; set; }
        public TReportHelper ReportHelper { get; set; }
        public ISearchService SearchService { get; set; }
    }
}
