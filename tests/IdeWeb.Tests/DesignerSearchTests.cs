/*
 * Signs in, creates two menus through the menu card's New and Save actions, then checks that the
 * menu list's Search and Export follow the code or name last posted on the search dialog. Action
 * sends a JSON body of action and data to a controller's ajaxpro endpoint and parses the reply.
 * Search posts the dialog first and only then asks the list to search. The search request itself
 * carries no criteria, so the list takes them from that earlier postback within the signed-in
 * session.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Site.Tests;
using Xunit;

// A designer list searched by its search dialog (BAPView/Search.aspx of its menu), as its page posts the dialog and then searches.
[Collection("site")]
public class DesignerSearchTests
{
    /// <summary>
    /// Eight hex characters of a new GUID, appended to every code so that this run's menus don't
    /// match rows left by other runs.
    /// </summary>
    private static readonly string run = Guid.NewGuid().ToString("N").Substring(0, 8);
    private readonly Browser browser = new Browser();

    private JToken Action(string controller, string action, object data)
    {
        return JToken.Parse(browser.Text("ajaxpro/Ufida.T.IDE.LANVAVIA." + controller + ",Ufida.T.IDE.LANVAVIA.ashx",
            JObject.FromObject(new { action, data }).ToString(), "ExecuteAjaxActionInternal"));
    }

    /// <summary>The menu list's codes after its dialog is posted (its form's hidden fields) with the code and name given.</summary>
    private string[] Search(string code, string name)
    {
        browser.PostBack("BAPView/Search.aspx?sysId=IDE&mId=IDE02&SearchName=MenuList", "MenuInfoDTO.Code=" + Uri.EscapeDataString(code)
            + "&MenuInfoDTO.Name=" + Uri.EscapeDataString(name));
        // The query string rides in the controller argument because Action appends the handler
        // suffix after it. With the trailing "&x=", that suffix becomes the value of x, and
        // searchStyle=Advanced reaches the handler intact.
        return Action("MenuListController,Ufida.T.IDE.LANVAVIA.ashx?searchStyle=Advanced&x=", "Search", new { NodeValue = "root", ClickNode = "false" })
            ["Data"]["DataTable"].Select(r => (string)r["code"]).ToArray();
    }

    [Fact]
    public void MenuListFollowsTheCodeOrNamePostedOnItsSearchDialog()
    {
        Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));
        foreach (string code in new[] { "QA" + run, "QB" + run })
        {
            JToken dto = Action("MenuEditController", "New", new { NodeValue = "root" })["Data"];
            dto["Code"] = code;
            dto["Name"] = "查询" + code;
            Assert.Null(Action("MenuEditController", "Save", new { NodeValue = "root", dto })["error"]);
        }

        Assert.Equal(new[] { "QB" + run }, Search("QB" + run, ""));
        // Export follows the same posted criteria, so it returns only QB as well.
        Assert.Equal(new[] { "QB" + run }, Action("MenuListController", "Export", new { VoucherName = "Menu" })["Data"].Select(r => (string)r["Code"]));
        Assert.Equal(new[] { "QA" + run }, Search("", "查询QA" + run));
        Assert.Empty(Search("QX" + run, ""));
        // Blank criteria match every menu, which is more than the two made here.
        Assert.True(Search("", "").Length > 2);
    }
}
