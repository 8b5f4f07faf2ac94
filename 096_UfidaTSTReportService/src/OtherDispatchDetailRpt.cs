/*
 * Builds the SQL for the other-dispatch detail report over RDRecord headers and RDRecord_b lines
 * of one fixed voucher type. On drill-through, the where clause is the list of line IDs returned
 * by the IReportAssociate service; otherwise it is the framework's search where plus a child-organ
 * filter and, in full-view mode, extra date, organ and status conditions. Both paths then share
 * the start-date, source-voucher, expiry, data-rights and order-by parts. InitReportSqlContext
 * redefines the InWarehouse join and sets the data-rights mapping.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ufida.T.BAP.BusinessApplication.Report.Detail;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.EAP.Aop;
using Ufida.T.SCM.Base;

namespace Ufida.T.ST.Report.Service
{
    public class OtherDispatchDetailRpt : DetailReportTemplateBase
    {
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            StringBuilder reportSql = new System.Text.StringBuilder("select ");
            reportSql.Append(sqlResult.SelectSql);
            reportSql.Append(sqlResult.JoinSql);


            string whereSql = "";
            // Drill-through from another report's result: ReportName is overwritten with the
            // source report name from the query string before queryContext is passed to
            // ExecuteAssociate.
            if (sqlContext.ReportSearchType == ReportSearchType.ForAssociateShow ||
              sqlContext.ReportSearchType == ReportSearchType.ForAssociateFill)
            {
                //这里是用户查询之后，在查询结果中点击穿透
                IReportAssociate otherDispatchAssociate = ServiceFactory.getService(typeof(IReportAssociate)) as IReportAssociate;

                queryContext.ReportName = sqlContext.QueryString["SourceReportName"];
                whereSql = " where RDrecord_b.id in(" + otherDispatchAssociate.ExecuteAssociate(queryContext).DetailIDSql + ")";
                // A fixed voucher-state condition is added unless the source is one of the three
                // listed summary reports.
                if (sqlContext.QueryString["SourceReportName"] != "ST_OtherDispatchSumRpt"
                    && sqlContext.QueryString["SourceReportName"] != "SA_BusinessGrossProfitSumRpt" && sqlContext.QueryString["SourceReportName"] != "DI_DistributionSummaryAnalysisRpt")
                {
                    whereSql = whereSql + "and RDRecord.voucherState='D6C5E975-900D-40D3-AEF0-5D189D230FB1'";
                }
            }
            else
            {
                whereSql = sqlResult.WhereSql;
                whereSql = whereSql + STSqlHelper.GetChildMarketingOrganSql("RDRecord.IdmarketingOrgan", "", sqlContext.SearchPlanInfo);
                if (STSqlHelper.GetManageFullViewArgu(sqlContext) == true)
                {
                    whereSql += STSqlHelper.GetManageFullViewArgu("RDRecord.VoucherDate", "RDRecord.IdmarketingOrgan"
                        , "IdCustomerType", true);
                    // Removes the customer-type condition: e.g. (IdCustomerType='X') becomes 1=1,
                    // so the where clause stays valid without filtering by customer type.
                    System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(@"\(IdCustomerType=(.*?)\)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                    whereSql = reg.Replace(whereSql, " 1=1 ");
                    if (!string.IsNullOrEmpty(sqlContext.QueryString["partnerID"]))
                    {
                        // Single quotes are doubled so the partner value stays inside its string
                        // literal.
                        whereSql = whereSql + " and idinventory='" + sqlContext.QueryString["partnerID"].Replace("'", "''") + "'";
                    }
                    whereSql = whereSql + " and RDRecord.voucherState='CB61249F-8222-44E0-B177-61FBC108AB61' ";
                }
            }
            // Applies to both paths: lines dated before the system start date are never shown.
            whereSql = whereSql + " and RDRecord.VoucherDate>='" + ReportDateHelper.GetSysBeginDate() + "'";
            reportSql.Append(whereSql);
            // GetManageFullViewArgu is asked again here; in full view four source voucher types
            // are excluded, otherwise only one, and lines without a source type are kept either
            // way.
            if (STSqlHelper.GetManageFullViewArgu(sqlContext) == true)
            {
                //显示单据来源为订单的其他出库单
                reportSql.Append(" and ( RDRecord_b.idSourceVoucherType is null or(not RDRecord_b.idSourceVoucherType is null and RDRecord_b.idSourceVoucherType not in");
                reportSql.Append("('9CDE6B76-266C-47F3-AAF6-347D3B23F10B', '6D6FB7AD-D9B3-4AFA-81F5-527EF430927E'");
                reportSql.Append(",'30B3E62A-9EB0-4D81-87A6-49EA5F1F5891', '8BA2C1C7-7B7C-4276-8657-44535F2BB419')");
                reportSql.Append(")) ");
                reportSql.Append(" and IDVoucherType='21EA9921-40C1-46EB-BF55-2DF64C7CDDFB' ");
            }
            else
            {
                // 过滤单据来源为订单且状态为审核的记录
                reportSql.Append(" and ( RDRecord_b.idSourceVoucherType is null or(not RDRecord_b.idSourceVoucherType is null and RDRecord_b.idSourceVoucherType<>");
                reportSql.Append("'9CDE6B76-266C-47F3-AAF6-347D3B23F10B'");
                reportSql.Append(")) ");
                reportSql.Append(" and IDVoucherType='21EA9921-40C1-46EB-BF55-2DF64C7CDDFB' ");
            }
            // Expiry conditions come from SCMHelper and, like the data-rights SQL, are appended
            // after the where text.
            string ExpiryWhereSql = SCMHelper.GetExpiryWhereSql(sqlContext);
            reportSql.Append(ExpiryWhereSql);
            reportSql.Append(sqlResult.DataAuthSql);
            reportSql.Append(sqlResult.OrderBySql);
            return reportSql.ToString();
        }
        protected override DetailReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {

            // The base builds sqlContext; the InWarehouse mapping is then replaced so it joins on
            // RDRecord.idinwarehouse.
            base.InitReportSqlContext(c);
            sqlContext = sqlContext as DetailReportSqlContext;
            //非显示字段
            sqlContext.FieldsAndLeftTablesMappingInfo.Remove("InWarehouse");
            sqlContext.FieldsAndLeftTablesMappingInfo["InWarehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse", " left join ", "RDRecord", "RDRecord.idinwarehouse=InWarehouse.id"
             , "false");
            //数据权限信息
            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
            return sqlContext;
        }
        /// <summary>
        /// Maps data-right dimensions to header columns (department, clerk, maker) and line columns
        /// (warehouse, item, project).
        /// </summary>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            Dictionary<string, string> dataAuthFiledMapping = new Dictionary<string, string>();
            dataAuthFiledMapping["DepartmentDTO"] = "RDRecord.iddepartment";
            dataAuthFiledMapping["PersonDTO"] = "RDRecord.idclerk";
            dataAuthFiledMapping["UserDTO"] = "RDRecord.makerId";
            dataAuthFiledMapping["WarehouseDTO"] = "RDRecord_b.idwarehouse";
            dataAuthFiledMapping["InventoryDTO"] = "RDRecord_b.idinventory";
            dataAuthFiledMapping["ProjectDTO"] = "RDRecord_b.idproject";
            return dataAuthFiledMapping;

        }
    }
}
