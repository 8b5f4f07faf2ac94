/*
 * Signs in and checks the second step of creating a report from templates. With no conditions set
 * it shows its message, and its GetPeriodList AjaxPro method returns the periods of a year seeded
 * in sm_period.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Site.Tests;
using Xunit;

namespace Pages3.Tests
{
    /// <summary>The form-report page that creates reports from templates (079).</summary>
    [Collection("site")]
    public class FormReportPagesTests
    {
        [Fact]
        public void KeywordFormSaysNoConditionsAndListsTheYearsPeriods()
        {
            // Twelve monthly periods are rebuilt on every run, each running from the first to the
            // last day of its month; month 2 ends on the 29th, since this year is a leap year.
            SiteFixture.Sql("delete from sm_period where currentyear = 2040; insert into sm_period (code, currentyear, currentperiod, begindate, enddate)"
                + " select '2040-' || m, 2040, m, make_date(2040, m, 1), make_date(2040, m, 1) + interval '1 month' - interval '1 day' from generate_series(1, 12) m");
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));

            Assert.Contains("还没设置查询条件", browser.Text("FormReport/SearchCreate_Step2.aspx"));
            JArray periods = JArray.Parse(browser.Text("ajaxpro/FormReport_SearchCreate_Step2,App_Web_searchcreate_step2.ashx", "{\"year\":\"2040\"}", "GetPeriodList"));
            // The periods come back as JSON objects whose CurrentPeriod values must be exactly 1
            // to 12, in order.
            Assert.Equal(Enumerable.Range(1, 12), periods.Select(p => (int)p["CurrentPeriod"]));
        }
    }
}
