/*
 * A report controller that keeps everything from ReportWithSimpleSearch except that it returns no
 * filter context.
 */
using Ufida.T.ST.DTO;
using Ufida.T.BAP.Web.Report;
using Ufida.T.BAP.Base.Report;

namespace Ufida.T.ST.Report.LANVAVIA
{
    /// <summary>
    /// 期初存货Controller类
    /// </summary>
    class PeriodStartOfStockRpt : ReportWithSimpleSearch
    {
        public override FilterContext GetFilterContext()
        {
            return null;
        }
    }
}
