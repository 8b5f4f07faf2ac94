// Stand-in for the platform's data table wrapper (Ufida.T.EAP.Data.UFDataTable): the rows of a search.
using System;
using System.Data;

namespace Ufida.T.EAP.Data
{
    [Serializable]
    public class UFDataTable
    {
        public UFDataTable(DataTable dataTable)
        {
            DataTable = dataTable;
        }

        public DataTable DataTable { get; set; }

        public int Count
        {
            get { return DataTable == null ? 0 : DataTable.Rows.Count; }
        }

        public UFDataRow this[int index]
        {
            get { return new UFDataRow(DataTable.Rows[index]); }
        }
    }
}
