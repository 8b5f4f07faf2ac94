// Stand-in implementation of the operation-rights service: the same rights as the function-rights service (eap_functionauth).
namespace Ufida.T.EAP.Privilege.Interface
{
    public class OperationAuthService : IOperationAuthService
    {
        public bool IsHasAuth(string userId, string menuCode, string operation)
        {
            return new HoldFunctionAuthService().IsHasAuth(userId, menuCode, operation);
        }
    }
}
