// Stand-in for the platform's base page of the voucher message pages (Ufida.T.SM.LANVAVIA.VoucherManualSendController): the signed-in
// user, the rule being edited (query RuleID), the voucher type it is about (query idMessageObject, else the rule's), the ids the page
// fills in, and the grid of other receivers.
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.MessageCenter.DTO;
using Ufida.T.SM.MessageCenter.Interface;
using Ufida.T.SM.VoucherSetting.DTO;
using Ufida.T.SM.VoucherSetting.Interface;

namespace Ufida.T.SM.LANVAVIA
{
    public class VoucherManualSendController : Page
    {
        protected UserInfo userInfo;
        protected ReceiverGrid gh;
        private VoucherMessageRuleDTO currentDTO;
        private VoucherTypeDTO currentVoucherType;

        protected override void OnInit(System.EventArgs e)
        {
            userInfo = Session["UserInfo"] as UserInfo;
            gh = new ReceiverGrid(Request);
            IdMessageRule = Request.QueryString["RuleID"];
            IdMessageObject = Request.QueryString["idMessageObject"] ?? (CurrentDTO == null ? null : CurrentDTO.IdmessageObject);
            base.OnInit(e);
        }

        public HtmlInputButton SendTimeControl
        {
            get { return null; }
        }

        public string IdMessageType { get; set; }
        public string IdMessageRule { get; set; }
        public string IdMessageObject { get; set; }
        public string IdSMSTemplate { get; set; }

        /// <summary>The print templates offered are those of the voucher type.</summary>
        protected string printTemplateName
        {
            get { return CurrentVoucherTypeDTO == null ? IdMessageObject : CurrentVoucherTypeDTO.VoucherName; }
        }

        public VoucherMessageRuleDTO CurrentDTO
        {
            get
            {
                string ruleId = Request.QueryString["RuleID"];
                if (currentDTO == null && !string.IsNullOrEmpty(ruleId))
                    currentDTO = ((IVoucherMessageRule)ServiceFactory.getService(typeof(IVoucherMessageRule))).FindById(ruleId);
                return currentDTO;
            }
        }

        public VoucherTypeDTO CurrentVoucherTypeDTO
        {
            get
            {
                if (currentVoucherType == null && !string.IsNullOrEmpty(IdMessageObject))
                    currentVoucherType = ((IVoucherTypeService)ServiceFactory.getService(typeof(IVoucherTypeService))).FindById(IdMessageObject);
                return currentVoucherType;
            }
        }
    }
}
