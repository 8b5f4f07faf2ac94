/*
 * Builds a purchase summary: Query returns a one-row table holding the purchase order amount and
 * either the purchase arrival total or the purchase invoice total, and two breakdown methods
 * return the matching amounts per partner. IsPUArrivalAccount chooses between arrival and invoice,
 * in Query and in PurchaseArrivalQuery alike. Conditions come from the base class's
 * FirstLayerWhereSql for the summary and from SecondLayerWhereSql for the breakdowns, keyed by the
 * codes PU02, PU03 and PU04.
 */
using System;
using System.Collections.Generic;

using System.Data;
using Ufida.T.EAP.Data;

namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// [本期已采情况表]子表数据查询类
    /// </summary>
    public class CurrentPurchaseQuery : AbstractViewQuery
    {
        #region [ 查询 ]

        /// <summary>
        /// 获得数据表。
        /// </summary>
        /// <param name="queryParameters">查询条件</param>
        public override DataTable Query(Dictionary<string, Object> queryParameters)
        {
            DataTable dataTable = new DataTable("Table_Purchase");

            string strWhereTemp = "";
            // This PU02 pair is used twice in the next statement, once inside each sub-select, so
            // both halves share the same joins and conditions.
            string strWhere = FirstLayerWhereSql(queryParameters, "PU02", out strWhereTemp);

            //采购订单交易金额
            #region [ 采购订单交易金额 ]

            string sql = @"select   (
                                        (select   isnull(sum(purchaseorder_b.taxamount),0) 
                                         from     pu_purchaseorder_b purchaseorder_b
                                                  inner join pu_purchaseorder as purchaseorder on purchaseorder_b.idpurchaseorderdto=purchaseorder.id " + strWhereTemp +
                           " where    purchaseorder.voucherstate = '{cb61249f-8222-44e0-b177-61fbc108ab61}' and " + strWhere + @")
                                    +
                                        (select   isnull(sum(purchaseorder_b.taxprice*purchaseorder_b.countquantity),0) 
                                         from     pu_purchaseorder_b purchaseorder_b
                                                  inner join pu_purchaseorder  as purchaseorder on purchaseorder_b.idpurchaseorderdto=purchaseorder.id " + strWhereTemp +
                           " where    purchaseorder.voucherstate = '{fddc74ed-4027-4575-9cbb-7bf27965ee9b}' and " + strWhere + @")
                                    ) purchaseorderamount";
            // The order amount adds two sub-selects that differ by voucher state: for one state
            // the stored line taxamount is summed, for the other taxprice times countquantity. For
            // example, 500 in the first state and price 12 × 10 in the second give 620. Each half
            // is defaulted to 0, so an empty half does not make the total null.
            UFTable purchaseOrder = dao.findTable(sql);

            #endregion

            //采购到货金额合计或者采购发票金额合计
            #region [ 采购到货金额合计或者采购发票金额合计 ]

            if (IsPUArrivalAccount() == true)
            {
                // Either branch yields a single-value statement whose result goes into the
                // purchasearrivalamount column, so that column holds invoice totals when
                // IsPUArrivalAccount is false.
                strWhere = FirstLayerWhereSql(queryParameters, "PU03", out strWhereTemp);

                sql = @"select   isnull(sum(purchasearrival_b.taxamount),0)  
                        from     pu_purchasearrival_b purchasearrival_b
		                         inner join pu_purchasearrival purchasearrival on purchasearrival_b.idpurchasearrivaldto=purchasearrival.id " + strWhereTemp +
                                              " where    purchasearrival.voucherstate='cb61249f-8222-44e0-b177-61fbc108ab61' and " + strWhere;
            }
            else
            {
                strWhere = FirstLayerWhereSql(queryParameters, "PU04", out strWhereTemp);

                sql = @"select   isnull(sum(purchaseinvoice_b.taxamount),0) 
                        from     pu_purchaseinvoice_b as purchaseinvoice_b
		                         inner join pu_purchaseinvoice as purchaseinvoice on purchaseinvoice_b.idpurchaseinvoicedto=purchaseinvoice.id " + strWhereTemp +
                                    " where    purchaseinvoice.voucherstate='cb61249f-8222-44e0-b177-61fbc108ab61' and " + strWhere;
            }
            UFTable arrival = dao.findTable(sql);

            #endregion

            // LoadDataRow below fills these columns by position, so they must stay in this order.
            dataTable.Columns.Add("__x", typeof(decimal));
            dataTable.Columns.Add("purchaseorderamount", typeof(decimal));
            dataTable.Columns.Add("purchasearrivalamount", typeof(decimal));

            // Adds one accepted row; "1" is converted to decimal, and Rows[0][0] exists because
            // each statement is an ungrouped aggregate.
            dataTable.LoadDataRow(new object[] { "1",
                purchaseOrder.DataTable.Rows[0][0], arrival.DataTable.Rows[0][0] }, true);

            return dataTable;
        }

        /// <summary>
        /// 采购订单:明细查询
        /// </summary>
        public DataTable PurchaseOrderQuery(Dictionary<string, Object> queryParameters)
        {
            string strWhereTemp = "";

            // Uses the same PU02 code as Query's order amount, but through SecondLayerWhereSql and
            // with the order permission fragment added.
            string strWhere = SecondLayerWhereSql(queryParameters, "PU02", out strWhereTemp);

            string sql = string.Empty;

            // The inner query groups by partner and voucher state so the case can pick
            // taxprice*countquantity for one state and taxamount for the other. The outer query
            // then adds those per-state amounts for each partner: a partner with 30 in one state
            // and 50 in the other yields a single row of 80. Rows are ordered by that total,
            // largest first.
            sql = @"
            select 
            tem.idpartner  as idpartner,
            tem.partnercode  as partnercode,
            tem.partnername  as partnername,
            sum(isnull(tem.taxamount,0)) as taxamount
            from(
                         select     ap.id as idpartner,
                                    ap.code as partnercode,
                                    ap.name as partnername,
                                    case when voucherstate='{fddc74ed-4027-4575-9cbb-7bf27965ee9b}' 
                                         then sum(ppbo.taxprice*ppbo.countquantity)
                                         when voucherstate='{cb61249f-8222-44e0-b177-61fbc108ab61}'
                                         then sum(ppbo.taxamount)
                                    end as taxamount
                           from     pu_purchaseorder_b as ppbo
                                    inner join pu_purchaseorder as purchaseorder on purchaseorder.id = ppbo.idpurchaseorderdto
                                    inner join aa_partner as ap on ap.id = purchaseorder.idpartner " + strWhereTemp + @" where    (voucherstate = '{cb61249f-8222-44e0-b177-61fbc108ab61}' 
                                    or voucherstate = '{fddc74ed-4027-4575-9cbb-7bf27965ee9b}') and " + strWhere + GetPurchaseOrderAuthSql() + @"
                           group by ap.id,
                                    ap.code,
                                    ap.name,
                                    voucherstate
                           )tem
                 group  by  tem.idpartner,tem.partnercode,tem.partnername
                 order by taxamount desc";

            DataTable result = dao.findDataTable(sql);

            return result;
        }
        /// <summary>
        /// 采购到货单/采购发票:明细查询
        /// </summary>
        public DataTable PurchaseArrivalQuery(Dictionary<string, Object> queryParameters)
        {
            string strWhereTemp = "";

            string sql = string.Empty;

            string strWhere;

            #region [ 采购到货金额合计 ]

            // Makes the same arrival-or-invoice choice as Query, so this breakdown matches the
            // total shown in purchasearrivalamount.
            if (IsPUArrivalAccount() == true)
            {
                strWhere = SecondLayerWhereSql(queryParameters, "PU03", out strWhereTemp);

                // The partner is left joined, so lines whose header partner has no match are still
                // summed, grouped under a null id, code and name.
                sql = @"select   purchasearrivaldto_vendor.id as idpartner,
                                 purchasearrivaldto_vendor.code as partnercode,
                                 purchasearrivaldto_vendor.name as partnername,
                                 sum(purchasearrivaldetaildto.taxamount) as taxamount
                        from     pu_purchasearrival_b as purchasearrivaldetaildto
                                 inner join pu_purchasearrival as purchasearrival on purchasearrivaldetaildto.idpurchasearrivaldto = purchasearrival.id
                                 left join aa_partner as purchasearrivaldto_vendor on purchasearrival.idpartner = purchasearrivaldto_vendor.id " + strWhereTemp
                        + @" where    voucherstate='cb61249f-8222-44e0-b177-61fbc108ab61' and " + strWhere + GetPurchaseSql() + @"
                        group by purchasearrivaldto_vendor.id,
                                 purchasearrivaldto_vendor.code,
                                 purchasearrivaldto_vendor.name
                        order by taxamount desc ";
            }
            else
            {
                strWhere = SecondLayerWhereSql(queryParameters, "PU04", out strWhereTemp);

                // Invoice counterpart of the arrival breakdown, with the same grouping, ordering
                // and GetPurchaseSql permission fragment.
                sql = @"select   purchaseinvoice_vendor.id as idpartner,
                                 purchaseinvoice_vendor.code as partnercode,
                                 purchaseinvoice_vendor.name as partnername,
                                 sum(purchaseinvoicedetaildto.taxamount) as taxamount
                        from     pu_purchaseinvoice_b as purchaseinvoicedetaildto
                                 inner join pu_purchaseinvoice as purchaseinvoice on purchaseinvoicedetaildto.idpurchaseinvoicedto = purchaseinvoice.id
                                 left join aa_partner as purchaseinvoice_vendor on purchaseinvoice.idpartner = purchaseinvoice_vendor.id " +
                        strWhereTemp + @" where    voucherstate='cb61249f-8222-44e0-b177-61fbc108ab61' and " + strWhere + GetPurchaseSql()
                        + @"
                        group by purchaseinvoice_vendor.id,
                                 purchaseinvoice_vendor.code,
                                 purchaseinvoice_vendor.name
                        order by taxamount desc";
            }
            #endregion

            // One row per partner, or an empty table when nothing matches.
            DataTable result = dao.findDataTable(sql);

            return result;
        }
        #endregion
    }
}
