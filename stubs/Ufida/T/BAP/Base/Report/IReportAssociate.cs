// Stand-in for the platform's drill-down contract (Ufida.T.BAP.Base.Report.IReportAssociate): a source report tells which detail rows a clicked row stands for.
namespace Ufida.T.BAP.Base.Report
{
    public interface IReportAssociate
    {
        ReportAssociateResult ExecuteAssociate(ReportQueryContext c);
    }
}
