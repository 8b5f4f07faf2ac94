// Stand-in for the platform's currency archive service (implements Ufida.T.AA.Interface.ICurrencyService): the currencies of AA_Currency.
using System.Collections;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;

namespace Ufida.T.AA.Interface
{
    public class CurrencyService : ICurrencyService
    {
        public IList FindList(string whereOql)
        {
            return new NewDTOPersister().Search(new CurrencyDTO(), new OqlCommand { WhereOql = whereOql });
        }
    }
}
