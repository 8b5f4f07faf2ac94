// Stand-in for the platform's account (book) helper (Ufida.T.BAP.SM.AccountHandler): the signed-in account's attached information,
// its name first (eap_account).
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Dal;

namespace Ufida.T.BAP.SM
{
    public class AccountHandler
    {
        public string[] GetAttachInfo()
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@id", BusinessContext.Current.UserInfo.AccountID ?? "");
            return new[] { session.findValue("select name from eap_account where id = @id") as string ?? "" };
        }
    }
}
