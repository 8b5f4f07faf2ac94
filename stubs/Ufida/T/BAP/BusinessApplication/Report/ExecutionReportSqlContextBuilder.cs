// Stand-in for the platform's builder of execution-report SQL contexts (Ufida.T.BAP.BusinessApplication.Report.ExecutionReportSqlContextBuilder).
using Ufida.T.BAP.Base.Report;

namespace Ufida.T.BAP.BusinessApplication.Report
{
    public class ExecutionReportSqlContextBuilder : ReportSqlContextBuilder<ExecutionReportSqlContext>
    {
        public ExecutionReportSqlContextBuilder(ReportQueryContext queryContext) : base(queryContext)
        {
        }
    }
}
