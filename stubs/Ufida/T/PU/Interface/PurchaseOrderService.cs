// Stand-in implementation of the purchasing module's order service (IPurchaseOrder) over pu_purchaseorder and its lines
// (pu_purchaseorder_b); the OQL runs through the data stand-in's OqlQuery, the line's inventory as Inventory.
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;

namespace Ufida.T.PU.Interface
{
    public class PurchaseOrderService : IPurchaseOrder
    {
        public UFTable FindDetailTableForPurchaseOrderTrack(string selectFields, string whereOql, string orderBy, bool executedNotClosed)
        {
            return new UFTable(OqlQuery.Find("pu_purchaseorder PurchaseOrder join pu_purchaseorder_b PurchaseOrderDetailDTO on PurchaseOrderDetailDTO.idpurchaseorderdto = PurchaseOrder.id"
                + " left join aa_inventory Inventory on Inventory.id = PurchaseOrderDetailDTO.idinventory", selectFields, "(" + whereOql + ")" + (executedNotClosed
                ? " and PurchaseOrderDetailDTO.executedquantity >= PurchaseOrderDetailDTO.quantity and coalesce(PurchaseOrder.voucherstate, '') <> '" + Ufida.T.SA.DTO.VoucherType.IdOf("VoucherState.Closed") + "'" : ""), orderBy));
        }
    }
}
