// Stand-in for the District archive DTO of the platform's archives module (Ufida.T.AA.DTO.DistrictDTO): code, name and id of a row.
using System;

namespace Ufida.T.AA.DTO
{
    [Serializable]
    public class DistrictDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
