/*
 * Backs the card page that deletes a menu's metadata. When the page loads, GetInstance copies the
 * posted menu code onto the DTO and sets all nine deletion flags to true, so every kind of
 * metadata starts selected. For the "DeleteMD" action, ExecuteAjaxAction first lets the base class
 * handle the request. It then builds DeleteMetaData from the posted DTO, runs DeleteMD, and puts
 * the same DTO back as the view DTO. The toolbar, voucher-control and voucher-state hooks are
 * overridden to do nothing.
 */
using System;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.BAP.Web;
using Ufida.T.IDE.Interface;
using Ufida.T.BAP.Web.BaseInfo.Card;
using Ufida.T.BAP.Web.Base.AjaxAction;

namespace Ufida.T.IDE.LANVAVIA
{
    [ClientObject("Ufida.T.IDE.Client.DeleteMetaDataEdit")]
    public class DeleteMetaDataEditController : BaseInfoCardController<ICreateNewService, CreateNewDTO>
    {
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            // The page script is added after the base scripts, with a path relative to
            // ControllerConfigFolder.
            this.AddJsFile(ControllerConfigFolder + "../Js/DeleteMetaDataEdit.js");
        }

        protected override void SetToolbarState()
        {
            //不做任何处理
        }

        /// <summary>
        /// 设置单据显示情况：不做任何操作
        /// </summary>
        protected override void SetVoucherControlState()
        {
            //不做任何操作
        }

        /// <summary>
        /// 对单据状态设置
        /// </summary>
        protected override void SetVoucherState()
        {

        }

        /// <summary>
        /// 获取单据DTO
        /// </summary>
        /// <returns></returns>
        public override CreateNewDTO GetDTO()
        {
            // Uses the posted "dto" when present. The "as" cast yields null if that entry is not a
            // CreateNewDTO. Otherwise a fresh DTO with a new Guid becomes the view DTO.
            if (this.AjaxActionContext.RequestData.ContainsKey("dto"))
            {
                return this.AjaxActionContext.RequestData["dto"] as CreateNewDTO;
            }
            else
            {
                CreateNewDTO view = new CreateNewDTO();
                view.ID = Guid.NewGuid();
                base.ViewDto = view;
                return view;
            }
        }

        protected override void ExecuteAjaxAction(AjaxActionContext ctx)
        {
            base.ExecuteAjaxAction(ctx);
            // Base handling runs first, and the deletion follows only for the matching action.
            DeleteMetaData(ctx);
        }

        private void DeleteMetaData(AjaxActionContext ctx)
        {
            // Every other action is left entirely to the base controller.
            if (this.Action == "DeleteMD")
            {
                //获取菜单DTO
                CreateNewDTO dto = ctx.RequestData["dto"] as CreateNewDTO;
                string menuCode = dto.MenuCode;
                DeleteMetaData service = new DeleteMetaData(menuCode, dto);
                //开始逐一的删除
                service.DeleteMD();
                // Returning the posted DTO keeps the menu code and the chosen flags on the page
                // after deletion.
                base.ViewDto = dto;
            }
        }

        public override CreateNewDTO GetInstance(object args)
        {
            CreateNewDTO dto = base.GetInstance(args);
            //在选择菜单DTO之后发送菜单Id,更新元数据样式标记
            if (this.Action == CardAction.Load.ToString())
            {
                //菜单Id
                dto.MenuCode = this.AjaxActionContext.RequestData["menuCode"].ToString();
                //菜单元数据
                dto.SetDynamicFieldValue("MenuMD", true);
                //操作
                dto.SetDynamicFieldValue("ToolBarMD", true);
                //数据实体
                dto.SetDynamicFieldValue("EntityMD", true);
                // These flags are read back by DeleteMetaData.GetPropertyValue from the dynamic
                // fields, so their names must match exactly.
                dto.SetDynamicFieldValue("VoucherMD", true);
                dto.SetDynamicFieldValue("ViewSetMD", true);
                dto.SetDynamicFieldValue("SearchMD", true);
                dto.SetDynamicFieldValue("ColumnSetMD", true);
                dto.SetDynamicFieldValue("RefSetMD", true);
                dto.SetDynamicFieldValue("AuthMD", true);
            }
            return dto;
        }
    }
}
