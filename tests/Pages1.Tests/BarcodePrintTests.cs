/*
 * Calls the page's GetsysInfo ajax method as the signed-in user with three field names and
 * compares the raw JSON strings: the printer field gives the user's name, the company field the
 * account's name, and any other field an empty string.
 */
using Site.Tests;
using Xunit;

namespace Pages1.Tests
{
    /// <summary>009 CommonPage/printservices/BarcodePrint.aspx: the system fields a label template prints.</summary>
    [Collection("site")]
    public class BarcodePrintTests
    {
        [Fact]
        public void SystemFieldsAreTheSignedInUserAndAccount()
        {
            Browser browser = Pages.SignedIn();
            const string print = "ajaxpro/CommonPage_printservices_BarcodePrint,App_Web_barcodeprint.ashx";

            Assert.Equal("\"Alice\"", browser.Text(print, "{\"fieldname\":\"SystemInfo.Printer\"}", "GetsysInfo"));
            Assert.Equal("\"Test account\"", browser.Text(print, "{\"fieldname\":\"SystemInfo.Company\"}", "GetsysInfo"));
            Assert.Equal("\"\"", browser.Text(print, "{\"fieldname\":\"Other\"}", "GetsysInfo"));
        }
    }
}
