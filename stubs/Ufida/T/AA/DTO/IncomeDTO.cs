// Stand-in for the Income archive DTO of the platform's archives module (Ufida.T.AA.DTO.IncomeDTO): code, name and id of a row.
using System;

namespace Ufida.T.AA.DTO
{
    [Serializable]
    public class IncomeDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
