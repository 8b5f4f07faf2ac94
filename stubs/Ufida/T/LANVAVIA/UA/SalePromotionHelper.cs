// Stand-in for the sales promotion helper (Ufida.T.LANVAVIA.UA.SalePromotionHelper): the stand-in keeps no dynamic fields of
// inventories for the sales voucher, so there are none to set.
using Ufida.T.AA.DTO;

namespace Ufida.T.LANVAVIA.UA
{
    public static class SalePromotionHelper
    {
        public static void SetInventoryDynamicValues(InventoryDTO inventory)
        {
        }
    }
}
