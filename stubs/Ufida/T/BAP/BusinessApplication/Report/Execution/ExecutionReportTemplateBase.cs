// Stand-in for the platform's execution-report template (Ufida.T.BAP.BusinessApplication.Report.Execution.ExecutionReportTemplateBase).
namespace Ufida.T.BAP.BusinessApplication.Report.Execution
{
    public abstract class ExecutionReportTemplateBase : ReportTemplateBase<ExecutionReportSqlContext>
    {
    }
}
