/*
 * Checks that signing in with the fixture password shows the account, the user name and the chosen
 * date on the portal page, and that a wrong password leaves the portal refusing the browser.
 */
using Xunit;

namespace Site.Tests
{
    [Collection("site")]
    public class SignInTests
    {
        [Fact]
        public void PortalShowsTheSignedInUserAccountAndDate()
        {
            var browser = new Browser();
            // The third argument sets the sign-in date, which the page then shows in userDate.
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password, "2026-03-15"));

            string page = browser.Text("default.aspx");
            Assert.Contains("【" + SiteFixture.Account + "】", page);
            Assert.Contains("<span id=\"userName\">【Alice】</span>", page);
            Assert.Contains("<span id=\"userDate\">2026-03-15</span>", page);
            Assert.Contains("ajaxpro/Default,App_Web_default.ashx", page);
        }

        [Fact]
        public void WrongPasswordIsRefused()
        {
            var browser = new Browser();
            Assert.False(browser.SignIn(SiteFixture.UserA, "wrong"));
            Assert.Contains("没有登录", browser.Text("default.aspx"));
        }
    }
}
