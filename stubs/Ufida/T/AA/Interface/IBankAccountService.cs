// Stand-in for the platform's bank account service (Ufida.T.AA.Interface.IBankAccountService).
using Ufida.T.AA.DTO;
using Ufida.T.BAP.Base;

namespace Ufida.T.AA.Interface
{
    public interface IBankAccountService : IEntityService<BankAccountDTO>, IEntityFindService<BankAccountDTO>
    {
        System.Collections.IList FindList(string whereOql);
    }
}
