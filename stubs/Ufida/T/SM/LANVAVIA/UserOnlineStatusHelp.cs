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
    

        /// <summary>The licence's period of validity: this machine has no licence (no key, and the licence server refuses), so none.</summary>
        public static string GetVersionValidPeriod()
        {
            return "";
        }

        /// <summary>The number of licensed sites: none without a licence.</summary>
        public static int GetSites()
        {
            return 0;
        }

        public static int GetCurrentOnlineUserCount()
        {
            return System.Convert.ToInt32(DBSessionFactory.getDBSession().findValue("select count(*) from eap_useronline"));
        }

        /// <summary>The signed-in sessions (columns AccountNum, SessionID, UserID, AccountName, UserName, MachineName, LoginSysTime).</summary>
        public static System.Data.DataTable GetAllUserOnlineInf()
        {
            return DBSessionFactory.getDBSession().findDataTable("select a.code as \"AccountNum\", o.sessionid as \"SessionID\", o.userid as \"UserID\","
                + " a.name as \"AccountName\", u.name as \"UserName\", '' as \"MachineName\", o.logintime as \"LoginSysTime\""
                + " from eap_useronline o left join eap_user u on u.id = o.userid left join eap_account a on a.id = o.accountid order by o.logintime");
        }

        public static UserOnlineStatusInfo GetUserOnlineInfoBySession(string sessionId)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@sessionid", sessionId);
            System.Data.DataTable rows = session.findDataTable("select accountid, userid from eap_useronline where sessionid = @sessionid");
            if (rows.Rows.Count == 0)
                return null;
            return new UserOnlineStatusInfo { AccountNum = rows.Rows[0][0].ToString(), UserID = rows.Rows[0][1].ToString() };
        }

        /// <summary>Whether the user is signed in (a row of eap_useronline) to the account.</summary>
        public static bool ExistUserOnlineInf(string userId, string accountId)
        {
            Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            session.addParamenter("@userid", userId ?? "");
            session.addParamenter("@accountid", accountId ?? "");
            return session.findValue("select 1 from eap_useronline where lower(userid) = lower(@userid) and accountid = @accountid") != null;
        }
    }
}
