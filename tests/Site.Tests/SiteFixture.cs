/*
 * Shares one running site and a fixed set of users across the site collection. The constructor
 * walks up to the folder that holds scripts/start.sh, and starts the site with that script only
 * when nothing answers at Root. It then clears rows left by earlier runs and inserts the T901
 * account and two users, alice as admin and bob not. Dispose stops the site only if this fixture
 * started it. Test parallelization is off for the whole assembly, since every test shares these
 * rows and the one site.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using Ufida.T.EAP.Dal;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Site.Tests
{
    /// <summary>The started site (UFIDAT_SITE_URL, default http://127.0.0.1:8080/): started by scripts/start.sh --no-build when
    /// nothing answers there, and stopped after; and the rows the tests sign in with.</summary>
    public class SiteFixture : IDisposable
    {
        public const string Account = "T901", Password = "secret";
        public const string UserA = "tstalice", UserB = "tstbob", IdA = "5e000000-0000-0000-0000-0000000000a1", IdB = "5e000000-0000-0000-0000-0000000000b2";
        /// <summary>
        /// UFIDAT_SITE_URL overrides the address; either way Root ends in exactly one slash, so
        /// callers append relative paths to it.
        /// </summary>
        public static readonly string Root = (Environment.GetEnvironmentVariable("UFIDAT_SITE_URL") ?? "http://127.0.0.1:8080/").TrimEnd('/') + "/";
        private readonly string repo;
        /// <summary>
        /// True only when the constructor started the site, so Dispose leaves running a site it
        /// found already running.
        /// </summary>
        private readonly bool started;

        public SiteFixture()
        {
            repo = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(repo, "scripts", "start.sh")))
                repo = Path.GetDirectoryName(repo.TrimEnd('/'));
            if (!Answers())
            {
                Run("--no-build");
                started = true;
            }
            // Deletes by the fixed ids, the account code and the TST prefix, so every run starts
            // from the same rows.
            Sql("delete from eap_user where id in (@p0, @p1); delete from eap_account where code = @p2; delete from eap_menu where code like 'TST%';"
                + " delete from eap_functionlist where menucode like 'TST%'; delete from eap_mutexcontent where functiontag like 'TST%';"
                + " delete from eap_oftenusingfunc where userid in (@p0, @p1); delete from eap_history where userid in (@p0, @p1);"
                + " delete from eap_messagebox where userid in (@p0, @p1); delete from eap_usefunctionlog where userid in (@p0, @p1)", IdA, IdB, Account);
            Sql("insert into eap_account (id, code, name, datasource, versiontype) values (@p0, @p1, 'Test account', 'ufidat', 'VERSION_PRO')", Guid.NewGuid().ToString(), Account);
            // Both users get the md5 of the shared password, computed in SQL; alice is inserted
            // with isadmin 1 and bob with 0.
            Sql("insert into eap_user (id, name, personname, password, isadmin) values (@p0, @p1, 'Alice', md5(@p4), 1), (@p2, @p3, 'Bob', md5(@p4), 0)", IdA, UserA, IdB, UserB, Password);
        }

        public static void Sql(string sql, params object[] values)
        {
            DBSession session = DBSessionFactory.getDBSession();
            for (int i = 0; i < values.Length; i++)
                session.addParamenter("@p" + i, values[i]);
            session.executeNonQuery(sql);
        }

        public void Dispose()
        {
            if (started)
                Run("stop");
        }

        /// <summary>
        /// Any HTTP reply, even an error status, counts as the site answering. A WebException that
        /// carries a response returns true; one without a response returns false.
        /// </summary>
        private static bool Answers()
        {
            try
            {
                using (WebRequest.Create(Root + "checkcode.aspx").GetResponse())
                    return true;
            }
            catch (WebException e)
            {
                return e.Response != null;
            }
        }

        private void Run(string argument)
        {
            // Runs the start script with bash from the repository root, and fails the fixture
            // unless the script exits with 0.
            var start = new ProcessStartInfo("bash", "scripts/start.sh " + argument) { WorkingDirectory = repo, UseShellExecute = false };
            using (Process process = Process.Start(start))
            {
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
        }
    }

    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<SiteFixture>
    {
    }
}
