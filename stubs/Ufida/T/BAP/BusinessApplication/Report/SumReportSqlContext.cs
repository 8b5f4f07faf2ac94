// Stand-in for the platform's SQL context of summary reports (Ufida.T.BAP.BusinessApplication.Report.SumReportSqlContext).
using System;

namespace Ufida.T.BAP.BusinessApplication.Report
{
    [Serializable]
    public class SumReportSqlContext : ReportSqlContext
    {
    }
}
