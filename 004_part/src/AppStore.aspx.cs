/*
 * Renders an app-store page and answers its Ajax calls. On a first (non-postback) load, Page_Load
 * asks the nested controller for the merged installed and online app list, makes relative URLs
 * absolute and builds a three-row group table. It then works out each row's status marks, buttons
 * and group, and hands both tables to a GroupList control that it adds to the form and binds.
 * Later client actions such as install, upgrade, uninstall, delete, account binding and download
 * arrive as Ajax methods. Most of them call checkAuth first and then delegate to the controller or
 * an Installer. Failures during load are logged and shown as a delayed client-side alert.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using Ufida.T.EAP.Aop;
using Ufida.T.EAP.AppStore.Interface;
using Ufida.T.EAP.WebControls;
using AjaxPro;
using Ufida.T.LANVAVIA.Util;

using Ufida.T.BAP.Web.ExceptionHandler;
using Ufida.T.EAP.AppStore.LANVAVIA;
using System.ServiceModel;
using System.Net;
using System.IO;
using Ufida.T.EAP.AppStore.DTO;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.MessageCenter.Interface;
using Ufida.T.EAP.MessageCenter.DTO;
using Ufida.T.EAP.Aop.Util;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.SM.Login.Interface;


public partial class AppStore : Page, System.Web.SessionState.IRequiresSessionState
{
    /// <summary>
    /// Error handler that shows an exception's message to the user instead of letting it propagate.
    /// </summary>
    public class AppStoreErrorHandler : IErrorHandler
    {
        /// <summary>
        /// Registers a startup script on the page that is currently executing; the script alerts
        /// the message 200 ms after load. CRLF pairs become the escape text \r\n so the message
        /// stays on one JavaScript line. Nothing is shown when the current handler is not a Page.
        /// </summary>
        public void handler(Exception e)
        {
            Page page = HttpContext.Current.Handler as Page;
            if (page != null)
            {
                page.ClientScript.RegisterStartupScript(typeof(string), "error", "setTimeout('alert(\"" + e.Message.Replace("\r\n", "\\r\\n") + "\")',200);", true);
            }
        }
    }

    /// <summary>
    /// Wraps the store service and one Installer. The page creates one instance per request through
    /// its appController field.
    /// </summary>
    public class AppStoreController
    {
        /// <summary>
        /// Static, so every controller instance in the app domain shares one service reference,
        /// resolved once when the type is first used.
        /// </summary>
        private static IAppStoreService appStoreService = (IAppStoreService)ServiceFactory.getService(typeof(IAppStoreService));

        private bool DBPersisterIsOK = false;

        public bool IsBindCSP()
        {
            return appStoreService.IsBindCSP();
        }


        /// <summary>
        /// Returns true only when the service returns a non-null, non-empty list. The empty list
        /// created first is replaced at once by the service result.
        /// </summary>
        public bool IsHasSetupApps()
        {
            IList<SetupAppDTO> setupApps = new List<SetupAppDTO>();
            setupApps = appStoreService.GetSetupApps();
            if (setupApps != null && setupApps.Count > 0)
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Builds a comma-terminated id list. For example, apps "a.x" and "b.y" give "a.x,b.y,".
        /// With no apps, or a null result, it returns the empty string.
        /// </summary>
        public String UpdateAppsByCsp()
        {
            IList<AppInformationDTO> buyApps = appStoreService.GetAndUpdateBuyApps();
            string appIds = "";
            if (buyApps != null && buyApps.Count > 0)
            {
                foreach (AppInformationDTO app in buyApps)
                {
                    appIds += app.AppID + ",";
                }
            }
            return appIds;
        }


        /// <summary>
        /// For every app recorded as set up whose manifest file is missing on disk, it reinstalls
        /// from the service's download URL and then passes -1 to UpdateSetupNum for that app. A
        /// null list from the service throws here.
        /// </summary>
        public void CheckSetupApps()
        {
            IList<SetupAppDTO> setupApps = appStoreService.GetSetupApps();

            foreach (var item in setupApps)
            {
                if (!IsHasSetupFile(item.AppID))
                {
                    var appInfoDto = appStoreService.GetAppInformation(item.AppID);
                    installer.InstallFromUrl(item.AppID, appStoreService.GetAppDownLoadUrl(item.AppID));
                    appStoreService.UpdateSetupNum(appInfoDto, -1);
                }
            }

        }


        /// <summary>
        /// The manifest path is root\&lt;text before first
        /// dot&gt;\&lt;appId&gt;\&lt;appId&gt;.app.xml. For example, "abc.sales" gives
        /// root\abc\abc.sales\abc.sales.app.xml. An id without a dot uses the whole id as the first
        /// folder.
        /// </summary>
        private bool IsHasSetupFile(string appId)
        {
            string[] strArr = appId.Split('.');

            string strPath = Path.Combine(Ufida.T.EAP.AppBase.AppManager.Web.RootDirectory, string.Format(@"{0}\{1}\{2}", strArr[0], appId, appId + ".app.xml"));
            return File.Exists(strPath);
        }


        /// <summary>
        /// Merges installed and online apps into one table. Installed apps come first, then online
        /// apps whose AppID is not already present. If the online fetch fails, the local list is
        /// still shown.
        /// </summary>
        public DataTable GetAppList()
        {
            //接口返回对象List，再转换成DataTable(UFTable)
            List<AppInformationDTO> dtoApps = new List<AppInformationDTO>();
            IList<AppInformationDTO> list = new List<AppInformationDTO>();

            IList<SetupAppDTO> setupApps = new List<SetupAppDTO>();


            list = appStoreService.GetInstalledApps();
            IList<AppInformationDTO> onlineApps = null;

            try
            {
                // Requests at most 40 online apps ordered by create_date ascending. Any exception
                // is swallowed and leaves onlineApps null, which the check below relies on.
                onlineApps = appStoreService.GetOnlineApps("create_date", OrderbyType.asc, 40);
            }
            catch (Exception)
            {
            }

            
            if (list != null)
            {
                foreach (AppInformationDTO dtoApp in list)
                {
                    if (dtoApp.CurrentAccountSetupApp != null)
                    {
                        // -1 is the value UIDataAdapter reads as installed.
                        dtoApp.SetupNum = -1;
                        // Version becomes "installedVersion;currentAccountVersion", for example
                        // "1.0;1.2". UIDataAdapter splits on ';' and offers Upgrade when the first
                        // and last parts differ.
                        dtoApp.Version = dtoApp.Version + ";" + dtoApp.CurrentAccountSetupApp.Version;
                    }

                    dtoApps.Add(dtoApp);

                }
            }

            if (onlineApps != null)
            {
                // Gives local-only apps a default image before the merge loop. Apps that have an
                // online counterpart get their image in the loop below.
                SetNotOnLineAppImgUrl(dtoApps, onlineApps);
                string imgUrlRoot = ImgRootPath;
                foreach (AppInformationDTO dtoApp in onlineApps)
                {
                    // Matching here is exact on AppID. An online app already in the list is not
                    // added twice, but the image rewrite below then applies to the local copy.
                    AppInformationDTO tempDtoApp = dtoApps.Find(app => { return dtoApp.AppID == app.AppID; });
                    if (tempDtoApp == null)
                    {
                        dtoApps.Add(dtoApp);
                        tempDtoApp = dtoApp;
                    }
                    // A bare file name (no '/') becomes a path under
                    // ../../app/uploadapps/<CompanyName>/<AppID>/. For example, "icon.png" for
                    // company C and app A gives ../../app/uploadapps/C/A/icon.png. Any other
                    // value, empty or a full URL, is replaced with ImgRootPath + AppID + ".png".
                    if (!string.IsNullOrEmpty(tempDtoApp.ImgUrl) && tempDtoApp.ImgUrl.IndexOf("/") == -1)
                    {
                        tempDtoApp.ImgUrl = @"../../app/uploadapps/" + tempDtoApp.CompanyName + "/" + tempDtoApp.AppID + "/" + tempDtoApp.ImgUrl;
                    }
                    else
                    {
                        tempDtoApp.ImgUrl = imgUrlRoot + tempDtoApp.AppID + ".png";
                    }
                }
            }

            // Throws only when there are no local apps and the online fetch failed. An empty
            // online result with no local apps yields an empty table instead.
            if (dtoApps.Count == 0 && onlineApps == null)
            {
                throw new Exception("云应用商店无法连接，请检查网络！");
            }
            // Later steps read columns such as Url, Version, SetupNum, GetWay and EndDate from
            // this table by name.
            UFTable table = new UFTable(dtoApps);
            return table.DataTable;

        }

        /// <summary>
        /// Assigns ImgRootPath + AppID + ".png" to apps with no image, but only when FindApp finds
        /// no online counterpart.
        /// </summary>
        private void SetNotOnLineAppImgUrl(List<AppInformationDTO> apps, IList<AppInformationDTO> onlineApps)
        {
            string imgUrlRoot = ImgRootPath;

            foreach (AppInformationDTO app in apps)
            {
                if (string.IsNullOrEmpty(app.ImgUrl))
                {
                    var appInfo = FindApp(onlineApps, app.AppID);
                    if (appInfo == null)
                    {
                        app.ImgUrl = imgUrlRoot + app.AppID + ".png";
                    }
                }
            }
        }

        /// <summary>
        /// Matches by case-insensitive suffix under the current culture, not by equality. For
        /// example, an online id "x.abc" matches a local "abc". The first match wins, and null is
        /// returned when none matches.
        /// </summary>
        private AppInformationDTO FindApp(IList<AppInformationDTO> onlineApps, string appID)
        {
            foreach (AppInformationDTO app in onlineApps)
            {
                if (app.AppID.EndsWith(appID, StringComparison.CurrentCultureIgnoreCase))
                {
                    return app;
                }
            }
            return null;
        }

        /// <summary>
        /// Every read probes the store connection. On success it returns the remote image folder,
        /// and on any exception it falls back to this server's SetupFiles/img folder. Each access
        /// repeats the probe: GetAppList reads it twice, and topAppContentHTML reads it on every
        /// access.
        /// </summary>
        public string ImgRootPath
        {
            get
            {
                try
                {
                    appStoreService.CheckWebConnectionState("");

                    return @"http://store.example/MelriLin/apps/img/";
                }
                catch (System.Exception)
                {
                    return GetServerPath();
                }


            }
        }



        private string GetServerPath()
        {
            string returnUrl = string.Empty;
            IMessageCenterService messageCenterService = ServiceFactory.getService(typeof(IMessageCenterService)) as IMessageCenterService;
            HostAddressSetting host = messageCenterService.GetSettings(typeof(HostAddressSetting)) as HostAddressSetting;

            if (host.IsFixIP)
            {
                returnUrl = string.Format(@"{0}://{1}:{2}{3}{4}",
                     Constants.WebUri.Scheme,
                     Constants.GetWebIP(),
                     Constants.GetWebPort(),
                     Constants.GetVirtualPath(),
                     @"/App/SetupFiles/img/"
                );

            }
            else
            {
                returnUrl = string.Format(@"{0}{1}{2}",
                    host.DomainName.TrimEnd('/'),
                    Constants.GetVirtualPath(),
                     @"/App/SetupFiles/img/"
                    );
            }

            return returnUrl;
        }



        public bool BindCSP(string name, string psw)
        {
            return appStoreService.BindCSP(name, psw);
        }


        public bool RegisterCSP(string name, string psw, string email)
        {
            bool isSuccess = false;
            isSuccess = appStoreService.RegisterCSP(name, psw, email);
            return isSuccess;
        }

        public bool CheckRegCSPInfo(string name, string psw, string email)
        {
            return appStoreService.CheckRegCSPInfo(name, psw, email);
        }

        public String UpgradeFromUrl(string appID, string url)
        {
            return installer.UpgradeFromUrl(appID, url);
        }

        public String InstallFromUrl(string appID, string url)
        {
            return installer.InstallFromUrl(appID, url);
        }

        /// <summary>
        /// One Installer per controller, shared by install, upgrade, uninstall, delete and
        /// CheckSetupApps.
        /// </summary>
        private Installer installer = new Installer();

        /// <summary>
        /// Always returns true. A failure can only surface as an exception from the installer.
        /// </summary>
        public bool UninstallApp(string appID)
        {
            installer.UninstallApp(appID);
                return true;
        }

        public void DeleteApp(string appID)
        {
            installer.DeletePackage(appID);
        }

        public string GetAutoLoginUrl(string url)
        {
            return appStoreService.GetAutoLoginUrl(url);
        }
    }




    /// <summary>
    /// Handles every request. The Ajax registration and help container run each time, but the data
    /// and list control are built only on the first GET.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        Ufida.T.EAP.Logging.ILog log = Ufida.T.EAP.Logging.LogManager.GetLogger("AppStore");

        try
        {
            // Lets client script call the [AjaxMethod] members of this page type.
            AjaxPro.Utility.RegisterTypeForAjax(typeof(AppStore));
            HelpControl.PutContainer(this.Page.Form, System.Web.HttpContext.Current.Request.Url.ToString());

            // The order matters. LoadData fills dtApps and dtGroups, UIDataAdapter adds the
            // derived columns, InitUIControl needs both tables to create the list, and BindData
            // needs that list. On a postback no GroupList is added.
            if (!IsPostBack)
            {
                LoadData();
                UIDataAdapter();
                InitUIControl();
                BindData();
            }

        }
        catch (CommunicationException comEx)
        {
            // Communication and web failures both get the same fixed connection-failure message
            // rather than the exception text. The error is logged first.
            log.Error(comEx);
            Page page = HttpContext.Current.Handler as Page;
            if (page != null)
            {
                string message = "云应用商店无法连接，请检查网络！";
                page.ClientScript.RegisterStartupScript(typeof(string), "error", "setTimeout('MessageBox.Alert(\"t\",\"" + message.Replace("\r\n", "\\r\\n") + "\")',200);", true);
            }
        }
        catch (WebException webEx)
        {
            log.Error(webEx);
            Page page = HttpContext.Current.Handler as Page;
            if (page != null)
            {
                string message = "云应用商店无法连接，请检查网络！";
                page.ClientScript.RegisterStartupScript(typeof(string), "error", "setTimeout('MessageBox.Alert(\"t\",\"" + message.Replace("\r\n", "\\r\\n") + "\")',200);", true);
            }
        }
        catch (Exception ex)
        {
            log.Error(ex);
            Page page = HttpContext.Current.Handler as Page;
            if (page != null)
            {
                // Any other failure, including a date parse error in UIDataAdapter, shows the
                // message from ExceptionHandlerEngine.
                string message = ExceptionHandlerEngine.GetMessage(ex);
                page.ClientScript.RegisterStartupScript(typeof(string), "error", "setTimeout('MessageBox.Alert(\"t\",\"" + message.Replace("\r\n", "\\r\\n") + "\")',200);", true);
            }
        }
    }


    /// <summary>
    /// Page-level service instance, used by UIDataAdapter's expiry check, UnBindCSP and GetTryDate.
    /// </summary>
    private IAppStoreService appStoreService = ServiceFactory.getService<IAppStoreService>();
    private AppStoreController appController = new AppStoreController();

    /// <summary>
    /// Group id for the "my apps" group. UIDataAdapter writes it into IDClass for installed or
    /// purchased apps, and createGroupTable uses it as the first group's ID.
    /// </summary>
    private string myAppGroupID = "my";

    ////以下是定义显示的实体内容
    private string myAppContentHTML
    {
        get
        {
            // Brace placeholders use the same names as myAppFields. Doubled quotes are
            // verbatim-string escapes that produce the double quotes in the onclick calls.
            return @"
<div class='app' >
    <div class='leftimg show'>
        <img src='{imgUrl}' />
    </div> 
    <div class='right show'>
        <div class='right_title'>{Title}</div> 
        <div class='status'>&nbsp;{appMark}</div> 
    </div>
    <div class='details hidden' onclick='appClicked(""{appid}"")'>
    {Description}
    </div>
    <div class='btns hidden' onclick='btnClick(this,""{appid}"",""{url}"")'>{buttons}</div>
        
</div>";
        }
    }


    private string topAppContentHTML
    {
        get
        {
            // "{0}" is replaced with ImgRootPath here, so recommended apps load <appid>.top.png
            // and <appid>.png from that root rather than using the imgUrl column.
            return @"  
<div class='app topapp' > 
    <div class='topimg show'>
        <img src='{0}{appid}.top.png' />
    </div> 
    <div class='leftimg hidden' onclick='appClicked(""{appid}"")'>
        <img src='{0}{appid}.png' />
    </div> 
    <div class='right hidden'>
        <div class='right_title'>{Title}</div> 
        <div class='status'>&nbsp;{appMark}</div> 
    </div>
    <div class='details hidden' onclick='appClicked(""{appid}"")'>
    {Description} 
    </div>
    <div class='btns hidden' onclick='btnClick(this,""{appid}"",""{url}"")'>{buttons}</div> 
</div>".Replace("{0}", appController.ImgRootPath);
        }
    }

    /// <summary>
    /// The newest-apps group reuses the my-apps template, and newAppFields likewise reuses
    /// myAppFields.
    /// </summary>
    private string newAppContentHTML
    {
        get
        {
            return this.myAppContentHTML;
        }
    }
    /// <summary>
    /// 字符串格式如：“...Title,Description,buttons,id,IDClass...”，必须和表格中添加的列一致
    /// </summary>
    private string myAppFields = "Title,Description,appMark,buttons,appid,url,imgUrl";
    /// <summary>
    /// Identical to myAppFields. The top template still lists imgUrl even though it builds its
    /// image paths from appid.
    /// </summary>
    private string topAppFields = "Title,Description,appMark,buttons,appid,url,imgUrl";
    private string newAppFields
    {
        get
        {
            return this.myAppFields;
        }
    }

    private string groupContentHTML
    {
        get
        {
            // Wrapper for each group; {0} takes the group's content.
            return "<div class='apptop'>{0}</div>";
        }
    }

    //这个 是应用名称的标识
    private string appGropuClass = "IDClass";
    //以下定义存储表格
    private DataTable createGroupTable()
    {
        // Builds the group rows in order: "my", "top", then "". These IDs correspond to the values
        // UIDataAdapter writes into the IDClass column, so unpurchased apps whose
        // CooperationCategory is empty share the last group.
        DataTable table = new DataTable("group");
        table.Columns.Add("ID", typeof(System.String));
        table.Columns.Add("Title", typeof(System.String));
        table.Columns.Add("ItemTemplate", typeof(System.String));
        table.Columns.Add("ItemFields", typeof(System.String));

        // The row is added before its cells are set. DataRow values can still be assigned after
        // Rows.Add.
        DataRow row = table.NewRow();
        table.Rows.Add(row);
        row[0] = myAppGroupID;
        IAppStoreService service = ServiceFactory.getService<IAppStoreService>();

        string groupTitle;

        // Only a bound account with no purchased apps also gets an unbind link in the title. An
        // unbound account and a bound one with purchases get identical titles.
        if (service.IsBindCSP())
        {
            IList<AppInformationDTO> buyApps = service.GetBuyApps("");
            if (buyApps == null || buyApps.Count == 0)
            {
                groupTitle = "<span class='appGT' title='更新购买列表'>我的应用<span class='appGT ref'  onclick='btnClickHandler.RefreshAppList()'>&nbsp;更新购买列表</span><span class='appGT' onclick='btnClickHandler.UnbindCSP()'>&nbsp;解除绑定</span></span> ";
            }
            else
            {
                groupTitle = "<span class='appGT' title='更新购买列表'>我的应用<span class='appGT ref'  onclick='btnClickHandler.RefreshAppList()'>&nbsp;更新购买列表</span></span> ";
            }
        }
        else
        {
            groupTitle = "<span class='appGT' title='更新购买列表'>我的应用<span class='appGT ref'  onclick='btnClickHandler.RefreshAppList()'>&nbsp;更新购买列表</span></span> ";
        }


        row[1] = groupTitle;
        row[2] = myAppContentHTML;
        row[3] = myAppFields;


        //开始定义第二个表：
        DataRow rowTop = table.NewRow();
        table.Rows.Add(rowTop);
        rowTop[0] = "top";
        rowTop[1] = "<span class='appGT'>推荐应用</span>";
        rowTop[2] = topAppContentHTML;
        rowTop[3] = topAppFields;

        //开始定义第3个表：
        DataRow dataRow = table.NewRow();
        table.Rows.Add(dataRow);
        dataRow[0] = "";
        dataRow[1] = "<span class='appGT' title='更多应用' >最新发布<span class='appGT more' onclick='btnClickHandler.MoreApp()'>&nbsp;更多</span><span class='appGT more' onclick='btnClickHandler.UploadApp()'>&nbsp;上传</span></span>";
        dataRow[2] = newAppContentHTML;
        dataRow[3] = newAppFields;

        return table;
    }

    /// <summary>
    /// apps表中，应用的类型，分类，需要注意。groups表加载
    /// </summary>
    private DataTable dtApps;
    private DataTable dtGroups;
    private bool isBindCSP = false;

    private void LoadData()
    {

        dtApps = appController.GetAppList();
        string url;
        foreach (DataRow row in dtApps.Rows)
        {
            // Concatenating with "" turns null or DBNull into an empty string, so StartsWith is
            // safe.
            url = "" + row["Url"];
            if (url.StartsWith("~"))
            {
                row["Url"] = "http://" + this.Request.Url.Host + ":" + this.Request.Url.Port +
                    ResolveUrl(url);
            }
        }

        dtGroups = createGroupTable();
        // Read here so InitUIControl can expose it to client script.
        isBindCSP = appController.IsBindCSP();
    }


    Dictionary<string, string> dicMarkHtml = null;
    /// <summary>
    /// Maps a mark key to its HTML span. The dictionary is built lazily once per page instance.
    /// </summary>
    private string getTheMarkHTML(string mark)
    {
        if (dicMarkHtml == null)
        {
            dicMarkHtml = new Dictionary<string, string>();
            dicMarkHtml.Add("Installed", "<span class='Installed'>已安装</span>");
            dicMarkHtml.Add("Uninstall", "<span class='Uninstall'>未安装</span>");
            dicMarkHtml.Add("Purchaseed", "<span class='Purchaseed'>已购买</span>");
            dicMarkHtml.Add("Unpurchase", "<span class='Unpurchase'>未购买</span>");
            dicMarkHtml.Add("Unorder", "<span class='Unorder'>未预定</span>");
            dicMarkHtml.Add("Free", "<span class='Free'>免费</span>");
            dicMarkHtml.Add("Renew", "<span class='Free'>续订</span>");
        }
        // An unknown key throws KeyNotFoundException, so the keys must match those UIDataAdapter
        // emits.
        return dicMarkHtml[mark];
    }

    /// <summary>
    /// 传入字符串
    /// </summary>
    /// <param name="mark"></param>
    /// <returns></returns>
    private string getAppMarkHTML(string mark)
    {
        // Splits a comma list and skips empty entries left by the trailing comma. For example,
        // "Installed,Free," gives the Installed span followed by the Free span.
        string html = "";
        string[] arrMarks = mark.Split(new char[] { ',' });
        foreach (string sMark in arrMarks)
        {
            if (!string.IsNullOrEmpty(sMark))
            {
                html += getTheMarkHTML(sMark);
            }
        }
        return html;
    }


    /// <summary>
    /// Each action becomes a button whose id is the action name. For example, "Uninstall,Upgrade,"
    /// gives two inputs with ids Uninstall and Upgrade. Clicks reach btnClick through the wrapping
    /// div in the templates.
    /// </summary>
    private string getButtonsHTML(string actions)
    {
        string html = "";
        string[] action = actions.Split(new char[] { ',' });
        string htmlInput = @"<input type=button id='{0}' value='{1}'/>";
        foreach (string sAction in action)
        {
            if (!string.IsNullOrEmpty(sAction))
            {
                html += string.Format(htmlInput, sAction, getButtonTitle(sAction));
            }
        }

        return html;
    }

    Dictionary<string, string> dicBtnTitle = null;
    /// <summary>
    /// Maps a button name to its caption. An unknown name throws KeyNotFoundException.
    /// </summary>
    private string getButtonTitle(string btnName)
    {
        if (dicBtnTitle == null)
        {
            dicBtnTitle = new Dictionary<string, string>();
            dicBtnTitle.Add("Uninstall", "卸载");
            dicBtnTitle.Add("Upgrade", "升级");
            dicBtnTitle.Add("Install", "安装");
            dicBtnTitle.Add("Free", "免费");
            dicBtnTitle.Add("Try", "试用");
            dicBtnTitle.Add("Buy", "购买");
            dicBtnTitle.Add("Order", "预订");
            dicBtnTitle.Add("DownLoad", "下载");
            dicBtnTitle.Add("Open", "打开");
            dicBtnTitle.Add("Renew", "续订");
            dicBtnTitle.Add("Delete", "删除");
        }
        return dicBtnTitle[btnName];

    }


    /// <summary>
    /// Adds the appMark, buttons and IDClass columns if they are missing. Then, for each row, it
    /// derives flags, builds comma-terminated button and mark lists, picks the group and converts
    /// the lists to HTML.
    /// </summary>
    private void UIDataAdapter()
    {
        if (dtApps == null)
        {
            dtApps = new DataTable();
        }
        if (!dtApps.Columns.Contains("appMark"))
        {
            dtApps.Columns.Add("appMark");
        }
        if (!dtApps.Columns.Contains("buttons"))
        {
            dtApps.Columns.Add("buttons");

        }
        if (!dtApps.Columns.Contains(appGropuClass))
        {
            dtApps.Columns.Add(appGropuClass);
        }
        string buttons, appMark;
        string[] verArray;

        foreach (DataRow app in dtApps.Rows)
        {
            buttons = "";
            appMark = "";

            // For example, "1.0;1.2" splits into two parts, and CanUpgrade is true because the
            // first and last parts differ. A single version compares with itself, and an empty
            // Version gives no parts, so both yield false.
            verArray = ("" + app["Version"]).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            // Flags come from string codes. SetupNum -1 means installed and AppType 1 means
            // purchased. Expiry holds when AppState is 3 or, for purchased apps, when the service
            // reports the date has passed. GetWay 1 installs, 2 or 3 opens, 4 downloads and 5
            // deletes. A SaleType other than 0 allows buying.
            var data = new
            {
                Installed = ("" + app["SetupNum"]) == "-1",
                Purchaseed = ("" + app["AppType"]) == "1",
                AppTimeOut = ("" + app["AppState"]) == "3" || (("" + app["AppType"]) == "1" ? appStoreService.IsPassedExpiryDate(app["appId"].ToString()) : false),
                CanUpgrade = verArray.Length > 0 ? verArray[0] != verArray[verArray.Length - 1] : false,
                CanBuy = ("" + app["SaleType"]) != "0",
                CanDownload = ("" + app["GetWay"]) == "4",
                CanOpen = ("" + app["GetWay"]) == "2" || ("" + app["GetWay"]) == "3",
                CanInstall = ("" + app["GetWay"]) == "1",
                Free = app["Isfree"].ToString().ToLower() == "true",
                CanDelete = ("" + app["GetWay"]) == "5",
            };

            string cooperationCategory = "";

            // Installed apps always join the my group. They get Uninstall and, when possible,
            // Upgrade. Unpaid ones that are not free also get Buy or Order, and purchased ones
            // that have expired get Renew.
            if (data.Installed)
            {
                buttons += "Uninstall,";
                if (data.CanUpgrade)
                {
                    buttons += "Upgrade,";
                }

                if (!data.Free && !data.Purchaseed)
                {
                    if (data.CanBuy)
                    {
                        buttons += "Buy,";
                    }
                    else
                    {
                        buttons += "Order,";
                    }
                }
                else if (data.Purchaseed && data.AppTimeOut)
                {
                    buttons += "Renew,";
                }
                cooperationCategory = myAppGroupID;
            }
            else if (data.Purchaseed)
            {
                // Purchased but not installed: the app is in the my group, with an install or open
                // action plus Renew once expired.
                cooperationCategory = myAppGroupID;
                if (data.CanInstall)
                {
                    if (data.CanDownload)
                    {
                        buttons += "DownLoad,";
                    }
                    else
                    {
                        buttons += "Install,";
                    }
                }
                else if (data.CanOpen)
                {
                    buttons += "Open,";
                }

                if (data.AppTimeOut)
                {
                    buttons += "Renew,";
                }
            }
            else//未购买
            {
                // Unpurchased apps take their group from the CooperationCategory column, for
                // example "top" or "".
                cooperationCategory = app["CooperationCategory"] + "";

                if (data.Free)//免费且未购买,增加按钮“免费”
                {
                    buttons += "Free,";
                }

                else
                {
                    //可以安装
                    if (data.CanInstall)
                    {
                        buttons += "Try,";
                    }
                    else if (data.CanDownload)
                    {
                        buttons += "DownLoad,";
                    }

                    if (data.CanBuy)
                    {
                        buttons += "Buy,";
                    }
                    else
                    {
                        buttons += "Order,";
                    }
                }
            }

            // Delete is offered only for free, not-installed apps with GetWay 5.
            if (data.CanDelete && data.Free && !data.Installed)
            {
                buttons += "Delete,";
            }

            // Status marks are produced only for the my group. The Free mark below is added in
            // every group.
            if (cooperationCategory == myAppGroupID)
            {
                if (data.Installed)
                {
                    appMark += "Installed,";
                }
                else
                {
                    if (data.CanInstall && !data.CanDownload)
                    {
                        appMark += "Uninstall,";
                    }
                }
                if (!data.Free)
                {
                    if (data.Purchaseed)
                    {
                        if (data.AppTimeOut)
                        {
                            appMark += "Renew,";
                        }
                        else
                        {
                            appMark += "Purchaseed,";
                        }
                    }
                    else
                    {
                        appMark += "Unpurchase,";
                    }
                }
            }

            if (data.Free)
            {
                appMark += "Free,";
            }

            app[appGropuClass] = cooperationCategory;
            // EndDate is reformatted to yyyy-MM-dd. An empty or unparsable value makes
            // DateTime.Parse throw, which aborts the whole load into Page_Load's generic catch.
            app["EndDate"] = DateTime.Parse("" + app["EndDate"]).ToString("yyyy-MM-dd");
            // For example, an installed free app with versions "1.0;1.2" ends with appMark
            // "Installed,Free," and buttons "Uninstall,Upgrade,".
            app["appMark"] = getAppMarkHTML(appMark);
            app["buttons"] = getButtonsHTML(buttons);
        }
    }

    /// <summary>
    /// 后台代码加载前台控件，另外一种方法为以用户控件功能实现
    /// </summary>
    private GroupList applist;
    private void InitUIControl()
    {
        // Exposes the binding state to client script as window.isBindCSP; the flag is set only
        // when bound.
        if (isBindCSP)
        {
            this.Page.ClientScript.RegisterClientScriptBlock(typeof(string), "isBindCSP", @"window.isBindCSP=true;
", true);
        }
        dtGroups.TableName = "group";
        applist = new GroupList();
        applist.ID = "AppList";
        // The two braced references name the ItemTemplate and ItemFields columns of dtGroups, so
        // each group row supplies its own template and field list.
        applist.ItemContentTemplate = "{group.ItemTemplate}";
        applist.ItemContentFields = "{group.ItemFields}";
        applist.GroupContentTemplate = this.groupContentHTML;
        applist.GroupTitleField = "Title";
        applist.ListDataSource = dtApps;
        applist.GroupDataSource = dtGroups;
        // Empty groups are skipped only when there is at least one app and GetDogId returns null
        // or empty.
        applist.SkipEmptyGroup = (dtApps.Rows.Count > 0 && string.IsNullOrEmpty(
            this.GetDogId()
            )) ? true : false;
        // The control is created in code and added only on the first GET.
        form1.Controls.Add(applist);
    }

    private void BindData()
    {
        applist.DataBind();
    }

    #region ajax
    /// <summary>
    /// 获取应用程序包绝对地址
    /// </summary>
    /// <param name="appID"></param>
    /// <returns></returns>
    private string GetAppDownLoadUrl(string appID)
    {
        // Resolves a fresh service for each call to look up the package download URL.
        IAppStoreService storeService = ServiceFactory.getService<IAppStoreService>();
        return storeService.GetAppDownLoadUrl(appID);
    }


    /// <summary>
    /// 判断是否开启/关闭下载功能 , 比较狗的ID 和上一次的不相同 就是更新功能
    /// </summary>
    /// <returns></returns>
    [AjaxMethod]
    public bool IsUpdateApps()
    {
        //先走一次更新逻辑
        bool flag = false;
        // The service is asked about account recovery only while the application-wide
        // AppStoreFirstLoad key is unset. A false answer leaves the key unset, so the service is
        // asked again on the next call.
        if (HttpContext.Current.Application["AppStoreFirstLoad"] == null)
        {
            IAppStoreService appStoreSevice = ServiceFactory.getService<IAppStoreService>();
            flag = appStoreSevice.IsRecoveryCurrentAccount();
        }

        if (flag)
        {
            // Once true has been stored, later calls skip the recovery query, and their result
            // depends only on the id check below.
            HttpContext.Current.Application["AppStoreFirstLoad"] = flag;
            return flag;
        }

        string dogId = GetDogId();
        if (!String.IsNullOrEmpty(dogId))
        {

            // The stored id is shared by all sessions. True is returned once for each change of
            // id, or for the first non-empty id. An empty id always gives false at this point.
            if (HttpContext.Current.Application["DogId"] == null || dogId != HttpContext.Current.Application["DogId"].ToString())
            {
                flag = true;
                HttpContext.Current.Application["DogId"] = dogId;
            }
        }

        return flag;
    }

    /// <summary>
    /// 获得当前狗的ID
    /// </summary>
    /// <returns></returns>
    [AjaxMethod]
    public string GetDogId()
    {
        //获取狗的ID并返回
        IDogWrapper dog = ServiceFactory.getService<IDogWrapper>();
        return dog.GetMyDogBarcodeString();
    }

    /// <summary>
    /// 删除键
    /// </summary>
    /// <param name="appId"></param>
    [AjaxMethod]
    public void DeleteApp(string appId)
    {
        // Requires store-management permission before removing the package.
        checkAuth();
        appController.DeleteApp(appId);
    }
    private void checkAuth()
    {
        // Throws BusinessException when the session has no UserInfo. Throws a plain Exception when
        // the user lacks the APPSTORE/Management operation permission.
        UserInfo userInfo = HttpContext.Current.Session["UserInfo"] as UserInfo;
        if (userInfo == null)
        {
            throw new BusinessException();
        }
        IOperationAuthService authService = ServiceFactory.getService(typeof(IOperationAuthService)) as IOperationAuthService;
        if (!authService.IsHasAuth(userInfo.UserID, "APPSTORE", "Management"))
        {
            throw new Exception("您没有应用商店管理权限！");
        }
    }
    /// <summary>
    /// 安装应用
    /// </summary>
    /// <param name="appID">应用ID</param>
    /// <returns></returns>
    [AjaxMethod()]
    public string Install(string appID)
    {
        // Resolves the download URL, then goes through InstallFromUrl, which checks permission
        // again.
        checkAuth();
        string url = GetAppDownLoadUrl(appID);
        return InstallFromUrl(appID, url);
    }

    /// <summary>
    /// 安装应用
    /// </summary>
    /// <param name="url">应用程序包绝对地址</param>
    /// <returns></returns>
    [AjaxMethod()]
    public string InstallFromUrl(string appID, string url)
    {
        checkAuth();
        return appController.InstallFromUrl(appID, url);
    }

    /// <summary>
    /// 卸载
    /// </summary>
    /// <param name="appID"></param>
    /// <returns></returns>
    [AjaxMethod()]
    public bool Uninstall(string appID)
    {
        checkAuth();
        // Always returns true when no exception is thrown.
        appController.UninstallApp(appID);
        return true;
    }

    /// <summary>
    /// 升级
    /// </summary>
    /// <param name="appID"></param>
    /// <returns></returns>
    [AjaxMethod()]
    public string Upgrade(string appID)
    {
        checkAuth();
        //获取应用程序包绝对地址
        string url = GetAppDownLoadUrl(appID);
        // Upgrades from the package URL resolved from the service.
        return appController.UpgradeFromUrl(appID, url);
    }

    /// <summary>
    /// 应用商店自动登录
    /// </summary>
    /// <param name="url"></param>
    /// <returns></returns>
    [AjaxMethod]
    public string GetAutoLoginUrl(string url)
    {
        return appController.GetAutoLoginUrl(url);
    }

    /// <summary>
    /// 绑定CSP帐号
    /// </summary>
    /// <param name="name"></param>
    /// <param name="psw"></param>
    /// <returns></returns>
    [AjaxMethod]
    public bool BindCSP(string name, string psw)
    {
        checkAuth();
        // Returns the service's bind result after the permission check.
        return appController.BindCSP(name, psw);
    }

    /// <summary>
    /// 解绑CSP帐号
    /// </summary>
    /// <param name="name"></param>
    /// <param name="psw"></param>
    /// <returns></returns>
    [AjaxMethod]
    public bool UnBindCSP(string name, string psw)
    {
        checkAuth();
        IAppStoreService storeService = ServiceFactory.getService<IAppStoreService>();
        return appStoreService.UnBindCSP(name, psw);
    }

    /// <summary>
    /// 获取应用试用期
    /// </summary>
    /// <param name="appId"></param>
    /// <returns></returns>
    [AjaxMethod]
    public string GetTryDate(string appId)
    {
        IAppStoreService storeService = ServiceFactory.getService<IAppStoreService>();
        return appStoreService.GetTryDate(appId);
    }

    /// <summary>
    /// 通过帐号和密码注册帐号，并绑定当前用户帐号
    /// </summary>
    /// <param name="name"></param>
    /// <param name="psw"></param>
    /// <param name="email"></param>
    /// <returns></returns>
    [AjaxMethod]
    public bool RegisterCSP(string name, string psw, string email)
    {
        checkAuth();
        // Registers and binds through the controller after the permission check.
        return appController.RegisterCSP(name, psw, email);
    }

    /// <summary>
    /// 检验通过帐号和密码注册帐号时输入的信息是否合法
    /// </summary>
    /// <param name="name"></param>
    /// <param name="psw"></param>
    /// <param name="email"></param>
    /// <returns></returns>
    [AjaxMethod]
    public bool CheckRegCSPInfo(string name, string psw, string email)
    {

        return appController.CheckRegCSPInfo(name, psw, email);
    }

    /// <summary>
    /// 无初始化函数，给外部项目提供的方法
    /// </summary>
    /// <returns>有购买的应用</returns>
    [AjaxMethod]
    public String UpdateAppsByCsp()
    {
        // Returns the comma-terminated purchased-app id list, or the empty string when there are
        // none.
        return appController.UpdateAppsByCsp();
    }

    [AjaxMethod]
    public void CheckSetupApps()
    {
        // Reinstalls set-up apps whose manifest files are missing on disk.
        appController.CheckSetupApps();
    }

    [AjaxMethod]
    public bool IsHasSetupApps()
    {
        return appController.IsHasSetupApps();
    }

    /// <summary>
    /// 下载应用
    /// </summary>
    /// <param name="appID"></param>
    /// <param name="url"></param>
    /// <returns></returns>
    [AjaxMethod]
    public string DownloadApp(string appID, string url)
    {
        checkAuth();

        //获取应用程序包绝对地址
        if (string.IsNullOrEmpty(url))
        {
            // An empty or null url is replaced with the service's download URL. A new Installer is
            // used here rather than the controller's.
            url = GetAppDownLoadUrl(appID);
        }
        return new Installer().DownloadApp(appID, url);
    }
    #endregion
}
