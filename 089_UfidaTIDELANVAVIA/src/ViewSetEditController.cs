/*
 * Card controller for editing a view set, opened for a menu code chosen in the tree. It fills in
 * the matching menu and the subsystem taken from the code's leading letters. It also serves the
 * view parameters under a parent ID to the client and makes the card read-only for TFlag 1 records
 * when customer development is allowed.
 */
using System;
using System.Collections.Generic;

using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.Aop;
using Ufida.T.IDE.Interface;
using System.Collections;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Domains;
using Ufida.T.SM.AccountOption.Interface;

namespace Ufida.T.IDE.LANVAVIA
{ 
    [Ufida.T.BAP.Web.Base.Attribute.ClientObjectAttribute("Ufida.T.IDE.Client.ViewSetEdit")]
    public class ViewSetEditController : Ufida.T.BAP.Web.BaseInfo.Card.BaseInfoCardController<IViewSetService, ViewSetDTO>
    {
        [AjaxPro.AjaxMethod()]
        public IList GetItemList(string id)
        {
            IViewParameterService ser = ServiceFactory.getService(typeof(IViewParameterService)) as IViewParameterService;

            // A null id becomes an empty string and quotes are doubled, so id x'y queries
            // ParentID='x''y'.
            IList list = ser.FindList("", "ParentID='" + (id ?? string.Empty).Replace("'", "''") + "'");

            foreach (ViewParameterDTO dto in list)
            {
                // Each returned parameter is flagged as unchanged before it goes back to the
                // client.
                dto.Status = DTOStatus.UnChanged;
            }

            return list;
        }

        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            base.AddJsFile(this.ControllerConfigFolder + "../Js/ViewSetEdit.js");
        }

        protected override void InitAjaxProcess(Dictionary<string, object> data)
        {
            if (data.ContainsKey("NodeValue"))
                this.InitArgument = data["NodeValue"];
            base.InitAjaxProcess(data);
        }

        public override ViewSetDTO GetInstance(object args)
        {
            ViewSetDTO viewSetDto = base.CurrentService.GetInstance(args);

            if (args != null && args.ToString() != "root")
            {
                string strArgs = args.ToString();
                int idx =0;
                // Finds the first digit; the characters before it are the subsystem code. "GL0101"
                // gives idx 2 and "GL", a code with no digit is used whole, and a code starting
                // with a digit gives an empty prefix.
                for (; idx < strArgs.Length; idx++)
                {
                    if (char.IsDigit(strArgs[idx]))
                    {
                        break;
                    }
                }
                string subSystemCode = strArgs.Substring(0, idx);

                IIDEMenuService menuSer = ServiceFactory.getService(typeof(IIDEMenuService)) as IIDEMenuService;
                IList menuList = menuSer.FindList("", "code='" + args.ToString().Replace("'", "''") + "'");

                // Uses the first menu whose code equals the full argument; at least one match is
                // expected.
                viewSetDto.Menu = (MenuInfoDTO)menuList[0];

                IEnumService enumSer = ServiceFactory.getService(typeof(IEnumService)) as IEnumService;
                // The subsystem is the item of the SubsystemID enum whose name is the prefix.
                EnumItem enumItem = enumSer.getEnumItembyEnumNameItemName("SubsystemID", subSystemCode);
                viewSetDto.SubsystemCode = enumItem;
            }

            return viewSetDto;
        }

        protected override void SetToolbarState()
        {
        }

        protected override void SetVoucherControlState()
        {
        }

        protected override void SetVoucherState()
        {
            IAccountOptionService accOpServ = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService; ;
            if ((bool)accOpServ.GetAccValue(typeof(bool), "AllowCustomerDevelop") && (this.GetDTO().TFlag == 1))
            {
                this.VoucherInfo.SetFieldValue("ReadOnly", true);
            }
        }


        protected override void RegisterClientEvent()
        {
            base.RegisterClientEvent();

            // Wires the card's ref-changed event to the client handler named
            // onHeadRefChangedHandler.
            VoucherInfo.SetFieldValue("onRefChanged", "onHeadRefChangedHandler");
        }
    }
}
