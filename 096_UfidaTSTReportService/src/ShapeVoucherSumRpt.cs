/*
 * Builds a summary report over ShapeVoucher and ShapeVoucher_b rows, and also acts as the
 * associate source that other reports call to drill into those detail rows. InitReportSqlContext
 * runs the base setup, picks the reporting unit column, adds joins to that unit's name and price,
 * defines the SubUnit and SubQuantity fields and sets the data-permission mapping. In reverse
 * mode, GetReportSql inner-joins a distinct subquery so the summary covers the paired rows of
 * matched vouchers. ExecuteAssociate builds its own context from the query and returns the
 * detail-id select, the IsReverse flag and the plan and link where fragments.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.BAP.BusinessApplication.Report.Sum;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.BAP.Base.Report;
using Ufida.T.SCM.Base;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.DataStructure;

namespace Ufida.T.ST.Report.Service
{
    /// <summary>
    /// Implementing IReportAssociate lets a linked detail report ask this class for the rows to
    /// show.
    /// </summary>
    public class ShapeVoucherSumRpt : SumReportTemplateBase,IReportAssociate
    {
        //默认单位列名称
        string DefaultUnit = "idUnitByStock";

        //数量小数位数
        int QuantityPrecision = BusinessContext.Current.AccountInfo.QuantityPrecision;

        //前台查询条件选中的单位类型（计量单位或者报告单位）
        string idUnit;
        
        /// <summary>
        /// 获取报表Sql语句
        /// </summary>
        /// <param name="sqlResult"></param>
        /// <returns></returns>
        protected override string GetReportSql(BAP.BusinessApplication.Report.ReportSqlResult sqlResult)
        {
            StringBuilder sb = new StringBuilder("select ");
            sb.Append(sqlResult.SelectSql);
            string strInList = "";
            bool isReverse = false;
            // Stays false unless IsReverse is present with a BeginValue of exactly "1".
            if (sqlContext.SearchPlanInfo.SearchPlanItems["IsReverse"] != null)
            {
                isReverse = sqlContext.SearchPlanInfo.SearchPlanItems["IsReverse"].BeginValue == "1" ? true : false;
            }

            sb.Append(sqlResult.JoinSql);
            //加入LeftJoin的授权过滤
            sb.Append(STSqlHelper.AddLeftJoinForShapeVoucherAuth(sqlResult.JoinSql));
            // The subquery applies the same date and voucher-type filters as the normal path, plus
            // the detail permission filter. It yields distinct pairs of the two voucher-id columns
            // with their transformType.
            if (isReverse)
            {
                StringBuilder sbReverse = new StringBuilder("select ");
                sbReverse.Append("  distinct ShapeVoucher_b.idShapeVoucherDTO ShapeVoucherDTO ,ShapeVoucher_b.idShapeVoucher ShapeVoucher ,transformType");
                //LeftJoin是从主表开始的，需要连接两张表后面的条件中只有ShapeVoucher中的字段
                sbReverse.Append(" " + sqlResult.JoinSql);
                // ShapeVoucher is joined only when the generated joins do not already reference
                // ShapeVoucher.id. It matches either id column, so conditions on ShapeVoucher
                // resolve inside the subquery.
                if (!sqlResult.JoinSql.Contains("ShapeVoucher.id"))
                {
                    sbReverse.Append("  inner join ST_ShapeVoucher as ShapeVoucher on ShapeVoucher.id=ShapeVoucher_b.idShapeVoucherDTO or ShapeVoucher.id=ShapeVoucher_b.idShapeVoucher ");
                }

                sbReverse.Append(sqlResult.WhereSql);
                sbReverse.Append(strInList);
                sbReverse.Append(STAuthHelper.GetShapeVoucherDetailAuth());
                sbReverse.Append(" and ShapeVoucher.VoucherDate>='" + ReportDateHelper.GetSysBeginDate() + "' ");
                sbReverse.Append(" and ShapeVoucher.IDVoucherType='{6D6FB7AD-D9B3-4AFA-81F5-527EF430927E}' ");
                // In SQL, AND binds tighter than OR, so this condition reads as
                // (ReverseTable.ShapeVoucherDTO = idShapeVoucher) OR (ReverseTable.ShapeVoucher =
                // idShapeVoucherDTO AND the transformType differs).
                sb.Append(" Inner Join (" + sbReverse.ToString() + ") ReverseTable on ( ReverseTable. ShapeVoucherDTO =( ShapeVoucher_b.idShapeVoucher) or ReverseTable. ShapeVoucher=( ShapeVoucher_b.idShapeVoucherDTO) and ReverseTable.transformType<>ShapeVoucher_b.transformType)");

            }
            else
            {

                // The date and voucher-type conditions start with "and", so WhereSql must already
                // open the WHERE clause.
                sb.Append(sqlResult.WhereSql);
                sb.Append(strInList);
                sb.Append(" and ShapeVoucher.VoucherDate>='" + ReportDateHelper.GetSysBeginDate() + "' ");
                sb.Append(" and ShapeVoucher.IDVoucherType='{6D6FB7AD-D9B3-4AFA-81F5-527EF430927E}' ");

            }
            //专管店与下游销售的单据的过滤
            sb.Append(STSqlHelper.GetChildMarketingOrganSql("ShapeVoucher.IdmarketingOrgan", "", sqlContext.SearchPlanInfo));

            // The data-auth SQL comes first, then the shape-voucher permission filter, both ahead
            // of GROUP BY.
            sb.Append(sqlResult.DataAuthSql);

            //针对形态转换的授权过滤
            sb.Append(STAuthHelper.GetShapeVoucherDetailAuth());
            
            string strExpiryWhereSql = SCMHelper.GetExpiryWhereSql(sqlContext);
            sb.Append(strExpiryWhereSql);
            // GROUP BY is added unconditionally, so the template must have produced grouping
            // columns.
            sb.Append(" group by " + sqlResult.GroupBySql);

            sb.Append(" " + sqlResult.OrderBySql);
            return sb.ToString();

        }

        /// <summary>
        /// 初始化报表SqlContext
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        protected override SumReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {
            base.InitReportSqlContext(c);

            SumReportSqlContext sqlContext = this.sqlContext as SumReportSqlContext;
            // idUnit is an Inventory column name resolved from the context, with DefaultUnit
            // passed in. For example, "idUnitByStock" yields the join
            // "inventory.idUnitByStock=ReportSubunitName.id".
            idUnit = SCMHelper.GetSubUnit(sqlContext, DefaultUnit);
            string strJoin = string.Format(@"inventory.{0}=ReportSubunitName.id", idUnit);//计量单位
            this.sqlContext.FieldsAndLeftTablesMappingInfo.Add("ReportSubunitName", ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", "Left join", "Inventory", strJoin, "False"));
            strJoin = string.Format(@"ReportSubunitPrice.idunit=inventory.{0} and inventory.id=ReportSubunitPrice.Idinventory", idUnit);
            this.sqlContext.FieldsAndLeftTablesMappingInfo.Add("ReportSubunitPrice", ReportSqlBuilder.GetLeftTableMapping("AA_InventoryUnitPrice", "left join", "Inventory", strJoin, "False"));

            sqlContext.SpecialFields.Add("SubUnit", "ReportSubunitName.name");
                // SubQuantity is an expression built from the account's quantity precision, the
                // BaseUnit alias and the detail row's base unit, base quantity and sub-quantity
                // columns.
                sqlContext.SpecialFields.Add("SubQuantity", SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "ShapeVoucher_b.idbaseunit", "ShapeVoucher_b.baseQuantity", "ShapeVoucher_b.subQuantity"));

            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
            return sqlContext;
        }
        /// <summary>
        /// Department and clerk map to header columns, while warehouse, inventory and project map
        /// to detail columns.
        /// </summary>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();

            dic["DepartmentDTO"] = "ShapeVoucher.iddepartment";
            dic["PersonDTO"] = "ShapeVoucher.idclerk";
            dic["WarehouseDTO"] = "ShapeVoucher_b.idwarehouse";
            dic["InventoryDTO"] = "ShapeVoucher_b.idinventory";
            dic["ProjectDTO"] = "ShapeVoucher_b.idproject";
            
            return dic;
        }
        /// <summary>
        /// 取本期联查数据的联查参数
        /// </summary>
        /// <param name="queryContext"></param>
        /// <returns></returns>
        public ReportAssociateResult ExecuteAssociate(ReportQueryContext queryContext)
        {
            //将itemset转化为ReportSqlContext            
            ReportSqlContext sqlContext = new ReportSqlContextBuilder<ReportSqlContext>(queryContext)
                .GenerateReportSqlContext();
            // The join mapping comes from the static ST_ReportJoinDictionary, not from
            // InitReportSqlContext, so this method does not depend on the instance's fields.
            sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetShapeVoucherSumLeftJoin();

            string strWhere = ReportSqlBuilder.GetWhereSql(sqlContext);
            strWhere += STSqlHelper.GetChildMarketingOrganSql("ShapeVoucher.IdmarketingOrgan", "", sqlContext.SearchPlanInfo);

            // The caller embeds this select of ST_ShapeVoucher_b ids inside an IN clause.
            string strResult = @" select id from ST_ShapeVoucher_b " + strWhere;

            ReportAssociateResult result = new ReportAssociateResult();
            result.DetailIDSql = strResult;

            SerializableDictionary<string, string> sqlWhereDictionary = new SerializableDictionary<string, string>();
            // When IsReverse is absent, it is reported as "0", so callers always find the key.
            if (sqlContext.SearchPlanInfo.SearchPlanItems["IsReverse"] != null)
            {
                sqlWhereDictionary.Add("IsReverse", sqlContext.SearchPlanInfo.SearchPlanItems["IsReverse"].BeginValue.ToString());
            }
            else
            {
                sqlWhereDictionary.Add("IsReverse", "0");
            }
            // Both fragments are always supplied, but a caller only uses them when IsReverse is
            // "1".
            sqlWhereDictionary.Add("SqlWhereByPlanInfo", ReportSqlBuilder.GetWhereSqlFromSelfBySearchService(sqlContext));
            sqlWhereDictionary.Add("SqlWhereByLinkInfo", ReportSqlBuilder.GetWhereSqlFromLink(sqlContext));
            result.DetailIDSqlOfDict = sqlWhereDictionary;
            return result;
        }
    }
}
