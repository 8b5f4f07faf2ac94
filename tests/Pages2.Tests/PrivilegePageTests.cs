/*
 * Tests the privilege page's role and user tree and its user checks. The role Clerks holds alice,
 * who is enabled, and bob, who is stopped. Tree values join an id, an enabled state and a kind
 * with '#'. DeleteGroup answers a number per case, and the user checks answer true, false or a
 * message.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Site.Tests;
using Xunit;

namespace Pages2.Tests
{
    [Collection("site")]
    public class PrivilegePageTests
    {
        private const string First = "Ufida.T.Privilege.UI.First,App_Web_first";

        [Fact]
        public void UserTreeListsRolesThenTheirUsersAndGuardsTheProtectedRole()
        {
            // The update sets alice enabled and bob stopped, so the two tree entries differ.
            SiteFixture.Sql("delete from eap_usergroup where groupid like 'tst-role%'; delete from eap_group where id like 'tst-role%'; update eap_user set isstop = 0 where id = @p0; update eap_user set isstop = 1 where id = @p1;"
                + " insert into eap_group (id, name) values ('tst-role1', 'Clerks'); insert into eap_usergroup (userid, groupid) values (@p0, 'tst-role1'), (@p1, 'tst-role1')",
                SiteFixture.IdA, SiteFixture.IdB);
            Pages.Resource("Privilege", "IsStoped");
            Browser browser = Pages.SignedIn();
            Assert.Contains("ajaxpro/Ufida.T.Privilege.UI.First,App_Web_first.ashx", browser.Text("SM/Privilege/First.aspx"));

            // The root request lists roles; a role is never a leaf.
            JArray roots = JArray.Parse(browser.Ajax(First, "LoadTreeNodes", "{\"value\":\"root\"}"));
            JToken role = roots.Single(n => (string)n["Text"] == "Clerks");
            Assert.Equal("tst-role1#Enable#group", (string)role["Value"]);
            Assert.False((bool)role["IsLeaf"]);
            JArray users = JArray.Parse(browser.Ajax(First, "LoadTreeNodes", "{\"value\":\"tst-role1\"}"));
            // Users are listed as code and name, and the stopped one carries the IsStoped text in
            // brackets.
            Assert.Equal(new[] { "tstalice Alice", "tstbob Bob (IsStoped)" }, users.Select(n => (string)n["Text"]));
            // A stopped user's value holds Disable in place of Enable.
            Assert.Equal(SiteFixture.IdB + "#Disable#user", (string)users[1]["Value"]);

            // CheckUser answers true for a role that still has users.
            Assert.Equal("true", browser.Ajax(First, "CheckUser", "{\"groupNum\":\"tst-role1\"}"));
            // The fixed group id answers 3 and is not deleted, while the new role answers 1 and is
            // removed.
            Assert.Equal("3", browser.Ajax(First, "DeleteGroup", "{\"GroupID\":\"cb7cab4a-c9c4-4350-ac2a-c7ae2a4a4d20\"}"));
            Assert.Equal("1", browser.Ajax(First, "DeleteGroup", "{\"GroupID\":\"tst-role1\"}"));
            // After its deletion, ExistedGroupName answers false for the role.
            Assert.Equal("false", browser.Ajax(First, "ExistedGroupName", "{\"groupID\":\"tst-role1\"}"));
        }

        [Fact]
        public void UserChecksTellAnUnknownIdAndRefuseDeletingAUserWithOpenWorkflowTasks()
        {
            // An unhandled workflow task is seeded for bob only.
            SiteFixture.Sql("delete from eap_wftask where id = 'tst-task'; insert into eap_wftask (id, userid, handled) values ('tst-task', @p0, 0)", SiteFixture.IdB);
            Browser browser = Pages.SignedIn();

            // An id absent from eap_user answers false.
            Assert.Equal("true", browser.Ajax(First, "CheckUserExist", "{\"userId\":\"" + SiteFixture.IdB + "\"}"));
            Assert.Equal("false", browser.Ajax(First, "CheckUserExist", "{\"userId\":\"5e000000-0000-0000-0000-0000000000ff\"}"));
            // Bob's open task makes DelBeforeChecked return a message; alice, who has none, gets
            // an empty string.
            Assert.Equal("\"该用户还有未处理的工作流任务\"", browser.Ajax(First, "DelBeforeChecked", "{\"userId\":\"" + SiteFixture.IdB + "\"}"));
            Assert.Equal("\"\"", browser.Ajax(First, "DelBeforeChecked", "{\"userId\":\"" + SiteFixture.IdA + "\"}"));
        }
    }
}
