// Stand-in for the platform's builder of summary-report SQL contexts (Ufida.T.BAP.BusinessApplication.Report.SumReportSqlContextBuilder).
using Ufida.T.BAP.Base.Report;

namespace Ufida.T.BAP.BusinessApplication.Report
{
    public class SumReportSqlContextBuilder : ReportSqlContextBuilder<SumReportSqlContext>
    {
        public SumReportSqlContextBuilder(ReportQueryContext queryContext) : base(queryContext)
        {
        }
    }
}
