// Stand-in for the platform's report table model (Ufida.T.EAP.ReportModel.TTableInfo): its groupings.
using System.Collections.Generic;

namespace Ufida.T.EAP.ReportModel
{
    public class TTableInfo
    {
        public TTableInfo()
        {
            GroupColumnInfos = new List<GroupColumnInfo>();
        }

        public List<GroupColumnInfo> GroupColumnInfos { get; set; }
    }
}
