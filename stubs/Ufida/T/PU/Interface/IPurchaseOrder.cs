// Stand-in for the purchasing module's order service (Ufida.T.PU.Interface.IPurchaseOrder).
using Ufida.T.EAP.Data;

namespace Ufida.T.PU.Interface
{
    public interface IPurchaseOrder
    {
        /// <summary>The order lines for order tracking: the fields named, the lines the where clause selects, in that order; only lines
        /// executed but not closed when executedNotClosed.</summary>
        UFTable FindDetailTableForPurchaseOrderTrack(string selectFields, string whereOql, string orderBy, bool executedNotClosed);
    }
}
