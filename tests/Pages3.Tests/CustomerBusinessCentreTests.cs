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
        public void CustomerCentreListsTheCustomersWithEffectiveOrders()
        {
            string k = Guid.NewGuid().ToString("N").Substring(0, 8);
            SiteFixture.Sql("delete from eap_searchcurrentplan where searchname = 'SA_CustomerBusinessCentre';"
                + " insert into aa_partner (id, code, name) values (@p0, @p0, 'buyer'), (@p1, @p1, 'idle'); insert into aa_inventory (id, code) values (@p2, @p2);"
                + " insert into sa_saleorder (id, code, voucherdate, idcustomer, voucherstate) values (@p3, @p3, '2026-03-05', @p0, 'cb61249f-8222-44e0-b177-61fbc108ab61'),"
                + " (@p4, @p4, '2026-03-06', @p1, 'draft'); insert into sa_saleorder_b (id, idsaleorderdto, idinventory, basequantity, discountamount)"
                + " values (@p3, @p3, @p2, 2, 300), (@p4, @p4, @p2, 1, 50)", "c1" + k, "c2" + k, "i" + k, "o1" + k, "o2" + k);
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));

            string page = browser.Text("SA/CharacterCentre/CustomerBusinessCentre.aspx");

            Assert.Contains("<td>c1" + k + "</td><td>c1" + k + "</td><td>buyer</td>", page);
            Assert.Contains("<td>300.00000000</td>", page);
            Assert.DoesNotContain("c2" + k, page);
        }

        [Fact]
        public void SalesCentreViewsRunTheControllersTheirViewSetsName()
        {
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));

            // the item centre's list (094 InventoryListController over 093's service); the price list first opens its search
            Assert.Matches("<table>(<tr>.*</tr>)?</table>", browser.Text("SA/CharacterCentre/InventoryBusinessCentre.aspx"));
            Assert.Contains("BAPView/Search.aspx?sysId=SA&mId=AA5020&pId=voucherSearchView", browser.Text("SA/SalePriceQuery/SalePriceDetailRpt.aspx"));
        }
    }
}
