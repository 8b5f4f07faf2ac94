// Stand-in for the cloud link's customer-server record (Ufida.T.EAP.NetJoin.DTO.TPServerDTO).
using System.Collections.Generic;

namespace Ufida.T.EAP.NetJoin.DTO
{
    public class TPServerDTO
    {
        public TPServerDTO()
        {
            Enterprise = new List<EnterpriseInfo>();
        }

        public string MAC { get; set; }
        public List<EnterpriseInfo> Enterprise { get; set; }
    }
}
