/*
 * Drives the store card and store list controllers over ajax with a signed-in browser, on rows
 * each test first deletes and inserts by SQL under its own id prefix, so that a test can run again
 * on the same database. Search, Export, GetTreeData and TreeNodeClick answers are read as JSON
 * from MemberCardTests.Act. The search dialog is posted through PostSearch, and the list's later
 * Search, Export and TreeNodeClick calls apply the condition it kept for that user, so a test that
 * posts a narrowing condition posts empty values afterwards.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Site.Tests;
using Xunit;

namespace Pages4.Tests
{
    /// <summary>082's store card and list: a store made under the marketing organisation chosen in the tree, then found by the
    /// list under that organisation (its own SQL joins the store's detail rows) and not under another; the list's export.</summary>
    [Collection("site")]
    public class StoreTests
    {
        /// <summary>
        /// The store card's controller: New takes the tree node the card was opened from, and Save
        /// takes the edited DTO.
        /// </summary>
        private const string Card = "ajaxpro/Ufida.T.AA.DR.LANVAVIA.StoreEdit,Ufida.T.AA.DR.LANVAVIA.ashx";
        /// <summary>
        /// The store list's controller, on which Search, Export, GetTreeData and TreeNodeClick are
        /// called.
        /// </summary>
        private const string List = "ajaxpro/Ufida.T.AA.DR.LANVAVIA.StoreList,Ufida.T.AA.DR.LANVAVIA.ashx";

        /// <summary>
        /// A store saved under a branch is found by searching the branch's head office, so the
        /// list's search reaches an organisation's children.
        /// </summary>
        [Fact]
        public void StoreIsSavedUnderItsOrganisationAndListed()
        {
            // The head office 'tst-13hq' has one child 'tst-13br', while 'tst-13other' has no
            // parent, which gives a node outside the branch's tree for the negative search.
            SiteFixture.Sql("delete from aa_dr_store where id like 'tst-13%'; delete from aa_dr_store_pos where id like 'tst-13%'; delete from aa_marketingorgan where id like 'tst-13%';"
                + " insert into aa_marketingorgan (id, code, name, isheaderquaters) values ('tst-13hq', 'T13HQ', 'Head', 1);"
                + " insert into aa_marketingorgan (id, code, name, idparent) values ('tst-13br', 'T13BR', 'Branch', 'tst-13hq'), ('tst-13other', 'T13OT', 'Other', null)");
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));

            // New with a NodeValue is the card opened from a tree node: the DTO comes back with
            // its organisation already set to that node.
            JObject store = (JObject)MemberCardTests.Act(browser, Card, "New", new { NodeValue = "tst-13br" })["Data"];
            Assert.Equal("tst-13br", (string)store["IdmarketingOrgan"]);
            store["ID"] = "tst-13st";
            store["Code"] = "T13ST";
            store["Name"] = "Corner shop";
            // The store type is set as an enumeration reference that carries only its Id.
            store["StoreType"] = new JObject { { "Id", "Store" } };
            Assert.Equal("Corner shop", (string)MemberCardTests.Act(browser, Card, "Save", new { dto = store, PostSaveAction = "" })["Data"]["Name"]);
            // Two detail rows for the one store: the list's SQL joins them, so the store must
            // still come out as a single row, which the one-element array below checks.
            SiteFixture.Sql("insert into aa_dr_store_pos (id, idstoredto, code) values ('tst-13p1', 'tst-13st', 'P1'), ('tst-13p2', 'tst-13st', 'P2')");

            // Searching the parent 'tst-13hq' gives exactly one "T13ST", even though the store was
            // saved under the child and has two joined detail rows.
            Assert.Equal(new[] { "T13ST" }, ((JArray)MemberCardTests.Act(browser, List, "Search", new { NodeValue = "tst-13hq" })["Data"]["DataTable"]).Select(r => (string)r["code"]));
            Assert.Empty((JArray)MemberCardTests.Act(browser, List, "Search", new { NodeValue = "tst-13other" })["Data"]["DataTable"]);
            // GetTreeData at the root, level 0, shows each organisation as its code and name
            // separated by a space.
            Assert.Contains("T13HQ Head", MemberCardTests.Act(browser, List, "GetTreeData", new { value = "root", level = 0 })["Data"].ToString());
        }

        /// <summary>The list's Export takes the search panel's condition, which with no condition given is the enabled stores.</summary>
        [Fact]
        public void ExportGivesTheStoresOfTheSearchPanelsCondition()
        {
            // One enabled and one disabled store; with no condition posted, Export keeps only the
            // enabled one.
            SiteFixture.Sql("delete from aa_dr_store where id like 'tst-35%'; insert into aa_dr_store (id, code, name, storetype, disabled) values"
                + " ('tst-35on', 'T35ON', 'Open', 'Store', 0), ('tst-35off', 'T35OFF', 'Closed', 'Store', 1)");
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));

            // Export answers an array of store objects whose codes are read from "Code", unlike
            // Search's "code".
            JToken exported = MemberCardTests.Act(browser, List, "Export", new { VoucherName = "Store" })["Data"];
            Assert.Contains(exported, s => (string)s["Code"] == "T35ON");
            Assert.DoesNotContain(exported, s => (string)s["Code"] == "T35OFF");
        }

        /// <summary>The store search dialog keeps the code posted to it as its user's current plan: the list's Search and Export give
        /// that store alone, another user's list all; a distribution way posted gives its store; posted empty values give all again.</summary>
        [Fact]
        public void SearchDialogKeepsThePostedCodeForItsUser()
        {
            // T40A carries the distribution way 'tst-40way' and T40B none; only codes that start
            // with "T40" are compared, so stores made by other tests don't matter.
            SiteFixture.Sql("delete from aa_dr_store where id like 'tst-40%'; insert into aa_dr_store (id, code, name, storetype, disabled, branchdistributionway) values"
                + " ('tst-40a', 'T40A', 'Ash', 'Store', 0, 'tst-40way'), ('tst-40b', 'T40B', 'Birch', 'Store', 0, null)");
            var alice = new Browser();
            Assert.True(alice.SignIn(SiteFixture.UserA, SiteFixture.Password));
            // A second user, whose list must not be narrowed by the first user's posted condition.
            var bob = new Browser();
            Assert.True(bob.SignIn(SiteFixture.UserB, SiteFixture.Password));
            // Searches from the root node, as when no tree node was clicked, and keeps only this
            // test's codes.
            Func<Browser, string[]> found = b => ((JArray)MemberCardTests.Act(b, List, "Search", new { NodeValue = "root", ClickNode = "false" })["Data"]["DataTable"])
                .Select(r => (string)r["code"]).Where(c => c.StartsWith("T40")).ToArray();

            // Posting an empty name with the code T40B makes that code alice's current condition.
            PostSearch(alice, "mId=AA1000&SearchName=StoreList", "StoreDTO.Name=&StoreDTO.Code=T40B");
            Assert.Equal(new[] { "T40B" }, found(alice));
            // Export reads the same condition that was kept for the user as Search.
            Assert.Equal(new[] { "T40B" }, MemberCardTests.Act(alice, List, "Export", new { VoucherName = "Store" })["Data"].Select(r => (string)r["Code"]).Where(c => c.StartsWith("T40")));
            Assert.Equal(new[] { "T40A", "T40B" }, found(bob));
            // A new post replaces the kept condition rather than adding to it: the code goes back
            // to empty and only the distribution way narrows the list, so T40B drops out and T40A
            // appears.
            PostSearch(alice, "mId=AA1000&SearchName=StoreList", "StoreDTO.BranchDistributionWay.ID=tst-40way&StoreDTO.Code=");
            Assert.Equal(new[] { "T40A" }, found(alice));
            // All fields posted empty give both stores again, and they also leave alice's list
            // unnarrowed for later tests.
            PostSearch(alice, "mId=AA1000&SearchName=StoreList", "StoreDTO.Name=&StoreDTO.Code=&StoreDTO.BranchDistributionWay.ID=");
            Assert.Equal(new[] { "T40A", "T40B" }, found(alice));
        }

        /// <summary>After the search dialog the list page (SearchStyle=Advanced) sends a tree click with that style: the node's stores that
        /// the dialog's condition keeps.</summary>
        [Fact]
        public void TreeClickAfterTheSearchDialogGivesTheNodesMatchingStores()
        {
            // T40T1 and T40T2 are under the branch, while T40T3 is named Birch but has no
            // organisation, so the node and the name each rule out one store.
            SiteFixture.Sql("delete from aa_dr_store where id like 'tst-40t%'; delete from aa_marketingorgan where id = 'tst-40tb';"
                + " insert into aa_marketingorgan (id, code, name) values ('tst-40tb', 'T40TB', 'Branch');"
                + " insert into aa_dr_store (id, code, name, storetype, disabled, idmarketingorgan) values ('tst-40t1', 'T40T1', 'Ash', 'Store', 0, 'tst-40tb'),"
                + " ('tst-40t2', 'T40T2', 'Birch', 'Store', 0, 'tst-40tb'), ('tst-40t3', 'T40T3', 'Birch', 'Store', 0, null)");
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));

            PostSearch(browser, "mId=AA1000&SearchName=StoreList", "StoreDTO.Code=&StoreDTO.Name=Birch");
            // The click on the branch keeps only the store that is both under the node and named
            // Birch: T40T1 fails on the name and T40T3 on the node.
            Assert.Equal(new[] { "T40T2" }, MemberCardTests.Act(browser, List + "?sysId=AADR&mId=AA1000&SearchStyle=Advanced&FinishSearch=true", "TreeNodeClick",
                new { nodeId = "tst-40tb", searchStyle = "Advanced", PageIndex = 1, PageSize = 20 })["Data"]["DataTable"].Select(r => (string)r["code"]));
            // Clears the name condition so that later lists of this user aren't filtered by it.
            PostSearch(browser, "mId=AA1000&SearchName=StoreList", "StoreDTO.Name=");
        }

        /// <summary>Posts the search dialog as a browser does.</summary>
        internal static void PostSearch(Browser browser, string query, string values)
        {
            // The query names the menu and the search, as in mId=AA1000&SearchName=StoreList; the
            // values are the dialog's fields, form-encoded, and a field posted empty is cleared.
            browser.PostBack("BAPView/Search.aspx?sysId=AADR&" + query, values);
        }
    }
}
