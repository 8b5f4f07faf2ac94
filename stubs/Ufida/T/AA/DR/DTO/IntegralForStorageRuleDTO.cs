// Stand-in for a member level's points-to-stored-value rule row (Ufida.T.AA.DR.DTO.IntegralForStorageRuleDTO).
using System;

namespace Ufida.T.AA.DR.DTO
{
    [Serializable]
    public class IntegralForStorageRuleDTO : Ufida.T.EAP.Domains.DTO
    {
        public decimal FullIntegral { get; set; }
        public DateTime EffectiveDate { get; set; }
        public DateTime ExpirationDate { get; set; }
    }
}
