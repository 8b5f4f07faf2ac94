using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Site.Tests;
using Xunit;
using static StockReports.Tests.ReportSqlTests;

namespace StockReports.Tests
{
    /// <summary>The stock ledger reports from the report page (their solutions and plans as db/reports-stock-ledger.sql ships them),
    /// searched for March 2031 in a warehouse of the test's own: one item with a location opening of 10, a receipt of 4 in
    /// February, a receipt of 5 and a dispatch of 2 in March and a receipt of 100 in May (each with its line in the stock
    /// ledger at 10 a unit); and a second item with purchase receipts estimated at 10 and 12 a unit, of 10 in February (4 of
    /// them settled in March for 44), of 5 in March and of 7 in May.</summary>
    [Collection("site")]
    public class StockLedgerReportPageTests
    {
        private readonly string code = "T" + Id().Substring(0, 8), item = Id(), estimated = Id(), warehouse = Id();
        /// <summary>The receipts' and the dispatch's voucher and line, by date.</summary>
        private readonly Dictionary<string, string[]> vouchers = new Dictionary<string, string[]>();
        private readonly Browser browser = new Browser();

        public StockLedgerReportPageTests()
        {
            string unit = Id(), location = Id(), init = Id();
            Sql("insert into sm_period(code,currentyear,currentperiod,begindate,enddate) select '2031' || lpad(m::text, 2, '0'), 2031, m, make_date(2031, m, 1),"
                + " make_date(2031, m, 1) + interval '1 month - 1 day' from generate_series(1, 12) m where not exists (select 1 from sm_period where currentyear = 2031 and currentperiod = m);"
                + "delete from sm_accinformation where sysid='SM' and name='Stock'; insert into sm_accinformation(sysid,name,value) values ('SM','Stock','2031-01-01');"
                + "insert into sm_vouchertype(id,code,name,displayorder) values ('tst-st1001','ST1001','receipt',0),('tst-st1002','ST1002','dispatch',0) on conflict do nothing;"
                + "insert into aa_unit(id,name) values (@p0,'pcs'); insert into aa_inventory(id,code,name,idunit) values (@p1,@p2,'item',@p0),(@p5,@p2 || 'E','estimated',@p0);"
                + "insert into aa_warehouse(id,code,name) values (@p3,@p2,'w'); insert into aa_inventorylocation(id,code,name) values (@p4,@p2,'l')",
                unit, item, code, warehouse, location, estimated);
            Sql("insert into st_positioninit(id) values (@p0); insert into st_positioninitdetail(id,idpositioninitdto,idinventory,idbaseunit,idwarehouse,voucherstate) values (@p0,@p0,@p1,@p2,@p3,@p4);"
                + "insert into st_multilocationdetail(id,idpositioninitdetaildto,idinvlocation,basequantity,subquantity) values (@p5,@p0,@p6,10,0)",
                init, item, unit, warehouse, Audited, Id(), location);
            foreach (var line in new[] { new { Date = "2031-02-10", In = true, Quantity = 4m }, new { Date = "2031-03-05", In = true, Quantity = 5m },
                new { Date = "2031-03-20", In = false, Quantity = 2m }, new { Date = "2031-05-02", In = true, Quantity = 100m } })
            {
                string voucher = Id(), detail = Id(), type = line.In ? "tst-st1001" : "tst-st1002";
                vouchers[line.Date] = new[] { voucher, detail };
                Sql("insert into st_rdrecord(id,code,idvouchertype,voucherdate,voucherstate,rddirectionflag,idwarehouse) values (@p0,@p1,@p2,cast(@p3 as timestamp),@p4,@p5,@p6);"
                    + "insert into st_rdrecord_b(id,idrdrecorddto,idinventory,idbaseunit,idunit,idwarehouse,basequantity,quantity,amount) values (@p7,@p0,@p8,@p9,@p9,@p6,@p10,@p10,@p10 * 10);"
                    + "insert into st_locationdetail(id,idrdrecorddetaildto,idinvlocation,basequantity,subquantity) values (@p11,@p7,@p12,@p10,0);"
                    + "insert into st_subsidiarybook(id,idinventory,idwarehouse,idbaseunit,voucherid,voucherdetailid,voucherdate,accountdate,accountyear,accountperiod,"
                    + "inquantity,outquantity,inamount,outamount,orderno,idvouchertypeflowunite,voucheridflowunite,vouchercodeflowunite) values (@p13,@p8,@p6,@p9,@p0,@p7,"
                    + "cast(@p3 as timestamp),cast(@p3 as timestamp),2031,@p16,@p14,@p15,@p14 * 10,@p15 * 10,@p5,@p2,@p0,@p1)",
                    voucher, "RD" + voucher.Substring(0, 8), type, line.Date, Audited, line.In ? 1 : 0, warehouse, detail, item, unit, line.Quantity, Id(), location,
                    Id(), line.In ? line.Quantity : 0m, line.In ? 0m : line.Quantity, int.Parse(line.Date.Substring(5, 2)));
            }
            foreach (var receipt in new[] { new { Date = "2031-02-12", Quantity = 10m, Price = 10m }, new { Date = "2031-03-08", Quantity = 5m, Price = 12m },
                new { Date = "2031-05-08", Quantity = 7m, Price = 10m } })
            {
                string voucher = Id(), detail = Id();
                vouchers["PR" + receipt.Date] = new[] { voucher, detail };
                Sql("insert into st_rdrecord(id,code,idvouchertype,voucherdate,voucherstate,rddirectionflag,idwarehouse) values (@p0,@p0,'9A2C7C5A-A428-4669-AA40-0AA07758241B',cast(@p1 as timestamp),@p2,1,@p3);"
                    + "insert into st_rdrecord_b(id,idrdrecorddto,idinventory,idbaseunit,idunit,idwarehouse,basequantity,quantity,amount,baseestimatedprice) values (@p8,@p0,@p4,@p5,@p5,@p3,@p6,@p6,@p6 * @p7,@p7)",
                    voucher, receipt.Date, Audited, warehouse, estimated, unit, receipt.Quantity, receipt.Price, detail);
            }
            string settlement = Id();
            Sql("insert into st_purchasesettlevoucher(id,code,voucherdate,voucherstate) values (@p0,@p0,'2031-03-15',@p1);"
                + "insert into st_purchasesettlevoucher_b(id,idpurchasesettlevoucherdto,idrdrecorddetail,idunit,settleamount,rdsettlequantity) values (@p0,@p0,@p2,@p3,44,4)",
                settlement, Audited, vouchers["PR2031-02-12"][1], unit);
            Shipped();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));
        }

        /// <summary>The reports' metadata as db/reports-stock-ledger.sql ships it (loaded again: other tests' solutions and plans of
        /// these reports, and the users' current plans, are put aside).</summary>
        private static void Shipped()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory, file;
            while (!File.Exists(file = Path.Combine(folder, "db", "reports-stock-ledger.sql")))
                folder = Path.GetDirectoryName(folder.TrimEnd('/'));
            string sql = File.ReadAllText(file);
            string[] names = Regex.Matches(sql, @"\('(ST_\w+)',").Cast<Match>().Select(m => m.Groups[1].Value).Distinct().ToArray();
            Sql("delete from eap_reporttablecol where ideap_reportsolution in (select id from eap_reportsolution where name = any(@p0) and id <> md5(name));"
                + "delete from eap_searchplanitemgroupinfo_ext where ideap_reportsolution in (select id from eap_reportsolution where name = any(@p0) and id <> md5(name));"
                + "delete from eap_reportsolution where name = any(@p0) and id <> md5(name); delete from eap_searchcurrentplan where searchname = any(@p0);"
                + "delete from eap_searchplanitem_ext where planid in (select id from eap_searchplaninfo_ext where searchname = any(@p0) and id <> md5(searchname || '|search'));"
                + "delete from eap_searchplaninfo_ext where searchname = any(@p0) and id <> md5(searchname || '|search');"
                + "delete from eap_searchitem_ext where searchid in (select id from eap_searchinfo_ext where name = any(@p0) and id <> md5(name || '|search'));"
                + "delete from eap_searchinfo_ext where name = any(@p0) and id <> md5(name || '|search')", (object)names);
            Sql(sql);
        }

        /// <summary>The report's rows (the page's total row last), searched for March (or from the month given) in the test's warehouse.</summary>
        private List<string[]> March(string reportName, string dateField = "VoucherDate", string from = "2031-03-01")
        {
            string page = browser.Text("BAPView/ReportBasic.aspx?ReportName=" + reportName, "__SEARCH=1&sp:" + dateField + "=" + from + "&sp:" + dateField
                + ":end=2031-03-31&sp:Warehouse.ID=" + warehouse);
            Match table = Regex.Match(page, "<table id=\"reportTable\".*?</table>", RegexOptions.Singleline);
            Assert.True(table.Success, page);
            return Regex.Matches(table.Value, "<tr[^>]*>(.*?)</tr>").Cast<Match>().Skip(1)
                .Select(r => Regex.Matches(r.Groups[1].Value, "<td>(.*?)</td>").Cast<Match>().Select(c => Regex.Replace(c.Groups[1].Value, "<[^>]*>", "")).ToArray()).ToList();
        }

        private string Code(string date)
        {
            return "RD" + vouchers[date][0].Substring(0, 8);
        }

        [Fact]
        public void LocationReportsHaveTheOpeningAndTheVouchersOfTheMonth()
        {
            // warehouse, location, item code, item name, opening (the location opening and February's receipt), received, dispatched
            Assert.Equal(new[] { "w", "l", code, "item", "14.00", "5.00", "2.00" }, March("ST_RDSPositionTotalRpt").First());

            List<string[]> detail = March("ST_RDSPositionDetailRpt");
            // the opening row carries the opening as its stock; then each voucher of March (code, received, dispatched) and the page's total
            Assert.Equal("14.00", detail[0][7]);
            Assert.Equal(new[] { Code("2031-03-05") + ":5.00:", Code("2031-03-20") + "::2.00" }.OrderBy(r => r), detail.Skip(1).Take(2).Select(r => r[3] + ":" + r[5] + ":" + r[6]).OrderBy(r => r));
            Assert.Equal(new[] { "合计", "5.00", "2.00" }, new[] { detail[3][0], detail[3][5], detail[3][6] });
        }

        [Fact]
        public void LedgerBalancesRunDownEachItemAndMonthToTheStockHeld()
        {
            // a second item in the warehouse: 8 received on February 20th, 3 dispatched on March 10th (10 a unit)
            string second = Id();
            Sql("insert into aa_inventory(id,code,name,idunit) select @p0, code || 'S', 'second', idunit from aa_inventory where id = @p1", second, item);
            foreach (var line in new[] { new { Date = "2031-02-20", In = 8m, Out = 0m }, new { Date = "2031-03-10", In = 0m, Out = 3m } })
                Sql("insert into st_rdrecord(id,code,idvouchertype,voucherdate,voucherstate,rddirectionflag,idwarehouse) values (@p0,@p0,@p1,cast(@p2 as timestamp),@p3,@p4,@p5);"
                    + "insert into st_rdrecord_b(id,idrdrecorddto,idinventory,idbaseunit,idunit,idwarehouse,basequantity,quantity,amount) select @p0,@p0,id,idunit,idunit,@p5,@p6+@p7,@p6+@p7,(@p6+@p7)*10 from aa_inventory where id = @p8;"
                    + "insert into st_subsidiarybook(id,idinventory,idwarehouse,idbaseunit,voucherid,voucherdetailid,voucherdate,accountdate,accountyear,accountperiod,inquantity,outquantity,inamount,outamount,"
                    + "orderno,idvouchertypeflowunite,voucheridflowunite,vouchercodeflowunite) select @p0,id,@p5,idunit,@p0,@p0,cast(@p2 as timestamp),cast(@p2 as timestamp),2031,@p9,@p6,@p7,@p6*10,@p7*10,1,@p1,@p0,@p0"
                    + " from aa_inventory where id = @p8", Id(), line.In > 0 ? "tst-st1001" : "tst-st1002", line.Date, Audited, line.In > 0 ? 1 : 0, warehouse, line.In, line.Out, second, int.Parse(line.Date.Substring(5, 2)));

            // the inventory detail, February and March: each item's month opens with its stock, then each voucher's balance (quantity/amount)
            List<string[]> detail = March("ST_RDSInventoryDetailRpt", from: "2031-02-01");
            Assert.Equal(new[] { "0.00/0.00", "4.00/40.00", "4.00/40.00", "9.00/90.00", "7.00/70.00" }, detail.Where(r => r[2] == code).Select(r => r[11] + "/" + r[12]));
            Assert.Equal(new[] { "0.00/0.00", "8.00/80.00", "8.00/80.00", "5.00/50.00" }, detail.Where(r => r[2] == code + "S").Select(r => r[11] + "/" + r[12]));

            // the running account (the estimated item's purchase receipts too): the opening, the vouchers by date (item, received,
            // dispatched) with the stock after each, and each month's own total row with the stock held at its end
            Sql("insert into sm_vouchertype(id,code,name,displayorder) values ('9A2C7C5A-A428-4669-AA40-0AA07758241B','ST1001','purchase receipt',0) on conflict do nothing");
            Assert.Equal(new[] { ":0.00:0.00:0.00", code + ":4.00:0.00:4.00", code + "E:10.00:0.00:14.00", code + "S:8.00:0.00:22.00", ":22.00:0.00:22.00",
                code + ":5.00:0.00:27.00", code + "E:5.00:0.00:32.00", code + "S:0.00:3.00:29.00", code + ":0.00:2.00:27.00", ":10.00:5.00:27.00" },
                March("ST_RDSRunningAccountRpt", from: "2031-02-01").Select(r => r[4] + ":" + r[7] + ":" + r[8] + ":" + r[9]));
        }

        [Fact]
        public void TraceFollowsMarchsReceiptToItsDispatch()
        {
            // the receipts' batches in the stock ledger, as costing leaves them: March's receipt of 5 gave 2 to March's dispatch
            foreach (var receipt in new[] { new { Date = "2031-02-10", In = 4m, Out = 0m }, new { Date = "2031-03-05", In = 5m, Out = 2m }, new { Date = "2031-05-02", In = 100m, Out = 0m } })
            {
                string batch = Id(), ledger = Id();
                Sql("insert into st_assistantdatabook(id,idinventory,idwarehouse,idvouchertypeflowunite,orderno,invoucherid,invoucherdetailid,vouchercodeflowunite,voucherdate,accountdate,"
                    + "inquantity,outquantity) values (@p0,@p1,@p2,'tst-st1001',1,@p3,@p4,@p5,cast(@p6 as timestamp),cast(@p6 as timestamp),@p7,@p8)",
                    batch, item, warehouse, vouchers[receipt.Date][0], vouchers[receipt.Date][1], "RD" + vouchers[receipt.Date][0].Substring(0, 8), receipt.Date, receipt.In, receipt.Out);
                if (receipt.Out > 0m)
                    Sql("insert into st_assistantdatarelation(id,assistantdatabookid,subsidiarybookid,accountdate,voucherid,voucherdetailid,idvouchertype,quantity)"
                        + " select @p0,@p1,id,'2031-03-20',voucherid,voucherdetailid,'tst-st1002',2 from st_subsidiarybook where voucherid = @p2", ledger, batch, vouchers["2031-03-20"][0]);
            }

            List<string[]> rows = March("ST_RDSTraceRpt", "RRecord.VoucherDate");

            // March's receipt of 5, on a row for what went to the dispatch and one for what is left; the page sums the dispatched
            Assert.Equal(new[] { item + ":" + code + ":5.00", item + ":" + code + ":5.00", "合计::" }, rows.Select(r => r[0] + ":" + r[1] + ":" + r[5]));
            Assert.Equal("2.00", rows.Last()[6]);
        }

        [Fact]
        public void InventoryReportsSumTheStockLedgerOfTheMonth()
        {
            // code, name, opening quantity and amount (February), received, dispatched
            Assert.Equal(new[] { code, "item", "4.00", "40.00", "5.00", "50.00", "2.00", "20.00" }, March("ST_RDSInventoryTotalRpt").First());
            // its chart view over the same rows (not grouped by period)
            string chart = browser.Text("BAPView/ReportBasic.aspx?ReportName=ST_RDSInventoryTotalRpt&View=Chart");
            Assert.Contains("<div class=\"parameter\">isPeriodGrouped: False</div>", chart);
            Assert.Contains("<td>" + code + "</td><td>item</td><td>4.00</td><td>40.00</td><td>5.00</td><td>50.00</td><td>2.00</td><td>20.00</td>", chart);

            List<string[]> detail = March("ST_RDSInventoryDetailRpt");
            // the opening row of the month first (its stock 4 worth 40), then March's vouchers by date, then the page's total
            Assert.Equal(new[] { "::4.00:40.00", Code("2031-03-05") + ":5.00:50.00:0.00:0.00", Code("2031-03-20") + ":0.00:0.00:2.00:20.00", ":5.00:50.00:2.00:20.00" },
                detail.Select(r => r[0] == "合计" ? ":" + string.Join(":", r.Skip(7).Take(4)) : r[5] == "" ? "::" + r[11] + ":" + r[12] : r[5] + ":" + string.Join(":", r.Skip(7).Take(4))));
        }

        [Fact]
        public void EstimateBalanceHasWhatIsNotSettledOfEachReceipt()
        {
            List<string[]> rows = March("ST_TempValueBalanceRpt");

            // by receipt line: opening (February's 10 at 10), received in March (5 at 12), settled in March (4 for 44), left (6 at 10, 5 at 12); May's receipt left out
            Assert.Equal(new[] { "10.00", "100.00", "5.00", "60.00", "4.00", "44.00", "11.00", "120.00" }, rows.Last().Skip(3).ToArray());
            Assert.Equal(3, rows.Count);
        }

        [Fact]
        public void ReportsOverTheStockLinesSumTheVouchersOfTheMonth()
        {
            // opening purchase receipts of the estimated item (3 for 30 in March, 8 for 80 in January); sale dispatches of the first item at 12 a unit
            // (3 in March, 9 in May), each from its delivery of that month (sold for 50 and 150)
            foreach (var line in new[] { new { Type = "0CD1BD25-C2E3-4015-8044-6891F33A75CD", Date = "2031-03-02", Item = estimated, Quantity = 3m, Amount = 30m },
                new { Type = "0CD1BD25-C2E3-4015-8044-6891F33A75CD", Date = "2031-01-05", Item = estimated, Quantity = 8m, Amount = 80m },
                new { Type = "BB007F33-C0F0-4A19-8588-1E0E314D1F56", Date = "2031-03-25", Item = item, Quantity = 3m, Amount = 50m },
                new { Type = "BB007F33-C0F0-4A19-8588-1E0E314D1F56", Date = "2031-05-10", Item = item, Quantity = 9m, Amount = 150m } })
            {
                string voucher = Id();
                Sql("insert into st_rdrecord(id,code,idvouchertype,voucherdate,voucherstate,rddirectionflag,idwarehouse) values (@p0,@p0,@p1,cast(@p2 as timestamp),@p3,@p4,@p5);"
                    + "insert into st_rdrecord_b(id,idrdrecorddto,idinventory,idbaseunit,idunit,idwarehouse,basequantity,quantity,amount,baseprice) select @p0,@p0,@p6,idunit,idunit,@p5,@p7,@p7,"
                    + "case when @p4 = 0 then @p7 * 12 else @p8 end,12 from aa_inventory where id = @p6", voucher, line.Type, line.Date, Audited, line.Type.StartsWith("BB") ? 0 : 1, warehouse,
                    line.Item, line.Quantity, line.Amount);
                if (line.Type.StartsWith("BB"))
                    Sql("insert into sa_saledelivery(id,code,voucherdate,voucherstate) values (@p0,@p0,cast(@p1 as timestamp),@p2);"
                        + "insert into sa_saledelivery_b(id,idsaledeliverydto,idinventory,basequantity,discountamount) values (@p0,@p0,@p3,@p4,@p5);"
                        + "insert into sa_saledeliverysourcerelation(id,sourcevoucherdetailid,idsourcevouchertype,voucherid,idsaledeliverydetaildto) values (@p0,@p6,@p7,@p0,@p0)",
                        Id(), line.Date, Audited, item, line.Quantity, line.Amount, voucher, line.Type);
            }

            // by item: received (March's receipt of 5 at 10; the estimated item's purchase receipt of 5 for 60 and opening receipt of 3 for 30), dispatched (2 at 10, the sale of 3 at 12)
            List<string[]> summary = March("ST_RDSSummaryRpt", "RDRecord.VoucherDate");
            Assert.Equal(new[] { code, "item", "5.00", "50.00", "5.00", "56.00" }, summary.Single(r => r[0] == code));
            Assert.Equal(new[] { code + "E", "estimated", "8.00", "90.00", "0.00", "0.00" }, summary.Single(r => r[0] == code + "E"));
            // the opening purchase receipts of the month
            Assert.Equal(new[] { code + "E:3.00:30.00", "合计:3.00:30.00" }, March("ST_RDSTempValueRpt", "RDRecord.VoucherDate").Select(r => (r[2] == "" ? r[0] : r[2]) + ":" + r[4] + ":" + r[5]));
            // the item's sales of the month: dispatched, revenue, cost
            Assert.Equal(new[] { code, "item", "3.00", "50.00", "36.00" }, March("ST_RevenueCostAnalysisRpt").First());
        }
    }
}
