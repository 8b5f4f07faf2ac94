// Stand-in for the platform's tab strip control (Ufida.T.EAP.WebControls): its tab pages.
using System.Collections.Generic;

namespace Ufida.T.EAP.WebControls
{
    public class TabStrip : System.Web.UI.WebControls.WebControl
    {
        private readonly List<Tab> tabs = new List<Tab>();

        public List<Tab> Tabs { get { return tabs; } }
        public int SelectedIndex { get; set; }
    }
}
