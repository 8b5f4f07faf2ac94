// Stand-in for the platform's field-permission service (implements Ufida.T.EAP.Privilege.Interface.IFieldAuthService): a grant is
// a row of eap_fieldauth (userid, businesscode, fieldcode); an administrator (eap_user.isadmin) is granted besides every field right
// of the business (the rows its menu relation keeps: menucode, name = the field code, codes in any case); another user with no rows
// is granted no field.
using System.Data;
using Ufida.T.EAP.Dal;

namespace Ufida.T.EAP.Privilege.Interface
{
    public class FieldAuthService : IFieldAuthService
    {
        public FieldAuthList GetFieldAuth(string userId, string businessCode)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("userid", userId ?? "");
            session.addParamenter("businesscode", businessCode ?? "");
            var list = new FieldAuthList();
            foreach (DataRow row in session.findDataTable("select fieldcode from eap_fieldauth where userid=@userid and businesscode=@businesscode union select name"
                + " from eap_fieldauth where lower(menucode) = lower(@businesscode) and exists (select 1 from eap_user where id = @userid and isadmin = 1)").Rows)
                list.Add(row[0].ToString());
            return list;
        }
    }
}
