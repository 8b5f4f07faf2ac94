// Stand-in for the platform's summary-report template (Ufida.T.BAP.BusinessApplication.Report.Sum.SumReportTemplateBase).
namespace Ufida.T.BAP.BusinessApplication.Report.Sum
{
    public abstract class SumReportTemplateBase : ReportTemplateBase<SumReportSqlContext>
    {
    }
}
