/*
 * Drives the card page for adding members in bulk. It loads two client scripts, narrows the Person
 * reference to enabled salesmen, sets the numbered user-defined label fields' ReadOnly value to 0,
 * and wires client handlers for reference and value changes. Two AJAX methods serve the page
 * script: one returns a voucher type's code rule, the other asks the card's service for a member
 * code built from prefixes. After a Save action the response also closes the browser window.
 */
using System;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DR.Interface;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Web.BaseInfo.Card;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.SM.VoucherSetting.DTO;
using AjaxPro;

namespace Ufida.T.AA.DR.LANVAVIA
{
    [ClientObject("Ufida.T.AA.DR.Client.MemberBatchAdd")]
    public class MemberBatchAddController : BaseInfoCardController<IMemberBatchAdd, MemberBatchAddDTO>
    {
        #region Methods
        /// <summary>
        /// Empty override that does not call the base implementation, so this controller sets no
        /// toolbar state; SetVoucherState below is emptied the same way.
        /// </summary>
        protected override void SetToolbarState()
        {
            return;
        }

        protected override void SetVoucherState()
        {
            return;
        }

        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            base.AddJsFile(@"BaseInfo/DR/Js/AADR-resx.js");
            base.AddJsFile(@"BaseInfo/DR/Member/Js/MemberBatchAdd.js");
        }

        protected override void ExecuteAjaxAction(Ufida.T.BAP.Web.Base.AjaxAction.AjaxActionContext ctx)
        {
            // Base handling runs first. For a Save action a script is then appended, so the client
            // window closes once the response arrives.
            base.ExecuteAjaxAction(ctx);
            if (this.Action == "Save")
            {
                ctx.ResponseData.Script.Add("window.close();");
            }
        }

        protected override void SetVoucherControlState()
        {
            #region Set LabelControl properties
            // There are five numbered fields of each kind, priuserdefnvc1 to 5 and priuserdefdecm1
            // to 5. Any field missing from the layout is skipped by the null check.
            int count = 5;
            for (int i = 1; i <= count; i++)
            {
                Ufida.T.EAP.SystemObject.LabelControlInfo labelCtrl = this.VoucherInfo.FindLabelControl(string.Format("priuserdefnvc{0}", i.ToString()));
                if (labelCtrl != null)
                {
                    labelCtrl.SetFieldValue("ReadOnly", 0);
                }
            }

            for (int i = 1; i <= count; i++)
            {
                Ufida.T.EAP.SystemObject.LabelControlInfo labelCtrl = this.VoucherInfo.FindLabelControl(string.Format("priuserdefdecm{0}", i.ToString()));
                if (labelCtrl != null)
                {
                    labelCtrl.SetFieldValue("ReadOnly", 0);
                }
            }
            #endregion
        }

        protected override void LoadRef()
        {
            base.LoadRef();
            // The leading "and" lets the filter be appended to existing conditions. Adding it to
            // both the drop-down and the reference clauses means both lists offer only enabled
            // salesmen.
            string filter = " and IsSalesman=1 and disabled=0 ";
            var labelControlInfo = this.VoucherInfo.FindLabelControl("Person");
            labelControlInfo.DropDownWhere += filter;
            labelControlInfo.RefWhere += filter;
        }

        protected override void RegisterClientEvent()
        {
            base.RegisterClientEvent();
            this.VoucherInfo.OnRefChanged = "OnRefChangedHandler";
            this.VoucherInfo.OnValueChange = "OnValueChangeHandler";
        }

        [AjaxMethod()]
        public VoucherTypeDTO GetVoucherTypeDTO()
        {
            // The service is resolved on each call, and the code rule stored under "AA1060" is
            // returned as is.
            IVoucherTypeService service = ServiceFactory.getService(typeof(IVoucherTypeService)) as IVoucherTypeService;
            VoucherTypeDTO dto = service.GetCodeRule("AA1060");
            return dto;
        }

        [AjaxMethod()]
        public string GetMemberCode(string[] codingPrefixions)
        {
            // The prefixes are passed straight to the card's service, and the code it builds is
            // returned unchanged.
            return base.CurrentService.GetMemberCode(codingPrefixions);

        }
        #endregion
    }
}
