// Stand-in for the platform's user DTO (Ufida.T.EAP.Privilege.DTO.UserDTO).
using System;

namespace Ufida.T.EAP.Privilege.DTO
{
    [Serializable]
    public class UserDTO : Ufida.T.EAP.Privilege.UserDTO
    {
        public Ufida.T.AA.DTO.MarketingOrganDTO MarketingOrganDTO { get; set; }
        public int ShowNewFuncIntro { get; set; }

        public string Mobile { get; set; }
    }
}
