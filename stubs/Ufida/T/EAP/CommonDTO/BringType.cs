// Stand-in for the platform's kind of an operation-log entry (Ufida.T.EAP.CommonDTO.BringType).
namespace Ufida.T.EAP.CommonDTO
{
    public enum BringType
    {
        Normal,
        Self,
        PAGE,
        ProcessData,
        SingleTarget,
        GeneralBringType,
        Right,
        UI
    }
}
