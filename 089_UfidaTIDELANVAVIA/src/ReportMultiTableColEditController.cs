/*
 * Backs the card that edits a report table column. A new column is made displayable and bound to
 * the solution named in the request before it is saved.
 */
using Ufida.T.BAP.Web.BaseInfo.Card;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.BAP.Web.Base.Attribute;

namespace Ufida.T.IDE.LANVAVIA
{
    [ClientObject("Ufida.T.IDE.Client.ReportMultiTableColEdit")]
    public class ReportMultiTableColEditController : BaseInfoCardController<IReportTableColService, ReportTableCol>
    {
        protected override void SetToolbarState()
        {
        }

        protected override void SetVoucherControlState()
        {

        }

        protected override void SetVoucherState()
        {
        }

        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            AddJsFile(this.ControllerConfigFolder + "../Js/ReportMultiTableColEdit.js");
        }

        public override void Create(ReportTableCol dto)
        {

            dto.CanDisplay = true;
            // The column is tied to the solution ID from the request data. Both fields are set
            // before base.Create so they are saved with the record.
            dto.Ideap_reportsolution = this.AjaxActionContext.RequestData["SolutionID"];
            base.Create(dto);

        }
    }
}
