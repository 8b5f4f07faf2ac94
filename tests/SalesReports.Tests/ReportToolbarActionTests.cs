using System.Linq;
using System.Text.RegularExpressions;
using Site.Tests;
using Xunit;

namespace SalesReports.Tests
{
    /// <summary>A report page's toolbar action (097 RDSInventoryTotalRpt.OperateEntry): the columns the user's style shows, kept for the user.</summary>
    [Collection("site")]
    public class ReportToolbarActionTests
    {
        [Fact]
        public void QuantityStyleShowsTheQuantitiesOnlyUntilTheUserPicksAnotherStyle()
        {
            const string report = "ST_RDSInventoryTotalRpt", page = "BAPView/ReportBasic.aspx?ReportName=" + report;
            SiteFixture.Sql("insert into sm_period (code, currentyear, currentperiod, begindate, enddate) select '203101', 2031, 1, '2031-01-01', '2031-01-31'"
                + " where not exists (select 1 from sm_period)");
            ReportPageHttpTests.Solution(report, new[] { new[] { "Inventory.Code", "存货" }, new[] { "ArrivalBaseQuantity", "入库数量", "sum" }, new[] { "ArrivalAmount", "入库金额", "sum" } });
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserB, SiteFixture.Password));

            Assert.Equal("存货|入库数量|入库金额", Titles(browser.Text(page, "__ACTION=QuantityPriceAmountStyle")));
            Assert.Equal("存货|入库数量", Titles(browser.Text(page, "__ACTION=QuantityStyle")));
            Assert.Equal("存货|入库数量", Titles(browser.Text(page)));
        }

        private static string Titles(string page)
        {
            Match table = Regex.Match(page, "<table id=\"reportTable\".*?</tr>", RegexOptions.Singleline);
            Assert.True(table.Success, page);
            return string.Join("|", Regex.Matches(table.Value, "<th>(.*?)</th>").Cast<Match>().Select(m => m.Groups[1].Value));
        }
    }
}
