/*
 * Checks sales report pages end to end through a signed-in Browser. Each test seeds rows with
 * SiteFixture.Sql under a fresh eight-character key, so its assertions match only its own rows. It
 * then fetches a page and looks for exact HTML fragments. The class shares the "site" xUnit
 * collection, so its tests do not run in parallel with the rest of that collection. One test skips
 * the browser and calls a controller's ajax action directly.
 */
using System;
using Site.Tests;
using Xunit;

namespace SalesReports.Tests
{
    /// <summary>The views the sales report services are served through, at the paths their code names, signed in, on rows the tests make.</summary>
    [Collection("site")]
    public class ReportPageViewsTests
    {
        [Fact]
        public void InventoryCentreListsTheItemsOfEffectiveOrdersWithTheirStock()
        {
            // The key is put in every id and code, so rows from other runs cannot match the
            // fragments below.
            string k = Guid.NewGuid().ToString("N").Substring(0, 8);
            // @p1 and @p2 are each both an item id and an order id. The first order gets the given
            // voucher state and the second 'draft', and the assertions expect only the first one's
            // item to be listed.
            SiteFixture.Sql("insert into aa_unit (id, name) values (@p0, 'pcs'); insert into aa_inventory (id, code, name) values (@p1, @p1, 'ordered'), (@p2, @p2, 'draft');"
                + " insert into sa_saleorder (id, code, voucherdate, voucherstate) values (@p1, @p1, '2026-03-05', 'cb61249f-8222-44e0-b177-61fbc108ab61'), (@p2, @p2, '2026-03-06', 'draft');"
                // where the account keeps several organisations, the centre lists the orders of the user's
                + " update sa_saleorder set idmarketingorgan = (select id from aa_marketingorgan order by code limit 1) where id in (@p1, @p2);"
                + " insert into sa_saleorder_b (id, idsaleorderdto, idinventory, idbaseunit, basequantity, taxamount) values (@p1, @p1, @p1, @p0, 2, 300), (@p2, @p2, @p2, @p0, 1, 50);"
                + " insert into st_currentstock (idinventory, basequantity) values (@p1, 10), (@p2, 4)", "u" + k, "a" + k, "b" + k);
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));

            string page = browser.Text("SA/CharacterCentre/InventoryBusinessCentre.aspx");

            // The ordered item's row, with its unit, its stock of 10 and its line amount of 300,
            // all printed to eight decimals.
            Assert.Contains("<td>a" + k + "</td><td>a" + k + "</td><td>ordered</td><td></td><td>pcs</td><td></td><td></td><td></td><td></td><td>10.00000000</td><td>10.00000000</td><td>300.00000000</td>", page);
            // The draft order's item must not appear anywhere on the page.
            Assert.DoesNotContain("b" + k, page);
        }

        [Fact]
        public void SalePriceListShowsTheDeliveryLinesPricesOnceSearchedAndItsMenuOpensItsSearch()
        {
            string k = Guid.NewGuid().ToString("N").Substring(0, 8);
            // A delivery line for the item at a tax-inclusive price of 12.5, quantity 2.
            SiteFixture.Sql("insert into aa_inventory (id, code, name) values (@p0, @p0, 'priced'); insert into sa_saledelivery (id, code, voucherdate) values (@p1, @p1, '2026-03-06');"
                + " insert into sa_saledelivery_b (id, idsaledeliverydto, idinventory, origtaxprice, quantity) values (@p1, @p1, @p0, 12.5, 2)", "i" + k, "d" + k);
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));

            // The list renders rows only when FinishSearch and IsSearched are in the query. The
            // row shows the delivery code, its date, the item and the price to eight decimals.
            Assert.Contains("<td>d" + k + "</td><td>d" + k + "</td><td>03/06/2026 00:00:00</td><td>i" + k + "</td><td>priced</td><td>12.50000000</td>",
                browser.Text("SA/SalePriceQuery/SalePriceDetailRpt.aspx?FinishSearch=true&IsSearched=true"));
            // The search view for this menu item has to reference the SalePriceSearch ajax type,
            // which shows that the dialog is bound to that class.
            Assert.Contains("ajaxpro/Ufida.T.SA.Report.LANVAVIA.SalePriceSearch,", browser.Text("BAPView/Search.aspx?sysId=SA&mId=AA5020&pId=voucherSearchView"));
        }

        [Fact]
        public void SalePriceListFromTheCustomerCentreTakesThePartnerOfItsRequest()
        {
            // Built directly, with no page or browser, so only the Search action's handling of its
            // arguments is tested.
            var list = new Ufida.T.SA.Report.LANVAVIA.SalePriceListController();

            // the request carries the page's search style under the name the page gives it
            list.ExecuteAjaxActionInternal("Search", new System.Collections.Generic.Dictionary<string, object> { { "FromSourceName", "CustomerCentre" }, { "partnerID", "c1" }, { "SearchStyle", "Advanced" } });

            // partnerID is taken from the request's partnerID entry.
            Assert.Equal("c1", list.partnerID);
        }

        [Fact]
        public void ReportPageOpensTheSearchDialogTheViewSetOfItsSearchNames()
        {
            // 094 SaleExcuteRptAdvanceSearch, which names no report of its own: outside the invoice reports, with promotions off, the price
            // source filter offers no promotion price
            string k = Guid.NewGuid().ToString("N").Substring(0, 8), report = "TSTD" + k;
            // Registers a report template, its main entity and a view set named after the report;
            // the view set's controller is the search class the report page must use.
            SiteFixture.Sql("insert into eap_reporttemplate (id, name, title, mainentity) values (@p0, @p0, @p0, 'AA_Inventory');"
                + " insert into eap_reportrelationentity (id, reportname, entityname, dtoname, ismainentity) values (@p0, @p0, 'Inventory', 'AA_Inventory', 1);"
                + " insert into eap_viewset (id, name, viewcontroller) values (@p0, @p0, 'Ufida.T.SA.Report.LANVAVIA.SaleExcuteRptAdvanceSearch')", report);
            // Gives the report one column, then a search plan with a single PriceStrategyType
            // field of the MultiRefTextBox kind.
            ReportPageHttpTests.Solution(report, new[] { new[] { "Inventory.code", "编码" } });
            ReportPageHttpTests.Plan(report, new[] { "PriceStrategyType", "MultiRefTextBox" });
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));

            // The filter's refWhere is rendered HTML-escaped, with its exclusion of one
            // enumeration item code.
            Assert.Contains("<input name=\"sp:PriceStrategyType\" value=\"\" refWhere=\" AND 1=1 and [Eap_EnumItemDTO].Code &lt;&gt; (&#39;7767D315-8FFE-4C80-BD38-3470DE0F9F3B&#39;) \" />",
                browser.Text("BAPView/ReportBasic.aspx?ReportName=" + report));
        }
    }
}
