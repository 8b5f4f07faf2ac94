/*
 * Backs the card that edits a menu-tree relation record (a privilege entry), tying each record to
 * a menu tree node. An incoming "NodeValue" is stored as the init argument, and GetInstance copies
 * it into TreeID unless it is "root". Create and Update both run BeforePersist first. When TreeID
 * is still empty, BeforePersist takes it from the request's NodeValue, or else reads the stored
 * record by ID. The grid column FunctionAuthType is configured once the voucher is built. The card
 * turns read-only when the account allows customer development and the record's TFlag is 1.
 */
using System.Collections.Generic;
using Ufida.T.IDE.Interface;
using Ufida.T.BAP.Web.BaseInfo.Card;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.DataCache;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Domains;
using AjaxPro;

namespace Ufida.T.IDE.LANVAVIA
{
    /// <summary>
    /// 权限分配编辑
    /// </summary>
    [ClientObject("Ufida.T.IDE.Client.PrivilegeEdit")]
    public class PrivilegeEditController : BaseInfoCardController<IMenuTreeRelationService, MenuTreeRelationDTO>
    {
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            // The page script is added after the base scripts, and its path goes one folder up
            // from the controller config folder.
            AddJsFile(this.ControllerConfigFolder + "../Js/PrivilegeEdit.js");
        }

        /// <summary>
        /// 加载Grid数据
        /// </summary>
        /// <param name="data"></param>
        protected override void InitAjaxProcess(Dictionary<string, object> data)
        {
            // This must run before the base call so the clicked node is already in InitArgument
            // while the base processing runs.
            if (data.ContainsKey("NodeValue")) InitArgument = data["NodeValue"];
            base.InitAjaxProcess(data);
        }
        public override MenuTreeRelationDTO GetInstance(object args)
        {
            MenuTreeRelationDTO ctrl = CurrentService.GetInstance(args);
            // "root" is the tree's top and not a stored node, so TreeID keeps whatever value the
            // service gave the new instance.
            if (args != null && args.ToString()!="root")
            {
                ctrl.TreeID = args.ToString();
            }
            return ctrl;
        }

        protected override void InitVoucher()
        {
            base.InitVoucher();
            // Each of the seven calls looks up the same FunctionAuthType column in the
            // FunctionAuthDTOs table again. Together they turn on adding, the empty row, auto
            // load, check and filter setup, and turn off auto filter and automatic enum rows.
            this.VoucherInfo.FindTable("FunctionAuthDTOs").FindColumn("FunctionAuthType").SetFieldValue("AllowAdd", true);
            this.VoucherInfo.FindTable("FunctionAuthDTOs").FindColumn("FunctionAuthType").SetFieldValue("showEmptyRow", true);
            this.VoucherInfo.FindTable("FunctionAuthDTOs").FindColumn("FunctionAuthType").SetFieldValue("AutoLoadData", true);
            this.VoucherInfo.FindTable("FunctionAuthDTOs").FindColumn("FunctionAuthType").SetFieldValue("AutoFilter", false);
            this.VoucherInfo.FindTable("FunctionAuthDTOs").FindColumn("FunctionAuthType").SetFieldValue("OpenCheck", true);
            this.VoucherInfo.FindTable("FunctionAuthDTOs").FindColumn("FunctionAuthType").SetFieldValue("AllowFilterSet", true);
            this.VoucherInfo.FindTable("FunctionAuthDTOs").FindColumn("FunctionAuthType").SetFieldValue("autoAddEnum", false);
        }

        protected override void RegisterClientEvent()
        {
            base.RegisterClientEvent();
            // The body-reference change handler is named as a string, so the client-side function
            // must carry exactly this name.
            this.VoucherInfo.SetFieldValue("OnBodyRefChanged", "myOnBodyRefChanged");
        }
        /// <summary>
        /// Exposed to client script through AjaxPro; it returns the cached enum item found by enum
        /// name and item name.
        /// </summary>
        [AjaxMethod]
        public EnumItem GetFieldEnumItem(string enumName, string enumItemName)
        {
            EnumItem items = EnumCache.getEnumItemByName(enumName, enumItemName);
            return items;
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
            // Both conditions must hold. With the option true and TFlag 1 the card is read-only,
            // while TFlag 0 leaves it editable.
            if (((bool)lAccountOption.GetAccValue(typeof(bool), "AllowCustomerDevelop")) && (this.GetDTO().TFlag == 1))
            {
                this.VoucherInfo.SetFieldValue("ReadOnly", true);
            }
        }

        public override void Create(MenuTreeRelationDTO dto)
        {
            // BeforePersist must run first so TreeID and IdEap_MenuTree are set before the base
            // saves the record.
            BeforePersist(dto);
            base.Create(dto);
        }
        private void BeforePersist(MenuTreeRelationDTO dto)
        {
            // Only an empty TreeID is filled. NodeValue wins over ID, and if neither key is
            // present both fields end up null.
            if (dto.TreeID == null)
            {
                if (this.AjaxActionContext.RequestData.ContainsKey("NodeValue"))
                    dto.TreeID = this.AjaxActionContext.RequestData["NodeValue"];
                else if (this.AjaxActionContext.RequestData.ContainsKey("ID"))
                    dto.TreeID = GetMenuTreeRelationDTOTreeID(this.AjaxActionContext.RequestData["ID"].ToString());
                // IdEap_MenuTree always mirrors TreeID once the fill has run.
                dto.IdEap_MenuTree = dto.TreeID;
            }
        }

        public override void Update(MenuTreeRelationDTO dto)
        {
            BeforePersist(dto);
            base.Update(dto);
           
        }

        private string GetMenuTreeRelationDTOTreeID(string id)
        {
            MenuTreeRelationDTO menuTreeRelationDTO = CurrentService.FindById(id);
            // A stored record without TreeID gives an empty string, not null. The record found by
            // the id is dereferenced without a check.
            return menuTreeRelationDTO.TreeID == null ? string.Empty : menuTreeRelationDTO.TreeID.ToString();
        }
    }
}
