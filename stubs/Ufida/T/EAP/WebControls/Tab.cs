// Stand-in for the platform's tab page control (Ufida.T.EAP.WebControls.Tab): a web control with its id and attributes.
namespace Ufida.T.EAP.WebControls
{
    public class Tab : System.Web.UI.WebControls.WebControl
    {
        public Tab()
        {
        }

        public Tab(string text, string id)
        {
            Text = text;
            ID = id;
        }

        public string Text { get; set; }
        /// <summary>The page of the multi-page control the tab shows.</summary>
        public PageView PageView { get; set; }
        public bool Selected { get; set; }
        public string Value { get; set; }
    }
}
