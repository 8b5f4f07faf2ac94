using System;
using Site.Tests;
using Xunit;

namespace Pages2.Tests
{
    /// <summary>The inventory reference the program ships (RefInventoryDTO, by class): 030's reference box, and 040 RefDataSelect and 041
    /// RefTreeSelect in the reference page it opens (CommonPage/RefPage.aspx).</summary>
    [Collection("site")]
    public class RefPagesTests
    {
        private const string Data = "ajaxpro/CommonPage_RefDataSelect,App_Web_refdataselect.ashx", Tree = "ajaxpro/CommonPage_RefTreeSelect,App_Web_reftreeselect.ashx";
        private readonly string k = Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>A class (k1) with a class under it (k2) holding two items, one of them disabled, and an item of no class.</summary>
        public RefPagesTests()
        {
            SiteFixture.Sql("insert into aa_inventoryclass (id, code, name, idparent, depth) values (@p0 || 'k1', @p0, 'Hardware', null, 1), (@p0 || 'k2', @p0 || '01', 'Bolts', @p0 || 'k1', 2);"
                + " insert into aa_inventory (id, code, name, specification, idinventoryclass, disabled) values (@p0 || 'i1', @p0 || '-I1', 'Hex bolt', 'M8', @p0 || 'k2', 0),"
                + " (@p0 || 'i2', @p0 || '-I2', 'Old bolt', 'M6', @p0 || 'k2', 1), (@p0 || 'i3', @p0 || '-I3', 'Loose part', '', null, 0)", k);
        }

        /// <summary>030: the inventory box names the reference and its drop-down grid's columns.</summary>
        [Fact]
        public void InventoryCentresBoxNamesTheInventoryReferenceAndItsDropDownColumns()
        {
            string page = Pages.SignedIn().Text("BaseInfo/InventoryCentre.aspx");

            Assert.Contains("refDataSource=\"RefInventoryDTO\" refObject=\"InventoryDTO\" dropDownPanelID=\"DropDownGrid1\" refDropDownFields=\"Code:存货编码,Name:存货名称,Specification:规格型号\"", page);
            Assert.Contains("<div id=\"DropDownGrid1\" allRefDropDownFields=\"Code,Name,Specification,\">", page);
        }

        /// <summary>040: the items of a class node (the nodes under it included; a disabled one left out) in the reference's columns; a
        /// column the user widens and moves stays so the next time the page opens.</summary>
        [Fact]
        public void DataSelectListsAClassesItemsAndKeepsTheUsersColumnWidthAndOrder()
        {
            SiteFixture.Sql("delete from eap_usercolumnset where userid = @p0 and solutionid = 'columnset-ref-inventory'", SiteFixture.UserB);
            Browser browser = Pages.SignedIn(SiteFixture.UserB);
            Assert.Contains("\"Text\":\"Hardware\",\"Value\":\"" + k + "\",\"IsLeaf\":false", browser.Text(Data, "{\"value\":\"root\",\"vDataSourceKey\":\"RefInventoryDTO\","
                + "\"vCategoryTree\":\"InventoryClassDTO\",\"vWhere\":\"\",\"vstrMode\":\"1.S\",\"strCategoryData\":\"InventoryDTO\"}", "LoadTreeNodes"));
            string items = browser.Text(Data, "{\"strDataSourceKey\":\"RefInventoryDTO\",\"strCategoryData\":\"InventoryDTO\",\"strCategoryTree\":\"InventoryClassDTO\",\"refColumnKey\":\"RefInventoryDTO\","
                + "\"strMustShowField\":\"\",\"strCode\":\"" + k + "\",\"strRefText\":\"shorthand#CODE#NAME,\",\"strWhere\":\"\",\"blnLoadAll\":false,\"page\":1,\"pageSize\":20,\"blnIsFirst\":false,"
                + "\"strDBAccount\":\"\",\"strSearch\":\"\",\"strMode\":\"1.S\",\"strEndCodeValues\":\"" + k + "k1\",\"strBussCode\":\"\",\"strDisabledControlVale\":\"false\","
                + "\"strRefPopOnlyDisplayEndNode\":\"true\",\"blnRefPopMidNodeAsOpe\":false,\"menuCode\":\"\"}", "GetCategoryData");
            Assert.Contains("TotalCount=\\\"1\\\"", items);
            Assert.Contains("<Code>" + k + "-I1</Code>", items);

            browser.Text(Data, "{\"solutionName\":\"RefInventoryDTO\",\"columnName\":\"Name\",\"columnWidth\":200}", "GridColumnResize");
            browser.Text(Data, "{\"solutionName\":\"RefInventoryDTO\",\"fromColumn\":\"Specification\",\"toColumn\":\"Code\"}", "GridColumnMove");
            string page = browser.Text("CommonPage/RefPage.aspx?refDataSource=RefInventoryDTO&refDisplayMode=TreeList&refText=" + k);
            Assert.Contains("<tr><th field=\"Specification\" width=\"90px\">规格型号</th><th field=\"Code\" width=\"90px\">存货编码</th><th field=\"Name\" width=\"200px\">存货名称</th>", page);
            Assert.Contains("<td>" + k + "-I3</td>", page);
            Assert.DoesNotContain(k + "-I2", page);
        }

        /// <summary>040: the search text is data: one holding a quote and a dot gives the item whose code holds it.</summary>
        [Fact]
        public void DataSelectFindsTheItemWhoseCodeHoldsTheSearchTextsQuote()
        {
            SiteFixture.Sql("insert into aa_inventory (id, code, name) values (@p0 || 'q1', @p0 || '.O''Neil', 'Neil bolt'), (@p0 || 'q2', @p0 || '.ONeil', 'Plain bolt')", k);
            string page = Pages.SignedIn().Text("CommonPage/RefPage.aspx?refDataSource=RefInventoryDTO&refDisplayMode=TreeList&refText=" + Uri.EscapeDataString(k + ".O'Neil"));
            Assert.Contains("<td>" + k + ".O&#39;Neil</td>", page);
            Assert.DoesNotContain("Plain bolt", page);
        }

        /// <summary>040: the popup's quick search is data too: a text holding a quote gives the item whose name holds it.</summary>
        [Fact]
        public void DataSelectsQuickSearchFindsTheItemWhoseNameHoldsTheTextsQuote()
        {
            SiteFixture.Sql("insert into aa_inventory (id, code, name, idinventoryclass) values (@p0 || 'q1', @p0 || '-Q1', 'O''Neil bolt', @p0 || 'k2')", k);
            string items = Pages.SignedIn().Text(Data, "{\"strDataSourceKey\":\"RefInventoryDTO\",\"strCategoryData\":\"InventoryDTO\",\"strCategoryTree\":\"InventoryClassDTO\",\"refColumnKey\":\"RefInventoryDTO\","
                + "\"strMustShowField\":\"\",\"strCode\":\"\",\"strRefText\":\"shorthand#CODE#NAME,O'Neil\",\"strWhere\":\"\",\"blnLoadAll\":false,\"page\":1,\"pageSize\":20,\"blnIsFirst\":false,"
                + "\"strDBAccount\":\"\",\"strSearch\":\"\",\"strMode\":\"1.S\",\"strEndCodeValues\":\"" + k + "k1\",\"strBussCode\":\"\",\"strDisabledControlVale\":\"false\","
                + "\"strRefPopOnlyDisplayEndNode\":\"true\",\"blnRefPopMidNodeAsOpe\":false,\"menuCode\":\"\"}", "GetCategoryData");
            Assert.Contains("TotalCount=\\\"1\\\"", items);
            Assert.Contains("<Code>" + k + "-Q1</Code>", items);
        }

        /// <summary>041: the reference as a tree gives the root classes, then the classes under one, then the items of a class.</summary>
        [Fact]
        public void TreeSelectGivesTheClassesThenTheItemsOfAClass()
        {
            Browser browser = Pages.SignedIn();
            Assert.Contains("tbTreeSlect", browser.Text("CommonPage/RefPage.aspx?refDataSource=RefInventoryDTO&refDisplayMode=Tree"));
            string args = "\"blnRunCustomQueryDataSource\":false,\"strRefDataSourceKey\":\"RefInventoryDTO\",\"vWhere\":\"\",\"refText\":\"\",\"blnOnlyDisplayName\":\"false\","
                + "\"blnPopOnlySelectLastNode\":\"false\",\"sourcesql\":\"\",\"CustomQueryLevel\":\"false\"}";
            string roots = browser.Text(Tree, "{\"value\":\"root\"," + args, "LoadTreeNodes");
            Assert.Contains("\"Text\":\"" + k + "\\tHardware\",\"Value\":\"InventoryClassDTO:" + k + "k1\",\"IsLeaf\":false", roots);
            Assert.DoesNotContain("Bolts", roots);
            Assert.Contains("\"Text\":\"" + k + "01\\tBolts\",\"Value\":\"InventoryDTO:" + k + "k2\",\"IsLeaf\":false", browser.Text(Tree, "{\"value\":\"InventoryClassDTO:" + k + "k1\"," + args, "LoadTreeNodes"));
            string items = browser.Text(Tree, "{\"value\":\"InventoryDTO:" + k + "k2\"," + args, "LoadTreeNodes");
            Assert.Contains("\"Text\":\"" + k + "-I1\\tHex bolt\",\"Value\":\"InventoryDTO:" + k + "i1\",\"IsLeaf\":true", items);
            Assert.DoesNotContain("Old bolt", items);
        }
    }
}
