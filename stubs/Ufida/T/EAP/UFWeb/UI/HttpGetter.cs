// Stand-in for the platform's request reader (Ufida.T.EAP.UFWeb.UI.HttpGetter): a value of the current request's query or form.
using System;
using System.Web;

namespace Ufida.T.EAP.UFWeb.UI
{
    public static class HttpGetter
    {
        public enum HttpMethod
        {
            Get,
            Post
        }

        /// <summary>The query value (empty string when absent).</summary>
        public static string GetString(string name)
        {
            return GetString(name, HttpMethod.Get);
        }

        public static string GetString(string name, HttpMethod method)
        {
            HttpRequest request = HttpContext.Current.Request;
            return (method == HttpMethod.Post ? request.Form[name] : request.QueryString[name]) ?? "";
        }

        /// <summary>The query value as a number (0 when absent or not a number).</summary>
        public static int GetInt(string name)
        {
            int value;
            return int.TryParse(GetString(name), out value) ? value : 0;
        }

        /// <summary>The query value as a number (defaultValue when absent or not a number).</summary>
        public static int GetInt(string name, int defaultValue)
        {
            int value;
            return int.TryParse(GetString(name), out value) ? value : defaultValue;
        }

        /// <summary>The value of the query (Get) or form (Post) as a number (0 when absent or not a number).</summary>
        public static int GetInt(string name, HttpMethod method)
        {
            int value;
            return int.TryParse(GetString(name, method), out value) ? value : 0;
        }
    }
}
