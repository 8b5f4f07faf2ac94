// Stand-in for the cloud platform's page base of enabling the organisation in the cloud work circle (Ufida.T.EAP.GZQ.LANVAVIA.StartOrgPageBase).
namespace Ufida.T.EAP.GZQ.LANVAVIA
{
    public class StartOrgPageBase : CSPPageBase
    {
        /// <summary>The cloud address that enables the organisation: none, the account being bound to no cloud organisation.</summary>
        public string GetRedirectUrl()
        {
            return "";
        }
    }
}
