/*
 * Calls the SMS template page's ajax brace check with sample texts and asserts each returned
 * message, where an empty JSON string means the text passes.
 */
using Site.Tests;
using Xunit;

namespace Pages3.Tests
{
    /// <summary>The SMS template page's check of the {} detail blocks (064).</summary>
    [Collection("site")]
    public class MessageCenterTests
    {
        private static string Check(Browser browser, string text)
        {
            // The text goes into the JSON unescaped, so it must hold no quote or backslash;
            // objList names one detail item and one total item.
            return browser.Text("ajaxpro/Ufida.T.SM.MessageCenter.UI.SMSTemplate,App_Web_smstemplate.ashx", "{\"str\":\"" + text
                + "\",\"messageRule\":\"AlertMessageSetting\",\"messageObject\":\"\",\"objList\":[{\"ItemKey\":\"[数量(表体)]\",\"ItemValue\":\"q\"},{\"ItemKey\":\"[总数量(表体)]\",\"ItemValue\":\"t\"}]}",
                "GetCheckDetailFormalStr");
        }

        [Fact]
        public void DetailBlocksMustBeBalancedFlatAndHoldDetailsButNoTotals()
        {
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));

            // An unclosed brace, a nested block, a detail item outside braces (even after braced
            // ones) and a total inside braces each fail with their own message.
            Assert.Equal("\"模板中的大括号不成对\"", Check(browser, "{[数量(表体)]"));
            Assert.Equal("\"模板中的大括号位置不正确\"", Check(browser, "{a{[数量(表体)]}}"));
            Assert.Equal("\"明细项目[数量(表体)]必须放在大括号中\"", Check(browser, "[数量(表体)]"));
            Assert.Equal("\"明细项目[数量(表体)]必须放在大括号中\"", Check(browser, "{[数量(表体)]}{[数量(表体)]}[数量(表体)]"));
            Assert.Equal("\"合计项目[总数量(表体)]不能放在大括号中\"", Check(browser, "{[总数量(表体)]}"));
            Assert.Equal("\"\"", Check(browser, "[总数量(表体)]"));
        }
    }
}
