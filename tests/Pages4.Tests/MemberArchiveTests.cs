using System.Linq;
using Site.Tests;
using Xunit;

namespace Pages4.Tests
{
    /// <summary>082's member controllers: a document found by its code among the retail, sales and member vouchers; a member
    /// level's stored-value rule that overlaps a saved one (same amount and kind, dates crossing); the member list's search and export
    /// refused to a user without its list right.</summary>
    [Collection("site")]
    public class MemberArchiveTests
    {
        private const string Page = "ajaxpro/Ufida.T.AA.DR.LANVAVIA.MemberDefaultAssociateTrackingController,Ufida.T.AA.DR.LANVAVIA.ashx";
        private const string Edit = "ajaxpro/Ufida.T.AA.DR.LANVAVIA.MemberTypeEdit,Ufida.T.AA.DR.LANVAVIA.ashx";

        [Fact]
        public void DocumentIsFoundByItsCode()
        {
            SiteFixture.Sql("delete from sa_saledelivery where id = '5e000000-0000-0000-0000-000000000821'; insert into sa_saledelivery (id, code) values ('5e000000-0000-0000-0000-000000000821', 'TST-082')");
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));

            Assert.Equal("{\"ID\":\"5e000000-0000-0000-0000-000000000821\",\"MId\":\"SA04\",\"voucher\":\"销货单\",\"SysId\":\"SA\"}",
                browser.Text(Page, "{\"voucherCode\":\"TST-082\"}", "GetVoucherID"));
            Assert.Equal("null", browser.Text(Page, "{\"voucherCode\":\"TST-082-none\"}", "GetVoucherID"));
        }

        [Fact]
        public void OverlappingStorageRuleIsCounted()
        {
            SiteFixture.Sql("delete from aa_dr_membertype_storagerule where id = '5e000000-0000-0000-0000-000000000822'; insert into aa_dr_membertype_storagerule values"
                + " ('5e000000-0000-0000-0000-000000000822', '5e000000-0000-0000-0000-000000000823', 100, '2026-01-01', '2026-06-30', '9B68B274-2010-43B9-BFE9-13CD5527ED8A')");
            const string rule = "{\"dto\":{\"ID\":\"5e000000-0000-0000-0000-000000000823\",\"StorageRuleDetails\":[{\"ID\":\"r1\",\"Status\":0,\"FullAmount\":AMOUNT,"
                + "\"EffectiveDate\":\"2026-03-01T00:00:00\",\"ExpirationDate\":\"2026-09-30T00:00:00\",\"StorageType\":{\"Id\":\"9B68B274-2010-43B9-BFE9-13CD5527ED8A\"}}]}}";
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));

            Assert.Equal("{\"Disposable\":1}", browser.Text(Edit, rule.Replace("AMOUNT", "100"), "StorageCheck"));
            Assert.Equal("{}", browser.Text(Edit, rule.Replace("AMOUNT", "200"), "StorageCheck"));

            // three new rules of one amount: the second and third overlap, the first crosses neither
            System.Func<string, string, string> newRule = (from, to) => "{\"ID\":\"r" + from + "\",\"Status\":0,\"FullAmount\":300,\"EffectiveDate\":\"2026-" + from
                + "T00:00:00\",\"ExpirationDate\":\"2026-" + to + "T00:00:00\",\"StorageType\":{\"Id\":\"9B68B274-2010-43B9-BFE9-13CD5527ED8A\"}}";
            string rules = "{\"dto\":{\"ID\":\"5e000000-0000-0000-0000-000000000824\",\"StorageRuleDetails\":["
                + newRule("01-01", "01-31") + "," + newRule("03-01", "05-31") + "," + newRule("04-01", "06-30") + "]}}";
            Assert.Equal("{\"Disposable\":2}", browser.Text(Edit, rules, "StorageCheck"));
        }

        /// <summary>The list's Search and Export run its own search condition: none of the members for a user who is not an
        /// administrator and has no right to the member list, the members of the clicked level for an administrator.</summary>
        [Fact]
        public void MemberListSearchAndExportGiveNoMemberWithoutTheListRight()
        {
            SiteFixture.Sql("delete from aa_member where id like 'tst-35%'; delete from aa_dr_membertype where id like 'tst-35%'; delete from eap_functionauth where userid = @p0;"
                + " insert into aa_dr_membertype (id, code, name, issystem) values ('tst-35g', 'TG35', 'Gold', 0), ('tst-35s', 'TS35', 'Silver', 0);"
                + " insert into aa_member (id, code, name, idmembertype) values ('tst-35a', 'TG35A', 'Ann', 'tst-35g'), ('tst-35b', 'TS35B', 'Bo', 'tst-35s')", SiteFixture.IdB);
            const string list = "ajaxpro/Ufida.T.AA.DR.LANVAVIA.MemberListController,Ufida.T.AA.DR.LANVAVIA.ashx";
            var admin = new Browser();
            Assert.True(admin.SignIn(SiteFixture.UserA, SiteFixture.Password));
            var clerk = new Browser();
            Assert.True(clerk.SignIn(SiteFixture.UserB, SiteFixture.Password));

            Assert.Equal(new[] { "TS35B" }, MemberCardTests.Act(admin, list, "Search", new { NodeValue = "tst-35s" })["Data"]["DataTable"].Select(r => (string)r["code"]));
            Assert.Empty(MemberCardTests.Act(clerk, list, "Search", new { NodeValue = "tst-35s" })["Data"]["DataTable"]);
            Assert.Empty(MemberCardTests.Act(clerk, list, "Export", new { VoucherName = "Member" })["Data"]);
        }

        /// <summary>The member search dialog's card-written box posts its item's id, which the member list turns into the column's value.</summary>
        [Fact]
        public void MemberSearchByCardWrittenBox()
        {
            SiteFixture.Sql("delete from aa_member where id like 'tst-40%'; insert into aa_member (id, code, name, iswritedcard) values ('tst-40w', 'T40W', 'Wes', 1), ('tst-40n', 'T40N', 'Nia', 0)");
            const string list = "ajaxpro/Ufida.T.AA.DR.LANVAVIA.MemberListController,Ufida.T.AA.DR.LANVAVIA.ashx";
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));

            StoreTests.PostSearch(browser, "mId=AA1060&SearchName=AADR_MemberSearch", "MemberDTO.Code=&MemberDTO.Name=&MemberDTO.iswritedcard=f3d0f17e-6275-4f6e-810b-4bed9e45f383");
            Assert.Equal(new[] { "T40W" }, MemberCardTests.Act(browser, list, "Search", new { NodeValue = "root", ClickNode = "false" })["Data"]["DataTable"]
                .Select(r => (string)r["code"]).Where(c => c.StartsWith("T40")));
            StoreTests.PostSearch(browser, "mId=AA1060&SearchName=AADR_MemberSearch", "MemberDTO.iswritedcard=");
        }

        /// <summary>A name posted on the member dialog is data, though it reads as a path of MemberDTO's reference (Store.North): each
        /// name gives its own member by Search and Export, a name no member has gives none.</summary>
        [Fact]
        public void MemberSearchByNameHoldingADot()
        {
            SiteFixture.Sql("delete from aa_member where code like 'T44%'");
            const string list = "ajaxpro/Ufida.T.AA.DR.LANVAVIA.MemberListController,Ufida.T.AA.DR.LANVAVIA.ashx?sysId=AADR&mId=AA1060&SearchStyle=Advanced";
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));
            foreach (var m in new[] { new { c = "T44A", n = "Store.North" }, new { c = "T44B", n = "J.Smith" } })
                MemberCardTests.Act(browser, "ajaxpro/Ufida.T.AA.DR.LANVAVIA.MemberEditController,Ufida.T.AA.DR.LANVAVIA.ashx", "Save", new { dto = new { ID = "tst-44" + m.c, Code = m.c, Name = m.n, Status = 0 } });

            foreach (var m in new[] { new { n = "Store.North", c = new[] { "T44A" } }, new { n = "J.Smith", c = new[] { "T44B" } }, new { n = "Store.South", c = new string[0] } })
            {
                StoreTests.PostSearch(browser, "mId=AA1060&SearchName=AADR_MemberSearch", "MemberDTO.Code=&MemberDTO.Name=" + m.n);
                Assert.Equal(m.c, MemberCardTests.Act(browser, list, "Search", new { NodeValue = "root", ClickNode = "false" })["Data"]["DataTable"].Select(r => (string)r["code"]).Where(c => c.StartsWith("T44")));
                Assert.Equal(m.c, MemberCardTests.Act(browser, list, "Export", new { VoucherName = "Member" })["Data"].Select(r => (string)r["Code"]).Where(c => c.StartsWith("T44")));
            }
            StoreTests.PostSearch(browser, "mId=AA1060&SearchName=AADR_MemberSearch", "MemberDTO.Name=");
        }

        /// <summary>Members saved on their card with their birth dates: the search dialog's age range, then its birthday range across the
        /// year end, give the list's Search (as the page sends it after the dialog) and Export those members alone; cleared, all.</summary>
        [Fact]
        public void MemberSearchByAgeAndBirthday()
        {
            SiteFixture.Sql("delete from aa_member where code like 'T40G%'");
            const string list = "ajaxpro/Ufida.T.AA.DR.LANVAVIA.MemberListController,Ufida.T.AA.DR.LANVAVIA.ashx?sysId=AADR&mId=AA1060&SearchStyle=Advanced";
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));
            // (signed in on 2026-03-15: aged 30, 20 and 10)
            foreach (var m in new[] { new { c = "T40GA", d = "1996-12-25" }, new { c = "T40GB", d = "2006-01-05" }, new { c = "T40GC", d = "2016-06-15" } })
                MemberCardTests.Act(browser, "ajaxpro/Ufida.T.AA.DR.LANVAVIA.MemberEditController,Ufida.T.AA.DR.LANVAVIA.ashx", "Save", new { dto = new { ID = "tst-40" + m.c, Code = m.c, Name = m.c, Status = 0, BirthDate = m.d } });
            System.Func<string[]> found = () => MemberCardTests.Act(browser, list, "Search", new { })["Data"]["DataTable"].Select(r => (string)r["code"]).Where(c => c.StartsWith("T40G")).ToArray();

            StoreTests.PostSearch(browser, "mId=AA1060&SearchName=AADR_MemberSearch", "MemberDTO.BirthDate=15&MemberDTO.BirthDate_End=25");
            Assert.Equal(new[] { "T40GB" }, found());
            Assert.Equal(new[] { "T40GB" }, MemberCardTests.Act(browser, list, "Export", new { VoucherName = "Member" })["Data"].Select(r => (string)r["Code"]).Where(c => c.StartsWith("T40G")));
            StoreTests.PostSearch(browser, "mId=AA1060&SearchName=AADR_MemberSearch", "MemberDTO.BirthDate=&MemberDTO.BirthDate_End=&MemberDTO.birthdate_6=2000-12-20&MemberDTO.birthdate_6_End=2001-01-10");
            Assert.Equal(new[] { "T40GA", "T40GB" }, found());
            StoreTests.PostSearch(browser, "mId=AA1060&SearchName=AADR_MemberSearch", "MemberDTO.birthdate_6=&MemberDTO.birthdate_6_End=");
            Assert.Equal(new[] { "T40GA", "T40GB", "T40GC" }, found());
        }
    }
}
