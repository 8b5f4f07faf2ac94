/*
 * Builds the SQL for a detail report on stock record lines of one voucher type. When the report is
 * opened from another report, the line IDs come from the associate service for the source report.
 * Otherwise the supplied where clause is narrowed by start date and marketing organization. Both
 * paths then add the expiry filter, voucher type, data-permission filter and ordering.
 */
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Detail;
using Ufida.T.BAP.Base;
using Ufida.T.SCM.Base;
using Ufida.T.BAP.Base.Report;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.Base.Constant;
using System.Collections.Generic;
using System.Text;

namespace Ufida.T.ST.Report.Service
{
    public class MaterialDispatchDetailRpt : DetailReportTemplateBase
    {

        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
       
             StringBuilder query = new StringBuilder("select ");
             query.Append(sqlResult.SelectSql);
              query.Append(sqlResult.JoinSql);
            string wheresql = "";
            if (this.sqlContext.ReportSearchType == ReportSearchType.MainReport || this.sqlContext.ReportSearchType == ReportSearchType.DetailReport)
            {
                IReportAssociate iReportAssociate = ServiceFactory.getService<IReportAssociate>();
                queryContext.ReportName = this.sqlContext.QueryString["SourceReportName"];
                // ReportName on the shared queryContext is overwritten so the associate service
                // resolves IDs for the source report. This clause opens the where, so the later "
                // and" fragments attach to it.
                wheresql = " where RDrecord_b.id in(" + iReportAssociate.ExecuteAssociate(queryContext).DetailIDSql + ")";
                // Lines reached from MP_ManufactureOrderMaterialSumRpt are not limited to vouchers
                // dated on or after the system start date.
                if (queryContext.ReportName != "MP_ManufactureOrderMaterialSumRpt")
                {
                    wheresql += " and RDRecord.VoucherDate>='" + ReportDateHelper.GetSysBeginDate() + "'";
                }

            }
            else
            {
                // WhereSql must already open a where clause, because every fragment added after it
                // begins with " and".
                wheresql = sqlResult.WhereSql;
                wheresql += " and RDRecord.VoucherDate>='" + ReportDateHelper.GetSysBeginDate() + "'";
                wheresql += STSqlHelper.GetChildMarketingOrganSql("RDRecord.idmarketingorgan","", this.sqlContext.SearchPlanInfo);


            }
            string expiryWhereSql = SCMHelper.GetExpiryWhereSql(this.sqlContext);
            wheresql += expiryWhereSql;
            query.Append(wheresql); 
            query.Append(" and IDVoucherType='8D7408AD-00B4-4B5B-A2EB-1E3E19386C0A' ");
            query.Append(sqlResult.DataAuthSql);
            query.Append(sqlResult.OrderBySql);
            return query.ToString();
        }
        protected override DetailReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {
             base.InitReportSqlContext(c);
             // The cast throws InvalidCastException if the base class stored a context of another
             // type.
             sqlContext = (DetailReportSqlContext)sqlContext;
            return sqlContext;
        }


        /// <summary>
        /// Maps permission object names to columns, adding the line project and leaving out
        /// partner.
        /// </summary>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            Dictionary<string, string> m = new Dictionary<string, string>();
            m["DepartmentDTO"] = "RDRecord.iddepartment";
            m["PersonDTO"] = "RDRecord.idclerk";

            m["UserDTO"] = "RDRecord.makerId";
            m["WarehouseDTO"] = "RDRecord_b.idwarehouse";
            m["InventoryDTO"] = "RDRecord_b.idinventory";
            m["ProjectDTO"] = "RDRecord_b.idproject";
            return m;
        }

    }
}
