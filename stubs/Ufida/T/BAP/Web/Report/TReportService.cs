// Stand-in for the platform's report solution service as a report page uses it (Ufida.T.BAP.Web.Report.TReportService):
// which columns show and are summed, per solution or per user, kept in memory while the site runs; a solution the page changed is saved
// where the report metadata keeps it (eap_reportsolution, eap_reporttablecol, eap_searchplanitemgroupinfo_ext).
using System.Collections.Concurrent;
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
        public ConcurrentDictionary<string, Dictionary<string, bool>> UserTotalSums = KeptUserTotalSums;
        /// <summary>Solution id -> (column "name" -> shown).</summary>
        public ConcurrentDictionary<string, Dictionary<string, bool>> SolutionColumns = KeptSolutionColumns;
        /// <summary>"report|user" -> (column -> shown).</summary>
        public ConcurrentDictionary<string, Dictionary<string, bool>> UserColumns = KeptUserColumns;

        private static readonly ConcurrentDictionary<string, Dictionary<string, bool>> KeptUserTotalSums = new ConcurrentDictionary<string, Dictionary<string, bool>>(),
            KeptSolutionColumns = new ConcurrentDictionary<string, Dictionary<string, bool>>(), KeptUserColumns = new ConcurrentDictionary<string, Dictionary<string, bool>>();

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

        /// <summary>Saves the solution: its user-defined settings (a new solution row for a report that had none), its columns'
        /// titles, shown and summed flags, order and links, and which of its plan's group items group.</summary>
        public void EditReportSolution(ReportSolution solution)
        {
            Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            if (string.IsNullOrEmpty(solution.ID))
                solution.ID = System.Guid.NewGuid().ToString();
            session.addParamenter("id", solution.ID);
            session.addParamenter("name", solution.ReportName);
            session.addParamenter("search", solution.SearchName);
            session.addParamenter("userdefined", solution.Userdefined);
            session.executeNonQuery("update eap_reportsolution set userdefined = @userdefined where id = @id; insert into eap_reportsolution (id, code, name, searchname,"
                + " userdefined, ispublic, isdefault) select cast(@id as varchar), @name, @name, @search, @userdefined, 1, 1 where not exists (select 1 from eap_reportsolution where id = cast(@id as varchar))");
            foreach (ReportTableColumnInfo column in solution.Columns)
            {
                session.addParamenter("id", column.id ?? string.Empty);
                session.addParamenter("title", column.Title);
                session.addParamenter("display", column.Display ? 1 : 0);
                session.addParamenter("candisplay", column.CanDisplay ? 1 : 0);
                session.addParamenter("totalsum", column.TotalSum ? 1 : 0);
                session.addParamenter("showindex", column.ShowIndex);
                session.addParamenter("linkurl", column.Linkurl);
                session.executeNonQuery("update eap_reporttablecol set title = @title, display = @display, candisplay = @candisplay, totalsum = @totalsum,"
                    + " showindex = @showindex, linkurl = @linkurl where id = @id");
            }
            if (solution.SearchPlanInfo != null)
                foreach (Ufida.T.EAP.QueryExt.DTO.GroupItemInfo group in solution.SearchPlanInfo.GroupItemInfos)
                {
                    session.addParamenter("id", System.Convert.ToString(group.ID) ?? string.Empty);
                    session.addParamenter("isgroup", group.IsGroup ? 1 : 0);
                    session.executeNonQuery("update eap_searchplanitemgroupinfo_ext set isgroup = @isgroup where id = @id");
                }
        }
    }
}
