// Stand-in for the platform's report builder hook (Ufida.T.BAP.Web.Report.ChangeGroupInfosAfterGetGroupInfo): a page changes the groups it read.
using System.Collections.Generic;
using Ufida.T.EAP.ReportModel;

namespace Ufida.T.BAP.Web.Report
{
    public delegate void ChangeGroupInfosAfterGetGroupInfo(IList<GroupColumnInfo> groups);
}
