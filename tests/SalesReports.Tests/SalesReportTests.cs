/*
 * Tests of the sales report factory and the sale-order trace service. Each test seeds its own rows
 * through parameterized SQL and then checks what the factory or service returns. Sql binds its
 * values in order as @p0, @p1 and so on, and runs the statement on a session taken from
 * DBSessionFactory. Id supplies fresh GUID text, so one test's keys and codes never meet
 * another's. The report tests read back the temporary table named in the result. The trace tests
 * pass a dictionary naming one sale order and compare the DataTable that comes back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ufida.T.BAP.Base.Report;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Report.Model;
using Ufida.T.EAP.ReportModel;
using Ufida.T.SA.DTO;
using Ufida.T.SA.Report.Service;
using Xunit;

namespace SalesReports.Tests
{
    public class SalesReportTests
    {
        internal static void Sql(string sql, params object[] values)
        {
            DBSession session = DBSessionFactory.getDBSession();
            for (int i = 0; i < values.Length; i++)
                session.addParamenter("p" + i, values[i]);
            session.executeNonQuery(sql);
        }

        /// <summary>
        /// GUID text in the default hyphenated 36-character form. It serves as a primary key and,
        /// in some tests, also as a voucher code.
        /// </summary>
        internal static string Id()
        {
            return Guid.NewGuid().ToString();
        }

        /// <summary>An inventory item, with a purchase invoice line and a sales invoice line of it on the given dates.</summary>
        internal static string Invoices(string inventoryCode, decimal bought, string boughtOn, decimal sold, string soldOn)
        {
            // Three separate ids: one for the item, one for the purchase invoice header and one
            // for the sales invoice header. Each invoice line gets its own fresh id inline below.
            string inv = Id(), pu = Id(), sa = Id();
            Sql("insert into aa_inventory(id,code,name) values(@p0,@p1,'item')", inv, inventoryCode);
            // The date comes in as text and is cast to timestamp in SQL. voucherstate is written
            // as an empty string, not an effective state.
            Sql("insert into pu_purchaseinvoice(id,voucherdate,voucherstate) values(@p0,cast(@p1 as timestamp),'')", pu, boughtOn);
            // One line with base quantity 1 whose taxamount is the bought amount, linked to the
            // header by idpurchaseinvoicedto and to the item by idinventory.
            Sql("insert into pu_purchaseinvoice_b(id,idpurchaseinvoicedto,idinventory,basequantity,taxamount) values(@p0,@p1,@p2,1,@p3)", Id(), pu, inv, bought);
            Sql("insert into sa_saleinvoice(id,voucherdate,voucherstate) values(@p0,cast(@p1 as timestamp),'')", sa, soldOn);
            Sql("insert into sa_saleinvoice_b(id,idsaleinvoicedto,idinventory,basequantity,taxamount) values(@p0,@p1,@p2,1,@p3)", Id(), sa, inv, sold);
            return inv;
        }

        [Fact]
        public void FactoryRunsTheInOutTaxReportOverTheInvoices()
        {
            // "T" plus the first 10 hex digits of a GUID makes a short code that no earlier run
            // used, so the Inventory.code filter matches only this test's item.
            string code = "T" + Guid.NewGuid().ToString("N").Substring(0, 10);
            // The item is bought for 500 on 10 February and sold for 120 on 5 March. Only the sale
            // falls inside the March range below, yet the assertions expect a retained amount of
            // 500.
            Invoices(code, 500m, "2031-02-10", 120m, "2031-03-05");
            var plan = new SearchPlanInfo();
            plan.SearchPlanItems.Add(new SearchPlanItem { FieldName = "VoucherDate", BeginValue = "2031-03-01", EndValue = "2031-03-31" });
            plan.SearchPlanItems.Add(new SearchPlanItem { FieldName = "Inventory.code", BeginValue = code });
            var solution = new ReportSolution { ReportName = "SA_InOutTaxContrastQueryRpt", SearchPlanInfo = plan };
            solution.Columns.Add(new ReportTableColumnInfo { FieldName = "Inventory.code" });
            solution.Columns.Add(new ReportTableColumnInfo { FieldName = "RetainedAmount", CanSum = AggregateType.Sum });
            // This column carries a MainTable. prefix, but the table it produces is read back
            // below under the plain name CurOutInvoiceAmount.
            solution.Columns.Add(new ReportTableColumnInfo { FieldName = "MainTable.CurOutInvoiceAmount", CanSum = AggregateType.Sum });
            solution.Columns.Add(new ReportTableColumnInfo { FieldName = "BalanceAmount", CanSum = AggregateType.Sum });
            // The context and its solution carry the same search plan. The user id is built from
            // the code, so each run has a user of its own.
            var context = new ReportQueryContext { ReportName = "SA_InOutTaxContrastQueryRpt", UserID = "u" + code, SearchPlanInfo = plan, ReportSolution = solution };

            ReportQueryResult result = new NewSaleReportFactory().Execute(context);

            // The rows themselves are not in the result: it names the temporary table they were
            // written to, and the test reads that table back with plain SQL on a new session.
            DataTable rows = DBSessionFactory.getDBSession().findDataTable("select * from " + result.DbTempTableName);
            Assert.Equal(1, result.RowCount);
            Assert.Equal(code, rows.Rows[0]["code"]);
            Assert.Equal(500m, Convert.ToDecimal(rows.Rows[0]["RetainedAmount"]));
            Assert.Equal(120m, Convert.ToDecimal(rows.Rows[0]["CurOutInvoiceAmount"]));
            // 380 is the retained 500 less the 120 invoiced out.
            Assert.Equal(380m, Convert.ToDecimal(rows.Rows[0]["BalanceAmount"]));
        }

        [Fact]
        public void FactoryRefusesAnUnknownReportName()
        {
            // The factory is expected to refuse this report name. Any exception type passes; only
            // its message must contain SA0001000.
            var error = Assert.ThrowsAny<Exception>(() => new NewSaleReportFactory().Execute(new ReportQueryContext { ReportName = "SA_SaleOrderDetailRPT" }));
            Assert.Contains("SA0001000", error.Message);
        }

        [Fact]
        public void TraceFindsThePurchaseOrdersOfASaleOrder()
        {
            // otherLine is never inserted as a sale order line, so the second purchase line traces
            // to nothing that belongs to this order.
            string order = Id(), line = Id(), otherLine = Id(), po = Id(), poLine = Id(), otherPoLine = Id();
            Sql("insert into sa_saleorder(id,code,voucherstate) values(@p0,'SO1',@p1)", order, VoucherState.Effective.Id);
            Sql("insert into sa_saleorder_b(id,idsaleorderdto) values(@p0,@p1)", line, order);
            Sql("insert into pu_purchaseorder(id,code,voucherdate,voucherstate) values(@p0,'PO1','2031-04-01',@p1)", po, VoucherState.Effective.Id);
            Sql("insert into pu_purchaseorder_b(id,idpurchaseorderdto,basequantity,origtaxamount) values(@p0,@p1,3,90)", poLine, po);
            Sql("insert into pu_purchaseorder_b(id,idpurchaseorderdto,basequantity,origtaxamount) values(@p0,@p1,4,80)", otherPoLine, po);
            // Only poLine traces back to this order's line. otherPoLine sits on the same purchase
            // order but traces to otherLine.
            Sql("insert into pu_purchaseorder_trace(idpurchaseorderdetaildto,sourcevoucherdetailid) values(@p0,@p1)", poLine, line);
            Sql("insert into pu_purchaseorder_trace(idpurchaseorderdetaildto,sourcevoucherdetailid) values(@p0,@p1)", otherPoLine, otherLine);
            // TreeNodeType and ID select the sale order. TreeWhereOql "1=1" is an always-true
            // condition, so it narrows nothing.
            var parameters = new Dictionary<string, object> { { "TreeNodeType", "SaleOrder" }, { "ID", order }, { "TreeWhereOql", "1=1" }, { "IsLaborCost", "01" } };
            int pageCount, totalCount;

            DataTable rows = new SaleOrderTraceToolService().FindPurchaseVoucher(VoucherType.PurchaseOrder.ID, parameters, 10, 1, out pageCount, out totalCount, "");

            // PO1 has two lines, but the result holds one row, and its Amount is 90, the traced
            // line's origtaxamount, not 90 + 80 = 170.
            Assert.Equal(1, totalCount);
            Assert.Equal("PO1", rows.Rows[0]["Code"]);
            Assert.Equal("PU02", rows.Rows[0]["MenuCode"]);
            Assert.Equal(90m, Convert.ToDecimal(rows.Rows[0]["Amount"]));
        }

        [Fact]
        public void OrderPurchaseExecutionLinkOfAPurchaseOrderKeepsThePurchaseLinesOfItsOwnSaleOrders()
        {
            // two sale orders, each with an audited purchase order made from its line
            string[] orders = { Id(), Id() }, lines = { Id(), Id() }, pos = { Id(), Id() }, poLines = { Id(), Id() };
            for (int i = 0; i < 2; i++)
            {
                // @p0 is used twice, so each order's code is its own id. The header and its line
                // are written in one call.
                Sql("insert into sa_saleorder(id,code) values(@p0,@p0); insert into sa_saleorder_b(id,idsaleorderdto) values(@p1,@p0)", orders[i], lines[i]);
                // Both purchase orders carry the state GUID that ReportSqlTests names Audited.
                Sql("insert into pu_purchaseorder(id,code,voucherstate) values(@p0,@p0,@p2); insert into pu_purchaseorder_b(id,idpurchaseorderdto) values(@p1,@p0)", pos[i], poLines[i], "CB61249F-8222-44E0-B177-61FBC108AB61");
                // Each source relation row ties one purchase line to one sale line and one
                // purchase order to one sale order, so the two pairs share no rows.
                Sql("insert into pu_purchaseorder_sourcerelation(idpurchaseorderdetaildto,sourcevoucherdetailid,voucherid,sourcevoucherid) values(@p0,@p1,@p2,@p3)", poLines[i], lines[i], pos[i], orders[i]);
            }
            var sqlContext = new Ufida.T.BAP.BusinessApplication.Report.ReportSqlContext { ReportName = "SA_SaleOrderPurManuExecuteRPT", UserID = "u" + Id() };

            // Only the first purchase order's id is passed, in the URL string. The method returns
            // SQL text rather than rows, and that SQL is run below.
            string sql = SaleOrderPurManuExecuteRPTLink.GetAssociatePurchaseOrderDetailIds(new ReportQueryContext { UrlString = "voucherID=" + pos[0] }, sqlContext, false);

            // The first column of each row is taken as a purchase line id.
            List<string> ids = DBSessionFactory.getDBSession().findDataTable(sql).Rows.Cast<DataRow>().Select(r => r[0].ToString()).ToList();
            Assert.Contains(poLines[0], ids);
            // Both pairs are audited and linked the same way, so only the link to pos[0] separates
            // the kept line from the dropped one.
            Assert.DoesNotContain(poLines[1], ids);
        }

        [Fact]
        public void TraceShowsEachReceiptOnceWhateverItemsItsDeliveryOrOrderHolds()
        {
            string order = Id(), l1 = Id(), l2 = Id(), delivery = Id(), a = Id(), b = Id();
            Sql("insert into aa_inventory(id,code,priuserdefnvc1) values(@p0,'A','red'),(@p1,'B','blue')", a, b);
            Sql("insert into sa_saleorder(id,code,voucherstate) values(@p0,'SO3',@p1)", order, VoucherState.Effective.Id);
            // Two lines of the order, l1 for item A and l2 for item B.
            Sql("insert into sa_saleorder_b(id,idsaleorderdto,idinventory) values(@p0,@p2,@p3),(@p1,@p2,@p4)", l1, l2, order, a, b);
            // a delivery of both lines, with one receipt of it, and one receipt of the order itself
            Sql("insert into sa_saledelivery(id,code) values(@p0,'SD3')", delivery);
            // The two Id() calls fill @p0 and @p1 with the delivery lines' own ids. Each delivery
            // line points at its order line through saleorderdetailid.
            Sql("insert into sa_saledelivery_b(id,idsaledeliverydto,idinventory,saleorderdetailid) values(@p0,@p2,@p3,@p4),(@p1,@p2,@p5,@p6)", Id(), Id(), delivery, a, l1, b, l2);
            // RC1 reaches the order only through the delivery (sourcevoucherid) and RC2 only
            // through saleorderid. Both have isreceiveflag 1 and the effective state.
            Sql("insert into arap_receivepayment(id,code,voucherdate,voucherstate,isreceiveflag,sourcevoucherid,saleorderid,origamount) values"
                + "(@p0,'RC1','2031-04-03',@p2,1,@p3,null,100),(@p1,'RC2','2031-04-04',@p2,1,null,@p4,30)", Id(), Id(), VoucherState.Effective.Id, delivery, order);
            var parameters = new Dictionary<string, object> { { "TreeNodeType", "SaleOrder" }, { "ID", order }, { "TreeWhereOql", "1=1" }, { "IsLaborCost", "01" } };
            int pageCount, totalCount;

            DataTable rows = new SaleOrderTraceToolService().FindSaleVoucher(VoucherType.ArapReceive.ID.ToString(), parameters, 10, 1, out pageCount, out totalCount, "");

            // RC1 belongs to a delivery with two lines and two items, yet it must appear once with
            // its 100. Sorting the rows makes their order irrelevant.
            Assert.Equal(new[] { "RC1|100", "RC2|30" }, rows.Rows.Cast<DataRow>().Select(r => r["Code"] + "|" + Convert.ToDecimal(r["Amount"]).ToString("0")).OrderBy(r => r));
        }

        [Fact]
        public void TraceFindsTheProductReceiptsOfASaleOrderThroughTheirTraceOrTheirOwnLink()
        {
            string order = Id(), line = Id(), traced = Id(), linked = Id();
            Sql("insert into sa_saleorder(id,code,voucherstate) values(@p0,'SO4',@p1)", order, VoucherState.Effective.Id);
            Sql("insert into sa_saleorder_b(id,idsaleorderdto) values(@p0,@p1)", line, order);
            // one receipt line traced to the order line, one linked to it on the line itself
            Sql("insert into st_rdrecord(id,code,idvouchertype,voucherstate) values(@p0,'PR1',@p2,@p3),(@p1,'PR2',@p2,@p3)", traced, linked, VoucherType.ProductReceive.ID.ToString(), VoucherState.Effective.Id);
            // Each receipt line reuses its header's id. PR1 has no saleorderdetailid and reaches
            // the order only through the trace row; PR2 reaches it only through its own
            // saleorderdetailid.
            Sql("insert into st_rdrecord_b(id,idrdrecorddto,basequantity,saleorderdetailid) values(@p0,@p0,4,null),(@p1,@p1,6,@p2)", traced, linked, line);
            Sql("insert into st_rdrecord_trace(id,idrdrecorddetaildto,sourcevoucherdetailid) values(@p0,@p1,@p2)", Id(), traced, line);
            var parameters = new Dictionary<string, object> { { "TreeNodeType", "SaleOrder" }, { "ID", order }, { "TreeWhereOql", "1=1" }, { "IsLaborCost", "01" } };
            int pageCount, totalCount;

            DataTable rows = new SaleOrderTraceToolService().FindProductVoucher(VoucherType.ProductReceive.ID.ToString(), parameters, 10, 1, out pageCount, out totalCount, "");

            // Each receipt appears once with the quantity of its single line: PR1 with 4, PR2 with
            // 6.
            Assert.Equal(new[] { "PR1|4", "PR2|6" }, rows.Rows.Cast<DataRow>().Select(r => r["Code"] + "|" + Convert.ToDecimal(r["Quantity"]).ToString("0")).OrderBy(r => r));
        }

        [Fact]
        public void TraceShowsEachLineOfAReceivableToPayableOffsetCancellingItsOwnAmount()
        {
            string order = Id(), line = Id(), delivery = Id(), d1 = Id(), d2 = Id(), offset = Id();
            Sql("insert into sa_saleorder(id,code,voucherstate) values(@p0,'SO2',@p1)", order, VoucherState.Effective.Id);
            Sql("insert into sa_saleorder_b(id,idsaleorderdto) values(@p0,@p1)", line, order);
            // two delivery lines of the order line, offset against payables by one voucher: 60 of the first, 40 of the second
            Sql("insert into sa_saledelivery_b(id,idsaledeliverydto) values(@p0,@p2),(@p1,@p2)", d1, d2, delivery);
            // Each source relation row reuses its delivery line's id as its own id, and both point
            // at the one order line.
            Sql("insert into sa_saledeliverysourcerelation(id,idsaledeliverydetaildto,sourcevoucherdetailid) values(@p0,@p0,@p2),(@p1,@p1,@p2)", d1, d2, line);
            // One offset voucher with a total of 100, with the receivable-to-payable business type
            // as idbusitype.
            Sql("insert into arap_strikebalance(id,code,voucherdate,voucherstate,idbusitype,origcurrenttotalamount) values(@p0,'SB1','2031-04-02',@p1,@p2,100)", offset, VoucherState.Effective.Id, BusinessType.ArapReciveToPayment.ID.ToString());
            // The detail rows reuse the delivery line ids both as their own ids and as
            // voucherdetailid, splitting the 100 into 60 and 40.
            Sql("insert into arap_strikebalance_firstdetail(id,idarapstrikebalancedto,voucherdetailid,origcurrentamount) values(@p0,@p2,@p0,60),(@p1,@p2,@p1,40)", d1, d2, offset);
            var parameters = new Dictionary<string, object> { { "TreeNodeType", "SaleOrder" }, { "ID", order }, { "TreeWhereOql", "1=1" }, { "IsLaborCost", "01" } };
            int pageCount, totalCount;

            // Each row is expected to show the 60 or the 40 of its own detail line, fully
            // cancelled with 0 left, rather than the voucher's 100 total.
            DataTable rows = new SaleOrderTraceToolService().FindSaleVoucher(VoucherType.ArapReciveToPayment.ID.ToString(), parameters, 10, 1, out pageCount, out totalCount, "");

            // amount, cancelled, not cancelled: each line its own
            Assert.Equal(new[] { "40|40|0", "60|60|0" }, rows.Rows.Cast<DataRow>()
                .Select(r => string.Join("|", new[] { "Amount", "CancelOrigAmount", "NotCancelOrigAmount" }.Select(c => Convert.ToDecimal(r[c]).ToString("0")))).OrderBy(r => r));
        }
    }
}
