// Stand-in for the platform's alignment of a carried report item's name (Ufida.T.EAP.Report.DTO.CarriedItemAlign).
namespace Ufida.T.EAP.Report.DTO
{
    public enum CarriedItemAlign
    {
        FrontRight = 0
    }
}
