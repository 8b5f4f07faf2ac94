// Stand-in for the platform's SQL context of account-book reports (Ufida.T.BAP.BusinessApplication.Report.AccountReportSqlContext).
using System;

namespace Ufida.T.BAP.BusinessApplication.Report
{
    [Serializable]
    public class AccountReportSqlContext : ReportSqlContext
    {
    }
}
