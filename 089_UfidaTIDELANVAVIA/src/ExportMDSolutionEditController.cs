/*
 * Backs the card that edits an export solution and its item rows. Before the base Create or Update
 * runs, each item is given the solution's ID as its parent link. The toolbar and state overrides
 * are empty, so the base versions of those methods do not run.
 */
using Ufida.T.BAP.Web.BaseInfo.Card;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Domains;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Web.Base.Attribute;

namespace Ufida.T.IDE.LANVAVIA
{
    [ClientObject("Ufida.T.IDE.Client.ExportMDSolutionEdit")]
    public class ExportMDSolutionEditController : BaseInfoCardController<IExportMDSolutionService, ExportMDSolutionDTO>
    {
        #region 界面元素初始化



        //导入Js文件
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            this.AddJsFile(this.ControllerConfigFolder + "../Js/ExportMDSolutionEdit.js");
        }


        #endregion

        #region 重写基类方式
        public override void Create(ExportMDSolutionDTO dto)
        {
            // A null or empty Items list skips the loop and goes straight to the base Create.
            if (dto.Items != null && dto.Items.Count > 0)
            {
                foreach (ExportMDSolutionItemDTO itemDto in dto.Items)
                {
                    itemDto.IdExportMDSolutionDTO = dto.ID;
                }
            }
            base.Create(dto);
        }


        public override void Update(ExportMDSolutionDTO dto)
        {
            if (dto.Items != null && dto.Items.Count > 0)
            {
                foreach (ExportMDSolutionItemDTO itemDto in dto.Items)
                {
                    // Update applies the same stamping, so every item sent with the solution
                    // points to its ID.
                    itemDto.IdExportMDSolutionDTO = dto.ID;
                }
            }
            base.Update(dto);
        }
        #endregion







        protected override void SetToolbarState()
        {
        }

        protected override void SetVoucherControlState()
        {
        }

        protected override void SetVoucherState()
        {
        }

    }
}
