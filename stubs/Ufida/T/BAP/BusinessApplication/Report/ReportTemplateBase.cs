// Stand-in for the platform's report template pipeline shared by DetailReportTemplateBase, SumReportTemplateBase and
// ExecutionReportTemplateBase (Ufida.T.BAP.BusinessApplication.Report): InitReportSqlContext (with the report's join map,
// GetLeftJoinDictionary) -> the interpreter's SQL
// pieces -> GetReportSql -> CreateDataBaseTableByReportSql (the rows into the work table DbTempTableName, numbered by
// rowIndex) -> HandleReportQueryResult. In "filter table" mode the pick-list SQL of GetFilterSqlDic fills FilterInfo.
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Ufida.T.BAP.Base.Report;
using Ufida.T.EAP.Dal;

namespace Ufida.T.BAP.BusinessApplication.Report
{
    public abstract class ReportTemplateBase<TContext> where TContext : ReportSqlContext, new()
    {
        protected TContext sqlContext;
        protected ReportQueryContext queryContext;
        protected ReportSqlResult sqlResult;
        /// <summary>The header/footer items of the report being printed.</summary>
        protected IList<Ufida.T.EAP.Report.DTO.CarriedItemInfo> carriedItems;
        /// <summary>Whether the "filter table" rows come from a work table of the report.</summary>
        protected bool isUseFilterTemp;
        /// <summary>The "select id ..." of the detail rows this report stands for, kept for drill-down.</summary>
        protected string AssociateDetailIDSQL;

        public virtual ReportQueryResult Execute(ReportQueryContext c)
        {
            queryContext = c;
            sqlContext = InitReportSqlContext(c);
            sqlResult = ReportSqlInterpreterFactory<TContext>.GetReportSqlResult(sqlContext);
            if (c.FilterContext != null && c.FilterContext.IsFilterSearch)
            {
                if (c.FilterContext.FilterInfo == null)
                    c.FilterContext.FilterInfo = new FilterInfo();
                foreach (KeyValuePair<string, string> pair in GetFilterSqlDic(c.FilterContext, sqlResult))
                    c.FilterContext.FilterInfo[pair.Key] = DBSessionFactory.getDBSession().findDataTable(pair.Value);
            }
            string reportSql = GetReportSql(sqlResult);
            CreateDataBaseTableByReportSql(reportSql);
            CreateReportModel();
            ReportQueryResult result = new ReportQueryResult { DbTempTableName = sqlContext.DbTempTableName };
            result.RowCount = DBSessionFactory.getDBSession().getCount(sqlContext.DbTempTableName, null);
            return HandleReportQueryResult(result);
        }

        protected virtual TContext InitReportSqlContext(ReportQueryContext c)
        {
            sqlContext = new ReportSqlContextBuilder<TContext>(c).GenerateReportSqlContext();
            sqlContext.FieldsAndLeftTablesMappingInfo = GetLeftJoinDictionary();
            return sqlContext;
        }

        /// <summary>The report's own alias -> table map (see ReportSqlBuilder.GetLeftTableMapping); none by default: the
        /// interpreter then takes the report's tables from its metadata.</summary>
        protected virtual Dictionary<string, Dictionary<string, string>> GetLeftJoinDictionary()
        {
            return new Dictionary<string, Dictionary<string, string>>();
        }

        protected virtual string GetReportSql(ReportSqlResult sqlResult)
        {
            string sql = "select " + sqlResult.SelectSql + sqlResult.JoinSql + sqlResult.WhereSql + sqlResult.DataAuthSql;
            if (!string.IsNullOrEmpty(sqlResult.GroupBySql))
                sql += " group by " + sqlResult.GroupBySql;
            return sql + sqlResult.OrderBySql;
        }

        /// <summary>Puts the rows of the report SQL into the work table, numbered from 1 by rowIndex. A report that lower-cases its
        /// SQL (and so the values it compares) compares its text values case-insensitively, as SQL Server's collation does.</summary>
        protected virtual void CreateDataBaseTableByReportSql(string reportSql)
        {
            if (reportSql == reportSql.ToLowerInvariant())
                reportSql = Regex.Replace(reportSql, @"((?:\b[a-z_][a-z0-9_]*\.)?\b[a-z_][a-z0-9_]*)\s*(=|<>|!=)\s*('[^']*[a-z][^']*')", "lower($1) $2 $3");
            DBSession session = DBSessionFactory.getDBSession();
            session.execute("drop table if exists " + sqlContext.DbTempTableName);
            session.execute("create table " + sqlContext.DbTempTableName + " as select row_number() over () as rowIndex, reportrows.* from (" + reportSql + ") reportrows");
        }

        protected virtual Dictionary<string, string> GetFilterSqlDic(FilterContext filterContext, ReportSqlResult sqlResult)
        {
            return new Dictionary<string, string>();
        }

        protected virtual void CreateReportModel()
        {
        }

        protected virtual ReportQueryResult HandleReportQueryResult(ReportQueryResult result)
        {
            return result;
        }

        /// <summary>Drops the work table once the report host has read it.</summary>
        public virtual void Dispose()
        {
            if (sqlContext != null && !string.IsNullOrEmpty(sqlContext.DbTempTableName))
                DBSessionFactory.getDBSession().execute("drop table if exists " + sqlContext.DbTempTableName);
        }
    }
}
