// Stand-in for the marketing organisation archive DTO (Ufida.T.AA.DTO.MarketingOrganDTO): a row of AA_MarketingOrgan, an entry of a
// user-defined archive.
using System;

namespace Ufida.T.AA.DTO
{
    [Serializable]
    public class MarketingOrganDTO : Ufida.T.AA.DTO.UserDefineArticle.UserDefineArticleDTO
    {
        public bool IsHeaderQuaters { get; set; }
        public MarketingOrganDTO Parent { get; set; }
    }
}
