/*
 * Card controller for business-operation main records attached to a menu node. InitAjaxProcess
 * takes the request's MenuID as the init argument. GetInstance creates a DTO and attaches the menu
 * when that id names a leaf menu. SetVoucherState makes the card read-only for records with the
 * default TFlag when the AllowCustomerDevelop account option is on. RegisterClientEvent binds the
 * body reference-change handlers.
 */
using System.Collections.Generic;
using Ufida.T.BAP.Web.BaseInfo.Card;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.BAP.Web.Base;
using Ufida.T.EAP.DTO.Voucher;
using System.Web.UI.WebControls;
using ModelNavigaFramewk;
using Ufida.T.EAP.DTO.Interface;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.BAP.Web.Manager;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.VCache;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.EAP.Data;
using Newtonsoft.Json.Linq;
using Ufida.T.EAP.Schema;
using Ufida.T.EAP.Domains;
using Microsoft.Practices.EnterpriseLibrary.Data;
using AjaxPro;
using Ufida.T.Performance;
using Ufida.T.EAP.LANVAVIA.Menu.XmlHandler;



namespace Ufida.T.IDE.LANVAVIA
{
    /// <summary>
    /// 业务操作定义编辑(主表)
    /// </summary>
    [ClientObject("Ufida.T.IDE.Client.BusOperationEdit")]
    public class BusOperationEditController : BaseInfoCardController<IBusOperationMainService, BusOperationMainDTO>
    {
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            this.AddJsFile(ControllerConfigFolder + "../Js/BusOperationEdit.js");
        }
        protected override void InitAjaxProcess(Dictionary<string, object> data)
        {
            // Without a MenuID key, InitArgument is not assigned here.
            if (data.ContainsKey("MenuID")) this.InitArgument = data["MenuID"];

            base.InitAjaxProcess(data);
        }

        public override BusOperationMainDTO GetInstance(object args)
        {
            BusOperationMainDTO dto = this.CurrentService.GetInstance(args);
            // "root", the tree's top node value in BusOperationListController, has no menu record,
            // so it is skipped. Only a menu with EndGrade true is attached, and otherwise dto.Menu
            // keeps what the service set.
            if (args != null && args.ToString() != "root")
            {
                IIDEMenuService service = (Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IIDEMenuService))) as IIDEMenuService;
                MenuInfoDTO menu = service.FindById(args.ToString());
                if (menu != null && menu.EndGrade == true) dto.Menu = menu;
            }
            return dto;
        }

        protected override void SetToolbarState()
        {
        }

        protected override void SetVoucherControlState()
        {
        }

        protected override void SetVoucherState()
        {
            IAccountOptionService accOptionService = (Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IAccountOptionService))) as IAccountOptionService;
            // Both conditions must hold: the account option is true and the record's TFlag equals
            // TFlag.Default.
            if (accOptionService.GetAccValue<bool>("AllowCustomerDevelop") == true && this.GetDTO().TFlag == (int)TFlag.Default)
            {
                VoucherInfo.SetFieldValue("ReadOnly", true);//切换账套客户化修改的数据不允许编辑
            }

        }

        protected override void RegisterClientEvent()
        {
            base.RegisterClientEvent();
            VoucherInfo.SetFieldValue(BusinessConst.ONBODYREFCHANGED, BusinessConst.ONBODYREFCHANGEDHANDLER); // VTBiz 引用方式进行单据的设计，对指定表头字段进行OnRefChange绑定
            // Names the client-side function that handles reference changes on the voucher.
            VoucherInfo.OnRefChanged = "OnRefChangedHandler";
        }


    }


}
