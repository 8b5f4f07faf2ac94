/*
 * Builds the SQL for a grouped summary over stock receipt records, plus an id query for drilling
 * into details. RDRecord holds the voucher headers and RDRecord_b holds the detail rows.
 * InitReportSqlContext adds several things to the framework's context: unit and unit-price joins,
 * computed sub-unit quantity fields and the data-permission column map. GetReportSql reads that
 * context through the inherited sqlContext. It wraps the framework's select, join, where, group
 * and order fragments with fixed filters on date, voucher type, source voucher type, marketing
 * organisation, permissions and expiry. ExecuteAssociate builds its own context and returns only a
 * select of detail ids.
 */
using System.Collections.Generic;
using System.Text;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Sum;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.BAP.Base.Report;
using Ufida.T.EAP.Query.Interface;
using Ufida.T.SCM.Base;
using Ufida.T.BAP.Base;

namespace Ufida.T.ST.Report.Service
{
    public class OtherReceiveSumRpt : SumReportTemplateBase, IReportAssociate
    {
        private string idUnit;//基本单位或主计量单位
        private string DefaultUnit = "idUnitByStock";
        /// <summary>
        /// Set by the field initializer when the object is constructed, so BusinessContext.Current
        /// must already carry account info at that point.
        /// </summary>
        private int QuantityPrecision = BusinessContext.Current.AccountInfo.QuantityPrecision;

        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            // Order matters here. The hard-coded conditions after WhereSql each begin with 'and',
            // so WhereSql has to open the WHERE clause, and group by and order by must come last.
            StringBuilder sqlstr = new StringBuilder("select ");
            sqlstr.Append(sqlResult.SelectSql);
            string strType = "";
            sqlstr.Append(sqlResult.JoinSql);
            //增加对单据参照的支持
            sqlstr.Append(STSqlHelper.AddLeftJoinForRDRecordAuth(sqlResult.JoinSql));

            //只统计系统启用日期之后的单据
            strType += " and RDRecord.VoucherDate>='" + ReportDateHelper.GetSysBeginDate() + "'";

            sqlstr.Append(sqlResult.WhereSql);
            sqlstr.Append(" " + strType);

            //增加营销组织权限过滤
            sqlstr.Append(STSqlHelper.GetChildMarketingOrganSql("RDRecord.IdmarketingOrgan", "", ((ReportSqlContext)sqlContext).SearchPlanInfo));
         
            sqlstr.Append(sqlResult.DataAuthSql);
            //报表权限集成
            sqlstr.Append(STAuthHelper.GetOtherReceiveSummaryAuth());
            sqlstr.Append(" and RDRecord.VoucherDate>='" + ReportDateHelper.GetSysBeginDate() + "' ");
            sqlstr.Append(" and IDVoucherType='71778230-49C1-4C8A-8AFB-1C462CDFB3ED' ");//其他入库单
            // The is-null test keeps detail rows that have no source voucher. A bare <> comparison
            // would drop them, because it yields unknown for null.
            sqlstr.Append(" and ( RDRecord_b.idSourceVoucherType is null or RDRecord_b.idSourceVoucherType<>'9CDE6B76-266C-47F3-AAF6-347D3B23F10B') ");

            string strTempWhere = SCMHelper.GetExpiryWhereSql((ReportSqlContext)sqlContext);
            sqlstr.Append(strTempWhere);

            sqlstr.Append(" group by " + sqlResult.GroupBySql);
            sqlstr.Append(" " + sqlResult.OrderBySql);

                     
            return sqlstr.ToString();
        }
        protected override SumReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {
            base.InitReportSqlContext(c);
            sqlContext = (SumReportSqlContext)sqlContext;

            #region 操作主单位、基本单位、辅助单位、换算率、汇率、大小单位
            // The returned column name is formatted into both join conditions; with the default
            // value the first condition reads inventory.idUnitByStock=ReportSubunitName.id.
            idUnit = SCMHelper.GetSubUnit((ReportSqlContext)sqlContext, DefaultUnit);
            string strOn = string.Format("inventory.{0}=ReportSubunitName.id", idUnit);
            ((ReportSqlContext)sqlContext).FieldsAndLeftTablesMappingInfo
                .Add("ReportSubunitName",
                     ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", "Left join",
                                                          "Inventory", strOn, "False"));

            // A unit-price row joins only when both its unit and its inventory id match the
            // current inventory row.
            strOn = string.Format(
                "ReportSubunitPrice.idunit=inventory.{0} and inventory.id=ReportSubunitPrice.Idinventory",
                idUnit);
            ((ReportSqlContext)sqlContext).FieldsAndLeftTablesMappingInfo
                .Add("ReportSubunitPrice",
                     ReportSqlBuilder.GetLeftTableMapping(" AA_InventoryUnitPrice",
                                                          "left join", "Inventory", strOn, "False"));
            ((ReportSqlContext)sqlContext).SpecialFields.Add("SubUnit", "ReportSubunitName.name");
            ((ReportSqlContext)sqlContext).SpecialFields
                .Add("SubQuantity", SCMHelper.GetReportSubQuantity(QuantityPrecision,
                                                                   "BaseUnit", "RDRecord_b.idbaseunit",
                                                                   "RDRecord_b.basequantity",
                                                                   "RDRecord_b.subquantity"));
            #endregion

            ((ReportSqlContext)sqlContext).DataAuthFieldMapping = GetDataAuthFieldMapping();

            return sqlContext;
        }

        /// <summary>
        /// 数据权限
        /// DTO 与 1.Sql/DB 或者RefTypes 的字段的映射
        /// </summary>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            // Built fresh on each call; the values are column expressions that rely on the
            // RDRecord and RDRecord_b aliases being present in the report query.
            Dictionary<string, string> dataAuthFieldMapping = new Dictionary<string, string>();

            dataAuthFieldMapping["DepartmentDTO"] = "RDRecord.iddepartment";
            dataAuthFieldMapping["PersonDTO"] = "RDRecord.idclerk";
            dataAuthFieldMapping["WarehouseDTO"] = "RDRecord_b.idwarehouse";
            dataAuthFieldMapping["InventoryDTO"] = "RDRecord_b.idinventory";
            dataAuthFieldMapping["ProjectDTO"] = "RDRecord_b.idproject";

            return dataAuthFieldMapping;
        }

        #region IReportAssociate 成员
        public ReportAssociateResult ExecuteAssociate(ReportQueryContext c)
        {
            // A separate context built straight from the query context, so the unit joins and
            // special fields added in InitReportSqlContext are not part of this query.
            ReportSqlContext sqlContext = new ReportSqlContextBuilder<ReportSqlContext>(c).GenerateReportSqlContext();

            sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetOtherReveiceSumLeftJoin();

            string whereSql = Ufida.T.BAP.BusinessApplication.Report.Util.ReportSqlBuilder.GetWhereSql(sqlContext);

            whereSql += STSqlHelper.GetChildMarketingOrganSql("RDRecord.IdmarketingOrgan", "", sqlContext.SearchPlanInfo);
            // The where text follows the table name directly, so GetWhereSql's output has to bring
            // its own WHERE keyword.
            string strSql = " select id from ST_RDRecord_b " + whereSql;

            return new ReportAssociateResult() { DetailIDSql = strSql };
        }

        #endregion
    }
}
