// Stand-in for the platform's search plan item (Ufida.T.EAP.QueryExt.DTO.SearchPlanItem): one filter field with its value or range.
using System;

namespace Ufida.T.EAP.QueryExt.DTO
{
    [Serializable]
    public class SearchPlanItem
    {
        /// <summary>The stored value behind BeginValue (a code where BeginValue shows text).</summary>
        public string RealValue { get; set; }
        /// <summary>The field, as "Alias.Column" for a column of the report's tables.</summary>
        public string FieldName { get; set; }
        public string BeginValue { get; set; }
        public string EndValue { get; set; }
        public string BeginText { get; set; }
        public string EndText { get; set; }
        public bool Selected { get; set; }
        /// <summary>The position of the item in its plan.</summary>
        public int OrderNum { get; set; }
        /// <summary>The search item (field) the plan item fills.</summary>
        public SearchItem SearchItem { get; set; }
    }
}
