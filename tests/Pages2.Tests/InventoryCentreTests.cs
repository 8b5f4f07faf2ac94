/*
 * Checks the inventory centre page together with its controller. Each test seeds classes and items
 * under ids built from a random eight-character key, which avoids clashes with other runs without
 * needing any cleanup. Tree loading and node clicks go through the controller's
 * ExecuteAjaxActionInternal with an action name and data.
 */
using System;
using Site.Tests;
using Xunit;

namespace Pages2.Tests
{
    /// <summary>030 BaseInfo/InventoryCentre.aspx: the page's view set names 097's InventoryCentreController, which runs over the page.</summary>
    [Collection("site")]
    public class InventoryCentreTests
    {
        /// <summary>
        /// Assembly-qualified name of the controller, used as the AjaxPro type.
        /// </summary>
        private const string Controller = "Ufida.T.ST.Report.LANVAVIA.InventoryCentreController,Ufida.T.ST.Report.LANVAVIA";

        [Fact]
        public void TheClassTreeIsDrawnAndAClickOnAClassListsItsItemsAndOnAnItemLoadsItsCard()
        {
            string k = Guid.NewGuid().ToString("N").Substring(0, 8);
            // The first parameter is the class id and code, the second the item's; the top class
            // is its own inid at depth 1.
            SiteFixture.Sql("insert into aa_inventoryclass (id, code, name, depth, inid) values (@p0, @p0, 'tree top', 1, @p0);"
                + " insert into aa_inventory (id, code, name, idinventoryclass) values (@p1, @p1, 'tree item', @p0)", "t" + k, "ti" + k);
            Browser browser = Pages.SignedIn();

            // Tree entries show code, two spaces and name; a class is not a leaf.
            Assert.Contains("<li data-value=\"t" + k + "\" data-leaf=\"false\">t" + k + "  tree top</li>", browser.Text("BaseInfo/InventoryCentre.aspx"));
            // Expanding the class at level 1 lists its item as a leaf with the same text layout.
            Assert.Contains("\"Text\":\"ti" + k + "  tree item\",\"Value\":\"ti" + k + "\",\"IsLeaf\":true",
                browser.Ajax(Controller, "ExecuteAjaxActionInternal", "{\"action\":\"GetTreeData\",\"data\":{\"value\":\"t" + k + "\",\"level\":1}}"));
            // Clicking an item leaf loads its card, whose Name field is checked.
            Assert.Contains("\"Name\":\"tree item\"", browser.Ajax(Controller, "ExecuteAjaxActionInternal", "{\"action\":\"TreeNodeClick\",\"data\":{\"NodeId\":\"ti" + k + "\",\"IsLeaf\":true}}"));
        }

        [Fact]
        public void InventoryCentreRunsItsControllerWhichFindsTheClassesOfAnItem()
        {
            string k = Guid.NewGuid().ToString("N").Substring(0, 8);
            // The sub-class's inid is its parent's id, an underscore and its own id, so for key k
            // it reads c1k_c2k.
            SiteFixture.Sql("insert into aa_inventoryclass (id, code, name, depth, inid) values (@p0, @p0, 'top', 1, @p0), (@p1, @p1, 'sub', 2, @p0 || '_' || @p1);"
                + " insert into aa_inventory (id, code, name, idinventoryclass) values (@p2, @p2, 'item', @p1)", "c1" + k, "c2" + k, "i" + k);
            Browser browser = Pages.SignedIn();

            Assert.Contains("业务情况", browser.Text("BaseInfo/InventoryCentre.aspx"));
            // The classes of item ik come back in path order, top class first.
            Assert.Equal("[\"c1" + k + "\",\"c2" + k + "\"]", browser.Ajax(Controller, "GetPartnerClassInId", "{\"idPartner\":\"i" + k + "\"}"));
        }
    }
}
