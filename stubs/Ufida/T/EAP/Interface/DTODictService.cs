// Stand-in implementation of the DTO dictionary service (IDTODictService): scripts a table's rows, and those of its child tables, as INSERT statements.
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DTO;

namespace Ufida.T.EAP.Interface
{
    public class DTODictService : IDTODictService
    {
        public string ExportTableDataSQL(TableExportSQLInfo table)
        {
            var script = new StringBuilder();
            Export(table, table.Where, script);
            return script.ToString();
        }

        private static void Export(TableExportSQLInfo table, string where, StringBuilder script)
        {
            DataTable rows = DBSessionFactory.getDBSession().findDataTable("select * from " + table.TableName + (string.IsNullOrWhiteSpace(where) ? "" : " where " + where));
            if (!string.IsNullOrEmpty(table.Memo))
                script.AppendLine(table.Memo);
            string columns = string.Join(",", rows.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            foreach (DataRow row in rows.Rows)
            {
                script.AppendLine("insert into " + table.TableName + " (" + columns + ") values (" + string.Join(",", row.ItemArray.Select(Literal)) + ");");
                if (table.SubTabls == null)
                    continue;
                foreach (TableExportSQLInfo child in table.SubTabls)
                {
                    object[] parent = (child.RelatedParentFields ?? "").Split(',').Select(f => (object)Convert.ToString(row[f.Trim()], CultureInfo.InvariantCulture).Replace("'", "''")).ToArray();
                    Export(child, string.Format(child.Where, parent), script);
                }
            }
        }

        private static string Literal(object value)
        {
            if (value == null || value == DBNull.Value)
                return "NULL";
            if (value is bool)
                return (bool)value ? "1" : "0";
            if (value is DateTime)
                return "'" + ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "'";
            if (value is IFormattable && !(value is Guid))
                return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
            return "'" + value.ToString().Replace("'", "''") + "'";
        }
    }
}
