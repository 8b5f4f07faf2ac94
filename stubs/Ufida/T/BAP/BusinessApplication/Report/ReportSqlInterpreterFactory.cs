// Stand-in for the platform's report SQL interpreter (Ufida.T.BAP.BusinessApplication.Report.ReportSqlInterpreterFactory<T>).
namespace Ufida.T.BAP.BusinessApplication.Report
{
    public static class ReportSqlInterpreterFactory<T> where T : ReportSqlContext
    {
        public static ReportSqlResult GetReportSqlResult(T context)
        {
            return ReportSqlInterpreter.Interpret(context, context is SumReportSqlContext || context is AccountReportSqlContext
                || (context is ExecutionReportSqlContext && context.ReportType == Ufida.T.EAP.ReportModel.ReportType.GroupReport));
        }
    }
}
