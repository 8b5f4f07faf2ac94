// Stand-in for the platform's account upgrade service (implements Ufida.T.EAP.AccountUpdate.IVersionUpdate): the installed version is
// the appSetting "ProductVersion"; a backup file is a .zip made by IBack's backup (BackService), which holds the account set's
// description and its database's dump, and is restored by BackService.
using System;
using System.Configuration;
using System.Data;
using System.IO;
using Ufida.T.EAP.Account.Interface;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Login;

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

        /// <summary>What the backup (a .zip made by IBack's backup) says of its account set; null when it is not there or not a backup.</summary>
        public BackupFileAdditionalInfo GetBackupFileAdditionalInfo(string path)
        {
            try
            {
                return BackService.ReadInfo(path);
            }
            catch (InvalidDataException)
            {
                return null;
            }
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

        /// <summary>Restores the backup over the database of the account set that has its number.</summary>
        public string AccountVersionUpdate(string path)
        {
            BackupFileAdditionalInfo info = BackService.ReadInfo(path);
            string dsName = new AccountManager().GetDsName(info.AccountNum.TrimStart('0'));
            if (dsName == null)
                throw new ArgumentException("No account set has the number " + info.AccountNum + ".");
            BackService.Restore(dsName, path);
            new AccountService().UpdateAccount(info.AccountNum, info);
            return dsName;
        }

        /// <summary>Restores the backup into a database of its own as a new account set: the backup's number when it is free,
        /// else the first free one.</summary>
        public AccountStruct AccountVersionUpdateCreate(string path)
        {
            BackupFileAdditionalInfo info = BackService.ReadInfo(path);
            var accounts = new AccountService();
            int number = int.TryParse(info.AccountNum, out int own) ? own : 1;
            for (int free = 1; accounts.CheckIfExistAccount(number.ToString("000")); free++)
                number = free;
            info.AccountNum = number.ToString("000");
            info.AccountId = Guid.NewGuid();
            info.DsName = new AccountManager().GetNewDsName(info.AccountNum);
            BackService.Restore(info.DsName, path);
            accounts.CreateAccount(info);
            accounts.UpdateAccountStatus(info.DsName, info.VersionNum);
            return new AccountStruct { AccountNum = number, AccountName = info.AccountName, AccountID = info.AccountId, DsName = info.DsName, Version = info.Version, VersionNum = info.VersionNum };
        }
    }
}
