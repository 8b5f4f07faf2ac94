// Stand-in for the platform's report SQL helper (Ufida.T.BAP.BusinessApplication.Report.Util.ReportSqlBuilder): the WHERE clause of a search plan.
using System.Collections.Generic;

namespace Ufida.T.BAP.BusinessApplication.Report.Util
{
    public static class ReportSqlBuilder
    {
        public static Dictionary<string, string> GetLeftTableMapping(string table, string join, string parents, string on, string isRoot)
        {
            return Ufida.T.BAP.Util.ReportSqlBuilder.GetLeftTableMapping(table, join, parents, on, isRoot);
        }

        /// <summary>" where 1=1 and ..." from the context's search plan.</summary>
        public static string GetWhereSql(ReportSqlContext context)
        {
            return ReportSqlInterpreter.GetWhereSql(context);
        }
    }
}
