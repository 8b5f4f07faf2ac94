// Stand-in for the RdStyle archive DTO of the platform's archives module (Ufida.T.AA.DTO.RdStyleDTO): code, name and id of a row.
using System;

namespace Ufida.T.AA.DTO
{
    [Serializable]
    public class RdStyleDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
