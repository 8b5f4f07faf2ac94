// Stand-in for the sales module's promotion scheme met by a product (Ufida.T.SA.DTO.PromotionSchemesDTO).
using System;
using System.Collections.Generic;

namespace Ufida.T.SA.DTO
{
    [Serializable]
    public class PromotionSchemesDTO : Ufida.T.EAP.Domains.DTO
    {
        public decimal? AppQuantity { get; set; }
        public int? AppRows { get; set; }
        public decimal? GiftItem { get; set; }
        public string Idinventory { get; set; }
        public string Idunit { get; set; }
        public Ufida.T.AA.DTO.InventoryDTO Inventory { get; set; }
        public Ufida.T.AA.DTO.UnitDTO Unit { get; set; }
        public bool IsMemberIntegral { get; set; }
        public bool IsMultipleGift { get; set; }
        public bool IsSelectScheme { get; set; }
        public string PromotionSchemeDesc { get; set; }
        public string PromotionTypeID { get; set; }
        public string PromotionTypeName { get; set; }
        public string PromotionVoucherCode { get; set; }
        public string PromotionVoucherID { get; set; }
        public string PromotionVoucherTs { get; set; }
        public decimal? Quantity { get; set; }
        public decimal? QuantityMeet { get; set; }
        public List<PromotionPresentsDTO> SchemePresents { get; set; }
        public List<PromotionPresentsDTO> SelectPresents { get; set; }
    }
}
