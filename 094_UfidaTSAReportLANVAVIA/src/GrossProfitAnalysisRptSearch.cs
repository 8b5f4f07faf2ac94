/*
 * Adjusts the filter controls of a gross profit analysis search form according to the user's
 * cost-price rights. For the CostPriceType and NoOutCostPriceType fields it builds a " code in
 * (...)" condition from the LatestCost and InvSCost rights under AA1022. It loads the matching
 * enum items through the enum service and sets a default choice. The filter item panel of the
 * search control is hidden.
 */
using System;
using Ufida.T.BAP.Web.Report;

namespace Ufida.T.SA.Report.LANVAVIA
{
    /// <summary>
    /// GorssProfitAnalysisRpt.aspx 的后台逻辑
    /// 涉及报表的查询而来
    /// </summary>
    #region 自动生成的代码
    internal class GrossProfitAnalysisRptSearch : TReportSearchViewBase
    {
        #region Web 窗体设计器生成的代码
        /// <summary>
        /// Called once per filter control, and the rights and tip texts are read on every call.
        /// Only the two cost fields below are changed.
        /// </summary>
        protected override void SetControlState(Ufida.T.EAP.SearchControl.FilterControl o, EventArgs ev)
        {
            bool isLatestCheck = SAAuthHelper.IsHaveLatestAndInvSCostGroupAuth("AA1022", "LatestCost");
            bool isIvsCheck = SAAuthHelper.IsHaveLatestAndInvSCostGroupAuth("AA1022", "InvSCost");
            string tip2 = System.Web.HttpContext.GetGlobalResourceObject("SA", "ClientTip_Common_ACCOUNTING_COST").ToString();
            string tip4 = System.Web.HttpContext.GetGlobalResourceObject("SA", "ClientTip_InvSCost").ToString();
            string tip5 = System.Web.HttpContext.GetGlobalResourceObject("SA", "ClientTip_LatestCost").ToString();
            bool isInvoiceAccount = SAAuthHelper.IsInvoiceAccount();
            bool costControl = GrossProfitRptCostControl();
            Ufida.T.EAP.Interface.IEnumService enumservice = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.Interface.IEnumService)) as Ufida.T.EAP.Interface.IEnumService;
            if (o.PlanItem.SearchItem.FieldName == "CostPriceType")
            {
                Ufida.T.EAP.WebControls.RefComboBox tmpControl = o.SearcherControl1 as Ufida.T.EAP.WebControls.RefComboBox;
                // This line runs before the null check, so the control for this field must be a
                // RefComboBox.
                tmpControl.OnRefChanged = "ChangeCostPriceType";
                if (tmpControl != null)
                {
                    // With both rights the text becomes " code in ('01','00','02','03')" and 00 is
                    // preselected. With only InvSCost it is " code in ('01')" with 01 preselected.
                    // With only LatestCost it is " code in ('00','02','03')" and nothing is
                    // preselected here.
                    System.Text.StringBuilder w = new System.Text.StringBuilder(" code in (");
                    if (isIvsCheck)
                    {
                        w.Append(@"'01'");
                        tmpControl.Text = tip4;
                        tmpControl.Code = "01";
                        tmpControl.Value = "01";

                    }
                    if (isLatestCheck)
                    {
                        if (isIvsCheck)
                        {
                            w.Append(",'00','02','03'");
                            tmpControl.Text = tip2;
                            tmpControl.Code = "00";
                            tmpControl.Value = "00";
                        }
                        else
                        {
                            w.Append("'00','02','03'");
                        }
                    }
                    w.Append(@")");
                    // With neither right the text is " code in ()", and the Replace turns it into
                    // " code in ('00')", so the enum list is never given an empty set.
                    tmpControl.EnumItems = enumservice.getEnumValues("89C48D2F-08C4-4DE3-9802-5A310FF862FB", w.Replace(@"()", @"('00')").ToString());
                }
            }
            else if (o.PlanItem.SearchItem.FieldName == "NoOutCostPriceType")
            {
                Ufida.T.EAP.WebControls.RefComboBox refCombo = o.SearcherControl1 as Ufida.T.EAP.WebControls.RefComboBox;
                refCombo.OnValueChange = "ChangeNoOutCostPriceType";
                if (refCombo != null)
                {
                    // Here 00 appears only when neither right is held. Both rights give
                    // ('01','02','03') with no preselection. Only LatestCost gives ('02','03') and
                    // preselects 02 with the latest-cost tip. Only InvSCost gives ('01').
                    System.Text.StringBuilder w = new System.Text.StringBuilder(" code in (");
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
                            refCombo.Text = tip5;
                            refCombo.Code = "02";
                            refCombo.Value = "02";
                        }
                    }
                    w.Append(@")");
                    // The same enum set as above is used. An empty list becomes ('00') through the
                    // Replace.
                    refCombo.EnumItems = enumservice.getEnumValues("89C48D2F-08C4-4DE3-9802-5A310FF862FB", w.Replace(@"()", @"('00')").ToString());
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

        /// <summary>
        /// Returns true only when the SA option IsGrossProfitRptCostControl is exactly "1", and
        /// false for any other value.
        /// </summary>
        public bool GrossProfitRptCostControl()
        {
            Ufida.T.SM.AccountOption.Interface.IAccountOptionService AopService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.SM.AccountOption.Interface.IAccountOptionService)) as Ufida.T.SM.AccountOption.Interface.IAccountOptionService;
            Ufida.T.SM.AccountInfo.DTO.AccInformationDTO accInformation = AopService.GetAccountInfo("SA", "IsGrossProfitRptCostControl");
            if (accInformation.Value == "1")
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
    #endregion
}
