using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

public partial class RunShopLineMap : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {

        // A fresh dashless GUID as the query string gives every load a new URL, so cached copies
        // of the script are not reused.
        string scriptPath = "/DR/Distributor/RunShop/Js/RunShopLineMap.js?" + Guid.NewGuid().ToString().Replace("-", "");
        string _appPath = HttpContext.Current.Request.ApplicationPath;
        // Trimming the slash keeps a root application path "/" from producing "//DR/...".
        ScriptManager.RegisterClientScriptInclude(this, GetType(), "RunShopLineMap", _appPath.TrimEnd('/') + scriptPath);
    }
}
