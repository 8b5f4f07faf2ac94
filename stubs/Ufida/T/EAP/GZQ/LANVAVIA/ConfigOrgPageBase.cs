// Stand-in for the cloud platform's collaborative-office settings page base (Ufida.T.EAP.GZQ.LANVAVIA.ConfigOrgPageBase).
namespace Ufida.T.EAP.GZQ.LANVAVIA
{
    public class ConfigOrgPageBase : CSPPageBase
    {
        /// <summary>The cloud organisation's settings address: none, the account being bound to no cloud organisation.</summary>
        public string GetRedirectUrl()
        {
            return "";
        }
    }
}
