/*
 * Checks how the report page's search panel enables the cost-change filters of the inventory cost
 * analysis report. It first loads the page unsearched, then posts a search with large changes
 * ticked, and compares the exact input markup each time.
 */
using Site.Tests;
using Xunit;

namespace SalesReports.Tests
{
    /// <summary>The report page's search panel as the report's search dialog (097 InvCostAnalysisRptSearchController) sets its filters.</summary>
    [Collection("site")]
    public class ReportSearchDialogTests : System.IDisposable
    {
        /// <summary>
        /// xUnit disposes each test's instance after the test, so ReportPageHttpTests.Shipped runs
        /// after every test here.
        /// </summary>
        public void Dispose()
        {
            ReportPageHttpTests.Shipped();
        }

        [Fact]
        public void SearchDialogLocksTheCostChangeFiltersUntilLargeChangesAreSearched()
        {
            const string report = "ST_InvCostAnalysisRpt", page = "BAPView/ReportBasic.aspx?ReportName=" + report;
            // Each array gives a plan item's field name and its control type.
            ReportPageHttpTests.Plan(report, new[] { "CostFluxLarge", "CheckBox" }, new[] { "CostFluxValue", "Reference" }, new[] { "CostFluxRange", "TextBox" });
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));
            // Unsearched, the checkbox is unticked, so both the value and the range inputs render
            // read-only.
            string panel = browser.Text(page);
            Assert.Contains("<input name=\"sp:CostFluxLarge\" type=\"checkbox\" value=\"1\" onclick=\"costFluxLargeChange();\" />", panel);
            Assert.Contains("<input name=\"sp:CostFluxValue\" value=\"\" readonly=\"readonly\" />", panel);
            Assert.Contains("<input name=\"sp:CostFluxRange\" value=\"\" readonly=\"readonly\" onchange=\"CostFluxRangeValueChange();\" />", panel);

            // Posting __SEARCH=1 with CostFluxLarge=1 ticks the box, which drops readonly from
            // both inputs, and the range keeps the posted 10.
            panel = browser.Text(page, "__SEARCH=1&sp:CostFluxLarge=1&sp:CostFluxRange=10");
            Assert.Contains("<input name=\"sp:CostFluxLarge\" type=\"checkbox\" value=\"1\" checked=\"checked\"", panel);
            Assert.Contains("<input name=\"sp:CostFluxValue\" value=\"\" />", panel);
            Assert.Contains("<input name=\"sp:CostFluxRange\" value=\"10\" onchange=", panel);
        }
    }
}
