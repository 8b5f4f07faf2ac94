// Stand-in for the platform's SQL script writer (Ufida.T.EAP.HelperLibrary.GenerateSQLHelper): an insert statement for each row of
// a table, with the columns not left out (the names given) and the values as SQL literals.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;

namespace Ufida.T.EAP.HelperLibrary
{
    public static class GenerateSQLHelper
    {
        public static string GenerateSQLByDataTable(IList<string> excludedColumns, string tableName, DataTable table)
        {
            var sql = new StringBuilder();
            List<DataColumn> columns = table.Columns.Cast<DataColumn>().Where(c => !excludedColumns.Any(x => string.Equals(x, c.ColumnName, StringComparison.OrdinalIgnoreCase))).ToList();
            foreach (DataRow row in table.Rows)
                sql.AppendLine("insert into " + tableName + " (" + string.Join(",", columns.Select(c => c.ColumnName)) + ") values ("
                    + string.Join(",", columns.Select(c => Literal(row[c]))) + ")");
            return sql.ToString();
        }

        private static string Literal(object value)
        {
            if (value == null || value == DBNull.Value)
                return "null";
            if (value is bool)
                return (bool)value ? "1" : "0";
            if (value is DateTime)
                return "'" + ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss") + "'";
            if (value is string || value is Guid || value.GetType().IsEnum)
                return "N'" + value.ToString().Replace("'", "''") + "'";
            return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
