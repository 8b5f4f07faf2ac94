public partial class BaiduMarketApp : System.Web.SessionState.IRequiresSessionState
{
    protected global::System.Web.UI.HtmlControls.HtmlAnchor aHref;

    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
