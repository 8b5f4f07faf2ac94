// Stand-in for the platform's execution-report template (Ufida.T.BAP.BusinessApplication.Report.Execution.ExecutionReportTemplateBase):
// the report's SQL with the search's voucher date range in place of {$BeginDate} and {$EndDate} (the expressions that split a report's
// amounts into before and within the range).
using Ufida.T.EAP.QueryExt.DTO;

namespace Ufida.T.BAP.BusinessApplication.Report.Execution
{
    public abstract class ExecutionReportTemplateBase : ReportTemplateBase<ExecutionReportSqlContext>
    {
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            string sql = base.GetReportSql(sqlResult);
            if (!sql.Contains("{$BeginDate}") && !sql.Contains("{$EndDate}"))
                return sql;
            SearchPlanItem range = sqlContext.SearchPlanItems["VoucherDate"];
            string begin = range == null || string.IsNullOrEmpty(range.BeginValue) ? "1900-01-01" : range.BeginValue;
            string end = range == null || string.IsNullOrEmpty(range.EndValue) ? "9999-12-31" : range.EndValue;
            return sql.Replace("{$BeginDate}", "'" + System.DateTime.Parse(begin).ToString("yyyy-MM-dd 00:00:00") + "'")
                .Replace("{$EndDate}", "'" + System.DateTime.Parse(end).ToString("yyyy-MM-dd 23:59:59") + "'");
        }
    }
}
