/*
 * Builds report metadata by SQL (a solution with its columns and header items, and a public search
 * plan), opens the report pages with a signed-in browser, and reads the report table's cells out
 * of the HTML through Rows. Solution and Plan record every name they touch in the static set made.
 * Shipped deletes those rows and runs the db/reports-*.sql scripts again, so that the metadata is
 * back as shipped; it runs after each test through Dispose and again when the domain unloads or
 * the process exits. A search posted to a report becomes that user's current plan, so tests that
 * post one delete its rows in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Site.Tests;
using Xunit;

namespace SalesReports.Tests
{
    /// <summary>The report page (BAPView/ReportBasic.aspx) over HTTP, signed in, on report metadata and rows the tests make.</summary>
    [Collection("site")]
    public class ReportPageHttpTests : IDisposable
    {
        /// <summary>The reports (and searches) whose metadata the tests made.</summary>
        private static readonly HashSet<string> made = new HashSet<string>();

        /// <summary>
        /// The static constructor runs once, so the handlers are registered once; after Dispose has
        /// already cleared made, they return at once.
        /// </summary>
        static ReportPageHttpTests()
        {
            // what the last tests made goes too, whichever test class runs last, before the other projects' tests
            AppDomain.CurrentDomain.DomainUnload += (sender, e) => Shipped();
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => Shipped();
        }

        private const string SolutionRows = "delete from eap_reporttablecol where ideap_reportsolution in (select id from eap_reportsolution where name = @p0);"
            + " delete from eap_reportcarrieditem where ideap_reportsolution in (select id from eap_reportsolution where name = @p0); delete from eap_reportsolution where name = @p0;";

        /// <summary>
        /// Plan items, current plans, plans, search items and the search are deleted in that order;
        /// a plan is matched by its search's name, or by its own searchname when the left join
        /// finds no search row.
        /// </summary>
        private const string PlanRows = "delete from eap_searchplanitem_ext where planid in (select p.id from eap_searchplaninfo_ext p left join eap_searchinfo_ext s on s.id = p.searchid"
            + " where coalesce(s.name, p.searchname) = @p0); delete from eap_searchcurrentplan where searchname = @p0;"
            + " delete from eap_searchplaninfo_ext where id in (select p.id from eap_searchplaninfo_ext p left join eap_searchinfo_ext s on s.id = p.searchid"
            + " where coalesce(s.name, p.searchname) = @p0); delete from eap_searchitem_ext where searchid in (select id from eap_searchinfo_ext where name = @p0);"
            + " delete from eap_searchinfo_ext where name = @p0;";

        /// <summary>The metadata of the reports the tests made theirs as it ships again (db/reports-*.sql), so that later tests find it.</summary>
        internal static void Shipped()
        {
            // With nothing made, neither the deletes nor the file scan run.
            if (made.Count == 0)
                return;
            // One call per name deletes it both as a report and as a search, since the same name
            // can be used for both.
            foreach (string report in made)
                SiteFixture.Sql(SolutionRows + PlanRows + " delete from eap_reportrelationentity where reportname = @p0", report);
            // Cleared before the scripts run, so a later call (on exit, after Dispose) finds
            // nothing to do.
            made.Clear();
            // Walks up from the test binary's folder until a folder holds db/schema.sql, and takes
            // that folder as the root.
            string root = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(root, "db", "schema.sql")))
                root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
            // Each script file's whole text is sent as one command on its own connection.
            foreach (string file in Directory.GetFiles(Path.Combine(root, "db"), "reports-*.sql"))
                using (var connection = new Npgsql.NpgsqlConnection(Ufida.T.EAP.Dal.DBSessionFactory.ConnectionString))
                {
                    connection.Open();
                    using (var command = new Npgsql.NpgsqlCommand(File.ReadAllText(file), connection))
                        command.ExecuteNonQuery();
                }
        }

        /// <summary>
        /// xUnit makes one instance per test and disposes it after that test, so the shipped
        /// metadata is restored after every test of this class.
        /// </summary>
        public void Dispose()
        {
            Shipped();
        }

        /// <summary>The report's solution: its columns (field, title, summed, link) and its header items (key, name).</summary>
        internal static void Solution(string reportName, string[][] columns, params string[] headerItems)
        {
            // The name is recorded before any SQL, so Shipped still restores it if an insert below
            // fails.
            made.Add(reportName);
            // 30 hex characters of a new GUID; column ids append the index, and header item ids
            // append "h" and the index.
            string id = Guid.NewGuid().ToString("N").Substring(0, 30);
            SiteFixture.Sql(SolutionRows + " insert into eap_reportsolution (id, code, name, searchname) values (@p1, @p0, @p0, @p0)", reportName, id);
            for (int i = 0; i < columns.Length; i++)
                SiteFixture.Sql("insert into eap_reporttablecol (id, ideap_reportsolution, fieldname, title, display, cansum, totalsum, showindex, linkurl)"
                    + " values (@p0, @p1, @p2, @p3, 1, @p4, @p4, @p5, @p6)", id + i, id, columns[i][0], columns[i][1], columns[i].Length > 2 && columns[i][2] != null ? 1 : 0, i, columns[i].Length > 3 ? columns[i][3] : null);
            for (int i = 0; i < headerItems.Length; i++)
                SiteFixture.Sql("insert into eap_reportcarrieditem (id, ideap_reportsolution, reportname, columnname, itemkey, showedname, display, position)"
                    + " values (@p0, @p1, @p2, @p3, @p3, @p3, 1, 0)", id + "h" + i, id, reportName, headerItems[i]);
        }

        /// <summary>A public plan of the search with the items given (field, control type, "between" for a range); no current plan of any user.</summary>
        internal static void Plan(string searchName, params string[][] items)
        {
            made.Add(searchName);
            string id = Guid.NewGuid().ToString("N").Substring(0, 30);
            // The search and its plan share one id; the plan is the default and public and is
            // stored with no user, so it is no user's current plan.
            SiteFixture.Sql(PlanRows + " insert into eap_searchinfo_ext (id, name) values (@p1, @p0);"
                + " insert into eap_searchplaninfo_ext (id, searchid, searchname, planname, isdefault, ispublicplan) values (@p1, @p1, @p0, @p0, 1, 1)", searchName, id);
            // Item i becomes order i, with its field as both name and title; isbetween is 1
            // whenever a third entry exists, whatever its text.
            for (int i = 0; i < items.Length; i++)
                SiteFixture.Sql("insert into eap_searchitem_ext (id, searchid, fieldname, fieldtitle, ordernum, controltype, isbetween) values (@p0, @p1, @p2, @p2, @p3, @p4, @p5);"
                    + " insert into eap_searchplanitem_ext (id, planid, searchitemid, fieldname, ordernum) values (@p0, @p1, @p0, @p2, @p3)",
                    id + i, id, items[i][0], i, items[i][1], items[i].Length > 2 ? 1 : 0);
        }

        /// <summary>The cells of the report table's rows, as text.</summary>
        internal static List<string[]> Rows(string page)
        {
            // Singleline lets the match span lines, and the lazy match stops at the first closing
            // table tag; the page is the message when the table is missing.
            Match table = Regex.Match(page, "<table id=\"reportTable\".*?</table>", RegexOptions.Singleline);
            Assert.True(table.Success, page);
            // The first row is the header and is skipped; tags are stripped and entities decoded,
            // so "<td><a href=..>X</a></td>" gives "X". Rows are matched without Singleline, so a
            // row counts only when it sits on one line of the HTML.
            return Regex.Matches(table.Value, "<tr[^>]*>(.*?)</tr>").Cast<Match>().Skip(1)
                .Select(r => Regex.Matches(r.Groups[1].Value, "<td>(.*?)</td>").Cast<Match>().Select(c => WebUtility.HtmlDecode(Regex.Replace(c.Groups[1].Value, "<[^>]*>", ""))).ToArray()).ToList();
        }

        [Fact]
        public void VatReportShowsTheSearchedMonthPerItemWithItsTotalsAndDrillLinks()
        {
            // the report sums every invoice of the month: only this test's may be in it
            foreach (var table in new[] { "pu_purchaseinvoice|idpurchaseinvoicedto", "sa_saleinvoice|idsaleinvoicedto" })
            {
                string[] t = table.Split('|');
                // Invoice lines are found through their invoice, so they are deleted before the
                // invoices.
                SiteFixture.Sql("delete from " + t[0] + "_b where " + t[1] + " in (select id from " + t[0] + " where voucherdate >= cast(@p0 as timestamp))", "2036-07-01");
                SiteFixture.Sql("delete from " + t[0] + " where voucherdate >= cast(@p0 as timestamp)", "2036-07-01");
            }
            // Two fresh inventory codes, each also used as a row's first cell below.
            string a = "PA" + Guid.NewGuid().ToString("N").Substring(0, 8), b = "PB" + Guid.NewGuid().ToString("N").Substring(0, 8);
            SalesReportTests.Invoices(a, 400m, "2036-07-02", 400m, "2036-07-06");
            // The returned value is used below as the inventory of b's extra sale line.
            string idB = SalesReportTests.Invoices(b, 0m, "2036-07-02", 110m, "2036-07-06");
            // A sale of 330 on b inside the month and one of 999 on a after it: b's row becomes
            // 110 + 330 = 440, while a stays 400 because the 999 falls outside the range, giving a
            // total of 840.
            SiteFixture.Sql("insert into sa_saleinvoice (id, voucherdate, voucherstate) values (@p0, '2036-07-21', ''), (@p1, '2036-08-02', '');"
                + " insert into sa_saleinvoice_b (id, idsaleinvoicedto, idinventory, basequantity, taxamount) values (@p2, @p0, @p3, 3, 330),"
                + " (@p4, @p1, (select id from aa_inventory where code = @p5), 1, 999)", "s" + b, "s" + a, "sb" + b, idB, "sb" + a, a);
            const string report = "SA_InOutTaxContrastQueryRpt";
            // The first column links to the detail report, with the row's code appended by the
            // expression; the second column is summed; TotalCurOutInvoiceAmount is shown as a
            // header item.
            Solution(report, new[] { new[] { "Inventory.code", "存货编码", null, "=\"BAPView/ReportBasic.aspx?ReportName=SA_SaleInvoiceDetailRpt&SourceReportName=" + report + "&Inventory.code=\" & Fields!code.Value" },
                new[] { "MainTable.CurOutInvoiceAmount", "销项", "sum" } }, "TotalCurOutInvoiceAmount");
            Plan(report, new[] { "VoucherDate", "DateTime", "between" });
            var browser = new Browser();
            // The login date is the month's last day.
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password, "2036-07-31"));
            try
            {
                // __SEARCH=1 posts the search; an sp: field sets a plan item, and the :end suffix
                // sets a range's upper bound.
                string page = browser.Text("BAPView/ReportBasic.aspx?ReportName=" + report, "__SEARCH=1&sp:VoucherDate=2036-07-01&sp:VoucherDate:end=2036-07-31");

                List<string[]> rows = Rows(page);
                Assert.Equal("400.00", rows.Single(r => r[0] == a)[1]);
                Assert.Equal("440.00", rows.Single(r => r[0] == b)[1]);
                Assert.Equal(new[] { "合计", "840.00" }, rows.Last());
                Assert.Contains("TotalCurOutInvoiceAmount: 840.00", page);
                // The link expression is evaluated per row, and the & in the href is written as
                // &amp;.
                Assert.Contains("href=\"/BAPView/ReportBasic.aspx?ReportName=SA_SaleInvoiceDetailRpt&amp;SourceReportName=" + report + "&amp;Inventory.code=" + a + "\"", page);
                // the search stays the user's current plan: the page opens on it again
                Assert.Equal("400.00", Rows(browser.Text("BAPView/ReportBasic.aspx?ReportName=" + report)).Single(r => r[0] == a)[1]);
            }
            finally
            {
                // its sign-in (dated 2036) is no online session of later tests' lists
                SiteFixture.Sql("delete from eap_useronline where sessionid = @p0", browser.Cookies.GetCookies(new Uri(SiteFixture.Root))["ASP.NET_SessionId"].Value);
            }
        }

        [Fact]
        public void PurchaseAndStockReportsShowTheirRowsThroughTheirFactories()
        {
            string k = Guid.NewGuid().ToString("N").Substring(0, 8);
            // An invoice of 1000 with 400 settled in cash leaves 600 unsettled, the row the
            // execution report shows.
            SiteFixture.Sql("insert into pu_purchaseinvoice (id, code) values (@p0, @p1); insert into pu_purchaseinvoice_b (id, idpurchaseinvoicedto, idinventory, taxamount, origtaxamount)"
                + " values (@p2, @p0, @p4, 1000, 1000); insert into arap_detail (id, voucherdetailid, cashamount, settleamount, origcashamount, origsettleamount, auditflag)"
                + " values (@p3, @p2, 400, 0, 400, 0, 1)", "pi" + k, "PI" + k, "pib" + k, "ad" + k, "inv" + k);
            // Two stock records of different voucher types: only the first record's lines, 5 + 7 =
            // 12, count toward opening stock, and the 100 on the second doesn't.
            SiteFixture.Sql("insert into aa_inventory (id, code) values (@p0, @p1); insert into aa_unit (id, name) values (@p2, 'pcs');"
                + " insert into st_rdrecord (id, idvouchertype) values (@p3, 'AC3E4CA8-18ED-4E48-8464-F64379BCB10D'), (@p4, '9A2C7C5A-A428-4669-AA40-0AA07758241B');"
                + " insert into st_rdrecord_b (id, idrdrecorddto, idinventory, idbaseunit, basequantity) values (@p5, @p3, @p0, @p2, 5), (@p6, @p3, @p0, @p2, 7), (@p7, @p4, @p0, @p2, 100)",
                "inv" + k, "INV" + k, "u" + k, "rd" + k, "ro" + k, "b1" + k, "b2" + k, "b3" + k);
            Solution("PU_PurchaseInvoiceExecuteRPT", new[] { new[] { "PurchaseInvoice.Code", "单据编号" }, new[] { "UnSettleAmount", "未结算金额", "sum" } });
            Solution("ST_PeriodStartOfStockRpt", new[] { new[] { "Inventory.Code", "存货编码" }, new[] { "RDRecord_b.BaseQuantity", "数量", "sum" } });
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));

            Assert.Equal("600.00", Rows(browser.Text("BAPView/ReportBasic.aspx?ReportName=PU_PurchaseInvoiceExecuteRPT")).Single(r => r[0] == "PI" + k)[1]);
            Assert.Equal("12.00", Rows(browser.Text("BAPView/ReportBasic.aspx?ReportName=ST_PeriodStartOfStockRpt")).Single(r => r[0] == "INV" + k)[1]);
        }

        [Fact]
        public void StockPagesHookTurnsARowsVoucherLinkIntoTheVoucherPage()
        {
            string k = Guid.NewGuid().ToString("N").Substring(0, 8);
            // The report's relation entity is replaced so that its main entity is RDRecord;
            // Shipped deletes it afterwards by report name.
            SiteFixture.Sql("insert into st_rdrecord (id, code) values (@p0, @p0); delete from eap_reportrelationentity where reportname = @p1;"
                + " insert into eap_reportrelationentity (id, reportname, entityname, dtoname, ismainentity, jointype) values (@p0, @p1, 'RDRecord', 'ST_RDRecord', 1, 'from')",
                "r" + k, "ST_InvCostAnalysisRpt");
            // The link points at Edit.aspx with the row's id; the page's hook rewrites it into the
            // Voucher.aspx address asserted below.
            Solution("ST_InvCostAnalysisRpt", new[] { new[] { "RDRecord.Code", "单号", null, "=\"Edit.aspx?SourceType=FromReport&VoucherTypeCode=ST1001&ID=\" & Fields!id.Value" },
                new[] { "RDRecord.id", "id" } });
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));

            // 097 InvCostAnalysisRptController's hook (ST_ReportUrlHelper)
            Assert.Contains("<a href=\"/BAPView/Voucher.aspx?mId=ST1001&amp;sysId=ST&amp;pId=voucherView&amp;SourceType=FromReport&amp;ID=r" + k + "\">r" + k + "</a>",
                browser.Text("BAPView/ReportBasic.aspx?ReportName=ST_InvCostAnalysisRpt"));
        }

        [Fact]
        public void ReportPageAjaxCallsAnswerFromTheControllerThePageRan()
        {
            // The credit report's ajax handler, called before and after its page runs in the same
            // session.
            const string report = "SA_CustomerCreditQueryRpt", ajax = "ajaxpro/Ufida.T.SA.Report.LANVAVIA.CustomerCreditQueryRpt,Ufida.T.SA.Report.LANVAVIA.ashx";
            Solution(report, new string[0][]);
            Plan(report, new[] { "AnalysisBy", "Reference" });
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));
            // Before the page has run in this session, the call answers false.
            Assert.Equal("false", browser.Text(ajax, "{}", "IsAnalysisByClerk"));

            Assert.Contains("reportTable", browser.Text("BAPView/ReportBasic.aspx?ReportName=" + report));

            // the simple search analyses by clerk unless it is set to analyse by customer
            Assert.Equal("true", browser.Text(ajax, "{}", "IsAnalysisByClerk"));
            // a stock page's call reads the query string of the page's report context
            const string stock = "ajaxpro/Ufida.T.ST.Report.LANVAVIA.CurrentStockRpt,Ufida.T.ST.Report.LANVAVIA.ashx";
            // Before any stock page has run, the call's answer carries a NullReferenceException.
            Assert.Contains("NullReferenceException", browser.Text(stock, "{}", "SetDTOSessionNull"));
            Assert.Contains("reportTable", browser.Text("BAPView/ReportBasic.aspx?ReportName=ST_CurrentStockRpt&SessionName=tst"));
            // Once the page has run with a SessionName, the call answers null.
            Assert.Equal("null", browser.Text(stock, "{}", "SetDTOSessionNull"));
            // and a change the call makes to the page's solution is kept with the solution
            Solution("ST_RDSSummaryRpt", new string[0][]);
            Assert.Contains("reportTable", browser.Text("BAPView/ReportBasic.aspx?ReportName=ST_RDSSummaryRpt"));
            browser.Text("ajaxpro/Ufida.T.ST.Report.LANVAVIA.RDSSummaryRpt,Ufida.T.ST.Report.LANVAVIA.ashx", "{}", "SetSpecialReportColumn");
            // The change is read from the solution row's userdefined column.
            Assert.Contains("ReportColumnClick", (string)Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findValue("select userdefined from eap_reportsolution where name = 'ST_RDSSummaryRpt'"));
        }

        [Theory]
        [InlineData("SA_CustomerCreditQueryRpt", "customerid=c1", "AnalysisBy", "Reference")]
        [InlineData("SA_InOutTaxContrastQueryRpt", "SourceReportName=SA_SaleInvoiceDetailRpt", "VoucherDate", "DateTime")]
        public void ReportOpensFromALinkOnThePublicPlan(string report, string link, string planField, string planControl)
        {
            // An empty solution and a single-item public plan for each report.
            Solution(report, new string[0][]);
            Plan(report, new[] { planField, planControl });
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));

            // the page copies the plan, which is no user's, for the user
            string page = browser.Text("BAPView/ReportBasic.aspx?ReportName=" + report + "&" + link);

            // No server alert on the page, and its report table is rendered.
            Assert.DoesNotContain("TalertOnServer", page);
            Assert.Contains("reportTable", page);
        }

        [Fact]
        public void ReportThatOnlyTheMetadataDefinesRunsOverItsEntity()
        {
            // The report name is unique to the run; the report exists only as metadata, through a
            // template and a relation entity over AA_Inventory.
            string k = Guid.NewGuid().ToString("N").Substring(0, 8), report = "TSTR" + k;
            SiteFixture.Sql("insert into aa_inventory (id, code, name) values (@p0, @p0, 'first'), (@p1, @p1, 'second');"
                + " insert into eap_reporttemplate (id, name, title, mainentity) values (@p2, @p2, @p2, 'AA_Inventory');"
                + " insert into eap_reportrelationentity (id, reportname, entityname, dtoname, ismainentity) values (@p2, @p2, 'Inventory', 'AA_Inventory', 1)",
                "m1" + k, "m2" + k, report);
            Solution(report, new[] { new[] { "Inventory.code", "编码" }, new[] { "Inventory.name", "名称" } });
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));

            // The simple-search page runs the report over its main entity, giving one row per
            // inventory.
            List<string[]> rows = Rows(browser.Text("BAPView/ReportWithSimpleSearch.aspx?ReportName=" + report));

            Assert.Equal("first", rows.Single(r => r[0] == "m1" + k)[1]);
            Assert.Equal("second", rows.Single(r => r[0] == "m2" + k)[1]);
        }

        [Fact]
        public void ACheckBoxLeftClearSearchesWithItsItemOff()
        {
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));

            // the purchase-sale-stock report's box "with unaudited vouchers" left clear posts nothing; its SQL reads the item as 0 or 1
            string page = browser.Text("BAPView/ReportBasic.aspx?ReportName=SA_PurchaseSaleStockSumRpt",
                "__SEARCH=1&sp:CommanTable.voucherdate=2037-04-01&sp:CommanTable.voucherdate:end=2037-04-30&sp:IsLaborCost=01");

            Assert.DoesNotContain("TalertOnServer", page);
            // Rows asserts that the report table is present.
            Rows(page);
        }

        [Fact]
        public void AUsersSearchIsKeptForThatUserAlone()
        {
            const string report = "SA_SaleOrderDetailRpt", page = "BAPView/ReportBasic.aspx?ReportName=" + report;
            var alice = new Browser();
            var bob = new Browser();
            Assert.True(alice.SignIn(SiteFixture.UserA, SiteFixture.Password));
            Assert.True(bob.SignIn(SiteFixture.UserB, SiteFixture.Password));
            try
            {
                // Alice's search becomes her current plan, which the page opens on again.
                alice.Text(page, "__SEARCH=1&sp:SaleOrder.VoucherDate=2038-01-01&sp:SaleOrder.VoucherDate:end=2038-01-31");

                Assert.Contains("value=\"2038-01-01\"", alice.Text(page));
                Assert.DoesNotContain("value=\"2038-01-01\"", bob.Text(page));
            }
            finally
            {
                // Deletes only alice's plan rows for the report, leaving the shipped public plan
                // in place.
                SiteFixture.Sql("delete from eap_searchplanitem_ext where planid in (select id from eap_searchplaninfo_ext where searchname = @p0 and userid = @p1);"
                    + " delete from eap_searchplaninfo_ext where searchname = @p0 and userid = @p1; delete from eap_searchcurrentplan where searchname = @p0 and userid = @p1", report, SiteFixture.IdA);
            }
        }

        [Fact]
        public void ReportPageRefusesANameNoFactoryHolds()
        {
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));

            // A report name that no factory holds answers 404.
            using (HttpWebResponse response = browser.Send("BAPView/ReportBasic.aspx?ReportName=SA_NoSuchRpt"))
                Assert.Equal(HttpStatusCode.NotFound, response.StatusCode);
        }
    }
}
