// Stand-in for the cloud platform's user bind state (Ufida.T.EAP.GZQ.DTO.CSPUserBindSate).
namespace Ufida.T.EAP.GZQ.DTO
{
    public enum CSPUserBindSate
    {
        UnBind,
        Invite,
        ACCEPT,
        UnConfirmed
    }
}
