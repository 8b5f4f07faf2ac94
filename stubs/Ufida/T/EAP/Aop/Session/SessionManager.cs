// Stand-in for the platform's session access (Ufida.T.EAP.Aop.Session.SessionManager): the user session of the web
// request (kept in the ASP.NET session, with the signed-in user as "userInfo"), or one for the process when there is no request.
using System.Web;

namespace Ufida.T.EAP.Aop.Session
{
    public static class SessionManager
    {
        private static readonly UserSession processSession = new UserSession();

        public static UserSession getSession()
        {
            HttpContext context = HttpContext.Current;
            if (context == null || context.Session == null)
                return processSession;
            UserSession session = context.Session["Ufida.T.EAP.Aop.Session.UserSession"] as UserSession;
            if (session == null)
                context.Session["Ufida.T.EAP.Aop.Session.UserSession"] = session = new UserSession();
            // the signed-in user, which the platform's session carries as "userInfo"
            session["userInfo"] = context.Session["UserInfo"];
            return session;
        }
    }
}
