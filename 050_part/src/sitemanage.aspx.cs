/*
 * Serves an admin page that shows site counts per business module, the validity period and the
 * users now online, and lets the admin remove one online user. Page_Load checks the session user
 * and fills both grids only on the first request. Later refreshes go through Button1_Click, which
 * first confirms the caller is still online. LoadGeneralData passes the login service's site table
 * through SetResource, which localizes it or collapses it into one summary row depending on the
 * installed version. LoadDynamicData reshapes the online-user table for display, and DeleteUser is
 * called from client script to drop one session and release that user's locks.
 */
using System;
using System.Data;
using System.Web.SessionState;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Smart.Web.UI.WebControls;
using Ufida.T.EAP.ComponentModel;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.DataStruct.Message;
using Ufida.T.EAP.Login;
using Ufida.T.EAP.Messaging.Sender;
using Ufida.T.EAP.VoucherEngine.Context;
using Ufida.T.EAP.WebControls.Grid;
using Ufida.T.LANVAVIA.Base;
using Ufida.T.SM.Login.LANVAVIA;
using Ufida.T.SM.LANVAVIA;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.LANVAVIA;
using Ufida.T.EAP.LANVAVIA.Base;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.Login.Interface;
using Ufida.T.SM.UTP;
using Ufida.T.SM.IP;
using Ufida.T.EAP.Mutex.Interface;

/// <summary>
/// The Ajax namespace is the client-side name under which DeleteUser is exposed to browser script
/// once the type is registered in Page_Load.
/// </summary>
[AjaxPro.AjaxNamespace("RuntimeView")]
public class RuntimeView : BasePage, IRequiresSessionState
{
    protected HtmlHead Head1;
    protected Literal Literal1;
    protected Label lbPeriodOfValidity;
    /// <summary>
    /// SiteGrid is bound by LoadGeneralData to the site/module table, and TongGridOnlineList by
    /// LoadDynamicData to the online-user table.
    /// </summary>
    protected TongGrid SiteGrid;
    protected TongGrid TongGridOnlineList;
    protected Button BtnDel;
    protected Button btnRefresh;
    protected Button btnClose;
    protected HtmlForm form1;

    /// <summary>
    /// Holds the default skin folder, replaced by the session's Skin value when one is set.
    /// </summary>
    protected string pSkinPath = "ufida";
    //页面装载时事件
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            AjaxPro.Utility.RegisterTypeForAjax(typeof(RuntimeView));
            //不使缓存
            Response.Expires = -1;

            // The admin check runs before the null check, so a logged-in non-admin gets an empty
            // response, while a missing session user reaches the SessionException below and is
            // handled by the catch.
            UserInfo userInfo = (UserInfo)Session["UserInfo"];
            if (userInfo != null && !userInfo.IsAdmin)
            {
                Response.End();
            }

            if (Session["UserInfo"] == null)
            {
                throw new SessionException();
            }
            if (Session["Skin"] != null)
            {

                pSkinPath = Session["Skin"].ToString();
            }

            // Grids are filled only on the first request; on postbacks they keep their bound
            // state, and a refresh reloads them through Button1_Click.
            if (!this.Page.IsPostBack)
            {
                SetGridProperty();
                LoadGeneralData();
                LoadDynamicData();
            }

            this.Page.Header.Title = ResourceHelper.GetResourceValue("SysManage", "SysManage2180");
            Page.RegisterJSResource("SysManage");
            // Both calls append to the same client array Run_BtnControls, so it ends up holding
            // the refresh and close button IDs in that order.
            this.Page.ClientScript.RegisterArrayDeclaration("Run_BtnControls", "'" + btnRefresh.ClientID + "'");
            this.Page.ClientScript.RegisterArrayDeclaration("Run_BtnControls", "'" + btnClose.ClientID + "'");
        }
        // Response.End's abort ends the page: Mono may not raise it again after a catch that swallows it, and keeps it pending on the thread
        catch (System.Threading.ThreadAbortException) { throw; }
        catch (Exception ex)
        {
            Ufida.T.LANVAVIA.Base.ExceptionHandler.ExceptionHandlerFactory.GetExceptionHandler(ex).Handle(this.Page);
        }
    }
    /// <summary>
    /// Builds a script block that sends the browser to login.aspx under the given application path.
    /// A plain window redirects its top frame. A modal dialog closes itself and calls windowclose
    /// on its caller. A window opened by another redirects its top frame only if it is default.aspx
    /// or main.aspx, and otherwise redirects its opener's parent.
    /// </summary>
    string tickUserJs(string path)
    {
        string js = "";
        js = "<script type='text/javascript'>";
        js += "if(window.opener==undefined && window.dialogArguments==undefined){";
        js += "if(top){top.location.href = '" + path + "/login.aspx';}";
        js += " else { window.location.href ='" + path + "/login.aspx';}";
        js += " } ";
        js += " else {";
        js += "var p = window.dialogArguments;";
        js += "var path1 = '" + path + "';";
        js += "if(window.dialogArguments) { window.top.close();windowclose(p,path1); }";
        js += " else {";
        js += "var pathtemp = path1 + '/default.aspx';" +
            "var adminpath = path1 + '/main.aspx';  " +
            "if(window.self.location.pathname.toLowerCase() == pathtemp.toLowerCase() || window.self.location.pathname.toLowerCase() == adminpath.toLowerCase())" +
            "{" +
            "var loginUrl = '" + path + "/login.aspx';" +
            "if(top){top.location.href = loginUrl;}else{window.location.href =loginUrl;}}else{window.self.opener.parent.location.href ='" + path + "/login.aspx';" +
            "}}";
        js += "}";
        // Walks up the chain of modal dialogs through dialogArguments, closing each one, until it
        // reaches a window whose top page is Default.aspx or main.aspx, then points that window's
        // parent at login.aspx; paths are compared in lower case.
        js += "function windowclose(p,path1) ";
        js += "{";
        js += "var tmp = path1 + '/Default.aspx';";
        js += "var tmp1 = path1 + '/main.aspx'; ";
        js += "    if(p.top)";
        js += "    {  locationPath = p.top.location.pathname;";
        js += "       if(locationPath.toLowerCase()==tmp.toLowerCase() || locationPath.toLowerCase()==tmp1.toLowerCase())";
        js += "       {";
        js += "           p.self.parent.location.href = path1 + '/login.aspx';";
        js += "       }";
        js += "       else";
        js += "       {";
        js += "          var temp = p;  ";
        js += "         p = p.window.dialogArguments;";
        js += "        temp.close();";
        js += "        if(p){windowclose(p,path1);}";
        js += "      }";
        js += "   }";
        js += "}   ";
        js += "</script>";
        return js;
    }

    /// <summary>
    /// 加载页面常量数据
    /// 系统常用名词： 有效期限、站点、业务模块、用户、年度设置
    /// </summary>
    private void LoadGeneralData()
    {
        //--加载系统数据
       
        #region{手动设置服务名称}
        ILogin serivce = ServiceFactory.getService(typeof(ILogin)) as ILogin;
        DataTable dtSiteTable = serivce.GetSiteTable();
        // SetResource may rewrite or replace the rows in place before binding, which is why the
        // table is passed by reference.
        SetResource(ref dtSiteTable);
        this.SiteGrid.DataSource = dtSiteTable;
        this.SiteGrid.DataBind();
        #endregion

        //--有效期限
        lbPeriodOfValidity.Text = UserOnlineStatusHelp.GetVersionValidPeriod();
    }

    //修改页面资源
    private void SetResource(ref DataTable dt)
    {
        if (dt != null)
        {
            VersionTypeEnum type = AccountManager.GetSetupVersion();

            // In the Standard version with the combined package, and in every non-Standard
            // version, the rows are replaced by one summary row and grid column 3 is hidden. Only
            // the Standard version without the package keeps the per-module rows.
            if (AccountManager.GetSetupVersion() == VersionTypeEnum.Standard)
            {
                // 商业版+财务版一体化情况下只显示一行汇总信息
                ILogin serivce = ServiceFactory.getService(typeof(ILogin)) as ILogin;
                if (serivce.IsBizFiPack())
                {
                    dt.Rows.Clear();

                    SiteGrid.Columns[3].Visible = false;

                    // The summary row is filled by column position only: index 1 gets the title, 2
                    // the site count and 3 the current online count, and the other columns stay at
                    // their defaults.
                    DataRow dr = dt.NewRow();
                    dr[1] = "财务业务一体化";
                    dr[2] = UserOnlineStatusHelp.GetSites().ToString();
                    dr[3] = UserOnlineStatusHelp.GetCurrentOnlineUserCount();
                    dt.Rows.Add(dr);
                }
                else
                {
                    SiteGrid.Columns[3].Visible = true;                   
                    foreach (DataRow row in dt.Rows)
                    {
                        // Titles come from the resource key "SysManage_" plus the row's ModelType,
                        // and Comment, a comma-separated module list, is localized entry by entry
                        // through ResourceModel.
                        row["ModelTitle"] = ResourceHelper.GetResourceValue("SysManage", "SysManage_" + row["ModelType"]);
                        row["Comment"] = ResourceModel(row["Comment"] + string.Empty);
                    } 
                }
            }
            else
            {
                dt.Rows.Clear();               
                SiteGrid.Columns[3].Visible = false;
                DataRow dr = dt.NewRow();
                dr[1] = ResourceHelper.GetResourceValue("SysManage", "SysManage_" + type);
                dr[2] = UserOnlineStatusHelp.GetSites().ToString();
                dr[3] = UserOnlineStatusHelp.GetCurrentOnlineUserCount();
                dt.Rows.Add(dr);
            }
        }
    }

    /// <summary>
    /// Looks up each comma-separated entry under "SysManage_" plus the entry and joins the results
    /// with a full-width semicolon, trimming the last one. For example, "A,B" gives the value for
    /// SysManage_A, then "；", then the value for SysManage_B. An empty input still splits into one
    /// empty entry, so the result is the value for the bare "SysManage_" key.
    /// </summary>
    private string ResourceModel(string models)
    {
        string str = "";
        string[] backModules = models.Split(',');

        foreach (string backModule in backModules)
        {
            str = str + ResourceHelper.GetResourceValue("SysManage", "SysManage_" + backModule) + "；";
        }

        if (str.Length > 0)
        {
            str = str.Substring(0, str.Length - 1);
        }
        return str;
    }

    //加载页面动态数据
    private void LoadDynamicData()
    {
        DataTable UserTable = UserOnlineStatusHelp.GetAllUserOnlineInf();
        // The rows are copied into a string-typed table so the account number can be padded and
        // the elapsed login time stored as text next to the raw login timestamp.
        DataTable newUserTable = new DataTable();
        newUserTable.Columns.Add("AccountNum", typeof(string));
        newUserTable.Columns.Add("SessionID", typeof(string));
        newUserTable.Columns.Add("UserID", typeof(string));
        newUserTable.Columns.Add("AccountName", typeof(string));
        newUserTable.Columns.Add("UserName", typeof(string));
        newUserTable.Columns.Add("MachineName", typeof(string));
        newUserTable.Columns.Add("LoginedTime", typeof(string));
        newUserTable.Columns.Add("LoginSysTime", typeof(DateTime));
        
        for (int i = 0; i < UserTable.Rows.Count; i++)
        {
            var row = newUserTable.NewRow();
            // Account numbers that are empty or "000" leave the cell empty, and others are
            // left-padded to six digits: "12" becomes "000012", while values of six or more
            // characters stay unchanged.
            if (UserTable.Rows[i]["AccountNum"] != null && !string.IsNullOrEmpty(UserTable.Rows[i]["AccountNum"].ToString()) && UserTable.Rows[i]["AccountNum"].ToString() != "000")
            {
                row["AccountNum"] = UserTable.Rows[i]["AccountNum"].ToString().PadLeft(6, '0');
            }
            row["SessionID"] = UserTable.Rows[i]["SessionID"];
            row["UserID"] = UserTable.Rows[i]["UserID"];
            row["AccountName"] = UserTable.Rows[i]["AccountName"];
            row["UserName"] = UserTable.Rows[i]["UserName"];
            if (UserTable.Rows[i]["MachineName"] != null)
            {
                string macIP = UserTable.Rows[i]["MachineName"].ToString();
                macIP = macIP.Split('/')[0];
                row["MachineName"] = macIP;
            }
            else
            {
                row["MachineName"] = "";
            }
            TimeSpan ts = DateTime.Now - Convert.ToDateTime(UserTable.Rows[i]["LoginSysTime"]);
            // Taking ticks modulo one day drops whole days and keeps the time of day. A session
            // logged in 1 day, 2 hours and 5 minutes ago shows 02:05:00 in the long time format.
            row["LoginedTime"] = new DateTime(ts.Ticks % TimeSpan.TicksPerDay).ToLongTimeString();
            row["LoginSysTime"] = UserTable.Rows[i]["LoginSysTime"];
            newUserTable.Rows.Add(row);
        }
        
        DataView source = new DataView(newUserTable);
        this.TongGridOnlineList.DataSource = source;
        this.TongGridOnlineList.DataBind();
    }

    //设置表格属性
    private void SetGridProperty()
    {
    }

    //刷新在线用户列表
    protected void Button1_Click(object sender, EventArgs e)
    {
        try
        {
            //判断用户是否在线
            if (Session["UserInfo"] == null)
            {
                throw new SessionException();
            }
            LoginManager loginMgr = new LoginManager();
            // A caller who is no longer online is alerted and redirected to login, and the method
            // returns before any grid is reloaded.
            if (loginMgr.CheckUserOnline() == false)
            {
                string js = tickUserJs(Request.ApplicationPath);
                js = "function tickOut(){" + js + "}; alert('长时间未操作或相同账号在另外地点登录，请重新登录。');tickOut();";
                Page.RegisterClientScriptBlock("AajxManager", js);
                return;
            }
            LoadGeneralData();
            LoadDynamicData();
        }
        catch (Exception ex)
        {
            Ufida.T.LANVAVIA.Base.ExceptionHandler.ExceptionHandlerFactory.GetExceptionHandler(ex).Handle(this.Page);
        }
    }

    [AjaxPro.AjaxMethod]
    //删除用户列表中指定的登录员
    public void DeleteUser(string sessionID)
    {
        // An unknown session ID returns null, and then nothing is deleted. The record is read
        // before deletion so its account number and user ID are still available to release that
        // user's locks afterwards.
        UserOnlineStatusInfo userol = UserOnlineStatusHelp.GetUserOnlineInfoBySession(sessionID);
        if (userol != null)
        {
            LoginManager loginMgr = new LoginManager();
            if (loginMgr.CheckUserOnline() == false)
            {
                string js = tickUserJs(Request.ApplicationPath);
                Page.RegisterClientScriptBlock("AajxManager", js);
            }

            UserOnlineStatusHelp.DeleteUserOnlineInfBySessionId(sessionID);

            //清除契约锁
            IMutex mutex = ServiceFactory.getService(typeof(IMutex)) as IMutex;
            mutex.ClearApplyAsUser(userol.AccountNum, userol.UserID);
        }
    }

    /// <summary>
    /// 当用户列表重新绑定后，给每行增加鼠标响应事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void TongGridOnlineList_PreRender(object sender, EventArgs e)
    {
        // Runs at PreRender so that every rendering of the grid, including after a rebind, carries
        // the client handler name OnRowSelected for row selection.
        TongGridOnlineList.Attributes.Add("OnRowSelect", "OnRowSelected");
    }
}
