// Stand-in for the platform's function-authority service (Ufida.T.EAP.Privilege.Interface.IHoldFunctionAuthService).
namespace Ufida.T.EAP.Privilege.Interface
{
    public interface IHoldFunctionAuthService
    {
        void ClearAuthCache(string userId);
    }
}
