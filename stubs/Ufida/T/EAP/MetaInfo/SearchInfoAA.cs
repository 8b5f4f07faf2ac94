// Stand-in for the platform's query scheme (Ufida.T.EAP.MetaInfo.SearchInfoAA).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.SM.MessageCenter.DTO;

namespace Ufida.T.EAP.MetaInfo
{
    [Serializable]
    public class SearchInfoAA : Ufida.T.EAP.Domains.DTO
    {
        public int TFlag { get; set; }
        public List<SearchItemAA> SearchItemAAs { get; set; } = new List<SearchItemAA>();
        public List<SearchItemCtrlInfoAA> SearchItemCtrlInfoAAs { get; set; } = new List<SearchItemCtrlInfoAA>();
        public List<SearchPlanInfoAA> SearchPlanInfoAAs { get; set; } = new List<SearchPlanInfoAA>();
        public int SearchType { get; set; }
        public string Searchtypename { get; set; }
        public string Title { get; set; }
    }
}
