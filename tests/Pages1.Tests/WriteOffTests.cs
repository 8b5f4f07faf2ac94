using Site.Tests;
using Xunit;

namespace Pages1.Tests
{
    /// <summary>005 ARAP/ArapAdvReceiveArPage.aspx: the batch write-off page, advance receipts against receivables (Code 28) or advance payments against payables (29).</summary>
    [Collection("site")]
    public class WriteOffTests
    {
        [Fact]
        public void CodeChoosesTheWriteOffTheSearchPanelIsFor()
        {
            Pages.Resource("ARAP", "ARAP_BatchAdvReceiveAr_00001", "预收款转应收");
            Pages.Resource("ARAP", "ARAP_BatchAdvPaymentAp_00001", "预付款冲销应付");
            Browser browser = Pages.SignedIn();

            Assert.Contains("预收款转应收", browser.Text("ARAP/ArapAdvReceiveArPage.aspx?Code=28"));
            string payables = browser.Text("ARAP/ArapAdvReceiveArPage.aspx?Code=29");
            Assert.Contains("预付款冲销应付", payables);
            Assert.DoesNotContain("预收款转应收", payables);
            Assert.Contains("id=\"s\"", payables);
        }
    }
}
