// Stand-in for the platform's tab page control (Ufida.T.EAP.WebControls.Tab): a web control with its id and attributes, and the page
// view it shows (set, or the one the view's PageViewID attribute names).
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
        public PageView PageView
        {
            get { return pageView ?? (string.IsNullOrEmpty(PageViewID) ? null : NamingContainer.FindControl(PageViewID) as PageView); }
            set { pageView = value; }
        }

        private PageView pageView;

        /// <summary>The id of the page view the tab shows.</summary>
        public string PageViewID { get; set; }
        public bool Selected { get; set; }
        public string Value { get; set; }
    }
}
