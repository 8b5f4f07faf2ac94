/*
 * Builds the SQL for a grouped summary over stock receipt records of one voucher type, plus an id
 * query for drilling into details. RDRecord holds the headers and RDRecord_b holds the detail
 * rows. InitReportSqlContext adds unit and unit-price joins, computed fields for sub-unit received
 * and returned quantities, and the data-permission column map to the framework's context.
 * GetReportSql reads that context through the inherited sqlContext. It rewrites cost-accounting
 * conditions in the where fragment and appends fixed filters on date, voucher type, marketing
 * organisation, permissions and expiry. ExecuteAssociate builds its own context and returns only a
 * select of detail ids.
 */
using System;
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
    public class ProductReceiveSumRpt : SumReportTemplateBase, IReportAssociate
    {
        private string idUnit;//基本单位或主计量单位
        private string DefaultUnit = "idUnitByStock";
        /// <summary>
        /// Read once by the field initializer at construction, so a current business context with
        /// account info is required at that point.
        /// </summary>
        private int QuantityPrecision = BusinessContext.Current.AccountInfo.QuantityPrecision;

        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            // The conditions appended after WhereSql start with 'and', so WhereSql must already
            // open the WHERE clause; group by and order by close the statement.
            StringBuilder sqlstr = new StringBuilder("select ");
            sqlstr.Append(sqlResult.SelectSql);
            string strType = "";
            sqlstr.Append(sqlResult.JoinSql);
            //增加对单据参照的支持
            sqlstr.Append(STSqlHelper.AddLeftJoinForRDRecordAuth(sqlResult.JoinSql));

            //只统计系统启用日期之后的单据
            strType += " and RDRecord.VoucherDate>='" + ReportDateHelper.GetSysBeginDate() + "'";

            //将核算条件增加到sql中
            if (sqlResult.WhereSql.Contains("AccountState.Code='NoAccount'"))
            {
                // Search conditions on AccountState become a flag test on the detail row, e.g.
                // AccountState.Code='NoAccount' turns into RDRecord_b.isCostAccounted='0'. The
                // text must match exactly, spacing included, or it is left untouched.
                sqlResult.WhereSql = sqlResult.WhereSql.Replace("AccountState.Code='NoAccount'", "RDRecord_b.isCostAccounted='0'");
            }

            if (sqlResult.WhereSql.Contains("AccountState.Code='Account'"))
            {
                // The same rewrite for the accounted case gives RDRecord_b.isCostAccounted='1';
                // sqlResult itself is changed before it is appended.
                sqlResult.WhereSql = sqlResult.WhereSql.Replace("AccountState.Code='Account'", "RDRecord_b.isCostAccounted='1'");
            }

            sqlstr.Append(sqlResult.WhereSql);
            sqlstr.Append(" " + strType);

            //增加营销组织权限过滤
            sqlstr.Append(STSqlHelper.GetChildMarketingOrganSql("RDRecord.IdmarketingOrgan", "", ((ReportSqlContext)sqlContext).SearchPlanInfo));
            
            sqlstr.Append(sqlResult.DataAuthSql);
            //报表权限集成  
            sqlstr.Append(STAuthHelper.GetProductReceiveSummaryAuth());
            sqlstr.Append(" and RDRecord.VoucherDate>='" + ReportDateHelper.GetSysBeginDate() + "' ");
            sqlstr.Append(" and RDRecord.IDVoucherType='{5BC94E04-28DF-4B00-B809-198E3943BE16}' ");//产成品入库单
                        
            // Expiry conditions are taken from the search plan in sqlContext and must precede
            // group by.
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
            // The returned inventory column name goes into both join conditions; with the default
            // it reads inventory.idUnitByStock=ReportSubunitName.id.
            idUnit = SCMHelper.GetSubUnit((ReportSqlContext)sqlContext, DefaultUnit);
            string strOn = string.Format("inventory.{0}=ReportSubunitName.id", idUnit);
            ((ReportSqlContext)sqlContext).FieldsAndLeftTablesMappingInfo
                .Add("ReportSubunitName",
                     ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", "Left join",
                                                          "Inventory", strOn, "False"));

            // A unit-price row joins only when its unit and its inventory id both match the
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
                .Add("ReceiveSubQuantity", SCMHelper.GetReportSubQuantity(QuantityPrecision,
                                                                          "BaseUnit", "RDRecord_b.idbaseunit",
                                                                          "RDRecord_b.basequantity",
                                                                          "RDRecord_b.subQuantity"));
            ((ReportSqlContext)sqlContext).SpecialFields.Add("SourceVoucherCode", "ISNULL(RDRecord_b.SourceVoucherCode,'')");
            ((ReportSqlContext)sqlContext).SpecialFields.Add("CumReturnQuantity", "case Baseunit.Changetype1 when '2B546B32-645F-4194-9D60-095680384982' then (case rdrecord_b.idUnit when rdrecord_b.idBaseUnit then RDRecord_b.CumReturnQuantity else RDRecord_b.CumReturnQuantity2 end) " +
                                                "when '176EAF90-D977-41A5-98AB-4FCADB4612D7' then (case rdrecord_b.idUnit when rdrecord_b.idBaseUnit then RDRecord_b.CumReturnQuantity else RDRecord_b.CumReturnQuantity2 end) " +
                                                "else RDRecord_b.CumReturnQuantity " +
                                                " end");
            ((ReportSqlContext)sqlContext).SpecialFields.Add("CumReturnQuantity2", SCMHelper.GetReportSubQuantity(QuantityPrecision,
                                                                                "BaseUnit", "RDRecord_b.idbaseunit",
                                                                                "RDRecord_b", "RDRecord_b.CumReturnQuantity",
                                                                                "RDRecord_b.CumReturnQuantity2"));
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
            // Built fresh on each call; the values rely on the RDRecord and RDRecord_b aliases
            // being present in the report query.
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
            // A separate context built from the query context, so the joins and special fields set
            // up in InitReportSqlContext do not apply here.
            ReportSqlContext sqlContext = new ReportSqlContextBuilder<ReportSqlContext>(c).GenerateReportSqlContext();

            sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetProductReveiceSumLeftJoin();

            string whereSql = Ufida.T.BAP.BusinessApplication.Report.Util.ReportSqlBuilder.GetWhereSql(sqlContext);
            whereSql += STSqlHelper.GetChildMarketingOrganSql("RDRecord.IdmarketingOrgan", "", sqlContext.SearchPlanInfo);
            // The where text follows the table name directly, so it has to bring its own WHERE
            // keyword.
            string strSql = " select id from ST_RDRecord_b " + whereSql;

            return new ReportAssociateResult() { DetailIDSql = strSql };
        }

        #endregion
    }
}
