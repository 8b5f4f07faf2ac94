// Stand-in for the sales module's unit conversion kinds (Ufida.T.SA.DTO.UnitChangeType): fixed or floating rate.
using Ufida.T.EAP.Domains;

namespace Ufida.T.SA.DTO
{
    public static class UnitChangeType
    {
        public static readonly EnumItem Fixable = new EnumItem { Id = "7B29D3A4-1E0C-4E3F-9E61-2C1A1B2F0001", Code = "1", Name = "固定换算" };
        public static readonly EnumItem Float = new EnumItem { Id = "7B29D3A4-1E0C-4E3F-9E61-2C1A1B2F0002", Code = "2", Name = "浮动换算" };
    }
}
