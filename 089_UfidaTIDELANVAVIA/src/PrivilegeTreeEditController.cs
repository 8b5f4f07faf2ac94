/*
 * Backs the card that edits a menu tree node. A node created from a clicked node gets that node as
 * its parent, and "root" leaves the parent unset. The card turns read-only when the account allows
 * customer development and the node's TFlag is 1.
 */
using System.Collections.Generic;
using Ufida.T.IDE.Interface;
using Ufida.T.BAP.Web.BaseInfo.Card;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.Access;
using Ufida.T.EAP.DataStruct;
using Ufida.T.SM.Interface;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Domains;

namespace Ufida.T.IDE.LANVAVIA
{
/// <summary>
/// 权限树的编辑界面
/// </summary>
    [ClientObject("Ufida.T.IDE.Client.PrivilegeTreeEdit")]
    public class PrivilegeTreeEditController : BaseInfoCardController<IMenuTreeService, MenuTreeDTO>
    {
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            AddJsFile(this.ControllerConfigFolder + "../Js/PrivilegeTreeEdit.js");
        }

        /// <summary>
        /// 加载Grid数据
        /// </summary>
        /// <param name="data"></param>
        protected override void InitAjaxProcess(Dictionary<string, object> data)
        {
            // This must come before the base call so GetInstance receives the clicked node.
            if (data.ContainsKey("NodeValue")) InitArgument = data["NodeValue"];
            base.InitAjaxProcess(data);
        }
        public override MenuTreeDTO GetInstance(object args)
        {
            MenuTreeDTO ctrl = CurrentService.GetInstance(args);
            // When the argument is "root" or null, ParentID keeps the service default, which makes
            // a top-level node.
            if (args != null && args.ToString() != "root")
            {
                ctrl.ParentID = args.ToString();
            }
            return ctrl;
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
            // Both the account option and TFlag 1 are needed for read-only.
            if (((bool)lAccountOption.GetAccValue(typeof(bool), "AllowCustomerDevelop")) && (this.GetDTO().TFlag == 1))
            {
                this.VoucherInfo.SetFieldValue("ReadOnly", true);
            }
        }

    }
}
