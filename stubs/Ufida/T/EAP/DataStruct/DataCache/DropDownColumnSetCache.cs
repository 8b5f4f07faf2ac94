// Stand-in for the platform's cache of reference drop-down column settings (Ufida.T.EAP.DataStruct.DataCache.DropDownColumnSetCache),
// keyed "dropdowngrid_<refobject>"; VoucherHelper.InitDropDownGridColumns fills it.
using System.Collections.Generic;

namespace Ufida.T.EAP.DataStruct.DataCache
{
    public static class DropDownColumnSetCache
    {
        public static Dictionary<string, string> RefDropDownColumns { get; set; }
        public static Dictionary<string, string> RefDropDownMatchModes { get; set; }
        public static Dictionary<string, string> RefSortFields { get; set; }
    }
}
