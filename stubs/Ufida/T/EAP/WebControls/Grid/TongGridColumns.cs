// Stand-in for the platform grid's column collection (Ufida.T.EAP.WebControls.Grid): finding a column by name and inserting one, on the grid's column list.
using System;
using System.Collections.Generic;
using Smart.Web.UI.WebControls;

namespace Ufida.T.EAP.WebControls.Grid
{
    public static class TongGridColumns
    {
        /// <summary>The column whose ColumnName (else DataField) is the name, in any case; null when there is none.</summary>
        public static SmartGridColumn FromColumnName(this List<SmartGridColumn> columns, string name)
        {
            return columns.Find(c => string.Equals(c.ColumnName ?? c.DataField, name, StringComparison.OrdinalIgnoreCase));
        }

        public static void AddAt(this List<SmartGridColumn> columns, int index, SmartGridColumn column)
        {
            columns.Insert(index, column);
        }
    }
}
