/*
 * Serves the portal page shown after sign-in, together with the browser-callable AjaxPro methods
 * that the page's scripts use while it is open. On the first GET it turns off caching, keeps an
 * optional screen width in session, fills the header labels from the signed-in user, and emits a
 * script that declares the version type and theme name. Later Ajax calls build the menu tree, the
 * often-used, history and tab lists, and URLs for outside services. They also check, release and
 * re-register function mutex locks, sign the user out, and count unread messages. Nearly every
 * method reads Session["UserInfo"], so sign-in must have stored that object first.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using Ufida.T.LANVAVIA.DynamicUpdate;
using Ufida.T.EAP.Data;
using Ufida.T.Plugin;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Login;
using Ufida.T.LANVAVIA.Base;
using Ufida.T.EAP.DataStruct.Context;
using System.Text;
using AjaxPro;
using Ufida.T.EAP.Portal.Interface;
using Ufida.T.SM.Interface;
using Ufida.T.Security.Principal.Interface;
using Ufida.T.UAP.SM;
using Ufida.T.Security;
using Ufida.T.Security.Principal.Service;
using Ufida.T.LANVAVIA.ExceptionHandler;
using Ufida.T.Security.Core;
using System.Resources;
using Ufida.T.BAP.Base.Entity;
using Ufida.T.BAP.Base.PagePreCondition.Interface;
using System.Collections.Specialized;
using Ufida.T.SM.CommonInterface;
using Ufida.T.EAP.Mutex.Interface;
using System.Text;
using Ufida.T.EAP.Portal.DTO;
using System.ServiceModel;
using Ufida.T.EAP.MessageCenter.Interface;
using Ufida.T.EAP.Mutex.Interface;
using Ufida.T.SM.LANVAVIA;
using System.Web.Security;
using Ufida.T.SM.Login.Interface;
using Ufida.T.SM.Login.Interface.Data;
using Ufida.T.BAP.Share;
using System.IO;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Interface;
using System.Security.Cryptography;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.SM.Login.LANVAVIA;
using Ufida.T.SM.ExternalAccount.DTO;
using Ufida.T.EAP.CommonDTO;
using ServiceFactory = Ufida.T.EAP.Aop.ServiceFactory;



[AjaxNamespace("_Default")]
public partial class Default : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    #region 依赖对象

    /// <summary>
    /// Each service below is resolved through ServiceFactory when a page instance is created; the
    /// "as" cast gives null if the returned object does not implement the requested interface.
    /// </summary>
    private Ufida.T.EAP.Portal.Interface.ISkin changeSkin = ServiceFactory.getService(typeof(Ufida.T.EAP.Portal.Interface.ISkin)) as Ufida.T.EAP.Portal.Interface.ISkin;

    private Ufida.T.EAP.Portal.Interface.IPortalSet portalSetService = ServiceFactory.getService(typeof(Ufida.T.EAP.Portal.Interface.IPortalSet)) as Ufida.T.EAP.Portal.Interface.IPortalSet;

    private Ufida.T.EAP.Portal.Interface.IOftenUsingFunc oftenUsingFuncService = ServiceFactory.getService(typeof(Ufida.T.EAP.Portal.Interface.IOftenUsingFunc)) as Ufida.T.EAP.Portal.Interface.IOftenUsingFunc;

    private Ufida.T.EAP.Portal.Interface.IHistory historyService = ServiceFactory.getService(typeof(Ufida.T.EAP.Portal.Interface.IHistory)) as Ufida.T.EAP.Portal.Interface.IHistory;

    private Ufida.T.EAP.Portal.Interface.IQuickSearch quickSearchServie = ServiceFactory.getService(typeof(Ufida.T.EAP.Portal.Interface.IQuickSearch)) as Ufida.T.EAP.Portal.Interface.IQuickSearch;

    private Ufida.T.EAP.Privilege.Interface.IUserService userService = ServiceFactory.getService(typeof(Ufida.T.EAP.Privilege.Interface.IUserService)) as Ufida.T.EAP.Privilege.Interface.IUserService;

    private IPagePreConditionService pagePreConditionServcie = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IPagePreConditionService)) as IPagePreConditionService;

    private IMessageCenterService messageService = ServiceFactory.getService(typeof(IMessageCenterService)) as IMessageCenterService;

    private IMutex mutex = ServiceFactory.getService(typeof(IMutex)) as IMutex;

    private IDogWrapper dogwww = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.SM.Login.Interface.IDogWrapper)) as Ufida.T.SM.Login.Interface.IDogWrapper;

    private Ufida.T.EAP.Interface.IEnumService enumService = ServiceFactory.getService(typeof(Ufida.T.EAP.Interface.IEnumService)) as Ufida.T.EAP.Interface.IEnumService;

    #endregion

    protected void Page_PreInit(object sender, EventArgs e)
    {
        Ufida.T.EAP.DataStruct.Context.UserInfo ctx = (Ufida.T.EAP.DataStruct.Context.UserInfo)Session["UserInfo"];
        // The user's skin rows are copied into Session["Skin"], which ThemeName and the startup
        // script read later.
        DataTable data = changeSkin.GetUserSkin().DataTable;
        if (data.Rows.Count != 0)
        {
            // Each row overwrites the same session key, so the last row wins; with zero rows the
            // session keeps whatever skin it already had.
            foreach (DataRow dr in data.Rows)
            {
                Session["Skin"] = dr["Skin"];
            }
        }
    }
    protected void Page_Load(object sender, EventArgs e)
    {
        // Runs on postbacks as well as first loads, so every response of this page carries the
        // no-cache headers.
        ClearCache();
        #region 初始化界面数据
        if (!this.IsPostBack)
        {
            try
            {
                // The QueryString indexer gives null when "screenwidth" is absent, so ToString
                // throws; the empty catch then leaves any earlier Session["ScreenWidth"]
                // unchanged.
                string screenWidth = Request.QueryString["screenwidth"].ToString();               
                if (!string.IsNullOrEmpty(screenWidth))
                {
                    Session["ScreenWidth"] = screenWidth;
                }              

            }
            catch
            {
            }
            // If the session has no UserInfo, ctx is null and InitControlData fails on its first
            // member access.
            Ufida.T.EAP.DataStruct.Context.UserInfo ctx = (Ufida.T.EAP.DataStruct.Context.UserInfo)Session["UserInfo"];
            InitControlData(ctx);
            // Registers this class so its AjaxMethod members can be called from client script
            // under the "_Default" namespace set by the class attribute.
            AjaxPro.Utility.RegisterTypeForAjax(typeof(Default));
            // The "true" argument wraps the generated statements in script tags; the key
            // "pro_versiontype" keeps the script from being registered twice on one page.
            ClientScript.RegisterStartupScript(this.GetType(), "pro_versiontype", GetRegScript(ctx), true);
        }
        #endregion
    }

    #region Method


    /// <summary>
    /// 清除系统文件缓存
    /// </summary>
    private void ClearCache()
    {
        // An expiry date in the past plus no-cache and no-store tells the browser and proxies to
        // fetch the page again each time rather than reuse a stored copy.
        Response.Buffer = true;
        Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1);
        Response.Cache.SetExpires(System.DateTime.Now.AddDays(-1));
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
        Response.Cache.SetNoStore();

    }

    /// <summary>
    /// 初始化控件数据
    /// </summary>
    private void InitControlData(Ufida.T.EAP.DataStruct.Context.UserInfo ctx)
    {
        // The title comes from a resource entry chosen by version type; any version not listed
        // keeps the title set in the markup.
        switch (ctx.VersionType)
        {
            case Ufida.T.EAP.DataStruct.Context.VersionTypeEnum.VERSION_PU:
                this.Page.Title = ResourceHelper.GetResourceValue("SysManage", "SysManage3146");
                break;
            case Ufida.T.EAP.DataStruct.Context.VersionTypeEnum.VERSION_SULTN:
                this.Page.Title = ResourceHelper.GetResourceValue("SysManage", "SysManage3147");
                break;
            case Ufida.T.EAP.DataStruct.Context.VersionTypeEnum.VERSION_PRO:
                this.Page.Title = ResourceHelper.GetResourceValue("SysManage", "SysManage_YWTPro");
                break;
            case Ufida.T.EAP.DataStruct.Context.VersionTypeEnum.VERSION_BASIC:
                this.Page.Title = ResourceHelper.GetResourceValue("SysManage", "SysManage_CGTStd");
                break;
            case Ufida.T.EAP.DataStruct.Context.VersionTypeEnum.VERSION_TPO:
                this.Page.Title = ResourceHelper.GetResourceValue("SysManage", "SysManage3145");
                break;
            case Ufida.T.EAP.DataStruct.Context.VersionTypeEnum.VERSION_PRIME:
                this.Page.Title = ResourceHelper.GetResourceValue("SysManage", "SysManage3149");
                break;
            case Ufida.T.EAP.DataStruct.Context.VersionTypeEnum.VERSION_T11600:
                // Only this version adds a fixed suffix after the resource text.
                this.Page.Title = ResourceHelper.GetResourceValue("SysManage", "SysManage3148") + "11.60";
                break;  
            default:
                break;
        }
        // The logo file name is built from the upper-cased enum name, so VERSION_PRO gives
        // "VERSION_PROLogo.png".
        logo.Style["background"] = string.Format("url(Portal/Style/Ufida/Image/Portal/logo/{0}Logo.png) no-repeat", ctx.VersionType.ToString().ToUpper());
        string account = ctx.Account;
        userAccount.InnerText = " 【" + account + "】";
        // The tooltip shows the bare account, while the label wraps it in full-width brackets.
        userAccount.Attributes["title"] = ctx.Account;
        userName.InnerText = "【" + ctx.PersonName + "】";
        userDate.InnerText = ctx.LoginDate.ToString("yyyy-MM-dd") ?? "";
        var loginManager = new LoginManager();
        // The HasDog result decides the header's layout: without it, a resource note is added to
        // the version label; with it, the date label becomes a clickable link and the company name
        // may be shown.
        var hasDog = loginManager.HasDog(ctx.VersionType);
        if (!hasDog)
        {
            userVersion.InnerText += "【" + ResourceHelper.GetResourceValue("SysManage", "SysManage2344") + "】";            
        }
        else
        {
            // Clicking the date calls the client function ShowCustomerInformation, which the
            // page's scripts must define.
            userDate.Attributes["onclick"] = "ShowCustomerInformation();";
            userDate.Attributes.CssStyle.Add("cursor", "hand");
            userDate.Attributes.CssStyle.Add("text-decoration", "underline");
            Ufida.T.EAP.GZQ.DTO.CSPDogInfo dogInfo = new Ufida.T.EAP.GZQ.DTO.CSPDogInfo();
            dogInfo = loginManager.GetCompanyInfor();
            string str = ResourceHelper.GetResourceValue("Login", "Login1224");
            // The company name is shown only when it is non-empty and differs from the resource
            // text Login1224.
            if (!string.IsNullOrEmpty(dogInfo.CompanyName) && dogInfo.CompanyName != str)
            {
                dogCompanyName.InnerText = dogInfo.CompanyName;
            }
        } 
        DataTable setValue = portalSetService.GetSystemIsShow();
        
        if (setValue.Rows.Count == 1)
        {
            int num = Convert.ToInt32(setValue.Rows[0][1]);
        }
    }

    /// <summary>
    /// 设置加载需要的脚本
    /// </summary>
    /// <returns></returns>
    private string GetRegScript(Ufida.T.EAP.DataStruct.Context.UserInfo ctx)
    {
        // For version VERSION_PRO and an empty session skin the result is var VersionType  =
        // "VERSION_PRO";var ThemeName = "Ufida"; and both become globals for the page scripts.
        StringBuilder builder=new StringBuilder();
        builder.Append(string.Format("var VersionType  = \"{0}\";", ctx.VersionType));
        builder.Append(string.Format("var ThemeName = \"{0}\";", ThemeName));
        return builder.ToString();
    }
    public string ThemeName
    {
        get
        {
            // Convert.ToString gives an empty string for a missing session value, so a user with
            // no skin falls back to the default theme name.
            string name = Convert.ToString(Session["Skin"]);
            return string.IsNullOrEmpty(name) ? "Ufida" : name;
        }
    }


    #endregion

    #region 菜单设置

    /// <summary>
    /// 菜单初始化
    /// </summary>
    /// <returns>返回菜单Table</returns>
    [AjaxMethod()]
    public List<MenuView> GetMenuTable()
    {
        try
        {
            UserInfo ctx = (UserInfo)Session["UserInfo"];
            List<MenuView> ret = new List<MenuView>();
            // InitMenu fills the ufData field as a side effect, and the following service call
            // runs only after the whole tree has been built.
            ret = InitMenu(ctx);
            portalSetService.SetMenuPurviewItem();
            return ret;
        }
        catch(Exception e)
        {
            // The original exception type is replaced; the client receives a plain Exception whose
            // message is the original message followed by its stack trace.
            throw new Exception(e.Message+e.StackTrace);
        }
    }

    /// <summary>
    /// 初始化菜单
    /// </summary>
    /// <param name="ctx"></param>
    /// <returns></returns>
    private List<MenuView> InitMenu(Ufida.T.EAP.DataStruct.Context.UserInfo ctx)
    {      
        List<MenuView> menuViews = new List<MenuView>();
        // Kept in a field rather than a local because CreateMenuItems reads the same table during
        // the recursive build.
        ufData = userService.GetUserMenu(ctx.UserID, AccountCharacterEnum.PERSONNAMECHAR);
        
        if (ufData.DataTable != null)
        {
            // Top-level menus are rows with an empty or null parent, sorted by the Order column.
            string selectStr = "SupMenuID='' or SupMenuID is null";
            string sortstr = "Order ASC";
            // The current id is read once here and passed down to every recursive call.
            string currentDogid = dogwww.GetMyDogIDString();
            DataRow[] dataRows = ufData.DataTable.Select(selectStr, sortstr);
            foreach (DataRow dr in dataRows)
            {
                MenuView menuView = new MenuView();
                menuView.Text = Convert.ToString(dr["Name"]);
                menuView.Url = Convert.ToString(dr["RequestUrl"]);
                menuView.Code = Convert.ToString(dr["Code"]);
                menuView.AccessKey = Convert.ToString(dr["ShortCut"]);
                menuViews.Add(menuView);
                // Each top-level node is added to the result before its children are attached, so
                // the list order follows the Order column.
                CreateMenuItems(menuView, Convert.ToString(dr["Code"]),currentDogid);
            }
            if (ufAData != null)
            {
                // Releases the secondary table if one was set; CreateMenuItems reads it only when
                // ufData is null.
                ufAData.Clear();
                ufAData = null;
            }
        }
        else
        {
            // A missing table writes an alert script straight into the response and returns an
            // empty list.
            Response.Write("<script language='jscript'>alert('菜单数据为空！');</script>");
        }
        return menuViews;
    }

    /// <summary>
    /// 构建menuview
    /// </summary>
    /// <param name="Item"></param>
    /// <param name="supMenu"></param>
    /// <param name="dogId"></param>
    /// <returns></returns>
    private bool CreateMenuItems(MenuView Item, string supMenu,string dogId)
    {
      
        // Called recursively by InitMenu: it selects the rows whose SupMenuID equals supMenu, adds
        // each as a child of Item, and descends into rows that are not leaves.
        bool inGroup = true;
        DataRow[] data;
        // The parent code is inserted into the filter text as is, so a code containing a single
        // quote would break the DataTable.Select expression.
        string selectStr = "SupMenuID='" + supMenu + "'";
        string sortstr = "Order ASC";
        if (ufData != null)
        {
            data = ufData.DataTable.Select(selectStr, sortstr);
        }
        else
        {
            data = ufAData.DataTable.Select(selectStr, sortstr);
        }
        foreach (DataRow dr in data)
        {
            MenuView view = new MenuView();
            // Rows with IsItemGroup 0 become normal items with text, URL, code and shortcut; every
            // other row becomes a separator that carries only its code.
            if (Convert.ToInt16(dr["IsItemGroup"]) == 0)
            {
                

                view.Text = Convert.ToString(dr["Name"]);
                view.Url = Convert.ToString(dr["RequestUrl"]);
                view.Code = Convert.ToString(dr["Code"]);
                view.AccessKey = Convert.ToString(dr["ShortCut"]);
               

                // Three menu codes, compared case-insensitively, get their URLs replaced: one with
                // a fixed service address, one with the single sign-on URL from GetLoginEnsUrl,
                // and one with a fixed payment address.
                if (0==String.Compare("ChanService",view.Code,true))
                {
                    view.Url = string.Format("http://service.lanmeria.com/", dogId);
                }
                if (0 == String.Compare("ESN01", view.Code, true))
                {
                    view.Url = GetLoginEnsUrl();
                }
                if (0 == String.Compare("LanmeriaPay02", view.Code, true))
                {
                    view.Url = "https://pay.melvivo.com/cjzf/login.jsp";

                }
                
            }
            else
            {
                view.Code = Convert.ToString(dr["Code"]);
                view.IsSeparator = true;
            }
            // Separators are added too, and a separator whose EndGrade is not 1 also gets children
            // attached.
            Item.Items.Add(view);
            //非叶子结点才有菜单项
            if (Convert.ToInt16(dr["EndGrade"]) != 1)
            {
                // inGroup starts as true at every level and only takes the result of a deeper
                // call, so the method returns true whatever rows it visits.
                inGroup = CreateMenuItems(view, Convert.ToString(dr["Code"]),dogId);
            }
        }
        return inGroup;
    }
    #endregion

    #region 常用功能
    [AjaxMethod()]
    public List<string> GetSysIds()
    {
        List<string> sysIds = new List<string>();
        // Reads the items of a fixed enumeration by id; a null or empty result gives an empty
        // list.
        Ufida.T.EAP.Domains.EnumItem[] getSysIds = enumService.GetEnumItems("078E6AF3-105B-476D-8E08-8B8114EF3524", 0);
        if (getSysIds != null && getSysIds.Length > 0)
        {
            foreach (var item in getSysIds)
            {
                sysIds.Add(item.Name);
            }
        }
        return sysIds;
    }
    /// <summary>
    /// 返回常用功能数据，第一行为系统预留显示单据查询和待审核消息功能
    /// 常用功能中的单据查询指向的页面路径为：Portal/VoucherQuery.aspx
    /// 待审核功能的请求路径为：Portal/ToBeAudit.aspx
    /// </summary>
    /// <returns></returns>
    [AjaxMethod()]
    public List<System.Array> GetOftenUseTable()
    {
       
        // A local table, so the ufData field used by the menu build is left untouched.
        UFTable ufData = oftenUsingFuncService.GetOftenUsingFuncByUser();

        List<Array> OftenUseDir = new List<Array>();

        // Two fixed entries always come first, with an empty code, ahead of the user's own
        // functions; each row of the result is {name, code, url}.
        string[] firstRow = { "单据查询", "", "Portal/VoucherQuery.aspx" };
        string[] secondRow = { "待审核业务", "", "Portal/ToBeAudit.aspx" };
        OftenUseDir.Add(firstRow);
        OftenUseDir.Add(secondRow);

        string currentDogId = dogwww.GetMyDogIDString();

        foreach (System.Data.DataRow dr in ufData.DataTable.Rows)
        {
            string textname = dr["Name"].ToString();
            string code = dr["Code"].ToString();
            string Url = dr["RequestUrl"].ToString();
            if (0==String.Compare("ChanService", code, true))
            {
                // Same code overrides as CreateMenuItems, except that here the service address
                // includes the current id in its query string.
                Url = string.Format("http://chat.lanmeria.com:9098/view/user/enduser.jsp?producttype=melrilin&barcode={0}&copaccount=&coppword=", currentDogId);
            }

            if (0 == String.Compare("ESN01", code, true))
            {
                Url = GetLoginEnsUrl();
            }

            if (0 == String.Compare("LanmeriaPay02", code, true))
            {
                Url = "https://pay.melvivo.com/cjzf/login.jsp";
            }


            string[] usedRow = { textname, code, Url };
            OftenUseDir.Add(usedRow);
        }

        return OftenUseDir;
    }
 
    #endregion

    #region History Setting

    /// <summary>
    /// 插入历史记录表
    /// </summary>
    /// <param name="url"></param>
    /// <param name="text"></param>
    /// <param name="code"></param>
    /// <returns></returns>
    [AjaxMethod()]
    public bool InsertHistroy(string url, string text, string code)
    {
        bool ret = true;
        try
        {
            // The parameters arrive as url, text, code but the service takes them as code, text,
            // url; each value is trimmed first. A null argument throws inside the try and gives
            // false.
            ret = portalSetService.InsertHistory(code.Trim(), text.Trim(), url.Trim());
        }
        catch (Exception)
        {
            ret = false;
        }
        return ret;
    }
    [AjaxMethod()]
    public List<Array> GetHistroyTable()
    {

        List<Array> histories = new List<Array>();
        DataSet HistroyTable = portalSetService.GetHistoryTable();
        // Only the first table of the returned DataSet is read; each entry becomes {Url, Name,
        // Code}.
        for (int i = 0; i < HistroyTable.Tables[0].Rows.Count; i++)
        {
            string Url = HistroyTable.Tables[0].Rows[i]["Url"].ToString().Trim();
            // Only the name is HTML-encoded, because the client places it in the page as display
            // text.
            string Text = Server.HtmlEncode(HistroyTable.Tables[0].Rows[i]["Name"].ToString().Trim());
            string Code = HistroyTable.Tables[0].Rows[i]["Code"].ToString().Trim();
            string[] history = { Url, Text, Code };
            histories.Add(history);
        }
        return histories;
    }

    #endregion

    #region 切换桌面
    [AjaxMethod()]
    public void ChangePortalPage()
    {
        DataTable dt = portalSetService.GetSystemIsShow();

        // Acts only when the setting table has exactly one row; column 1 holds the desktop mode.
        if (dt.Rows.Count == 1)
        {
            int value = int.Parse(dt.Rows[0][1].ToString());
            value++;
            // Cycles the mode 0 → 1 → 2 → 0; for example a stored 2 becomes 3 and wraps to 0.
            // GetTabs maps 1 to the normal portal, 0 to the expanded portal and any other value to
            // the third desktop.
            value = value == 3 ? 0 : value;
            portalSetService.UpdateAccInformation(value);
          
        }
    }

    #endregion

    #region ESN
    /// <summary>
    /// 获取是否需要隐藏菜单
    /// </summary>
    /// <returns></returns>
    [AjaxMethod()]
    public bool IsNeedHideMenu()
    {
        // The menu is hidden only for a caller request with an action other than None whose menu
        // code is "DI25" or empty.
        if (Session["SSO_EsnCallerParam"] == null) return false;
        var esnPara = Session["SSO_EsnCallerParam"] as Ufida.T.SM.Esn.Interface.EsnCallerParam;
        return ((esnPara.ActionType != Ufida.T.SM.Esn.Interface.MelriLinActionTypeEnum.None) && (esnPara.MenuCode == "DI25" || string.IsNullOrEmpty(esnPara.MenuCode)));
    }

    /// <summary>
    /// Not exposed to Ajax; GetTabs uses it to decide whether to add a tab for the caller's
    /// request.
    /// </summary>
    public bool HasActionType()
    {
        if (Session["SSO_EsnCallerParam"] == null) return false;
        var esnPara = Session["SSO_EsnCallerParam"] as Ufida.T.SM.Esn.Interface.EsnCallerParam;
        return (!(esnPara.ActionType == Ufida.T.SM.Esn.Interface.MelriLinActionTypeEnum.None));
    }
    [AjaxMethod()]
    public bool IsSeeVoucherFromOuter()
    {
        // True for any action other than None that names a menu code, so a "DI25" request also
        // makes IsNeedHideMenu true.
        if (Session["SSO_EsnCallerParam"] == null) return false;
        var esnPara = Session["SSO_EsnCallerParam"] as Ufida.T.SM.Esn.Interface.EsnCallerParam;
        return ((esnPara.ActionType != Ufida.T.SM.Esn.Interface.MelriLinActionTypeEnum.None) && (!string.IsNullOrEmpty(esnPara.MenuCode)));
    }

    #endregion

    #region 解锁功能互斥
    /// <summary>
    /// 注销SessionId
    /// </summary>
    [AjaxPro.AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
    public bool UnRegisterPage()
    {
        bool ret = true;
        try
        {
            // Read before Session.Clear, because the online-user and mutex records are keyed by
            // this session id.
            string sessionID = Session.SessionID;
            // 清理在线表
            UserOnlineStatusHelp.DeleteUserOnlineInfBySessionId(sessionID);
            // 清理功能互斥
            IMutex mutexService = ServiceFactory.getService(typeof(IMutex)) as IMutex;
            // Releases every function lock held under this session, so other users can open those
            // functions.
            mutexService.ClearApplyAsUserBySession(sessionID);
            // 清理按功能权限控制的对象属性缓存
            var ctx = (UserInfo)Session["UserInfo"];
            if (ctx != null)
            {
                var holdAuthService=ServiceFactory.getService(typeof(Ufida.T.EAP.Privilege.Interface.IHoldFunctionAuthService)) as Ufida.T.EAP.Privilege.Interface.IHoldFunctionAuthService;
                holdAuthService.ClearAuthCache(ctx.UserID);
            }

            // Clearing the skin before sign-out keeps it from leaking into a later sign-in in the
            // same browser session.
            Session["Skin"] = null;
            ILogin login = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(ILogin)) as ILogin;
            login.UnRegister();
            // 记录日志
            IOperationLogService opSrv = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IOperationLogService)) as IOperationLogService;
            opSrv.AddLog(BringType.PAGE, "SYS", "SYS00", ResourceHelper.GetResourceValue("SysManage", "SysManage2166"), Status.NORMAL);
            System.Web.Security.FormsAuthentication.SignOut();
            // The three resource server addresses are saved before Session.Clear wipes them; they
            // are then restored, with empty values passed as null.
            string rsurl = string.Concat(Session["RSURL"]);
            string jsrsurl = string.Concat(Session["JSRSURL"]);
            string ajaxjsrsurl = string.Concat(Session["AJAXJSRSURL"]);
            Session.Clear();
            rsurl = rsurl == "" ? null : rsurl;
            jsrsurl = jsrsurl == "" ? null : jsrsurl;
            ajaxjsrsurl = ajaxjsrsurl == "" ? null : ajaxjsrsurl;
            RSServer.InitResourceServer(rsurl, jsrsurl, ajaxjsrsurl);

            // Runs after the session is cleared. A user still flagged for the new-feature intro is
            // set to 0, so GetTabs will not add that tab again.
            var user = userService.GetCurrentUser();
            if (user.ShowNewFuncIntro == 1)
            {
                userService.UpdateShowNewFuncIntro(Guid.Parse(user.ID.ToString()), 0);
            }
        }
        catch (Exception e)
        {
            ret = false;
            // Any failure in the sequence stops the remaining steps, returns false, and hands the
            // exception to the handler for this page.
            Ufida.T.LANVAVIA.Base.ExceptionHandler.ExceptionHandlerFactory.GetExceptionHandler(e)
                             .Handle(Page);
        }
        return ret ;
    }

    /// <summary> 
    /// 获取功能互斥信息
    /// </summary>
    /// <param name="munCode"></param>
    /// <param name="requestUrl"></param>
    /// <returns></returns>
    [AjaxMethod()]
    public string GetMutexInfo(string munCode, string requestUrl)
    {
        // Returns an empty string when the function may be opened; otherwise it returns a readable
        // message that explains why not.
        string retMessage = "";
        try
        {
            var ctx = System.Web.HttpContext.Current.Session["UserInfo"] as Ufida.T.EAP.DataStruct.Context.UserInfo;
            //判断为null代表Session已过期，前台进行重新登录，此处不操作
            if (ctx == null)
            {
                // Rethrown unchanged by the catch below, so the client sees the expired session
                // and can send the user back to sign-in.
                throw new SessionException();
            }
            List<string> Codes = new List<string>();
            if (mutex != null)
            {
                // If mutex is null the list stays empty and is seeded with munCode below.
                Codes = mutex.GetFunctionCodes(munCode);
            }
            // The list always leaves this block with at least one element; a leading empty code is
            // replaced, so {"", "A"} for munCode "M" becomes {"M", "A"}.
            if (Codes.Count == 0)
            {
                Codes.Add(munCode);
            }
            else if (Codes[0] == "")
            {
                Codes[0] = munCode;
            }
            string[] funcs = Codes.ToArray();
            string firstFunCode = munCode;
            if (funcs.Length > 0)
            {
                firstFunCode = funcs[0];
            }
            // Only when the first function code is SYS0104 (compared ignoring case) are the
            // account's users checked through the mutex service before validation.
            if (String.Compare(firstFunCode,"SYS0104",StringComparison.CurrentCultureIgnoreCase)==0)
            {
                mutex.CheckUserFunction(ctx.AccountID);
            }
            // Validate reports a refusal by throwing; the catch blocks below turn
            // BusinessException and MutexException into messages for the client.
            pagePreConditionServcie.Validate(requestUrl, munCode, funcs);
        }
        catch (Ufida.T.EAP.ErrorInfo.BusinessException ex)
        {
            // 对于业务级异常，读取资源后和操作对象格式化成友好信息
            string msg = ResourceHelper.GetResourceValue("SysManage", ex.ErrorCode);
            if (!string.IsNullOrEmpty(msg))
            {
                // The resource text for ErrorCode is used as a format string, and the resource
                // text for OperatingValue fills its placeholder.
                retMessage = string.Format(msg, ResourceHelper.GetResourceValue("SysManage", ex.OperatingValue));
            }
            else
            {
                retMessage = ex.Message;
            }
        }
        catch (MutexException ex)
        {
            return ex.MutexMsg.MutexMessage();
        }
        catch (Ufida.T.EAP.ErrorInfo.SessionException ex)
        {
            throw ex;
        }
        catch (Exception ex)
        {
            retMessage = ex.Message;
        }
        return retMessage;
    }

    /// <summary>
    /// 重新注册共享对象
    /// </summary>
    /// <param name="munCode"></param>
    /// <param name="requestUrl"></param>
    /// <returns></returns>
    [AjaxMethod()]
    public string ReregMutex(string munCode, string requestUrl)
    {
        // An auto-login caller that asks for the list view of menu "DI25" with an account number
        // and user id skips the mutex re-registration and gets an empty string.
        if (Session["SSO_EsnCallerParam"] != null)
            if (Session["SSO_IsAutoLogin"] != null)
                if (Session["SSO_IsAutoLogin"].ToString() == "1")
                {

                    var esnPara = Session["SSO_EsnCallerParam"] as Ufida.T.SM.Esn.Interface.EsnCallerParam;
                    if ((!string.IsNullOrEmpty(esnPara.AccountNum)) && esnPara.ActionType == Ufida.T.SM.Esn.Interface.MelriLinActionTypeEnum.List && esnPara.MenuCode == "DI25" && (!string.IsNullOrEmpty(esnPara.UserID)))
                        return "";

                }
        // The tab's existing lock is released before the check is run again; errors from the
        // release propagate to the caller.
        if (!ClearMutexAsCloseTab(munCode, requestUrl))
        {
            return ResourceHelper.GetResourceValue("SysManage", "SysManage2156");
        }
        return GetMutexInfo(munCode, requestUrl);
    }

    /// <summary>
    /// 打开功能前校验是否允许打开
    /// </summary>
    /// <param name="requestUrl"></param>
    /// <param name="munCode"></param>
    /// <returns></returns>
    [AjaxMethod()]
    public string CreatetabBeforeCheck(string requestUrl, string munCode)
    {
        string retMessage = "";
        // Checked outside the try, so the SessionException reaches the client instead of being
        // turned into a message.
        var ctx = Session["UserInfo"] as Ufida.T.EAP.DataStruct.Context.UserInfo;
        //判断为null代表Session已过期，前台进行重新登录，此处不操作
        if (ctx == null)
        {
            throw new SessionException();
        }
        try
        {
            string[] Codes = new string[] { };
            // Validates with no function codes, so only the page preconditions are checked and no
            // mutex codes are applied.
            pagePreConditionServcie.Validate(requestUrl, munCode, Codes);
        }
        catch (Ufida.T.EAP.ErrorInfo.BusinessException ex)
        {
            // 对于业务级异常，读取资源后和操作对象格式化成友好信息
            string msg = ResourceHelper.GetResourceValue("SysManage", ex.ErrorCode);
            if (!string.IsNullOrEmpty(msg))
            {
                retMessage = string.Format(msg, ResourceHelper.GetResourceValue("SysManage", ex.OperatingValue));
            }
            else
            {
                retMessage = ex.Message;
            }
        }
        catch (MutexException ex)
        {
            return ex.MutexMsg.MutexMessage();
        }
        catch (Exception ex)
        {
            // Any other failure is returned as plain text, so the client cannot tell it apart from
            // a refusal message.
            return ex.Message;
        }
        return retMessage;
    }
    /// <summary>
    /// 点击关闭按钮清除互斥
    /// </summary>
    /// <param name="mnuCode"></param>
    /// <param name="requestUrl"></param>
    /// <returns></returns>
    [AjaxMethod()]
    public bool ClearMutexAsCloseTab(string mnuCode, string requestUrl)
    {
        bool ret = true;
        try
        {

            // Releases the lock registered under the taskid query value of requestUrl; a URL
            // without "?" gives a null task id.
            var ctx = Session["UserInfo"] as Ufida.T.EAP.DataStruct.Context.UserInfo;
            //判断为null代表Session已过期，前台进行重新登录，此处不操作
            if (ctx == null)
            {
                throw new SessionException();
            }

            List<string> Codes = new List<string>();
            if (mutex != null)
            {
                Codes = mutex.GetFunctionCodes(mnuCode);
            }
            if (Codes.Count == 0)
            {
                Codes.Add(mnuCode);
            }
            else if (Codes[0] == "")
            {
                Codes[0] = mnuCode;
            }
            mutex.ClearMutex(GetTaskIDByUrl(requestUrl));
        }
        catch (Exception ex)
        {
            ret = false;
            // The exception is rethrown, so callers receive either true or an exception, never
            // false.
            throw ex;
        }
        return ret;
    }
    /// <summary>
    /// 刷新页面清除锁
    /// </summary>
    [AjaxMethod()]
    public bool ClearMutexAsRefresh()
    {
        bool ret = true;
        
        try
        {
            // With no user in the session nothing is released and the method still returns true;
            // any failure from the service returns false.
            var ctx = Session["UserInfo"] as Ufida.T.EAP.DataStruct.Context.UserInfo;
            //签退清理
            if (ctx != null)
            {
                mutex.ClearApplyAsRefresh(Session.SessionID);
            }
        }
        catch
        {
            ret = false;
        }
        return ret;
    }

    /// <summary>
    /// 根据URl获得TaskID值
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    private string GetTaskIDByUrl(string url)
    {
        // Parses the text after the last "?", so "Edit.aspx?a=1&taskid=42" gives "42"; a query
        // without a taskid key gives null.
        if (url.LastIndexOf('?')==-1)
        {
            return null;
        }

        // HttpUtility.ParseQueryString drops the leading "?" of the substring before splitting the
        // pairs.
        NameValueCollection urlParam = System.Web.HttpUtility.ParseQueryString(url.Substring(url.LastIndexOf('?')));
        if (urlParam!=null)
        {
            return urlParam["taskid"];
        }
        else
        {
            throw new Exception("TaskID 不存在!");
        }
    }
    #endregion
    #region 子平台调用
    [AjaxMethod()]
    public List<MenuView> GetTabs()
    {
        List<MenuView> tabs = new List<MenuView>();
        // The desktop mode set by ChangePortalPage picks the home tab's URL; when the table does
        // not have exactly one row, the normal portal is used.
        DataTable setValue = portalSetService.GetSystemIsShow();

        var ctx = System.Web.HttpContext.Current.Session["UserInfo"] as Ufida.T.EAP.DataStruct.Context.UserInfo;
     
        MenuView homePage = new MenuView();
        homePage.Code = null;
        homePage.Text = "首页";
        

        if (setValue.Rows.Count == 1)
        {
            int num = Convert.ToInt32(setValue.Rows[0][1]);
            if (num == 1)
            {
                homePage.Url = string.Format("Portal/MainPortalNormal.htm?User={0}", ctx.UserID);
            }
            else if (num == 0)
            {
                homePage.Url = string.Format("Portal/MainPortalExpand.aspx?User={0}", ctx.UserID);
            }
            else
            {
                homePage.Url = string.Format("Portal/Idesktop/idesktop.aspx?User={0}", ctx.UserID);
            }
        }
        else
        {
            homePage.Url = string.Format("Portal/MainPortalNormal.htm?User={0}", ctx.UserID);
        }

        // The home tab and the initialization tab are left out when the menu is hidden for a
        // caller request.
        bool isNeedHideMenu = IsNeedHideMenu();

        if (!isNeedHideMenu)
        {
            tabs.Add(homePage);
        }
        // 在未初始化过之前，需要添加初始化tab，用于引导用户首先进行初始化
        var cLogin = new Account();
        // The initialization tab is offered while cLogin.IsChecked() is true, so the user is led
        // to finish initialization first.
        if (cLogin.IsChecked()&&!(isNeedHideMenu))
        {
            MenuView initNavi = new MenuView();
            initNavi.Code = "SYS0901";
            initNavi.Text = "初始化导航";
            initNavi.Url = string.Format(@"Portal/Init/InitNavigation.aspx");
            tabs.Add(initNavi);
        }

        var user = userService.GetCurrentUser();
        // UnRegisterPage resets this flag, so the intro tab appears until the user's next
        // sign-out.
        if (user.ShowNewFuncIntro == 1)
        {
            MenuView newFuncIntro = new MenuView();
            newFuncIntro.Code = "SYS0902";
            newFuncIntro.Text = "新功能介绍";
            newFuncIntro.Url = string.Format(@"Portal/Init/NewFuncIntro/Default.aspx?action=1");
            tabs.Add(newFuncIntro);
        }

        if (HasActionType())
        {
            


            var data = Session["SSO_EsnCallerParam"] as Ufida.T.SM.Esn.Interface.EsnCallerParam;
            var ctx1 = System.Web.HttpContext.Current.Session["UserInfo"] as Ufida.T.EAP.DataStruct.Context.UserInfo;
            Ufida.T.EAP.Privilege.Interface.IUserService uS = ServiceFactory.getService(typeof(Ufida.T.EAP.Privilege.Interface.IUserService)) as Ufida.T.EAP.Privilege.Interface.IUserService;
            MenuView view=new MenuView();
            // A list request looks up the menu row by code; if the user has no such menu, the tabs
            // built so far are returned without a caller tab.
            if (data.ActionType==Ufida.T.SM.Esn.Interface.MelriLinActionTypeEnum.List)
            {
                UFTable ufData = uS.GetUserMenu(ctx1.UserID, AccountCharacterEnum.PERSONNAMECHAR);
                DataRow[] row =
                    ufData.DataTable.Select(string.Format("Code='{0}'", data.MenuCode));
                if (row.Length == 0)
                {
                    return tabs;
                }
                view.Code = data.MenuCode;
                view.Text =row[0]["Name"].ToString();
                view.Url = row[0]["RequestUrl"].ToString();
                if(string.IsNullOrEmpty(data.VoucherID))
                {
                    // Replace changes every "FromMenu" in the URL; with a voucher id the source
                    // becomes FromSearch and "&ID=" plus the id is added.
                    view.Url=view.Url.Replace("FromMenu","FromEsn");
                }
                else
                {
                    view.Url=view.Url.Replace("FromMenu","FromSearch");
                    view.Url += "&ID=" + data.VoucherID;
                }

                // Compared after upper-casing, so "di25" also gets the partner id added when a
                // partner is found for the user.
                if (data.MenuCode.ToUpper()=="DI25")
                {
                    var esn = ServiceFactory.getService(typeof(Ufida.T.SM.Esn.Interface.IEsn)) as Ufida.T.SM.Esn.Interface.IEsn;
                    PartnerDTO dto = esn.FindPartnerByUserID(ctx1.UserID);
                    if (dto!=null)
                    {
                      view.Url += "&idPartner=" + dto.ID;  
                    }
                }
                tabs.Add(view);
            }
            else if (data.ActionType == Ufida.T.SM.Esn.Interface.MelriLinActionTypeEnum.Report)
            {
                if (String.Compare(data.ReportName, "SA_SaleOrderOverViewExecuteRpt", true) == 0)
                {
                    // One report name, compared ignoring case, gets a fixed tab title; other
                    // reports take the menu name when the code matches, otherwise the title stays
                    // empty.
                    view.Code = data.ReportName;
                    view.Text = "订单执行情况表";
                }
                else if (!string.IsNullOrEmpty(data.MenuCode))
                {
                    var ufData = uS.GetUserMenu(ctx1.UserID, AccountCharacterEnum.PERSONNAMECHAR);
                    if (ufData != null && ufData.DataTable != null)
                    {
                        DataRow[] row =
                            ufData.DataTable.Select(string.Format("Code='{0}'", data.MenuCode));
                        if (row.Length > 0)
                            view.Text = row[0]["Name"].ToString();
                    }
                }
                // For report R, solution S and voucher V this gives
                // "BAPView/ReportBasic.aspx?ReportName=R&SolutionID=S&VoucherID=V&SourceType=FromEsn".
                view.Url = "BAPView/ReportBasic.aspx?ReportName=" + data.ReportName +
                           "&SolutionID=" + data.ReportSolutionID + "&VoucherID=" + data.VoucherID + "&SourceType=FromEsn";
                tabs.Add(view);
            }
            
         
        }
        return tabs;
    }
  
    #endregion
    [AjaxMethod()]
    public bool GetPurviewByCode(string Code)
    {
        try
        {
            // Resolves the service again if the field is null; any exception from the check
            // returns false.
            if (portalSetService == null)
            {
                portalSetService = ServiceFactory.getService(typeof(Ufida.T.EAP.Portal.Interface.IPortalSet)) as Ufida.T.EAP.Portal.Interface.IPortalSet;
            }
            return portalSetService.CheckMenuVisibilityByCode(Code);
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Hold the user's menu tables while the menu tree is built: InitMenu sets ufData and
    /// CreateMenuItems reads it, falling back to ufAData when ufData is null.
    /// </summary>
    private UFTable ufData;
    private UFTable ufAData;

    [AjaxMethod()]
    public string[] GetUserInfo()
    {
        var data = (UserInfo)Session["UserInfo"];
        // Returns {UserName, AccountID}; a missing session user throws on access.
        return new string[] { data.UserName, data.AccountID };
    }

    /// <summary>
    /// 是否有未读信息
    /// </summary>
    /// <returns></returns>
    [AjaxMethod()]
    public bool HasUnReadMessage()
    {
        UserInfo ctx1 =  System.Web.HttpContext.Current.Session["UserInfo"] as Ufida.T.EAP.DataStruct.Context.UserInfo;
        // Counts messages that are unread, have Direction 1 and belong to the current user; the
        // user id is placed directly in the filter text.
        string whereString = string.Format("EAP_MessageBox.[IsUnread]=1 and EAP_MessageBox.[Direction]=1 and EAP_MessageBox.[UserId]='{0}'", ctx1.UserID);
        var messgeCount = messageService.GetMessageCount(whereString);
        // Any non-zero count, including a negative one, returns true.
        if (messgeCount == 0)
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    [AjaxMethod()]
    public int GetUnReadMsgCount()
    {
        Ufida.T.EAP.DataStruct.Context.UserInfo ctx1 = System.Web.HttpContext.Current.Session["UserInfo"] as Ufida.T.EAP.DataStruct.Context.UserInfo;
        string whereString = string.Format("EAP_MessageBox.[IsUnread]=1 and EAP_MessageBox.[Direction]=1 and EAP_MessageBox.[UserId]='{0}'", ctx1.UserID);
        // Same filter as HasUnReadMessage, but returns the count itself.
        return messageService.GetMessageCount(whereString);
    }

    [AjaxMethod()]
    public string SSOGetAutoLoginUrl(string fromApp)
    {
        var loginManager = new LoginManager();
        // Delegates to LoginManager, which builds the auto-login URL for the given application
        // code.
        return loginManager.SSOGetAutoLoginUrl(fromApp);
    }

    private string GetLoginEnsUrl()
    {

        // The app code is the fixed value "PAAS", so the non-empty branch is the one taken.
        string loginAppCode = SSOGetAppCode();
        if (!string.IsNullOrEmpty(loginAppCode))
        {
            return SSOGetAutoLoginUrl(loginAppCode);
        }
        else
        {
            return "";
        }

    }

    private string SSOGetAppCode()
    {
        return "PAAS";
    }

    #region 支付
    /// <summary>
    /// 获取支付服务订购的地址
    /// </summary>
    /// <returns></returns>
    [AjaxPro.AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
    public string GetLanmeriaPayUrl()
    {
        // Uses the first external account bound to the payment source; with no binding it returns
        // the service's sign-in address.
        var dto = GetOriginalDTO();
        if (dto != null)
        {
            string url = "https://cm.melvivo.com/merqryaction.do?action=toPostProfitPage";
            url += "&merchantId=" + dto.Account;
            // The password is sent as the MD5 hex digest produced by GettMD5, not as plain text.
            url += "&merPasswd=" + GettMD5(dto.Password);
            return url;
        }

        return "http://cm.melvivo.com/login.jsp";
    }

    /// <summary>
    /// 对密码进行MD5加密
    /// </summary>
    /// <param name="s"></param>
    /// <returns></returns>
    private string GettMD5(string s)
    {
        // Hashes the UTF-8 bytes of s and writes each of the 16 digest bytes as two lowercase hex
        // digits, giving a 32-character string; a null s throws in GetBytes.
        MD5 md5 = MD5.Create();
        byte[] hashedDataBytes;
        UTF8Encoding encoder = new UTF8Encoding();
        hashedDataBytes = md5.ComputeHash(encoder.GetBytes(s));
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i < hashedDataBytes.Length; i++)
        {
            sb.AppendFormat("{0:x2}", hashedDataBytes[i]);
        }
        return sb.ToString();
    }

    /// <summary>
    /// 获取绑定的支付账号和密码
    /// </summary>
    /// <returns></returns>
    private ExternalAccountBindingDTO GetOriginalDTO()
    {
        Ufida.T.SM.Interface.IExternalAccount impl = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.SM.Interface.IExternalAccount)) as Ufida.T.SM.Interface.IExternalAccount;
        string source = "lanmeriaPay";
        // Only bindings whose source is "lanmeriaPay" are returned; when several exist, the order
        // of the service's list decides which one is used.
        List<ExternalAccountBindingDTO> dtolist = impl.GetAccountBindingBySource(source);

        if (dtolist == null || dtolist.Count == 0)
        {
            return null;
        }
        else
        {
            return dtolist[0];
        }
    }
    #endregion


    #region 云支持
    /// <summary>
    /// 获取云支持所需要的信息，格式是：ED=服务到期日|V=版本号|T=服务类型
    /// </summary>
    /// <returns></returns>
    [AjaxMethod()]
    public string GetSupportUrlParams()
    {
        var dogEnd = dogwww.MyServiceTime();
        var versionTime = dogwww.MyServiceType();
        // With no end date (DateTime.MaxValue) and service type 3 this gives
        // "ED=|V=11.600.000.0000|T=3"; a type of zero or less leaves T empty.
        return string.Format("ED={0}|V={1}|T={2}"
            , dogEnd == DateTime.MaxValue ? string.Empty : dogEnd.ToString("yyyy-MM-dd")
            , "11.600.000.0000"
            , versionTime > 0 ? versionTime.ToString() : string.Empty);
    }
    #endregion

    #region 云平台
    /// <summary>
    /// 返回云平台的相关代码
    /// </summary>
    /// <param name="from"></param>
    /// <param name="rootUrl"></param>
    /// <returns>第0个是平台代码，第1个是扩展代码</returns>
    [AjaxPro.AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
    public string[] GetCSPUrlScript(string from, string rootUrl)
    {
        // The manager is built for the client's root URL and returns the script strings for the
        // given source.
        var urlManager = new Ufida.T.EAP.GZQ.LANVAVIA.CSPUrlManager(rootUrl);
        return urlManager.GetClientScript(from);
    }
    #endregion
}
