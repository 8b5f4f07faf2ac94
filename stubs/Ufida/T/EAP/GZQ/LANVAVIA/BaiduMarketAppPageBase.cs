// Stand-in for the cloud platform's app-market page base (Ufida.T.EAP.GZQ.LANVAVIA.BaiduMarketAppPageBase).
namespace Ufida.T.EAP.GZQ.LANVAVIA
{
    public class BaiduMarketAppPageBase : CSPPageBase
    {
        /// <summary>Where the user goes on: with no cloud account bound, back to the workbench at rootUrl; the flag is left as it is.</summary>
        public string GetPageUrl(string rootUrl, ref bool isLogon)
        {
            return rootUrl;
        }
    }
}
