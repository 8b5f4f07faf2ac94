/*
 * Builds the SQL for the shape-conversion voucher detail report on ShapeVoucher and
 * ShapeVoucher_b. In normal mode rows are filtered by detail ids or by the template's where text
 * plus marketing-organisation limits. In reverse mode a subquery first picks the matching
 * vouchers, and an inner join then keeps the lines of the same vouchers whose transformType
 * differs. Reverse mode turns on from the search plan's IsReverse item or from the associate
 * service's result. The start date, expiry, data-permission and order-by text are appended in both
 * modes.
 */
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Detail;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.Report;
using System.Text;
using System;
using Ufida.T.EAP.Aop;
using System.Collections.Generic;

namespace Ufida.T.ST.Report.Service
{
    /// <summary>
    /// 形态转换单明细表
    /// </summary>
    public class ShapeVoucherDetailRpt : DetailReportTemplateBase
    {
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            StringBuilder sql = new StringBuilder("select ");
            string selectSqlByPlanInfo = "";
            string leftJoinSqlByLinkInfo = "";

            // Reverse mode is on only when the IsReverse plan item exists and its BeginValue is
            // "1"; a missing item leaves it false.
            bool isReverse = sqlContext.SearchPlanInfo.SearchPlanItems["IsReverse"] != null ? sqlContext.SearchPlanInfo.SearchPlanItems["IsReverse"].BeginValue == "1" : false;

            sql.Append(sqlResult.SelectSql);
            sql.Append(sqlResult.JoinSql);
            
            string whereSql = "";
            if (sqlContext.ReportSearchType == ReportSearchType.DetailDrillDown || sqlContext.ReportSearchType == ReportSearchType.AfterInit)
            {
                IReportAssociate srv = ServiceFactory.getService(typeof(IReportAssociate)) as IReportAssociate;
                queryContext.ReportName = sqlContext.QueryString["SourceReportName"];
                ReportAssociateResult associateResult = srv.ExecuteAssociate(queryContext);
                // The associate result has its own IsReverse flag. Any value other than "1" gives
                // a plain IN list of detail ids.
                if (associateResult.DetailIDSqlOfDict["IsReverse"] != "1")
                {
                    whereSql = " where ShapeVoucher_b.id  in(" + associateResult.DetailIDSql + ")";
                }
                else
                {
                    isReverse = true;
                    // The where text is left as a bare " where ". The condition text from
                    // SqlWhereByPlanInfo follows it inside the reverse subquery.
                    whereSql = @" where ";

                    selectSqlByPlanInfo = associateResult.DetailIDSqlOfDict["SqlWhereByPlanInfo"];
                    leftJoinSqlByLinkInfo = associateResult.DetailIDSqlOfDict["SqlWhereByLinkInfo"];
                }
               
            }
            else
            {
                whereSql = sqlResult.WhereSql;               
                // Ordinary searches are also limited to the marketing organisations that the
                // search plan's value covers.
                whereSql += STSqlHelper.GetChildMarketingOrganSql("ShapeVoucher.IdmarketingOrgan", "", sqlContext.SearchPlanInfo);
            }

            if (isReverse)
            {
                // In reverse mode, whereSql is used only inside this subquery and is never
                // appended to the outer query.
                sql.Append(" Inner Join (");
                sql.Append(@"select distinct ShapeVoucher_b.idShapeVoucherDTO ShapeVoucherDTO,ShapeVoucher_b.idShapeVoucher ShapeVoucher,transformType ");
                // If the plan condition mentions State, an enum-item join aliased State is added.
                // Since the outer JoinSql was already appended, only the subquery gets this join.
                if (selectSqlByPlanInfo.Contains("State"))
                {
                    sqlResult.JoinSql += @" 
                                           left join (select * from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846' ) as State on ShapeVoucher.VoucherState=State.id ";
                }
                // The template joins are reused so the subquery sees the same table aliases as the
                // outer query.
                sql.Append(" " + sqlResult.JoinSql);
                // The subquery filters with the where text, the plan condition, the shape-voucher
                // permission text and the voucher type.
                sql.Append(whereSql + selectSqlByPlanInfo + STAuthHelper.GetShapeVoucherDetailAuth() + " and IDVoucherType='6D6FB7AD-D9B3-4AFA-81F5-527EF430927E'");
                // For example, a subquery row with ShapeVoucherDTO A, ShapeVoucher B and
                // transformType t matches outer lines whose idShapeVoucher is A or whose
                // idShapeVoucherDTO is B, and only if their transformType is not t.
                sql.Append(@") ReverseTable on ( (ReverseTable.ShapeVoucherDTO=ShapeVoucher_b.idShapeVoucher or ReverseTable.ShapeVoucher=ShapeVoucher_b.idShapeVoucherDTO) and ReverseTable.transformType<>ShapeVoucher_b.transformType)");
                // The link-info text from the associate result follows the join condition.
                sql.Append(leftJoinSqlByLinkInfo);
            }
            else
            {
                sql.Append(whereSql);
                sql.Append(" and IDVoucherType='6D6FB7AD-D9B3-4AFA-81F5-527EF430927E'");
            }
            // Appended in both modes. In reverse mode it follows the join condition and link text,
            // so that text must end where an " and" condition can follow.
            sql.Append(" and ShapeVoucher.VoucherDate>='" + ReportDateHelper.GetSysBeginDate() + "'");
            string expirySql = Ufida.T.SCM.Base.SCMHelper.GetExpiryWhereSql(sqlContext);
            sql.Append(expirySql);
            sql.Append(sqlResult.DataAuthSql);
            sql.Append(sqlResult.OrderBySql);
            return sql.ToString();
        }

        protected override DetailReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {
            base.InitReportSqlContext(c);
            DetailReportSqlContext sqlContext = this.sqlContext as DetailReportSqlContext;
            // Only the permission mapping is set here; no join mapping or special fields are
            // added.
            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
            return sqlContext;
        }
        /// <summary>
        /// No PartnerDTO key is set, so partner permissions get no column mapping for this report.
        /// </summary>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            Dictionary<string, string> dataAuthFieldMapping = new Dictionary<string, string>();
            dataAuthFieldMapping["DepartmentDTO"] = @"ShapeVoucher.iddepartment";
            dataAuthFieldMapping["PersonDTO"] = @"ShapeVoucher.idclerk";
            dataAuthFieldMapping["UserDTO"] = @"ShapeVoucher.makerid";
            dataAuthFieldMapping["WarehouseDTO"] = @"ShapeVoucher_b.idwarehouse";
            dataAuthFieldMapping["InventoryDTO"] = @"ShapeVoucher_b.idinventory";
            dataAuthFieldMapping["ProjectDTO"] = @"ShapeVoucher_b.IDProject";
            return dataAuthFieldMapping;
        }
    }
}
