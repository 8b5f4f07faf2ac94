/*
 * Report class that supplies no filter context and a pass-through association hook. It overrides
 * no column handling, so column display follows SAReportWithSimpleSearchBase.
 */
using Ufida.T.EAP.ReportModel;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.SA.Report.Interface;
using Ufida.T.EAP.Domains;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.Web.SearchControl;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Report.Model;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.SearchControl;

namespace Ufida.T.SA.Report.LANVAVIA
{
    public class SaleQuotationSumRpt : SAReportWithSimpleSearchBase
    {
        /// <summary>
        /// 设置过滤上下文
        /// </summary>
        /// <returns></returns>
        public override FilterContext GetFilterContext()
        {
            // No filter context is supplied for this report.
            return null;
        }
        /// <summary>
        /// 关联报表前报表参数转换
        /// </summary>
        /// <param name="url">关联报表url</param>
        /// <param name="code">编码</param>
        /// <param name="tabText">标签Text</param>
        /// <returns></returns>
        public string[] BeforeAssociate(Ufida.T.LANVAVIA.Util.UrlInfo url, string code, string tabText)
        {
            // Returns the URL text, the code and the tab text unchanged, in that order.
            return new string[] { url.ToString(), code, tabText };
        }
    }
}
