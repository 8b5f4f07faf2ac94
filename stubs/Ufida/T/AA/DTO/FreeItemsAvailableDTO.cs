// Stand-in for the platform's free-item enumeration value of an inventory (Ufida.T.AA.DTO.FreeItemsAvailableDTO).
using System;

namespace Ufida.T.AA.DTO
{
    [Serializable]
    public class FreeItemsAvailableDTO
    {
        public string Name { get; set; }
        public object IdEnumitem { get; set; }
    }
}
