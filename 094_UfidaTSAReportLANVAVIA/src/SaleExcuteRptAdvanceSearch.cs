/*
 * Trims a sale execution search form. It hides the filter item panel. When the SM Promotion option
 * is not "1", it excludes one fixed price-strategy code from the PriceStrategyType reference.
 */
using Ufida.T.BAP.Web.Report;

namespace Ufida.T.SA.Report.LANVAVIA
{
    /// <summary>
    /// SaleExcuteRpt.aspx 的后台逻辑
    /// 涉及报表的查询而来
    /// </summary>
    #region 自动生成的代码
    public class SaleExcuteRptAdvanceSearch : TReportSearchViewBase
    {
        #region 个性化设计try{}
        protected override void PersonalizeReportSearchControl()
        {
            base.SearchControl.ReportFilterItemControl.Visible = false;

            //当促销用法系统选项禁用时，过滤掉“价格策略价格”，编码为固定值7767D315-8FFE-4C80-BD38-3470DE0F9F3B
            if (SearchManager.SearchControl.FilterControls["PriceStrategyType"]==null)
                return;
            Ufida.T.SA.Interface.ISaleOptionService aOpService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.SA.Interface.ISaleOptionService)) as Ufida.T.SA.Interface.ISaleOptionService;
            string Control = aOpService.GetProperty("SM", "Promotion").Value;
            // Any value other than "1" counts as disabled.
            if (Control != "1")
            {
                Ufida.T.EAP.WebControls.MultiRefTextBox tmpControl = SearchManager.SearchControl.FilterControls["PriceStrategyType"].SearcherControl1 as Ufida.T.EAP.WebControls.MultiRefTextBox;
                string filterCondition = "";
                // The two sale invoice searches filter on [SalePriceSourceDTO].id with a clause
                // that has no leading AND. Every other search filters on [Eap_EnumItemDTO].Code
                // with a clause starting with " AND".
                if (SearchManager.SearchName == "SA_SaleInvoiceDetailRpt" || SearchManager.SearchName == "SA_SaleInvoiceSumRpt")
                {
                    filterCondition = string.Format(" 1=1 and [SalePriceSourceDTO].id <> ('7767D315-8FFE-4C80-BD38-3470DE0F9F3B') ");
                }
                else
                {
                    filterCondition = string.Format(" AND 1=1 and [Eap_EnumItemDTO].Code <> ('7767D315-8FFE-4C80-BD38-3470DE0F9F3B') ");
                }
                   // The clause is appended to the existing RefWhere rather than replacing it.
                   tmpControl.RefWhere = tmpControl.RefWhere + filterCondition;
            }
        }
        #endregion
    }
    #endregion
}
