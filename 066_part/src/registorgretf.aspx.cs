/*
 * Shows the page seen after organization registration fails, and exposes one AJAX call that
 * returns a redirect address. On first load it puts a failure message in divErrorDes, built from
 * either an error code or a URL-decoded msg value. AjaxGetRedirectUrl checks the connection before
 * asking CSPUrlManager for the registration page URL.
 */
using System;
using System.Web;
using System.Web.Caching;
using System.Web.Profile;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;


[AjaxPro.AjaxNamespace("RegistOrgRetF")]
public class RegistOrgRetF : Ufida.T.EAP.GZQ.LANVAVIA.RegistOrgRetPageBase, System.Web.SessionState.IRequiresSessionState
{
    protected System.Web.UI.HtmlControls.HtmlGenericControl divErrorDes;

    protected System.Web.UI.HtmlControls.HtmlForm form1;



    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
        }
    }

    protected System.Web.HttpApplication ApplicationInstance
    {
        get
        {
            return this.Context.ApplicationInstance;
        }
    }

    protected void Page_Load(object sender, System.EventArgs e)
    {
        if ((!this.IsPostBack))
        {
            AjaxPro.Utility.RegisterTypeForAjax(typeof(RegistOrgRetF));
            string errorCode = Request.QueryString["errorCode"];

            // errorCode wins over msg; if both are absent, the text is only the prefix, because
            // UrlDecode of null gives null.
            if (!string.IsNullOrEmpty(errorCode))
            {
                divErrorDes.InnerText = "开通失败，" + GetErrorMsg(errorCode);
            }
            else
            {
                divErrorDes.InnerText = "开通失败，" + HttpUtility.UrlDecode(Request.QueryString["msg"]);
            }
        }
    }

    /// <summary>
    /// Read lets this call read session state but not change it.
    /// </summary>
    [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
    public string AjaxGetRedirectUrl(string rootUrl)
    {
        // Throwing here makes the AJAX client get an error instead of a URL.
        if (!CheckConnection())
            throw new Exception("当前网络连接不可用，请检查网络连接设置!");
        Ufida.T.EAP.GZQ.LANVAVIA.CSPUrlManager cspManager = new Ufida.T.EAP.GZQ.LANVAVIA.CSPUrlManager(rootUrl);
        return cspManager.GetRegOrgPageRedirectUrl();
    }
}
