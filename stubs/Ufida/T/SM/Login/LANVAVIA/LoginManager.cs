// Stand-in for the platform's sign-in manager (Ufida.T.SM.Login.LANVAVIA.LoginManager): signs a user of the table eap_user into an
// account of eap_account (Session["UserInfo"] and an eap_useronline row) and tells whether the session is still signed in. It knows
// of no hardware key (the key is a device this machine lacks) and of no single-sign-on partner.
using System;
using System.Data;
using System.Security.Cryptography;
using System.Text;
using System.Web;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.GZQ.DTO;
using Ufida.T.SM.LANVAVIA;

namespace Ufida.T.SM.Login.LANVAVIA
{
    public class LoginManager
    {
        /// <summary>Signs in; false when the account, the user or the password is wrong.</summary>
        public bool Login(string accountCode, string userName, string password, DateTime loginDate)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@account", accountCode);
            session.addParamenter("@name", userName);
            session.addParamenter("@password", Md5(password ?? ""));
            DataTable rows = session.findDataTable("select u.id, u.name, u.personname, u.isadmin, a.id as accountid, a.code, a.datasource, a.versiontype"
                + " from eap_user u join eap_account a on a.code = @account where u.name = @name and u.password = @password");
            if (rows.Rows.Count != 1)
                return false;
            DataRow row = rows.Rows[0];
            var user = new UserInfo
            {
                UserID = Convert.ToString(row["id"]),
                UserName = Convert.ToString(row["name"]),
                PersonName = Convert.ToString(row["personname"]),
                IsAdmin = Convert.ToInt32(row["isadmin"]) == 1,
                AccountID = Convert.ToString(row["accountid"]),
                Account = Convert.ToString(row["code"]),
                DataSource = Convert.ToString(row["datasource"]),
                AccountantYear = loginDate.Year,
                LoginDate = loginDate,
                VersionType = (VersionTypeEnum)Enum.Parse(typeof(VersionTypeEnum), Convert.ToString(row["versiontype"]))
            };
            HttpContext.Current.Session["UserInfo"] = user;
            UserOnlineStatusHelp.AddUserOnlineInf(HttpContext.Current.Session.SessionID, user);
            return true;
        }

        /// <summary>Signed in: the session holds a user and its online row is still there.</summary>
        public bool CheckUserOnline()
        {
            var context = HttpContext.Current;
            return context.Session != null && context.Session["UserInfo"] != null && UserOnlineStatusHelp.IsUserOnline(context.Session.SessionID);
        }

        public bool HasDog(VersionTypeEnum versionType)
        {
            return false;
        }

        public CSPDogInfo GetCompanyInfor()
        {
            return new CSPDogInfo();
        }

        /// <summary>The company name held by the hardware key, as GetCompanyInfor gives it.</summary>
        public string GetCompanyNameFromDog()
        {
            return GetCompanyInfor().CompanyName;
        }

        /// <summary>No single-sign-on partner is bound here: no address.</summary>
        public string SSOGetAutoLoginUrl(string fromApp)
        {
            return "";
        }

        private static string Md5(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                var hex = new StringBuilder();
                foreach (byte b in md5.ComputeHash(Encoding.UTF8.GetBytes(text)))
                    hex.Append(b.ToString("x2"));
                return hex.ToString();
            }
        }
    }
}
