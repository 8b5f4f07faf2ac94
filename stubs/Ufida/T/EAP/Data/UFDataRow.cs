// Stand-in for the platform's row of a query result (Ufida.T.EAP.Data.UFDataRow): values by column name or position.
using System.Data;

namespace Ufida.T.EAP.Data
{
    public class UFDataRow
    {
        /// <summary>The number of columns.</summary>
        public int Count { get { return row.Table.Columns.Count; } }
        private readonly DataRow row;

        public UFDataRow(DataRow row)
        {
            this.row = row;
        }

        /// <summary>The value of the column (any case), null for DBNull.</summary>
        public object this[string column]
        {
            get { return Value(row[column]); }
            set { row[column] = value; }
        }

        public object this[int index]
        {
            get { return Value(row[index]); }
        }

        public object GetValue(int index)
        {
            return this[index];
        }

        private static object Value(object value)
        {
            return value == System.DBNull.Value ? null : value;
        }
    }
}
