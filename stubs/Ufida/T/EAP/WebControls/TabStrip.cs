// Stand-in for the platform's tab strip control (Ufida.T.EAP.WebControls): its tab pages, rendered as their texts.
using System.Collections.Generic;

namespace Ufida.T.EAP.WebControls
{
    public class TabStrip : System.Web.UI.WebControls.WebControl
    {
        private readonly List<Tab> tabs = new List<Tab>();

        public List<Tab> Tabs { get { return tabs; } }
        public int SelectedIndex { get; set; }

        protected override void RenderContents(System.Web.UI.HtmlTextWriter writer)
        {
            foreach (Tab tab in tabs)
                writer.Write("<span value=\"" + System.Web.HttpUtility.HtmlAttributeEncode(tab.Value ?? tab.ID) + "\">" + System.Web.HttpUtility.HtmlEncode(tab.Text) + "</span>");
        }
    }
}
