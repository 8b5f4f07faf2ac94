/*
 * Builds and runs one aggregate query over traced delegate-dispatch detail lines that belong to
 * the selected sale orders. It returns one row per inventory, base unit and free-item combination,
 * with summed base quantity and amount. Query assembles the SELECT, FROM, WHERE and GROUP BY text
 * in that fixed order. The WHERE pieces are the voucher type, the inherited sale-order filter and
 * the inherited unaudited-voucher condition. The override of GetUnAuditWhereString puts " and " in
 * front of the condition for callers that append its result straight after an existing one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.SA.DTO;
using Ufida.T.EAP.Domains.Helper;
using Ufida.T.BAP.Helper;
using Ufida.T.SM.VoucherSetting.DTO;

namespace Ufida.T.SA.Report.Service
{
    public class ConsignIssuanceInforQuery : AbstractSaleOrderTraceQuery
    {
        public override System.Data.DataTable Query(Dictionary<string, object> queryParameters)
        {
            var queryStr = @"SELECT
Inventory.Code as InventoryCode,
Inventory.Name as InventoryName,
Inventory.Specification as InventorySpecification,
BaseUnit.Name as UnitName,
RDRecordDetailDTO.freeItem0 as FreeItem0,
RDRecordDetailDTO.freeItem1 as FreeItem1,
RDRecordDetailDTO.freeItem2 as FreeItem2,
RDRecordDetailDTO.freeItem3 as FreeItem3,
RDRecordDetailDTO.freeItem4 as FreeItem4,
RDRecordDetailDTO.freeItem5 as FreeItem5,
RDRecordDetailDTO.freeItem6 as FreeItem6,
RDRecordDetailDTO.freeItem7 as FreeItem7,
RDRecordDetailDTO.freeItem8 as FreeItem8,
RDRecordDetailDTO.freeItem9 as FreeItem9,
Inventory.priuserdefnvc1 as InventoryPriuserdefnvc1,
Inventory.priuserdefdecm1 as InventoryPriuserdefdecm1,
Inventory.priuserdefnvc2 as InventoryPriuserdefnvc2,
Inventory.priuserdefdecm2 as InventoryPriuserdefdecm2,
Inventory.priuserdefnvc3 as InventoryPriuserdefnvc3,
Inventory.priuserdefdecm3 as InventoryPriuserdefdecm3,
Inventory.priuserdefnvc4 as InventoryPriuserdefnvc4,
Inventory.priuserdefdecm4 as InventoryPriuserdefdecm4,
Inventory.priuserdefnvc5 as InventoryPriuserdefnvc5,
Inventory.priuserdefdecm5 as InventoryPriuserdefdecm5,
sum(isnull(RDRecordDetailDTO.baseQuantity,0)) AS DispatchQuantity,
sum(isnull(RDRecordDetailDTO.Amount,0)) as DispatchAmount";

            // Rows start from the trace table and every other table is left-joined, so a trace row
            // with a missing detail, inventory or unit still appears with nulls. A trace row whose
            // header is missing is dropped by the voucher-type condition below.
            queryStr = queryStr + @"
                        from [ST_RDRecord_Trace] [Trace]
                        LEFT OUTER JOIN [ST_RDRecord_b] [RDRecordDetailDTO] on [RDRecordDetailDTO].id=[Trace].idRDRecordDetailDTO
                        LEFT OUTER JOIN [ST_RDRecord] [RDRecord] on [RDRecord].id = [RDRecordDetailDTO].idRDRecordDTO
                        LEFT OUTER JOIN [AA_Inventory] [Inventory] on [Inventory].id = [RDRecordDetailDTO].idInventory 
                        LEFT OUTER JOIN [AA_Unit] [BaseUnit] on [RDRecordDetailDTO].idBaseUnit = [BaseUnit].id
                        ";

            List<string> whereOqlList = new List<string>();

            // Keeps only delegate dispatch vouchers; the sale-out query filters these same tables
            // by a different voucher type.
            whereOqlList.Add("RDRecord.idVoucherType='" + VoucherType.DelegateDispatchVoucher.ID.ToString() + "'");

            whereOqlList.Add(GetSaleOrderInWhereString(queryParameters));


            // Uses the base version, not the override below, so no leading " and " is added;
            // joined with " AND ", that prefix would leave a doubled conjunction in the WHERE
            // text.
            string unAuditWhereString = base.GetUnAuditWhereString(VoucherType.DelegateDispatchVoucher, "RDRecord", queryParameters);
            if (!string.IsNullOrEmpty(unAuditWhereString))
            {
                whereOqlList.Add(unAuditWhereString);
            }


            // Always true here, since two conditions are added above; the check only matters if
            // those adds change.
            if (whereOqlList.Count > 0)
            {
                // isnull inside sum makes a null quantity or amount count as 0, so a group of
                // nulls sums to 0 rather than null.
                queryStr += " WHERE " + string.Join(" AND ", whereOqlList.ToArray());
            }

            // Grouping also on Inventory.id and idBaseUnit, which are not selected, keeps
            // inventories or units that share a code or name in separate rows.
            queryStr += @" GROUP BY Inventory.id,Inventory.Code,Inventory.Name,Inventory.Specification,RDRecordDetailDTO.idBaseUnit,BaseUnit.Name,
RDRecordDetailDTO.freeItem0,RDRecordDetailDTO.freeItem1,RDRecordDetailDTO.freeItem2,RDRecordDetailDTO.freeItem3,RDRecordDetailDTO.freeItem4,
RDRecordDetailDTO.freeItem5,RDRecordDetailDTO.freeItem6,RDRecordDetailDTO.freeItem7,RDRecordDetailDTO.freeItem8,RDRecordDetailDTO.freeItem9,
Inventory.priuserdefnvc1,Inventory.priuserdefdecm1,Inventory.priuserdefnvc2,Inventory.priuserdefdecm2,Inventory.priuserdefnvc3,
Inventory.priuserdefdecm3,Inventory.priuserdefnvc4,Inventory.priuserdefdecm4,Inventory.Priuserdefdecm4,Inventory.priuserdefnvc5,
Inventory.priuserdefdecm5
";

            DBSession bs = DBSessionFactory.getDBSession();
            return bs.findDataTable(queryStr);

        }


        /// <summary>
        /// A non-empty base condition such as "X" comes back as " and X"; an empty one is returned
        /// unchanged, so nothing is appended.
        /// </summary>
        protected override string GetUnAuditWhereString(VoucherTypeDTO voucherType, string voucherHeader, Dictionary<string, object> queryParameters)
        {
            var oql = base.GetUnAuditWhereString(voucherType, voucherHeader, queryParameters);
            if (oql != string.Empty)
            {
                return " and " + oql;
            }
            return oql;
        }
    }
}
