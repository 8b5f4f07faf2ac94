public partial class AppStore
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
