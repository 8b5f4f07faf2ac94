/*
 * Builds a summary report over TransVoucher and TransVoucher_b rows, and exposes an associate
 * entry that returns a select of the matching TransVoucher_b ids. InitReportSqlContext must run
 * before GetReportSql. It runs the base setup and resolves the reporting unit column into idUnit.
 * It then registers the unit-name and unit-price joins, defines the SubUnit, SubQuantity and
 * BoxNumber fields and sets the data-permission mapping. GetReportSql appends the joins and a
 * permission join derived from them. It then adds the where, marketing-organ, data-auth,
 * summary-auth, start-date, voucher-type and expiry conditions before grouping and ordering.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.BAP.BusinessApplication.Report.Sum;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.BAP.Base.Report;
using Ufida.T.SCM.Base;
using Ufida.T.BAP.Base;

namespace Ufida.T.ST.Report.Service
{
    public class TransVoucherSumRpt : SumReportTemplateBase, IReportAssociate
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
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            StringBuilder sb = new StringBuilder("select ");
            sb.Append(sqlResult.SelectSql);
            string strInList = "";
            sb.Append(sqlResult.JoinSql);
            // The permission join fragment is computed from the join SQL that was just appended.
            sb.Append(STSqlHelper.AddLeftJoinForTransVoucherAuth(sqlResult.JoinSql.ToString()));
            sb.Append(sqlResult.WhereSql);
            sb.Append(" " + strInList);
            sb.Append(STSqlHelper.GetChildMarketingOrganSql("TransVoucher.IdmarketingOrgan", "", sqlContext.SearchPlanInfo));
            sb.Append(sqlResult.DataAuthSql);
            sb.Append(STAuthHelper.GetTransVoucherSummaryAuth());
            // Vouchers dated before the system begin date are excluded.
            sb.Append(" and TransVoucher.VoucherDate>='" + ReportDateHelper.GetSysBeginDate() + "' ");
            sb.Append(" and TransVoucher.IDVoucherType='{9CDE6B76-266C-47F3-AAF6-347D3B23F10B}' ");
            string strExpiryWhereSql = SCMHelper.GetExpiryWhereSql(sqlContext);
            sb.Append(strExpiryWhereSql);
            // GROUP BY is appended unconditionally, so the template must supply grouping columns.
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
            // With the unit column "idUnitByStock", the join below becomes
            // "inventory.idUnitByStock=ReportSubunitName.id".
            idUnit = SCMHelper.GetSubUnit(sqlContext, DefaultUnit);
            string strJoin = string.Format(@"inventory.{0}=ReportSubunitName.id", idUnit);//计量单位
            this.sqlContext.FieldsAndLeftTablesMappingInfo.Add("ReportSubunitName", ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", "Left join", "Inventory", strJoin, "False"));
            strJoin = string.Format(@"ReportSubunitPrice.idunit=inventory.{0} and inventory.id=ReportSubunitPrice.Idinventory", idUnit);
            this.sqlContext.FieldsAndLeftTablesMappingInfo.Add("ReportSubunitPrice", ReportSqlBuilder.GetLeftTableMapping("AA_InventoryUnitPrice", "left join", "Inventory", strJoin, "False"));

            sqlContext.SpecialFields.Add("SubUnit", "ReportSubunitName.name");
                // SubQuantity is built from the account's quantity precision and the detail row's
                // base unit, base quantity and sub-quantity columns.
                sqlContext.SpecialFields.Add("SubQuantity", SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "TransVoucher_b.idbaseunit", "TransVoucher_b.baseQuantity", "TransVoucher_b.subquantity"));

            // A null box number is shown and grouped as an empty string.
            sqlContext.SpecialFields.Add("BoxNumber", "isnull(TransVoucher_b.BoxNumber,'')");

            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
            return sqlContext;
        }
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();

            dic["DepartmentDTO"] = "TransVoucher.iddepartment";
            dic["PersonDTO"] = "TransVoucher.idclerk";
            // The warehouse entry names both the outgoing and the incoming warehouse columns,
            // separated by "||", instead of a single column.
            dic["WarehouseDTO"] = "TransVoucher.idOutWarehouse||TransVoucher.idInWarehouse";
            dic["InventoryDTO"] = "TransVoucher_b.idinventory";
            dic["ProjectDTO"] = "TransVoucher_b.idproject";
            
            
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
            // The joins come from the static dictionary, so the where clause can reference
            // TransVoucher columns without InitReportSqlContext having run.
            sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetTransVoucherSumLeftJoin();

            string strWhere = ReportSqlBuilder.GetWhereSql(sqlContext);
            strWhere += STSqlHelper.GetChildMarketingOrganSql("TransVoucher.IdmarketingOrgan", "", sqlContext.SearchPlanInfo);
            // The where clause and the marketing-organ filter are applied to ST_TransVoucher_b,
            // and the caller embeds the resulting id list in an IN clause.
            string strResult = @" select id from ST_TransVoucher_b " + strWhere;

            ReportAssociateResult result = new ReportAssociateResult();
            result.DetailIDSql = strResult;
            return result;
        }
    }
}
