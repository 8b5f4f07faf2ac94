// Stand-in for the platform's SQL context builder (Ufida.T.BAP.BusinessApplication.Report.ReportSqlContextBuilder<T>): copies the request into a new SQL context,
// with the solution's sort (its columns sorted up or down, in column order) as the column name the report's SQL gives each -> asc or desc.
using System.Collections.Generic;
using System.Web;
using Ufida.T.BAP.Base.Report;
using Ufida.T.EAP.ReportModel;

namespace Ufida.T.BAP.BusinessApplication.Report
{
    public class ReportSqlContextBuilder<T> where T : ReportSqlContext, new()
    {
        private readonly ReportQueryContext queryContext;

        public ReportSqlContextBuilder(ReportQueryContext queryContext)
        {
            this.queryContext = queryContext;
        }

        public T GenerateReportSqlContext()
        {
            ReportQueryContext c = queryContext;
            T context = new T();
            context.ReportName = c.ReportName;
            context.UserID = c.UserID;
            context.ReportSearchType = c.ReportSearchType;
            context.SearchPlanInfo = c.SearchPlanInfo;
            context.FilterContext = c.FilterContext;
            context.QueryString = HttpUtility.ParseQueryString(c.UrlString ?? string.Empty);
            context.ReportSolution = c.ReportSolution ?? TReportControler.GetReportSolutionFromName(c.ReportName, c.UserID);
            context.ColumnsInfoList = new List<ReportTableColumnInfo>(context.ReportSolution.Columns);
            foreach (ReportTableColumnInfo column in context.ColumnsInfoList)
                if (!string.IsNullOrEmpty(column.FieldName) && (column.SqlSort == (int)SortType.RPT_ASC || column.SqlSort == (int)SortType.RPT_DESC))
                    context.SortColumnDict[column.FieldName.Substring(column.FieldName.LastIndexOf('.') + 1)] = column.SqlSort == (int)SortType.RPT_DESC ? "desc" : "asc";
            context.GroupColInfoCollection = TReportControler.GetGroupColumnInfoCollectionFromReportSolution(context.ReportSolution);
            context.ReportType = TReportControler.GetReportType(context.ReportSolution, context.GroupColInfoCollection.GroupColumnInfos);
            if (string.IsNullOrEmpty(c.DbTempTableName))
                c.DbTempTableName = ("TEMP_" + c.ReportName + "_" + c.UserID).Replace('-', '_');
            context.DbTempTableName = c.DbTempTableName;
            return context;
        }
    }
}
