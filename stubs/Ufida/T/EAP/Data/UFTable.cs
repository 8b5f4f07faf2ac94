// Stand-in for the platform's table wrapper (Ufida.T.EAP.Data.UFTable): a DataTable that the services hand back.
using System;
using System.Data;

namespace Ufida.T.EAP.Data
{
    [Serializable]
    public class UFTable
    {
        public UFTable()
        {
        }

        public UFTable(DataTable dataTable)
        {
            DataTable = dataTable;
        }

        public DataTable DataTable { get; set; }

        /// <summary>Where the table is one page of a longer result: the size of the whole.</summary>
        public PagePara PagePara { get; set; }

        public int Count
        {
            get { return DataTable == null ? 0 : DataTable.Rows.Count; }
        }

        public UFDataRow this[int index]
        {
            get { return new UFDataRow(DataTable.Rows[index]); }
        }

        /// <summary>The table's DataRows (foreach over the table).</summary>
        public System.Collections.IEnumerator GetEnumerator()
        {
            return (DataTable == null ? new DataRow[0] : (System.Collections.IEnumerable)DataTable.Rows).GetEnumerator();
        }

        /// <summary>The DTO given, its fields set from the row's columns of the same names (any case).</summary>
        public Ufida.T.EAP.Domains.DTO getDTO(Ufida.T.EAP.Domains.DTO dto, int row, int mode)
        {
            foreach (DataColumn column in DataTable.Columns)
            {
                object value = DataTable.Rows[row][column];
                dto.SetFieldValue(column.ColumnName, value == DBNull.Value ? null : value);
            }
            return dto;
        }

        public void Clear()
        {
            if (DataTable != null)
                DataTable.Clear();
        }
    }
}
