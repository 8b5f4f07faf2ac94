// Stand-in for the platform's account-option service (Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo).
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.EAP.CommonInterface.SystemManagement
{
    public interface AccountInfo
    {
        /// <summary>The option of the module (sysID) by name; its Value is null when the account has none.</summary>
        AccountInfoDTO GetAccountInfo(string sysID, string name);
    }
}
