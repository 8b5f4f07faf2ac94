// Stand-in for the platform's online-user help (Ufida.T.SM.LANVAVIA.UserOnlineStatusHelp): the signed-in sessions are the rows of eap_useronline.
using System.Web;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.SM.LANVAVIA
{
    public static class UserOnlineStatusHelp
    {
        public static void AddUserOnlineInf(string sessionId, UserInfo user)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@sessionid", sessionId);
            session.addParamenter("@userid", user.UserID);
            session.addParamenter("@accountid", user.AccountID);
            session.addParamenter("@logintime", user.LoginDate);
            session.executeNonQuery("delete from eap_useronline where sessionid = @sessionid;"
                + " insert into eap_useronline (sessionid, userid, accountid, logintime) values (@sessionid, @userid, @accountid, @logintime)");
        }

        public static bool IsUserOnline(string sessionId)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@sessionid", sessionId);
            return session.findValue("select 1 from eap_useronline where sessionid = @sessionid") != null;
        }

        public static void DeleteUserOnlineInfBySessionId(string sessionId)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@sessionid", sessionId);
            session.executeNonQuery("delete from eap_useronline where sessionid = @sessionid");
        }

        /// <summary>Signs out every session of the current user's account.</summary>
        public static void DeleteUserOnlineInf()
        {
            var user = HttpContext.Current.Session["UserInfo"] as UserInfo;
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@accountid", user == null ? null : user.AccountID);
            session.executeNonQuery("delete from eap_useronline where accountid = @accountid");
        }
    }
}
