// Stand-in for the sales module's gift of a promotion scheme (Ufida.T.SA.DTO.PromotionPresentsDTO).
using System;

namespace Ufida.T.SA.DTO
{
    [Serializable]
    public class PromotionPresentsDTO : Ufida.T.EAP.Domains.DTO
    {
        public decimal? Amount { get; set; }
        public decimal? BasePrice { get; set; }
        public string CompositionQuantity { get; set; }
        public string Idinventory { get; set; }
        public string Idunit { get; set; }
        public object Idunit2 { get; set; }
        public Ufida.T.AA.DTO.InventoryDTO Inventory { get; set; }
        public Ufida.T.AA.DTO.UnitDTO Unit { get; set; }
        public Ufida.T.AA.DTO.UnitDTO Unit2 { get; set; }
        public bool IsSelectScheme { get; set; }
        public string PartnerInventoryCode { get; set; }
        public string PartnerInventoryName { get; set; }
        public decimal? Price { get; set; }
        public decimal? Price2 { get; set; }
        public string PromotionSchemeDesc { get; set; }
        public string PromotionTypeID { get; set; }
        public string PromotionTypeName { get; set; }
        public string PromotionVoucherCode { get; set; }
        public string PromotionVoucherID { get; set; }
        public decimal? Quantity { get; set; }
        public decimal? Quantity2 { get; set; }
        public decimal? RetailAmount { get; set; }
        public decimal? RetailPrice { get; set; }
        public decimal? UnitExchangeRate { get; set; }
    }
}
