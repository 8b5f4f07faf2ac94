// Stand-in for the cloud platform's callback page base (Ufida.T.EAP.GZQ.LANVAVIA.CSPHandlerPageBase): no cloud service calls back to
// this machine, so a request to it has nothing to handle.
namespace Ufida.T.EAP.GZQ.LANVAVIA
{
    public class CSPHandlerPageBase : CSPPageBase
    {
    }
}
