/*
 * Routes a report request to the report class whose name literal equals context.ReportName and
 * returns that report's Execute result unchanged. The name is tested against each literal in turn.
 * The first match creates a new report instance for this call only, so nothing is kept between
 * requests. All the literals are distinct, so the order of the tests never changes which report
 * runs. A name that matches no literal ends in a business exception carrying code "SA0001000".
 */
using Ufida.T.BAP.Base.Report;
using Ufida.T.SA.Report.Service;
namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// Its only member is the IReportQuery entry point, and the class holds no fields.
    /// </summary>
    public class NewSaleReportFactory : IReportQuery
    {
        /// <summary>
        /// The string == comparison is ordinal and case-sensitive. For example,
        /// "SA_SaleQuotationDetailRpt" does not match the literal "SA_SaleQuotationDetailRPT"
        /// below, so it falls through to the exception. A null or empty ReportName equals no
        /// literal and ends the same way.
        /// </summary>
        public ReportQueryResult Execute(ReportQueryContext context)
        {
            #region 销售详情

            // This literal ends in upper-case "RPT", unlike most of its neighbours, so callers
            // must send exactly this casing.
            if (context.ReportName == "SA_SaleQuotationDetailRPT")
            {

                return new SaleQuotationDetailRpt().Execute(context);

            }
            if (context.ReportName == "SA_SaleOrderDetailRpt")
            {
                SaleOrderDetailRpt rpt = new SaleOrderDetailRpt();
                return rpt.Execute(context);
            }
            if (context.ReportName == "SA_SaleDeliveryDetailRpt")
            {
                SaleDeliveryDetailRpt rpt = new SaleDeliveryDetailRpt();
                return rpt.Execute(context);
            }
            if (context.ReportName == "SA_SaleInvoiceDetailRpt")
            {
                SaleInvoiceDetailRpt rpt = new SaleInvoiceDetailRpt();
                return rpt.Execute(context);
            }
            if (context.ReportName == "SA_PriceFluctuationRpt")
            {
                PriceFluctuationRpt rpt = new PriceFluctuationRpt();
                return rpt.Execute(context);
            }

            //销售员报表
            if (context.ReportName == "SA_SalesReportMessageRpt")
            {
                SalesReportMessageRpt rpt = new SalesReportMessageRpt();
                return rpt.Execute(context);
            }
            #endregion

            #region 销售统计表
            // The statistics group. The "SA_SaleQuotationSumRPT" literal here also uses upper-case
            // "RPT".
            if (context.ReportName == "SA_BusinessGrossProfitSumRpt")
            {
                BusinessGrossProfitSumRpt rpt = new BusinessGrossProfitSumRpt();
                return rpt.Execute(context);
            }
            if (context.ReportName == "SA_SaleQuotationSumRPT")
            {
                SaleQuotationSumRpt rpt = new SaleQuotationSumRpt();
                return rpt.Execute(context);
            }
            if (context.ReportName == "SA_SaleOrderSumRpt")
            {
                SaleOrderSumRpt rpt = new SaleOrderSumRpt();

                return rpt.Execute(context);
            }
            if (context.ReportName == "SA_SaleDeliverySumRpt")
            {
                SaleDeliverySumRpt rpt = new SaleDeliverySumRpt();

                return rpt.Execute(context);
            }
            if (context.ReportName == "SA_SaleInvoiceSumRpt")
            {
                SaleInvoiceSumRpt rpt = new SaleInvoiceSumRpt();

                return rpt.Execute(context);
            }
            #endregion

            #region 销售分析表
            // The analysis group keeps the same pattern: a new instance is created for each
            // request, and its result is handed back directly.
            if (context.ReportName == "SA_GrossProfitAnalysisRpt")
            {
                GrossProfitAnalysisRpt rpt = new GrossProfitAnalysisRpt();
                return rpt.Execute(context);
            }
            if (context.ReportName == "SA_SaleSumAnalysisRpt")
            {
                SaleSumAnalysisRpt rpt = new SaleSumAnalysisRpt();
                return rpt.Execute(context);
            }
            if (context.ReportName == "SA_PurchaseSaleStockSumRpt")
            {
                PurchaseSaleStockSumRpt rpt = new PurchaseSaleStockSumRpt();
                return rpt.Execute(context);
            }

            if (context.ReportName == "SA_SaleOrderRankRpt")
            {
                SaleOrderRankRpt rpt = new SaleOrderRankRpt();
                return rpt.Execute(context);
            }

            if (context.ReportName == "SA_CustomerCreditQueryRpt")
            {
                CustomerCreditQueryRpt rpt = new CustomerCreditQueryRpt();
                return rpt.Execute(context);
            }
            if (context.ReportName == "SA_InOutTaxContrastQueryRpt")
            {
                InOutTaxContrastQueryRpt rpt = new InOutTaxContrastQueryRpt();
                return rpt.Execute(context);
            }
            if (context.ReportName == "SA_SalesComprehensiveRankRpt")
            {
                SalesComprehensiveRankRpt rpt = new SalesComprehensiveRankRpt();
                return rpt.Execute(context);
            }

            #endregion

            #region 执行情况
            // From here down, each branch creates the report inline with no local variable. The
            // behaviour is the same as in the branches above.
            if (context.ReportName == "SA_SaleOrderExecuteRpt")
            {

                return new SaleOrderExecuteRpt().Execute(context);
            }

            if (context.ReportName == "SA_SaleOrderOverViewExecuteRpt")
            {
                return new SaleOrderOverViewExecuteRpt().Execute(context);
            }

            if (context.ReportName == "SA_SaleDeliveryExecuteRpt")
            {
                return new SaleDeliveryExecuteRpt().Execute(context);
            }
            // This literal and "SA_SaleOrderPurManuExecuteRPT" use upper-case "RPT", so lower-case
            // "Rpt" requests for these reports reach the exception.
            if (context.ReportName == "SA_SaleInvoiceExecuteRPT")
            {
                return new SaleInvoiceExecuteRpt().Execute(context);
            }

            if (context.ReportName == "SA_SaleDispatchBilledExecuteRpt")
            {
                return new SaleDispatchBilledExecuteRpt().Execute(context);
            }

            if (context.ReportName == "SA_SaleOrderPurchaseExecuteSumRpt")
            {
                return new SaleOrderPurchaseExecuteSumRpt().Execute(context);
            }
            if (context.ReportName == "SA_SaleOrderPurManuExecuteRPT")
            {
                return new SaleOrderPurManuExecuteRPT().Execute(context);
            }

            #endregion
            #region 大数据报表
            // This is the only name with the "AA_" prefix instead of "SA_". A request that uses
            // the "SA_" prefix for this report matches nothing.
            if (context.ReportName == "AA_StoctInventoryGrossProfitEstimateRpt")
            {
                return new StoctInventoryGrossProfitEstimateRpt().Execute(context);
            }
            #endregion
            // Reached only when every comparison above failed. That includes null, empty and
            // wrongly-cased names.
            throw new Ufida.T.EAP.ErrorInfo.BusinessException("SA0001000");
        }
    }
}
