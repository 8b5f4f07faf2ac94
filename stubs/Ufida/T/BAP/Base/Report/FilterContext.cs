// Stand-in for the platform's "filter table" request (Ufida.T.BAP.Base.Report.FilterContext).
using System;

namespace Ufida.T.BAP.Base.Report
{
    [Serializable]
    public class FilterContext
    {
        /// <summary>The pick-list the user is filling and its current value ("filter table" mode).</summary>
        public string CurFilterName { get; set; }
        public object CurFilterValue { get; set; }
        public string ActionClass { get; set; }
        public bool IsFilterSearch { get; set; }
        public FilterInfo FilterInfo { get; set; }
    }
}
