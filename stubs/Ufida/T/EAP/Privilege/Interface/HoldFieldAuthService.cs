// Stand-in implementation of the platform's field-rights service (IHoldFieldAuthService): a right to a field of a business is a row
// of eap_fieldauth (userid, businesscode, fieldcode), codes in any case; its kind is 1 (granted) or 0 (no row).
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
            return session.getCount("eap_fieldauth", "userid = @userid and lower(businesscode) = @business and lower(fieldcode) = @field") > 0;
        }

        public int GetFieldAuthType(object userId, string businessCode, string fieldCode)
        {
            return IsHasFieldAuth(userId, businessCode, fieldCode) ? 1 : 0;
        }
    }
}
