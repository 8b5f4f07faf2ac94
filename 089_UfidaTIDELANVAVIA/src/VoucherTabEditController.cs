/*
 * Serves the card page that adds, edits and deletes a voucher tab (TabInfo). The source voucher
 * name comes from Ajax request data. Create uses that name to look up the voucher ID through the
 * voucher field service, then saves through the base controller.
 */
using System;
using System.Collections.Generic;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.SystemObject;
using Ufida.T.BAP.Web.BaseInfo.Card;
using Ufida.T.EAP.Aop;
using AjaxPro;

namespace Ufida.T.IDE.LANVAVIA
{
    [ClientObject("Ufida.T.IDE.Client.VoucherTabEditController")]
    public class VoucherTabEditController : BaseInfoCardController<IVoucherTabService, TabInfo>
    {
        private String voucherName = null;
        private IVoucherFieldService voucherFieldService = ServiceFactory.getService(typeof(IVoucherFieldService)) as IVoucherFieldService;

        /// <summary>
        /// 设置工具栏
        /// 重写基类方法，不进行设置
        /// </summary>
        protected override void SetToolbarState()
        {

        }

        /// <summary>
        /// 设置控件状态
        /// 重写基类方法，不进行设置
        /// </summary>
        protected override void SetVoucherControlState()
        {
        }

        /// <summary>
        /// 设置单据状态
        /// 重写基类方法，不进行设置
        /// </summary>
        protected override void SetVoucherState()
        {
        }

        /// <summary> 导入Js文件 </summary>
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            AddJsFile(ControllerConfigFolder + "../Js/VoucherTabEditController.js");
        }
        protected override void InitAjaxProcess(Dictionary<string, object> data)
        {
            base.InitAjaxProcess(data);
            if (data.ContainsKey("SourceVoucherName"))
            {
                // voucherName stays null when the request has no SourceVoucherName.
                voucherName = data["SourceVoucherName"].ToString();
            }
        }

        /// <summary>
        /// 重载保存卡片数据
        /// </summary>
        public override void Create(TabInfo dto)
        {
            // The looked-up ID is parsed with new Guid, which throws on null or non-GUID text
            // before the base save runs.
            String voucherId = this.GetVoucherIdByVoucherName(voucherName);
            Guid vouId=new Guid(voucherId);
            dto.VoucherID = vouId;
            // New tabs are always saved as enabled.
            dto.Enable = true;
            this.RefreshDTO(dto);
            base.Create(dto);
        }

        /// <summary>
        /// 重载保存卡片数据
        /// </summary>
        public override void Update(TabInfo dto)
        {
            this.RefreshDTO(dto);
            base.Update(dto);
        }

        private void RefreshDTO(TabInfo dto)
        {
            // OriginalTitle is set from Title on every create and update.
            dto.OriginalTitle = dto.Title;
        }
        private String GetVoucherIdByVoucherName(String voucherName)
        {
            string voucherID =voucherFieldService.GetVoucherIdByVoucherName(voucherName);

            return voucherID;
        }

        /// <summary>
        /// 删除卡片数据
        /// </summary>
        [AjaxMethod]
        public Boolean Delete(String Id)
        {
            // Returns false when no tab has this ID. Otherwise it deletes through the current
            // service and returns true, and exceptions reach the caller.
            TabInfo model = this.CurrentService.FindById(new System.Guid(Id));
            if (model == null)
            {
                return false;
            }
            try
            {
                this.CurrentService.Delete(model);
            }
            catch (Exception exc)
            {
                throw exc;
            }

            return true;
        }

    }
}
