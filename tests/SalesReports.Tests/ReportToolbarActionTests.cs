/*
 * Checks that a report toolbar action switches which columns the user's style shows and that the
 * choice sticks for that user. It seeds stock periods and the stock module's start, defines a
 * one-period plan and a three-column solution, then compares the header titles after a search with
 * one style, after another style, and after a plain reload.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Site.Tests;
using Xunit;

namespace SalesReports.Tests
{
    /// <summary>A report page's toolbar action (097 RDSInventoryTotalRpt.OperateEntry): the columns the user's style shows, kept for the user.</summary>
    [Collection("site")]
    public class ReportToolbarActionTests : System.IDisposable
    {
        public void Dispose()
        {
            ReportPageHttpTests.Shipped();
        }

        [Fact]
        public void QuantityStyleShowsTheQuantitiesOnlyUntilTheUserPicksAnotherStyle()
        {
            const string report = "ST_RDSInventoryTotalRpt", page = "BAPView/ReportBasic.aspx?ReportName=" + report;
            // the stock ledger's periods and the stock module's start, and a search of one period
            SiteFixture.Sql("insert into sm_period (code, currentyear, currentperiod, begindate, enddate) select '2031' || lpad(m::text, 2, '0'), 2031, m, make_date(2031, m, 1),"
                + " make_date(2031, m, 1) + interval '1 month - 1 day' from generate_series(1, 12) m where not exists (select 1 from sm_period where currentyear = 2031 and currentperiod = m);"
                + " insert into eap_accinformation (name, value) values ('Stock', '1') on conflict (name) do update set value = '1';"
                + " delete from sm_accinformation where sysid = 'SM' and name = 'Stock'; insert into sm_accinformation (sysid, name, value) values ('SM', 'Stock', '2031-01-01')");
            ReportPageHttpTests.Plan(report, new[] { "Period", "TextBox", "between" });
            ReportPageHttpTests.Solution(report, new[] { new[] { "Inventory.Code", "存货" }, new[] { "ArrivalBaseQuantity", "入库数量", "sum" }, new[] { "ArrivalAmount", "入库金额", "sum" } });
            var browser = new Browser();
            // UserB, so the style kept here does not change what UserA's tests see.
            Assert.True(browser.SignIn(SiteFixture.UserB, SiteFixture.Password));

            // Searches March 2031 at both ends of the range; the quantity-price-amount style shows
            // all three columns.
            Assert.Equal("存货|入库数量|入库金额", Titles(browser.Text(page, "__SEARCH=1&sp:Period=2031.3&sp:Period:end=2031.3&__ACTION=QuantityPriceAmountStyle")));
            // With the quantity style the amount column drops out.
            Assert.Equal("存货|入库数量", Titles(browser.Text(page, "__ACTION=QuantityStyle")));
            // A reload with no action still shows two columns, so the style is stored for the user
            // and not only for the request.
            Assert.Equal("存货|入库数量", Titles(browser.Text(page)));
        }

        /// <summary>
        /// Takes the first row of the table with id reportTable and joins its &lt;th&gt; texts with
        /// '|'. Singleline lets ".*?" cross line breaks, and the lazy match stops at the first
        /// &lt;/tr&gt;. If the table is missing, the whole page becomes the failure message.
        /// </summary>
        private static string Titles(string page)
        {
            Match table = Regex.Match(page, "<table id=\"reportTable\".*?</tr>", RegexOptions.Singleline);
            Assert.True(table.Success, page);
            return string.Join("|", Regex.Matches(table.Value, "<th>(.*?)</th>").Cast<Match>().Select(m => m.Groups[1].Value));
        }
    }
}
