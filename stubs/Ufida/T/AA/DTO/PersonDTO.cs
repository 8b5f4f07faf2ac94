// Stand-in for the Person archive DTO of the platform's archives module (Ufida.T.AA.DTO.PersonDTO): code, name and id of a row.
using System;

namespace Ufida.T.AA.DTO
{
    [Serializable]
    public class PersonDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
