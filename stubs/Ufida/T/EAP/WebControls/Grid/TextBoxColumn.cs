// Stand-in for the platform's grid text column (Ufida.T.EAP.WebControls.Grid.TextBoxColumn): an editable column with an input format.
namespace Ufida.T.EAP.WebControls.Grid
{
    public class TextBoxColumn : TongColumn
    {
        public TextBoxColumn(string dataField, string caption) : base(dataField, caption)
        {
        }

        public string UserPrompt { get; set; }
        public int MaxLength { get; set; }
        public bool AllowNull { get; set; }
    }
}
