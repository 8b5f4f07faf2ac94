using System;
using System.Linq;
using System.Text.RegularExpressions;
using Site.Tests;
using Xunit;

namespace Pages1.Tests
{
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<SiteFixture>
    {
    }

    /// <summary>A signed-in browser and the page texts (eap_resource rows) the pages read.</summary>
    public static class Pages
    {
        public static Browser SignedIn()
        {
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));
            return browser;
        }

        /// <summary>Posts the page back as its form would: its hidden fields (view state) and the given fields.</summary>
        public static string PostBack(Browser browser, string path, string page, params string[] fields)
        {
            var hidden = Regex.Matches(page, "<input type=\"hidden\" name=\"([^\"]+)\" id=\"[^\"]*\" value=\"([^\"]*)\"").Cast<Match>()
                .Select(m => m.Groups[1].Value + "=" + Uri.EscapeDataString(System.Net.WebUtility.HtmlDecode(m.Groups[2].Value)));
            return browser.Text(path, string.Join("&", hidden.Concat(fields.Select(f => f.Split('=')[0] + "=" + Uri.EscapeDataString(f.Substring(f.IndexOf('=') + 1))))));
        }

        public static void Resource(string module, string key, string value)
        {
            SiteFixture.Sql("delete from eap_resource where module = @p0 and key = @p1; insert into eap_resource (module, key, value) values (@p0, @p1, @p2)", module, key, value);
        }
    }
}
