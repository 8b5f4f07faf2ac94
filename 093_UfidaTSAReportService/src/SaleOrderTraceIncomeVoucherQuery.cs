/*
 * Builds and runs one SQL query that lists income voucher detail lines tied to the sale orders
 * picked in a trace tree, as rows carrying the trace report's columns. Query assembles the select
 * list, the joins and a where clause. The where clause comes from GetSaleOrderInWhereString, which
 * wraps the sale-order id subquery built by GetSaleOrderIdSql in an IN filter. An optional
 * unaudited-voucher condition from the inherited GetUnAuditWhereString is ANDed on. The text then
 * passes through the inherited FormatForSaleSettle before it runs on a DBSession.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.SA.DTO;
using Ufida.T.SA.Interface;
namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// Filters on the income voucher header's SaleOrderId, not on a detail-level source relation as
    /// the delivery and invoice trace queries do.
    /// </summary>
    public class SaleOrderTraceIncomeVoucherQuery : SaleOrderTraceSaleQuery
    {
        public override DataTable Query(Dictionary<string, object> queryParameters)
        {
            //获取当前的已审核的sql
            string[] selectFields = {
                    "IncomeVoucherDetailDTO.ID as VoucherDetailID"
                    , "IncomeVoucher.ID as VoucherID"
                    , "MenuCode='cs03'"
                    , "VoucherType='" + VoucherType.IncomeVoucher.Name + "'"
                    , "CAST(IncomeVoucher.VoucherDate as nvarchar(10)) as VoucherDate"
                    , "IncomeVoucher.Code as Code"
                    , "[IncomeVoucher.Partner].Code as CustomerCode"
                    , "[IncomeVoucher.Partner].Name as CustomerName"
                    , "[IncomeVoucher.Partner].priuserdefnvc1 as CustomerPriuserdefnvc1"
                    , "[IncomeVoucher.Partner].priuserdefdecm1 as CustomerPriuserdefdecm1"
                    , "[IncomeVoucher.Partner].priuserdefnvc2 as CustomerPriuserdefnvc2"
                    , "[IncomeVoucher.Partner].priuserdefdecm2 as CustomerPriuserdefdecm2"
                    , "[IncomeVoucher.Partner].priuserdefnvc3 as CustomerPriuserdefnvc3"
                    , "[IncomeVoucher.Partner].priuserdefdecm3 as CustomerPriuserdefdecm3"
                    , "[IncomeVoucher.Partner].priuserdefnvc4 as CustomerPriuserdefnvc4"
                    , "[IncomeVoucher.Partner].priuserdefdecm4 as CustomerPriuserdefdecm4"
                    , "[IncomeVoucher.Partner].priuserdefnvc5 as CustomerPriuserdefnvc5"
                    , "[IncomeVoucher.Partner].priuserdefdecm5 as CustomerPriuserdefdecm5"
                    , "[IncomeVoucher.MarketingOrgan].Code as marketingOrganCode"
                    , "[IncomeVoucher.MarketingOrgan].Name as marketingOrganName"
                    , "[IncomeVoucher.Partner.CustomerType].Name as CustomerType"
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
                    ,"isnull(IncomeVoucherDetailDTO.OrigTaxAmount,0) as Amount"
                    ,"0  as OrigAllowances"
                    ,"IncomeVoucherDetailDTO.OrigSettleAmount as CancelOrigAmount"
                    ,"IncomeVoucherDetailDTO.OrigTaxAmount-isnull(IncomeVoucherDetailDTO.origsettleAmount,0) as NotCancelOrigAmount"
                    ,"null as IdCustomer"
                    ,"null as IdInventory"
            };

            // All joins are LEFT OUTER, so a detail line is kept even when its partner, income
            // item or marketing organ is missing. The text ends with an open WHERE and the
            // sale-order IN clause, so any further condition must start with AND.
            string fromNameA = @"[CS_IncomeVoucher_b] [IncomeVoucherDetailDTO] 
                             LEFT OUTER JOIN [CS_IncomeVoucher] [IncomeVoucher] on [IncomeVoucherDetailDTO].idIncomeVoucherDTO=[IncomeVoucher].id
                             left join sa_saleorder_b saleorderdetail on saleorderdetail.id = IncomeVoucherDetailDTO.saleorderdetailid
                             LEFT OUTER JOIN [AA_Partner] [IncomeVoucher.Partner] on [IncomeVoucher].idpartner=[IncomeVoucher.Partner].id
                             LEFT OUTER JOIN [AA_Income] [IncomeItem] on [IncomeItem].id=[IncomeVoucherDetailDTO].idIncomeItem
                               LEFT OUTER JOIN  [AA_MarketingOrgan] [IncomeVoucher.MarketingOrgan] on [IncomeVoucher.MarketingOrgan].id =[IncomeVoucher].idmarketingOrgan
                             LEFT OUTER JOIN  [eap_EnumItem] [IncomeVoucher.Partner.CustomerType] on [IncomeVoucher.Partner.CustomerType].id =[IncomeVoucher.Partner].CustomerType
                        
                             where   " + GetSaleOrderInWhereString(queryParameters);


            // The header alias passed here matches the [IncomeVoucher] alias in the joins above;
            // an empty or null result adds nothing.
            string unAuditWhereString = GetUnAuditWhereString(VoucherType.IncomeVoucher, "IncomeVoucher", queryParameters);

            // DISTINCT drops identical result rows.
            string sqlUnion = "select distinct " + string.Join(",", selectFields) + " from " + fromNameA;
            if (!string.IsNullOrEmpty(unAuditWhereString))
            {
                sqlUnion += " and " + unAuditWhereString;
            }

            // Applied to the complete statement, after the optional AND, so it sees the final
            // text.
            sqlUnion = FormatForSaleSettle(sqlUnion);
            DBSession dbs = DBSessionFactory.getDBSession();
            return dbs.findDataTable(sqlUnion);
        }

        /// <summary>
        /// Matches whole income vouchers by header SaleOrderId against the subquery of sale order
        /// ids, so every line of a matching voucher is returned.
        /// </summary>
        protected override string GetSaleOrderInWhereString(Dictionary<string, object> queryParameters)
        {
            string saleOrderIdSql = GetSaleOrderIdSql(queryParameters);
            return "[IncomeVoucher].SaleOrderId IN (" + saleOrderIdSql + ")";
        }

        /// <summary>
        /// Returns SQL that selects SaleOrder.ID for orders meeting the tree-node, closed-state,
        /// audit-state and authorization conditions. These conditions are written as OQL and turned
        /// into SQL by DTOPersister.GetDeepSearchSql over SaleOrderDetailDTO.
        /// </summary>
        protected string GetSaleOrderIdSql(Dictionary<string, object> queryParameters)
        {
            string selectFields = string.Empty;
            string fromName = string.Empty;
            string whereOql = string.Empty;
            string idFieldName = "SaleOrder.ID";
            List<string> whereOqlItems = new List<string>();

            // The TreeNodeType and TreeWhereOql keys must exist with non-null values; otherwise
            // the indexer or ToString throws.
            string treeNodeType = queryParameters["TreeNodeType"].ToString();
            // Root and unknown node types add no id condition, so all orders passing the other
            // filters are selected. For the other types, the ID is quoted with single quotes
            // doubled: ID a'b on a Customer node gives SaleOrder.idCustomer='a''b'.
            switch (treeNodeType)
            {
                case "Root":
                    break;
                case "Customer":
                    whereOqlItems.Add("SaleOrder.idCustomer='" + Convert.ToString(queryParameters["ID"]).Replace("'", "''") + "'");
                    break;
                case "SaleOrder":
                    whereOqlItems.Add("SaleOrder.ID='" + Convert.ToString(queryParameters["ID"]).Replace("'", "''") + "' ");
                    break;
                case "SaleOrderDetailDTO":
                    whereOqlItems.Add("SaleOrderDetailDTO.id='" + Convert.ToString(queryParameters["ID"]).Replace("'", "''") + "' ");
                    break;
                default:
                    break;
            }
            // The tree's own OQL is always added as one AND term.
            whereOqlItems.Add(queryParameters["TreeWhereOql"].ToString());

            //区分“关闭单据”和“关闭所有单据”
            if (!queryParameters.ContainsKey("ContainsClose"))
            {
                whereOqlItems.Add("SaleOrder.VoucherState<>'" + VoucherState.Closed.Id + "'");
            }

            // Unaudited orders are always excluded, whatever the parameters.
            whereOqlItems.Add("SaleOrder.VoucherState<>'" + VoucherState.Unaudit.Id + "'");
            whereOqlItems.Add(SaleReportAuthHelper.GetSaleOrderDetailAuth());

            // Example: a Customer node without ContainsClose yields the id term, the tree OQL, the
            // closed term, the unaudit term and the authorization term, joined by AND in that
            // order.
            string conditionOql = string.Join(" AND ", whereOqlItems.ToArray());

            // The three ref strings start empty, GetDeepSearchSql fills them, and below they are
            // joined with no separator added.
            Ufida.T.EAP.Domains.DTOPersister.GetDeepSearchSql(new Ufida.T.SA.DTO.SaleOrderDetailDTO(), idFieldName, conditionOql, ref selectFields, ref fromName, ref whereOql);

            string sql = selectFields + fromName + whereOql;
            return sql;
        }
    }
}
