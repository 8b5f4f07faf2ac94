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
    public class SaleOrderSumReportTests
    {
        [Fact]
        public void SaleOrderSumFindsTheItemOfMixedCaseCodeThoughItLowerCasesItsSql()
        {
            string code = "Ord" + Guid.NewGuid().ToString("N").Substring(0, 8), item = Id(), unit = Id();
            Sql("delete from eap_reportrelationentity where reportname='SA_SaleOrderSumRpt';"
                + "insert into eap_reportrelationentity(id,reportname,entityname,dtoname,ismainentity,jointype,joinwhere,relationentity) values"
                + " (@p0,'SA_SaleOrderSumRpt','SaleOrderDetailDTO','SA_SaleOrder_b',1,'from','',''),"
                + " (@p1,'SA_SaleOrderSumRpt','SaleOrder','SA_SaleOrder',0,'inner join','SaleOrderDetailDTO.idSaleOrderDTO=SaleOrder.id','SaleOrderDetailDTO'),"
                + " (@p2,'SA_SaleOrderSumRpt','Inventory','AA_Inventory',0,'inner join','SaleOrderDetailDTO.idinventory=Inventory.id','SaleOrderDetailDTO')", Id(), Id(), Id());
            Sql("insert into aa_inventory(id,code,name) values(@p0,@p1,'item'); insert into aa_unit(id,name) values(@p2,'pcs')", item, code, unit);
            foreach (var order in new[] { new { Date = "2031-03-05", Quantity = 7m }, new { Date = "2031-03-20", Quantity = 3m }, new { Date = "2031-05-02", Quantity = 100m } })
            {
                string id = Id();
                Sql("insert into sa_saleorder(id,code,voucherdate,voucherstate) values(@p0,@p1,cast(@p2 as timestamp),'CB61249F-8222-44E0-B177-61FBC108AB61')", id, id.Substring(0, 8), order.Date);
                Sql("insert into sa_saleorder_b(id,idsaleorderdto,idinventory,idbaseunit,basequantity) values(@p0,@p1,@p2,@p3,@p4)", Id(), id, item, unit, order.Quantity);
            }
            var plan = new SearchPlanInfo();
            plan.SearchPlanItems.Add(new SearchPlanItem { FieldName = "SaleOrder.VoucherDate", BeginValue = "2031-03-01", EndValue = "2031-03-31" });
            plan.SearchPlanItems.Add(new SearchPlanItem { FieldName = "Inventory.Code", BeginValue = code });
            var solution = new ReportSolution { ReportName = "SA_SaleOrderSumRpt", SearchPlanInfo = plan };
            solution.Columns.Add(new ReportTableColumnInfo { FieldName = "Inventory.Code" });
            solution.Columns.Add(new ReportTableColumnInfo { FieldName = "baseQuantity", CanSum = AggregateType.Sum });

            // the report lower-cases its SQL, the item's code with it
            ReportQueryResult result = new NewSaleReportFactory().Execute(new ReportQueryContext { ReportName = "SA_SaleOrderSumRpt", UserID = "u" + code, SearchPlanInfo = plan, ReportSolution = solution });

            DataTable rows = DBSessionFactory.getDBSession().findDataTable("select * from " + result.DbTempTableName);
            Assert.Equal(1, rows.Rows.Count);
            Assert.Equal(10m, Convert.ToDecimal(rows.Rows[0]["basequantity"]));
        }
    }
}
