// Stand-in for the archives module's inventory price DTO (Ufida.T.AA.DTO.PriceStrategy.InventoryPriceDTO).
using System;

namespace Ufida.T.AA.DTO.PriceStrategy
{
    [Serializable]
    public class InventoryPriceDTO : Ufida.T.EAP.Domains.DTO
    {
        public object Idunit { get; set; }
        public decimal? RetailPriceNew { get; set; }
    }
}
