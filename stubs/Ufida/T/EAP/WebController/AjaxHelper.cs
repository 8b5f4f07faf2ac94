// Stand-in for the platform's AjaxPro helper (Ufida.T.EAP.WebController.AjaxHelper): registers on the current page the AjaxPro client
// core script that every page proxy needs.
using System.Web;
using System.Web.UI;

namespace Ufida.T.EAP.WebController
{
    public static class AjaxHelper
    {
        public static void Register()
        {
            Page page = HttpContext.Current.Handler as Page;
            page.ClientScript.RegisterClientScriptInclude(typeof(AjaxPro.Utility), "ajaxpro/core", HttpRuntime.AppDomainAppVirtualPath.TrimEnd('/') + "/ajaxpro/core.ashx");
        }

        public static void Register(Page page)
        {
            page.ClientScript.RegisterClientScriptInclude(typeof(AjaxPro.Utility), "ajaxpro/core", HttpRuntime.AppDomainAppVirtualPath.TrimEnd('/') + "/ajaxpro/core.ashx");
        }
    }
}
