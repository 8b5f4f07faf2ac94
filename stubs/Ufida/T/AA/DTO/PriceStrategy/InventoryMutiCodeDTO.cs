// Stand-in for the platform archives' partner code of an inventory (Ufida.T.AA.DTO.PriceStrategy.InventoryMutiCodeDTO).
using System;

namespace Ufida.T.AA.DTO.PriceStrategy
{
    [Serializable]
    public class InventoryMutiCodeDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
