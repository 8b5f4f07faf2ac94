// Stand-in for the platform's grid column (Ufida.T.EAP.WebControls.Grid.TongColumn): a SmartGrid column, editable when made by CreateColumn.
using Smart.Web.UI.WebControls;

namespace Ufida.T.EAP.WebControls.Grid
{
    public class TongColumn : SmartGridColumn
    {
        /// <summary>A column declared in a page's markup.</summary>
        public TongColumn()
        {
        }

        public TongColumn(string dataField, string caption) : base(dataField, caption)
        {
        }

        public string EditType { get; set; }
        public bool AllowSorting { get; set; }

        public static TongColumn CreateColumn(string dataField, string caption, string editType)
        {
            return new TongColumn(dataField, caption) { EditType = editType };
        }
    }
}
