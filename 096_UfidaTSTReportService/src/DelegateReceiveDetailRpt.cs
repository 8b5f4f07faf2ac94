/*
 * Builds the SQL for a detail report on RDRecord and RDRecord_b rows of a single voucher type,
 * following the same steps as the dispatch detail report. It differs in three places. An extra
 * permission join is derived from the template's joins. Vendor, department, vendor inventory code
 * and settle status are mapped as special fields. The partner permission is checked on the line
 * table, not the header.
 */
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Detail;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.Report;
using System.Text;
using Ufida.T.EAP.Aop;
using System.Collections.Generic;

namespace Ufida.T.ST.Report.Service
{
    public class DelegateReceiveDetailRpt : DetailReportTemplateBase
    {
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            // The query is built piece by piece, and SelectSql is appended without its own select
            // keyword.
            StringBuilder sql = new StringBuilder("select ");

            sql.Append(sqlResult.SelectSql);
            sql.Append(sqlResult.JoinSql);
            // The helper gets the template's join text and returns an extra left join, which is
            // appended after it, for RDRecord data permissions.
            sql.Append(STSqlHelper.AddLeftJoinForRDRecordAuth(sqlResult.JoinSql));

            string whereSql = "";
            if (sqlContext.ReportSearchType == ReportSearchType.DetailDrillDown||sqlContext.ReportSearchType == ReportSearchType.AfterInit)
            {
                IReportAssociate srv = ServiceFactory.getService(typeof(IReportAssociate)) as IReportAssociate;
                // The calling report's name comes from the query string key SourceReportName and
                // replaces ReportName before ExecuteAssociate runs.
                queryContext.ReportName = sqlContext.QueryString["SourceReportName"];
                // A drill-down keeps only the listed detail ids.
                whereSql = " where RDrecord_b.id in (" + srv.ExecuteAssociate(queryContext).DetailIDSql + ")";
            }
            else
            {
                // Ordinary searches use the template's where text, which has to open the where
                // clause for the " and" conditions below.
                whereSql = sqlResult.WhereSql;
            }
            // Both paths share the voucher type, the start-date cut and the expiry filter, which must follow the
            // where clause built above.
            whereSql += " and IDVoucherType='D4BCB761-85B3-4F2B-9F8A-1B2A28C78AC6'";
            whereSql += " and RDRecord.VoucherDate>='" + ReportDateHelper.GetSysBeginDate() + "'";
            // The expiry condition is built from sqlContext, and an empty result leaves the where
            // text unchanged.
            string expirySql = Ufida.T.SCM.Base.SCMHelper.GetExpiryWhereSql(sqlContext);
            whereSql += expirySql;
            sql.Append(whereSql);
            // Order matters: where conditions, then data-permission text, then the order by at the
            // end.
            sql.Append(sqlResult.DataAuthSql);
            sql.Append(sqlResult.OrderBySql);
            return sql.ToString();
        }

        protected override DetailReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {
            // The base setup has to run first, because this.sqlContext is read and cast right
            // after it.
            base.InitReportSqlContext(c);
            DetailReportSqlContext sqlContext = this.sqlContext as DetailReportSqlContext;
            sqlContext.FieldsAndLeftTablesMappingInfo = ST.Report.Service.ST_ReportJoinDictionary.GetDelegateReceiveDetailLeftJoin();
            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
            // IDVendor maps to RDRecord.IDPartner, so filters on vendor use the header's partner
            // column.
            sqlContext.SpecialFields.Add("IDVendor", @"RDRecord.IDPartner");
            sqlContext.SpecialFields.Add("IDDepartment", @"RDRecord.IDDepartment");
            sqlContext.SpecialFields.Add("VendorInventoryCode", @"RDRecord_b.VendorInventoryCode");
            // The report field isVoucherSettleState is read from the header's SettleStatus column.
            sqlContext.SpecialFields.Add("isVoucherSettleState", @"RDRecord.SettleStatus");

            return sqlContext;
        }
        /// <summary>
        /// Permission DTO names mapped to filter columns. PartnerDTO points to RDRecord_b.idpartner
        /// here, while the dispatch report uses the header column. A new dictionary is returned on
        /// each call.
        /// </summary>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            Dictionary<string, string> dataAuthFieldMapping = new Dictionary<string, string>();
            dataAuthFieldMapping["DepartmentDTO"] = @"RDRecord.iddepartment";
            dataAuthFieldMapping["PersonDTO"] = @"RDRecord.idclerk";
            dataAuthFieldMapping["UserDTO"] = @"RDRecord.makerid";
            dataAuthFieldMapping["WarehouseDTO"] = @"RDRecord_b.idwarehouse";
            dataAuthFieldMapping["InventoryDTO"] = @"RDRecord_b.idinventory";
            dataAuthFieldMapping["PartnerDTO"] = @"RDRecord_b.idpartner";//往来单位权限
            dataAuthFieldMapping["ProjectDTO"] = @"RDRecord_b.idproject";

            return dataAuthFieldMapping;
        }
    }
}
