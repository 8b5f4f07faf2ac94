// Stand-in for the platform's grid link column (Ufida.T.EAP.WebControls.Grid.LinkColumn): a column of links that call a client function.
namespace Ufida.T.EAP.WebControls.Grid
{
    public class LinkColumn : TongColumn
    {
        /// <summary>A column declared in a page's markup.</summary>
        public LinkColumn()
        {
        }

        public LinkColumn(string dataField, string caption) : base(dataField, caption)
        {
        }

        public string LinkText { get; set; }
        public string OnClientClick { get; set; }
    }
}
