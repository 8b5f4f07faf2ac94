// Stand-in for the platform's grid text column (Ufida.T.EAP.WebControls.Grid.TextBoxColumn): an editable column with an input format.
namespace Ufida.T.EAP.WebControls.Grid
{
    /// <summary>
    /// Title and Name read and write the base Caption and DataField; its other settings are only
    /// stored.
    /// </summary>
    public class TextBoxColumn : TongColumn
    {
        public TextBoxColumn(string dataField, string caption) : base(dataField, caption)
        {
        }

        public TextBoxColumn() : base(null, null)
        {
        }

        public string Title { get { return Caption; } set { Caption = value; } }
        public string Name { get { return DataField; } set { DataField = value; } }
        public string UserPrompt { get; set; }
        public int MaxLength { get; set; }
        public bool AllowNull { get; set; }
        public int MLength { get; set; }
        public string MinValue { get; set; }
        public string MaxValue { get; set; }
    }
}
