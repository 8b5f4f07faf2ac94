/*
 * Drives the print template field tree's ajax methods for a voucher and for a report, then checks
 * that setMustShow writes and clears the mustshow column, read straight from the database.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Site.Tests;
using Ufida.T.EAP.Dal;
using Xunit;

namespace Pages3.Tests
{
    /// <summary>The print template's field tree page (049).</summary>
    [Collection("site")]
    public class PrintPagesTests
    {
        private const string Page = "ajaxpro/CommonPage_printservices_SetDataSource,App_Web_setdatasource.ashx";

        [Fact]
        public void SystemItemsAreListedAndFieldsMarkedMustPrint()
        {
            // Clears earlier mustshow rows for TSTVoucher so the later reads see only this test's
            // writes.
            SiteFixture.Sql("delete from eap_printdesignfield where vouchername = 'TSTVoucher'");
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));

            // the shipped system items: a voucher's template prints the user and the print count; a report's calls the user the maker,
            // has no print count and prints its name with no title
            string items = "{\"nodeValue\":\"sysRootNode\",\"voucherName\":\"TSTVoucher\",\"templetaID\":\"\",\"printDirType\":\"KIND\",\"isSys\":false}";
            // KIND becomes 0 for a voucher template and 1 for a report, giving the two system item
            // lists compared below.
            JArray nodes = JArray.Parse(browser.Text(Page, items.Replace("KIND", "0"), "LoadTreeNodes"));
            Assert.Equal("PrintUser", (string)nodes[0]["Value"]);
            Assert.Equal("PrintCount", (string)nodes[5]["Value"]);
            JArray report = JArray.Parse(browser.Text(Page, items.Replace("KIND", "1"), "LoadTreeNodes"));
            Assert.Equal("制单人", (string)report[0]["Text"]);
            Assert.DoesNotContain(report, n => (string)n["Value"] == "PrintCount");
            Assert.Equal("1", (string)report.Single(n => (string)n["Value"] == "ReportName")["Attributes"]["notitle"]);

            // The field name arrives as Code:String but is stored as Code, as the query on
            // fieldname = 'Code' shows; the call answers 1.
            Assert.Equal("1", browser.Text(Page, "{\"printDirName\":\"TSTVoucher\",\"fieldName\":\"Code:String\",\"mustShowCode\":1}", "setMustShow"));
            const string mustShow = "select mustshow from eap_printdesignfield where vouchername = 'TSTVoucher' and fieldname = 'Code'";
            Assert.Equal(1, System.Convert.ToInt32(DBSessionFactory.getDBSession().findValue(mustShow)));
            // Setting 0 leaves no mustshow value behind, so findValue returns null.
            browser.Text(Page, "{\"printDirName\":\"TSTVoucher\",\"fieldName\":\"Code\",\"mustShowCode\":0}", "setMustShow");
            Assert.Null(DBSessionFactory.getDBSession().findValue(mustShow));
        }
    }
}
