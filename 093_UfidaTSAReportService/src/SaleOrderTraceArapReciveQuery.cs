/*
 * Builds and runs the receipt trace query for the sale-order trace report. It finds receipt
 * records (IsReceiveFlag=1) reached from the delivery notes or sales invoices of the selected sale
 * orders, plus receipts tied to the orders directly, and returns them as one DataTable of
 * receipt-level rows. Query assembles the column list and the filter text. FindDetailTable builds
 * the delivery-or-invoice SELECT and GetUnionSql builds the sale-order SELECT; the two are
 * combined with UNION and run through a DB session. The filter is written once against
 * [SaleDeliveryDetailDTO].SourceVoucherDetailID and rewritten per branch to the column that branch
 * actually has. IsAmountBySaleDelivery decides whether delivery notes or sales invoices form the
 * first branch.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ufida.T.SA.DTO;

namespace Ufida.T.SA.Report.Service
{
    public class SaleOrderTraceArapReciveQuery : AbstractSaleOrderTraceQuery
    {
        /// <summary>
        /// Filters are joined with AND: the sale-order IN condition, the receipt flag, and an
        /// unaudited-status condition only when GetUnAuditWhereString returns text. A second
        /// sale-order condition from GetSaleOrderString is appended after a ';', so the string
        /// passed on has the shape "A AND B AND C;D".
        /// </summary>
        public override System.Data.DataTable Query(Dictionary<string, object> queryParameters)
        {
            // Columns are header-level only: inventory, free-item, unit, quantity and id columns
            // are NULL, with the same aliases and order as the strike-balance trace query.
            // NotCancelOrigAmount reads each null as 0; for origAmount 100, CancelOrigAmount 30
            // and OrigAllowances 5 it is 100 - 30 + 5 = 75.
            string[] rs = new string[]
                {
                    "NULL as VoucherDetailID"
                    ,"ArapReceivePayment.ID as VoucherID"
                    ,"MenuCode='ARAP01'"
                    ,"VoucherType='" + VoucherType.ArapReceive.Name + "'"
                    ,"CAST(ArapReceivePayment.VoucherDate as nvarchar(10)) as VoucherDate"
                    ,"ArapReceivePayment.Code as Code"
                    ,"[ArapReceivePayment.Partner].Code as CustomerCode"
                    ,"[ArapReceivePayment.Partner].Name as CustomerName"
                    ,"[ArapReceivePayment.Partner].priuserdefnvc1 as CustomerPriuserdefnvc1"
                    ,"[ArapReceivePayment.Partner].priuserdefdecm1 as CustomerPriuserdefdecm1"
                    ,"[ArapReceivePayment.Partner].priuserdefnvc2 as CustomerPriuserdefnvc2"
                    ,"[ArapReceivePayment.Partner].priuserdefdecm2 as CustomerPriuserdefdecm2"
                    ,"[ArapReceivePayment.Partner].priuserdefnvc3 as CustomerPriuserdefnvc3"
                    ,"[ArapReceivePayment.Partner].priuserdefdecm3 as CustomerPriuserdefdecm3"
                    ,"[ArapReceivePayment.Partner].priuserdefnvc4 as CustomerPriuserdefnvc4"
                    ,"[ArapReceivePayment.Partner].priuserdefdecm4 as CustomerPriuserdefdecm4"
                    ,"[ArapReceivePayment.Partner].priuserdefnvc5 as CustomerPriuserdefnvc5"
                    ,"[ArapReceivePayment.Partner].priuserdefdecm5 as CustomerPriuserdefdecm5"
                    ,"[ArapReceivePayment.MarketingOrgan].Code as marketingOrganCode"
                    ,"[ArapReceivePayment.MarketingOrgan].Name as marketingOrganName"
                    ,"[ArapReceivePayment.Partner.CustomerType].Name as CustomerType"
                    ,"null as InventoryCode"
                    ,"null as InventoryName"
                    ,"null as InventorySpecification"
                    ,"null as FreeItem0"
                    ,"null as FreeItem1"
                    ,"null as FreeItem2"
                    ,"null as FreeItem3"
                    ,"null as FreeItem4"
                    ,"null as FreeItem5"
                    ,"null as FreeItem6"
                    ,"null as FreeItem7"
                    ,"null as FreeItem8"
                    ,"null as FreeItem9"
                    ,"null as InventoryPriuserdefnvc1"
                    ,"null as InventoryPriuserdefdecm1"
                    ,"null as InventoryPriuserdefnvc2"
                    ,"null as InventoryPriuserdefdecm2"
                    ,"null as InventoryPriuserdefnvc3"
                    ,"null as InventoryPriuserdefdecm3"
                    ,"null as InventoryPriuserdefnvc4"
                    ,"null as InventoryPriuserdefdecm4"
                    ,"null as InventoryPriuserdefnvc5"
                    ,"null as InventoryPriuserdefdecm5"
                    ,"null as UnitName"
                    ,"null as Quantity"
                    ,"ArapReceivePayment.origAmount as Amount"
                    , "ArapReceivePayment.OrigAllowances as OrigAllowances"
                    ,"isnull(ArapReceivePayment.CancelOrigAmount,0) as CancelOrigAmount"
                    , "(isnull(ArapReceivePayment.origAmount,0) - isnull(ArapReceivePayment.CancelOrigAmount,0)+ isnull(ArapReceivePayment.OrigAllowances,0))  as NotCancelOrigAmount"
                    ,"null as IdCustomer"
                    ,"null as IdInventory"
                };
            List<string> whereOqlList = new List<string>();

            string saleOrderQuery = GetSaleOrderInWhereString(queryParameters);
            whereOqlList.Add(saleOrderQuery);

            string normalReceiveQuery = "ArapReceivePayment.IsReceiveFlag=1";
            whereOqlList.Add(normalReceiveQuery);

            string statueFlag = this.GetUnAuditWhereString(VoucherType.ArapReceive, "ArapReceivePayment", queryParameters);
            if (!string.IsNullOrEmpty(statueFlag))
                whereOqlList.Add(statueFlag);

            // Both the select list and the filter travel as plain strings, and the ';' is the
            // separator that FindDetailTable and GetUnionSql split on.
            return FindDetailTable(string.Join(",", rs), string.Join(" AND ", whereOqlList.ToArray()) + ";" + GetSaleOrderString(queryParameters));
        }

        
        /// <summary>
        /// Returns the UNION of the delivery-or-invoice branch and the sale-order branch as one
        /// DataTable.
        /// </summary>
        private System.Data.DataTable FindDetailTable(string selectFields, string whereOql)
        {
            string strWhere = whereOql;
            // Only whereSql[0], the text before the first ';', becomes a WHERE clause in either
            // branch.
            string[] whereSql = strWhere.Split(';');
            // Keeps the field list from before the {TableName} substitution, so GetUnionSql can
            // substitute its own alias.
            string saleorderField = selectFields;
            selectFields = selectFields.Replace("{TableName}", "SaleDeliveryDetailDTO"); //销货单或者销售发票

            // Delivery lines are the base table. A receipt matches a delivery either through an
            // ARAP detail whose businessCode equals the receipt code, or through the receipt's
            // sourceVoucherID. Every join after the header is LEFT, so a missing receipt leaves
            // NULL receipt columns rather than removing the line before the WHERE is applied.
            string strFrom = @"[SA_SaleDelivery_b] [SaleDeliveryDetailDTO]
                             inner join SA_SaleDelivery SaleDelivery on SaleDelivery.id=[SaleDeliveryDetailDTO].idSaleDeliveryDTO
		                     left OUTER JOIN [ARAP_Detail] [ArapDetailDTO] on [ArapDetailDTO].voucherID =SaleDelivery.id
                             LEFT OUTER JOIN [ARAP_ReceivePayment] [ArapReceivePayment] on ([ArapReceivePayment].code=[ArapDetailDTO].businessCode or [ArapReceivePayment].sourceVoucherID=SaleDelivery.id)
                             LEFT OUTER JOIN [ARAP_ReceivePayment_b] [ArapReceivePaymentDetailDTO] ON [ArapReceivePaymentDetailDTO].idArapReceivePaymentDTO=[ArapReceivePayment].id
                             LEFT OUTER JOIN [AA_Inventory] [Inventory] ON [Inventory].id=[SaleDeliveryDetailDTO].idInventory
                             LEFT OUTER JOIN [AA_Unit] [BaseUnit] ON [BaseUnit].id=[SaleDeliveryDetailDTO].idBaseUnit
                             LEFT OUTER JOIN [AA_Partner] [ArapReceivePayment.Partner] on [ArapReceivePayment].idpartner=[ArapReceivePayment.Partner].id
                             left outer join AA_BusiType BusiTye on [ArapReceivePayment].idbusitype = BusiTye.id
                             LEFT OUTER JOIN  [AA_MarketingOrgan] [ArapReceivePayment.MarketingOrgan] on [ArapReceivePayment.MarketingOrgan].id =[ArapReceivePayment].idmarketingOrgan
                             LEFT OUTER JOIN  [eap_EnumItem] [ArapReceivePayment.Partner.CustomerType] on [ArapReceivePayment.Partner.CustomerType].id =[ArapReceivePayment.Partner].CustomerType ";

            // DISTINCT collapses the repeats that the one-to-many joins to ARAP details and
            // receipt lines produce, since only header-level receipt columns are selected.
            string strQuerySql = @"select distinct " + selectFields + " from " + strFrom;

            if (whereSql[0] != string.Empty)
            {
                // Delivery lines expose the order line as SaleOrderDetailId. The rewrite is stored
                // back into whereSql[0], so the invoice branch below also gets the rewritten
                // condition.
                whereSql[0] = whereSql[0].Replace("[SaleDeliveryDetailDTO].SourceVoucherDetailID", "[SaleDeliveryDetailDTO].SaleOrderDetailId");
                strQuerySql += " where " + whereSql[0];
            }


            // The first branch defaults to the delivery query and is replaced only when amounts
            // are not taken from delivery notes.
            string strQuerySql1 = strQuerySql;
            
            string strFrom1 = @" SA_SaleInvoice_b [SaleDeliveryDetailDTO]
                                        inner join SA_SaleInvoice SaleDelivery on SaleDelivery.id=[SaleDeliveryDetailDTO].idSaleInvoiceDTO     
                                        left OUTER JOIN [ARAP_Detail] [ArapDetailDTO] on [ArapDetailDTO].voucherID =SaleDelivery.id
                                        LEFT OUTER JOIN [ARAP_ReceivePayment] [ArapReceivePayment] on ([ArapReceivePayment].code=[ArapDetailDTO].businessCode or [ArapReceivePayment].sourceVoucherID=SaleDelivery.id)
                                        LEFT OUTER JOIN [ARAP_ReceivePayment_b] [ArapReceivePaymentDetailDTO] ON [ArapReceivePaymentDetailDTO].idArapReceivePaymentDTO=[ArapReceivePayment].id
                                        LEFT  JOIN [AA_Inventory] [Inventory] ON [Inventory].id=[SaleDeliveryDetailDTO].idInventory
                                        LEFT  JOIN [AA_Unit] [BaseUnit] ON [BaseUnit].id=[SaleDeliveryDetailDTO].idBaseUnit
                                        LEFT  JOIN [AA_Partner] [ArapReceivePayment.Partner] on [ArapReceivePayment].idpartner=[ArapReceivePayment.Partner].id 
                                        left outer join AA_BusiType BusiTye on [ArapReceivePayment].idbusitype = BusiTye.id
                                        LEFT OUTER JOIN  [AA_MarketingOrgan] [ArapReceivePayment.MarketingOrgan] on [ArapReceivePayment.MarketingOrgan].id =[ArapReceivePayment].idmarketingOrgan
                                        LEFT OUTER JOIN  [eap_EnumItem] [ArapReceivePayment.Partner.CustomerType] on [ArapReceivePayment.Partner.CustomerType].id =[ArapReceivePayment.Partner].CustomerType ";

            if (!IsAmountBySaleDelivery)
            {
                strQuerySql1 = FormatForSaleSettle(strQuerySql1);
                // Invoice lines and headers are joined under the same aliases as the delivery
                // query ([SaleDeliveryDetailDTO], SaleDelivery), so the same select list and
                // filter text fit without change.
                strQuerySql1 = @" select distinct " + selectFields + " from " + strFrom1;

                if (whereSql[0] != string.Empty)
                {
                    strQuerySql1 += " where " + whereSql[0];
                }
            }

            // GetUnionSql receives the original unsplit filter, not the rewritten whereSql[0], and
            // applies its own rewrite.
            string strQuerySql2 = GetUnionSql(saleorderField, whereOql);
            Ufida.T.EAP.Dal.DBSession dbSession = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            // UNION, not UNION ALL, also drops rows that appear in both branches. Both SELECTs use
            // the same column list, so their shapes match.
            return dbSession.findDataTable(strQuerySql1 + " union " + strQuerySql2);
        }

        /// <summary>
        /// Builds the branch for receipts linked straight to a sale order through
        /// ArapReceivePayment.SaleOrderID, starting from the order header with LEFT joins.
        /// </summary>
        private string GetUnionSql(string selectFields, string whereOql)
        {
            string strWhere = whereOql;
            string[] whereSql = strWhere.Split(';');
            selectFields = selectFields.Replace("{TableName}", "saleorder_b");

            string strFrom2 = @"[SA_SaleOrder] saleorder
                             LEFT OUTER JOIN [SA_SaleOrder_b] [saleorder_b] ON saleorder.id=saleorder_b.idSaleOrderDTO
                             LEFT OUTER JOIN [ARAP_ReceivePayment] [ArapReceivePayment] on [ArapReceivePayment].SaleOrderID=[saleorder].id
                             LEFT OUTER JOIN [ARAP_ReceivePayment_b] [ArapReceivePaymentDetailDTO] ON ArapReceivePayment.id=ArapReceivePaymentDetailDTO.idArapReceivePaymentDTO
                             LEFT OUTER JOIN [AA_Inventory] [Inventory] ON [Inventory].id=[saleorder_b].idInventory
                             LEFT OUTER JOIN [AA_Unit] [BaseUnit] ON [BaseUnit].id=[saleorder_b].idBaseUnit
                             LEFT OUTER JOIN [AA_Partner] [ArapReceivePayment.Partner] on [ArapReceivePayment].idpartner=[ArapReceivePayment.Partner].id
                             left outer join AA_BusiType BusiTye on [ArapReceivePayment].idbusitype = BusiTye.id
                             LEFT OUTER JOIN  [AA_MarketingOrgan] [ArapReceivePayment.MarketingOrgan] on [ArapReceivePayment.MarketingOrgan].id =[ArapReceivePayment].idmarketingOrgan
                             LEFT OUTER JOIN  [eap_EnumItem] [ArapReceivePayment.Partner.CustomerType] on [ArapReceivePayment.Partner.CustomerType].id =[ArapReceivePayment.Partner].CustomerType";

            string strQuerySql2 = @"select distinct " + selectFields + " from " + strFrom2;
            if (whereSql[0] != string.Empty)
            {
                // This FROM has no [SaleDeliveryDetailDTO] alias, so the condition is pointed at
                // the order line id. Without the rewrite the SQL would reference an unknown alias.
                whereSql[0] = whereSql[0].Replace("[SaleDeliveryDetailDTO].SourceVoucherDetailID", "[saleorder_b].id");
                strQuerySql2 += " where " + whereSql[0];
            }


            return strQuerySql2;
        }

        /// <summary>
        /// Wraps the SQL text from GetSaleOrderDetailIdSql in an IN condition on the placeholder
        /// column that each branch rewrites.
        /// </summary>
        protected override string GetSaleOrderInWhereString(Dictionary<string, object> queryParameters)
        {
            string orderSql = GetSaleOrderDetailIdSql(queryParameters, "");
            return "[SaleDeliveryDetailDTO].SourceVoucherDetailID IN (" + orderSql + ")";
        }

        /// <summary>
        /// Builds the condition that Query places after the ';', using the text from getSql inside
        /// the IN.
        /// </summary>
        protected string GetSaleOrderString(Dictionary<string, object> queryParameters)
        {
            string orderSql = getSql(queryParameters);
            return "[SaleDeliveryDetailDTO].SourceVoucherDetailID IN (" + orderSql + ")";
        }

        /// <summary>
        /// Joins the GetSaleOrderSql text with the receipt flag and the optional unaudited
        /// condition using AND, in the same order as the filter list in Query.
        /// </summary>
        protected string getSql(Dictionary<string, object> queryParameters)
        {
            List<string> whereOqlList = new List<string>();
            string orderSql = GetSaleOrderSql(queryParameters, "");
            whereOqlList.Add(orderSql);

            string normalReceiveQuery = "ArapReceivePayment.IsReceiveFlag=1";
            whereOqlList.Add(normalReceiveQuery);

            string statueFlag = this.GetUnAuditWhereString(VoucherType.ArapReceive, "ArapReceivePayment", queryParameters);
            if (!string.IsNullOrEmpty(statueFlag))
                whereOqlList.Add(statueFlag);

            string orderStr = string.Join(" AND ", whereOqlList.ToArray());
            return orderStr;
        }

    }
}
