// Stand-in for the partner (customer) DTO of the platform's archives module (Ufida.T.AA.DTO.PartnerDTO).
using System;

namespace Ufida.T.AA.DTO
{
    [Serializable]
    public class PartnerDTO : Ufida.T.EAP.Domains.DTO
    {
        /// <summary>The partner is a retail (walk-in) customer.</summary>
        public bool SellCustomer { get; set; }
    }
}
