// Stand-in for the platform's SQL context of execution reports (Ufida.T.BAP.BusinessApplication.Report.ExecutionReportSqlContext).
using System;

namespace Ufida.T.BAP.BusinessApplication.Report
{
    [Serializable]
    public class ExecutionReportSqlContext : ReportSqlContext
    {
    }
}
