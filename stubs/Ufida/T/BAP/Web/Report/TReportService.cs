// Stand-in for the platform's report solution service as a report page uses it (Ufida.T.BAP.Web.Report.TReportService):
// which columns show, per solution or per user, kept in memory with the solution.
using System.Collections.Generic;
using Ufida.T.EAP.ReportModel;

namespace Ufida.T.BAP.Web.Report
{
    public class TReportService
    {
        public void SetTableColsVisibleToUser(string reportName, string userId, IList<string> columns, bool visible)
        {
            SetCanDisplayForTableColsByUser(reportName, userId, columns, visible);
        }
        public void SetTableColsTotalSumToUser(string reportName, string userId, IList<string> columns, bool totalSum)
        {
            Dictionary<string, bool> sums;
            if (!UserTotalSums.TryGetValue(reportName + "|" + userId, out sums))
                UserTotalSums[reportName + "|" + userId] = sums = new Dictionary<string, bool>();
            foreach (string column in columns)
                sums[column] = totalSum;
        }
        /// <summary>"report|user" -> (column -> summed in the total row).</summary>
        public Dictionary<string, Dictionary<string, bool>> UserTotalSums = new Dictionary<string, Dictionary<string, bool>>();
        /// <summary>Solution id -> (column "name" -> shown).</summary>
        public Dictionary<string, Dictionary<string, bool>> SolutionColumns = new Dictionary<string, Dictionary<string, bool>>();
        /// <summary>"report|user" -> (column -> shown).</summary>
        public Dictionary<string, Dictionary<string, bool>> UserColumns = new Dictionary<string, Dictionary<string, bool>>();

        public void SetCanDisplayForTableCol(string solutionId, Dictionary<string, bool> columns)
        {
            SolutionColumns[solutionId] = new Dictionary<string, bool>(columns);
        }

        public void SetCanDisplayForTableColsByUser(string reportName, string userId, IList<string> columns, bool canDisplay)
        {
            Dictionary<string, bool> shown;
            if (!UserColumns.TryGetValue(reportName + "|" + userId, out shown))
                UserColumns[reportName + "|" + userId] = shown = new Dictionary<string, bool>();
            foreach (string column in columns)
                shown[column] = canDisplay;
        }

        public void EditReportSolution(ReportSolution solution)
        {
        }
    }
}
