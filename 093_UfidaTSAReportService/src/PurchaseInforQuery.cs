/*
 * For each inventory item, sums the base quantity and OrigTaxAmount of the purchase order lines
 * linked to the chosen sale order lines, alongside the item's code, name, specification and unit
 * name. The sale-order and unaudited conditions come from the base class, and the SQL text runs
 * through a DBSession.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Dal;
using System.Data;
using Ufida.T.SA.DTO;

namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// 销售订单跟踪-采购线: purchase-order quantities and amounts of the chosen order lines, per item.
    /// </summary>
    public class PurchaseInforQuery : AbstractSaleOrderTraceQuery
    {
        public override DataTable Query(Dictionary<string, object> queryParameters)
        {
            // Because isnull sits inside sum, lines with no quantity or amount add zero. The outer
            // joins keep lines whose header, item or unit row is missing, and those lines group
            // under null item columns.
            string queryString = @"SELECT Inventory.id as IdInventory,Inventory.Code as InventoryCode,Inventory.Name as InventoryName,
                Inventory.Specification as InventorySpecification,BaseUnit.Name as UnitName,
                sum(isnull(PurchaseOrderDetailDTO.baseQuantity,0)) AS PurchaseOrderQuantity,
                sum(isnull(PurchaseOrderDetailDTO.OrigTaxAmount,0)) as PurchaseOrderAmount
                from [PU_PurchaseOrder_b] [PurchaseOrderDetailDTO]
                LEFT OUTER JOIN [PU_PurchaseOrder] [PurchaseOrder] on PurchaseOrder.id = PurchaseOrderDetailDTO.idPurchaseOrderDTO
                LEFT OUTER JOIN [AA_Inventory] [Inventory] on Inventory.id = PurchaseOrderDetailDTO.idInventory
                LEFT OUTER JOIN [AA_Unit] [BaseUnit] on [Inventory].idUnit = [BaseUnit].id ";

            List<string> whereList = new List<string>();
            // This query has no trace table: the order line is read from the purchase line itself.
            whereList.Add(GetSaleOrderInWhereStringForPu(queryParameters, "").Replace("[Trace].SourceVoucherDetailId", "PurchaseOrderDetailDTO.SaleOrderDetailId"));
            string unAuditWhere = base.GetUnAuditWhereString(VoucherType.PurchaseOrder, "PurchaseOrder", queryParameters);
            if (!string.IsNullOrEmpty(unAuditWhere))
                whereList.Add(unAuditWhere);
            // Conditions are joined with AND, and the GROUP BY lists every non-aggregated column
            // of the select.
            queryString = queryString + " WHERE " + string.Join(" AND ", whereList.ToArray())
                + " GROUP BY Inventory.id,Inventory.Code,Inventory.Name,Inventory.Specification,BaseUnit.Name";
            DBSession dbSession = DBSessionFactory.getDBSession();
            return dbSession.findDataTable(queryString);
        }
    }
}
