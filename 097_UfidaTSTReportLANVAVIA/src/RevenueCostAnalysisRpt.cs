/*
 * Sets up a report's search form and its drill-through links. The choices in the
 * sales-invoice-type filter depend on the account's accounting mode, summary reports turn sorting
 * off, and every link except AA6050 is turned into a voucher URL.
 */
using System;
using System.Linq;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.Web.Report;
using Ufida.T.EAP.WebControls;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.Web.Util;
using Ufida.T.LANVAVIA.UA;
using Ufida.T.EAP.ReportModel;

namespace Ufida.T.ST.Report.LANVAVIA
{
    class RevenueCostAnalysisRpt : SCMReportWithSimpleSearch
    {
        public override void InitPage()
        {
             // The mode is read before the lookup; when the control is absent, the value goes
             // unused.
             bool invoice = IsInvoiceAccount();

             MultiRefTextBox ctl_SaleInvoiceType = SearchManager.FindFilterControlByName<MultiRefTextBox>("SaleInvoiceType.ID");
            if (ctl_SaleInvoiceType != null)
            {
                //设置参照的权限过滤
                if (invoice)//是发票核算
                {
                    // Limits the reference list to values of one named enum, chosen by the
                    // accounting mode read above.
                    ctl_SaleInvoiceType.RefWhere = ":idenum in (select id from eap_enum where name ='SaleDeliveryInvoiceType')";
                }
                else //是发货单核算
                {
                    ctl_SaleInvoiceType.RefWhere = ":idenum in (select id from eap_enum where name ='SaleInvoiceType')";
                }
            }
            //2010-12-03 汇总表不需要排序，对下钻后的明细表遍排序
            if (this.Context.ReportHelper.ReportType == ReportType.SummaryReport)
            {
                // Sorting is switched off before base.InitPage runs, so the base setup already
                // sees the changed flag.
                this.Context.ReportHelper.IsSort = false;
            }
            base.InitPage();
        }

        /// <summary>
        /// 是否是发票核算，通过帐套参数来判断
        /// </summary>
        /// <returns>true 是发票核算；false 是发货单核算</returns>
        public static bool IsInvoiceAccount()
        {
            IAccountOptionService service = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            AccInformationDTO acc = service.GetAccountInfo("", "SAAccount");
            // Only the value "0" of SAAccount counts as invoice accounting; any other value gives
            // false.
            if (acc.Value == "0")
                return true;

            return false;
        }

        public override String[] SetBeforeAssociateSpecialInfo(UrlInfo url,
                                                       String code,
                                                       String title)
        {
            //现查账穿透特殊处理
            if (code == "AA6050")
            {
                return new string[] { url.ToString(), code, title };
            }
            else
            {
                // Every code other than AA6050 goes through the shared helper.
                return Util.ST_ReportUrlHelper.TransferReportUrlToVoucherUrl(url);
            }
        }
    }
}
