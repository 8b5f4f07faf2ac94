// Stand-in for the platform's outcome of a logged operation (Ufida.T.EAP.CommonDTO.Status); NORMAL is the other spelling of Normal.
namespace Ufida.T.EAP.CommonDTO
{
    public enum Status
    {
        Normal,
        Success,
        FAIL,
        SUCESS = Success,
        NORMAL = Normal
    }
}
