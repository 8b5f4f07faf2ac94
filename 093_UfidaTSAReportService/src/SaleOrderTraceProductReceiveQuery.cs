/*
 * Lists receipt-record detail lines of the ProductReceive voucher type that belong to the queried
 * sale order lines. These lines are found in two ways: through the trace table ST_RDRecord_Trace,
 * and through the line's own SaleOrderDetailId. Query gathers the sale-order condition, the
 * voucher type filter and, when non-empty, the inherited voucher-state condition, and joins them
 * with AND. It hands them, with the column list, to FindDetailTable. FindDetailTable runs the same
 * column list over two join chains and combines them with union, so a line reached both ways
 * appears once. The result comes from a DBSession.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.Dal;
using System.Data;
using Ufida.T.SM.VoucherSetting.DTO;
using Ufida.T.SA.DTO;

namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// 产品入库单报表查询
    /// </summary>
    public class SaleOrderTraceProductReceiveQuery : AbstractSaleOrderTraceQuery
    {
        public override DataTable Query(Dictionary<string, object> queryParameters)
        {
            #region 明细表字段
            // The column names and order match SaleOrderTraceManufactureOrderQuery, so rows of
            // both reports line up. Here ManHour and CostAmount come from the receipt line, with
            // isnull turning a null into 0. MenuCode and VoucherType are constant columns in
            // T-SQL's alias = expression form.
            string[] detailFields ={
                                 "Inventory.ID as IdInventory",
                                 "RDRecordDetailDTO.ID as VoucherDetailID",
                                 "RDRecord.ID as VoucherID",
                                  "MenuCode='ST1002'",
                                 "VoucherType='" + VoucherType.ProductReceive.Name + "'",
                                 "CAST(RDRecord.VoucherDate as nvarchar(10)) as VoucherDate",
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
                                 "RDRecordDetailDTO.Batch as Batch",
                                 "Unit.Name as UnitName",
                                 "isnull(RDRecordDetailDTO.BaseQuantity,0) as Quantity",
                                 "isnull(RDRecordDetailDTO.ManHour,0) as ManHour",
                                 "isnull(RDRecordDetailDTO.Amount,0) as CostAmount"
            };
            #endregion


            List<string> sqlWhereList = new List<string>();

            // The shared condition refers to [Trace].SourceVoucherDetailId. The trace half keeps
            // it; the union half below rewrites it to the line's own link.
            string traceSaleOrderWhere = GetSaleOrderInWhereString(queryParameters);
            sqlWhereList.Add(traceSaleOrderWhere);


            // The voucher type filter compares the header's idVoucherType with the ID of
            // VoucherType.ProductReceive. The same condition list feeds both halves of the union,
            // so both are limited to this type.
            string typeWhere = "RDRecord.idVoucherType='" + VoucherType.ProductReceive.ID + "'";
            sqlWhereList.Add(typeWhere);

            // The inherited condition is built against the "RDRecord" alias, which both join
            // chains define. It is added only when non-empty, to avoid a dangling AND.
            string rdRecordUnAuditWhere = base.GetUnAuditWhereString(VoucherType.ProductReceive, "RDRecord", queryParameters);
            if (!string.IsNullOrEmpty(rdRecordUnAuditWhere))
            {
                sqlWhereList.Add(rdRecordUnAuditWhere);
            }

            // The list always holds at least the sale-order and type conditions. A single
            // AND-joined string goes to FindDetailTable.
            string whereString = string.Join(" AND ", sqlWhereList.ToArray());


            DataTable productReceiveDetailTable = FindDetailTable(string.Join(",", detailFields), whereString);

            return productReceiveDetailTable;
        }

        /// <summary>
        /// FindDetailTable takes a ready-made select list and a condition, and returns the union of
        /// the trace-based and line-based results.
        /// </summary>
        public DataTable FindDetailTable(string selectFields, string whereOql)
        {
            // This half starts from trace rows and reaches the receipt line through
            // idRDRecordDetailDTO. Only this chain defines [Trace], so conditions written against
            // [Trace] apply here as they stand.
            string leftFromString = @"[ST_RDRecord_Trace] [Trace]
                             LEFT OUTER JOIN [ST_RDRecord_b] [RDRecordDetailDTO] on [RDRecordDetailDTO].id=[Trace].idRDRecordDetailDTO
                             LEFT OUTER JOIN [ST_RDRecord] [RDRecord] on [RDRecordDetailDTO].idRDRecordDTO=[RDRecord].id
                             LEFT OUTER JOIN [AA_Unit] [Unit] on [RDRecordDetailDTO].idunit=[Unit].id
                             LEFT OUTER JOIN [AA_Department] [Department] on [RDRecord].iddepartment=[Department].id
                             LEFT OUTER JOIN [AA_Person] [Clerk] on [RDRecord].idclerk=[Clerk].id
                             LEFT OUTER JOIN  [AA_MarketingOrgan] [RDRecord.MarketingOrgan] on [RDRecord.MarketingOrgan].id =[RDRecord].idmarketingOrgan
                             LEFT OUTER JOIN [AA_Inventory] [Inventory] on [RDRecordDetailDTO].idinventory=[Inventory].id
                             LEFT OUTER JOIN [AA_Warehouse] [Warehouse] on [RDRecordDetailDTO].idwarehouse=[Warehouse].id";

            // This half starts from the receipt lines themselves. It uses the same aliases as the
            // first chain, so the same select list and conditions fit.
            string rightFromString = @"[ST_RDRecord_B] [RDRecordDetailDTO]
                             LEFT OUTER JOIN [ST_RDRecord] [RDRecord] on [RDRecordDetailDTO].idRDRecordDTO=[RDRecord].id
                             LEFT OUTER JOIN [AA_Unit] [Unit] on [RDRecordDetailDTO].idunit=[Unit].id
                             LEFT OUTER JOIN [AA_Department] [Department] on [RDRecord].iddepartment=[Department].id
                             LEFT OUTER JOIN [AA_Person] [Clerk] on [RDRecord].idclerk=[Clerk].id
                              LEFT OUTER JOIN  [AA_MarketingOrgan] [RDRecord.MarketingOrgan] on [RDRecord.MarketingOrgan].id =[RDRecord].idmarketingOrgan
                             LEFT OUTER JOIN [AA_Inventory] [Inventory] on [RDRecordDetailDTO].idinventory=[Inventory].id
                             LEFT OUTER JOIN [AA_Warehouse] [Warehouse] on [RDRecordDetailDTO].idwarehouse=[Warehouse].id";


            // Distinct collapses rows within each half that match in every selected column.
            string queryString = "select distinct " + selectFields + " from " + leftFromString;
            // Union, unlike union all, also drops duplicate rows across the halves. A line that is
            // reached both through a trace row and through its own link is returned once.
            string queryRightString = " union select distinct " + selectFields + " from " + rightFromString;
            if (whereOql != string.Empty)
            {
                queryString += " where " + whereOql;
                // Only the right half's copy is rewritten. A condition on
                // [Trace].SourceVoucherDetailId becomes the same condition on
                // [RDRecordDetailDTO].SaleOrderDetailId, and the type and state conditions stay
                // unchanged.
                queryRightString += " where " + whereOql.Replace("[Trace].SourceVoucherDetailId", "[RDRecordDetailDTO].SaleOrderDetailId");
                // The union is appended only inside this branch, so an empty condition would run
                // the trace half alone. Query always passes the type filter, so that case does not
                // arise from Query.
                queryString += queryRightString;
            }
            DBSession dbSession = DBSessionFactory.getDBSession();

            return dbSession.findDataTable(queryString);
        }

    }

}
