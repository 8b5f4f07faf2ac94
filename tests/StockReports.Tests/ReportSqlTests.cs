/*
 * Runs stock reports end to end on PostgreSQL. Each test seeds an item under a fresh code, then
 * adds stock vouchers or ledger rows for it. It builds a context filtered to March 2031 and that
 * code, executes a factory or report, and reads the work table back through ReportJobTests.Rows.
 * Item also adds a first period, a unit and a warehouse when they are absent; the unit and
 * warehouse share the id u9, which Stock and the ledger rows point at.
 */
using System;
using System.Data;
using System.Linq;
using Ufida.T.BAP.Base.Report;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Report.Model;
using Ufida.T.EAP.ReportModel;
using Xunit;

namespace StockReports.Tests
{
    /// <summary>The three ways a report's SQL is made (the platform's generic report over its metadata, a report's own
    /// join map and SQL, a report that stages its rows in T-SQL), run through the factories on PostgreSQL.</summary>
    public class ReportSqlTests
    {
        /// <summary>
        /// The voucher state written on each voucher Stock inserts and on the sale delivery below.
        /// </summary>
        internal const string Audited = "CB61249F-8222-44E0-B177-61FBC108AB61";

        internal static void Sql(string sql, params object[] values)
        {
            DBSession session = DBSessionFactory.getDBSession();
            for (int i = 0; i < values.Length; i++)
                session.addParamenter("p" + i, values[i]);
            session.executeNonQuery(sql);
        }

        internal static string Id()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>An item with its unit and warehouse; the account's first period when it has none.</summary>
        private static string Item(string code)
        {
            string item = Id();
            // Period 203101 is inserted only when sm_period is empty, so any periods already there
            // are kept.
            Sql("insert into sm_period(code,currentyear,currentperiod,begindate,enddate) select '203101',2031,1,'2031-01-01','2031-01-31'"
                + " where not exists (select 1 from sm_period)");
            // The unit and the warehouse both take the id u9. "on conflict do nothing" lets every
            // later call skip rows that already exist.
            Sql("insert into aa_unit(id,name) values (@p0,'pcs') on conflict do nothing; insert into aa_warehouse(id,code,name) values (@p0,'W','w') on conflict do nothing", "u9");
            Sql("insert into aa_inventory(id,code,name) values (@p0,@p1,'item')", item, code);
            return item;
        }

        /// <summary>A stock voucher of the type on the date, with a line of the item for each quantity.</summary>
        private static void Stock(string type, string date, string item, params decimal[] quantities)
        {
            string id = Id();
            // The voucher code is "RD" plus the first 8 characters of its id.
            Sql("insert into st_rdrecord(id,code,idvouchertype,voucherdate,voucherstate) values (@p0,@p1,@p2,cast(@p3 as timestamp),@p4)", id, "RD" + id.Substring(0, 8), type, date, Audited);
            foreach (decimal quantity in quantities)
                Sql("insert into st_rdrecord_b(id,idrdrecorddto,idinventory,idbaseunit,idunit,idwarehouse,basequantity,quantity) values (@p0,@p1,@p2,'u9','u9','u9',@p3,@p3)", Id(), id, item, quantity);
        }

        /// <summary>The report's tables in its metadata, as the IDE's report card saves them: the stock lines, their voucher and item.</summary>
        private static void StockLineTables(string reportName)
        {
            // The report's earlier rows are deleted first, so repeated runs leave exactly three:
            // the lines as the from table, with their voucher and their item each inner-joined to
            // them.
            Sql("delete from eap_reportrelationentity where reportname=@p0;"
                + "insert into eap_reportrelationentity(id,reportname,entityname,dtoname,ismainentity,jointype,joinwhere,relationentity) values"
                + " (@p1,@p0,'RDRecord_b','ST_RDRecord_b',1,'from','',''),"
                + " (@p2,@p0,'RDRecord','ST_RDRecord',0,'inner join','RDRecord_b.idRDRecordDTO=RDRecord.id','RDRecord_b'),"
                + " (@p3,@p0,'Inventory','AA_Inventory',0,'inner join','RDRecord_b.idinventory=Inventory.id','RDRecord_b')", reportName, Id(), Id(), Id());
        }

        private static ReportQueryContext Query(string reportName, string dateField, string code, params ReportTableColumnInfo[] columns)
        {
            var plan = new SearchPlanInfo();
            // The date field's name differs between reports, but the range is always 1 to 31 March
            // 2031.
            plan.SearchPlanItems.Add(new SearchPlanItem { FieldName = dateField, BeginValue = "2031-03-01", EndValue = "2031-03-31" });
            plan.SearchPlanItems.Add(new SearchPlanItem { FieldName = "Inventory.Code", BeginValue = code });
            var context = ReportJobTests.Query(reportName, columns);
            // The same plan is set on both the solution and the context.
            context.ReportSolution.SearchPlanInfo = context.SearchPlanInfo = plan;
            return context;
        }

        private static ReportTableColumnInfo Sum(string field)
        {
            return new ReportTableColumnInfo { FieldName = field, CanSum = AggregateType.Sum };
        }

        /// <summary>The delegated receipt execution report, run for a user whose row rights are the given clause.</summary>
        private class DelegateReceiveExecuteForUser : Ufida.T.ST.Report.Service.DelegateReceiveExecuteRpt
        {
            public string RowRights;

            protected override string GetReportSql(Ufida.T.BAP.BusinessApplication.Report.ReportSqlResult sqlResult)
            {
                // The clause is put into DataAuthSql before the base method builds the SQL, so the
                // base works with these row rights.
                sqlResult.DataAuthSql = RowRights;
                return base.GetReportSql(sqlResult);
            }
        }

        [Fact]
        public void StagedReportRunsItsTSqlIntoTheWorkTable()
        {
            string code = "S" + Id().Substring(0, 8), item = Item(code);
            // Two March lines of 5 and 3 of one type, a May line of 100 of that type outside the
            // range, and a March line of 40 of another type. The expected sum is 5 + 3 = 8.
            Stock("9A2C7C5A-A428-4669-AA40-0AA07758241B", "2031-03-10", item, 5m, 3m);
            Stock("9A2C7C5A-A428-4669-AA40-0AA07758241B", "2031-05-10", item, 100m);
            Stock("5BC94E04-28DF-4B00-B809-198E3943BE16", "2031-03-10", item, 40m);
            StockLineTables("ST_PurchaseReceiveSumRpt");

            // the report drops and fills its staging table and the work table (if exists ... begin truncate ... drop ... end,
            // select rowIndex=Identity(int,1,1),* into ...)
            ReportQueryResult result = null;
            // Running twice means the second run must drop and refill the tables the first run
            // left behind.
            for (int run = 0; run < 2; run++)
                result = new Ufida.T.ST.Report.Service.NewStockReportFactory().Execute(
                    Query("ST_PurchaseReceiveSumRpt", "RDRecord.VoucherDate", code, new ReportTableColumnInfo { FieldName = "Inventory.Code" }, Sum("RDRecord_b.BaseQuantity")));

            DataTable rows = ReportJobTests.Rows(result, "true");
            Assert.Equal(1, rows.Rows.Count);
            // One summed row, numbered 1 by the identity column.
            Assert.Equal(1L, Convert.ToInt64(rows.Rows[0]["rowindex"]));
            Assert.Equal(8m, Convert.ToDecimal(rows.Rows[0]["receivequantity"]));
        }

        [Fact]
        public void InnerJoinThatFiltersRowsIsKeptWithTheTablesItHangsFrom()
        {
            string code = "R" + Id().Substring(0, 8), item = Item(code);
            Stock("9A2C7C5A-A428-4669-AA40-0AA07758241B", "2031-03-10", item, 30m);
            Stock("BB007F33-C0F0-4A19-8588-1E0E314D1F56", "2031-03-12", item, 4m);
            // Finds the line of the second voucher by the leading letters of its type id, so the
            // sale delivery below can name it as its source.
            string line = (string)DBSessionFactory.getDBSession().findValue("select b.id from st_rdrecord_b b join st_rdrecord r on r.id=b.idrdrecorddto where b.idinventory='" + item + "' and r.idvouchertype like 'BB%'");
            string delivery = Id();
            Sql("insert into sa_saledelivery(id,code,voucherdate,voucherstate) values (@p0,'SD1','2031-03-12',@p1)", delivery, Audited);
            Sql("insert into sa_saledelivery_b(id,idsaledeliverydto) values (@p0,@p1)", delivery, delivery);
            Sql("insert into sa_saledeliverysourcerelation(id,sourcevoucherdetailid,idsourcevouchertype,voucherid,idsaledeliverydetaildto) values (@p0,@p1,'BB007F33-C0F0-4A19-8588-1E0E314D1F56',@p2,@p2)", Id(), line, delivery);

            // the outbound type and state filter sits in the ON of the RDRecord join, which no column names
            ReportQueryResult result = new Ufida.T.ST.Report.Service.NewStockReportFactory().Execute(
                Query("ST_RevenueCostAnalysisRpt", "VoucherDate", code, new ReportTableColumnInfo { FieldName = "Inventory.Code" }, new ReportTableColumnInfo { FieldName = "RDRecord_b.BaseQuantity" }));

            DataTable rows = ReportJobTests.Rows(result, "true");
            Assert.Equal(1, rows.Rows.Count);
            // Only the 4 of the linked voucher is expected; the 30 of the other type is dropped by
            // the join condition.
            Assert.Equal(4m, Convert.ToDecimal(rows.Rows[0]["basequantity"]));
        }

        [Fact]
        public void StockSummaryReadsTheLedgerThroughItsAccountReportOverTheWorkTable()
        {
            string code = "L" + Id().Substring(0, 8), item = Item(code);
            // Adds any of the twelve 2031 periods not already present, each running from the 1st
            // to the month's last day, for March 2031-03-01 to 2031-03-31. It then sets the Stock
            // settings with a start of 2031-01-01.
            Sql("insert into sm_period(code,currentyear,currentperiod,begindate,enddate) select '2031' || lpad(m::text, 2, '0'), 2031, m, make_date(2031, m, 1),"
                + " make_date(2031, m, 1) + interval '1 month - 1 day' from generate_series(1, 12) m where not exists (select 1 from sm_period where currentyear = 2031 and currentperiod = m);"
                + "insert into eap_accinformation(name,value) values ('Stock','1') on conflict (name) do update set value='1';"
                + "delete from sm_accinformation where sysid='SM' and name='Stock'; insert into sm_accinformation(sysid,name,value) values ('SM','Stock','2031-01-01')");
            // Ledger movements: in 7 in period 1; in 5 and out 2 in period 3; in 100 in period 5.
            // For March this gives an opening of 7, arrivals of 5 and dispatches of 2, and May's
            // 100 is not counted.
            foreach (var line in new[] { new { Period = 1, In = 7m, Out = 0m }, new { Period = 3, In = 5m, Out = 0m }, new { Period = 3, In = 0m, Out = 2m }, new { Period = 5, In = 100m, Out = 0m } })
                Sql("insert into st_subsidiarybook(id,idinventory,idwarehouse,idbaseunit,voucherdate,accountyear,accountperiod,inquantity,outquantity) values"
                    + " (@p0,@p1,'u9','u9',make_date(2031,@p2,10),2031,@p2,@p3,@p4)", Id(), item, line.Period, line.In, line.Out);
            var context = Query("ST_RDSInventoryTotalRpt", "Period", code, new ReportTableColumnInfo { FieldName = "InventoryCode", SelectFieldName = "Inventory.Code" },
                Sum("BeginBaseQuantity"), Sum("ArrivalBaseQuantity"), Sum("DispatchBaseQuantity"));
            // Both ends of the period filter are the text 2031.3.
            context.SearchPlanInfo.SearchPlanItems["Period"].BeginValue = context.SearchPlanInfo.SearchPlanItems["Period"].EndValue = "2031.3";

            // the opening of March and its movements are staged per period, then summed from the work table by the columns' names
            ReportQueryResult result = new Ufida.T.ST.Report.Service.NewStockReportFactory().Execute(context);

            DataTable rows = ReportJobTests.Rows(result, "true");
            Assert.Equal(1, rows.Rows.Count);
            Assert.Equal(new[] { 7m, 5m, 2m }, new[] { "beginbasequantity", "arrivalbasequantity", "dispatchbasequantity" }.Select(c => Convert.ToDecimal(rows.Rows[0][c])));
        }

        [Fact]
        public void DelegatedReceiptExecutionListsOnlyTheReceiptsOfTheUsersRowRights()
        {
            string code = "D" + Id().Substring(0, 8), item = Item(code);
            Stock("D4BCB761-85B3-4F2B-9F8A-1B2A28C78AC6", "2031-03-10", item, 5m);
            Stock("D4BCB761-85B3-4F2B-9F8A-1B2A28C78AC6", "2031-03-12", item, 7m);
            // The voucher of 10 March gets clerk "mine"; the other gets "other".
            Sql("update st_rdrecord set idclerk = case when voucherdate = '2031-03-10' then 'mine' else 'other' end where id in (select idrdrecorddto from st_rdrecord_b where idinventory = @p0)", item);
            var report = new DelegateReceiveExecuteForUser { RowRights = " and RDRecord.idclerk = 'mine' " };

            ReportQueryResult result = report.Execute(Query("ST_DelegateReceiveExecuteRpt", "RDRecord.VoucherDate", code,
                new ReportTableColumnInfo { FieldName = "Inventory.Code" }, new ReportTableColumnInfo { FieldName = "RDRecord_b.BaseQuantity" }));

            DataTable rows = ReportJobTests.Rows(result, "true");
            // Only the 5 of clerk "mine" remains; the 7 belongs to the other clerk.
            Assert.Equal(new[] { 5m }, rows.Rows.Cast<DataRow>().Select(r => Convert.ToDecimal(r["basequantity"])));
        }

        [Fact]
        public void StockVoucherSumCountsOnlyItsVoucherTypeInTheRange()
        {
            string code = "P" + Id().Substring(0, 8), item = Item(code);
            // In range and of this report's type are 5 + 3 = 8. The May 100 and the 40 of another
            // type are left out.
            Stock("5BC94E04-28DF-4B00-B809-198E3943BE16", "2031-03-10", item, 5m, 3m);
            Stock("5BC94E04-28DF-4B00-B809-198E3943BE16", "2031-05-10", item, 100m);
            Stock("9A2C7C5A-A428-4669-AA40-0AA07758241B", "2031-03-10", item, 40m);
            StockLineTables("ST_ProductReceiveSumRpt");

            // its own SQL names the voucher type as '{GUID}'
            ReportQueryResult result = new Ufida.T.ST.Report.Service.NewStockReportFactory().Execute(
                Query("ST_ProductReceiveSumRpt", "RDRecord.VoucherDate", code, new ReportTableColumnInfo { FieldName = "Inventory.Code" }, Sum("RDRecord_b.BaseQuantity")));

            DataTable rows = ReportJobTests.Rows(result, "true");
            Assert.Equal(1, rows.Rows.Count);
            Assert.Equal(8m, Convert.ToDecimal(rows.Rows[0]["basequantity"]));
        }

        /// <summary>Each join helper of the stock reports, given join text that already holds the join it adds, adds none: a second
        /// join under the same alias makes the report's SQL fail.</summary>
        [Fact]
        public void JoinHelpersAddNoJoinTheTextAlreadyHolds()
        {
            // For each public method whose name starts with AddLeftJoinFor, the first call with
            // empty text gives the join it adds. The second call then passes a from clause that
            // already holds that join. Any non-empty second result names a helper that would add
            // the same join twice.
            var twice = typeof(Ufida.T.ST.Report.Service.STSqlHelper).GetMethods().Where(m => m.Name.StartsWith("AddLeftJoinFor"))
                .Where(m => (string)m.Invoke(null, new object[] { " from ST_RDRecord_b as RDRecord_b " + (string)m.Invoke(null, new object[] { "" }) }) != "")
                .Select(m => m.Name).ToList();
            Assert.Empty(twice);
        }
    }
}
