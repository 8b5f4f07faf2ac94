/*
 * Builds a sale-order trace report of material-dispatch detail rows and returns them as one
 * DataTable. Query assembles a fixed select list and a set of where clauses joined by AND, then
 * hands both strings to FindDetailTable. FindDetailTable runs the same select over two join paths
 * and unions them: one reaches detail rows through the ST_RDRecord_Trace table, the other reads
 * detail rows directly and matches them by their own SaleOrderDetailId. The sale order and unaudit
 * clauses come from inherited helpers that read queryParameters.
 */
using System;
using System.Collections.Generic;
using Ufida.T.SA.DTO;
using System.Data;
using Ufida.T.EAP.Dal;

namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// 滤器材料出库明细表数据
    /// </summary>
    public class SaleOrderTraceMaterialDispatchQuery: AbstractSaleOrderTraceQuery
    {
        public override System.Data.DataTable Query(Dictionary<string, object> queryParameters)
        {
            // The same list is used in both branches of the union, so both branches always produce
            // the same columns in the same order. MenuCode and VoucherType are constant columns
            // that tag every row, and isnull turns a missing man-hour, quantity or amount into 0.
            string[] arraySelectFields = {
                                              "Inventory.ID as IdInventory",
                                              "RDRecordDetailDTO.ID as VoucherDetailID",
                                              "RDRecord.ID as VoucherID",
                                              "MenuCode='ST1022'",
                                              "VoucherType='"+VoucherType.MaterialDispatch.Name+"'",
                                              "CAST(RDRecord.VoucherDate as nvarchar(10)) as VoucherDate",
                                              "RDRecord.Code as Code",
                                              "Warehouse.Code as WarehouseCode",
                                              "Warehouse.Name as WarehouseName",
                                              "[RDRecord.Department].Name as DepartmentName",
                                              "[RDRecord.Clerk].Name as ClerkName",
                                              "Inventory.Code as InventoryCode",
                                              "Inventory.Name as InventoryName",
                                              "Inventory.Specification as InventorySpecification",
                                              //自由项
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
                                              "[RDRecord.MarketingOrgan].Code as marketingOrganCode",
                                              "[RDRecord.MarketingOrgan].Name as marketingOrganName",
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
                                              "isnull(RDRecordDetailDTO.ManHour,0) as ManHour",
                                              "RDRecordDetailDTO.Batch as Batch",
											  "Unit.Name as UnitName",
											  "isnull(RDRecordDetailDTO.BaseQuantity,0) as Quantity",
                                              "isnull(RDRecordDetailDTO.Amount,0) as CostAmount"

                                          };
            // Each entry is a complete condition, and the entries are joined with AND below.
            List<string> oqlFilter = new List<string>();

            // The sale order clause is added without checking whether it is empty, unlike the
            // unaudit clause below.
            string saleoorderInWhere = GetSaleOrderInWhereString(queryParameters);
            oqlFilter.Add(saleoorderInWhere);

            // Limits rows to material-dispatch vouchers by comparing against the voucher type ID,
            // while the select list shows its Name.
            string voucherWhere = "RDRecord.idVoucherType='" + VoucherType.MaterialDispatch.ID + "'";
            oqlFilter.Add(voucherWhere);

            // This clause may come back empty, and it is added only when it has text, so the
            // joined string never gets a bare AND.
            string unauditWhereString = base.GetUnAuditWhereString(VoucherType.MaterialDispatch, "RDRecord", queryParameters);
            if (!string.IsNullOrEmpty(unauditWhereString))
            {
                oqlFilter.Add(unauditWhereString);
            }

            // For example, clauses A, B and C become "A AND B AND C". Because the voucher-type
            // clause is always present, the result is never empty when it comes from Query.
            string whereOql = string.Join(" AND ", oqlFilter.ToArray());
            DataTable dtHead = FindDetailTable(string.Join(",", arraySelectFields), whereOql);
            return dtHead;
        }

        /// <summary>
        /// 决策支持表头查询
        /// </summary>
        /// <param name="selectFields"></param>
        /// <param name="whereOql"></param>
        /// <returns></returns>
        public DataTable FindDetailTable(string selectFields, string whereOql)
        {
            // This join path reaches dispatch detail rows only through trace records, so a detail
            // row appears here only if it has a matching trace row.
            string fromOql = @"[ST_RDRecord_Trace] [Trace]
                LEFT OUTER JOIN [ST_RDRecord_b] [RDRecordDetailDTO] on [RDRecordDetailDTO].id=[Trace].idRDRecordDetailDTO
                LEFT OUTER JOIN [ST_RDRecord] [RDRecord] on [RDRecord].id = [RDRecordDetailDTO].idRDRecordDTO
                LEFT OUTER JOIN [AA_Unit] [Unit] on [Unit].id = [RDRecordDetailDTO].idunit
                LEFT OUTER JOIN [AA_Department] [RDRecord.Department] on [RDRecord.Department].id = [RDRecord].iddepartment
                LEFT OUTER JOIN [AA_Person] [RDRecord.Clerk] on [RDRecord.Clerk].id = [RDRecord].idclerk
                LEFT OUTER JOIN  [AA_MarketingOrgan] [RDRecord.MarketingOrgan] on [RDRecord.MarketingOrgan].id =[RDRecord].idmarketingOrgan
                LEFT OUTER JOIN [AA_Inventory] [Inventory] on [Inventory].id = [RDRecordDetailDTO].idinventory
                LEFT OUTER JOIN [AA_Warehouse] [Warehouse] on [Warehouse].id = [RDRecordDetailDTO].idwarehouse";

            // This path starts from the detail table itself and has no [Trace] alias, so any
            // condition that names [Trace] must be rewritten before it is used here.
            string fromOql2 = @"[ST_RDRecord_b] [RDRecordDetailDTO]
                LEFT OUTER JOIN [ST_RDRecord] [RDRecord] on [RDRecord].id = [RDRecordDetailDTO].idRDRecordDTO
                LEFT OUTER JOIN [AA_Unit] [Unit] on [Unit].id = [RDRecordDetailDTO].idunit
                LEFT OUTER JOIN [AA_Department] [RDRecord.Department] on [RDRecord.Department].id = [RDRecord].iddepartment
                LEFT OUTER JOIN [AA_Person] [RDRecord.Clerk] on [RDRecord.Clerk].id = [RDRecord].idclerk
                LEFT OUTER JOIN  [AA_MarketingOrgan] [RDRecord.MarketingOrgan] on [RDRecord.MarketingOrgan].id =[RDRecord].idmarketingOrgan
                LEFT OUTER JOIN [AA_Inventory] [Inventory] on [Inventory].id = [RDRecordDetailDTO].idinventory
                LEFT OUTER JOIN [AA_Warehouse] [Warehouse] on [Warehouse].id = [RDRecordDetailDTO].idwarehouse";




            string oql = "select distinct " + selectFields + " from " + fromOql;
            // The second statement begins with "union", so appending it to the first gives one
            // query, and the union also drops rows that both paths return.
            string oql2 = "union select distinct " + selectFields + " from " + fromOql2;
            // When there is no filter, only the trace branch runs and the direct branch is never
            // appended.
            if (whereOql != string.Empty)
            {
                oql = oql + " where " + whereOql;

                // Swaps the trace table's source detail column for the detail row's own
                // SaleOrderDetailId, so the sale order filter still works without the trace join.
                // Only this exact text is replaced, so any other [Trace] reference in the filter
                // would stay in the second branch.
                oql2 = oql2 + " where " + whereOql.Replace("[Trace].SourceVoucherDetailId", "[RDRecordDetailDTO].SaleOrderDetailId");
                oql = oql + oql2;
            }

            // The finished query text is run as it stands through the session, and the rows come
            // back as one DataTable.
            DBSession helper = DBSessionFactory.getDBSession();
            return helper.findDataTable(oql);
        }
    }
}
