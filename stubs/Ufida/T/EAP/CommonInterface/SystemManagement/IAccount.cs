// Stand-in for the platform's account service interface (Ufida.T.EAP.CommonInterface.SystemManagement.IAccount).
namespace Ufida.T.EAP.CommonInterface.SystemManagement
{
    public interface IAccount
    {
        /// <summary>The account sets (columns cAcc_Num, cAcc_Name, cAcc_MasterID ...).</summary>
        Ufida.T.EAP.Data.UFTable GetAccounts();
        /// <summary>The signed-in account (column CompanyName ...).</summary>
        Ufida.T.EAP.Data.UFTable GetModifyAccount();
    }
}
