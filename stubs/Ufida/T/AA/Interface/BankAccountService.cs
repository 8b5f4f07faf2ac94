// Stand-in implementation of the bank account service (IBankAccountService): accounts are rows of aa_bankaccount, each read with
// its currency (idcurrency).
using System.Collections;
using Ufida.T.AA.DTO;
using Ufida.T.BAP.BusinessApplication.Entity;

namespace Ufida.T.AA.Interface
{
    public class BankAccountService : BusinessEntityBpBase<BusinessEntityTemplate<BankAccountDTO>, BankAccountDTO>, IBankAccountService
    {
        public IList FindList(string whereOql)
        {
            return FindList("*", whereOql);
        }

        /// <summary>The accounts with all their fields and their currency (Currency.Name and the like among the fields named).</summary>
        public override IList FindList(string selectFields, string whereOql)
        {
            return FindListWithLevel("*", whereOql, 2);
        }
    }
}
