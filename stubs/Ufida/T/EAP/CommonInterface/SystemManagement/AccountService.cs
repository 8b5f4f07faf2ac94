// Stand-in for the platform's account service (implements Ufida.T.EAP.CommonInterface.SystemManagement.IAccount): the signed-in
// account (Session["UserInfo"].AccountID) as eap_account holds it; its name is the company name.
using System.Web;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.EAP.CommonInterface.SystemManagement
{
    public class AccountService : IAccount
    {
        public UFTable GetModifyAccount()
        {
            HttpContext context = HttpContext.Current;
            UserInfo user = context != null && context.Session != null ? context.Session["UserInfo"] as UserInfo : null;
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("id", user == null ? "" : user.AccountID);
            return new UFTable(session.findDataTable("select id, code, name, name as companyname from eap_account where id = @id"));
        }

        public UFTable GetAccounts()
        {
            return new UFTable(Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findDataTable("select code as \"cAcc_Num\", name as \"cAcc_Name\", masterid as \"cAcc_MasterID\" from eap_account order by code"));
        }
    }
}
