// Stand-in implementation of the back-office settings service (IBack): the print settings are rows of eap_printadditionalinfo.
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;

namespace Ufida.T.EAP.Account.Interface
{
    public class BackService : IBack
    {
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

        /// <summary>SQL Server's backup (under a Windows identity) is not to be had here: the database server is PostgreSQL.</summary>
        public System.Collections.Generic.List<string> BackupDatabaseWithImpersonation(string dsName, string path, string name)
        {
            throw new System.NotSupportedException("SQL Server database backup is not available: the database server is PostgreSQL");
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

        /// <summary>Forgets the backup (its file is the database server's).</summary>
        public void DeleteBackup(string backPath, string accountName, string backName)
        {
            Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            session.addParamenter("@path", backPath);
            session.addParamenter("@name", backName);
            session.executeNonQuery("delete from eap_backup where backpath = @path and backname = @name");
        }

        /// <summary>The backup settings are eap_backupconfig's: nothing to load.</summary>
        public void GetPathConfig()
        {
        }

        public void RestoreDatabaseForRestoration(string dsName, string file, string name) { throw NoSqlServer(); }
        public void RestoreDatabaseWithoutDel(string dsName, string file, string name) { throw NoSqlServer(); }
        public void RestoreDatabaseForWebCreate(string dsName, string path, string file, string name) { throw NoSqlServer(); }
        public void RestoreDatabaseForCreate(string dsName, System.IO.Stream file, string name, string accountNum, string accountName, bool asNew) { throw NoSqlServer(); }

        private static System.Exception NoSqlServer()
        {
            return new System.NotSupportedException("SQL Server database restore is not available: the database server is PostgreSQL");
        }
    }
}
