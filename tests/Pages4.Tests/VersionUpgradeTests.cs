/*
 * Opens the version upgrade page for account sets inserted by SQL, then calls the page's ajax
 * methods DirectUpgrade and GetUpgradeMessage and checks the message and the stored version
 * number. Texts puts the page's resource texts in place before a page opens, with the refusal tip
 * set to a known text. Each test deletes its account rows before and after itself. The second test
 * signs in two sessions on different account sets to show that each session's upgrade acts on the
 * account set that session opened the page for.
 */
using Site.Tests;
using Ufida.T.EAP.Dal;
using Xunit;

namespace Pages4.Tests
{
    /// <summary>054's account upgrade (SM/SetupAccount/VersionUpdate/VersionUpgrade.aspx): the upgrade rule stays in force, on the account set
    /// each session opened the page for.</summary>
    [Collection("site")]
    public class VersionUpgradeTests
    {
        /// <summary>
        /// The page's ajax handler; its calls act on the page state of the session that sends them.
        /// </summary>
        private const string Page = "ajaxpro/Ufida.T.SM.Upgrade.LANVAVIA.VersionUpgrade,App_Web_versionupgrade.ashx";

        private static void Texts()
        {
            SiteFixture.Sql("delete from eap_resource where module = 'SysManage' and key = any(@p0); insert into eap_resource (module, key, value) select 'SysManage', k, k from unnest(@p0) k;"
                + " update eap_resource set value = 'cannot upgrade' where module = 'SysManage' and key = 'CannotUpgradeTip'", (object)new[] { "VersionUpgradeTitle",
                "DirectUpgradeTip", "CurrentUpgradeAccTip", "SelectBackupFileToUpgrade", "SelectPath", "Attention", "OnlySelectFileInServer", "SeeHelpFile", "UpgradeNow",
                "Cancel", "CannotUpgradeTip" });
        }

        /// <summary>
        /// The account set is stored with version type TONGCAIWU, and an upgrade of it started from
        /// a default sign-in is refused.
        /// </summary>
        [Fact]
        public void AnAccountSetOfAnotherProductIsNotUpgraded()
        {
            SiteFixture.Sql("delete from eap_account where code = 'T054'; insert into eap_account (id, code, name, datasource, versiontype, versionno)"
                + " values ('a0540000-0000-0000-0000-000000000001', 'T054', 'Upgrade test', 'ufidat054', 'TONGCAIWU', '11.300.000.0000')");
            Texts();
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));
            // The page's header shows the number posted as accnum padded to three digits, so 54 is
            // shown as "054", followed by the account name.
            Assert.Contains("054 Upgrade test", browser.Text("SM/SetupAccount/VersionUpdate/VersionUpgrade.aspx?dsname=ufidat054&accname=Upgrade%20test&accnum=54"));

            // DirectUpgrade's own answer isn't checked; the outcome is read from
            // GetUpgradeMessage.
            browser.Text(Page, "{\"backupPath\":\"\",\"isBackupAccount\":false}", "DirectUpgrade");
            Assert.Equal("\"cannot upgrade\"", browser.Text(Page, "{}", "GetUpgradeMessage"));
            SiteFixture.Sql("delete from eap_account where code = 'T054'");
        }

        /// <summary>Each session upgrades the account set it opened the page for, with its own user's product, whoever opened the page after.</summary>
        [Fact]
        public void EachSessionUpgradesTheAccountSetItOpened()
        {
            // Account set 954 has version type TONGYINGWU and no version number.
            SiteFixture.Sql("delete from eap_account where code in ('T054', '954'); insert into eap_account (id, code, name, datasource, versiontype, versionno) values"
                + " ('a0540000-0000-0000-0000-000000000001', 'T054', 'Upgrade test', 'ufidat054', 'TONGCAIWU', '11.300.000.0000'),"
                + " ('a0540000-0000-0000-0000-000000000954', '954', 'Acc954', 'ufidat_t954', 'TONGYINGWU', null)");
            Texts();
            var own = new Browser();
            // This session signs in to account set 954 directly through the login form; Close
            // releases the response that is not read.
            own.Send("login.aspx", "account=954&userName=" + SiteFixture.UserA + "&password=" + SiteFixture.Password + "&loginDate=2026-03-15").Close();
            var other = new Browser();
            Assert.True(other.SignIn(SiteFixture.UserA, SiteFixture.Password));
            Assert.Contains("954 Acc954", own.Text("SM/SetupAccount/VersionUpdate/VersionUpgrade.aspx?dsname=ufidat_t954&accname=Acc954&accnum=954"));
            // The second session opens the page for the other account set after the first session
            // has opened its own.
            Assert.Contains("054 Upgrade test", other.Text("SM/SetupAccount/VersionUpdate/VersionUpgrade.aspx?dsname=ufidat054&accname=Upgrade%20test&accnum=54"));

            // The first session's upgrade still acts on 954, the set it opened, although the other
            // session opened a page later.
            own.Text(Page, "{\"backupPath\":\"\",\"isBackupAccount\":false}", "DirectUpgrade");
            Assert.StartsWith("\"升级成功", own.Text(Page, "{}", "GetUpgradeMessage"));
            // After the upgrade, 954's version number is written.
            Assert.Equal("0.000.000.0000", DBSessionFactory.getDBSession().findValue("select versionno from eap_account where code = '954'"));
            SiteFixture.Sql("delete from eap_account where code in ('T054', '954')");
        }
    }
}
