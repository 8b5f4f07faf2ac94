// Stand-in for the platform's batch update of an archive (Ufida.T.EAP.Interface.IUpdateValidate) on the archive's table: the
// fields are columns of it, a DTO's field in the condition ("InventoryDTO.Code") is its column, several fields go comma-separated
// with their values in the same order (an empty value leaves its field), and a number field takes a formula "+n", "-n", "*n",
// "/n" or "=n" on its value.
using System;
using System.Data;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;

namespace Ufida.T.EAP.Interface
{
    public class UpdateValidate : IUpdateValidate
    {
        /// <summary>The rows the condition selects (id, code, name) in [0]; no rule of the table refuses a value here, so [1] (name, error
        /// code, value) stays empty.</summary>
        public UFTable[] Validate(Ufida.T.EAP.Domains.DTO dto, string fieldName, string value, string where, string tableName)
        {
            string own = dto.GetType().Name + ".";
            DataTable rows = DBSessionFactory.getDBSession().findDataTable("select id, code, name from " + tableName
                + " where " + System.Text.RegularExpressions.Regex.Replace(where, @"\b" + own.Replace(".", @"\."), "", System.Text.RegularExpressions.RegexOptions.IgnoreCase));
            var refused = new DataTable();
            refused.Columns.Add("Name");
            refused.Columns.Add("ErrorCode");
            refused.Columns.Add("OperatingValue");
            return new[] { new UFTable(rows), new UFTable(refused) };
        }

        public void Update(string fieldName, string value, UFTable rows, string tableName)
        {
            string[] ids = rows.DataTable.Rows.Cast<DataRow>().Select(r => r["id"].ToString()).ToArray();
            if (ids.Length == 0)
                return;
            string[] fields = fieldName.Split(',');
            string[] values = fields.Length > 1 ? value.Split(',') : new[] { value };
            DataTable columns = DBSessionFactory.getDBSession().findDataTable("select * from " + tableName + " where 1=0");
            DBSession session = DBSessionFactory.getDBSession();
            var sets = new System.Collections.Generic.List<string>();
            for (int i = 0; i < fields.Length && i < values.Length; i++)
            {
                string field = fields[i].Trim(), v = values[i];
                if (fields.Length > 1 && v == "")
                    continue;
                DataColumn column = columns.Columns[field];
                if (column == null)
                    throw new ArgumentException("The table " + tableName + " has no field " + field);
                bool number = column.DataType != typeof(string) && column.DataType != typeof(DateTime) && column.DataType != typeof(bool);
                if (number && v.Length > 0 && "+-*/=".IndexOf(v[0]) >= 0)
                {
                    string operand = v.Substring(1);
                    session.addParamenter("v" + i, operand == "" ? null : (object)decimal.Parse(operand, System.Globalization.CultureInfo.InvariantCulture));
                    sets.Add("\"" + column.ColumnName + "\" = " + (v[0] == '=' ? "@v" + i : "coalesce(\"" + column.ColumnName + "\", 0) " + v[0] + " @v" + i));
                }
                else
                {
                    session.addParamenter("v" + i, v);
                    sets.Add("\"" + column.ColumnName + "\" = @v" + i);
                }
            }
            if (sets.Count == 0)
                return;
            session.addParamenter("ids", ids);
            session.executeNonQuery("update " + tableName + " set " + string.Join(", ", sets) + " where id = any(@ids)");
        }
    }
}
