/*
 * Sums the quantity and amount of MaterialDispatch receipt-record lines tied to the queried sale
 * order lines. It produces one row per item, free-item values, custom fields and base unit. Each
 * line is joined to its header, item and base unit. The lines are filtered by voucher type, by the
 * inherited sale-order condition (retargeted to the line's saleorderdetailid) and by the inherited
 * voucher-state condition when non-empty. The text is then grouped and run through a DBSession.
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
    /// 货源跟踪表配需求中货源信息指定存货的物料调拨单查询
    /// </summary>
    public class SupplyInforQuery : AbstractSaleOrderTraceQuery
    {
        /// <summary>
        /// Material dispatches are summed per item, free items and custom fields. The unit shown is
        /// the line's base unit, the unit in which the quantity is summed.
        /// </summary>
        public override DataTable Query(Dictionary<string, object> queryParameters)
        {
            // Every non-aggregated entry here must appear in the GROUP BY below. Because isnull is
            // applied inside sum, null lines count as 0: quantities 5, null and 3 give 8, and a
            // group of only nulls gives 0 rather than null.
            string[] fields ={
                    "Inventory.id as IdInventory",
                    "Inventory.Code as InventoryCode",
                    "Inventory.Name as InventoryName",
                    "Inventory.Specification as InventorySpecification",
                    "BaseUnit.Name as UnitName",
                    "RDRecordDetailDTO.freeItem0 as FreeItem0",
                    "RDRecordDetailDTO.freeItem1 as FreeItem1",
                    "RDRecordDetailDTO.freeItem2 as FreeItem2",
                    "RDRecordDetailDTO.freeItem3 as FreeItem3",
                    "RDRecordDetailDTO.freeItem4 as FreeItem4",
                    "RDRecordDetailDTO.freeItem5 as FreeItem5",
                    "RDRecordDetailDTO.freeItem6 as FreeItem6",
                    "RDRecordDetailDTO.freeItem7 as FreeItem7",
                    "RDRecordDetailDTO.freeItem8 as FreeItem8",
                    "RDRecordDetailDTO.freeItem9 as FreeItem9",
                    "Inventory.priuserdefnvc1 as InventoryPriuserdefnvc1",
                    "Inventory.priuserdefdecm1 as InventoryPriuserdefdecm1",
                    "Inventory.priuserdefnvc2 as InventoryPriuserdefnvc2",
                    "Inventory.priuserdefdecm2 as InventoryPriuserdefdecm2",
                    "Inventory.priuserdefnvc3 as InventoryPriuserdefnvc3",
                    "Inventory.priuserdefdecm3 as InventoryPriuserdefdecm3",
                    "Inventory.priuserdefnvc4 as InventoryPriuserdefnvc4",
                    "Inventory.priuserdefdecm4 as InventoryPriuserdefdecm4",
                    "Inventory.priuserdefnvc5 as InventoryPriuserdefnvc5",
                    "Inventory.priuserdefdecm5 as InventoryPriuserdefdecm5",
                    "sum(isnull(RDRecordDetailDTO.baseQuantity,0)) AS MaterialDispatchQuantity",
                    "sum(isnull(RDRecordDetailDTO.Amount,0)) as CostDispatchAmount"};
            string selectField = string.Join(",", fields);
            // All joins are left outer. A line without a header has a null RDRecord.idVoucherType,
            // so it fails the type filter and is dropped.
            string queryString = @"SELECT " + selectField + @"
                from [ST_RDRecord_b] [RDRecordDetailDTO] 
                LEFT OUTER JOIN [ST_RDRecord] [RDRecord] on RDRecord.id = RDRecordDetailDTO.idRDRecordDTO
                LEFT OUTER JOIN [AA_Inventory] [Inventory] on Inventory.id = RDRecordDetailDTO.idInventory 
                LEFT OUTER JOIN [AA_Unit] [BaseUnit] on RDRecordDetailDTO.idBaseUnit = [BaseUnit].id
                ";

            List<string> whereList = new List<string>();
            // The type filter keeps only lines whose header has the ID of
            // VoucherType.MaterialDispatch.
            whereList.Add("RDRecord.idVoucherType='" + VoucherType.MaterialDispatch.ID + "'");
            // The inherited condition names [Trace].SourceVoucherDetailId, and this query has no
            // Trace alias, so it is rewritten to the line's saleorderdetailid. Replace is
            // case-sensitive and touches only that exact spelling.
            string whereSql = GetSaleOrderInWhereString(queryParameters).Replace("[Trace].SourceVoucherDetailId", "RDRecordDetailDTO.saleorderdetailid");
            whereList.Add(whereSql);
            // The voucher-state condition is built for the "RDRecord" header alias. It is skipped
            // when empty, so the AND join below never gets a blank part.
            string unAuditWhere = base.GetUnAuditWhereString(VoucherType.MaterialDispatch, "RDRecord", queryParameters);
            if (!string.IsNullOrEmpty(unAuditWhere))
            {
                whereList.Add(unAuditWhere);
            }
            // The type filter is always in the list, so this branch always runs and the query
            // always has a WHERE.
            if (whereList.Count > 0)
            {
                queryString = queryString + " WHERE " + string.Join(" AND ", whereList.ToArray());
            }
            // Lines are grouped by idBaseUnit as well as by BaseUnit.Name, so two base units that
            // share a name still give separate rows. The WHERE is applied before this clause,
            // which makes the conditions filter lines before summing.
            queryString = queryString + @" GROUP BY Inventory.id,Inventory.Code,Inventory.Name,Inventory.Specification,RDRecordDetailDTO.idBaseUnit,
RDRecordDetailDTO.freeItem0,RDRecordDetailDTO.freeItem1,RDRecordDetailDTO.freeItem2,RDRecordDetailDTO.freeItem3,RDRecordDetailDTO.freeItem4,RDRecordDetailDTO.freeItem5,RDRecordDetailDTO.freeItem6,RDRecordDetailDTO.freeItem7,RDRecordDetailDTO.freeItem8,RDRecordDetailDTO.freeItem9,
Inventory.priuserdefnvc1,Inventory.priuserdefdecm1,Inventory.priuserdefnvc2,Inventory.priuserdefdecm2,Inventory.priuserdefnvc3,Inventory.priuserdefdecm3,Inventory.priuserdefnvc4,Inventory.priuserdefdecm4,Inventory.Priuserdefdecm4,Inventory.priuserdefnvc5,Inventory.priuserdefdecm5,BaseUnit.Name
";
            // The finished text is run without bound parameters, and the DataTable is returned as
            // the database produced it.
            DBSession dbSession = DBSessionFactory.getDBSession();
            return dbSession.findDataTable(queryString);
        }
    }
}
