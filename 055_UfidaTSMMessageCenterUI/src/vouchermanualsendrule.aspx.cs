/*
 * Backs a page where a user sets up and triggers a message rule for a voucher. The rule is either
 * a manual send or, when the query string carries isWF=1, a workflow notification rule. Page_Load
 * fills the send-time radio list, the associated-receiver check list and the print-template combo,
 * restoring choices from CurrentDTO on first load and keeping rule ids and templates in session
 * across postbacks. Clicking OK runs GetDTOData, ValidateData and SaveData in that order, all
 * writing into one shared voucherMessageRuleDTO; outside workflow mode RegisterMessageRule then
 * sends the message using the parameter string built in GetSendTime. Several AjaxPro methods
 * answer client-side checks about audit needs, message-channel settings and account bindings.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web.UI.WebControls;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.MessageCenter.DTO;
using Ufida.T.EAP.MessageCenter.Interface;
using Ufida.T.EAP.WebControls;
using Ufida.T.SM.MessageCenter.DTO;
using Ufida.T.SM.MessageCenter.Interface;
using Ufida.T.SM.LANVAVIA;

namespace Ufida.T.SM.MessageCenter.UI
{
    /// <summary>
    /// The AjaxPro namespace name is what client script uses to reach the members marked
    /// AjaxMethod; Page_Load registers this type so those proxies are emitted.
    /// </summary>
    [AjaxPro.AjaxNamespace("VoucherManualSendRule")]
    public class VoucherManualSendRule : Ufida.T.SM.LANVAVIA.VoucherManualSendController, IMessageCenterControl
    {
        protected System.Web.UI.WebControls.Literal Literal2;
        protected System.Web.UI.HtmlControls.HtmlHead Head1;
        protected System.Web.UI.WebControls.Literal Literal1;
        protected System.Web.UI.WebControls.RadioButtonList rdoSendTime;
        protected System.Web.UI.HtmlControls.HtmlGenericControl Fieldset1;
        protected System.Web.UI.WebControls.Literal Literal5;
        protected System.Web.UI.WebControls.CheckBoxList chkAssociateReceiver;
        protected System.Web.UI.HtmlControls.HtmlGenericControl fieldset_AccRecievers;
        protected System.Web.UI.WebControls.Literal Literal7;
        protected System.Web.UI.HtmlControls.HtmlGenericControl divOtherReceiver;
        protected System.Web.UI.WebControls.Literal Literal8;
        protected System.Web.UI.WebControls.CheckBox chkSMS;
        protected System.Web.UI.WebControls.Literal Literal9;
        protected System.Web.UI.HtmlControls.HtmlInputButton btnSetSMSTemplate;
        protected System.Web.UI.WebControls.CheckBox chkMail;
        protected System.Web.UI.WebControls.Literal Literal11;
        protected System.Web.UI.WebControls.CheckBox chkInterMessage;
        protected System.Web.UI.WebControls.Literal Literal12;
        protected System.Web.UI.WebControls.Literal Literal13;
        protected Ufida.T.EAP.WebControls.RefComboBox rcbPriority;
        protected System.Web.UI.WebControls.CheckBox chkSns;
        protected System.Web.UI.WebControls.Literal Literal20;
        protected System.Web.UI.WebControls.Literal Literal15;
        protected Ufida.T.EAP.WebControls.RefComboBox rcbSentTemplate;
        protected System.Web.UI.WebControls.Literal Literal16;
        protected System.Web.UI.WebControls.Literal Literal3;
        protected System.Web.UI.WebControls.Button btnOK;
        protected System.Web.UI.HtmlControls.HtmlInputButton btnCancel;
        protected System.Web.UI.WebControls.HiddenField hidAttachment;
        protected System.Web.UI.WebControls.HiddenField hidSendOption;
        protected System.Web.UI.WebControls.HiddenField dtoState;
        protected System.Web.UI.WebControls.HiddenField hidWFRuleID;
        protected Ufida.T.EAP.WebControls.DropDownComboList DropDownComboList1;
        protected System.Web.UI.HtmlControls.HtmlForm form2010;
        protected System.Web.UI.WebControls.Label lblShow;

        /// <summary>
        /// Both services are resolved once per page instance when it is constructed, so every
        /// handler in one request shares them.
        /// </summary>
        private Ufida.T.SM.MessageCenter.Interface.IVoucherMessageRule voucherRuleService = ServiceFactory.getService(typeof(Ufida.T.SM.MessageCenter.Interface.IVoucherMessageRule)) as Ufida.T.SM.MessageCenter.Interface.IVoucherMessageRule;
        /// <summary>
        /// Used for the send-time list and, through GetEnumItem, for every fixed enum lookup on
        /// this page.
        /// </summary>
        private Ufida.T.EAP.Interface.IEnumService enumService = ServiceFactory.getService(typeof(Ufida.T.EAP.Interface.IEnumService)) as Ufida.T.EAP.Interface.IEnumService;
        /// <summary>
        /// 保存数据时使用的formatStr
        /// </summary>
        private string FormatStr = "VoucherID:{0};SendTimeID:{1};ActionState:{2};VoucherCode:{3}";
        /// <summary>
        /// 从缓存中为finditem
        /// </summary>
        private Dictionary<string, EnumItem> enumItemCache = new Dictionary<string, EnumItem>();

        /// <summary>
        /// 当前设置DTO
        /// </summary>
        VoucherMessageRuleDTO voucherMessageRuleDTO;

        /// <summary>
        /// 保存状态
        /// </summary>
        SendState sendState;
        /// <summary>
        /// 扩展参数的modelbuilder
        /// </summary>
        string formatStr;
        /// <summary>
        /// Returns null when the request's profile is not a DefaultProfile, because of the as cast.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                return this.Context.Profile as System.Web.Profile.DefaultProfile;
            }
        }
        /// <summary>
        /// 应用程序入口
        /// </summary>
        protected System.Web.HttpApplication ApplicationInstance
        {
            get
            {
                return Context.ApplicationInstance;
            }
        }

        /// <summary>
        /// 传入的单据对象
        /// </summary>
        public RefComboBox MessageObjectControl
        {
            // This page offers no message-object selector, so callers receive null here; the same
            // holds for the other members below that return null.
            get { return null; }
        }

        /// <summary>
        /// 传入的消息类型
        /// </summary>
        public RefComboBox MessageTypeControl
        {
            get { return null; }
        }

        public string MessageTypeEnum
        {
            get { return null; }
        }

        /// <summary>
        /// 高级设置按钮，此页面没有暂时设置为null
        /// </summary>
        public System.Web.UI.HtmlControls.HtmlInputButton SearchOptionControl
        {
            get { return null; }
        }

        public System.Web.UI.WebControls.Button BtnOK
        {
            get
            {
                return btnOK;
            }
        }

        /// <summary>
        /// 短信模板按钮
        /// </summary>
        public System.Web.UI.HtmlControls.HtmlInputButton SetSMSTemplateControl
        {
            get
            {
                return this.btnSetSMSTemplate;
            }
        }

        /// <summary>
        /// The explicit implementation hands the interface the base controller's send-time button
        /// instead of a control declared on this page.
        /// </summary>
        System.Web.UI.HtmlControls.HtmlInputButton IMessageCenterControl.SendTimeControl
        {
            get
            {
                return base.SendTimeControl;
            }
        }

        /// <summary>
        /// ChkControlSendNum
        /// </summary>
        public System.Web.UI.HtmlControls.HtmlInputCheckBox ChkControlSendNum
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// ChkInterMessage
        /// </summary>
        public System.Web.UI.WebControls.CheckBox ChkInterMessage
        {
            get
            {
                return chkInterMessage;
            }
        }

        /// <summary>
        /// ChkMail
        /// </summary>
        public System.Web.UI.WebControls.CheckBox ChkMail
        {
            get
            {
                return chkMail;
            }
        }

        /// <summary>
        /// ChkSMS
        /// </summary>
        public System.Web.UI.WebControls.CheckBox ChkSMS
        {
            get
            {
                return chkSMS;
            }
        }

        /// <summary>
        /// RcbPriority
        /// </summary>
        public RefComboBox RcbPriority
        {
            get
            {
                return rcbPriority;
            }
        }

        /// <summary>
        /// TxtMessageCode
        /// </summary>
        public System.Web.UI.WebControls.TextBox TxtMessageCode
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// TxtMessageName
        /// </summary>
        public System.Web.UI.WebControls.TextBox TxtMessageName
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// TxtSendNum
        /// </summary>
        public System.Web.UI.WebControls.TextBox TxtSendNum
        {
            get
            {
                return null;
            }
        }

        /// <summary>
        /// 关联接受者控件
        /// </summary>
        public System.Web.UI.WebControls.CheckBoxList AccReceiversControl
        {
            get
            {
                return chkAssociateReceiver;
            }
        }

        /// <summary>
        /// 消息接受者控件
        /// </summary>
        public System.Web.UI.HtmlControls.HtmlGenericControl AccReceiversContainer
        {
            get
            {
                return fieldset_AccRecievers;
            }
        }

        /// <summary>
        /// 其他接受者的控件
        /// </summary>
        public System.Web.UI.HtmlControls.HtmlGenericControl GridContainer
        {
            get
            {
                return divOtherReceiver;
            }
        }

        /// <summary>
        /// 消息优先级的控件
        /// </summary>
        public RefComboBox PriorityControl
        {
            get
            {
                return this.rcbPriority;
            }
        }

        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                Ufida.T.LANVAVIA.Util.HelpControl.PutContainer(this.Form, System.Web.HttpContext.Current.Request.Url.ToString());
                new Ufida.T.SM.LANVAVIA.Base.BasePage().RegCtlCss(this);
                // Runs on every load, postbacks included, so the AjaxMethod members stay callable
                // from script after each round trip.
                AjaxPro.Utility.RegisterTypeForAjaxNonDefaultScript(typeof(VoucherManualSendRule));
                
                // In workflow mode the OK and cancel buttons and Fieldset1 are hidden with
                // display:none rather than removed, so they are still rendered and can still post
                // back.
                if (this.Request.QueryString["isWF"] == "1")
                {
                    this.BtnOK.Text = ResourceHelper.GetResourceValue("SM", "MC_CommonOK");
                    this.BtnOK.Style.Add("display", "none");
                    this.btnCancel.Style.Add("display", "none");
                    Fieldset1.Style.Add("display", "none");
                    // On postbacks the auditor item built on first load is taken from session and
                    // added back when the list lacks an equal item, so that choice stays
                    // available.
                    if (System.Web.HttpContext.Current.Session["nextLevelAuditor"] != null)
                    {
                        ListItem assistAuditor = System.Web.HttpContext.Current.Session["nextLevelAuditor"] as ListItem;
                        if (!AccReceiversControl.Items.Contains(assistAuditor))
                        {
                            AccReceiversControl.Items.Add(assistAuditor);
                        }
                    }
                    // These fixed receiver ids are stripped from the list in workflow mode; the
                    // literals are lowercase and each item value is lowercased before comparing,
                    // so matching ignores case.
                    List<string> defaultOption = new List<string>() { 
                        "59a0a8a1-355a-4985-8800-3470a5550c21",
                        "b4f54021-37d5-4271-a971-027dc6a7a531",
                        "22bf4b00-f3c3-4aa3-8cee-f6b1337a1f31",
                        "3e7d15e7-cba2-4a50-a421-62718b11d559",
                        "5cffaea5-2b70-40a5-ba81-0442d57ec159"
                    };
                    foreach (string item in defaultOption)
                    {
                        // Only the first matching item per id is removed; the break also stops the
                        // loop from reading a shifted index after Remove.
                        for (int i = 0; i < AccReceiversControl.Items.Count; i++)
                        {
                            if (item==AccReceiversControl.Items[i].Value.ToLower())
                            {
                                AccReceiversControl.Items.Remove(AccReceiversControl.Items[i]);
                                break;
                            }
                        }
                    }

                }
                // Cleared on every load and set only after a successful save in btnOK_Click, so a
                // rule id from an earlier request is not echoed back.
                this.hidWFRuleID.Value = "";
                if (!IsPostBack)
                {

                    // Builds the next-level auditor receiver from a fixed enum item and preselects
                    // it when CurrentDTO.AssociateReceiver contains its id, compared
                    // case-insensitively as a substring.
                    if (this.Request.QueryString["isWF"] == "1")
                    {
                        EnumItem nextAuditItem = enumService.getEnumItem("5B9BAFCA-8128-4E84-9F36-D3DFEBDABE4A");
                        ListItem item = new ListItem();
                        item.Text = nextAuditItem.Name;
                        item.Value = nextAuditItem.Id;
                        item.Enabled = true;
                        if (CurrentDTO != null && CurrentDTO.AssociateReceiver.ToLower().Contains(nextAuditItem.Id.ToLower()))
                        {
                            item.Selected = true;
                        }

                        // When an equal item already exists it is removed and the new one
                        // appended, so the list ends with this item carrying the freshly computed
                        // Selected state.
                        if (!AccReceiversControl.Items.Contains(item))
                        {
                            AccReceiversControl.Items.Add(item);
                        }
                        else
                        {
                            AccReceiversControl.Items.Remove(item);
                            AccReceiversControl.Items.Add(item);
                        }
                        System.Web.HttpContext.Current.Session["nextLevelAuditor"] = item;
                        // InitSendTime preselects the send-time item whose id equals
                        // IdMessageType, so this assignment decides the default choice in workflow
                        // mode.
                        this.IdMessageType =  "D901B2CE-FB97-49AD-89E3-62904ED65AED";
                    }
                    // Runs only on first load, so the send-time list and template combo are not
                    // filled a second time on postbacks.
                    InitSendTime(rdoSendTime, "4AB5F2DF-D549-46E2-A7EF-BBAB02B909D7", this.IdMessageType);
                    LoadPrintTemplate();
                    // Channel checkboxes and session entries are restored only when an existing
                    // rule is being edited.
                    if (CurrentDTO != null)
                    {
                        LoadDTOData();
                    }
                    // Storing the rule id lets later requests restore IdMessageRule when the base
                    // property comes back empty.
                    System.Web.HttpContext.Current.Session["idMessageRule"] = this.IdMessageRule;
                    //绑定数据账套单据需后审批才能签收
                    if (CurrentVoucherTypeDTO != null && !CurrentVoucherTypeDTO.IsNeedAudit)
                    {
                        // For voucher types that do not need audit this receiver is both unchecked
                        // and disabled, overriding any earlier selection.
                        ListItem signReceiveItem = chkAssociateReceiver.Items.FindByValue("3e7d15e7-cba2-4a50-a421-62718b11d559");
                        if (signReceiveItem != null)
                        {
                            signReceiveItem.Selected = signReceiveItem.Enabled = false;
                        }
                    }
                }
                // Falls back first to the id stored in session, then to a brand-new ObjectID, so
                // IdMessageRule is filled whenever this block completes.
                if (string.IsNullOrEmpty(this.IdMessageRule))
                {
                    if (System.Web.HttpContext.Current.Session["idMessageRule"] != null)
                    {
                        this.IdMessageRule = System.Web.HttpContext.Current.Session["idMessageRule"].ToString();
                    }
                    else
                    {
                        this.IdMessageRule = ObjectID.NewObjectID().ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                // Any failure during load is rendered as a page message instead of propagating out
                // of the page.
                Ufida.T.BAP.Web.ExceptionHandler.ExceptionHandlerEngine.RenderPageMessage(ex, this);
            }
        }
        /// <summary>
        /// 初始化发送时间
        /// </summary>
        private void InitSendTime(RadioButtonList chkSendTime, string idEnum, string idMessageType)
        {
            EnumItem[] enumitem = enumService.GetEnumItems(idEnum, 0);
            foreach (EnumItem item in enumitem)
            {
                // The item with this fixed id is left out only when the IsWF query value is
                // absent; QueryString lookups ignore key case, so isWF and IsWF name the same
                // value.
                if (!(Request.QueryString["IsWF"] == null && string.Equals(item.Id, "D901B2CE-FB97-49AD-89E3-62904ED65AED", StringComparison.OrdinalIgnoreCase)))
                {
                    ListItem chkItem = new ListItem();
                    chkItem.Text = item.Name;
                    chkItem.Value = item.Id;

                    // An item matching idMessageType is flagged, otherwise one with the fixed
                    // default id is; if both occur, each is flagged and the list reports the first
                    // flagged item as SelectedValue, which LoadBaseData reads on save.
                    if (string.Equals(item.Id, idMessageType, StringComparison.OrdinalIgnoreCase))
                    {
                        chkItem.Selected = true;
                    }
                    else if (string.Equals(item.Id, "224EC2F1-9150-4279-B708-FBA656A6E06E", StringComparison.OrdinalIgnoreCase))
                    {
                        chkItem.Selected = true;
                    }

                    //非后审批判断
                    if (CurrentVoucherTypeDTO != null && !CurrentVoucherTypeDTO.IsNeedAudit && string.Equals(item.Id, "05C61B9B-0098-4AE8-A179-40FFDFB588A1", StringComparison.OrdinalIgnoreCase))
                    {
                        // Disabled but still added, so the option is shown yet cannot be chosen
                        // for voucher types without audit.
                        chkItem.Enabled = false;
                    }

                    chkSendTime.Items.Add(chkItem);
                }
            }
        }

        /// <summary>
        /// 加载DTO数据
        /// </summary>
        private void LoadDTOData()
        {
            IMessageCenterService msgCenterService = ServiceFactory.getService(typeof(IMessageCenterService)) as IMessageCenterService;
            // A channel stored on the rule is checked again only when the account still has
            // matching settings, so SMS or mail stays unchecked if its settings are missing.
            if (CurrentDTO.SMS)
            {
                SMSettings dto = msgCenterService.GetSettings(typeof(SMSettings)) as SMSettings;
                if (dto != null)
                {
                    chkSMS.Checked = true;
                    btnSetSMSTemplate.Disabled = false;
                    if (CurrentDTO.SMSTemplateDTO != null)
                    {
                        // userInfo may not be populated yet, so it is read from session; the
                        // template is then parked in session under the user's id, where
                        // GetSMSTemplate picks it up on save.
                        if (userInfo == null)
                        {
                            userInfo = (UserInfo)this.Session["UserInfo"];
                        }
                        IdSMSTemplate = CurrentDTO.SMSTemplateDTO.ID.ToString();
                        this.Session[userInfo.UserID + "_SMSTemplateDTO"] = CurrentDTO.SMSTemplateDTO;
                    }
                }
            }
            if (CurrentDTO.Mail)
            {
                EmailSettings dto = msgCenterService.GetSettings(typeof(EmailSettings)) as EmailSettings;
                if (dto != null)
                {
                    chkMail.Checked = true;
                }
            }
            if (CurrentDTO.InternalMessage)
            {
                chkInterMessage.Checked = true;
                rcbPriority.Enabled = true;
            }
            if (CurrentDTO.Sns)
            {
                chkSns.Checked = true;
            }
            // SearchWhere, not SearchPlan, is what goes into session, under the user-keyed
            // MessageSearchSql entry.
            if (CurrentDTO.SearchPlan != null)
            {
                if (userInfo == null)
                {
                    userInfo = (UserInfo)this.Session["UserInfo"];
                }
                this.Session[userInfo.UserID + "_MessageSearchSql"] = CurrentDTO.SearchWhere;
            }
        }

        /// <summary>
        /// 按钮OK点击事件
        /// </summary>
        protected void btnOK_Click(object sender, EventArgs e)
        {
            // The order is required: GetDTOData builds voucherMessageRuleDTO, ValidateData checks
            // it and SaveData persists it; any exception skips the remaining steps and goes to
            // HandleException.
            try
            {
                GetDTOData();
                ValidateData();
                SaveData();
                // Exposes the saved rule id in a hidden field so page script can read it after the
                // postback, which matters in workflow mode where no message is sent here.
                this.hidWFRuleID.Value = voucherMessageRuleDTO.ID.ToString();
                // Only outside workflow mode is the message sent right away and a success alert
                // shown.
                if (Request.QueryString["IsWF"] == null)
                {
                    RegisterMessageRule();
                    MessageAlert(ResourceHelper.GetResourceValue("SM", "SM_MessageCenter_SendSuccess"));
                }
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }


        private void HandleException(Exception ex)
        {
            // Turns an exception into a page alert; any error raised while doing so is swallowed
            // by the empty catch.
            try
            {
                string strEx = string.Empty;
                if (ex is BusinessException)
                {
                    // On business errors the template and search settings are put back in session
                    // if missing, because GetSMSTemplate consumes the session template; a retried
                    // save then finds them again.
                    if (this.voucherMessageRuleDTO != null)
                    {
                        if (this.Session[userInfo.UserID + "_SMSTemplateDTO"] == null)
                        {
                            this.Session[userInfo.UserID + "_SMSTemplateDTO"] = this.voucherMessageRuleDTO.SMSTemplateDTO;
                        }
                        if (this.Session[userInfo.UserID + "_MessageSearchPlan"] == null)
                        {
                            this.Session[userInfo.UserID + "_MessageSearchPlan"] = this.voucherMessageRuleDTO.SearchPlan;
                        }
                        if (this.Session[userInfo.UserID + "_MessageSearchSql"] == null)
                        {
                            this.Session[userInfo.UserID + "_MessageSearchSql"] = this.voucherMessageRuleDTO.SearchWhere;
                        }
                    }
                    // The exception's error code doubles as the resource key, and the alert stays
                    // open so the user can correct the input and retry.
                    strEx = ResourceHelper.GetResourceValue("SM", (ex as BusinessException).ErrorCode);
                    MessageAlertWithNoClose(strEx);
                    return;
                }
                else if (ex is System.Runtime.Remoting.RemotingException)
                {
                    // Remoting errors are unwrapped recursively to the innermost cause before any
                    // message is shown.
                    if (ex.InnerException != null)
                    {
                        HandleException(ex.InnerException);
                        return;
                    }
                    else
                    {
                        // Line breaks and both quote kinds are stripped because MessageAlert
                        // embeds the text in a single-quoted script string.
                        strEx = ex.Message.Replace("\n", "").Replace("\r", "").Replace("'", "").Replace("\"", "");
                    }
                }
                else
                {
                    strEx = ex.Message.Replace("\n", "").Replace("\r", "").Replace("'", "").Replace("\"", "");
                }
                MessageAlert(strEx);
            }
            catch
            {
            }
        }

        /// <summary>
        /// 注册单据消息规则
        /// </summary>
        private void RegisterMessageRule()
        {

            // Sends only when the id query value is present and not the literal undefined,
            // compared without regard to case; for example ?id=undefined does nothing.
            if (!string.IsNullOrEmpty(this.Request.QueryString["id"]) &&
                !this.Request.QueryString["id"].Equals("undefined", StringComparison.OrdinalIgnoreCase))
            {
                // Falls back to CurrentDTO when no rule was built in this request, and returns
                // without sending when neither exists.
                if (this.voucherMessageRuleDTO == null)
                {
                    if (this.CurrentDTO != null)
                    {
                        this.voucherMessageRuleDTO = this.CurrentDTO;
                    }
                    else
                    {
                        return;
                    }
                }
                IVoucherMessageRule voucherMsgRule = ServiceFactory.getService(typeof(IVoucherMessageRule)) as IVoucherMessageRule;

                // formatStr still holds a {0} placeholder from GetSendTime; this second Format
                // puts the voucher id there and turns doubled braces back into single ones.
                // Example:
                // VoucherID:{0};SendTimeID:S;ActionState:Save;VoucherCode:A{{1}};ByManual:1 with
                // id 12;3 becomes
                // VoucherID:123;SendTimeID:S;ActionState:Save;VoucherCode:A{1};ByManual:1.
                formatStr = string.Format(formatStr, ToParamValue(this.Request.QueryString["id"]));

                voucherMsgRule.SendMessage(voucherMessageRuleDTO.ID.ToString(), formatStr);
            }
        }

        /// <summary>
        ///保存或更新数据 
        /// </summary>
        private void SaveData()
        {


            // Workflow rules get a fixed category, use their own id as both code and name, and
            // carry no send time of their own.
            if (Request.QueryString["IsWF"] == "1")
            {
                voucherMessageRuleDTO.Category = GetEnumItem("5BEE1A59-3F7A-418F-99E0-40B04E472756");
                this.voucherMessageRuleDTO.Code = voucherMessageRuleDTO.ID.ToString();
                this.voucherMessageRuleDTO.Name = voucherMessageRuleDTO.ID.ToString();
                voucherMessageRuleDTO.SendTime = null;

                // Without RuleID a new rule is created; with one, CreateBeforeDelete is used,
                // which matches LoadBaseData building a fresh DTO only when RuleID is absent.
                if (Request.QueryString["RuleID"] == null)
                {

                    voucherRuleService.Create(voucherMessageRuleDTO);
                    return;
                }
                else
                {

                    voucherRuleService.CreateBeforeDelete(voucherMessageRuleDTO);
                    return;
                }
            }
            else if (this.CurrentDTO != null)
            {
                // Outside workflow mode an existing rule loaded into CurrentDTO goes through
                // CreateBeforeDelete, and a new one goes through Create.
                voucherRuleService.CreateBeforeDelete(voucherMessageRuleDTO);
            }
            else
            {
                voucherRuleService.Create(voucherMessageRuleDTO);
            }
        }

        /// <summary>
        /// 获取DTO数据
        /// 用于保存操作
        /// </summary>
        private void GetDTOData()
        {
            // LoadBaseData must run first because it creates or picks voucherMessageRuleDTO;
            // GetSMSTemplate depends on SMS from LoadSendTypeData and IdmessageObject from
            // LoadBaseData.
            LoadBaseData();
            GetAccReceivers();
            LoadSendTypeData();
            GetSendTime();
            GetSMSTemplate();
            IList<MessageReceiversDTO> receivers = GetReceivers();
            // A null from GetReceivers means the receiver table had no rows, so any receivers
            // carried over from CurrentDTO are cleared.
            if (receivers != null)
            {
                this.voucherMessageRuleDTO.MessageReceiversDTOs = receivers;
            }
            else
            {
                this.voucherMessageRuleDTO.MessageReceiversDTOs.Clear();
            }
        }

        /// <summary>
        /// 针对特殊情况的验证
        /// </summary>
        private void ValidateData()
        {
            // A rule must name at least one grid receiver or one associated receiver;
            // GetAccReceivers leaves an empty string when nothing is checked.
            if (this.voucherMessageRuleDTO.MessageReceiversDTOs.Count == 0
                   && string.IsNullOrEmpty(this.voucherMessageRuleDTO.AssociateReceiver))
            {
                throw new BusinessException("SM_MessageCenter_RecieverIsNotNull");//接收人不能为空         
            }
        }

        /// <summary>
        /// 获取发送时间
        /// </summary>
        private void GetSendTime()
        {
            string states = Request.QueryString["state"];
            string auditor = Request.QueryString["auditor"];
            string VoucherCode = Request.QueryString["voucherCode"];
            EnumItem sendTimeEnum = null;
            // A state value of save, in any case, marks a send on save with the Open state; any
            // other value, a missing one included, is treated as an audit send.
            string state = "";

            //判断是否保存时手动发单据而发消息
            if (string.Equals(states, "save", StringComparison.OrdinalIgnoreCase))
            {
                sendState = SendState.Open;
                state = "Save";
                sendTimeEnum = GetEnumItem("94F00FC8-BCB7-438F-8EA9-39C0B43C757F");
            }
            else
            {
                sendState = SendState.Audit;
                state = "Audit";
                sendTimeEnum = GetEnumItem("0BAD080E-7013-4933-9B21-02A27E7EB6A2");
            }

            // 发布工作流的审核通知
            if (Request.QueryString["IsWF"] == "1")
            {
                // Workflow mode swaps in its own send-time enum but keeps the Save or Audit state
                // chosen above, and omits the ByManual flag.
                sendTimeEnum = GetEnumItem("A2CF2332-FD60-4F9B-ACB8-E0CE3CB4145C");
            }
            else
            {
                // The suffix is appended to the instance field itself, so the template used below
                // ends with ;ByManual:1 in manual mode.
                FormatStr += ";ByManual:" + "1";
            }

            string sendTimeID = sendTimeEnum.Id.ToString();
            // The literal {0} is passed as the first argument, so the voucher id slot survives as
            // a placeholder for RegisterMessageRule. Voucher code and auditor go through
            // ToFormatParamValue so their braces survive that second Format. Example: state=audit
            // and voucherCode=V;1 give VoucherID:{0};SendTimeID: followed by the enum id, then
            // ;ActionState:Audit;VoucherCode:V1;ByManual:1.
            formatStr = string.Format(FormatStr, "{0}", sendTimeID, state, ToFormatParamValue(VoucherCode));
            if (!string.IsNullOrEmpty(auditor))
            {
                formatStr += ";Auditor:" + ToFormatParamValue(auditor);
            }

            // Any existing send-time rows are dropped and replaced by this single new row tied to
            // the rule id.
            VoucherMessageSendTimeDTO dto = new VoucherMessageSendTimeDTO();
            dto.Status = Ufida.T.EAP.Domains.DTOStatus.New;
            //进入页面设置了此属性,界面上选择手动发送单据消息时调用
            //这里默认为此项，让系统发送单据消息
            dto.SendTime = sendTimeEnum;
            dto.IdSM_VoucherMessageRule = voucherMessageRuleDTO.ID;
            if (voucherMessageRuleDTO.VoucherMessageSendTimeDTOs == null)
            {
                voucherMessageRuleDTO.VoucherMessageSendTimeDTOs = new List<VoucherMessageSendTimeDTO>();
            }
            else
            {
                voucherMessageRuleDTO.VoucherMessageSendTimeDTOs.Clear();
            }
            voucherMessageRuleDTO.VoucherMessageSendTimeDTOs.Add(dto);
        }

        /// <summary>
        /// 加载基础数据，非设置项
        /// </summary>
        private void LoadBaseData()
        {
            // A fresh DTO with a new ObjectID is built when nothing is being edited, or in
            // workflow mode without RuleID; otherwise the loaded CurrentDTO is updated in place.
            if (this.CurrentDTO == null ||
                (Request.QueryString["IsWF"] == "1" && Request.QueryString["RuleID"] == null))
            {
                voucherMessageRuleDTO = new VoucherMessageRuleDTO();
                voucherMessageRuleDTO.ID = ObjectID.NewObjectID();
            }
            else
            {
                voucherMessageRuleDTO = CurrentDTO;
            }
            // The selected send-time radio value becomes the rule's MessageType; with nothing
            // selected SelectedValue is an empty string, which GetEnumItem looks up as is.
            string idSendTime = rdoSendTime.SelectedValue;
            voucherMessageRuleDTO.MessageType = GetEnumItem(idSendTime);
            voucherMessageRuleDTO.Name = ResourceHelper.GetResourceValue("SM", "SM_MC_VoucherManualSend");
            voucherMessageRuleDTO.IdmessageObject = IdMessageObject;
            // An empty combo value keeps whatever template the DTO already had.
            if (!string.IsNullOrEmpty(rcbSentTemplate.Value))
                this.voucherMessageRuleDTO.Template = rcbSentTemplate.Value;
            voucherMessageRuleDTO.Category = GetEnumItem("DF895FA7-F914-42C2-81C1-BFA859117D70");
            // userInfo must already be set here; unlike LoadDTOData, this method does not read it
            // from session.
            voucherMessageRuleDTO.Iduser = userInfo.UserID;

        }

        /// <summary>
        /// 加载消息发送类型的数据
        /// </summary>
        private void LoadSendTypeData()
        {
            voucherMessageRuleDTO.SMS = chkSMS.Checked;
            voucherMessageRuleDTO.Mail = chkMail.Checked;
            voucherMessageRuleDTO.InternalMessage = chkInterMessage.Checked;
            voucherMessageRuleDTO.Sns = chkSns.Checked;
            // Priority is taken only when internal messages are on, so an edited rule otherwise
            // keeps its previous priority.
            if (chkInterMessage.Checked)
            {
                voucherMessageRuleDTO.Priority = GetEnumItem(rcbPriority.Value);
            }
            voucherMessageRuleDTO.Category = GetEnumItem("DF895FA7-F914-42C2-81C1-BFA859117D70");
        }
        /// <summary>
        /// 获取短信模板
        /// </summary>
        private void GetSMSTemplate()
        {
            if (voucherMessageRuleDTO.SMS)
            {
                // A template parked in session wins and is removed after use, so it is applied to
                // one save only.
                if (this.Session[userInfo.UserID + "_SMSTemplateDTO"] != null)
                {
                    SMSTemplateDTO msgTemplate = (SMSTemplateDTO)this.Session[userInfo.UserID + "_SMSTemplateDTO"];
                    voucherMessageRuleDTO.SMSTemplateDTO = msgTemplate;
                    //清除
                    this.Session[userInfo.UserID + "_SMSTemplateDTO"] = null;
                    return;
                }

                // Otherwise the template defined for the message object is used; it must exist and
                // have non-empty SelectFields, else the save stops with a business error.
                ISMSTemplate smsTemplate = ServiceFactory.getService(typeof(ISMSTemplate)) as ISMSTemplate;
                voucherMessageRuleDTO.SMSTemplateDTO = smsTemplate.FindDtoByObject(this.voucherMessageRuleDTO.IdmessageObject.ToString());
                if (voucherMessageRuleDTO.SMSTemplateDTO != null && !string.IsNullOrEmpty(voucherMessageRuleDTO.SMSTemplateDTO.SelectFields))
                {
                    // The fetched template gets a new ObjectID and a fixed message type before it
                    // stays attached to the rule.
                    voucherMessageRuleDTO.SMSTemplateDTO.ID = ObjectID.NewObjectID();
                    voucherMessageRuleDTO.SMSTemplateDTO.MessageType = GetEnumItem("5BEE1A59-3F7A-418F-99E0-40B04E472756");
                }
                else
                {
                    throw new BusinessException("SM_MC_SMSTemplateIsNotNull");
                }
            }
        }
        /// <summary>
        /// 获取接受者
        /// </summary>
        private IList<MessageReceiversDTO> GetReceivers()
        {
            // Returns null when GetUFTable on gh has no rows; otherwise it returns a list, which
            // is empty when every row is filtered out.
            if (this.gh.GetUFTable().Count > 0)
            {
                IList<MessageReceiversDTO> dtoList = this.gh.GetDtoList<MessageReceiversDTO>();
                IList<MessageReceiversDTO> msgReceiverDto = new List<MessageReceiversDTO>();
                foreach (MessageReceiversDTO item in dtoList)
                {
                    // Rows marked Delete are skipped, as are rows with no person, user, member,
                    // email or phone.
                    if (item.Status == Ufida.T.EAP.Domains.DTOStatus.Delete)
                    {
                        continue;
                    }
                    else if (item.PersonDTO != null || item.UserDTO != null || item.MemberDTO != null
                        || !string.IsNullOrEmpty(item.Email) || !string.IsNullOrEmpty(item.Phone))
                    {
                        // Each kept row is copied into a new DTO with a new id linked to the
                        // current rule, so saved receivers never reuse the row's id.
                        MessageReceiversDTO msgReciever = new MessageReceiversDTO();
                        msgReciever.ID = ObjectID.NewObjectID();
                        if (item.PersonDTO != null)
                        {
                            msgReciever.IdpersonDTO = item.PersonDTO.ID;
                            msgReciever.PersonCode = item.PersonDTO.Code;
                            msgReciever.PersonName = item.PersonDTO.Name;
                            msgReciever.Department = item.Department;
                        }
                        msgReciever.Email = item.Email;
                        msgReciever.Phone = item.Phone;
                        if (item.UserDTO != null)
                        {
                            msgReciever.IduserDTO = item.UserDTO.ID;
                            msgReciever.UserAccount = item.UserDTO.Name;
                            msgReciever.UserName = item.UserDTO.PersonName;
                        }
                        msgReciever.IdmessageRule = voucherMessageRuleDTO.ID;
                        msgReciever.MessageType = GetEnumItem("DF895FA7-F914-42C2-81C1-BFA859117D70");
                        if (item.MemberDTO != null)
                        {
                            msgReciever.IdMember = item.MemberDTO.ID;
                        }
                        msgReceiverDto.Add(msgReciever);
                    }
                }
                return msgReceiverDto;
            }
            return null;
        }

        /// <summary>
        /// Get Print Template
        /// </summary>
        private void LoadPrintTemplate()
        {
            // Turns the print templates for printTemplateName into enum items for the template
            // combo and preselects the one whose id equals CurrentDTO.Template.
            Ufida.T.EAP.Print.Interface.IPrintService service = ServiceFactory.getService(typeof(Ufida.T.EAP.Print.Interface.IPrintService)) as Ufida.T.EAP.Print.Interface.IPrintService;
            IList<Ufida.T.EAP.Print.DTO.PrintTemplateDTO> templateList = service.GetSelectTemplateList(this.printTemplateName);
            List<EnumItem> printEnumItems = new List<EnumItem>();
            foreach (Ufida.T.EAP.Print.DTO.PrintTemplateDTO dto in templateList)
            {
                EnumItem enumTemplate = new EnumItem();
                enumTemplate.Name = dto.Title;
                enumTemplate.Id = dto.ID.ToString();
                printEnumItems.Add(enumTemplate);
                if (CurrentDTO != null && CurrentDTO.Template == dto.ID.ToString())
                {
                    rcbSentTemplate.Text = dto.Title;
                    rcbSentTemplate.Value = dto.ID.ToString();
                }
            }
            rcbSentTemplate.EnumItems = printEnumItems;
            rcbSentTemplate.EnumName = "PrintTemplate";
        }

        /// <summary>
        /// 获取关联接受者
        /// </summary>
        private void GetAccReceivers()
        {
            // Checked values are joined with a trailing semicolon; for example, checked a and b
            // give a;b; and none gives an empty string.
            StringBuilder sb = new StringBuilder();
            foreach (ListItem item in chkAssociateReceiver.Items)
            {
                if (item.Selected)
                {
                    sb.Append(item.Value + ";");
                }
            }
            voucherMessageRuleDTO.AssociateReceiver = sb.ToString();
        }

        /// <summary>
        /// npage调用是否必输
        /// </summary>
        [AjaxPro.AjaxMethod]
        public bool IsNeedAudit(string menuCode)
        {
            Ufida.T.SM.VoucherSetting.Interface.IVoucherTypeService service = ServiceFactory.getService(typeof(Ufida.T.SM.VoucherSetting.Interface.IVoucherTypeService)) as Ufida.T.SM.VoucherSetting.Interface.IVoucherTypeService;

            // Single quotes are doubled before the code goes into the filter, so A'B becomes
            // code='A''B'; a null code is treated as empty.
            string where = string.Format(" code='{0}'", (menuCode ?? string.Empty).Replace("'", "''"));
            System.Collections.IList list = service.FindList(where);

            // Returns false when no voucher type matches; otherwise the first match's IsNeedAudit
            // decides.
            return list.Count > 0 && (list[0] as Ufida.T.SM.VoucherSetting.DTO.VoucherTypeDTO).IsNeedAudit;
        }

        [AjaxPro.AjaxMethod]
        public int GetSmsServiceType() {
            // Returns the configured SMS service type, or 0 when no SMS settings exist.
            IMessageCenterService msgCenterService = ServiceFactory.getService(typeof(IMessageCenterService)) as IMessageCenterService;
            SMSettings dto = msgCenterService.GetSettings(typeof(SMSettings)) as SMSettings;
            if (dto != null) {
                return dto.ServiceType;
            }
            return 0;
        }

        /// <summary>
        /// 判断账套是否开通某消息类型
        /// </summary>
        [AjaxPro.AjaxMethod]
        public bool CheckSettings(string strMessageType) {
            // Empty input and the literal undefine return false without a service call.
            if (string.IsNullOrEmpty(strMessageType) || strMessageType == "undefine") {
                return false;
            }
            IMessageCenterService msgCenterService = ServiceFactory.getService(typeof(IMessageCenterService)) as IMessageCenterService;
            MessageType msgType = MessageType.Email;
            // The client passes a checkbox id and case is ignored; chkmail, as well as any id not
            // listed, maps to Email.
            switch (strMessageType.ToLower()) { 
                case "chkmail":
                    break;
                case "chkintermessage":
                    msgType = MessageType.InnerMsg;
                    break;
                case "chksms":
                    msgType = MessageType.SMS;
                    break;
                default:
                    msgType = MessageType.Email;
                    break;
            }
            return msgCenterService.CheckSettings(msgType);
        }

        /// <summary>
        /// 会计云开通接口判断是否已经开通了云ESN
        /// </summary>
        [AjaxPro.AjaxMethod]
        public bool CheckESNOpen() {
            // Reads UserInfo from session and asks the account service about that account id, so a
            // logged-in session is required.
            IAccount service = ServiceFactory.getService(typeof(IAccount)) as IAccount;
            UserInfo information = System.Web.HttpContext.Current.Session["UserInfo"] as UserInfo;
            bool isBandCloud = service.CheckHasBindEns(information.AccountID);
            return isBandCloud;
        }

        /// <summary>
        /// 是否为合作伙伴空间
        /// </summary>
        [AjaxPro.AjaxMethod]
        public bool IsPartnerSpaceByMenuCode(string menuCode)
        {
            bool isPartnerSpace = false;
            if (string.IsNullOrEmpty(menuCode))
            {
                return isPartnerSpace;
            }
            // Only the menu code SA03, compared without regard to case, triggers the account
            // check; every other code yields false.
            if (string.Compare(menuCode, "SA03", true) == 0)
            {
                UserInfo information = (UserInfo)System.Web.HttpContext.Current.Session["UserInfo"];
                IAccount service = ServiceFactory.getService(typeof(IAccount)) as IAccount;
                isPartnerSpace = service.CheckHasBindPartnerSpace(information.AccountID);
            }
            return isPartnerSpace;
        }


        /// <summary>
        /// 消息不关闭提示
        /// </summary>
        private void MessageAlertWithNoClose(string message)
        {
            // The message is placed inside a single-quoted script call, so it must contain no
            // single quote or line break.
            this.lblShow.Text = "<script language='javascript'>PageAlertNoClose('" + message + "');</script>";
        }
        /// <summary>
        /// 提示信息
        /// </summary>
        private void MessageAlert(string message)
        {
            // Writes the same kind of script block into lblShow, but calls PageAlert instead.
            this.lblShow.Text = "<script language='javascript'>PageAlert('" + message + "');</script>";
        }

        /// <summary>
        /// 参数值中去掉分隔符
        /// </summary>
        private static string ToParamValue(string value)
        {
            // Semicolons are removed because the parameter string uses them between key:value
            // pairs; null passes through unchanged.
            return value == null ? null : value.Replace(";", string.Empty);
        }

        /// <summary>
        /// 参数值中去掉分隔符，并转义格式化占位符
        /// </summary>
        private static string ToFormatParamValue(string value)
        {
            // Braces are doubled so a later string.Format restores the original text; for example,
            // a{b} becomes a{{b}} here and a{b} again after formatting.
            return value == null ? null : ToParamValue(value).Replace("{", "{{").Replace("}", "}}");
        }

        /// <summary>
        /// 获取枚举类型并缓存
        /// </summary>
        private EnumItem GetEnumItem(string idEnumItem)
        {
            // Caches by exact id string per page instance, so each id costs one service call; keys
            // are case-sensitive and a null id throws.
            EnumItem enumItem;
            if (this.enumItemCache.TryGetValue(idEnumItem, out enumItem))
            {
                return enumItem;
            }
            // The service result is cached even when it is null, so a missing item is not
            // requested again.
            return this.enumItemCache[idEnumItem] = this.enumService.getEnumItem(idEnumItem);
        }
    }
}
