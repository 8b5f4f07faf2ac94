// Stand-in for the long-request helper under the name some pages give it (Ufida.T.LANVAVIA.Web.Comm.PowerRequest): the same as
// Ufida.T.BAP.Web.Core.PowerRequest.
using System.Web.UI;

namespace Ufida.T.LANVAVIA.Web.Comm
{
    public static class PowerRequest
    {
        public static string GetPowerRequestKey(Page page) { return Ufida.T.BAP.Web.Core.PowerRequest.GetPowerRequestKey(page); }
        public static string QueryString(Page page, string name) { return Ufida.T.BAP.Web.Core.PowerRequest.QueryString(page, name); }
        public static string GetPowerRequestDicKeysString(Page page) { return Ufida.T.BAP.Web.Core.PowerRequest.GetPowerRequestDicKeysString(page); }
        public static string GetPowerRequestDicValuesString(Page page) { return Ufida.T.BAP.Web.Core.PowerRequest.GetPowerRequestDicValuesString(page); }
    }
}
