/*
 * Builds the SQL for a detail report over AssemDetachVoucher and AssemDetachVoucher_b rows, and
 * supplies the columns that data-permission filtering applies to. GetReportSql starts from the
 * select, join, where, data-auth and order-by fragments that the template has already generated,
 * then chooses a filter. When the report is opened from another report, it asks the
 * IReportAssociate service either for a select of detail ids or, if that result is flagged
 * reverse, for plan and link where fragments. Otherwise it uses the normal where clause plus the
 * marketing-organ filter. InitReportSqlContext runs the base setup first and then attaches the
 * mapping.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.BAP.BusinessApplication.Report.Detail;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.Report;
using Ufida.T.SCM.Base;
using Ufida.T.EAP.ReportModel;

namespace Ufida.T.ST.Report.Service
{
    public class AssemDetachDetailRpt : DetailReportTemplateBase
    {
        /// <summary>
        /// 获取报表Sql语句
        /// </summary>
        /// <param name="sqlResult"></param>
        /// <returns></returns>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            StringBuilder sb = new StringBuilder("select ");
            // Stays false unless the search plan has an IsReverse item whose BeginValue is exactly
            // "1". A linked query below can still force it to true.
            bool isReverse = false;
            if (sqlContext.SearchPlanInfo.SearchPlanItems["IsReverse"] != null)
            {
                isReverse = sqlContext.SearchPlanInfo.SearchPlanItems["IsReverse"].BeginValue == "1" ? true : false;
            }


            sb.Append(sqlResult.SelectSql);

            //由反联查调用正序取数，直接取得联查条件
            //如果不是联查调用，则根据查询条件视图关联，获得取数条件
            sb.Append(sqlResult.JoinSql);
            

            string whereSql = "";
            string leftSqlWhereByPlanInfo = "";
            string leftSqlWhereByLinkInfo = "";

            // MutiLink and NextLink mean the report was reached from another report, so the filter
            // comes from that report's associate result instead of this report's search plan.
            if (ReportSearchType.MutiLink == sqlContext.ReportSearchType || ReportSearchType.NextLink == sqlContext.ReportSearchType)
            {

                IReportAssociate iReportAssociate= Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IReportAssociate)) as IReportAssociate;
                // The shared queryContext is relabelled with the SourceReportName query string
                // before ExecuteAssociate, so the associate service works under the source
                // report's name.
                queryContext.ReportName=sqlContext.QueryString["SourceReportName"];
                ReportAssociateResult reportAssociate = iReportAssociate.ExecuteAssociate(queryContext);
                // Any value other than "1", including "0", takes the id-list path.
                if (reportAssociate.DetailIDSqlOfDict["IsReverse"] != "1")
                {
                    // DetailIDSql is a complete select of ids, so it is embedded as an IN subquery
                    // on the detail id.
                    whereSql = " where AssemDetachVoucher_b.id  in(" + reportAssociate.DetailIDSql + ")";
                }
                else
                {
                    isReverse = true;
                    // whereSql is left as a bare " where ", so the plan-info fragment appended in
                    // the reverse subquery must supply the first condition.
                    whereSql = " where ";
                    leftSqlWhereByPlanInfo = reportAssociate.DetailIDSqlOfDict["SqlWhereByPlanInfo"];
                    leftSqlWhereByLinkInfo = reportAssociate.DetailIDSqlOfDict["SqlWhereByLinkInfo"];
                }
            }
            else
            {
                // The marketing-organ fragment is appended directly after the template's where
                // clause, so it has to begin with its own connector.
                whereSql = sqlResult.WhereSql;

                //添加专管店与下游销售单的过滤
                whereSql += STSqlHelper.GetChildMarketingOrganSql("AssemDetachVoucher.IdmarketingOrgan", "", sqlContext.SearchPlanInfo);

            }
            // The subquery finds the distinct voucher and Type pairs that match the filter, and
            // the join keeps rows of the same voucher whose Type differs. For example, if a Type A
            // row of voucher V matches, the outer query returns V's rows of the other Types.
            if (isReverse)
            {
                sb.Append(" Inner Join (");
                sb.Append("select distinct AssemDetachVoucher_b.idAssemDetachVoucherDTO,Type ");
                sb.Append(" " + sqlResult.JoinSql);
                sb.Append(whereSql + leftSqlWhereByPlanInfo + STAuthHelper.GetAssemDetachDetailAuth() + " and AssemDetachVoucher.IDVoucherType='{30B3E62A-9EB0-4D81-87A6-49EA5F1F5891}' ");
                sb.Append(") ReverseTable on ( ReverseTable.idAssemDetachVoucherDTO = AssemDetachVoucher_b.idAssemDetachVoucherDTO and ReverseTable.Type<> AssemDetachVoucher_b.Type )");
                // The link-info fragment follows the join, so it filters the outer rows and not
                // the subquery.
                sb.Append(leftSqlWhereByLinkInfo);
            }
            else
            {
                // The voucher-type condition starts with "and", so whereSql must already open a
                // WHERE clause.
                sb.Append(whereSql );
                sb.Append(" and AssemDetachVoucher.IDVoucherType='{30B3E62A-9EB0-4D81-87A6-49EA5F1F5891}' ");
            }

            //财务月结增加的剩余量范围
            sb.Append(" and AssemDetachVoucher.VoucherDate>='" + ReportDateHelper.GetSysBeginDate() + "'");

            // The expiry fragment, the data-auth SQL and finally the order by are appended last,
            // so ORDER BY closes the statement.
            string strExpiryWhereSql = SCMHelper.GetExpiryWhereSql(sqlContext);
            sb.Append(strExpiryWhereSql);

            sb.Append(sqlResult.DataAuthSql);
            sb.Append(sqlResult.OrderBySql);



          return sb.ToString();

        }


        /// <summary>
        /// 初始化报表SqlContext
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        protected override DetailReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {
            // The base call fills this.sqlContext, and the override then works on that same
            // object.
            base.InitReportSqlContext(c);

            DetailReportSqlContext sqlContext = this.sqlContext as DetailReportSqlContext;

            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
     
            return sqlContext;
        }

        /// <summary>
        /// Maps each data-permission DTO name to the column its filter uses. Department, clerk and
        /// maker use header columns, while warehouse, inventory and project use detail (_b)
        /// columns.
        /// </summary>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();

            dic["DepartmentDTO"] = "AssemDetachVoucher.iddepartment";
            dic["PersonDTO"] = "AssemDetachVoucher.idclerk";
            dic["UserDTO"] = "AssemDetachVoucher.makerid";
            dic["WarehouseDTO"] = "AssemDetachVoucher_b.idwarehouse";
            dic["InventoryDTO"] = "AssemDetachVoucher_b.idinventory";
            dic["ProjectDTO"] = "AssemDetachVoucher_b.idproject";


            return dic;
        }
    }
}
