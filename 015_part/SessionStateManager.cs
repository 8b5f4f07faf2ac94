// Stand-in for the platform's session reader (Ufida.T.BAP.Base.Util.SessionStateManager): a value of the request's session, or the
// default when there is none of that type. Kept in this part (internal) while stubs/ has Ufida.T.EAP.HelperLibrary.SessionStateManager,
// which 089 imports together with Ufida.T.BAP.Base.Util: one stand-in under this name would join both.
using System.Web;

namespace Ufida.T.BAP.Base.Util
{
    internal static class SessionStateManager
    {
        public static T GetSession<T>(string key)
        {
            HttpContext context = HttpContext.Current;
            object value = context == null || context.Session == null ? null : context.Session[key];
            return value is T ? (T)value : default(T);
        }
    }
}
