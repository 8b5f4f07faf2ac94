// Stand-in for a member level's stored-value rule row (Ufida.T.AA.DR.DTO.StorageRuleDTO).
using System;

namespace Ufida.T.AA.DR.DTO
{
    [Serializable]
    public class StorageRuleDTO : Ufida.T.EAP.Domains.DTO
    {
        public decimal FullAmount { get; set; }
        public DateTime EffectiveDate { get; set; }
        public DateTime ExpirationDate { get; set; }
        public Ufida.T.EAP.Domains.EnumItem StorageType { get; set; }
    }
}
