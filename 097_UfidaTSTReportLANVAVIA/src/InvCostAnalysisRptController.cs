/*
 * Routes drill-through links from a stock log analysis report and wires its search panel. The cost
 * checkboxes call client-side handlers, and the cost flux value and range start read-only unless
 * CostFluxLarge is checked.
 */
using System.Web.UI.WebControls;
using Ufida.T.BAP.Web.Util;
using Ufida.T.EAP.WebControls;
using Ufida.T.ST.Report.LANVAVIA.Util;
using Ufida.T.LANVAVIA.UA;

namespace Ufida.T.ST.Report.LANVAVIA
{
    // 商业版 存货日志分析表
    public class InvCostAnalysisRptController : SCMReportWithSimpleSearch
    {
        /// <summary>
        /// Code "ST9021" keeps the report URL, code and title as given. Every other code goes to
        /// ST_ReportUrlHelper, which returns the same three-part order and throws for voucher types
        /// it does not know.
        /// </summary>
        public override string[] SetBeforeAssociateSpecialInfo(UrlInfo url, string code, string title)
        {
            if (code == "ST9021")  // 存货日志 特殊
            {
                return new string[]{url.ToString(),code,title};
            }
            else
            {
                return ST_ReportUrlHelper.TransferReportUrlToVoucherUrl(url);
            }
        }

        protected override void RegisterEventAndHandleSimpleSearch()
        {
            //是否只显示单据成本为0的数据
            CheckBox IsVoucherCostZero = this.SearchManager.FindFilterControlByName<CheckBox>("IsVoucherCostZero");
            if (IsVoucherCostZero != null)
            {
                IsVoucherCostZero.Attributes.Add("onclick", "onCheckBoxClickForReportView();");
            }
            //是否只显示期末存货成本为0的数据
            CheckBox IsFinalCostZero = this.SearchManager.FindFilterControlByName<CheckBox>("IsFinalCostZero");
            if (IsFinalCostZero != null)
            {
                IsFinalCostZero.Attributes.Add("onclick", "onCheckBoxClickForReportView();");
            }
            //是否只显示期末存货数量为负的数据

            CheckBox IsFinalQuantityLose = this.SearchManager.FindFilterControlByName<CheckBox>("IsFinalQuantityLose");
            if (IsFinalQuantityLose != null)
            {
                IsFinalQuantityLose.Attributes.Add("onclick", "onCheckBoxClickForReportView();");
            }
            //选中对应的checkbox,单价浮动值下拉框以及单价浮动范围区间可以输入
            CheckBox CostFluxLarge = this.SearchManager.FindFilterControlByName<CheckBox>("CostFluxLarge");
            if (CostFluxLarge != null)
            {
                
                // Clicking the box runs the client function. The read-only state set below depends
                // only on whether the box is checked when the panel is built.
                CostFluxLarge.Attributes.Add("onclick", "costFluxLargeChangeForReportView();");
            }

            //单价浮动值下拉框
            RefComboBox CostFluxValue = this.SearchManager.FindFilterControlByName<RefComboBox>("CostFluxValue");
            // Made read-only only when both controls exist and the box is unchecked. A missing
            // checkbox leaves the value editable.
            if(CostFluxValue != null && CostFluxLarge != null && CostFluxLarge.Checked == false)
            {
                CostFluxValue.ReadOnly = true;
            }

            //价格范围区间
            TextBox CostFluxRange = this.SearchManager.FindFilterControlByName<TextBox>("CostFluxRange");
            if (CostFluxRange != null)
            {
                CostFluxRange.Attributes.Add("onchange", "CostFluxRangeValueChangeForReportView();");
            }
            // Applies the same rule to the range text box. It is independent of the onchange
            // handler added above.
            if (CostFluxRange != null && CostFluxLarge != null && CostFluxLarge.Checked == false)
            {
                CostFluxRange.ReadOnly = true;
            }
        }
    }
}
