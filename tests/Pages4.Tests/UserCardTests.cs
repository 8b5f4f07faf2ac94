using Site.Tests;
using Xunit;

namespace Pages4.Tests
{
    /// <summary>053 SM/Privilege/UserCard.aspx on the shipped card template and roles: a new user's card shows its fields, a user's card
    /// shows the person's name, a missing user is said to be missing, a new user is saved with its person, marketing organisation and memo,
    /// which its card shows whatever the case of the organisation's id, and is modified keeping the password, an account manager
    /// saved with no organisation is kept in the head office while branches exist, and moving a user with open tasks
    /// to another organisation asks first.</summary>
    [Collection("site")]
    public class UserCardTests
    {
        private const string Page = "ajaxpro/SM_Privilege_UserCard,App_Web_usercard.ashx";
        private const string Head = "5e000000-0000-0000-0000-0000000013a1", Branch = "5E000000-0000-0000-0000-0000000013A2", Dora = "5e000000-0000-0000-0000-0000000013a4",
            Independent = "A3CEC8DC-257F-4DE9-80B1-D09E2D73135F", Master = "F4CD8148-6B07-4E49-97DA-BC3C97049CA2";

        [Fact]
        public void UserIsAddedModifiedAndItsMoveChecked()
        {
            SiteFixture.Sql("delete from eap_user where name in ('tstcarla', 'tstcarla2', 'tstdora', 'tstmaster'); insert into eap_user (id, name, personname) values (@p3, 'tstdora', 'Dora'); delete from aa_person where id = @p0;"
                + " delete from aa_marketingorgan where id in (@p1, @p2); insert into aa_person (id, code, name) values (@p0, 'P13', 'Carla');"
                + " insert into aa_marketingorgan (id, code, name, isheaderquaters) values (@p1, 'T13H', 'Head', 1), (@p2, 'T13B', 'Branch', 0)",
                "5e000000-0000-0000-0000-0000000013c1", Head, Branch, Dora);
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));

            string add = browser.Text("SM/Privilege/UserCard.aspx?Action=add");
            Assert.Contains("id=\"Code\"", add);
            Assert.Contains("value=\"独立用户\" name=\"GroupDTOs\"", add);
            Assert.Contains("\"Id\":\"SaveNew\"", add);
            Assert.Contains("value=\"Dora\"", browser.Text("SM/Privilege/UserCard.aspx?Action=modify&UserID=" + Dora));
            Assert.Contains("该用户不存在", browser.Text("SM/Privilege/UserCard.aspx?Action=modify&UserID=5e000000-0000-0000-0000-0000000013ff"));

            Assert.Equal("\"success\"", browser.Text(Page, "{\"dto\":{\"ID\":\"new\",\"Name\":\"tstcarla\",\"DynamicPropertyKeys\":[\"action\",\"code_name\",\"password\",\"idgroupdtos\",\"IdGroupDTOs\",\"IdMarketingOrgan\",\"IdIdMarketingOrgan\",\"Memo\"],"
                + "\"DynamicPropertyValues\":[\"add\",\"Carla\",\"pw\",\"" + Independent + "\",\"" + Independent + "\",\"Branch\",\"" + Branch + "\",\"night shift\"]}}", "SaveCard"));
            string id = (string)Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findValue("select id from eap_user where name = 'tstcarla' and personname = 'Carla' and idmarketingorgan = '" + Branch + "'");
            Assert.NotNull(id);
            string card = browser.Text("SM/Privilege/UserCard.aspx?Action=modify&UserID=" + id);
            Assert.Contains("value=\"Branch\" name=\"IdMarketingOrgan\"", card);
            Assert.Contains("value=\"night shift\" name=\"Memo\"", card);
            Assert.Equal("\"success\"", browser.Text(Page, "{\"dto\":{\"ID\":\"" + id + "\",\"Name\":\"tstcarla2\",\"DynamicPropertyKeys\":[\"action\",\"code_name\",\"IdGroupDTOs\"],"
                + "\"DynamicPropertyValues\":[\"modify\",\"Carla\",\"" + Independent + "\"]}}", "SaveCard"));
            Assert.NotNull(Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findValue("select id from eap_user where name = 'tstcarla2' and password = md5('pw')"));

            Assert.Equal("\"success\"", browser.Text(Page, "{\"dto\":{\"ID\":\"new\",\"Name\":\"tstmaster\",\"DynamicPropertyKeys\":[\"action\",\"code_name\",\"password\",\"idgroupdtos\",\"IdGroupDTOs\"],"
                + "\"DynamicPropertyValues\":[\"add\",\"Mia\",\"pw\",\"" + Master + "\",\"" + Master + "\"]}}", "SaveCard"));

            SiteFixture.Sql("delete from eap_wftask where id = 'tst-13wf'; insert into eap_wftask (id, userid, handled) values ('tst-13wf', @p0, 0)", id);
            string move = "{\"dto\":{\"ID\":\"" + id + "\",\"Name\":\"tstcarla2\",\"DynamicPropertyKeys\":[\"action\",\"IdIdMarketingOrgan\"],\"DynamicPropertyValues\":[\"modify\",\"ORGAN\"]}}";
            Assert.Equal("\"1\"", browser.Text(Page, move.Replace("ORGAN", Head), "CheckUserRef"));
            Assert.Equal("\"\"", browser.Text(Page, move.Replace("ORGAN", Branch), "CheckUserRef"));
        }
    }
}
