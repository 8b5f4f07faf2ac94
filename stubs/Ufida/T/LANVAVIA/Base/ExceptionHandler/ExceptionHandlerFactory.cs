// Stand-in for the platform's page exception handling (Ufida.T.LANVAVIA.Base.ExceptionHandler.ExceptionHandlerFactory): the handler
// of an exception shows its message on the page (a lost session sends the user to sign in again).
using System;
using System.Web;
using System.Web.UI;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.LANVAVIA.Base.ExceptionHandler
{
    public static class ExceptionHandlerFactory
    {
        public static Handler GetExceptionHandler(Exception e)
        {
            return new Handler(e);
        }

        public class Handler
        {
            private readonly Exception exception;

            public Handler(Exception exception)
            {
                this.exception = exception;
            }

            public void Handle(Page page)
            {
                string script = "alert('" + HttpUtility.JavaScriptStringEncode(exception.Message) + "');";
                if (exception is SessionException)
                    script += "top.location.href='" + page.Request.ApplicationPath.TrimEnd('/') + "/login.aspx';";
                page.ClientScript.RegisterClientScriptBlock(page.GetType(), "ExceptionHandler", script, true);
            }
        }
    }
}
