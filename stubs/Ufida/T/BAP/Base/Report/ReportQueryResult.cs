// Stand-in for the platform's report answer (Ufida.T.BAP.Base.Report.ReportQueryResult): the work table holding the rows, plus flags for the page.
using System;

namespace Ufida.T.BAP.Base.Report
{
    [Serializable]
    public class ReportQueryResult
    {
        public string DbTempTableName { get; set; }
        public int RowCount { get; set; }
        /// <summary>The flags the report hands its page (none set: empty).</summary>
        public UserDefinedInfo UserDefinedInfo { get; set; } = new UserDefinedInfo();
    }
}
