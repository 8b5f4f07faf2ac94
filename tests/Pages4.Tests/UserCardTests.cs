using Site.Tests;
using Xunit;

namespace Pages4.Tests
{
    /// <summary>053 SM/Privilege/UserCard.aspx: a user's card shows the person's name, a missing user is said to be missing, a new user
    /// is saved with its person and marketing organisation, and moving a user with open tasks to another organisation asks first.</summary>
    [Collection("site")]
    public class UserCardTests
    {
        private const string Page = "ajaxpro/SM_Privilege_UserCard,App_Web_usercard.ashx";
        private const string Head = "5e000000-0000-0000-0000-0000000013a1", Branch = "5e000000-0000-0000-0000-0000000013a2", Group = "5e000000-0000-0000-0000-0000000013a3",
            Dora = "5e000000-0000-0000-0000-0000000013a4";

        [Fact]
        public void UserIsLoadedSavedAndItsMoveChecked()
        {
            SiteFixture.Sql("delete from eap_user where name in ('tstcarla', 'tstdora'); insert into eap_user (id, name, personname) values (@p4, 'tstdora', 'Dora'); delete from aa_person where id = @p0; delete from aa_marketingorgan where id in (@p1, @p2); delete from eap_group where id = @p3;"
                + " delete from eap_vouchercontrols where voucherid = 'tst-13user'; delete from eap_voucher where id = 'tst-13user';"
                + " insert into eap_voucher (id, name) values ('tst-13user', 'User'); insert into eap_vouchercontrols (id, voucherid, name, fieldname, ctlindex) values ('tst-13uc', 'tst-13user', 'Code', 'Code', 1);"
                + " insert into aa_person (id, code, name) values (@p0, 'P13', 'Carla'); insert into eap_group (id, name) values (@p3, 'Tellers 13');"
                + " insert into aa_marketingorgan (id, code, name, isheaderquaters) values (@p1, 'T13H', 'Head', 1), (@p2, 'T13B', 'Branch', 0)",
                "5e000000-0000-0000-0000-0000000013c1", Head, Branch, Group, Dora);
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));

            Assert.Contains("value=\"Dora\"", browser.Text("SM/Privilege/UserCard.aspx?Action=modify&UserID=" + Dora));
            Assert.Contains("该用户不存在", browser.Text("SM/Privilege/UserCard.aspx?Action=modify&UserID=5e000000-0000-0000-0000-0000000013ff"));

            Assert.Equal("\"success\"", browser.Text(Page, "{\"dto\":{\"ID\":\"new\",\"Name\":\"tstcarla\",\"DynamicPropertyKeys\":[\"action\",\"code_name\",\"password\",\"idgroupdtos\",\"IdGroupDTOs\",\"IdMarketingOrgan\",\"IdIdMarketingOrgan\"],"
                + "\"DynamicPropertyValues\":[\"add\",\"Carla\",\"pw\",\"" + Group + "\",\"" + Group + "\",\"Branch\",\"" + Branch + "\"]}}", "SaveCard"));
            string id = (string)Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findValue("select id from eap_user where name = 'tstcarla' and personname = 'Carla' and idmarketingorgan = '" + Branch + "'");
            Assert.NotNull(id);

            SiteFixture.Sql("delete from eap_wftask where id = 'tst-13wf'; insert into eap_wftask (id, userid, handled) values ('tst-13wf', @p0, 0)", id);
            string move = "{\"dto\":{\"ID\":\"" + id + "\",\"Name\":\"tstcarla\",\"DynamicPropertyKeys\":[\"action\",\"IdIdMarketingOrgan\"],\"DynamicPropertyValues\":[\"modify\",\"ORGAN\"]}}";
            Assert.Equal("\"1\"", browser.Text(Page, move.Replace("ORGAN", Head), "CheckUserRef"));
            Assert.Equal("\"\"", browser.Text(Page, move.Replace("ORGAN", Branch), "CheckUserRef"));
        }
    }
}
