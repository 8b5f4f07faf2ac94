using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.SM.LANVAVIA;
using Ufida.T.SM.MessageCenter.DTO;
using Ufida.T.SM.MessageCenter.Interface;
using Ufida.T.SM.VoucherSetting.DTO;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Aop;

namespace Ufida.T.SM.MessageCenter.UI
{
    /// <summary>
    /// AjaxPro exposes the methods marked AjaxMethod to client script under the "SMSTemplate"
    /// namespace; Page_Load registers the class with AjaxPro on every request so the client proxy
    /// is emitted.
    /// </summary>
    [AjaxPro.AjaxNamespace("SMSTemplate")]
    public class SMSTemplate : System.Web.UI.Page
    {
        protected global::System.Web.UI.WebControls.Literal Literal1;
        protected global::System.Web.UI.WebControls.ListBox lstDataItem;
        protected global::System.Web.UI.HtmlControls.HtmlInputButton imgVoucher;
        protected global::System.Web.UI.WebControls.Literal Literal24;
        protected global::System.Web.UI.WebControls.TextBox txtVoucher;
        protected global::System.Web.UI.HtmlControls.HtmlImage Img3;
        protected global::System.Web.UI.WebControls.RequiredFieldValidator RequiredFieldValidator2;
        protected global::System.Web.UI.HtmlControls.HtmlImage Img1;
        protected global::System.Web.UI.WebControls.CustomValidator lengthvalid;
        protected global::System.Web.UI.HtmlControls.HtmlInputButton imgDetail;
        protected global::System.Web.UI.WebControls.Literal Literal2;
        protected global::System.Web.UI.WebControls.TextBox txtDetail;
        protected global::System.Web.UI.HtmlControls.HtmlImage Img2;
        protected global::System.Web.UI.WebControls.CustomValidator CustomValidator1;
        /// <summary>
        /// This label and the next six controls (chkIsAll through lblDetailSendUnit) are always
        /// shown or hidden together by Page_Load, and chkIsAll and txtDetailCount feed SendNum in
        /// btnOK_Click.
        /// </summary>
        protected global::System.Web.UI.WebControls.Label lblDetailSend;
        protected global::System.Web.UI.HtmlControls.HtmlInputCheckBox chkIsAll;
        protected global::System.Web.UI.WebControls.Label lblDetailAll;
        protected global::System.Web.UI.WebControls.Label lblDetailSendPre;
        protected global::System.Web.UI.WebControls.TextBox txtDetailCount;
        protected global::System.Web.UI.WebControls.Label lblDetailSendUnit;

        //短信服务
        private ISMSTemplate smsService = ServiceFactory.getService(typeof(ISMSTemplate)) as ISMSTemplate;
        /// <summary>
        /// Resolved once when the page object is built; btnOK_Click, GetSMSTemplateDTO,
        /// SearchDataItem and the overloads of GetDetailTableTitleName all rely on these being
        /// non-null.
        /// </summary>
        private IVoucherTypeService voucherTypeService = ServiceFactory.getService(typeof(IVoucherTypeService)) as IVoucherTypeService;
        private Ufida.T.EAP.Interface.IEnumService enumService = ServiceFactory.getService(typeof(Ufida.T.EAP.Interface.IEnumService)) as Ufida.T.EAP.Interface.IEnumService;

        #region 内容数据项
        /// <summary>
        ///  key：Text，value：Value
        /// </summary>
        private Dictionary<string, string> dicDataItems = new Dictionary<string, string>();
        /// <summary>
        /// key: SearchDesName value:SearchInfo
        /// 为的解决预览时间发生变化，不能分解的问题。
        /// </summary>
        private Dictionary<string, string> searchDataItems = new Dictionary<string, string>();
        /// <summary>
        /// header和表体列表项
        /// Item1:Header Item2：表体1 Item3：表体2
        /// </summary>
        private Dictionary<string, IList<string>> headerDetailItemDic = new Dictionary<string, IList<string>>();
        /// <summary>
        /// Set by InitDataItem to one fixed id per message rule and empty when the rule matches no
        /// case; btnOK_Click passes it to enumService.getEnumItem to fill MessageType.
        /// </summary>
        private string idMessageType = string.Empty;
        /// <summary>
        /// 单据模版ID
        /// </summary>
        private string messageObject = string.Empty;
        #endregion
        /// <summary>
        /// Collects "expression as alias," pieces while GetFormatStr walks the subject tokens; for
        /// voucher rules GetFormatStr then replaces the whole text with the grouped header/detail
        /// description. Page objects are built per request, so it starts empty on each save.
        /// </summary>
        private StringBuilder selectFields = new StringBuilder();
        /// <summary>
        /// Both flags start as true and only GetPrivilege lowers them, so a request without
        /// menuCode is never read-only.
        /// </summary>
        private bool isHasAdd = true;
        private bool isHasUpdate = true;
        private string menuCode = string.Empty;
        /// <summary>
        /// Offered in lstDataItem as plain brace items so users can wrap detail fields in braces;
        /// MatchDataItems never matches them, so GetFormatStr leaves braces in place.
        /// </summary>
        private readonly string leftkh = "{";
        private readonly string rightkh = "}";

        /// <summary>
        /// One of the detail-count controls toggled as a group in Page_Load.
        /// </summary>
        protected global::System.Web.UI.WebControls.Label lblDetailNumTip;
        /// <summary>
        /// 控件 form1。
        /// </summary>
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;
        /// <summary>
        /// 控件 lblShow。
        /// </summary>
        protected global::System.Web.UI.WebControls.Label lblShow;
        /// <summary>
        /// Read-only means lacking the right for the current mode: with Action=edit (exact,
        /// case-sensitive match) the update right counts, otherwise the add right. Example:
        /// Action=edit and isHasUpdate false gives true; no Action and isHasAdd true gives false.
        /// </summary>
        private bool IsReadOnly
        {
            get
            {
                //如果QueryString传Action=edit，则是修改。默认是新增。
                bool edit = string.Equals(Request.QueryString["Action"], "edit");
                return ((edit && !isHasUpdate) || (!edit && !isHasAdd));
            }
        }

        /// <summary>
        /// Runs on first load and on every postback; on postbacks it still rebuilds the data-item
        /// list and maps before button events fire, which btnOK_Click depends on.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {                
                //设置页面top
                Ufida.T.LANVAVIA.Util.HelpControl.PutContainer(Form, HttpContext.Current.Request.Url.ToString());
                // Page setup always precedes the data work: container, no-cache headers, control
                // CSS, AjaxPro registration and the messageRule/messageObject script block.
                Ufida.T.SM.LANVAVIA.MessageCenterHelper.SetNoCachePage();
                Ufida.T.EAP.BasePage page = new Ufida.T.EAP.BasePage();
                page.RegCtlCss(this.Page);
                AjaxPro.Utility.RegisterTypeForAjax(typeof(SMSTemplate));
                RegisterJS();
                // Template values and privilege locks are applied only on the first load;
                // postbacks keep the user's edits in the controls through view state.
                if (!IsPostBack)
                {
                    // InitData must run first: it fills userInfo (or throws SessionException,
                    // which the catch below renders) and messageObject, both used by the data-item
                    // builders and GetSMSTemplateDTO.
                    InitData();
                    SetControlByPrivilege();
                    dto = GetSMSTemplateDTO();
                    // A null result (no session copy and nothing found by idSMS or message object)
                    // leaves the text boxes empty and the detail-count controls untouched.
                    if (dto != null)
                    {
                        txtVoucher.Text = dto.SubjectTitle;
                        txtDetail.Text = dto.BodyTitle;
                        string messageRule = Request.QueryString["messageRule"];
                        // Case-insensitive, so "vouchermessagesetting" also counts as a voucher
                        // rule here, although InitDataItem's switch matches the exact spelling
                        // only.
                        if (String.Compare(messageRule, "VoucherMessageSetting", true) == 0)
                        {
                            // A "{" in the saved subject means it has a detail section, so the
                            // per-detail send count applies; adding an empty display value to the
                            // seven controls clears any display value on their style.
                            if (dto.SubjectTitle.Contains("{"))
                            {
                                lblDetailNumTip.Style.Add(HtmlTextWriterStyle.Display, "");
                                lblDetailSend.Style.Add(HtmlTextWriterStyle.Display, "");
                                chkIsAll.Style.Add(HtmlTextWriterStyle.Display, "");
                                lblDetailAll.Style.Add(HtmlTextWriterStyle.Display, "");
                                lblDetailSendPre.Style.Add(HtmlTextWriterStyle.Display, "");
                                txtDetailCount.Style.Add(HtmlTextWriterStyle.Display, "");
                                lblDetailSendUnit.Style.Add(HtmlTextWriterStyle.Display, "");

                                // SendNum -1 encodes "send all details": the check box is ticked
                                // and the count box disabled. Any other value unchecks the box and
                                // shows the count, with 0 or below shown as 1; e.g. SendNum 5
                                // shows "5", SendNum 0 shows "1".
                                if (dto.SendNum == -1)
                                {
                                    chkIsAll.Checked = true;
                                    txtDetailCount.Enabled = false;
                                }
                                else
                                {
                                    chkIsAll.Checked = false;
                                    txtDetailCount.Enabled = true;
                                    //大于0并且最小值1
                                    txtDetailCount.Text = dto.SendNum > 0 ? dto.SendNum.ToString() : "1";
                                }
                            }
                            else
                            {
                                // Without braces the display entry is removed from each control's
                                // style instead of set, so the per-detail controls take whatever
                                // display the markup or CSS gives them.
                                lblDetailNumTip.Style.Remove(HtmlTextWriterStyle.Display);
                                lblDetailSend.Style.Remove(HtmlTextWriterStyle.Display);
                                chkIsAll.Style.Remove(HtmlTextWriterStyle.Display);
                                lblDetailAll.Style.Remove(HtmlTextWriterStyle.Display);
                                lblDetailSendPre.Style.Remove(HtmlTextWriterStyle.Display);
                                txtDetailCount.Style.Remove(HtmlTextWriterStyle.Display);
                                lblDetailSendUnit.Style.Remove(HtmlTextWriterStyle.Display);
                            }
                        }
                        else
                        {
                            // Non-voucher rules never use a send count, so the same seven controls
                            // get the same removal.
                            lblDetailNumTip.Style.Remove(HtmlTextWriterStyle.Display);
                            lblDetailSend.Style.Remove(HtmlTextWriterStyle.Display);
                            chkIsAll.Style.Remove(HtmlTextWriterStyle.Display);
                            lblDetailAll.Style.Remove(HtmlTextWriterStyle.Display);
                            lblDetailSendPre.Style.Remove(HtmlTextWriterStyle.Display);
                            txtDetailCount.Style.Remove(HtmlTextWriterStyle.Display);
                            lblDetailSendUnit.Style.Remove(HtmlTextWriterStyle.Display);
                        }
                    }
                }
                // Clearing first keeps list items from doubling on postbacks, where view state
                // would already have restored the previous items before InitDataItem adds them
                // again.
                lstDataItem.Items.Clear();
                InitDataItem();

            }
            catch (Exception ex)
            {
                // Any exception in the steps above, including SessionException, is rendered as a
                // page message instead of an error page; a failure part-way leaves the list partly
                // filled.
                Ufida.T.BAP.Web.ExceptionHandler.ExceptionHandlerEngine.RenderPageMessage(
                    ex, this);
            }
        }
        /// <summary>
        /// Wired from the markup; SetControlByPrivilege disables it for read-only users.
        /// </summary>
        protected Button btnOK;
        protected HtmlInputButton btnCancel;
        /// <summary>
        /// Cached per request from Session["UserInfo"]; InitData, GetSMSTemplateDTO and btnOK_Click
        /// each fill it on first need.
        /// </summary>
        private UserInfo userInfo;
        /// <summary>
        /// Holds the template read on first load only; postbacks get a new page object, so
        /// btnOK_Click reads its own copy.
        /// </summary>
        private SMSTemplateDTO dto;

        /// <summary>
        /// Registers the JS for Args:("messageRule", "MessageObject")
        /// </summary>
        private void RegisterJS()
        {
            // Both values are JavaScript-string-encoded before being placed inside single-quoted
            // script literals, so quotes in the query string cannot end the literal; the block is
            // registered under key "mc", once per page.
            String messageRule = Request.QueryString["messageRule"];
            String messageObject = Request.QueryString["MessageObject"];
            //把短信规则类别和单据规则代码分别赋值给js中的全局变量
            this.Page.ClientScript.RegisterClientScriptBlock(typeof(System.Web.UI.Page), "mc", "<script type='text/javascript' language='javascript'>var messageRule='" + HttpUtility.JavaScriptStringEncode(messageRule) + "';messageObject='" + HttpUtility.JavaScriptStringEncode(messageObject) + "';</script>");
        }

        /// <summary>
        /// 按权限控制
        /// </summary>
        private void SetControlByPrivilege()
        {
            // Privileges are only asked for when the caller names a menu; otherwise both flags
            // keep their default of true.
            menuCode = Request.QueryString["menuCode"];
            if (!string.IsNullOrEmpty(menuCode))
            {
                GetPrivilege();
            }
            if (IsReadOnly)
            {
                lstDataItem.Enabled = false;
                txtVoucher.Enabled = false;
                txtDetail.Enabled = false;
                imgVoucher.Disabled = true;
                imgDetail.Disabled = true;
                btnOK.Enabled = false;
            }
        }

        /// <summary>
        /// 获取权限
        /// </summary>
        private void GetPrivilege()
        {
            // Asks for the "Add" and "Edit" function rights of the menu code with an empty first
            // argument; the results decide IsReadOnly.
            IHoldFunctionAuthService priviledgeService = ServiceFactory.getService(typeof(IHoldFunctionAuthService)) as IHoldFunctionAuthService;
            isHasAdd = priviledgeService.IsHasAuth("", menuCode, "Add");
            isHasUpdate = priviledgeService.IsHasAuth("", menuCode, "Edit");
        }
        /// <summary>
        /// Throws SessionException when no user is in session, which stops Page_Load's first-load
        /// branch and surfaces through its catch.
        /// </summary>
        private void InitData()
        {
            if (null == userInfo)
            {
                userInfo = Session["UserInfo"] as UserInfo;
                if (null == userInfo)
                {
                    throw new SessionException();
                }
            }
            messageObject = Request.QueryString["MessageObject"];
        }

        /// <summary>
        /// 取已存在短信规则
        /// </summary>
        /// <returns></returns>
        private SMSTemplateDTO GetSMSTemplateDTO()
        {
            // Same user lookup as InitData; repeated because btnOK_Click calls this method on
            // postbacks where InitData does not run.
            if (null == userInfo)
            {
                userInfo = Session["UserInfo"] as UserInfo;
                if (null == userInfo)
                {
                    throw new SessionException();
                }
            }
            // messageRule is dereferenced without a null test below, so the page assumes the
            // caller always passes it.
            string id = Request.QueryString["idSMS"];
            string messageRule = Request.QueryString["messageRule"];
            // For alert rules the MessageObject query value is an enum item id, and the template
            // is keyed by that item's Code; for the other rules the value is used as it stands.
            // btnOK_Click stores MessageObject the same way, so lookups and saves agree.
            string templateObject = messageRule.Equals("AlertMessageSetting", StringComparison.OrdinalIgnoreCase)
                ? enumService.getEnumItem(this.messageObject).Code : this.messageObject;
            // The template in the session (the one this user last loaded, set here or handed over
            // by the rule's page) is taken when it is this rule's: the one of idSMS, or without an
            // idSMS the one of this message object. Otherwise the stored template is read, by
            // idSMS, else by the message object.
            SMSTemplateDTO dto = Session[userInfo.UserID + "_SMSTemplateDTO"] as SMSTemplateDTO;
            // The id comparison ignores case, e.g. idSMS "abc" matches a session template whose ID
            // is "ABC", so the session copy is kept and no service call is made.
            if (dto == null || (string.IsNullOrEmpty(id) ? templateObject != dto.MessageObject : !id.Equals(Convert.ToString(dto.ID), StringComparison.OrdinalIgnoreCase)))
            {
                // With an idSMS the template is fetched by id, otherwise by message object; either
                // call may return null for a new template.
                dto = string.IsNullOrEmpty(id) ? smsService.FindDtoByObject(templateObject) : smsService.FindByID(id);
            }
            if (dto != null)
            {
                // The loaded template is kept per user id, so the preview, later postbacks and the
                // rule's page reuse it.
                Session[userInfo.UserID + "_SMSTemplateDTO"] = dto;

            }

            // May return null; Page_Load tests for it, while btnOK_Click only calls this when
            // idSMS is present and then sets ID on the result.
            return dto;
        }
        /// <summary>
        /// 初始化与单据对应的数据项
        /// </summary>
        private void InitDataItem()
        {
            // Each case sets idMessageType and fills the list and maps from its own source; an
            // unknown or missing messageRule matches no case, leaving the list empty and
            // idMessageType empty.
            string messageRule = Request.QueryString["messageRule"];
            switch (messageRule)
            {
                #region 单据

                case "VoucherMessageSetting":  //单据
                    // Fixed ids used only through enumService.getEnumItem in btnOK_Click; their
                    // meaning lives in the enum data, not in this page.
                    idMessageType = "5BEE1A59-3F7A-418F-99E0-40B04E472756";
                    //单据数据项
                    VoucherDataItem();
                    break;
                #endregion
                #region 查询

                case "SearchMessageSetting"://查询
                    idMessageType = "440F65D0-8563-41F7-AF9D-B8F09399C04F";
                    //查询数据项
                    SearchDataItem();
                    break;
                #endregion
                #region 预警

                case "AlertMessageSetting"://预警
                    idMessageType = "7B046997-EDD4-4E89-989F-664B17DB7808";
                    //预警数据项
                    WarningDataItem();
                    break;
                    #endregion
            }
        }

        #region 数据项
        /// <summary>
        ///  取数据项
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private IList<string> MatchDataItems(string str)
        {
            // Tokens are returned in order of appearance, duplicates included; braces and text
            // outside square brackets never match.
            IList<string> items = new List<string>();
            // A token is "[", word characters (atomic), then at most one each of "-", ".", "%",
            // "/" in that order, then word characters or parentheses, then "]". Example:
            // "[Qty(x)]" and "[A.B(x)]" both match whole; "[A B]" does not, since a space is not
            // allowed. Chinese letters count as word characters in .NET.
            System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(@"\[(?>\w*)\-?\.?\%?\/?[\w()]*\]");
            System.Text.RegularExpressions.MatchCollection matches = reg.Matches(str);
            foreach (Match m in matches)
            {
                // Group 0 is the whole match, brackets included, which is the form used as keys in
                // dicDataItems.
                items.Add(m.Groups[0].Value);
            }
            return items;
        }
        /// <summary>
        /// 保存短信规则
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void btnOK_Click(object sender, EventArgs e)
        {
            // With an idSMS the existing template (session copy or service) is updated and its ID
            // forced to the query value; without one a new template with a fresh object id is
            // built.
            SMSTemplateDTO dto;
            string id = Request.QueryString["idSMS"];
            if (!string.IsNullOrEmpty(id))
            {
                dto = GetSMSTemplateDTO();
                dto.ID = id;

            }
            else
            {
                dto = new SMSTemplateDTO();
                dto.ID = ObjectID.NewObjectID();
            }
            // Trimmed texts are both stored and compared below, so leading or trailing spaces
            // alone never count as a change.
            string formatStr_Voucher = txtVoucher.Text.Trim();
            string formatStr_Detail = txtDetail.Text.Trim();

            string messageRule = Request.QueryString["messageRule"];
            // The send count is only taken for voucher rules whose subject has a "{"; for other
            // cases SendNum keeps the loaded value, or the DTO default for a new template.
            if (messageRule.Equals("VoucherMessageSetting", StringComparison.OrdinalIgnoreCase) && formatStr_Voucher.Contains("{"))
            {
                // Ticked means all details, stored as -1, the value Page_Load turns back into a
                // ticked box.
                if (chkIsAll.Checked)
                {
                    dto.SendNum = -1;
                }
                else
                {
                    // Text that does not parse falls back to 1, e.g. "abc" gives 1 and "3" gives
                    // 3.
                    int num = 1;
                    if (Int32.TryParse(txtDetailCount.Text, out num))
                    {
                        dto.SendNum = num;
                    }
                    else
                    {
                        dto.SendNum = 1;
                    }
                }
            }

            // Derived fields are rebuilt only when the subject or body text changed, and the
            // comparison ignores case, so editing only letter case keeps the old SubjectValue,
            // SelectFields, MessageType and MessageObject.
            if (dto == null || dto.SubjectTitle == null || !dto.SubjectTitle.Equals(formatStr_Voucher, StringComparison.OrdinalIgnoreCase) || dto.BodyTitle == null || !dto.BodyTitle.Equals(formatStr_Detail, StringComparison.OrdinalIgnoreCase))
            {
                dto.SubjectTitle = formatStr_Voucher;
                dto.BodyTitle = formatStr_Detail;
                // Only the subject goes through GetFormatStr; the body is stored exactly as typed,
                // so selectFields reflects subject tokens only.
                string formatStr = GetFormatStr(formatStr_Voucher);
                dto.SubjectValue = formatStr;
                // TrimEnd drops the comma left after the last "expr as alias," piece; for voucher
                // rules the text is the grouped "header:...#key:..." form built in GetFormatStr.
                dto.SelectFields = selectFields.ToString().TrimEnd(',');
                dto.MessageType = enumService.getEnumItem(idMessageType);               
                // Matches how GetSMSTemplateDTO derives templateObject: alert rules store the enum
                // item's Code, other rules the raw MessageObject value.
                if (messageRule.Equals("AlertMessageSetting", StringComparison.OrdinalIgnoreCase))
                {
                    EnumItem enumItem = enumService.getEnumItem(this.messageObject);
                    dto.MessageObject = enumItem.Code;
                }
                else
                {
                    dto.MessageObject = this.messageObject;
                }
            }
            //用于预览时发送短信
            if (null == userInfo)
            {
                userInfo = Session["UserInfo"] as UserInfo;
                if (null == userInfo)
                {
                    throw new SessionException();
                }
            }
            // Stored under the key GetSMSTemplateDTO reads, so the next load of the same idSMS or
            // message object, and the preview, pick up this edited copy; nothing here writes it
            // through smsService.
            Session[userInfo.UserID + "_SMSTemplateDTO"] = dto;
            // The success text comes from the SM resources and is written as a script into
            // lblShow, so it shows after the postback renders.
            lblShow.Text = "<script language='javascript'>PageAlert('" + ResourceHelper.GetResourceValue("SM", "SM_MessageCenter_SettingSuccess") + "');</script>";
        }
        /// <summary>
        /// Replaces each known subject token with a placeholder and collects select fields from the
        /// maps InitDataItem filled this request. Voucher/alert example: token mapped to
        /// "Order.Amount" adds "Order.Amount as Order_Amount," and becomes "[Order_Amount]". Search
        /// example: SelectFieldName "S" with FieldName "F" adds "S as F," and becomes "[F]". Empty
        /// or null input returns "" and leaves selectFields untouched.
        /// </summary>
        private string GetFormatStr(string oldString)
        {
            if (!string.IsNullOrEmpty(oldString))
            {
                string newString = oldString;
                IList<string> items = new List<string>();
                items = MatchDataItems(oldString);
                StringBuilder StrHead = new StringBuilder();
                StringBuilder strDetailHead = new StringBuilder();
                //对明细来说，一个明细对应一个对象
                Dictionary<string, StringBuilder> SelectFieldListDic = new Dictionary<string, StringBuilder>();
                string fieldName;
                string selectText;
                // A token typed twice appears twice in items; the first Replace already rewrites
                // every occurrence, so the second pass only appends its select text again.
                foreach (string item in items)
                {
                    // Tokens absent from the maps (mistyped or from another rule) stay in the
                    // subject as typed and add no select field.
                    if (dicDataItems.ContainsKey(item) && dicDataItems[item] != null)
                    {
                        // Items whose value starts with SystemInfo. (detail count, voucher, query
                        // or alert name) add no select field but still get a placeholder below,
                        // e.g. "SystemInfo.DetailCount" becomes "[SystemInfo_DetailCount]".
                        if (!dicDataItems[item].Contains(@"SystemInfo."))
                        {
                            //查询预警
                            if (Request.QueryString["messageRule"].Equals("SearchMessageSetting", StringComparison.OrdinalIgnoreCase))
                            {
                                // For query rules the alias is the report column's FieldName from
                                // searchDataItems; every key of dicDataItems built by
                                // SearchDataItem is also in searchDataItems, so this lookup finds
                                // a value.
                                fieldName = dicDataItems[item] + @" as " + searchDataItems[item] + ",";
                                selectFields.Append(fieldName);
                                SetSelectField(SelectFieldListDic, item, fieldName);
                            }
                            else
                            {
                                // The alias is the field path with dots turned into underscores,
                                // e.g. "Details.Quantity" gives "Details.Quantity as
                                // Details_Quantity,".
                                selectText = dicDataItems[item] + @" as " + dicDataItems[item].Replace(@".", @"_") + ",";
                                selectFields.Append(selectText);
                                SetSelectField(SelectFieldListDic, item, selectText);
                            }
                        }

                        //查询，预警
                        if (Request.QueryString["messageRule"].Equals("SearchMessageSetting", StringComparison.OrdinalIgnoreCase))
                        {
                            //查询名称要特殊处理，对应查询方案显示列
                            newString = newString.Replace(item, "[" + searchDataItems[item] + "]");
                        }
                        else
                        {
                            // Uses the same underscore form as the alias above, so each
                            // placeholder names a selected column.
                            newString = newString.Replace(item, "[" + dicDataItems[item].Replace(@".", @"_") + "]");
                        }
                    }
                }
                // The header group always comes first because it goes to StrHead and all other
                // groups to strDetailHead, whatever order the dictionary yields. Example:
                // "header:A.B as A_B,#Details:Details.Qty as Details_Qty,".
                foreach (string key in SelectFieldListDic.Keys)
                {
                    if (String.Compare(key, "header", true) == 0)
                    {
                        StrHead.Append(key + ":" + SelectFieldListDic[key]);
                    }
                    else
                    {
                        strDetailHead.Append("#" + key + ":" + SelectFieldListDic[key]);
                    }

                }

                StringBuilder AllDescription = new StringBuilder();
                AllDescription.Append(StrHead).Append(strDetailHead);
                // Only voucher rules get the grouped form; for query and alert rules
                // headerDetailItemDic is empty, so the flat selectFields list is kept.
                if (Request.QueryString["messageRule"].Equals("VoucherMessageSetting", StringComparison.OrdinalIgnoreCase))
                {
                    selectFields.Clear();
                    selectFields.Append(AllDescription);
                }
                return newString;
            }
            // Empty input yields an empty SubjectValue.
            return "";

        }
        /// <summary>
        /// Appends the select text to every group whose value list holds the item's field path,
        /// creating the group's builder on first use; a path in no group (query and alert items) is
        /// added nowhere.
        /// </summary>
        private void SetSelectField(Dictionary<string, StringBuilder> SelectFieldListDic, string item, string fieldName)
        {
            string value = dicDataItems[item];
            foreach (string key in headerDetailItemDic.Keys)
            {
                if (headerDetailItemDic[key].Contains(value))
                {
                    if (!SelectFieldListDic.ContainsKey(key))
                    {
                        SelectFieldListDic.Add(key, new StringBuilder());
                        SelectFieldListDic[key].Append(fieldName);
                    }
                    else
                    {

                        SelectFieldListDic[key].Append(fieldName);
                    }
                }
            }
        }
        /// <summary>
        /// 返回值：TitleName:DetailTableName
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, string> GetDetailTableTitleName()
        {
            // Maps detail-table Title to Name for the current voucher type, taking tables whose
            // TableType is "Table" or empty and whose Name does not end in "_sum". Other rules get
            // an empty map. Add throws ArgumentException when two such tables share a Title.
            Dictionary<string, string> detailTitleName2Value = new Dictionary<string, string>();
            if (String.Compare(Request.QueryString["messageRule"], "VoucherMessageSetting", true) != 0)
            {
                return detailTitleName2Value;

            }
            // messageObject may still be empty when this runs before InitData, so it is read from
            // the query string here.
            if (string.IsNullOrEmpty(this.messageObject))
            {
                this.messageObject = Request.QueryString["MessageObject"];
            }
            VoucherTypeDTO dto = voucherTypeService.FindById(this.messageObject);

            IVoucherService vouservice = ServiceFactory.getService(typeof(IVoucherService)) as IVoucherService;
            VoucherInfo voucherinfo = vouservice.getVoucherInfo(dto.VoucherName);
            foreach (TableInfo tableinfo in voucherinfo.Tables)
            {
                //表体的如果是tion数据是table 或者 “”
                if (tableinfo.TableType == "Table" || tableinfo.TableType == "")
                {
                    //表头的要滤掉
                    if (!tableinfo.Name.EndsWith("_sum", StringComparison.OrdinalIgnoreCase))
                    {
                        detailTitleName2Value.Add(tableinfo.Title, tableinfo.Name);
                    }
                }
            }
            return detailTitleName2Value;
        }
        /// <summary>
        /// Same filtering as the overload above, but rule and voucher type come from parameters, so
        /// the AJAX path needs no request or page state.
        /// </summary>
        private Dictionary<string, string> GetDetailTableTitleName(string messageRule, string messageObject)
        {
            Dictionary<string, string> detailTitleName2Value = new Dictionary<string, string>();
            if (String.Compare(messageRule, "VoucherMessageSetting", true) != 0)
            {
                return detailTitleName2Value;

            }
            VoucherTypeDTO dto = voucherTypeService.FindById(messageObject);

            IVoucherService vouservice = ServiceFactory.getService(typeof(IVoucherService)) as IVoucherService;
            VoucherInfo voucherinfo = vouservice.getVoucherInfo(dto.VoucherName);
            foreach (TableInfo tableinfo in voucherinfo.Tables)
            {
                //表体的如果是tion数据是table 或者 “”
                if (tableinfo.TableType == "Table" || tableinfo.TableType == "")
                {
                    //表头的要滤掉
                    if (!tableinfo.Name.EndsWith("_sum", StringComparison.OrdinalIgnoreCase))
                    {
                        detailTitleName2Value.Add(tableinfo.Title, tableinfo.Name);
                    }
                }
            }
            return detailTitleName2Value;
        }
        /// <summary>
        /// Validates a subject format string against dicDataItems in three stages and returns false
        /// with a Chinese message at the first problem. It reads the maps Page_Load built, so it
        /// only gives meaningful results after InitDataItem has run in the same request.
        /// </summary>
        public bool CheckDetailFormalStr(string str, out string errorMsg)
        {
            bool result = true;
            errorMsg = "";
            int flagRpos = 0;
            string content = str;
            string[] arrayL = new string[] { @"{" };
            string[] arrayR = new string[] { @"}" };

            // Split yields one more piece than there are separators, so equal lengths mean equal
            // counts, e.g. "{a}{b}" gives 3 and 3.
            int arrayL_count = content.Split(arrayL, StringSplitOptions.None).Length;
            int arrayR_count = content.Split(arrayR, StringSplitOptions.None).Length;
            Dictionary<int, LR> dicLR = new Dictionary<int, LR>();
            #region 检查格式上的“{”和“}”个数是否一致
            if (arrayL_count != arrayR_count)
            {
                errorMsg = @"明细格式串‘{’与‘}’个数不匹配！";
                return false;
            }
            #endregion
            #region 检查“{”和“}”的位置是否正确“}”在“{”后面
            // Pairs each "{" with the next "}" after the previous pair's "}", recording them in
            // dicLR keyed by the "{" position. Example "{a}{b}": (0,2) then (3,5). Example "}{":
            // first "}" at 0 precedes "{" at 1, so it fails as a position error.
            int posL = content.IndexOf("{");
            int posR = content.IndexOf("}");
            dicLR.Clear();
            while ((posL >= 0) && (posR >= 0))
            {
                if (posR > posL && posL >= flagRpos)
                {
                    flagRpos = posR;
                    LR lr = new LR();
                    lr.L = posL;
                    lr.R = posR;
                    dicLR.Add(posL, lr);
                }
                else
                {
                    errorMsg = @"明细格式串‘{’与‘}’位置不匹配！";
                    dicLR.Clear();
                    return false;
                }


                // The search for both braces restarts just past the last accepted "}", so a "{"
                // before that point is never seen again.
                posL = content.IndexOf("{", (flagRpos + 1));
                posR = content.IndexOf("}", (flagRpos + 1));
            }

            //检查是否“}”比“{”多
            if ((content.IndexOf("{", (flagRpos + 1)) > 0) | (content.IndexOf("}", (flagRpos + 1)) > 0))
            {
                // Reached when a brace is left after the last pair, e.g. "{{a}}": the pair (0,3)
                // is taken, no "{" follows index 4 but "}" at 4 does, so nested braces fail here.
                errorMsg = @"明细格式串‘{’与‘}’位置不匹配！";
                dicLR.Clear();
                return false;
            }
            #endregion

            /// 检验位置关系是否正确。
            /// Voucher:{(A SUM(B))  (C SUM(D))  }  means:{ A>B   C>D }
            /// 每个“{}”中明细类型的字段必须属于同一种类的明细表，不能放在一个“{}”中多个种类的明细表字段
            /// 汇总字段不能放在“{}”中，
            content = str;
            Dictionary<LR, IList<string>> dicLRDetail = new Dictionary<LR, IList<string>>();
            // Titles of detail tables; multi-detail voucher tokens carry the table Title before
            // their ".", which is what gets looked up in this map.
            Dictionary<string, string> dicDetailTableTitleName = this.GetDetailTableTitleName();
            IList<string> items = new List<string>();
            items = MatchDataItems(content);

            foreach (string item in items)
            {
                if (dicDataItems.ContainsKey(item) && dicDataItems[item] != null)
                {
                    #region 检查明细字段是否放在对应的“{}”中
                    // Detail tokens are those not starting with "[总", starting with "[" and ending
                    // with "表体)]"; every occurrence of each one in str must lie strictly between a
                    // brace pair.
                    if ((!(item.StartsWith("[总"))) && item.StartsWith("[") && item.EndsWith("表体)]"))
                    {

                        int flagTmpPosL = 0, flagTmpPosR = 0;
                        // Walks the occurrences of the token through str; each search starts just
                        // past the previous hit, and the loop ends when none is left or the start
                        // passes the end.
                        while (flagTmpPosL > -1)
                        {
                            if (flagTmpPosR > 0)
                            {
                                // The next search starts just past the previous match.
                                flagTmpPosL = flagTmpPosR + item.Length;
                                if (flagTmpPosL >= str.Length - 1)
                                {
                                    break;
                                }
                            }

                            flagTmpPosR = str.IndexOf(item, flagTmpPosL);

                            if (flagTmpPosR == -1)
                            {
                                break;
                            }

                            bool breakFlag = false;
                            foreach (LR lr in dicLR.Values)
                            {

                                // The hit must be strictly inside a pair; a token touching a brace
                                // position cannot occur since tokens start with "[".
                                if ((flagTmpPosR > lr.L) && (flagTmpPosR < lr.R))
                                {
                                    breakFlag = true;
                                    int flagL = item.IndexOf("(");
                                    int flagR = item.IndexOf(")");
                                    // The table name is the text between "[" and the first "." in
                                    // the token, e.g. "[Details.Qty(detail)]" gives "Details";
                                    // without such a "." the text between "(" and ")" is used.
                                    int flagDot = item.IndexOf(".");
                                    string detailTableName = (flagDot > 0 && flagDot < flagL) ? item.Substring(1, flagDot - 1) : item.Substring(flagL + 1, (flagR - flagL - 1));
                                    // A table name not among the detail-table titles (e.g. a
                                    // single-detail token, whose parenthesised text is the detail
                                    // label) still counts as inside braces but skips the
                                    // one-table-per-pair check.
                                    if (!dicDetailTableTitleName.ContainsKey(detailTableName))
                                    {
                                        break;
                                    }

                                    // The first detail token found in a pair fixes that pair's
                                    // table; later tokens in it must use the same table or the
                                    // check fails naming the first table.
                                    if (dicLRDetail.ContainsKey(lr))
                                    {
                                        if (dicLRDetail[lr].Contains(detailTableName))
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            errorMsg = "在一个{}中不允许存在不同明细中的字段！字段名称：" + item + "放在了(" + dicLRDetail[lr][0] + ")明细表中。";
                                            result = false;
                                            return result;
                                        }
                                    }
                                    IList<string> lstDetail = new List<string>();
                                    lstDetail.Add(detailTableName);
                                    dicLRDetail.Add(lr, lstDetail);
                                    break;
                                }
                            }


                            // An occurrence outside every pair fails at once, e.g. a detail field
                            // typed before the first "{".
                            if (!breakFlag)
                            {
                                errorMsg = "明细字段：" + item + "没放在{与}中！";
                                dicLR.Clear();
                                result = false;
                                return result;
                            }
                        }

                    }
                    #endregion

                }
            }
            #region 检查汇总项没有放在明细的“{}”中
            // Second pass over the same tokens: any sum token ("[总" prefix, "表体)]" suffix) found
            // in the text between a pair's braces fails the check.
            foreach (string item in items)
            {
                if (dicDataItems.ContainsKey(item) && dicDataItems[item] != null)
                {
                    //检查没有汇总字段放在{}里面

                    if (item.StartsWith("[总") && item.EndsWith(@"表体)]"))
                    {
                        foreach (LR lr in dicLR.Values)
                        {
                            // Takes only the text between the braces, e.g. pair (3,9) gives the
                            // five characters at indexes 4 to 8.
                            string tmpContent = content.Substring(lr.L + 1, lr.R - lr.L - 1);
                            if (tmpContent.Contains(item))
                            {
                                errorMsg = "在一个{}中不允许存在汇总字段。这里：" + item + "字段出现在{}中。";
                                result = false;
                                return result;
                            }
                        }

                    }

                }
            }
            #endregion
            return result;
        }
        /// <summary>
        /// Callable from client script; the return is the error message, and an empty string means
        /// the format passed.
        /// </summary>
        [AjaxPro.AjaxMethod]
        public string GetCheckDetailFormalStr(string str, string messageRule, string messageObject, List<VoucherItemKeyVlaue> objList)
        {
            string errorMsg = "";
            this.CheckDetailFormalStr(str, messageRule, messageObject, objList, out errorMsg);
            return errorMsg;
        }
        /// <summary>
        /// Same three-stage check as the other overload, except that the rule and voucher type come
        /// from parameters, token-to-field pairs come from VoucherItemKeyVlaueList instead of
        /// dicDataItems, and messages come from SM resources.
        /// </summary>
        public bool CheckDetailFormalStr(string str, string messageRule, string messageObject, List<VoucherItemKeyVlaue> VoucherItemKeyVlaueList, out string errorMsg)
        {
            bool result = true;
            errorMsg = "";
            int flagRpos = 0;
            string content = str;
            string[] arrayL = new string[] { @"{" };
            string[] arrayR = new string[] { @"}" };

            // Same count rule: equal Split lengths mean equal "{" and "}" counts.
            int arrayL_count = content.Split(arrayL, StringSplitOptions.None).Length;
            int arrayR_count = content.Split(arrayR, StringSplitOptions.None).Length;
            Dictionary<int, LR> dicLR = new Dictionary<int, LR>();
            #region 检查格式上的“{”和“}”个数是否一致
            if (arrayL_count != arrayR_count)
            {
                errorMsg = ResourceHelper.GetResourceValue("SM", "SM_MessageCenter_SMSTemplateBraceCountError");
                return false;
            }
            #endregion
            #region 检查“{”和“}”的位置是否正确“}”在“{”后面
            // Same pairing walk as the first overload: each "{" must come after the previous "}"
            // and before its own "}".
            int posL = content.IndexOf("{");
            int posR = content.IndexOf("}");
            dicLR.Clear();
            while (posL >= 0 && posR >= 0)
            {
                if (posR > posL && posL >= flagRpos)
                {
                    flagRpos = posR;
                    LR lr = new LR();
                    lr.L = posL;
                    lr.R = posR;
                    dicLR.Add(posL, lr);
                }
                else
                {
                    errorMsg = ResourceHelper.GetResourceValue("SM", "SM_MessageCenter_SMSTemplateBracePositionError");
                    dicLR.Clear();
                    return false;
                }


                posL = content.IndexOf("{", (flagRpos + 1));
                posR = content.IndexOf("}", (flagRpos + 1));
            }

            //检查是否“}”比“{”多
            if ((content.IndexOf("{", (flagRpos + 1)) > 0) | (content.IndexOf("}", (flagRpos + 1)) > 0))
            {
                errorMsg = ResourceHelper.GetResourceValue("SM", "SM_MessageCenter_SMSTemplateBracePositionError");
                dicLR.Clear();
                return false;
            }
            #endregion

            /// 检验位置关系是否正确。
            /// Voucher:{(A SUM(B))  (C SUM(D))  }  means:{ A>B   C>D }
            /// 每个“{}”中明细类型的字段必须属于同一种类的明细表，不能放在一个“{}”中多个种类的明细表字段
            /// 汇总字段不能放在“{}”中，
            content = str;
            Dictionary<LR, IList<string>> dicLRDetail = new Dictionary<LR, IList<string>>();
            // Built from the parameters instead of the page's messageObject, so it works from an
            // AJAX call.
            Dictionary<string, string> dicDetailTableTitleName = this.GetDetailTableTitleName(messageRule, messageObject);
            IList<string> items = new List<string>();
            items = MatchDataItems(content);
            //预警是直接从form 传过来的
            Dictionary<string, string> dicDesValue = new Dictionary<string, string>();
            foreach (VoucherItemKeyVlaue obj in VoucherItemKeyVlaueList)
            {
                // Dictionary.Add throws ArgumentException if the client sends the same ItemKey
                // twice, which reaches the AJAX caller as an error instead of a message.
                dicDesValue.Add(obj.ItemKey, obj.ItemValue);
            }
            foreach (string item in items)
            {
                if (dicDesValue.ContainsKey(item) && dicDesValue[item] != null)
                {
                    #region 检查明细字段是否放在对应的“{}”中
                    // Same detail-token test as the first overload; only tokens present in the
                    // posted map are checked.
                    if ((!(item.StartsWith("[总"))) && item.StartsWith("[") && item.EndsWith("表体)]"))
                    {

                        int flagTmpPosL = 0, flagTmpPosR = 0;
                        while (flagTmpPosL > -1)
                        {
                            if (flagTmpPosR > 0)
                            {
                                flagTmpPosL = flagTmpPosR + item.Length;
                                if (flagTmpPosL >= str.Length - 1)
                                {
                                    break;
                                }
                            }

                            flagTmpPosR = str.IndexOf(item, flagTmpPosL);

                            if (flagTmpPosR == -1)
                            {
                                break;
                            }

                            bool breakFlag = false;
                            foreach (LR lr in dicLR.Values)
                            {

                                if ((flagTmpPosR > lr.L) && (flagTmpPosR < lr.R))
                                {
                                    breakFlag = true;
                                    int flagL = item.IndexOf("(");
                                    int flagR = item.IndexOf(")");
                                    int flagDot = item.IndexOf(".");
                                    // Table name is the text between "[" and the first "." when
                                    // that dot precedes "(", else the text inside the first
                                    // parentheses.
                                    string detailTableName = (flagDot > 0 && flagDot < flagL) ? item.Substring(1, flagDot - 1) : item.Substring(flagL + 1, (flagR - flagL - 1));
                                    if (!dicDetailTableTitleName.ContainsKey(detailTableName))
                                    {
                                        break;
                                    }

                                    if (dicLRDetail.ContainsKey(lr))
                                    {
                                        if (dicLRDetail[lr].Contains(detailTableName))
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            errorMsg = ResourceHelper.GetResourceValue("SM", "SM_MessageCenter_SMSTemplateDiffVouItemInBraceError");
                                            // The resource text carries the literal words "item"
                                            // and "detailTableName" as placeholders; every
                                            // occurrence of those words is replaced by the token
                                            // and the first table of the pair.
                                            errorMsg = errorMsg.Replace("item", item).Replace("detailTableName", dicLRDetail[lr][0]);
                                            result = false;
                                            return result;
                                        }
                                    }
                                    IList<string> lstDetail = new List<string>();
                                    lstDetail.Add(detailTableName);
                                    dicLRDetail.Add(lr, lstDetail);
                                    break;
                                }
                            }


                            if (!breakFlag)
                            {
                                // Any occurrence outside all brace pairs fails with the resource
                                // message, its "item" placeholder replaced by the token.
                                errorMsg = ResourceHelper.GetResourceValue("SM", "SM_MessageCenter_SMSTemplateVouItemNotInBraceError");
                                errorMsg = errorMsg.Replace("item", item);
                                dicLR.Clear();
                                result = false;
                                return result;
                            }
                        }

                    }
                    #endregion

                }
            }
            #region 检查汇总项没有放在明细的“{}”中
            foreach (string item in items)
            {
                if (dicDesValue.ContainsKey(item) && dicDesValue[item] != null)
                {

                    //检查没有汇总字段放在{}里面
                    if (item.StartsWith("[总") && item.EndsWith(@"表体)]"))
                    {
                        // Sum tokens inside any pair fail, as in the first overload.
                        foreach (LR lr in dicLR.Values)
                        {
                            string tmpContent = content.Substring(lr.L + 1, lr.R - lr.L - 1);
                            if (tmpContent.Contains(item))
                            {
                                errorMsg = ResourceHelper.GetResourceValue("SM", "SM_MessageCenter_SMSTemplateSumItemInBraceError");
                                errorMsg = errorMsg.Replace("item", item);
                                result = false;
                                return result;
                            }
                        }

                    }

                }
            }
            #endregion
            return result;
        }
        #region 单据数据项
        /// <summary>
        /// 单据数据项
        /// </summary>
        private void VoucherDataItem()
        {
            // messageObject holds the voucher type id here; FindById must return a type, since
            // VoucherName is read below.
            if (string.IsNullOrEmpty(this.messageObject))
            {
                this.messageObject = Request.QueryString["MessageObject"];
            }

            VoucherTypeDTO dto = voucherTypeService.FindById(this.messageObject);

            #region 表头

            //Add a DetailCount ListItem.
            ListItem itemDetailCount = new ListItem();
            // Detail count and voucher name are registered under the "header" group with
            // SystemInfo. values, so GetFormatStr skips them when building select fields but still
            // makes placeholders for them.
            itemDetailCount.Text = "[" + ResourceHelper.GetResourceValue("SM", "SM_MessageCenter_DetailCount") + "]";
            itemDetailCount.Value = "SystemInfo.DetailCount";
            dicDataItems[itemDetailCount.Text] = itemDetailCount.Value;
            lstDataItem.Items.Add(itemDetailCount);
            // Creates the header list on first use; GetVoucherDataItem and SetSelectField expect
            // it to exist.
            if (!headerDetailItemDic.ContainsKey("header"))
            {
                headerDetailItemDic.Add("header", new List<string>());
            }
            headerDetailItemDic["header"].Add(itemDetailCount.Value);
            //Add a Name ListItem.
            ListItem item = new ListItem();
            item.Text = "[" + ResourceHelper.GetResourceValue("SM", "SM_MC_VoucherName") + "]";
            item.Value = "SystemInfo." + dto.VoucherName;
            dicDataItems[item.Text] = item.Value;
            lstDataItem.Items.Add(item);
            headerDetailItemDic["header"].Add(item.Value);

            #region 表头字段

            // A failure loading fields leaves the two header items already added and shows the
            // ColumnIsError alert instead of throwing.
            try
            {
                IMessageAssociateInfo service = ServiceFactory.getService(typeof(IMessageAssociateInfo)) as IMessageAssociateInfo;
                // Single quotes in messageObject are doubled before being put into the condition
                // text.
                string condition = string.Format(@" messageobject='{0}' and associatetype='E329F348-E490-47FC-B8A7-B6A9CE26E15C'", (messageObject ?? string.Empty).Replace("'", "''"));
                service.FindDTO(condition);
                GetVoucherDataItem(dto.VoucherName);
            }
            catch (Exception exp)
            {
                lblShow.Text = "<script language='javascript'>PageAlert('" + ResourceHelper.GetResourceValue("SM", "SM_MessageCenter_ColumnIsError") + "');</script>";
            }
            #endregion
            #endregion
        }
        /// <summary>
        /// Lists visible header fields of the voucher, then the detail and sum columns of each
        /// detail table, then the brace items when any detail table exists.
        /// </summary>
        private void GetVoucherDataItem(string voucherName)
        {
            IVoucherService service = ServiceFactory.getService(typeof(IVoucherService)) as IVoucherService;
            VoucherInfo info = service.getVoucherInfo(voucherName);


            IList<string> dtoSetedFields = new List<string>();
            ISMSTemplate smsService = ServiceFactory.getService(typeof(ISMSTemplate)) as ISMSTemplate;
            // Field names returned here are compared lowercased; any header control whose
            // lowercased ControlID is among them is left out of the list.
            dtoSetedFields = smsService.getDTODevelopFields(info.DtoName);


            foreach (LabelControlInfo labelinfo in info.LabelControls)
            {
                if (!labelinfo.ShowSysField)
                {
                    continue;
                }
                ListItem itemHead = new ListItem();
                itemHead.Text = "[" + labelinfo.Title + "]";
                // The text is set before the check, but a skipped control is never added to the
                // list or maps.
                if (!string.IsNullOrEmpty(labelinfo.ControlID) && dtoSetedFields.Contains(labelinfo.ControlID.ToLower()))
                {
                    continue;
                }
                // Value is the DTO name plus the path built by getOpathstr, e.g. DtoName
                // "SaleOrder" and path "Partner.Name" give "SaleOrder.Partner.Name".
                itemHead.Value = info.DtoName + "." + getOpathstr(labelinfo);
                lstDataItem.Items.Add(itemHead);
                // Indexer assignment: two controls with the same title both appear in the list,
                // but the map keeps the later value.
                dicDataItems[itemHead.Text] = itemHead.Value;
                if (!headerDetailItemDic["header"].Contains(itemHead.Value))
                {
                    headerDetailItemDic["header"].Add(itemHead.Value);
                }
            }
            #region 表体
            // Counting first lets AddTableColumn3 prefix each detail item's text with its table
            // title when there is more than one detail table, so tokens from different tables stay
            // distinct.
            int tmpCountTable = 0;
            bool isMoreDetail = false;
            foreach (TableInfo tableinfo in info.Tables)
            {
                //表体的如果是tion数据是table 或者 “”
                if (tableinfo.TableType == "Table" || tableinfo.TableType == "")
                {
                    //表头的要滤掉
                    if (!tableinfo.Name.EndsWith("_sum", StringComparison.OrdinalIgnoreCase))
                    {
                        tmpCountTable++;
                    }
                }
            }
            if (tmpCountTable > 1)
            {
                isMoreDetail = true;
            }
            foreach (TableInfo tableinfo in info.Tables)
            {
                //表体的如果是tion数据是table 或者 “”
                if (tableinfo.TableType == "Table" || tableinfo.TableType == "")
                {
                    //表头的要滤掉
                    if (!tableinfo.Name.EndsWith("_sum", StringComparison.OrdinalIgnoreCase))
                    {
                        AddTableColumn3(tableinfo, isMoreDetail);
                    }
                }
            }
            // Braces are only offered when at least one detail table exists; the ContainsKey tests
            // stop a second copy being added.
            if (tmpCountTable > 0)
            {
                ListItem itemLeftkh = new ListItem();
                itemLeftkh.Text = leftkh;
                itemLeftkh.Value = leftkh;
                if (!(this.dicDataItems.ContainsKey(itemLeftkh.Text)))
                {
                    lstDataItem.Items.Add(itemLeftkh);
                    dicDataItems[itemLeftkh.Text] = itemLeftkh.Value;
                }
                ListItem itemRightkh = new ListItem();
                itemRightkh.Text = rightkh;
                itemRightkh.Value = rightkh;
                if (!(this.dicDataItems.ContainsKey(itemRightkh.Text)))
                {
                    lstDataItem.Items.Add(itemRightkh);
                    dicDataItems[itemRightkh.Text] = itemRightkh.Value;
                }
            }
            #endregion
        }
        /// <summary>
        /// Same flow as GetVoucherDataItem, but the header value is built inline: a reference link
        /// path, then FieldName plus ".Name" for dto/enum fields with an enum or reference name,
        /// else ControlID. Only the ControlID branch skips developer-set fields; it assumes a
        /// "header" group already exists.
        /// </summary>
        private void GetVoucherDataItem2(string voucherName)
        {

            IVoucherService service = ServiceFactory.getService(typeof(IVoucherService)) as IVoucherService;
            VoucherInfo info = service.getVoucherInfo(voucherName);


            IList<string> dtoSetedFields = new List<string>();
            ISMSTemplate smsService = ServiceFactory.getService(typeof(ISMSTemplate)) as ISMSTemplate;
            dtoSetedFields = smsService.getDTODevelopFields(info.DtoName);


            foreach (LabelControlInfo labelinfo in info.LabelControls)
            {
                if (!labelinfo.ShowSysField)
                {
                    continue;
                }
                ListItem itemHead = new ListItem();
                itemHead.Text = "[" + labelinfo.Title + "]";
                if ((labelinfo.RefLinkField ?? "") != "")
                {
                    itemHead.Value = info.DtoName + "." + labelinfo.RefLinkField + "." + labelinfo.FieldName;
                }
                else if ((labelinfo.FieldType.ToLower() == "dto" || labelinfo.FieldType.ToLower() == "enum")
                    && (("" != (labelinfo.EnumName ?? "")) || ("" != (labelinfo.RefDTOName ?? ""))))
                {
                    // Example: DtoName "SaleOrder", FieldName "Partner" gives
                    // "SaleOrder.Partner.Name".
                    itemHead.Value = info.DtoName + "." + labelinfo.FieldName + ".Name";
                }
                else
                {
                    itemHead.Value = info.DtoName + "." + labelinfo.ControlID;
                    if (!string.IsNullOrEmpty(labelinfo.ControlID) && dtoSetedFields.Contains(labelinfo.ControlID.ToLower()))
                    {
                        continue;
                    }
                }
                lstDataItem.Items.Add(itemHead);
                dicDataItems[itemHead.Text] = itemHead.Value;
                if (!headerDetailItemDic["header"].Contains(itemHead.Value))
                {
                    headerDetailItemDic["header"].Add(itemHead.Value);
                }
            }
            #region 表体
            int tmpCountTable = 0;
            bool isMoreDetail = false;
            foreach (TableInfo tableinfo in info.Tables)
            {
                //表体的如果是tion数据是table 或者 “”
                if (tableinfo.TableType == "Table" || tableinfo.TableType == "")
                {
                    //表头的要滤掉
                    if (!tableinfo.Name.EndsWith("_sum", StringComparison.OrdinalIgnoreCase))
                    {
                        tmpCountTable++;
                    }
                }
            }
            if (tmpCountTable > 1)
            {
                isMoreDetail = true;
            }
            foreach (TableInfo tableinfo in info.Tables)
            {
                //表体的如果是tion数据是table 或者 “”
                if (tableinfo.TableType == "Table" || tableinfo.TableType == "")
                {
                    //表头的要滤掉
                    if (!tableinfo.Name.EndsWith("_sum", StringComparison.OrdinalIgnoreCase))
                    {
                        AddTableColumn3(tableinfo, isMoreDetail);
                    }
                }
            }
            if (tmpCountTable > 0)
            {
                ListItem itemLeftkh = new ListItem();
                itemLeftkh.Text = leftkh;
                itemLeftkh.Value = leftkh;
                if (!(this.dicDataItems.ContainsKey(itemLeftkh.Text)))
                {
                    lstDataItem.Items.Add(itemLeftkh);
                    dicDataItems[itemLeftkh.Text] = itemLeftkh.Value;
                }
                ListItem itemRightkh = new ListItem();
                itemRightkh.Text = rightkh;
                itemRightkh.Value = rightkh;
                if (!(this.dicDataItems.ContainsKey(itemRightkh.Text)))
                {
                    lstDataItem.Items.Add(itemRightkh);
                    dicDataItems[itemRightkh.Text] = itemRightkh.Value;
                }
            }
            #endregion
        }
        /// <summary>
        /// Builds the path after the DTO name. With RefLinkField "Partner", RefShowField "Name" and
        /// a string field: "Partner.Name". If RefLinkField ends with "dto" (any case), FieldName
        /// replaces it. Without RefShowField, dto/enum fields end in ".name". Without RefLinkField:
        /// a set RefShowField gives FieldName plus it for dto/enum, just FieldName when RefDTOName
        /// is set, otherwise the path stays empty.
        /// </summary>
        private string getOpathstr(LabelControlInfo lcinfo)
        {
            string opathstr = string.Empty;
            if (!string.IsNullOrEmpty(lcinfo.RefLinkField))
            {
                if (!string.IsNullOrEmpty(lcinfo.RefShowField))
                {
                    if (string.Compare(lcinfo.FieldType, "dto", true) == 0 || string.Compare(lcinfo.FieldType, "enum", true) == 0)
                    {
                        opathstr = lcinfo.RefLinkField + "." + lcinfo.RefShowField;
                    }
                    else
                    {
                        // The "dto" suffix test uses the current culture and ignores case.
                        if (!lcinfo.RefLinkField.EndsWith("dto", StringComparison.CurrentCultureIgnoreCase))
                        {
                            opathstr = lcinfo.RefLinkField + "." + lcinfo.RefShowField;
                        }
                        else
                        {
                            opathstr = lcinfo.FieldName + "." + lcinfo.RefShowField;
                        }
                    }
                }
                else
                {
                    if (string.Compare(lcinfo.FieldType, "dto", true) == 0 || string.Compare(lcinfo.FieldType, "enum", true) == 0)
                    {
                        opathstr = lcinfo.RefLinkField + "." + lcinfo.FieldName + ".name";
                    }
                    else
                    {
                        opathstr = lcinfo.RefLinkField + "." + lcinfo.FieldName;
                    }
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(lcinfo.RefShowField))
                {
                    if (string.Compare(lcinfo.FieldType, "dto", true) == 0 || string.Compare(lcinfo.FieldType, "enum", true) == 0)
                    {
                        opathstr = lcinfo.FieldName + "." + lcinfo.RefShowField;
                    }
                    else
                    {
                        // Here an empty RefDTOName leaves opathstr empty, so the caller's value
                        // ends at the DTO name and a dot.
                        if (!string.IsNullOrEmpty(lcinfo.RefDTOName))
                        {
                            opathstr = lcinfo.FieldName;
                        }
                    }
                }
                else
                {
                    if (string.Compare(lcinfo.FieldType, "dto", true) == 0 || string.Compare(lcinfo.FieldType, "enum", true) == 0)
                    {
                        opathstr = lcinfo.FieldName + ".name";
                    }
                    else
                    {
                        opathstr = lcinfo.FieldName;
                    }
                }
            }

            return opathstr;
        }
        /// <summary>
        /// Adds one detail table's columns in two passes: every visible column, then visible
        /// columns allowing totals as sum items with "总". Each value is prefixed with
        /// ParentFieldName and recorded under that key in headerDetailItemDic, which SetSelectField
        /// uses to group detail select fields.
        /// </summary>
        private void AddTableColumn3(TableInfo tinfo, bool isMoreDetail)
        {
            IList<string> dtoSetedFields = new List<string>();
            ISMSTemplate smsService = ServiceFactory.getService(typeof(ISMSTemplate)) as ISMSTemplate;
            string dtoName = tinfo.DtoName;
            // Columns whose derived value, lowercased and before the ParentFieldName prefix, is in
            // this list are left out in both passes.
            dtoSetedFields = smsService.getDTODevelopFields(dtoName);

            // One group per ParentFieldName; tables sharing a parent field share a group.
            if (!headerDetailItemDic.ContainsKey(tinfo.ParentFieldName))
            {
                headerDetailItemDic.Add(tinfo.ParentFieldName, new List<string>());
            }
            foreach (TableColumnInfo tableColumnInfo in tinfo.Columns)
            {
                if (tableColumnInfo.ShowSysField)
                {
                    ListItem itemDetail = new ListItem();
                    // Value precedence: reference link path, then FieldName plus ".Name" for
                    // non-string columns with an enum or reference DTO, else FieldName. Example:
                    // RefDtoName set, FieldType "decimal", FieldName "Unit" gives "Unit.Name".
                    if ((tableColumnInfo.RefLinkField ?? "") != "")
                    {
                        itemDetail.Value = tableColumnInfo.RefLinkField + "." + tableColumnInfo.FieldName;
                    }
                    else if ((tableColumnInfo.EnumName ?? "") != "" && tableColumnInfo.FieldType.ToLower() != "string")
                    {
                        itemDetail.Value = tableColumnInfo.FieldName + ".Name";
                    }
                    else if ((tableColumnInfo.RefDtoName ?? "") != "" && tableColumnInfo.FieldType.ToLower() != "string")
                    {
                        itemDetail.Value = tableColumnInfo.FieldName + ".Name";
                    }
                    else
                    {
                        itemDetail.Value = tableColumnInfo.FieldName;
                    }

                    // Multiple detail tables give "[Title.Column(label)]", where the part before
                    // "." is the table Title that CheckDetailFormalStr looks up; a single table
                    // gives "[Column(label)]".
                    if (isMoreDetail)
                    {
                        itemDetail.Text = @"[" + tinfo.Title + @"." + tableColumnInfo.Title + @"(" + ResourceHelper.GetResourceValue(@"SM", @"SM_MessageCenter_VoucherDetail") + @")" + @"]";
                    }
                    else
                    {
                        itemDetail.Text = @"[" + tableColumnInfo.Title + @"(" + ResourceHelper.GetResourceValue(@"SM", @"SM_MessageCenter_VoucherDetail") + @")" + @"]";
                    }
                    if (string.IsNullOrEmpty(itemDetail.Value) || !dtoSetedFields.Contains(itemDetail.Value.ToLower()))
                    {

                        itemDetail.Value = tinfo.ParentFieldName + "." + itemDetail.Value;
                        // The inventory image column is excluded by its text or by a value ending
                        // in ".Inventory.ImageFile" (current culture, any case), in this pass
                        // only.
                        if (String.Compare(itemDetail.Text, @"[存货图片(表体)]", true) != 0 &&
                            (!(itemDetail.Value.EndsWith(@".Inventory.ImageFile", StringComparison.CurrentCultureIgnoreCase))))
                        {
                            lstDataItem.Items.Add(itemDetail);
                            dicDataItems[itemDetail.Text] = itemDetail.Value;
                            if (!headerDetailItemDic[tinfo.ParentFieldName].Contains(itemDetail.Value))
                            {
                                headerDetailItemDic[tinfo.ParentFieldName].Add(itemDetail.Value);
                            }
                        }
                    }
                }
            }
            // Sum items use the same value rules; their "[总" prefix is what the validators treat
            // as a sum field.
            foreach (TableColumnInfo tableColumnInfo in tinfo.Columns)
            {
                if (tableColumnInfo.ShowSysField && tableColumnInfo.AllowTotal)
                {
                    ListItem itemDetail = new ListItem();

                    if ((tableColumnInfo.RefLinkField ?? "") != "")
                    {
                        itemDetail.Value = tableColumnInfo.RefLinkField + "." + tableColumnInfo.FieldName;
                    }
                    else if ((tableColumnInfo.EnumName ?? "") != "" && tableColumnInfo.FieldType.ToLower() != "string")
                    {
                        itemDetail.Value = tableColumnInfo.FieldName + ".Name";
                    }
                    else if ((tableColumnInfo.RefDtoName ?? "") != "" && tableColumnInfo.FieldType.ToLower() != "string")
                    {
                        itemDetail.Value = tableColumnInfo.FieldName + ".Name";
                    }
                    else
                    {
                        itemDetail.Value = tableColumnInfo.FieldName;
                    }
                    if (isMoreDetail)
                    {
                        itemDetail.Text = @"[" + "总" + tinfo.Title + @"." + tableColumnInfo.Title + @"(" + ResourceHelper.GetResourceValue(@"SM", @"SM_MessageCenter_VoucherDetail") + @")" + @"]";
                    }
                    else
                    {
                        itemDetail.Text = @"[总" + tableColumnInfo.Title + @"(" + ResourceHelper.GetResourceValue(@"SM", @"SM_MessageCenter_VoucherDetail") + @")" + @"]";
                    }

                    if (string.IsNullOrEmpty(itemDetail.Value) || !dtoSetedFields.Contains(itemDetail.Value.ToLower()))
                    {
                        itemDetail.Value = tinfo.ParentFieldName + "." + itemDetail.Value;
                        lstDataItem.Items.Add(itemDetail);
                        dicDataItems[itemDetail.Text] = itemDetail.Value;
                        if (!headerDetailItemDic[tinfo.ParentFieldName].Contains(itemDetail.Value))
                        {
                            headerDetailItemDic[tinfo.ParentFieldName].Add(itemDetail.Value);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Single-table variant: no develop-field filter and no headerDetailItemDic grouping. Brace
        /// items are added between the two passes without a presence test, so repeated calls list
        /// them again while the map keeps one entry.
        /// </summary>
        private void AddTableColumn2(TableInfo tinfo)
        {
            foreach (TableColumnInfo tableColumnInfo in tinfo.Columns)
            {
                if (tableColumnInfo.ShowSysField)
                {
                    ListItem itemDetail = new ListItem();
                    if ((tableColumnInfo.RefLinkField ?? "") != "")
                    {
                        itemDetail.Value = tableColumnInfo.RefLinkField + "." + tableColumnInfo.FieldName;
                    }
                    else if ((tableColumnInfo.EnumName ?? "") != "" && tableColumnInfo.FieldType.ToLower() != "string")
                    {
                        itemDetail.Value = tableColumnInfo.FieldName + ".Name";
                    }
                    else if ((tableColumnInfo.RefDtoName ?? "") != "" && tableColumnInfo.FieldType.ToLower() != "string")
                    {
                        itemDetail.Value = tableColumnInfo.FieldName + ".Name";
                    }
                    else
                    {
                        itemDetail.Value = tableColumnInfo.FieldName;
                    }

                    itemDetail.Text = @"[" + tableColumnInfo.Title + @"(" + ResourceHelper.GetResourceValue(@"SM", @"SM_MessageCenter_VoucherDetail") + @")" + @"]";
                    itemDetail.Value = tinfo.ParentFieldName + "." + itemDetail.Value;
                    // The image exclusion compares the full value to one fixed path, ignoring
                    // case.
                    if (String.Compare(itemDetail.Text, @"[存货图片(表体)]", true) != 0 &&
                        String.Compare(itemDetail.Value, "SaleDeliveryDetails.Inventory.ImageFile", true) != 0)
                    {
                        lstDataItem.Items.Add(itemDetail);
                        dicDataItems[itemDetail.Text] = itemDetail.Value;
                    }
                }
            }
            //add "{"
            ListItem itemLeftkh = new ListItem();
            itemLeftkh.Text = leftkh;
            itemLeftkh.Value = leftkh;
            lstDataItem.Items.Add(itemLeftkh);
            dicDataItems[itemLeftkh.Text] = itemLeftkh.Value;

            //add "}"
            ListItem itemRightkh = new ListItem();
            itemRightkh.Text = rightkh;
            itemRightkh.Value = rightkh;
            lstDataItem.Items.Add(itemRightkh);
            dicDataItems[itemRightkh.Text] = itemRightkh.Value;
            foreach (TableColumnInfo tableColumnInfo in tinfo.Columns)
            {
                if (tableColumnInfo.ShowSysField && tableColumnInfo.AllowTotal)
                {
                    ListItem itemDetail = new ListItem();
                    if ((tableColumnInfo.RefLinkField ?? "") != "")
                    {
                        itemDetail.Value = tableColumnInfo.RefLinkField + "." + tableColumnInfo.FieldName;
                    }
                    else if ((tableColumnInfo.EnumName ?? "") != "" && tableColumnInfo.FieldType.ToLower() != "string")
                    {
                        itemDetail.Value = tableColumnInfo.FieldName + ".Name";
                    }
                    else if ((tableColumnInfo.RefDtoName ?? "") != "" && tableColumnInfo.FieldType.ToLower() != "string")
                    {
                        itemDetail.Value = tableColumnInfo.FieldName + ".Name";
                    }
                    else
                    {
                        itemDetail.Value = tableColumnInfo.FieldName;
                    }

                    itemDetail.Text = @"[" + "总" + tableColumnInfo.Title + @"(" + ResourceHelper.GetResourceValue(@"SM", @"SM_MessageCenter_VoucherDetail") + @")" + @"]";
                    itemDetail.Value = tinfo.ParentFieldName + "." + itemDetail.Value;
                    lstDataItem.Items.Add(itemDetail);
                    dicDataItems[itemDetail.Text] = itemDetail.Value;
                }
            }
        }
        /// <summary>
        /// Only the sum pass of the variants above: visible, total-allowing columns, prefixed with
        /// "总" and ParentFieldName, with no grouping or filtering.
        /// </summary>
        private void AddTableColumn(TableInfo tinfo)
        {
            foreach (TableColumnInfo tableColumnInfo in tinfo.Columns)
            {
                if (tableColumnInfo.ShowSysField && tableColumnInfo.AllowTotal)
                {
                    ListItem itemDetail = new ListItem();
                    if ((tableColumnInfo.RefLinkField ?? "") != "")
                    {
                        itemDetail.Value = tableColumnInfo.RefLinkField + "." + tableColumnInfo.FieldName;
                    }
                    else if ((tableColumnInfo.EnumName ?? "") != "" && tableColumnInfo.FieldType.ToLower() != "string")
                    {
                        itemDetail.Value = tableColumnInfo.FieldName + ".Name";
                    }
                    else if ((tableColumnInfo.RefDtoName ?? "") != "" && tableColumnInfo.FieldType.ToLower() != "string")
                    {
                        itemDetail.Value = tableColumnInfo.FieldName + ".Name";
                    }
                    else
                    {
                        itemDetail.Value = tableColumnInfo.FieldName;
                    }

                    itemDetail.Text = @"[" + "总" + tableColumnInfo.Title + @"(" + ResourceHelper.GetResourceValue(@"SM", @"SM_MessageCenter_VoucherDetail") + @")" + @"]";
                    itemDetail.Value = tinfo.ParentFieldName + "." + itemDetail.Value;
                    lstDataItem.Items.Add(itemDetail);
                    dicDataItems[itemDetail.Text] = itemDetail.Value;
                }
            }
        }
        /// <summary>
        /// Prefixes a field with the associatefield from the first matching association row; with
        /// no row it shows the VoucherName alert and returns "." plus the field, e.g. "Amount"
        /// gives ".Amount".
        /// </summary>
        private string FormatFieldByPrintTemplate(string oldField)
        {
            string associatefield = string.Empty;
            IMessageAssociateInfo service = ServiceFactory.getService(typeof(IMessageAssociateInfo)) as IMessageAssociateInfo;
            //单据数据项
            UFTable tbl = service.FindTable(@"associatefield", string.Format(@"messageobject='{0}' and associatetype='FC996A2E-17C2-4838-999C-568AA1BEC96C'", (messageObject ?? string.Empty).Replace("'", "''")));

            // Only the first row is used when several match.
            if (tbl.Count > 0)
            {
                associatefield = tbl.DataTable.Rows[0]["associatefield"].ToString();
            }
            else
            {
                lblShow.Text = "<script language='javascript'>PageAlert('" + ResourceHelper.GetResourceValue("SM", "SM_MessageCenter_VoucherName") + "');</script>";
            }
            // Example: associatefield "SaleOrder" and oldField "Amount" give "SaleOrder.Amount".
            return associatefield + "." + oldField;
        }
        /// <summary>
        /// 添加单据表头数据项
        /// </summary>
        /// <param name="headInfos"></param>
        private void GetVoucherFieldDataItem(IList<LabelControlInfo> headInfos)
        {
            // Adds each header control as "[Title]", with ".Name" appended to FieldName for DTO or
            // Enum fields (any case); the values carry no DTO prefix and no header group.
            if (headInfos.Count > 0)
            {
                foreach (LabelControlInfo labelinfo in headInfos)
                {
                    ListItem itemHead = new ListItem();
                    string itemText = "[" + labelinfo.Title + "]";
                    string itemValue = string.Empty;
                    itemHead.Text = itemText;
                    if (string.Equals(labelinfo.FieldType, "DTO", StringComparison.OrdinalIgnoreCase) || string.Equals(labelinfo.FieldType, "Enum", StringComparison.OrdinalIgnoreCase))
                    {
                        itemValue = labelinfo.FieldName + ".Name";
                    }
                    else
                    {
                        itemValue = labelinfo.FieldName;
                    }
                    itemHead.Value = itemValue;
                    lstDataItem.Items.Add(itemHead);
                    dicDataItems[itemText] = itemValue;
                }
            }
        }
        /// <summary>
        /// 添加单据明细数据项
        /// </summary>
        /// <param name="detailInfos"></param>
        private void GetVoucherDetailDataItem(IList<TableInfo> detailInfos)
        {
            // Adds every column of every given table as "[Title]", with no visibility, total or
            // develop-field filtering and no detail label in the text, so the validators do not
            // see these as detail fields.
            foreach (TableInfo tableinfo in detailInfos)
            {
                foreach (TableColumnInfo tableColumnIinfo in tableinfo.Columns)
                {
                    ListItem itemDetail = new ListItem();
                    string itemText = "[" + tableColumnIinfo.Title + "]";
                    string itemValue = string.Empty;
                    itemDetail.Text = itemText;
                    if (string.Equals(tableColumnIinfo.FieldType, "DTO", StringComparison.OrdinalIgnoreCase) || string.Equals(tableColumnIinfo.FieldType, "Enum", StringComparison.OrdinalIgnoreCase))
                    {
                        itemValue = tableColumnIinfo.FieldName + ".Name";
                    }
                    else
                    {
                        itemValue = tableColumnIinfo.FieldName;
                    }
                    itemDetail.Value = itemValue;
                    lstDataItem.Items.Add(itemDetail);
                    dicDataItems[itemText] = itemValue;
                }
            }
        }
        #endregion

        #region 查询        
        /// <summary>
        /// 查询数据项
        /// </summary>
        private void SearchDataItem()
        {
            // Literal24 gets the query-info caption; for query rules messageObject is an enum item
            // id whose Code names the report.
            Literal24.Text = ResourceHelper.GetResourceValue("SM", "SM_MessageCenter_SearchInfo");
            if (string.IsNullOrEmpty(this.messageObject))
            {
                this.messageObject = Request.QueryString["MessageObject"];
            }
            // getEnumItem must return an item, as Code is read right after.
            EnumItem dto = enumService.getEnumItem(this.messageObject);
            #region 表头部分
            //Add a DetailCount ListItem.
            ListItem itemDetailCount = new ListItem();
            itemDetailCount.Text = "[" + ResourceHelper.GetResourceValue("SM", "SM_MessageCenter_DetailCount") + "]";
            itemDetailCount.Value = "SystemInfo.DetailCount";
            dicDataItems[itemDetailCount.Text] = itemDetailCount.Value;
            // searchDataItems holds the alias GetFormatStr uses for query rules; for system items
            // it is the value with dots as underscores, e.g. "SystemInfo.DetailCount" becomes
            // "SystemInfo_DetailCount".
            searchDataItems[itemDetailCount.Text] = itemDetailCount.Value.Replace(@".", @"_");
            lstDataItem.Items.Add(itemDetailCount);

            //Add a Name ListItem.
            ListItem item = new ListItem();
            item.Text = "[" + ResourceHelper.GetResourceValue("SM", "SM_MessageCenter_SearchName") + "]";
            item.Value = "SystemInfo." + dto.Code;
            dicDataItems[item.Text] = item.Value;
            searchDataItems[item.Text] = item.Value.Replace(@".", @"_");
            lstDataItem.Items.Add(item);
            #endregion
            #region 表体字段
            try
            {
                IReportService service = ServiceFactory.getService(typeof(IReportService)) as IReportService;
                // Columns are read by report code; a failure keeps the two system items and shows
                // the ReportColumnIsError alert.
                IList<ReportTableCol> cols = service.GetOnlyReportTableColsByName(dto.Code, null, false);
                foreach (ReportTableCol col in cols)
                {
                    // Only displayable, non-bundled columns are offered; the map value is
                    // SelectFieldName (the select expression) and searchDataItems gets FieldName
                    // (the alias), giving "SelectFieldName as FieldName" in GetFormatStr.
                    if (col.CanDisplay && !col.Isbundle)
                    {
                        ListItem itemDetail = new ListItem();
                        itemDetail.Text = "[" + col.Title + "]";
                        itemDetail.Value = col.SelectFieldName;
                        lstDataItem.Items.Add(itemDetail);
                        dicDataItems["[" + col.Title + "]"] = col.SelectFieldName;
                        //查询名称要特殊处理，对应查询方案显示列
                        searchDataItems["[" + col.Title + "]"] = col.FieldName;
                    }
                }
            }
            catch (Exception exp)
            {
                lblShow.Text = "<script language='javascript'>PageAlert('" + ResourceHelper.GetResourceValue("SM", "SM_MessageCenter_ReportColumnIsError") + "');</script>";
            }
            #endregion
        }
        #endregion

        #region 预警
        /// <summary>
        ///  预警数据项
        /// </summary>
        private void WarningDataItem()
        {
            // Literal24 gets the warning caption; messageObject is an enum item id here too, and
            // its Code names the column set.
            Literal24.Text = ResourceHelper.GetResourceValue("SM", "SM_MessageCenter_WarningMessage");
            if (string.IsNullOrEmpty(this.messageObject))
            {
                this.messageObject = Request.QueryString["MessageObject"];
            }
            IEnumService service = ServiceFactory.getService(typeof(IEnumService)) as IEnumService;
            // Unlike the query path, searchDataItems stays empty, so GetFormatStr builds alert
            // aliases by turning dots into underscores.
            EnumItem dto = service.getEnumItem(this.messageObject);
            #region 表头部分
            //Add a DetailCount ListItem.
            ListItem itemDetailCount = new ListItem();
            itemDetailCount.Text = "[" + ResourceHelper.GetResourceValue("SM", "SM_MessageCenter_DetailCount") + "]";
            itemDetailCount.Value = "SystemInfo.DetailCount";
            dicDataItems[itemDetailCount.Text] = itemDetailCount.Value;
            lstDataItem.Items.Add(itemDetailCount);

            //Add a warning ListItem.
            ListItem item = new ListItem();
            item.Text = "[" + ResourceHelper.GetResourceValue("SM", "SM_MessageCenter_WarningName") + "]";
            item.Value = @"SystemInfo." + dto.Code;
            dicDataItems[item.Text] = item.Value;
            lstDataItem.Items.Add(item);
            #endregion
            #region 表体字段
            try
            {
                IColumnSetService columnservice = ServiceFactory.getService(typeof(IColumnSetService)) as IColumnSetService;
                // Reads the Field, Caption and isSystem columns of the column set for the alert
                // code.
                UFTable tblcol = columnservice.GetColumnSetTable(dto.Code, @"Field,Caption,isSystem", false);

                foreach (DataRow dr in tblcol.DataTable.Rows)
                {
                    // Only rows whose isSystem text equals "false" (any case) are offered; a null
                    // or other value leaves the row out.
                    if (string.Equals(dr[@"isSystem"].ToString(), "false", StringComparison.OrdinalIgnoreCase))
                    {
                        ListItem itemDetail = new ListItem();

                        itemDetail.Text = @"[" + dr[@"Caption"].ToString() + @"]";
                        itemDetail.Value = dr[@"Field"].ToString();
                        lstDataItem.Items.Add(itemDetail);
                        dicDataItems[@"[" + dr[@"Caption"].ToString() + @"]"] = dr[@"Field"].ToString();
                    }
                }
            }
            catch (Exception exp)
            {
                lblShow.Text = "<script language='javascript'>PageAlert('" + ResourceHelper.GetResourceValue("SM", "SM_MessageCenter_ColumnIsError") + "');</script>";
            }
            #endregion
        }
        #endregion
        /// <summary>
        /// 获取项目类别的主键的值
        /// </summary>
        /// <param name="messageRuleType"> 项目类别的代码值 </param>
        /// <returns>返回找到的主键的值</returns>
        private string GetEnumItemIDByCode(string messageRuleType)
        {
            // Looks up an item of the "MessageType" enum by code and returns its Id, or null when
            // no item has that code.
            IEnumService enumService = ServiceFactory.getService(typeof(IEnumService)) as IEnumService;
            EnumItem item = enumService.getEnumValue(@"MessageType", messageRuleType);
            return item != null ? item.Id : null;
        }
    }

    #endregion
}
