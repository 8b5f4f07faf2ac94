// Stand-in for the platform's report solution helper (Ufida.T.EAP.ReportModel.TReportControler): a report's solution as the
// metadata IDE's report cards keep it (the solution named after the report in eap_reportsolution, its columns in
// eap_reporttablecol (those that hold others are only their header: the others are the columns), its group items in eap_searchplanitemgroupinfo_ext) with the user's current plan of its search; a report
// with no solution gets a new empty one.
using System;
using System.Collections.Generic;
using System.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.EAP.Report.Model;

namespace Ufida.T.EAP.ReportModel
{
    public static class TReportControler
    {
        public static ReportSolution GetReportSolutionFromName(string reportName, object userId)
        {
            var solution = new ReportSolution { ID = Guid.NewGuid().ToString(), ReportName = reportName, Name = reportName, Userdefined = string.Empty };
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("name", reportName ?? string.Empty);
            DataTable found = session.findDataTable("select id, searchname, userdefined from eap_reportsolution where lower(name) = lower(@name)"
                + " order by coalesce(isdefault, 0) desc, coalesce(ispublic, 0) desc limit 1");
            var groups = new List<GroupItemInfo>();
            if (found.Rows.Count > 0)
            {
                solution.ID = found.Rows[0]["id"].ToString();
                solution.SearchName = Text(found.Rows[0]["searchname"]);
                solution.Userdefined = Text(found.Rows[0]["userdefined"]) ?? string.Empty;
                session.addParamenter("id", solution.ID);
                foreach (DataRow row in session.findDataTable("select * from eap_reporttablecol c where ideap_reportsolution = @id and not exists"
                    + " (select 1 from eap_reporttablecol p where p.idparent = c.id) order by showindex, fieldname").Rows)
                    solution.Columns.Add(new ReportTableColumnInfo
                    {
                        id = row["id"].ToString(), ID = row["id"].ToString(), FieldName = Text(row["fieldname"]), SelectFieldName = Text(row["selectfieldname"]),
                        Title = Text(row["title"]) ?? Text(row["fieldname"]), CanDisplay = Flag(row["candisplay"]), Display = Flag(row["display"]),
                        Format = Text(row["format"]), DataType = Number(row["datatype"]), CanSum = (AggregateType)Number(row["cansum"]),
                        TotalSum = Flag(row["totalsum"]), SqlSort = Number(row["sqlsort"]), Width = Number(row["width"]), ShowIndex = Number(row["showindex"]),
                        Linkurl = Text(row["linkurl"]), OutputValue = Text(row["outputvalue"]), FootOutputValue = Text(row["footoutputvalue"])
                    });
                session.addParamenter("id", solution.ID);
                foreach (DataRow row in session.findDataTable("select * from eap_searchplanitemgroupinfo_ext where ideap_reportsolution = @id order by begingrouplevel, fieldname").Rows)
                    groups.Add(new GroupItemInfo
                    {
                        ID = row["id"].ToString(), FieldName = Text(row["fieldname"]), ColumnName = Text(row["columnname"]), GroupTitle = Text(row["grouptitle"]),
                        IsGroup = Flag(row["isgroup"]), IsSum = Flag(row["issum"]), Ideap_reportsolution = solution.ID
                    });
            }
            solution.SearchPlanInfo = GetSearchSolutionFromName(solution.SearchName ?? reportName, userId);
            if (solution.SearchPlanInfo.GroupItemInfos.Count == 0)
                solution.SearchPlanInfo.GroupItemInfos.AddRange(groups);
            return solution;
        }

        /// <summary>The solution's groupings: the group items of its plan that group, else those it holds.</summary>
        public static GroupColumnInfoCollection GetGroupColumnInfoCollectionFromReportSolution(ReportSolution solution)
        {
            if (solution == null)
                return new GroupColumnInfoCollection();
            IList<GroupColumnInfo> fromPlan = GetGroupColumnInfoFromSearchSolution(solution.SearchPlanInfo);
            return new GroupColumnInfoCollection(fromPlan.Count > 0 ? fromPlan : solution.GroupColumnInfos);
        }

        /// <summary>The plan's group items that group, as summed groupings.</summary>
        public static IList<GroupColumnInfo> GetGroupColumnInfoFromSearchSolution(SearchPlanInfo searchPlanInfo)
        {
            var groups = new List<GroupColumnInfo>();
            if (searchPlanInfo != null)
                foreach (GroupItemInfo item in searchPlanInfo.GroupItemInfos)
                    if (item.IsGroup)
                        groups.Add(new GroupColumnInfo { FieldName = item.FieldName, ColumnName = item.ColumnName, Gather = true, GroupSum = item.IsSum, IsMutiLevelGroup = item.IsMutiLevelGroup });
            return groups;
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

        /// <summary>The solution's sort as " order by ...": its columns sorted up or down (SqlSort), in column order; empty when none is.</summary>
        public static string GetReportColumnOrderBySQL(ReportSolution solution)
        {
            var sorts = new List<string>();
            if (solution != null)
                foreach (ReportTableColumnInfo column in solution.Columns)
                    if (column.SqlSort == (int)SortType.RPT_ASC || column.SqlSort == (int)SortType.RPT_DESC)
                        sorts.Add(column.FieldName + (column.SqlSort == (int)SortType.RPT_DESC ? " desc" : " asc"));
            return sorts.Count == 0 ? string.Empty : " order by " + string.Join(",", sorts.ToArray());
        }

        /// <summary>The user's current plan of the search (the search service's).</summary>
        public static SearchPlanInfo GetSearchSolutionFromName(string reportName, object userId)
        {
            return ((ISearchService)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(ISearchService))).GetCurrentSearchPlan(reportName, SearchStyle.Report, userId);
        }

        public static SearchPlanInfo GetSimpleSearchSolutionFromName(string reportName, object userId)
        {
            return ((ISearchService)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(ISearchService))).GetCurrentSearchPlan(reportName, SearchStyle.Simple, userId);
        }

        private static string Text(object value)
        {
            return value == null || value == DBNull.Value ? null : value.ToString();
        }

        private static int Number(object value)
        {
            return value == null || value == DBNull.Value ? 0 : Convert.ToInt32(value);
        }

        private static bool Flag(object value)
        {
            return Number(value) != 0;
        }
    }
}
