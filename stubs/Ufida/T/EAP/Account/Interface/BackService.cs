// Stand-in implementation of the back-office service (IBack): the print settings are rows of eap_printadditionalinfo; an account
// set's database (its data source, a database of the data stand-in's server) is backed up with pg_dump into "<path>.zip", which
// holds the dump and the account set's description, and restored from it with pg_restore into a database made anew. The system
// database (the one the connection string names: the account catalogue, users, backups) is never dropped or restored over.
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Xml.Serialization;
using Npgsql;
using Ufida.T.EAP.AccountUpdate;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;

namespace Ufida.T.EAP.Account.Interface
{
    public class BackService : IBack
    {
        private const string DumpEntry = "account.dump", InfoEntry = "account.xml";

        /// <summary>The setting's value and state (1 in use).</summary>
        public UFTable GetPrintAdditionalInfo(string code)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@code", code);
            return new UFTable(session.findDataTable("select value, state from eap_printadditionalinfo where code = @code"));
        }

        public System.Data.DataTable GetConfigTable()
        {
            return Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findDataTable("select islocal as \"IsLocal\", databaseserver as \"DatabaseServer\" from eap_backupconfig");
        }

        /// <summary>Writes "path.zip" (a backup of the same name, made within the same second, is replaced): the dump of the account set's
        /// database and the account set it belongs to. No message: the disk
        /// space is not measured beforehand (a full disk fails the dump).</summary>
        public System.Collections.Generic.List<string> BackupDatabaseWithImpersonation(string dsName, string path, string name)
        {
            BackupFileAdditionalInfo info = Describe(dsName);
            info.AccountPath = Path.GetDirectoryName(path);
            try
            {
                using (ZipArchive zip = new ZipArchive(File.Create(path + ".zip"), ZipArchiveMode.Create))
                {
                    using (Stream entry = zip.CreateEntry(InfoEntry).Open())
                        new XmlSerializer(typeof(BackupFileAdditionalInfo)).Serialize(entry, info);
                    using (Stream entry = zip.CreateEntry(DumpEntry).Open())
                        Run("pg_dump", "-Fc", dsName, null, entry);
                }
            }
            catch
            {
                File.Delete(path + ".zip");
                throw;
            }
            return new System.Collections.Generic.List<string>();
        }

        public void InsertBackup(string dsName, System.DateTime backupDate, string accountName, string name, string path, string remark)
        {
            Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            session.addParamenter("@ds", dsName);
            session.addParamenter("@date", backupDate);
            session.addParamenter("@accname", accountName);
            session.addParamenter("@name", name);
            session.addParamenter("@path", path);
            session.addParamenter("@remark", remark);
            session.executeNonQuery("insert into eap_backup (dsname, backdate, accname, backname, backpath, remark) values (@ds, @date, @accname, @name, @path, @remark)");
        }

        public UFTable GetBackupFileAsDBName(string dsName)
        {
            Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            session.addParamenter("@ds", dsName ?? "");
            return new UFTable(session.findDataTable(BackupColumns + " where dsname = @ds order by backdate desc"));
        }

        /// <summary>Every backup (the filter names none).</summary>
        public UFTable GetBackupFile(string filter)
        {
            return new UFTable(Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findDataTable(BackupColumns + " order by backdate desc"));
        }

        private const string BackupColumns = "select backname as \"BackName\", backpath as \"BackPath\", backdate as \"backDate\", remark as \"Remark\", accname as \"cAcc_Name\" from eap_backup";

        /// <summary>Forgets the backup and deletes its file.</summary>
        public void DeleteBackup(string backPath, string accountName, string backName)
        {
            Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            session.addParamenter("@path", backPath);
            session.addParamenter("@name", backName);
            session.executeNonQuery("delete from eap_backup where backpath = @path and backname = @name");
            string file = Path.Combine(backPath, backName + ".zip");
            if (File.Exists(file))
                File.Delete(file);
        }

        /// <summary>The backup settings are eap_backupconfig's: nothing to load.</summary>
        public void GetPathConfig()
        {
        }

        /// <summary>Restores the backup "file.zip" over the database (the name is the backup's).</summary>
        public void RestoreDatabaseForRestoration(string dsName, string file, string name)
        {
            Restore(dsName, file + ".zip");
        }

        public void RestoreDatabaseWithoutDel(string dsName, string file, string name)
        {
            Restore(dsName, file + ".zip");
        }

        /// <summary>Restores the backup "file.zip" into the database (path is the account sets' folder: the server keeps the data).</summary>
        public void RestoreDatabaseForWebCreate(string dsName, string path, string file, string name)
        {
            Restore(dsName, file + ".zip");
        }

        /// <summary>Restores the uploaded backup into the database and records the account set as a new one (asNew) or renames the
        /// account set of that number.</summary>
        public void RestoreDatabaseForCreate(string dsName, System.IO.Stream file, string name, string accountNum, string accountName, bool asNew)
        {
            BackupFileAdditionalInfo info;
            using (var zip = new ZipArchive(file, ZipArchiveMode.Read, true))
            {
                info = ReadInfo(zip);
                using (Stream dump = zip.GetEntry(DumpEntry).Open())
                    Restore(dsName, dump);
            }
            info.AccountNum = accountNum;
            info.AccountName = accountName;
            info.DsName = dsName;
            var accounts = new Ufida.T.EAP.CommonInterface.SystemManagement.AccountService();
            if (asNew)
            {
                info.AccountId = Guid.NewGuid();
                accounts.CreateAccount(info);
            }
            else
                accounts.UpdateAccount(accountNum, info);
        }

        /// <summary>The account set a backup "path" (a .zip) holds; null when there is no such file.</summary>
        internal static BackupFileAdditionalInfo ReadInfo(string path)
        {
            if (!File.Exists(path))
                return null;
            using (ZipArchive zip = ZipFile.OpenRead(path))
                return ReadInfo(zip);
        }

        private static BackupFileAdditionalInfo ReadInfo(ZipArchive zip)
        {
            ZipArchiveEntry entry = zip.GetEntry(InfoEntry);
            if (entry == null || zip.GetEntry(DumpEntry) == null)
                throw new InvalidDataException("not a backup of an account set");
            using (Stream stream = entry.Open())
                return (BackupFileAdditionalInfo)new XmlSerializer(typeof(BackupFileAdditionalInfo)).Deserialize(stream);
        }

        /// <summary>The account set whose data source the database is (eap_account), with the edition and version it was made in.</summary>
        private static BackupFileAdditionalInfo Describe(string dsName)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@ds", dsName ?? "");
            System.Data.DataTable rows = session.findDataTable("select id, code, name, versiontype, versionno from eap_account where datasource = @ds order by code");
            if (rows.Rows.Count == 0)
                throw new ArgumentException("No account set keeps its data in the database '" + dsName + "'.");
            System.Data.DataRow row = rows.Rows[0];
            return new BackupFileAdditionalInfo
            {
                AccountId = Guid.TryParse(row["id"] as string, out Guid id) ? id : Guid.Empty,
                AccountNum = row["code"] as string,
                AccountName = row["name"] as string,
                DsName = dsName,
                Version = row["versiontype"] as string,
                VersionNum = row["versionno"] as string ?? ""
            };
        }

        internal static void Restore(string dsName, string zipPath)
        {
            if (!File.Exists(zipPath))
                throw new FileNotFoundException("The backup file is not there: " + zipPath);
            using (ZipArchive zip = ZipFile.OpenRead(zipPath))
            {
                ReadInfo(zip);
                using (Stream dump = zip.GetEntry(DumpEntry).Open())
                    Restore(dsName, dump);
            }
        }

        /// <summary>Makes the database anew (the sessions on it are ended first) and restores the dump into it.</summary>
        private static void Restore(string dsName, Stream dump)
        {
            DropDatabase(dsName);
            using (NpgsqlConnection connection = ServerConnection())
            using (var command = new NpgsqlCommand("create database " + Quote(dsName), connection))
                command.ExecuteNonQuery();
            Run("pg_restore", "--no-owner --exit-on-error -d " + Quote(dsName), dsName, dump, null);
        }

        /// <summary>Drops an account set's database; the system database is refused.</summary>
        internal static void DropDatabase(string dsName)
        {
            if (string.IsNullOrEmpty(dsName) || string.Equals(dsName, DBSessionFactory.DefaultDataBase, StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException("The database '" + dsName + "' is the system database, not an account set's own: it is not replaced.");
            NpgsqlConnection.ClearAllPools();
            using (NpgsqlConnection connection = ServerConnection())
            {
                using (var command = new NpgsqlCommand("select pg_terminate_backend(pid) from pg_stat_activity where datname = @ds and pid <> pg_backend_pid()", connection))
                {
                    command.Parameters.AddWithValue("ds", dsName);
                    command.ExecuteNonQuery();
                }
                using (var command = new NpgsqlCommand("drop database if exists " + Quote(dsName), connection))
                    command.ExecuteNonQuery();
            }
        }

        private static NpgsqlConnection ServerConnection()
        {
            var builder = new NpgsqlConnectionStringBuilder(DBSessionFactory.ConnectionString) { Database = "postgres", Pooling = false };
            var connection = new NpgsqlConnection(builder.ConnectionString);
            connection.Open();
            return connection;
        }

        private static string Quote(string name)
        {
            return "\"" + name.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>Runs a PostgreSQL client program on the database of the data stand-in's server, with input and output streams.</summary>
        private static void Run(string program, string arguments, string dsName, Stream input, Stream output)
        {
            var builder = new NpgsqlConnectionStringBuilder(DBSessionFactory.ConnectionString);
            var start = new ProcessStartInfo(program, arguments)
            {
                UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true
            };
            start.EnvironmentVariables["PGHOST"] = builder.Host;
            start.EnvironmentVariables["PGPORT"] = builder.Port.ToString();
            start.EnvironmentVariables["PGUSER"] = builder.Username;
            start.EnvironmentVariables["PGPASSWORD"] = builder.Password ?? "";
            start.EnvironmentVariables["PGDATABASE"] = dsName;
            using (Process process = Process.Start(start))
            {
                var error = process.StandardError.ReadToEndAsync();
                var copied = System.Threading.Tasks.Task.Run(() => process.StandardOutput.BaseStream.CopyTo(output ?? Stream.Null));
                if (input != null)
                    input.CopyTo(process.StandardInput.BaseStream);
                process.StandardInput.Close();
                copied.Wait();
                process.WaitForExit();
                if (process.ExitCode != 0)
                    throw new IOException(program + " " + dsName + ": " + error.Result.Trim());
            }
        }
    }
}
