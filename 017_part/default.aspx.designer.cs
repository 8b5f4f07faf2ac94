// The controls of site/default.aspx that the portal page's code sets (the designer file that ASP.NET would generate from the view).
public partial class Default
{
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl logo;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl userAccount;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl userName;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl userDate;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl userVersion;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl dogCompanyName;
}
