// Stand-in implementation of the platform's metadata export helper (IDTOPersisterHelper): the rows of a DTO's table
// that the where text picks, as SQL that puts them into another database (each row deleted by id, then inserted).
using System;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using Ufida.T.EAP.Dal;

namespace Ufida.T.EAP.Query.Interface
{
    public class DTOPersisterHelper : IDTOPersisterHelper
    {
        public string GetExportMetaSql(string dtoName, string whereSql)
        {
            string table = DTOTables.TableOfName(dtoName);
            if (table == null)
                throw new NotSupportedException("No table is known for the DTO " + dtoName);
            DataTable rows = DBSessionFactory.getDBSession().findDataTable("select * from " + table + (string.IsNullOrWhiteSpace(whereSql) ? "" : " where " + whereSql));
            var script = new StringBuilder();
            string columns = string.Join(",", rows.Columns.Cast<DataColumn>().Select(c => "[" + c.ColumnName + "]"));
            foreach (DataRow row in rows.Rows)
            {
                if (rows.Columns.Contains("id"))
                    script.Append("delete from " + table + " where id=" + Literal(row["id"]) + "\r\n");
                script.Append("insert into " + table + " (" + columns + ") values (" + string.Join(",", row.ItemArray.Select(Literal)) + ")\r\n");
            }
            return script.ToString();
        }

        private static string Literal(object value)
        {
            if (value == null || value == DBNull.Value)
                return "NULL";
            if (value is bool)
                return (bool)value ? "1" : "0";
            if (value is DateTime)
                return "'" + ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture) + "'";
            if (value is IFormattable && !(value is Guid))
                return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
            return "N'" + value.ToString().Replace("'", "''") + "'";
        }
    }
}
