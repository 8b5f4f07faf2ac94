/*
 * Checks that the upgrade page refuses a direct upgrade for an account whose versiontype is not
 * the one it upgrades, and that it reports the refusal text through its ajax message call. The
 * test seeds the account and every SysManage resource the page reads, signs in, and opens the page
 * for that account. It then calls DirectUpgrade and GetUpgradeMessage through the ajax handler in
 * that order, and removes the account at the end.
 */
using Site.Tests;
using Xunit;

namespace Pages4.Tests
{
    /// <summary>054's account upgrade (SM/SetupAccount/VersionUpdate/VersionUpgrade.aspx): the upgrade rule stays in force.</summary>
    [Collection("site")]
    public class VersionUpgradeTests
    {
        [Fact]
        public void AnAccountSetOfAnotherProductIsNotUpgraded()
        {
            // Each resource key gets its own name as its value, so the page has a text for every
            // label it shows; only CannotUpgradeTip is given the text the message call must echo
            // back.
            SiteFixture.Sql("delete from eap_account where code = 'T054'; insert into eap_account (id, code, name, datasource, versiontype, versionno)"
                + " values ('a0540000-0000-0000-0000-000000000001', 'T054', 'Upgrade test', 'ufidat054', 'TONGCAIWU', '11.300.000.0000');"
                + " delete from eap_resource where module = 'SysManage' and key = any(@p0); insert into eap_resource (module, key, value) select 'SysManage', k, k from unnest(@p0) k;"
                + " update eap_resource set value = 'cannot upgrade' where module = 'SysManage' and key = 'CannotUpgradeTip'", (object)new[] { "VersionUpgradeTitle",
                "DirectUpgradeTip", "CurrentUpgradeAccTip", "SelectBackupFileToUpgrade", "SelectPath", "Attention", "OnlySelectFileInServer", "SeeHelpFile", "UpgradeNow",
                "Cancel", "CannotUpgradeTip" });
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));
            Assert.Contains("054 Upgrade test", browser.Text("SM/SetupAccount/VersionUpdate/VersionUpgrade.aspx?dsname=ufidat054&accname=Upgrade%20test&accnum=54"));

            const string page = "ajaxpro/Ufida.T.SM.Upgrade.LANVAVIA.VersionUpgrade,App_Web_versionupgrade.ashx";
            // DirectUpgrade's own answer is not checked: the test only checks the message read
            // afterwards, which must be the seeded tip wrapped in JSON quotes.
            browser.Text(page, "{\"backupPath\":\"\",\"isBackupAccount\":false}", "DirectUpgrade");
            Assert.Equal("\"cannot upgrade\"", browser.Text(page, "{}", "GetUpgradeMessage"));
            SiteFixture.Sql("delete from eap_account where code = 'T054'");
        }
    }
}
