using Newtonsoft.Json.Linq;
using Site.Tests;
using Xunit;

namespace Pages4.Tests
{
    /// <summary>082's archive pages on the shipped retail metadata (db/retail.sql): the marketing organisation card (a user-defined
    /// archive card over the DTO its DTOName names) and the store list's tree that deletes an organisation, the card pages on their
    /// shipped templates, and the member states that the card and list show.</summary>
    [Collection("site")]
    public class RetailArchiveTests
    {
        private static Browser Menu(string code, string controller)
        {
            SiteFixture.Sql("delete from eap_viewset where idmenu = @p0; delete from eap_menu where id = @p0; insert into eap_menu (code, name, id) values (@p0, @p0, @p0);"
                + " insert into eap_viewset (id, idmenu, viewcontroller) values (@p0, @p0, @p1)", code, controller);
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));
            return browser;
        }

        [Fact]
        public void MarketingOrganisationCardSavesAnEntryUnderItsParent()
        {
            SiteFixture.Sql("delete from aa_marketingorgan where id in ('tst-13mo', 'tst-13mb'); insert into aa_marketingorgan (id, code, name, isheaderquaters) values ('tst-13mo', 'T13MO', 'Head', 1)");
            Browser browser = Menu("TST13MO", "Ufida.T.AA.DR.LANVAVIA.MarketingOrganEdit");
            const string card = "ajaxpro/Ufida.T.AA.DR.LANVAVIA.MarketingOrganEdit,Ufida.T.AA.DR.LANVAVIA.ashx";

            Assert.Contains("\"IsHeaderQuaters\":true,\"Parent\":null,\"ID\":\"tst-13mo\",\"Name\":\"Head\"",
                browser.Text("BAPView/BaseInfoCard.aspx?sysId=AADR&mId=TST13MO&pId=baseInfoCardView&DTOName=MarketingOrganDTO&ID=tst-13mo"));
            JObject saved = MemberCardTests.Act(browser, card, "Save", new { DTOName = "MarketingOrganDTO", dto = new { ID = "tst-13mb", Status = 0, Code = "T13MB", Name = "Branch", Parent = new { ID = "tst-13mo" } } });
            Assert.Equal("T13MB", (string)saved["Data"]["Code"]);
            Assert.Equal("Head", (string)MemberCardTests.Act(browser, card, "Load", new { DTOName = "MarketingOrganDTO", ID = "tst-13mb" })["Data"]["Parent"]["Name"]);

            MemberCardTests.Act(browser, "ajaxpro/Ufida.T.AA.DR.LANVAVIA.StoreList,Ufida.T.AA.DR.LANVAVIA.ashx", "DeleteTreeNode", new { value = "tst-13mb", level = 1 });
            Assert.Equal(0, Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findValue("select count(*) from aa_marketingorgan where id = 'tst-13mb'"));
        }

        /// <summary>The store, member level and member batch cards open on the templates that db/retail.sql ships (their steps find
        /// the grids and fields they set by name); the member level's discount and point kinds default to a shipped enumeration item.</summary>
        [Theory]
        [InlineData("StoreEdit", "\"DtoClassName\":\"Ufida.T.AA.DR.DTO.StoreDTO\"")]
        [InlineData("MemberTypeEdit", "\"DiscountType\":{\"Id\":\"InventoryAndBrand\",\"EnumId\":\"PromotionMemberType\",\"Code\":\"02\"")]
        [InlineData("MemberBatchAddController", "\"DtoClassName\":\"Ufida.T.AA.DR.DTO.MemberBatchAddDTO\"")]
        public void CardPageOpensOnItsTemplate(string controller, string shows)
        {
            Browser browser = Menu("TST13" + controller.ToUpperInvariant(), "Ufida.T.AA.DR.LANVAVIA." + controller);

            string page = browser.Text("BAPView/BaseInfoCard.aspx?sysId=AADR&mId=TST13" + controller + "&pId=baseInfoCardView");
            Assert.DoesNotContain("TalertOnServer", page);
            Assert.Contains(shows, page);
        }

        [Fact]
        public void MemberStatesAreShown()
        {
            SiteFixture.Sql("delete from aa_member where id = 'tst-13ms'; insert into aa_member (id, code, name, memberstate) values ('tst-13ms', 'T13MS', 'Lou', '3A0F52C4-CBD1-49BB-9B3E-8D71B0FD374B')");
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));

            Assert.Equal("\"03\"", browser.Text("ajaxpro/Ufida.T.AA.DR.LANVAVIA.MemberListController,Ufida.T.AA.DR.LANVAVIA.ashx", "{\"idMember\":\"tst-13ms\"}", "GetMemberState"));
            Assert.Equal("挂失", (string)MemberCardTests.Act(browser, "ajaxpro/Ufida.T.AA.DR.LANVAVIA.MemberEditController,Ufida.T.AA.DR.LANVAVIA.ashx", "Load", new { ID = "tst-13ms" })["Data"]["MemberState"]["Name"]);
        }
    }
}
