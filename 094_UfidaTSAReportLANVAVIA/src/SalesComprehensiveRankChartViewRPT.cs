/*
 * Chart view for the sales comprehensive ranking. Its AJAX BeforeAssociate picks the drill-through
 * code and title from the ReportName query value and from whether the URL contains
 * "FromField=Sale". The URL itself is returned unchanged.
 */
using System;
using Ufida.T.EAP.Interface;
using Ufida.T.BAP.Web.Report;
using Ufida.T.BAP.Web.Util;
using Ufida.T.SA.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.SA.DTO;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.LANVAVIA.Util;


namespace Ufida.T.SA.Report.LANVAVIA
{
    [ClientObject("Ufida.T.SA.Report.Client.SalesComprehensiveRankChartViewRPT")]
    public class SalesComprehensiveRankChartViewRPT : TReportChartView,IBeforeAssociate
    {
        /// <summary>
        /// AjaxPro exposes this method to client script.
        /// </summary>
        [AjaxPro.AjaxMethodAttribute]
        public string[] BeforeAssociate(Ufida.T.BAP.Web.Util.UrlInfo url, string code, string title)
        {
            string reportName = url.QueryString["ReportName"];
            // Case-sensitive substring test on the whole URL text. Example: FromField=Sale with
            // ReportName ST_SaleDispatchDetailRpt gives ST4005. Any other report name under Sale
            // gives SA4003, and without Sale anything but RE_RetailDetailRpt gives ST4010.
            if (url.ToString().Contains("FromField=Sale"))
            {                
                if (reportName == "SA_SaleDeliveryDetailRpt")
                {
                    code = "SA4002";
                    title = "销货单明细表";
                }
                else if (reportName == "ST_SaleDispatchDetailRpt")
                {
                    code = "ST4005";
                    title = "销售出库单明细表";
                }
                else
                {
                    code = "SA4003";
                    title = "销售发票明细表";
                }
            }
            else
            {                
                if (reportName == "RE_RetailDetailRpt")
                {
                    code = "RE09";
                    title = "零售数据中心";
                }                
                else
                {
                    code = "ST4010";
                    title = "零售出库单明细表";
                }
            }
            string[] strResult = new string[3];
            strResult[0] = url.ToString();
            strResult[1] = code;
            strResult[2] = title;
            return strResult;
        }
    }
}
