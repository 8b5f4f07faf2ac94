/*
 * Calls the login page's AjaxPro ChangePassword for a system user whose password is stored as an
 * MD5 hash. It checks that a change needs the right old password and that the new password then
 * signs in.
 */
using Site.Tests;
using Xunit;

namespace Pages3.Tests
{
    [Collection("site")]
    public class ChangePasswordTests
    {
        private const string Page = "ajaxpro/CommonPage_Login_Images_ChangePassword,App_Web_changepassword.ashx";

        [Fact]
        public void SystemPasswordChangesOnlyWithTheOldOne()
        {
            SiteFixture.Sql("delete from eap_user where name = 'tstcarol'; insert into eap_user (id, name, personname, password) values ('5e000000-0000-0000-0000-0000000000c3', 'tstcarol', 'Carol', md5('old'))");
            var browser = new Browser();

            Assert.Equal("true", browser.Text(Page, "{\"UserName\":\"tstcarol\",\"OldPassword\":\"old\",\"NewPassword\":\"new\",\"AccountNum\":\"000\"}", "ChangePassword"));
            // After the first change the old password no longer matches, so a second attempt with
            // it returns false.
            Assert.Equal("false", browser.Text(Page, "{\"UserName\":\"tstcarol\",\"OldPassword\":\"old\",\"NewPassword\":\"other\",\"AccountNum\":\"\"}", "ChangePassword"));
            Assert.True(browser.SignIn("tstcarol", "new"));
        }
    }
}
