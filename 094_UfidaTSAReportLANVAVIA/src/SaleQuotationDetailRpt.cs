/*
 * Sale quotation detail report page that supplies no filter context. Its BeforeAssociate returns
 * the URL text, code and tab text unchanged, in that order. Its parameter is
 * Ufida.T.LANVAVIA.Util.UrlInfo, and the class header lists only its base class.
 */
using Ufida.T.BAP.Web.Report;
using Ufida.T.EAP.ReportModel;
using Ufida.T.EAP.Util;
using Ufida.T.SA.Report.Business;
using Ufida.T.SA.Report.DTO;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.Excel;
using Ufida.T.SA.Report.Interface;
using Ufida.T.BAP.Web.Report.UITemplate;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.BAP.Constant;
using Ufida.T.EAP.Report.Business;
using Ufida.T.SA.Util;
using Ufida.T.BAP.Web.Util;
using Ufida.T.BAP.Report.Interface;
using Ufida.T.LANVAVIA.Util;

namespace Ufida.T.SA.Report.LANVAVIA
{
    public class SaleQuotationDetailRpt : SAReportWithSimpleSearchBase
    {
        /// <summary>
        /// 报表获取过滤器上下文时触发。
        /// </summary>
        /// <returns></returns>
        public override Ufida.T.BAP.Base.Report.FilterContext GetFilterContext()
        {
            return null;
        }

        //执行相关外部关联前打开方法供相关表使用
        #region IBeforeAssociate 成员

        public string[] BeforeAssociate(Ufida.T.LANVAVIA.Util.UrlInfo url, string strCode,
            string tabText)
        {
            return new string[] { url.ToString(), strCode, tabText };
        }

        #endregion
    }
}
