/*
 * Hooks the ASP.NET application and session events to start and stop host services and to gate
 * each request on whether its user is still online. Application_Start stops directory monitoring,
 * registers routes and initialises app-store, AjaxPro and message-center services, and Session_End
 * releases what a session held. Application_PreRequestHandlerExecute first exempts static files,
 * listed pages and most AjaxPro calls. It then asks LoginManager whether the user is online, and
 * if not writes a script built by tickUserJs that sends the browser back to login.aspx. The static
 * bufferCount throttles a periodic GetDogState check across all requests, and pages that pass get
 * GenericController run on their Load event.
 */
using System;
using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Reflection;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.CommonInterface;
using Ufida.T.EAP.AppStore.LANVAVIA;
using Ufida.T.EAP.MessageCenter.Interface;
using Ufida.T.BAP.Web.Util;
using AjaxPro;
using Ufida.T.SM.LANVAVIA;
using Ufida.T.BAP.Web.Base;
using Ufida.T.SM.Login.Interface;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.Login.LANVAVIA;
using Ufida.T.EAP.Mutex.Interface;

public class global_asax : System.Web.HttpApplication
{
    /// <summary>
    /// Static, so shared by every request and application instance. It counts requests that passed
    /// the online check since the last reset, and is set back to 0 on every failed check and after
    /// each GetDogState check.
    /// </summary>
    private static int bufferCount = 0;

    void Application_Start(object sender, EventArgs e)
    {
        IOperationLogService logService = (IOperationLogService)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IOperationLogService));
        // Reflection reaches HttpRuntime's FileChangesMonitor, reads its non-public _dirMonSubdirs
        // field and invokes StopMonitoring on it. ASP.NET then no longer restarts the application
        // when sub-directories change or are deleted.
        PropertyInfo p = typeof(System.Web.HttpRuntime).GetProperty("FileChangesMonitor", BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static);
        // Mono's HttpRuntime has no FileChangesMonitor: it watches no sub-directories, so there is none to stop there
        if (p != null)
        {
        object o = p.GetValue(null, null);
        FieldInfo f = o.GetType().GetField("_dirMonSubdirs", BindingFlags.Instance | BindingFlags.IgnoreCase | BindingFlags.NonPublic);
        object monitor = f.GetValue(o);
        MethodInfo m = monitor.GetType().GetMethod("StopMonitoring", BindingFlags.Instance | BindingFlags.NonPublic);
        m.Invoke(monitor, new object[] { });
        }
        // Must run before the first request so the .axd ignore rule is in place.
        RegisterRoutes(System.Web.Routing.RouteTable.Routes);

        //应用商店初始化
        InitWebAppManager.Initialize();

        // Hands AjaxPro's DTO converter the delegate it calls to resolve a DTO field's type.
        AjaxPro.DTOConverter.DtoFieldTypeProvider = DtoMetadata.GetDtoFieldType;

        //消息中心服务初始化
        IMessageCenterService msgCenter = (IMessageCenterService)ServiceFactory.getService(typeof(IMessageCenterService));
        msgCenter.HostInit();
    }

    void Application_End(object sender, EventArgs e)
    {
        // Waits five seconds, then resolves the message-center service again and calls HostInit on
        // it.
        System.Threading.Thread.Sleep(5000);

        IMessageCenterService msgCenter = (IMessageCenterService)ServiceFactory.getService(typeof(IMessageCenterService));
        msgCenter.HostInit();
    }

    /// <summary>
    /// The error is not cleared here; the request is transferred server-side to Error.aspx.
    /// </summary>
    void Application_Error(object sender, EventArgs e)
    {
        //在出现未处理的错误时运行的代码
        Server.Transfer("~/Error.aspx");        
    }


    void Session_Start(object sender, EventArgs e)
    {
        //在新会话启动时运行的代码
        this.Session.Timeout = 180;
    }

    void Session_End(object sender, EventArgs e)
    {
        // 注意: 只有在 web.config 文件中的 sessionstate 模式设置为 InProc 时，
        // 才会引发 Session_End 事件。如果会话模式设置为 StateServer 
        // 或 SQLServer，则不会引发该事件。
        string sessionID = Session.SessionID;

        // Cleanup order: online-user record, mutex applications held by this session, log lines,
        // then login unregistration. Each service is resolved with the ending session's ID.
        UserOnlineStatusHelp.DeleteUserOnlineInfBySessionId(sessionID);

        IMutex mutex = (IMutex)ServiceFactory.getService(typeof(IMutex), sessionID);
        mutex.ClearApplyAsUserBySession(sessionID);

        LANVAVIALogManager.Log("上一个错误的进程号：" + MessageHandle.GetLastError());
        LANVAVIALogManager.Log("Session_End:" + sessionID);

        ILogin lo = (ILogin)ServiceFactory.getService(typeof(ILogin), sessionID);
        lo.UnRegister();
    }

    protected void Application_PreRequestHandlerExecute(object sender, EventArgs e)
    {

        HttpApplication app = sender as HttpApplication;
        HttpContext context = app.Context;

        if (context.Request != null)
        {
            string filePath = context.Request.FilePath;

            if (!string.IsNullOrEmpty(filePath))
            {
                // Lower-cased once so extension and path tests ignore case; these returns skip the
                // login check and also the GenericController hook further down.
                string v = filePath.ToLower();
                //图片文件不检查登录
                if (v.EndsWith(".jpg") || v.EndsWith(".bmp") || v.EndsWith(".gif") || v.EndsWith(".png") || v.EndsWith(".js"))
                    return;
                //处理缓存的页面 不检查用户是否登录
                if (v.EndsWith("sm/runmanage/syncache.aspx"))
                {
                    return;
                }
            }

            //不检查登录的页面
            string[] parent = filePath.Split('/');
            // A FilePath such as "/T/SM/Login.aspx" splits into "", "T", "SM", "Login.aspx", so
            // the last element is the page name and the one before it is its folder. Any page
            // inside a "video" folder is exempt.
            int npFilePathSize = parent.Length - 1;//窗口名称的序号
            string pageName = parent[npFilePathSize].ToLower();
            if (pageName == "login.aspx" || pageName == "changepassword.aspx"
                || pageName == "beginerstudy.aspx" || pageName == "t3intro.aspx"
                || parent[npFilePathSize - 1].ToLower() == "video" || pageName == "doplay.aspx"
                || pageName == "helpcenter.aspx" || pageName == "welcome.aspx"
                || pageName == "download.aspx" || pageName == "servicewatch.aspx"
                || pageName == "initservices.aspx"
                || pageName == "checkcode.aspx"
                || pageName == "clienttool.aspx"
                || pageName == "linktplus.aspx"
                || pageName == "licenseinformation.aspx")
                return;
            //ufos消息弹出窗体不检查用户是否登录
            if (context.Request.FilePath.ToLower().EndsWith("sm/messagecenter/handler.aspx"))
            {
                return;
            }
            //网络环境检测不检查用户是否登录
            if (context.Request.FilePath.ToLower().EndsWith("sm/upload/testuploadspeed.aspx"))
            {
                return;
            }
            //缓存清除不检查用户是否登录
            if (context.Request.FilePath.ToLower().EndsWith("tool/accountclear.aspx"))
            {
                return;
            }

            //for ajaxpro
            string[] fileExtendNames = filePath.Split('.');
            // Takes the text after the last dot, e.g. "ashx" for "/ajaxpro/X.ashx". Only non-aspx
            // requests go into the AjaxPro filter below.
            string fileExtendName = fileExtendNames[fileExtendNames.Length - 1];
            if (fileExtendName.ToString().ToLower() != "aspx")
            {
                // A non-aspx request without the x-ajaxpro-method header leaves unchecked. With
                // the header, only the method names listed next go on to the login check, and
                // every other method returns here.
                string ajaxMethodName = context.Request.Headers["x-ajaxpro-method"];
                if (string.IsNullOrEmpty(ajaxMethodName))
                {
                    return;
                }
                //不拦截请求的方法名列表
                if (ajaxMethodName != "ExecuteAjaxAction"
                    && ajaxMethodName != "GetMutexInfo"
                    && ajaxMethodName != "CreatetabBeforeCheck"
                    && ajaxMethodName != "CreatetabBeforeCheckInit"
                    && ajaxMethodName != "CheckMutexDelete"
                    && ajaxMethodName != "UnRegister"
                    && ajaxMethodName != "CheckExistID" //检验在线用户，用于流量申请超时删除应答这个会话！
                    && ajaxMethodName != "DeleteUser" //删除这个在线用户，用于流量申请超时删除应答这个会话！
                    )
                {
                    return;
                }
            }
        }

        //未登陆 给出登陆提示
        if (context.Session != null)
        {
            // Runs only when the request carries a session; without one, neither the online check
            // nor the bufferCount logic happens.
            LoginManager loginManager = new LoginManager();
            if (!loginManager.CheckUserOnline())
            {
                string applicationPath = context.Request.ApplicationPath;
                string tickUserJsCode = tickUserJs(applicationPath);
                // No-cache headers keep the browser from reusing this script-bearing response.
                context.Response.AddHeader("Pragma", "no-cache");
                context.Response.CacheControl = "no-cache";
                context.Response.Expires = 0;
                // No UserInfo in session means the user never logged in. Otherwise the user,
                // account and session are logged before the message about idling too long or
                // logging in elsewhere. Both paths abandon the session.
                if (context.Session["UserInfo"] == null)
                {
                    context.Response.Write("<script  type='text/javascript'>function tickOut(){" + tickUserJsCode + "}; alert('没有登录，请登录。');tickOut();</script>");
                    this.Session.Abandon();
                }
                else
                {
                    UserInfo userInfo = context.Session["UserInfo"] as UserInfo;
                    string message = "检测在线用户失败：User: " + userInfo.UserName + " Account:"
                        + userInfo.AccountID + " SessionID:" + context.Session.SessionID;
                    LANVAVIALogManager.Log(message);
                    context.Response.Write("<script  type='text/javascript'>function tickOut(){" + tickUserJsCode + "}; alert('长时间未操作或相同账号在另外地点登录，请重新登录。');tickOut();</script>");
                    this.Session.Abandon();
                }
                //只要是业务做的操作都需要final收尾
                if (context.Request.Form["RadAJAXControlID"] != "RadAjaxManager1"
                    && context.Request.Form["RadAJAXControlID"] != "RadAjaxPanel1")
                {
                    HttpContext.Current.ApplicationInstance.CompleteRequest();
                }
                bufferCount = 0;
            }
            else if (bufferCount > 10)
            {
                try
                {
                    ILogin login = (ILogin)ServiceFactory.getService(typeof(ILogin));
                    int result = login.GetDogState();
                    // On result 2 the user's online record, mutex applications and login
                    // registration are cleared before the exit script is written. Any exception
                    // from the check is swallowed and only resets the session timeout to 180
                    // minutes.
                    if (result == 2)
                    {
                        UserOnlineStatusHelp.DeleteUserOnlineInf();
                        IMutex mutex = (IMutex)ServiceFactory.getService(typeof(IMutex), Session.SessionID);
                        mutex.ClearApplyAsUser();
                        login.UnRegister();

                        string applicationPath = context.Request.ApplicationPath;
                        string tickUserJsCode = tickUserJs(applicationPath);
                        context.Response.AddHeader("cache-control", "no-cache");
                        context.Response.AddHeader("pragram", "no-cache");
                        context.Response.Expires = 0;
                        string tiupdoginfo = "<script  type='text/javascript'>function tickOut(){" + tickUserJsCode +
                        "} alert('产品将退出！使用过程中请不要插拔加密狗，请检查！');tickOut();</script>";

                        context.Response.Write(tiupdoginfo);
                    }
                }
                catch
                {
                    this.Session.Timeout = 180;
                }
                bufferCount = 0;
            }
            else
                bufferCount++;
        }

        // Runs for every request that was not returned from above, including ones whose response
        // was completed. Page handlers get GenericController.Execute attached to their Load event.
        if (context.CurrentHandler is System.Web.UI.Page)
        {
            System.Web.UI.Page page = (context.CurrentHandler as System.Web.UI.Page);
            page.Load += new EventHandler(this.currPage_Load);
        }
    }

    void currPage_Load(object sender, EventArgs e)
    {
        System.Web.UI.Page page = (System.Web.UI.Page)sender;

        var controller = new GenericController();
        controller.Execute(page);
    }

    /// <summary>
    /// 弹出用户 登录界面
    /// </summary>
    private string tickUserJs(string path)
    {
        // With an ApplicationPath of "/T/" this gives "/T", so every URL below is built as
        // "/T/login.aspx".
        path = path.TrimEnd('/'); // the site at the root: ApplicationPath "/" would give "//login.aspx"
        StringBuilder tickUserJs = new StringBuilder();

        // Without an opener or dialogArguments, the window is a top-level page, so the top frame,
        // or else the window itself, goes to login.aspx.
        tickUserJs.Append("if(window.opener==undefined && window.dialogArguments==undefined){");
        tickUserJs.Append("if(top){top.location.href = '" + path + "/login.aspx';}");
        tickUserJs.Append(" else { window.location.href ='" + path + "/login.aspx';}");
        tickUserJs.Append(" } ");

        tickUserJs.Append(" else {");
        tickUserJs.Append("var p = window.dialogArguments;");
        tickUserJs.Append("var path1 = '" + path + "';");

        // In a modal dialog, the top window is closed and windowclose walks up the dialog chain.
        // In a plain opened window, default.aspx or Admin.aspx itself navigates, and any other
        // page sends its opener's parent to login.aspx.
        tickUserJs.Append("if(window.dialogArguments) { window.top.close();windowclose(p,path1); }");
        tickUserJs.Append(" else {");
        tickUserJs.Append("var pathtemp = path1 + '/default.aspx';var adminpath = path1 + '/Admin.aspx'; if(window.self.location.pathname.toLowerCase() == pathtemp.toLowerCase() || window.self.location.pathname.toLowerCase() == adminpath.toLowerCase()){var loginUrl = '" + path + "/login.aspx';if(top){top.location.href = loginUrl;}else{window.location.href =loginUrl;}}else{window.self.opener.parent.location.href ='" + path + "/login.aspx';}}");
        tickUserJs.Append("}");

        // Recursive helper: if p's top frame is on Default.aspx or Admin.aspx (case-insensitive),
        // that frame's parent goes to login.aspx. Otherwise p is closed and the walk repeats with
        // p's own dialogArguments until one is missing.
        tickUserJs.Append("function windowclose(p,path1) ");
        tickUserJs.Append("{");
        tickUserJs.Append("var tmp = path1 + '/Default.aspx';");
        tickUserJs.Append("var tmp1 = path1 + '/Admin.aspx'; ");        
        tickUserJs.Append("    if(p.top)");
        tickUserJs.Append("    {  locationPath = p.top.location.pathname;");
        tickUserJs.Append("       if(locationPath.toLowerCase()==tmp.toLowerCase() || locationPath.toLowerCase()==tmp1.toLowerCase())");
        tickUserJs.Append("       {");
        tickUserJs.Append("           p.self.parent.location.href = path1 + '/login.aspx';");
        tickUserJs.Append("       }");
        tickUserJs.Append("       else");
        tickUserJs.Append("       {");
        tickUserJs.Append("          var temp = p;  ");
        tickUserJs.Append("         p = p.window.dialogArguments;");      
        tickUserJs.Append("        temp.close();");
        tickUserJs.Append("        if(p){windowclose(p,path1);}");
        tickUserJs.Append("      }");
        tickUserJs.Append("   }");
        tickUserJs.Append("}   ");

        return tickUserJs.ToString();
    }

    public static void RegisterRoutes(System.Web.Routing.RouteCollection routes)
    {
        // Requests for .axd resources, with any trailing path, bypass routing and reach their own
        // handlers.
        routes.Ignore("{resource}.axd/{*pathInfo}");
    }
}
