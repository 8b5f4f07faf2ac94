// Stand-in implementation of the member type (level) service (IMemberType): the entity service of the persister stand-in, the
// given SQL run as written, and whether members of a level exist (aa_member rows whose idmembertype is a level of that code).
using Ufida.T.AA.DR.DTO;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.Dal;

namespace Ufida.T.AA.DR.Interface
{
    public class MemberTypeService : BusinessEntityBpBase<BusinessEntityTemplate<MemberTypeDTO>, MemberTypeDTO>, IMemberType
    {
        public object FindValue(string sql)
        {
            return DBSessionFactory.getDBSession().findValue(sql);
        }

        public bool CheckMemberTypeHasMember(string code)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("code", code);
            return session.getCount("aa_member", "idmembertype in (select id from aa_dr_membertype where code = @code)") > 0;
        }
    }
}
