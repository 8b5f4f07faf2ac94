/*
 * Shows or hides comparison columns of a report for the current user, and clears some filters
 * before an advanced search is rendered. GetControlCols reads the workflow, foreign-currency and
 * multi-unit settings and four isXxxDesc items from the search plan. It then registers column
 * groups through SAAuthHelper.JoinAndFlags, each group tied to one or more of these conditions.
 * InitColumn splits the entries into hidden and shown name lists and applies each non-empty list
 * for the current user. It leaves the solution marked as changed only when no SolutionID is given.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.ReportModel;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.SA.Report.Interface;
using Ufida.T.EAP.Domains;
using Ufida.T.BAP.Base.Report;
using System.Collections;
using Ufida.T.BAP.Web.SearchControl;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Report.Model;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.SearchControl;


namespace Ufida.T.SA.Report.LANVAVIA
{
    public class SaleSumAnalysisRpt : SAReportWithSimpleSearchBase
    {
        /// <summary>
        /// 设置过滤上下文
        /// </summary>
        /// <returns></returns>
        public override FilterContext GetFilterContext()
        {
            // No filter context is supplied for this report.
            return null;
        }

        public override void InitColumn()
        {
            IList<String> controledCols = new List<String>();
            controledCols = GetControlCols();

            {
                IList<String> falseCols = new List<String>();
                IList<String> trueCols = new List<String>();
                String[] splitedS;
                foreach (String str in controledCols)
                {
                    // Only the column name and the first flag part are read, so every entry needs
                    // at least one separator.
                    splitedS = str.Split(new char[] { ',', ';', ':' });
                    // The exact text "0" puts a column on the hidden list; any other flag shows
                    // it.
                    if (splitedS[1] == "0")
                    {
                        falseCols.Add(splitedS[0]);
                    }
                    else
                    {
                        trueCols.Add(splitedS[0]);
                    }
                }
                // Each list is applied only when it is non-empty.
                if (falseCols.Count >= 1)
                {
                    this.Context.ReportService.SetCanDisplayForTableColsByUser(this.Context.ReportName, this.Context.UserID, falseCols, false);
                }
                if (trueCols.Count >= 1)
                {
                    this.Context.ReportService.SetCanDisplayForTableColsByUser(this.Context.ReportName, this.Context.UserID, trueCols, true);
                }
            }
            ReportSolutionChange = true;
            {
                // A non-empty SolutionID in the query string resets the change flag to false. With
                // no SolutionID, or an empty one, the flag stays true.
                string solutionId = this.Context.QueryString["SolutionID"];
                if (!string.IsNullOrEmpty(solutionId))
                {
                    ReportSolutionChange = false;
                }
            }
        }

        public IList<String> GetControlCols()
        {
            IList<String> controledCols = new List<String>();

            bool isSAWorkFlow = SAAuthHelper.IsSAWorkFlow();//是否启用销售业务工作集
            bool isMultiCurrency = SAAuthHelper.IsMultiCurrency();//是否启用外币核算
                                                                  //设置是否只平启用多计量单位
            bool enableMultiUnit = SAAuthHelper.HaveUsedMultiUnit();

            // A missing plan item counts as true. A present item is true only when its BeginValue
            // is exactly "1", so "0" or an empty value gives false.
            bool isOrderDesc = Context.SearchPlanInfo.SearchPlanItems["isOrderDesc"] == null ? true : Context.SearchPlanInfo.SearchPlanItems["isOrderDesc"].BeginValue == "1";
            bool isDeliveryDesc = Context.SearchPlanInfo.SearchPlanItems["isDeliveryDesc"] == null ? true : Context.SearchPlanInfo.SearchPlanItems["isDeliveryDesc"].BeginValue == "1";
            bool isDispatchDesc = Context.SearchPlanInfo.SearchPlanItems["isDispatchDesc"] == null ? true : Context.SearchPlanInfo.SearchPlanItems["isDispatchDesc"].BeginValue == "1";
            bool isInvoiceDesc = Context.SearchPlanInfo.SearchPlanItems["isInvoiceDesc"] == null ? true : Context.SearchPlanInfo.SearchPlanItems["isInvoiceDesc"].BeginValue == "1";

            //较订单数量和折扣、税额
            string temp1 = "sa_order_b_basequantity;sa_saleorder_OrigDiscountAmount;sa_saleorder_OrigTaxAmount";
            // Order group: the first columns need isOrderDesc only. DiscountAmount and TaxAmount
            // also need isMultiCurrency, and sa_order_b_subquantity also needs enableMultiUnit.
            SAAuthHelper.JoinAndFlags(ref controledCols, temp1, new bool[] { isOrderDesc });//isOrderDesc
            string temp2 = "sa_saleorder_DiscountAmount;sa_saleorder_TaxAmount";
            SAAuthHelper.JoinAndFlags(ref controledCols, temp2, new bool[] { isOrderDesc, isMultiCurrency });//isOrderDesc,isMultiCurrency
            string temp3 = "sa_order_b_subquantity";
            SAAuthHelper.JoinAndFlags(ref controledCols, temp3, new bool[] { isOrderDesc, enableMultiUnit });//isOrderDesc,enableMultiUnit

            //较出库数量和折扣、税额
            string temp4 = "sa_delivery1_b_basequantity;sa_saledelivery1_OrigDiscountAmount;sa_saledelivery1_OrigTaxAmount;sa_delivery2_b_basequantity;sa_saledelivery2_OrigDiscountAmount;sa_saledelivery2_OrigTaxAmount;sa_present_basequantity";
            // The delivery group follows the same pattern as the order group, with isDeliveryDesc
            // as its base condition.
            SAAuthHelper.JoinAndFlags(ref controledCols, temp4, new bool[] { isDeliveryDesc });//isDeliveryDesc
            String temp5 = "sa_saledelivery1_DiscountAmount;sa_saledelivery1_TaxAmount;sa_saledelivery2_DiscountAmount;sa_saledelivery2_TaxAmount";
            SAAuthHelper.JoinAndFlags(ref controledCols, temp5, new bool[] { isDeliveryDesc, isMultiCurrency });//isDeliveryDesc,isMultiCurrency
            String temp6 = "sa_delivery1_b_subquantity;sa_delivery2_b_subquantity;sa_present_subquantity";
            SAAuthHelper.JoinAndFlags(ref controledCols, temp6, new bool[] { isDeliveryDesc, enableMultiUnit });//isDeliveryDesc,enableMultiUnit

            //较调拨子表数量和折扣、税额
            string temp7 = "sa_delivery3_b_basequantity;sa_saledelivery3_OrigDiscountAmount;sa_saledelivery3_OrigTaxAmount";
            // The delivery3 columns and the st_rdrecord columns further down also pass
            // !isSAWorkFlow, so they are tied to the workflow option being off.
            SAAuthHelper.JoinAndFlags(ref controledCols, temp7, new bool[] { isDeliveryDesc, !isSAWorkFlow });//isDeliveryDesc,!isSAWorkFlow
            String temp8 = "sa_saledelivery3_DiscountAmount;sa_saledelivery3_TaxAmount";
            SAAuthHelper.JoinAndFlags(ref controledCols, temp8, new bool[] { isDeliveryDesc, !isSAWorkFlow, isMultiCurrency });
            String temp9 = "sa_delivery3_b_subquantity";
            SAAuthHelper.JoinAndFlags(ref controledCols, temp9, new bool[] { isDeliveryDesc, !isSAWorkFlow, enableMultiUnit });

            //较销售出库单数量和折扣、税额
            String temp10 = "st_rdrecord_b_basequantity;st_rdrecord_Amount;st_rdrecord_TaxAmount";
            // These columns depend on isDispatchDesc together with the workflow option being off.
            // The sub-quantity column also needs enableMultiUnit.
            SAAuthHelper.JoinAndFlags(ref controledCols, temp10, new bool[] { isDispatchDesc, !isSAWorkFlow });//isDispatchDesc,!isSAWorkFlow
            string temp11 = "st_rdrecord_b_subquantity";
            SAAuthHelper.JoinAndFlags(ref controledCols, temp11, new bool[] { isDispatchDesc, !isSAWorkFlow, enableMultiUnit });//isDispatchDesc,!isSAWorkFlow,enableMultiUnit

            //较开票数量和折扣、税额
            String temp12 = "sa_invoice_b_basequantity;sa_saleinvoice_OrigDiscountAmount;sa_saleinvoice_OrigTaxAmount";
            // The invoice group follows the same pattern as the order group, with isInvoiceDesc as
            // its base condition.
            SAAuthHelper.JoinAndFlags(ref controledCols, temp12, new bool[] { isInvoiceDesc });
            String temp13 = "sa_saleinvoice_DiscountAmount;sa_saleinvoice_TaxAmount";
            SAAuthHelper.JoinAndFlags(ref controledCols, temp13, new bool[] { isInvoiceDesc, isMultiCurrency });
            String temp14 = "sa_invoice_b_subquantity";
            SAAuthHelper.JoinAndFlags(ref controledCols, temp14, new bool[] { isInvoiceDesc, enableMultiUnit });

            return controledCols;
        }

        /// <summary>
        /// 关联报表前报表参数转换
        /// </summary>
        /// <param name="url">关联报表url</param>
        /// <param name="code">编码</param>
        /// <param name="tabText">标签Text</param>
        /// <returns></returns>
        public string[] BeforeAssociate(Ufida.T.LANVAVIA.Util.UrlInfo url, string code, string tabText)
        {
            return new string[] { url.ToString(), code, tabText };
        }

        /// <summary>
        /// A PreRender handler is attached to SearchControl only when report data may be shown and
        /// the current search style is not Simple.
        /// </summary>
        protected override void ClearSimpleSearchValueWhenAdvancedSearchClick()
        {
            if (Context.CtxState["CanShowReportData"] && this.CurrentSearchStyle != SearchStyle.Simple)
            {
                SearchControl.PreRender += new EventHandler(UIPage_PreRender);
            }
        }

        void UIPage_PreRender(object sender, EventArgs e)
        {
            // Every filter control that is a date picker or an enum combo box is cleared before
            // rendering; all other controls keep their values.
            foreach (FilterControl fc in SearchControl.FilterControls)
            {
                if (fc.PlanItem.SearchItem.CtrlInfo.ControlType == ControlType.DatePicker ||
                     fc.PlanItem.SearchItem.CtrlInfo.ControlType == ControlType.EnumComboBox)
                {
                    fc.ClearValue();
                }
            }
        }
    }

}
