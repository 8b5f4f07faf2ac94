// Stand-in for the platform's account helper (Ufida.T.EAP.Login.AccountManager): accounts are the rows of eap_account.
using Ufida.T.EAP.Dal;

namespace Ufida.T.EAP.Login
{
    public class AccountManager
    {
        /// <summary>The edition installed: the edition of the account the current user is signed in to.</summary>
        public static Ufida.T.EAP.DataStruct.Context.VersionTypeEnum GetSetupVersion()
        {
            var user = System.Web.HttpContext.Current.Session["UserInfo"] as Ufida.T.EAP.DataStruct.Context.UserInfo;
            return user.VersionType;
        }

        /// <summary>The data source of the account whose number (its code without leading zeros) is given; null when there is none.</summary>
        public string GetDsName(string accountNum)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@num", accountNum);
            return session.findValue("select datasource from eap_account where ltrim(code, '0') = @num") as string;
        }

        /// <summary>The folder backups are kept in (made if missing), ending with a separator as the callers add the file name
        /// (setting UFIDAT_BACKUP_PATH, else the system temp folder's ufidat-backup).</summary>
        public static string GPath = System.IO.Directory.CreateDirectory(System.Environment.GetEnvironmentVariable("UFIDAT_BACKUP_PATH")
            ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ufidat-backup")).FullName.TrimEnd('/') + "/";

        /// <summary>The host and port of the account services: this machine's.</summary>
        public static string GetHostAndPort()
        {
            return "127.0.0.1:" + Ufida.T.EAP.Aop.Server.ServerConstants.ports[0];
        }

        /// <summary>The data source of a new account set of that number (the first account's is "ufidat": every set shares the database here).</summary>
        public string GetDsName()
        {
            return "ufidat";
        }

        /// <summary>The database of a new account set of that number: the system database's name and the number.</summary>
        public string GetNewDsName(string accountNum)
        {
            return DBSessionFactory.DefaultDataBase + "_" + accountNum;
        }

        /// <summary>The product version of the installation (setting UFIDAT_PRODUCT_VERSION, else the web program's assembly version), and of its last patch.</summary>
        public static string GetSetupVersionNum()
        {
            return System.Environment.GetEnvironmentVariable("UFIDAT_PRODUCT_VERSION") ?? typeof(AccountManager).Assembly.GetName().Version.ToString();
        }

        public static string GetPatchVersionNum()
        {
            return GetSetupVersionNum();
        }
    }
}
