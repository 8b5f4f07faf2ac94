// Stand-in for the cloud platform's cloud user account (Ufida.T.EAP.GZQ.DTO.CSPUserDTO).
namespace Ufida.T.EAP.GZQ.DTO
{
    public class CSPUserDTO
    {
        public string CSPUserName { get; set; }
    }
}
