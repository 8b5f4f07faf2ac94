/*
 * Produces the summary query for RDRecord lines of one voucher type, plus the id query for
 * drilling into them. InitReportSqlContext swaps in the delegate-dispatch join mapping, maps
 * DispatchStyle to ReceiveStyle.name and sets the permission columns. GetReportSql then adds three
 * permission joins and wraps the framework's fragments with permission, voucher-type, start-date
 * and expiry conditions. ExecuteAssociate uses the same join set on a separate context to build
 * the detail id query.
 */
using System.Text;
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.Report.Sum;
using Ufida.T.BAP.BusinessApplication.Report.Detail;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.SCM.Base;

namespace Ufida.T.ST.Report.Service
{
    public class DelegateDispatchSumRpt : SumReportTemplateBase, IReportAssociate
    {
        #region IReportBustinesLogicService 成员
        /// <summary>
        /// Fragments go in clause order: select, joins, where conditions, group by, order by. All
        /// added conditions land before the group by.
        /// </summary>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            StringBuilder sqlBuilder = new StringBuilder("select ");
            sqlBuilder.Append(sqlResult.SelectSql);
            string strWhereAndOrderby = "";


            sqlBuilder.Append(sqlResult.JoinSql);
            // These three left joins are derived from the existing join text and are placed ahead
            // of the where clause.
            sqlBuilder.Append(STSqlHelper.AddLeftJoinForRDRecordAuth(sqlResult.JoinSql));
            sqlBuilder.Append(STSqlHelper.AddLeftJoinForBaseUnitRecordAuth(sqlResult.JoinSql));
            sqlBuilder.Append(STSqlHelper.AddLeftJoinForSubUnitRecordAuth(sqlResult.JoinSql));
            sqlBuilder.Append(sqlResult.WhereSql);
            sqlBuilder.Append(" " + strWhereAndOrderby);
            sqlBuilder.Append(sqlResult.DataAuthSql);
            sqlBuilder.Append(STAuthHelper.GetMaterialDispatchSummaryAuth());
            sqlBuilder.Append(" and RDRecord.IDVoucherType='C3BE052D-F6CE-4D17-970F-270111C59518' ");
            sqlBuilder.Append(" and RDRecord.VoucherDate>='" + ReportDateHelper.GetSysBeginDate() + "'");
            // The expiry clause is computed here and appended to the query.
            string strExpiry = SCMHelper.GetExpiryWhereSql(sqlContext);
            sqlBuilder.Append(strExpiry);
            sqlBuilder.Append(" group by " + sqlResult.GroupBySql);
            sqlBuilder.Append(" " + sqlResult.OrderBySql);

            return sqlBuilder.ToString();
        }
        #endregion
        protected override SumReportSqlContext InitReportSqlContext(ReportQueryContext para)
        {
            // Once the base has prepared sqlContext, the join mapping is replaced as a whole, not
            // added to, so any base joins are dropped.
            base.InitReportSqlContext(para);
            sqlContext = sqlContext;
            //构造Join
            sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetDelegateDispatchSumLeftJoin();

            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
            // The DispatchStyle column reads the name through the ReceiveStyle table alias.
            sqlContext.SpecialFields.Add("DispatchStyle", "ReceiveStyle.name");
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
            // A context built separately from the query, given the same join set as the summary,
            // so the plan's where clause resolves the same aliases.
            ReportSqlContext context = new ReportSqlContextBuilder<ReportSqlContext>(para).GenerateReportSqlContext();
            context.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetDelegateDispatchSumLeftJoin();
            string whereSqlForDetail = ReportSqlBuilder.GetWhereSql(context);

            // The drill-down's ids carry only the plan filters; DelegateDispatchDetailRpt adds the summary's
            // voucher type and start-date limits to them.
            string selectSqlForDetail = " select id from ST_RDRecord_b " + whereSqlForDetail;
            return new ReportAssociateResult() { DetailIDSql = selectSqlForDetail };
        }
    }

}
