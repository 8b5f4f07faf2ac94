// Stand-in for the platform grid's number/text column (Ufida.T.EAP.WebControls.Grid.NumTextColumn): a grid column of a field and its caption.
namespace Ufida.T.EAP.WebControls.Grid
{
    public class NumTextColumn : Smart.Web.UI.WebControls.SmartGridColumn
    {
        public NumTextColumn(string dataField, string caption) : base(dataField, caption)
        {
        }

        /// <summary>The column's number of digits (the editor's own setting, wider than the grid column's).</summary>
        public new int Precision { get; set; }
        public string FieldType { get; set; }
        /// <summary>The longest text the editor takes.</summary>
        public int MLength { get; set; }
    }
}
