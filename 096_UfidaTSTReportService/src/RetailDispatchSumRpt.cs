/*
 * Builds the SQL for a summary report over ST_RDRecord_b lines whose header has one fixed voucher
 * type, plus a drill-through query that returns the matching line ids. InitReportSqlContext first
 * lets the base class fill the shared sqlContext. It then resolves the unit column into idUnit and
 * registers left-join mappings, computed special fields and the data-permission mapping on that
 * context. GetReportSql later reads the same sqlContext's search plan and joins the framework's
 * select, join, where, group-by and order-by fragments, adding header, unit and inventory joins
 * only when the fragments lack them. ExecuteAssociate builds its own context from the query.
 */
namespace Ufida.T.ST.Report.Service {
    using System;
    using System.Text;
    using System.Collections.Generic;
    using Ufida.T.BAP.BusinessApplication.Report;
    using Ufida.T.BAP.BusinessApplication.Report.Sum;
    using Ufida.T.BAP.Base.Report;
    using Ufida.T.BAP.Base;
    using Ufida.T.SCM.Base;
    using Ufida.T.BAP.BusinessApplication.Report.Util;

    /// <summary>
    /// 零售发货单汇总表
    /// </summary>
    public class RetailDispatchSumRpt : SumReportTemplateBase, IReportAssociate {
        /// <summary>
        /// 默认计算别名
        /// </summary>
        private string DefaultUnit = "idUnitByStock"; //基本计量单位

        /// <summary>
        /// Unit column name on the inventory table, set in InitReportSqlContext and spliced into
        /// the join conditions of the ReportSubunitName and ReportSubunitPrice mappings.
        /// </summary>
        private string idUnit;

        /// <summary>
        /// 数量精度
        /// </summary>
        private int QuantityPrecision = BusinessContext.Current.AccountInfo.QuantityPrecision;

        /// <summary>
        /// 获取报表查询语句
        /// </summary>
        /// <param name="sqlResult"></param>
        /// <returns></returns>
        protected override string GetReportSql(ReportSqlResult sqlResult) {
            var sb = new StringBuilder("select ");
            sb.Append(sqlResult.SelectSql);
            // Collects filters that must follow WhereSql; each piece starts with "and", so it
            // extends an existing where clause. The source-type filter is added only when that
            // search item exists and its BeginValue is non-empty.
            var source = "";
            //当传入来源单据的时候用情况
            if (((ReportSqlContext)sqlContext).SearchPlanInfo.SearchPlanItems["RDRecord_b.IDSourceVoucherType"] != null && ((ReportSqlContext)sqlContext).SearchPlanInfo.SearchPlanItems["RDRecord_b.IDSourceVoucherType"].BeginValue.Length != 0) {
                // Lowercasing makes the id test case-insensitive, and Contains also matches the id
                // inside a longer value; on a match the filter widens to that id plus a second
                // fixed id.
                if(((ReportSqlContext)sqlContext).SearchPlanInfo.SearchPlanItems["RDRecord_b.IDSourceVoucherType"].BeginValue.ToLower().Contains("5794d3dd-7fe4-4b5c-af53-d21ddc13bf16")){
                    source += "And (RDRecord_b.IDSourceVoucherType in('201720E7-82F9-4C1F-AEA9-0892A121EACD','5794D3DD-7FE4-4B5C-AF53-D21DDC13BF16')) ";
                }else if(((ReportSqlContext)sqlContext).SearchPlanInfo.SearchPlanItems["RDRecord_b.IDSourceVoucherType"] != null) {
                    // Otherwise the whole BeginValue becomes one quoted in-list item with single
                    // quotes doubled, so abc gives in('abc') and o'k gives in('o''k').
                    source += "And (RDRecord_b.IDSourceVoucherType in('" + ((ReportSqlContext)sqlContext).SearchPlanInfo.SearchPlanItems["RDRecord_b.IDSourceVoucherType"].BeginValue.Replace("'", "''") + "')) ";
                }
            }



            // Joins must precede WhereSql; the filters appended later use the RDRecord alias,
            // which the next check makes sure is joined.
            sb.Append(sqlResult.JoinSql);
            //如果连接字符串里面没有包含表头表关联的时候进行强制关联一次
            if (!sqlResult.JoinSql.ToLower().Contains("on rdrecord_b.idrdrecorddto=rdrecord.id")) {
                // The test is an exact substring match on the lowercased join text, so only this
                // spelling, with no spaces around "=", counts as the header already being joined.
                sb.Append(" inner join ST_RDRecord as RDRecord on RDRecord_b.idRDRecordDTO=RDRecord.id "); //表头表
            }
            // The select test is case-sensitive on "Baseunit." while the join test is lowercased;
            // the base unit join is added only when the select uses the alias and no such join is
            // present.
            if (sqlResult.SelectSql.Contains("Baseunit.") && !sqlResult.JoinSql.ToLower().Contains("on rdrecord_b.idbaseunit=baseunit.id")) {
                sb.Append(" inner join AA_unit as BaseUnit on RDRecord_b.idBaseUnit=BaseUnit.id ");//基本计量单位关联
            }

            //新增辅计量单位关联
            if (sqlResult.SelectSql.Contains("SubUnit.")) {
                if (!sqlResult.JoinSql.ToLower().Contains("on rdrecord_b.idsubunit=subunit.id")) {
                    // This joins on idSubUnit, so SubUnit columns show the sub unit.
                    sb.Append(" left join AA_unit as SubUnit  on RDRecord_b.idSubUnit= SubUnit.id ");//辅计量单位关联
                }
                // The Inventory alias is needed by the price join below; this check on the raw
                // join text is case-sensitive.
                if (!sqlResult.JoinSql.Contains("AA_Inventory")) {
                    sb.Append(" inner join  AA_Inventory  as Inventory on RDRecord_b.idinventory=Inventory.id ");//存货档案关联
                }
                // Added whenever the select uses SubUnit, after the two joins above, because it
                // references both the SubUnit and Inventory aliases; the left join keeps lines
                // that have no unit price.
                sb.Append(" LEFT JOIN AA_InventoryUnitPrice SubUnitPrice on SubUnit.id=SubUnitPrice.idunit and Inventory.id=SubUnitPrice.idinventory ");
            }

            // The date lower bound is kept in source so it lands after WhereSql; the value from
            // GetSysBeginDate is embedded as a quoted literal.
            source = source + " and RDRecord.VoucherDate>='" + ReportDateHelper.GetSysBeginDate() + "'";//系统开业日期
            sb.Append(sqlResult.WhereSql);
            sb.Append(" " + source);
            // Adds the marketing-organ condition for RDRecord.IdmarketingOrgan, built from the
            // search plan.
            sb.Append(STSqlHelper.GetChildMarketingOrganSql("RDRecord.IdmarketingOrgan", "", ((ReportSqlContext)sqlContext).SearchPlanInfo));
            sb.Append(sqlResult.DataAuthSql);
            //增加权限过滤项，构造sql
            sb.Append(STAuthHelper.GetMaterialDispatchSummaryAuth());
            // Limits headers to one fixed voucher type whatever the search input is.
            sb.Append(" and RDRecord.IDVoucherType='CE55890B-19DE-45B7-969D-99CAEB47A050' ");
            sb.Append((" and RDRecord.VoucherDate>='" + ReportDateHelper.GetSysBeginDate() + "'"));

            //增加效期范围过滤条件
            var sqlcExpiryWhere = SCMHelper.GetExpiryWhereSql((ReportSqlContext)sqlContext);
            // Expiry-range condition built from the same search context.
            sb.Append(sqlcExpiryWhere);

            // Group by and order by come last, because every filter must sit in the where clause
            // before grouping.
            sb.Append(" group by " + sqlResult.GroupBySql);
            sb.Append(" " + sqlResult.OrderBySql);
            return sb.ToString();
        }

        /// <summary>
        /// 初始化查询条件
        /// </summary>
        /// <param name="c">查询条件</param>
        /// <returns></returns>
        protected override SumReportSqlContext InitReportSqlContext(ReportQueryContext c) {
            // Base initialization runs first because everything below adds to the sqlContext it
            // fills; its return value is ignored and sqlContext itself is returned.
            base.InitReportSqlContext(c);
            // GetSubUnit picks the inventory unit column with DefaultUnit passed in; when it
            // yields idUnitByStock, the join below reads
            // inventory.idUnitByStock=ReportSubunitName.id.
            string join;

            //默认计量单位
            idUnit = SCMHelper.GetSubUnit((ReportSqlContext)sqlContext, DefaultUnit);

            //关联过滤条件
            join = string.Format("inventory.{0}=ReportSubunitName.id", idUnit);
            ((ReportSqlContext)sqlContext).FieldsAndLeftTablesMappingInfo.Add("ReportSubunitName", ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", "Left join",
                "Inventory", join, "False"));

            // The price mapping uses the same unit column plus the inventory id, so the price row
            // matches the displayed unit. The SubUnit special field reads ReportSubunitName.name,
            // so the two alias names must stay equal. RetailPrice, taxPrice and Price are fixed to
            // null.
            join = string.Format("ReportSubunitPrice.idunit=inventory.{0} and inventory.id=ReportSubunitPrice.Idinventory", idUnit);
            ((ReportSqlContext)sqlContext).FieldsAndLeftTablesMappingInfo.Add("ReportSubunitPrice", ReportSqlBuilder.GetLeftTableMapping("AA_InventoryUnitPrice", "left join",
                "Inventory", join, "False"));

            ((ReportSqlContext)sqlContext).SpecialFields.Add("SubUnit", "ReportSubunitName.name");//辅计量单位
            ((ReportSqlContext)sqlContext).SpecialFields.Add("SubQuantity", SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "RDRecord_b.idbaseunit", "RDRecord_b.baseQuantity", "RDRecord_b.subQuantity"));//仓库辅计量单位
            ((ReportSqlContext)sqlContext).SpecialFields.Add("RetailPrice", "null");
            ((ReportSqlContext)sqlContext).SpecialFields.Add("taxPrice", "null");
            ((ReportSqlContext)sqlContext).SpecialFields.Add("Price", "null");
            
            ((ReportSqlContext)sqlContext).SpecialFields.Add("SourceVoucherCode", "ISNULL(RDRecord_b.SourceVoucherCode,'')");//来源单据号，没有显示为空

            ((ReportSqlContext)sqlContext).DataAuthFieldMapping = GetDataAuthFieldMapping();//权限过滤条件
            // The same context object that was filled in place is returned.
            return sqlContext;
        }

        /// <summary>
        /// 获取权限类名字和表中字段的映射
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> GetDataAuthFieldMapping() {
            // Maps permission class names to the column expression each one filters. A new
            // dictionary is built on every call; StoreDTO appears only in this report's mapping.
            var Fieldmapping = new Dictionary<string, string>();
            Fieldmapping["DepartmentDTO"] = "RDRecord.iddepartment";//部门
            Fieldmapping["PersonDTO"] = "RDRecord.idclerk";//业务员
            Fieldmapping["WarehouseDTO"] = "RDRecord_b.idwarehouse";//仓库
            Fieldmapping["PartnerDTO"] = "RDRecord.idpartner";//客户
            Fieldmapping["InventoryDTO"] = "RDRecord_b.idinventory";//存货
            Fieldmapping["ProjectDTO"] = "RDRecord_b.idproject";//项目
            Fieldmapping["StoreDTO"] = "Store.ID";
            return Fieldmapping;
        }

        /// <summary>
        /// 穿透实现
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public ReportAssociateResult ExecuteAssociate(ReportQueryContext c) {
            // Builds a fresh context from the query instead of using sqlContext, and takes its
            // left-join dictionary from the sale dispatch summary.
            var reportContext = new ReportSqlContextBuilder<ReportSqlContext>(c).GenerateReportSqlContext();
            reportContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetSaleDispatchSumLeftJoin();
            var whereSql = ReportSqlBuilder.GetWhereSql(reportContext);
            // Same source-type filter as GetReportSql, with quotes doubled, but without widening
            // to the second id.
            if (reportContext.SearchPlanItems["RDRecord_b.IDSourceVoucherType"] != null && reportContext.SearchPlanItems["RDRecord_b.IDSourceVoucherType"].BeginValue.ToString() != "") {
                whereSql = whereSql + " and (RDRecord_b.IDSourceVoucherType in('" + reportContext.SearchPlanItems["RDRecord_b.IDSourceVoucherType"].BeginValue.ToString().Replace("'", "''") + "'))";
            }
            whereSql += STSqlHelper.GetChildMarketingOrganSql("RDRecord.IdmarketingOrgan", "", reportContext.SearchPlanInfo);


            // The where text is appended directly after ST_RDRecord_b, and DetailIDSql carries the
            // resulting id query.
            var innerSql = " select id from ST_RDRecord_b " + whereSql;
            var associateResult = new ReportAssociateResult {
                DetailIDSql = innerSql
            };
            return associateResult;
        }
    }
}
