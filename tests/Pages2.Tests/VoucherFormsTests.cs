/*
 * Builds voucher templates directly in the eap_voucher tables and checks how template-driven pages
 * lay them out. The pages are the free-items form with its read-only head fields and grid columns,
 * the inventory batch update that rewrites a field of aa_inventory, and print design opening the
 * default print template. Each test calls Template first and then fetches the page signed in. The
 * batch test reads the stored result back through Specification.
 */
using Site.Tests;
using Ufida.T.EAP.Dal;
using Xunit;

namespace Pages2.Tests
{
    /// <summary>Pages laid out from voucher templates: 024 FreeItemsEdit, 029 InventoryBatchUpdate; 037 PrintDesign with 019/020 in it.</summary>
    [Collection("site")]
    public class VoucherFormsTests
    {
        /// <summary>A template of head fields ("name:controltype") and, when columns are given, a grid "Items" of them; ids are the prefix and 0-9.</summary>
        private static void Template(string prefix, string name, string[] fields, params string[] columns)
        {
            // Controls, columns and the table are cleared by voucher id, and the voucher by id or
            // by name, so no leftover template of the same name can also match. The 35-character
            // prefix plus one digit makes a 36-character GUID: the voucher is prefix+"0" and its
            // single table "Items" is prefix+"1".
            SiteFixture.Sql("delete from eap_vouchercontrols where voucherid = @p0; delete from eap_vouchertablecolumn where voucherid = @p0;"
                + " delete from eap_vouchertable where voucherid = @p0; delete from eap_voucher where id = @p0 or name = @p1;"
                + " insert into eap_voucher (id, name, title) values (@p0, @p1, @p1); insert into eap_vouchertable (id, voucherid, name, tabletype) values (@p2, @p0, 'Items', 'Table')",
                prefix + "0", name, prefix + "1");
            // Head field i gets id prefix+(2+i) and ctlindex i. The text before the colon serves
            // as name, fieldname and title, and the text after it is the control type. For
            // example, the third field "MainUnit:RefComboBox" gets id prefix+"4". Ids stay one
            // digit only up to six fields.
            for (int i = 0; i < fields.Length; i++)
                SiteFixture.Sql("insert into eap_vouchercontrols (id, voucherid, name, fieldname, title, ctlindex, controltype) values (@p0, @p1, @p2, @p2, @p2, @p3, @p4)",
                    prefix + (2 + i), prefix + "0", fields[i].Split(':')[0], i, fields[i].Split(':')[1]);
            // Column i gets id prefix+(8+i), so the digits 8 and 9 leave room for two columns.
            for (int i = 0; i < columns.Length; i++)
                SiteFixture.Sql("insert into eap_vouchertablecolumn (id, tableid, voucherid, name, fieldname, title, colindex, columntype) values (@p0, @p1, @p2, @p3, @p3, @p3, @p4, @p5)",
                    prefix + (8 + i), prefix + "1", prefix + "0", columns[i].Split(':')[0], i, columns[i].Split(':')[1]);
        }

        [Fact]
        public void FreeItemsFormShowsTheTemplateReadOnlyWhereTheCodeSaysAndItsGridColumns()
        {
            // Four head fields and two columns are seeded. Code and MainUnit are expected
            // read-only and Memo editable, although the template sets no such flag, so the page
            // decides this itself.
            Template("7e500000-0000-0000-0000-00000000010", "FreeItemsInput", new[] { "Code:TextBox", "Name:TextBox", "MainUnit:RefComboBox", "Memo:TextBox" },
                "FreeItem0:RefComboBox", "Quantity:TextBox");
            string page = Pages.SignedIn().Text("CommonPage/FreeItemsEdit.aspx");

            Assert.Contains("afterLoadVoucher=\"AfterLoadGrid\"", page);
            Assert.Contains("<input id=\"Code\" type=\"text\" name=\"Code\" value=\"\" readonly=\"readonly\" />", page);
            Assert.Contains("name=\"MainUnit\" value=\"\" readonly=\"readonly\" refDataSource", page);
            Assert.Contains("<input id=\"Memo\" type=\"text\" name=\"Memo\" value=\"\" />", page);
            // The free-item column renders hidden, while Quantity renders visible.
            Assert.Contains("<th field=\"FreeItem0\" hidden kind=\"RefComboColumn\"", page);
            Assert.Contains("<th field=\"Quantity\" kind=\"TextBoxColumn\"", page);
        }

        [Fact]
        public void BatchUpdateSetsTheFieldOfTheInventoriesAndRefusesAMissingItem()
        {
            Template("7e500000-0000-0000-0000-00000000020", "InventoryBatchUpdate", new[] { "UpdateItem:RefComboBox", "Specification:TextBox", "rbtnUpdateSelected:RadioButton" });
            Pages.Resource("AA", "InventoryBatchUpdateError01", "BatchUpdateOK");
            // Both inventories start with specification M4, so each post can be judged by whether
            // that value changed.
            SiteFixture.Sql("delete from aa_inventory where id like 'tst-bu%'; insert into aa_inventory (id, code, name, specification) values ('tst-bu1', 'BU1', 'Bolt', 'M4'), ('tst-bu2', 'BU2', 'Nut', 'M4')");
            Browser browser = Pages.SignedIn();
            const string path = "BaseInfo/InventoryBatchUpdate.aspx";

            // Each post follows a fresh GET. An empty UpdateItem must be refused with the error
            // resource, leaving M4 in place.
            string refused = browser.PostBack(path, browser.Text(path), "UpdateItem=&Specification=M8&SimpleSearchButton=x");
            Assert.Contains("MessageBox.Alert('d','InventoryBatchUpdateError01'", refused);
            Assert.Equal("M4", Specification("tst-bu1"));
            // With an update item chosen, M8 is written to every test inventory, not just to one.
            string done = browser.PostBack(path, browser.Text(path), "UpdateItem=23B65099-5CED-4E77-8740-6D40CD621D97&Specification=M8&SimpleSearchButton=x");
            Assert.Contains("MessageBox.Alert('d','BatchUpdateOK'", done);
            Assert.Equal("M8", Specification("tst-bu1"));
            Assert.Equal("M8", Specification("tst-bu2"));
        }

        private static string Specification(string id)
        {
            // Reads straight from the database rather than through the page, so it shows what the
            // post actually stored.
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("id", id);
            return (string)session.findValue("select specification from aa_inventory where id = @id");
        }

        [Fact]
        public void PrintDesignOpensTheDefaultTemplateWithTheDetailAndColumnPickers()
        {
            Template("7e500000-0000-0000-0000-00000000030", "TstPrinted", new[] { "Code:TextBox" });
            // One default print template is seeded for the voucher, and its id must appear in the
            // download link the page builds.
            SiteFixture.Sql("delete from eap_printtemplate where vouchername = 'TstPrinted'; insert into eap_printtemplate (id, vouchername, title, isdefault) values ('tst-pd1', 'TstPrinted', 'Standard', 1)");
            string page = Pages.SignedIn().Text("CommonPage/PrintServices/PrintDesign.aspx?vouchername=TstPrinted");

            Assert.Contains("commonpage/printservices/CellDownLoad.aspx?templateid=tst-pd1", page);
            Assert.Contains("id=\"DetailSetContent1_RowsAdaptive\"", page);
            Assert.Contains("id=\"DoubleSelectList1_leftList\"", page);
        }
    }
}
