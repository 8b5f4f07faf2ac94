// Stand-in for the platform's function-lock service. A session that opens a function holds it (a row of eap_usefunctionlog, with the
// task id of the page); a function that eap_mutexcontent pairs with one held by another session can't be opened meanwhile. The
// functions of a menu are the rows of eap_functionlist. Closing the page, refreshing or signing out lets the locks go.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.EAP.Mutex.Interface
{
    public class MutexService : IMutex
    {
        /// <summary>The session of the request: its state where the handler has one, else its cookie (an [AjaxMethod] asking for no session).</summary>
        private static string SessionId()
        {
            HttpContext context = HttpContext.Current;
            if (context.Session != null)
                return context.Session.SessionID;
            HttpCookie cookie = context.Request.Cookies["ASP.NET_SessionId"];
            return cookie == null ? null : cookie.Value;
        }

        /// <summary>The user signed in on that session (eap_useronline).</summary>
        private static UserInfo OnlineUser(string sessionId)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@sessionid", sessionId ?? "");
            DataTable rows = session.findDataTable("select o.userid, o.accountid, u.name from eap_useronline o join eap_user u on u.id = o.userid where o.sessionid = @sessionid");
            if (rows.Rows.Count == 0)
                throw new Ufida.T.EAP.ErrorInfo.SessionException();
            return new UserInfo { UserID = Convert.ToString(rows.Rows[0]["userid"]), AccountID = Convert.ToString(rows.Rows[0]["accountid"]), UserName = Convert.ToString(rows.Rows[0]["name"]) };
        }

        public List<string> GetFunctionCodes(string menuCode)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@menucode", menuCode);
            return session.findDataTable("select functiontag from eap_functionlist where menucode = @menucode order by functiontag")
                .Rows.Cast<DataRow>().Select(r => Convert.ToString(r[0])).ToList();
        }

        public void RegisterFunctionByTask(string url, string menuCode, string taskId)
        {
            ApplyFunctions(GetFunctionCodes(menuCode).ToArray(), url, taskId);
        }

        public void ApplyFunctions(string[] functionTags, string url, string taskId)
        {
            string sessionId = SessionId();
            UserInfo user = HttpContext.Current.Session != null ? (UserInfo)HttpContext.Current.Session["UserInfo"] : OnlineUser(sessionId);
            foreach (string tag in functionTags)
            {
                DBSession session = DBSessionFactory.getDBSession();
                session.addParamenter("@tag", tag);
                session.addParamenter("@sessionid", sessionId);
                DataTable held = session.findDataTable("select l.functiontag, l.username from eap_usefunctionlog l join eap_mutexcontent m"
                    + " on (m.functiontag = @tag and m.mutexfunction = l.functiontag) or (m.mutexfunction = @tag and m.functiontag = l.functiontag)"
                    + " where l.sessionid <> @sessionid");
                if (held.Rows.Count > 0)
                    throw new MutexException(new MutexMsg { FunctionTag = tag, HeldFunction = Convert.ToString(held.Rows[0][0]), HeldBy = Convert.ToString(held.Rows[0][1]) });
            }
            foreach (string tag in functionTags)
            {
                DBSession session = DBSessionFactory.getDBSession();
                session.addParamenter("@uselogid", Guid.NewGuid().ToString());
                session.addParamenter("@acaa_num", user.AccountID);
                session.addParamenter("@userid", user.UserID);
                session.addParamenter("@username", user.UserName);
                session.addParamenter("@sessionid", sessionId);
                session.addParamenter("@url", url);
                session.addParamenter("@functiontag", tag);
                session.addParamenter("@taskid", taskId);
                session.addParamenter("@begintime", DateTime.Now);
                session.executeNonQuery("insert into eap_usefunctionlog (uselogid, acaa_num, userid, username, sessionid, url, functiontag, taskid, begintime)"
                    + " values (@uselogid, @acaa_num, @userid, @username, @sessionid, @url, @functiontag, @taskid, @begintime)");
            }
        }

        /// <summary>The account-management functions need the account to themselves: refused while another session is signed in to it.</summary>
        public void CheckUserFunction(string accountId)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@accountid", accountId);
            session.addParamenter("@sessionid", HttpContext.Current.Session.SessionID);
            DataTable others = session.findDataTable("select u.name from eap_useronline o join eap_user u on u.id = o.userid where o.accountid = @accountid and o.sessionid <> @sessionid");
            if (others.Rows.Count > 0)
                throw new MutexException(new MutexMsg { FunctionTag = "SYS0104", HeldFunction = "SYS", HeldBy = Convert.ToString(others.Rows[0][0]) });
        }

        public void ClearMutex(string taskId)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@taskid", taskId);
            session.addParamenter("@sessionid", HttpContext.Current.Session.SessionID);
            session.executeNonQuery("delete from eap_usefunctionlog where taskid = @taskid and sessionid = @sessionid");
        }

        /// <summary>Lets go of the session's locks of these functions (the page at url closing its task).</summary>
        public void ClearApplyAsFunctions(string url, List<string> functionTags, string taskId)
        {
            foreach (string functionTag in functionTags)
            {
                DBSession session = DBSessionFactory.getDBSession();
                session.addParamenter("@functiontag", functionTag);
                session.addParamenter("@sessionid", SessionId());
                session.executeNonQuery("delete from eap_usefunctionlog where functiontag = @functiontag and sessionid = @sessionid");
            }
        }

        public void ClearApplyAsRefresh(string sessionId)
        {
            ClearApplyAsUserBySession(sessionId);
        }

        public void ClearApplyAsUserBySession(string sessionId)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@sessionid", sessionId);
            session.executeNonQuery("delete from eap_usefunctionlog where sessionid = @sessionid");
        }

        /// <summary>Lets go every lock that user holds in that account.</summary>
        public void ClearApplyAsUser(string accountNum, string userId)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@acaa_num", accountNum);
            session.addParamenter("@userid", userId);
            session.executeNonQuery("delete from eap_usefunctionlog where acaa_num = @acaa_num and userid = @userid");
        }

        /// <summary>Lets go every lock held in the current user's account.</summary>
        public void ClearApplyAsUser()
        {
            var user = (UserInfo)HttpContext.Current.Session["UserInfo"];
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@acaa_num", user.AccountID);
            session.executeNonQuery("delete from eap_usefunctionlog where acaa_num = @acaa_num");
        }
    

        /// <summary>The locks held (rows of eap_usefunctionlog), of one account and user when given. A held lock is a task in the
        /// state Normal (1); the states Lock and Exception hold none here; All (4) takes every state.</summary>
        public UFTable GetTasks(bool allAccounts, string accountId, string userId, Enum state, string functionTag, bool allUsers)
        {
            int wanted = Convert.ToInt32(state);
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@acaa_num", allAccounts ? null : accountId);
            session.addParamenter("@userid", allUsers ? null : userId);
            session.addParamenter("@functiontag", functionTag);
            string sql = "select taskid as \"TaskID\", username as \"UserName\", functiontag as \"FunctionTag\", url as \"Url\", begintime as \"BeginTime\""
                + " from eap_usefunctionlog where (cast(@acaa_num as varchar) is null or acaa_num = @acaa_num) and (cast(@userid as varchar) is null or userid = @userid)"
                + " and (cast(@functiontag as varchar) is null or functiontag = @functiontag)" + (wanted == 1 || wanted == 4 ? "" : " and 1 = 0") + " order by begintime";
            return new UFTable(session.findDataTable(sql));
        }

        public void RegisterFunction(string url, string accountNum, string functionTag)
        {
            ApplyFunctions(new[] { functionTag }, url, null);
        }

        public void RegisterFunction(string url, string menuCode)
        {
            ApplyFunctions(GetFunctionCodes(menuCode).ToArray(), url, null);
        }

        public void LogoutFunction(string url, string accountNum, string functionTag)
        {
            ClearApplyAsFunctions(url, new List<string> { functionTag }, null);
        }

        public void LogoutFunction(string url, string menuCode)
        {
            ClearApplyAsFunctions(url, GetFunctionCodes(menuCode), null);
        }

        /// <summary>Lets go of the session's lock of the function for the task.</summary>
        public void ClearMutex(string taskId, string functionTag)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@taskid", taskId);
            session.addParamenter("@functiontag", functionTag);
            session.addParamenter("@sessionid", SessionId());
            session.executeNonQuery("delete from eap_usefunctionlog where taskid = @taskid and functiontag = @functiontag and sessionid = @sessionid");
        }

        /// <summary>The task the session holds the page's function under, else a new one.</summary>
        public string GetTaskID(string url, string title, string functionTag)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@url", url);
            session.addParamenter("@sessionid", SessionId());
            object taskId = session.findValue("select taskid from eap_usefunctionlog where url = @url and sessionid = @sessionid");
            return taskId == null || taskId == DBNull.Value ? Guid.NewGuid().ToString() : taskId.ToString();
        }

        /// <summary>Takes the function for the task (a MutexException when another session holds a function it excludes); the state
        /// says whether the task now holds it (eap_usefunctionlog).</summary>
        public void IsMutex(string taskId, string functionTag, out bool mutexState)
        {
            ApplyFunctions(new[] { functionTag }, HttpContext.Current.Request.Url.PathAndQuery, taskId);
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@taskid", taskId);
            session.addParamenter("@functiontag", functionTag);
            mutexState = session.getCount("eap_usefunctionlog", "taskid = @taskid and functiontag = @functiontag") > 0;
        }
    }
}
