using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Site.Tests;
using Xunit;
using static SalesReports.Tests.ReportPageHttpTests;

namespace SalesReports.Tests
{
    /// <summary>The sales voucher reports of 093 from the report page, on the metadata db/reports-sales.sql ships and vouchers the test makes.</summary>
    [Collection("site")]
    public class SaleVoucherReportPageTests
    {
        private readonly string k = Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly Browser browser = new Browser();

        public SaleVoucherReportPageTests()
        {
            // the delivery reports name each row's voucher type by the account's first period
            SiteFixture.Sql("insert into sm_period (code, currentyear, currentperiod, begindate, enddate) select '203101', 2031, 1, '2031-01-01', '2031-01-31'"
                + " where not exists (select 1 from sm_period); insert into aa_inventory (id, code, name) values (@p0, @p0, 'a'), (@p1, @p1, 'b');"
                + " insert into aa_unit (id, name) values (@p2, 'pcs'); insert into aa_partner (id, code, name) values (@p2, @p2, 'c')", "A" + k, "B" + k, "u" + k);
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));
        }

        /// <summary>Vouchers of the kind (quotation, order, delivery, invoice): two in April 2037 (A 2 for 200 and B 1 for 110; B 3 for 330)
        /// and one in May (A 9 for 999).</summary>
        private void Vouchers(string kind)
        {
            string header = "sa_sale" + kind, id = kind + k;
            SiteFixture.Sql("insert into " + header + " (id, code, voucherdate, idcustomer) values (@p0 || '1', @p0 || '1', '2037-04-05', @p1),"
                + " (@p0 || '2', @p0 || '2', '2037-04-20', @p1), (@p0 || '3', @p0 || '3', '2037-05-02', @p1); insert into " + header + "_b (id, idsale" + kind
                + "dto, idinventory, idunit, idbaseunit, basequantity, taxamount) values (@p0 || '1a', @p0 || '1', @p2, @p1, @p1, 2, 200), (@p0 || '1b', @p0 || '1', @p3, @p1, @p1, 1, 110),"
                + " (@p0 || '2b', @p0 || '2', @p3, @p1, @p1, 3, 330), (@p0 || '3a', @p0 || '3', @p2, @p1, @p1, 9, 999)", id, "u" + k, "A" + k, "B" + k);
        }

        /// <summary>The report page searched for April 2037.</summary>
        private string April(string report, string dateField)
        {
            return browser.Text("BAPView/ReportBasic.aspx?ReportName=" + report, "__SEARCH=1&sp:" + dateField + "=2037-04-01&sp:" + dateField + ":end=2037-04-30");
        }

        [Theory]
        [InlineData("quotation", "SA_SaleQuotationDetailRPT", "SA_SaleQuotationSumRPT")]
        [InlineData("order", "SA_SaleOrderDetailRpt", "SA_SaleOrderSumRpt")]
        [InlineData("delivery", "SA_SaleDeliveryDetailRpt", "SA_SaleDeliverySumRpt")]
        [InlineData("invoice", "SA_SaleInvoiceDetailRpt", "SA_SaleInvoiceSumRpt")]
        public void DetailAndSumReportsShowTheMonthsLinesAndTheirTotalsPerItem(string kind, string detail, string sum)
        {
            Vouchers(kind);
            string date = "Sale" + char.ToUpper(kind[0]) + kind.Substring(1) + ".VoucherDate";

            List<string[]> lines = Rows(April(detail, date)).Where(r => r[2].EndsWith(k)).ToList();
            Assert.Equal(new[] { kind + k + "1:2037-04-05:A" + k + ":2.00:200.00", kind + k + "1:2037-04-05:B" + k + ":1.00:110.00", kind + k + "2:2037-04-20:B" + k + ":3.00:330.00" },
                lines.Select(r => string.Join(":", r[0], r[1], r[2], r[4], r[5])).OrderBy(r => r));
            string page = April(sum, date);
            Assert.Equal(new[] { "2.00", "200.00" }, Rows(page).Single(r => r[0] == "A" + k).Skip(2).Take(2));
            Assert.Equal(new[] { "4.00", "440.00" }, Rows(page).Single(r => r[0] == "B" + k).Skip(2).Take(2));
            // an item's row opens the detail report of its lines of the month
            string link = WebUtility.HtmlDecode(Regex.Match(page, "<a href=\"([^\"]*)\">A" + k + "</a>").Groups[1].Value);
            Assert.Equal(new[] { "A" + k + ":2.00", "合计:2.00" }, Rows(browser.Text(link)).Select(r => (r[2] == "" ? r[0] : r[2]) + ":" + r[4]));
        }

        [Theory]
        [InlineData("delivery", "SA_SaleDeliveryExecuteRpt")]
        [InlineData("order", "SA_SaleOrderOverViewExecuteRpt")]
        public void ExecutionReportsOverTheirMetadataTablesShowTheMonthsLines(string kind, string report)
        {
            Vouchers(kind);

            List<string[]> lines = Rows(April(report, "Sale" + char.ToUpper(kind[0]) + kind.Substring(1) + ".VoucherDate")).Where(r => r[2].EndsWith(k)).ToList();

            Assert.Equal(new[] { kind + k + "1:A" + k + ":2.00:200.00", kind + k + "1:B" + k + ":1.00:110.00", kind + k + "2:B" + k + ":3.00:330.00" },
                lines.Select(r => string.Join(":", r[0], r[2], r[4], r[5])).OrderBy(r => r));
        }

        [Fact]
        public void InvoiceExecutionLeavesWhatAnAuditedReceiptSettledUnsettled()
        {
            Vouchers("invoice");
            SiteFixture.Sql("insert into arap_receivepayment (id, code, voucherstate) values (@p0 || '1', @p0, 'CB61249F-8222-44E0-B177-61FBC108AB61'), (@p0 || '2', @p0, '');"
                + " insert into arap_receivepayment_b (id, idarapreceivepaymentdto, voucherdetailid, origcurrentamount, currentamount)"
                + " values (@p0 || '1', @p0 || '1', @p1 || '2b', 100, 100), (@p0 || '2', @p0 || '2', @p1 || '1a', 50, 50)", "rp" + k, "invoice" + k);

            List<string[]> lines = Rows(April("SA_SaleInvoiceExecuteRPT", "SaleInvoice.VoucherDate")).Where(r => r[2].EndsWith(k)).ToList();

            // the receipt not audited settles nothing
            Assert.Equal(new[] { "invoice" + k + "1:A" + k + ":200.00:200.00", "invoice" + k + "1:B" + k + ":110.00:110.00", "invoice" + k + "2:B" + k + ":330.00:230.00" },
                lines.Select(r => string.Join(":", r[0], r[2], r[5], r[6])).OrderBy(r => r));
        }
    }
}
