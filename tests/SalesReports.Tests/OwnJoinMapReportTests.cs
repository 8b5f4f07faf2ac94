/*
 * Runs the sales order detail report straight through NewSaleReportFactory, with no web page, and
 * reads the temp table it fills. Run builds a search plan bounded to March 2031 and narrowed to
 * one inventory code, puts the given columns into a solution, and executes both for a user id made
 * from the code. The test seeds one item with two orders, one inside and one outside the range.
 * Exactly one row must come back, which shows that the report joins its lines to their orders
 * through its own join map and keeps to the searched dates.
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

namespace SalesReports.Tests
{
    public class OwnJoinMapReportTests
    {
        private static ReportQueryResult Run(string reportName, string dateField, string code, params ReportTableColumnInfo[] columns)
        {
            var plan = new SearchPlanInfo();
            plan.SearchPlanItems.Add(new SearchPlanItem { FieldName = dateField, BeginValue = "2031-03-01", EndValue = "2031-03-31" });
            plan.SearchPlanItems.Add(new SearchPlanItem { FieldName = "Inventory.Code", BeginValue = code });
            var solution = new ReportSolution { ReportName = reportName, SearchPlanInfo = plan };
            solution.Columns.AddRange(columns);
            // The plan is handed over twice, in the context and inside the solution. The result
            // only names the temp table, so callers must query that table themselves to see the
            // rows.
            return new NewSaleReportFactory().Execute(new ReportQueryContext { ReportName = reportName, UserID = "u" + code, SearchPlanInfo = plan, ReportSolution = solution });
        }

        [Fact]
        public void DetailReportJoinsFromItsOwnMapAndKeepsToTheDates()
        {
            // The random eight-character code keeps this run's item and order codes apart from
            // rows that earlier runs left behind.
            string code = "O" + Guid.NewGuid().ToString("N").Substring(0, 8), item = SalesReportTests.Id();
            SalesReportTests.Sql("insert into aa_inventory(id,code,name) values(@p0,@p1,'item')", item, code);
            // Only the 6 March order (quantity 2) falls inside 1 to 31 March 2031. The 2 May order
            // (quantity 9) must be left out, so any 9 or a second row means the date range was
            // lost.
            foreach (var order in new[] { new { Code = "SO-M", Date = "2031-03-06", Quantity = 2m }, new { Code = "SO-Y", Date = "2031-05-02", Quantity = 9m } })
            {
                string id = SalesReportTests.Id();
                SalesReportTests.Sql("insert into sa_saleorder(id,code,voucherdate) values(@p0,@p1,cast(@p2 as timestamp))", id, order.Code + code, order.Date);
                SalesReportTests.Sql("insert into sa_saleorder_b(id,idsaleorderdto,idinventory,basequantity) values(@p0,@p1,@p2,@p3)", SalesReportTests.Id(), id, item, order.Quantity);
            }

            // SaleOrderDetailRpt's join map (rooted at its lines, SA_SaleOrder_b) is the one the report holds
            ReportQueryResult result = Run("SA_SaleOrderDetailRpt", "SaleOrder.VoucherDate", code, new ReportTableColumnInfo { FieldName = "SaleOrder.Code" },
                new ReportTableColumnInfo { FieldName = "Inventory.Code" }, new ReportTableColumnInfo { FieldName = "SaleOrderDetailDTO.BaseQuantity", CanSum = AggregateType.Sum });

            // The temp table's columns come out lower-cased ("code", "basequantity"), and the
            // assertions below read them by those names.
            DataTable rows = DBSessionFactory.getDBSession().findDataTable("select * from " + result.DbTempTableName);
            Assert.Equal(1, rows.Rows.Count);
            Assert.Equal("SO-M" + code, rows.Rows[0]["code"]);
            Assert.Equal(2m, Convert.ToDecimal(rows.Rows[0]["basequantity"]));
        }
    }
}
