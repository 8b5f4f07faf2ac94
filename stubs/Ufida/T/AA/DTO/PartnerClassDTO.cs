// Stand-in for the PartnerClass archive DTO of the platform's archives module (Ufida.T.AA.DTO.PartnerClassDTO): code, name and id of a row.
using System;

namespace Ufida.T.AA.DTO
{
    [Serializable]
    public class PartnerClassDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
