// Stand-in for the sales module's chosen scheme and gifts handed back to the voucher (Ufida.T.SA.DTO.ResultPromotionPresentDTO).
using System;
using System.Collections.Generic;

namespace Ufida.T.SA.DTO
{
    [Serializable]
    public class ResultPromotionPresentDTO : Ufida.T.EAP.Domains.DTO
    {
        public decimal? AppQuantity { get; set; }
        public int? AppRows { get; set; }
        public decimal? GiftItem { get; set; }
        public string Idinventory { get; set; }
        public string Idunit { get; set; }
        public bool IsMemberIntegral { get; set; }
        public bool IsMultipleGift { get; set; }
        public string PromotionTypeID { get; set; }
        public string PromotionTypeName { get; set; }
        public string PromotionVoucherCode { get; set; }
        public string PromotionVoucherID { get; set; }
        public string PromotionVoucherTs { get; set; }
        public decimal? QuantityMeet { get; set; }
        public List<PromotionPresentsDTO> selPresents { get; set; }
    }
}
