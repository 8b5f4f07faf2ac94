using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Site.Tests;
using Xunit;

namespace Pages4.Tests
{
    /// <summary>082's archive pages on the shipped retail metadata (db/retail.sql): the menus of the portal, whose view sets name the
    /// lists and cards, the marketing organisation card (a user-defined archive card over the DTO its DTOName names) and the store
    /// list's tree that deletes an organisation, the card pages on their shipped templates, and the member states that the card and
    /// list show.</summary>
    [Collection("site")]
    public class RetailArchiveTests
    {
        private static Browser SignedIn()
        {
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));
            return browser;
        }

        /// <summary>The member level menu is in the portal's menu; its list opens its card at the same menu, and a level saved
        /// through the card's controller is listed.</summary>
        [Fact]
        public void RetailMenuOpensItsListAndSavesThroughItsCard()
        {
            SiteFixture.Sql("delete from aa_dr_membertype where code = 'T32G'");
            Browser browser = SignedIn();

            JToken retail = JArray.Parse(browser.Portal("GetMenuTable")).Single(m => (string)m["Code"] == "AADR");
            string list = (string)retail["Items"].Single(i => (string)i["Text"] == "会员级别")["Url"];
            Assert.Contains("src=\"/ajaxpro/Ufida.T.AA.DR.LANVAVIA.MemberTypeList,Ufida.T.AA.DR.LANVAVIA.ashx\"", browser.Text(list));
            string card = browser.Text(list.Replace("BaseInfoList", "BaseInfoCard").Replace("baseInfoListView", "baseInfoCardView"));
            string controller = Regex.Match(card, "src=\"/(ajaxpro/[^\"]*MemberTypeEdit[^\"]*)\"").Groups[1].Value;
            JObject dto = (JObject)JObject.Parse(Regex.Match(card, "var BAPView=(.*);</script>").Groups[1].Value)["Data"]["Dto"];
            dto["Code"] = "T32G";
            dto["Name"] = "Gold 32";
            MemberCardTests.Act(browser, controller, "Save", new { dto });
            Assert.Contains("\"code\":\"T32G\",\"name\":\"Gold 32\"", browser.Text(list));
        }

        [Fact]
        public void MarketingOrganisationCardSavesAnEntryUnderItsParent()
        {
            SiteFixture.Sql("delete from aa_marketingorgan where id in ('tst-13mo', 'tst-13mb'); insert into aa_marketingorgan (id, code, name, isheaderquaters) values ('tst-13mo', 'T13MO', 'Head', 1)");
            Browser browser = SignedIn();
            const string card = "ajaxpro/Ufida.T.AA.DR.LANVAVIA.MarketingOrganEdit,Ufida.T.AA.DR.LANVAVIA.ashx";

            Assert.Contains("\"IsHeaderQuaters\":true,\"Parent\":null,\"ID\":\"tst-13mo\",\"Name\":\"Head\"",
                browser.Text("BAPView/BaseInfoCard.aspx?sysId=AADR&mId=sys0820c&pId=baseInfoCardView&DTOName=MarketingOrganDTO&ID=tst-13mo"));
            JObject saved = MemberCardTests.Act(browser, card, "Save", new { DTOName = "MarketingOrganDTO", dto = new { ID = "tst-13mb", Status = 0, Code = "T13MB", Name = "Branch", Parent = new { ID = "tst-13mo" } } });
            Assert.Equal("T13MB", (string)saved["Data"]["Code"]);
            Assert.Equal("Head", (string)MemberCardTests.Act(browser, card, "Load", new { DTOName = "MarketingOrganDTO", ID = "tst-13mb" })["Data"]["Parent"]["Name"]);

            MemberCardTests.Act(browser, "ajaxpro/Ufida.T.AA.DR.LANVAVIA.StoreList,Ufida.T.AA.DR.LANVAVIA.ashx", "DeleteTreeNode", new { value = "tst-13mb", level = 1 });
            Assert.Equal(0, Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findValue("select count(*) from aa_marketingorgan where id = 'tst-13mb'"));
        }

        /// <summary>The store, member level and member batch cards open on the templates that db/retail.sql ships (their steps find
        /// the grids and fields they set by name); the member level's discount and point kinds default to a shipped enumeration item.</summary>
        [Theory]
        [InlineData("AA1000", "\"DtoClassName\":\"Ufida.T.AA.DR.DTO.StoreDTO\"")]
        [InlineData("AA1070", "\"DiscountType\":{\"Id\":\"InventoryAndBrand\",\"EnumId\":\"PromotionMemberType\",\"Code\":\"02\"")]
        [InlineData("AA1061", "\"DtoClassName\":\"Ufida.T.AA.DR.DTO.MemberBatchAddDTO\"")]
        public void CardPageOpensOnItsTemplate(string menu, string shows)
        {
            Browser browser = SignedIn();

            string page = browser.Text("BAPView/BaseInfoCard.aspx?sysId=AADR&mId=" + menu + "&pId=baseInfoCardView");
            Assert.DoesNotContain("TalertOnServer", page);
            Assert.Contains(shows, page);
        }

        [Fact]
        public void MemberStatesAreShown()
        {
            SiteFixture.Sql("delete from aa_member where id = 'tst-13ms'; insert into aa_member (id, code, name, memberstate) values ('tst-13ms', 'T13MS', 'Lou', '3A0F52C4-CBD1-49BB-9B3E-8D71B0FD374B')");
            Browser browser = SignedIn();

            Assert.Equal("\"03\"", browser.Text("ajaxpro/Ufida.T.AA.DR.LANVAVIA.MemberListController,Ufida.T.AA.DR.LANVAVIA.ashx", "{\"idMember\":\"tst-13ms\"}", "GetMemberState"));
            Assert.Equal("挂失", (string)MemberCardTests.Act(browser, "ajaxpro/Ufida.T.AA.DR.LANVAVIA.MemberEditController,Ufida.T.AA.DR.LANVAVIA.ashx", "Load", new { ID = "tst-13ms" })["Data"]["MemberState"]["Name"]);
        }
    }
}
