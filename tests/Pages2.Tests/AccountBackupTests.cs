/*
 * Drives the carry-forward, backup and restore AjaxPro methods and the restore page against
 * account set 915, whose rows sit in a PostgreSQL database of their own. AccountSet resets that
 * set at the start of every test: it deletes earlier backup files and their rows, re-registers
 * 915, creates ufidat_t915 if absent and rebuilds its tables. Data runs scalar queries in that
 * database or the default one. Each test then checks the site's answers against what the databases
 * hold afterwards.
 */
using System.IO;
using System.Text.RegularExpressions;
using System.Web;
using Site.Tests;
using Ufida.T.EAP.Dal;
using Xunit;

namespace Pages2.Tests
{
    /// <summary>035 carry-forward and backup (CommonPage/CarryForward) and 045 restore (SM/BackUpRestore/RestoreChoose.aspx), on an account
    /// set whose data are in a database of its own (ufidat_t915): its restore never touches the system database the other tests use.</summary>
    [Collection("site")]
    public class AccountBackupTests
    {
        /// <summary>
        /// Each value is an AjaxPro type name, the page class and its compiled assembly joined by a
        /// comma; Pages.Ajax turns it into ajaxpro/&lt;type&gt;.ashx.
        /// </summary>
        private const string CarryForward = "CommonPage_CarryForward_CarryForward,App_Web_carryforward", Restore = "RestoreChoose,App_Web_restorechoose";
        /// <summary>
        /// The accountCode the carry-forward calls take: 915's code, name, eap_account id and data
        /// source, comma-separated, as inserted by AccountSet.
        /// </summary>
        private const string Account = "915,Acc915,91500000-0000-0000-0000-000000000915,ufidat_t915,0";

        /// <summary>Account set 915 with the periods 2991.12 (closed) and 2992.01, and three rows of its own.</summary>
        private static void AccountSet()
        {
            // The files must go before the eap_backup rows are deleted below, since those rows are
            // the only record of where they are; each path is backpath, backname and ".zip"
            // concatenated.
            foreach (System.Data.DataRow backup in DBSessionFactory.getDBSession().findDataTable("select backpath || backname || '.zip' from eap_backup where dsname = 'ufidat_t915'").Rows)
                File.Delete((string)backup[0]);
            // Removing 916 as well clears a set left by an earlier carry-forward run, which would
            // otherwise be reported as existing.
            SiteFixture.Sql("delete from eap_account where code in ('915', '916'); insert into eap_account (id, code, name, datasource, versiontype)"
                + " values ('91500000-0000-0000-0000-000000000915', '915', 'Acc915', 'ufidat_t915', 'VERSION_PRO'); delete from eap_backup where dsname = 'ufidat_t915'");
            // CREATE DATABASE fails on an existing name, so the database is made once and its
            // tables are rebuilt on every run instead.
            if (Data("select 1 from pg_database where datname = 'ufidat_t915'", DBSessionFactory.DefaultDataBase) == null)
                SiteFixture.Sql("create database ufidat_t915");
            // Period 1 (2991.12) is closed for both business and finance and period 2 is open; the
            // carry-forward test starts from period 1.
            Data("drop table if exists sm_period, t_rows; create table sm_period (id int, currentyear int, currentperiod int, begindate timestamp, enddate timestamp, bizclosed int, finclosed int);"
                + " insert into sm_period values (1, 2991, 12, '2991-12-01', '2991-12-31', 1, 1), (2, 2992, 1, '2992-01-01', '2992-01-31', 0, 0);"
                + " create table t_rows (name varchar(20)); insert into t_rows values ('a'), ('b'), ('c')");
        }

        /// <summary>
        /// Scalar query in the named database, ufidat_t915 unless another is given; the tests treat
        /// a null result as "no row".
        /// </summary>
        private static object Data(string sql, string database = "ufidat_t915")
        {
            // PostgreSQL refuses to drop a database that still has open connections, as the cancel
            // and restore steps need, so idle pooled ones are closed before every query.
            Npgsql.NpgsqlConnection.ClearAllPools();
            return DBSessionFactory.getDBSession(database).findValue(sql);
        }

        [Fact]
        public void CarryForwardMakesTheNextYearsAccountSetAndCancelDropsIt()
        {
            AccountSet();
            Browser browser = Pages.SignedIn();
            // The shared start of the StartPeriodCarryForward arguments; each call closes the
            // object with the new set's code and name.
            const string start = "{\"accountCode\":\"" + Account + "\",\"periodID\":\"1\",\"cfDetail\":\"false\",\"hiddenSale\":\"false\",\"hiddenStock\":\"false\",";
            Assert.Equal("true", browser.Ajax(CarryForward, "PeroidValidate", "{\"strOrinalAccount\":\"915,Acc915\",\"strOrinalAccountPeriod\":\"2991.12\"}"));

            // Reusing 915, the source set's own code, is refused, and GetStateMessage reports the
            // refusal.
            browser.Ajax(CarryForward, "StartPeriodCarryForward", start + "\"newAccountCode\":\"915\",\"newAccountName\":\"Again\"}");
            Assert.Equal("\"The account set 915 exists already.,False,True\"", browser.Ajax(CarryForward, "GetStateMessage"));
            browser.Ajax(CarryForward, "StartPeriodCarryForward", start + "\"newAccountCode\":\"916\",\"newAccountName\":\"Acc916\"}");
            Assert.Equal("\"Account set 916 begins at 2992.01,True,False\"", browser.Ajax(CarryForward, "GetStateMessage"));

            // The new set's database is named after the default database with "_916" appended, not
            // after ufidat_t915.
            string ds = DBSessionFactory.DefaultDataBase + "_916";
            // Only the open period is carried over, with all rows: currentperiod 1 concatenates as
            // "2992.1", and the count of a, b and c adds " 3".
            Assert.Equal("2992.1 3", Data("select string_agg(currentyear || '.' || currentperiod, ',') || ' ' || (select count(*) from t_rows) from sm_period", ds));
            Assert.Equal("true", browser.Ajax(CarryForward, "IsCarryPerioded", "{\"accNum\":\"915\"}"));
            // The carryfrom column links 916 to 915's id, and the cancel call below needs that id
            // in its accountInfo.
            string id = (string)Data("select id from eap_account where code = '916' and carryfrom = '91500000-0000-0000-0000-000000000915'", DBSessionFactory.DefaultDataBase);
            Assert.Equal("true", browser.Ajax(CarryForward, "ValidateCancelCarryForward", "{\"accountInfo\":\"916,Acc916," + id + "," + ds + "\"}"));
            // A successful cancel drops 916's database, and IsCarryPerioded then no longer reports
            // 915 as carried forward.
            Assert.Null(Data("select 1 from pg_database where datname = '" + ds + "'", DBSessionFactory.DefaultDataBase));
            Assert.Equal("false", browser.Ajax(CarryForward, "IsCarryPerioded", "{\"accNum\":\"915\"}"));
        }

        [Fact]
        public void ABackupIsRestoredFromTheListWithItsRows()
        {
            AccountSet();
            Browser browser = Pages.SignedIn();
            // Code 777 has no account set, so the call answers with a message and makes no backup.
            Assert.Contains("No account set keeps its data", browser.Ajax(CarryForward, "BackAccount", "{\"AccNum\":\"777\",\"AccName\":\"None\"}"));
            Assert.Equal("true", browser.Ajax(CarryForward, "BackAccount", "{\"AccNum\":\"915\",\"AccName\":\"Acc915\"}"));
            string backup = (string)Data("select backname from eap_backup where dsname = 'ufidat_t915'", DBSessionFactory.DefaultDataBase);
            // Two of the three rows are deleted after the backup, so a count back at 3 shows the
            // restore took effect.
            Data("delete from t_rows where name <> 'a'");

            const string path = "SM/BackUpRestore/RestoreChoose.aspx?name=915&flag=Restore";
            string page = browser.Text(path);
            // The radio value of the grid row for Acc915 and this backup name is the value posted
            // as RestorePlanGrid_selected.
            string row = Regex.Match(page, "value=\"(\\d+)\" /></td><td>Acc915</td><td>" + backup).Groups[1].Value;
            const string fields = "restore=rdoCoverAccount&ddlAccount=915&hiddenType=Server";
            // Posting without a selected row makes the page ask for a restore file; the expected
            // text comes from the same resource lookup.
            Assert.Contains("TalertOnServer('" + ResourceHelper.GetResourceValue("Account", "ChoiceRestorationFile") + "'", browser.PostBack(path, page, fields));
            Assert.Contains("TalertOnServer('" + ResourceHelper.GetResourceValue("Account", "RestorationSuccess") + "'",
                browser.PostBack(path, page, fields + "&RestorePlanGrid_selected=" + row));
            Assert.Equal(3, Data("select count(*) from t_rows"));
        }

        /// <summary>A backup path the call names is taken within the backup folder only; a folder outside it makes no backup.</summary>
        [Fact]
        public void BackAccountWritesOnlyInTheBackupFolder()
        {
            AccountSet();
            Browser browser = Pages.SignedIn();
            Assert.Equal("true", browser.Ajax(CarryForward, "BackAccount", "{\"AccNum\":\"915\",\"AccName\":\"Acc915\"}"));
            string folder = (string)Data("select backpath from eap_backup where dsname = 'ufidat_t915'", DBSessionFactory.DefaultDataBase);
            string json = "{\"AccNum\":\"915\",\"AccName\":\"Acc915\",\"backPath\":\"";

            // The system temp folder lies outside the backup folder, so the call answers with the
            // Account1455 message.
            Assert.Contains(ResourceHelper.GetResourceValue("Account", "Account1455"), browser.Ajax(CarryForward, "BackAccount", json + HttpUtility.JavaScriptStringEncode(Path.GetTempPath()) + "\"}"));
            Assert.Equal("true", browser.Ajax(CarryForward, "BackAccount", json + HttpUtility.JavaScriptStringEncode(folder) + "\"}"));
            // A single distinct backpath shows the refused call recorded no backup elsewhere.
            Assert.Equal(folder, Data("select string_agg(distinct backpath, ',') from eap_backup where dsname = 'ufidat_t915'", DBSessionFactory.DefaultDataBase));
        }

        [Fact]
        public void CheckFileAndDeleteBackupActOnTheBackupFile()
        {
            AccountSet();
            Browser browser = Pages.SignedIn();
            Assert.Equal("true", browser.Ajax(CarryForward, "BackAccount", "{\"AccNum\":\"915\",\"AccName\":\"Acc915\"}"));
            string backup = (string)Data("select backname from eap_backup where dsname = 'ufidat_t915'", DBSessionFactory.DefaultDataBase);
            string folder = (string)Data("select backpath from eap_backup where dsname = 'ufidat_t915'", DBSessionFactory.DefaultDataBase);
            // The path is escaped for a JSON string, since it may hold backslashes or quotes.
            string file = HttpUtility.JavaScriptStringEncode(Path.Combine(folder, backup + ".zip"));

            Assert.Equal("true", browser.Ajax(Restore, "CheckFile", "{\"fileName\":\"" + file + "\"}"));
            // CheckAccount reads the backup's account code back from the file in the folder.
            Assert.Equal("\"915\"", browser.Ajax(Restore, "CheckAccount", "{\"backPath\":\"" + folder + "\",\"fileName\":\"" + backup + "\"}"));
            Assert.Equal("true", browser.Ajax(Restore, "DeleteBackUp", "{\"backPath\":\"" + folder + "\",\"accountName\":\"Acc915\",\"backName\":\"" + backup + "\"}"));
            // After DeleteBackUp the zip file is gone and the eap_backup row has been removed.
            Assert.Equal("false", browser.Ajax(Restore, "CheckFile", "{\"fileName\":\"" + file + "\"}"));
            Assert.Null(Data("select 1 from eap_backup where dsname = 'ufidat_t915'", DBSessionFactory.DefaultDataBase));
        }
    }
}
