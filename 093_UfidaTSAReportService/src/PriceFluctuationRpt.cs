using Ufida.T.BAP.BusinessApplication.Report.Detail;

namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// The report named PriceFluctuationRpt by NewSaleReportFactory: the template's own query, as the report's
    /// solution and search plan define it, with no SQL of its own.
    /// </summary>
    public class PriceFluctuationRpt : DetailReportTemplateBase
    {
    }
}
