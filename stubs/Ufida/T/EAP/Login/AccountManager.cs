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
    }
}
