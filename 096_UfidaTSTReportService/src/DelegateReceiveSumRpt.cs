/*
 * Produces the summary query for RDRecord lines of one voucher type, plus the id query that opens
 * their detail. InitReportSqlContext sets the delegate-receive join mapping and the permission
 * columns on sqlContext. It also maps IDVendor, VendorInventoryCode and IDDepartment to explicit
 * columns. GetReportSql wraps the framework's fragments with base-unit and sub-unit permission
 * joins, then the permission, start-date, voucher-type and expiry conditions. ExecuteAssociate
 * builds a separate context with the same joins for the detail ids.
 */
using System.Text;
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.Report.Sum;
using Ufida.T.BAP.BusinessApplication.Report.Detail;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.SCM.Base;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication.Report;

namespace Ufida.T.ST.Report.Service
{
    public class DelegateReceiveSumRpt : SumReportTemplateBase, IReportAssociate
    {

        #region IReportBustinesLogicService 成员
        /// <summary>
        /// Fragments go in SQL clause order, with every extra condition appended between the plan's
        /// where clause and the group by.
        /// </summary>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            StringBuilder sqlBuilder = new StringBuilder("select ");
            sqlBuilder.Append(sqlResult.SelectSql);
            string strWhereAndOrderby = "";


            sqlBuilder.Append(sqlResult.JoinSql);
            // The permission joins here receive JoinSql, as the
            // other reports use.
            sqlBuilder.Append(STSqlHelper.AddLeftJoinForBaseUnitRecordAuth(sqlResult.JoinSql));
            sqlBuilder.Append(STSqlHelper.AddLeftJoinForSubUnitRecordAuth(sqlResult.JoinSql));
            sqlBuilder.Append(sqlResult.WhereSql);
            sqlBuilder.Append(" " + strWhereAndOrderby);
            sqlBuilder.Append(sqlResult.DataAuthSql);
            // Uses the delegate-receive permission condition, not the one the dispatch reports
            // append.
            sqlBuilder.Append(STAuthHelper.GetDelegateReceiveSummaryAuth());
            // Lines dated before the system start date are excluded.
            sqlBuilder.Append(" and RDRecord.VoucherDate>='" + ReportDateHelper.GetSysBeginDate() + "' ");
            //单据类型为代储代管收回单           
            sqlBuilder.Append(" and  IDVoucherType='D4BCB761-85B3-4F2B-9F8A-1B2A28C78AC6' ");


            // Expiry filter from the query plan.
            string strExpiry = SCMHelper.GetExpiryWhereSql(sqlContext);
            // Expiry is the last condition, just ahead of grouping and ordering.
            sqlBuilder.Append(strExpiry);
            sqlBuilder.Append(" group by " + sqlResult.GroupBySql);
            sqlBuilder.Append(" " + sqlResult.OrderBySql);

            return sqlBuilder.ToString();
        }
        #endregion
        protected override SumReportSqlContext InitReportSqlContext(ReportQueryContext para)
        {
            // After the base sets up sqlContext, the join mapping is replaced as a whole with the
            // delegate-receive set.
            base.InitReportSqlContext(para);
            sqlContext = sqlContext;
            //构造Join
            sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetDelegateReceiveSumLeftJoin();

            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
            // IDVendor is taken from the header's partner column.
            sqlContext.SpecialFields.Add("IDVendor", "RDRecord.idPartner");
            // VendorInventoryCode is mapped to the line's VendorInventoryCode column.
            sqlContext.SpecialFields.Add("VendorInventoryCode", "VendorInventoryCode");
            // IDDepartment is bound to the header's department column.
            sqlContext.SpecialFields.Add("IDDepartment", "RDRecord.IDDepartment");

            return sqlContext;
        }

        /// <summary>
        /// 获取列表的字段 映射
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            // Each call builds a new dictionary. It maps seven permission object types to RDRecord
            // header columns or RDRecord_b line columns.
            Dictionary<string, string> dicAuthFieldMapping = new Dictionary<string, string>();
            dicAuthFieldMapping["DepartmentDTO"] = "RDRecord.iddepartment";
            dicAuthFieldMapping["PersonDTO"] = "RDRecord.idclerk";
            dicAuthFieldMapping["UserDTO"] = "RDRecord.makerId";
            dicAuthFieldMapping["WarehouseDTO"] = "RDRecord_b.idwarehouse";
            dicAuthFieldMapping["PartnerDTO"] = "RDRecord.idpartner";
            dicAuthFieldMapping["InventoryDTO"] = "RDRecord_b.idinventory";
            dicAuthFieldMapping["ProjectDTO"] = "RDRecord_b.idproject";
            return dicAuthFieldMapping;
        }

        public ReportAssociateResult ExecuteAssociate(ReportQueryContext para)
        {
            // A separate context with the summary's join set, so the plan's where clause resolves
            // the same aliases for the id query.
            ReportSqlContext context = new ReportSqlContextBuilder<ReportSqlContext>(para).GenerateReportSqlContext();
            context.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetDelegateReceiveSumLeftJoin();
            string whereSqlForDetail = ReportSqlBuilder.GetWhereSql(context);
            // The drill-down's ids carry only the plan where clause; DelegateReceiveDetailRpt adds the
            // voucher type and start-date limits to them.
            string selectSqlForDetail = " select id from ST_RDRecord_b " + whereSqlForDetail;
            return new ReportAssociateResult() { DetailIDSql = selectSqlForDetail };
        }
    }
}
