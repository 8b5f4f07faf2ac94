// Stand-in for the InventoryClass archive DTO of the platform's archives module (Ufida.T.AA.DTO.InventoryClassDTO): code, name and id of a row.
using System;

namespace Ufida.T.AA.DTO
{
    [Serializable]
    public class InventoryClassDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
