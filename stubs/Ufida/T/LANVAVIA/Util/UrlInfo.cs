// Stand-in for the platform's parsed url under its older name (Ufida.T.LANVAVIA.Util.UrlInfo): the path and its query string.
namespace Ufida.T.LANVAVIA.Util
{
    public class UrlInfo : Ufida.T.BAP.Web.Util.UrlInfo
    {
        /// <summary>The site's root path ("/" or "/app/").</summary>
        public static string GetRelationPath()
        {
            string root = System.Web.HttpRuntime.AppDomainAppVirtualPath ?? "/";
            return root.EndsWith("/") ? root : root + "/";
        }
        public UrlInfo(string url) : base(url)
        {
        }
    }
}
