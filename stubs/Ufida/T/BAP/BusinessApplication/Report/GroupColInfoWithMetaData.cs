// Stand-in for the platform's grouping column with its metadata (Ufida.T.BAP.BusinessApplication.Report.GroupColInfoWithMetaData).
using System;
using Ufida.T.EAP.ReportModel;

namespace Ufida.T.BAP.BusinessApplication.Report
{
    [Serializable]
    public class GroupColInfoWithMetaData
    {
        public GroupColumnInfo GroupColumnInfo { get; set; }
    }
}
