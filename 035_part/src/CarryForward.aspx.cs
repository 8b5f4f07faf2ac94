/*
 * Runs the period carry-forward page, which closes an account set at a chosen accounting period
 * and starts a new account set from the following period. On first load it fills an account
 * drop-down whose item ids pack "number,name,ID,dsName,cState", then derives the name, the
 * closable periods, the next period and the cancel-button state from the selected value, in that
 * order. The AJAX methods then let client script check numbers and mutexes, back up the account
 * and start the carry-forward on an asynchronous service. They also poll progress through the
 * service's stored state and rebuild period lists for a newly picked account.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;

using Ufida.T.EAP.Data;
using Ufida.T.EAP.Login;
using Ufida.T.EAP.Base.Para;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Account.Interface;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.FuncLib;
using Ufida.T.SM.PeriodSetting.Interface;
using Ufida.T.EAP.SiteMap;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.SM.Interface;
using Ufida.T.EAP.Log;
using AjaxPro;
using Ufida.T.EAP.Mutex.Interface;

using System.Security.Principal;

using Ufida.T.EAP.AccountUpdate;

public partial class CommonPage_CarryForward_CarryForward : Ufida.T.EAP.BasePage
{
    /// <summary>
    /// Each service is resolved from the service factory when the page object is built, so every
    /// request and AJAX call gets its own references.
    /// </summary>
    private IAccount account = (IAccount)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IAccount));
    private IBack backBe = (IBack)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IBack));
    private IPeroidCarryForward peroidCarryForward = (IPeroidCarryForward)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IPeroidCarryForward));
    private AccountInfo accInfo = (AccountInfo)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(AccountInfo));
    private IPeriodService period = (IPeriodService)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IPeriodService));
    /// <summary>
    /// Default skin folder; Page_Load replaces it with the session's skin name when one is stored.
    /// </summary>
    protected string pSkinPath = "ufida";
    /// <summary>
    /// Static, so one value is shared by every page instance and request in the application domain;
    /// the carry-forward and cancel calls write their state into it.
    /// </summary>
    public static string state = "";
    public delegate bool AsyncDelegateGetPage(Paras paras);

    /// <summary>
    /// 页面加载
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Page_Load(object sender, System.EventArgs e)
    {
        try
        {
            // The drop-downs start with empty item lists on every request, including postbacks,
            // before any binding refills them.
            this.ddllbAccountCarryForwardPeriod.EnumItems = new List<EnumItem>();
            this.ddlAccountCode.EnumItems = new List<EnumItem>();
            //1.判断用户信息是否已经丢失
            UserInfo userInfo = Session["UserInfo"] as UserInfo;
            // A missing session user raises SessionException, which the catch below hands to the
            // page's exception handler.
            if (null == userInfo)
                throw new SessionException();
            if (Session["Skin"] != null)
            {
                this.pSkinPath = Session["Skin"].ToString();
            }

            //2.浏览器缓存设置为已经过期
            Response.Expires = -1;

            //3.设置页面标题
            Page.Header.Title = ResourceHelper.GetResourceValue("SysManage", "SysManage2234");
            //在页面第一次加载执行相关操作
            if (!Page.IsPostBack)
            {
                //绑定原帐套 
                this.BindAccountCode();
                //获得原帐套名称
                this.SetAccountName();
                //绑定结转期间
                this.BindAccountCarryForwardPeriod();
                //获得新帐期间
                this.SetNewAccountPeriod();

                //清除OperationState对象保存的结转状态
                this.peroidCarryForward.ClearCarryForwordState();

                //设置“取消结转”按钮的状态
                this.SetCancelCarryForward();
            }

            // Registering the page type exposes the methods marked AjaxMethod to client script.
            AjaxPro.Utility.RegisterTypeForAjax(typeof(CommonPage_CarryForward_CarryForward));
            // Each call appends one quoted client id to a named JavaScript array, so the client
            // script can find these controls by group.
            Page.ClientScript.RegisterArrayDeclaration("ClientButtonControls", "'" + this.btnSave.ClientID + "'");
            Page.ClientScript.RegisterArrayDeclaration("ClientButtonControls", "'" + this.btnCancel.ClientID + "'");
            Page.ClientScript.RegisterArrayDeclaration("ClientButtonControls", "'" + this.ButtCancelCarryForward.ClientID + "'");
            Page.ClientScript.RegisterArrayDeclaration("ClientCheckBoxControls", "'" + this.CheckBoxCarryForward.ClientID + "'");
            Page.ClientScript.RegisterArrayDeclaration("ClientCheckBoxControls", "'" + this.CheckBoxSale.ClientID + "'");
            Page.ClientScript.RegisterArrayDeclaration("ClientCheckBoxControls", "'" + this.CheckBoxStock.ClientID + "'");
            Page.ClientScript.RegisterArrayDeclaration("ClientTextBoxControls", "'" + this.tbNewAccountCode.ClientID + "'");
            Page.ClientScript.RegisterArrayDeclaration("ClientTextBoxControls", "'" + this.tbNewAccountName.ClientID + "'");
            Page.ClientScript.RegisterArrayDeclaration("ClientTextBoxControls", "'" + this.tdllbNewAccountPeriod.ClientID + "'");
            Page.ClientScript.RegisterArrayDeclaration("AccountCarryForwardPeriodControl", "'" + this.ddllbAccountCarryForwardPeriod.ClientID + "'");
            Page.ClientScript.RegisterArrayDeclaration("AccountCodeControl", "'" + this.ddlAccountCode.ClientID + "'");
            Page.ClientScript.RegisterArrayDeclaration("PingBiElements", "'" + this.ddlAccountCode.ClientID + "'");
            Page.ClientScript.RegisterArrayDeclaration("PingBiElements", "'" + this.ddllbAccountCarryForwardPeriod.ClientID + "'");
            Page.ClientScript.RegisterArrayDeclaration("PingBiElements", "'" + this.tbNewAccountCode.ClientID + "'");
            Page.ClientScript.RegisterArrayDeclaration("PingBiElements", "'" + this.tbNewAccountName.ClientID + "'");
            Page.ClientScript.RegisterArrayDeclaration("PingBiElements", "'" + this.btnSave.ClientID + "'");
            Page.ClientScript.RegisterArrayDeclaration("PingBiElements", "'" + this.btnCancel.ClientID + "'");
            // The new account number box accepts no more characters than the account service's
            // code length.
            this.tbNewAccountCode.MaxLength = this.account.GetAccountCodeLength();
            this.InitOption();

        }
        catch (Exception ex)
        {
            // Any failure during loading, including the session check, is passed to a handler
            // chosen for that exception type, which renders it on this page.
            Ufida.T.LANVAVIA.Base.ExceptionHandler.ExceptionHandlerFactory.GetExceptionHandler(ex).Handle(this.Page);
        }
    }

    /// <summary>
    /// Hides the sale and stock options in every case. With an account selected, it switches the
    /// session data source to that account's dsName (element 3 of the packed value) so the
    /// enablement service reads that account, then switches back to the system data source. The
    /// carry-forward detail box is shown only when StdAccount or Ledger is enabled, and when it is
    /// hidden the hidden field is set to "false" so the detail option is posted as off.
    /// </summary>
    private void InitOption()
    {
        UserInfo ufsUser = Session["UserInfo"] as UserInfo;
        if (ufsUser != null)
        {
            this.CheckBoxSale.Visible = false;
            this.CheckBoxStock.Visible = false;
            // A value with no commas means no real account is selected (for example the "0"
            // placeholder), so nothing is switched.
            if (this.ddlAccountCode.Value.Split(',').Length == 1)
            {
                return;
            }
            ufsUser.DataSource = this.ddlAccountCode.Value.Split(',')[3];

            Ufida.T.SM.FunctionEnableSetting.Interface.IFunctionEnable service = (Ufida.T.SM.FunctionEnableSetting.Interface.IFunctionEnable)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.SM.FunctionEnableSetting.Interface.IFunctionEnable));

            CheckBoxCarryForward.Visible = service.IsEnable("StdAccount") || service.IsEnable("Ledger");
            if (!CheckBoxCarryForward.Visible)
            {
                HiddenCarryForwardDetail.Value = "false";
            }
            ufsUser.DataSource = "UFTSystem";  
        } 
    }

    /// <summary>
    /// 获取相应结转状态信息,以供Javascript调用
    /// </summary>
    [AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
    public string GetStateMessage()
    {
        // The message is localized only when "IsCarryForwarding" appears after the first
        // character, and is then used as a key in the UA resource file.
        Ufida.T.EAP.ErrorInfo.CarryForwardStateInf state = this.peroidCarryForward.GetCarryForwordState();
        if (state.Message.IndexOf("IsCarryForwarding") > 0)
        {
            state.Message = GetResourceValue("UA", state.Message);
        }
        // Returns the three parts joined by commas, for example "msg,True,False" for message,
        // success and exception flags.
        return state.Message + "," + state.Success.ToString() + "," + state.OccurException.ToString();
    }

    /// <summary>
    /// 更新账套状态
    /// </summary>
    /// <param name="accountCode"></param>
    /// <returns></returns>
    [AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
    public bool UpdateAccountStatus(string accountCode)
    {
        string versionNo = "";
        string dsName = "";
        // Re-resolves the account service before looking up the account, then reads VersionNo and
        // dsName from the first matching row and passes both to UpdateAccountStatus. Returns false
        // when no row is found.
        account = (IAccount)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IAccount));
        UFTable acctable = account.GetAccount(accountCode);
        if (acctable != null && acctable.DataTable != null && acctable.DataTable.Rows.Count > 0)
        {
            versionNo = acctable.DataTable.Rows[0]["VersionNo"].ToString();
            dsName = acctable.DataTable.Rows[0]["dsName"].ToString();
            account.UpdateAccountStatus(dsName, versionNo);
            return true;
        }
        return false;
    }

    /// <summary>
    /// 获得资源值
    /// </summary>
    /// <param name="strResourceFileName"></param>
    /// <param name="strKey"></param>
    /// <returns></returns>
    public string GetResourceValue(string strResourceFileName, string strKey)
    {
        // Returns an empty string for an empty key, and also when the lookup throws, for instance
        // when no resource with that key exists and ToString is called on null.
        string strValue = "";
        try
        {
            if (!string.IsNullOrEmpty(strKey))
            {
                strValue = HttpContext.GetGlobalResourceObject(strResourceFileName, strKey).ToString();
            }
            else
            {
                strValue = "";
            }
        }
        catch { }
        return strValue;
    }

    /// <summary>
    /// 根据选择的会计期间，计算下一个会计期间
    /// </summary>
    private void SetNewAccountPeriod()
    {
        // The next-period text is cleared first, so it stays blank when one of the early returns
        // below is taken.
        this.tdllbNewAccountPeriod.Text = "";
        // With no closable periods the new account number is cleared as well, since there is
        // nothing to carry forward.
        if (this.ddllbAccountCarryForwardPeriod.EnumItems.Count == 0)
        {
            this.tbNewAccountCode.Text = "";
            return;
        }
        if (this.ddlAccountCode.Value.Split(',').Length == 1)
        {
            return;
        }
        string dsName = this.ddlAccountCode.Value.Split(',')[3];
        // Looks up the selected period by its id in the account's data source and asks the period
        // service for the period after it.
        Ufida.T.SM.PeriodSetting.DTO.PeriodDTO periodDTO = this.period.GetNextPeriodInfo(dsName, this.period.FindDTOByID(dsName, ddllbAccountCarryForwardPeriod.Value));
        // Formats the period as year, a dot and a two-digit period, so period 3 shows as
        // "year.03".
        this.tdllbNewAccountPeriod.Text = periodDTO.CurrentYear + "." + periodDTO.CurrentPeriod.ToString().PadLeft(2, '0');
    }

    /// <summary>
    /// 绑定会计期间Combox
    /// </summary>
    private void BindAccountCarryForwardPeriod()
    {
        // Without a packed account value there is no dsName to read periods from, so the list is
        // left as it is.
        if (this.ddlAccountCode.Value.Split(',').Length == 1)
        {
            return;
        }
        this.ddllbAccountCarryForwardPeriod.EnumItems.Clear();
        this.ddllbAccountCarryForwardPeriod.Value = "";
        this.ddllbAccountCarryForwardPeriod.Text = "";
        string dsName = this.ddlAccountCode.Value.Split(',')[3];
        UserInfo userInfo = (UserInfo)Session["UserInfo"];
        if (userInfo != null)
        {
            try
            {
                // The session's data source is pointed at the chosen account while the period
                // service runs, and the finally block restores the system data source even when
                // the call throws.
                userInfo.DataSource = dsName;
                // The period type ("FI" or "Biz") decides which terminally processed periods are
                // returned; any exception is swallowed and leaves the list empty.
                IList<Ufida.T.SM.PeriodSetting.DTO.PeriodDTO> periodDTOs = this.period.GetTerminalProcessedPeriods(dsName, this.GetPeriodType());
                foreach (Ufida.T.SM.PeriodSetting.DTO.PeriodDTO periodDTO in periodDTOs)
                {
                    EnumItem enumItem = new EnumItem();
                    string periodShow = periodDTO.CurrentYear + "." + periodDTO.CurrentPeriod.ToString().PadLeft(2, '0');
                    enumItem.Name = periodShow;
                    enumItem.Id = periodDTO.ID.ToString();
                    this.ddllbAccountCarryForwardPeriod.EnumItems.Add(enumItem);
                }
            }
            catch (Exception) 
            {
            }
            finally { userInfo.DataSource = "UFTSystem"; }
        }
        // An empty period list shows a client alert and disables the save button, both through the
        // HTML attribute and through the class name.
        if (this.ddllbAccountCarryForwardPeriod.EnumItems.Count == 0)
        {
            Page.ClientScript.RegisterClientScriptBlock(GetType(), null, "TalertOnServer('" + ResourceHelper.GetResourceValue("SysManage", "SysManage2259") + "',5);", true);
            this.btnSave.Attributes.Add("disabled", "disabled");
            this.btnSave.Attributes.Add("className", "btn_disabled");
        }
        else
        {
            this.btnSave.Enabled = true;
            this.btnSave.Attributes.Add("className", "btn_normal");
            // Suggests the first free account number, worked out from the drop-down item names.
            this.tbNewAccountCode.Text = this.GetAccountNum(this.ddlAccountCode.EnumItems);
            // The last period in the list becomes the default selection.
            EnumItem lastItem = this.ddllbAccountCarryForwardPeriod.EnumItems[this.ddllbAccountCarryForwardPeriod.EnumItems.Count - 1];

            this.ddllbAccountCarryForwardPeriod.Value = lastItem.Id;
            this.ddllbAccountCarryForwardPeriod.Text = lastItem.Name;
        }
    }

    /// <summary>
    /// Returns "FI" when any of StdAccount, Ledger, CS or Asset is enabled, otherwise "Biz".
    /// </summary>
    private string GetPeriodType()
    {
        Ufida.T.SM.FunctionEnableSetting.Interface.IFunctionEnable service = (Ufida.T.SM.FunctionEnableSetting.Interface.IFunctionEnable)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.SM.FunctionEnableSetting.Interface.IFunctionEnable));
        if (service.IsEnable("StdAccount") || service.IsEnable("Ledger") || service.IsEnable("CS") || service.IsEnable("Asset"))
        {
            return "FI";
        }
        else
        {
            return "Biz";
        }
    }

    /// <summary>
    /// 设置“取消结转”按钮的状态
    /// </summary>
    private void SetCancelCarryForward()
    {

        if (!string.IsNullOrEmpty(this.ddlAccountCode.Value))
        {
            // The packed value is "number,name,ID,dsName,cState"; element 4 is the account's
            // state.
            string[] codes = this.ddlAccountCode.Value.Split(',');
            if (codes.Length >= 4)
            {
                string state = codes[4];
                // Cancelling the carry-forward is allowed only when the state is "0".
                this.ButtCancelCarryForward.Enabled = state == "0";
            }
        }
    }

    private void SetAccountName()
    {
        if (this.ddlAccountCode.EnumItems != null && this.ddlAccountCode.EnumItems.Count > 0)
        {
            string[] names = this.ddlAccountCode.Value.Split(',');
            // Element 1 of the packed value is the account name; a value without commas leaves the
            // name box unchanged.
            if (names.Length > 1)
            {
                this.tbAccountName.Text = names[1];
            }
        }
    }

    /// <summary>
    /// Loads every account for the installed version type and the database server version.
    /// </summary>
    private void BindAccountCode()
    {
        this.ddlAccountCode.EnumItems = new List<EnumItem>();

        VersionTypeEnum versionTypeEnum = AccountManager.GetSetupVersion();
        string versionType = Convert.ToString(versionTypeEnum);

        string productVersion = this.account.GetDBServerVersion();
        DataTable dataTable = account.GetVersionAllAccount(versionType, productVersion).DataTable;
        // When there are none, a single localized placeholder with id "0" is added and "001" is
        // offered as the new account number.
        if (dataTable.Rows.Count <= 0)//取当前产品版本的所有账套，如果没有，则不是当前版本的账套
        {
            //没有账套时提示“没有账套可以结转！”
            EnumItem newItem = new EnumItem();
            newItem.Name = ResourceHelper.GetResourceValue("SysManage", "SysManage2260");
            newItem.Id = "0";
            this.ddlAccountCode.EnumItems.Add(newItem);
            this.tbNewAccountCode.Text = "001"; 
        }
        else
        {
            // The account whose number matches the CurrentAccountNum query parameter becomes the
            // selected item; when none matches, no item is selected.
            string curAccNumber = Request.QueryString["CurrentAccountNum"];
            foreach (DataRow row in dataTable.Rows)
            {
                EnumItem enumItem = new EnumItem();
                // The display name is the number padded to three digits, for example 7 becomes
                // "007".
                enumItem.Name = AddZero(int.Parse(row["cAcc_Num"].ToString()));
                // Packs number, name, ID, dsName and cState with commas; other methods split this
                // string and read the parts by position.
                enumItem.Id = row["cAcc_Num"].ToString() + "," + row["cAcc_Name"].ToString() +
                    "," + row["ID"].ToString() + "," + row["dsName"].ToString() + "," + row["cState"].ToString();
                this.ddlAccountCode.EnumItems.Add(enumItem);
                if (row["cAcc_Num"].ToString() == curAccNumber)
                {
                    this.ddlAccountCode.Value = enumItem.Id;
                    this.ddlAccountCode.Text = enumItem.Name;
                }
            }
        }
    }

    /// <summary>
    /// Finds the first gap in a run of account numbers that starts at 1, reading cAcc_Num in row
    /// order, which the method assumes is ascending. For example, 1, 2, 4 stops at 4 with before =
    /// 2 and returns "003". With no rows it returns "001".
    /// </summary>
    private string GetAccountNum(System.Data.DataTable dtAccount)
    {
        string newNum = "001";
        if (dtAccount.Rows.Count > 0)
        {
            int before = 0;
            int now = 0;
            foreach (DataRow r in dtAccount.Rows)
            {
                now = Convert.ToInt32(r["cAcc_Num"]);
                // The loop stops at the first number that is not one above the previous one. If
                // the first number is not 1, before stays 0 and the result is "001".
                if (now - before != 1)
                {
                    break;
                }
                before = now;
            }
            // When there is no gap the result follows the last number, so 1, 2, 3 gives "004".
            newNum = AddZero(before + 1);
        }
        return newNum;
    }

    /// <summary>
    /// Applies the same gap search as the DataTable overload to the drop-down items. It parses each
    /// item's display name as an integer, so "003" parses as 3.
    /// </summary>
    private string GetAccountNum(IList<EnumItem> items)
    {
        string newNum = "001";
        if (items.Count > 0)
        {
            int before = 0;
            int now = 0;
            foreach (EnumItem item in items)
            {
                now = Convert.ToInt32(item.Name);
                if (now - before != 1)
                {
                    break;
                }
                before = now;
            }
            newNum = AddZero(before + 1);
        }
        return newNum;
    }

    /// <summary>
    /// Re-runs the first-load steps in the same dependency order for a newly selected account,
    /// without clearing the stored carry-forward state.
    /// </summary>
    private void ddlAccountCode_SelectedIndexChanged()
    {
        this.SetAccountName();
        this.BindAccountCarryForwardPeriod();
        this.SetNewAccountPeriod();
        this.SetCancelCarryForward();
    }

    /// <summary>
    /// Left-pads to three digits for values 0 to 99 (5 gives "005", 42 gives "042"); 100 and above,
    /// and negatives, come back unchanged.
    /// </summary>
    private string AddZero(int Num)
    {
        string newString = Num.ToString();
        if ((Num >= 0) && (Num <= 9))
        {
            newString = "00" + Num.ToString();
        }
        else if ((Num >= 10) && (Num <= 99))
        {
            newString = "0" + Num.ToString();
        }
        return newString;
    }

    /// <summary>
    /// 开始期间结转操作
    /// </summary>
    /// <param name="accountCode"></param>
    /// <param name="newAccountCode"></param>
    /// <param name="newAccountName"></param>
    /// <param name="periodID"></param>
    /// <param name="cfDetail"></param>
    [AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
    public void StartPeriodCarryForward(string accountCode, string newAccountCode, string newAccountName, string periodID, string cfDetail, string hiddenSale, string hiddenStock)
    {
        LANVAVIALogManager.Log("期间结转--开始进行结转");
        try
        {
            LANVAVIALogManager.Log("期间结转--结转前后账套信息准备");
            // A value with no commas carries no account data, so the call returns without starting
            // anything.
            if (accountCode.Split(',').Length == 1)
            {
                return;
            }
            string dsName = accountCode.Split(',')[3];
            AccountStruct accountOrinal = new AccountStruct()
            {
                AccountNum = int.Parse(accountCode.Split(',')[0]),
                AccountName = accountCode.Split(',')[1]
            };
            // Single quotes in the new name are doubled, which is how a quote is written inside an
            // SQL string literal.
            AccountStruct accountNew = new AccountStruct()
            {
                AccountNum = int.Parse(newAccountCode),
                AccountName = newAccountName.Trim().Replace("'", "''")
            };

            // The new account is stamped with the product version read from the compile info
            // service.
            ICompileInfo iCmp = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(ICompileInfo)) as ICompileInfo;
            string sProductVersion = iCmp.GetCompileInfo().ProductVersion;
            accountNew.VersionNum = sProductVersion;

            // Converts the selected period into the context PeriodDTO and tags it with the account
            // ID from element 2 of the packed value; the next period is then derived from it.
            Ufida.T.EAP.DataStruct.Context.PeriodDTO o_cfPeriod = accInfo.getChildDto(this.period.FindDTOByID(dsName, periodID));
            o_cfPeriod.CAccID = accountCode.Split(',')[2];
            Ufida.T.EAP.DataStruct.Context.PeriodDTO n_cfPeriod = accInfo.getChildDto(this.period.GetNextPeriodInfo(dsName, o_cfPeriod));

            // The current Windows identity is passed to the service along with the backup path and
            // the host and port.
            WindowsIdentity id = WindowsIdentity.GetCurrent();

            // The asynchronous service proxy is created with no listener. The client therefore
            // learns the outcome through GetStateMessage, and the out state is written into the
            // shared static field.
            IPeroidCarryForward ayncPcfService = (IPeroidCarryForward)Ufida.T.EAP.Aop.ServiceFactory.getAyncService(typeof(IPeroidCarryForward), (Ufida.T.EAP.Aop.AyncListener)null);
            bool cfDetail_newadd = Convert.ToBoolean(cfDetail);

            string hostandport = AccountManager.GetHostAndPort();
            LANVAVIALogManager.Log("期间结转--开始调用结转服务接口ayncPcfService.PeroidCarryForward");
            ayncPcfService.PeroidCarryForward(accountOrinal, o_cfPeriod, accountNew, n_cfPeriod, out state,
                cfDetail_newadd, Convert.ToBoolean(hiddenSale),
                Convert.ToBoolean(hiddenStock), true, GetBackPath(), id,hostandport);
        }
        catch (Exception e)
        {
            LANVAVIALogManager.Log("期间结转--结转失败\n\t错误原因：" + e.Message);
            // On failure the error is logged, an alert script is registered, and the exception is
            // rethrown to the AJAX caller.
            Page.ClientScript.RegisterClientScriptBlock(GetType(), null, "TalertOnServer('" + ResourceHelper.GetResourceValue("SysManage", "SysManage2261") + e.Message + "',5);window.close();", true);
            throw;
        }
    }

    /// <summary>
    /// Starts from the login path. When the backup configuration has a row whose IsLocal is false,
    /// it uses the data path that the account service reports for the configured database server.
    /// </summary>
    private string GetBackPath()
    {
        string backPath = Ufida.T.EAP.Login.AccountManager.GPath;
        DataTable dtConfig = new DataTable();
        dtConfig = this.backBe.GetConfigTable();
        bool bLocal = true;
        if (dtConfig.Rows.Count > 0)
        {
            bLocal = Convert.ToBoolean(dtConfig.Rows[0]["IsLocal"]);
            if (!bLocal)
            {
                string serverName = Convert.ToString(dtConfig.Rows[0]["DatabaseServer"]);
                IAccount AccSerBe = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IAccount)) as IAccount;
                backPath = AccSerBe.GetRemoteDBDataPath(serverName);
            }
        }
        return backPath;
    }

    [AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
    public bool CheckAccountNum(string AccountNum)
    {
        //判断版本类型
        VersionTypeEnum versionTypeEnum = AccountManager.GetSetupVersion();
        string versionType = Convert.ToString(versionTypeEnum);
        // Asks the account service whether this number already exists for the installed version
        // type.
        bool hasExist = account.CheckIfExistAccount(AccountNum, versionType);
        return hasExist;
    }

    /// <summary>
    /// Expects strOrinalAccount as the packed account value and strOrinalAccountPeriod as the
    /// "year.period" display text. It parses "year.03" into IYear and IID = 3 before asking the
    /// carry-forward service whether that period can be closed. A value without a dot or with
    /// non-numeric parts throws.
    /// </summary>
    [AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
    public bool PeroidValidate(string strOrinalAccount, string strOrinalAccountPeriod)
    {
        AccountStruct accountOriginal = new AccountStruct()
        {
            AccountNum = int.Parse(strOrinalAccount.Split(',')[0]),
            AccountName = strOrinalAccount.Split(',')[1]
        };
        string[] periodInfo = strOrinalAccountPeriod.Split('.');
        int periodYear = int.Parse(periodInfo[0]);
        int period = int.Parse(periodInfo[1]);
        Ufida.T.EAP.DataStruct.Context.PeriodDTO o_cfPeriod = new Ufida.T.EAP.DataStruct.Context.PeriodDTO()
        {
            IYear = periodYear,
            IID = period
        };
        if (!this.peroidCarryForward.PeroidValidate(accountOriginal, o_cfPeriod))
        {
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// 增加参照记录
    /// </summary>
    /// <param name="url">页面URL</param>
    /// <param name="accNum">顾客账套号</param>
    /// <param name="functionTag">功能标识，如果是主账则传空串</param>
    /// <returns>返回字符串，如果返回是空白的表示成功增加，否则是失败原因</returns>
    [AjaxMethod]
    public string CheckMutex(string url, string accNum, string functionTag)
    {
        // Registers this function with the mutex service. An empty return means success; otherwise
        // the message of the mutex or other exception is returned instead of thrown.
        IMutex mutex = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IMutex)) as IMutex;
        try   //异常则表示参照功能已被占用
        {
            mutex.RegisterFunction(url, accNum, functionTag);

        }
        catch (MutexException mutexExp)
        {
            return mutexExp.MutexMessage;
        }
        catch (Exception exp)
        {
            return exp.Message;
        }
        return "";//返回空表示成功
    }


    [AjaxMethod]
    public void LogOutFunction(string url, string accNum, string functionTag)
    {
        // Releases the function registration, skipping the call when the mutex service cannot be
        // resolved.
        IMutex mutex = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IMutex)) as IMutex;
        if (mutex != null)
        {
            mutex.LogoutFunction(url, accNum, functionTag); //退出功能
        }


    }


    /// <summary>
    /// 判断帐套是否进行过结转
    /// </summary>
    /// <param name="accNum">账套号</param>
    /// <returns>true:结转过，false:未结转过</returns>
    [AjaxMethod]
    public bool IsCarryPerioded(string accNum)
    {
        IAccount ia = (IAccount)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IAccount));
        bool isHave = false;
        UserInfo userInfo = (UserInfo)Session["UserInfo"];
        // Without a session user the answer is false; otherwise the version type comes from the
        // session user rather than from the installed setup.
        if (userInfo == null)
        {
            return isHave;
        }
        string versionType = Convert.ToString(userInfo.VersionType);
        isHave = ia.IsCarryPerioded(versionType, Convert.ToInt32(accNum));
        return isHave;
    }


    /// <summary>
    /// 判断是否可以进行“取消结转”操作
    /// </summary>
    /// <param name="accountInfo">账套信息，将账套号、账套名称、账套Id和账套数据源使用“，”连接起来的组合</param>
    /// <returns></returns>
    [AjaxMethod]
    public bool ValidateCancelCarryForward(string accountInfo)
    {
        // accountInfo is the packed account value; number, name, ID (parsed as a Guid) and dsName
        // are read from positions 0 to 3.
        string[] accInfos = accountInfo.Split(',');
        if (accInfos.Length < 1)
        {
            return false;
        }
        AccountStruct account = new AccountStruct();
        account.AccountNum = int.Parse(accInfos[0]);
        account.AccountName = accInfos[1];
        account.AccountID = new Guid(accInfos[2]);
        account.DsName = accInfos[3];
        // Returns the result of the service's UnPeroidCarryForward for this account, which also
        // updates the shared static state.
        return peroidCarryForward.UnPeroidCarryForward(account, ref state);
    }

    /// <summary>
    /// Backs up one account's database. It rejects a lost session, resolves the backup folder,
    /// builds a timestamped target name, checks that the target lies inside the folder, and runs
    /// the backup. It then records the backup in the backup table.
    /// </summary>
    [AjaxMethod]
    public bool BackAccount(string AccNum, string AccName, string backPath)
    {
        LANVAVIALogManager.Log("期间结转--开始备份账套：" + DateTime.Now.ToShortTimeString());//备份开始
        //判断session
        UserInfo userInfo = Session["UserInfo"] as UserInfo;
        if (null == userInfo)
        {
            throw new SessionException();
        }

        IBack backBe = (IBack)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IBack));
        string folder = Ufida.T.EAP.Login.AccountManager.GPath;
        DataTable dtConfig = new DataTable();
        dtConfig = backBe.GetConfigTable();
        bool bLocal = true;
        if (dtConfig.Rows.Count > 0)
        {
            bLocal = Convert.ToBoolean(dtConfig.Rows[0]["IsLocal"]);
            if (!bLocal)
            {
                string serverName = Convert.ToString(dtConfig.Rows[0]["DatabaseServer"]);
                // A remote database server makes the folder the UNC path "\\server\Data\".
                folder = "\\\\" + serverName + "\\Data\\";
            }
        }
        // A null backPath falls back to the resolved folder.
        if (backPath == null)
        {
            backPath = folder;
        }

        string mydate = DateTime.Now.ToString("yyyyMMddHHmmss");
        // The target is backPath, then the account number and name, then a 14-digit yyyyMMddHHmmss
        // timestamp, with no separators.
        string myLastPath = backPath + AccNum + AccName + mydate;
        // Both sides are normalized with GetFullPath, so a backPath that leads outside the folder,
        // for example through "..", is rejected with a localized message.
        if (!System.IO.Path.GetFullPath(myLastPath).StartsWith(System.IO.Path.GetFullPath(folder)))
        {
            throw new Exception(ResourceHelper.GetResourceValue("Account", "Account1455")); //备份只写在备份文件夹内
        }
        string myName = AccNum + AccName + mydate;
        AccountManager acm = new AccountManager();
        // The data source name is looked up from the account number, not from the packed value.
        string dsName = acm.GetDsName(AccNum);
        DateTime backupDate = DateTime.Now;

        LANVAVIALogManager.Log("期间结转--开始备份账套");

        string hostandport = AccountManager.GetHostAndPort();
        // The backup service is resolved with the host and port so the call goes to that address.
        IVersionUpdate updateBE = (IVersionUpdate)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IVersionUpdate), new Ufida.T.EAP.Aop.CallParas(hostandport));
        updateBE.SetUserInfo((UserInfo)Session["UserInfo"]);
        IBack iBackOp = (IBack)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IBack), new Ufida.T.EAP.Aop.CallParas(hostandport));
        //下面用户模拟
        try
        {
            iBackOp.BackupDatabaseWithImpersonation(dsName, myLastPath, myName);//备份具体账套的数据库            
        }
        catch (PlatformException pExp)
        {
            // Platform errors are turned into localized messages keyed by their error code, and
            // the backup record is not inserted.
            throw new Exception(ResourceHelper.GetResourceValue("Account", pExp.ErrorCode)); //备份过程中失败不向下走
        }
        catch (Exception exp)
        {
            throw exp;
        }
        LANVAVIALogManager.Log("期间结转--插入备份账套信息");
        // The record is written through the page-level backup service with the same dsName, name,
        // path and start time as the backup.
        backBe.InsertBackup(dsName, backupDate, AccName, myName, backPath, "abc");

        return true; 
    }

    /// <summary>
    /// Returns the closable periods for a data source as year.period items, switching the session
    /// data source to it and restoring the system data source afterwards. Without a session user,
    /// or if the service throws, the array is empty.
    /// </summary>
    [AjaxMethod]
    public EnumItem[] GetAccountCarryForwardPeriod(string dsName)
    {
        List<EnumItem> periodItems = new List<EnumItem>();
        UserInfo userInfo = (UserInfo)Session["UserInfo"];
        if (userInfo != null)
        {
            try
            {
                userInfo.DataSource = dsName;
                IList<Ufida.T.SM.PeriodSetting.DTO.PeriodDTO> periodDTOs = this.period.GetTerminalProcessedPeriods(dsName, this.GetPeriodType());
                foreach (Ufida.T.SM.PeriodSetting.DTO.PeriodDTO periodDTO in periodDTOs)
                {
                    EnumItem enumItem = new EnumItem();
                    string periodShow = periodDTO.CurrentYear + "." + periodDTO.CurrentPeriod.ToString().PadLeft(2, '0');
                    enumItem.Name = periodShow;
                    enumItem.Id = periodDTO.ID.ToString();
                    periodItems.Add(enumItem);
                }
            }
            catch (Exception) 
            { } 
            finally { userInfo.DataSource = "UFTSystem"; }
        }
        return periodItems.ToArray();
    }

    [AjaxMethod]
    public string GetNewAccountPeriod(string dsName, string AccountCarryForwardPeriod)
    {
        // Returns the period after the given period id in the same "year.03" form that
        // SetNewAccountPeriod shows.
        Ufida.T.SM.PeriodSetting.DTO.PeriodDTO periodDTO = this.period.GetNextPeriodInfo(dsName, this.period.FindDTOByID(dsName, AccountCarryForwardPeriod));
        return periodDTO.CurrentYear + "." + periodDTO.CurrentPeriod.ToString().PadLeft(2, '0');
    }
}
