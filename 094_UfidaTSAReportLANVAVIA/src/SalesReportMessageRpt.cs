/*
 * Sales report message page that differs from its base only by returning no filter context.
 */
using Ufida.T.BAP.Web.Report;

namespace Ufida.T.SA.Report.LANVAVIA
{
    internal class SalesReportMessageRpt : SAReportWithSimpleSearchBase
    {
        /// <summary>
        /// 报表获取过滤器上下文时触发。
        /// </summary>
        /// <returns></returns>
        public override Ufida.T.BAP.Base.Report.FilterContext GetFilterContext()
        {
            return null;
        }
    }
}
