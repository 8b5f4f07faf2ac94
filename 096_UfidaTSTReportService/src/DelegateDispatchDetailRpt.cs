/*
 * Builds the SQL for a detail report on RDRecord header and RDRecord_b line rows of a single
 * voucher type. InitReportSqlContext first runs the base setup, then adds this report's join
 * mapping, data-permission columns and special fields to the shared sqlContext. GetReportSql takes
 * the pieces in the ReportSqlResult and joins them in a fixed order: select, joins, where,
 * data-permission text, order by. The where text comes either from the associate service, for
 * drill-down and AfterInit searches, or from the template's own filter.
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
    /// <summary>
    /// 委托代销发货单明细表
    /// </summary>
    public class DelegateDispatchDetailRpt : DetailReportTemplateBase
    {
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            // SelectSql is appended right after this prefix, so it must not carry its own select
            // keyword.
            StringBuilder sql = new StringBuilder("select ");
            
            sql.Append(sqlResult.SelectSql);
            sql.Append(sqlResult.JoinSql);

            string whereSql = "";
            // Drill-down and AfterInit searches take their rows from the associate service, not
            // from the search plan's where text.
            if (sqlContext.ReportSearchType == ReportSearchType.DetailDrillDown|| sqlContext.ReportSearchType == ReportSearchType.AfterInit)
            {
                IReportAssociate srv = ServiceFactory.getService(typeof(IReportAssociate)) as IReportAssociate;
                // ReportName is overwritten with the calling report's name from the query string,
                // so ExecuteAssociate resolves ids for that report; the query string must carry
                // SourceReportName.
                queryContext.ReportName = sqlContext.QueryString["SourceReportName"];
                // The returned id SQL becomes an IN list and opens the where clause, so the fixed
                // " and" conditions below can follow it.
                whereSql = " where RDrecord_b.id in (" + srv.ExecuteAssociate(queryContext).DetailIDSql + ")";
            }
            else
            {
                    // The template's where text is used as is; the " and" pieces appended below
                    // assume it already opens a where clause.
                    whereSql = sqlResult.WhereSql;

            }
            // Applies on both paths, so only rows of this one voucher type are listed, and rows dated before the system
            // start date never, even from a drill-down.
            whereSql += " and IDVoucherType='C3BE052D-F6CE-4D17-970F-270111C59518'";
            whereSql += " and RDRecord.VoucherDate>='" + ReportDateHelper.GetSysBeginDate() + "'";
            // The expiry condition is appended unchanged; an empty result adds nothing.
            string expirySql = Ufida.T.SCM.Base.SCMHelper.GetExpiryWhereSql(sqlContext);
            whereSql += expirySql;
            sql.Append(whereSql);
            
            // Data-permission text goes after the where conditions and before the order by, which
            // must come last.
            sql.Append(sqlResult.DataAuthSql);
            sql.Append(sqlResult.OrderBySql);
            return sql.ToString();
        }

        protected override DetailReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {
            // The base call comes first so that this.sqlContext exists before it is cast and
            // extended.
            base.InitReportSqlContext(c);
            DetailReportSqlContext sqlContext = this.sqlContext as DetailReportSqlContext;
            sqlContext.FieldsAndLeftTablesMappingInfo = ST.Report.Service.ST_ReportJoinDictionary.GetDelegateDispatchDetailLeftJoin();
            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
            // Each special field pairs a report field name with the SQL expression that replaces
            // it, here columns from joined tables such as RDStyle and InventoryBar.
            sqlContext.SpecialFields.Add("IDDispatchStyle", @"rdrecord.idrdstyle");
            sqlContext.SpecialFields.Add("DispatchStyle", @"RDStyle.Name");
            sqlContext.SpecialFields.Add("InventoryBarCode", @"InventoryBar.barCode");
            sqlContext.SpecialFields.Add("SourceVoucherType", @"SourceVoucherType.name");
                       
            return sqlContext;
        }
        /// <summary>
        /// Maps each permission DTO name to the column it filters. Department, clerk, maker and
        /// partner come from the RDRecord header, while warehouse, inventory and project come from
        /// RDRecord_b lines. A new dictionary is built on each call.
        /// </summary>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            Dictionary<string, string> dataAuthFieldMapping = new Dictionary<string, string>();
            dataAuthFieldMapping["DepartmentDTO"] = @"RDRecord.iddepartment";
            dataAuthFieldMapping["PersonDTO"] = @"RDRecord.idclerk";
            dataAuthFieldMapping["UserDTO"] = @"RDRecord.makerId";
            dataAuthFieldMapping["WarehouseDTO"] = @"RDRecord_b.idwarehouse";
            dataAuthFieldMapping["PartnerDTO"] = @"RDRecord.idpartner";//往来单位权限
            dataAuthFieldMapping["InventoryDTO"] = @"RDRecord_b.idinventory";
            dataAuthFieldMapping["ProjectDTO"] = @"RDRecord_b.idproject";
            return dataAuthFieldMapping;
        }
    }
}
