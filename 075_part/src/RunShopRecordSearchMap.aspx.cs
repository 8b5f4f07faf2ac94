/// <summary>
/// ASP.NET page with session access whose only load-time work is registering one client script
/// include, with a random query string so the browser fetches a fresh copy.
/// </summary>
public class RunShopRecordSearchMap : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    protected System.Web.Profile.DefaultProfile Profile {
        get {
            return (System.Web.Profile.DefaultProfile)this.Context.Profile;
        }
    }
    protected System.Web.HttpApplication ApplicationInstance {
        get {
            return this.Context.ApplicationInstance;
        }
    }
    protected void Page_Load(object sender, System.EventArgs e) {
        // A new hyphen-free GUID on every request makes the URL unique, so cached copies are
        // bypassed.
        string scriptPath = "/DR/Distributor/RunShop/Js/RunShopRecordSearchMap.js?" + System.Guid.NewGuid().ToString().Replace("-", "");
        string applicationPath = System.Web.HttpContext.Current.Request.ApplicationPath;
        // TrimEnd stops a root application path "/" from producing "//DR/...".
        System.Web.UI.ScriptManager.RegisterClientScriptInclude(this, this.GetType(), "RunShopRecordSearchMap", applicationPath.TrimEnd('/') + scriptPath);
    }
    public RunShopRecordSearchMap() {
    }
}
