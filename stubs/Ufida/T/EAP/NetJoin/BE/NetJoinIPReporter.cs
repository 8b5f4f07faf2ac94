// Stand-in for the cloud link's online-address reporter (the platform's implementation of INetJoinIPReporter): no cloud
// proxy is bound to this machine, so there is nobody to report to.
using Ufida.T.EAP.NetJoin.Interface;

namespace Ufida.T.EAP.NetJoin.BE
{
    public class NetJoinIPReporter : INetJoinIPReporter
    {
        public void StartWorking()
        {
        }

        public void EndWorking()
        {
        }
    }
}
