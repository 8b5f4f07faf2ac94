// Stand-in for the platform's report search dialog context (Ufida.T.BAP.Web.Report.TReportSearchControllerContext): the report and search the dialog serves.
namespace Ufida.T.BAP.Web.Report
{
    public class TReportSearchControllerContext
    {
        public string ReportName { get; set; }
        public string SearchName { get; set; }
        public string UserID { get; set; }
    }
}
