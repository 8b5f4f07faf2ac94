// Stand-in for the platform's search plan (Ufida.T.EAP.QueryExt.DTO.SearchPlanInfo): the filter values a user chose for a report or list.
using System;

namespace Ufida.T.EAP.QueryExt.DTO
{
    [Serializable]
    public class SearchPlanInfo : Ufida.T.EAP.Domains.DTO
    {
        public string UserID { get; set; }
        public string PlanName { get; set; }
        public bool IsSystem { get; set; }
        public bool IsPublicPlan { get; set; }
        public SearchStyle SearchStyle { get; set; }
        /// <summary>The plan's named settings (OldPlanId, ReportDisplayStyle, ...).</summary>
        public System.Collections.Generic.Dictionary<string, object> Attributes { get; } = new System.Collections.Generic.Dictionary<string, object>();
        /// <summary>The plan's grouping items.</summary>
        public GroupItemInfoCollection GroupItemInfos { get; set; } = new GroupItemInfoCollection();
        private SearchPlanItemCollection searchPlanItems = new SearchPlanItemCollection();

        public string Name { get; set; }

        public SearchInfo SearchInfo { get; set; }

        public SearchPlanItemCollection SearchPlanItems
        {
            get { return searchPlanItems; }
            set { searchPlanItems = value ?? new SearchPlanItemCollection(); }
        }
    }
}
