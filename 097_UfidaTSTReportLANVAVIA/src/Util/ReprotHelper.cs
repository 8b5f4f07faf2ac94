/*
 * Uses the service factory to check whether the logged-in user holds a named field permission for
 * a business code, and to fetch account information by system id and name.
 */
using System;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.BAP.Base.Util;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.AccountOption.Interface;

namespace Ufida.T.ST.Report.LANVAVIA.Util
{
    public class ReprotHelper
    {
        public static bool IsHaveFieldAuth(string businessCode, string fieldCode)
        {
            IFieldAuthService fieldauthService = ServiceFactory.getService(typeof(IFieldAuthService)) as IFieldAuthService;
            string[] fileAuths = fieldauthService.GetFieldAuth(GetCurrentUserId().ToString(), businessCode);
            foreach (string fileAuth in fileAuths)
            {
                // Both sides are trimmed and lowercased, so " Price" matches "price". The first
                // match returns true, and an empty permission list falls through to false.
                if (fileAuth.Trim().ToLower() == fieldCode.Trim().ToLower())
                {
                    return true;
                }
            }
            return false;
        }

        protected static object GetCurrentUserId()
        {
            return LoginInfoHelper.GetUserID();
        }

        public static AccInformationDTO GetAccountInfo(string sysId, string name)
        {
            IAccountOptionService aos = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            return aos.GetAccountInfo(sysId, name);
        }
    }
}
