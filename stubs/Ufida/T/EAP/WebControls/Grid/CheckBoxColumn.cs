// Stand-in for the platform grid's check-box column (Ufida.T.EAP.WebControls.Grid.CheckBoxColumn), with the client function called on a click.
namespace Ufida.T.EAP.WebControls.Grid
{
    public class CheckBoxColumn : TongColumn
    {
        public CheckBoxColumn() : base(null, null)
        {
        }

        public CheckBoxColumn(string dataField, string caption) : base(dataField, caption)
        {
        }

        public string OnClientClick { get; set; }
        public string Title { get { return Caption; } set { Caption = value; } }
        public string Name { get { return DataField; } set { DataField = value; } }
        public bool Disabled { get; set; }
    }
}
