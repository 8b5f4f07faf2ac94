using System.Text.RegularExpressions;
using System.Web;
using Site.Tests;
using Xunit;

namespace Pages2.Tests
{
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<SiteFixture>
    {
    }

    /// <summary>A signed-in browser, the page texts (eap_resource rows) the pages read, and AjaxPro calls of a page's class.</summary>
    public static class Pages
    {
        public static Browser SignedIn(string user = SiteFixture.UserA)
        {
            var browser = new Browser();
            Assert.True(browser.SignIn(user, SiteFixture.Password));
            return browser;
        }

        public static void Resource(string module, params string[] keys)
        {
            foreach (string key in keys)
                SiteFixture.Sql("delete from eap_resource where module = @p0 and key = @p1; insert into eap_resource (module, key, value) values (@p0, @p1, @p1)", module, key);
        }

        /// <summary>Posts the page back with its hidden fields (view state, event validation) and the given fields ("name=value&...", encoded).</summary>
        public static string PostBack(this Browser browser, string path, string page, string fields)
        {
            string body = fields;
            foreach (Match hidden in Regex.Matches(page, "<input type=\"hidden\" name=\"(__[A-Z]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                body += "&" + hidden.Groups[1].Value + "=" + HttpUtility.UrlEncode(HttpUtility.HtmlDecode(hidden.Groups[2].Value));
            return browser.Text(path, body);
        }

        public static string Ajax(this Browser browser, string type, string method, string json = "{}")
        {
            return browser.Text("ajaxpro/" + type + ".ashx", json, method);
        }
    }
}
