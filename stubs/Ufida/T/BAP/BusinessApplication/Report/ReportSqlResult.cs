// Stand-in for the platform's interpreted report SQL (Ufida.T.BAP.BusinessApplication.Report.ReportSqlResult): the pieces a report joins into its statement.
using System;

namespace Ufida.T.BAP.BusinessApplication.Report
{
    [Serializable]
    public class ReportSqlResult
    {
        /// <summary>The select list, without "select".</summary>
        public string SelectSql { get; set; }
        /// <summary>" from root ..." with the joins the other pieces need.</summary>
        public string JoinSql { get; set; }
        /// <summary>" where ..." (at least " where 1=1").</summary>
        public string WhereSql { get; set; }
        /// <summary>The group-by list, without "group by".</summary>
        public string GroupBySql { get; set; }
        /// <summary>" order by ..." or empty.</summary>
        public string OrderBySql { get; set; }
        /// <summary>" and ..." row-permission conditions, or empty.</summary>
        public string DataAuthSql { get; set; }
    }
}
