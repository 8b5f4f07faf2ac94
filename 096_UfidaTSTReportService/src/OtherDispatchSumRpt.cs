/*
 * Produces the summary query for RDRecord lines of one voucher type, plus the id query for their
 * detail. InitReportSqlContext adds sub-unit name and price joins and the SubUnit and SubQuantity
 * fields. It also rebinds InWarehouse to the header's inbound warehouse and sets a null
 * ReceiveStyles field and the permission columns. GetReportSql wraps the framework's fragments
 * with permission joins, then start-date, organ, permission, voucher-type, source-voucher and
 * expiry conditions. ExecuteAssociate uses the same join set and organ filter for the drill-down
 * ids.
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
    public class OtherDispatchSumRpt : SumReportTemplateBase, IReportAssociate
    {
        /// <summary>
        /// Inventory column name returned by GetSubUnit; both unit join conditions use it.
        /// </summary>
        private string idUnit;

        /// <summary>
        /// Fallback passed to GetSubUnit. If it is returned, the name join reads
        /// "inventory.idUnitByStock=ReportSubunitName.id".
        /// </summary>
        private string DefaultUnit = "idUnitByStock";

        /// <summary>
        /// Taken from the current business context when the report object is created, and used as
        /// the SubQuantity precision.
        /// </summary>
        private int QuantityPrecision = BusinessContext.Current.AccountInfo.QuantityPrecision;
        #region IReportBustinesLogicService 成员
        /// <summary>
        /// Fragments go in clause order: select, joins, where conditions, group by, order by. All
        /// extra conditions come before the group by.
        /// </summary>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            StringBuilder sqlBuilder = new StringBuilder("select ");
            sqlBuilder.Append(sqlResult.SelectSql);
            string strWhereAndOrderby = "";

            sqlBuilder.Append(sqlResult.JoinSql);
            // Three permission left joins derived from the existing join text, placed ahead of the
            // where clause.
            sqlBuilder.Append(STSqlHelper.AddLeftJoinForRDRecordAuth(sqlResult.JoinSql));
            sqlBuilder.Append(STSqlHelper.AddLeftJoinForBaseUnitRecordAuth(sqlResult.JoinSql));
            sqlBuilder.Append(STSqlHelper.AddLeftJoinForSubUnitRecordAuth(sqlResult.JoinSql));

            //限入库日期起始日期前数据只有管理员可见
            strWhereAndOrderby += " and RDRecord.VoucherDate>='" + ReportDateHelper.GetSysBeginDate() + "'";
            sqlBuilder.Append(sqlResult.WhereSql);

            sqlBuilder.Append(" " + strWhereAndOrderby);
            // Restricts lines to the marketing organ chosen in the plan.
            sqlBuilder.Append(STSqlHelper.GetChildMarketingOrganSql("RDRecord.IdmarketingOrgan", "", sqlContext.SearchPlanInfo));

            sqlBuilder.Append(sqlResult.DataAuthSql);
            sqlBuilder.Append(STAuthHelper.GetMaterialDispatchSummaryAuth());
            sqlBuilder.Append(" and IDVoucherType='21EA9921-40C1-46EB-BF55-2DF64C7CDDFB'  ");
            // Keeps a line whose source voucher type is null or differs from the listed one. A
            // line sourced from that type is dropped, while a line with no source stays.
            sqlBuilder.Append(" and ( RDRecord_b.idSourceVoucherType is null or(not RDRecord_b.idSourceVoucherType is null and RDRecord_b.idSourceVoucherType<>");
            sqlBuilder.Append("'9CDE6B76-266C-47F3-AAF6-347D3B23F10B'");
            sqlBuilder.Append(")) ");
            sqlBuilder.Append(" and RDRecord.VoucherDate>='" + ReportDateHelper.GetSysBeginDate() + "'");
            string strExpiry = Ufida.T.SCM.Base.SCMHelper.GetExpiryWhereSql(sqlContext);
            sqlBuilder.Append(strExpiry);
            sqlBuilder.Append(" group by " + sqlResult.GroupBySql);
            sqlBuilder.Append(" " + sqlResult.OrderBySql);

            return sqlBuilder.ToString();
        }
        #endregion
        protected override SumReportSqlContext InitReportSqlContext(ReportQueryContext para)
        {
            // Calls the base first so that sqlContext exists, then adds to its mappings.
            base.InitReportSqlContext(para);
            sqlContext = sqlContext;
            idUnit = SCMHelper.GetSubUnit(sqlContext, DefaultUnit);

            string condition1 = string.Format("inventory.{0}=ReportSubunitName.id", idUnit);
            sqlContext.FieldsAndLeftTablesMappingInfo.Add("ReportSubunitName", ReportSqlBuilder.GetLeftTableMapping("AA_Unit ",
                                                                                            "Left join",
                                                                                            "Inventory",
                                                                                            condition1, "False"));
            // The price row must match both the inventory and the chosen unit column.
            string ReportSubunitPriceCondition = string.Format("ReportSubunitPrice.idunit=inventory.{0} and inventory.id=ReportSubunitPrice.Idinventory", idUnit);
            sqlContext.FieldsAndLeftTablesMappingInfo.Add("ReportSubunitPrice", ReportSqlBuilder.GetLeftTableMapping("AA_InventoryUnitPrice",
                                                             "left join", "Inventory", ReportSubunitPriceCondition, "False"));
            //后面关联主个辅助单位别名都是这个  20100409
            sqlContext.SpecialFields.Add("SubUnit", "ReportSubunitName.name");
            // SubQuantity is derived from the line's base unit and its base and sub quantities at
            // QuantityPrecision.
            sqlContext.SpecialFields.Add("SubQuantity", SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "RDRecord_b.idbaseunit", "RDRecord_b.basequantity", "RDRecord_b.subquantity"));

            //获取仓库名称 用入的那一方的
            sqlContext.FieldsAndLeftTablesMappingInfo.Remove("InWarehouse");
            // Removing and then reassigning ensures that InWarehouse joins on
            // RDRecord.idinwarehouse, whatever mapping was there before.
            sqlContext.FieldsAndLeftTablesMappingInfo["InWarehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse", " left join ",
                                                    "RDRecord", "RDRecord.idinwarehouse=InWarehouse.id", "false");
            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
            // ReceiveStyles always yields SQL null.
            sqlContext.SpecialFields.Add("ReceiveStyles", "null");
            return sqlContext;
        }

        /// <summary>
        /// 获取列表的字段 映射
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            // Each call builds a new dictionary that maps six permission object types to header or
            // line columns.
            Dictionary<string, string> dicAuthFieldMapping = new Dictionary<string, string>();
            dicAuthFieldMapping["DepartmentDTO"] = "RDRecord.iddepartment";
            dicAuthFieldMapping["PersonDTO"] = "RDRecord.idclerk";
            dicAuthFieldMapping["WarehouseDTO"] = "RDRecord_b.idwarehouse";
            dicAuthFieldMapping["PartnerDTO"] = "RDRecord.idpartner";
            dicAuthFieldMapping["InventoryDTO"] = "RDRecord_b.idinventory";
            dicAuthFieldMapping["ProjectDTO"] = "RDRecord_b.idproject";
            return dicAuthFieldMapping;
        }

        public ReportAssociateResult ExecuteAssociate(ReportQueryContext para)
        {
            // A fresh context with the summary's join set, plus the organ condition, so the detail
            // ids follow the same plan and organ filters.
            ReportSqlContext context = new ReportSqlContextBuilder<ReportSqlContext>(para).GenerateReportSqlContext();
            context.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetOrtherDispatchSumLeftJoin();
            string whereSqlForDetail = ReportSqlBuilder.GetWhereSql(context);
            whereSqlForDetail += STSqlHelper.GetChildMarketingOrganSql("RDRecord.IdmarketingOrgan", "", context.SearchPlanInfo);
            string selectSqlForDetail = " select id from ST_RDRecord_b " + whereSqlForDetail;
            return new ReportAssociateResult() { DetailIDSql = selectSqlForDetail };
        }
    }
}
