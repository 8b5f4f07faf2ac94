// Stand-in for the platform's multi-page control (Ufida.T.EAP.WebControls.MultiPage): the container of the PageViews a tab strip switches;
// the pages added to PageViews are rendered in it.
namespace Ufida.T.EAP.WebControls
{
    public class MultiPage : System.Web.UI.WebControls.Panel
    {
        private readonly System.Collections.Generic.List<PageView> pageViews = new System.Collections.Generic.List<PageView>();
        public System.Collections.Generic.List<PageView> PageViews { get { return pageViews; } }
        public int SelectedIndex { get; set; }

        protected override void OnPreRender(System.EventArgs e)
        {
            foreach (PageView view in pageViews)
                if (!Controls.Contains(view))
                    Controls.Add(view);
            base.OnPreRender(e);
        }
    }
}
