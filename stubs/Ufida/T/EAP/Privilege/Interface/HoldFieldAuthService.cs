// Stand-in implementation of the platform's field-rights service (IHoldFieldAuthService): an administrator (eap_user.isadmin) has every
// field right, as every function right; another user's right to a field of a business is a row of eap_fieldauth (userid, businesscode,
// fieldcode), codes in any case; its kind is 1 (granted) or 0 (none).
using Ufida.T.EAP.Dal;

namespace Ufida.T.EAP.Privilege.Interface
{
    public class HoldFieldAuthService : IHoldFieldAuthService
    {
        public bool IsHasFieldAuth(object userId, string businessCode, string fieldName)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("userid", System.Convert.ToString(userId));
            session.addParamenter("business", (businessCode ?? "").ToLower());
            session.addParamenter("field", (fieldName ?? "").ToLower());
            return (bool)session.findValue("select exists (select 1 from eap_fieldauth where userid = @userid and lower(businesscode) = @business"
                + " and lower(fieldcode) = @field) or exists (select 1 from eap_user where id = @userid and isadmin = 1)");
        }

        public int GetFieldAuthType(object userId, string businessCode, string fieldCode)
        {
            return IsHasFieldAuth(userId, businessCode, fieldCode) ? 1 : 0;
        }
    }
}
