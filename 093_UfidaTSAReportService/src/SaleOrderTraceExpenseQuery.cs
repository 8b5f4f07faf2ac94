/*
 * Lists expense vouchers tied to the selected sale orders, one row per expense detail line, with
 * all inventory columns empty. Query writes one SQL statement whose FROM text already ends in a
 * WHERE holding an expense type test and the sale order condition. That condition comes from the
 * GetSaleOrderInWhereString override, which wraps GetSaleOrderIdSql. GetSaleOrderIdSql turns
 * tree-node parameters, order state rules and the report permission into a sale order id subquery
 * via DTOPersister.GetDeepSearchSql. The optional unaudited condition is appended with AND before
 * execution through a DBSession.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.SA.DTO;
using Ufida.T.EAP.Domains;

namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// 销售订单执行跟踪明细表[费用发票查询]
    /// </summary>
    public class SaleOrderTraceExpenseQuery : SaleOrderTracePurchaseQuery
    {
        public override DataTable Query(Dictionary<string, object> queryParameters)
        {
            // Amount, CancelOrigAmount and NotCancelOrigAmount treat null as 0. A line with
            // OrigTaxAmount 1000 and OrigSettleAmount 400 gives 1000, 400 and 600; with no settled
            // amount it gives 1000, 0 and 1000.
            string[] columns = new string[]{
                "ExpenseVoucherDetailDTO.id as VoucherDetailID",
                "ExpenseVoucher.ID as VoucherID",
                "MenuCode='cs02'",
                "VoucherType='" + VoucherType.ExpenseVoucher.Name + "'",
                "CAST(ExpenseVoucher.VoucherDate as nvarchar(10)) as VoucherDate",
                "ExpenseVoucher.Code as Code",

                "[ExpenseVoucher.Partner].Code as PartnerCode",
                "[ExpenseVoucher.Partner].Name as PartnerName",
                "[ExpenseVoucher.Partner].priuserdefnvc1 as PartnerPriuserdefnvc1",
                "[ExpenseVoucher.Partner].priuserdefdecm1 as PartnerPriuserdefdecm1",
                "[ExpenseVoucher.Partner].priuserdefnvc2 as PartnerPriuserdefnvc2",
                "[ExpenseVoucher.Partner].priuserdefdecm2 as PartnerPriuserdefdecm2",
                "[ExpenseVoucher.Partner].priuserdefnvc3 as PartnerPriuserdefnvc3",
                "[ExpenseVoucher.Partner].priuserdefdecm3 as PartnerPriuserdefdecm3",
                "[ExpenseVoucher.Partner].priuserdefnvc4 as PartnerPriuserdefnvc4",
                "[ExpenseVoucher.Partner].priuserdefdecm4 as PartnerPriuserdefdecm4",
                "[ExpenseVoucher.Partner].priuserdefnvc5 as PartnerPriuserdefnvc5",
                "[ExpenseVoucher.Partner].priuserdefdecm5 as PartnerPriuserdefdecm5",

                "[ExpenseVoucher.MarketingOrgan].Code as marketingOrganCode",
                "[ExpenseVoucher.MarketingOrgan].Name as marketingOrganName",
                "[ExpenseVoucher.Partner.CustomerType].Name as CustomerType",

                "null as IdInventory",
                "null as InventoryCode",
                "null as InventoryName",
                "null as InventorySpecification",
                "null as FreeItem0",
                "null as FreeItem1",
                "null as FreeItem2",
                "null as FreeItem3",
                "null as FreeItem4",
                "null as FreeItem5",
                "null as FreeItem6",
                "null as FreeItem7",
                "null as FreeItem8",
                "null as FreeItem9",
                "null as InventoryPriuserdefnvc1",
                "null as InventoryPriuserdefdecm1",
                "null as InventoryPriuserdefnvc2",
                "null as InventoryPriuserdefdecm2",
                "null as InventoryPriuserdefnvc3",
                "null as InventoryPriuserdefdecm3",
                "null as InventoryPriuserdefnvc4",
                "null as InventoryPriuserdefdecm4",
                "null as InventoryPriuserdefnvc5",
                "null as InventoryPriuserdefdecm5",
                "null as UnitName",
                "null as Quantity",

                "isnull(ExpenseVoucherDetailDTO.OrigTaxAmount,0) as Amount",
                "0 as OrigAllowances",
                "isnull(OrigSettleAmount,0) as CancelOrigAmount",
                "isnull(OrigTaxAmount,0)-isnull(origsettleAmount,0) as NotCancelOrigAmount"
            };


            // The WHERE keyword is written inside fromString, which is why later conditions are
            // added with " and ". Testing ExpenseType.Code also removes detail lines whose expense
            // item or type enum item is missing, because the LEFT JOIN leaves those columns null.
            string fromString = @"[CS_ExpenseVoucher_b] [ExpenseVoucherDetailDTO] 
                             LEFT OUTER JOIN [CS_ExpenseVoucher] [ExpenseVoucher] on [ExpenseVoucherDetailDTO].idExpenseVoucherDTO=[ExpenseVoucher].id
                             LEFT OUTER JOIN [AA_Partner] [ExpenseVoucher.Partner] on [ExpenseVoucher].idpartner=[ExpenseVoucher.Partner].id
                             LEFT OUTER JOIN [AA_ExpenseItem] [ExpenseItem] on [ExpenseItem].id=[ExpenseVoucherDetailDTO].idExpenseItem
                            LEFT OUTER JOIN [eap_enumitem] [ExpenseType] on [ExpenseItem].ExpenseType=[ExpenseType].id
                            LEFT OUTER JOIN  [AA_MarketingOrgan] [ExpenseVoucher.MarketingOrgan] on [ExpenseVoucher.MarketingOrgan].id =[ExpenseVoucher].idmarketingOrgan
                             LEFT OUTER JOIN  [eap_EnumItem] [ExpenseVoucher.Partner.CustomerType] on [ExpenseVoucher.Partner.CustomerType].id =[ExpenseVoucher.Partner].CustomerType
                             where  ExpenseType.Code='00' and " + this.GetSaleOrderInWhereString(queryParameters);

            // This list only ever receives the unaudited condition, since the sale order filter
            // already sits inside fromString.
            List<string> whereOqlList = new List<string>();

            //未签字
            string strUnAuditWhereString = this.GetUnAuditWhereString(VoucherType.ExpenseVoucher, "ExpenseVoucher", queryParameters);
            if (!string.IsNullOrEmpty(strUnAuditWhereString))
            {
                whereOqlList.Add(strUnAuditWhereString);
            }

            string allWhereOql = string.Join(" AND ", whereOqlList.ToArray());
            string commandText = "select distinct " + string.Join(",", columns) + " from " + fromString;
            // An empty unaudited condition leaves allWhereOql empty, and this check keeps a
            // dangling " and " off the end of the statement.
            if (!string.IsNullOrEmpty(allWhereOql))
            {
                commandText = commandText + " and " + allWhereOql;
            }

            DBSession dbSession = DBSessionFactory.getDBSession();
            return dbSession.findDataTable(commandText);
        }

        /// <summary>
        /// 销售订单表头快捷条件
        /// </summary>
        /// <param name="queryParameters"></param>
        /// <returns></returns>
        protected override string GetSaleOrderInWhereString(Dictionary<string, object> queryParameters)
        {
            // Expense vouchers are matched on their header SaleOrderId, so the subquery from
            // GetSaleOrderIdSql yields sale order ids rather than detail ids.
            string saleOrderDetailIdSql = GetSaleOrderIdSql(queryParameters, "");
            return "[ExpenseVoucher].SaleOrderId IN (" + saleOrderDetailIdSql + ")";
        }

        protected string GetSaleOrderIdSql(Dictionary<string, object> queryParameters, string tabName)
        {
            // The three clauses start as empty strings because ref arguments must be definitely
            // assigned before GetDeepSearchSql is called.
            string selectSqlClause = string.Empty;
            string fromSqlClause = string.Empty;
            string whereSqlClause = string.Empty;

            string SaleOrder_ID = "SaleOrder.ID";
            List<string> whereOqlList = new List<string>();
            // TreeNodeType and TreeWhereOql must both be present; the Dictionary indexer throws
            // KeyNotFoundException for a missing key.
            string treeNodeType = queryParameters["TreeNodeType"].ToString();
            // Root and any unlisted node type add no node condition, so only the shared conditions
            // below limit the orders.
            switch (treeNodeType)
            {
                
                case "Root":
                    break;
                case "Customer":
                    // Single quotes in the id are doubled so the value stays inside the string
                    // literal; for example, ab'c becomes 'ab''c'. Convert.ToString turns a null id
                    // into an empty literal.
                    whereOqlList.Add("SaleOrder.idCustomer='" + Convert.ToString(queryParameters["ID"]).Replace("'", "''") + "'");
                    break;
                case "SaleOrder":
                    whereOqlList.Add("SaleOrder.ID='" + Convert.ToString(queryParameters["ID"]).Replace("'", "''") + "'");
                    break;
                case "SaleOrderDetailDTO":
                    // A detail node filters on SaleOrderDetailDTO.id, the same entity type whose
                    // instance is passed to GetDeepSearchSql below.
                    whereOqlList.Add("SaleOrderDetailDTO.id='" + Convert.ToString(queryParameters["ID"]).Replace("'", "''") + "'");
                    break;
            }
            // TreeWhereOql is appended unchanged for every node type, including Root.
            whereOqlList.Add(queryParameters["TreeWhereOql"].ToString());
            //已经完全出库关闭的订单不参与查询
            if (!queryParameters.ContainsKey("ContainsClose"))
            {
                // Only the key's presence matters: any ContainsClose entry, whatever its value,
                // lets closed orders through.
                whereOqlList.Add("SaleOrder.VoucherState<>'" + Ufida.T.SA.DTO.VoucherState.Closed.Id + "'");
            }
            //未审核的订单不参与查询
            whereOqlList.Add("SaleOrder.VoucherState<>'" + Ufida.T.SA.DTO.VoucherState.Unaudit.Id + "'");

            //订单执行情况表权限
            whereOqlList.Add(SaleReportAuthHelper.GetSaleOrderDetailAuth());


            string strWhereString = string.Join(" AND ", whereOqlList.ToArray());

            // Starting from a new SaleOrderDetailDTO, the call fills the three ref strings for a
            // query selecting SaleOrder.ID under strWhereString.
            DTOPersister.GetDeepSearchSql(new SaleOrderDetailDTO(), SaleOrder_ID, strWhereString, ref selectSqlClause, ref fromSqlClause, ref whereSqlClause);

            // The three clauses are joined with no separator added. The result becomes the body of
            // the IN (...) subquery built by GetSaleOrderInWhereString.
            string selectSql = selectSqlClause + fromSqlClause + whereSqlClause;
            return selectSql;
        }
    }
}
