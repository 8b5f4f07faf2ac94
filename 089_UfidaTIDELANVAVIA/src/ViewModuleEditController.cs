/*
 * Card controller for editing one view module. It takes the selected tree node's value as the load
 * argument and stamps that value onto the loaded record as its ID. It also makes the card
 * read-only for TFlag 1 records when the account allows customer development.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.Aop;
using Ufida.T.IDE.Interface;
using Ufida.T.SM.AccountOption.Interface;

namespace Ufida.T.IDE.LANVAVIA
{
    [Ufida.T.BAP.Web.Base.Attribute.ClientObjectAttribute("Ufida.T.IDE.Client.ViewModuleEdit")]
    public class ViewModuleEditController : Ufida.T.BAP.Web.BaseInfo.Card.BaseInfoCardController<IViewModuleService,ViewModuleDTO>
    {
        protected override void ImportJsFile()
        {
            base.ImportJsFile();            
            base.AddJsFile(ControllerConfigFolder + "../Js/ViewModuleEdit.js");
        }

        protected override void InitAjaxProcess(Dictionary<string, object> data)
        {
            // Copied before the base call, so InitArgument already holds the clicked node's value
            // while the base processing runs.
            if (data.ContainsKey("NodeValue"))
                this.InitArgument = data["NodeValue"];
            base.InitAjaxProcess(data);
        }
	    
		 public override ViewModuleDTO GetInstance(object args)
        {            
            ViewModuleDTO viewModule= base.CurrentService.GetInstance(args);

            // The root node has no record behind it, so its value is not used as an ID; for args
            // "VM01" the ID becomes "VM01".
            if (args != null && args.ToString() != "root")
            {
                viewModule.ID = args.ToString();
            }

            return viewModule;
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
            if ((bool)accOpServ.GetAccValue(typeof(bool),"AllowCustomerDevelop") && (this.GetDTO().TFlag == 1))
            {
                this.VoucherInfo.SetFieldValue("ReadOnly",true);
            }
        }
    }
}
