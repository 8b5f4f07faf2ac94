// Stand-in for the member type DTO of the platform's archives module (Ufida.T.AA.DR.DTO.MemberTypeDTO).
using System;

namespace Ufida.T.AA.DR.DTO
{
    [Serializable]
    public class MemberTypeDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
