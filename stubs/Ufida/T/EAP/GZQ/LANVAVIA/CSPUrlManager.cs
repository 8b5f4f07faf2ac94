// Stand-in for the cloud platform's client-script maker (Ufida.T.EAP.GZQ.LANVAVIA.CSPUrlManager): no cloud account is bound here,
// so there is no platform script nor extension script to add.
namespace Ufida.T.EAP.GZQ.LANVAVIA
{
    public class CSPUrlManager
    {
        public CSPUrlManager(string rootUrl)
        {
            RootUrl = rootUrl;
        }

        public string RootUrl { get; private set; }

        public string[] GetClientScript(string from)
        {
            return new[] { "", "" };
        }

        /// <summary>The cloud platform's organisation-registration page: none can be reached from here.</summary>
        public string GetRegOrgPageRedirectUrl()
        {
            return "";
        }
    }
}
