// Stand-in for the platform's list-report template (Ufida.T.BAP.BusinessApplication.Report.Detail.DetailReportTemplateBase).
namespace Ufida.T.BAP.BusinessApplication.Report.Detail
{
    public abstract class DetailReportTemplateBase : ReportTemplateBase<DetailReportSqlContext>
    {
    }
}
