// Stand-in for the platform's remote-call parameters (Ufida.T.EAP.Aop.CallParas): the host and port a service is asked of.
namespace Ufida.T.EAP.Aop
{
    public class CallParas
    {
        public CallParas(string hostWithPort)
        {
            HostWithPort = hostWithPort;
        }

        public string HostWithPort { get; private set; }
    }
}
