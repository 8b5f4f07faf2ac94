// Stand-in for the marketing organisation archive DTO (Ufida.T.AA.DTO.MarketingOrganDTO): a row of AA_MarketingOrgan.
using System;

namespace Ufida.T.AA.DTO
{
    [Serializable]
    public class MarketingOrganDTO : Ufida.T.EAP.Domains.DTO
    {
        public bool IsHeaderQuaters { get; set; }
    }
}
