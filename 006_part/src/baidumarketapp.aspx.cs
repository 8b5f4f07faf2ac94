/*
 * Code-behind for a page that registers itself with AjaxPro and, on load, emits a client-side
 * array flag for whether an account is bound. AjaxGetPageUrl checks the connection, throws a
 * message from GetErrorMsg on failure, and otherwise returns the URL from GetPageUrl with its
 * logon flag.
 */
using System;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Ufida.T.EAP.GZQ.LANVAVIA;
using AjaxPro;

public partial class BaiduMarketApp : BaiduMarketAppPageBase
{
    protected DefaultProfile Profile
    {
        get { return (DefaultProfile)Context.Profile; }
    }

    protected HttpApplication ApplicationInstance
    {
        get { return Context.ApplicationInstance; }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        //注册方法，AJAX只能执行被注册的方法
        AjaxPro.Utility.RegisterTypeForAjax(typeof(BaiduMarketApp));

        //是否绑定工作圈账号
        ClientScript.RegisterArrayDeclaration("isBindCSPAcc", "'" + (AjaxGetIsBindCSPAcc() ? "1" : "0") + "'");
    }

    /**
     * ajax访问方法
     */
    #region ajax
    [AjaxPro.AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
    public bool AjaxGetIsBindCSPAcc()
    {
        return IsBindCSPUserAcc();
    }

    [AjaxPro.AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
    public Tuple<string,bool> AjaxGetPageUrl(string rootUrl)
    {
        if (! CheckConnection())
        {
            throw new Exception(GetErrorMsg("ConnectionError"));
        }

        bool isLogon = false;
        // isLogon stays false unless GetPageUrl sets it through the ref argument; it becomes Item2
        // of the result.
        string url = GetPageUrl(rootUrl, ref isLogon);
        return new Tuple<string, bool>(url, isLogon);
    }
    #endregion
    /*end ajax访问方法*/
}
