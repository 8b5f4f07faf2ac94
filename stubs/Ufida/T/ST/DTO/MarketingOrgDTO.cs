// Stand-in for the stock module's marketing organisation DTO (Ufida.T.ST.DTO.MarketingOrgDTO): the archive DTO as the stock module hands it out.
using System;

namespace Ufida.T.ST.DTO
{
    [Serializable]
    public class MarketingOrgDTO : Ufida.T.AA.DTO.MarketingOrganDTO
    {
    }
}
