// Stand-in for the platform's chart-of-accounts service (Ufida.T.AA.FI.Interface.IAccountService).
using Ufida.T.AA.FI.DTO;

namespace Ufida.T.AA.FI.Interface
{
    public interface IAccountService
    {
        AccountDTO FindById(string id);
        void CopyAccounts(AccountDTO source, AccountDTO target);
    }
}
