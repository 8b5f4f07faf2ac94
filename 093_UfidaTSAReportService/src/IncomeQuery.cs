/*
 * Computes current-period income. Query returns one row holding sale income, retail settlement
 * income and other income, and SaleIncomeQuery, DistriIncomeQuery and OtherIncomeQuery return the
 * breakdown behind each of those values. Lines are split by inventory.islaborcost: items with 0
 * count as sale or retail income, while items with 1 go into other income together with income
 * vouchers. As in the sales query, IsSADeliveryAccount picks delivery or invoice tables. Each SQL
 * is built from an inherited where condition and join fragment for one bill code and then run
 * through dao. Only vouchers whose voucherstate equals ClosedVoucherState are counted.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Ufida.T.EAP.DBLayer;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.SM.Interface;
using Ufida.T.EAP.Report.Interface;
using System.Security.Principal;
using System.Web;


namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// 本期收入
    /// </summary>
    public class IncomeQuery : AbstractViewQuery
    {
        /// <summary>
        /// The only state id this class matches against voucherstate.
        /// </summary>
        private const string ClosedVoucherState = "cb61249f-8222-44e0-b177-61fbc108ab61";

        /// <summary>
        /// 本期收入-金额
        /// </summary>
        /// <param name="queryParameters"></param>
        /// <returns></returns>
        public override DataTable Query(Dictionary<string, object> queryParameters)
        {
            // Its name must stay distinct from the other summary tables in the same DataSet.
            DataTable retTable = new DataTable("Table_Income");
            string orginWhere = "";
            //营业
            string fromSaleWhere = "";
            //销售收入

            
            string saleIncomeSql;
            // Picks delivery or invoice tables; the same choice is made again below for service
            // income and in SaleIncomeQuery.
            if (IsSADeliveryAccount())
            {
                // Code SA04 supplies the condition and the join fragment for delivery bills.
                fromSaleWhere = FirstLayerWhereSql(queryParameters, "SA04", out orginWhere);
                // Placeholders here are {0} the state, {1} the join fragment and {2} the
                // condition. The query keeps only non-labour items (islaborcost=0) and the
                // DataSource value written in the literal.
                saleIncomeSql = @"select   isnull(sum(saledelivery_b.taxamount),0)  
                        from     sa_saledelivery_b saledelivery_b
		                         inner join sa_saledelivery saledelivery on saledelivery_b.idsaledeliverydto=saledelivery.id
		                         inner join aa_inventory inventory on saledelivery_b.idinventory=inventory.id {1} where    inventory.islaborcost=0 
                                 and saledelivery.DataSource='3D362676-D6D5-4439-9BE5-40C67514B9F5'
                                 and saledelivery.voucherstate = '{0}' and {2}";
                
            }
            else
            {
                // Code SA05 for invoice bills; this template uses the same placeholder order.
                fromSaleWhere = FirstLayerWhereSql(queryParameters, "SA05", out orginWhere);
                 saleIncomeSql = @"select   isnull(sum(saleinvoice_b.taxamount),0)  
                        from     sa_saleinvoice_b saleinvoice_b
		                         inner join sa_saleinvoice saleinvoice on saleinvoice_b.idsaleinvoicedto=saleinvoice.id
		                         inner join aa_inventory inventory on saleinvoice_b.idinventory=inventory.id {1} where    inventory.islaborcost=0 
                                 and saleinvoice.DataSource='3D362676-D6D5-4439-9BE5-40C67514B9F5'
                                 and saleinvoice.voucherstate='{0}' and {2}";
            }
            // Both templates share one placeholder order, so a single Format call serves either
            // branch; it must run before the next where-builder call overwrites orginWhere.
            saleIncomeSql = string.Format(saleIncomeSql,  ClosedVoucherState, orginWhere, fromSaleWhere);
            // The aggregate has no group by, so this result always has one row.
            UFTable saleIncomeSqlTable = this.dao.findTable(saleIncomeSql);
            //服务收入
            string serviceIncomeSql;
            // Service income covers labour-cost lines (islaborcost=1) of the same bill kind,
            // without the DataSource filter used above.
            if (IsSADeliveryAccount())
            {
                // Called again for a fresh fragment, because the previous one has already been
                // consumed.
                fromSaleWhere = FirstLayerWhereSql(queryParameters, "SA04", out orginWhere);
                serviceIncomeSql = @"select   isnull(sum(saledelivery_b.taxamount),0)  
                                 from     sa_saledelivery_b saledelivery_b
			                              inner join sa_saledelivery saledelivery on saledelivery_b.idsaledeliverydto=saledelivery.id
			                              inner join aa_inventory inventory on saledelivery_b.idinventory=inventory.id {1} where    inventory.islaborcost=1 
                                          and saledelivery.voucherstate='{0}' and {2}";
            }
            else
            {
                fromSaleWhere = FirstLayerWhereSql(queryParameters, "SA05", out orginWhere);
                serviceIncomeSql = @"select   isnull(sum(saleinvoice_b.taxamount),0)  
                                 from     sa_saleinvoice_b saleinvoice_b
			                              inner join sa_saleinvoice saleinvoice on saleinvoice_b.idsaleinvoicedto=saleinvoice.id
			                              inner join aa_inventory inventory on saleinvoice_b.idinventory=inventory.id {1} where    inventory.islaborcost=1 
                                          and saleinvoice.voucherstate='{0}' and {2}";
            }
            // Formatted now because the CS03 call below overwrites orginWhere. This text is never
            // run on its own; it is embedded as the first subquery of the other-income statement.
            serviceIncomeSql = string.Format(serviceIncomeSql, ClosedVoucherState, orginWhere, fromSaleWhere);
            
            
            //收入单性质
            string OtherIncomeNatureWhere = FirstLayerWhereSql(queryParameters, "CS03",out orginWhere);

            //其它收入
            string OtherIncomeSql = @"select   (" + serviceIncomeSql + @") + 
                             (select   isnull(sum(taxamountsum),0)  
                              from     cs_incomevoucher incomevoucherdto "
                                            + orginWhere + " where    voucherstate='" + ClosedVoucherState + "' and "
                                            + OtherIncomeNatureWhere + ") ";

            //批发零售结算--
            string fromSettleWhere = FirstLayerWhereSql(queryParameters, "RE20", out orginWhere);

            // Appends labour-cost retail settlements as a third term, so the executed statement is
            // (service) + (income vouchers) + (labour retail). Each term is isnull-wrapped, so
            // with service 100, no vouchers and retail 40 the result is 100 + 0 + 40 = 140.
            string DistriIncomeSql = OtherIncomeSql + @" +(select   isnull(sum(RetailSettle_b.taxamount),0)  
                        from     RE_RetailSettle_b RetailSettle_b
		                         inner join RE_RetailSettle RetailSettle on RetailSettle_b.idRetailSettleDTO=RetailSettle.id
		                         inner join aa_inventory inventory on RetailSettle_b.idinventory=inventory.id " + orginWhere + @" where    inventory.islaborcost=1
                                 and RetailSettle.voucherstate = '" + ClosedVoucherState + "' and " + fromSettleWhere + ")";
            // This single value is loaded into the otherincome column.
            UFTable OtherIncomeSqlTable = this.dao.findTable(DistriIncomeSql);
            //零售结算金额
            fromSettleWhere = FirstLayerWhereSql(queryParameters, "RE20", out orginWhere);
            // Non-labour retail settlements (islaborcost=0), built with a fresh RE20 fragment;
            // this value goes into the distriIncome column.
            string retailSettleSql = @"select   isnull(sum(RetailSettle_b.taxamount),0)  
                        from     RE_RetailSettle_b RetailSettle_b
		                         inner join RE_RetailSettle RetailSettle on RetailSettle_b.idRetailSettleDTO=RetailSettle.id
		                         inner join aa_inventory inventory on RetailSettle_b.idinventory=inventory.id {0} where    inventory.islaborcost=0
                                 and RetailSettle.voucherstate = '{1}' and {2}";
            // In this template the order is {0} fragment, {1} state, {2} condition, which differs
            // from the sale templates above.
            retailSettleSql = string.Format(retailSettleSql, orginWhere, ClosedVoucherState, fromSettleWhere);
            UFTable retailSettleSqlTable = this.dao.findTable(retailSettleSql);


            // Column order must match the array below: __x, saleincome, distriIncome, otherincome.
            retTable.Columns.Add("__x", typeof(decimal));
            retTable.Columns.Add("saleincome",typeof(decimal));
            retTable.Columns.Add("distriIncome",typeof(decimal));
            retTable.Columns.Add("otherincome",typeof(decimal));

            // The second value is the non-labour retail sum and the third is the combined
            // other-income sum, in the column order defined above.
            retTable.LoadDataRow(new object[]{"1",saleIncomeSqlTable.DataTable.Rows[0][0],
                                                  retailSettleSqlTable.DataTable.Rows[0][0],
                                                  OtherIncomeSqlTable.DataTable.Rows[0][0]
            }, true);
            return retTable;
        }

        /// <summary>
        /// 本期收入--销售收入明细
        /// </summary>
        /// <param name="queryParameters"></param>
        /// <returns></returns>
        public DataTable SaleIncomeQuery(Dictionary<string, object> queryParameters)
        {
            string orginWhere = "";
            string fromBillWhere = "";
            string selectSql;
            // Same switch as in Query, so these rows correspond to the saleincome summary value.
            if (IsSADeliveryAccount())
            {
                fromBillWhere = SecondLayerWhereSql(queryParameters, "SA04", out orginWhere);
                // Applies the same filters as the saleincome summary (non-labour items, the
                // DataSource literal, the closed state) and groups the result per settlement
                // customer. Placeholders are {0} fragment, {1} state, {2} condition and {3} the
                // sales auth text, which is appended directly after the condition.
                selectSql = string.Format(@"select   settlecustomer.id as idsettlecustomer,
                                 settlecustomer.code as settlecustomercode,
                                 settlecustomer.name as settlecustomer,
                                 sum(saledeliverydetaildto.taxamount) as taxamount
                        from     sa_saledelivery_b as saledeliverydetaildto 
                                 inner join aa_inventory inventory on saledeliverydetaildto.idinventory=inventory.id
                                 inner join sa_saledelivery as saledelivery on saledeliverydetaildto.idsaledeliverydto = saledelivery.id
                                 left join aa_partner as settlecustomer on saledelivery.idsettlecustomer = settlecustomer.id {0}
                        where    inventory.islaborcost=0 
                                 and saledelivery.DataSource='3D362676-D6D5-4439-9BE5-40C67514B9F5'
                                 and saledelivery.voucherstate = '{1}' and {2}{3}
                        group by settlecustomer.id,
                                 settlecustomer.code,
                                 settlecustomer.name
                        order by taxamount desc ", orginWhere,ClosedVoucherState,fromBillWhere,GetSaleAuthSql());
            }
            else
            {
                // Invoice counterpart using code SA05, with identical filters and placeholders.
                fromBillWhere = SecondLayerWhereSql(queryParameters, "SA05", out orginWhere);
                selectSql = string.Format(@"select   settlecustomer.id as idsettlecustomer,
                                 settlecustomer.code as settlecustomercode,
                                 settlecustomer.name as settlecustomer,
                                 sum(saleinvoicedetaildto.taxamount) as taxamount
                        from     sa_saleinvoice_b as saleinvoicedetaildto 
                                 inner join aa_inventory inventory on saleinvoicedetaildto.idinventory=inventory.id
                                 inner join sa_saleinvoice as saleinvoice on saleinvoicedetaildto.idsaleinvoicedto = saleinvoice.id
                                 left join aa_partner as settlecustomer on saleinvoice.idsettlecustomer = settlecustomer.id {0}
                        where    inventory.islaborcost=0 
                                 and saleinvoice.DataSource='3D362676-D6D5-4439-9BE5-40C67514B9F5'
                                 and saleinvoice.voucherstate = '{1}' and {2}{3}
                        group by settlecustomer.id,
                                 settlecustomer.code,
                                 settlecustomer.name
                        order by taxamount desc ", orginWhere, ClosedVoucherState, fromBillWhere, GetSaleAuthSql());
            }

            
            // One row per customer in descending amount order; the table is empty when nothing
            // matches.
            DataTable dt = this.dao.findDataTable(selectSql);
            return dt;
        }

        /// <summary>
        /// 本期收入--批发零售收入明细
        /// </summary>
        /// <param name="queryParameters"></param>
        /// <returns></returns>
        public DataTable DistriIncomeQuery(Dictionary<string, object> queryParameters)
        {
            string orginWhere = "";
            // Code RE20 with the second-layer builder.
            string fromSettleWhere = SecondLayerWhereSql(queryParameters, "RE20", out orginWhere);
            // Groups non-labour closed settlement lines by store, the same filter as the
            // distriIncome summary; settlements without a store row fall under a null idStore.
            string selectSql = string.Format(@" select Store.id as idStore,
                            Store.code as Storecode,
                            Store.name as Store,
                            sum(RetailSettle_b.taxamount) as taxamount
                        from  RE_RetailSettle_b RetailSettle_b 
                        inner join RE_RetailSettle RetailSettle  on RetailSettle_b.idRetailSettleDTO = RetailSettle.id
                        inner join aa_inventory inventory on RetailSettle_b.idinventory=inventory.id
                        left join AA_DR_Store as Store on RetailSettle.idstore = Store.id {0}
                        where    inventory.islaborcost=0
                                 and RetailSettle.voucherstate = '{1}' and {2}{3} 
                        group by Store.id,
                                 Store.code,
                                 Store.name
                        order by taxamount desc ",orginWhere,ClosedVoucherState,fromSettleWhere,GetSettleVoucherAuthSql());
            // Rows are ordered largest amount first.
            DataTable dt = this.dao.findDataTable(selectSql);
            return dt;
        }

        /// <summary>
        /// 本期收入--其它收入明细
        /// </summary>
        /// <param name="queryParameters"></param>
        /// <returns></returns>
        public DataTable OtherIncomeQuery(Dictionary<string, object> queryParameters)
        {
            string orginWhere = "";
            string fromBillWhere = "";
            // Assembled by hand: two fixed labour rows, followed by one row per first-level income
            // item.
            DataTable dtretTable = new DataTable("Other_Income");
            string fromSaleWhere = string.Empty;
            //劳务成本包含于营业成本，所以要查到主营业务收入明细中去
            if (IsSADeliveryAccount())
            {
                // Code SA04 with the second-layer builder; the query sums labour-cost delivery
                // lines under the sales auth text.
                fromBillWhere = SecondLayerWhereSql(queryParameters, "SA04", out orginWhere);
                fromSaleWhere = string.Format(@"select   isnull(sum(saledeliverydetaildto.taxamount),0)
                        from     sa_saledelivery_b saledeliverydetaildto
                                 inner join sa_saledelivery saledelivery on saledeliverydetaildto.idsaledeliverydto = saledelivery.id
                                 inner join aa_inventory inventory on saledeliverydetaildto.idinventory = inventory.id {0}
                        where    inventory.islaborcost = 1
                                 and saledelivery.voucherstate = '{1}' and {2}{3}", orginWhere, ClosedVoucherState, fromBillWhere, GetSaleAuthSql());

            }
            else
            {
                fromBillWhere = SecondLayerWhereSql(queryParameters, "SA05", out orginWhere);
                // Invoice counterpart for labour-cost lines, using code SA05.
                fromSaleWhere = string.Format(@"select   isnull(sum(saleinvoicedetaildto.taxamount),0)
                        from     sa_saleinvoice_b saleinvoicedetaildto
                                 inner join sa_saleinvoice saleinvoice on saleinvoicedetaildto.idsaleinvoicedto = saleinvoice.id
                                 inner join aa_inventory inventory on saleinvoicedetaildto.idinventory = inventory.id {0}
                        where    inventory.islaborcost = 1
                                 and saleinvoice.voucherstate = '{1}' and {2}{3}", orginWhere, ClosedVoucherState, fromBillWhere, GetSaleAuthSql());
            }


            // Single-row aggregate holding the labour bill total.
            UFTable fromsaleSqlTable = this.dao.findTable(fromSaleWhere);

            // Builds the RE20 condition with FirstLayerWhereSql; the settlement auth text is
            // appended directly after it in the statement below.
            string fromSettleWhere = FirstLayerWhereSql(queryParameters, "RE20", out orginWhere);
            // The variable is reused to hold the SQL that sums labour-cost closed retail
            // settlement lines.
            fromSaleWhere = @"select   isnull(sum(RetailSettle_b.taxamount),0)  
                        from     RE_RetailSettle_b RetailSettle_b
		                         inner join RE_RetailSettle RetailSettle on RetailSettle_b.idRetailSettleDTO=RetailSettle.id
		                         inner join aa_inventory inventory on RetailSettle_b.idinventory=inventory.id " + orginWhere + @" where    inventory.islaborcost=1
                                 and RetailSettle.voucherstate = '" + ClosedVoucherState + "' and " + fromSettleWhere + GetSettleVoucherAuthSql();
            // Also a single-row aggregate.
            UFTable fromSettleSqlTable = this.dao.findTable(fromSaleWhere);


            // Code CS03 with the second-layer builder for income voucher details.
            fromBillWhere = SecondLayerWhereSql(queryParameters, "CS03", out orginWhere);
            // Groups closed income voucher lines by first-level income item through aa_income_ext;
            // lines without an item row fall under a null id. The income auth text is appended
            // after the condition.
            string selectSql = string.Format(@"select   incomeitem.incomeid_lev1 as idincomeitem_lev1,
                             incomeitem.incomecode_lev1 as incomecode_lev1,
                             incomeitem.incomename_lev1 as incomename_lev1, 
                             sum(detail.taxamount) as detailtaxamount
                    from     cs_incomevoucher_b as detail
                             left join aa_income_ext as incomeitem on detail.idincomeitem = incomeitem.[id]
                             left join cs_incomevoucher as incomevoucherdto on detail.idincomevoucherdto = incomevoucherdto.[id] {0}
                    where    incomevoucherdto.voucherstate = '{1}' and {2}{3}
                    group by incomeitem.incomeid_lev1,
                             incomeitem.incomecode_lev1,
                             incomeitem.incomename_lev1
                    order by detailtaxamount desc ", orginWhere, ClosedVoucherState ,fromBillWhere,GetIncomeAuthSql());
            DataTable dt = this.dao.findDataTable(selectSql);

            // Columns added without a type (title, idmaterials) default to string.
            dtretTable.Columns.Add("__x", typeof(decimal));
            dtretTable.Columns.Add("title");
            dtretTable.Columns.Add("idmaterials");
            dtretTable.Columns.Add("otherIncome", typeof(decimal));

            // The first fixed row holds the labour delivery or invoice total, titled 劳务存货 with
            // idmaterials set to nomaterials.
            dtretTable.LoadDataRow(new object[]{"1","劳务存货","nomaterials",
                                                 fromsaleSqlTable.DataTable.Rows[0][0]}, true);
            // The second fixed row has the same title and id and holds the labour retail
            // settlement total, so the table contains two rows with identical keys.
            dtretTable.LoadDataRow(new object[] { "1", "劳务存货", "nomaterials", 
                                                 fromSettleSqlTable.DataTable.Rows[0][0]}, true);
            // Income item rows follow in the descending-amount order of the query.
            int num = dt.Rows.Count;
            for (int i = 0; i < num; i++)
            {
                DataRow row = dt.Rows[i];
                // Each row takes the item name as title, its first-level id as idmaterials, and
                // the summed amount.
                dtretTable.LoadDataRow(new object[]{
                    num+2,
                    row["incomename_lev1"].ToString(),
                    row["idincomeitem_lev1"].ToString(),
                    row["detailtaxamount"]}, true);
            }
            // When there are no income vouchers, the table still holds the two labour rows.
            return dtretTable;
        }

    }
}
