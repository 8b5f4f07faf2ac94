/*
 * Runs two reports end to end through their factories against seeded rows and checks the computed
 * columns of the work table each report fills. Sql runs a statement on the session, Query builds a
 * quick-search context for the given columns, and Rows reads the matching work-table rows and then
 * drops the table, so a result can be read only once. Each test tags its rows with a random
 * eight-character key so that its rows can be picked out from whatever else the database holds.
 */
using System;
using System.Data;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.Report;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Report.Model;
using Ufida.T.EAP.ReportModel;
using Xunit;

namespace StockReports.Tests
{
    public class ReportJobTests
    {
        internal static void Sql(string sql)
        {
            DBSessionFactory.getDBSession().executeNonQuery(sql);
        }

        /// <summary>
        /// The solution and the context get the same SearchPlanInfo object, so a caller that swaps
        /// the plan must set it on both, as ReportSqlTests.Query does. The user id is "u" plus
        /// eight hex characters of a new GUID, so every context runs as a different user.
        /// </summary>
        internal static ReportQueryContext Query(string reportName, params ReportTableColumnInfo[] columns)
        {
            var solution = new ReportSolution { ReportName = reportName, SearchPlanInfo = new SearchPlanInfo() };
            solution.Columns.AddRange(columns);
            return new ReportQueryContext { ReportName = reportName, UserID = "u" + Guid.NewGuid().ToString("N").Substring(0, 8), ReportSearchType = ReportSearchType.QuickSearch, ReportSolution = solution, SearchPlanInfo = solution.SearchPlanInfo };
        }

        /// <summary>The report's rows (its work table, dropped after reading) that meet the condition.</summary>
        internal static DataTable Rows(ReportQueryResult result, string where)
        {
            try
            {
                return DBSessionFactory.getDBSession().findDataTable("select * from " + result.DbTempTableName + " where " + where);
            }
            finally
            {
                // The drop sits in finally so the work table goes even when the select or the
                // caller's condition fails.
                Sql("drop table " + result.DbTempTableName);
            }
        }

        [Fact]
        public void PurchaseInvoiceExecutionShowsWhatIsLeftToPay()
        {
            string k = Guid.NewGuid().ToString("N").Substring(0, 8);
            // One invoice line of 1000 is reached through a payment line by an arap_detail row
            // with cashamount 400 and auditflag 1, so the report's unsettled amount for the
            // invoice comes to 1000 - 400 = 600.
            Sql("insert into pu_purchaseinvoice(id,code) values('pi" + k + "','PI" + k + "');" + "insert into aa_inventory(id,code) values('inv" + k + "','INV" + k + "');"
                + "insert into pu_purchaseinvoice_b(id,idpurchaseinvoicedto,idinventory,taxamount,origtaxamount) values('pib" + k + "','pi" + k + "','inv" + k + "',1000,1000);"
                + "insert into arap_receivepayment(id,code,voucherstate) values('rp" + k + "','RP" + k + "','x');"
                + "insert into arap_receivepayment_b(id,idarapreceivepaymentdto,voucherdetailid) values('rpb" + k + "','rp" + k + "','pib" + k + "');"
                + "insert into arap_detail(id,voucherdetailid,cashamount,settleamount,origcashamount,origsettleamount,auditflag) values('ad" + k + "','pib" + k + "',400,0,400,0,1)");

            var c = Query("PU_PurchaseInvoiceExecuteRPT", new ReportTableColumnInfo { FieldName = "PurchaseInvoice.Code" }, new ReportTableColumnInfo { FieldName = "UnSettleAmount" });
            ReportQueryResult result = new Ufida.T.PU.Report.Service.NewPurchaseReportFactory().Execute(c);

            DataTable rows = Rows(result, "code='PI" + k + "'");
            Assert.Equal(1, rows.Rows.Count);
            Assert.Equal(600m, Convert.ToDecimal(rows.Rows[0]["unsettleamount"]));
        }

        [Fact]
        public void OpeningStockSumsOnlyOpeningVouchersPerItem()
        {
            string k = Guid.NewGuid().ToString("N").Substring(0, 8);
            // Lines of 5 and 7 sit on a voucher of one type and a line of 100 on a voucher of
            // another type; the report counts only the first type, so the item totals 5 + 7 = 12.
            Sql("insert into aa_inventory(id,code) values('inv" + k + "','INV" + k + "');"
                + "insert into aa_unit(id,name) values('u" + k + "','pcs');"
                + "insert into st_rdrecord(id,idvouchertype) values('rd" + k + "','AC3E4CA8-18ED-4E48-8464-F64379BCB10D'),('ro" + k + "','9A2C7C5A-A428-4669-AA40-0AA07758241B');"
                + "insert into st_rdrecord_b(id,idrdrecorddto,idinventory,idbaseunit,basequantity) values"
                + "('b1" + k + "','rd" + k + "','inv" + k + "','u" + k + "',5),('b2" + k + "','rd" + k + "','inv" + k + "','u" + k + "',7),('b3" + k + "','ro" + k + "','inv" + k + "','u" + k + "',100)");

            // AggregateType.Sum on the quantity column makes the report total it per item code,
            // which folds the two lines into one row.
            var c = Query("ST_PeriodStartOfStockRpt", new ReportTableColumnInfo { FieldName = "Inventory.Code" }, new ReportTableColumnInfo { FieldName = "RDRecord_b.BaseQuantity", CanSum = AggregateType.Sum });
            ReportQueryResult result = new Ufida.T.ST.Report.Service.NewStockReportFactory().Execute(c);

            // The work table's columns are read back in lower case, as "code" and "basequantity".
            DataTable rows = Rows(result, "code='INV" + k + "'");
            Assert.Equal(1, rows.Rows.Count);
            Assert.Equal(12m, Convert.ToDecimal(rows.Rows[0]["basequantity"]));
        }
    }
}
