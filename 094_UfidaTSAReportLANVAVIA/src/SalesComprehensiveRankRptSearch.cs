/*
 * Limits two drop-downs on a sales ranking search form. CostPriceType is narrowed by the user's
 * LatestCost and InvSCost rights under AA1022. SaleDataSource loses code 01 when
 * SAAuthHelper.IsSAWorkFlow returns true, and its enum items are reloaded to match. Each call
 * handles only the field named by the current filter control.
 */
using System;
using System.Text;
using System.Web;

using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.SearchControl;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Domains;
using Ufida.T.BAP.Web.Report;

namespace Ufida.T.SA.Report.LANVAVIA
{
    /// <summary>
    /// SalesProfitAndSaleOrderRankRpt.aspx 的后台逻辑
    /// 涉及报表的查询而来
    /// </summary>
    #region 自动生成的代码
    public class SalesComprehensiveRankRptSearch : TReportSearchViewBase
    {
        #region Web 窗体设计器生成的代码
        protected override void SetControlState(FilterControl o, EventArgs ev)
        {
          
            string latestcheck = HttpContext.GetGlobalResourceObject("SA", "ClientTip_LatestCost").ToString();
            // Resolved on every call, but used only by the SaleDataSource branch.
            IEnumService EnumService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IEnumService)) as IEnumService;
            string fieldname = o.PlanItem.SearchItem.FieldName;
            if ("CostPriceType" == fieldname)
            {
                RefComboBox tmpControl1 = o.SearcherControl1 as RefComboBox;
                {

                    if (tmpControl1 != null)
                    {
                        bool isLatestCheck = SAAuthHelper.IsHaveLatestAndInvSCostGroupAuth("AA1022", "LatestCost");
                        bool isIvsCheck = SAAuthHelper.IsHaveLatestAndInvSCostGroupAuth("AA1022", "InvSCost");
                        // Both rights give " code in ('01','02','03')". Only LatestCost gives
                        // ('02','03') with 02 preselected. Only InvSCost gives ('01').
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
                                tmpControl1.Text =latestcheck;
                                tmpControl1.Code = "02";
                                tmpControl1.Value = "02";
                            }
                        }
                        w.Append(@")");
                        // With neither right, "()" becomes "('01')", so the condition never lists
                        // an empty set.
                        tmpControl1.DropDownWhere = w.Replace(@"()", @"('01')").ToString();//DropDownWhere不独立出来，而是WebCompontiner上通过绑定进行传递
                       
                    }
                }
            }
            else if ("SaleDataSource" == fieldname)
            {
                RefComboBox tmpControl1 = o.SearcherControl1 as RefComboBox;
                {

                    if (tmpControl1 != null)
                    {
                        bool isWorkflow = SAAuthHelper.IsSAWorkFlow();
                        // Workflow on gives ('00','02'), and off gives ('00','01','02').
                        if (isWorkflow)
                        {
                            tmpControl1.DropDownWhere = " code in ('00','02' )";
                        }
                        else
                        {
                            tmpControl1.DropDownWhere = " code in ('00','01','02')";
                        }
                        // The same condition is passed to the enum service, so the loaded items
                        // match the drop-down filter.
                        tmpControl1.EnumItems = EnumService.getEnumValues("22222222-8942-43AE-ACCE-5EA8DBE19BC9", tmpControl1.DropDownWhere);
                    }
                }
            }
        }

        #endregion Web 窗体设计器生成的代码

    }
    #endregion
}
