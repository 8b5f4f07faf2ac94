// Stand-in for the platform's user DTO (Ufida.T.EAP.Privilege.DTO.UserDTO).
using System;

namespace Ufida.T.EAP.Privilege.DTO
{
    [Serializable]
    public class UserDTO : Ufida.T.EAP.Domains.DTO
    {
        public int ShowNewFuncIntro { get; set; }
    }
}
