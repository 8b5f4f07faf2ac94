// Stand-in for the platform's search plan (Ufida.T.EAP.QueryExt.DTO.SearchPlanInfo): the filter values a user chose for a report or list.
using System;

namespace Ufida.T.EAP.QueryExt.DTO
{
    [Serializable]
    public class SearchPlanInfo
    {
        private SearchPlanItemCollection searchPlanItems = new SearchPlanItemCollection();

        public string Name { get; set; }

        public SearchPlanItemCollection SearchPlanItems
        {
            get { return searchPlanItems; }
            set { searchPlanItems = value ?? new SearchPlanItemCollection(); }
        }
    }
}
