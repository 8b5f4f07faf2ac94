/*
 * Drives the menu card over real HTTP. Call posts a JSON body with the method name in the
 * X-AjaxPro-Method header and parses the reply. AddMenu chains New and Save to create a menu under
 * a parent. The test builds a parent and a child, then checks three Delete calls: on the parent it
 * is refused, on the child it succeeds, and on the same child again it reports the menu as not
 * found.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json.Linq;
using Xunit;

// The menu card over HTTP, as the page's script calls it: the ajaxpro handler of the started site (scripts/start.sh;
// UFIDAT_SITE_URL, default http://127.0.0.1:8080/) runs the card's actions and its [AjaxMethod] Delete.
public class AjaxProTests
{
    /// <summary>
    /// Any trailing slash is trimmed before the handler path is appended, so the variable works
    /// with or without one.
    /// </summary>
    private static readonly string url = (Environment.GetEnvironmentVariable("UFIDAT_SITE_URL") ?? "http://127.0.0.1:8080/").TrimEnd('/')
        + "/ajaxpro/Ufida.T.IDE.LANVAVIA.MenuEditController,Ufida.T.IDE.LANVAVIA.ashx";

    private static JToken Call(string method, object args)
    {
        var request = (HttpWebRequest)WebRequest.Create(url);
        request.Method = "POST";
        request.ContentType = "text/plain; charset=utf-8";
        request.Headers["X-AjaxPro-Method"] = method;
        byte[] body = Encoding.UTF8.GetBytes(JObject.FromObject(args).ToString());
        using (Stream s = request.GetRequestStream())
            s.Write(body, 0, body.Length);
        using (var response = request.GetResponse())
        using (var reader = new StreamReader(response.GetResponseStream()))
            return JToken.Parse(reader.ReadToEnd());
    }

    private static string AddMenu(string code, string parent)
    {
        // New returns a blank DTO under the given node, root when no parent is named; Save posts
        // it back and answers with the saved Code.
        JToken dto = Call("ExecuteAjaxActionInternal", new { action = "New", data = new { NodeValue = parent ?? "root" } })["Data"];
        dto["Code"] = code;
        dto["Name"] = "菜单" + code;
        return (string)Call("ExecuteAjaxActionInternal", new { action = "Save", data = new { dto } })["Data"]["Code"];
    }

    [Fact]
    public void OnlyALeafMenuIsDeleted()
    {
        string run = Guid.NewGuid().ToString("N").Substring(0, 8);
        AddMenu("HP" + run, null);
        AddMenu("HC" + run, "HP" + run);

        Assert.Equal("不能删除父菜单", (string)Call("Delete", new { menuCode = "HP" + run })["error"]["Message"]);
        // A successful Delete answers with a JSON null.
        Assert.Equal(JTokenType.Null, Call("Delete", new { menuCode = "HC" + run }).Type);
        Assert.Contains("没有找到", (string)Call("Delete", new { menuCode = "HC" + run })["error"]["Message"]);
    }
}
