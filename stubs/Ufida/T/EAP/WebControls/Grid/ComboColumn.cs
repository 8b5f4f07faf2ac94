// Stand-in for the platform grid's drop-down column (Ufida.T.EAP.WebControls.Grid.ComboColumn): its items, and the hidden column holding the chosen value.
using System.Web.UI.WebControls;

namespace Ufida.T.EAP.WebControls.Grid
{
    public class ComboColumn : TongColumn
    {
        public ComboColumn(string dataField, string caption) : base(dataField, caption)
        {
        }

        public ListItemCollection Items { get; } = new ListItemCollection();
        public string IDColumn { get; set; }
        public string Name { get { return DataField; } set { DataField = value; } }
        public string Title { get { return Caption; } set { Caption = value; } }
    }
}
