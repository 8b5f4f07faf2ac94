// Stand-in for the platform's back-office settings service (Ufida.T.EAP.Account.Interface.IBack).
using Ufida.T.EAP.Data;

namespace Ufida.T.EAP.Account.Interface
{
    public interface IBack
    {
        /// <summary>The backups (of an account set's database, or all): columns BackName, BackPath, backDate, Remark, cAcc_Name.</summary>
        UFTable GetBackupFileAsDBName(string dsName);
        UFTable GetBackupFile(string filter);
        void DeleteBackup(string backPath, string accountName, string backName);
        void GetPathConfig();
        /// <summary>SQL Server restores of an account set's database from a backup file.</summary>
        void RestoreDatabaseForRestoration(string dsName, string file, string name);
        void RestoreDatabaseWithoutDel(string dsName, string file, string name);
        void RestoreDatabaseForWebCreate(string dsName, string path, string file, string name);
        void RestoreDatabaseForCreate(string dsName, System.IO.Stream file, string name, string accountNum, string accountName, bool asNew);
        /// <summary>The backup settings (columns IsLocal, DatabaseServer).</summary>
        System.Data.DataTable GetConfigTable();
        System.Collections.Generic.List<string> BackupDatabaseWithImpersonation(string dsName, string path, string name);
        void InsertBackup(string dsName, System.DateTime backupDate, string accountName, string name, string path, string remark);
        UFTable GetPrintAdditionalInfo(string code);
    }
}
