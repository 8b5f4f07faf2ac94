// Stand-in for the Department archive DTO of the platform's archives module (Ufida.T.AA.DTO.DepartmentDTO): code, name and id of a row.
using System;

namespace Ufida.T.AA.DTO
{
    [Serializable]
    public class DepartmentDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
