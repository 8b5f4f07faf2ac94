/*
 * Price fluctuation report page that supplies no filter context and turns off the footer and the
 * sum row.
 */
using Ufida.T.ST.ComeDetailRptDomain.Service;
using Ufida.T.BAP.Web.Report;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.ReportModel;


namespace Ufida.T.SA.Report.LANVAVIA
{
    internal class PriceFluctuationRpt : SAReportWithSimpleSearchBase
    {

        /// <summary>
        /// 报表获取过滤器上下文时触发。
        /// </summary>
        /// <returns></returns>
        public override Ufida.T.BAP.Base.Report.FilterContext GetFilterContext()
        {
            return null;
        }

        public override void InitPage()
        {
            base.InitPage();
            // Set after base.InitPage, so these values are the ones left in place.
            this.Context.ReportHelper.HasFooter = false;
            this.Context.ReportHelper.UseSum = false;//合计行
        }
    }
}
