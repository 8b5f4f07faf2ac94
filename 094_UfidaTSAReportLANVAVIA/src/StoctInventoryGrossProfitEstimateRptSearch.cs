/*
 * Configures the cost and price filters of a stock inventory gross profit estimate search form.
 * For the cost field, the AA1022 LatestCost and InvSCost rights decide the allowed codes. With
 * neither right, the cost filter is cleared and locked, and the search, search-setting, button
 * panel and column-setting controls are disabled. For the price field outside headquarters, the
 * list is limited to retailPrice and latestSalePrice. The filter item panel is hidden.
 */
using System;
using System.Text;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Domains;
using Ufida.T.BAP.Web.Report;

namespace Ufida.T.SA.Report.LANVAVIA
{
    /// <summary>
    /// StockInventoryGrossProfitEstimateRpt.aspx 的后台逻辑
    /// 涉及报表的查询而来
    /// </summary>
    #region 自动生成的代码
    public class StoctInventoryGrossProfitEstimateRptSearch : TReportSearchViewBase
    {
        #region Web 窗体设计器生成的代码
        protected override void SetControlState(Ufida.T.EAP.SearchControl.FilterControl o, EventArgs ev)
        {
            string strLatestcheck = System.Web.HttpContext.GetGlobalResourceObject("SA", "ClientTip_LatestCost").ToString();
            // The cost branch fills this without the "code in(" prefix, which is added when the
            // text is assigned to DropDownWhere.
            StringBuilder w = new StringBuilder();
            Ufida.T.EAP.WebControls.RefComboBox tmpControl1 = null;
            if (o.PlanItem.SearchItem.FieldName == "cost")
            {
                tmpControl1 = o.SearcherControl1 as Ufida.T.EAP.WebControls.RefComboBox;
            }
            if (tmpControl1 != null)
            {
                bool isLatestCheck = SAAuthHelper.IsHaveLatestAndInvSCostGroupAuth("AA1022", "LatestCost");
                bool isIvsCheck = SAAuthHelper.IsHaveLatestAndInvSCostGroupAuth("AA1022", "InvSCost");
                // Only InvSCost preselects 01 with a fixed label. Both rights give '01','02','03'
                // with no preselection, and only LatestCost gives '02','03'.
                if (isIvsCheck)
                {
                    w.Append(@"'01'");
                    if (!isLatestCheck)
                    {
                        tmpControl1.Text = "参考成本";
                        tmpControl1.Code = "01";
                        tmpControl1.Value = "01";
                    }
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
                    }
                }
                // With neither right, the cost filter found by name is emptied and made read-only.
                // The form's search, search-setting, button panel and column-setting controls are
                // turned off.
                if (!isLatestCheck && !isIvsCheck)
                {
                    var filterControl = this.SearchManager.FindFilterControlByName<Ufida.T.EAP.WebControls.RefComboBox>("cost");
                    filterControl.Value = "";
                    filterControl.ReadOnly = true;
                    this.SearchButton.Enabled = false;
                    this.SearchSetButton.Enabled = false;
                    this.BtnPanel.Enabled = false;
                    this.ReportColumnSetButton.Enabled = false;
                }
            }
            if (tmpControl1 != null)
            {
                // Both rights give "code in('01','02','03')", and neither right gives "code in()";
                // no Replace is applied here.
                tmpControl1.DropDownWhere = "code in(" + w + ")";
            }


            // Checked for every control, independently of the cost branch above.
            if (o.PlanItem.SearchItem.FieldName == "price")
            {
                Ufida.T.EAP.WebControls.RefComboBox tmpControl2 = null;
                //门店
                Ufida.T.ST.DTO.MarketingOrgDTO marketingOrgDTO = ((Ufida.T.ST.Interface.ICommonOfStock)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.ST.Interface.ICommonOfStock))).GetCurrentMarketingOrgan();
                // Only organisations that are not headquarters get the narrowed list; headquarters
                // leave the control unchanged.
                if (marketingOrgDTO.IsHeaderQuaters == false)
                {
                    tmpControl2 = o.SearcherControl1 as Ufida.T.EAP.WebControls.RefComboBox;
                    if (tmpControl2 != null)
                    {
                        w = new StringBuilder(" code in (");
                        w.Append("'retailPrice','latestSalePrice'");
                        w.Append(")");
                        tmpControl2.DropDownWhere = @"" + w;
                    }
                    Ufida.T.EAP.Interface.IEnumService EnumService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.Interface.IEnumService)) as Ufida.T.EAP.Interface.IEnumService;
                    // Enum items are loaded with the same condition as DropDownWhere. This call
                    // sits outside the null check, so the control for this field must be a
                    // RefComboBox.
                    tmpControl2.EnumItems = EnumService.getEnumValues("30852973-0563-4072-943C-12C3EE36C09A", w.ToString());
                }
   
                
            }
            if (o.PlanItem.SearchItem.FieldName == "salePrice")
            {
                Ufida.T.ST.DTO.MarketingOrgDTO marketingOrgDTO = ((Ufida.T.ST.Interface.ICommonOfStock)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.ST.Interface.ICommonOfStock))).GetCurrentMarketingOrgan();
                if (marketingOrgDTO.IsHeaderQuaters == false)
                {
                    var tmpControlSalePrice = o.SearcherControl1;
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
