// Stand-in for the cloud platform's page base of the organisation registration return pages (Ufida.T.EAP.GZQ.LANVAVIA.RegistOrgRetPageBase).
namespace Ufida.T.EAP.GZQ.LANVAVIA
{
    public class RegistOrgRetPageBase : CSPPageBase
    {
    }
}
