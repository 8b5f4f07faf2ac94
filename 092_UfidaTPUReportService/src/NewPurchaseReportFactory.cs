/*
 * Routes a report query to the purchasing report class whose name matches the report name in the
 * context. Each call builds a new report object, passes it the same context and returns its result
 * unchanged, so nothing is kept between calls. Unrecognized names end in a business exception.
 */
namespace Ufida.T.PU.Report.Service
{
    using Ufida.T.BAP.Base;
    using Ufida.T.BAP.Base.Report;
    using Ufida.T.BAP.BusinessApplication;
    using Ufida.T.BAP.BusinessApplication.Report;
    using Ufida.T.EAP.ErrorInfo;

    public class NewPurchaseReportFactory : IReportQuery
    {
        public ReportQueryResult Execute(ReportQueryContext c)
        {
             // Matching is exact and case-sensitive, so "PU_PurchaseInvoiceDetailRPT" must keep
             // its upper-case suffix while "PU_PurchaseOrderDetailRpt" keeps the mixed-case one; a
             // wrong case falls through to the exception.
             switch (c.ReportName)
             {
                 case "PU_PurchaseOrderDetailRpt":
                     return new PurchaseOrderDetailRpt().Execute(c);
                 case "PU_PurchaseArrivalDetailRpt":
                     return new PurchaseArrivalDetailRpt().Execute(c);
                 case "PU_PurchaseInvoiceDetailRPT":
                     return new PurchaseInvoiceDetailRPT().Execute(c);
                 case "PU_PuchaseRequisitionDetailRPT":
                     return new PuchaseRequisitionDetailRPT().Execute(c);
                 // This key starts with "AA_" rather than "PU_" and must be sent exactly so.
                 case "AA_PurchasePriceFluctuationRpt":
                     return new PurchasePriceFluctuationRpt().Execute(c);
                 case "PU_PurchaseOrderSumRpt":
                     return new PurchaseOrderSumRpt().Execute(c);
                 case "PU_PurchaseArrivalSumRpt":
                     return new PurchaseArrivalSumRpt().Execute(c);
                 case "PU_PurchaseIntegratedSumRpt":
                     return new PurchaseIntegratedSumRpt().Execute(c);
                 case "PU_PurchaseInvoiceSumRPT":
                     return new PurchaseInvoiceSumRPT().Execute(c);
                 case "PU_PuchaseRequisitionSumRPT":
                     return new PuchaseRequisitionSumRPT().Execute(c);
                 case "PU_PurchaseOrderExecuteRpt":
                     return new PurchaseOrderExecuteRpt().Execute(c);
                 case "PU_PurchaseArrivalExecuteRpt":
                     return new PurchaseArrivalExecuteRpt().Execute(c);
                 case "PU_PuchaseRequisitionExecuteRPT":
                     return new PuchaseRequisitionExecuteRPT().Execute(c);
                 case "PU_PurchaseInvoiceExecuteRPT":
                     return new PurchaseInvoiceExecuteRPT().Execute(c);
                 // Any name not listed, null included, throws a BusinessException with code
                 // "PU0130".
                 default:
                     throw new BusinessException("PU0130");
             }
        }
    }
}
