// Stand-in for the platform's long-request helper (Ufida.T.BAP.Web.Core.PowerRequest): a page opened with ?PowerRequestKey=k reads its
// parameters from the dictionary kept in Session[k] (a query too long for a URL); any other page reads its query string. A
// parameter not given is "".
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;

namespace Ufida.T.BAP.Web.Core
{
    public static class PowerRequest
    {
        public static string GetPowerRequestKey(Page page)
        {
            string key = page.Request.QueryString["PowerRequestKey"];
            return !string.IsNullOrEmpty(key) && page.Session[key] is IDictionary<string, string> ? key : null;
        }

        public static string QueryString(Page page, string name)
        {
            string key = GetPowerRequestKey(page);
            if (key == null)
                return page.Request.QueryString[name] ?? "";
            string value;
            return ((IDictionary<string, string>)page.Session[key]).TryGetValue(name, out value) ? value : "";
        }

        /// <summary>The kept parameters' names as the items of a script array ('a','b').</summary>
        public static string GetPowerRequestDicKeysString(Page page)
        {
            return string.Join(",", Dictionary(page).Keys.Select(k => "'" + HttpUtility.JavaScriptStringEncode(k) + "'"));
        }

        public static string GetPowerRequestDicValuesString(Page page)
        {
            return string.Join(",", Dictionary(page).Values.Select(v => "'" + HttpUtility.JavaScriptStringEncode(v) + "'"));
        }

        private static IDictionary<string, string> Dictionary(Page page)
        {
            string key = GetPowerRequestKey(page);
            return key == null ? new Dictionary<string, string>() : (IDictionary<string, string>)page.Session[key];
        }
    }
}
