// Stand-in for the platform's function-authority service (Ufida.T.EAP.Privilege.Interface.IHoldFunctionAuthService).
namespace Ufida.T.EAP.Privilege.Interface
{
    public interface IHoldFunctionAuthService
    {
        void ClearAuthCache(string userId);

        /// <summary>Whether the user holds the right to the operation of the menu.</summary>
        bool IsHasAuth(object userId, string menuCode, string operation);

        /// <summary>Whether the user holds the right to the function (operation) of the menu.</summary>
        bool IsHasHoldFunctionAuth(object userId, string menuCode, string functionName);
    }
}
