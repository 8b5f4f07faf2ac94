// Stand-in for the InvLocation archive DTO of the platform's archives module (Ufida.T.AA.DTO.InvLocationDTO): code, name and id of a row.
using System;

namespace Ufida.T.AA.DTO
{
    [Serializable]
    public class InvLocationDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
