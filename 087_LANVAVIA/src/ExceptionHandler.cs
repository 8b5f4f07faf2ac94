/*
 * Reports a server exception to the browser by registering a script block on the Page that is
 * handling the request. A SessionException shows a fixed timeout alert. It also defines clickok so
 * that, only once, nested modal dialogs close and the top window moves to the application's login
 * page. Any other exception shows its own encoded message.
 */
using System;
using Ufida.T.BAP;
using Ufida.T.EAP;
using System.Web.UI;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Lib.Resources;
using System.Text;


/// <summary>
/// Handle方法用来统一处理所有异常错误异常
/// </summary>
public sealed class ExceptionHandler
{
    public static void Handle(Exception e)
    {

        // The cast requires the current handler to be a Page; any other handler type throws
        // InvalidCastException here.
        Page page = (Page)System.Web.HttpContext.Current.Handler;
        if (e is SessionException)
        {
            string message = "会话超时,请重新登录!";
            StringBuilder sb = new StringBuilder();
            string path = page.Request.ApplicationPath;
            sb.Append("var current = window; ");
            sb.Append("var window_parent = window;");
            sb.Append("while (typeof window_parent.dialogArguments == 'object')");
            sb.Append("{");
            sb.Append("   window_parent.close();  ");
            sb.Append("   window_parent = window_parent.dialogArguments;");
            sb.Append("}");
            sb.Append("window_parent.document.location = '" + path + "/login.aspx';");

            string script
                = "TalertOnServer('" + message + "',5); var run = false; clickok=function(){check();}; function check() { if(run == false) {  "
                + sb.ToString()
                + " } run = true; } ";

            page.ClientScript.RegisterClientScriptBlock(page.GetType(), "SessionAbort", script, true);

        }
        else
        {
            // Both branches register under the key SessionAbort, so a second registration during
            // the same page request is ignored.
            page.ClientScript.RegisterClientScriptBlock(page.GetType(), "SessionAbort", "TalertOnServer('" + System.Web.HttpUtility.JavaScriptStringEncode(e.Message) + "',5);", true);
        }
    }
}
