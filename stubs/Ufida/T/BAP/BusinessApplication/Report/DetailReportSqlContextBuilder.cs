// Stand-in for the platform's builder of list-report SQL contexts (Ufida.T.BAP.BusinessApplication.Report.DetailReportSqlContextBuilder).
using Ufida.T.BAP.Base.Report;

namespace Ufida.T.BAP.BusinessApplication.Report
{
    public class DetailReportSqlContextBuilder : ReportSqlContextBuilder<DetailReportSqlContext>
    {
        public DetailReportSqlContextBuilder(ReportQueryContext queryContext) : base(queryContext)
        {
        }
    }
}
