// Stand-in for the platform's drill-down answer (Ufida.T.BAP.Base.Report.ReportAssociateResult).
using System;
using Ufida.T.BAP.Base.DataStructure;

namespace Ufida.T.BAP.Base.Report
{
    [Serializable]
    public class ReportAssociateResult
    {
        /// <summary>A "select id from ..." subquery of the detail rows.</summary>
        public string DetailIDSql { get; set; }
        public SerializableDictionary<string, string> DetailIDSqlOfDict { get; set; }
    }
}
