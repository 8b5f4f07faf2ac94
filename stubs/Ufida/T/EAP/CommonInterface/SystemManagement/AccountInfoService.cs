// Stand-in implementation of the account-option service (AccountInfo): the options are rows of eap_accinformation,
// one a name (the module named with it is not kept).
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.EAP.CommonInterface.SystemManagement
{
    public class AccountInfoService : AccountInfo
    {
        public AccountInfoDTO GetAccountInfo(string sysID, string name)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@name", name);
            object value = session.findValue("select value from eap_accinformation where name = @name");
            return new AccInformationDTO { SysID = sysID, Name = name, Value = value as string };
        }
    }
}
