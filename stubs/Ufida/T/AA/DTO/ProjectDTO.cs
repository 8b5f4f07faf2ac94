// Stand-in for the Project archive DTO of the platform's archives module (Ufida.T.AA.DTO.ProjectDTO): code, name and id of a row.
using System;

namespace Ufida.T.AA.DTO
{
    [Serializable]
    public class ProjectDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
