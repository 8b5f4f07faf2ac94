/*
 * Drives the purchase detail, sum, execution, price and integrated reports through the report page
 * over HTTP, on vouchers the test seeds for March 2038, plus one May line of each kind that the
 * search must leave out. Every report is posted with the same March range, and the test compares
 * its table rows, each joined with "|", mostly by the total row that comes last. The sum report's
 * drill link is read from a plain GET of the page, which only works because the search just posted
 * stays the user's current plan. The finally block clears those plans and the online session, so
 * later tests start from the shipped state.
 */
using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Site.Tests;
using Xunit;

namespace SalesReports.Tests
{
    /// <summary>The purchase reports (092) on the report page over HTTP, with the solutions, plans and tables that
    /// db/reports-purchase.sql ships (a sum's rows drilling to the detail report), on vouchers of March 2038 and one line of each kind in May, which the searched range leaves out.</summary>
    [Collection("site")]
    public class PurchaseReportPageTests
    {
        [Fact]
        public void PurchaseReportsShowTheSearchedMonthsLinesAndTotals()
        {
            // The run key prefixes every id, code and partner name, so the assertions can pick
            // this run's rows out of whatever else the database holds.
            string k = Guid.NewGuid().ToString("N").Substring(0, 8);
            // Old vouchers of 2038 and later are removed first, lines before headers: the line
            // delete finds its lines through the headers, so deleting the headers first would
            // leave their lines behind and they would be counted in the totals.
            foreach (string voucher in new[] { "order", "arrival", "invoice", "requisition" })
                SiteFixture.Sql("delete from pu_purchase" + voucher + "_b where idpurchase" + voucher + "dto in (select id from pu_purchase" + voucher + " where voucherdate >= '2038-01-01');"
                    + " delete from pu_purchase" + voucher + " where voucherdate >= '2038-01-01'");
            SiteFixture.Sql("insert into aa_inventory (id, code, name, islaborcost) values (@p0 || 'i1', @p0 || 'I1', 'one', 0), (@p0 || 'i2', @p0 || 'I2', 'two', 1);"
                + " insert into aa_partner (id, code, name) values (@p0 || 'v1', @p0 || 'V1', @p0 || 'A'), (@p0 || 'v2', @p0 || 'V2', @p0 || 'B');"
                + " insert into pu_purchaseorder (id, code, voucherdate, idpartner) values (@p0 || 'o1', 'O1', '2038-03-02', @p0 || 'v1'), (@p0 || 'o2', 'O2', '2038-03-20', @p0 || 'v2'), (@p0 || 'o3', 'O3', '2038-05-01', @p0 || 'v1');"
                + " insert into pu_purchaseorder_b (id, idpurchaseorderdto, idinventory, quantity, taxamount, executedquantity) values (@p0 || 'o1a', @p0 || 'o1', @p0 || 'i1', 2, 200, 1),"
                + " (@p0 || 'o1b', @p0 || 'o1', @p0 || 'i2', 3, 330, 3), (@p0 || 'o2a', @p0 || 'o2', @p0 || 'i1', 5, 500, 0), (@p0 || 'o3a', @p0 || 'o3', @p0 || 'i1', 9, 999, 0);"
                + " insert into pu_purchasearrival (id, code, voucherdate, idpartner) values (@p0 || 'a1', 'A1', '2038-03-05', @p0 || 'v1'), (@p0 || 'a2', 'A2', '2038-05-02', @p0 || 'v1');"
                + " insert into pu_purchasearrival_b (id, idpurchasearrivaldto, idinventory, quantity, taxamount) values (@p0 || 'a1a', @p0 || 'a1', @p0 || 'i1', 2, 200),"
                + " (@p0 || 'a1b', @p0 || 'a1', @p0 || 'i2', 3, 330), (@p0 || 'a2a', @p0 || 'a2', @p0 || 'i1', 7, 777);"
                + " insert into st_rdrecord_b (id, idinventory, quantity, sourcevoucherdetailid) values (@p0 || 'rd', @p0 || 'i1', 1, @p0 || 'a1a');"
                + " insert into pu_purchaseinvoice (id, code, voucherdate, idpartner) values (@p0 || 'n1', 'N1', '2038-03-06', @p0 || 'v1'), (@p0 || 'n2', 'N2', '2038-03-21', @p0 || 'v2'), (@p0 || 'n3', 'N3', '2038-05-03', @p0 || 'v1');"
                + " insert into pu_purchaseinvoice_b (id, idpurchaseinvoicedto, idinventory, quantity, taxamount) values (@p0 || 'n1a', @p0 || 'n1', @p0 || 'i1', 2, 200),"
                + " (@p0 || 'n2a', @p0 || 'n2', @p0 || 'i2', 4, 400), (@p0 || 'n3a', @p0 || 'n3', @p0 || 'i1', 1, 150);"
                + " insert into arap_detail (id, voucherdetailid, cashamount, settleamount, origcashamount, origsettleamount, auditflag) values (@p0 || 'ad', @p0 || 'n1a', 150, 0, 150, 0, 1);"
                + " insert into aa_unit (id, name) values (@p0 || 'u', 'pcs'); insert into pu_purchaserequisition (id, code, voucherdate) values (@p0 || 'r1', 'R1', '2038-03-01'), (@p0 || 'r2', 'R2', '2038-05-01');"
                + " insert into pu_purchaserequisition_b (id, idpurchaserequisitiondto, idinventory, idunit, quantity, taxamount) values (@p0 || 'r1a', @p0 || 'r1', @p0 || 'i1', @p0 || 'u', 10, 1000),"
                + " (@p0 || 'r1b', @p0 || 'r1', @p0 || 'i2', @p0 || 'u', 4, 440), (@p0 || 'r2a', @p0 || 'r2', @p0 || 'i1', @p0 || 'u', 6, 600);"
                + " insert into pu_purchaseorder_sourcerelation (idpurchaseorderdetaildto, sourcevoucherdetailid) values (@p0 || 'o1a', @p0 || 'r1a')", k);
            var browser = new Browser();
            // The sign-in is dated the last day of the searched month.
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password, "2038-03-31"));
            try
            {
                // Joining the cells with "|" turns a row into one string: empty cells show up as
                // "||", and a whole row can be compared at once.
                Func<string, string[]> rows = page => ReportPageHttpTests.Rows(page).Select(r => string.Join("|", r)).ToArray();
                // Posts a search whose range is 1 to 31 March on the report's own VoucherDate
                // field; "more" appends further search fields as they stand.
                Func<string, string, string, string[]> run = (report, voucher, more) => rows(browser.Text("BAPView/ReportBasic.aspx?ReportName=" + report,
                    "__SEARCH=1&sp:" + voucher + ".VoucherDate=2038-03-01&sp:" + voucher + ".VoucherDate:end=2038-03-31" + more));
                // each report's total row, over the March lines only
                Assert.Equal("合计||||||10.00|1030.00", run("PU_PurchaseOrderDetailRpt", "PurchaseOrder", "").Last());
                // Only arrival a1 is in March (2 for 200 and 3 for 330); a2's 7 for 777 is dated
                // May.
                Assert.Equal("合计||||||5.00|530.00", run("PU_PurchaseArrivalDetailRpt", "PurchaseArrival", "").Last());
                // n1a (2, 200) and n2a (4, 400) make 6 and 600; n3a of 3 May stays out.
                Assert.Equal("合计||||||6.00|600.00", run("PU_PurchaseInvoiceDetailRPT", "PurchaseInvoice", "").Last());
                Assert.Equal("合计|||||14.00|1440.00", run("PU_PuchaseRequisitionDetailRPT", "PurchaseRequisition", "").Last());
                // The price report lists invoice lines. n2a's price is 400 / 4 = 100, and its row
                // carries that price with the date, vendor B and item I2.
                string[] prices = run("AA_PurchasePriceFluctuationRpt", "PurchaseInvoice", "");
                Assert.Contains("2038-03-21|" + k + "B|" + k + "I2|two|4.00|100.00|400.00", prices);
                Assert.Equal("合计||||6.00||600.00", prices.Last());
                // the sums group by vendor and item
                Assert.Equal(new[] { k + "A|" + k + "I1|one|2.00|200.00", k + "A|" + k + "I2|two|3.00|330.00", k + "B|" + k + "I1|one|5.00|500.00", "合计|||10.00|1030.00" },
                    run("PU_PurchaseOrderSumRpt", "PurchaseOrder", "").OrderBy(r => r.StartsWith("合计")).ThenBy(r => r, StringComparer.Ordinal));
                // a sum's row drills to the detail report of its item and vendor, over the searched month
                string link = Regex.Match(browser.Text("BAPView/ReportBasic.aspx?ReportName=PU_PurchaseOrderSumRpt"), "href=\"/([^\"]*Inventory.Code=" + k + "I1&amp;Vendor.Name=" + k + "A)\"").Groups[1].Value;
                // Only o1a is of item I1 for vendor A in March, so the detail shows one line of 2
                // for 200 and a total that equals it.
                Assert.Equal(new[] { "2038-03-02|O1|" + k + "A|" + k + "I1|one||2.00|200.00", "合计||||||2.00|200.00" }, rows(browser.Text(WebUtility.HtmlDecode(link))));
                Assert.Equal("合计|||5.00|530.00", run("PU_PurchaseArrivalSumRpt", "PurchaseArrival", "").Last());
                Assert.Equal("合计|||6.00|600.00", run("PU_PurchaseInvoiceSumRPT", "PurchaseInvoice", "").Last());
                Assert.Equal("合计||14.00|1440.00", run("PU_PuchaseRequisitionSumRPT", "PurchaseRequisition", "").Last());
                string[] integrated = run("PU_PurchaseIntegratedSumRpt", "PurchaseIntegrated", "");
                // Vendor A with item I1 has 2 for 200 as ordered (o1a), as arrived (a1a) and as
                // invoiced (n1a), so all three column pairs repeat it.
                Assert.Contains(k + "A|" + k + "I1|one|2.00|200.00|2.00|200.00|2.00|200.00", integrated);
                Assert.Equal("合计|||10.00|1030.00|5.00|530.00|6.00|600.00", integrated.Last());
                // executed: 150 of the first invoice paid, received 1 of the arrival, 4 of the ordered 10, 2 of the requested 14 ordered
                Assert.Equal("合计|||||600.00|450.00", run("PU_PurchaseInvoiceExecuteRPT", "PurchaseInvoice", "").Last());
                // Executed 1 + 3 + 0 = 4 of the ordered 10, which leaves 6.
                Assert.Equal("合计|||||10.00|4.00|6.00", run("PU_PurchaseOrderExecuteRpt", "PurchaseOrder", "").Last());
                // The one receipt line of 1 points at a1a, so 1 of the 5 arrived is received and 4
                // remain.
                Assert.Equal("合计|||||5.00|1.00|4.00", run("PU_PurchaseArrivalExecuteRpt", "PurchaseArrival", "").Last());
                // The source relation ties o1a (quantity 2) to r1a, so 2 of the requested 14 count
                // as ordered and 12 remain.
                Assert.Equal("合计||||14.00|2.00|12.00", run("PU_PuchaseRequisitionExecuteRPT", "PurchaseRequisition", "").Last());
                // the requisition detail's labour-cost item (its own code reads it): labour costs only
                Assert.Equal(new[] { "2038-03-01|R1|" + k + "I2|two|pcs|4.00|440.00", "合计|||||4.00|440.00" },
                    run("PU_PuchaseRequisitionDetailRPT", "PurchaseRequisition", "&sp:IsLaborCost=03"));
            }
            finally
            {
                // the searched month stays no plan of the reports (the search keeps it in their public plans) for later tests
                SiteFixture.Sql("delete from eap_searchcurrentplan where searchname like 'PU%' or searchname = @p0; update eap_searchplanitem_ext set beginvalue = null, endvalue = null,"
                    + " begintext = null, endtext = null, selected = 0 where planid in (select id from eap_searchplaninfo_ext where searchname like 'PU%' or searchname = @p0)", "AA_PurchasePriceFluctuationRpt");
                // The session id comes from the ASP.NET_SessionId cookie of the site root;
                // deleting its eap_useronline row removes this 2038-dated sign-in.
                SiteFixture.Sql("delete from eap_useronline where sessionid = @p0", browser.Cookies.GetCookies(new Uri(SiteFixture.Root))["ASP.NET_SessionId"].Value);
            }
        }
    }
}
