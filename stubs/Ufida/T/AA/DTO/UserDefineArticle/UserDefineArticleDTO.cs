// Stand-in for the platform's entry of a user-defined archive (Ufida.T.AA.DTO.UserDefineArticle.UserDefineArticleDTO).
using System;

namespace Ufida.T.AA.DTO.UserDefineArticle
{
    [Serializable]
    public class UserDefineArticleDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
