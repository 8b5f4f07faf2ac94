// Stand-in for the platform's account service (implements Ufida.T.EAP.CommonInterface.SystemManagement.IAccount): the signed-in
// account (Session["UserInfo"].AccountID) as eap_account holds it; its name is the company name.
using System.Web;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.EAP.CommonInterface.SystemManagement
{
    public class AccountService : IAccount
    {
        public UFTable GetModifyAccount()
        {
            HttpContext context = HttpContext.Current;
            UserInfo user = context != null && context.Session != null ? context.Session["UserInfo"] as UserInfo : null;
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("id", user == null ? "" : user.AccountID);
            return new UFTable(session.findDataTable("select id, code, name, name as companyname from eap_account where id = @id"));
        }

        public UFTable GetAccounts()
        {
            return new UFTable(Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findDataTable("select code as \"cAcc_Num\", name as \"cAcc_Name\", masterid as \"cAcc_MasterID\" from eap_account order by code"));
        }

        /// <summary>Account numbers have three digits.</summary>
        public int GetAccountCodeLength()
        {
            return 3;
        }

        public UFTable GetAccount(string accountNum)
        {
            Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            session.addParamenter("@num", accountNum ?? "");
            return new UFTable(session.findDataTable("select code as \"cAcc_Num\", name as \"cAcc_Name\", datasource as \"dsName\", versionno as \"VersionNo\" from eap_account where code = @num"));
        }

        public void UpdateAccountStatus(string dsName, string versionNo)
        {
            Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            session.addParamenter("@ds", dsName ?? "");
            session.addParamenter("@version", versionNo ?? "");
            session.executeNonQuery("update eap_account set versionno = @version where datasource = @ds");
        }

        /// <summary>The version of the database server (PostgreSQL here).</summary>
        public string GetDBServerVersion()
        {
            return System.Convert.ToString(Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findValue("show server_version"));
        }

        public UFTable GetVersionAllAccount(string versionType, string productVersion)
        {
            Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            session.addParamenter("@type", versionType ?? "");
            return new UFTable(session.findDataTable("select code as \"cAcc_Num\", name as \"cAcc_Name\", id as \"ID\", datasource as \"dsName\", coalesce(state, '0') as \"cState\" from eap_account where versiontype = @type order by code"));
        }

        /// <summary>The database server's data folder: the server is this machine's.</summary>
        public string GetRemoteDBDataPath(string serverName)
        {
            return System.Convert.ToString(Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findValue("show data_directory"));
        }

        public bool CheckIfExistAccount(string accountNum, string versionType)
        {
            Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            session.addParamenter("@num", accountNum ?? "");
            return session.getCount("eap_account", "code = @num") > 0;
        }

        /// <summary>Whether the account set has been carried forward into a new one (state 1).</summary>
        public bool IsCarryPerioded(string versionType, int accountNum)
        {
            Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            session.addParamenter("@num", accountNum.ToString());
            return session.getCount("eap_account", "ltrim(code, '0') = @num and state = '1'") > 0;
        }

        public bool CheckIfExistAccount(string accountNum)
        {
            return CheckIfExistAccount(accountNum, null);
        }

        public UFTable GetExistAccount()
        {
            return new UFTable(Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findDataTable("select code as \"cAcc_Num\", name as \"cAcc_Name\" from eap_account order by code"));
        }

        /// <summary>Records the restored account set in the catalogue (eap_account).</summary>
        public void CreateAccount(Ufida.T.EAP.AccountUpdate.BackupFileAdditionalInfo account)
        {
            Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            session.addParamenter("@id", account.AccountId.ToString());
            session.addParamenter("@code", account.AccountNum);
            session.addParamenter("@name", account.AccountName);
            session.addParamenter("@ds", account.DsName);
            session.addParamenter("@type", account.Version);
            session.executeNonQuery("insert into eap_account (id, code, name, datasource, versiontype) values (@id, @code, @name, @ds, @type)");
        }

        public void UpdateAccount(string accountNum, Ufida.T.EAP.AccountUpdate.BackupFileAdditionalInfo account)
        {
            Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            session.addParamenter("@code", accountNum);
            session.addParamenter("@name", account.AccountName);
            session.executeNonQuery("update eap_account set name = @name where code = @code");
        }

        public void DeleteAccountInAccount(string accountId, string dsName)
        {
            Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            session.addParamenter("@id", accountId);
            session.executeNonQuery("delete from eap_account where lower(id) = lower(@id)");
        }

        /// <summary>Drops the account set's own database (never the system database).</summary>
        public void DeleteAccountDB(string dsName)
        {
            Ufida.T.EAP.Account.Interface.BackService.DropDatabase(dsName);
        }

        /// <summary>The cloud services are not had here: no account is bound.</summary>
        public bool CheckHasBindEns(string accountId)
        {
            return false;
        }

        /// <summary>The cloud services are not had here: no account is bound.</summary>
        public bool CheckHasBindPartnerSpace(string accountId)
        {
            return false;
        }

        /// <summary>The backup folder of the backup settings (eap_backupconfig.backuppath).</summary>
        public Ufida.T.EAP.DataStruct.Account.DefaultBackUpPathInfo GetDefaultBackUpPath()
        {
            object path = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findValue("select backuppath from eap_backupconfig");
            return new Ufida.T.EAP.DataStruct.Account.DefaultBackUpPathInfo { BackUpPath = path as string };
        }

        /// <summary>Null when the folder exists and can be written to, else the message.</summary>
        public string CheckDBDataPath(string path)
        {
            try
            {
                string probe = System.IO.Path.Combine(path, System.Guid.NewGuid().ToString("N"));
                System.IO.File.WriteAllText(probe, "");
                System.IO.File.Delete(probe);
                return null;
            }
            catch (System.Exception err)
            {
                return err.Message;
            }
        }

        /// <summary>A remote database server's folder can't be reached from here: only this machine's.</summary>
        public string CheckRemotePath(string path, string serverName)
        {
            return CheckDBDataPath(path);
        }

        public void UpdateAccountNo(string versionNo, string dsName)
        {
            UpdateAccountStatus(dsName, versionNo);
        }

        /// <summary>eap_account.state: "uninstall" or empty.</summary>
        public void SetAccountIsUninstall(string dsName, bool isUninstall)
        {
            Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            session.addParamenter("@ds", dsName ?? "");
            session.addParamenter("@state", isUninstall ? "uninstall" : "");
            session.executeNonQuery("update eap_account set state = @state where datasource = @ds");
        }

        /// <summary>eap_account keeps its master user by id (masterid), not by name: nothing to change.</summary>
        public void UpdateUserName(string userId, string userName)
        {
        }
    }
}
