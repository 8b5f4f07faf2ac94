/*
 * Seeds a three-level report-type chain and checks that the report manager's LoadTreeNodes returns
 * only a node's direct children, marking each one a leaf when nothing sits under it.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Site.Tests;
using Xunit;

namespace Pages4.Tests
{
    /// <summary>018's report and template manager (FormReport/Default.aspx): the report-type tree is loaded a level at a time.</summary>
    [Collection("site")]
    public class FormReportManagerTests
    {
        [Fact]
        public void TreeLoadsTheSubTypesOfANodeAndMarksTheLeaves()
        {
            // All ids start with f018, so the like 'f018%' delete clears every earlier run.
            const string root = "f0180000-0000-0000-0000-000000000001", parent = "f0180000-0000-0000-0000-000000000002", leaf = "f0180000-0000-0000-0000-000000000003";
            SiteFixture.Sql("delete from eap_reporttype where id like 'f018%'; insert into eap_reporttype (id, idparent, name, issystem, subsysid) values"
                + " (@p0, null, 'Root', 1, 0), (@p1, @p0, 'Ledgers', 0, 0), (@p2, @p1, 'Monthly', 0, 0)", root, parent, leaf);
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));

            JArray nodes = JArray.Parse(browser.Text("ajaxpro/FormReport_Default,App_Web_formreport_default.ashx",
                "{\"value\":\"" + root + "\",\"strType\":\"Template\"}", "LoadTreeNodes"));
            // Root yields Ledgers alone, not Monthly, and Ledgers is no leaf because Monthly is
            // its child.
            Assert.Equal(new[] { "Ledgers" }, nodes.Select(n => (string)n["Text"]));
            Assert.False((bool)nodes[0]["IsLeaf"]);
            nodes = JArray.Parse(browser.Text("ajaxpro/FormReport_Default,App_Web_formreport_default.ashx",
                "{\"value\":\"" + parent + "\",\"strType\":\"Template\"}", "LoadTreeNodes"));
            // Monthly has no children and so is a leaf.
            Assert.True((bool)nodes.Single()["IsLeaf"]);
        }
    }
}
