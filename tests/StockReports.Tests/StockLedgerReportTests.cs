using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.Report;
using Ufida.T.EAP.QueryExt.DTO;
using Xunit;
using static StockReports.Tests.ReportSqlTests;

namespace StockReports.Tests
{
    /// <summary>The location and ledger reports (location total and detail, running account, receipt trace) on stock vouchers
    /// of one item in one warehouse and location: an opening of 10 (location opening voucher), a receipt of 4 in February, a
    /// receipt of 5 and a dispatch of 2 in March, and a receipt of 100 in May, outside the searched March.</summary>
    public class StockLedgerReportTests
    {
        private readonly string code = "T" + Id().Substring(0, 8), item = Id(), warehouse = Id(), location = Id(), unit = Id();
        /// <summary>The vouchers by date: the voucher's id, its line's id.</summary>
        private readonly Dictionary<string, string[]> vouchers = new Dictionary<string, string[]>();

        public StockLedgerReportTests()
        {
            Sql("insert into sm_period(code,currentyear,currentperiod,begindate,enddate) select '2031' || lpad(m::text, 2, '0'), 2031, m, make_date(2031, m, 1),"
                + " make_date(2031, m, 1) + interval '1 month - 1 day' from generate_series(1, 12) m where not exists (select 1 from sm_period where currentyear = 2031 and currentperiod = m);"
                + "insert into eap_accinformation(name,value) values ('Stock','1') on conflict (name) do update set value='1';"
                + "delete from sm_accinformation where sysid='SM' and name='Stock'; insert into sm_accinformation(sysid,name,value) values ('SM','Stock','2031-01-01');"
                + "insert into eap_enumitem(id,idenum,code,name) values (@p0,'5FAFB816-D4EC-4A04-883B-C45F7B8AB846','01','audited') on conflict do nothing;"
                + "insert into sm_vouchertype(id,code,name) values ('tst-st1001','ST1001','receipt'),('tst-st1002','ST1002','dispatch') on conflict do nothing;"
                + "insert into aa_inventory(id,code,name,idunit) values (@p1,@p2,'item',@p5); insert into aa_unit(id,name) values (@p5,'pcs');"
                + "insert into aa_warehouse(id,code,name) values (@p3,@p2,'w'); insert into aa_inventorylocation(id,code,name) values (@p4,@p2,'l')",
                Audited, item, code, warehouse, location, unit);
            string init = Id();
            Sql("insert into st_positioninit(id) values (@p0); insert into st_positioninitdetail(id,idpositioninitdto,idinventory,idbaseunit,idwarehouse,voucherstate) values (@p0,@p0,@p1,@p2,@p3,@p4);"
                + "insert into st_multilocationdetail(id,idpositioninitdetaildto,idinvlocation,basequantity,subquantity) values (@p5,@p0,@p6,10,0)",
                init, item, unit, warehouse, Audited, Id(), location);
            foreach (var line in new[] { new { Date = "2031-02-10", In = true, Quantity = 4m }, new { Date = "2031-03-05", In = true, Quantity = 5m },
                new { Date = "2031-03-20", In = false, Quantity = 2m }, new { Date = "2031-05-02", In = true, Quantity = 100m } })
            {
                string voucher = Id(), detail = Id();
                vouchers[line.Date] = new[] { voucher, detail };
                Sql("insert into st_rdrecord(id,code,idvouchertype,voucherdate,voucherstate,rddirectionflag,idwarehouse) values (@p0,@p1,@p2,cast(@p3 as timestamp),@p4,@p5,@p6);"
                    + "insert into st_rdrecord_b(id,idrdrecorddto,idinventory,idbaseunit,idunit,idwarehouse,basequantity,quantity) values (@p7,@p0,@p8,@p9,@p9,@p6,@p10,@p10);"
                    + "insert into st_locationdetail(id,idrdrecorddetaildto,idinvlocation,basequantity,subquantity) values (@p11,@p7,@p12,@p10,0)",
                    voucher, "RD" + voucher.Substring(0, 8), line.In ? "tst-st1001" : "tst-st1002", line.Date, Audited, line.In ? 1 : 0, warehouse,
                    detail, item, unit, line.Quantity, Id(), location);
            }
        }

        /// <summary>The report's solution as the IDE's report card stores it (its columns, the summed ones marked) and a March search of this warehouse.</summary>
        private ReportQueryContext Query(string reportName, string dateField, string[] columns, params string[] summed)
        {
            string solution = Id();
            Sql("delete from eap_reporttablecol where ideap_reportsolution in (select id from eap_reportsolution where name = @p0);"
                + " delete from eap_reportsolution where name = @p0; insert into eap_reportsolution (id, code, name, searchname) values (@p1, @p0, @p0, @p0)", reportName, solution);
            var fields = columns.Concat(summed).ToArray();
            for (int i = 0; i < fields.Length; i++)
                Sql("insert into eap_reporttablecol (id, ideap_reportsolution, fieldname, selectfieldname, title, display, cansum, showindex)"
                    + " values (@p0, @p1, @p2, @p3, @p2, 1, @p4, @p5)", Id(), solution, fields[i].Split('=')[0], fields[i].Contains('=') ? fields[i].Split('=')[1] : null, i < columns.Length ? 0 : 1, i);
            var plan = new SearchPlanInfo();
            plan.SearchPlanItems.Add(new SearchPlanItem { FieldName = dateField, BeginValue = "2031-03-01", EndValue = "2031-03-31" });
            plan.SearchPlanItems.Add(new SearchPlanItem { FieldName = "Warehouse.ID", BeginValue = warehouse });
            return new ReportQueryContext { ReportName = reportName, UserID = "u" + Id().Substring(0, 8), ReportSearchType = ReportSearchType.QuickSearch, SearchPlanInfo = plan };
        }

        private static DataTable Run(ReportQueryContext context)
        {
            return ReportJobTests.Rows(new Ufida.T.ST.Report.Service.NewStockReportFactory().Execute(context), "true");
        }

        private static decimal[] Sums(DataTable rows, params string[] columns)
        {
            return columns.Select(c => rows.Rows.Cast<DataRow>().Sum(r => r[c] == DBNull.Value ? 0m : Convert.ToDecimal(r[c]))).ToArray();
        }

        [Fact]
        public void LocationTotalHasTheOpeningTheReceiptsAndTheDispatchesOfTheRange()
        {
            DataTable rows = Run(Query("ST_RDSPositionTotalRpt", "VoucherDate", new[] { "Warehouse=Warehouse.Name", "InventoryLocation=InventoryLocation.Name", "InventoryCode=Inventory.Code" },
                "BeginBaseQuantity", "ArrivalBaseQuantity", "DispatchBaseQuantity"));

            Assert.Equal(1, rows.Rows.Count);
            Assert.Equal(new[] { 14m, 5m, 2m }, Sums(rows, "beginbasequantity", "arrivalbasequantity", "dispatchbasequantity"));
        }
    
        [Fact]
        public void LocationDetailHasTheOpeningRowAndEachVoucherOfTheRange()
        {
            DataTable rows = Run(Query("ST_RDSPositionDetailRpt", "VoucherDate", new[] { "Warehouse=Warehouse.Name", "InventoryLocation=InventoryLocation.Name", "InventoryCode=Inventory.Code", "VoucherCode" },
                "BeginBaseQuantity", "ArrivalBaseQuantity", "DispatchBaseQuantity", "BaseQuantity"));

            // the opening row (row type 0) carries the opening as its stock
            Assert.Equal(3, rows.Rows.Count);
            Assert.Equal(14m, Convert.ToDecimal(rows.Select("eap_reportrowtype = 0").Single()["basequantity"]));
            Assert.Equal(new[] { 5m, 2m }, Sums(rows, "arrivalbasequantity", "dispatchbasequantity"));
        }
    
        [Fact]
        public void RunningAccountHasTheOpeningThenEachVoucherOfTheRange()
        {
            DataTable rows = Run(Query("ST_RDSRunningAccountRpt", "VoucherDate", new[] { "IDRDRecord", "VoucherTypeCode", "VoucherCode", "VoucherDate" },
                "BeginBaseQuantity", "ArrivalBaseQuantity", "DispatchBaseQuantity", "BaseQuantity"));

            // the opening (row type 0: February's receipt), March's two vouchers (10) and March's total (83)
            Assert.Equal(new[] { 0, 10, 10, 83 }, rows.Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["eap_reportrowtype"])).OrderBy(t => t));
            Assert.Equal(4m, Convert.ToDecimal(rows.Select("eap_reportrowtype = 0").Single()["basequantity"]));
            Assert.Equal(new[] { 5m, 2m }, Sums(new DataView(rows, "eap_reportrowtype = 10", null, DataViewRowState.CurrentRows).ToTable(), "arrivalbasequantity", "dispatchbasequantity"));
            Assert.Equal(new[] { 5m, 2m, 3m }, Sums(new DataView(rows, "eap_reportrowtype = 83", null, DataViewRowState.CurrentRows).ToTable(), "arrivalbasequantity", "dispatchbasequantity", "basequantity"));
        }
    
        [Fact]
        public void TraceFollowsEachReceiptOfTheRangeToWhatWasDispatched()
        {
            // the receipts' batches in the stock ledger, as costing leaves them: March's receipt of 5 gave 2 to March's dispatch
            foreach (var receipt in new[] { new { Date = "2031-02-10", In = 4m, Out = 0m }, new { Date = "2031-03-05", In = 5m, Out = 2m }, new { Date = "2031-05-02", In = 100m, Out = 0m } })
            {
                string batch = Id();
                Sql("insert into st_assistantdatabook(id,idinventory,idwarehouse,idvouchertypeflowunite,orderno,invoucherid,invoucherdetailid,vouchercodeflowunite,voucherdate,accountdate,"
                    + "inquantity,outquantity) values (@p0,@p1,@p2,'tst-st1001',1,@p3,@p4,@p5,cast(@p6 as timestamp),cast(@p6 as timestamp),@p7,@p8)",
                    batch, item, warehouse, vouchers[receipt.Date][0], vouchers[receipt.Date][1], "RD" + vouchers[receipt.Date][0].Substring(0, 8), receipt.Date, receipt.In, receipt.Out);
                if (receipt.Out == 0m)
                    continue;
                string ledger = Id();
                Sql("insert into st_subsidiarybook(id,idinventory,idwarehouse,voucherid,voucherdetailid,voucherdate,outquantity,orderno) values (@p0,@p1,@p2,@p3,@p4,'2031-03-20',2,2);"
                    + "insert into st_assistantdatarelation(id,assistantdatabookid,subsidiarybookid,accountdate,voucherid,voucherdetailid,idvouchertype,quantity) values (@p5,@p6,@p0,'2031-03-20',@p3,@p4,'tst-st1002',2)",
                    ledger, item, warehouse, vouchers["2031-03-20"][0], vouchers["2031-03-20"][1], Id(), batch);
            }

            ReportQueryResult result = new Ufida.T.ST.Report.Service.NewStockReportFactory().Execute(Query("ST_RDSTraceRpt", "RRecord.VoucherDate",
                new[] { "IDInventory=Inventory.ID", "InventoryCode=Inventory.Code", "IDWarehouse=Warehouse.ID", "Warehouse=Warehouse.Name", "RBusinessType=BusinessType.Name" },
                "ReceiveQuantity", "DispatchQuantity"));
            DataTable rows = ReportJobTests.Rows(result, "true");

            // March's receipt only, on a row for what went to the dispatch (A0) and one for what is left of it (A1)
            Assert.Equal(new[] { "A0", "A1" }, rows.Rows.Cast<DataRow>().Select(r => (string)r["displayindex"]).OrderBy(d => d));
            Assert.All(rows.Rows.Cast<DataRow>(), r => Assert.Equal("RD" + vouchers["2031-03-05"][0].Substring(0, 8), r["rrecordcode"]));
            Assert.Equal("5.0000", result.UserDefinedInfo["ReceiveQuantity"]);
            Assert.Equal(new[] { 2m }, Sums(rows, "dispatchquantity"));
        }
    }
}
