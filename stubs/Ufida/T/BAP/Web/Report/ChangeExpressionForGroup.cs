// Stand-in for the platform's report builder hook (Ufida.T.BAP.Web.Report.ChangeExpressionForGroup): a page changes a group's expressions.
using System.Collections.Generic;
using Ufida.T.EAP.ReportModel;

namespace Ufida.T.BAP.Web.Report
{
    public delegate void ChangeExpressionForGroup(bool inGroupRow, bool hasMutiGroup, TTableInfo tableInfo, ReportTableColumnInfo groupMainTci, ReportTableColumnInfo tci, string groupName);
}
