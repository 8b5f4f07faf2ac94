/*
 * Builds the SQL for the other-receive detail report over RDRecord headers and RDRecord_b lines of
 * one fixed voucher type. A drill-through takes its where clause from the line IDs returned by the
 * IReportAssociate service; a normal search uses the framework's where plus a child-organ filter.
 * Both then add the start-date, source-voucher, expiry, data-rights and order-by parts, and a
 * location search switches the quantity columns to LocationDetail. InitReportSqlContext adds the
 * location joins this depends on.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ufida.T.BAP.BusinessApplication.Report.Detail;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.SCM.Base;

namespace Ufida.T.ST.Report.Service
{
    public class OtherReceiveDetailRpt : DetailReportTemplateBase
    {
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            StringBuilder reportSql = new System.Text.StringBuilder("select ");
            reportSql.Append(sqlResult.SelectSql);
            reportSql.Append(sqlResult.JoinSql);


            string whereSql = "";
            // On drill-through only the returned line IDs filter the rows; no voucher-state
            // condition is added here.
            if (sqlContext.ReportSearchType == ReportSearchType.ForAssociateShow ||
              sqlContext.ReportSearchType == ReportSearchType.ForAssociateFill)
            {
                //这里是用户查询之后，在查询结果中点击穿透
                IReportAssociate otherReceiveAssociate = ServiceFactory.getService(typeof(IReportAssociate)) as IReportAssociate;
                queryContext.ReportName = sqlContext.QueryString["SourceReportName"];
                whereSql = " where RDrecord_b.id  in(" + otherReceiveAssociate.ExecuteAssociate(queryContext).DetailIDSql + ")";
            }
            else
            {
                whereSql = sqlResult.WhereSql;
                whereSql = whereSql + STSqlHelper.GetChildMarketingOrganSql("RDRecord.IdmarketingOrgan", "", sqlContext.SearchPlanInfo);
            }
            // Applies to both paths: lines dated before the system start date are excluded.
            whereSql = whereSql + " and RDRecord.VoucherDate>='" + ReportDateHelper.GetSysBeginDate()+ "'";
            reportSql.Append(whereSql);
            // 过滤单据来源为订单且状态为审核的记录
            reportSql.Append(" and ( RDRecord_b.idSourceVoucherType is null or(not RDRecord_b.idSourceVoucherType is null and RDRecord_b.idSourceVoucherType<>");
            reportSql.Append("'9CDE6B76-266C-47F3-AAF6-347D3B23F10B'");
            reportSql.Append(")) ");
            reportSql.Append(" and IDVoucherType='71778230-49C1-4C8A-8AFB-1C462CDFB3ED' ");

            // When a location is searched, quantity references anywhere in the built text are
            // rewritten to the LocationDetail alias registered in InitReportSqlContext;
            // StringBuilder.Replace matches case-sensitively.
            if (sqlContext.SearchPlanItems["InventoryLocation.ID"] != null && !string.IsNullOrEmpty(sqlContext.SearchPlanItems["InventoryLocation.ID"].BeginValue))
            {
                reportSql.Replace("RDRecord_b.Quantity", "LocationDetail.quantity");
                reportSql.Replace("RDRecord_b.Quantity2", "LocationDetail.quantity2");
            }

            string ExpiryWhereSql =SCMHelper.GetExpiryWhereSql(sqlContext);
            reportSql.Append(ExpiryWhereSql);
           
            reportSql.Append(sqlResult.DataAuthSql);
            reportSql.Append(sqlResult.OrderBySql);
            return reportSql.ToString();
        }
        protected override DetailReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {
            // The base builds sqlContext; this report then adds the two location mappings and its
            // data-rights mapping.
            base.InitReportSqlContext(c);
            sqlContext = sqlContext as DetailReportSqlContext;

            

            //货位查询，关联表需要。
            sqlContext.FieldsAndLeftTablesMappingInfo.Add("LocationDetail", ReportSqlBuilder.GetLeftTableMapping("ST_LocationDetail  ", "  INNER  JOIN ", "RDRecord_b", "RDRecord_b.ID=LocationDetail.idRDRecordDetailDTO "
                , "false"));

            // LocationDetail and InventoryLocation are inner joins chained from RDRecord_b, so
            // whenever they are used only lines with a location record remain.
            sqlContext.FieldsAndLeftTablesMappingInfo.Add("InventoryLocation", ReportSqlBuilder.GetLeftTableMapping("AA_InventoryLocation  ", "  INNER JOIN ", "LocationDetail", "LocationDetail.IDInvLocation=InventoryLocation.ID"
                , "false"));

            //数据权限信息
            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
            return sqlContext;
        }
        /// <summary>
        /// Same mapping as the dispatch report: header columns for department, clerk and maker,
        /// line columns for warehouse, item and project.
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
