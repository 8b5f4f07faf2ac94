using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Workflow.ComponentModel;

using Ufida.T.EAP.Aop;
using Ufida.T.EAP.GZQ.Interface;
using Ufida.T.EAP.Aop.Client;
using Ufida.T.EAP.ProductManager;
using Ufida.T.TCDO.DB;
using Ufida.T.SM.Interface;

using Ufida.T.EAP.GZQ.LANVAVIA;

public class RegistOrgRetT : RegistOrgRetPageBase, System.Web.SessionState.IRequiresSessionState
{
    protected HtmlForm form1;
    protected new System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return ((System.Web.Profile.DefaultProfile)(Context.Profile));
        }
    }
    /// <summary>
    /// 获取应用程序实例
    /// </summary>
    protected 
#if NET20
        new
#endif
    System.Web.HttpApplication ApplicationInstance
    {
        get
        {
            return Context.ApplicationInstance;
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            AjaxPro.Utility.RegisterTypeForAjax(typeof(RegistOrgRetT));
        }	

        try
        {
            ICSPService svr = (Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(ICSPService))) as ICSPService;
            bool bIsTokenValid = svr.CheckAppConnection();
            if (!bIsTokenValid)
            {
                string ServiceName = "MelriLinUpgradeService1160";
                string host = ClientConstants.nowUseHost + ":" + ClientConstants.YYTPort;
                IServiceMonitor service1 = ((IServiceMonitor)(ServiceFactory.getService(typeof(IServiceMonitor), new CallParas(host))));
                service1.StartServic(ServiceName);
            }
        }
        catch (Exception)
        {
        }
    }


    /// <summary>
    /// 获取注册新组织账套页面的重定向URL
    /// </summary>
    /// <param name="rootUrl">云管家根URL</param>
    /// <returns>重定向到注册新账套页面的URL</returns>
    [AjaxPro.AjaxMethod(AjaxPro.HttpSessionStateRequirement.Read)]
    public string AjaxGetRedirectUrl(string rootUrl)
    {
        if (!CheckConnection())
        {
            throw new Exception("当前网络连接不可用，请检查网络连接设置!");
        }
        CSPUrlManager urlManager = new CSPUrlManager(rootUrl);
        return urlManager.GetRegOrgPageRedirectUrl();
    }

}
