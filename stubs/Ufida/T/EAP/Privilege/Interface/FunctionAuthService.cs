// Stand-in implementation of the function-rights service: the account keeps data by marketing organisation when it has more than one
// (AA_MarketingOrgan); a menu's rights (the rows of eap_functionauth and eap_fieldauth with no user: what can be granted on the menu)
// are made from its toolbars' operations, copied from another menu and deleted with the menu.
using System;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Privilege.Interface
{
    public class FunctionAuthService : IFunctionAuthService
    {
        public bool IsSetupMarketOrgan()
        {
            return Convert.ToInt32(Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findValue("select count(*) from aa_marketingorgan")) > 1;
        }

        /// <summary>Gives the new menu the rights of the menu it is copied from.</summary>
        public bool CopyFunctionFieldOP(string copyMenuCode, string newMenuCode, string baseMenuCode)
        {
            Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            session.addParamenter("copy", copyMenuCode);
            session.addParamenter("code", newMenuCode);
            session.executeNonQuery("insert into eap_functionauth (id, menucode, operation, name, title, functionauthtype)"
                + " select cast(gen_random_uuid() as varchar(36)), @code, operation, name, title, functionauthtype from eap_functionauth where userid is null and menucode=@copy;"
                + " insert into eap_fieldauth (id, menucode, businesscode, fieldcode, name, title, fieldauthtype)"
                + " select cast(gen_random_uuid() as varchar(36)), @code, businesscode, fieldcode, name, title, fieldauthtype from eap_fieldauth where userid is null and menucode=@copy");
            return true;
        }

        /// <summary>The menu's rights: one for each operation of its toolbars (eap_busoperation).</summary>
        public void CreateByDtoInfo(string functionCode, string parentCode, string sourceCode, DTOInfo entity)
        {
            Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            session.addParamenter("code", functionCode);
            session.executeNonQuery("insert into eap_functionauth (id, menucode, operation, name, title)"
                + " select cast(gen_random_uuid() as varchar(36)), @code, o.code, o.code, max(o.name) from eap_busoperation o"
                + " inner join eap_busoperationmain m on m.id=o.idbusoperationmain where m.code=@code and o.code is not null group by o.code");
        }

        /// <summary>Deletes the menu's rights, those granted to users included.</summary>
        public void Delete(string menuCode)
        {
            Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            session.addParamenter("code", menuCode);
            session.executeNonQuery("delete from eap_functionauth where menucode=@code; delete from eap_fieldauth where menucode=@code");
        }
    }
}
