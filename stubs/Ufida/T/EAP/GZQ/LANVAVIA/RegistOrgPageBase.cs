// Stand-in for the cloud platform's organisation-registration page base (Ufida.T.EAP.GZQ.LANVAVIA.RegistOrgPageBase): the account is
// bound to no cloud organisation yet, so the organisation to register is the signed-in account's own (eap_account.name).
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.GZQ.DTO;

namespace Ufida.T.EAP.GZQ.LANVAVIA
{
    public class RegistOrgPageBase : CSPPageBase
    {
        public new CSPOrgRelationDTO OrgRelationObj
        {
            get
            {
                CSPOrgRelationDTO relation = base.OrgRelationObj;
                var user = BusinessContext.Current.UserInfo;
                DBSession session = DBSessionFactory.getDBSession();
                session.addParamenter("@code", user == null ? "" : user.Account ?? "");
                relation.CSPOrgObj = new CSPOrgDTO { OrgName = session.findValue("select name from eap_account where code = @code") as string };
                return relation;
            }
        }
    }
}
