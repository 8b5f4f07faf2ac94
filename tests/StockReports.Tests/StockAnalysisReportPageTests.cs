using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Site.Tests;
using Xunit;

namespace StockReports.Tests
{
    /// <summary>The stock analysis reports (096/097) over HTTP through the report page, on the metadata db/reports-stock-analysis.sql
    /// ships and stock a test makes in a warehouse of its own: openings on 2041-01-01 (A 5 for 50, B 8 for 160), a receipt of A
    /// 10 for 100 on 2041-02-10, a dispatch of A 4 for 40 on 2041-03-05, and a receipt of B 7 for 140 on 2041-05-02 after the
    /// range; in stock now A 11, B 15 and C 3 (A and C kept by shelf life, C made today).</summary>
    [Collection("site")]
    public class StockAnalysisReportPageTests : IDisposable
    {
        private static readonly string[] Reports = { "ST_ObsoleteMaterialRpt", "ST_CapitalOccupancyRpt", "ST_MaterialTurnoverRpt", "ST_PeriodStartOfStockRpt",
            "ST_CurrentStockMessageRpt", "ST_StockAgeRpt", "ST_CurrentStockRpt", "ST_InvCostAnalysisRpt", "ST_ExpiredRpt" };
        private readonly string k = Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly Browser browser = new Browser();

        public StockAnalysisReportPageTests()
        {
            // the shipped metadata, as a start loads it again (other tests put solutions and tables of their own under these names, and a
            // report's run adds columns to its solution)
            foreach (string report in Reports)
                SiteFixture.Sql("delete from eap_reporttablecol where ideap_reportsolution in (select id from eap_reportsolution where name = @p0)"
                    + " and id <> md5(@p0 || '|' || fieldname); delete from eap_reportsolution where name = @p0 and id <> md5(@p0);"
                    + " delete from eap_reportrelationentity where reportname = @p0 and id <> md5(@p0 || '|' || entityname);"
                    + " delete from eap_searchplanitem_ext where planid in (select id from eap_searchplaninfo_ext where searchname = @p0 and id <> md5('search|' || @p0));"
                    + " delete from eap_searchplaninfo_ext where searchname = @p0 and id <> md5('search|' || @p0); delete from eap_searchcurrentplan where searchname = @p0;"
                    + " delete from eap_searchitem_ext where searchid in (select id from eap_searchinfo_ext where name = @p0 and id <> md5('search|' || @p0));"
                    + " delete from eap_searchinfo_ext where name = @p0 and id <> md5('search|' || @p0)", report);
            // and the age brackets the stock age report saved for the user with the columns it added for them (the default brackets again)
            SiteFixture.Sql("delete from st_ageanalysisrptset where userid = @p0", SiteFixture.IdA);
            string repo = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(repo, "db", "reports-stock-analysis.sql")))
                repo = Path.GetDirectoryName(repo.TrimEnd('/'));
            SiteFixture.Sql(File.ReadAllText(Path.Combine(repo, "db", "reports-stock-analysis.sql")));
            // the account's periods of 2041, as the account's setup leaves them (its retail option stays unset, as on a new account)
            SiteFixture.Sql("insert into sm_period (code, currentyear, currentperiod, begindate, enddate) select '2041' || lpad(m::text, 2, '0'), 2041, m,"
                + " make_date(2041, m, 1), make_date(2041, m, 1) + interval '1 month' - interval '1 second' from generate_series(1, 6) m"
                + " where not exists (select 1 from sm_period where currentyear = 2041 and currentperiod = m)");
            SiteFixture.Sql("insert into aa_unit (id, name) values (@p0, 'pcs'); insert into aa_warehouse (id, code, name) values (@p1, @p1, @p1);"
                + " insert into aa_inventory (id, code, name, ismaterial, issale, isqualityperiod, expired, expiredunit, invscost, topquantity, standardturnoverdays)"
                + " values (@p1 || 'A', @p1 || 'A', 'a', 1, 1, 1, 10, 'd899f707-67fe-477d-b664-a31700b44d86', 11, 3, 30), (@p1 || 'B', @p1 || 'B', 'b', 1, 1, 0, null, null, 19, 100, 30),"
                + " (@p1 || 'C', @p1 || 'C', 'c', 1, 1, 1, 10, 'd899f707-67fe-477d-b664-a31700b44d86', 5, 0, 30);"
                + " insert into st_rdrecord (id, code, idvouchertype, voucherstate, voucherdate, rddirectionflag) select @p1 || t.c, @p1 || t.c, t.type,"
                + " 'CB61249F-8222-44E0-B177-61FBC108AB61', cast(t.d as timestamp), t.flag from (values ('o', 'AC3E4CA8-18ED-4E48-8464-F64379BCB10D', '2041-01-01', 1),"
                + " ('p', '9A2C7C5A-A428-4669-AA40-0AA07758241B', '2041-02-10', 1), ('s', 'BB007F33-C0F0-4A19-8588-1E0E314D1F56', '2041-03-05', 0),"
                + " ('m', '9A2C7C5A-A428-4669-AA40-0AA07758241B', '2041-05-02', 1)) t(c, type, d, flag);"
                + " insert into st_rdrecord_b (id, idrdrecorddto, idinventory, idwarehouse, idbaseunit, basequantity, amount) select @p1 || t.c || t.i, @p1 || t.c,"
                + " @p1 || t.i, @p1, @p0, t.q, t.a from (values ('o', 'A', 5, 50), ('o', 'B', 8, 160), ('p', 'A', 10, 100), ('s', 'A', 4, 40), ('m', 'B', 7, 140)) t(c, i, q, a);"
                + " insert into st_currentstock (idinventory, idwarehouse, idbaseunit, basequantity, productiondate) values (@p1 || 'A', @p1, @p0, 11, '2026-01-05'),"
                + " (@p1 || 'B', @p1, @p0, 15, '2026-01-05'), (@p1 || 'C', @p1, @p0, 3, current_date)", "u" + k, "W" + k);
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));
        }

        /// <summary>The searches' values go back to none: a search of the page is kept in the public plan.</summary>
        public void Dispose()
        {
            SiteFixture.Sql("update eap_searchplanitem_ext set beginvalue = '', endvalue = '', begintext = '', endtext = ''"
                + " where planid in (select md5('search|' || r) from unnest(@p0) r)", (object)Reports);
        }

        /// <summary>The report searched with the values given (the warehouse's always), its rows as "first cell: the others".</summary>
        private List<string> Search(string report, string values = "")
        {
            string page = browser.Text("BAPView/ReportBasic.aspx?ReportName=" + report, "__SEARCH=1&sp:Warehouse.Name=W" + k + values);
            Match table = Regex.Match(page, "<table id=\"reportTable\".*?</table>", RegexOptions.Singleline);
            Assert.True(table.Success, page);
            return Regex.Matches(table.Value, "<tr[^>]*>(.*?)</tr>").Cast<Match>().Skip(1).Select(r => string.Join("|",
                Regex.Matches(r.Groups[1].Value, "<td>(.*?)</td>").Cast<Match>().Select(c => WebUtility.HtmlDecode(Regex.Replace(c.Groups[1].Value, "<[^>]*>", "")))))
                .Select(r => r.Replace("W" + k, "")).OrderBy(r => r, StringComparer.Ordinal).ToList();
        }

        [Fact]
        public void ReportsOverTablesTheMetadataOrTheirJoinMapGiveShowTheWarehousesRows()
        {
            // opening stock only: the receipt is left out
            Assert.Equal(new[] { "|A|a|pcs|5.00|50.00", "|B|b|pcs|8.00|160.00", "合计||||13.00|210.00" }, Search("ST_PeriodStartOfStockRpt"));
            Assert.Equal(new[] { "|A|a|pcs|11.00", "|B|b|pcs|15.00", "|C|c|pcs|3.00", "合计||||29.00" }, Search("ST_CurrentStockRpt"));
            // receipts and dispatches of the quarter: B's receipt in May is left out
            Assert.Equal(new[] { "A|a|15.00|150.00|4.00|40.00", "B|b|8.00|160.00|0.00|0.00", "合计||23.00|310.00|4.00|40.00" },
                Search("ST_InvCostAnalysisRpt", "&sp:RDDetail.VoucherDate=2041-01-01&sp:RDDetail.VoucherDate:end=2041-03-31"));
        }

        [Fact]
        public void CurrentStockReportsValueTheStockAndListWhatReachedItsWarningDate()
        {
            Assert.Equal(new[] { "|A|a|pcs|11.00|11.00|121.00", "|B|b|pcs|15.00|19.00|285.00", "|C|c|pcs|3.00|5.00|15.00", "合计||||29.00||421.00" },
                Search("ST_CurrentStockMessageRpt", "&sp:PriceSource=" + Uri.EscapeDataString("参考成本")));
            // A made on 2026-01-05 with a shelf life of 10 days is warned of from its fifth day; C made today not yet, B keeps none
            Assert.Equal(new[] { "|A|a|2026-01-05|pcs|11.00|", "合计|||||11.00|" }, Search("ST_ExpiredRpt"));
        }

        /// <summary>A code searched is data: one that starts with an alias of the report's tables (Unit) gives its item's row.</summary>
        [Fact]
        public void ExpiredStockIsFoundByACodeThatStartsWithATablesAlias()
        {
            SiteFixture.Sql("insert into aa_inventory (id, code, name, isqualityperiod, expired, expiredunit) values (@p0 || 'U', 'Unit.' || @p0, 'u', 1, 10,"
                + " 'd899f707-67fe-477d-b664-a31700b44d86'); insert into st_currentstock (idinventory, idwarehouse, idbaseunit, basequantity, productiondate)"
                + " values (@p0 || 'U', @p0, @p1, 4, '2026-01-01')", "W" + k, "u" + k);
            Assert.Equal(new[] { "|Unit.|u|2026-01-01|pcs|4.00|", "合计|||||4.00|" },
                Search("ST_ExpiredRpt", "&sp:Inventory.Code=Unit.W" + k + "&sp:Inventory.Code:end=Unit.W" + k));
        }

        /// <summary>The expiry report's price source box offers what the user's ST3014 field rights allow (Price: the latest cost and the
        /// item's cost; with Amount and the option SM/PS, at the head office all 14), and the amount is the stock valued at the source.</summary>
        [Fact]
        public void ExpiredStockIsValuedAtThePriceSourceTheFieldRightsOffer()
        {
            // A's prices: the trace's 48 a box of 12, retail 6 a piece, the second cost 60 a box (none a piece), the latest cost 3, its cost 11
            SiteFixture.Sql("update aa_unit set changerate = 1, ismainunit = 1 where id = @p0; insert into aa_unit (id, name, changerate, ismainunit) values (@p1, 'box', 12, 0);"
                + " update aa_inventory set latestcost = 3 where id = @p2; insert into aa_inventoryprice (id, idinventory, idunit, retailpricenew, invscost2)"
                + " values (@p0, @p2, @p0, 6, null), (@p1, @p2, @p1, 50, '60'); insert into aa_inventorypricetrace (idinventory, idunit, latestsaleprice) values (@p2, @p1, 48);"
                + " delete from sm_accinformation where sysid = 'SM' and name = 'PS'; insert into sm_accinformation (sysid, name, value) values ('SM', 'PS', '1');"
                + " delete from eap_fieldauth where userid = @p3; insert into eap_fieldauth (userid, businesscode, fieldcode) values (@p3, 'ST3014', 'Price')",
                "u" + k, "x" + k, "W" + k + "A", SiteFixture.IdB);
            var bob = new Browser();
            Assert.True(bob.SignIn(SiteFixture.UserB, SiteFixture.Password));
            Func<string, string> page = values => bob.Text("BAPView/ReportBasic.aspx?ReportName=ST_ExpiredRpt", "__SEARCH=1&sp:Warehouse.Name=W" + k + values);
            Func<string, int> offered = p => Regex.Matches(p, "<option value=\"[^\"]+\"").Count;
            Assert.Equal(2, offered(page("")));
            SiteFixture.Sql("insert into eap_fieldauth (userid, businesscode, fieldcode) values (@p0, 'ST3014', 'Amount')", SiteFixture.IdB);
            // a day count that is no number: the page says so above the panel, which still offers the sources
            string refused = page("&sp:WarningAdvanceDays=x");
            Assert.Contains("TalertOnServer(", refused);
            Assert.Equal(14, offered(refused));

            // A's 11 pieces at 48 / 12, 6, 60 / 12, 3 and 11
            foreach (var source in new[] { "DEF394E4-6694-4DA4-B53D-BD1682CEDFC5:44.00", "68D3B5B9-DEBD-40E2-BF58-4323CAC392EB:66.00",
                "610D5A65-179C-45A1-ABDE-B3DD92230396:55.00", "72C5149E-604C-4287-95F3-54061D0E81C7:33.00", "D258A1C3-D3C8-4358-BD15-610217A33074:121.00" })
                Assert.Contains("<td>11.00</td><td>" + source.Split(':')[1] + "</td>", page("&sp:PriceSource=" + source.Split(':')[0]));
            SiteFixture.Sql("delete from sm_accinformation where sysid = 'SM' and name = 'PS'");
        }

        /// <summary>Items of the test's warehouse (code after the warehouse's, value type), vouchers (code, date, voucher type as the account
        /// has them, direction) and their lines (voucher, item, quantity, amount); then the SQL given.</summary>
        private void Moved(string items, string vouchers, string lines, string more = "")
        {
            SiteFixture.Sql("insert into sm_vouchertype (id, code, name, displayorder) values ('tst-st1001', 'ST1001', 'receipt', 0), ('tst-st1002', 'ST1002', 'dispatch', 0)"
                + " on conflict do nothing; insert into aa_inventory (id, code, name, valuetype) select @p0 || t.i, @p0 || t.i, lower(t.i), t.v from (values " + items + ") t(i, v);"
                + " insert into st_rdrecord (id, code, idvouchertype, voucherstate, voucherdate, rddirectionflag) select @p0 || t.c, @p0 || t.c, t.type,"
                + " 'CB61249F-8222-44E0-B177-61FBC108AB61', cast(t.d as timestamp), t.flag from (values " + vouchers + ") t(c, d, type, flag);"
                + " insert into st_rdrecord_b (id, idrdrecorddto, idinventory, idwarehouse, idbaseunit, basequantity, amount) select @p0 || t.c || t.i, @p0 || t.c,"
                + " @p0 || t.i, @p0, @p1, t.q, t.a from (values " + lines + ") t(c, i, q, a);" + more, "W" + k, "u" + k);
        }

        [Fact]
        public void StockAgePutsTheReceiptsOnHandAtItsCutOffInTheAgeBracketsItsFirstRunAddsAndOpensAgainOnThem()
        {
            // received and dispatched (voucher types as the account has them): D, valued by its movements, 5 for 50 on 2041-02-01, 3 for 36 on
            // 2041-03-10 and 2 for 20 on 2041-03-20, after the cut-off; E, valued by single receipt, 5 for 50 on 2041-02-01 of which 2 for 20 went
            // on 2041-03-05 (as the stock ledger keeps it); F, outside the codes searched, 1 for 10
            Moved("('D', 'tst-average'), ('E', '859E1F5F-A3EC-4BA1-A2EA-43CC903DB904'), ('F', 'tst-average')", "('1', '2041-02-01', 'tst-st1001', 1),"
                + " ('2', '2041-03-10', 'tst-st1001', 1), ('3', '2041-03-20', 'tst-st1001', 1), ('4', '2041-03-05', 'tst-st1002', 0)",
                "('1', 'D', 5, 50), ('2', 'D', 3, 36), ('3', 'D', 2, 20), ('1', 'E', 5, 50), ('4', 'E', 2, 20), ('2', 'F', 1, 10)",
                " insert into st_subsidiarybook (id, idinventory, idwarehouse, voucherid, voucherdetailid, individualid, voucherdate, inquantity, outquantity, inamount,"
                + " outamount, backvoucher) values (@p0 || '1E', @p0 || 'E', @p0, @p0 || '1', @p0 || '1E', null, '2041-02-01', 5, 0, 50, 0, 0),"
                + " (@p0 || '4E', @p0 || 'E', @p0, @p0 || '4', @p0 || '4E', @p0 || '1E', '2041-03-05', 0, 2, 0, 20, 0)");
            string search = "&sp:RDRecord.VoucherDate=2041-03-15&sp:Inventory.Code=W" + k + "D&sp:Inventory.Code:end=W" + k + "E";
            // the first run adds the age columns under their headers and shows them; the second runs on them
            List<string> first = Search("ST_StockAgeRpt", search);
            Assert.Equal(first, Search("ST_StockAgeRpt", search));

            // on 2041-03-15 (0-30 days, 31-60, three older brackets, all): D 3 for 36 and 5 for 50; E what is left of its receipt, 3 for 30
            Assert.Equal(new[] { "D|d|3.00|36.00|5.00|50.00|0.00|0.00|0.00|0.00|0.00|0.00|8.00|86.00", "E|e|0.00|0.00|3.00|30.00|0.00|0.00|0.00|0.00|0.00|0.00|3.00|30.00",
                "合计||3.00|36.00|8.00|80.00|0.00|0.00|0.00|0.00|0.00|0.00|11.00|116.00" }, first);
        }

        [Fact]
        public void StockAgeCapsTheBracketsOfAnItemValuedByItsMovementsAtWhatIsOnHandNewestFirst()
        {
            // G, valued by its movements, received 4 for 40 on 2041-01-05, 3 for 36 on 2041-02-01 and 2 for 20 on 2041-03-01, dispatched 6 for
            // 60 on 2041-03-10 and received 5 for 50 on 2041-03-20, after the cut-off; H received 1 for 10 on 2041-02-20
            Moved("('G', 'tst-average'), ('H', 'tst-average')", "('1', '2041-01-05', 'tst-st1001', 1), ('2', '2041-02-01', 'tst-st1001', 1),"
                + " ('3', '2041-03-01', 'tst-st1001', 1), ('4', '2041-03-10', 'tst-st1002', 0), ('5', '2041-03-20', 'tst-st1001', 1), ('6', '2041-02-20', 'tst-st1001', 1)",
                "('1', 'G', 4, 40), ('2', 'G', 3, 36), ('3', 'G', 2, 20), ('4', 'G', 6, 60), ('5', 'G', 5, 50), ('6', 'H', 1, 10)");
            string search = "&sp:RDRecord.VoucherDate=2041-03-15&sp:Inventory.Code=W" + k + "G&sp:Inventory.Code:end=W" + k + "H";
            Search("ST_StockAgeRpt", search);

            // on 2041-03-15 G holds 9 - 6 = 3 for 96 - 60 = 36: the newest 2 for 20 (0-30 days), then 1 left of the 3 received 42 days
            // before, for 36 - 20 = 16 (31-60), none of the oldest (61-90); the total row sums what the rows show
            Assert.Equal(new[] { "G|g|2.00|20.00|1.00|16.00|0.00|0.00|0.00|0.00|0.00|0.00|3.00|36.00", "H|h|1.00|10.00|0.00|0.00|0.00|0.00|0.00|0.00|0.00|0.00|1.00|10.00",
                "合计||3.00|30.00|1.00|16.00|0.00|0.00|0.00|0.00|0.00|0.00|4.00|46.00" }, Search("ST_StockAgeRpt", search));
        }

        [Fact]
        public void CapitalOccupancyRunsItsAmountAndShareDownTheRowsOnTheColumnsItsFirstRunAdds()
        {
            // a solution its run never laid out (a new account's): the first run adds the share and running columns and shows them
            string search = "&sp:RDRecord.VoucherDate=2041.1&sp:RDRecord.VoucherDate:end=2041.3";
            SiteFixture.Sql("update eap_reportsolution set userdefined = null where name = 'ST_CapitalOccupancyRpt'");

            // at the end of period 3 A holds 110 and B 160 (its May receipt left out), of 270: A 40.74 %, B 59.26 %; the running amount and
            // share follow the order the report lists them in (its staging table keeps none): A then B (110, 270) or B then A (160, 270)
            List<string> rows = Search("ST_CapitalOccupancyRpt", search);
            Assert.True(new[] { new[] { "A|a|11.00|110.00|40.74 %|110.00|40.74 %", "B|b|8.00|160.00|59.26 %|270.00|100.00 %", "合计||19.00|270.00|||" },
                new[] { "A|a|11.00|110.00|40.74 %|270.00|100.00 %", "B|b|8.00|160.00|59.26 %|160.00|59.26 %", "合计||19.00|270.00|||" } }.Any(rows.SequenceEqual),
                string.Join(", ", rows));
        }

        [Fact]
        public void CapitalOccupancyGroupedByPeriodShowsEachRowsAmountAsItsCumulativeAmount()
        {
            // the user groups the report by period (a group item of its solution); the run lays its columns out again for that
            SiteFixture.Sql("update eap_reportsolution set userdefined = null where name = 'ST_CapitalOccupancyRpt'; insert into eap_searchplanitemgroupinfo_ext"
                + " (id, ideap_reportsolution, columnname, fieldname, grouptitle, isgroup, issum) values (@p0, md5('ST_CapitalOccupancyRpt'), 'Period', 'Period', '期间', 1, 1)", "g" + k);
            try
            {
                // a row for each item's balance at the end of periods 1 to 3 (A 50, 150, 110; B 160 each time): its cumulative amount is its amount
                List<string> rows = Search("ST_CapitalOccupancyRpt", "&sp:RDRecord.VoucherDate=2041.1&sp:RDRecord.VoucherDate:end=2041.3");
                Assert.Equal(new[] { "A|110.00|110.00", "A|150.00|150.00", "A|50.00|50.00", "B|160.00|160.00", "B|160.00|160.00", "B|160.00|160.00" },
                    rows.Select(r => r.Split('|')).Where(c => c[0] != "合计").Select(c => c[0] + "|" + c[3] + "|" + c[5]).OrderBy(r => r, StringComparer.Ordinal));
            }
            finally
            {
                SiteFixture.Sql("delete from eap_searchplanitemgroupinfo_ext where id = @p0", "g" + k);
            }
        }

        [Theory]
        [InlineData("ST_CapitalOccupancyRpt", "&sp:RDRecord.VoucherDate=2041.1&sp:RDRecord.VoucherDate:end=2041.3", "A,B", "sessionname: 'fromreport'")]
        [InlineData("ST_CurrentStockRpt", "", "A,B,C", "sessionname: 'fromreport'")]
        [InlineData("ST_ObsoleteMaterialRpt", "&sp:RDRecord_b.VoucherDate=2041-03-31&sp:ObsoleteDays=30", "B", "TotalAmount: 160.0000")]
        [InlineData("ST_PurchaseReceiveSumRpt", "&sp:RDRecord.VoucherDate=2041-01-01&sp:RDRecord.VoucherDate:end=2041-03-31&sp:Inventory.Code={0}A&sp:Inventory.Code:end={0}C", "A", "sessionname: 'fromreport'")]
        public void ChartViewOpensFromItsReportOverTheRowsTheReportRan(string report, string search, string items, string parameter)
        {
            string page = browser.Text("BAPView/ReportBasic.aspx?ReportName=" + report, "__SEARCH=1&sp:Warehouse.Name=W" + k + string.Format(search, "W" + k));
            string chart = browser.Text(WebUtility.HtmlDecode(Regex.Match(page, "<a id=\"chartView\" href=\"([^\"]*)\"").Groups[1].Value));
            // the purchase receipts' search keeps its values in its public plan: the next user opens it unsearched
            browser.Text("BAPView/ReportBasic.aspx?ReportName=" + report, "__SEARCH=1");

            // the parameter the view adds, and the items of the rows it draws
            Assert.Contains("<div class=\"parameter\">" + WebUtility.HtmlEncode(parameter) + "</div>", chart);
            string table = Regex.Match(chart, "<table id=\"chartTable\".*?</table>", RegexOptions.Singleline).Value;
            int code = Array.FindIndex(Regex.Matches(table, "<th>(.*?)</th>").Cast<Match>().ToArray(), h => h.Groups[1].Value == "code");
            Assert.Equal(items, string.Join(",", Regex.Matches(table, "<tr>(.*?)</tr>").Cast<Match>().Skip(1)
                .Select(r => Regex.Matches(r.Groups[1].Value, "<td>(.*?)</td>").Cast<Match>().ElementAt(code).Groups[1].Value.Replace("W" + k, "")).OrderBy(c => c)));
        }

        /// <summary>The idle stock report's header total goes with the field right ST6063 Cost: an administrator holds it; another user
        /// once a row of eap_fieldauth gives it him.</summary>
        [Fact]
        public void IdleStockShowsItsHeaderTotalToWhoHoldsTheCostFieldRight()
        {
            Func<Browser, string> header = b => Regex.Match(b.Text("BAPView/ReportBasic.aspx?ReportName=ST_ObsoleteMaterialRpt", "__SEARCH=1&sp:Warehouse.Name=W" + k
                + "&sp:RDRecord_b.VoucherDate=2041-03-31&sp:ObsoleteDays=30"), "<div class=\"header\">([^<]*)</div>").Groups[1].Value;
            Assert.Equal("金额合计: 160.00", header(browser));
            SiteFixture.Sql("delete from eap_fieldauth where userid = @p0", SiteFixture.IdB);
            var bob = new Browser();
            Assert.True(bob.SignIn(SiteFixture.UserB, SiteFixture.Password));
            Assert.Equal("金额合计: ", header(bob));
            SiteFixture.Sql("insert into eap_fieldauth (userid, businesscode, fieldcode) values (@p0, 'ST6063', 'Cost')", SiteFixture.IdB);
            Assert.Equal("金额合计: 160.00", header(bob));
        }

        [Fact]
        public void StagedReportsWorkOutIdleStockAndTurnoverOfTheQuarter()
        {
            // with no cut-off date the idle stock report cannot run: the page says why above the panel where the date is entered
            string refused = browser.Text("BAPView/ReportBasic.aspx?ReportName=ST_ObsoleteMaterialRpt", "__SEARCH=1&sp:RDRecord_b.VoucherDate=");
            Assert.Contains("TalertOnServer(", refused);
            Assert.Contains("name=\"sp:RDRecord_b.VoucherDate\"", refused);
            // on 2041-03-31, 30 days idle: B, untouched since its opening 89 days before; A was dispatched on 2041-03-05
            Assert.Equal(new[] { "B|b|pcs|2041-01-01|89|8.00|160.00|1.00|100.00|-92.00", "合计|||||8.00|160.00|||" },
                Search("ST_ObsoleteMaterialRpt", "&sp:RDRecord_b.VoucherDate=2041-03-31&sp:ObsoleteDays=30"));
            // at the end of period 3 A holds 5 + 10 - 4 = 11 for 110, B 8 for 160; A: 90 days x 4 dispatched / (89.5 x 5 + 49.5 x 10 - 26.5 x 4 = 836.5) = 0.43, 90 / 0.43 = 209.30 days, 179.30 over its 30
            Assert.Equal(new[] { "A|a|11.00|110.00|4.00|40.00|0.43|209.30|30.00|179.30", "B|b|8.00|160.00|0.00|0.00|0.00||30.00|-30.00", "合计||19.00|270.00||||||" },
                Search("ST_MaterialTurnoverRpt", "&sp:RDRecord.VoucherDate=2041.1&sp:RDRecord.VoucherDate:end=2041.3"));
        }
    }
}
