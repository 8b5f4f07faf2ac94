// Stand-in for the cloud platform's account-to-organisation binding (Ufida.T.EAP.GZQ.DTO.CSPOrgRelationDTO).
namespace Ufida.T.EAP.GZQ.DTO
{
    public class CSPOrgRelationDTO
    {
        public CSPOrgBindState BindState { get; set; }

        public CSPOrgDTO CSPOrgObj { get; set; }
    }
}
