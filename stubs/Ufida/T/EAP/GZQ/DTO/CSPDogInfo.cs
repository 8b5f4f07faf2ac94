// Stand-in for the cloud platform's key information (Ufida.T.EAP.GZQ.DTO.CSPDogInfo).
namespace Ufida.T.EAP.GZQ.DTO
{
    public class CSPDogInfo
    {
        public string CompanyName { get; set; }
    }
}
