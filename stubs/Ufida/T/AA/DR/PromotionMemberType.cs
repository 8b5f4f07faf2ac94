// Stand-in for the platform's ways a member level's discount and points are set (Ufida.T.AA.DR.PromotionMemberType): enum item ids.
namespace Ufida.T.AA.DR
{
    public static class PromotionMemberType
    {
        public const string InventoryAndBrand = "InventoryAndBrand";
        public const string InventoryAndClass = "InventoryAndClass";
    }
}
