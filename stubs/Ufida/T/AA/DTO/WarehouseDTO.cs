// Stand-in for the Warehouse archive DTO of the platform's archives module (Ufida.T.AA.DTO.WarehouseDTO): code, name and id of a row.
using System;

namespace Ufida.T.AA.DTO
{
    [Serializable]
    public class WarehouseDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
