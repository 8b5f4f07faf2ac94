/*
 * Restricts the Cost filter of a sale order rank search form to the cost types the user may see,
 * and hides the filter item panel. The allowed codes come from the LatestCost and InvSCost rights
 * under AA1022. They are applied as a DropDownWhere condition, and no enum items are loaded here.
 */
using System;
using System.Text;
using System.Web;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.SearchControl;
using Ufida.T.BAP.Web.Report;

namespace Ufida.T.SA.Report.LANVAVIA
{
    /// <summary>
    /// SaleOrderRankRpt.aspx 的后台逻辑
    /// </summary>
    #region 自动生成的代码
    public class SaleOrderRankRptSearch : TReportSearchViewBase
    {
        #region Web 窗体设计器生成的代码
        protected override void SetControlState(FilterControl o, EventArgs ev)
        {
          
            string latestcheck = HttpContext.GetGlobalResourceObject("SA", "ClientTip_LatestCost").ToString();
            if ("Cost" == o.PlanItem.SearchItem.FieldName)
            {
                RefComboBox tmpControl1 = o.SearcherControl1 as RefComboBox;
                {

                    if (tmpControl1 != null)
                    {
                        // Rights are read only when the control is a RefComboBox for the Cost
                        // field.
                        bool isLatestCheck = SAAuthHelper.IsHaveLatestAndInvSCostGroupAuth("AA1022", "LatestCost");
                        bool isIvsCheck = SAAuthHelper.IsHaveLatestAndInvSCostGroupAuth("AA1022", "InvSCost");
                        // Both rights give " code in ('01','02','03')". Only LatestCost gives
                        // ('02','03') and preselects 02 with the latest-cost tip. Only InvSCost
                        // gives ('01') without preselection.
                        StringBuilder w = new StringBuilder(" code in (");
                        if (isIvsCheck)
                        {
                            w.Append(@"'01'");
                        }
                        if (isLatestCheck)
                        {
                            if (isIvsCheck)
                            {
                                w.Append(",'02','03'");
                            }
                            else
                            {
                                w.Append("'02','03'");
                                tmpControl1.Text = latestcheck;
                                tmpControl1.Code = "02";
                                tmpControl1.Value = "02";
                            }
                        }
                        w.Append(@")");
                        // With neither right the empty "()" is replaced by "('01')", so the
                        // drop-down always keeps at least code 01.
                        tmpControl1.DropDownWhere=w.Replace(@"()", @"('01')").ToString(); ;//DropDownWhere不独立出来，而是WebCompontiner上通过绑定进行传递
                       
                        
                    }
                }
            }
          
        }
        #endregion Web 窗体设计器生成的代码
        #region 个性化设计try{}
        protected override void PersonalizeReportSearchControl()
        {
            base.SearchControl.ReportFilterItemControl.Visible = false;
        }
        #endregion
    }
    #endregion
}
