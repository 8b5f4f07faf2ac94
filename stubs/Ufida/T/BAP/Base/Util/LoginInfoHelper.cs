// Stand-in for the platform's login helper (Ufida.T.BAP.Base.Util.LoginInfoHelper): the signed-in user's id and login date (BusinessContext).
using System;

namespace Ufida.T.BAP.Base.Util
{
    public static class LoginInfoHelper
    {
        /// <summary>The login date of the signed-in user; today when nobody is signed in or no date was kept.</summary>
        public static DateTime GetLoginDate()
        {
            var user = BusinessContext.Current.UserInfo;
            return user != null && user.LoginDate != DateTime.MinValue ? user.LoginDate : DateTime.Today;
        }

        public static object GetUserID()
        {
            var user = BusinessContext.Current.UserInfo;
            return user == null ? null : user.UserID;
        }
    }
}
