// Stand-in for the platform's report request (Ufida.T.BAP.Base.Report.ReportQueryContext): what the report page sends to the report service.
using System;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.ReportModel;

namespace Ufida.T.BAP.Base.Report
{
    [Serializable]
    public class ReportQueryContext
    {
        public string ReportName { get; set; }
        public object UserID { get; set; }
        /// <summary>The search plan of the request (the filter the user chose).</summary>
        public SearchPlanInfo SearchPlanInfo { get; set; }
        /// <summary>The page's query string (drill-down arguments such as SourceReportName).</summary>
        public string UrlString { get; set; }
        public Ufida.T.BAP.Base.ReportSearchType ReportSearchType { get; set; }
        /// <summary>The report solution (columns, groups) the page shows.</summary>
        public ReportSolution ReportSolution { get; set; }
        public FilterContext FilterContext { get; set; }
        public PrintContext PrintContext { get; set; }
        public UserDefinedInfo UserDefinedInfo { get; set; }
        /// <summary>The work table the rows go to; made from the report name and user when not given.</summary>
        public string DbTempTableName { get; set; }
    }
}
