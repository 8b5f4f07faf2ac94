/*
 * Each test signs a user in with a fresh Browser from Pages.SignedIn, so no session passes between
 * tests. It then reads a work-circle page or one of its AjaxPro methods, and checks what is
 * rendered for an organisation with no binding and a failed connection.
 */
using Site.Tests;
using Xunit;

namespace Pages1.Tests
{
    /// <summary>The work-circle (cloud) pages 006-008, 013, 014: no cloud service is reachable from here.</summary>
    [Collection("site")]
    public class CloudPagesTests
    {
        [Fact]
        public void ConfigOrgRetTellsSuccessOrTheFailureWithItsReason()
        {
            Browser browser = Pages.SignedIn();
            Assert.Contains(">成功停用协同办公<", browser.Text("GZQ/ConfigOrgRet.aspx"));
            // The msg value is percent-encoded in the query; the next assertion expects it decoded
            // inside the message element, followed directly by the errorCode value.
            string failed = browser.Text("GZQ/ConfigOrgRet.aspx?msg=%E8%B6%85%E6%97%B6&errorCode=E7");
            Assert.Contains(">停用协同办公失败，超时E7<", failed);
            // A failure must replace the success message, not appear beside it, so the success
            // wording is checked to be absent.
            Assert.DoesNotContain("成功停用", failed);
        }

        [Fact]
        public void ConfigOrgReportsTheUnboundOrganisationAndAFailedConnection()
        {
            Browser browser = Pages.SignedIn();
            Assert.Contains("var url =  new Array('');", browser.Text("GZQ/configOrg.aspx"));
            // Browser.Text posts the JSON body to the AjaxPro handler under the named method; with
            // no connection the returned array holds "0" and an empty string.
            Assert.Equal("[\"0\",\"\"]", browser.Text("ajaxpro/ConfigOrg,App_Web_configorg.ashx", "{}", "GetCheckConnectionRet"));
            Assert.Equal("\"undifined\"", browser.Text("ajaxpro/ConfigOrg,App_Web_configorg.ashx", "{}", "GetOrgBindState"));
        }

        [Fact]
        public void ConfigOrgKeepsItsAjaxScriptsAndUrlArrayOnPostBack()
        {
            // An empty form body is posted, so the AjaxPro script and the url array are checked on
            // a postback as well as on the first request.
            string posted = Pages.SignedIn().PostBack("GZQ/configOrg.aspx", "");
            Assert.Contains("ajaxpro/ConfigOrg,App_Web_configorg.ashx", posted);
            Assert.Contains("var url =  new Array('');", posted);
        }

        [Fact]
        public void MarketPagesShowTheUserUnboundAndRefuseTheUrlWithoutAConnection()
        {
            Browser browser = Pages.SignedIn();
            Assert.Contains("new Array('0')", browser.Text("GZQ/BaiduMarketApp.aspx"));
            Assert.Equal("false", browser.Text("ajaxpro/BaiduMarketApp,App_Web_baidumarketapp.ashx", "{}", "AjaxGetIsBindCSPAcc"));
            // Given a rootUrl, AjaxGetPageUrl answers with a connection-failure message instead of
            // an address.
            Assert.Contains("无法连接到云服务", browser.Text("ajaxpro/BaiduMarketApp,App_Web_baidumarketapp.ashx", "{\"rootUrl\":\"/\"}", "AjaxGetPageUrl"));
            Assert.Contains("new Array('0')", browser.Text("GZQ/BaiduMarketIntroduce.aspx"));
            Assert.Contains("无法连接到云服务", browser.Text("ajaxpro/BaiduMarketIntroduce,App_Web_baidumarketintroduce.ashx", "{\"rootUrl\":\"/\"}", "AjaxGetPageUrl"));
        }

        [Fact]
        public void MarketFailurePageShowsTheErrorAndTheWorkbenchAddress()
        {
            string page = Pages.SignedIn().Text("GZQ/BaiduMarketAppRetF.aspx?errorCode=E9");
            Assert.Contains(">开通失败，错误代码：E9<", page);
            // The url array carries SiteFixture.Root, the root the site runs under in the fixture.
            Assert.Contains("new Array('" + SiteFixture.Root + "')", page);
        }
    }
}
