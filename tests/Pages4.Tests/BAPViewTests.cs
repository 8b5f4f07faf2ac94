using Site.Tests;
using Xunit;

namespace Pages4.Tests
{
    /// <summary>The BAPView card and list pages: the menu of the URL names its views' controllers (eap_viewset), the list page runs
    /// the list controller and shows its rows, the card page runs the card controller and loads the DTO of the URL's ID; a tree's
    /// nodes and clicks go through the controller's ajax action.</summary>
    [Collection("site")]
    public class BAPViewTests
    {
        [Fact]
        public void MenuViewsRunTheirControllers()
        {
            SiteFixture.Sql("delete from eap_viewset where idmenu = 'tst-13m'; delete from aa_dr_membertype where id like 'tst-13t%';"
                + " insert into eap_menu (code, name, id) values ('TST13', 'Levels', 'tst-13m');"
                + " insert into eap_viewset (id, idmenu, viewcontroller) values ('tst-13v1', 'tst-13m', 'Ufida.T.AA.DR.LANVAVIA.MemberTypeList'),"
                + " ('tst-13v2', 'tst-13m', 'Ufida.T.IDE.LANVAVIA.MenuEditController'), ('tst-13v3', 'tst-13m', 'Ufida.T.IDE.LANVAVIA.MenuListController');"
                + " insert into aa_dr_membertype (id, code, name, issystem) values ('tst-13t1', 'GOLD13', 'Gold', 0)");
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));

            string list = browser.Text("BAPView/BaseInfoList.aspx?sysId=AADR&mId=tst13&pId=baseInfoListView");
            Assert.Contains("src=\"/ajaxpro/Ufida.T.AA.DR.LANVAVIA.MemberTypeList,Ufida.T.AA.DR.LANVAVIA.ashx\"", list);
            Assert.Contains("\"code\":\"GOLD13\"", list);
            string card = browser.Text("BAPView/BaseInfoCard.aspx?sysId=AADR&mId=TST13&pId=baseInfoCardView&ID=tst-13m");
            Assert.Contains("\"ClientObject\":\"Ufida.T.IDE.Client.MenuEdit\"", card);
            Assert.Contains("\"Name\":\"Levels\",\"Code\":\"TST13\"", card);
            Assert.Equal(404, (int)browser.Send("BAPView/BaseInfoCard.aspx?mId=TST13-none").StatusCode);

            const string menus = "ajaxpro/Ufida.T.IDE.LANVAVIA.MenuListController,Ufida.T.IDE.LANVAVIA.ashx";
            Assert.Contains("{\"Text\":\"TST13 Levels\",\"Value\":\"TST13\"", browser.Text(menus, "{\"action\":\"GetTreeData\",\"data\":{\"value\":\"root\",\"level\":0}}", "ExecuteAjaxActionInternal"));
            Assert.Contains("\"code\":\"TST13\"", browser.Text(menus, "{\"action\":\"TreeNodeClick\",\"data\":{\"NodeValue\":\"root\",\"PageIndex\":1,\"PageSize\":5000}}", "ExecuteAjaxActionInternal"));
        }

        /// <summary>The member search dialog and the members a document made (default associate tracking) open from their menu.</summary>
        [Fact]
        public void SearchDialogAndLinkedMembersOpen()
        {
            SiteFixture.Sql("delete from eap_viewset where idmenu = 'tst-13mm'; delete from aa_member where id = 'tst-13lm';"
                + " insert into eap_menu (code, name, id) values ('TST13M', 'Members', 'tst-13mm');"
                + " insert into eap_viewset (id, idmenu, viewcontroller) values ('tst-13v4', 'tst-13mm', 'Ufida.T.AA.DR.LANVAVIA.MemberSearch'),"
                + " ('tst-13v5', 'tst-13mm', 'Ufida.T.AA.DR.LANVAVIA.MemberDefaultAssociateTrackingController');"
                + " insert into aa_member (id, code, name, sourcevoucherid, sourcevouchertype) values ('tst-13lm', 'T13LM', 'Lee', 'tst-13rt', 'RE10')");
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));

            string search = browser.Text("BAPView/Search.aspx?sysId=AADR&mId=TST13M&pId=voucherSearchView&SearchName=AADR_MemberSearch");
            Assert.Contains("src=\"/BaseInfo/DR/Member/JS/MemberSearch.js\"", search);
            Assert.Contains("\"SearchName\":\"AADR_MemberSearch\"", search);
            string linked = browser.Text("BAPView/BaseInfoList.aspx?mId=TST13M&RelationPosition=1&SourceVoucherID=tst-13rt&SourceVoucherType=RE10");
            Assert.Contains("\"code\":\"T13LM\"", linked);
            Assert.Contains("\"Functions\":{\"Print\":", linked);
        }

        /// <summary>The member card page of an enabled member, at its shipped menu and on its shipped template (db/retail.sql): its own steps set the toolbar
        /// (enable no more, undo loss hidden).</summary>
        [Fact]
        public void MemberCardPageShowsTheCardsFunctions()
        {
            SiteFixture.Sql("delete from aa_member where id = 'tst-13cm';"
                + " delete from eap_vouchertable where voucherid = 'tst-13vme'; delete from eap_vouchercontrols where voucherid = 'tst-13vme'; delete from eap_voucher where id = 'tst-13vme';"
                + " update eap_user set idmarketingorgan = 'tst-13hq' where id = @p0;"
                + " insert into aa_member (id, code, name, memberstate) values ('tst-13cm', 'T13CM', 'Cleo', 'C6CBFF38-386C-475C-ACAB-B60764F550DB')", SiteFixture.IdA);
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));

            string card = browser.Text("BAPView/BaseInfoCard.aspx?sysId=AADR&mId=AA1060&pId=baseInfoCardView&ID=tst-13cm");
            Assert.Contains("\"Code\":\"T13CM\"", card);
            Assert.Contains("\"UnRecordLoss\":4,\"Enabled\":1", card);
        }
    }
}
