/*
 * Drives the stock document reports through the web report page as a signed-in user and reads the
 * numbers back from the rendered HTML. SiteCollection puts every class marked with the "site"
 * collection onto one shared SiteFixture, which supplies the SQL helper and the sign-in
 * credentials. Column and Rows parse the reportTable markup with regular expressions into sorted
 * strings such as "code:quantity", so each assertion compares whole rows, total row included. Each
 * test seeds vouchers under a random eight-character key, searches by a March date range and the
 * key's item codes, and in a finally block opens the pages again with an empty search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Site.Tests;
using Xunit;

namespace StockReports.Tests
{
    /// <summary>
    /// Test classes marked [Collection("site")] share a single SiteFixture instance and xUnit runs
    /// them one after another, not in parallel.
    /// </summary>
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<SiteFixture>
    {
    }

    /// <summary>The stock document reports (096 Sum/Detail pairs) on the report page, signed in, over the metadata db/reports-stock-documents.sql
    /// ships and the vouchers the tests make.</summary>
    [Collection("site")]
    public class StockDocumentReportPageTests
    {
        /// <summary>The report table's rows, as the text of their cells under the column whose title starts with title (an empty cell
        /// of the total row reads "合计").</summary>
        private static List<string> Column(string page, string title)
        {
            // Singleline lets "." cross newlines, so the lazy match takes the whole table up to
            // its first closing tag; when no table is found, the page's HTML becomes the failure
            // message.
            Match table = Regex.Match(page, "<table id=\"reportTable\".*?</table>", RegexOptions.Singleline);
            Assert.True(table.Success, page);
            List<string> titles = Regex.Matches(table.Value, "<th>(.*?)</th>").Cast<Match>().Select(m => m.Groups[1].Value).ToList();
            // FindIndex takes the first header that starts with title, so a short title matches
            // the first longer header that begins with it; with no match it gives -1 and the cell
            // lookup below throws.
            int column = titles.FindIndex(t => t.StartsWith(title));
            // Skip(1) drops the header row, cells match only as bare <td> tags, and inner tags are
            // stripped from their text; a total row whose cell here is empty yields the total
            // label, which keeps total rows aligned across several columns.
            return Regex.Matches(table.Value, "<tr[^>]*>(.*?)</tr>").Cast<Match>().Skip(1).Select(r => Regex.Matches(r.Groups[1].Value, "<td>(.*?)</td>").Cast<Match>()
                .Select(c => Regex.Replace(c.Groups[1].Value, "<[^>]*>", "")).ToArray()).Select(r => r[0] == "合计" && r[column] == "" ? "合计" : r[column]).ToList();
        }

        /// <summary>Each row as its cells under the titles, joined by ":".</summary>
        private static IEnumerable<string> Rows(string page, params string[] titles)
        {
            List<List<string>> columns = titles.Select(t => Column(page, t)).ToList();
            // Every column is expected to hold as many rows as the first; rows are joined with ":"
            // and sorted ordinally, so the key's lowercase hex codes come before the total row,
            // e.g. "keyA:8.00", "keyB:7.00", then the total.
            return Enumerable.Range(0, columns[0].Count).Select(i => string.Join(":", columns.Select(c => c[i]))).OrderBy(r => r, StringComparer.Ordinal);
        }

        [Theory]
        [InlineData("PurchaseReceive", "RDRecord", "9A2C7C5A-A428-4669-AA40-0AA07758241B")]
        [InlineData("ProductReceive", "RDRecord", "5BC94E04-28DF-4B00-B809-198E3943BE16")]
        [InlineData("DelegateReceive", "RDRecord", "D4BCB761-85B3-4F2B-9F8A-1B2A28C78AC6")]
        [InlineData("OtherReceive", "RDRecord", "71778230-49C1-4C8A-8AFB-1C462CDFB3ED")]
        [InlineData("SaleDispatch", "RDRecord", "BB007F33-C0F0-4A19-8588-1E0E314D1F56")]
        [InlineData("RetailDispatch", "RDRecord", "CE55890B-19DE-45B7-969D-99CAEB47A050")]
        [InlineData("MaterialDispatch", "RDRecord", "8D7408AD-00B4-4B5B-A2EB-1E3E19386C0A")]
        [InlineData("DelegateDispatch", "RDRecord", "C3BE052D-F6CE-4D17-970F-270111C59518")]
        [InlineData("OtherDispatch", "RDRecord", "21EA9921-40C1-46EB-BF55-2DF64C7CDDFB")]
        [InlineData("AssemDetach", "AssemDetachVoucher", "30B3E62A-9EB0-4D81-87A6-49EA5F1F5891")]
        [InlineData("ShapeVoucher", "ShapeVoucher", "6D6FB7AD-D9B3-4AFA-81F5-527EF430927E")]
        [InlineData("TransVoucher", "TransVoucher", "9CDE6B76-266C-47F3-AAF6-347D3B23F10B")]
        public void SumReportTotalsTheSearchedMonthPerItemAndDrillsToTheItemsLines(string report, string voucher, string voucherType)
        {
            // table comes from the lowered voucher name ("RDRecord" gives st_rdrecord), and the
            // line table's link column is "id" + voucher + "dto".
            string k = Guid.NewGuid().ToString("N").Substring(0, 8), table = "st_" + voucher.ToLowerInvariant();
            // items A (kept in boxes of 2) and B; vouchers of the report's type in March (A 5 and B 7, A 3) and May (A 100), and one of another type in March (A 40)
            SiteFixture.Sql("insert into aa_unit (id, name) values (@p0, 'pcs'), (@p0 || 'x', 'box'); insert into aa_inventory (id, code, name, idunitbystock) values"
                + " (@p0 || 'A', @p0 || 'A', 'a', @p0 || 'x'), (@p0 || 'B', @p0 || 'B', 'b', null); insert into aa_inventoryunitprice (idinventory, idunit, rateofexchange)"
                + " values (@p0 || 'A', @p0 || 'x', 2);"
                + " insert into " + table + " (id, code, voucherdate, idvouchertype, voucherstate) values (@p0 || '1', @p0 || '1', '2037-03-05', @p1, @p2),"
                + " (@p0 || '2', @p0 || '2', '2037-03-20', @p1, @p2), (@p0 || '3', @p0 || '3', '2037-05-02', @p1, @p2), (@p0 || '4', @p0 || '4', '2037-03-10', 'tst-other', @p2);"
                + " insert into " + table + "_b (id, id" + voucher + "dto, idinventory, idbaseunit, basequantity) values (@p0 || '1A', @p0 || '1', @p0 || 'A', @p0, 5),"
                + " (@p0 || '1B', @p0 || '1', @p0 || 'B', @p0, 7), (@p0 || '2A', @p0 || '2', @p0 || 'A', @p0, 3), (@p0 || '3A', @p0 || '3', @p0 || 'A', @p0, 100),"
                + " (@p0 || '4A', @p0 || '4', @p0 || 'A', @p0, 40)", k, voucherType, ReportSqlTests.Audited);
            if (voucher == "RDRecord")
                // a retail dispatch drills to the lines of the retail business types
                SiteFixture.Sql("update st_rdrecord set idbusitype = 'DB58A9E1-D6AD-4C7A-8D07-23FDDDC51D98' where id like @p0", k + "_");
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));
            // Each search field goes out as an sp: pair, with :end for the upper bound; the item
            // range runs from the key's A code to its B code.
            string search = "__SEARCH=1&sp:" + voucher + ".VoucherDate=2037-03-01&sp:" + voucher + ".VoucherDate:end=2037-03-31&sp:Inventory.Code=" + k + "A&sp:Inventory.Code:end=" + k + "B";

            try
            {
                string sum = browser.Text("BAPView/ReportBasic.aspx?ReportName=ST_" + report + "SumRpt", search);
                // A totals 5 + 3 = 8 in March without the May 100 and the other type's 40, B
                // totals 7, and the total row shows 15.
                Assert.Equal(new[] { k + "A:8.00", k + "B:7.00", "合计:15.00" }, Rows(sum, "存货", "数量"));
                // and in the report's sub-unit, where the report gives it
                if (!report.StartsWith("Delegate"))
                    Assert.Equal(new[] { k + "A:box:4.00", k + "B::", "合计:合计:4.00" }, Rows(sum, "存货", "辅计量单位", "辅计量单位数量"));
                // The detail page is reached through the link on A's code in the sum page; the
                // href is HTML-decoded first, so entities in it, such as &amp;, turn back into
                // plain characters before the request.
                string detail = browser.Text(WebUtility.HtmlDecode(Regex.Match(sum, "<a href=\"([^\"]*)\">" + k + "A</a>").Groups[1].Value));
                // The drill shows only A's lines on the two March vouchers.
                Assert.Equal(new[] { k + "1:5.00", k + "2:3.00", "合计:8.00" }, Rows(detail, "单", "数量"));
                string lines = browser.Text("BAPView/ReportBasic.aspx?ReportName=ST_" + report + "DetailRpt", search);
                // The detail report lists every line in range per voucher and item, so B's 7
                // appears on voucher key1 next to A's 5.
                Assert.Equal(new[] { k + "1:" + k + "A:5.00", k + "1:" + k + "B:7.00", k + "2:" + k + "A:3.00", "合计:合计:15.00" }, Rows(lines, "单", "存货", "数量"));
                if (new[] { "PurchaseReceive", "SaleDispatch", "RetailDispatch" }.Contains(report))
                {
                    // the source voucher type, which the report's own code puts in its SQL
                    SiteFixture.Sql("update st_rdrecord_b set idsourcevouchertype = 'tst-src' where idrdrecorddto = @p0", k + "1");
                    Assert.Equal(new[] { k + "A:5.00", k + "B:7.00", "合计:12.00" },
                        Rows(browser.Text("BAPView/ReportBasic.aspx?ReportName=ST_" + report + "SumRpt", search + "&sp:RDRecord_b.IDSourceVoucherType=tst-src"), "存货", "数量"));
                }
            }
            finally
            {
                // the search's values stay in the report's public plan: the next user opens the reports unsearched
                foreach (string kind in new[] { "Sum", "Detail" })
                    browser.Text("BAPView/ReportBasic.aspx?ReportName=ST_" + report + kind + "Rpt", "__SEARCH=1");
            }
        }

        [Fact]
        public void DelegatedReceiptExecutionListsTheSearchedMonthsReceiptLinesWithWhatTheirSettlementsSettled()
        {
            // The voucher-type filter is part of every request here, including the reset in the
            // finally block.
            const string type = "D4BCB761-85B3-4F2B-9F8A-1B2A28C78AC6", page = "BAPView/ReportBasic.aspx?ReportName=ST_DelegateReceiveExecuteRpt", search = "__SEARCH=1&sp:RDRecord.IDVoucherType=" + type;
            string k = Guid.NewGuid().ToString("N").Substring(0, 8);
            // receipts in March (A 5 of which 2 and 1 settled by two settlements, B 7) and May (A 100), and another voucher in March (A 40)
            SiteFixture.Sql("insert into aa_inventory (id, code, name) values (@p0 || 'A', @p0 || 'A', 'a'), (@p0 || 'B', @p0 || 'B', 'b');"
                + " insert into st_rdrecord (id, code, voucherdate, idvouchertype) values (@p0 || '1', @p0 || '1', '2037-03-05', @p1), (@p0 || '3', @p0 || '3', '2037-05-02', @p1),"
                + " (@p0 || '4', @p0 || '4', '2037-03-10', 'tst-other'); insert into st_rdrecord_b (id, idrdrecorddto, idinventory, basequantity) values"
                + " (@p0 || '1A', @p0 || '1', @p0 || 'A', 5), (@p0 || '1B', @p0 || '1', @p0 || 'B', 7), (@p0 || '3A', @p0 || '3', @p0 || 'A', 100), (@p0 || '4A', @p0 || '4', @p0 || 'A', 40);"
                + " insert into mp_consignmanufacturesettlevoucher (id, code) values (@p0, @p0), (@p0 || 't', @p0 || 't'); insert into mp_consignmanufacturesettlevoucher_b (id,"
                + " idconsignmanufacturesettlevoucherdto, sourcevoucherdetailid, idsourcevouchertype, basequantity) values (@p0 || 's1', @p0, @p0 || '1A', @p1, 2),"
                + " (@p0 || 's2', @p0 || 't', @p0 || '1A', @p1, 1)", k, type);
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));

            try
            {
                string lines = browser.Text(page, search + "&sp:RDRecord.VoucherDate=2037-03-01&sp:RDRecord.VoucherDate:end=2037-03-31&sp:Inventory.Code=" + k + "A&sp:Inventory.Code:end=" + k + "B");
                // A's line on key1 shows 5 with 2 + 1 = 3 settled by the two settlement lines, B's
                // settled cell is empty, and the total row sums 12 and 3.
                Assert.Equal(new[] { k + "A:5.00:3.00", k + "B:7.00:", "合计:12.00:3.00" }, Rows(lines, "存货编码", "数量", "结算数量"));
            }
            finally
            {
                // The reset keeps the voucher-type filter and drops the date and item bounds.
                browser.Text(page, search);
            }
        }

        [Theory]
        [InlineData("AssemDetach", "AssemDetachVoucher", "30B3E62A-9EB0-4D81-87A6-49EA5F1F5891", "idassemdetachvoucherdto", "type")]
        [InlineData("ShapeVoucher", "ShapeVoucher", "6D6FB7AD-D9B3-4AFA-81F5-527EF430927E", "idshapevoucher", "transformtype")]
        public void ReversedSumShowsTheOtherSideOfTheSearchedItemsVouchers(string report, string voucher, string voucherType, string otherSide, string side)
        {
            // otherSide names the column that ties the second line to the voucher, and side names
            // the column that gets "in" or "out".
            string k = Guid.NewGuid().ToString("N").Substring(0, 8), table = "st_" + voucher.ToLowerInvariant();
            // one voucher: A 5 on one side, B 2 on the other (a shape voucher's other side names it as its idShapeVoucher)
            SiteFixture.Sql("insert into aa_inventory (id, code, name) values (@p0 || 'A', @p0 || 'A', 'a'), (@p0 || 'B', @p0 || 'B', 'b');"
                + " insert into " + table + " (id, code, voucherdate, idvouchertype) values (@p0, @p0, '2037-03-05', @p1);"
                + " insert into " + table + "_b (id, id" + voucher + "dto, idinventory, basequantity, " + side + ") values (@p0 || 'A', @p0, @p0 || 'A', 5, 'in');"
                + " insert into " + table + "_b (id, " + otherSide + ", idinventory, basequantity, " + side + ") values (@p0 || 'B', @p0, @p0 || 'B', 2, 'out')", k, voucherType);
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));
            string page = "BAPView/ReportBasic.aspx?ReportName=ST_" + report + "SumRpt";

            try
            {
                // Searching only item B with IsReverse=1 lists A's 5 from the voucher B sits on,
                // and B's own 2 does not appear.
                Assert.Equal(new[] { k + "A:5.00", "合计:5.00" }, Rows(browser.Text(page, "__SEARCH=1&sp:IsReverse=1&sp:Inventory.Code=" + k + "B&sp:Inventory.Code:end=" + k + "B"), "存货", "数量"));
            }
            finally
            {
                browser.Text(page, "__SEARCH=1");
            }
        }

        [Fact]
        public void OtherReceiptDetailSearchedByLocationListsTheLinesPutThere()
        {
            string k = Guid.NewGuid().ToString("N").Substring(0, 8);
            // a receipt of A 5 (at the location) and B 7
            SiteFixture.Sql("insert into aa_inventory (id, code, name) values (@p0 || 'A', @p0 || 'A', 'a'), (@p0 || 'B', @p0 || 'B', 'b');"
                + " insert into aa_inventorylocation (id, code, name) values (@p0, @p0, 'L'); insert into st_rdrecord (id, code, voucherdate, idvouchertype)"
                + " values (@p0, @p0, '2037-03-05', '71778230-49C1-4C8A-8AFB-1C462CDFB3ED'); insert into st_rdrecord_b (id, idrdrecorddto, idinventory, basequantity)"
                + " values (@p0 || 'A', @p0, @p0 || 'A', 5), (@p0 || 'B', @p0, @p0 || 'B', 7);"
                + " insert into st_locationdetail (id, idrdrecorddetaildto, idinvlocation, basequantity) values (@p0, @p0 || 'A', @p0, 5)", k);
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));
            const string page = "BAPView/ReportBasic.aspx?ReportName=ST_OtherReceiveDetailRpt";

            try
            {
                Assert.Equal(new[] { k + "A:5.00", "合计:5.00" }, Rows(browser.Text(page, "__SEARCH=1&sp:InventoryLocation.ID=" + k), "存货", "数量"));
            }
            finally
            {
                browser.Text(page, "__SEARCH=1");
            }
        }
    }
}
