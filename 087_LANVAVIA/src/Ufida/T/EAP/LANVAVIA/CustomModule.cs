/*
 * Hooks every request in the ASP.NET pipeline: AuthorizeRequest runs just before the handler
 * executes and SessionEnd just after, each taking the request's HttpContext from the
 * HttpApplication sender.
 */
using System;
using System.Web;

namespace Ufida.T.EAP.LANVAVIA
{
    public class CustomModule : IHttpModule
    {
        public void Init(HttpApplication context)
        {
            // Session state is loaded before PreRequestHandlerExecute, so Session is available
            // here for handlers that use it and is null for those that do not.
            context.PreRequestHandlerExecute += new EventHandler(AuthorizeRequest);
            context.PostRequestHandlerExecute += new EventHandler(SessionEnd);
        }

        void context_BeginRequest(object sender, EventArgs e)
        {
            HttpApplication app = (HttpApplication)sender;
            HttpContext context = app.Context;
        }

        void context_EndRequest(object sender, EventArgs e)
        {
            HttpApplication app = (HttpApplication)sender;
            HttpContext context = app.Context;
        }

        void AuthorizeRequest(Object sender, EventArgs e)
        {
            HttpApplication app = (HttpApplication)sender;
            HttpContext context = app.Context;
            if (context.Session != null && context.Request != null)
            {
                string path = context.Request.FilePath;
                string fileName = path;
                // Split always returns at least one element, so len - 1 is a valid index. Example:
                // "/app/Login.aspx" gives "Login.aspx", which ToLower turns into "login.aspx".
                string[] fileStrings = fileName.Split('/');
                int len = fileStrings.Length;
                if (fileStrings[len - 1].ToString().ToLower() == "login.aspx")
                { }
                else
                { }
            }
        }

        void SessionEnd(Object sender, EventArgs e)
        {
            HttpApplication app = (HttpApplication)sender;
            HttpContext context = app.Context;
        }

        public void Dispose()
        { }
    }
}
