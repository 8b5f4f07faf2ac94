// Stand-in for the platform archives' unit DTO (Ufida.T.AA.DTO.UnitDTO): a unit of measure (AA_Unit).
using System;

namespace Ufida.T.AA.DTO
{
    [Serializable]
    public class UnitDTO : Ufida.T.EAP.Domains.DTO
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public Ufida.T.EAP.Domains.EnumItem ChangeType { get; set; }
        public decimal ChangeRate { get; set; }
        public bool IsMainUnit { get; set; }
        public Ufida.T.EAP.Domains.EnumItem ChangeType1 { get; set; }
    }
}
