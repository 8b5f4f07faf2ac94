/*
 * Opens the sales voucher reports on the report page as UserA and checks the rows and totals this
 * test's vouchers produce. Vouchers writes one kind of voucher with fixed lines in April and May,
 * and April posts an April 2037 search and records the report name. Dispose then clears those
 * reports' search plans, because the search is saved in the user's plan. ExecutedOrder builds one
 * order line followed through delivery, dispatch, invoice, receipt and purchase, and ExecutionRows
 * turns each execution report row into a title-to-value map.
 */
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
    public class SaleVoucherReportPageTests : IDisposable
    {
        /// <summary>
        /// Every id and code of the test ends with or starts from this key, so rows are picked out
        /// by it.
        /// </summary>
        private readonly string k = Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly Browser browser = new Browser();

        /// <summary>
        /// The period is inserted only when sm_period is empty. The unit and the customer share the
        /// id "u" plus the key.
        /// </summary>
        public SaleVoucherReportPageTests()
        {
            // the delivery reports name each row's voucher type by the account's first period
            SiteFixture.Sql("insert into sm_period (code, currentyear, currentperiod, begindate, enddate) select '203101', 2031, 1, '2031-01-01', '2031-01-31'"
                + " where not exists (select 1 from sm_period); insert into aa_inventory (id, code, name) values (@p0, @p0, 'a'), (@p1, @p1, 'b');"
                + " insert into aa_unit (id, name) values (@p2, 'pcs'); insert into aa_partner (id, code, name) values (@p2, @p2, 'c')", "A" + k, "B" + k, "u" + k);
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));
        }

        /// <summary>The month searched stays in the plan the user searched with: the searched reports' plans go back to no values, as
        /// other tests open them.</summary>
        public void Dispose()
        {
            // Every report April searched gets its current plan's values and selections cleared
            // for UserA.
            foreach (string report in searched)
                SiteFixture.Sql("update eap_searchplanitem_ext set beginvalue = null, endvalue = null, begintext = null, endtext = null, selected = 0 where planid in"
                    + " (select planid from eap_searchcurrentplan where searchname = @p0 and userid = @p1)", report, SiteFixture.IdA);
        }

        private readonly List<string> searched = new List<string>();

        /// <summary>Vouchers of the kind (quotation, order, delivery, invoice): two in April 2037 (A 2 for 200 and B 1 for 110; B 3 for 330)
        /// and one in May (A 9 for 999).</summary>
        private void Vouchers(string kind)
        {
            // The kind names the tables and the lines' foreign key, e.g. "order" gives
            // sa_saleorder, sa_saleorder_b and idsaleorderdto. The header ids end in 1, 2 and 3,
            // and the line ids in 1a, 1b, 2b and 3a.
            string header = "sa_sale" + kind, id = kind + k;
            SiteFixture.Sql("insert into " + header + " (id, code, voucherdate, idcustomer) values (@p0 || '1', @p0 || '1', '2037-04-05', @p1),"
                + " (@p0 || '2', @p0 || '2', '2037-04-20', @p1), (@p0 || '3', @p0 || '3', '2037-05-02', @p1); insert into " + header + "_b (id, idsale" + kind
                + "dto, idinventory, idunit, idbaseunit, basequantity, taxamount) values (@p0 || '1a', @p0 || '1', @p2, @p1, @p1, 2, 200), (@p0 || '1b', @p0 || '1', @p3, @p1, @p1, 1, 110),"
                + " (@p0 || '2b', @p0 || '2', @p3, @p1, @p1, 3, 330), (@p0 || '3a', @p0 || '3', @p2, @p1, @p1, 9, 999)", id, "u" + k, "A" + k, "B" + k);
        }

        /// <summary>The report page searched for April 2037.</summary>
        private string April(string report, string dateField)
        {
            // Recorded before the request, so Dispose clears the plan even if the request fails.
            searched.Add(report);
            // Posts the search with the date field's begin and its ":end" value.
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
            // Builds the field from the kind, e.g. "invoice" gives "SaleInvoice.VoucherDate".
            string date = "Sale" + char.ToUpper(kind[0]) + kind.Substring(1) + ".VoucherDate";

            // Column 2 is the item code, so only this test's items are kept. The pieces compared
            // are code, date, item, quantity and amount.
            List<string[]> lines = Rows(April(detail, date)).Where(r => r[2].EndsWith(k)).ToList();
            Assert.Equal(new[] { kind + k + "1:2037-04-05:A" + k + ":2.00:200.00", kind + k + "1:2037-04-05:B" + k + ":1.00:110.00", kind + k + "2:2037-04-20:B" + k + ":3.00:330.00" },
                lines.Select(r => string.Join(":", r[0], r[1], r[2], r[4], r[5])).OrderBy(r => r));
            string page = April(sum, date);
            // A has only the 2-for-200 line. B sums 1 and 3 to 4, and 110 and 330 to 440.
            Assert.Equal(new[] { "2.00", "200.00" }, Rows(page).Single(r => r[0] == "A" + k).Skip(2).Take(2));
            Assert.Equal(new[] { "4.00", "440.00" }, Rows(page).Single(r => r[0] == "B" + k).Skip(2).Take(2));
            // an item's row opens the detail report of its lines of the month
            string link = WebUtility.HtmlDecode(Regex.Match(page, "<a href=\"([^\"]*)\">A" + k + "</a>").Groups[1].Value);
            // The detail opened from A's row holds its one line and a total row, which has an
            // empty item cell and its label in the first column.
            Assert.Equal(new[] { "A" + k + ":2.00", "合计:2.00" }, Rows(browser.Text(link)).Select(r => (r[2] == "" ? r[0] : r[2]) + ":" + r[4]));
        }

        [Theory]
        [InlineData("delivery", "SA_SaleDeliveryExecuteRpt")]
        [InlineData("order", "SA_SaleOrderOverViewExecuteRpt")]
        public void ExecutionReportsOverTheirMetadataTablesShowTheMonthsLines(string kind, string report)
        {
            Vouchers(kind);

            // These reports are compared on code, item, quantity and amount only.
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

        /// <summary>An April order line of A (10 for 1000) and one in May (7): from the April line a delivery of 6 (600), a sale dispatch of
        /// 3, an invoice of 4 (400), a purchase order and a purchase receipt of 8 and its quotation of 10; from the delivery line a sale
        /// dispatch of 5; an audited receipt settles 300 of the invoice line and 100 of the delivery line.</summary>
        private void ExecutedOrder()
        {
            // @p0 is "x" plus the key and @p1 is item A. The two st_rdrecord rows with direction 0
            // and the dispatch voucher type are the sale dispatches, and r1 with direction 1 is
            // the purchase receipt.
            SiteFixture.Sql("insert into sa_saleorder (id, code, voucherdate) values (@p0 || 'o1', @p0 || 'o1', '2037-04-06'), (@p0 || 'o2', @p0 || 'o2', '2037-05-06');"
                + " insert into sa_saleorder_b (id, idsaleorderdto, idinventory, basequantity, quantity, origtaxamount, taxamount) values"
                + " (@p0 || 'o1a', @p0 || 'o1', @p1, 10, 10, 1000, 1000), (@p0 || 'o2a', @p0 || 'o2', @p1, 7, 7, 700, 700);"
                + " insert into sa_saledelivery (id, code, voucherdate) values (@p0 || 'd1', @p0 || 'd1', '2037-04-08');"
                + " insert into sa_saledelivery_b (id, idsaledeliverydto, idinventory, basequantity, quantity, origtaxamount, taxamount) values (@p0 || 'd1a', @p0 || 'd1', @p1, 6, 6, 600, 600);"
                + " insert into sa_saledeliverysourcerelation (id, sourcevoucherdetailid, voucherid, idsaledeliverydetaildto, basequantity, quantity) values (@p0 || 'd1a', @p0 || 'o1a', @p0 || 'd1', @p0 || 'd1a', 6, 6);"
                + " insert into st_rdrecord (id, code, idvouchertype, rddirectionflag) values (@p0 || 's1', @p0 || 's1', 'BB007F33-C0F0-4A19-8588-1E0E314D1F56', 0),"
                + " (@p0 || 's2', @p0 || 's2', 'BB007F33-C0F0-4A19-8588-1E0E314D1F56', 0), (@p0 || 'r1', @p0 || 'r1', null, 1);"
                + " insert into st_rdrecordsourcerelation (id, sourcevoucherdetailid, voucherid, basequantity, quantity) values (@p0 || 's1', @p0 || 'o1a', @p0 || 's1', 3, 3),"
                + " (@p0 || 's2', @p0 || 'd1a', @p0 || 's2', 5, 5), (@p0 || 'r1', @p0 || 'o1a', @p0 || 'r1', 8, 8);"
                + " insert into sa_saleinvoice (id, code) values (@p0 || 'i1', @p0 || 'i1'); insert into sa_saleinvoice_b (id, idsaleinvoicedto, idinventory, basequantity, origtaxamount)"
                + " values (@p0 || 'i1a', @p0 || 'i1', @p1, 4, 400); insert into sa_saleinvoicesourcerelation (id, idsaleinvoicedetaildto, sourcevoucherdetailid) values (@p0 || 'i1a', @p0 || 'i1a', @p0 || 'o1a');"
                + " insert into arap_receivepayment (id, code, voucherstate) values (@p0 || 'p1', @p0 || 'p1', 'CB61249F-8222-44E0-B177-61FBC108AB61');"
                + " insert into arap_receivepayment_b (id, idarapreceivepaymentdto, voucherdetailid, origcurrentamount, currentamount) values"
                + " (@p0 || 'p1a', @p0 || 'p1', @p0 || 'i1a', 300, 300), (@p0 || 'p1b', @p0 || 'p1', @p0 || 'd1a', 100, 100);"
                + " insert into pu_purchaseorder (id, code) values (@p0 || 'u1', @p0 || 'u1'); insert into pu_purchaseorder_b (id, idpurchaseorderdto, idinventory, basequantity)"
                + " values (@p0 || 'u1a', @p0 || 'u1', @p1, 8); insert into pu_purchaseorder_sourcerelation (idpurchaseorderdetaildto, sourcevoucherdetailid) values (@p0 || 'u1a', @p0 || 'o1a');"
                + " insert into sa_salequotation (id, code) values (@p0 || 'q1', @p0 || 'q1'); insert into sa_salequotation_b (id, idsalequotationdto, idinventory, basequantity)"
                + " values (@p0 || 'q1a', @p0 || 'q1', @p1, 10); insert into sa_saleorder_sourcerelation (id, idsaleorderdetaildto, sourcevoucherdetailid, basequantity)"
                + " values (@p0 || 'q1a', @p0 || 'o1a', @p0 || 'q1a', 10)", "x" + k, "A" + k);
        }

        /// <summary>The April rows of the execution report whose first column (the voucher code) is this test's, each as its columns' titles and values.</summary>
        private List<Dictionary<string, string>> ExecutionRows(string report, string dateField)
        {
            string page = April(report, dateField);
            // Titles are taken from every <th> on the page and paired with a row's cells by
            // position. ToDictionary throws if two titles repeat.
            string[] titles = Regex.Matches(page, "<th>(.*?)</th>").Cast<Match>().Select(m => WebUtility.HtmlDecode(m.Groups[1].Value)).ToArray();
            return Rows(page).Where(r => r[0].StartsWith("x" + k)).Select(r => titles.Select((t, i) => new { t, v = r[i] }).ToDictionary(c => c.t, c => c.v)).ToList();
        }

        [Fact]
        public void OrderExecutionShowsWhatWasDeliveredDispatchedInvoicedAndReceivedOfEachLineAndWhatIsLeft()
        {
            ExecutedOrder();

            // Single holds because only o1 is dated in April; o2 is in May.
            Dictionary<string, string> line = ExecutionRows("SA_SaleOrderExecuteRpt", "SaleOrder.VoucherDate").Single();

            // 10 ordered: 6 delivered, 3 dispatched from the order, 4 invoiced (400 of 1000), 300 received on the invoice and 100 on the delivery
            Assert.Equal("x" + k + "o1:10.00:" + "x" + k + "d1:6.00:4.00:" + "x" + k + "s1:3.00:7.00:" + "x" + k + "i1:4.00:6.00:400.00:600.00:" + "x" + k + "p1:400.00:600.00",
                string.Join(":", new[] { "单据编号", "数量", "发货单号", "发货数量", "未发货数量", "出库单号", "出库数量", "未出库数量", "发票号", "开票数量", "未开票数量",
                    "开票金额", "未开票金额", "收款单号", "收款金额", "未收款金额" }.Select(t => line[t])));
        }

        [Fact]
        public void DeliveryExecutionShowsWhatWasDispatchedInvoicedAndReceivedOfEachLineAndWhatIsLeft()
        {
            ExecutedOrder();

            Dictionary<string, string> line = ExecutionRows("SA_SaleDeliveryExecuteRpt", "SaleDelivery.VoucherDate").Single();

            // 6 delivered (600): 5 dispatched from it, nothing invoiced from it, 100 received on it
            Assert.Equal("6.00:5.00:1.00::6.00::600.00:100.00:500.00",
                string.Join(":", new[] { "数量", "出库数量", "未出库数量", "开票数量", "未开票数量", "开票金额", "未开票金额", "收款金额", "未收款金额" }.Select(t => line[t])));
        }

        [Theory]
        [InlineData("SA_SaleOrderPurManuExecuteRPT")]
        [InlineData("SA_SaleOrderPurchaseExecuteSumRpt")]
        public void OrderPurchaseExecutionShowsTheQuotationPurchasesAndDeliveriesOfEachLine(string report)
        {
            ExecutedOrder();

            Dictionary<string, string> line = ExecutionRows(report, "SaleOrder.VoucherDate").Single();

            // Quotation 10, purchase order 8, purchase receipt 8, then the order line's 6
            // delivered and 3 dispatched. The delivery's own dispatch of 5 is not counted.
            Assert.Equal("x" + k + "q1:10.00:" + "x" + k + "u1:8.00:" + "x" + k + "r1:8.00:6.00:3.00",
                string.Join(":", new[] { "报价单号", "报价数量", "采购订单号", "采购数量", "采购入库单号", "入库数量", "发货数量", "销货数量" }.Select(t => line[t])));
        }
    }
}
