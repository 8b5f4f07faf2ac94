/*
 * Signs in through Browser and checks four system-management pages against rows seeded with
 * SiteFixture.Sql: the lock list, the online-user page with its sign-out call, enumeration item
 * editing, and workflow scheme saving. Each test resets its own rows first, and the assembly-wide
 * serial run keeps one test's seeded rows from meeting another's.
 */
using System;
using System.Text.RegularExpressions;
using System.Web;
using Site.Tests;
using Xunit;

namespace Pages3.Tests
{
    /// <summary>The system-management pages: locks (051), online sessions (050), enumeration items (078).</summary>
    [Collection("site")]
    public class SystemPagesTests
    {
        [Fact]
        public void TaskListShowsTheLocksHeldButNotTheAppTasks()
        {
            // Two log rows for user B in session s1, a lock TSTLOCK1 and a task tagged appidTST;
            // @p1 and @p2 are fresh ids, so reruns add rows without clashing.
            SiteFixture.Sql("insert into eap_usefunctionlog (uselogid, userid, username, sessionid, functiontag, taskid, begintime) values"
                + " (@p1, @p0, 'tstbob', 's1', 'TSTLOCK1', 't1', now()), (@p2, @p0, 'tstbob', 's1', 'appidTST', 't2', now())", SiteFixture.IdB, Guid.NewGuid().ToString(), Guid.NewGuid().ToString());
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));

            string page = browser.Text("SM/taskmanage.aspx");
            Assert.Contains("TSTLOCK1", page);
            Assert.DoesNotContain("appidTST", page);
        }

        [Fact]
        public void AdministratorSeesOnlineUsersAndSignsOneOut()
        {
            var alice = new Browser();
            var bob = new Browser();
            Assert.True(alice.SignIn(SiteFixture.UserA, SiteFixture.Password));
            Assert.True(bob.SignIn(SiteFixture.UserB, SiteFixture.Password));
            // Bob's ASP.NET session id is the key the admin page shows in a table cell and the key
            // DeleteUser takes.
            string session = bob.Cookies.GetCookies(new Uri(SiteFixture.Root))["ASP.NET_SessionId"].Value;
            Assert.DoesNotContain("tstalice", bob.Text("SM/sitemanage.aspx"));
            Assert.Contains("<td>" + session + "</td>", alice.Text("SM/sitemanage.aspx"));

            // Signing Bob out by his session id drops it from Alice's list and sends his next
            // request to the prompt to sign in again.
            alice.Text("ajaxpro/RuntimeView,App_Web_sitemanage.ashx", "{\"sessionID\":\"" + session + "\"}", "DeleteUser");
            Assert.DoesNotContain(session, alice.Text("SM/sitemanage.aspx"));
            Assert.Contains("请重新登录", bob.Text("SM/sitemanage.aspx"));
        }

        [Fact]
        public void EnumerationItemIsAddedWithTheNextCodeAndAHalfWidthName()
        {
            SiteFixture.Sql("delete from eap_enumitem where idenum = 'tst-enum'; delete from eap_enum where id = 'tst-enum';"
                + " insert into eap_enum (id, name, title) values ('tst-enum', 'TSTRate', 'Rates'); insert into eap_enumitem (id, idenum, code, name, position) values ('tst-item', 'tst-enum', '07', 'Seven', 1)");
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));
            const string page = "CommonPage/CardDesigner/RefFreeEnumItemEdit.aspx?EnumName=TSTRate";
            string form = "";
            // Copies every hidden input, view state included, into a URL-encoded form body; the
            // pattern needs the attributes in name, id, value order.
            foreach (Match hidden in Regex.Matches(browser.Text(page), "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                form += hidden.Groups[1].Value + "=" + HttpUtility.UrlEncode(hidden.Groups[2].Value) + "&";

            // A blank code takes the next one after 07, giving 08, and the full-width name is
            // stored as half-width Eight.
            string saved = browser.Text(page, form + "rtbCode=&rtbName=" + HttpUtility.UrlEncode("Ｅｉｇｈｔ") + "&btnAdd=Add");
            Assert.Contains("code: '08', name: 'Eight'", saved);
            // Adding the existing name Seven again brings the duplicate-name alert.
            Assert.Contains("ItemNameExistAlert()", browser.Text(page, form + "rtbCode=&rtbName=Seven&btnAdd=Add"));
        }
    

        [Fact]
        public void WorkflowSchemeIsSavedAndShownWithTheTasksUnderWay()
        {
            // The one unhandled task for TST01 is what makes the page report a process under way.
            SiteFixture.Sql("delete from eap_wfsolution where bizcode = 'TST01'; delete from eap_wftask where bizcode = 'TST01';"
                + " insert into eap_wftask (id, bizcode, handled) values ('tst-wftask', 'TST01', 0)");
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));
            const string page = "ajaxpro/WFManage,App_Web_wfmanage.ashx";

            Assert.Equal("true", browser.Text(page, "{\"bizCode\":\"TST01\",\"xml\":\"<WF><Base ModuleName='SA' SearchName='s1'/></WF>\"}", "SaveWFXML"));
            string shown = browser.Text("wfmanage.aspx?bizCode=TST01");
            Assert.Contains("var xmlStr =  new Array('\\u003cWF\\u003e\\u003cBase ModuleName=&#39;SA&#39; SearchName=&#39;s1&#39;/\\u003e\\u003c/WF\\u003e');", shown);
            Assert.Contains("name=\"hidInProcessFlag\" value=\"true\"", shown);
            // Clearing the unhandled tasks turns CheckHasInProcess false.
            Assert.Equal("true", browser.Text(page, "{\"bizCode\":\"TST01\"}", "ClearUnHandledTaskAndSubmitLogs"));
            Assert.Equal("false", browser.Text(page, "{\"bizCode\":\"TST01\"}", "CheckHasInProcess"));
        }
}
}
