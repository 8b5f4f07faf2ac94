/*
 * On first load, the page trims its own address to the part before "/GZQ", passes it to
 * GetPageUrl, and writes the result to the browser as a one-element script array named url.
 */
using System;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Ufida.T.EAP.GZQ.LANVAVIA;

public class BaiduMarketAppRetT : BaiduMarketAppPageBase, IRequiresSessionState
{
    protected HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!Page.IsPostBack)
        {
            InitPage();

        }
    }

    private void InitPage()
    {
        string pageUrl = Request.Url.AbsoluteUri.Substring(0, Request.Url.AbsoluteUri.LastIndexOf("/GZQ") + 1);     
        bool IsExecuteAction = false ;    
        // The value is wrapped in single quotes so that the client sees a string literal.
        Page.ClientScript.RegisterArrayDeclaration("url", "'" + GetPageUrl(pageUrl, ref IsExecuteAction) + "'");

    }

    protected DefaultProfile Profile
    {
        get
        {
            return (DefaultProfile)Context.Profile;
        }

    }

    protected HttpApplication ApplicationInstance
    {
        get
        {
            return Context.ApplicationInstance;
        }
    }
}
