/*
 * Lists expense-voucher detail lines that are tied to the selected sale orders and whose expense
 * item type has code '01', as sale-order trace rows. Query builds a fixed select list and a FROM
 * text that already holds a WHERE clause, then appends the unaudited-voucher condition with " and
 * ". GetSaleOrderInWhereString limits ExpenseVoucher.SaleOrderId to the IDs from
 * GetSaleOrderIdSql. That method turns the tree-node selection, the tree filter, the voucher-state
 * rules and the detail permission condition into a sale-order subquery.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Ufida.T.SA.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.SA.BE;
using Ufida.T.EAP.Dal;

namespace Ufida.T.SA.Report.Service
{
	public class SATraceExpenseQuery : SaleOrderTracePurchaseQuery
    {
        public override System.Data.DataTable Query(Dictionary<string, object> queryParameters)
        {
            // Every inventory, free-item, quantity and unit column is filled with null, so expense
            // rows carry those column names even without an inventory. MenuCode and VoucherType
            // use the SQL Server "alias=value" form and are constant per row. Amount reads a null
            // OrigTaxAmount as 0. NotCancelOrigAmount is OrigTaxAmount minus the settled amount,
            // with a null settlement read as 0: for example, 500 - 200 = 300.
            string[] selectFields = {
                    "[ExpenseVoucherDetailDTO].ID as VoucherDetailID",
                    "ExpenseVoucher.ID as VoucherID",
                    "MenuCode='cs02'",
                    "VoucherType='" + VoucherType.ExpenseVoucher.Name + "'",
                    " CAST(ExpenseVoucher.VoucherDate as nvarchar(10)) as VoucherDate",
                    "ExpenseVoucher.Code as Code",
                    "[ExpenseVoucher.Partner].Code as CustomerCode",
                    "[ExpenseVoucher.Partner].Name as CustomerName",
                    "[ExpenseVoucher.Partner].priuserdefnvc1 as CustomerPriuserdefnvc1",
                    "[ExpenseVoucher.Partner].priuserdefdecm1 as CustomerPriuserdefdecm1",
                    "[ExpenseVoucher.Partner].priuserdefnvc2 as CustomerPriuserdefnvc2",
                    "[ExpenseVoucher.Partner].priuserdefdecm2 as CustomerPriuserdefdecm2",
                    "[ExpenseVoucher.Partner].priuserdefnvc3 as CustomerPriuserdefnvc3",
                    "[ExpenseVoucher.Partner].priuserdefdecm3 as CustomerPriuserdefdecm3",
                    "[ExpenseVoucher.Partner].priuserdefnvc4 as CustomerPriuserdefnvc4",
                    "[ExpenseVoucher.Partner].priuserdefdecm4 as CustomerPriuserdefdecm4",
                    "[ExpenseVoucher.Partner].priuserdefnvc5 as CustomerPriuserdefnvc5",
                    "[ExpenseVoucher.Partner].priuserdefdecm5 as CustomerPriuserdefdecm5",
                    "[ExpenseVoucher.MarketingOrgan].Code as marketingOrganCode",
                    "[ExpenseVoucher.MarketingOrgan].Name as marketingOrganName",
                    "[ExpenseVoucher.Partner.CustomerType].Name as CustomerType",
                    "null as IdCustomer",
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
                    "null as OrigAllowances",
                    "OrigSettleAmount as CancelOrigAmount",
                    "OrigTaxAmount-isnull(origsettleAmount,0) as NotCancelOrigAmount"
                    };
            // The FROM text ends with its own WHERE clause (expense type code '01' and the
            // sale-order filter), so any later condition must be appended with " and ", never with
            // a second WHERE. Filtering on ExpenseType.Code also drops lines that have no expense
            // item, despite the left joins.
            var tablesFrom = @"[CS_ExpenseVoucher_b] [ExpenseVoucherDetailDTO] 
                             LEFT OUTER JOIN [CS_ExpenseVoucher] [ExpenseVoucher] on [ExpenseVoucherDetailDTO].idExpenseVoucherDTO=[ExpenseVoucher].id
                             LEFT OUTER JOIN [AA_Partner] [ExpenseVoucher.Partner] on [ExpenseVoucher].idpartner=[ExpenseVoucher.Partner].id
                             LEFT OUTER JOIN [AA_ExpenseItem] [ExpenseItem] on [ExpenseItem].id=[ExpenseVoucherDetailDTO].idExpenseItem
                            LEFT OUTER JOIN [eap_enumitem] [ExpenseType] on [ExpenseItem].ExpenseType=[ExpenseType].id

                             LEFT OUTER JOIN  [AA_MarketingOrgan] [ExpenseVoucher.MarketingOrgan] on [ExpenseVoucher.MarketingOrgan].id =[ExpenseVoucher].idmarketingOrgan
                             LEFT OUTER JOIN  [eap_EnumItem] [ExpenseVoucher.Partner.CustomerType] on [ExpenseVoucher.Partner.CustomerType].id =[ExpenseVoucher.Partner].CustomerType 

                             where ExpenseType.Code='01' and " + GetSaleOrderInWhereString(queryParameters);

            var whereList = new List<String>();
            // 获取未审核的单据条件（单据状态,日期范围）
            var unAuditWhereString = GetUnAuditWhereString(VoucherType.ExpenseVoucher, "ExpenseVoucher", queryParameters);
            if (!string.IsNullOrEmpty(unAuditWhereString))
            {
                whereList.Add(unAuditWhereString);
            }
            // An empty unaudited condition joins to an empty string, and nothing is appended
            // below.
            String whereOql = String.Join(" AND ", whereList.ToArray());

            // DISTINCT returns identical result rows only once.
            var queryStr = "select distinct " + String.Join(",", selectFields) + " from " + tablesFrom;

            if (!string.IsNullOrEmpty(whereOql))
            {
                queryStr = queryStr + " and " + whereOql;
            }

            DBSession bs = DBSessionFactory.getDBSession();
            return bs.findDataTable(queryStr);

        }

        /// <summary>
        /// Wraps the subquery text in IN (...), so that text must select exactly one column of
        /// sale-order IDs.
        /// </summary>
        protected override string GetSaleOrderInWhereString(Dictionary<string, object> queryParameters)
        {
            var sql = GetSaleOrderIdSql(queryParameters);
            return "[ExpenseVoucher].SaleOrderId IN (" + sql + ")";
        }

        /// <summary>
        /// Builds the sale-order subquery: it gathers condition fragments, joins them with " AND ",
        /// and hands them with the SaleOrder.ID alias to DTOPersister.GetDeepSearchSql.
        /// </summary>
        protected string  GetSaleOrderIdSql(Dictionary<string, object> queryParameters)
        {
            string sosubidAlias = "SaleOrder.ID";
            string joinFromSql = string.Empty;
            string joinFromSqlForCustomItem = string.Empty;
            string joinFromSqlForFreeItem = string.Empty;
            List<string> whereOqlSegments = new List<string>();
            // "TreeNodeType" and "TreeWhereOql" must both be present and non-null: a missing key
            // throws KeyNotFoundException, and a null value throws NullReferenceException on
            // ToString.
            string param = queryParameters["TreeNodeType"].ToString();
            // Root and any unlisted node type add no ID condition. Customer, SaleOrder and
            // SaleOrderDetailDTO compare their own column with the "ID" parameter, doubling single
            // quotes, so O'B is written as 'O''B'.
            switch (param)
            {
                case "Root":
                    break;
                case "Customer":
                    whereOqlSegments.Add("SaleOrder.idCustomer='" + Convert.ToString(queryParameters["ID"]).Replace("'", "''") + "'");
                    break;
                case "SaleOrder":
                    whereOqlSegments.Add("[SaleOrder].ID='" + Convert.ToString(queryParameters["ID"]).Replace("'", "''") + "'");
                    break;
                case "SaleOrderDetailDTO":
                    whereOqlSegments.Add("SaleOrderDetailDTO.id='" + Convert.ToString(queryParameters["ID"]).Replace("'", "''") + "' ");
                    break;
            }
            // 设置选定的where条件
            whereOqlSegments.Add(queryParameters["TreeWhereOql"].ToString());
            // 是否包含关闭状态的销售订单
            if (!queryParameters.ContainsKey("ContainsClose"))
            {
                // Closed orders are excluded unless the "ContainsClose" key exists; only its
                // presence counts, so even a value of false includes them.
                whereOqlSegments.Add("SaleOrder.VoucherState<>'" + VoucherState.Closed.Id + "'");
            }
            // Unaudited sale orders are excluded in every case.
            whereOqlSegments.Add("SaleOrder.VoucherState<>'" + VoucherState.Unaudit.Id + "'");
            // 设置销售订单行权限条件
            whereOqlSegments.Add(SaleReportAuthHelper.GetSaleOrderDetailAuth());

            var whereOql = String.Join(" AND ", whereOqlSegments.ToArray());
            // The three ref strings start empty and are filled by GetDeepSearchSql; their
            // concatenation, in this order, is the returned subquery text.
            DTOPersister.GetDeepSearchSql(new SaleOrderDetailDTO(), sosubidAlias, whereOql, ref joinFromSql, ref joinFromSqlForCustomItem, ref joinFromSqlForFreeItem);
            string tempForReport = joinFromSql + joinFromSqlForCustomItem + joinFromSqlForFreeItem;

            return tempForReport;
        }
    }
}
