// Stand-in for the Inventory archive DTO of the platform's archives module (Ufida.T.AA.DTO.InventoryDTO): code, name and id of a row.
using System;

namespace Ufida.T.AA.DTO
{
    [Serializable]
    public class InventoryDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
