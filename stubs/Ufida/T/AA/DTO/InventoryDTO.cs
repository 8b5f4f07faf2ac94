// Stand-in for the Inventory archive DTO of the platform's archives module (Ufida.T.AA.DTO.InventoryDTO): code, name and id of a row.
using System;

namespace Ufida.T.AA.DTO
{
    [Serializable]
    public class InventoryDTO : Ufida.T.EAP.Domains.DTO
    {
        public string Shorthand { get; set; }
        public bool IsSingleUnit { get; set; }
        public System.Collections.Generic.List<InvBarCodeDTO> InvBarCodeDTOs { get; set; }
        public object IdunitGroup { get; set; }
        public System.Collections.Generic.List<InvUnitPriceDTO> InvUnitPriceDTOs { get; set; }
        public System.Collections.Generic.List<PriceStrategy.InventoryPriceDTO> InventoryPriceDTOs { get; set; }
        public string InventoryDescript { get; set; }
        public decimal LatestCost { get; set; }
        public decimal AvagCost { get; set; }
        public bool IsSale { get; set; }
        public bool IsMadeSelf { get; set; }
        public bool IsMadeRequest { get; set; }
        public bool IsPurchase { get; set; }
        public bool IsMaterial { get; set; }
        public bool IsSuite { get; set; }
        public bool IsLaborCost { get; set; }
        public bool Disabled { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string Specification { get; set; }
        public UnitDTO Unit { get; set; }
        public UnitGroupDTO UnitGroup { get; set; }
        public object IdUnitByStock { get; set; }
    }
}
