using Site.Tests;
using Xunit;

namespace Pages3.Tests
{
    /// <summary>048 GZQ/sendinvitation.aspx: the list of users to invite, its rows coming by AjaxGetDataSource.</summary>
    [Collection("site")]
    public class InvitationListTests
    {
        /// <summary>The grid shows its columns before any row is bound (the mobile editor and the invite link among them), and a user's
        /// row names the groups the user belongs to.</summary>
        [Fact]
        public void GridShowsItsColumnsAndARowNamesTheUsersGroups()
        {
            SiteFixture.Sql("delete from eap_usergroup where groupid in ('tst14-g1', 'tst14-g2'); delete from eap_group where id in ('tst14-g1', 'tst14-g2');"
                + " insert into eap_group (id, name) values ('tst14-g1', 'Sales'), ('tst14-g2', 'Buyers');"
                + " insert into eap_usergroup (userid, groupid) values (@p0, 'tst14-g1'), (@p0, 'tst14-g2')", SiteFixture.IdB);
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));

            string page = browser.Text("GZQ/sendinvitation.aspx");
            Assert.Contains("<th field=\"usergroup\" width=\"175px\" readonly kind=\"TongColumn\">所属用户组</th>", page);
            Assert.Contains("kind=\"LinkColumn\" linktext=\"邀请\" onclientclick=\"singleInvite\">状态</th>", page);
            Assert.Contains("\"useraccount\":\"tstbob\",\"username\":\"Bob\",\"usergroup\":\"Buyers,Sales\"",
                browser.Text("ajaxpro/SendInvitation,App_Web_sendinvitation.ashx", "{}", "AjaxGetDataSource"));
        }
    }
}
