// Stand-in for the platform archives' unit group DTO (Ufida.T.AA.DTO.UnitGroupDTO).
using System;

namespace Ufida.T.AA.DTO
{
    [Serializable]
    public class UnitGroupDTO : Ufida.T.EAP.Domains.DTO
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }
}
