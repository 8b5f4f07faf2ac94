/*
 * Simplifies a sale price fluctuation search form by hiding the filter item panel, the group-sum
 * panel and the report options' display-style panel.
 */
using Ufida.T.BAP.Web.Report;

namespace Ufida.T.SA.Report.LANVAVIA
{
    /// <summary>
    /// SalePriceFlutuationRpt.aspx 的后台逻辑
    /// 涉及报表的查询而来
    /// </summary>
    #region 自动生成的代码
    public class SalePriceFluctuationSearch : TReportSearchViewBase
    {
        #region 个性化设计try{}
        protected override void PersonalizeReportSearchControl()
        {
            base.SearchControl.ReportFilterItemControl.Visible = false;
            base.SearchControl.GroupSumItemControl.Visible = false;

            base.SearchControl.ReportOptionControl.DisplayStylePanel.Visible = false;
        }
        #endregion
    }
    #endregion
}
