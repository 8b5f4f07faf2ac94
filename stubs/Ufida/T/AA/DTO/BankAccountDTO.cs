// Stand-in for the bank account DTO of the platform's archives module (Ufida.T.AA.DTO.BankAccountDTO).
using System;

namespace Ufida.T.AA.DTO
{
    [Serializable]
    public class BankAccountDTO : Ufida.T.EAP.Domains.DTO
    {
        public object Idcurrency { get; set; }
        public CurrencyDTO Currency { get; set; }
    }
}
