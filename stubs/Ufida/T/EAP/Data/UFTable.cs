// Stand-in for the platform's table wrapper (Ufida.T.EAP.Data.UFTable): a DataTable that the services hand back.
using System;
using System.Data;

namespace Ufida.T.EAP.Data
{
    [Serializable]
    public class UFTable
    {
        /// <summary>Fills the table with the DTOs given: a column for each of their public fields, a row for each DTO.</summary>
        public void setDTOsWithType(System.Collections.IList dtos)
        {
            DataTable = new DataTable();
            foreach (object dto in dtos)
            {
                foreach (var p in dto.GetType().GetProperties(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance))
                    if (p.GetIndexParameters().Length == 0 && !DataTable.Columns.Contains(p.Name) && (p.PropertyType.IsValueType || p.PropertyType == typeof(string)))
                        DataTable.Columns.Add(p.Name, Nullable.GetUnderlyingType(p.PropertyType) ?? p.PropertyType);
                DataRow row = DataTable.NewRow();
                foreach (DataColumn column in DataTable.Columns)
                {
                    var p = dto.GetType().GetProperty(column.ColumnName);
                    object value = p == null ? null : p.GetValue(dto, null);
                    row[column] = value ?? DBNull.Value;
                }
                DataTable.Rows.Add(row);
            }
        }

        public UFTable()
        {
        }

        /// <summary>A table of the DTOs given (see setDTOsWithType).</summary>
        public UFTable(System.Collections.IList dtos)
        {
            setDTOsWithType(dtos);
        }

        public UFTable(DataTable dataTable)
        {
            DataTable = dataTable;
        }

        public DataTable DataTable { get; set; }

        /// <summary>Where the table is one page of a longer result: the size of the whole (a service that pages fills it in).</summary>
        public PagePara PagePara { get; set; } = new PagePara();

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

        /// <summary>The DTO given, filled from the row as getDTO does.</summary>
        public Ufida.T.EAP.Domains.DTO getDTO_Ext(Ufida.T.EAP.Domains.DTO dto, int row)
        {
            return getDTO(dto, row, 0);
        }

        public void Clear()
        {
            if (DataTable != null)
                DataTable.Clear();
        }
    }
}
