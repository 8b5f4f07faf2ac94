/*
 * Web dialog that copies accounts from a chosen source account to a chosen target account through
 * the account service. Before anything else runs, InitTheme picks the page theme from the session,
 * the user's stored skin or the query string. Page_Load then disables browser caching, sets the
 * button captions and limits both account pickers to the accounting year of the user's login date
 * and to the rows the privilege check allows. On OK, btnOK_Click turns each picker value into an
 * id, loads both accounts, copies them and reports the result through client-side script.
 */
namespace Ufida.T.AA.UI {
    using System;
    using System.Data;
    using System.Web;
    using System.Web.Caching;
    using System.Web.DynamicData;
    using System.Web.Profile;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using Ufida.T.AA.FI.DTO;
    using Ufida.T.AA.FI.Interface;
    using Ufida.T.BAP.Base;
    using Ufida.T.BAP.Web.Manager;
    using Ufida.T.EAP.Aop;
    using Ufida.T.EAP.DataStruct;
    using Ufida.T.EAP.DataStruct.Context;
    using Ufida.T.EAP.DataStruct.Data;
    using Ufida.T.EAP.ErrorInfo;
    using Ufida.T.EAP.Messages;
    using Ufida.T.EAP.Messages.DataStruct;
    using Ufida.T.EAP.Messages.Utility;
    using Ufida.T.EAP.MsgService;
    using Ufida.T.EAP.Portal.Interface;
    using Ufida.T.EAP.Utility;
    using Ufida.T.EAP.WebControls;
    using Ufida.T.EAP.WebController;
    using Ufida.T.SM.PeriodSetting.Interface;
    using Ufida.T.Utility;
    
    
    /// <summary>
    /// Needs session state because the user, the chosen skin and the last business error are all
    /// kept in Session.
    /// </summary>
    public class AccountCopy : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        
        protected System.Web.UI.HtmlControls.HtmlTableCell left;
        
        protected System.Web.UI.HtmlControls.HtmlTableCell middle;
        
        protected System.Web.UI.HtmlControls.HtmlTableCell right;
        
        protected System.Web.UI.HtmlControls.HtmlTableRow Tr1;
        
        protected System.Web.UI.HtmlControls.HtmlTable Table1;
        
        protected Ufida.T.EAP.WebControls.RefComboBox refTxtBoxSrc;
        
        protected Ufida.T.EAP.WebControls.RefComboBox refTxtBoxTarget;
        
        protected System.Web.UI.WebControls.Button btnOK;
        
        protected System.Web.UI.WebControls.Button btnCancel;
        
        protected Ufida.T.EAP.WebControls.DropDownGrid ddcListSpreadLevel;
        
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        
        /// <summary>
        /// Resolved when each page instance is created, so every request gets its own reference
        /// from the service factory.
        /// </summary>
        private IAccountService accountService = ServiceFactory.getService(typeof(IAccountService)) as IAccountService;
        
        protected string pSkinPath = "Ufida";
        
        private string themeName = "Ufida";
        
        /// <summary>
        /// Typed view of the request's profile; the cast throws InvalidCastException if the profile
        /// is of another type.
        /// </summary>
        protected new DefaultProfile Profile {
            get {
                return ((DefaultProfile)(this.Context.Profile));
            }
        }
        
        protected ASP.global_asax ApplicationInstance {
            get {
                return ((ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }
        
        /// <summary>
        /// The theme has to be chosen here, because ASP.NET throws InvalidOperationException when
        /// Page.Theme is set after PreInit.
        /// </summary>
        protected void Page_PreInit(object sender, EventArgs e) {
            this.InitTheme();
        }
        
        protected void Page_Load(object sender, EventArgs e) {
            // The response expires a day in the past, so the browser always fetches the page again
            // instead of showing a stale account list.
            this.Response.Buffer = true;
            this.Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1D);
            this.Response.Cache.SetExpires(System.DateTime.Now.AddDays(-1D));
            this.Response.Expires = 0;
            this.Response.Clear();
            AjaxHelper.Register(this);
            // The source picker allows non-leaf accounts and stopped accounts, while the target
            // picker is set the other way.
            this.refTxtBoxSrc.Attributes["refPopOnlyDisplayEndNode"] = "false";
            this.refTxtBoxTarget.Attributes["refPopOnlyDisplayEndNode"] = "true";
            this.refTxtBoxSrc.Attributes["refPopMidNodeAsOpe"] = "true";
            this.refTxtBoxTarget.Attributes["refPopMidNodeAsOpe"] = "false";
            this.refTxtBoxSrc.Attributes["refPopDisplayIncludeStop"] = "true";
            this.IntToolTip();
            base.Title = "科目批量复制";
            // The login date decides the accounting year used in every filter below, so both
            // pickers only list accounts of that year.
            UserInfo user = ((UserInfo)(Session["UserInfo"]));
            Ufida.T.BAP.Web.Manager.PrivilegeManager privilegeManager = new Ufida.T.BAP.Web.Manager.PrivilegeManager("AA3505");
            this.refTxtBoxSrc.RefWhere = string.Format(" : AccountDTO.accountingYear = {0} and {1}", this.GetYear(user.LoginDate), privilegeManager.GetAuthString("9BF5FEC5-165A-4973-A147-BCC57D627765"));
            this.refTxtBoxSrc.DropDownWhere = string.Format("AccountDTO.accountingYear = {0} and {1}", this.GetYear(user.LoginDate), privilegeManager.GetAuthString("9BF5FEC5-165A-4973-A147-BCC57D627765"));
            this.refTxtBoxTarget.RefWhere = string.Format(" : AccountDTO.accountingYear = {0} and {1}", this.GetYear(user.LoginDate), privilegeManager.GetAuthString("9BF5FEC5-165A-4973-A147-BCC57D627765"));
            // Only the target drop-down also requires isEndNode = 1 and Disabled = 0, so only
            // enabled leaf accounts can be picked as the target.
            this.refTxtBoxTarget.DropDownWhere = string.Format("AccountDTO.isEndNode = 1 and Disabled = 0 and AccountDTO.accountingYear = {0} and {1}", this.GetYear(user.LoginDate), privilegeManager.GetAuthString("9BF5FEC5-165A-4973-A147-BCC57D627765"));
        }
        
        /// <summary>
        /// Asks the period service which accounting year a date falls in; Page_Load calls it once
        /// for each of the four filters.
        /// </summary>
        private int GetYear(DateTime date) {
            IPeriodService service = ServiceFactory.getService(typeof(IPeriodService)) as IPeriodService;
            return service.GetYear(date);
        }
        
        /// <summary>
        /// Both pickers must hold a value; if either is empty, an error script is registered and
        /// the method returns without calling the service.
        /// </summary>
        protected void btnOK_Click(object sender, EventArgs e) {
            string srcCode = this.refTxtBoxSrc.Value;
            string targetCode = this.refTxtBoxTarget.Value;
            string[] src = new string[2];
            string[] target = new string[2];
            if ((srcCode != "")) {
                // A value without a colon is treated as a bare id, so "1001" becomes
                // {"AA_Account", "1001"}; "AA_Account:1001" is split as it stands.
                if ((srcCode.Split(':').Length == 1)) {
                    src[0] = "AA_Account";
                    src[1] = srcCode;
                }
                else {
                    src = srcCode.Split(':');
                }
            }
            else {
                try {
                    ClientScript.RegisterStartupScript(this.GetType(), "srcError", "ShowError(\'AA_Account_SrcError\');", true);
                }
                catch (Ufida.T.EAP.ErrorInfo.BusinessException be) {
                    string msg = this.GetGlobalResourceObject("AA", be.ErrorCode).ToString();
                    ClientScript.RegisterStartupScript(this.GetType(), "showTitle", ("MessageBox.Alert(\'msg\',\'" 
                                    + (msg + "\');")), true);
                }
                return;
            }
            if ((targetCode != "")) {
                if ((targetCode.Split(':').Length == 1)) {
                    target[0] = "AA_Account";
                    target[1] = targetCode;
                }
                else {
                    target = targetCode.Split(':');
                }
            }
            else {
                try {
                    ClientScript.RegisterStartupScript(this.GetType(), "targetError", "ShowError(\'AA_Account_TargetError\');", true);
                }
                catch (Ufida.T.EAP.ErrorInfo.BusinessException be) {
                    string msg = this.GetGlobalResourceObject("AA", be.ErrorCode).ToString();
                    ClientScript.RegisterStartupScript(this.GetType(), "showTitle", ("MessageBox.Alert(\'msg\',\'" 
                                    + (msg + "\');")), true);
                }
                return;
            }
            try {
                // Only the part after the first colon is used as the id; the prefix is never
                // checked.
                AccountDTO srcAccount = this.accountService.FindById(src[1]);
                AccountDTO targetAccount = this.accountService.FindById(target[1]);
                this.accountService.CopyAccounts(srcAccount, targetAccount);
                // Clearing both pickers after a successful copy means the page comes back empty
                // for the next copy.
                this.refTxtBoxSrc.Value = null;
                this.refTxtBoxTarget.Value = null;
                ClientScript.RegisterStartupScript(this.GetType(), "showTitle", "CopySuccess();", true);
            }
            catch (Ufida.T.EAP.ErrorInfo.BusinessException be) {
                // The exception is kept in the session, and its ErrorCode selects the text from
                // the "AA" resources for the alert.
                Session["BizError"] = be;
                string msg = this.GetGlobalResourceObject("AA", be.ErrorCode).ToString();
                // Every handler uses the key "showTitle", and ASP.NET registers only one script
                // for each type and key pair.
                ClientScript.RegisterStartupScript(this.GetType(), "showTitle", ("MessageBox.Alert(\'msg\',\'" 
                                + (msg + "\');")), true);
            }
        }
        
        /// <summary>
        /// Takes the captions and tooltips of both buttons from the "AA" global resources; ToString
        /// throws if a key is missing.
        /// </summary>
        private void IntToolTip() {
            this.btnOK.ToolTip = this.GetGlobalResourceObject("AA", "ClientTip_Common_016").ToString();
            this.btnOK.Text = this.GetGlobalResourceObject("AA", "ClientTip_Common_Affirmance").ToString();
            this.btnCancel.ToolTip = this.GetGlobalResourceObject("AA", "ClientTip_Common_017").ToString();
            this.btnCancel.Text = this.GetGlobalResourceObject("AA", "ClientTip_Common_Cancel").ToString();
        }
        
        /// <summary>
        /// 初始化皮肤
        /// </summary>
        private void InitTheme() {
            // The query string is the fallback; a non-empty skin already in the session takes
            // priority over it.
            this.themeName = this.Request.QueryString["Skin"];
            try {
                // Convert.ToString returns an empty string for null, so this branch runs only when
                // the session holds a non-empty skin.
                if (((Convert.ToString(this.Session["Skin"]) != "") 
                            && (Convert.ToString(this.Session["Skin"]) != null))) {
                    UserInfo userinfo = ((UserInfo)(this.Session["UserInfo"]));
                    if ((userinfo == null)) {
                        // Without a logged-in user the page keeps the theme set in its markup.
                        return;
                    }
                    // For the "uftsystem" data source (compared in lower case) the session skin is
                    // used directly; any other source asks the skin service.
                    if ((userinfo.DataSource.ToLower() == "uftsystem")) {
                        this.themeName = Convert.ToString(this.Session["Skin"]);
                        this.Page.Theme = Convert.ToString(this.Session["Skin"]);
                    }
                    else {
                        Ufida.T.EAP.Portal.Interface.ISkin iskin = ((Ufida.T.EAP.Portal.Interface.ISkin)(Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.Portal.Interface.ISkin))));
                        System.Data.DataTable dt = iskin.GetUserSkin().DataTable;
                        if ((dt.Rows.Count != 0)) {
                            // Each row overwrites the session skin, so with several rows the last
                            // one wins; with no rows the current session value is kept.
                            foreach (DataRow row in dt.Rows) {
                                this.Session["Skin"] = row["Skin"];
                            }
                        }
                        this.themeName = Convert.ToString(this.Session["Skin"]);
                        this.Page.Theme = Convert.ToString(this.Session["Skin"]);
                    }
                    return;
                }
                // Reached only when the session has no skin: a query-string skin wins, otherwise
                // "Ufida" is used, since the else branch below cannot run once the session value
                // is null.
                if (((this.themeName != "") 
                            && (this.themeName != null))) {
                    this.Page.Theme = this.ThemeName;
                }
                else if ((this.Session["Skin"] == null)) {
                    this.themeName = "Ufida";
                    this.Page.Theme = this.themeName;
                }
                else {
                    this.themeName = Convert.ToString(this.Session["Skin"]);
                    this.Page.Theme = Convert.ToString(this.Session["Skin"]);
                }
                // Storing the result means later requests take the session branch above; for
                // example ?Skin=Blue with an empty session sets Theme and Session["Skin"] to
                // "Blue".
                this.Session["Skin"] = this.ThemeName;
            }
            catch {
            }
        }
        
        /// <summary>
        /// Plain wrapper around themeName; InitTheme reads the current value through it when it
        /// sets Page.Theme and saves the session skin.
        /// </summary>
        public string ThemeName {
            get {
                return this.themeName;
            }
            set {
                this.themeName = value;
            }
        }
    }
}
