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
            return browser.Text("ajaxpro/Ufida.T.SM.MessageCenter.UI.SMSTemplate,App_Web_smstemplate.ashx", "{\"str\":\"" + text
                + "\",\"messageRule\":\"AlertMessageSetting\",\"messageObject\":\"\",\"objList\":[{\"ItemKey\":\"[数量(表体)]\",\"ItemValue\":\"q\"},{\"ItemKey\":\"[总数量(表体)]\",\"ItemValue\":\"t\"}]}",
                "GetCheckDetailFormalStr");
        }

        [Fact]
        public void DetailBlocksMustBeBalancedFlatAndHoldDetailsButNoTotals()
        {
            SiteFixture.Sql("delete from eap_resource where module = 'SM' and key like 'SM_MessageCenter_SMSTemplate%'; insert into eap_resource values"
                + " ('SM', 'SM_MessageCenter_SMSTemplateBraceCountError', 'unbalanced'), ('SM', 'SM_MessageCenter_SMSTemplateBracePositionError', 'nested'),"
                + " ('SM', 'SM_MessageCenter_SMSTemplateVouItemNotInBraceError', 'item outside'), ('SM', 'SM_MessageCenter_SMSTemplateSumItemInBraceError', 'item inside')");
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));

            Assert.Equal("\"unbalanced\"", Check(browser, "{[数量(表体)]"));
            Assert.Equal("\"nested\"", Check(browser, "{a{[数量(表体)]}}"));
            Assert.Equal("\"[数量(表体)] outside\"", Check(browser, "[数量(表体)]"));
            Assert.Equal("\"[总数量(表体)] inside\"", Check(browser, "{[总数量(表体)]}"));
            Assert.Equal("\"\"", Check(browser, "[总数量(表体)]"));
        }
    }
}
