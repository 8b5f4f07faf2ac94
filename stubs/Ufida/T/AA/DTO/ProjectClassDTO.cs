// Stand-in for the ProjectClass archive DTO of the platform's archives module (Ufida.T.AA.DTO.ProjectClassDTO): code, name and id of a row.
using System;

namespace Ufida.T.AA.DTO
{
    [Serializable]
    public class ProjectClassDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
