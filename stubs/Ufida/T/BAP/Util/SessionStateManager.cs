// Stand-in for the platform's session helper (Ufida.T.BAP.Util.SessionStateManager): a value of the ASP.NET session, default(T) when absent.
using System.Web;

namespace Ufida.T.BAP.Util
{
    public static class SessionStateManager
    {
        public static T GetSession<T>(string key)
        {
            HttpContext context = HttpContext.Current;
            object value = context == null || context.Session == null ? null : context.Session[key];
            return value is T ? (T)value : default(T);
        }
    }
}
