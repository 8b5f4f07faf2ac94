/*
 * Runs the sale order summary report through NewSaleReportFactory directly and reads the temp
 * table it fills. Each test instance makes one item with a mixed-case code and a unit, and
 * rewrites the report's relation entities so that order lines join their orders and the item.
 * Order adds audited orders of that item, and March builds a search plan and a summed-quantity
 * solution, executes them and returns every result row.
 */
using System;
using System.Data;
using Ufida.T.BAP.Base.Report;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Report.Model;
using Ufida.T.EAP.ReportModel;
using Ufida.T.SA.Report.Service;
using Xunit;
using static SalesReports.Tests.SalesReportTests;

namespace SalesReports.Tests
{
    /// <summary>The sale order summary (its tables from the report's metadata) on orders of one item of a mixed-case code.</summary>
    public class SaleOrderSumReportTests
    {
        /// <summary>
        /// xUnit makes a new instance per test, so each test gets its own code, item and unit. The
        /// "Ord" prefix gives the code its upper-case letter.
        /// </summary>
        private readonly string code = "Ord" + Guid.NewGuid().ToString("N").Substring(0, 8), item = Id(), unit = Id();

        public SaleOrderSumReportTests()
        {
            // Replaces all relation rows of SA_SaleOrderSumRpt: the order lines are the main
            // entity in the "from", and the order and the item are inner-joined on the lines'
            // foreign keys.
            Sql("delete from eap_reportrelationentity where reportname='SA_SaleOrderSumRpt';"
                + "insert into eap_reportrelationentity(id,reportname,entityname,dtoname,ismainentity,jointype,joinwhere,relationentity) values"
                + " (@p0,'SA_SaleOrderSumRpt','SaleOrderDetailDTO','SA_SaleOrder_b',1,'from','',''),"
                + " (@p1,'SA_SaleOrderSumRpt','SaleOrder','SA_SaleOrder',0,'inner join','SaleOrderDetailDTO.idSaleOrderDTO=SaleOrder.id','SaleOrderDetailDTO'),"
                + " (@p2,'SA_SaleOrderSumRpt','Inventory','AA_Inventory',0,'inner join','SaleOrderDetailDTO.idinventory=Inventory.id','SaleOrderDetailDTO')", Id(), Id(), Id());
            Sql("insert into aa_inventory(id,code,name) values(@p0,@p1,'item'); insert into aa_unit(id,name) values(@p2,'pcs')", item, code, unit);
        }

        /// <summary>An audited order of the item on the date; its line's id.</summary>
        private string Order(string date, decimal quantity)
        {
            string id = Id(), line = Id();
            // The order code is the first eight characters of its id. The fixed voucher state is
            // the audited one the summary above names.
            Sql("insert into sa_saleorder(id,code,voucherdate,voucherstate) values(@p0,@p1,cast(@p2 as timestamp),'CB61249F-8222-44E0-B177-61FBC108AB61')", id, id.Substring(0, 8), date);
            // The line records the item, the unit and the quantity given, and carries no amount.
            Sql("insert into sa_saleorder_b(id,idsaleorderdto,idinventory,idbaseunit,basequantity) values(@p0,@p1,@p2,@p3,@p4)", line, id, item, unit, quantity);
            return line;
        }

        /// <summary>The item's ordered base quantity of March, of the lines in the given execution state (any when null).</summary>
        private DataTable March(string executionState)
        {
            var plan = new SearchPlanInfo();
            // The date range covers March 2031 only, so the May order of 100 falls outside it.
            plan.SearchPlanItems.Add(new SearchPlanItem { FieldName = "SaleOrder.VoucherDate", BeginValue = "2031-03-01", EndValue = "2031-03-31" });
            plan.SearchPlanItems.Add(new SearchPlanItem { FieldName = "Inventory.Code", BeginValue = code });
            // The state filter is passed by its text in BeginText, not by id.
            if (executionState != null)
                plan.SearchPlanItems.Add(new SearchPlanItem { FieldName = "SaleOrder_VoucherState.id", BeginText = executionState });
            var solution = new ReportSolution { ReportName = "SA_SaleOrderSumRpt", SearchPlanInfo = plan };
            solution.Columns.Add(new ReportTableColumnInfo { FieldName = "Inventory.Code" });
            // Only the code and the summed base quantity are asked for, so March's orders of the
            // item fold into one row.
            solution.Columns.Add(new ReportTableColumnInfo { FieldName = "baseQuantity", CanSum = AggregateType.Sum });
            ReportQueryResult result = new NewSaleReportFactory().Execute(new ReportQueryContext { ReportName = "SA_SaleOrderSumRpt", UserID = "u" + code, SearchPlanInfo = plan, ReportSolution = solution });
            // The result lives only in the temp table named on the result, so the whole table is
            // read back.
            return DBSessionFactory.getDBSession().findDataTable("select * from " + result.DbTempTableName);
        }

        [Fact]
        public void SaleOrderSumFindsTheItemOfMixedCaseCodeThoughItLowerCasesItsSql()
        {
            Order("2031-03-05", 7m);
            Order("2031-03-20", 3m);
            Order("2031-05-02", 100m);

            // the report lower-cases its SQL, the item's code with it
            DataTable rows = March(null);

            // 7 and 3 in March sum to 10 in one row, and the May 100 is left out.
            Assert.Equal(1, rows.Rows.Count);
            Assert.Equal(10m, Convert.ToDecimal(rows.Rows[0]["basequantity"]));
        }

        [Fact]
        public void SaleOrderSumOfLinesUnderWayCountsThoseDeliveredInPart()
        {
            string partly = Order("2031-03-05", 10m), delivery = Id();
            Order("2031-03-06", 5m);
            string whole = Order("2031-03-07", 3m), dispatch = Id();
            // The parameters map in order: @p0 the delivery, @p2 the partly delivered line with 4
            // delivered against its 10, @p3 the dispatch record, @p5 the line of 3 dispatched in
            // full. The order of 5 gets no relation at all.
            Sql("insert into sa_saledelivery(id,voucherstate) values(@p0,'CB61249F-8222-44E0-B177-61FBC108AB61');"
                + "insert into sa_saledeliverysourcerelation(id,sourcevoucherdetailid,idsourcevouchertype,voucherid,basequantity) values(@p1,@p2,'6CD59336-6142-EDFD-82F2-8B774BF8575C',@p0,4);"
                + "insert into st_rdrecord(id,idvouchertype,voucherstate) values(@p3,'BB007F33-C0F0-4A19-8588-1E0E314D1F56','CB61249F-8222-44E0-B177-61FBC108AB61');"
                + "insert into st_rdrecordsourcerelation(id,sourcevoucherdetailid,idsourcevouchertype,voucherid,basequantity) values(@p4,@p5,'6CD59336-6142-EDFD-82F2-8B774BF8575C',@p3,3)",
                delivery, Id(), partly, dispatch, Id(), whole);

            // the state of each line is set by the report's stored procedure (Pro_SA_SaleOrderUpdateVoucherState)
            Assert.Equal(10m, Convert.ToDecimal(March("执行中").Rows[0]["basequantity"]));
            // The untouched order of 5 lands in its own state, and the fully dispatched 3 in the
            // next assertion in another, so each state sums exactly one line.
            Assert.Equal(5m, Convert.ToDecimal(March("生效未执行").Rows[0]["basequantity"]));
            Assert.Equal(3m, Convert.ToDecimal(March("执行完").Rows[0]["basequantity"]));
        }
    }
}
