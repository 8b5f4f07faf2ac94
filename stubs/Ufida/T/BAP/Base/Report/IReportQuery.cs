// Stand-in for the platform report runtime's query entry (Ufida.T.BAP.Base.Report.IReportQuery): a domain's report factory.
namespace Ufida.T.BAP.Base.Report
{
    public interface IReportQuery
    {
        ReportQueryResult Execute(ReportQueryContext c);
    }
}
