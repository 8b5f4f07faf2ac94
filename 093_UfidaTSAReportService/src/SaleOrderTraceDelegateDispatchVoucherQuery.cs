/*
 * Lists the traced detail lines of delegate dispatch vouchers that belong to the selected sale
 * orders. Each row holds warehouse, department, clerk, inventory, free items, batch, unit, base
 * quantity and cost amount. Query gathers the sale-order filter, the voucher-type condition and
 * the inherited unaudited-voucher condition, and joins them with " AND ". It passes them with the
 * select list to FindDetailTable, which adds the fixed joins and runs the statement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.SA.DTO;
using Ufida.T.EAP.Domains.Helper;
using Ufida.T.BAP.Helper;

namespace Ufida.T.SA.Report.Service
{
    public class SaleOrderTraceDelegateDispatchVoucherQuery : AbstractSaleOrderTraceQuery
    {
        public override System.Data.DataTable Query(Dictionary<string, object> queryParameters)
        {
            // MenuCode and VoucherType are constant per row: 'ST1023' and the delegate dispatch
            // voucher type's name. Quantity is the base quantity and CostAmount the amount, each
            // with null read as 0.
            string[] selectFields = {
                    "RDRecordDetailDTO.ID as VoucherDetailID",
                    "RDRecord.ID as VoucherID",
                    "MenuCode='ST1023'",
                    "VoucherType='" + VoucherType.DelegateDispatchVoucher.Name +@"'",
                    "RDRecord.VoucherDate as VoucherDate",
                    "RDRecord.Code as Code",
                    "Warehouse.Code as WarehouseCode",
                    "Warehouse.Name as WarehouseName",
                    "Department.Name as DepartmentName",
                    "Clerk.Name as ClerkName",
                    "Inventory.Code as InventoryCode",
                    "Inventory.Name as InventoryName",
                    "Inventory.Specification as InventorySpecification",
                    "FreeItem0",
                    "FreeItem1",
                    "FreeItem2",
                    "FreeItem3",
                    "FreeItem4",
                    "FreeItem5",
                    "FreeItem6",
                    "FreeItem7",
                    "FreeItem8",
                    "FreeItem9",
                    "Inventory.Priuserdefnvc1 as InventoryPriuserdefnvc1",
                    "Inventory.Priuserdefdecm1 as InventoryPriuserdefdecm1",
                    "Inventory.Priuserdefnvc2 as InventoryPriuserdefnvc2",
                    "Inventory.Priuserdefdecm2 as InventoryPriuserdefdecm2",
                    "Inventory.Priuserdefnvc3 as InventoryPriuserdefnvc3",
                    "Inventory.Priuserdefdecm3 as InventoryPriuserdefdecm3",
                    "Inventory.Priuserdefnvc4 as InventoryPriuserdefnvc4",
                    "Inventory.Priuserdefdecm4 as InventoryPriuserdefdecm4",
                    "Inventory.Priuserdefnvc5 as InventoryPriuserdefnvc5",
                    "Inventory.Priuserdefdecm5 as InventoryPriuserdefdecm5",
                    "RDRecordDetailDTO.Batch as Batch",
                    "Unit.Name as UnitName",
                    "isnull(RDRecordDetailDTO.BaseQuantity,0) as Quantity",
                    "isnull(RDRecordDetailDTO.Amount,0) as CostAmount"
                    };
            List<string> whereClauses = new List<string>();
            // 销售订单相关条件过滤
            string saleOrderInWhereString = GetSaleOrderInWhereString(queryParameters);
            whereClauses.Add(saleOrderInWhereString);
            // 代发货单
            string specialWhere = "RDRecord.idVoucherType='" + VoucherType.DelegateDispatchVoucher.ID + "'";
            whereClauses.Add(specialWhere);
            // 销售订单相关条件过滤
            whereClauses.Add(GetSaleOrderInWhereString(queryParameters));
            // 获取未审核的单据条件（单据状态,日期范围）
            string unAuditWhereString = GetUnAuditWhereString(VoucherType.DelegateDispatchVoucher, "RDRecord", queryParameters);
            if (!string.IsNullOrEmpty(unAuditWhereString))
            {
                whereClauses.Add(unAuditWhereString);
            }
            // The joined text has no leading WHERE or AND; FindDetailTable adds the WHERE itself.
            string whereOql = String.Join(" AND ", whereClauses.ToArray());

            return FindDetailTable(String.Join(",", selectFields), whereOql);

        }

        /// <summary>
        /// selectFields must be a comma-separated column list. whereOql must be either empty or a
        /// complete condition without a leading WHERE or AND.
        /// </summary>
        public  DataTable FindDetailTable(string selectFields, string whereOql)
        {
            // Rows are driven by the trace table, so detail lines without a trace row never
            // appear. The other tables are left-joined, so a missing unit, department, clerk,
            // inventory or warehouse leaves nulls instead of dropping the line.
            string tablesFrom =@"[ST_RDRecord_Trace] [Trace]
                             LEFT OUTER JOIN [ST_RDRecord_b] [RDRecordDetailDTO] on [RDRecordDetailDTO].id=[Trace].idRDRecordDetailDTO
                             LEFT OUTER JOIN [ST_RDRecord] [RDRecord] on [RDRecordDetailDTO].idRDRecordDTO=[RDRecord].id
                             LEFT OUTER JOIN [AA_Unit] [Unit] on [RDRecordDetailDTO].idunit=[Unit].id
                             LEFT OUTER JOIN [AA_Department] [Department] on [RDRecord].iddepartment=[Department].id
                             LEFT OUTER JOIN [AA_Person] [Clerk] on [RDRecord].idclerk=[Clerk].id
                             LEFT OUTER JOIN [AA_Inventory] [Inventory] on [RDRecordDetailDTO].idinventory=[Inventory].id
                             LEFT OUTER JOIN [AA_Warehouse] [Warehouse] on [RDRecordDetailDTO].idwarehouse=[Warehouse].id";

            string queryStr = "select distinct " + selectFields + " from " + tablesFrom;
            // With an empty whereOql the statement has no WHERE and returns every traced line;
            // Query always passes at least the voucher-type condition.
            if (whereOql != string.Empty)
            {
                queryStr += " where " + whereOql;
            }
            DBSession bs = DBSessionFactory.getDBSession();
            return bs.findDataTable(queryStr);
        }
    }
}
