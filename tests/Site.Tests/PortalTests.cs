/*
 * Drives portal AJAX methods through a signed-in Browser. The first test seeds a TST menu tree, an
 * often-used entry and message rows, then checks the replies for the menu, tabs, often-used list,
 * history and unread count. The second seeds two mutually exclusive functions and follows their
 * lock as two users open and close tabs and one signs out. All seeded rows use the TST prefix,
 * which SiteFixture deletes when it starts.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Site.Tests
{
    [Collection("site")]
    public class PortalTests
    {
        [Fact]
        public void MenuTabsListsAndUnreadMessages()
        {
            // TST02 is inserted before TST01 but has sortno 2, so the expected First, Second order
            // comes from sortno and not from insert order.
            SiteFixture.Sql("insert into eap_menu (code, supmenuid, sortno, isitemgroup, endgrade, name, requesturl, shortcut) values"
                + " ('TST', '', 99, 0, 0, 'Test', '', ''), ('TST02', 'TST', 2, 0, 1, 'Second', 'T/Second.aspx', 'S'), ('TST01', 'TST', 1, 0, 1, 'First', 'T/First.aspx', 'F')");
            SiteFixture.Sql("insert into eap_oftenusingfunc (userid, code, sortno) values (@p0, 'TST02', 1)", SiteFixture.IdA);
            // Of the four messages, only the first two are unread with direction 1, so the unread
            // count below is 2.
            SiteFixture.Sql("insert into eap_messagebox (id, userid, isunread, direction) values (@p1, @p0, 1, 1), (@p2, @p0, 1, 1), (@p3, @p0, 0, 1), (@p4, @p0, 1, 0)",
                SiteFixture.IdA, Guid.NewGuid().ToString(), Guid.NewGuid().ToString(), Guid.NewGuid().ToString(), Guid.NewGuid().ToString());
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));

            JToken menu = JArray.Parse(browser.Portal("GetMenuTable")).Single(m => (string)m["Code"] == "TST");
            Assert.Equal(new[] { "First", "Second" }, menu["Items"].Select(i => (string)i["Text"]));
            Assert.Equal("T/First.aspx", (string)menu["Items"][0]["Url"]);
            Assert.Equal("首页", (string)JArray.Parse(browser.Portal("GetTabs"))[0]["Text"]);
            Assert.Equal(new[] { "Second", "TST02", "T/Second.aspx" }, JArray.Parse(browser.Portal("GetOftenUseTable"))[2].Select(v => (string)v));
            Assert.Equal("true", browser.Portal("InsertHistroy", "{\"url\":\"T/First.aspx\",\"text\":\"First\",\"code\":\"TST01\"}"));
            Assert.Equal("[[\"T/First.aspx\",\"First\",\"TST01\"]]", browser.Portal("GetHistroyTable"));
            Assert.Equal("2", browser.Portal("GetUnReadMsgCount"));
        }

        [Fact]
        public void FunctionLocksFollowTabsAndLogoutClosesTheGate()
        {
            SiteFixture.Sql("insert into eap_functionlist (functiontag, menucode) values ('TSTF1', 'TST01'), ('TSTF2', 'TST02')");
            SiteFixture.Sql("insert into eap_mutexcontent (functiontag, mutexfunction) values ('TSTF1', 'TSTF2')");
            var alice = new Browser();
            var bob = new Browser();
            Assert.True(alice.SignIn(SiteFixture.UserA, SiteFixture.Password));
            Assert.True(bob.SignIn(SiteFixture.UserB, SiteFixture.Password));
            string first = "{\"munCode\":\"TST01\",\"requestUrl\":\"T/First.aspx?taskid=ta\"}", second = "{\"munCode\":\"TST02\",\"requestUrl\":\"T/Second.aspx?taskid=tb\"}";

            // Alice opens the TST01 tab first, so she holds the lock; an empty JSON string means
            // no conflict.
            Assert.Equal("\"\"", alice.Portal("CreatetabBeforeCheck", "{\"requestUrl\":\"T/First.aspx?taskid=ta\",\"munCode\":\"TST01\"}"));
            Assert.Equal("\"\"", alice.Portal("GetMutexInfo", first));
            // Bob asks for the excluded TST02 and gets a reply that names alice.
            Assert.Contains("tstalice", bob.Portal("GetMutexInfo", second));
            // Closing alice's tab releases TSTF1, which lets bob in; alice in turn then sees bob's
            // lock.
            Assert.Equal("true", alice.Portal("ClearMutexAsCloseTab", "{\"mnuCode\":\"TST01\",\"requestUrl\":\"T/First.aspx?taskid=ta\"}"));
            Assert.Equal("\"\"", bob.Portal("GetMutexInfo", second));
            Assert.Contains("tstbob", alice.Portal("GetMutexInfo", first));

            // Bob signing out drops his lock as well, and his later calls get the not-signed-in
            // reply.
            Assert.Equal("true", bob.Portal("UnRegisterPage"));
            Assert.Equal("\"\"", alice.Portal("GetMutexInfo", first));
            Assert.Contains("没有登录", bob.Portal("GetMutexInfo", second));
            Assert.Contains("没有登录", bob.Text("default.aspx"));
        }
    }
}
