// Stand-in for the platform's function-authority service: it keeps no cache of authorities here, so clearing one has nothing to clear.
namespace Ufida.T.EAP.Privilege.Interface
{
    public class HoldFunctionAuthService : IHoldFunctionAuthService
    {
        public void ClearAuthCache(string userId)
        {
        }

        public bool IsHasHoldFunctionAuth(object userId, string menuCode, string functionName)
        {
            return IsHasAuth(userId, menuCode, functionName);
        }

        /// <summary>An administrator (eap_user.isadmin) has every right, as he sees every menu and button; another user's right is a row of
        /// eap_functionauth (user, menu code, operation), menu code and operation in any case.</summary>
        public bool IsHasAuth(object userId, string menuCode, string operation)
        {
            Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            session.addParamenter("@userid", System.Convert.ToString(userId));
            session.addParamenter("@menucode", (menuCode ?? "").ToLower());
            session.addParamenter("@operation", (operation ?? "").ToLower());
            return (bool)session.findValue("select exists (select 1 from eap_functionauth where userid = @userid and lower(menucode) = @menucode"
                + " and lower(operation) = @operation) or exists (select 1 from eap_user where id = @userid and isadmin = 1)");
        }
    }
}
