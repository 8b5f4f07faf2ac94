using Site.Tests;
using Xunit;

namespace Pages2.Tests
{
    /// <summary>040 RefDataSelect and 041 RefTreeSelect in the reference page the references name (CommonPage/RefPage.aspx), on a
    /// reference of the IDE's reference card (eap_refset): items by class.</summary>
    [Collection("site")]
    public class RefPagesTests
    {
        private const string Data = "ajaxpro/CommonPage_RefDataSelect,App_Web_refdataselect.ashx", Tree = "ajaxpro/CommonPage_RefTreeSelect,App_Web_reftreeselect.ashx";

        public RefPagesTests()
        {
            SiteFixture.Sql("delete from eap_refset where id like 'tst14%'; delete from eap_dto where id like 'tst14%'; delete from aa_inventoryclass where id like 'tst14%';"
                + " delete from aa_inventory where id like 'tst14-r%'; delete from eap_usercolumnset where solutionid = 'tst14-rs';"
                + " delete from eap_columnset where solutionid = 'tst14-rs'; delete from eap_columnsetsolution where id = 'tst14-rs';"
                + " insert into eap_dto (id, name, title, tablename) values ('tst14-de', 'Tst14ItemDTO', 'Items', 'aa_inventory'), ('tst14-dc', 'Tst14ClassDTO', 'Classes', 'aa_inventoryclass');"
                + " insert into eap_columnsetsolution (id, name) values ('tst14-rs', 'RefTst14ItemDTO');"
                + " insert into eap_columnset (id, solutionid, colpos, field, caption, display, issystem, width) values ('tst14-r1', 'tst14-rs', 1, 'Code', 'Code', 1, 0, 80),"
                + " ('tst14-r2', 'tst14-rs', 2, 'Name', 'Name', 1, 0, 120), ('tst14-r3', 'tst14-rs', 3, 'Specification', 'Spec', 1, 0, null);"
                + " insert into eap_refset (id, datasourcekey, datasourcename, categorydataid, solutionid, displaytype, categorytree) values"
                + " ('tst14-ref', 'RefTst14ItemDTO', 'Items', 'tst14-de', 'tst14-rs', 1, 'Tst14ClassDTO'), ('tst14-tree', 'RefTst14ClassDTO', 'Classes', null, null, 0, null);"
                + " update eap_refset set treelevelgradefield = 'depth' where id = 'tst14-tree';"
                + " insert into aa_inventoryclass (id, code, name, idparent) values ('tst14-k1', 'T14', 'Hardware', null), ('tst14-k2', 'T1401', 'Bolts', 'tst14-k1');"
                + " insert into aa_inventory (id, code, name, specification, idinventoryclass, disabled) values ('tst14-r1', 'T14-I1', 'Hex bolt', 'M8', 'tst14-k2', 0),"
                + " ('tst14-r2', 'T14-I2', 'Old bolt', 'M6', 'tst14-k2', 1), ('tst14-r3', 'T14-I3', 'Loose part', '', null, 0)");
        }

        /// <summary>040: the items of a class node (the nodes under it included; a disabled one left out) in the reference's columns;
        /// a column the user widens and moves stays so the next time the page opens.</summary>
        [Fact]
        public void DataSelectListsAClassesItemsAndKeepsTheUsersColumnWidthAndOrder()
        {
            Browser browser = Pages.SignedIn();
            Assert.Contains("\"Text\":\"Hardware\",\"Value\":\"T14\",\"IsLeaf\":false", browser.Text(Data, "{\"value\":\"root\",\"vDataSourceKey\":\"RefTst14ItemDTO\","
                + "\"vCategoryTree\":\"Tst14ClassDTO\",\"vWhere\":\"\",\"vstrMode\":\"1.S\",\"strCategoryData\":\"Tst14ItemDTO\"}", "LoadTreeNodes"));
            string items = browser.Text(Data, "{\"strDataSourceKey\":\"RefTst14ItemDTO\",\"strCategoryData\":\"Tst14ItemDTO\",\"strCategoryTree\":\"Tst14ClassDTO\",\"refColumnKey\":\"RefTst14ItemDTO\","
                + "\"strMustShowField\":\"\",\"strCode\":\"T14\",\"strRefText\":\"shorthand#CODE#NAME,\",\"strWhere\":\"\",\"blnLoadAll\":false,\"page\":1,\"pageSize\":20,\"blnIsFirst\":false,"
                + "\"strDBAccount\":\"\",\"strSearch\":\"\",\"strMode\":\"1.S\",\"strEndCodeValues\":\"tst14-k1\",\"strBussCode\":\"\",\"strDisabledControlVale\":\"false\","
                + "\"strRefPopOnlyDisplayEndNode\":\"true\",\"blnRefPopMidNodeAsOpe\":false,\"menuCode\":\"\"}", "GetCategoryData");
            Assert.Contains("TotalCount=\\\"1\\\"", items);
            Assert.Contains("<Code>T14-I1</Code>", items);

            browser.Text(Data, "{\"solutionName\":\"RefTst14ItemDTO\",\"columnName\":\"Name\",\"columnWidth\":200}", "GridColumnResize");
            browser.Text(Data, "{\"solutionName\":\"RefTst14ItemDTO\",\"fromColumn\":\"Specification\",\"toColumn\":\"Code\"}", "GridColumnMove");
            string page = browser.Text("CommonPage/RefPage.aspx?refDataSource=RefTst14ItemDTO&refDisplayMode=TreeList&refText=T14-I");
            Assert.Contains("<tr><th field=\"Specification\" width=\"90px\">Spec</th><th field=\"Code\" width=\"80px\">Code</th><th field=\"Name\" width=\"200px\">Name</th>", page);
            Assert.Contains("<td>T14-I3</td>", page);
            Assert.DoesNotContain("T14-I2", page);
        }

        /// <summary>041: a reference shown as a tree gives its entity's root nodes, then the nodes under one.</summary>
        [Fact]
        public void TreeSelectGivesTheRootsThenTheNodesUnderOne()
        {
            Browser browser = Pages.SignedIn();
            Assert.Contains("tbTreeSlect", browser.Text("CommonPage/RefPage.aspx?refDataSource=RefTst14ClassDTO&refDisplayMode=Tree"));
            string args = "\"blnRunCustomQueryDataSource\":false,\"strRefDataSourceKey\":\"RefTst14ClassDTO\",\"vWhere\":\"\",\"refText\":\"\",\"blnOnlyDisplayName\":\"false\","
                + "\"blnPopOnlySelectLastNode\":\"false\",\"sourcesql\":\"\",\"CustomQueryLevel\":\"false\"}";
            string roots = browser.Text(Tree, "{\"value\":\"root\"," + args, "LoadTreeNodes");
            Assert.Contains("\"Text\":\"T14\\tHardware\",\"Value\":\"tst14-k1\",\"IsLeaf\":false", roots);
            Assert.DoesNotContain("Bolts", roots);
            Assert.Contains("\"Text\":\"T1401\\tBolts\",\"Value\":\"tst14-k2\",\"IsLeaf\":true", browser.Text(Tree, "{\"value\":\"tst14-k1\"," + args, "LoadTreeNodes"));
        }
    }
}
