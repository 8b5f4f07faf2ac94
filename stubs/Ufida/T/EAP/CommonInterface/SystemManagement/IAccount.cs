// Stand-in for the platform's account service interface (Ufida.T.EAP.CommonInterface.SystemManagement.IAccount).
namespace Ufida.T.EAP.CommonInterface.SystemManagement
{
    public interface IAccount
    {
        bool CheckIfExistAccount(string accountNum);
        /// <summary>The account sets (columns cAcc_Num, cAcc_Name).</summary>
        Ufida.T.EAP.Data.UFTable GetExistAccount();
        void CreateAccount(Ufida.T.EAP.AccountUpdate.BackupFileAdditionalInfo account);
        void UpdateAccount(string accountNum, Ufida.T.EAP.AccountUpdate.BackupFileAdditionalInfo account);
        void DeleteAccountInAccount(string accountId, string dsName);
        void DeleteAccountDB(string dsName);
        int GetAccountCodeLength();
        /// <summary>The account set of that number (columns cAcc_Num, cAcc_Name, dsName, VersionNo).</summary>
        Ufida.T.EAP.Data.UFTable GetAccount(string accountNum);
        void UpdateAccountStatus(string dsName, string versionNo);
        string GetDBServerVersion();
        /// <summary>The account sets of the edition and product version (columns cAcc_Num, cAcc_Name, ID, dsName, cState).</summary>
        Ufida.T.EAP.Data.UFTable GetVersionAllAccount(string versionType, string productVersion);
        string GetRemoteDBDataPath(string serverName);
        bool CheckIfExistAccount(string accountNum, string versionType);
        bool IsCarryPerioded(string versionType, int accountNum);
        /// <summary>The account sets (columns cAcc_Num, cAcc_Name, cAcc_MasterID ...).</summary>
        Ufida.T.EAP.Data.UFTable GetAccounts();
        /// <summary>The signed-in account (column CompanyName ...).</summary>
        Ufida.T.EAP.Data.UFTable GetModifyAccount();
        /// <summary>Whether the account is bound to the cloud space (ESN).</summary>
        bool CheckHasBindEns(string accountId);
        /// <summary>Whether the account is bound to a partner space.</summary>
        bool CheckHasBindPartnerSpace(string accountId);
        /// <summary>The backup folder set for the account sets (BackUpPath empty when none is set).</summary>
        Ufida.T.EAP.DataStruct.Account.DefaultBackUpPathInfo GetDefaultBackUpPath();
        /// <summary>Null when the folder can take a backup, else the message.</summary>
        string CheckDBDataPath(string path);
        string CheckRemotePath(string path, string serverName);
        /// <summary>Stamps the account set's version.</summary>
        void UpdateAccountNo(string versionNo, string dsName);
        void SetAccountIsUninstall(string dsName, bool isUninstall);
        /// <summary>The account sets' record of a user's name (the account master's).</summary>
        void UpdateUserName(string userId, string userName);
    }
}
