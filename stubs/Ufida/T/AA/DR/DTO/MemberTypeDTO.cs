// Stand-in for the member type DTO of the platform's archives module (Ufida.T.AA.DR.DTO.MemberTypeDTO).
using System;

namespace Ufida.T.AA.DR.DTO
{
    [Serializable]
    public class MemberTypeDTO : Ufida.T.EAP.Domains.DTO
    {
        public Ufida.T.EAP.Domains.EnumItem DiscountType { get; set; }
        public Ufida.T.EAP.Domains.EnumItem IntegralType { get; set; }
        public bool IsDiscount { get; set; }
        public bool IsIntegral { get; set; }
        public bool IsStorage { get; set; }
        public bool IsNeedPwd { get; set; }
        public decimal? CanOverAmount { get; set; }
        public decimal? BottomAmount { get; set; }
        public System.Collections.Generic.List<StorageRuleDTO> StorageRuleDetails { get; set; } = new System.Collections.Generic.List<StorageRuleDTO>();
        public System.Collections.Generic.List<IntegralForStorageRuleDTO> IntegralForStorageRuleDetails { get; set; } = new System.Collections.Generic.List<IntegralForStorageRuleDTO>();
    }
}
