/*
 * Signs in the fixture's first user and checks the cloud registration result pages, the start page
 * and the invitation AjaxPro methods when no cloud service can be reached. The checks go by the
 * messages and the empty address these render.
 */
using Site.Tests;
using Xunit;

namespace Pages3.Tests
{
    /// <summary>The cloud work-circle pages (GZQ) with no cloud service bound: they say so instead of sending the user on.</summary>
    [Collection("site")]
    public class CloudPagesTests
    {
        [Fact]
        public void RegistrationReturnPagesReportTheFailureAndGiveNoCloudAddress()
        {
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));

            Assert.Contains("开通失败，无法连接到云服务", browser.Text("GZQ/registorgretf.aspx?errorCode=ConnectionError"));
            Assert.Contains("当前网络连接不可用", browser.Text("ajaxpro/RegistOrgRetT,App_Web_registorgret.ashx", "{\"rootUrl\":\"http://127.0.0.1/\"}", "AjaxGetRedirectUrl"));
            // The start page's url array is empty rather than holding a cloud address.
            Assert.Contains("var url =  new Array('');", browser.Text("GZQ/StartOrg.aspx"));
        }

        [Fact]
        public void InvitationListsTheUsersButSendsNothingOffline()
        {
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));
            const string page = "ajaxpro/SendInvitation,App_Web_sendinvitation.ashx";

            // The data source lists the fixture's second user, while sending that same user an
            // invitation returns the network message.
            Assert.Contains("\"tstbob\"", browser.Text(page, "{}", "AjaxGetDataSource"));
            Assert.Contains("当前网络连接不可用", browser.Text(page, "{\"users\":[{\"ID\":\"" + SiteFixture.IdB + "\"}],\"sendType\":0}", "AjaxSendInvitation"));
        }
    }
}
