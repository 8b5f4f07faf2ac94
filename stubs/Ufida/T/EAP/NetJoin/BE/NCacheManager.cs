// Stand-in for the cloud link's enterprise cache (Ufida.T.EAP.NetJoin.BE.NCacheManager): enterprises by id, in memory.
using System.Collections.Generic;
using Ufida.T.EAP.NetJoin.DTO;

namespace Ufida.T.EAP.NetJoin.BE
{
    public static class NCacheManager
    {
        private static readonly Dictionary<string, EnterpriseInfo> enterprises = new Dictionary<string, EnterpriseInfo>();

        public static EnterpriseInfo GetEnterpriseInfo(string orgid)
        {
            lock (enterprises)
            {
                EnterpriseInfo info;
                return enterprises.TryGetValue(orgid ?? string.Empty, out info) ? info : null;
            }
        }

        public static void SetEnterpriseInfo(string orgid, EnterpriseInfo info)
        {
            lock (enterprises)
                enterprises[orgid ?? string.Empty] = info;
        }
    }
}
