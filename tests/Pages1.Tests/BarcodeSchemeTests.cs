/*
 * Seeds inventories, their barcodes and a two-item barcode scheme directly in SQL, posts grids of
 * rows to GetCurrBarcode, and then resolves label codes back to inventory names with
 * GetFieldValuebyInv.
 */
using Site.Tests;
using Xunit;

namespace Pages1.Tests
{
    /// <summary>009 BarcodePrint.aspx: the label codes of two inventories, one by its barcode scheme (its fields' values, each to its
    /// length, and the notes that read them back) and one by its plain barcode; the print data then holds both.</summary>
    [Collection("site")]
    public class BarcodeSchemeTests
    {
        [Fact]
        public void LabelsOfTwoInventoriesArePrinted()
        {
            // The deletes run first so the fixed tst-13 IDs insert on every run. Only A13 uses the
            // scheme, whose items Detail_Code and Detail_Batch have lengths 6 and 4, in that
            // sequence.
            SiteFixture.Sql("delete from aa_inventory where id in ('tst-13ia', 'tst-13ib'); delete from aa_invbarcode where id like 'tst-13%';"
                + " delete from aa_invbarcodesolutionitem where idsolution = 'tst-13s'; delete from aa_invbarcodesolution where id = 'tst-13s';"
                + " insert into aa_inventory (id, code, name, islaborcost, idinvbarcodesolution) values ('tst-13ia', 'A13', 'Apple', 0, 'tst-13s'), ('tst-13ib', 'B13', 'Pear', 0, null);"
                + " insert into aa_invbarcode (id, barcode, idinventorydto) values ('tst-13ba', '6900001', 'tst-13ia'), ('tst-13bb', '6900002', 'tst-13ib');"
                + " insert into aa_invbarcodesolution (id, code, name) values ('tst-13s', 'S13', 'Code and batch');"
                + " insert into aa_invbarcodesolutionitem (id, idsolution, name, title, length, sequence) values ('tst-13s1', 'tst-13s', 'Detail_Code', 'Code', 6, 1),"
                + " ('tst-13s2', 'tst-13s', 'Detail_Batch', 'Batch', 4, 2)");
            Browser browser = Pages.SignedIn();
            const string print = "ajaxpro/CommonPage_printservices_BarcodePrint,App_Web_barcodeprint.ashx";
            // The first array names the columns and each later array is one row; B13 has no
            // scheme, and A13 has batch 7.
            const string rows = "[\"ColInvId\",\"Detail_Code\",\"Detail_Batch\",\"InventoryBarCode\"],[\"tst-13ib\",\"B13\",\"\",\"6900002\"],[\"tst-13ia\",\"A13\",\"7\",\"6900001\"]";

            // Each scheme field is zero-padded to its length, A13 to 000A13 and 7 to 0007, giving
            // 000A130007. After the tilde comes one note per field, each ending in a dollar sign.
            Assert.Equal("\"000A130007~000A13: 表示Code。$0007: 表示Batch。$\"", browser.Text(print, "{\"invlist\":[" + rows + "],\"type\":\"barcodeNotes\",\"IsPrint\":true}", "GetCurrBarcode"));
            // The composed code and B13's plain barcode each resolve to their own inventory's
            // name.
            Assert.Equal("\"Apple\"", browser.Text(print, "{\"invtypeValue\":\"000A130007\",\"field\":\"Name\",\"_type\":\"barCode\"}", "GetFieldValuebyInv"));
            Assert.Equal("\"Pear\"", browser.Text(print, "{\"invtypeValue\":\"6900002\",\"field\":\"Name\",\"_type\":\"barCode\"}", "GetFieldValuebyInv"));
        }

        /// <summary>A row whose inventory is not found gets no label: the row before it keeps its own barcode and is printed once.</summary>
        [Fact]
        public void ARowOfAnUnknownInventoryGetsNoLabel()
        {
            SiteFixture.Sql("delete from aa_inventory where id = 'tst-13ic'; delete from aa_invbarcode where id = 'tst-13bc';"
                + " insert into aa_inventory (id, code, name, islaborcost, idinvbarcodesolution) values ('tst-13ic', 'C13', 'Plum', 0, null);"
                + " insert into aa_invbarcode (id, barcode, idinventorydto) values ('tst-13bc', '6900003', 'tst-13ic')");
            Browser browser = Pages.SignedIn();
            const string print = "ajaxpro/CommonPage_printservices_BarcodePrint,App_Web_barcodeprint.ashx";
            const string rows = "[\"ColInvId\",\"InventoryBarCode\"],[\"tst-13ic\",\"6900003\"],[\"tst-13ix\",\"6900009\"]";

            browser.Text(print, "{\"invlist\":[" + rows + "],\"type\":\"Currbarcode\",\"IsPrint\":true}", "GetCurrBarcode");
            Assert.Equal("\"Plum\"", browser.Text(print, "{\"invtypeValue\":\"6900003\",\"field\":\"Name\",\"_type\":\"barCode\"}", "GetFieldValuebyInv"));
            // tst-13ix has no inventory row, so its barcode resolves to an empty string, while the
            // known barcode before it still gives Plum.
            Assert.Equal("\"\"", browser.Text(print, "{\"invtypeValue\":\"6900009\",\"field\":\"Name\",\"_type\":\"barCode\"}", "GetFieldValuebyInv"));
        }
    }
}
