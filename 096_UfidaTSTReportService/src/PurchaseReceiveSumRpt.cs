/*
 * Produces a purchase receipt summary by writing its results into database tables rather than
 * handing SQL back. InitReportSqlContext adds unit and unit-price joins, sub-unit fields for
 * received, shrinkage and cumulative arrival quantities, and the data-permission column map to the
 * framework's context. GetReportSql completes the select list and joins and appends filters. It
 * then runs the grouped query into an intermediate table, fills origBasePrice there, and copies
 * the rows with a row number into the table named by DbTempTableName. It returns a constant query,
 * and CreateDataBaseTableByReportSql does nothing. ExecuteAssociate returns a select of detail ids
 * for drill-down.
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
using Ufida.T.EAP.Aop.Session;
using Ufida.T.EAP.Dal;

namespace Ufida.T.ST.Report.Service
{
    public class PurchaseReceiveSumRpt : SumReportTemplateBase, IReportAssociate
    {
        #region overrides

        private string idUnit;//基本单位或主计量单位
        private string DefaultUnit = "idUnitByStock";
        /// <summary>
        /// Read once by the field initializer at construction, so a current business context with
        /// account info must exist at that point.
        /// </summary>
        private int QuantityPrecision = BusinessContext.Current.AccountInfo.QuantityPrecision;


        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            StringBuilder sqlstr = new StringBuilder("select ");
            // 报表取不到采购入库单来源单据的时候，等于现供现销单的暂估分摊金额会为0
            if (!sqlResult.SelectSql.Contains("origBasePrice"))
            {
                sqlResult.SelectSql = sqlResult.SelectSql + " ,null as origBasePrice";
            }
            if (!sqlResult.SelectSql.Contains("sum( RDRecord_b.BaseQuantity ) as ReceiveQuantity"))
            {
                sqlResult.SelectSql = sqlResult.SelectSql + " ,sum( RDRecord_b.BaseQuantity ) as ReceiveQuantity ";
            }
            if (!sqlResult.SelectSql.Contains("origAmount"))
            {
                sqlResult.SelectSql = sqlResult.SelectSql + " ,sum( origAmount ) as origAmount";
            }
            sqlstr.Append(sqlResult.SelectSql);
            string strType = "";

            // The source voucher type filter comes from the search plan and is skipped when the
            // item is missing or its begin value is empty. A value containing the GUID tested
            // below (compared in lower case) widens to the two-type list. Any other value becomes
            // one quoted literal with single quotes doubled, e.g. a'b gives in('a''b').
            if (((ReportSqlContext)sqlContext).SearchPlanInfo.SearchPlanItems["RDRecord_b.IDSourceVoucherType"] != null && ((ReportSqlContext)sqlContext).SearchPlanInfo.SearchPlanItems["RDRecord_b.IDSourceVoucherType"].BeginValue != "")
            {
                if (((ReportSqlContext)sqlContext).SearchPlanInfo.SearchPlanItems["RDRecord_b.IDSourceVoucherType"].BeginValue.ToLower().Contains("5399d7a6-8b61-459a-ac53-5c208d1bc871"))
                {//采购入库单必须带出其红字单据
                    strType += "And (RDRecord_b.IDSourceVoucherType in('5399D7A6-8B61-459A-AC53-5C208D1BC871','8813103D-65D9-4B58-8888-DBD028D4005F')) ";
                }
                else if (((ReportSqlContext)sqlContext).SearchPlanInfo.SearchPlanItems["RDRecord_b.IDSourceVoucherType"] != null)
                {
                    strType += "And (RDRecord_b.IDSourceVoucherType in('" + ((ReportSqlContext)sqlContext).SearchPlanInfo.SearchPlanItems["RDRecord_b.IDSourceVoucherType"].BeginValue.Replace("'", "''") + "')) ";
                }
            }
            // Joins are added only when their text is absent. The tests look for exact lower-cased
            // strings without spaces around '=', such as on rdrecord_b.idrdrecorddto=rdrecord.id.
            sqlstr.Append(sqlResult.JoinSql);

            if (!sqlResult.JoinSql.ToLower().Contains("on rdrecord_b.idrdrecorddto=rdrecord.id"))
            {
                sqlstr.Append(" inner join ST_RDRecord as RDRecord on RDRecord_b.idRDRecordDTO=RDRecord.id ");
            }

            if (sqlResult.SelectSql.Contains("BaseUnit.") && !sqlResult.JoinSql.ToLower().Contains("on rdrecord_b.idbaseunit=baseunit.id"))
            {
                sqlstr.Append(" inner join AA_unit as BaseUnit on RDRecord_b.idBaseUnit=BaseUnit.id ");
            }

            // The unit-price join refers to a SubUnit alias that it does not add itself, so that
            // alias must come from JoinSql whenever the select list uses SubUnit columns. The
            // AA_Inventory test is case-sensitive.
            if (sqlResult.SelectSql.Contains("SubUnit."))
            {
                if (!sqlResult.JoinSql.Contains("AA_Inventory"))
                {
                    sqlstr.Append(" inner join  AA_Inventory  as Inventory on RDRecord_b.idinventory=Inventory.id ");
                }
               sqlstr.Append(" LEFT JOIN AA_InventoryUnitPrice SubUnitPrice on SubUnit.id=SubUnitPrice.idunit and Inventory.id=SubUnitPrice.idinventory ");
            }
            // strType goes right after the where fragment, so WhereSql must open the WHERE clause
            // for the 'and' conditions that follow.
            sqlstr.Append(sqlResult.WhereSql);
            sqlstr.Append(" " + strType);

            //增加营销组织权限过滤
            sqlstr.Append(STSqlHelper.GetChildMarketingOrganSql("RDRecord.IdmarketingOrgan", "", ((ReportSqlContext)sqlContext).SearchPlanInfo));
          
            sqlstr.Append(sqlResult.DataAuthSql);
            //报表权限集成  
            sqlstr.Append(STAuthHelper.GetPurchaseReceiveSummaryAuth());
            sqlstr.Append(" and IDVoucherType in('9A2C7C5A-A428-4669-AA40-0AA07758241B','0CD1BD25-C2E3-4015-8044-6891F33A75CD') ");

            string strTempWhere = SCMHelper.GetExpiryWhereSql((ReportSqlContext)sqlContext);
            sqlstr.Append(strTempWhere);

            sqlstr.Append(" group by " + sqlResult.GroupBySql);
            sqlstr.Append(" " + sqlResult.OrderBySql);

            // The intermediate table name is the framework's temp table name with the prefix
            // TEMP_0_ST_, e.g. X becomes TEMP_0_ST_X. It is stored in the user session under
            // ST_PurchaseReceiveSumRpt, replacing any earlier value.
            DBSession dbsession = DBSessionFactory.getUserCtrlTranSession();
            string tempTableName = "TEMP_0_ST_" + ((ReportSqlContext)sqlContext).DbTempTableName;
            UserSession session = SessionManager.getSession();
            session.removeAttribute("ST_PurchaseReceiveSumRpt");
            session["ST_PurchaseReceiveSumRpt"] = tempTableName;

            // Both tables are dropped first if they exist as user tables, so the SELECT INTO
            // statements below can create them again on a repeated run.
            dbsession.execute(" if exists (select name from sysobjects where id = object_id(N'" + tempTableName + "') and OBJECTPROPERTY(id, N'IsUserTable') = 1)" +
                "begin " +
                    "truncate table " + tempTableName + ";" +
                    "drop table " + tempTableName +
                " end");

            dbsession = DBSessionFactory.getUserCtrlTranSession();
            dbsession.execute(" if exists (select name from sysobjects where id = object_id(N'" + ((ReportSqlContext)sqlContext).DbTempTableName + "') and OBJECTPROPERTY(id, N'IsUserTable') = 1)" +
                "begin " +
                    "truncate table " + ((ReportSqlContext)sqlContext).DbTempTableName + ";" +
                    "drop table " + ((ReportSqlContext)sqlContext).DbTempTableName +
                " end");
            dbsession = DBSessionFactory.getUserCtrlTranSession();
            // Each statement runs on a session obtained fresh from the factory. The grouped query
            // becomes a derived table whose columns the intermediate table takes on.
            dbsession.execute(" select * into " + tempTableName + " from (" + sqlstr.ToString() + ") temptable ");
            dbsession = DBSessionFactory.getUserCtrlTranSession();
            // Average price per row: origAmount 250 with ReceiveQuantity 10 gives 25. A null
            // quantity counts as 0, and any quantity whose absolute value is below 0.0000001
            // yields null instead of a division by zero.
            dbsession.execute(" Update " + tempTableName + " set origBasePrice=(case when abs(ISNULL(ReceiveQuantity,0))<0.0000001 then null else (origAmount)/ReceiveQuantity end)");
            dbsession = DBSessionFactory.getUserCtrlTranSession();
            // rowIndex is an identity column that numbers the copied rows from 1 in steps of 1.
            dbsession.execute(" select rowIndex=Identity(int,1,1),* into " + ((ReportSqlContext)sqlContext).DbTempTableName + " from " + tempTableName);


            // The report rows now live in the table named by DbTempTableName; the returned text is
            // a constant query.
            return "select 1";

        }

        /// <summary>
        /// 临时表已在GetReportSql中生成，此处不再创建
        /// </summary>
        /// <param name="reportSql"></param>
        protected override void CreateDataBaseTableByReportSql(string reportSql)
        {

        }
        #endregion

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

            // The unit-price join matches both unit and inventory id. Among the fields that
            // follow, cumulativePurchaseArrivalBaseQuantity picks
            // cumulativePurchaseArrivalQuantity2 only for the two listed Changetype1 values when
            // the row's idUnit differs from idBaseUnit, and cumulativePurchaseArrivalQuantity
            // otherwise. It needs a BaseUnit alias in the query.
            strOn = string.Format(
                "ReportSubunitPrice.idunit=inventory.{0} and inventory.id=ReportSubunitPrice.Idinventory",
                idUnit);
            ((ReportSqlContext)sqlContext).FieldsAndLeftTablesMappingInfo
                .Add("ReportSubunitPrice",
                     ReportSqlBuilder.GetLeftTableMapping(" AA_InventoryUnitPrice",
                                                          "left join", "Inventory", strOn, "False"));
            ((ReportSqlContext)sqlContext).SpecialFields.Add("SubUnit", "ReportSubunitName.name");

            ((ReportSqlContext)sqlContext).SpecialFields.Add("ReceiveSubQuantity", SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "RDRecord_b.idbaseunit", "RDRecord_b.basequantity", "RDRecord_b.subQuantity"));
            ((ReportSqlContext)sqlContext).SpecialFields.Add("ShrinkageSubQuantity", SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "RDRecord_b.idbaseunit", "RDRecord_b.ShrinkageBaseQuantity", "RDRecord_b.ShrinkageSubQuantity"));
            ((ReportSqlContext)sqlContext).SpecialFields.Add("CumulativePurchaseArrivalSubQuantity", SCMHelper.GetReportSubQuantity(QuantityPrecision,
                                                                                "BaseUnit", "RDRecord_b.idbaseunit",
                                                                                "RDRecord_b", "RDRecord_b.cumulativePurchaseArrivalQuantity",
                                                                                "RDRecord_b.cumulativePurchaseArrivalQuantity2"));
            ((ReportSqlContext)sqlContext).SpecialFields.Add("cumulativePurchaseArrivalBaseQuantity", "case BaseUnit.Changetype1 when '2B546B32-645F-4194-9D60-095680384982' then (case rdrecord_b.idUnit when rdrecord_b.idBaseUnit then cumulativePurchaseArrivalQuantity else cumulativePurchaseArrivalQuantity2 end) "
                + " when '176EAF90-D977-41A5-98AB-4FCADB4612D7' then (case rdrecord_b.idUnit when rdrecord_b.idBaseUnit then cumulativePurchaseArrivalQuantity else cumulativePurchaseArrivalQuantity2 end) "
                + "else cumulativePurchaseArrivalQuantity " +
                " end");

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
            // Built fresh on each call. PartnerDTO maps to the header's idpartner, and all values
            // rely on the RDRecord and RDRecord_b aliases in the report query.
            Dictionary<string, string> dataAuthFieldMapping = new Dictionary<string, string>();

            dataAuthFieldMapping["DepartmentDTO"] = "RDRecord.iddepartment";
            dataAuthFieldMapping["PersonDTO"] = "RDRecord.idclerk";
            dataAuthFieldMapping["WarehouseDTO"] = "RDRecord_b.idwarehouse";
            dataAuthFieldMapping["PartnerDTO"] = "RDRecord.idpartner";
            dataAuthFieldMapping["InventoryDTO"] = "RDRecord_b.idinventory";
            dataAuthFieldMapping["ProjectDTO"] = "RDRecord_b.idproject";

            return dataAuthFieldMapping;
        }

        #region IReportAssociate 成员
        public ReportAssociateResult ExecuteAssociate(ReportQueryContext c)
        {
            // A separate context built from the query context, so the joins and fields set up in
            // InitReportSqlContext do not apply here.
            ReportSqlContext sqlContext = new ReportSqlContextBuilder<ReportSqlContext>(c).GenerateReportSqlContext();

            sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetPurchaseReveiceSumLeftJoin();

            string whereSql = Ufida.T.BAP.BusinessApplication.Report.Util.ReportSqlBuilder.GetWhereSql(sqlContext);

            // The search plan's source voucher type value is added as one quoted literal with
            // single quotes doubled; it is skipped when the item is missing or empty.
            if (sqlContext.SearchPlanItems["RDRecord_b.IDSourceVoucherType"] != null && sqlContext.SearchPlanItems["RDRecord_b.IDSourceVoucherType"].BeginValue.ToString() != "")
            {
                whereSql += " and (RDRecord_b.IDSourceVoucherType in('" + sqlContext.SearchPlanItems["RDRecord_b.IDSourceVoucherType"].BeginValue.ToString().Replace("'", "''") + "'))";
            }
            whereSql += STSqlHelper.GetChildMarketingOrganSql("RDRecord.IdmarketingOrgan", "", sqlContext.SearchPlanInfo);
            // The where text follows the table name directly, so it has to bring its own WHERE
            // keyword.
            string strSql = " select id from ST_RDRecord_b " + whereSql;
            return new ReportAssociateResult() { DetailIDSql = strSql };
        }

        #endregion

    }
}
