// Stand-in for the platform's report solution helper (Ufida.T.EAP.ReportModel.TReportControler): a report with no saved solution or search plan gets an empty one.
using System.Collections.Generic;
using Ufida.T.EAP.QueryExt.DTO;

namespace Ufida.T.EAP.ReportModel
{
    public static class TReportControler
    {
        public static ReportSolution GetReportSolutionFromName(string reportName, object userId)
        {
            return new ReportSolution { ReportName = reportName, SearchPlanInfo = new SearchPlanInfo() };
        }

        public static GroupColumnInfoCollection GetGroupColumnInfoCollectionFromReportSolution(ReportSolution solution)
        {
            return new GroupColumnInfoCollection(solution == null ? null : solution.GroupColumnInfos);
        }

        public static IList<GroupColumnInfo> GetGroupColumnInfoFromSearchSolution(SearchPlanInfo searchPlanInfo)
        {
            return new List<GroupColumnInfo>();
        }

        /// <summary>A report with a summed grouping is a grouped report, else a plain list.</summary>
        public static ReportType GetReportType(ReportSolution solution, IList<GroupColumnInfo> groupColumnInfos)
        {
            if (groupColumnInfos != null)
                foreach (GroupColumnInfo info in groupColumnInfos)
                    if (info.Gather)
                        return ReportType.GroupReport;
            return ReportType.Detail;
        }

        public static IList<GroupColumnInfo> GetLastedGroupColumnInfo(ReportType reportType, IList<GroupColumnInfo> groupColumnInfos)
        {
            return groupColumnInfos ?? new List<GroupColumnInfo>();
        }

        /// <summary>The solution's sort as " order by ..." (empty: the solution keeps no sort).</summary>
        public static string GetReportColumnOrderBySQL(ReportSolution solution)
        {
            return string.Empty;
        }

        public static SearchPlanInfo GetSearchSolutionFromName(string reportName, object userId)
        {
            return new SearchPlanInfo { Name = reportName };
        }

        public static SearchPlanInfo GetSimpleSearchSolutionFromName(string reportName, object userId)
        {
            return new SearchPlanInfo { Name = reportName };
        }
    }
}
