// Stand-in for the cloud platform's service interface (Ufida.T.EAP.GZQ.Interface.ICSPService).
namespace Ufida.T.EAP.GZQ.Interface
{
    public interface ICSPService
    {
        bool CheckAccountHasOrg(string dsName);
        void StopRestoredOrgByDsName(string dsName);
        bool CheckJoinOrg(string userId);
        void QuitOrg(string userId);
        bool CheckAppConnection();
    }
}
