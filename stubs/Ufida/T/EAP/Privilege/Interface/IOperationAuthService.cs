// Stand-in for the platform's operation-rights service (Ufida.T.EAP.Privilege.Interface.IOperationAuthService).
namespace Ufida.T.EAP.Privilege.Interface
{
    public interface IOperationAuthService
    {
        /// <summary>Whether the user holds the right to the operation of the menu.</summary>
        bool IsHasAuth(string userId, string menuCode, string operation);
    }
}
