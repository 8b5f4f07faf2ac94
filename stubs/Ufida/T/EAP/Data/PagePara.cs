// Stand-in for the platform's paging figures of a table (Ufida.T.EAP.Data.PagePara): rows and pages of the whole result.
using System;

namespace Ufida.T.EAP.Data
{
    [Serializable]
    public class PagePara
    {
        public int TotalCount { get; set; }
        public int CurrentPageNum { get; set; }
        public int PerPageSize { get; set; }
        public int TotalPageNum { get; set; }
    }
}
