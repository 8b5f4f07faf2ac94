/*
 * HTTP client of the site under test. Send builds every request from SiteFixture.Root with the
 * shared cookie container, and Text, Bytes, SignIn, PostBack and Portal all go through it.
 * Redirects are not followed, so callers see a 302 and its Location header.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace Site.Tests
{
    /// <summary>A client of the site that keeps its cookies (the ASP.NET session) between requests.</summary>
    public class Browser
    {
        /// <summary>
        /// One container serves every request of this instance, so the session cookie set by one
        /// response goes out with the next request.
        /// </summary>
        public readonly CookieContainer Cookies = new CookieContainer();

        public HttpWebResponse Send(string path, string body = null, string method = null, string referer = null)
        {
            // Leading slashes are trimmed so the path is appended to Root.
            var request = (HttpWebRequest)WebRequest.Create(SiteFixture.Root + path.TrimStart('/'));
            request.CookieContainer = Cookies;
            request.AllowAutoRedirect = false;
            request.Referer = referer;
            // A body turns the request into a POST. Without a method name it is a form post; with
            // one it becomes an AjaxPro call, with a text/plain body and the method named in
            // X-AjaxPro-Method.
            if (body != null)
            {
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                if (method != null)
                {
                    request.ContentType = "text/plain; charset=utf-8";
                    request.Headers["X-AjaxPro-Method"] = method;
                }
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                using (Stream s = request.GetRequestStream())
                    s.Write(bytes, 0, bytes.Length);
            }
            try
            {
                return (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e) when (e.Response != null)
            {
                // Error statuses come back as responses so tests can read them. A WebException
                // without a response, such as a refused connection, still propagates.
                return (HttpWebResponse)e.Response;
            }
        }

        public string Text(string path, string body = null, string method = null, string referer = null)
        {
            using (HttpWebResponse response = Send(path, body, method, referer))
            using (var reader = new StreamReader(response.GetResponseStream()))
                return reader.ReadToEnd();
        }

        public byte[] Bytes(string path)
        {
            using (HttpWebResponse response = Send(path))
            using (var memory = new MemoryStream())
            {
                response.GetResponseStream().CopyTo(memory);
                return memory.ToArray();
            }
        }

        /// <summary>Signs in through the stand-in's login page; true when it sends the user on to the portal.</summary>
        public bool SignIn(string user, string password, string date = "2026-03-15")
        {
            // The form values are concatenated as given. Success means a 302 whose Location ends
            // in /default.aspx.
            using (HttpWebResponse response = Send("login.aspx", "account=" + SiteFixture.Account + "&userName=" + user + "&password=" + password + "&loginDate=" + date))
                return response.StatusCode == HttpStatusCode.Found && response.Headers["Location"].EndsWith("/default.aspx");
        }

        /// <summary>Posts the page's form back as a browser does: its hidden fields (__VIEWSTATE, ...) with the values given.</summary>
        public string PostBack(string path, string values)
        {
            // Does a GET of the page first and keeps every hidden field whose name starts with two
            // underscores, with its value URL-escaped. It then posts those fields, followed by the
            // caller's values, back to the same path.
            return Text(path, string.Concat(System.Text.RegularExpressions.Regex.Matches(Text(path), "name=\"(__\\w+)\" id=\"\\w+\" value=\"([^\"]*)\"")
                .Cast<System.Text.RegularExpressions.Match>().Select(m => m.Groups[1].Value + "=" + System.Uri.EscapeDataString(m.Groups[2].Value) + "&")) + values);
        }

        /// <summary>Calls an [AjaxMethod] of the portal page (AjaxPro "_Default") through the ajaxpro handler.</summary>
        public string Portal(string method, string json = "{}")
        {
            // The JSON becomes the body and the method name the AjaxPro header, through Text.
            return Text("ajaxpro/Default,App_Web_default.ashx", json, method);
        }
    }
}
