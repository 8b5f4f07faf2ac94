// Stand-in for the platform's search plan items (Ufida.T.EAP.QueryExt.DTO.SearchPlanItemCollection): looked up by field name (the exact name, else one in another case), null when absent.
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.QueryExt.DTO
{
    [Serializable]
    public class SearchPlanItemCollection : List<SearchPlanItem>
    {
        public SearchPlanItem this[string fieldName]
        {
            get { return Find(item => item.FieldName == fieldName) ?? Find(item => string.Equals(item.FieldName, fieldName, StringComparison.OrdinalIgnoreCase)); }
        }
    }
}
