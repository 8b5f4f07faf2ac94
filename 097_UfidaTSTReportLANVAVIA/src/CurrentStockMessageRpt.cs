/*
 * Declares a report page on ReportBasic whose only override returns no filter context.
 */
using System.Web.UI.WebControls;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.Web.Report;
using System.Web.UI;
using Ufida.T.EAP.WebControls;
using EAP.Voucher.CtrlSolution;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.ST.Interface;


namespace Ufida.T.ST.Report.LANVAVIA
{
    internal class CurrentStockMessageRpt : ReportBasic
    {
        public override FilterContext GetFilterContext()
        {
            // Null here: this report builds no FilterContext of its own.
            return null;
        }

    }
}
