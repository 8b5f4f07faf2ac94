using System.Collections.Generic;
using System.Data;
using Ufida.T.BAP.BusinessApplication.Report.Execution;
using Ufida.T.EAP.Dal;
using Ufida.T.SA.Report.Interface;

namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// The report named SaleOrderOverViewExecuteRpt by NewSaleReportFactory: the template's own query, as the report's
    /// solution and search plan define it, with no SQL of its own.
    /// </summary>
    public class SaleOrderOverViewExecuteRpt : ExecutionReportTemplateBase, ISaleOrderOverViewExecuteRpt
    {
        /// <summary>The totals of the user's last run of the report: one row, each number column of its work table summed.</summary>
        public DataTable FindTotalValue(string reportName, string userId)
        {
            string table = ("TEMP_" + reportName + "_" + userId).Replace('-', '_');
            DBSession session = DBSessionFactory.getDBSession();
            var sums = new List<string>();
            foreach (DataColumn column in session.findDataTable("select * from " + table + " where 1=0").Columns)
                if (column.DataType == typeof(decimal) && column.ColumnName != "rowindex")
                    sums.Add("coalesce(sum(" + column.ColumnName + "), 0) as " + column.ColumnName);
            return sums.Count == 0 ? new DataTable() : session.findDataTable("select " + string.Join(",", sums.ToArray()) + " from " + table);
        }
    }
}
