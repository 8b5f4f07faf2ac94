using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Ufida.T.EAP.Login;
using Ufida.T.EAP.Privilege;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.EAP.DataStruct.Context;
using System.Collections.Generic;
using System.Text;
using Ufida.T.EAP.Data;
using Smart.Web.UI.WebControls;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Account.Interface;
using AjaxPro;
using Ufida.T.EAP.AccountUpdate;
using System.IO;
using Ufida.T.LANVAVIA.Base.ExceptionHandler;
using Ufida.T.EAP.ErrorInfo;
using System.Text.RegularExpressions;
using Ufida.T.EAP.CommonDTO;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.WebControls.Grid;
using Ufida.T.EAP.Mutex.Interface;
using Ufida.T.SM.Login.Interface;
using Ufida.T.SM.LANVAVIA;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.Domains;
using System.Management;
using Ufida.T.EAP.AppStore.Interface;
using Ufida.T.EAP.GZQ.Interface;
using Ufida.T.SM.CommonInterface;
using Ufida.T.SM.AccountOption.Interface;

[AjaxNamespace("RestoreChoose")]
public partial class RestoreChoose : BasePage
{
    /// <summary>
    /// Backup/restore service, fetched lazily with hostAndPort; each method that uses it checks for
    /// null first, because Ajax methods can run on a page instance where Page_Load has not set it.
    /// </summary>
    private IBack back;
    /// <summary>
    /// Backup info of the account most recently restored or checked; set by CheckEnvirement, the
    /// restore paths and the resumed-restore path in Page_Load, and read by AfterRestore, which
    /// does nothing while it is null or has no DsName.
    /// </summary>
    private BackupFileAdditionalInfo accInfo;
    /// <summary>
    /// These message fields start out as resource keys (restorationSuccessCsp starts empty), and
    /// ReadResources replaces each with its localized text from the "Account" resource on every
    /// load, before any restore code writes them into alert scripts.
    /// </summary>
    private string restorationSuccess = "RestorationSuccess";
    private string choiceRestorationFile = "ChoiceRestorationFile";
    private string noIdentifyFailed = "NoIdentifyFailed";
    private string fileNoExistFailed = "FileNoExistFailed";
    private string restorationSuccessCsp=string.Empty;
    /// <summary>
    /// Worked out once when the page object is created and passed in CallParas to every IBack
    /// lookup.
    /// </summary>
    private string hostAndPort = AccountManager.GetHostAndPort();
    /// <summary>
    /// Account service used to list, create, update, check and delete accounts; fetched when the
    /// page object is created.
    /// </summary>
    IAccount AccountServer = ServiceFactory.getService(typeof(IAccount)) as IAccount;
    Ufida.T.EAP.AccountUpdate.IUpdate accountUpdate = ServiceFactory.getService(typeof(Ufida.T.EAP.AccountUpdate.IUpdate)) as Ufida.T.EAP.AccountUpdate.IUpdate;
    /// <summary>
    /// Operation log service; restores started by non-admin users add an entry under the same menu
    /// code as MenuCode.
    /// </summary>
    private IOperationLogService oprtLog = ServiceFactory.getService(typeof(IOperationLogService)) as IOperationLogService;
    /// <summary>
    /// Menu code used as the function tag for mutex register and logout, and written into the
    /// onbeforeunload script built in OnLoadComplete.
    /// </summary>
    public string MenuCode = "SYS0104";
    /// <summary>
    /// Replaced with the raw request URL in Page_Load; OnLoadComplete and RestoreAccountChoose pass
    /// it to ClearMutexAsClose, which keys the mutex by curMutexUrl.
    /// </summary>
    public string RequestUrl = "SM/BackUpRestore/RestoreChoose.aspx#800:400";
    /// <summary>
    /// Help page path, filled in Page_Load with a different target for admins and for account
    /// users.
    /// </summary>
    public string helpLink = "";

    public string _Theme = "Ufida";

    //当前网页的互斥路径
    private string curMutexUrl = "/SM/BackUpRestore/RestoreChoose.aspx?taskID=%u6062%u590D%u8D26%u5957";

    /// <summary>
    /// 用户的皮肤选择
    /// </summary>
    public string Theme
    {
        // Skin stored in the session under "Skin"; when none is set, the getter returns the
        // default skin name.
        get
        {
            if (Session["Skin"] != null)
                return Session["Skin"].ToString();
            else
                return "Ufida";
        }
    }

    /// <summary>
    /// 页面加载
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Everything runs inside one try, so any failure ends up as an alert script in Label4
        // instead of an error page.
        try
        {
            if (back == null)
            {
                // Fetched here as well as in the helper methods, because a page instance serves
                // one request and the field starts null on each.
                back = (IBack)ServiceFactory.getService(typeof(IBack), new CallParas(hostAndPort));
            }
            // The session user decides the layout below; the grid's "ImageButton" link column then
            // gets no link text and a "void" client click, so that column shows only the values
            // BeforeDataBind writes into it.
            UserInfo ctx = (UserInfo)Session["UserInfo"];
            ((LinkColumn)RestorePlanGrid.ColumnFromName("ImageButton")).LinkText = null;
            ((LinkColumn)RestorePlanGrid.ColumnFromName("ImageButton")).OnClientClick = "void";
            // 平台资源文件
            string[] resources = new[] {
                "Account"
            };
            // Registers the "Account" resource for client script, so page scripts can read its
            // localized strings.
            ResourceHelper.RegisterJSResource(this.Page, resources);

            // Expires of -1 marks the response as already expired, so the browser asks the server
            // again instead of showing a cached copy.
            Response.Expires = -1;

            // Must run before any restore path below, since those paths put the message fields
            // straight into alert scripts.
            this.ReadResources();
            // The raw URL, including its query string, is later written into the onbeforeunload
            // script built in OnLoadComplete.
            RequestUrl = this.Request.RawUrl;
            if (ctx == null)
            {
                // A missing session user is passed to the session exception handler.
                ExceptionHandlerFactory.GetExceptionHandler(new SessionException()).Handle(Page);
            }
            IMutex mutex;
            //界面控制
            if (!ctx.IsAdmin)
            {
                // 账套申请
                mutex = ServiceFactory.getService(typeof(IMutex)) as IMutex;
                // For account users the page's mutex is first logged out and then registered again
                // under the same URL and menu code, so a registration left over from an earlier
                // visit is replaced by a fresh one.
                string mutexUrl = this.curMutexUrl;
                mutex.LogoutFunction(mutexUrl, this.MenuCode);
                mutex.RegisterFunction(mutexUrl, this.MenuCode);
                // Account users get the account-user help topic.
                helpLink = "../../webhelp/T3Help.htm#navigate=SYS\\AccountManage\\RecoverAccount.htm";
                // Account users can only overwrite their own account, so the new-account panel is
                // hidden and the grid takes its space at 250 pixels.
                PanelRestoreNew.Visible = false;
                RestorePlanGrid.Height = Unit.Pixel(250);
            }
            else
            {
                // Admins see the new-account panel, so the grid shrinks to 170 pixels to make
                // room.
                RestorePlanGrid.Height = Unit.Pixel(170);
                PanelRestoreNew.Visible = true;
                this.helpLink = "../../Adminhelp/T3SysHelp.htm#navigate=AccountManage\\MaintenanceAccount.htm";
            }
            // Registered on every request so the client proxy object RestoreChoose exists; the
            // alert scripts built later call RestoreChoose.UnRegisterPage and
            // RestoreChoose.ClearSession through it.
            AjaxPro.Utility.RegisterTypeForAjax(typeof(RestoreChoose));
            // The account dropdown is rebuilt on every request, before SelectItem, the radio
            // handling and the restore code read ddlAccount.
            LoadAccounts();
            if (!IsPostBack)
            {
                // The backup grid is bound only on the first request; postbacks leave it as it is.
                BindGridData();

                // 用户信息
                UserInfo userInfo = (UserInfo)Session["UserInfo"];
                if (userInfo != null)
                {

                    if (!userInfo.IsAdmin)
                    {
                        // An account user's own account ID goes into the hidden txtValue field.
                        txtValue.Value = userInfo.AccountID;
                    }
                    // 初始选择覆盖
                    // 目标帐套
                    string checkRB = "(function(){if(document.readyState=='complete'){var rb = ";
                    // Adding string.Empty turns a missing "name" parameter into "", so both a
                    // missing and an empty parameter preselect the new-account radio; any other
                    // value selects that account in the dropdown and preselects the overwrite
                    // radio.
                    if ((Request.Params["name"] + string.Empty) != string.Empty)
                    {
                        txtValue.Value = Request.Params["name"].ToString();
                        // SelectItem pads the value to three digits, so "name=7" selects the
                        // dropdown entry with ID "007".
                        SelectItem(txtValue.Value);
                        checkRB = checkRB + "document.getElementById('" + rdoCoverAccount.ClientID + "');";
                    }
                    else
                    {
                        checkRB = checkRB + "document.getElementById('" + RButtNew.ClientID + "');";
                    }
                    // The finished script is a self-calling function that, while
                    // document.readyState is not yet 'complete', calls itself again through
                    // setTimeout(arguments.callee,0); once the page is complete it clicks the
                    // chosen radio, so that radio's client click handling runs as though the user
                    // had clicked it.
                    checkRB += "if(rb!= null){rb.click();}}else{window.setTimeout(arguments.callee,0);}})();";

                    // Registered under the key "Check", so it is emitted once per response.
                    Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "Check", checkRB, true);
                }
                else
                {
                    ExceptionHandlerFactory.GetExceptionHandler(new SessionException()).Handle(Page);
                }
            }
            else
            {
                // Stays true for a normal postback; set false once a parked same-number restore
                // has been resumed, so the usual restore and the radio re-sync below do not run in
                // the same request.
                bool reMessage = true;
                // Set by RestoreFromClientUpFile when CheckEnvirement stopped a local upload;
                // Convert.ToBoolean on a missing (null) session value returns false, so an absent
                // key means there is nothing to resume.
                if (Convert.ToBoolean((Session["IsRestoreAfterRefresh"])))
                {
                    // accInfo is taken from the parked info so that AfterRestore works on the
                    // resumed account.
                    accInfo = Session["accountInfo"] as BackupFileAdditionalInfo;
                    // AfterRestore runs only when the resumed restore reported success.
                    if (RestoreByRecoverTheSameNameAccount())
                    {
                        this.AfterRestore();
                    }
                    // Every parked key is removed whether or not the resumed restore succeeded, so
                    // a later postback cannot resume the same upload again.
                    Session.Remove("databaseName");
                    Session.Remove("tempFile");
                    Session.Remove("backName");
                    Session.Remove("accountInfo");
                    Session.Remove("temNum");
                    Session.Remove("tempPath");
                    Session.Remove("IsRestoreAfterRefresh");
                    reMessage = false;
                }
                // On an ordinary postback the enabled state of the dropdown and of the code/name
                // boxes is set again from whichever radio is checked.
                if (RButtNew.Visible)
                {
                    if (reMessage)
                    {
                        if (RButtNew.Checked)
                        {
                            ddlAccount.Enabled = false;
                            TxtBoxCode.Enabled = true;
                            TxtBoxName.Enabled = true;
                        }
                        else
                        {
                            ddlAccount.Enabled = true;
                            TxtBoxCode.Enabled = false;
                            TxtBoxName.Enabled = false;
                        }
                    }
                }
                if (reMessage)
                {
                    // RestoreAccountChoose decides the source and target and reports through
                    // Label4; AfterRestore then acts only if one of the restore paths set accInfo.
                    RestoreAccountChoose();
                    this.AfterRestore();
                }
            }
            // Declares the client array "Controls" holding the dropdown's client ID for use by
            // page script.
            Page.ClientScript.RegisterArrayDeclaration("Controls", "'" + this.ddlAccount.ClientID + "'");
            // A user who is neither admin nor account manager gets a script that clears
            // window.opener and closes the window, so the page cannot be used.
            if (!IsAccountManager(ctx) && !ctx.IsAdmin)
            {
                Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "", "<script language=javascript>window.opener=null;window.open('','_self').close();</script>");
            }
        }
        catch (Exception ex)
        {
            // The message is made to fit inside a single-quoted script string: line breaks and
            // spaces are removed and backslashes doubled, so "Path C:\x" becomes "PathC:\\x".
            string strMessage = ex.Message;
            strMessage = strMessage.Replace("\r\n", "").Replace(" ", "");
            strMessage = strMessage.Replace("\\", "\\\\");
            this.Label4.Text = "<script language='javascript'>HideProcessBar();TalertOnServer('" + strMessage + "',5);</script>";

        }
    }

    /// <summary>
    /// Returns false at once for the system data source (compared ignoring case); otherwise asks
    /// the user service whether the current user is an account manager, and turns any failure along
    /// the way into false.
    /// </summary>
    private bool IsAccountManager(UserInfo uInfo)
    {
        try
        {
            if (String.Equals(uInfo.DataSource, "UFTSystem", StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }
            IUserService userService = ServiceFactory.getService(typeof(IUserService)) as IUserService;
            UserDTO uDTO = userService.GetCurrentUser();
            return userService.IsAccountManager(uDTO.ID.ToString());
        }
        catch
        {
            return false;
        }
    }

    /// <summary>
    /// Post-restore step: tells the app store service which data source was recovered, logs the
    /// account name, then stops collaboration organizations through StopCSPOrg; any exception is
    /// only logged, so the restore result already shown is not replaced.
    /// </summary>
    private void AfterRestore()
    {
        IAppStoreService appstore = ServiceFactory.getService(typeof(IAppStoreService)) as IAppStoreService;
        try
        {
            // Guard for requests where no restore path set accInfo or its data source name.
            if (accInfo == null || String.IsNullOrEmpty(accInfo.DsName))
            {
                LANVAVIALogManager.Log("恢复帐套：恢复账套后置操作出错 AccountName为空");
                return;
            }

            appstore.AfterRecoveryAccount(accInfo.DsName);
            // StopCSPOrg runs after the app store call, and only if that call did not throw.
            LANVAVIALogManager.Log("恢复帐套：恢复账套后置操作 AccountName:" + accInfo.AccountName);

            //账套恢复后停用账套中有关的协作应用
            StopCSPOrg(accInfo.DsName);
        }
        catch (Exception ex)
        {
            LANVAVIALogManager.Log("恢复帐套：恢复账套后置操作失败 AccountName:" + accInfo.AccountName + "\r\n" + ex.Message);
        }
    }

    /// <summary>
    /// Decides whether the request came from the server machine itself: the caller's address comes
    /// from the X-Forwarded-For header when present, otherwise from REMOTE_ADDR, and it matches
    /// either the literal loopback address or any address in the host entry DNS returns for
    /// 127.0.0.1.
    /// </summary>
    private bool RestoreFromServerSelf()
    {
        System.Net.IPHostEntry ipHostInfo = System.Net.Dns.GetHostEntry("127.0.0.1");
        //获取来访者IP
        string hostIP = "";
        // An empty header value leaves hostIP empty, which the length check below sends to
        // REMOTE_ADDR as well.
        if (Request.ServerVariables["HTTP_X_FORWARDED_FOR"] != null)
        {
            hostIP = Request.ServerVariables["HTTP_X_FORWARDED_FOR"].ToString();
        }
        if (hostIP.Length < 1)
        {
            hostIP = Request.ServerVariables["REMOTE_ADDR"].ToString();
        }
        if (hostIP == "127.0.0.1")
        {
            return true;
        }
        foreach (System.Net.IPAddress ip in ipHostInfo.AddressList)
        {
            // Compared ignoring case, so IPv6 addresses written in upper or lower case hex still
            // match.
            if (string.Compare(ip.ToString(), hostIP, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }
        }
        return false;
    }
    //绑账套的Enum
    private void LoadAccounts()
    {
        // A new item list is created each time, so repeated calls do not pile up duplicates; each
        // row's cAcc_Num is padded to three digits, so number "7" named "Sales" becomes ID "007"
        // with display text "[007] Sales".
        DataTable dtAccount = this.AccountServer.GetExistAccount().DataTable;
        ddlAccount.EnumItems = new List<EnumItem>();
        ddlAccount.EnumItems.Clear();
        foreach (DataRow row in dtAccount.Rows)
        {
            string accNum = row["cAcc_Num"].ToString();
            string accName = row["cAcc_Name"].ToString();
            accNum = accNum.PadLeft(3, '0');
            EnumItem item = new EnumItem();
            item.Name = "[" + accNum + "] " + accName;
            item.Id = accNum;
            ddlAccount.EnumItems.Add(item);
        }
    }

    /// <summary>
    /// Selects the dropdown item for an account number: the number is padded the same way
    /// LoadAccounts pads IDs, so "7" finds "007"; the first match sets both Value and Text, and
    /// when nothing matches or the list is null the dropdown is left unchanged.
    /// </summary>
    private void SelectItem(string accountNum)
    {
        if (ddlAccount.EnumItems == null)
        {
            return;
        }
        accountNum = accountNum.PadLeft(3, '0');
        foreach (EnumItem item in ddlAccount.EnumItems)
        {
            if (item.Id == accountNum)
            {
                ddlAccount.Value = item.Id;
                ddlAccount.Text = item.Name;
                break;
            }
        }
    }

    private void ReadResources()
    {
        // Each lookup uses the global "Account" resource file; a missing key would make ToString
        // throw, which Page_Load's catch turns into an alert.
        this.restorationSuccess = GetGlobalResourceObject("Account", "RestorationSuccess").ToString();
        this.restorationSuccessCsp = GetGlobalResourceObject("Account", "RestorationSuccessCsp").ToString();
        this.choiceRestorationFile = GetGlobalResourceObject("Account", "ChoiceRestorationFile").ToString();
        this.noIdentifyFailed = GetGlobalResourceObject("Account", "NoIdentifyFailed").ToString();
        this.fileNoExistFailed = GetGlobalResourceObject("Account", "FileNoExistFailed").ToString();
    }
    /// <summary>
    /// 检查解压路径剩余空间
    /// </summary>
    private bool CheckHasEnoughtSapceToDecompress(string path)
    {
        // Paths containing a double backslash are treated as network paths and pass without any
        // space check.
        if (path.Contains("\\\\"))
        {//网络路径的情况下
            return true;
        }
        // Only the path's root is passed on, for example "D:\" for "D:\bak\a.zip", because
        // GetDiskLeftSpace matches drives by name.
        string pathRoot = Path.GetPathRoot(path);
        ulong diskLeftSpace = GetDiskLeftSpace(pathRoot);

        FileInfo f = new FileInfo(path);
        // Unpacking is assumed to need seven times the zip's size, so a 200 MB zip needs 1,400 MB
        // free; GetDiskLeftSpace returns 0 when no drive matches, and then any non-empty file
        // fails the check.
        ulong fileSize = Convert.ToUInt64(f.Length * 7);

        //解压需要空间大于磁盘空间时，不足
        if (fileSize <= diskLeftSpace)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// 获取磁盘剩余空间
    /// </summary>
    private ulong GetDiskLeftSpace(string pathRoot)
    {
        // Finds free space through WMI Win32_LogicalDisk: the root is lowercased ("D:\" becomes
        // "d:\") and the first drive whose lowercased Name, such as "d:", is contained in it gives
        // its FreeSpace; with no match, including an empty root, the result stays 0.
        string path = pathRoot.ToLower();
        ulong diskLeftSpace = 0;

        ManagementClass driveClass = new ManagementClass("Win32_LogicalDisk");
        ManagementObjectCollection drives = driveClass.GetInstances();

        //设置搜索盘的剩余空间
        foreach (ManagementObject drive in drives)
        {
            if (drive["Name"] != null)
            {
                if (path.Contains(drive["Name"].ToString().ToLower()))
                {
                    // FreeSpace comes back from WMI as a boxed unsigned 64-bit value, so the
                    // direct cast unboxes it.
                    diskLeftSpace = (ulong)drive["FreeSpace"];
                    break;
                }
            }
        }
        return diskLeftSpace;
    }

    /// <summary>
    /// Ajax check before a restore, with read-write session access; it only fails when the first
    /// config row says IsLocal and the system folder's drive has less than 104857600 bytes (100
    /// MiB) free; an empty config table or a separate database server always passes.
    /// </summary>
    [AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
    public bool CheckSysDiskSpace()
    {
        if (back == null)
        {
            back = (IBack)ServiceFactory.getService(typeof(IBack), new CallParas(hostAndPort));
        }

        // The system folder, such as C:\Windows\system32, is used only for its root, so the drive
        // checked is the one holding the system folder.
        string sysDisk = this.GetSysDisk();
        DataTable dtConfig = new DataTable();
        dtConfig = back.GetConfigTable();
        bool isLocal = true;
        //获得恢复配置文件
        if (dtConfig.Rows.Count > 0)
        {
            isLocal = Convert.ToBoolean(dtConfig.Rows[0]["IsLocal"]);
            //如果是本地备份则检查剩余100M的基础空间
            if (isLocal)
            {
                //查询当前系统盘
                ulong diskLeftSpace = GetDiskLeftSpace(Path.GetPathRoot(sysDisk));

                //系统盘空间太小时允许收到阻止
                if (diskLeftSpace < 104857600)
                {
                    return false;
                }
            }
        }

        return true;
    }

    private string GetSysDisk()
    {
        return Environment.GetFolderPath(Environment.SpecialFolder.System);
    }

    /// <summary>
    /// Picks the folder that restored database files go to: when the first config row says IsLocal
    /// is false, the account service reports the data path on the server named in DatabaseServer;
    /// an empty config table or a local setup uses the local account path.
    /// </summary>
    private string GetPath()
    {
        if (back == null)
        {
            back = (IBack)ServiceFactory.getService(typeof(IBack), new CallParas(hostAndPort));
        }

        DataTable dt = new DataTable();
        dt = back.GetConfigTable();
        bool isLocal = true;
        if (dt.Rows.Count > 0)
        {
            isLocal = Convert.ToBoolean(dt.Rows[0]["IsLocal"]);
            if (!isLocal)
            {
                IAccount account = ServiceFactory.getService(typeof(IAccount)) as IAccount;
                string dbServerHost = Convert.ToString(dt.Rows[0]["DatabaseServer"]);
                string path = account.GetRemoteDBDataPath(dbServerHost);
                return path;
            }
        }

        return Ufida.T.EAP.Login.AccountManager.GPath;
    }

    /// <summary>
    /// Restores a zip that is already at fileName on the server, either as a new account or over an
    /// existing one, and reports every outcome through Label4 by way of the same checks the other
    /// restore paths make.
    /// </summary>
    private void RestoreAccountFile(string fileName)
    {
        try
        {
            if (back == null)
            {
                back = (IBack)ServiceFactory.getService(typeof(IBack), new CallParas(hostAndPort));
            }

            // The target number starts from the "name" parameter; account users are always forced
            // onto their own account, and admins who chose overwrite take the dropdown value
            // instead.
            string accNum = Convert.ToString(Request.Params["name"]);
            UserInfo ctx = (UserInfo)Session["UserInfo"];
            if (ctx == null)
            {
                ExceptionHandlerFactory.GetExceptionHandler(new SessionException()).Handle(Page);
                return;
            }
            if (!ctx.IsAdmin)
            {
                accNum = ctx.AccountID;
            }
            else
            {
                if (this.rdoCoverAccount.Checked)
                {
                    try
                    {
                        // Converting through Int32 drops leading zeros, so dropdown value "007"
                        // gives "7"; a value that does not convert leaves the earlier number in
                        // place.
                        accNum = Convert.ToInt32(this.ddlAccount.Value).ToString();
                    }
                    catch
                    {
                    }
                }
            }
            // temNum stays 0 when the number is not numeric, and GetDsName then receives "0".
            int temNum = 0;
            try
            {
                temNum = Convert.ToInt32(accNum);
            }
            catch
            {
            }
            if (!string.IsNullOrEmpty(fileName))
            {
                string tempPath = fileName;
                // The extraction folder is the zip path without ".zip", so "D:\bak\a.zip" gives
                // "D:\bak\a".
                string tempFile = Regex.Replace(tempPath, ".zip", string.Empty);
                BackupFileAdditionalInfo accountInfo = null;
                try
                {
                    // Reads the backup's embedded info, unpacking into the folder with a trailing
                    // backslash; a null result becomes an exception carrying the Account1443
                    // message and goes through the cleanup below.
                    accountInfo = accountUpdate.GetBackupFileAdditionalInfo(tempPath, tempFile + "\\");
                    if (accountInfo == null)
                    {
                        throw new Exception(ResourceHelper.GetResourceValue("Account", "Account1443"));
                    }
                    // With new account chosen and no code typed, a backup whose account number
                    // already exists is not restored: the path is kept in HiddenFileName and a
                    // confirm alert is shown whose OK calls the client RestoreAccount with the
                    // backup's number and name, while cancel does nothing.
                    if (RButtNew.Checked && String.IsNullOrEmpty(TxtBoxCode.Text))
                    {
                        if (AccountServer.CheckIfExistAccount(accountInfo.AccountNum))
                        {
                            HiddenFileName.Value = tempPath;
                            this.Label4.Text = "<script language='javascript'>HideProcessBar('" + accountInfo.AccountNum + "');TalertOnServer('" + ResourceHelper.GetResourceValue("Account", "Account1458") + "',1);clickok=function(){RestoreAccount('" + accountInfo.AccountNum + "','" + accountInfo.AccountName + "')};clickcancel=function(){return false;};</script>";
                            return;
                        }
                    }
                }
                catch (PlatformException exCheckEn)
                {
                    // On a failed check the zip and the extraction folder are deleted, with
                    // deletion errors swallowed so the alert is still written.
                    try
                    {
                        if (File.Exists(tempPath))
                        {
                            File.Delete(tempPath);
                        }
                        if (Directory.Exists(tempFile))
                        {
                            Directory.Delete(tempFile);
                        }
                    }
                    catch
                    {
                    }
                    // Platform exceptions are shown with the resource text found by their
                    // ErrorCode; other exceptions below show their own message with single quotes
                    // escaped.
                    this.Label4.Text = "<script language='javascript'>HideProcessBar('" + accNum.Replace("'", "\\'") + "');TalertOnServer('" + ResourceHelper.GetResourceValue("Account", exCheckEn.ErrorCode) + "',5);</script>";
                    return;
                }
                catch (Exception exCheckEn)
                {
                    try
                    {
                        if (File.Exists(tempPath))
                        {
                            File.Delete(tempPath);
                        }
                        if (Directory.Exists(tempFile))
                        {
                            Directory.Delete(tempFile);
                        }
                    }
                    catch
                    {
                    }
                    this.Label4.Text = "<script language='javascript'>HideProcessBar('" + accNum.Replace("'", "\\'") + "');TalertOnServer('" + exCheckEn.Message.Replace("'", "\\'") + "',5);</script>";
                    return;
                }
                // The backup must match both the session's product version type and the installed
                // setup version number exactly; otherwise it is cleaned up and refused with the
                // Account1444 message.
                if (ctx.VersionType.ToString() != accountInfo.Version || accountInfo.VersionNum != AccountManager.GetSetupVersionNum())
                {
                    try
                    {
                        if (File.Exists(tempPath))
                        {
                            File.Delete(tempPath);
                        }
                        if (Directory.Exists(tempFile))
                        {
                            Directory.Delete(tempFile);
                        }
                    }
                    catch
                    {
                    }
                    this.Label4.Text = "<script language='javascript'>HideProcessBar('" + accNum.Replace("'", "\\'") + "');TalertOnServer('" + ResourceHelper.GetResourceValue("Account", "Account1444") + "',5);</script>";
                    return;
                }
                // Account users may only restore a backup of their own account: account number,
                // account type and data source must all equal the session's, otherwise the
                // Account1445 message is shown.
                if (!ctx.IsAdmin)
                {
                    try
                    {
                        if (accountInfo != null)
                        {
                            if (ctx.AccountID != accountInfo.AccountNum || ctx.AccountType != accountInfo.AccountType || ctx.DataSource != accountInfo.DsName)
                            {
                                try
                                {
                                    if (File.Exists(tempPath))
                                    {
                                        File.Delete(tempPath);
                                    }
                                    if (Directory.Exists(tempFile))
                                    {
                                        Directory.Delete(tempFile);
                                    }
                                }
                                catch
                                {
                                }
                                this.Label4.Text = "<script language='javascript'>HideProcessBar('" + accNum.Replace("'", "\\'") + "');TalertOnServer('" + ResourceHelper.GetResourceValue("Account", "Account1445") + "',5);</script>";
                                return;
                            }
                        }
                        else
                        {
                            try
                            {
                                File.Delete(tempPath);
                            }
                            catch
                            {
                            }
                            this.Label4.Text = "<script language='javascript'>HideProcessBar('" + accNum.Replace("'", "\\'") + "');TalertOnServer('" + ResourceHelper.GetResourceValue("Account", "Account1445") + "',5);</script>";
                            return;
                        }
                    }
                    catch
                    {
                        try
                        {
                            File.Delete(tempPath);
                        }
                        catch
                        {
                        }
                        this.Label4.Text = "<script language='javascript'>HideProcessBar('" + accNum.Replace("'", "\\'") + "');TalertOnServer('" + ResourceHelper.GetResourceValue("Account", "Account1445") + "',5);</script>";
                        return;
                    }
                }

                try
                {
                    AccountManager acMgr = new AccountManager();
                    // The existing data source name is looked up from the numeric form of the
                    // target, for example "7".
                    string dbName = acMgr.GetDsName(Convert.ToString(temNum));
                    StringBuilder tempName = new StringBuilder(tempFile.Substring(tempFile.LastIndexOf("\\") + 1));
                    // Only the last path segment is kept and ".zip" removed from it, so folder
                    // "D:\bak\a" gives "a".
                    string tempF = tempName.Replace(".zip", string.Empty).ToString();

                    // A new account is created only when an admin chose new and no account with
                    // the target number exists; in every other case the backup overwrites the data
                    // source found above.
                    if (RButtNew.Checked && ctx.IsAdmin && !CheckAccountNum(temNum.ToString()))
                    {
                        // A fresh account ID is set before any database work, so the rollback
                        // checks below always find a non-empty ID.
                        accountInfo.AccountId = ObjectID.NewObjectID();

                        // Called without a number, GetDsName supplies the data source name for the
                        // new account.
                        string newDsName = acMgr.GetDsName();
                        try
                        {

                            accountInfo.DsName = newDsName;
                            back.RestoreDatabaseForRestoration(newDsName, tempFile, tempF);

                            // A typed code replaces both the number and the name from the backup,
                            // even when the name box is empty.
                            if (TxtBoxCode.Text.Trim().Length > 0)
                            {
                                accountInfo.AccountNum = TxtBoxCode.Text.Trim();
                                accountInfo.AccountName = TxtBoxName.Text.Trim();
                            }
                            // temNum follows the final account number; a number outside the Int16
                            // range or not numeric leaves the earlier value.
                            try { temNum = Convert.ToInt16(accountInfo.AccountNum); }
                            catch { }
                            accountInfo.AccountPath = GetPath();
                            AccountServer.CreateAccount(accountInfo);
                        }
                        catch (PlatformException exRestore)
                        {
                            // Rollback: when both the account ID and the new data source name are
                            // set, the account record and its database are deleted before the
                            // error is shown; adding String.Empty turns a null into "".
                            if (accountInfo.AccountId + String.Empty != String.Empty && newDsName + string.Empty != string.Empty)
                            {
                                AccountServer.DeleteAccountInAccount(accountInfo.AccountId.ToString(), newDsName);
                                AccountServer.DeleteAccountDB(newDsName);
                            }
                            this.Label4.Text = "<script language='javascript'>HideProcessBar('" + accNum.Replace("'", "\\'") + "');TalertOnServer('" + ResourceHelper.GetResourceValue("Account", exRestore.ErrorCode) + "',5);</script>";
                            return;
                        }
                        catch (Exception exRestore)
                        {
                            if (accountInfo.AccountId + String.Empty != String.Empty && newDsName + string.Empty != string.Empty)
                            {
                                AccountServer.DeleteAccountInAccount(accountInfo.AccountId.ToString(), newDsName);
                                AccountServer.DeleteAccountDB(newDsName);
                            }
                            this.Label4.Text = "<script language='javascript'>HideProcessBar('" + accNum.Replace("'", "\\'") + "');TalertOnServer('" + exRestore.Message.Replace("'", "\\'") + "',5);</script>";
                            return;
                        }
                    }
                    else
                    {
                        // The overwrite path restores into the existing data source without
                        // deleting it first, then updates the account record found by number.
                        back.RestoreDatabaseWithoutDel(dbName, tempFile, tempF);
                        AccountServer.UpdateAccount(temNum.ToString(), accountInfo);
                    }

                    // Restores run by account users add an entry to the operation log under the
                    // page's menu code.
                    if (!ctx.IsAdmin)
                    {
                        oprtLog.AddLog(BringType.SingleTarget, "SYS", "SYS0104", ResourceHelper.GetResourceValue("Account", "Account1406"), Status.FAIL, "", "");
                    }

                    // The uploaded zip is deleted only after the database and account record are
                    // done.
                    File.Delete(tempPath);

                    string restoreResult = string.Empty;
                    ICSPService iCSPService = ServiceFactory.getService(typeof(ICSPService)) as ICSPService;
                    // The success message has a separate variant for accounts that have a
                    // collaboration organization.
                    if (iCSPService.CheckAccountHasOrg(accountInfo.DsName))
                    {
                        restoreResult = restorationSuccessCsp;
                    }
                    else
                    {
                        restoreResult = restorationSuccess;
                    }
                    if (!ctx.IsAdmin)
                    {
                        // For account users the alert's close handler calls
                        // RestoreChoose.UnRegisterPage, closes this window and sends the opener
                        // dialog's document to the login page, so the user has to sign in again.
                        this.Label4.Text = "<script language='javascript'>HideProcessBar('" + accNum.Replace("'", "\\'") + "');TalertOnServer('" + restoreResult + "',5);closeTalert=function(){RestoreChoose.UnRegisterPage();window.close();var obj = window.external.dialogArguments;obj.document.location.replace('../../Login.aspx');}</script>";
                    }
                    else
                    {
                        // For admins, OK just closes the dialog.
                        this.Label4.Text = "<script language='javascript'>HideProcessBar('" + accNum.Replace("'", "\\'") + "');TalertOnServer('" + restoreResult + "',5);clickok=function(){ this.close(); }</script>";
                    }
                }
                catch (PlatformException exRestore)
                {
                    // After a failed restore only the zip is removed; the account record is left
                    // as the failing call left it.
                    try
                    {
                        if (File.Exists(tempPath))
                        {
                            File.Delete(tempPath);
                        }
                    }
                    catch
                    {
                    }
                    this.Label4.Text = "<script language='javascript'>HideProcessBar('" + accNum.Replace("'", "\\'") + "');TalertOnServer('" + ResourceHelper.GetResourceValue("Account", exRestore.ErrorCode) + "',5);</script>";
                }
                catch (Exception exRestore)
                {
                    try
                    {
                        if (File.Exists(tempPath))
                        {
                            File.Delete(tempPath);
                        }
                    }
                    catch
                    {
                    }
                    this.Label4.Text = "<script language='javascript'>HideProcessBar('" + accNum.Replace("'", "\\'") + "');TalertOnServer('" + exRestore.Message.Replace("'", "\\'") + "',5);</script>";
                }
            }
        }
        catch (Exception ex)
        {
            // Same escaping as in Page_Load: line breaks and spaces removed, backslashes doubled.
            string strMessage = ex.Message;
            strMessage = strMessage.Replace("\r\n", "").Replace(" ", "");
            strMessage = strMessage.Replace("\\", "\\\\");
            this.Label4.Text = "<script language='javascript'>HideProcessBar();TalertOnServer('" + strMessage + "',5);</script>";
        }
    }

    /// <summary>
    /// Works out the target account number and name from the form, sends the request to the
    /// server-list or upload restore, and afterwards releases the page's mutex through
    /// ClearMutexAsClose.
    /// </summary>
    private void RestoreAccountChoose()
    {
        try
        {
            LANVAVIALogManager.Log("开始执行帐套恢复");
            string accNum = Convert.ToString(Request.Params["name"]);
            string sAccountName = "";
            // The "flag" query value is passed on; RestoreFromServer only restores when it equals
            // "Restore".
            string flag = Request.QueryString["flag"];
            UserInfo ctx = (UserInfo)Session["UserInfo"];
            if (ctx == null)
            {
                ExceptionHandlerFactory.GetExceptionHandler(new SessionException()).Handle(Page);
                return;
            }
            // Account users always restore into their own account, whatever the form says.
            if (!ctx.IsAdmin)
            {
                accNum = ctx.AccountID;
            }
            else
            {
                if (rdoCoverAccount.Checked)
                {
                    try
                    {
                        // The numeric form drops padding, so "007" gives "7"; the display text is
                        // then searched for "[7]", which is not in "[007] Sales", so the name
                        // stays the full text "[007] Sales".
                        accNum = Convert.ToInt32(this.ddlAccount.Value).ToString();
                        sAccountName = ddlAccount.Text;

                        if (sAccountName.Length > 0)
                        {
                            var indexId = sAccountName.IndexOf("[" + accNum + "]");
                            if (indexId > -1)
                            {
                                sAccountName = sAccountName.Substring(indexId, sAccountName.Length);
                            }
                        }
                    }
                    catch
                    {
                    }
                }
                // For a new account the code and name come from the text boxes and may be empty;
                // the restore paths then fall back to the values stored in the backup.
                if (!rdoCoverAccount.Checked)
                {
                    accNum = TxtBoxCode.Text.Trim();
                    sAccountName = TxtBoxName.Text.Trim();
                }
            }
            // The hidden form field "hiddenType" chooses the source: "Server" means the selected
            // grid row, anything else means the uploaded file.
            if (Convert.ToString(Request.Form["hiddenType"]) == "Server")
            {
                RestoreFromServer(accNum, ctx, flag);
            }
            else
            {
                RestoreFromClientUpFile(accNum, sAccountName, ctx, flag);
            }
            // Runs after either restore returns, whether it succeeded or not, unless an exception
            // reached the catch below.
            ClearMutexAsClose(this.MenuCode, this.RequestUrl);
        }
        catch (Exception ex)
        {
            string strMessage = ex.Message;
            strMessage = strMessage.Replace("\r\n", "").Replace(" ", "");
            strMessage = strMessage.Replace("\\", "\\\\");
            this.Label4.Text = "<script language='javascript'>HideProcessBar();TalertOnServer('" + strMessage + "',5);</script>";

        }
    }

    /// <summary>
    /// Restores from an uploaded zip; when the database server is on this machine the file is saved
    /// into the database data path and restored from there, otherwise it is saved under the site's
    /// Templates folder and streamed to the backup service.
    /// </summary>
    private void RestoreFromClientUpFile(string accountCode, string accountName, UserInfo ctx, string flag)
    {
        if (back == null)
        {
            back = (IBack)ServiceFactory.getService(typeof(IBack), new CallParas(hostAndPort));
        }
        LANVAVIALogManager.Log("本地文件恢复，开始上传附件");
        AccountManager accMgr = new AccountManager();
        int temNum = 0;
        try
        {
            // A code that is not numeric leaves temNum at 0, and the data source name below is
            // then looked up for "0".
            temNum = Convert.ToInt32(accountCode);
        }
        catch
        {
        }

        string dbName = accMgr.GetDsName(Convert.ToString(temNum));
        // The fuFile name is only logged; the restore reads RadUpload1.
        string fileName = fuFile.FileName.ToString();
        LANVAVIALogManager.Log("本地文件恢复，附件所在的位置是：" + fileName);
        // No file selected on RadUpload1 ends with the choose-file alert.
        if (RadUpload1.FileName.Length < 1)
        {
            this.Label4.Text = "<script language='javascript'>HideProcessBar('" + accountName.Replace("'", "\\'") + "');TalertOnServer('" + choiceRestorationFile + "',5)</script>";
            return;
        }
        fileName = RadUpload1.FileName;
        if (fileName != null)
        {
            // GetFileName keeps only the file part, for clients that send a full local path.
            fileName = Path.GetFileName(fileName);
        }
        if (fileName != null && fileName != "")
        {
            // The extension must be exactly ".zip"; any other extension, including ".ZIP", ends
            // with the unrecognized-file alert.
            if (Path.GetExtension(fileName) == ".zip")
            {
                string Name = RadUpload1.FileName;
                StringBuilder newName = new StringBuilder(fileName);
                string sName = newName.Replace(".zip", string.Empty).ToString();
                back.GetPathConfig();
                string path = GetPath();
                DateTime nowTime = DateTime.Now;
                // The temporary name uses the current time as file-time ticks in hex: upload
                // "Acc.zip" with ticks "1d5f3a" gives fname = path + "Acc1d5f3a.zip", sName
                // "Acc1d5f3a" and temName "Acc1d5f3a_1d5f3a.zip", so uploads at different times do
                // not overwrite each other.
                long ticks = nowTime.ToFileTime();
                string temppath = ticks.ToString("x") + ".zip";
                string fname = path + sName + temppath;
                sName += temppath.Substring(0, temppath.Length - 4);
                string temName = sName + "_" + temppath;//Name_**.ZIP
                DataTable dt1 = back.GetConfigTable();
                // The first config row decides whether the database server runs on this machine.
                bool IsLocal = Convert.ToBoolean(dt1.Rows[0]["IsLocal"]);
                if (IsLocal)
                {
                    LANVAVIALogManager.Log("本地文件恢复，数据库服务器未分离");
                    //数据库和网站在同一台机器
                    if (dt1.Rows.Count > 0)
                    {
                        if (IsLocal)
                        {
                            // The drive holding fname must keep 100 MiB (104857600 bytes) free on
                            // top of the upload, so a 50 MiB upload needs 150 MiB free.
                            ulong diskLeftSpace = GetDiskLeftSpace(Path.GetPathRoot(fname));
                            long fileLen = RadUpload1.FileContent.Length;
                            //允许最小文件系统剩余空间
                            if (diskLeftSpace < (ulong)(fileLen + 104857600L))
                            {
                                this.Label4.Text = "<script language='javascript'>HideProcessBar('" + accountName.Replace("'", "\\'") + "');TalertOnServer('" + ResourceHelper.GetResourceValue("Account", "Account1021") + "',5);</script>";
                                return;
                            }
                        }
                    }
                    LANVAVIALogManager.Log("本地文件恢复，数据库服务器未分离");

                    string directory = Server.MapPath("./");

                    try
                    {
                        LANVAVIALogManager.Log("本地文件恢复，保存临时文件：" + fname);
                        // A failed save most often means the process cannot write to the data
                        // path, so the alert names fname and asks for read/write rights on it.
                        RadUpload1.SaveAs(fname);
                    }
                    catch (Exception)
                    {
                        this.Label4.Text = "<script language='javascript'>HideProcessBar();TalertOnServer('文件上传失败，没有权限，请给" + fname + "授读写权限！',5);</script>";
                        return;
                    }

                    LANVAVIALogManager.Log("上传文件结束：" + fname + ".zip");
                    // The extraction folder is fname without ".zip".
                    string filenameUncompress = Regex.Replace(fname, ".zip", string.Empty);
                    string dbPath = path;
                    BackupFileAdditionalInfo backInfo = new BackupFileAdditionalInfo();
                    LANVAVIALogManager.Log("开始缓解检查");
                    // Whenever CheckEnvirement returns false the upload's details are parked in
                    // Session with IsRestoreAfterRefresh set, so the next postback resumes the
                    // restore through RestoreByRecoverTheSameNameAccount; the collision prompt's
                    // cancel clears them again through ClearSession.
                    if (!CheckEnvirement(ref backInfo, fname, filenameUncompress, ctx, accountName))
                    {
                        Session.Add("databaseName", backInfo.DsName);
                        Session.Add("tempFile", filenameUncompress);
                        Session.Add("backName", sName);
                        Session.Add("accountInfo", backInfo);
                        Session.Add("temNum", temNum);
                        Session.Add("tempPath", fname);
                        Session.Add("IsRestoreAfterRefresh", true);
                        return;
                    }

                    //旧帐套使用zip
                    if (accountName.Length == 0)
                    {
                        // With no name from the form, the account number and name come from the
                        // backup itself.
                        temNum = Convert.ToInt32(backInfo.AccountNum);
                        accountName = backInfo.AccountName;
                    }

                    try
                    {
                        // Same choice as elsewhere: new account only for an admin who picked new
                        // and whose number does not exist yet, otherwise overwrite.
                        if (RButtNew.Checked && ctx.IsAdmin && !CheckAccountNum(temNum.ToString()))
                        {
                            backInfo.AccountId = ObjectID.NewObjectID();
                            if (accountName.Length > 0)
                            {
                                backInfo.AccountName = accountName;
                            }

                            // A typed code replaces both the number and the name.
                            if (TxtBoxCode.Text.Trim().Length > 0)
                            {
                                backInfo.AccountNum = TxtBoxCode.Text.Trim();
                                backInfo.AccountName = TxtBoxName.Text.Trim();
                            }
                            try { temNum = Convert.ToInt16(backInfo.AccountNum); }
                            catch { }
                            backInfo.AccountPath = this.GetPath();
                            // A new data source name is made from the final account number, and
                            // accInfo is set to the new info so AfterRestore works on this
                            // account.
                            string newDBName = accMgr.GetNewDsName(backInfo.AccountNum);
                            backInfo.DsName = newDBName;
                            accInfo = backInfo;
                            LANVAVIALogManager.Log("恢复帐套：开始环境检查" + newDBName + ":" + filenameUncompress);
                            try
                            {
                                LANVAVIALogManager.Log("恢复帐套：开始恢复创建2" + newDBName + ":" + filenameUncompress);
                                // The zip is restored into the new data source from the unpacked
                                // folder, then the account record is created and its status set to
                                // the backup's version number.
                                back.RestoreDatabaseForWebCreate(newDBName, dbPath, filenameUncompress, sName);
                                AccountServer.CreateAccount(backInfo);

                                AccountServer.UpdateAccountStatus(backInfo.DsName, backInfo.VersionNum);
                                IAccountOptionService optionService = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
                                // The cached account options are cleared, so readers of the
                                // options do not keep the values from before the restore.
                                optionService.ClearAccountInfoCache(dbName);
                                LANVAVIALogManager.Log("恢复帐套：恢复帐套后清除选项缓存");
                            }
                            catch (PlatformException ex)
                            {
                                LANVAVIALogManager.Log("恢复帐套：" + ex.StackTrace);
                                // Rollback as in RestoreAccountFile: account record and database
                                // are both deleted when the ID and new data source name are set.
                                if (backInfo.AccountId + String.Empty != String.Empty && newDBName + string.Empty != string.Empty)
                                {
                                    AccountServer.DeleteAccountInAccount(backInfo.AccountId.ToString(), newDBName);
                                    AccountServer.DeleteAccountDB(newDBName);
                                }
                                this.Label4.Text = "<script language='javascript'>HideProcessBar('" + accountName.Replace("'", "\\'") + "');TalertOnServer('" + ResourceHelper.GetResourceValue("Account", ex.ErrorCode) + "',5);</script>";
                                return;
                            }
                            catch (Exception ex)
                            {
                                LANVAVIALogManager.Log("恢复帐套：" + ex.StackTrace);
                                if (backInfo.AccountId + String.Empty != String.Empty && newDBName + string.Empty != string.Empty)
                                {
                                    AccountServer.DeleteAccountInAccount(backInfo.AccountId.ToString(), newDBName);
                                    AccountServer.DeleteAccountDB(newDBName);
                                }
                                // This message has line breaks and spaces removed, backslashes
                                // doubled and single quotes escaped before it goes into the script
                                // string.
                                this.Label4.Text = "<script language='javascript'>HideProcessBar('" + accountName.Replace("'", "\\'") + "');TalertOnServer('" + ex.Message.Replace("\r\n", "").Replace(" ", "").Replace("\\", "\\\\").Replace("'", "\\'") + "',5);</script>";
                                return;
                            }
                        }
                        else
                        {
                            // Overwrite path: the backup is restored into the existing data source
                            // found from the account number, and that record is updated.
                            LANVAVIALogManager.Log("恢复帐套：开始恢复创建3" + dbName + ":" + filenameUncompress);
                            backInfo.DsName = dbName;
                            accInfo = backInfo;
                            back.RestoreDatabaseForWebCreate(dbName, dbPath, filenameUncompress, sName);
                            AccountServer.UpdateAccount(temNum.ToString(), backInfo);
                            IAccountOptionService optionService = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
                            optionService.ClearAccountInfoCache(dbName);
                            LANVAVIALogManager.Log("恢复帐套：恢复帐套后清除选项缓存");
                        }

                        if (!ctx.IsAdmin)
                        {
                            oprtLog.AddLog(BringType.SingleTarget, "SYS", "SYS0104", ResourceHelper.GetResourceValue("Account", "Account1406"), Status.FAIL, "", "");
                        }
                        // The saved upload is deleted only after a successful restore.
                        File.Delete(fname);

                        string restoreResult = string.Empty;
                        ICSPService iCSPService = ServiceFactory.getService(typeof(ICSPService)) as ICSPService;
                        if (iCSPService.CheckAccountHasOrg(backInfo.DsName))
                        {
                            restoreResult = restorationSuccessCsp;
                        }
                        else
                        {
                            restoreResult = restorationSuccess;
                        }
                        if (!ctx.IsAdmin)
                        {
                            this.Label4.Text = "<script language='javascript'>HideProcessBar('" + accountName.Replace("'", "\\'") + "');TalertOnServer('" + restoreResult + "',5);closeTalert=function(){RestoreChoose.UnRegisterPage();window.close();var obj = window.external.dialogArguments;obj.document.location.replace('../../Login.aspx');}</script>";
                        }
                        else
                        {
                            this.Label4.Text = "<script language='javascript'>HideProcessBar('" + accountName.Replace("'", "\\'") + "');TalertOnServer('" + restoreResult + "',5);clickok=function(){ this.close(); }</script>";
                        }
                    }
                    catch (PlatformException exRestore)
                    {
                        LANVAVIALogManager.Log("恢复帐套：" + exRestore.StackTrace);
                        try
                        {
                            if (File.Exists(fname))
                            {
                                File.Delete(fname);
                            }
                        }
                        catch (Exception ioE)
                        {
                            LANVAVIALogManager.Log("恢复帐套：" + ioE.StackTrace);
                        }
                        this.Label4.Text = "<script language='javascript'>HideProcessBar('" + accountName.Replace("'", "\\'") + "');TalertOnServer('" + ResourceHelper.GetResourceValue("Account", exRestore.ErrorCode) + "',5);</script>";
                    }
                    catch (Exception exRestore)
                    {
                        LANVAVIALogManager.Log("恢复帐套：" + exRestore.StackTrace);
                        try
                        {
                            if (File.Exists(fname))
                            {
                                File.Delete(fname);
                            }
                        }
                        catch
                        {
                        }
                        this.Label4.Text = "<script language='javascript'>HideProcessBar('" + accountName.Replace("'", "\\'") + "');TalertOnServer('" + exRestore.Message.Replace("'", "\\'") + "',5);</script>";
                    }
                }
                else
                {
                    // Database server on another machine: the file is saved under the site's
                    // Templates folder and handed to the backup service as a stream.
                    LANVAVIALogManager.Log("恢复帐套：数据库服务器分离状态");
                    //分离状态的话
                    string restoreResult = string.Empty;
                    // Typed code and name take precedence over the values passed in.
                    string restoreCode = accountCode;
                    if (TxtBoxCode.Text.Trim().Length > 0)
                    {
                        restoreCode = TxtBoxCode.Text.Trim();
                    }

                    string restoreName = accountName;
                    if (TxtBoxName.Text.Trim().Length > 0)
                    {
                        restoreName = TxtBoxName.Text.Trim();
                    }
                    try
                    {
                        // fname is replaced with a path under the site's Templates folder, named
                        // with temName.
                        fname = Page.Request.MapPath("~") + "\\Templates\\" + temName;

                        try
                        {
                            RadUpload1.SaveAs(fname);
                        }
                        catch (Exception exUploadSave)
                        {
                            LANVAVIALogManager.Log("恢复帐套：" + exUploadSave.StackTrace);
                            this.Label4.Text = "<script language='javascript'>HideProcessBar('" + accountName.Replace("'", "\\'") + "');TalertOnServer('" + exUploadSave.Message.Replace("'", "\\'") + "',5);</script>";
                            return;
                        }

                        string filenameUncompress = Regex.Replace(fname, ".zip", string.Empty);
                        BackupFileAdditionalInfo backInfo = new BackupFileAdditionalInfo();
                        // A false result has already written its alert; unlike the local path,
                        // nothing is parked in Session here.
                        if (!CheckEnvirement(ref backInfo, fname, filenameUncompress, ctx, accountName))
                            return;

                        // With no name given, both code and name come from the backup.
                        if (restoreName.Length == 0)
                        {
                            restoreCode = backInfo.AccountNum;
                            restoreName = backInfo.AccountName;
                        }
                        // The data source name is always a new one made from the restore code, and
                        // RButtNew.Checked is passed to the service along with the code and name.
                        string newDBName = accMgr.GetNewDsName(restoreCode);
                        backInfo.DsName = newDBName;
                        accInfo = backInfo;
                        FileStream fileStream = new FileStream(fname, FileMode.Open, FileAccess.Read, FileShare.Read);

                        LANVAVIALogManager.Log("开始恢复帐套：back.RestoreDatabaseForCreate");
                        back.RestoreDatabaseForCreate(newDBName, fileStream, temName, restoreCode, restoreName, RButtNew.Checked);
                        // The stream is flushed and closed before File.Delete, since the open
                        // handle shares only reading and would make the delete fail.
                        fileStream.Flush();
                        fileStream.Close();
                        File.Delete(fname);

                        ICSPService iCSPService = ServiceFactory.getService(typeof(ICSPService)) as ICSPService;
                        if (iCSPService.CheckAccountHasOrg(backInfo.DsName))
                        {
                            restoreResult = restorationSuccessCsp;
                        }
                        else
                        {
                            restoreResult = restorationSuccess;
                        }
                    }
                    catch (Exception ex)
                    {
                        LANVAVIALogManager.Log("开始恢复帐套：" + ex.StackTrace);
                        this.Label4.Text = "<script language='javascript'>HideProcessBar('" + accountName.Replace("'", "\\'") + "');TalertOnServer('" + ex.Message.Replace("'", "\\'") + "',5);</script>";
                        return;
                    }

                    if (!ctx.IsAdmin)
                    {
                        this.Label4.Text = "<script language='javascript'>HideProcessBar('" + accountName.Replace("'", "\\'") + "');TalertOnServer('" + restoreResult + "',5);closeTalert=function(){RestoreChoose.UnRegisterPage();window.close();var obj = window.external.dialogArguments;obj.document.location.replace('../../Login.aspx');}</script>";
                    }
                    else
                    {
                        this.Label4.Text = "<script language='javascript'>HideProcessBar('" + accountName.Replace("'", "\\'") + "');TalertOnServer('" + restoreResult + "',5);clickok=function(){ this.close(); }</script>";
                    }
                }
            }
            else
            {
                // The uploaded file is not a ".zip".
                this.Label4.Text = "<script language='javascript'>HideProcessBar('" + accountName.Replace("'", "\\'") + "');TalertOnServer('" + noIdentifyFailed + "',5);</script>";
            }
        }
        else
        {
            // The uploaded file name is empty after removing its path.
            this.Label4.Text = "<script language='javascript'>HideProcessBar('" + accountName.Replace("'", "\\'") + "');TalertOnServer('" + noIdentifyFailed + "',5);</script>";
        }
    }
    /// <summary>
    /// Resumes a local upload that CheckEnvirement stopped, using the values parked in Session; the
    /// data source name is looked up again from the backup's account number, the backup is restored
    /// without deleting the existing database, the account record is updated and the temporary zip
    /// deleted. Any failure, including a missing session key, clears the parked values and returns
    /// false.
    /// </summary>
    private bool RestoreByRecoverTheSameNameAccount()
    {
        try
        {
            if (back == null)
            {
                back = (IBack)ServiceFactory.getService(typeof(IBack), new CallParas(hostAndPort));
            }
            // ToString on a missing session key throws, which lands in the catch below.
            string databaseName = Session["databaseName"].ToString();
            string filenameUncompress = Session["tempFile"].ToString();
            string temName = Session["backName"].ToString();
            BackupFileAdditionalInfo backInfo = Session["accountInfo"] as BackupFileAdditionalInfo;
            string temNum = Session["temNum"].ToString();
            string tempPath = Session["tempPath"].ToString();
            AccountManager acMgr = new AccountManager();
            // The parked database name is replaced by the one found for the backup's own account
            // number.
            databaseName = acMgr.GetDsName(backInfo.AccountNum);
            LANVAVIALogManager.Log("恢复帐套：开始恢复创建1" + databaseName + ":" + filenameUncompress);
            // temName here holds the parked backName, the base name chosen in
            // RestoreFromClientUpFile.
            back.RestoreDatabaseWithoutDel(databaseName, filenameUncompress, temName);
            AccountServer.UpdateAccount(backInfo.AccountNum, backInfo);
            File.Delete(tempPath);
            UserInfo ctx = (UserInfo)Session["UserInfo"];

            //账套清缓存
            IAccountOptionService optionService = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            optionService.ClearAccountInfoCache(databaseName);
            LANVAVIALogManager.Log("恢复帐套：恢复帐套后清除选项缓存");

            string restoreResult = string.Empty;
            ICSPService iCSPService = ServiceFactory.getService(typeof(ICSPService)) as ICSPService;
            if (iCSPService.CheckAccountHasOrg(backInfo.DsName))
            {
                restoreResult = restorationSuccessCsp;
            }
            else
            {
                restoreResult = restorationSuccess;
            }
            if (!ctx.IsAdmin)
            {
                this.Label4.Text = "<script language='javascript'>HideProcessBar('" + backInfo.AccountName + "');TalertOnServer('" + restoreResult + "',5);closeTalert=function(){RestoreChoose.UnRegisterPage();window.close();var obj = window.external.dialogArguments;obj.document.location.replace('../../Login.aspx');}</script>";
            }
            else
            {
                this.Label4.Text = "<script language='javascript'>HideProcessBar('" + backInfo.AccountName + "');TalertOnServer('" + restoreResult + "',5);clickok=function(){ this.close(); }</script>";
            }
        }
        catch (Exception ex)
        {
            // Clearing the parked values means the failed upload is not tried again on the next
            // postback.
            ClearSession();
            this.Label4.Text = "<script language='javascript'>HideProcessBar();TalertOnServer('" + ex.Message.Replace("'", "\\'") + "',5);</script>";
            return false;
        }
        return true;
    }

    /// <summary>
    /// Checks an uploaded backup before a local restore and returns false with an alert already
    /// written when it must not go on; backInfo is returned through ref and also copied into
    /// accInfo.
    /// </summary>
    private bool CheckEnvirement(ref BackupFileAdditionalInfo accountInfo, string tempPath, string tempFile, UserInfo ctx, string accountName)
    {
        try
        {
            // Reads the info from the local zip, unpacking into tempFile with a trailing
            // backslash; a null result becomes an exception with the Account1443 message.
            accountInfo = accountUpdate.GetLocalBackupFileAdditionalInfo(tempPath, tempFile + "\\");
            if (accountInfo == null)
            {
                throw new Exception(ResourceHelper.GetResourceValue("Account", "Account1443"));
            }
            accInfo = accountInfo;
            // Only admins creating a new account without a typed code are checked for an existing
            // account with the backup's number.
            if (RButtNew.Checked && ctx.IsAdmin && String.IsNullOrEmpty(TxtBoxCode.Text))
            {
                //加入账套解析的时候检查账套是否已经存在第一种思路：备份文件解析的时候顺手帮用户把账套名称和编码解析出来之后检查账套，这样可以更快的再次区分是否存在同名账套编号的账套
                if (AccountServer.CheckIfExistAccount(accountInfo.AccountNum))
                {
                    HiddenFileName.Value = tempPath;
                    // OK shows the ProcessBar element and calls the client RestoreAccount with the
                    // backup's number and name; cancel calls the Ajax ClearSession to drop the
                    // values the caller parks in Session.
                    this.Label4.Text = "<script language='javascript'>HideProcessBar('" + accountInfo.AccountNum + "');TalertOnServer('" + ResourceHelper.GetResourceValue("Account", "Account1458") + "',1);clickok=function(){"
                        + "    var div = document.getElementById('ProcessBar');"
                        + "div.style.display = '';"
                        + "div.style.visibility = 'visible';"
                        + "RestoreAccount('" + accountInfo.AccountNum + "','" + accountInfo.AccountName + "')"
                        + "};clickcancel=function(){"
                        + " RestoreChoose.ClearSession(); return false;"
                        + "};"
                        + "</script>";
                    return false;
                }
            }
        }
        catch (PlatformException exCheckEn)
        {
            // A failed read removes the zip and the extraction folder, swallowing deletion errors
            // so the alert is still shown.
            try
            {
                if (File.Exists(tempPath))
                {
                    File.Delete(tempPath);
                }
                if (Directory.Exists(tempFile))
                {
                    Directory.Delete(tempFile);
                }
            }
            catch
            {
            }
            this.Label4.Text = "<script language='javascript'>HideProcessBar('" + accountName.Replace("'", "\\'") + "');TalertOnServer('" + ResourceHelper.GetResourceValue("Account", exCheckEn.ErrorCode) + "',5);</script>";
            return false;
        }
        catch (Exception exCheckEn)
        {
            try
            {
                if (File.Exists(tempPath))
                {
                    File.Delete(tempPath);
                }
                if (Directory.Exists(tempFile))
                {
                    Directory.Delete(tempFile);
                }
            }
            catch
            {
            }
            this.Label4.Text = "<script language='javascript'>HideProcessBar('" + accountName.Replace("'", "\\'") + "');TalertOnServer('" + exCheckEn.Message.Replace("\r\n", "").Replace(" ", "").Replace("\\", "\\\\").Replace("'", "\\'") + "',5);</script>";
            return false;
        }
        // Versions are compared as numbers part by part ("12.10" is newer than "12.9"); text that is no version is compared as text.
        Version accountVersion, patchVersion;
        int versionOrder = Version.TryParse(accountInfo.VersionNum, out accountVersion) && Version.TryParse(AccountManager.GetPatchVersionNum(), out patchVersion)
            ? accountVersion.CompareTo(patchVersion) : string.Compare(accountInfo.VersionNum, AccountManager.GetPatchVersionNum());
        // The product version type must match exactly, and a backup whose version is newer than
        // the installed patch version is refused; an equal or older version passes, so "12.3"
        // passes against "12.10" while "13.0" does not.
        if (ctx.VersionType.ToString() != accountInfo.Version || versionOrder > 0)
        {
            try
            {
                if (File.Exists(tempPath))
                {
                    File.Delete(tempPath);
                }
                if (Directory.Exists(tempFile))
                {
                    Directory.Delete(tempFile);
                }
            }
            catch
            {
            }
            this.Label4.Text = "<script language='javascript'>HideProcessBar('" + accountName.Replace("'", "\\'") + "');TalertOnServer('" + ResourceHelper.GetResourceValue("Account", "Account1444") + "',5);</script>";
            return false;
        }
        // Account users may only restore their own account: number, type and data source must all
        // match the session's.
        if (!ctx.IsAdmin)
        {
            try
            {
                if (accountInfo != null)
                {
                    if (ctx.AccountID != accountInfo.AccountNum || ctx.AccountType != accountInfo.AccountType || ctx.DataSource != accountInfo.DsName)
                    {
                        try
                        {
                            if (File.Exists(tempPath))
                            {
                                File.Delete(tempPath);
                            }
                            if (Directory.Exists(tempFile))
                            {
                                Directory.Delete(tempFile);
                            }
                        }
                        catch
                        {
                        }
                        this.Label4.Text = "<script language='javascript'>HideProcessBar('" + accountName.Replace("'", "\\'") + "');TalertOnServer('" + ResourceHelper.GetResourceValue("Account", "Account1445") + "',5);</script>";
                        return false;
                    }
                }
                else
                {
                    try
                    {
                        File.Delete(tempPath);
                    }
                    catch
                    {
                    }
                    this.Label4.Text = "<script language='javascript'>HideProcessBar('" + accountName.Replace("'", "\\'") + "');TalertOnServer('" + ResourceHelper.GetResourceValue("Account", "Account1445") + "',5);</script>";
                    return false;
                }
            }
            catch
            {
                try
                {
                    File.Delete(tempPath);
                }
                catch
                {
                }
                this.Label4.Text = "<script language='javascript'>HideProcessBar('" + accountName.Replace("'", "\\'") + "');TalertOnServer('" + ResourceHelper.GetResourceValue("Account", "Account1445") + "',5);</script>";
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Ajax method that removes every value parked for a resumed restore; keys that are not present
    /// are skipped.
    /// </summary>
    [AjaxPro.AjaxMethod]
    public void ClearSession()
    {
        if (Session["databaseName"] != null)
            Session.Remove("databaseName");
        if (Session["tempFile"] != null)
            Session.Remove("tempFile");
        if (Session["backName"] != null)
            Session.Remove("backName");
        if (Session["accountInfo"] != null)
            Session.Remove("accountInfo");
        if (Session["temNum"] != null)
            Session.Remove("temNum");
        if (Session["tempPath"] != null)
            Session.Remove("tempPath");
        if (Session["IsRestoreAfterRefresh"] != null)
            Session.Remove("IsRestoreAfterRefresh");
    }

    /// <summary>
    /// Ajax entry for restoring a server backup: the account number's numeric form (0 when not
    /// numeric) gives the data source name, and restore_Click does the work; any exception turns
    /// into false.
    /// </summary>
    [AjaxPro.AjaxMethod]
    public bool RestoreFromRemote(string newAcc_Num, string oldAccountName, string fileName, string backPath)
    {
        AccountManager accMgr = new AccountManager();
        int temNum = 0;
        try
        {
            temNum = Convert.ToInt32(newAcc_Num);
        }
        catch
        {
        }

        string dbName = accMgr.GetDsName(Convert.ToString(temNum));
        try
        {
            return restore_Click(dbName, newAcc_Num, oldAccountName, fileName, backPath);
        }
        catch (Exception ex)
        {
            return false;
        }

    }

    /// <summary>
    /// Restores the first selected backup in RestorePlanGrid; the accountName parameter carries the
    /// target account number chosen in RestoreAccountChoose.
    /// </summary>
    private void RestoreFromServer(string accountName, UserInfo ctx, string flag)
    {
        // No selected row ends with the choose-file alert.
        if (this.RestorePlanGrid.SelectedRows.Length == 0)
        {
            this.Label4.Text = "<script language='javascript'>TalertOnServer('" + choiceRestorationFile + "',3);</script>";
            return;
        }
        // Nothing is restored unless the "flag" query value is "Restore".
        if (flag == "Restore")
        {
            // The row supplies the backup's base name, account name and folder, which
            // restore_Click combines into the zip path.
            DataRow grow = this.RestorePlanGrid.SelectedRows[0];
            string backName = grow["BackName"].ToString();
            string sAccountName = grow["cAcc_Name"].ToString();
            string backPath = grow["BackPath"].ToString();
            string remark = grow["Remark"].ToString();
            AccountManager accMgr = new AccountManager();
            int temNum = 0;
            try
            {
                temNum = Convert.ToInt32(accountName);
            }
            catch
            {
            }

            string dbName = accMgr.GetDsName(Convert.ToString(temNum));
            try
            {
                bool restore = restore_Click(dbName, accountName, sAccountName, backName, backPath);
                string restoreResult = string.Empty;
                string restoreAccountCodeName = string.Empty;
                // The collaboration check uses the data source name from before the restore,
                // looked up again when it was empty.
                if (String.IsNullOrEmpty(dbName))
                {
                    restoreAccountCodeName = accMgr.GetDsName(Convert.ToString(temNum));
                }
                else
                {
                    restoreAccountCodeName = dbName;
                }
                ICSPService iCSPService = ServiceFactory.getService(typeof(ICSPService)) as ICSPService;
                if (iCSPService.CheckAccountHasOrg(restoreAccountCodeName))
                {
                    restoreResult = restorationSuccessCsp;
                }
                else
                {
                    restoreResult = restorationSuccess;
                }
                // A false result from restore_Click, which comes from the new-account path's own
                // failure handling, is shown with the file-missing message.
                if (restore)
                {
                    if (!ctx.IsAdmin)
                    {
                        this.Label4.Text = "<script language='javascript'>HideProcessBar('" + accountName.Replace("'", "\\'") + "');TalertOnServer('" + restoreResult + "',5);closeTalert=function(){RestoreChoose.UnRegisterPage();window.close();var obj = window.external.dialogArguments;obj.document.location.replace('../../Login.aspx');}</script>";
                    }
                    else
                    {
                        this.Label4.Text = "<script language='javascript'>HideProcessBar('" + accountName.Replace("'", "\\'") + "');TalertOnServer('" + restoreResult + "',5);clickok=function(){ this.close(); }</script>";
                    }
                }
                else
                {
                    this.Label4.Text = "<script language='javascript'>HideProcessBar('" + accountName.Replace("'", "\\'") + "');TalertOnServer('" + fileNoExistFailed + "',5);</script>";
                }
            }
            catch (PlatformException ex)
            {
                this.Label4.Text = "<script language='javascript'>HideProcessBar('" + accountName.Replace("'", "\\'") + "');TalertOnServer('" + ResourceHelper.GetResourceValue("Account", ex.ErrorCode) + "',5);</script>";
            }
            catch (Exception ex)
            {
                this.Label4.Text = "<script language='javascript'>HideProcessBar('" + accountName.Replace("'", "\\'") + "');TalertOnServer('" + ex.Message.Replace("\r\n", "").Replace(" ", "").Replace("\\", "\\\\") + "',3);</script>";
            }
        }
    }
    //卸载当前节点下的所有相同模块的互斥记录
    [AjaxPro.AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
    public bool UnRegisterPage()
    {
        // hasError holds success: it stays true when logout finishes and becomes false when any
        // step throws. The steps remove this session's online record, clear the user's mutex
        // applications, drop the skin, unregister the login, sign out of forms authentication and
        // clear the session.
        bool hasError = true;
        try
        {
            IMutex _mutex = ServiceFactory.getService(typeof(IMutex)) as IMutex;

            string sessionId = Session.SessionID;
            UserOnlineStatusHelp.DeleteUserOnlineInfBySessionId(sessionId);

            _mutex.ClearApplyAsUser();
            Session["Skin"] = null;
            ILogin login = ServiceFactory.getService(typeof(ILogin)) as ILogin;
            login.UnRegister();
            System.Web.Security.FormsAuthentication.SignOut();
            Session.Clear();
        }
        catch (Exception ex)
        {
            hasError = false;
            ExceptionHandlerFactory.GetExceptionHandler(ex).Handle(Page);
        }
        return hasError;
    }

    /// <summary>
    /// Fills RestorePlanGrid: account users see only the backups of their own account's data
    /// source, admins see the full list from the backup service.
    /// </summary>
    private void BindGridData()
    {
        if (back == null)
        {
            back = (IBack)ServiceFactory.getService(typeof(IBack), new CallParas(hostAndPort));
        }
        UserInfo ctx = (UserInfo)Session["UserInfo"];
        if (ctx == null)
        {
            ExceptionHandlerFactory.GetExceptionHandler(new SessionException()).Handle(Page);
            return;
        }
        // The "name" parameter is replaced for account users by their own account ID, which must
        // convert to an integer.
        string accountName = Convert.ToString(Request.Params["name"]);
        if (!ctx.IsAdmin)
        {
            accountName = ctx.AccountID;
        }

        UFTable dt;
        if (!ctx.IsAdmin)
        {
            AccountManager accountManager = new AccountManager();
            int AccountID = Convert.ToInt32(accountName);
            string accountNum = accountManager.GetDsName(Convert.ToString(AccountID));
            dt = back.GetBackupFileAsDBName(accountNum);

        }
        else
        {
            dt = back.GetBackupFile("abc");
        }

        // rowidNum numbers the rows from 1 in table order.
        dt.DataTable.Columns.Add("rowidNum");
        int i = 1;
        foreach (DataRow row in dt.DataTable.Rows)
        {
            row["rowidNum"] = i;
            i++;
        }
        this.RestorePlanGrid.DataSource = BeforeDataBind(dt.DataTable);
    }

    /// <summary>
    /// Adds the "ImageButton" column and fills it with delete-image markup for each row, and
    /// rewrites backDate with dashes instead of slashes.
    /// </summary>
    private DataTable BeforeDataBind(DataTable uf)
    {
        DataColumn dcType = new DataColumn();
        dcType.ColumnName = "ImageButton";
        uf.Columns.Add(dcType);
        if (uf != null && uf.Rows.Count > 0)
        {
            foreach (DataRow dr in uf.Rows)
            {
                // The onclick passes the grid client ID, the backup folder with backslashes
                // doubled, and the account and backup names with single quotes escaped, so each
                // value survives inside a quoted script argument.
                dr["backDate"] = dr["backDate"].ToString().Replace('/', '-');
                //增加删除图片
                dr["ImageButton"] = "<img border='0' src='jpg/Delete.gif' onclick=\"DeleteRow(" +
                    this.RestorePlanGrid.ClientID + ",'" + dr["BackPath"].ToString().Replace("\\", "\\\\") + "','" + dr["cAcc_Name"].ToString().Replace("'", "\\'")
                    + "','" + dr["BackName"].ToString().Replace("'", "\\'") + "')\" alt='" + ResourceHelper.GetResourceValue("Common", "CommonDelete") + "' style='cursor:hand'/>";
            }
        }
        return uf;
    }

    /// <summary>
    /// Restores a server-side backup given by folder and base name; returns false only when
    /// creating a new account fails and is rolled back, and rethrows every other failure after
    /// logging it.
    /// </summary>
    public bool restore_Click(string accountDBName, string accountNum, string accountName, string fileName, string backPath)
    {
        string tempFile = accountDBName;
        // Folder "D:\Backup" and name "A01" give "D:\Backup\A01", zip "D:\Backup\A01.zip" and
        // extraction folder "D:\Backup\A01\"; a folder already ending in a backslash gets no
        // second one.
        string tempPath = (backPath.EndsWith("\\") ? backPath : backPath + "\\") + fileName;
        string backName = fileName;
        string tempPathSave = tempPath + ".zip";
        BackupFileAdditionalInfo accountInfo = null;
        if (back == null)
        {
            back = (IBack)ServiceFactory.getService(typeof(IBack), new CallParas(hostAndPort));
        }
        try
        {
            UserInfo ctx = (UserInfo)Session["UserInfo"];
            if (ctx == null)
            {
                ExceptionHandlerFactory.GetExceptionHandler(new SessionException()).Handle(Page);
                return false;
            }
            accountInfo = accountUpdate.GetBackupFileAdditionalInfo(tempPathSave, tempPath + "\\");
            if (accountInfo == null)
            {
                throw new Exception(ResourceHelper.GetResourceValue("Account", "Account1443"));
            }
            // An empty account number is replaced by the number stored in the backup.
            if (accountNum + string.Empty == string.Empty)
            {
                accountNum = accountInfo.AccountNum;
            }
            AccountManager accMgr = new AccountManager();
            string dsName;
            // New account only for an admin who chose new and whose number does not exist; the new
            // path gets a fresh ID and data source name made from the final number.
            if (RButtNew.Checked && ctx.IsAdmin && !CheckAccountNum(accountNum))
            {
                accountInfo.AccountId = ObjectID.NewObjectID();

                if (TxtBoxCode.Text.Trim().Length > 0)
                {
                    accountInfo.AccountNum = TxtBoxCode.Text.Trim();
                    accountInfo.AccountName = TxtBoxName.Text.Trim();
                }

                dsName = accMgr.GetNewDsName(accountInfo.AccountNum);
                accountInfo.DsName = dsName;
                accInfo = accountInfo;

                accountNum = accountInfo.AccountNum;

                accountInfo.AccountPath = this.GetPath();

                try
                {
                    back.RestoreDatabaseForWebCreate(dsName, accountInfo.AccountPath, tempPath, backName);
                    AccountServer.CreateAccount(accountInfo);
                    AccountServer.UpdateAccountStatus(accountInfo.DsName, accountInfo.VersionNum);
                }
                catch (Exception ex)
                {
                    LANVAVIALogManager.Log("RestoreDataBase:" + ex.Message.ToString());
                    // Rollback deletes the account record and database when the ID and data source
                    // name are both set, then reports failure by returning false.
                    if (accountInfo.AccountId + String.Empty != String.Empty && dsName + string.Empty != string.Empty)
                    {
                        AccountServer.DeleteAccountInAccount(accountInfo.AccountId.ToString(), dsName);
                        AccountServer.DeleteAccountDB(dsName);
                    }

                    return false;
                }
            }
            else
            {
                // Without a known data source name, the overwrite path makes a new one from the
                // backup's account number.
                if (String.IsNullOrEmpty(accountDBName))
                {
                    dsName = accMgr.GetNewDsName(accountInfo.AccountNum);
                    accountDBName = dsName;
                }
                accountInfo.DsName = accountDBName;
                accInfo = accountInfo;
                // The overwrite path restores and then updates the account record by number and
                // sets its status to the backup's version number.
                back.RestoreDatabaseForWebCreate(accountDBName, this.GetPath(), tempPath, tempPathSave);
                AccountServer.UpdateAccount(accountNum, accountInfo);
                AccountServer.UpdateAccountStatus(accountInfo.DsName, accountInfo.VersionNum);
            }

            if (!ctx.IsAdmin)
            {
                oprtLog.AddLog(BringType.SingleTarget, "SYS", "SYS0104", ResourceHelper.GetResourceValue("Account", "Account1406"), Status.FAIL, "", "");
            }


            return true;
        }
        catch (Exception ex)
        {
            LANVAVIALogManager.Log("RestoreDataBase:" + ex.Message.ToString());
            // Rethrown so the caller can choose the alert text from the exception type.
            throw ex;
        }
    }

    /// <summary>
    /// Ajax method that asks the backup service to delete a backup; any exception becomes false.
    /// </summary>
    [AjaxPro.AjaxMethod]
    public bool DeleteBackUp(string backPath, string accountName, string backName)
    {
        if (back == null)
        {
            back = (IBack)ServiceFactory.getService(typeof(IBack), new CallParas(hostAndPort));
        }
        try
        {
            back.DeleteBackup(backPath, accountName, backName);
            return true;
        }
        catch (Exception ex)
        {
            return false;
        }
    }



    /// <summary>
    /// Pads 0 to 99 to three digits, so 5 gives "005" and 42 gives "042"; 100 and above and
    /// negative numbers are returned unchanged.
    /// </summary>
    private string AddZero(int Num)
    {
        string numString = Num.ToString();
        if (Num >= 0 && Num <= 9)
        {
            numString = "00" + Num.ToString();
        }
        else if (Num >= 10 && Num <= 99)
        {
            numString = "0" + Num.ToString();
        }
        return numString;
    }
    /// <summary>
    /// Redirecting to the same URL makes a fresh GET, so the first-request branch of Page_Load runs
    /// again: the grid is rebound and the initial radio script re-emitted.
    /// </summary>
    protected void btnAdd_Click(object sender, EventArgs e)
    {
        Response.Redirect(Request.Url.ToString());
    }
    /// <summary>
    /// Ajax check that returns true only when the file exists and the session has a user; an
    /// existing file without a session user goes to the session exception handler and returns
    /// false.
    /// </summary>
    [AjaxMethod]
    public bool CheckFile(string fileName)
    {
        if (File.Exists(fileName))
        {
            UserInfo ctx = (UserInfo)Session["UserInfo"];
            if (ctx != null)
            {
                return true;
            }
            ExceptionHandlerFactory.GetExceptionHandler(new SessionException()).Handle(Page);
            return false;
        }
        return false;
    }

    /// <summary>
    /// Ajax lookup that reads a server backup's info and returns its account number when an account
    /// with that number already exists, or null when not; unreadable info throws with the
    /// Account1443 message.
    /// </summary>
    [AjaxMethod]
    public string CheckAccount(string backPath, string fileName)
    {
        string tempPath = (backPath.EndsWith("\\") ? backPath : backPath + "\\") + fileName;
        string tempPathSave = tempPath + ".zip";
        BackupFileAdditionalInfo accountInfo = accountUpdate.GetBackupFileAdditionalInfo(tempPathSave, tempPath + "\\");
        if (accountInfo == null)
        {
            throw new Exception(ResourceHelper.GetResourceValue("Account", "Account1443"));
        }
        if (AccountServer.CheckIfExistAccount(accountInfo.AccountNum))
        {
            return accountInfo.AccountNum;
        }
        return null;
    }



    /// <summary>
    /// The restore paths use this to choose between creating a new account and overwriting an
    /// existing one.
    /// </summary>
    [AjaxMethod]
    public bool CheckAccountNum(string accountNum)
    {
        return AccountServer.CheckIfExistAccount(accountNum);
    }

    /// <summary>
    /// Registers the dialog base type for Ajax; for account users it also writes a script straight
    /// into the response so that leaving the window calls ClearMutexAsClose with this page's menu
    /// code and URL.
    /// </summary>
    protected override void OnLoadComplete(EventArgs e)
    {
        AjaxPro.Utility.RegisterTypeForAjax(typeof(Ufida.T.EAP.DialogPageBase));
        UserInfo ctx = Session["UserInfo"] as UserInfo;
        if (null != ctx && !ctx.IsAdmin)
        {
            StringBuilder script = new StringBuilder();
            script.Append("<script>");
            script.Append("window.onbeforeunload = function() {");
            script.Append("RestoreChoose.ClearMutexAsClose(");
            script.Append("'" + this.MenuCode + "'");
            script.Append(",");
            script.Append("'" + this.RequestUrl + "'");
            script.Append(");");
            script.Append("}");
            script.Append("</script>");
            Page.Response.Write(script.ToString());
        }
    }

    private void InitControl()
    {
        // Sets the client onchange and onkeydown attributes of the upload control to the names
        // CheckFileType and OnKeyDown.
        RadUpload1.Attributes["onchange"] = "CheckFileType";
        RadUpload1.Attributes["onkeydown"] = "OnKeyDown";
    }


    /// <summary>
    /// 注销该互斥
    /// </summary>
    [AjaxPro.AjaxMethod]
    public bool ClearMutexAsClose(string mnuCode, string requestUrl)
    {
        // Returns true when the mutex call did not throw. With the overwrite radio checked the
        // mutex for the selected account is logged out; with the radio unchecked nothing is logged
        // out; only when the radio control does not exist is the page-wide mutex logged out.
        bool hasError = true;
        try
        {
            IMutex mutex = ServiceFactory.getService(typeof(IMutex)) as IMutex;
            string mutexUrl = curMutexUrl;
            if (this.rdoCoverAccount != null)
            {
                if (this.rdoCoverAccount.Checked)
                {
                    mutex.LogoutFunction(mutexUrl, this.ddlAccount.Value, mnuCode);
                }
            }
            else
            {
                mutex.LogoutFunction(mutexUrl, mnuCode);
            }
        }
        catch
        {
            hasError = false;
        }
        return hasError;
    }

    /// <summary>
    /// 检查互斥资料是否被占用了
    /// </summary>
    [AjaxPro.AjaxMethod]
    public string CheckMutex(string url, string accNum, string functionTag)
    {
        // Returns "" when the function could be registered, otherwise the mutex or exception
        // message, which the client shows as the reason.
        IMutex mutex = ServiceFactory.getService(typeof(IMutex)) as IMutex;
        try
        {
            try
            {
                // The number is normalized through Int16, so "007" gives "7"; text that does not
                // convert is kept as is.
                accNum = (Convert.ToInt16(accNum)).ToString();
            }
            catch { }
            // For the restore menu code the account is first checked for users working in it; a
            // MutexException from either call reports its mutex message.
            if (String.Compare(functionTag, "SYS0104", StringComparison.CurrentCultureIgnoreCase) == 0)
            {
                mutex.CheckUserFunction(accNum);
            }
            string mutexUrl = curMutexUrl;
            mutex.RegisterFunction(mutexUrl, accNum, functionTag);
        }
        catch (MutexException ex)
        {
            return ex.MutexMessage;
        }
        catch (Exception ex)
        {
            return ex.Message;
        }
        return "";
    }

    /// <summary>
    /// 释放资源
    /// </summary>
    [AjaxPro.AjaxMethod]
    public void LogOutFunction(string url, string accNum, string functionTag)
    {
        // Releases the mutex for one account, with the number normalized the same way CheckMutex
        // does, so "007" and "7" release the same entry.
        IMutex mutex = ServiceFactory.getService(typeof(IMutex)) as IMutex;
        if (mutex != null)
        {
            try
            {
                accNum = (Convert.ToInt16(accNum)).ToString();
            }
            catch { }
            string mutexUrl = curMutexUrl;
            mutex.LogoutFunction(mutexUrl, accNum, functionTag);
        }
    }
    /// <summary>
    /// Keeps the two radios exclusive on the server side and enables either the dropdown
    /// (overwrite) or the code/name boxes (new account).
    /// </summary>
    protected void RButt_CheckedChanged(object sender, EventArgs e)
    {
        if (RButtNew.Checked)
        {
            ddlAccount.Enabled = false;
            TxtBoxCode.Enabled = true;
            TxtBoxName.Enabled = true;
            rdoCoverAccount.Checked = false;
        }
        else if (rdoCoverAccount.Checked)
        {
            ddlAccount.Enabled = true;
            TxtBoxCode.Enabled = false;
            TxtBoxName.Enabled = false;
            RButtNew.Checked = false;
        }
    }
    /// <summary>
    /// Stops the collaboration organizations of a restored data source and logs the outcome; a
    /// failure is logged with its message and stack trace and not passed on, so AfterRestore
    /// carries on.
    /// </summary>
    private void StopCSPOrg(string databaseName)
    {
        LANVAVIALogManager.Log("开始停用账套：" + databaseName + "的协同办公;");
        try
        {
            ICSPService iCSPService = ServiceFactory.getService(typeof(ICSPService)) as ICSPService;
            iCSPService.StopRestoredOrgByDsName(databaseName);
        }
        catch (Exception ex)
        {
            LANVAVIALogManager.Log("停用账套：" + databaseName + "的协同办公失败;");
            LANVAVIALogManager.Log(" ex.Message：" + ex.Message);
            LANVAVIALogManager.Log(" ex.StackTrace:" + ex.StackTrace);
            return;
        }
        LANVAVIALogManager.Log("停用账套：" + databaseName + "的协同办公成功;");
    }
}
