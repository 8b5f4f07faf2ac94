// Stand-in for the cloud platform's organisation bind state (Ufida.T.EAP.GZQ.DTO.CSPOrgBindState).
namespace Ufida.T.EAP.GZQ.DTO
{
    public enum CSPOrgBindState
    {
        UNDIFINED,
        Binding,
        Bind,
        Forbidden,
        Freezed
    }
}
