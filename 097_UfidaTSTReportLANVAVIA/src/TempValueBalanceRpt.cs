/*
 * Handles drill-through links for a report: an AA6050 link keeps its URL, code and title, and any
 * other link is turned into a voucher URL by the shared report URL helper.
 */
using System;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.Web.Report;
using Ufida.T.BAP.Web.Util;
using Ufida.T.LANVAVIA.UA;

namespace Ufida.T.ST.Report.LANVAVIA
{
    class TempValueBalanceRpt : SCMReportWithSimpleSearch
    {
        public override String[] SetBeforeAssociateSpecialInfo(UrlInfo url,
                                                              String code,
                                                              String title)
        {
            if (code == "AA6050")
            {
                return new string[] { url.ToString(), code, title };
            }
            else
            {
                return Util.ST_ReportUrlHelper.TransferReportUrlToVoucherUrl(url);
            }
        }
    }
}
