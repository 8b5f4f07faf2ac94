/*
 * Produces the summary query for RDRecord lines of one voucher type, plus the id query used to
 * open their detail rows. InitReportSqlContext adds sub-unit name and price joins keyed by an
 * inventory unit column. It also adds computed fields for sub-unit quantity, cumulative return
 * quantities and box number, and sets the permission columns. GetReportSql reads that context,
 * adds three permission joins, and wraps the framework's fragments with start-date,
 * marketing-organ, permission, voucher-type and expiry conditions. ExecuteAssociate rebuilds the
 * plan filters and organ condition for the drill-down.
 */
using System.Text;
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.Report.Sum;
using Ufida.T.BAP.BusinessApplication.Report.Detail;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.BAP.Base.Report;

using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.SCM.Base;
using Ufida.T.BAP.Base;

namespace Ufida.T.ST.Report.Service
{
    public class MaterialDispatchSumRpt : SumReportTemplateBase, IReportAssociate
    {
        /// <summary>
        /// Inventory column name returned by GetSubUnit; both unit join conditions use it.
        /// </summary>
        private string idUnit;

        /// <summary>
        /// Fallback passed to GetSubUnit. If it is returned, condition1 becomes
        /// "inventory.idUnitByStock=ReportSubunitName.id".
        /// </summary>
        private string DefaultUnit = "idUnitByStock";

        /// <summary>
        /// Captured from the current business context when the report object is created; it sets
        /// the rounding of the quantity expressions.
        /// </summary>
        private int QuantityPrecision = BusinessContext.Current.AccountInfo.QuantityPrecision;
        #region IReportBustinesLogicService 成员
        /// <summary>
        /// Fragments go in clause order: select, joins, where conditions, then group by and order
        /// by.
        /// </summary>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            StringBuilder sqlBuilder = new StringBuilder("select ");
            sqlBuilder.Append(sqlResult.SelectSql);
            string strWhereAndOrderby = "";

            sqlBuilder.Append(sqlResult.JoinSql);
            // Three permission left joins, derived from the existing join text, added before any
            // where text.
            sqlBuilder.Append(STSqlHelper.AddLeftJoinForRDRecordAuth(sqlResult.JoinSql));
            sqlBuilder.Append(STSqlHelper.AddLeftJoinForBaseUnitRecordAuth(sqlResult.JoinSql));
            sqlBuilder.Append(STSqlHelper.AddLeftJoinForSubUnitRecordAuth(sqlResult.JoinSql));

            //限入库日期起始日期前数据只有管理员可见
            strWhereAndOrderby += " and RDRecord.VoucherDate>='" + ReportDateHelper.GetSysBeginDate() + "'";
            sqlBuilder.Append(sqlResult.WhereSql);
            sqlBuilder.Append(" " + strWhereAndOrderby);
            // Limits lines to the marketing organ chosen in the plan, using the organ column on
            // the header.
            sqlBuilder.Append(STSqlHelper.GetChildMarketingOrganSql("RDRecord.idmarketingorgan", "", sqlContext.SearchPlanInfo));
            sqlBuilder.Append(sqlResult.DataAuthSql);
            sqlBuilder.Append(STAuthHelper.GetMaterialDispatchSummaryAuth());


            sqlBuilder.Append(" and RDRecord.IDVoucherType='8D7408AD-00B4-4B5B-A2EB-1E3E19386C0A' ");
            sqlBuilder.Append(" and RDRecord.VoucherDate>='" + ReportDateHelper.GetSysBeginDate() + "'");
            string strExpiry = Ufida.T.SCM.Base.SCMHelper.GetExpiryWhereSql(sqlContext);
            sqlBuilder.Append(strExpiry);

            sqlBuilder.Append(" group by " + sqlResult.GroupBySql);
            sqlBuilder.Append(" " + sqlResult.OrderBySql);

            return sqlBuilder.ToString();
        }
        #endregion
        /// <summary>
        /// Calls the base first so that sqlContext exists, then adds to its join and field mappings
        /// instead of replacing them.
        /// </summary>
        protected override SumReportSqlContext InitReportSqlContext(ReportQueryContext para)
        {
            base.InitReportSqlContext(para);
            sqlContext = sqlContext;
            idUnit = SCMHelper.GetSubUnit(sqlContext, DefaultUnit);

            string condition1 = string.Format("inventory.{0}=ReportSubunitName.id", idUnit);
            sqlContext.FieldsAndLeftTablesMappingInfo.Add("ReportSubunitName", ReportSqlBuilder.GetLeftTableMapping("AA_Unit ",
                                                                                            "Left join",
                                                                                            "Inventory",
                                                                                            condition1, "False"));

            // The price row must match both the inventory and its chosen unit column.
            string ReportSubunitPriceCondition = string.Format("ReportSubunitPrice.idunit=inventory.{0} and inventory.id=ReportSubunitPrice.Idinventory", idUnit);

            sqlContext.FieldsAndLeftTablesMappingInfo.Add("ReportSubunitPrice", ReportSqlBuilder.GetLeftTableMapping("AA_InventoryUnitPrice",
                                                             "left join", "Inventory", ReportSubunitPriceCondition, "False"));

            //后面关联主个辅助单位别名都是这个  20100409
            sqlContext.SpecialFields.Add("SubUnit", "ReportSubunitName.name");
            sqlContext.SpecialFields.Add("SubQuantity", SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "RDRecord_b.idbaseunit", "RDRecord_b.baseQuantity", "RDRecord_b.subQuantity"));

            // CumReturnQuantity depends on the base unit's Changetype1. For either of the two
            // listed change types, a line kept in its base unit shows CumReturnQuantity, and any
            // other unit shows CumReturnQuantity2. Every other change type shows
            // CumReturnQuantity.
            sqlContext.SpecialFields.Add("CumReturnQuantity", "case BaseUnit.Changetype1 when '2B546B32-645F-4194-9D60-095680384982' then (case rdrecord_b.idUnit when rdrecord_b.idBaseUnit then CumReturnQuantity else CumReturnQuantity2 end) " +
                "  when '176EAF90-D977-41A5-98AB-4FCADB4612D7' then (case rdrecord_b.idUnit when rdrecord_b.idBaseUnit then CumReturnQuantity else CumReturnQuantity2 end) else CumReturnQuantity  end");

            // CumReturnQuantity2 is computed from the line's base unit and its two cumulative
            // return columns at QuantityPrecision.
            sqlContext.SpecialFields.Add("CumReturnQuantity2", SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "RDRecord_b.idbaseunit", "RDRecord_b", "RDRecord_b.CumReturnQuantity", "RDRecord_b.CumReturnQuantity2"));

            // Replaces a null box number with empty text.
            sqlContext.SpecialFields.Add("BoxNumber", "isnull(RDRecord_b.BoxNumber,'')");


            //可能存在用别名的情况
            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();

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
            // A fresh context with the summary's join set; the organ condition is added so the
            // detail ids match the organ filter.
            ReportSqlContext context = new ReportSqlContextBuilder<ReportSqlContext>(para).GenerateReportSqlContext();
            context.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetMatrialDispatchSumLeftJoin();
            string whereSqlForDetail = ReportSqlBuilder.GetWhereSql(context);
            whereSqlForDetail += STSqlHelper.GetChildMarketingOrganSql("RDRecord.idmarketingorgan", "", context.SearchPlanInfo);
            string selectSqlForDetail = " select id from ST_RDRecord_b " + whereSqlForDetail;
            return new ReportAssociateResult() { DetailIDSql = selectSqlForDetail };
        }
    }
}
