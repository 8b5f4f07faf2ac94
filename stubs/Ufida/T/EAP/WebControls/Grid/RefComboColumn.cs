// Stand-in for the platform grid's reference column (Ufida.T.EAP.WebControls.Grid.RefComboColumn): a column whose cells pick from a
// reference, with how freely they may be typed into.
namespace Ufida.T.EAP.WebControls.Grid
{
    public class RefComboColumn : TongColumn
    {
        public RefComboColumn(string dataField, string caption) : base(dataField, caption)
        {
        }

        public bool AutoAddEnum { get; set; }
        public bool AllowEdit { get; set; }
        public bool AllowInput { get; set; }
    }
}
