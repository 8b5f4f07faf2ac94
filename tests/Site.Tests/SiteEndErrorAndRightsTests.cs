/*
 * Exercises site behaviour around the pages through signed-in Browser instances: a session ended
 * by deleting its online row and logged at its end, the error page of a failing page, menus
 * filtered by function rights, the theme stylesheet, and the resource-server URL switched on and
 * off by a state column. Each test seeds its own rows with SiteFixture.Sql before it calls the
 * site.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Site.Tests
{
    /// <summary>The site's own steps around the pages: session end, the error page, menus by rights, the theme, the resource server.</summary>
    [Collection("site")]
    public class SiteEndErrorAndRightsTests
    {
        /// <summary>
        /// Reads the session cookie the site set for Root; if there is no such cookie, the Value
        /// access throws a NullReferenceException.
        /// </summary>
        private static string SessionId(Browser browser)
        {
            return browser.Cookies.GetCookies(new Uri(SiteFixture.Root))["ASP.NET_SessionId"].Value;
        }

        [Fact]
        public void ASessionThatEndsIsLoggedToItsEnd()
        {
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));
            string id = SessionId(browser);
            // the user is signed out elsewhere: the gate ends the session
            SiteFixture.Sql("delete from eap_useronline where sessionid = @p0", id);
            // The next request finds no online row for this session and gets the timed-out reply.
            Assert.Contains("长时间未操作", browser.Text("default.aspx"));

            string dir = AppDomain.CurrentDomain.BaseDirectory;
            // Walks up from the test binaries to the first folder that holds site/logs.
            while (!Directory.Exists(Path.Combine(dir, "site", "logs")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            string log = Path.Combine(dir, "site", "logs", "LANVAVIALog.log");
            // The log is polled up to 50 times at 100 ms, about five seconds, before the final
            // assert.
            for (int i = 0; i < 50 && !File.ReadAllText(log).Contains("Session_End:" + id); i++)
                Thread.Sleep(100);
            Assert.Contains("Session_End:" + id, File.ReadAllText(log));
        }

        [Fact]
        public void AnUnhandledErrorOfAPageInAFolderShowsTheErrorPageWithItsMessage()
        {
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));
            // the result page of the AR/AP query without the query's conditions in the session
            string page = browser.Text("ARAP/OAResult.aspx?PageSize=50&DetailFlag=");
            Assert.Contains("程序出错，请稍后再试。", page);
            // The error page passes the exception's message to TalertOnServer; here it is the null
            // reference raised because the query conditions are missing from the session.
            Assert.Contains("TalertOnServer('Object reference not set to an instance of an object',5);", page);
        }

        [Fact]
        public void MenusFollowTheUsersRights()
        {
            // Clears earlier TSR rows and bob's grants so the test can run again, then grants bob
            // Query on TSR01 only. Alice has no grants, but SiteFixture inserts her with isadmin
            // 1.
            SiteFixture.Sql("delete from eap_menu where code like 'TSR%'; delete from eap_functionauth where userid = @p0;"
                + " insert into eap_menu (code, supmenuid, sortno, isitemgroup, endgrade, name, requesturl, shortcut) values"
                + " ('TSR', '', 98, 0, 0, 'Rights', '', ''), ('TSR01', 'TSR', 1, 0, 1, 'Granted', 'T/G.aspx', ''), ('TSR02', 'TSR', 2, 0, 1, 'Other', 'T/O.aspx', '');"
                + " insert into eap_functionauth (userid, menucode, operation) values (@p0, 'TSR01', 'Query')", SiteFixture.IdB);
            var alice = new Browser();
            var bob = new Browser();
            Assert.True(alice.SignIn(SiteFixture.UserA, SiteFixture.Password));
            Assert.True(bob.SignIn(SiteFixture.UserB, SiteFixture.Password));

            // Picks the item texts of the TSR group out of the given browser's menu reply.
            Func<Browser, string[]> items = b => JArray.Parse(b.Portal("GetMenuTable")).Single(m => (string)m["Code"] == "TSR")["Items"].Select(i => (string)i["Text"]).ToArray();
            Assert.Equal(new[] { "Granted", "Other" }, items(alice));
            Assert.Equal(new[] { "Granted" }, items(bob));
            // GetPurviewByCode follows the same grant for each menu code: true for TSR01 and false
            // for TSR02.
            Assert.Equal("true", bob.Portal("GetPurviewByCode", "{\"Code\":\"TSR01\"}"));
            Assert.Equal("false", bob.Portal("GetPurviewByCode", "{\"Code\":\"TSR02\"}"));
        }

        [Fact]
        public void APageLinksTheThemeStyleSheetThatTheSiteServes()
        {
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));
            Assert.Contains("<link rel=\"stylesheet\" type=\"text/css\" href=\"/App_Themes/Ufida/common.css\" />", browser.Text("CommonPage/Login/Images/ChangePassword.aspx"));
            // Send returns the raw response, which is disposed here; the stylesheet the page links
            // to must answer 200.
            using (HttpWebResponse css = browser.Send("App_Themes/Ufida/common.css"))
                Assert.Equal(HttpStatusCode.OK, css.StatusCode);
        }

        [Fact]
        public void TheResourceServerIsGivenOnlyWhileItIsOn()
        {
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));
            const string rs = "ajaxpro/RSServer,Ufida.T.EAP.LANVAVIA.ashx";
            // With state 0 the URL is stored but off, and GetRSURL returns an empty JSON string;
            // after state is set to 1, the same call returns the URL.
            SiteFixture.Sql("delete from eap_printadditionalinfo where code = 'RSSERVER'; insert into eap_printadditionalinfo (code, value, state) values ('RSSERVER', 'http://rs.example/', 0)");
            Assert.Equal("\"\"", browser.Text(rs, "{}", "GetRSURL"));
            SiteFixture.Sql("update eap_printadditionalinfo set state = 1 where code = 'RSSERVER'");
            Assert.Equal("\"http://rs.example/\"", browser.Text(rs, "{}", "GetRSURL"));
        }
    }
}
