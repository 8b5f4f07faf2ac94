// Stand-in for the platform's web data cache as the pages name it (DataCache.DropDownColumnSetCache under Ufida.T.EAP.WebController):
// the reference drop-down column settings of Ufida.T.EAP.DataStruct.DataCache.DropDownColumnSetCache.
using System.Collections.Generic;

namespace Ufida.T.EAP.WebController
{
    public static class DataCache
    {
        public static class DropDownColumnSetCache
        {
            public static Dictionary<string, string> RefDropDownColumns
            {
                get { return Ufida.T.EAP.DataStruct.DataCache.DropDownColumnSetCache.RefDropDownColumns; }
            }

            public static Dictionary<string, string> RefDropDownMatchModes
            {
                get { return Ufida.T.EAP.DataStruct.DataCache.DropDownColumnSetCache.RefDropDownMatchModes; }
            }
        }
    }
}
