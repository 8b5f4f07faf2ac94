// Stand-in for the cloud platform's organisation (Ufida.T.EAP.GZQ.DTO.CSPOrgDTO), as an account's binding names it.
namespace Ufida.T.EAP.GZQ.DTO
{
    public class CSPOrgDTO
    {
        public string OrgName { get; set; }
    }
}
