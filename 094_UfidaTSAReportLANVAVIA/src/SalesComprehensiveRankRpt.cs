/*
 * Sales comprehensive ranking report page. BeforeAssociate chooses the drill-through code and
 * title exactly as SalesComprehensiveRankChartViewRPT does. Simple-search handling limits the
 * cost-price codes by the user's cost rights and the data-source codes by whether sale workflow is
 * on. That override does not call the base version, so the isLaborCost default script is not
 * registered. It also hooks a PreRender clear of text and view filters, and after a report search
 * it restores the CostPriceType box from the saved plan item.
 */
using System;
using System.Text;
using Ufida.T.BAP.Web.Report;
using Ufida.T.SA.Interface;
using Ufida.T.SA.DTO;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Data;
using Ufida.T.DI.LANVAVIA;
using Ufida.T.LANVAVIA.Util;
using System.Web;
using System.Web.UI.WebControls;
using Ufida.T.EAP.ReportModel;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.Excel;
using Ufida.T.SA.Report.Interface;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.BAP.Web.Util;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.Report.Helper;
using Ufida.T.EAP.QueryExt.Constants;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.EAP.SearchControl;

namespace Ufida.T.SA.Report.LANVAVIA
{
    public class SalesComprehensiveRankRpt : SAReportWithSimpleSearchBase, IBeforeAssociate
    {
        /// <summary>
        /// Adds nothing before or after the base initialisation.
        /// </summary>
        public override void Init(TReportControllerContext reportContext)
        {
            base.Init(reportContext);
        }

        #region 外部关联

        /// <summary>
        /// URL text is returned unchanged; only code and title change.
        /// </summary>
        public string[] BeforeAssociate(Ufida.T.BAP.Web.Util.UrlInfo url, string code, string title)
        {
            string reportName = url.QueryString["ReportName"];
            // Case-sensitive substring test. Example: FromField=Sale with ReportName
            // SA_SaleDeliveryDetailRpt gives SA4002; a URL without it and ReportName
            // RE_RetailDetailRpt gives RE09.
            if (url.ToString().Contains("FromField=Sale"))
            {                
                if (reportName == "SA_SaleDeliveryDetailRpt")
                {
                    code = "SA4002";
                    title = "销货单明细表";
                }
                else if (reportName == "ST_SaleDispatchDetailRpt")
                {
                    code = "ST4005";
                    title = "销售出库单明细表";
                }
                else
                {
                    code = "SA4003";
                    title = "销售发票明细表";
                }
            }
            else
            {                
                if (reportName == "RE_RetailDetailRpt")
                {
                    code = "RE09";
                    title = "零售数据中心";
                }                
                else
                {
                    code = "ST4010";
                    title = "零售出库单明细表";
                }
            }
            string[] strResult = { url.ToString(), code, title };
            return strResult;
        }
        #endregion

        /// <summary>
        /// 注册简单查询控件的事件并进行处理
        /// </summary>
        protected override void RegisterEventAndHandleSimpleSearch()
        {
            // Shown only when LatestCost is the sole right, making '02' the default.
            string strLatestCost = System.Web.HttpContext.GetGlobalResourceObject("SA", "ClientTip_LatestCost").ToString();
            IEnumService enService = ServiceFactory.getService(typeof(IEnumService)) as IEnumService;
            // Either box may be missing from the search plan; each is handled only when found.
            RefComboBox cb = base.SearchManager.FindFilterControlByName<RefComboBox>("CostPriceType");
            //数据来源
            RefComboBox cb1 = base.SearchManager.FindFilterControlByName<RefComboBox>("SaleDataSource"); 
            if (cb != null)
            {
                // Example: with both rights cb offers ('01','02','03') and keeps its text. With
                // LatestCost only it offers ('02','03') and shows "02". With only InvSCost, or
                // with neither right, it offers ('01').
                bool bLatestCost = SAAuthHelper.IsHaveLatestAndInvSCostGroupAuth("AA1022", "LatestCost");
                bool bInvSCost = SAAuthHelper.IsHaveLatestAndInvSCostGroupAuth("AA1022", "InvSCost");
                StringBuilder strWhere = new StringBuilder(" code in (");
                if (bInvSCost)
                {
                    strWhere.Append(@"'01'");
                }
                if (bLatestCost)
                {
                    if (bInvSCost)
                    {
                        strWhere.Append(@",'02','03'");
                    }
                    else
                    {
                        strWhere.Append(@"'02','03'");
                        cb.Text = strLatestCost;   
                        cb.Code = "02";
                        cb.Value = "02";  
                    }
                }
                strWhere.Append(@")");
                // The filter is kept on the box and reused for the enum query. With neither right
                // it reads " code in ()", which becomes " code in ('01')".
                cb.DropDownWhere = strWhere.Replace("()", "('01')").ToString();
                cb.EnumItems = enService.getEnumValues("89C48D2F-08C4-4DE3-9802-5A310FF862FB", cb.DropDownWhere);
            }

            if (cb1 != null)
            {
                // With sale workflow on, data source '01' is left out of both the filter and the
                // items.
                bool bIsSaWorkFlow = SAAuthHelper.IsSAWorkFlow();//是否开启销售工作流

                if (bIsSaWorkFlow)
                {
                    cb1.DropDownWhere = " code in ('00','02' )";
                    cb1.EnumItems = enService.getEnumValues("22222222-8942-43AE-ACCE-5EA8DBE19BC9", cb1.DropDownWhere);
                }
                else
                {
                    cb1.DropDownWhere = " code in ('00','01','02')";
                    cb1.EnumItems = enService.getEnumValues("22222222-8942-43AE-ACCE-5EA8DBE19BC9", cb1.DropDownWhere);

                }
            }


        }

        /// <summary>
        /// 当高级查询单击时，清除简单查询中的文字控件的值 
        /// </summary>       

        protected override void ClearSimpleSearchValueWhenAdvancedSearchClick()
        {
            // Both the filter control and its saved plan item are needed for the restore below.
            RefComboBox caCheck = base.SearchManager.FindFilterControlByName<Ufida.T.EAP.WebControls.RefComboBox>("CostPriceType");

            SearchPlanItem PlanItem = this.Context.SearchPlanInfo.SearchPlanItems["CostPriceType"];
            // Same PreRender condition as in GrossProfitAnalysisRpt.
            if (Context.CtxState["CanShowReportData"] &&
                CurrentSearchStyle != Ufida.T.EAP.QueryExt.DTO.SearchStyle.advanced)
            {
                this.SearchControl.PreRender +=
                 new EventHandler(UIPage_PreRender);
            }
            // After a report search, copies the plan item's BeginValue, BeginText and RealValue
            // into the box's Value, Text and Code, so the chosen cost type stays shown.
            if (Context.CtxState["IsReportSearchClicked"] && caCheck != null && PlanItem != null)
            {
                caCheck.Value = PlanItem.BeginValue;
                caCheck.Text = PlanItem.BeginText;
                caCheck.Code = PlanItem.RealValue;

            }
        }

        /// <summary>
        /// 设置文本控件的值为空值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param> 
        private void UIPage_PreRender(object sender, EventArgs e)
        {
            // Clears every text or view filter, with no field excluded.
            foreach (FilterControl ctrl1 in ((SearchPlanControl)this.SearchControl).FilterControls)
            {
                if (ctrl1.PlanItem.SearchItem.CtrlInfo.ControlType == ControlType.TextControl
                 || ctrl1.PlanItem.SearchItem.CtrlInfo.ControlType == ControlType.ViewControl)
                {
                    ctrl1.ClearValue();
                }
            }
        }
    }
}
