// Stand-in for the platform's rights cache (Ufida.T.EAP.Privilege.Interface.IPrivilegeCacheService).
namespace Ufida.T.EAP.Privilege.Interface
{
    public interface IPrivilegeCacheService
    {
        void ClearPrivilegeCache();
    }
}
