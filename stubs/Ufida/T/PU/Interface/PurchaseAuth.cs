// Stand-in implementation of the purchasing module's row-rights service (IPurchaseAuth): no row rights are kept, so no user is
// restricted.
namespace Ufida.T.PU.Interface
{
    public class PurchaseAuth : IPurchaseAuth
    {
        public string GetRowAuth(string dtoName)
        {
            return "";
        }
    }
}
