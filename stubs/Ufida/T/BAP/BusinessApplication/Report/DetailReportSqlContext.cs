// Stand-in for the platform's SQL context of list reports (Ufida.T.BAP.BusinessApplication.Report.DetailReportSqlContext).
using System;

namespace Ufida.T.BAP.BusinessApplication.Report
{
    [Serializable]
    public class DetailReportSqlContext : ReportSqlContext
    {
    }
}
