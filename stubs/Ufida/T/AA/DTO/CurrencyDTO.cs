// Stand-in for the currency DTO of the platform's archives module (Ufida.T.AA.DTO.CurrencyDTO): a row of AA_Currency.
using System;

namespace Ufida.T.AA.DTO
{
    [Serializable]
    public class CurrencyDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
