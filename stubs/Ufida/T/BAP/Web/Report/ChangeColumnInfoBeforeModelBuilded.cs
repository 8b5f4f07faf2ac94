// Stand-in for the platform's report model event (Ufida.T.BAP.Web.Report.ChangeColumnInfoBeforeModelBuilded): the columns, before the model is built from them.
using System.Collections.Generic;
using Ufida.T.EAP.ReportModel;

namespace Ufida.T.BAP.Web.Report
{
    public delegate void ChangeColumnInfoBeforeModelBuilded(IList<ReportTableColumnInfo> tcis);
}
