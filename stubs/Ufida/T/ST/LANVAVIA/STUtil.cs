// Stand-in for the stock module's web helper (Ufida.T.ST.LANVAVIA.STUtil): the condition on the inventories a stock voucher may
// pick; the stand-in keeps none (every inventory).
namespace Ufida.T.ST.LANVAVIA
{
    public static class STUtil
    {
        public static string GetInventorySQL()
        {
            return "";
        }
    }
}
