/*
 * An ASP.NET dialog page that upgrades an account database to the running product version. It can
 * upgrade in place, optionally after a backup, or first restore a backup file and then upgrade the
 * result. Page_Load stores the chosen account's data-source name, number and name in Session and
 * sets up the controls; the browser script then calls the AjaxPro methods, which get service
 * proxies from ServiceFactory, most of them at the address given by HostWithPort. DirectUpgrade
 * and RestoreUpgrade clear Session["DATA_Upgrade_Result"] at the start and leave their outcome
 * text there, and the client reads it back through GetUpgradeMessage. User, host, product and
 * version are resolved lazily once per request in HttpContext.Items, and reading HostWithPort is
 * what sets the current product.
 */
using System;
using System.Collections;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web.Security;
using System.Web.Profile;
using System.Web.UI;
using System.Web.UI.WebControls;
using Ufida.T.LANVAVIA.TopMenu.LANVAVIA;
using System.Web.UI.HtmlControls;
using Ufida.T.LANVAVIA.HelperTool.ChallengerService;
using Ufida.T.LANVAVIA;
using Ufida.T.LANVAVIA.Base;
using AjaxPro;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.LANVAVIA.Base;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Client;
using Ufida.T.EAP.DataStruct.Account;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.EAP.AccountUpdate;
using Ufida.T.EAP.Account.Interface;
using Ufida.T.EAP.Login;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.SM.VersionControl.Interface;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.Upgrade.Interface;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.SM.VersionControl.Interface.LANVAVIA;
using Ufida.T.SM.FunctionEnableSetting.Interface;
using Ufida.T.Upgrade.LANVAVIA;
using Ufida.T.Library.Utility.Encrypt;
using System.Text;
using Ufida.T.EAP.Mutex.Interface;

namespace Ufida.T.SM.Upgrade.LANVAVIA
{
    /// <summary>
    /// 版本升级页面
    /// </summary>
    [AjaxNamespace("VersionUpgrade")]
    public class VersionUpgrade : DialogPageBase, System.Web.SessionState.IRequiresSessionState
    {
        /// <summary>
        /// Server controls declared to match the page markup; Page_Load switches them between the
        /// in-place upgrade layout and the restore-from-backup-only layout.
        /// </summary>
        protected HtmlInputRadioButton directRadio;
        protected Label directRadioTxt;
        protected HtmlInputCheckBox cbNeedBackupAccount;
        protected Label Label1;
        protected Label accText;
        protected Label accName;
        protected HtmlGenericControl directRegion;
        protected TextBox txtBackupPath;
        protected Button BtnBrowser;
        protected HtmlGenericControl divBackupAccountPath;
        protected HtmlGenericControl Div1;
        protected HtmlInputRadioButton restoreRadio;
        protected Label restoreRadioTxt;
        protected TextBox restorePath;
        protected Button selectRestorePath;
        protected HtmlGenericControl restoreRegion;
        protected Label tips0;
        protected Label tips1;
        protected Label tips2;
        protected HtmlGenericControl ifmUpPrintTemplete;
        protected Button confirm;
        protected Button cancel;
        protected HtmlForm form1;

        /// <summary>
        /// asp.net内置的profile
        /// </summary>
        protected DefaultProfile Profile
        {
            get { return (DefaultProfile)Context.Profile; }
        }

        /// <summary>
        /// Web应用程序实例
        /// </summary>
        protected HttpApplication ApplicationInstance
        {
            get { return Context.ApplicationInstance; }
        }

        //用户、服务地址、产品和版本按本次请求的用户取，升级的账套按会话保存，不在各用户间共用
        private static UserInfo currentUser { get { return (UserInfo)HttpContext.Current.Items["VersionUpgrade.currentUser"]; } set { HttpContext.Current.Items["VersionUpgrade.currentUser"] = value; } }
        /// <summary>
        /// Empty until HostWithPort builds it, so the address is computed at most once per request
        /// and again on the next request.
        /// </summary>
        private static string hostWithPort { get { return (string)HttpContext.Current.Items["VersionUpgrade.hostWithPort"] ?? string.Empty; } set { HttpContext.Current.Items["VersionUpgrade.hostWithPort"] = value; } }
        /// <summary>
        /// Kept in Session rather than Items because Page_Load sets it from the query string and
        /// later Ajax requests in the same session read it; an unset value reads as an empty
        /// string.
        /// </summary>
        private static string dsName { get { return (string)HttpContext.Current.Session["VersionUpgrade.dsName"] ?? string.Empty; } set { HttpContext.Current.Session["VersionUpgrade.dsName"] = value; } }
        /// <summary>
        /// Stored as given in the query string; if "accnum" was absent the null stored here still
        /// reads back as an empty string.
        /// </summary>
        private static string accountNum { get { return (string)HttpContext.Current.Session["VersionUpgrade.accountNum"] ?? string.Empty; } set { HttpContext.Current.Session["VersionUpgrade.accountNum"] = value; } }
        private static string accountName { get { return (string)HttpContext.Current.Session["VersionUpgrade.accountName"] ?? string.Empty; } set { HttpContext.Current.Session["VersionUpgrade.accountName"] = value; } }
        /// <summary>
        /// Only the HostWithPort getter assigns this, so CurrentProduct holds a real value only
        /// after HostWithPort has been read in the same request; its default branch leaves it
        /// untouched.
        /// </summary>
        private static Product currentProduct { get { return (Product)(HttpContext.Current.Items["VersionUpgrade.currentProduct"] ?? default(Product)); } set { HttpContext.Current.Items["VersionUpgrade.currentProduct"] = value; } }
        private static TongVersion currentVersion { get { return (TongVersion)(HttpContext.Current.Items["VersionUpgrade.currentVersion"] ?? default(TongVersion)); } set { HttpContext.Current.Items["VersionUpgrade.currentVersion"] = value; } }

        /// <summary>
        /// Each method fetches the proxy it needs from ServiceFactory right before use and stores
        /// it here; only GetAccountInfo reuses a value that another call left behind.
        /// </summary>
        private IBack backService;
        private IAccount accountService;
        private IAccountOptionService accountOptionService;
        private IVersionUpdate versionUpdateService;
        private IServerRefresh serverRefreshService;
        private IUpgrade upgradeService;

        /// <summary>
        /// Static read-only views of the session values that Page_Load stored, so the upgrade
        /// methods and other code read the same account.
        /// </summary>
        public static string DSName
        {
            get { return dsName; }

        }
        public static string AccountName
        {
            get { return accountName; }
        }
        public static string AccountNum
        {
            get { return accountNum; }
        }
        /// <summary>
        /// Returns the product chosen by HostWithPort from the user's VersionType, or the default
        /// Product value if HostWithPort has not yet run in this request.
        /// </summary>
        public static Product CurrentProduct
        {
            get
            {
                return currentProduct;
            }
         
        }
        /// <summary>
        /// Lazily asks the version-update service at HostWithPort for the installed product version
        /// and caches it in Items; the service is called only while the cached value equals the
        /// version built from "0.000.000.0000".
        /// </summary>
        public static TongVersion CurrentVersion
        {
            get
            {
                TongVersion version = new TongVersion("0.000.000.0000");
                //获取当前版本
                if (currentVersion.Equals(version))
                {
                    // Reading HostWithPort here also sets currentProduct, so CurrentProduct is
                    // filled once CurrentVersion has been read.
                    IVersionUpdate upgradeup = (IVersionUpdate)ServiceFactory.getService(typeof(IVersionUpdate), new CallParas(HostWithPort));
                    upgradeup.SetUserInfo(CurrentUserInfo);
                    string currentVersionStr = upgradeup.GetCurProductVersionNum();
                    currentVersion = new TongVersion(currentVersionStr);
                }

                return currentVersion;
            }

        }

        /// <summary>
        /// On the first read in a request this copies Session["UserInfo"] into Items; while the
        /// session has no user it stays null, and every read checks the session again.
        /// </summary>
        public static UserInfo CurrentUserInfo
        {
            get
            {
                if (currentUser == null)
                {
                    currentUser = (UserInfo)HttpContext.Current.Session["UserInfo"];

                }
                return currentUser;
            }
        }

        /// <summary>
        /// Builds "host:port" from ClientConstants.nowUseHost and a port chosen by the user's
        /// VersionType, and records the matching product. For example, TONGGUANLI gives nowUseHost
        /// + ":" + GMTPort and Product.GMT. CurrentUserInfo must be non-null here because its
        /// VersionType is read directly.
        /// </summary>
        public static string HostWithPort
        {
            get
            {
                if (String.IsNullOrEmpty(hostWithPort))
                {
                    hostWithPort = ClientConstants.nowUseHost + ":";
                    VersionTypeEnum versionType = CurrentUserInfo.VersionType;
                    switch (versionType)
                    {
                        case VersionTypeEnum.TONGCAIGOU:
                            hostWithPort = hostWithPort + ClientConstants.CGTPort;
                            currentProduct = Product.CGT;
                            break;
                        case VersionTypeEnum.TONGGUANLI:
                            hostWithPort = hostWithPort + ClientConstants.GMTPort;
                            currentProduct = Product.GMT;
                            break;
                        case VersionTypeEnum.TONGYINGWU:
                            hostWithPort = hostWithPort + ClientConstants.YWTPort;
                            currentProduct = Product.YWT;
                            break;
                        case VersionTypeEnum.TONGCONGWEI:
                            hostWithPort = hostWithPort + ClientConstants.CWTPopPort;
                            currentProduct = Product.CWTPOP;
                            break;
                        case VersionTypeEnum.TONGCAIWU:
                            hostWithPort = hostWithPort + ClientConstants.CWTProPort;
                            currentProduct = Product.CWTPro;
                            break;
                        case VersionTypeEnum.PRINOVIKCLOUDWORK:
                            hostWithPort = hostWithPort + ClientConstants.YYTPort;
                            currentProduct = Product.YYTForControl;
                            break;
                        default:
                            // Unlisted version types get port 83 appended and leave currentProduct
                            // as it was.
                            hostWithPort = hostWithPort + 83;
                            break;

                    }
                }
                return hostWithPort;
            }

        }
        protected new void Page_Load(object sender, EventArgs e)
        {
            // An expiry of -1 makes the browser request the page again rather than show a cached
            // copy.
            Response.Expires = -1;
            this.Title = GetGlobalResourceObject("SysManage", "VersionUpgradeTitle").ToString();
            // Registers this class with AjaxPro so the client script can call the methods marked
            // [AjaxPro.AjaxMethod].
            AjaxPro.Utility.RegisterTypeForAjax(typeof(VersionUpgrade));
            // Each call appends a script tag to the form, so the scripts load in the order listed
            // here.
            AddJsFile("Js/Challenger.js");
            AddJsFile("BAPView/Js/Bap-vsdoc.js");
            AddJsFile("BAPView/Js/Bap-resx.js");
            AddJsFile("SM/SetupAccount/VersionUpdate/Js/Upgrade-resx.js");
            AddJsFile("SM/SetupAccount/VersionUpdate/Js/VersionUpgrade.js");

            // With no logged-in user in the session, the page is handed to the session exception
            // handler.
            if (CurrentUserInfo == null)
            {
                Ufida.T.LANVAVIA.Base.ExceptionHandler.ExceptionHandlerFactory.GetExceptionHandler(new SessionException()).Handle((System.Web.UI.Page)Page);
            }
            //如果是回到此页面，目录和恢复账套都不可选
            if (!String.IsNullOrEmpty(Request.QueryString["isUpdate"]))
            {
                // Convert.ToBoolean accepts only "true" or "false" text (any case), so any other
                // value throws here. A false value switches to the restore-only layout and returns
                // early, which also skips setting the localized texts below.
                bool isUpdate = Convert.ToBoolean(Request.QueryString["isUpdate"]);
                if (!isUpdate)
                {
                    directRadio.Disabled = true;//目录升级RADIO
                    accName.Text = ""; //账套名
                    restoreRadio.Checked = true; // 恢复账套备份的账套备份Radio
                    cbNeedBackupAccount.Disabled = true; //备份checkbox
                    divBackupAccountPath.Visible = false;//备份路径select
                    return;
                }
            }
            if (!String.IsNullOrEmpty(Request.QueryString["dsname"]))
            {
                // The whole query string is URL-decoded and parsed again to read accname and
                // accnum, while dsname is read straight from Request.QueryString.
                string param = HttpUtility.UrlDecode(Request.QueryString.ToString());
                NameValueCollection values = HttpUtility.ParseQueryString(param);
                accountName = values["accname"];
                accountNum = values["accnum"];
                dsName = Request.QueryString["dsname"];


                // The account number is left-padded to three digits: accnum "7" with accname
                // "Demo" shows "007 Demo", and a missing accnum shows "000" followed by the name.
                accName.Text = accountNum.PadLeft(3, '0') + " " + accountName;
                directRadio.Checked = true;
                selectRestorePath.Enabled = false;
                cbNeedBackupAccount.Disabled = false;  //备份checkbox可用
                cbNeedBackupAccount.Checked = true;
                // Pre-fills the backup folder by calling the same method the client can call
                // through Ajax.
                txtBackupPath.Text = GetDefaultBackupPath();

                divBackupAccountPath.Visible = true;

            }
            else
            {
                // Without a dsname there is no account to upgrade in place, so only restoring from
                // a backup file is offered.
                directRadio.Disabled = true;//目录升级RADIO
                accName.Text = ""; //账套名
                restoreRadio.Checked = true; // 恢复账套备份的账套备份Radio
                cbNeedBackupAccount.Disabled = true; //备份checkbox
                divBackupAccountPath.Visible = false;//备份路径select
            }
            // 多语
            directRadioTxt.Text = GetGlobalResourceObject("SysManage", "DirectUpgradeTip").ToString();
            accText.Text = GetGlobalResourceObject("SysManage", "CurrentUpgradeAccTip").ToString();
            restoreRadioTxt.Text = GetGlobalResourceObject("SysManage", "SelectBackupFileToUpgrade").ToString();
            selectRestorePath.Text = GetGlobalResourceObject("SysManage", "SelectPath").ToString();
            tips0.Text = GetGlobalResourceObject("SysManage", "Attention").ToString();
            tips1.Text = GetGlobalResourceObject("SysManage", "OnlySelectFileInServer").ToString();
            tips2.Text = GetGlobalResourceObject("SysManage", "SeeHelpFile").ToString();
            confirm.Text = GetGlobalResourceObject("SysManage", "UpgradeNow").ToString();
            cancel.Text = GetGlobalResourceObject("SysManage", "Cancel").ToString();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);

            // Registers control CSS through a fresh BasePage after the base pre-render has run.
            BasePage bp = new BasePage();
            bp.RegCtlCss(this.Page);


        }
        #region 获取账套备份文件路径

        /// <summary>
        /// 获取默认的备份路径
        /// </summary>
        /// <returns></returns>
        [AjaxPro.AjaxMethod]
        public string GetDefaultBackupPath()
        {
            // Reads the backup configuration table and uses its first row. A local server starts
            // from AccountManager.GPath, and a non-empty default backup path from the account
            // service replaces it. A remote server uses the data path of the row's DatabaseServer.
            // A null or empty table is treated as local.
            string backPath = string.Empty;
            accountService = ServiceFactory.getService(typeof(IAccount)) as IAccount;
            backService = (IBack)ServiceFactory.getService(typeof(IBack), new CallParas(HostWithPort));
            DataTable configTable = new DataTable();
            configTable = backService.GetConfigTable();
            bool isLocal = true;
            string servername = string.Empty;
            if (configTable != null && configTable.Rows.Count > 0)
            {
                isLocal = Convert.ToBoolean(configTable.Rows[0]["IsLocal"]);
                if (!isLocal)
                {
                    servername = Convert.ToString(configTable.Rows[0]["DatabaseServer"]);
                }
            }
            if (isLocal)
            {
                backPath = Ufida.T.EAP.Login.AccountManager.GPath;
                DefaultBackUpPathInfo backPathInfo = accountService.GetDefaultBackUpPath();
                if (!string.IsNullOrEmpty(backPathInfo.BackUpPath))
                {
                    backPath = backPathInfo.BackUpPath;
                }
            }
            else
            {
                backPath = accountService.GetRemoteDBDataPath(servername);
            }
            return backPath;
        }

        /// <summary>
        /// Checks a backup folder and returns error text from CheckLocal, CheckRemote or the
        /// resource file; CheckRemote returns null when the remote path is accepted. This method
        /// reads DatabaseServer even when IsLocal is true, but uses it only for remote checks.
        /// </summary>
        [AjaxPro.AjaxMethod]
        public string CheckBackupPath(string path)
        {
            DataTable dtConfig = new DataTable();
            backService = (IBack)ServiceFactory.getService(typeof(IBack));
            dtConfig = backService.GetConfigTable();
            string serverName = "";
            bool isLocal = true;
            if (dtConfig.Rows.Count > 0)
            {
                isLocal = Convert.ToBoolean(dtConfig.Rows[0]["IsLocal"]);
                serverName = Convert.ToString(dtConfig.Rows[0]["DatabaseServer"]);
            }

            if (isLocal)
            {
                // A local folder must exist on this web server before the account service checks
                // it; otherwise the Account1464 resource text is returned.
                if (Directory.Exists(path))
                {
                    return CheckLocal(path);
                   
                }
                else
                {
                    return ResourceHelper.GetResourceValue("Account", "Account1464");
                }

            }
            else
            {
              return  CheckRemote(path, serverName);
            }
           
        }

        #endregion


        # region 目录升级

        /// <summary>
        /// 通过修改账套版本号直接升级
        /// </summary>
        [AjaxPro.AjaxMethod]
        public void DirectUpgrade(string backupPath, bool isBackupAccount)
        {
            // Runs in this order: optional backup, product and version checks, the upgrade,
            // post-upgrade code, error reporting, then account bookkeeping and cache refresh.
            // Every exit leaves its result text in Session["DATA_Upgrade_Result"], and an empty
            // value there means the run has not finished.
            LANVAVIALogManager.Log("DirectUpgrade begin");
            Session["DATA_Upgrade_Result"] = "";
            UpgradeProcessState upgradeState = new UpgradeProcessState();

            #region 如果需要备份，则先进行备份
            if (isBackupAccount)
            {
                LANVAVIALogManager.Log(string.Format("开始备份：{0}", DSName));
                // BackupAccount has already written its failure text to the session, so returning
                // here ends the run before any upgrade starts.
                if (!BackupAccount(backupPath))
                {
                    return;
                }
                LANVAVIALogManager.Log(string.Format("备份完毕：{0}", DSName));
            }
            #endregion
            try
            {

                // HostWithPort is read here before CurrentProduct is used below, so the target
                // product matches the user's VersionType.
                upgradeService = (IUpgrade)ServiceFactory.getService(typeof(IUpgrade), new CallParas(HostWithPort));
                UpgradeContext upgradeContext = new UpgradeContext();
                upgradeContext.CurrentAccDB = DSName;
                LANVAVIALogManager.Log("HostWithPort：" + HostWithPort);
                LANVAVIALogManager.Log("开始升级：" + DSName);
                // The database reports its own product and version as the low end; the running
                // product and version are set as the high end.
                upgradeContext.UpgradeInfo = upgradeService.GetProductInfo(DSName);
                upgradeContext.UpgradeInfo.HighEndProduct = VersionUpgrade.CurrentProduct;
                upgradeContext.UpgradeInfo.HighEndVersion = VersionUpgrade.CurrentVersion;
                string message = "";
                // UpgradeAdvisor decides whether this product and version pair can be upgraded;
                // when it cannot, the localized CannotUpgradeTip is stored and nothing is changed.
                if (!UpgradeAdvisor.CheckCanUpgrade(upgradeContext.UpgradeInfo, ref message))
                {
                    LANVAVIALogManager.Log("CheckCanUpgrade=false");
                    Session["DATA_Upgrade_Result"] = GetGlobalResourceObject("SysManage", "CannotUpgradeTip").ToString();
                    return;
                }
                LANVAVIALogManager.Log("call upgradeService.Upgrade");
                upgradeService.Upgrade(upgradeContext);
                LANVAVIALogManager.Log("call upgradeService.Upgrade ok");
                upgradeState = upgradeService.GetUpgradeState();//错误信息
                LANVAVIALogManager.Log("call upgradeService.GetUpgradeState ok");
                // Post-upgrade code runs when the minor version rises or the product changes. For
                // example, a database at minor 2 upgraded to minor 3 runs it, while the same minor
                // version and product skip it. It runs before the error check below, so it can run
                // even when Upgrade reported errors.
                if (upgradeContext.UpgradeInfo.LowEndVersion.MinorVersion < upgradeContext.UpgradeInfo.HighEndVersion.MinorVersion
                || upgradeContext.UpgradeInfo.HighEndProduct.ToString() != upgradeContext.UpgradeInfo.LowEndProduct.ToString())
                {
                    #region 版本或产品变化时执行后置代码
                    LANVAVIALogManager.Log("开始执行后置：" + DSName);
                    UpgradeByPostCode(upgradeContext);
                    LANVAVIALogManager.Log("后置执行完毕：" + DSName);
                    #endregion
                }

                string errorMessage = "";
                // Errors collected by the upgrade service are joined with CRLF and stored.
                // Returning here skips updating the account's version number, so the account keeps
                // its old number.
                if (upgradeState != null && upgradeState.ErrorMessages.Count > 0)
                {
                    LANVAVIALogManager.Log("升级账套出错： 错误个数：" + upgradeState.ErrorMessages.Count);
                    foreach (string errorMsg in upgradeState.ErrorMessages)
                    {
                        errorMessage = errorMessage + errorMsg + "\r\n";
                    }
                    LANVAVIALogManager.Log("升级账套出错：" + errorMessage + "\r\n详细请看日志");
                    Session["DATA_Upgrade_Result"] = "升级账套出错:" + errorMessage + "\r\n详细请看日志";
                    return;

                }

            }
            catch (Exception err)
            {
                string localErrorMessage = "";
                if (upgradeState != null && upgradeState.ErrorMessages.Count > 0)
                {
                    foreach (string errorMsg in upgradeState.ErrorMessages)
                    {
                        localErrorMessage = localErrorMessage + errorMsg + "\r\n";
                    }
                }
                // The stack trace is appended to the collected messages, so the keyword test below
                // also searches stack-trace text.
                localErrorMessage = localErrorMessage + "\r\n" + err.StackTrace;
                LANVAVIALogManager.Log("升级账套出错:" + localErrorMessage);
                // Text containing "thread" or "time" gets the timeout message that asks the user
                // to log in again; any other failure includes the full detail.
                if (localErrorMessage.Contains("thread")
                    || localErrorMessage.Contains("time"))
                {
                    Session["DATA_Upgrade_Result"] = "升级账套出错:升级超时，线程终止，请重新登录再次升级！";
                }
                else
                {
                    Session["DATA_Upgrade_Result"] = "升级账套出错，如果超时，请再次登录继续升级;详细错误：" + localErrorMessage;
                }


                return;
            }

            LANVAVIALogManager.Log("call accountService.UpdateAccountNo");
            accountService = ServiceFactory.getService(typeof(IAccount)) as IAccount;
            // Reached only when no exception was thrown and no errors were reported: the account's
            // stored version becomes CurrentVersion, its uninstall flag is cleared, and
            // connections and caches are refreshed so the upgraded database is used.
            accountService.UpdateAccountNo(CurrentVersion.ToString(), DSName);
            accountService.SetAccountIsUninstall(DSName, false);
            serverRefreshService = (IServerRefresh)ServiceFactory.getService(typeof(IServerRefresh));
            serverRefreshService.RefreshDBConnection();
            serverRefreshService.ClearCache();
            LANVAVIALogManager.Log("升级账套过程执行完成");
            LANVAVIALogManager.Log("DirectUpgrade end");
            Session["DATA_Upgrade_Result"] = "升级成功！如果您之前安装过应用商店中的应用，请使用管理员登录账套，并打开应用商店页面以刷新安装过的应用！";
        }

        /// <summary>
        /// 访问异步升级结果
        /// </summary>
        /// <returns></returns>
        [AjaxPro.AjaxMethod]
        public string GetUpgradeMessage()
        {
            // The client polls this. A missing entry and the empty value set at the start of a run
            // both return an empty string, because Convert.ToString(null) yields an empty string.
            return Convert.ToString(Session["DATA_Upgrade_Result"]);
        }
        /// <summary>
        /// 恢复账套升级前的校验
        /// </summary>
        /// <param name="path">备份路径 绝对路径</param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod]
        public String[] RestoreUpgradeValidate(string path)
        {
            // Returns a two-element array. "0" means the backup can be restored and [1] stays
            // null; "1" means it is blocked and [1] holds the reason; "2" means an account with
            // the same number already exists and [1] asks whether to overwrite it.
            versionUpdateService = (IVersionUpdate)ServiceFactory.getService(typeof(IVersionUpdate), new CallParas(HostWithPort));
            versionUpdateService.SetUserInfo(CurrentUserInfo);
            BackupFileAdditionalInfo additionalInfo = versionUpdateService.GetBackupFileAdditionalInfo(path);
            string[] messages = new string[2];
            messages[0] = "0";

            // A null result for the backup file is reported as a permission or disk-space problem
            // with the given path.
            if (additionalInfo!=null)
            {
                //#311323  提示用户只有通天晓SAAS版本的备份文件才能恢复
                if (additionalInfo.VersionNum == "11")
                {
                    messages[0] = "1";
                    messages[1] = GetGlobalResourceObject("SysManage", "LimitVersionCannotUpgrade").ToString();
                    return messages;
                }
                //#311323  只有通天晓11.3以上的版本备份的账套才能在这里恢复
                else if (additionalInfo.VersionNum.CompareTo("11.300.000.0000") < 0)
                {
                    messages[0] = "1";
                    messages[1] = GetGlobalResourceObject("SysManage", "SysManage6425").ToString();
                    return messages;
                }
            } else
            {
                messages[0] = "1";
                 messages[1] = String.Format("此路径【{0}】文件及上级目录没有权限写入或磁盘空间不足，请确认！", path);
                 return messages;
            }
          
            #region 开始产品是否满足升级规则的校验
            ProductUpgradeInfo upgradeInfo = new ProductUpgradeInfo();
            // The backup's product is derived from its Version text, and its version comes from
            // VersionNum; the target is the running product and version, the same pairing
            // DirectUpgrade checks.
            upgradeInfo.LowEndProduct = UpgradeAdvisor.GetProduct(additionalInfo.Version);
            upgradeInfo.LowEndVersion = new TongVersion(additionalInfo.VersionNum);
            upgradeInfo.HighEndProduct = CurrentProduct;
            upgradeInfo.HighEndVersion = CurrentVersion;
            string message = "";
            bool result = UpgradeAdvisor.CheckCanUpgrade(upgradeInfo, ref message);
            if (!result)
            {
                messages[0] = "1";
                messages[1] = GetGlobalResourceObject("SysManage", "CannotUpgradeTip").ToString();
                return messages;
            }
            #endregion

            result = CheckHasDoubleAccount(additionalInfo);
            if (result)
            {
                messages[0] = "2";
                // The existing account number is padded to three digits for the prompt, so "5"
                // shows as "005".
                messages[1] = string.Format(GetGlobalResourceObject("SysManage", "CanOverrideAccCode").ToString(), additionalInfo.AccountNum.PadLeft(3, '0'));
                return messages;
            }

            return messages;


        }
        /// <summary>
        /// Runs in two phases. The first restores the backup, either over the existing account with
        /// the same number or as a new account when isNewCode is true, and yields the data-source
        /// name. The second upgrades that database. Result text goes to
        /// Session["DATA_Upgrade_Result"] as in DirectUpgrade.
        /// </summary>
        [AjaxPro.AjaxMethod]
        public void RestoreUpgrade(string path, bool isNewCode)
        {
            LANVAVIALogManager.Log("RestoreUpgrade begin");
            Session["DATA_Upgrade_Result"] = "";
            UpgradeProcessState upgradeState = new UpgradeProcessState();
            accountService = ServiceFactory.getService(typeof(IAccount)) as IAccount;
            versionUpdateService = (IVersionUpdate)ServiceFactory.getService(typeof(IVersionUpdate), new CallParas(HostWithPort));
            versionUpdateService.SetUserInfo(CurrentUserInfo);
            BackupFileAdditionalInfo additionalInfo = versionUpdateService.GetBackupFileAdditionalInfo(path);
            bool result = CheckHasDoubleAccount(additionalInfo);
            string outDsName = "";
            bool mutexRegistered = false;
            try
            {
                // The lock is taken only when the account number already exists and the user chose
                // to overwrite. If registration fails, its message is thrown and reported by the
                // catch below, where mutexRegistered is still false, so no logout is attempted.
                if (result && !isNewCode)
                {
                    #region 如果账套编号重复，并且是覆盖，需要加锁
                    string message = CheckHasMutex(additionalInfo.AccountNum, "SYS10004");
                    if (!string.IsNullOrEmpty(message))
                    {
                        throw new Exception(message);
                    }
                    mutexRegistered = true;
                    #endregion
                }

                #region 覆盖恢复账套
                // AccountVersionUpdate restores over the existing account, while
                // AccountVersionUpdateCreate creates a new one and returns its structure; either
                // way, outDsName names the database to upgrade.
                if (!isNewCode)
                {
                    #region 那么就表示需要覆盖恢复，要看已备份账套的账套编码是否已经存在
                    //账套恢复
                    outDsName = versionUpdateService.AccountVersionUpdate(path);

                    #endregion
                }
                else
                {
                    #region 新账套恢复
                    AccountStruct accStruct = versionUpdateService.AccountVersionUpdateCreate(path);
                    outDsName = accStruct.DsName;
                    #endregion
                }
                serverRefreshService = (IServerRefresh)ServiceFactory.getService(typeof(IServerRefresh));
                serverRefreshService.RefreshDBConnection();
                serverRefreshService.ClearCache();
                #endregion

            }
            catch (Exception err)
            {
                // Platform errors are shown through the Account resource text for their ErrorCode;
                // any other exception shows its own message.
                PlatformException platformErr = err as PlatformException;
                string msg = "恢复账套出错:";
                if (platformErr != null)
                {
                    msg = msg + ResourceHelper.GetResourceValue("Account", platformErr.ErrorCode);

                }
                else
                {
                    msg = msg + err.Message;
                }
                LANVAVIALogManager.Log(msg);
                Session["DATA_Upgrade_Result"] = msg;
                if (mutexRegistered)
                {
                    LogoutMutex(additionalInfo.AccountNum, "SYS10004");
                }
                return;
            }
            try
            {
                // Cleared again so the client does not see text from the restore phase while the
                // upgrade runs.
                Session["DATA_Upgrade_Result"] = "";
                #region 升级
                upgradeService = (IUpgrade)ServiceFactory.getService(typeof(IUpgrade), new CallParas(HostWithPort));
                UpgradeContext upgradeContext = new UpgradeContext();
                upgradeContext.CurrentAccDB = outDsName;
                upgradeContext.UpgradeInfo = upgradeService.GetProductInfo(upgradeContext.CurrentAccDB);//获取升级产品信息
                upgradeContext.UpgradeInfo.HighEndProduct = VersionUpgrade.CurrentProduct;
                upgradeContext.UpgradeInfo.HighEndVersion = VersionUpgrade.CurrentVersion;
                try
                {
                    LANVAVIALogManager.Log("升级调用Upgrade开始:" + outDsName);
                    upgradeService.Upgrade(upgradeContext);
                    upgradeState = upgradeService.GetUpgradeState();
                    LANVAVIALogManager.Log("升级调用Upgrade完成:" + outDsName);
                    {
                        // Unlike DirectUpgrade, post-upgrade code here runs only when Upgrade
                        // reported no errors and the minor version rose or the product changed.
                        if ((upgradeState == null || upgradeState.ErrorMessages.Count == 0)
                        && (upgradeContext.UpgradeInfo.LowEndVersion.MinorVersion < upgradeContext.UpgradeInfo.HighEndVersion.MinorVersion
                        || upgradeContext.UpgradeInfo.HighEndProduct.ToString() != upgradeContext.UpgradeInfo.LowEndProduct.ToString()))
                        {
                            LANVAVIALogManager.Log("开始执行后置：" + outDsName);
                            UpgradeByPostCode(upgradeContext);
                            LANVAVIALogManager.Log("完成执行后置：" + outDsName);
                        }

                        string errorMessage = "";
                        if (upgradeState != null && upgradeState.ErrorMessages.Count > 0)
                        {

                            foreach (string errorMsg in upgradeState.ErrorMessages)
                            {
                                errorMessage = errorMessage + errorMsg + "\r\n";
                            }
                            LANVAVIALogManager.Log("升级账套出错:" + errorMessage + "\r\n详细请看日志");
                            Session["DATA_Upgrade_Result"] = "升级账套出错:" + errorMessage + "\r\n详细请看日志";
                            return;

                        }
                    }
                }
                catch (Exception err)
                {
                    // The message is recorded and the exception rethrown. The outer catch then
                    // replaces the session text with its timeout or general message, and both
                    // messages are logged.
                    Session["DATA_Upgrade_Result"] = err.Message.ToString();
                    LANVAVIALogManager.Log(err.Message.ToString());
                    throw err;
                }
                // Uses the high-end version from the context, the same value as CurrentVersion, so
                // the restored account is marked with the running version.
                accountService.UpdateAccountNo(upgradeContext.UpgradeInfo.HighEndVersion.ToString(), outDsName);
                accountService.SetAccountIsUninstall(upgradeContext.CurrentAccDB, false);
                serverRefreshService = (IServerRefresh)ServiceFactory.getService(typeof(IServerRefresh));
                serverRefreshService.RefreshDBConnection();
                serverRefreshService.ClearCache();
                LANVAVIALogManager.Log("升级后缓存信息完成");
                #endregion
            }
            catch (Exception err)
            {
                LANVAVIALogManager.Log("升级账套出错:" + err.Message);
                // The keyword test runs on the lower-cased message only, not on a stack trace as
                // in DirectUpgrade.
                if (err.Message.ToLower().Contains("thread")
                    || err.Message.ToLower().Contains("time"))
                {
                    Session["DATA_Upgrade_Result"] = "升级账套出错:升级超时，线程终止，请重新登录再次升级！";
                }
                else
                {
                    Session["DATA_Upgrade_Result"] = "升级账套出错:请再次登录继续升级;详细错误：" + err.Message;
                }
                return;
            }
            finally
            {
                // The finally block runs on every exit from the upgrade phase, so the lock is
                // released whether or not it was registered above.
                LogoutMutex(additionalInfo.AccountNum, "SYS10004");
            }
            LANVAVIALogManager.Log("DirectUpgrade end");
            Session["DATA_Upgrade_Result"] = "升级成功！如果您之前安装过应用商店中的应用，请使用管理员登录账套，并打开应用商店页面以刷新安装过的应用！";
        }

        /// <summary>
        /// 恢复账套升级成功后 刷新缓存
        /// </summary>
        /// <param name="serverFilePath"></param>
        [AjaxPro.AjaxMethod]
        public void EndAccVersionUpdate(string serverFilePath)
        {
            // Reads the backup file's metadata again only to learn its account number, releases
            // the restore lock for that number, and refreshes connections and caches.
            versionUpdateService = (IVersionUpdate)ServiceFactory.getService(typeof(IVersionUpdate), new CallParas(HostWithPort));
            versionUpdateService.SetUserInfo(CurrentUserInfo);
            BackupFileAdditionalInfo additionalInfo = versionUpdateService.GetBackupFileAdditionalInfo(serverFilePath);
            LogoutMutex(additionalInfo.AccountNum, "SYS10004");
            serverRefreshService = (IServerRefresh)ServiceFactory.getService(typeof(IServerRefresh));
            serverRefreshService.RefreshDBConnection();
            serverRefreshService.ClearCache();
        }
        /// <summary>
        /// 检查选择的文件是否可用
        /// </summary>
        /// <param name="serverFilePath"></param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod]
        public int CheckFileIsValidate(string serverFilePath)
        {
            // Passes the service's integer result straight to the client; what each value means is
            // decided by the service and the page script.
            versionUpdateService = (IVersionUpdate)ServiceFactory.getService(typeof(IVersionUpdate), new CallParas(HostWithPort));
            UserInfo user = CurrentUserInfo;
            versionUpdateService.SetUserInfo(CurrentUserInfo);
            return versionUpdateService.CheckFileIsValidate(serverFilePath);
        }

        /// <summary>
        /// 升级时执行后置代码
        /// </summary>
        /// <param name="context"></param>
        private void UpgradeByPostCode(UpgradeContext context)
        {
            // Runs five steps, each in its own try block, so one failure does not stop the rest:
            // apply version control for the high-end product and version, apply function enable
            // settings, run account operations, run voucher audit operations, and recalculate
            // option expressions. Failure texts are joined with no separator and thrown together
            // at the end. UpdateAccountStatus therefore runs only when every step succeeds.
            LANVAVIALogManager.Log("UpgradeByPostCode");
            bool needCatch = false;
            System.Text.StringBuilder stb = new System.Text.StringBuilder();
            accountOptionService = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            accountService = ServiceFactory.getService(typeof(IAccount)) as IAccount;
            try
            {
                // The account-info cache is cleared before version control runs, so the later
                // steps read fresh settings.
                accountOptionService.ClearAccountInfoCache(context.CurrentAccDB);
                var versionControl = ServiceFactory.getService(typeof(IVersionControl)) as IVersionControl;
                AccountStruct accountStruct = new AccountStruct();
                accountStruct.Version = context.UpgradeInfo.HighEndProduct.ToString();
                accountStruct.VersionNum = context.UpgradeInfo.HighEndVersion.ToString();
                accountStruct.DsName = context.CurrentAccDB;
                versionControl.VersionControl(accountStruct);
                LANVAVIALogManager.Log("UpgradeByPostCode1");
            }
            catch (Exception err)
            {
                LANVAVIALogManager.Log("UpgradeByPostCode-1");
                needCatch = true;
                stb.Append(err.Message);
            }
            /*设置所有功能的启用禁用操作*/
            var functionEnable = ServiceFactory.getService(typeof(IFunctionEnable)) as IFunctionEnable;
            try
            {
                functionEnable.DoAllFunctionOperator(context.CurrentAccDB);
                LANVAVIALogManager.Log("UpgradeByPostCode3");
            }
            catch (Exception err)
            {
                LANVAVIALogManager.Log("UpgradeByPostCode-3");
                needCatch = true;
                stb.Append(err.Message);
            }
            /*设置所有账套主关账操作*/
            try
            {
                accountOptionService.DoAllAccOperator(context.CurrentAccDB);
                LANVAVIALogManager.Log("UpgradeByPostCode4");
            }
            catch (Exception err)
            {
                LANVAVIALogManager.Log("UpgradeByPostCode-4");
                needCatch = true;
                stb.Append(err.Message);
            }
            /*设置所有单据审核操作*/
            try
            {
                var auditService = ServiceFactory.getService(typeof(IVoucherTypeService)) as IVoucherTypeService;
                auditService.DoAllAuditOperate(context.CurrentAccDB);
                LANVAVIALogManager.Log("UpgradeByPostCode5");
            }
            catch (Exception err)
            {
                LANVAVIALogManager.Log("UpgradeByPostCode-5");
                needCatch = true;
                stb.Append(err.Message);
            }
            var optExpressinoService = ServiceFactory.getService(typeof(IOptExpressionService)) as IOptExpressionService;

            //重算返回的是出错信息,暂时都不用
            IList<AccInformationDTO> funList;
            try
            {
                // Option expressions run first for the ordered function list and then for the
                // general account-info list; AccoutType is inserted at the front so it runs first,
                // and HaveUsedMultiUnit is added at the end so it runs last.
                optExpressinoService.ExecuteOptionOperator();//历史库数据重算
                funList = functionEnable.FindAllFunList(context.CurrentAccDB);
                var orderFunList = functionEnable.OrderFunList(funList);
                foreach (var accInfos in orderFunList)
                {
                    optExpressinoService.ExcuteOptExpressions(accInfos);
                }
                IList<AccInformationDTO> accInfoList = accountOptionService.GetAccountInfoList("");
                //加上AccoutType账套类型 和 HaveUsedMultiUnit是否启用过多核算主体，供UFIDA.U9.Foundation.ActiveOptionAccount项目里ActiveOptionAccountOption.ExcuteOptExpressions使用
                //因为upgradeContext现在没带这两个属性上去
                accInfoList.Insert(0, GetAccountInfo("", "AccoutType"));
                accInfoList.Add(GetAccountInfo("", "HaveUsedMultiUnit"));
                foreach (AccInformationDTO dto in accInfoList)
                {
                    optExpressinoService.ExcuteOptExpressions(dto);
                }
                LANVAVIALogManager.Log("UpgradeByPostCode6");
            }
            catch (Exception err)
            {
                needCatch = true;
                stb.Append(err.Message);
                LANVAVIALogManager.Log("UpgradeByPostCode-6");
            }

            // The joined failure text is logged even when it is empty.
            LANVAVIALogManager.Log(stb.ToString());
            if (needCatch)
            {
                throw new Exception("后置出错:" + stb.ToString());
            }
            accountService.UpdateAccountStatus(context.CurrentAccDB, context.UpgradeInfo.HighEndVersion.ToString());
        }

        #endregion

        #region 账套恢复用到的公共方法
        /// <summary>
        /// 校验是否已经存在分布式锁
        /// </summary>
        /// <param name="accountNum"></param>
        /// <param name="functionCode"></param>
        /// <returns></returns>
        private string CheckHasMutex(string accountNum, string functionCode)
        {
            // Registers a function lock for this account number and function code. It returns an
            // empty string on success or when no IMutex service is available, and otherwise
            // returns MutexMessage for a MutexException or Message for any other exception.
            // Callers treat non-empty text as failure.
            IMutex mutex = ServiceFactory.getService(typeof(IMutex)) as IMutex;
            if (mutex != null)
            {
                try
                {
                    mutex.RegisterFunction("WebSite\\SM\\SetupAccount\\VersionUpdate\\VersionUpgrade.aspx", accountNum, functionCode);
                }
                catch (MutexException err)
                {
                    return err.MutexMessage;
                }
                catch (Exception err)
                {
                    return err.Message;
                }
            }

            return "";
        }

        /// <summary>
        /// 退出锁
        /// </summary>
        /// <param name="accountNum"></param>
        /// <param name="functionCode"></param>
        private void LogoutMutex(string accountNum, string functionCode)
        {
            // Releases the function lock for the account number and code; it does nothing when no
            // IMutex service is available.
            IMutex mutex = ServiceFactory.getService(typeof(IMutex)) as IMutex;
            if (mutex != null)
            {
                mutex.LogoutFunction("WebSite\\CommonPage\\SetupAccount\\VersionUpdate\\VersionUpdate.aspx", accountNum, functionCode);
            }
        }
        /// <summary>
        /// 检验是否存在相同账套编码的账套
        /// </summary>
        /// <param name="additionalInfo"></param>
        /// <returns></returns>
        private bool CheckHasDoubleAccount(BackupFileAdditionalInfo additionalInfo)
        {
            // The version-update service decides whether an account with the backup's account
            // number already exists.
            versionUpdateService = (IVersionUpdate)ServiceFactory.getService(typeof(IVersionUpdate), new CallParas(HostWithPort));
            versionUpdateService.SetUserInfo(CurrentUserInfo);
            return versionUpdateService.CheckHasDoubleAccount(additionalInfo);
        }

        #region 账套备份用到的公共方法
        /// <summary>
        /// 本地检查备份路径
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        private string CheckLocal(string path)
        {

            // Returns the account service's check result for a folder that exists locally, as text
            // for the client.
            accountService = (IAccount)ServiceFactory.getService(typeof(IAccount), new CallParas(HostWithPort));
            return accountService.CheckDBDataPath(path);
        }
        /// <summary>
        /// 检查远程路径
        /// </summary>
        /// <param name="path"></param>
        /// <param name="serverName"></param>
        /// <returns></returns>
        private string CheckRemote(string path, string serverName)
        {

            // Any non-null text from the service is replaced by the generic Account1455 resource
            // message, so the service's own wording never reaches the client; null means the path
            // is accepted.
            accountService = ServiceFactory.getService(typeof(IAccount)) as IAccount;
            string errorMessage = accountService.CheckRemotePath(path, serverName);
            if (errorMessage == null)
            {
                return null;
            }
            else
            {
                return ResourceHelper.GetResourceValue("Account", "Account1455");
            }

        }
        #endregion
        #region 备份账套
        /// <summary>
        /// 备份账套
        /// </summary>
        /// <returns></returns>
        private bool BackupAccount(string backupPath)
        {
            // Names the file "[" + account number padded to six digits + "]" + account name + a
            // 14-digit yyyyMMddHHmmss timestamp; account "12" named "Demo" gives "[000012]Demo"
            // followed by the timestamp. backupPath is joined without a separator, so it must
            // already end in one for the file to land inside that folder.
            backService = (IBack)ServiceFactory.getService(typeof(IBack), new CallParas(HostWithPort));
            DateTime backuptime = DateTime.Now;
            string Postfix = backuptime.ToString("yyyyMMddHHmmss");
            string backupFileName = "[" + AccountNum.ToString().PadLeft(6, '0') + "]" + AccountName + Postfix;
            string destPath = backupPath + backupFileName;  //备份路径
            DateTime time = DateTime.Now;
            string message = string.Empty;
            try
            {
                // A non-empty list of space messages is turned into a SpaceNotEnough
                // PlatformException, which the first catch below handles at once and shows as the
                // joined text.
                List<string> spaceMessages = backService.BackupDatabaseWithImpersonation(DSName, destPath, backupFileName);
                if (spaceMessages != null && spaceMessages.Count > 0)
                {
                    string spaceMessage = string.Empty;
                    for (int i = 0; i < spaceMessages.Count; i++)
                    {
                        spaceMessage += spaceMessages[i];
                    }
                    PlatformException spaceErr = new PlatformException();
                    spaceErr.ErrorCode = "SpaceNotEnough";
                    spaceErr.OperatingValue = spaceMessage;
                    throw spaceErr;
                }
            }
            catch (PlatformException err)
            {
                if (err.ErrorCode.Equals("SpaceNotEnough"))
                {
                    message = err.OperatingValue;
                }
                else
                {
                    message = ResourceHelper.GetResourceValue("Account", err.ErrorCode);
                }
            }
            catch (Exception err)
            {
                // An error mentioning the AccountServerStr resource text is reported as the named
                // Windows service needing to be started; anything else gets the generic
                // Account1455 text.
                if (err.Message.Contains(ResourceHelper.GetResourceValue("Account", "AccountServerStr")))
                {
                    string strServerName = "Ufida_T_Tool_YYTServices";
                    message = string.Format(ResourceHelper.GetResourceValue("Account", "AccountServerStart"), strServerName);
                }
                else
                {
                    message = ResourceHelper.GetResourceValue("Account", "Account1455");
                }

            }
            // Any message means failure: it is stored for GetUpgradeMessage and false stops
            // DirectUpgrade before the upgrade starts.
            if (!string.IsNullOrEmpty(message))
            {
                LANVAVIALogManager.Log("PlatformException:" + message);
                Session["DATA_Upgrade_Result"] = message;
                return false;
            }
            // Only a successful backup is recorded, using the start time taken before the backup
            // ran.
            backService.InsertBackup(DSName, time, AccountName, backupFileName, backupPath, "abc");
            return true;

        }


        #endregion

        /// <summary>
        /// 获取项目相关业务信息
        /// </summary>
        /// <param name="sysId"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        private AccInformationDTO GetAccountInfo(string sysId, string name)
        {
            // Reuses the option service left by UpgradeByPostCode when it is set, and fetches one
            // otherwise.
            if (accountOptionService == null)
            {
                accountOptionService = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            }
            var data = accountOptionService.GetAccountInfo(sysId, name);
            return data;
        }


        #endregion
        /// <summary>
        /// 添加Js文件引用
        /// </summary>
        /// <param name="path"></param>
        private void AddJsFile(string path)
        {
            // The src is the application path + "/" + the given path, so an application at "/T"
            // with "Js/Challenger.js" loads "/T/Js/Challenger.js". The tag is appended to the
            // server form, so it renders after the form's existing content.
            HtmlGenericControl script = new HtmlGenericControl("script");
            script.Attributes["type"] = "text/javascript";
            script.Attributes["src"] = System.Web.HttpContext.Current.Request.ApplicationPath + "/" + path;
            this.Form.Controls.Add(script);
        }


    }
}
