// Stand-in for the platform's "filter table" request (Ufida.T.BAP.Base.Report.FilterContext).
using System;

namespace Ufida.T.BAP.Base.Report
{
    [Serializable]
    public class FilterContext
    {
        public bool IsFilterSearch { get; set; }
        public FilterInfo FilterInfo { get; set; }
    }
}
