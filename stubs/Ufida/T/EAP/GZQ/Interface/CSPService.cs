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
    }
}
