// Stand-in for the third-party grid column (Smart.Web.UI.WebControls.SmartGridColumn): the settings a column is built with.
using System.Web.UI.WebControls;

namespace Smart.Web.UI.WebControls
{
    public class SmartGridColumn
    {
        /// <summary>A column declared in a page's markup (Columns of the grid).</summary>
        public SmartGridColumn()
        {
            Visible = true;
        }

        public SmartGridColumn(string dataField, string caption) : this()
        {
            DataField = dataField;
            Caption = caption;
        }

        public string DataField { get; set; }
        public string Caption { get; set; }
        public string HeaderText { get { return Caption; } set { Caption = value; } }
        public Unit Width { get; set; }
        public HorizontalAlign HorizontalAlign { get; set; }
        public string DataType { get; set; }
        public short Precision { get; set; }
        public short Scale { get; set; }
        public string Format { get; set; }
        public bool AllowTotal { get; set; }
        public bool Visible { get; set; }
        public bool IsMergeColumn { get; set; }
        public string BooleanText { get; set; }
        public string ColumnType { get; set; }
        public bool ReadOnly { get; set; }
        public string ColumnName { get; set; }
        /// <summary>The id of the definition behind the column (a designer's delete target).</summary>
        public string DelID { get; set; }
    }
}
