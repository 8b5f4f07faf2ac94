/*
 * Answers a drill-down from the stock age report with SQL that selects ST_RDRecord_b ids. It
 * builds a SQL context from the query context, gives it the base join map and builds the where
 * clause from it, then appends the text from GetChildMarketingOrganSql for
 * RDRecord.IdmarketingOrgan and the search plan.
 */
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication.Report;

namespace Ufida.T.ST.Report.Service
{
    public partial class StockAgeRpt
    {
        #region IReportAssociate 成员
        /// <summary>
        /// 库龄分析联查：按查询条件取出入库单明细
        /// </summary>
        public ReportAssociateResult ExecuteAssociate(ReportQueryContext c)
        {
            ReportSqlContext context = new ReportSqlContextBuilder<ReportSqlContext>(c).GenerateReportSqlContext();

            context.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetBaseRDSumLeftJoinDictionary();

            string whereSql = Ufida.T.BAP.BusinessApplication.Report.Util.ReportSqlBuilder.GetWhereSql(context);

            whereSql += STSqlHelper.GetChildMarketingOrganSql("RDRecord.IdmarketingOrgan", "", context.SearchPlanInfo);
            string strSql = " select id from ST_RDRecord_b " + whereSql;

            return new ReportAssociateResult() { DetailIDSql = strSql };
        }
        #endregion
    }
}
