// Stand-in for the platform's filters of a search control (Ufida.T.EAP.SearchControl.FilterControlCollection): in order, and by field name (null when absent).
using System;
using System.Collections.Generic;

namespace Ufida.T.EAP.SearchControl
{
    public class FilterControlCollection : List<FilterControl>
    {
        public FilterControl this[string fieldName]
        {
            get { return Find(f => string.Equals(f.FieldName, fieldName, StringComparison.OrdinalIgnoreCase)); }
        }
    }
}
