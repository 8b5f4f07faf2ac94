/*
 * Signs in to account set 947, whose data live in a PostgreSQL database of their own, and checks
 * three tools against it: the direct upgrade's backup-path checks and version stamp, the
 * performance check's database report, and account clearing, which ends that account set's
 * sessions. SignedInTo947 must run first in each test, since it rewrites the eap_account row,
 * creates the database only when pg_database lacks it, rebuilds its two-row sm_period table and
 * logs a fresh browser in.
 */
using System.IO;
using Site.Tests;
using Ufida.T.EAP.Dal;
using Xunit;

namespace Pages3.Tests
{
    /// <summary>054 direct upgrade (SM/SetupAccount/VersionUpdate/VersionUpgrade.aspx), 074 Tool/PerformanceCheck.aspx and 076
    /// Tool/accountclear.aspx, signed in to account set 947 (edition TONGYINGWU), whose data are in a database of its own.</summary>
    [Collection("site")]
    public class AccountToolsTests
    {
        /// <summary>
        /// Ajax endpoint of the upgrade page; the method name is passed separately on each call.
        /// </summary>
        private const string Upgrade = "ajaxpro/Ufida.T.SM.Upgrade.LANVAVIA.VersionUpgrade,App_Web_versionupgrade.ashx";

        private static Browser SignedInTo947()
        {
            SiteFixture.Sql("delete from eap_account where code = '947'; insert into eap_account (id, code, name, datasource, versiontype)"
                + " values ('94700000-0000-0000-0000-000000000947', '947', 'Acc947', 'ufidat_t947', 'TONGYINGWU')");
            // The database is created only when missing, since CREATE DATABASE fails on an
            // existing one.
            if (DBSessionFactory.getDBSession().findValue("select 1 from pg_database where datname = 'ufidat_t947'") == null)
                SiteFixture.Sql("create database ufidat_t947");
            // Two period rows, which the performance check reports as "2 periods".
            DBSessionFactory.getDBSession("ufidat_t947").executeNonQuery("drop table if exists sm_period; create table sm_period (id int); insert into sm_period values (1), (2)");
            var browser = new Browser();
            browser.Send("login.aspx", "account=947&userName=" + SiteFixture.UserA + "&password=" + SiteFixture.Password + "&loginDate=2026-03-15").Close();
            return browser;
        }

        /// <summary>The upgrade takes its product from the edition of the session's user (TONGYINGWU), the account set's own.</summary>
        [Fact]
        public void DirectUpgradeStampsTheInstalledVersionAfterTheBackupPathChecks()
        {
            Browser browser = SignedInTo947();
            // Emptying the backup configuration leaves the path sent in each call as the one
            // checked.
            SiteFixture.Sql("delete from eap_backupconfig");
            Assert.Contains("947 Acc947", browser.Text("SM/SetupAccount/VersionUpdate/VersionUpgrade.aspx?dsname=ufidat_t947&accname=Acc947&accnum=947"));
            string folder = Path.GetTempPath(), missing = Path.Combine(folder, "no-such-folder-947") + "/";

            // An existing folder passes the check and the method returns JSON null; a missing
            // folder returns resource Account1464 as a JSON string.
            Assert.Equal("null", browser.Text(Upgrade, "{\"path\":\"" + folder + "\"}", "CheckBackupPath"));
            Assert.Equal("\"" + ResourceHelper.GetResourceValue("Account", "Account1464") + "\"", browser.Text(Upgrade, "{\"path\":\"" + missing + "\"}", "CheckBackupPath"));
            // Upgrading with a backup into the missing folder fails: the message becomes
            // Account1455 and versionno stays NULL.
            browser.Text(Upgrade, "{\"backupPath\":\"" + missing + "\",\"isBackupAccount\":true}", "DirectUpgrade");
            Assert.Equal("\"" + ResourceHelper.GetResourceValue("Account", "Account1455") + "\"", browser.Text(Upgrade, "{}", "GetUpgradeMessage"));
            Assert.Equal(System.DBNull.Value, DBSessionFactory.getDBSession().findValue("select versionno from eap_account where code = '947'"));

            // Without a backup the missing folder no longer matters, the upgrade succeeds and
            // stamps versionno.
            browser.Text(Upgrade, "{\"backupPath\":\"" + folder + "\",\"isBackupAccount\":false}", "DirectUpgrade");
            Assert.StartsWith("\"升级成功", browser.Text(Upgrade, "{}", "GetUpgradeMessage"));
            Assert.Equal("0.000.000.0000", DBSessionFactory.getDBSession().findValue("select versionno from eap_account where code = '947'"));
        }

        [Fact]
        public void PerformanceCheckTimesTheSignedInAccountSetsDatabase()
        {
            string page = SignedInTo947().Text("Tool/PerformanceCheck.aspx");
            Assert.Contains("<td>Account set database</td>", page);
            Assert.Contains("ufidat_t947: 2 periods", page);
            Assert.Contains("<td>Backup folder</td>", page);
            // An unsigned browser is sent to the login page instead.
            Assert.Contains("login.aspx", new Browser().Text("Tool/PerformanceCheck.aspx"));
        }

        [Fact]
        public void AccountClearSignsOutTheSessionsOfTheAccountSetItNames()
        {
            Browser browser = SignedInTo947();
            Assert.Contains("No account set has the number 999.", new Browser().Text("Tool/accountclear.aspx?account=999"));
            // Before clearing, the signed-in browser still reaches the page; afterwards it gets
            // the login page.
            Assert.Contains("ufidat_t947", browser.Text("Tool/PerformanceCheck.aspx"));

            Assert.Contains("Account set 947: ", new Browser().Text("Tool/accountclear.aspx?account=947"));
            Assert.Contains("login.aspx", browser.Text("Tool/PerformanceCheck.aspx"));
        }
    }
}
