// Stand-in for the platform archives' unit rate of an inventory (Ufida.T.AA.DTO.InvUnitPriceDTO).
using System;

namespace Ufida.T.AA.DTO
{
    [Serializable]
    public class InvUnitPriceDTO : Ufida.T.EAP.Domains.DTO
    {
        public object Idunit { get; set; }
        public decimal? RateOfExchange { get; set; }
    }
}
