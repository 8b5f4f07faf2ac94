// Stand-in for the platform's Windows-service monitor (Ufida.T.SM.Interface.IServiceMonitor): starts a service of this machine through
// the service controller (under Mono, with no Windows service manager, the call fails and says so).
using System.ServiceProcess;

namespace Ufida.T.SM.Interface
{
    public class ServiceMonitor : IServiceMonitor
    {
        public void StartServic(string serviceName)
        {
            using (var controller = new ServiceController(serviceName))
                controller.Start();
        }
    }
}
