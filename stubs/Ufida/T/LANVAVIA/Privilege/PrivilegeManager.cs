// Stand-in for the platform's page rights helper (Ufida.T.LANVAVIA.Privilege.PrivilegeManager): the signed-in user (Session["UserInfo"]).
using Ufida.T.BAP.Base;

namespace Ufida.T.LANVAVIA.Privilege
{
    public class PrivilegeManager
    {
        /// <summary>The row-rights condition of the user over the DTO; the stand-in's users have no row restriction.</summary>
        public string GetRowAuthSql(string dtoName)
        {
            return "1=1";
        }
        private readonly string functionCode;

        /// <summary>The rights of the signed-in user on one function (menu code).</summary>
        public PrivilegeManager(string functionCode)
        {
            this.functionCode = functionCode;
        }

        /// <summary>The user may open the function: a signed-in user whose rights (eap_userfunction) list it; the stand-in's
        /// administrator (no rights rows at all) may open every function.</summary>
        public bool HasReadPrivilege
        {
            get
            {
                string user = CurrentUserID;
                if (user == null)
                    return false;
                Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
                session.addParamenter("user", user);
                session.addParamenter("code", functionCode);
                object rights = session.findValue("select count(*) from eap_userfunction where userid=@user");
                if (System.Convert.ToInt32(rights) == 0)
                    return true;
                session.addParamenter("user", user);
                session.addParamenter("code", functionCode);
                return System.Convert.ToInt32(session.findValue("select count(*) from eap_userfunction where userid=@user and functioncode=@code")) > 0;
            }
        }

        public static string CurrentUserID
        {
            get { return BusinessContext.Current.UserInfo == null ? null : BusinessContext.Current.UserInfo.UserID; }
        }

        public static string CurrentUserName
        {
            get { return BusinessContext.Current.UserInfo == null ? null : BusinessContext.Current.UserInfo.UserName; }
        }
    }
}
