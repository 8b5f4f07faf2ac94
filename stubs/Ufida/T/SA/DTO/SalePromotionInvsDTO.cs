// Stand-in for the sales module's promoted product of a voucher (Ufida.T.SA.DTO.SalePromotionInvsDTO).
using System;
using System.Collections.Generic;

namespace Ufida.T.SA.DTO
{
    [Serializable]
    public class SalePromotionInvsDTO : Ufida.T.EAP.Domains.DTO
    {
        public string Idinventory { get; set; }
        public string Idunit { get; set; }
        public Ufida.T.AA.DTO.InventoryDTO Inventory { get; set; }
        public Ufida.T.AA.DTO.UnitDTO Unit { get; set; }
        public bool IsSelectPresent { get; set; }
        public string PromotionVoucherID { get; set; }
        public List<PromotionSchemesDTO> PromotionSchemes { get; set; }
    }
}
