// Stand-in for the platform's user DTO as the user service hands it out (Ufida.T.EAP.Privilege.UserDTO), with the user's marketing
// organisation.
using System;

namespace Ufida.T.EAP.Privilege
{
    [Serializable]
    public class UserDTO : Ufida.T.EAP.Domains.DTO
    {
        public Ufida.T.AA.DTO.MarketingOrganDTO MarketingOrganDTO { get; set; }
        public bool IsStoped { get; set; }
    }
}
