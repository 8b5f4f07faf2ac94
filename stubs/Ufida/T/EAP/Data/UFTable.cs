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

        public void Clear()
        {
            if (DataTable != null)
                DataTable.Clear();
        }
    }
}
