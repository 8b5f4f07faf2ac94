// Stand-in for the platform grid's reference column (Ufida.T.EAP.WebControls.Grid.RefColumn): a cell filled by a reference dialog.
namespace Ufida.T.EAP.WebControls.Grid
{
    public class RefColumn : TongColumn
    {
        public RefColumn(string dataField, string caption) : base(dataField, caption)
        {
        }

        public bool AllowNull { get; set; }
        public bool AllowEdit { get; set; }
    }
}
