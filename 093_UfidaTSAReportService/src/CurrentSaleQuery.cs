/*
 * Builds the current-period sales figures. Query returns one summary row with three amounts: sales
 * orders, deliveries or invoices, and retail settlements. SaleOrderQuery, SaleDeliveryQuery and
 * DistriQuery return the per-customer or per-store rows behind each of those amounts. Every method
 * asks the inherited where-builders for a condition and a join fragment for one bill code, splices
 * both into a SQL template with string.Format, and runs the result through the inherited dao.
 * IsSADeliveryAccount decides whether the second amount comes from delivery tables or from invoice
 * tables, and it makes the same choice in the summary and in the drill-down. Only vouchers whose
 * voucherstate equals one of the two constants are counted.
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
    /// 当期销售-金额
    /// </summary>
    public class CurrentSaleQuery : AbstractViewQuery
    {
        /// <summary>
        /// State id matched against voucherstate in every query of this class; order lines in this
        /// state count with their full taxamount.
        /// </summary>
        private const string ClosedVoucherState = "cb61249f-8222-44e0-b177-61fbc108ab61";
        /// <summary>
        /// Second state id, used only by the order queries; lines in this state count only their
        /// executed part, taxprice times executedquantity.
        /// </summary>
        private const string ApprovedVoucherState = "fddc74ed-4027-4575-9cbb-7bf27965ee9b";

        /// <summary>
        /// 当期销售-金额
        /// </summary>
        /// <param name="queryParameters"></param>
        /// <returns></returns>
        public override DataTable Query(Dictionary<string, object> queryParameters)
        {
            // One-row result; its name must differ from the names of the other tables
            // ManageFullViewService adds to the same DataSet.
            DataTable retTable = new DataTable("Table_Sale");

            // Receives the join fragment from each where-builder call and is overwritten by every
            // call, so each SQL is formatted right after the call that produced its fragment.
            string orginWhere = "";

            //订单金额
            string fromOrderWhere = FirstLayerWhereSql(queryParameters, "SA03", out orginWhere);
            //已关闭的订单金额加上未关闭的订单金额
            string orderSql = @" select   (
                                         (select   isnull(sum(saleorder_b.taxamount),0) 
                                          from     sa_saleorder_b as saleorder_b
                                                   inner join sa_saleorder as saleorder on saleorder_b.idsaleorderdto=saleorder.id {1} where    saleorder.voucherstate='{0}' and {2})
                                     +
                                         (select   isnull(sum(saleorder_b.taxprice*saleorder_b.executedquantity),0) 
                                          from     sa_saleorder_b as saleorder_b
                                                   inner join sa_saleorder as saleorder on saleorder_b.idsaleorderdto=saleorder.id {1} where    saleorder.voucherstate='{3}' and {2})
                                     ) saleorderamount";
            // Placeholders are {0} the closed state, {1} the join fragment, {2} the SA03 condition
            // and {3} the approved state. Example: one closed line with taxamount 500 plus one
            // approved line with taxprice 10 and executedquantity 3 gives 500 + 30 = 530. Because
            // isnull turns an empty subquery into 0, the addition never yields null.
            orderSql = string.Format(orderSql, ClosedVoucherState, orginWhere, fromOrderWhere, ApprovedVoucherState);

            // An aggregate without group by returns exactly one row, so Rows[0][0] read below
            // always exists.
            UFTable orderSqlTable = this.dao.findTable(orderSql);

            //出库单或者发货单
            string fromBilllWhere;
            Ufida.T.EAP.Data.UFTable dispatchSqlTable;
            // Same switch as in SaleDeliveryQuery, so the summary amount and its drill-down read
            // the same kind of bill.
            if (IsSADeliveryAccount())
            {
                // The delivery branch uses code SA04; the inner join to aa_inventory drops lines
                // whose inventory row is missing.
                fromBilllWhere = FirstLayerWhereSql(queryParameters, "SA04", out orginWhere);
                string dispatchSql = @"select   isnull(sum(saledelivery_b.taxamount),0)  
                        from     sa_saledelivery_b saledelivery_b
		                         inner join sa_saledelivery saledelivery on saledelivery_b.idsaledeliverydto=saledelivery.id
		                         inner join aa_inventory inventory on saledelivery_b.idinventory=inventory.id {0} where    saledelivery.voucherstate='{1}'  and {2}";
                dispatchSql = string.Format(dispatchSql, orginWhere, ClosedVoucherState, fromBilllWhere);
                dispatchSqlTable = this.dao.findTable(dispatchSql);
            }
            else
            {
                // The invoice branch uses code SA05 and fills the same result column as the
                // delivery branch.
                fromBilllWhere = FirstLayerWhereSql(queryParameters, "SA05", out orginWhere);
                string dispatchSql = @"select   isnull(sum(saleinvoice_b.taxamount),0)  
                        from     sa_saleinvoice_b saleinvoice_b
		                         inner join sa_saleinvoice saleinvoice on saleinvoice_b.idsaleinvoicedto=saleinvoice.id
		                         inner join aa_inventory inventory on saleinvoice_b.idinventory=inventory.id {0} where    saleinvoice.voucherstate='{1}' and {2}";
                dispatchSql = string.Format(dispatchSql, orginWhere, ClosedVoucherState, fromBilllWhere);
                dispatchSqlTable = this.dao.findTable(dispatchSql);
            }

            //零售结算金额
            string fromReSettleWhere = FirstLayerWhereSql(queryParameters, "RE20", out orginWhere);
            // Sums closed retail settlement lines for code RE20; the isnull makes the amount 0
            // when nothing matches.
            string retailSettleSql = @"select   isnull(sum(RE_RetailSettle_b.taxamount),0)  
                        from     RE_RetailSettle_b  RE_RetailSettle_b
		                         inner join RE_RetailSettle RetailSettle on RE_RetailSettle_b.idRetailSettleDTO=RetailSettle.id
		                         inner join aa_inventory inventory on RE_RetailSettle_b.idinventory=inventory.id {0} where    RetailSettle.voucherstate='{1}' and {2}";
            retailSettleSql = string.Format(retailSettleSql, orginWhere, ClosedVoucherState, fromReSettleWhere);
            UFTable retailSettleSqlTable = this.dao.findTable(retailSettleSql);
            
            // Column order must match the object array loaded below: __x, then the order,
            // delivery-or-invoice and retail settlement amounts.
            retTable.Columns.Add("__x", typeof(decimal));
            retTable.Columns.Add("saleorderamount",typeof(decimal));
            retTable.Columns.Add("saledeliveryamount",typeof(decimal));
            retTable.Columns.Add("distriamount",typeof(decimal));

            // Loads the single row with __x set to "1"; passing true accepts the changes, so the
            // row carries no pending edit state.
            retTable.LoadDataRow(new object[]{"1",orderSqlTable.DataTable.Rows[0][0],
                                               dispatchSqlTable.DataTable.Rows[0][0],
                                               retailSettleSqlTable.DataTable.Rows[0][0]
                                             }, true);
            return retTable;
        }

        /// <summary>
        /// 当期销售--金额--销售订单明细
        /// </summary>
        /// <param name="queryParameters"></param>
        /// <returns></returns>
        public DataTable SaleOrderQuery(Dictionary<string, object> queryParameters)
        {
            string orginWhere = "";
            // The second-layer builder is called for the same SA03 code; its fragment goes after
            // the partner join and its condition after the state test.
            string fromOrderWhere = SecondLayerWhereSql(queryParameters, "SA03", out orginWhere);
            // Each {{{2}}} escape yields the state id wrapped in braces, as '{id}'. The inner
            // query groups per customer and per state, so the CASE picks taxamount for closed
            // orders and taxprice*executedquantity for approved ones. The outer query then adds
            // the two amounts per customer: closed 200 plus approved 5 × 4 = 20 gives one row of
            // 220. The left join keeps orders without a partner row, grouped under a null id, and
            // the text of GetSaleOrderAuthSql is appended directly after the condition.
            string selectSql = string.Format(@"
 select 
            tem.idsettlecustomer  as idsettlecustomer,
            tem.settlecustomercode  as settlecustomercode,
            tem.settlecustomer  as settlecustomer,
            sum(isnull(tem.taxamount,0)) as taxamount
            from(
                        select   settlecustomer.id as idsettlecustomer,
                                    settlecustomer.code as settlecustomercode,
                                    settlecustomer.name as settlecustomer,
                                    case when voucherstate='{{{3}}}' 
                                         then sum(isnull(saleorderdetaildto.taxprice*saleorderdetaildto.executedquantity,0))
                                         when voucherstate='{{{2}}}'
                                         then sum(isnull(saleorderdetaildto.taxamount,0))
                                    end as taxamount
                           from     sa_saleorder_b as saleorderdetaildto
                                    inner join sa_saleorder as saleorder on saleorderdetaildto.idsaleorderdto=saleorder.id 
                                    left join aa_partner as settlecustomer on saleorder.idsettlecustomer = settlecustomer.id {0}
                           where    (voucherstate = '{{{2}}}' 
                                    or voucherstate = '{{{3}}}') and {1}{4}
                           group by settlecustomer.id,
                                    settlecustomer.code,
                                    settlecustomer.name,
                                    voucherstate  
                 )tem
                 group  by  tem.idsettlecustomer,tem.settlecustomercode,tem.settlecustomer
                 order by taxamount desc", orginWhere, fromOrderWhere, ClosedVoucherState, ApprovedVoucherState, GetSaleOrderAuthSql());

            // One row per settlement customer in descending amount order; the table is empty when
            // nothing matches.
            DataTable dt = this.dao.findDataTable(selectSql);

            return dt;
        }

        /// <summary>
        /// 当期销售--金额--发货单/出货单
        /// </summary>
        /// <param name="queryParameters"></param>
        /// <returns></returns>
        public DataTable SaleDeliveryQuery(Dictionary<string, object> queryParameters)
        {
            string orginWhere = "";
            string selectSql;
            // Must take the same branch as Query, so that these rows add up to its
            // saledeliveryamount column.
            if (IsSADeliveryAccount())
            {
                // Code SA04 with the second-layer builder; orginWhere is placed right after the
                // partner join.
                string fromBillWhere = SecondLayerWhereSql(queryParameters, "SA04", out orginWhere);
                
                // Sums closed delivery lines per settlement customer, with the sales auth text
                // appended directly to the condition; with group by, no matching lines yields no
                // rows rather than a zero row.
                selectSql = string.Format(                
                        @"select   settlecustomer.id as idsettlecustomer,
                                 settlecustomer.code as settlecustomercode,
                                 settlecustomer.name as settlecustomer,
                                 sum(saledeliverydetaildto.taxamount) as taxamount
                        from     sa_saledelivery_b as saledeliverydetaildto
                                 inner join sa_saledelivery as saledelivery on saledeliverydetaildto.idsaledeliverydto = saledelivery.id
                                 left join aa_partner as settlecustomer on saledelivery.idsettlecustomer = settlecustomer.id {0}
                        where    saledelivery.voucherstate='{1}' and {2}{3}
                        group by settlecustomer.id,
                                 settlecustomer.code,
                                 settlecustomer.name
                        order by taxamount desc ",orginWhere,ClosedVoucherState ,fromBillWhere,GetSaleAuthSql());
                

            }
            else
            {
                // Invoice counterpart using code SA05; the template and placeholder order match
                // the delivery branch.
                string fromBillWhere = SecondLayerWhereSql(queryParameters, "SA05", out orginWhere);
                selectSql = string.Format(
                    @"select   settlecustomer.id as idsettlecustomer,
                                 settlecustomer.code as settlecustomercode,
                                 settlecustomer.name as settlecustomer,
                                 sum(saleinvoicedetaildto.taxamount) as taxamount
                        from     sa_saleinvoice_b as saleinvoicedetaildto
                                 inner join sa_saleinvoice as saleinvoice on saleinvoicedetaildto.idsaleinvoicedto = saleinvoice.id
                                 left join aa_partner as settlecustomer on saleinvoice.idsettlecustomer = settlecustomer.id {0}
                        where    saleinvoice.voucherstate='{1}' and {2}{3}
                        group by settlecustomer.id,
                                 settlecustomer.code,
                                 settlecustomer.name
                        order by taxamount desc ",orginWhere,ClosedVoucherState ,fromBillWhere,GetSaleAuthSql());
            }
            // Returned ordered by descending taxamount.
            DataTable dt = this.dao.findDataTable(selectSql);
            return dt;
        }

        /// <summary>
        /// 当期销售--金额--批发零售结算
        /// </summary>
        /// <param name="queryParameters"></param>
        /// <returns></returns>
        public DataTable DistriQuery(Dictionary<string, object> queryParameters)
        {
            string orginWhere = "";
            // Code RE20 with the second-layer builder for retail settlements.
            string fromSettleWhere = SecondLayerWhereSql(queryParameters, "RE20", out orginWhere);
            // Groups closed settlement lines by store through AA_DR_Store; the left join keeps
            // settlements without a store row under a null idStore, and the settlement auth text
            // is appended after the condition.
            string selectSql = string.Format(@"    select   Store.id as idStore,
                                 Store.code as storecode,
                                 Store.name as Store,
                                 sum(RetailSettle_b.taxamount) as taxamount
                        from     RE_RetailSettle_b as RetailSettle_b
                                 inner join RE_RetailSettle as RetailSettle on RetailSettle_b.idRetailSettleDTO = RetailSettle.id
                        left join AA_DR_Store as Store on RetailSettle.idstore = Store.id {0}
                        where    RetailSettle.voucherstate='{1}' and {2}{3}
                        group by Store.id,
                                 Store.code,
                                 Store.name
                        order by taxamount desc ",  orginWhere, ClosedVoucherState ,fromSettleWhere, GetSettleVoucherAuthSql());   
            // One row per store, largest amount first.
            DataTable dt = this.dao.findDataTable(selectSql);
            return dt;
        }
       
        
    }
}
