/*
 * On first load only, passes the redirect URL from GetRedirectUrl to page script as a one-element
 * JavaScript array named url.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls.WebParts;
using Ufida.T.EAP.GZQ.LANVAVIA;
public partial class StartOrg : StartOrgPageBase {
    protected void Page_Load(object sender, EventArgs e) {
        if (!IsPostBack) {
            // Single quotes make the URL a string literal inside the array.
            ClientScript.RegisterArrayDeclaration("url", "'" + GetRedirectUrl() + "'");
           
        }
    }
}
