// Stand-in for the ExpenseItem archive DTO of the platform's archives module (Ufida.T.AA.DTO.ExpenseItemDTO): code, name and id of a row.
using System;

namespace Ufida.T.AA.DTO
{
    [Serializable]
    public class ExpenseItemDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
