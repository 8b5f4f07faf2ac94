/*
 * Builds a withdrawal-capacity summary and the drill-down tables behind each of its figures, by
 * composing SQL aggregate statements and running them through the inherited dao. Query makes one
 * row of five decimal totals: cash balance, current receipts, receivable-related receipts, settle
 * amount and receivable balance. It uses the base class's first-layer where builders.
 * BankAccountQuery, CurrentSExpenseQuery, CurrentYSQuery and YSBalanceQuery break those figures
 * down using the second-layer builders, and most of them also append the inherited permission
 * fragments. Every builder returns a predicate and hands back a join fragment through its out
 * parameter; both are spliced into the SQL text. IsSADeliveryAccount decides whether the sales
 * part reads delivery tables or invoice tables.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;

namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// 提现能力查询
    /// </summary>
    public class WithdrawalCapitalQuery : AbstractViewQuery
    {
        /// <summary>
        /// 运行实现
        /// </summary>
        /// <param name="queryParameters"></param>
        /// <returns></returns>
        public override DataTable Query(Dictionary<string, object> queryParameters)
        {
            // The result table is filled with exactly one row at the end of the method.
            DataTable datatable = new DataTable("Table_WithdrawalCapital");

            string cashaccountSql = ""; ;
            string whereSql = ""; ;//首层过滤条件
            string innerJoinsSql = null;

            //查询条件2
            whereSql = this.FirstLayerWhereSqlEndDate(queryParameters, "cs_cashaccount", out cashaccountSql);
            // For every cash row, null amount, inamount and outamount values are counted as 0
            // before summing, so the balance is amount + inamount − outamount. For example, 100 +
            // 50 − 30 gives 120. The outer isnull turns the null that SUM gives when no row
            // matches into 0. Opening-period rows are always counted. Other rows count only when
            // sourcevoucherauditor has a non-zero length, and a null auditor makes len() null,
            // which excludes the row.
            string sql = @"select   isnull(sum(isnull(amount,0.0)) + sum(isnull(inamount,0)) - sum(isnull(outamount,0)),0) as cashaccount
                           from     cs_cashaccount as cashaccount " + cashaccountSql + @" where    ((len(cashaccount.sourcevoucherauditor) != 0  
                                    and isperiodbeginning = 0)
                                    or isperiodbeginning = 1) and " + whereSql;
            // An aggregate without GROUP BY always returns one row, so the Rows[0][0] read at the
            // end of the method always has a row to read.
            Ufida.T.EAP.Data.UFTable UFTable_cashaccount = this.dao.findTable(sql);

            // Two separate fragment pairs are kept because the next statement joins the
            // income-voucher subquery and the receipt subquery, and each needs its own where and
            // join text. Each fragment follows a literal "and", so it has to be a non-empty
            // predicate for the SQL to parse.
            whereSql = this.FirstLayerWhereSql(queryParameters, "CS03", out innerJoinsSql);
            string arapInnerJoinsSql = "";
            string arapWhereSql = this.FirstLayerWhereSql(queryParameters, "ARAP01", out arapInnerJoinsSql);

            // Current receipts are the sum of two parts. The first is income-voucher tax amounts
            // for one fixed business type id. The second is receive-payment amounts with
            // isreceiveflag = 1. Both parts filter on the same fixed voucherstate id, and each
            // subquery's isnull turns an empty result into 0 before the two are added.
            sql = @"select   (
                                 (select   isnull(sum(incomevoucherdto.taxamountsum),0)  
                                  from     cs_incomevoucher incomevoucherdto " + innerJoinsSql + @" where    voucherstate='cb61249f-8222-44e0-b177-61fbc108ab61' 
                                           and idbusinesstype='37c8695b-31a7-48cb-b40a-87c79c4558df' and " + whereSql + @")
                             +
                                 (select   isnull(sum(arap.amount),0) 
                                  from     arap_receivepayment arap " + arapInnerJoinsSql + @" where    arap.voucherstate='cb61249f-8222-44e0-b177-61fbc108ab61' 
                                           and arap.isreceiveflag=1 and " + arapWhereSql + @")
                             ) currentsincomeamount";
            Ufida.T.EAP.Data.UFTable UFTable_CurrentSIncomeAmount = this.dao.findTable(sql);

            string ysSql1 = "";
            string ysSql2 = "";
            // The sales part of the receivable figures reads sa_saledelivery tables when this
            // returns true, and sa_saleinvoice tables otherwise. The "SA04" or "SA05" where key is
            // chosen to match.
            if (this.IsSADeliveryAccount())
            {
                whereSql = this.FirstLayerWhereSql(queryParameters, "SA04", out innerJoinsSql);
                // This sums taxamount and the next statement sums origSettleAmount over the same
                // line rows and filter. Only this one is merged into the composite statement
                // below.
                ysSql1 = @"select   isnull(sum(saledelivery_b.taxamount),0)  
                                      from     sa_saledelivery_b saledelivery_b
		                                       inner join sa_saledelivery saledelivery on saledelivery_b.idsaledeliverydto=saledelivery.id " + innerJoinsSql + @" where    saledelivery.voucherstate='cb61249f-8222-44e0-b177-61fbc108ab61' and " + whereSql;
                ysSql2 = @"select   isnull(sum(saledelivery_b.origSettleAmount),0)  
                                      from     sa_saledelivery_b saledelivery_b
		                                       inner join sa_saledelivery saledelivery on saledelivery_b.idsaledeliverydto=saledelivery.id " + innerJoinsSql + @" where    saledelivery.voucherstate='cb61249f-8222-44e0-b177-61fbc108ab61' and " + whereSql;
            }
            else
            {
                whereSql = this.FirstLayerWhereSql(queryParameters, "SA05", out innerJoinsSql);
                ysSql1 = @"select   isnull(sum(saleinvoice_b.taxamount),0)  
                                      from     sa_saleinvoice_b saleinvoice_b
		                                       inner join sa_saleinvoice saleinvoice on saleinvoice_b.idsaleinvoicedto=saleinvoice.id " + innerJoinsSql + @" where    saleinvoice.voucherstate='cb61249f-8222-44e0-b177-61fbc108ab61' and " + whereSql;
                ysSql2 = @"select   isnull(sum(saleinvoice_b.origSettleAmount),0)  
                                      from     sa_saleinvoice_b saleinvoice_b
		                                       inner join sa_saleinvoice saleinvoice on saleinvoice_b.idsaleinvoicedto=saleinvoice.id " + innerJoinsSql + @" where    saleinvoice.voucherstate='cb61249f-8222-44e0-b177-61fbc108ab61' and " + whereSql;
            }

            // Retail settlement lines are joined to aa_inventory. This lets the where or join
            // fragment built for "RE20" refer to inventory columns.
            whereSql = this.FirstLayerWhereSql(queryParameters, "RE20", out innerJoinsSql);
            string ysSql3 = @"select   isnull(sum(RetailSettle_b.taxamount),0)  
                        from     RE_RetailSettle_b RetailSettle_b
		                         inner join RE_RetailSettle RetailSettle on RetailSettle_b.idRetailSettleDTO=RetailSettle.id
		                         inner join aa_inventory inventory on RetailSettle_b.idinventory=inventory.id " + innerJoinsSql + @" where  RetailSettle.voucherstate = 'cb61249f-8222-44e0-b177-61fbc108ab61' and " + whereSql;
            // whereSql and innerJoinsSql were overwritten by the sales and retail builders, so the
            // "CS03" fragments are rebuilt before the third subquery uses them.
            whereSql = this.FirstLayerWhereSql(queryParameters, "CS03", out innerJoinsSql);
            // Adds three scalar subqueries: sales tax amount, retail tax amount, and income
            // vouchers of a second fixed business type id. Each is already wrapped in isnull, so a
            // part with no rows adds 0 rather than making the total null.
            sql = @"select   (" + ysSql1 + @") + (" + ysSql3 + @")	
                             + 
                             (select   isnull(sum(incomevoucherdto.taxamountsum),0)  
                              from     cs_incomevoucher incomevoucherdto " + innerJoinsSql + @" where    voucherstate='cb61249f-8222-44e0-b177-61fbc108ab61' 
                                       and idbusinesstype='209d7654-9f25-40da-9154-e3948b841529' and " + whereSql + @") 
                             as currentysincomeamoumt";
            Ufida.T.EAP.Data.UFTable UFTable_CurrentYSIncomeAmoumt = this.dao.findTable(sql);

            // ysSql2 still holds the sales fragments captured when it was built, so it is
            // unaffected by the later reassignments of whereSql.
            Ufida.T.EAP.Data.UFTable UFTable_CurrentYSYSIncomeAmount = this.dao.findTable(ysSql2);

            // This reuses cashaccountSql as the out variable, now for the arap_detail join
            // fragment.
            whereSql = this.FirstLayerWhereSqlEndDate(queryParameters, "arap_detail", out cashaccountSql);
            //查询应收余额
            sql = @"select   isnull(sum(isnull(amount,0.0)-isnull(settleamount,0.0)),0) as balanceamount
                    from     arap_detail as detail " + cashaccountSql + @" where    detail.isarflag = 1 
                             and detail.auditflag = 1 and " + whereSql;
            Ufida.T.EAP.Data.UFTable UFTable_BalanceAmount = this.dao.findTable(sql);

            // The column order must match the order of the object array loaded below.
            datatable.Columns.Add("__x", typeof(decimal));
            datatable.Columns.Add("cashAccount", typeof(decimal));//提现余额
            datatable.Columns.Add("currentSIncomeAmount", typeof(decimal));//当前收款金额
            datatable.Columns.Add("currentYSIncomeAmoumt", typeof(decimal));//其中应收收款
            datatable.Columns.Add("balanceAmount", typeof(decimal));//合计应收余额
            datatable.Columns.Add("currentYSYSIncomeAmount", typeof(decimal));//其中应收收款额方

            // The string "1" is converted to decimal by the DataTable. The table has no primary
            // key, so LoadDataRow always appends a new row, and the true argument marks it as
            // unchanged.
            datatable.LoadDataRow(new object[] { "1", UFTable_cashaccount.DataTable.Rows[0][0], UFTable_CurrentSIncomeAmount.DataTable.Rows[0][0],
             UFTable_CurrentYSIncomeAmoumt.DataTable.Rows[0][0], UFTable_BalanceAmount.DataTable.Rows[0][0],UFTable_CurrentYSYSIncomeAmount.DataTable.Rows[0][0]}, true);

            return datatable;
        }

        /// <summary>
        /// 银行账户余额查询
        /// </summary>
        /// <param name="queryParameters"></param>
        /// <returns></returns>
        public DataTable BankAccountQuery(Dictionary<string, object> queryParameters)
        {
            string cashaccountSql = "";
            // The EndDate variant of the second-layer builder is used here, as it is for the
            // receivable balance, while the receipt and receivable breakdowns use the plain
            // builder.
            string whereSql = this.SecondLayerWhereSqlEndDate(queryParameters, "cs_cashaccount", out cashaccountSql);
            // Uses the same cash formula and opening-period rule as Query, grouped per bank
            // account. The join is a left outer join, so cash rows with no matching bank account
            // fall into one group with null id and name. GetCashSumAccountAuthSql is appended
            // straight after the where fragment with no separator added here.
            string sql = @"select   bankaccount.id as bankaccountid,
		                            bankaccount.name as bankaccountname, 
		                            bankaccount.bankno as bankaccountbankno,
		                            isnull(sum(isnull(amount,0.0)) + sum(isnull(inamount,0)) - sum(isnull(outamount,0)),0) as currentperiodbanlance
                           from     cs_cashaccount as cashaccount
		                            left outer join aa_bankaccount as bankaccount on cashaccount.idbankaccount = bankaccount.id " + cashaccountSql + @" where    ((len(cashaccount.sourcevoucherauditor) != 0  
                                    and isperiodbeginning = 0)
                                    or isperiodbeginning = 1) and " + whereSql + GetCashSumAccountAuthSql() + @"
                           group by bankaccount.id, 
                                    bankaccount.name,
                                    bankaccount.bankno 
                           order by currentperiodbanlance desc ";
            DataTable dataTable = this.dao.findDataTable(sql);
            return dataTable;
        }

        /// <summary>
        /// 当前收款金额
        /// </summary>
        /// <param name="queryParameters"></param>
        /// <returns></returns>
        public DataTable CurrentSExpenseQuery(Dictionary<string, object> queryParameters)
        {
            string arapInnerJoinsSql = "";
            string arapSql = this.SecondLayerWhereSql(queryParameters, "ARAP01", out arapInnerJoinsSql);
            DataTable datatable = new DataTable("SExpense");

            // The left join keeps receipts that have no multisettle rows, and their null amounts
            // become 0. The total is therefore the sum of the settlement-detail amounts, not of
            // arap.amount.
            string sql1 = @"select   isnull(sum(isnull(arapsettles.amount,0)),0) as settledetailamount
                           from     arap_receivepayment as arap
                                    left join arap_receivepayment_multisettle as arapsettles on arap.id = arapsettles.idarapreceivepaymentdto " + arapInnerJoinsSql + @" where    arap.voucherstate = 'cb61249f-8222-44e0-b177-61fbc108ab61' 
		                            and arap.isreceiveflag = 1 and " + arapSql + base.GetPaymentVoucherAuthSql();
            Ufida.T.EAP.Data.UFTable UFTable1 = this.dao.findTable(sql1);

            string innerJoinsSql = null;
            string whereSql = this.SecondLayerWhereSql(queryParameters, "CS03", out innerJoinsSql);
            //get the data of statistics
            string sql2 = @"select   incomeitem.incomeid_lev1 as idincomeitem_lev1,
                             incomeitem.incomecode_lev1 as incomecode_lev1,
                             incomeitem.incomename_lev1 as incomeitem_lev1,
                             sum(detail.taxamount) as detailtaxamount
                    from     cs_incomevoucher_b as detail
                             left join aa_income_ext as incomeitem on detail.idincomeitem = incomeitem.[id]
                             left join cs_incomevoucher as incomevoucherdto on detail.idincomevoucherdto = incomevoucherdto.[id]
                             left join aa_busitype as businesstype on incomevoucherdto.idbusinesstype = businesstype.[id] " + innerJoinsSql + @" where    (businesstype.id = '37c8695b-31a7-48cb-b40a-87c79c4558df') 
                             and incomevoucherdto.voucherstate = 'cb61249f-8222-44e0-b177-61fbc108ab61' and " + whereSql + base.GetIncomeAuthSql() + @"
                    group by incomeitem.incomeid_lev1,
                             incomeitem.incomecode_lev1,
                             incomeitem.incomename_lev1
                    order by detailtaxamount desc ";
            DataTable dat_sExpense = this.dao.findDataTable(sql2);

            //add data
            datatable.Columns.Add("__x", typeof(decimal));
            datatable.Columns.Add("title");
            datatable.Columns.Add("idmaterials");
            datatable.Columns.Add("sExpenseVoucher", typeof(decimal));

            // The first row is always the receipts total, with the fixed title and the id
            // "nomaterials".
            datatable.LoadDataRow(new object[] { "1", "收款金额", "nomaterials", UFTable1.DataTable.Rows[0][0] }, true);
            int max = dat_sExpense.Rows.Count;
            // The __x value is i + 2, so the item rows are numbered after the total row. For
            // example, two income items give __x values 1, 2 and 3. A null item name or id becomes
            // an empty string through DBNull.ToString().
            for (int i = 0; i < max; i++)
            {
                DataRow dataRow = dat_sExpense.Rows[i];
                datatable.LoadDataRow(new object[] { i + 2, dataRow["incomeitem_lev1"].ToString(), dataRow["idincomeitem_lev1"].ToString(), dataRow["detailtaxamount"] }, true);
            }
            return datatable;
        }

        /// <summary>
        /// 当前应收款
        /// </summary>
        /// <param name="queryParameters"></param>
        /// <returns></returns>
        public DataTable CurrentYSQuery(Dictionary<string, object> queryParameters)
        {
            string innerJoinsSql = null;
            string whereSql = "";
            string sql = "";
            // Chooses between delivery and invoice tables in the same way as Query, but with
            // second-layer filters and the sale permission fragment appended.
            if (this.IsSADeliveryAccount())
            {
                whereSql = this.SecondLayerWhereSql(queryParameters, "SA04", out innerJoinsSql);
                sql = @"select   isnull(sum(saledeliverydetaildto.taxamount),0)  
                        from     sa_saledelivery_b saledeliverydetaildto
		                         inner join sa_saledelivery saledelivery on saledeliverydetaildto.idsaledeliverydto=saledelivery.id " + innerJoinsSql + @" where    saledelivery.voucherstate='cb61249f-8222-44e0-b177-61fbc108ab61' and " + whereSql + GetSaleAuthSql();
            }
            else
            {
                whereSql = this.SecondLayerWhereSql(queryParameters, "SA05", out innerJoinsSql);
                sql = @"select   isnull(sum(saleinvoicedetaildto.taxamount),0)  
                        from     sa_saleinvoice_b saleinvoicedetaildto
		                         inner join sa_saleinvoice saleinvoice on saleinvoicedetaildto.idsaleinvoicedto=saleinvoice.id " + innerJoinsSql + @" where    saleinvoice.voucherstate='cb61249f-8222-44e0-b177-61fbc108ab61' and " + whereSql + GetSaleAuthSql();
            }

            Ufida.T.EAP.Data.UFTable UFTable1 = this.dao.findTable(sql);

            whereSql = this.SecondLayerWhereSql(queryParameters, "RE20", out innerJoinsSql);
            string sql2 = @"select   isnull(sum(RetailSettle_b.taxamount),0)  
                        from     RE_RetailSettle_b RetailSettle_b
		                         inner join RE_RetailSettle RetailSettle on RetailSettle_b.idRetailSettleDTO=RetailSettle.id
		                         inner join aa_inventory inventory on RetailSettle_b.idinventory=inventory.id " + innerJoinsSql + @" where  RetailSettle.voucherstate = 'cb61249f-8222-44e0-b177-61fbc108ab61' and " + whereSql + GetSettleVoucherAuthSql();
            Ufida.T.EAP.Data.UFTable UFTable2 = this.dao.findTable(sql2);

            whereSql = this.SecondLayerWhereSql(queryParameters, "CS03", out innerJoinsSql);

            // Uses the same business type id as the third part of Query's receivable-receipts sum.
            // Together with the sales and retail sums, this gives the three rows below.
            string sql3 = @"select   isnull(sum(detail.taxamount),0) as detailtaxamount
                    from     cs_incomevoucher_b as detail
                             left join aa_income_ext as incomeitem on detail.idincomeitem = incomeitem.[id]
                             left join cs_incomevoucher as incomevoucherdto on detail.idincomevoucherdto = incomevoucherdto.[id]
                             left join aa_busitype as businesstype on incomevoucherdto.idbusinesstype = businesstype.[id] " + innerJoinsSql + @" where    (businesstype.id = '209d7654-9f25-40da-9154-e3948b841529' 
                             and incomevoucherdto.voucherstate='cb61249f-8222-44e0-b177-61fbc108ab61') and " + whereSql + GetIncomeAuthSql();
            Ufida.T.EAP.Data.UFTable UFTable3 = this.dao.findTable(sql3);


            DataTable datatable = new DataTable("CurrentYS");
            datatable.Columns.Add("__x", typeof(decimal));
            datatable.Columns.Add("title");
            datatable.Columns.Add("idmaterials");
            datatable.Columns.Add("currentYS", typeof(decimal));
            // Always three rows in a fixed order: sale, retail and otherArap. Each value comes
            // from a one-row aggregate, so it is 0 rather than missing when nothing matches.
            datatable.LoadDataRow(new object[] { "1", "销售应收款", "sale", UFTable1.DataTable.Rows[0][0] }, true);
            datatable.LoadDataRow(new object[] { "2", "零售应收款", "retail", UFTable2.DataTable.Rows[0][0] }, true);
            datatable.LoadDataRow(new object[] { "3", "其他往来收入", "otherArap", UFTable3.DataTable.Rows[0][0] }, true);
            return datatable;
        }

        /// <summary>
        /// 应收余额
        /// </summary>
        /// <param name="queryParameters"></param>
        /// <returns></returns>
        public DataTable YSBalanceQuery(Dictionary<string, object> queryParameters)
        {
            string arapDetailInnerJoinsSql = "";
            string arapDetailSql = this.SecondLayerWhereSqlEndDate(queryParameters, "arap_detail", out arapDetailInnerJoinsSql);

            string partnerJoinSql = "";
            // The partner join is added only when the builder's join text does not already contain
            // this exact, case-sensitive substring. Only that exact text suppresses it.
            if (!arapDetailInnerJoinsSql.Contains("left JOIN AA_Partner [Partner] on detail.idpartner=[Partner].id"))
            {
                partnerJoinSql = " left join aa_partner as partner on detail.idpartner = partner.id ";
            }

            // partnerJoinSql comes before the builder's joins so that later join text can refer to
            // partner. Balances are grouped per partner and sorted from highest to lowest, using
            // the same amount − settleamount rule as Query.
            string sql = @"select   partner.id as idpartner,
                                    partner.name as partnername,
		                            isnull(sum(isnull(amount,0.0)-isnull(settleamount,0.0)),0) as balanceamount
                           from     arap_detail as detail " + partnerJoinSql + arapDetailInnerJoinsSql + @" where    detail.isarflag = 1 
		                            and detail.auditflag = 1  and " + arapDetailSql + GetReceiveAccountSumSql() + @"
                           group by partner.id,
                                    partner.name
                           order by balanceamount desc";
            DataTable dataTable = this.dao.findDataTable(sql);
            return dataTable;
        }
    }
}
