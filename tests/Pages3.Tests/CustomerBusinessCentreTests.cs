/*
 * Seeds partners, inventories, stock and sales orders under keys made unique per run. It then
 * reads the customer and item business centres and the sale order detail report as HTML and
 * matches the rows they render. Each test first clears the current search plans of the centres, so
 * they open either with their default search or with plans the test inserts itself.
 */
using System;
using Site.Tests;
using Xunit;

namespace Pages3.Tests
{
    /// <summary>069 SA/CharacterCentre/CustomerBusinessCentre.aspx: its view (queryCustomerListView) runs 094's CustomerListController,
    /// which lists through 093's CustomerBusinessCentreService the customers of the search's business (by default those with orders).</summary>
    [Collection("site")]
    public class CustomerBusinessCentreTests
    {
        [Fact]
        public void CentresAndTheOrderReportShowTheAuditedOrdersWhateverTheCaseOfTheirState()
        {
            // audited orders, their state id in upper case (as the reports compare it) and in lower case (as the centres do), and a draft
            string k = Guid.NewGuid().ToString("N").Substring(0, 8);
            // Three customers are seeded: c1 has an audited order with the state in upper case, c3
            // has the same state in lower case, and c2 has only a draft. The item has 9 in stock
            // and is on all three order lines.
            SiteFixture.Sql("delete from eap_searchcurrentplan where searchname in ('SA_CustomerBusinessCentre', 'SA_InventoryBusinessCentre');"
                + " insert into aa_partner (id, code, name) values (@p0, @p0, 'buyer'), (@p1, @p1, 'idle'), (@p5, @p5, 'other'); insert into aa_inventory (id, code) values (@p2, @p2);"
                + " insert into aa_unit (id, name) values (@p2, 'pcs'); insert into st_currentstock (idinventory, idbaseunit, basequantity) values (@p2, @p2, 9);"
                + " insert into sa_saleorder (id, code, voucherdate, idcustomer, voucherstate) values (@p3, @p3, '2026-03-05', @p0, 'CB61249F-8222-44E0-B177-61FBC108AB61'),"
                + " (@p4, @p4, '2026-03-06', @p1, 'draft'), (@p6, @p6, '2026-03-07', @p5, 'cb61249f-8222-44e0-b177-61fbc108ab61');"
                + " insert into sa_saleorder_b (id, idsaleorderdto, idinventory, idbaseunit, basequantity, discountamount, taxamount)"
                + " values (@p3, @p3, @p2, @p2, 2, 300, 330), (@p4, @p4, @p2, @p2, 1, 50, 55), (@p6, @p6, @p2, @p2, 1, 100, 110)", "c1" + k, "c2" + k, "i" + k, "o1" + k, "o2" + k, "c3" + k, "o3" + k);
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));

            string page = browser.Text("SA/CharacterCentre/CustomerBusinessCentre.aspx");
            // c1's row carries its line quantity 2 and discount amount 300, and the five cells
            // between the name and those figures must be empty.
            Assert.Contains("<td>c1" + k + "</td><td>c1" + k + "</td><td>buyer</td><td></td><td></td><td></td><td></td><td></td><td>2.00000000</td><td>300.00000000</td>", page);
            Assert.Contains("<td>c3" + k + "</td><td>c3" + k + "</td><td>other</td><td></td><td></td><td></td><td></td><td></td><td>1.00000000</td><td>100.00000000</td>", page);
            // The customer with only a draft order is left out.
            Assert.DoesNotContain("c2" + k, page);
            // the item's usable stock and what its audited orders come to
            Assert.Matches("<td>i" + k + "</td>(<td>[^<]*</td>){9}<td>9.00000000</td><td>440.00000000</td>", browser.Text("SA/CharacterCentre/InventoryBusinessCentre.aspx"));
            // the order detail report of the month lists the same order
            Assert.Matches("<td>o1" + k + "</td><td>2026-03-05</td><td>i" + k + "</td><td></td><td>2.00</td><td>330.00</td>", browser.Text("BAPView/ReportBasic.aspx?ReportName=SA_SaleOrderDetailRpt",
                "__SEARCH=1&sp:SaleOrder.VoucherDate=2026-03-05&sp:SaleOrder.VoucherDate:end=2026-03-05"));
            // Removes the user's current plan for the report, so that later tests do not start
            // from this date range.
            SiteFixture.Sql("delete from eap_searchcurrentplan where searchname = 'SA_SaleOrderDetailRpt' and userid = @p0", SiteFixture.IdA);
        }

        [Fact]
        public void CentresLookBackTheDaysEnteredAsANegativeNumberAndCompareOnlyWithAnAmount()
        {
            // an audited order of ten days before the login date (2026-03-15); the user's plans of both centres look back 30 days, entered as -30, and pick a
            // comparison ("not less than") but leave its amount empty
            string k = Guid.NewGuid().ToString("N").Substring(0, 8);
            // Subquery reused in the cleanup to find the plans inserted below.
            string plans = "select id from eap_searchplaninfo_ext where userid = @p0 and searchid in ('search-sa-customercentre', 'search-sa-inventorycentre')";
            SiteFixture.Sql("insert into aa_partner (id, code, name) values (@p0, @p0, 'recent'); insert into aa_inventory (id, code) values (@p1, @p1);"
                + " insert into aa_unit (id, name) values (@p1, 'pcs'); insert into st_currentstock (idinventory, idbaseunit, basequantity) values (@p1, @p1, 4);"
                + " insert into sa_saleorder (id, code, voucherdate, idcustomer, voucherstate) values (@p2, @p2, '2026-03-05', @p0, 'CB61249F-8222-44E0-B177-61FBC108AB61');"
                + " insert into sa_saleorder_b (id, idsaleorderdto, idinventory, idbaseunit, basequantity, discountamount, taxamount) values (@p2, @p2, @p1, @p1, 3, 60, 66)",
                "c" + k, "i" + k, "o" + k);
            // Plan and item ids are the run key joined to the search and item ids, so each run
            // inserts new rows. Numberdays gets -30 and Condition gets 00, while every other item,
            // the comparison amount included, stays empty.
            SiteFixture.Sql("delete from eap_searchcurrentplan where searchname in ('SA_CustomerBusinessCentre', 'SA_InventoryBusinessCentre') and userid = @p0;"
                + " insert into eap_searchplaninfo_ext (id, searchid, searchname, planname, userid) select @p1 || s.id, s.id, s.name, 'recent', @p0 from eap_searchinfo_ext s"
                + " where s.id in ('search-sa-customercentre', 'search-sa-inventorycentre');"
                + " insert into eap_searchplanitem_ext (id, planid, searchitemid, fieldname, ordernum, beginvalue, endvalue) select @p1 || i.id, @p1 || i.searchid, i.id, i.fieldname,"
                + " i.ordernum, case i.fieldname when 'Numberdays' then '-30' when 'Condition' then '00' else '' end, '' from eap_searchitem_ext i"
                + " where i.searchid in ('search-sa-customercentre', 'search-sa-inventorycentre')", SiteFixture.IdA, k);
            // The plans are removed in finally, because if left in place they would change what
            // the centres show in later tests.
            try
            {
                var browser = new Browser();
                Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));
                // The order falls inside the 30-day look-back, and with no amount entered the
                // comparison filters nothing out: quantity 3, discount 60.
                Assert.Contains("<td>c" + k + "</td><td>c" + k + "</td><td>recent</td><td></td><td></td><td></td><td></td><td></td><td>3.00000000</td><td>60.00000000</td>",
                    browser.Text("SA/CharacterCentre/CustomerBusinessCentre.aspx"));
                // Stock 4 and the audited line's tax amount 66.
                Assert.Matches("<td>i" + k + "</td>(<td>[^<]*</td>){9}<td>4.00000000</td><td>66.00000000</td>", browser.Text("SA/CharacterCentre/InventoryBusinessCentre.aspx"));
            }
            finally
            {
                // Items are deleted before their plans, and both are found through the same plan
                // subquery.
                SiteFixture.Sql("delete from eap_searchplanitem_ext where planid in (" + plans + "); delete from eap_searchplaninfo_ext where id in (" + plans + ")", SiteFixture.IdA);
            }
        }

        [Fact]
        public void SalesCentreViewsRunTheControllersTheirViewSetsName()
        {
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));

            // the item centre's list (094 InventoryListController over 093's service); the price list first opens its search
            Assert.Matches("<table>(<tr>.*</tr>)?</table>", browser.Text("SA/CharacterCentre/InventoryBusinessCentre.aspx"));
            // Before showing any data, the price list page links to its search view with these
            // system, menu and view ids.
            Assert.Contains("BAPView/Search.aspx?sysId=SA&mId=AA5020&pId=voucherSearchView", browser.Text("SA/SalePriceQuery/SalePriceDetailRpt.aspx"));
        }
    }
}
