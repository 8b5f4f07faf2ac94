/*
 * Backs the card that edits a reference setting. It adds its own script and makes the card
 * read-only when the account allows customer development and the record's TFlag is 1. The ajax and
 * client-event overrides only call the base.
 */
using Ufida.T.IDE.Interface;
using Ufida.T.BAP.Web.BaseInfo.Card;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.Access;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Domains;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.SM.Interface;
using Ufida.T.EAP.DataStruct.DTO;
using Ufida.T.EAP.LANVAVIA;
using Ufida.T.EAP.LANVAVIA.UiView;
using Ufida.T.EAP.Aop;

namespace Ufida.T.IDE.LANVAVIA
{
    [ClientObject("Ufida.T.IDE.Client.ReferEdit")]
    public class ReferEditController : BaseInfoCardController<IReferService, RefSetDTO>
    {
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            AddJsFile(this.ControllerConfigFolder + "../Js/ReferEditController.js");
        }

        protected override void ExecuteAjaxAction(AjaxActionContext ctx)
        {
            // This only delegates, so ajax handling is exactly the base behaviour.
            base.ExecuteAjaxAction(ctx);
        }


        protected override void SetToolbarState()
        {
        }

        protected override void SetVoucherControlState()
        {

        }

        protected override void SetVoucherState()
        {
            IAccountOptionService lAccountOption = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            // With the option true and TFlag 1 the card is read-only, while TFlag 0 leaves it
            // editable.
            if (((bool)lAccountOption.GetAccValue(typeof(bool), "AllowCustomerDevelop")) && (this.GetDTO().TFlag == 1))
            {
                this.VoucherInfo.SetFieldValue("ReadOnly", true);
            }
        }

        protected override void RegisterClientEvent()
        {
            base.RegisterClientEvent();
        }
    }
}
