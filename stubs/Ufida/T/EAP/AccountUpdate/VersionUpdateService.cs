// Stand-in for the platform's account upgrade service (implements Ufida.T.EAP.AccountUpdate.IVersionUpdate): the installed version is
// the appSetting "ProductVersion"; a backup file is known by the row IBack.InsertBackup wrote for it (eap_backup, path = backpath +
// backname) and the account set of that row (eap_account). Restoring a SQL Server backup is not to be had: the database is PostgreSQL.
using System;
using System.Configuration;
using System.Data;
using System.IO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.EAP.AccountUpdate
{
    public class VersionUpdateService : IVersionUpdate
    {
        private UserInfo user;

        public void SetUserInfo(UserInfo user)
        {
            this.user = user;
        }

        public string GetCurProductVersionNum()
        {
            return ConfigurationManager.AppSettings["ProductVersion"] ?? "";
        }

        public BackupFileAdditionalInfo GetBackupFileAdditionalInfo(string path)
        {
            if (!File.Exists(path))
                return null;
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("path", path);
            DataTable rows = session.findDataTable("select a.id, a.code, a.name, a.datasource, a.versiontype, a.versionno from eap_backup b"
                + " join eap_account a on a.datasource = b.dsname where b.backpath || b.backname = @path");
            if (rows.Rows.Count == 0)
                return null;
            DataRow row = rows.Rows[0];
            return new BackupFileAdditionalInfo
            {
                AccountId = Guid.TryParse(row["id"] as string, out Guid id) ? id : Guid.Empty,
                AccountNum = row["code"] as string,
                AccountName = row["name"] as string,
                DsName = row["datasource"] as string,
                AccountPath = Path.GetDirectoryName(path),
                Version = row["versiontype"] as string,
                VersionNum = row["versionno"] as string ?? ""
            };
        }

        /// <summary>1 when the file is a backup of a known account set, else 0.</summary>
        public int CheckFileIsValidate(string path)
        {
            return GetBackupFileAdditionalInfo(path) == null ? 0 : 1;
        }

        public bool CheckHasDoubleAccount(BackupFileAdditionalInfo info)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("code", info.AccountNum ?? "");
            return session.getCount("eap_account", "code = @code") > 0;
        }

        public string AccountVersionUpdate(string path)
        {
            throw new NotSupportedException("SQL Server database restore is not available: the database server is PostgreSQL");
        }

        public AccountStruct AccountVersionUpdateCreate(string path)
        {
            throw new NotSupportedException("SQL Server database restore is not available: the database server is PostgreSQL");
        }
    }
}
