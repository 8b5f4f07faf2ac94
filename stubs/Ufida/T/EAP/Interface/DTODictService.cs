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
            Export(table, table.Where, new object[0], script);
            return script.ToString();
        }

        /// <summary>The rows of the table that the filter picks: its {n} are the values given, passed as parameters.</summary>
        private static void Export(TableExportSQLInfo table, string where, object[] values, StringBuilder script)
        {
            DBSession session = DBSessionFactory.getDBSession();
            for (int i = 0; i < values.Length; i++)
            {
                where = where.Replace("'{" + i + "}'", "@p" + i).Replace("{" + i + "}", "@p" + i);
                session.addParamenter("@p" + i, values[i]);
            }
            DataTable rows = session.findDataTable("select * from " + table.TableName + (string.IsNullOrWhiteSpace(where) ? "" : " where " + where));
            if (!string.IsNullOrEmpty(table.Memo))
                script.AppendLine(table.Memo);
            string columns = string.Join(",", rows.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            foreach (DataRow row in rows.Rows)
            {
                script.AppendLine("insert into " + table.TableName + " (" + columns + ") values (" + string.Join(",", row.ItemArray.Select(Literal)) + ");");
                if (table.SubTabls == null)
                    continue;
                foreach (TableExportSQLInfo child in table.SubTabls)
                    Export(child, child.Where, (child.RelatedParentFields ?? "").Split(',').Select(f => row[f.Trim()]).ToArray(), script);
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
