using Ufida.T.BAP.BusinessApplication.Report.Sum;

namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// The report named SaleSumAnalysisRpt by NewSaleReportFactory: the template's own query, as the report's
    /// solution and search plan define it, with no SQL of its own.
    /// </summary>
    public class SaleSumAnalysisRpt : SumReportTemplateBase
    {
    }
}
