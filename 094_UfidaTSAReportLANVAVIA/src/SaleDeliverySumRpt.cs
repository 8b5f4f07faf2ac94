/*
 * Drives a sale delivery summary report in three ways. When the report is opened by association
 * from DI_TerminalSaleAnalysisRpt, it presets the search plan. It decides whether the
 * thisBalanceIntegral column may be shown. It reroutes drill-downs on deliveries dated before the
 * open date. InitSearchInfo edits the stored plan before handing over to the base. InitColumn
 * sends a column-visibility map to the report service. BeforeAssociate rewrites the target URL,
 * code and title, using GetVoucherDate to read the delivery date by id when the report is grouped
 * by period.
 */
using System;
using System.Collections.Generic;
using Ufida.T.BAP.Web.Report;
using Ufida.T.BAP.Base.Report;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.ReportModel;
using Ufida.T.SA.Report.Interface;
using Ufida.T.BAP.Base;

namespace Ufida.T.SA.Report.LANVAVIA
{
    /// <summary>
    /// 零售销售汇总单或简易销售汇总单列表上的报表
    /// </summary>
    public class SaleDeliverySumRpt : SAReportWithSimpleSearchBase, IBeforeAssociate
    {
        public override FilterContext GetFilterContext()
        {
            return null;
        }
        public override void InitSearchInfo()
        {
            // Only an associated open whose SourceReportName is DI_TerminalSaleAnalysisRpt takes
            // this path.
            if (Context.CtxState["IsReportAssociate"] && Context.QueryString["SourceReportName"] == "DI_TerminalSaleAnalysisRpt")
            {
                ISearchService planservice = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(ISearchService)) as ISearchService;
                // The user's current SA_SaleDeliverySumRpt plan is reshaped so that Inventory.id
                // is the only group field and every other group item is cleared. The cast requires
                // GroupItemInfos to be a List.
                Ufida.T.EAP.QueryExt.DTO.SearchPlanInfo reportTemplateInfo = planservice.GetCurrentSearchPlan("SA_SaleDeliverySumRpt", Ufida.T.EAP.QueryExt.DTO.SearchStyle.Report, BusinessContext.Current.UserInfo.UserID);
                ((List<GroupItemInfo>)reportTemplateInfo.GroupItemInfos).ForEach(i => { i.IsGroup = i.FieldName == "Inventory.id"; });
                // The changed plan is saved as current and also put on the context, with the
                // default user solution switched off, before base.InitSearchInfo runs.
                planservice.SetCurrentSearchPlan(reportTemplateInfo);
                Context.CtxState["UseDefaultUserSolution"] = false;
                Context.SearchPlanInfo = reportTemplateInfo;
                this.ReportSolutionChange = true;
            }

            // Runs on every path, after any preset above.
            base.InitSearchInfo();
        }
        public override void InitColumn()
        {
            string solutionID = Context.QueryString["SolutionID"];
            IList<string> cols = new List<string>();
            bool isInvoiceAccount = SAAuthHelper.IsInvoiceAccount(); ;// 供销模式		Y/N
            bool isMember = SAAuthHelper.IsMember();  // 使用会员方案		Y/N
            bool isLatestCheck = SAAuthHelper.IsHaveLatestAndInvSCostGroupAuth("SA6002", "Member.BalanceIntegral");
            // 包含控制的列从这个方法中取值


            cols = GetControlCols();
            GroupColumnInfoCollection groupColumnInfoCollection = TReportControler.GetGroupColumnInfoCollectionFromReportSolution(Context.ReportSolution);
            if (groupColumnInfoCollection != null && groupColumnInfoCollection.GroupColumnInfos.Count == 1)
            {

                // ":1" is added only when there is exactly one group column, SaleDelivery.Code,
                // members are used, IsInvoiceAccount is false and the SA6002
                // Member.BalanceIntegral right is held. Grouping by two columns, or by another
                // single column, gives ":0".
                if (groupColumnInfoCollection.GroupColumnInfos[0].FieldName == "SaleDelivery.Code" && isMember!= false && isInvoiceAccount != true && isLatestCheck!= false)  cols.Add("thisBalanceIntegral:1");
                else cols.Add("thisBalanceIntegral:0");

            }

            else cols.Add("thisBalanceIntegral:0");
            
            

            // The map is built from the "name:flag" entries and is sent to the report service only
            // when it is non-empty, keyed by the current report solution's id.
            Dictionary<string, bool> dicCols = SAAuthHelper.GetColumnDisplayDic(cols);
            if (dicCols.Count > 0)
            {
                this.Context.ReportService.SetCanDisplayForTableCol(this.Context.ReportSolution.ID.ToString(), dicCols);
            }
            this.ReportSolutionChange = true;
        }
        /// <summary>
        /// 获取需要判断的控制列
        /// </summary>
        /// <returns></returns>
        public IList<string> GetControlCols()
        {
            IList<string> retCols = new List<string>();

            return retCols;
        }
        #region IBeforeAssociate 成员
        /// <summary>
        /// Returns {url, code, title}. They are replaced only when FromField is saleDeliveryCode,
        /// the voucher date is known and earlier than the system open date, and SaleOrderID is
        /// empty; otherwise the inputs come back unchanged.
        /// </summary>
        public string[] BeforeAssociate(Ufida.T.BAP.Web.Util.UrlInfo url, string code, string title)
        {
            string voucherdate = GetDecodeQueryString(url, "VoucherDate");
            string id = url.QueryString["ID"];
            string groupField = url.QueryString["[GroupFields]"];
            if (!String.IsNullOrEmpty(groupField))
            {
                // When the grouping includes a period (Year, Quarter, Month or Week), the date is
                // re-read from SA_SaleDelivery by the row ID instead of being taken from the query
                // string.
                if (groupField.Contains("Year") || groupField.Contains("Quarter") || groupField.Contains("Month") || groupField.Contains("Week"))
                {
                    voucherdate = GetVoucherDate("SA_SaleDelivery", id, "voucherdate");
                }
            }
            string fromField = url.QueryString["FromField"];
            string saleOrderID = url.QueryString["SaleOrderID"];
            string newStrURL = string.Empty;
            string newCode = string.Empty;
            string newTitle = title;
            DateTime openDate = Ufida.T.LANVAVIA.Util.GetSystemOption.GetOpenDate();
            // 小于启用月份，并且没有关撤帐
            if (!string.IsNullOrEmpty(fromField) && fromField == "saleDeliveryCode" && !string.IsNullOrEmpty(voucherdate) && Convert.ToDateTime(voucherdate) < openDate
                && string.IsNullOrEmpty(saleOrderID))
            {
                // Every "ST1021" in the URL becomes "SYS0932", so ".../ST1021?ID=5" turns into
                // ".../SYS0932?ID=5". The code becomes SYS0932 and the title comes from the SA
                // resource text.
                newStrURL = url.ToString().Replace("ST1021", "SYS0932");
                newCode = "SYS0932";
                newTitle = System.Web.HttpContext.GetGlobalResourceObject("SA", "ClientTip_Common_OrigSaleDeliveryEdit").ToString();
            }
            else
            {
                newStrURL = url.ToString();
                newCode = code;
                newTitle = title;
            }
            return new string[] { newStrURL, newCode, newTitle };
        }
        /// <summary>
        /// Builds a one-column select by id, doubling single quotes in voucherId so that a'b is
        /// matched as text, and a null id becomes ''. tableName and queryField are inserted as
        /// given and must be valid names.
        /// </summary>
        public string GetVoucherDate(string tableName, string voucherId, string queryField)
        {
            ISalePriceDetailListService service = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(ISalePriceDetailListService)) as ISalePriceDetailListService;
            string sql = " SELECT " + queryField + " FROM " + tableName + " WHERE id='" + (voucherId ?? string.Empty).Replace("'", "''") + "' ";
            UFDataTable dataTable = service.search(sql);
            // With no matching row the result is null; with several rows only the first is read.
            if (dataTable.Count == 0)
            {
                return null;
            }
            UFDataRow dataRow = dataTable[0] as UFDataRow;
            if (dataRow.Count > 0)
            {
                return dataRow[queryField].ToString();
            }
            return null;
        }
        #endregion
    }
}
