// Stand-in for the currency archive service interface (Ufida.T.AA.Interface.ICurrencyService).
using System.Collections;

namespace Ufida.T.AA.Interface
{
    public interface ICurrencyService
    {
        Ufida.T.AA.DTO.CurrencyDTO FindById(object id);
        IList FindList(string whereOql);
    }
}
