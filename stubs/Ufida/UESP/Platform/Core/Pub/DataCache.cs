// Stand-in for the platform's data cache (Ufida.UESP.Platform.Core.Pub.DataCache): the user enumerations kept in memory.
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.UESP.Platform.Core.Pub
{
    public static class DataCache
    {
        public static readonly EnumCacheData EnumCache = new EnumCacheData();

        public class EnumCacheData
        {
            public List<EnumObj> EnumList = new List<EnumObj>();
        }
    }
}
