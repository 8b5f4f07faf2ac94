// Stand-in for the platform's account upgrade service (Ufida.T.EAP.AccountUpdate.IVersionUpdate).
namespace Ufida.T.EAP.AccountUpdate
{
    public interface IVersionUpdate
    {
        void SetUserInfo(Ufida.T.EAP.DataStruct.Context.UserInfo user);
        /// <summary>The installed product's version ("11.300.000.0000").</summary>
        string GetCurProductVersionNum();
        /// <summary>The account set a backup file holds; null when the file is not there.</summary>
        BackupFileAdditionalInfo GetBackupFileAdditionalInfo(string path);
        int CheckFileIsValidate(string path);
        /// <summary>Whether an account set with the backup's number exists.</summary>
        bool CheckHasDoubleAccount(BackupFileAdditionalInfo info);
        /// <summary>Restores the backup over the account set of its number; the database name.</summary>
        string AccountVersionUpdate(string path);
        /// <summary>Restores the backup as a new account set.</summary>
        Ufida.T.EAP.DataStruct.Context.AccountStruct AccountVersionUpdateCreate(string path);
    }
}
