// Stand-in for the cloud platform's user-to-cloud-account binding (Ufida.T.EAP.GZQ.DTO.CSPUserRelationDTO).
namespace Ufida.T.EAP.GZQ.DTO
{
    public class CSPUserRelationDTO
    {
        public CSPUserBindSate BindState { get; set; }

        public CSPUserDTO CSPUserObj { get; set; }

        public string TUserId { get; set; }
    }
}
