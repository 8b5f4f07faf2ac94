// Stand-in for the platform's plan of a query scheme (Ufida.T.EAP.MetaInfo.SearchPlanInfoAA).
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
    public class SearchPlanInfoAA : Ufida.T.EAP.Domains.DTO
    {
        public int TFlag { get; set; }
        public object IdSearchInfo { get; set; }
        public bool IsDefault { get; set; }
        public bool IsDirectSearch { get; set; }
        public bool IsPublicPlan { get; set; }
        public bool IsSystem { get; set; }
        public int LayoutColumnCount { get; set; }
        public int LayoutStyle { get; set; }
        public string LayoutStylename { get; set; }
        public int MaxItemCount { get; set; }
        public List<SearchPlanItemAA> PlanItemAAs { get; set; } = new List<SearchPlanItemAA>();
        public string PlanName { get; set; }
        public object SearchId { get; set; }
        public string SearchName { get; set; }
        public int SearchStyle { get; set; }
        public string SearchStylename { get; set; }
        public object UserId { get; set; }
    }
}
