// Stand-in for the platform's report model event (Ufida.T.BAP.Web.Report.ChangeColumnInfoOrGroupInfoBeforeConExp): the groups and columns, before their expressions are made.
using System.Collections.Generic;
using Ufida.T.EAP.ReportModel;

namespace Ufida.T.BAP.Web.Report
{
    public delegate void ChangeColumnInfoOrGroupInfoBeforeConExp(IList<GroupColumnInfo> gci, IList<ReportTableColumnInfo> tcis);
}
