// Stand-in for the platform's search plan item (Ufida.T.EAP.QueryExt.DTO.SearchPlanItem): one filter field with its value or range.
using System;

namespace Ufida.T.EAP.QueryExt.DTO
{
    [Serializable]
    public class SearchPlanItem
    {
        /// <summary>The field, as "Alias.Column" for a column of the report's tables.</summary>
        public string FieldName { get; set; }
        public string BeginValue { get; set; }
        public string EndValue { get; set; }
        public string BeginText { get; set; }
        public string EndText { get; set; }
        public bool Selected { get; set; }
    }
}
