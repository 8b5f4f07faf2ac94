using Ufida.T.BAP.BusinessApplication.Report.Execution;

namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// The report named SaleOrderOverViewExecuteRpt by NewSaleReportFactory: the template's own query, as the report's
    /// solution and search plan define it, with no SQL of its own.
    /// </summary>
    public class SaleOrderOverViewExecuteRpt : ExecutionReportTemplateBase
    {
    }
}
