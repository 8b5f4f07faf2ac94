// Stand-in for the platform's store kinds (Ufida.T.AA.DR.StoreType): the ids of the enum items a store's StoreType takes.
namespace Ufida.T.AA.DR
{
    public static class StoreType
    {
        public const string Store = "Store";
        public const string SpecialCounter = "SpecialCounter";
        public const string Shop = "Shop";
    }
}
