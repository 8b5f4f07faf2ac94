using Ufida.T.BAP.BusinessApplication.Report.Detail;
using Ufida.T.BAP.BusinessApplication.Report.Execution;
using Ufida.T.BAP.BusinessApplication.Report.Sum;

namespace Ufida.T.PU.Report.Service
{
    // The purchasing reports that NewPurchaseReportFactory dispatches to and that the project does not hold.
    // Their own SQL is not there: each runs the report framework's pipeline as it stands (the columns, search
    // plan and join map of its report solution) under the template its name gives it.

    public class PurchaseOrderDetailRpt : DetailReportTemplateBase
    {
    }

    public class PurchaseArrivalDetailRpt : DetailReportTemplateBase
    {
    }

    public class PurchaseInvoiceDetailRPT : DetailReportTemplateBase
    {
    }

    public class PurchasePriceFluctuationRpt : DetailReportTemplateBase
    {
    }

    public class PurchaseOrderSumRpt : SumReportTemplateBase
    {
    }

    public class PurchaseArrivalSumRpt : SumReportTemplateBase
    {
    }

    public class PurchaseIntegratedSumRpt : SumReportTemplateBase
    {
    }

    public class PurchaseInvoiceSumRPT : SumReportTemplateBase
    {
    }

    public class PuchaseRequisitionSumRPT : SumReportTemplateBase
    {
    }

    public class PurchaseOrderExecuteRpt : ExecutionReportTemplateBase
    {
    }

    public class PurchaseArrivalExecuteRpt : ExecutionReportTemplateBase
    {
    }

    public class PuchaseRequisitionExecuteRPT : ExecutionReportTemplateBase
    {
    }
}
