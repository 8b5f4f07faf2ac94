// Stand-in for the member DTO of the platform's archives module (Ufida.T.AA.DR.DTO.MemberDTO).
using System;

namespace Ufida.T.AA.DR.DTO
{
    [Serializable]
    public class MemberDTO : Ufida.T.EAP.Domains.DTO
    {
        public string Password { get; set; }
        public string CardCode { get; set; }
    }
}
