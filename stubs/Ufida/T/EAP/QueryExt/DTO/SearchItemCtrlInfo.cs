// Stand-in for the platform's editing settings of a search item (Ufida.T.EAP.QueryExt.DTO.SearchItemCtrlInfo).
using System;

namespace Ufida.T.EAP.QueryExt.DTO
{
    [Serializable]
    public class SearchItemCtrlInfo
    {
        public ControlType ControlType { get; set; }
        public PrefixCheckCtrlStyle PrefixCheckCtrlStyle { get; set; }
    }
}
