// Stand-in for the cloud platform's service (Ufida.T.EAP.GZQ.Interface.ICSPService): no cloud service is reachable from here, so the
// app's connection to it is never valid.
namespace Ufida.T.EAP.GZQ.Interface
{
    public class CSPService : ICSPService
    {
        public bool CheckAppConnection()
        {
            return false;
        }

        /// <summary>No user is bound to a cloud organisation here.</summary>
        public bool CheckJoinOrg(string userId)
        {
            return false;
        }

        public void QuitOrg(string userId)
        {
            throw new System.InvalidOperationException("no cloud service can be reached");
        }

        /// <summary>No account set is bound to a cloud organisation here.</summary>
        public bool CheckAccountHasOrg(string dsName)
        {
            return false;
        }

        public void StopRestoredOrgByDsName(string dsName)
        {
        }
    }
}
