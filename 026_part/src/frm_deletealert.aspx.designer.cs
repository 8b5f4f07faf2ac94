// The controls of site/AM/Asset/frm_DeleteAlert.aspx that the page's code fills (the designer file that ASP.NET would generate from the view).
public partial class AM_Asset_frm_DeleteAlert
{
    protected global::System.Web.UI.WebControls.Table tabMsg;
}
