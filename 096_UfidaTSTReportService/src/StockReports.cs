using Ufida.T.BAP.BusinessApplication.Report.Detail;
using Ufida.T.BAP.BusinessApplication.Report.Sum;

namespace Ufida.T.ST.Report.Service
{
    // The stock reports that NewStockReportFactory dispatches to and that the project does not hold (their pages are in
    // the report web part). Their own SQL is not there: each runs the report framework's pipeline as it stands (the
    // columns, search plan and join map of its report solution) under the template its kind gives it.

    /// <summary>
    /// 暂估余额表（按单据）
    /// </summary>
    public class RDSTempValueRpt : SumReportTemplateBase
    {
    }

    /// <summary>
    /// 现存量查询
    /// </summary>
    public class CurrentStockRpt : DetailReportTemplateBase
    {
    }

    /// <summary>
    /// 存货成本分析
    /// </summary>
    public class InvCostAnalysisRpt : SumReportTemplateBase
    {
    }
}
