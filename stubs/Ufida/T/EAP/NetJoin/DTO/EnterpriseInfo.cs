// Stand-in for the cloud link's enterprise record (Ufida.T.EAP.NetJoin.DTO.EnterpriseInfo).
namespace Ufida.T.EAP.NetJoin.DTO
{
    public class EnterpriseInfo
    {
        public string EntId { get; set; }
        public string MelrilinVersion { get; set; }
        public string MelrilinVersionNo { get; set; }
        public string ProductVersion { get; set; }
    }
}
