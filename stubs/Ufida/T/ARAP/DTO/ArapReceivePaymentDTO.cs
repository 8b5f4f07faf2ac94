// Stand-in for the receivables/payables module's receipt-and-payment voucher DTO (Ufida.T.ARAP.DTO.ArapReceivePaymentDTO).
using System;

namespace Ufida.T.ARAP.DTO
{
    [Serializable]
    public class ArapReceivePaymentDTO : Ufida.T.EAP.Domains.DTO
    {
        public string Code { get; set; }
    }
}
