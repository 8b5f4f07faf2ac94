/*
 * Produces the summary query over AssemDetachVoucher lines and the id query used to open their
 * detail rows. InitReportSqlContext fills the shared sqlContext with unit joins, computed fields
 * and the permission column mapping. GetReportSql later reads that context and wraps the
 * framework's select, join, where, group and order fragments with voucher-type, start-date, organ,
 * expiry and permission conditions. When the plan's IsReverse item is "1", the query keeps only
 * lines whose voucher also holds a filtered line of another Type. ExecuteAssociate builds its own
 * context for the drill-down and passes the reverse flag and where clauses along.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.Report.Sum;
using Ufida.T.BAP.BusinessApplication.Report.Detail;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.DataStructure;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.SCM.Base;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication.Report;

namespace Ufida.T.ST.Report.Service
{
    public class AssemDetachSumRpt : SumReportTemplateBase, IReportAssociate
    {
        /// <summary>
        /// Inventory column name chosen by SCMHelper.GetSubUnit in InitReportSqlContext and spliced
        /// into both unit join conditions.
        /// </summary>
        private string idUnit;

        /// <summary>
        /// Fallback passed to GetSubUnit; if it comes back, condition1 reads
        /// "inventory.idUnitByStock=ReportSubunitName.id".
        /// </summary>
        private string DefaultUnit = "idUnitByStock";

        /// <summary>
        /// Read once, when the report object is created, from the current business context; it sets
        /// the rounding of the SubQuantity expression.
        /// </summary>
        private int QuantityPrecision = BusinessContext.Current.AccountInfo.QuantityPrecision;
        #region IReportBustinesLogicService 成员
        /// <summary>
        /// Fragments go in SQL clause order: select list, joins, where conditions, then group by
        /// and order by. Every extra condition must be appended before the group by, or the
        /// statement breaks.
        /// </summary>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            StringBuilder sqlBuilder = new StringBuilder("select ");
            sqlBuilder.Append(sqlResult.SelectSql);

            string strWhereAndOrderby = "";
            bool IsReverse;

            // A missing IsReverse item means false, and only a BeginValue of exactly "1" turns it
            // on; "0" or any other text leaves it off.
            if (sqlContext.SearchPlanInfo.SearchPlanItems["IsReverse"] != null)
            {
                IsReverse = sqlContext.SearchPlanInfo.SearchPlanItems["IsReverse"].BeginValue == "1" ? true : false;
            }
            else
            {
                IsReverse = false;
            }
            sqlBuilder.Append(sqlResult.JoinSql);
            // Extra permission left joins are derived from the existing join text and must come
            // before any where text.
            sqlBuilder.Append(STSqlHelper.AddLeftJoinForAssemDetachAuth(sqlResult.JoinSql));
            //当而且仅当红蓝冲销的时候查询出被红蓝冲销过的记录，此处需要额外的构造sql
            if (IsReverse)
            {
                // The subquery selects the distinct voucher id and line Type pairs among lines
                // that pass the plan, permission, start-date and voucher-type filters.
                StringBuilder sqlBuilderReverse = new StringBuilder("select ");


                sqlBuilderReverse.Append("  distinct AssemDetachVoucher_b.idAssemDetachVoucherDTO idAssemDetachVoucherDTO,AssemDetachVoucher_b.Type Type");
                sqlBuilderReverse.Append(" " + sqlResult.JoinSql);
                sqlBuilderReverse.Append(STSqlHelper.AddLeftJoinForAssemDetachAuth(sqlResult.JoinSql));
                sqlBuilderReverse.Append(sqlResult.WhereSql);
                sqlBuilderReverse.Append(" " + strWhereAndOrderby);
                sqlBuilderReverse.Append(sqlResult.DataAuthSql);
                sqlBuilderReverse.Append(STAuthHelper.GetMaterialDispatchSummaryAuth());
                sqlBuilderReverse.Append(" and AssemDetachVoucher.VoucherDate>='" + ReportDateHelper.GetSysBeginDate() + "' ");
                sqlBuilderReverse.Append(" and AssemDetachVoucher.IDVoucherType='30B3E62A-9EB0-4D81-87A6-49EA5F1F5891' ");

                // An outer line is kept only if its voucher has a filtered line with a different
                // Type. Example: if a voucher's filtered lines are all Type A, its Type A lines
                // find no partner row and drop out.
                sqlBuilder.Append(" Inner Join (" + sqlBuilderReverse.ToString() + ") ReverseTable on ( ReverseTable.idAssemDetachVoucherDTO = AssemDetachVoucher_b.idAssemDetachVoucherDTO and ReverseTable.Type<> AssemDetachVoucher_b.Type )");
                // The plan filters already run inside the subquery, so the outer query gets a bare
                // where clause that the later conditions can attach to.
                sqlBuilder.Append(" where 1=1 ");
                sqlBuilder.Append(sqlResult.DataAuthSql);
            }
            else
            {
                // In the normal path, plan filters, permissions, start date and voucher type apply
                // directly to the lines.
                sqlBuilder.Append(sqlResult.WhereSql);
                sqlBuilder.Append(" " + strWhereAndOrderby);
                sqlBuilder.Append(sqlResult.DataAuthSql);
                sqlBuilder.Append(" and AssemDetachVoucher.VoucherDate>='" + ReportDateHelper.GetSysBeginDate() + "' ");
                sqlBuilder.Append(" and AssemDetachVoucher.IDVoucherType='{30B3E62A-9EB0-4D81-87A6-49EA5F1F5891}' ");


            }

            // Both branches reach this point, so the organ, expiry, grouping and ordering apply to
            // reversed and normal queries alike.
            sqlBuilder.Append(STSqlHelper.GetChildMarketingOrganSql("AssemDetachVoucher.IdmarketingOrgan", "", sqlContext.SearchPlanInfo));

            string strExpiry = SCMHelper.GetExpiryWhereSql(sqlContext);
            sqlBuilder.Append(strExpiry);
            sqlBuilder.Append(" group by " + sqlResult.GroupBySql);
            sqlBuilder.Append(" " + sqlResult.OrderBySql);

            return sqlBuilder.ToString();
        }
        #endregion
        /// <summary>
        /// The base call comes first so that sqlContext exists. The method then adds the sub-unit
        /// name and price joins keyed by idUnit, the SubUnit and SubQuantity fields, and the
        /// permission column mapping.
        /// </summary>
        protected override SumReportSqlContext InitReportSqlContext(ReportQueryContext para)
        {
            base.InitReportSqlContext(para);
            sqlContext = sqlContext;
            idUnit = SCMHelper.GetSubUnit(sqlContext, DefaultUnit);

            //增加基本单位、辅单位


            string condition1 = string.Format("inventory.{0}=ReportSubunitName.id", idUnit);

            sqlContext.FieldsAndLeftTablesMappingInfo.Add("ReportSubunitName", ReportSqlBuilder.GetLeftTableMapping("AA_Unit ",
                                                                                            "Left join",
                                                                                            "Inventory",
                                                                                            condition1, "False"));

            // The price row must match both the inventory and the unit column chosen for it.
            string ReportSubunitPriceCondition = string.Format("ReportSubunitPrice.idunit=inventory.{0} and inventory.id=ReportSubunitPrice.Idinventory", idUnit, "inventory");

            sqlContext.FieldsAndLeftTablesMappingInfo.Add("ReportSubunitPrice", ReportSqlBuilder.GetLeftTableMapping("AA_InventoryUnitPrice",
                                                             "left join", "Inventory", ReportSubunitPriceCondition, "False"));

            //后面关联主个辅助单位别名都是这个  20100409
            sqlContext.SpecialFields.Add("SubUnit", "ReportSubunitName.name");
            // SubQuantity is derived from the line's base unit, base quantity and sub quantity at
            // the account's QuantityPrecision.
            sqlContext.SpecialFields.Add("SubQuantity", SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "AssemDetachVoucher_b.idbaseunit", "AssemDetachVoucher_b.baseQuantity", "AssemDetachVoucher_b.subQuantity"));

            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
            return sqlContext;
        }

        /// <summary>
        /// 获取列表的字段 映射
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            // Each call builds a new dictionary, so a caller can change it without affecting
            // others. The five keys name permission object types, and each value is the voucher
            // column checked for that type.
            Dictionary<string, string> dicAuthFieldMapping = new Dictionary<string, string>();
            dicAuthFieldMapping["DepartmentDTO"] = "AssemDetachVoucher.iddepartment";
            dicAuthFieldMapping["PersonDTO"] = "AssemDetachVoucher.idclerk";
            dicAuthFieldMapping["WarehouseDTO"] = "AssemDetachVoucher_b.idwarehouse";
            dicAuthFieldMapping["InventoryDTO"] = "AssemDetachVoucher_b.idinventory";
            dicAuthFieldMapping["ProjectDTO"] = "AssemDetachVoucher_b.idproject";
            return dicAuthFieldMapping;
        }

        public ReportAssociateResult ExecuteAssociate(ReportQueryContext para)
        {
            // Builds a fresh context from the query instead of using sqlContext, so the drill-down
            // ids reflect only the plan filters plus the organ condition.
            ReportSqlContext context = new ReportSqlContextBuilder<ReportSqlContext>(para).GenerateReportSqlContext();
            context.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetAssemDetachSumLeftJoin();
            string whereSqlForDetail = ReportSqlBuilder.GetWhereSql(context);
            whereSqlForDetail += STSqlHelper.GetChildMarketingOrganSql("AssemDetachVoucher.IdmarketingOrgan", "", context.SearchPlanInfo);
            string selectSqlForDetail = " select id from ST_AssemDetachVoucher_b " + whereSqlForDetail;

            ReportAssociateResult result = new ReportAssociateResult();
            result.DetailIDSql = selectSqlForDetail;
            SerializableDictionary<string, string> dict = new SerializableDictionary<string, string>();
            // IsReverse is always put into the dictionary, with "0" when the plan lacks it, so the
            // detail side always receives a value.
            if (context.SearchPlanInfo.SearchPlanItems["IsReverse"] != null)
            {
                dict.Add("IsReverse", context.SearchPlanInfo.SearchPlanItems["IsReverse"].BeginValue.ToString());
            }
            else
            {
                dict.Add("IsReverse", "0");
            }
            // Two separate where clauses, one from the plan search and one from the link info,
            // travel with the id query.
            dict.Add("SqlWhereByPlanInfo", ReportSqlBuilder.GetWhereSqlFromSelfBySearchService(context));
            dict.Add("SqlWhereByLinkInfo", ReportSqlBuilder.GetWhereSqlFromLink(context));
            result.DetailIDSqlOfDict = dict;
            return result;
        }

    }
}
