/*
 * Builds the payable-side dashboard figures by composing SQL text over voucher, settlement and
 * ledger-balance tables and running it through the inherited dao. For each query, the base class's
 * FirstLayer/SecondLayer where-builders take a voucher code (CS02, ARAP01, PU03, PU04 or
 * arap_detail) and return two pieces: a filter fragment, and a join fragment through an out
 * parameter. Both are spliced into the SQL, and the method reads back scalar sums or grouped rows.
 * Query returns one row of four totals, FExpenseQuery and YFExpenseQuery return small title/amount
 * tables, and YFBalanceQuery returns per-partner balances. Whether purchase amounts come from
 * arrival or invoice tables is decided by IsPUArrivalAccount on each call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Ufida.T.EAP.Query.Common.Service;
using Ufida.T.EAP.Data;

namespace Ufida.T.SA.Report.Service
{
    public class PaymentCapitalQuery : AbstractViewQuery
    {

        /// <summary>
        /// Runs four scalar queries and packs their results into a single row of Table_Payment.
        /// Every query uses the same queryParameters, but each is filtered by the fragment built
        /// for its own voucher code. The where and join variables are reassigned between steps, so
        /// each fragment must be used before the next builder call overwrites it.
        /// </summary>
        public override System.Data.DataTable Query(Dictionary<string, object> queryParameters)
        {
            DataTable table = new DataTable("Table_Payment");
            // Two separate join variables are needed because the first total needs the CS02 and
            // ARAP01 join fragments at the same time.
            string whereJoinSql = "";
            string paymentJoinSql = "";
            //1、当前应付款项总额=采购费用+其他往来费用；
            //从存货费用单和付款单查询本次应付款项金额
            string canWhereSql = FirstLayerWhereSql(queryParameters, "CS02", out whereJoinSql);
            // The ARAP01 filter goes into mcanWhereSql here; later in the method the same variable
            // holds a whole purchase subquery instead.
            string mcanWhereSql = FirstLayerWhereSql(queryParameters, "ARAP01", out paymentJoinSql);
            // The total is expense-voucher detail tax amounts of one business type plus payment
            // settlement amounts where isreceiveflag is 0. Each side is wrapped in
            // isnull(sum(...),0), so an empty side adds 0 rather than turning the sum null;
            // expense 300 with no payments gives 300.
            string caSql = "select   (\n" +
                           "                                        (select   isnull(sum(expensevoucher_b.taxamount),0) \n" +
                           "                                         from     cs_expensevoucher_b expensevoucher_b\n" +
                           "                                                  inner join cs_expensevoucher ExpenseVoucherDTO on expensevoucher_b.idexpensevoucherdto=ExpenseVoucherDTO.id " + whereJoinSql +
                           " where    ExpenseVoucherDTO.idbusinesstype='abdf370a-4485-47ce-a4b6-c0359360fc4e' \n" +
                           "                                                  and ExpenseVoucherDTO.voucherstate='cb61249f-8222-44e0-b177-61fbc108ab61' and " + canWhereSql + ")\n" +
                           "                                    +\n" +
                           "                                        (select   isnull(sum(arapsettles.amount),0) \n" +
                           "                                         from     arap_receivepayment arap\n" +
                           "                                                  left join arap_receivepayment_multisettle as arapsettles on arap.id=arapsettles.idarapreceivepaymentdto " + paymentJoinSql + " where    arap.voucherstate='cb61249f-8222-44e0-b177-61fbc108ab61' \n" +
                           "                                                  and arap.isreceiveflag=0 and " + mcanWhereSql + ")\n" +
                           "                                    ) currentfexpenseallamount";

            // The outer select has no FROM clause, so the result always has exactly one row, and
            // only Rows[0][0] is read when the output row is built.
            UFTable currentAmountTable = dao.findTable(caSql);

            //2、当前应付采购费用
            string settleSql;
            // settleSql has no initial value, so both branches must assign it before it is run on
            // its own further down.
            if (IsPUArrivalAccount())//开启核算到货单
            {
                canWhereSql = FirstLayerWhereSql(queryParameters, "PU03", out whereJoinSql);

                // mcanWhereSql now holds a complete select that is later embedded as a
                // parenthesised scalar subquery. The PU03 filter and join are baked in here,
                // before the CS02 builder call overwrites them.
                mcanWhereSql = "select   isnull(sum(purchasearrival_b.taxamount),0)  \n" +
                                    "from     pu_purchasearrival_b purchasearrival_b\n" +
                                    "\t\t                                     inner join pu_purchasearrival purchasearrival on purchasearrival_b.idpurchasearrivaldto=purchasearrival.id " + whereJoinSql +
                               " where    purchasearrival.voucherstate='cb61249f-8222-44e0-b177-61fbc108ab61' and " + canWhereSql;

                // Uses the same joins and filter as the tax total above but sums origSettleAmount;
                // this query is executed separately and becomes the last output column.
                settleSql = "select   isnull(sum(purchasearrival_b.origSettleAmount),0)  \n" +
                                   "from     pu_purchasearrival_b purchasearrival_b\n" +
                                   "\t\t                                     inner join pu_purchasearrival purchasearrival on purchasearrival_b.idpurchasearrivaldto=purchasearrival.id " + whereJoinSql +
                                " where    purchasearrival.voucherstate='cb61249f-8222-44e0-b177-61fbc108ab61' and " + canWhereSql;
            }
            else
            {
                // The invoice path mirrors the arrival path: the same two sums, taken from
                // purchase invoice tables under the PU04 filter.
                canWhereSql = FirstLayerWhereSql(queryParameters, "PU04", out whereJoinSql);

                mcanWhereSql = "select   isnull(sum(purchaseinvoice_b.taxamount),0)  \n" +
                                       "from     pu_purchaseinvoice_b as purchaseinvoice_b\n" +
                                       "\t\t                                     inner join pu_purchaseinvoice as purchaseinvoice on purchaseinvoice_b.idpurchaseinvoicedto=purchaseinvoice.id " + whereJoinSql +
                                    " where    purchaseinvoice.voucherstate='cb61249f-8222-44e0-b177-61fbc108ab61' and " + canWhereSql;

                settleSql = "select   isnull(sum(purchaseinvoice_b.origSettleAmount),0)  \n" +
                                    "from     pu_purchaseinvoice_b as purchaseinvoice_b\n" +
                                    "\t\t                                     inner join pu_purchaseinvoice as purchaseinvoice on purchaseinvoice_b.idpurchaseinvoicedto=purchaseinvoice.id " + whereJoinSql +
                                 " where    purchaseinvoice.voucherstate='cb61249f-8222-44e0-b177-61fbc108ab61' and " + canWhereSql;
            }

            //其他往来费用
            canWhereSql = FirstLayerWhereSql(queryParameters, "CS02", out whereJoinSql);
            // Adds the purchase subquery to expense-voucher tax amounts of a second business type;
            // for example, purchase 1000 plus other expenses 200 yields currentyfexpenseamount
            // 1200.
            caSql = "select   (" + mcanWhereSql + ") \n" +
                           "                             + \n" +
                           "                             (select   isnull(sum(expensevoucher_b.taxamount),0) \n" +
                           "                              from     cs_expensevoucher_b expensevoucher_b\n" +
                           "                                       inner join cs_expensevoucher as ExpenseVoucherDTO on expensevoucher_b.idexpensevoucherdto= ExpenseVoucherDTO.id " + whereJoinSql +
                           " where    ExpenseVoucherDTO.voucherstate='cb61249f-8222-44e0-b177-61fbc108ab61' \n" +
                           "                                       and ExpenseVoucherDTO.idbusinesstype='1d7e4852-34e2-4eba-8a81-d9b707f2dfeb' and " + canWhereSql + ") \n" +
                           "                             as currentyfexpenseamount";

            UFTable currentYFAmountTable = dao.findTable(caSql);
            // Runs the settled-amount query built in whichever branch was taken.
            UFTable currentYFYFAmountTable = dao.findTable(settleSql);
            //3、当前应付余额
            //从往来余额表查询当前应付余额
            canWhereSql = FirstLayerWhereSqlEndDate(queryParameters, "arap_detail", out whereJoinSql);
            // The balance is amount minus settleamount summed over audited rows with isarflag 0.
            // Because of the inner isnull, a row with amount 500 and a null settleamount counts as
            // 500.
            caSql = "select   isnull(sum(isnull(amount,0.0)-isnull(settleamount,0.0)),0) as balanceamount\n" +
                    "                    from     arap_detail as detail " + whereJoinSql + " where    detail.isarflag = 0 and detail.auditflag = 1 and " + canWhereSql;
            UFTable yfbalanceTable = dao.findTable(caSql);

            //计算
            table.Columns.Add("__x", typeof(decimal));
            table.Columns.Add("currentfexpenseallamount", typeof(decimal));    //当前应付款项总额
            table.Columns.Add("currentyfexpenseamount", typeof(decimal));      //当前应付费用
            table.Columns.Add("balanceamount", typeof(decimal));               //当前应付余额
            table.Columns.Add("currentYFYFExpenseAmount", typeof(decimal));      //当前应付采购费用

            // Values must follow the order the columns were added: __x, then total, payable
            // expenses, balance, and settled amount. The string "1" is converted to the decimal
            // __x column by the DataTable, and passing true accepts the row immediately.
            table.LoadDataRow(new object[] { "1", currentAmountTable.DataTable.Rows[0][0], currentYFAmountTable.DataTable.Rows[0][0], yfbalanceTable.DataTable.Rows[0][0], currentYFYFAmountTable.DataTable.Rows[0][0] }, true);
            return table;
        }

        //应付账款（实际支出）。原饼图数据
        public System.Data.DataTable FExpenseQuery(Dictionary<string, object> queryParameters)
        {
            string joinWhereSql = "";
            // Uses the second-layer builder for ARAP01; the join text comes back through
            // joinWhereSql and goes right after the settlement left join.
            string canWhereSql = SecondLayerWhereSql(queryParameters, "ARAP01", out joinWhereSql);

            // Supplies the table behind a pie chart: one payment slice followed by one slice per
            // first-level expense item.
            DataTable table = new DataTable("FExpense");
            //付款金额
            string fexpenseSql = "select   isnull(sum(arapsettles.amount),0) fexpenseamount\n" +
                           "                           from     arap_receivepayment arap\n" +
                           "                                    left join  arap_receivepayment_multisettle as arapsettles on arap.id=arapsettles.idarapreceivepaymentdto " + joinWhereSql +
                           " where    arap.voucherstate = 'cb61249f-8222-44e0-b177-61fbc108ab61'\n" +
                           "                                    and arap.isreceiveflag = 0 and " + canWhereSql + GetPaymentVoucherAuthSql();
            // The outer sum with isnull always returns one row, so Rows[0][0] below is 0 when no
            // payments match.
            UFTable fexpensesTable = dao.findTable(fexpenseSql);

            //存货费用
            canWhereSql = SecondLayerWhereSql(queryParameters, "CS02", out joinWhereSql);
            // Groups expense-voucher details of one business type by first-level expense item and
            // sorts them by descending tax total. Because the item join is a left join, details
            // without an item fall into a single group whose id and name are null.
            string sql = "select   expenseitem.expenseitemid_lev1 as idexpenseitem_lev1,\n" +
                     "                             expenseitem.expenseitemcode_lev1 as expenseitemcode_lev1,\n" +
                     "                             expenseitem.expenseitemname_lev1 as expenseitemname_lev1,\n" +
                     "                             sum(detail.taxamount) as detailtaxamount\n" +
                     "                    from     cs_expensevoucher_b as detail\n" +
                     "                             left join aa_expenseitem_ext as expenseitem on detail.idexpenseitem = expenseitem.id\n" +
                     "                             left join cs_expensevoucher as expensevoucherdto on detail.idexpensevoucherdto = expensevoucherdto.id\n" +
                     "                             left join aa_busitype as bussinesstype on bussinesstype.id = expensevoucherdto.idbusinesstype " + joinWhereSql +
                     " where    (bussinesstype.id = 'abdf370a-4485-47ce-a4b6-c0359360fc4e') \n" +
                     "                             and voucherstate='cb61249f-8222-44e0-b177-61fbc108ab61' and " + canWhereSql + GetExpenseAuthSql() +
                     "\n                    group by expenseitem.expenseitemid_lev1,\n" +
                     "                             expenseitem.expenseitemcode_lev1,\n" +
                     "                             expenseitem.expenseitemname_lev1                      \n" +
                     "                    order by detailtaxamount desc ";

            DataTable expensevoucherTable = dao.findDataTable(sql);

            table.Columns.Add("__x", typeof(decimal));
            table.Columns.Add("title");
            table.Columns.Add("idmaterials");
            table.Columns.Add("expensevoucher", typeof(decimal));
            // The payment total comes first, tagged with the fixed idmaterials value nomaterials;
            // the expense rows follow in the query's descending order.
            table.LoadDataRow(new object[] { "1", "付款金额", "nomaterials", fexpensesTable.DataTable.Rows[0][0] }, true);
            int count = expensevoucherTable.Rows.Count;
            for (int key = 0; key < count; key++)
            {
                // Null item ids and names arrive as DBNull, and ToString turns them into empty
                // strings in the title and idmaterials columns.
                DataRow expensevoucherRow = expensevoucherTable.Rows[key];
                table.LoadDataRow(new object[] { count + 2, expensevoucherRow["expenseitemname_lev1"].ToString(), expensevoucherRow["idexpenseitem_lev1"].ToString(), expensevoucherRow["detailtaxamount"] }, true);
            }
            return table;
        }

        //应付费用组成。原饼图数据
        public System.Data.DataTable YFExpenseQuery(Dictionary<string, object> queryParameters)
        {
            // canWhereSql and joinWhereSql are reassigned before each query, once for the purchase
            // source and once for CS02.
            string joinWhereSql = "";
            string canWhereSql = "";
            DataTable table = new DataTable("YFExpense");


            string sql;
            UFTable purchaseTable;
            // Arrival and invoice sources both alias their sum as purchasearrivalamount, so the
            // caller sees the same column name either way.
            if (IsPUArrivalAccount())//开启核算到货单
            {
                canWhereSql = SecondLayerWhereSql(queryParameters, "PU03", out joinWhereSql);
                sql = "select   isnull(sum(purchasearrivaldetaildto.taxamount),0) as purchasearrivalamount \n" +
                                "from     pu_purchasearrival_b purchasearrivaldetaildto\n" +
                                "inner join pu_purchasearrival purchasearrival on purchasearrivaldetaildto.idpurchasearrivaldto=purchasearrival.id " + joinWhereSql +
                                           " where    purchasearrival.voucherstate='cb61249f-8222-44e0-b177-61fbc108ab61' and " + canWhereSql + GetPurchaseSql();
            }
            else
            {
                canWhereSql = SecondLayerWhereSql(queryParameters, "PU04", out joinWhereSql);
                sql = "select   isnull(sum(purchaseinvoicedetaildto.taxamount),0) as purchasearrivalamount \n" +
                                "from     pu_purchaseinvoice_b as purchaseinvoicedetaildto\n" +
                                "\t\t                         inner join pu_purchaseinvoice as purchaseinvoice on purchaseinvoicedetaildto.idpurchaseinvoicedto=purchaseinvoice.id " + joinWhereSql +
                                           " where    purchaseinvoice.voucherstate='cb61249f-8222-44e0-b177-61fbc108ab61' and " + canWhereSql + GetPurchaseSql();
            }
            // Both branches produce one summed row, so a single findTable call serves either
            // source.
            purchaseTable = dao.findTable(sql);

            canWhereSql = SecondLayerWhereSql(queryParameters, "CS02", out joinWhereSql);
            // The inner isnull keeps null detail amounts out of the sum, and the outer one turns
            // an empty match into 0. The business type here is the same second type that Query
            // counts as other expenses.
            sql = "select   isnull(sum(isnull(detail.taxamount,0)),0) as detailtaxamount\n" +
                 "                    from     cs_expensevoucher_b as detail\n" +
                 "                             left join aa_expenseitem_ext as expenseitem on detail.idexpenseitem = expenseitem.id\n" +
                 "                             left join cs_expensevoucher as ExpenseVoucherDTO on detail.idexpensevoucherdto = ExpenseVoucherDTO.id\n" +
                 "                             left join aa_busitype as bussinesstype on bussinesstype.id = ExpenseVoucherDTO.idbusinesstype " + joinWhereSql +
                                   " where    (bussinesstype.id = '1d7e4852-34e2-4eba-8a81-d9b707f2dfeb')  \n" +
                                   "                             and voucherstate='cb61249f-8222-44e0-b177-61fbc108ab61' and " + canWhereSql + GetExpenseAuthSql();
            UFTable fentryTable = dao.findTable(sql);

            table.Columns.Add("__x", typeof(decimal));
            table.Columns.Add("title");
            table.Columns.Add("idmaterials");
            table.Columns.Add("currentYF", typeof(decimal));
            // Always returns exactly two rows, purchase first, with fixed idmaterials keys
            // purchase and otherArap that identify the slices.
            table.LoadDataRow(new object[] { "1", "采购应付金额", "purchase", purchaseTable.DataTable.Rows[0][0] }, true);
            table.LoadDataRow(new object[] { "2", "其他往来费用", "otherArap", fentryTable.DataTable.Rows[0][0] }, true);
            return table;
        }

        //应付余额(供应商)
        public System.Data.DataTable YFBalanceQuery(Dictionary<string, object> queryParameters)
        {
            string joinWhereSql = "";
            string partnerJoinSql = "";
            //除了筛选条件需要额外关联往来合作伙伴表
            string canWhereSql = SecondLayerWhereSqlEndDate(queryParameters, "arap_detail", out joinWhereSql);
            // The select and group by use the alias partner. The extra join is added only when the
            // filter's join text does not already mention aa_partner (compared
            // case-insensitively), so the same table is not joined twice; otherwise the filter's
            // own join must supply that alias.
            if (!joinWhereSql.ToLower().Contains("aa_partner"))
            {
                partnerJoinSql = " left join aa_partner as partner on detail.idpartner = partner.id ";
            }

            // Returns one row per partner with its open payable balance, largest first. The
            // partner join is placed before the filter joins, so those joins can also refer to
            // partner.
            string sql = "select   partner.id as idpartner,\n" +
                           "                                    partner.name as partnername,\n" +
                           "\t\t                            isnull(sum(isnull(amount,0.0)-isnull(settleamount,0.0)),0) as balanceamount\n" +
                           "                           from     arap_detail as detail " + partnerJoinSql + joinWhereSql +
                           " where    detail.isarflag = 0 \n" +
                           "\t\t                            and detail.auditflag = 1  and " + canWhereSql + GetPaymentAccountSql() +
                           "\n                           group by partner.id,\n" +
                           "                                    partner.name\n" +
                           "                           order by balanceamount desc";

            DataTable arapBalance = dao.findDataTable(sql);
            return arapBalance;
        }

    }
}
