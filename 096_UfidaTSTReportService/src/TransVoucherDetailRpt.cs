/*
 * Builds the SQL for the transfer voucher detail report on TransVoucher headers and TransVoucher_b
 * lines. InitReportSqlContext sets up the shared sqlContext after the base setup, adding the
 * permission mapping and a project special field. GetReportSql joins the select text, the template
 * joins and an extra permission join. The where text comes from drill-down ids or from the
 * template filter plus marketing-organisation limits, followed by the voucher type, start date,
 * expiry, permission text and order by.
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
    /// 调拨单明细表
    /// </summary>
    public class TransVoucherDetailRpt : DetailReportTemplateBase
    {
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            // The select keyword is written here, and SelectSql follows without one.
            StringBuilder sql = new StringBuilder("select ");
            sql.Append(sqlResult.SelectSql);
            sql.Append(sqlResult.JoinSql);
            // An extra left join for transfer-voucher permissions is derived from the template's
            // join text and appended after it.
            sql.Append(STSqlHelper.AddLeftJoinForTransVoucherAuth(sqlResult.JoinSql));   

            string whereSql = "";
            if (sqlContext.ReportSearchType == ReportSearchType.DetailDrillDown || sqlContext.ReportSearchType == ReportSearchType.AfterInit)
            {
                IReportAssociate srv = ServiceFactory.getService(typeof(IReportAssociate)) as IReportAssociate;
                // The calling report is named by the SourceReportName query-string value, which
                // replaces ReportName before the ids are resolved.
                queryContext.ReportName = sqlContext.QueryString["SourceReportName"];
                // Drill-down keeps only the returned detail ids and skips the organisation filter.
                whereSql = " where TransVoucher_b.id in (" + srv.ExecuteAssociate(queryContext).DetailIDSql + ")";
            }
            else
            {
                // Ordinary searches use the template filter, which must open the where clause for
                // the " and" pieces added later.
                whereSql = sqlResult.WhereSql;
                // This adds the condition on TransVoucher.IdmarketingOrgan that the search plan
                // produces, limiting rows to its marketing organisations.
                whereSql += STSqlHelper.GetChildMarketingOrganSql("TransVoucher.IdmarketingOrgan", "", sqlContext.SearchPlanInfo);
            }
            // The voucher type, start-date and expiry limits apply on both paths, after the branch-specific where
            // text. This voucher type id is written with braces, unlike the other reports.
            whereSql += " and IDVoucherType='{9CDE6B76-266C-47F3-AAF6-347D3B23F10B}'";
            whereSql += " and TransVoucher.VoucherDate>='" + ReportDateHelper.GetSysBeginDate() + "'";
            // An empty expiry condition leaves the where text unchanged.
            string expirySql = Ufida.T.SCM.Base.SCMHelper.GetExpiryWhereSql(sqlContext);
            whereSql += expirySql;
            sql.Append(whereSql);
            
            // Permission text goes after the where conditions, and the order by is appended last.
            sql.Append(sqlResult.DataAuthSql);
            sql.Append(sqlResult.OrderBySql);
            return sql.ToString();
        }

        protected override DetailReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {
            // The base call runs first so that this.sqlContext is set before the cast.
            base.InitReportSqlContext(c);
            DetailReportSqlContext sqlContext = this.sqlContext as DetailReportSqlContext;
            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
            // The report field IDProject is read from the line table's IDProject column.
            sqlContext.SpecialFields.Add("IDProject", "TransVoucher_b.IDProject");
            return sqlContext;
        }

        /// <summary>
        /// Maps permission DTO names to filter columns, all on the header except inventory. There
        /// are no partner or project keys. A new dictionary is returned on each call.
        /// </summary>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            Dictionary<string, string> dataAuthFieldMapping = new Dictionary<string, string>();
            dataAuthFieldMapping["DepartmentDTO"] = @"TransVoucher.iddepartment";
            dataAuthFieldMapping["PersonDTO"] = @"TransVoucher.idclerk";
            dataAuthFieldMapping["UserDTO"] = @"TransVoucher.makerId";
            // This value holds two column names, the out and in warehouses, joined by "||", unlike
            // the single columns of the other keys.
            dataAuthFieldMapping["WarehouseDTO"] = @"TransVoucher.idOutWarehouse||TransVoucher.idInWarehouse";
            dataAuthFieldMapping["InventoryDTO"] = @"TransVoucher_b.idinventory";
            return dataAuthFieldMapping;
        }
    }
}
