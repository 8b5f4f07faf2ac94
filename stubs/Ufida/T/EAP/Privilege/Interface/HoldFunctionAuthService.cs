// Stand-in for the platform's function-authority service: it keeps no cache of authorities here, so clearing one has nothing to clear.
namespace Ufida.T.EAP.Privilege.Interface
{
    public class HoldFunctionAuthService : IHoldFunctionAuthService
    {
        public void ClearAuthCache(string userId)
        {
        }
    }
}
