// Stand-in for the platform's parsed url (Ufida.T.BAP.Web.Util.UrlInfo): the path and its query string.
using System.Collections.Specialized;
using System.Web;

namespace Ufida.T.BAP.Web.Util
{
    public class UrlInfo
    {
        /// <summary>The site's root path ("/" or the application's virtual path with a closing "/").</summary>
        public static string GetRelationPath()
        {
            string root = System.Web.HttpRuntime.AppDomainAppVirtualPath ?? "/";
            return root.EndsWith("/") ? root : root + "/";
        }
        public UrlInfo(string url)
        {
            Url = url ?? string.Empty;
            int q = Url.IndexOf('?');
            Path = q < 0 ? Url : Url.Substring(0, q);
            QueryString = HttpUtility.ParseQueryString(q < 0 ? string.Empty : Url.Substring(q + 1));
        }

        public string Url { get; set; }
        public string Path { get; set; }
        public NameValueCollection QueryString { get; private set; }

        public override string ToString()
        {
            return QueryString.Count == 0 ? Path : Path + "?" + QueryString;
        }
    }
}
