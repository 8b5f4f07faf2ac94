// Stand-in for the platform's rights cache (implements IPrivilegeCacheService): the rights stand-ins read their tables each time,
// so there is no cache to clear.
namespace Ufida.T.EAP.Privilege.Interface
{
    public class PrivilegeCacheService : IPrivilegeCacheService
    {
        public void ClearPrivilegeCache()
        {
        }
    }
}
