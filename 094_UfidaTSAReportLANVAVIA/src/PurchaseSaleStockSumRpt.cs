/*
 * A report on the simple-search base whose filter context is always null.
 */
using Ufida.T.BAP.Base.Report;

namespace Ufida.T.SA.Report.LANVAVIA
{
    internal class PurchaseSaleStockSumRpt : SAReportWithSimpleSearchBase
    {
        public override FilterContext GetFilterContext()
        {
            return null;
        }
    }
}
