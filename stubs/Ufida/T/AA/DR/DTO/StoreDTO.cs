// Stand-in for the store (retail shop) DTO of the platform's retail archives (Ufida.T.AA.DR.DTO.StoreDTO).
using System;

namespace Ufida.T.AA.DR.DTO
{
    [Serializable]
    public class StoreDTO : Ufida.T.EAP.Domains.DTO
    {
        public Ufida.T.EAP.Domains.EnumItem StoreType { get; set; }
        /// <summary>The branch store's distribution way.</summary>
        public Ufida.T.EAP.Domains.EnumItem BranchDistributionWay { get; set; }
        public Ufida.T.AA.DTO.PartnerDTO Customer { get; set; }
        /// <summary>The marketing organisation the store belongs to.</summary>
        public object IdmarketingOrgan { get; set; }
        public bool Disabled { get; set; }
    }
}
