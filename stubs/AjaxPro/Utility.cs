// Stand-in for AjaxPro's Utility: registers on a page the scripts of the client-side proxy of a type served by the ajaxpro handler.
using System;
using System.Web;
using System.Web.UI;

namespace AjaxPro
{
    public static class Utility
    {
        public static void RegisterTypeForAjax(Type type)
        {
            RegisterTypeForAjax(type, HttpContext.Current.Handler as Page);
        }

        public static void RegisterTypeForAjax(Type type, Page page)
        {
            // Only core.ashx and the type's script are included; AjaxPro's RegisterTypeForAjax
            // also includes prototype.ashx and converter.ashx.
            page.ClientScript.RegisterClientScriptInclude(typeof(Utility), "ajaxpro/core", Root + "ajaxpro/core.ashx");
            RegisterTypeForAjaxNonDefaultScript(type, page);
        }

        public static void RegisterTypeForAjaxNonDefaultScript(Type type)
        {
            RegisterTypeForAjaxNonDefaultScript(type, HttpContext.Current.Handler as Page);
        }

        private static void RegisterTypeForAjaxNonDefaultScript(Type type, Page page)
        {
            string url = Root + "ajaxpro/" + type.FullName + "," + type.Assembly.GetName().Name + ".ashx";
            page.ClientScript.RegisterClientScriptInclude(typeof(Utility), url, url);
        }

        private static string Root
        {
            get { return HttpRuntime.AppDomainAppVirtualPath.TrimEnd('/') + "/"; }
        }
    }
}
