/*
 * Builds the SQL for a temporary-estimate balance report over stock receipt and issue detail rows,
 * then writes the result into temp tables. InitReportSqlContext runs first. It builds the query
 * context and registers three things: the alias-to-join mapping from
 * GetTempValueBalanceLeftJoinDictionary, the data-permission column mapping, and computed "special
 * fields" for opening, current-receipt, current-settlement and closing quantities and amounts.
 * Those SQL expressions still carry {$BeginDate$}, {$EndDate$} and {$isAudit$} placeholders.
 * GetReportSql then joins select, joins, where and group-by, replaces the placeholders from the
 * search plan, and runs the query into the context's temp table with a rowIndex identity column.
 * Settlement totals come from a grouped purchase-settlement subquery aliased CUMPS, split at the
 * begin date.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.DataAuth;
using Ufida.T.BAP.BusinessApplication.Report.Execution;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.Report;
using Ufida.T.EAP.ReportModel;
using Ufida.T.EAP.Util;
using Ufida.T.EAP.Util.Report;
using Ufida.T.EAP.Dal;
using Ufida.T.SCM.Base;
using Ufida.T.EAP.Itf.Report;



#endregion

namespace Ufida.T.ST.Report.Service
{
    /// <summary>
    /// 功能说明:为临估余额表提供SQL生成行为,以及过滤表的构建
    /// </summary>    
    public class TempValueBalanceRpt : ExecutionReportTemplateBase
    {

        /// <summary>
        /// Inventory column name passed to SCMHelper.GetSubUnit. The name that call returns is
        /// stored in idUnit and spliced into the ReportSubunitName and ReportSubunitPrice join
        /// conditions.
        /// </summary>
        string DefaultUnit = "idUnitByStock";

        /// <summary>
        /// Read once per instance from the current account. It is passed as the precision argument
        /// to every SCMHelper.GetReportSubQuantity call that builds a sub-unit quantity expression.
        /// </summary>
        int QuantityPrecision = BusinessContext.Current.AccountInfo.QuantityPrecision;

        /// <summary>
        /// Evaluated once per instance and gates every sub-quantity special field. The CUMPS
        /// sub-quantity columns those fields reference are added under the same helper call in
        /// GetTempValueBalanceLeftJoinDictionary, so the two checks must agree or the SQL names a
        /// column that does not exist.
        /// </summary>
        bool isHaveMultiUnit = STSqlHelper.IsHaveUsedMultiUnit();

        /// <summary>
        /// Filled by GetTempValueBalanceLeftJoinDictionary from SCMHelper.GetSubUnit. It holds the
        /// inventory column used to join the report's sub unit and its price row.
        /// </summary>
        private string idUnit;

        /// <summary>
        /// Needs sqlContext to be set by InitReportSqlContext first. The real rows are written into
        /// sqlContext.DbTempTableName here, and the method returns only the constant query "select
        /// 1".
        /// </summary>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            //查询方案中的开始、结束日期
            DateTime beginDate = ReportDateHelper.GetBeginDate(sqlContext.SearchPlanInfo.SearchPlanItems);
            // Both dates come from the search plan. They are formatted into strings only when the
            // placeholders are replaced further down.
            DateTime endDate = ReportDateHelper.GetEndDate(sqlContext.SearchPlanInfo.SearchPlanItems);

            #region ----业务单方案参数[IsAudit]---------

            ///是否仅统计已审核单据
            bool isAudit = false;

            // If the plan has no IsAudit item, or its BeginValue is anything but "1", isAudit
            // stays false and {$isAudit$} is later replaced with an empty string.
            if (sqlContext.SearchPlanInfo.SearchPlanItems["IsAudit"] != null)
            {
                ///方案中有表头条件是否仅统计已审核单据
                isAudit = sqlContext.SearchPlanInfo.SearchPlanItems["IsAudit"].BeginValue == "1";
            }

            #endregion

            #region ----报表方案参数[GatherByVoucher]---------

            /// 是否含有凭证类型，通过判断当前报表列方案里面是否显示单据类型来确定
            bool isGatherByVoucher = false;


            // If the column scheme has no VoucherCode group entry, gather is null and no
            // voucher-type columns or VoucherType join are added in summary mode.
            GroupColumnInfo gather = ((ReportSqlContext)sqlContext).GroupColInfoCollection.GetGroupInfo("VoucherCode");
            if (gather != null)
            {

                //是否包含凭证类型
                isGatherByVoucher = gather.Gather;


            }

            // Adds the marketing-organisation restriction from the plan to WhereSql before
            // WhereSql is appended to the statement.
            sqlResult.WhereSql += STSqlHelper.GetChildMarketingOrganSql("RDRecord.IdmarketingOrgan", "", sqlContext.SearchPlanInfo);

            #endregion

            //select 语句
            StringBuilder reportSql = new StringBuilder(@"select ");
            // SelectSql is produced by the base builder and already contains the special-field
            // expressions registered in InitReportSqlContext.
            reportSql.Append(sqlResult.SelectSql);
            // In summary mode the statement is grouped, so voucher columns must be wrapped in
            // min/max aggregates. The id is cast to varchar because min cannot be applied to a
            // uniqueidentifier.
            if (isGatherByVoucher && ((ReportSqlContext)sqlContext).ReportType != ReportType.FilterTable)
            {
                reportSql.Append(",min(VoucherType.Code) as VoucherTypeCode,min(cast(RDRecord.id as varchar(50))) as IDRDRecord,max(VoucherType.name) as VoucherType");
            }
            // The filter table is not grouped (see the Group by step), so it selects the same
            // three columns raw, one row per detail line.
            if (((ReportSqlContext)sqlContext).ReportType == ReportType.FilterTable)
            {
                reportSql.Append(",VoucherType.Code as VoucherTypeCode,cast(RDRecord.id as varchar(50)) as IDRDRecord,VoucherType.name as VoucherType");
            }

            //查询语句中涉及到的left join表
            //表包括暂估差异
            if (!((ReportSqlContext)sqlContext).CurrentLeftTablesCollection.ContainsKey("Inventory"))//from inner join的表
            {
                // Each join is added only when the base builder has not already joined that alias
                // through the mapping. Adding it twice would give a duplicate alias, which SQL
                // Server rejects.
                sqlResult.JoinSql += " INNER JOIN AA_Inventory AS Inventory ON RDRecord_b.IDInventory=Inventory.id ";
            }
            if (!((ReportSqlContext)sqlContext).CurrentLeftTablesCollection.ContainsKey("Unit"))
            {
                // Unit must always be present because the UnitPrice join below and the quantity
                // conversion fields read Unit.id and Unit.Changetype1.
                sqlResult.JoinSql += " INNER JOIN AA_Unit AS Unit ON RDRecord_b.idunit=Unit.id ";
            }
            if (!((ReportSqlContext)sqlContext).CurrentLeftTablesCollection.ContainsKey("SubUnit"))
            {
                sqlResult.JoinSql += " LEFT JOIN AA_Unit AS SubUnit ON RDRecord_b.IDSubUnit=SubUnit.id ";
            }
            // UnitPrice provides rateOfExchange for the unit conversion in the quantity fields.
            // SubUnitPrice is joined the same way on the detail's sub unit.
            sqlResult.JoinSql += " left join AA_InventoryUnitPrice UnitPrice on Unit.id=UnitPrice.idunit and UnitPrice.idinventory=Inventory.id ";
            sqlResult.JoinSql += " left join AA_InventoryUnitPrice SubUnitPrice on SubUnit.id=SubUnitPrice.idunit and SubUnitPrice.idinventory=Inventory.id ";





            // RDRecord is joined here, before the voucher type join that
            // references it. Together with the "Group by" step and the
            // CUMPS.Begin_CumulativeSettlementBaseQuantity filter, this suggests the generated SQL
            // relies on the base builder's join order. Keep the alias names unchanged.
            if (!((ReportSqlContext)sqlContext).CurrentLeftTablesCollection.ContainsKey("RDRecord"))
            {
                sqlResult.JoinSql += " Left JOIN ST_RDRecord AS RDRecord ON RDRecord_b.idRDRecordDTO=RDRecord.id ";
            }

            ///含有单据类型，一定需要加入单据类型的left and right 关联表。
            if (isGatherByVoucher || ((ReportSqlContext)sqlContext).ReportType == ReportType.FilterTable)
            {
                // VoucherType is joined exactly when the select list refers to VoucherType
                // columns, which is the same condition as the two select branches above.
                sqlResult.JoinSql += " left join  SM_VoucherType   as VoucherType on RDRecord.idVoucherType=VoucherType.id";
            }

            // The {$isAudit$} placeholder sits inside the CUMPS subquery text, so it is replaced
            // only in the join section. When isAudit is true it limits settlement vouchers to one
            // voucherState value; otherwise it disappears.
            reportSql.Append(" " + sqlResult.JoinSql.Replace("{$isAudit$}", isAudit ? " and voucherState='CB61249F-8222-44E0-B177-61FBC108AB61'" : ""));

            //替换上期结束日期
            reportSql.Replace("{$BeginDate$}", ReportDateHelper.GetBeginDate(beginDate));


            //替换本期结束日期
            reportSql.Replace("{$EndDate$}", ReportDateHelper.GetEndDate(endDate));

            // This is appended after the date placeholders were replaced, so WhereSql and
            // DataAuthSql must not contain {$BeginDate$} or {$EndDate$}. The " and ..." clauses
            // that follow assume WhereSql already opened a where clause.
            reportSql.Append(sqlResult.WhereSql + sqlResult.DataAuthSql);

            //采购单据和受托代销单据做结转以后红单拆成一对同价格的红蓝单据，结算的时候不需要计算这部分单据
            reportSql.Append(" and (beforeupgrade is null or beforeupgrade='') ");
            // Only when the select list uses the begin settlement quantity, rows fully settled
            // before the period are dropped. Example: baseQuantity 10 with 10 settled earlier is
            // excluded; with 4 settled, or none (isnull gives 0), the row stays, unless
            // baseQuantity is itself 0.
            if (sqlResult.SelectSql.Contains("CUMPS.Begin_CumulativeSettlementBaseQuantity"))
            {
                reportSql.Append(" and baseQuantity<>isnull(CUMPS.Begin_CumulativeSettlementBaseQuantity,0) ");
            }


            //临估余额表中必须做选取期初单据的过滤条件
            reportSql.Append(string.Format(" and ((VoucherDate < '{0}' and  idVoucherType ='{1}') or (idVoucherType = '{2}'))",
                ReportDateHelper.GetEndDate(endDate),
                "9A2C7C5A-A428-4669-AA40-0AA07758241B", "0CD1BD25-C2E3-4015-8044-6891F33A75CD"
                ));

            // The filter table keeps raw rows. In summary mode RDRecord_b.id is added to the group
            // so each detail line remains its own group and the CUMPS values joined to it are not
            // summed across lines.
            if (((ReportSqlContext)sqlContext).ReportType != ReportType.FilterTable)
            {
                reportSql.Append(" Group by " + sqlResult.GroupBySql + ",RDRecord_b.id");
            }

            // A new session is taken from the factory before each of the four statements below.
            DBSession session = DBSessionFactory.getUserCtrlTranSession();

            // -- BEGIN临时插(用于defaultReportTemplate 记录)
            string tempTableName = "TEMP_0_ST_" + sqlContext.DbTempTableName;
            // The staging table name is the context's temp name with a "TEMP_0_ST_" prefix. It is
            // dropped first if it exists as a user table, because select into cannot create a
            // table that already exists.
            session.execute(" if exists (select name from sysobjects where id = object_id(N'"
                + tempTableName + "') and OBJECTPROPERTY(id, N'IsUserTable') = 1)begin truncate table "
                + tempTableName + ";drop table " + tempTableName + " end");

            //如果已经存在该表则先删除
            session = DBSessionFactory.getUserCtrlTranSession();
            // The final table is cleared the same way so the select into that follows can create
            // it.
            session.execute(" if exists (select name from sysobjects where id = object_id(N'"
                + sqlContext.DbTempTableName + "') and OBJECTPROPERTY(id, N'IsUserTable') = 1)begin truncate table "
                + sqlContext.DbTempTableName + ";drop table " + sqlContext.DbTempTableName + " end");

            session = DBSessionFactory.getUserCtrlTranSession();
            // Runs the assembled report query and stores its full result in the staging table.
            session.execute(" select * into " + tempTableName + " from (" + reportSql.ToString() + ") temptable ");
            session = DBSessionFactory.getUserCtrlTranSession();
            // Copies the staged rows into the final temp table and adds rowIndex, an identity
            // column that starts at 1 and steps by 1.
            session.execute(" select rowIndex=Identity(int,1,1),* into " + sqlContext.DbTempTableName + " from " + tempTableName);
            //END

            return " select 1 ";
        }
        /// <summary>
        /// Left empty: the report table is already built inside GetReportSql, and the SQL handed
        /// back from there is only "select 1".
        /// </summary>
        protected override void CreateDataBaseTableByReportSql(string reportSql)
        {
        }

        #region ========== 获取起查询表数据的left join模型 =============

        /// <summary>
        /// 获取临估余额表的leftjoin语句的字典
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, Dictionary<string, string>> GetTempValueBalanceLeftJoinDictionary()
        {
            // Maps each alias to ReportSqlBuilder.GetLeftTableMapping(source, join keyword, parent
            // alias, on-condition, flag). RDRecord_b is the only entry with " from" and flag
            // "true". Every other entry names the alias it hangs from, for example VendorClass on
            // Vendor on RDRecord.
            Dictionary<string, Dictionary<string, string>> tableNameMapping = new Dictionary<string, Dictionary<string, string>>();

            /**单据明细表**/
            //出入库单明细
            tableNameMapping["RDRecord_b"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord_b", " from", "", "", "true");

            /**单据表**/
            //出入库单
            tableNameMapping["RDRecord"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord", " inner join ", "RDRecord_b", "RDRecord_b.idRDRecordDTO=RDRecord.id", "false");


            /**主表表关联的表**/

            //经手人
            tableNameMapping["Clerk"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person  ", " left join ", "RDRecord", "RDRecord.idClerk=Clerk.id", "false");
            //部门
            tableNameMapping["Department"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "RDRecord", "RDRecord.iddepartment=Department.id", "false");
            //业务伙伴
            tableNameMapping["Vendor"] = ReportSqlBuilder.GetLeftTableMapping("AA_Partner  ", " left join ", "RDRecord", "RDRecord.idpartner=Vendor.id", "false");
            //业务伙伴分类
            tableNameMapping["VendorClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", " left join ", "Vendor", "Vendor.idpartnerClass=VendorClass.id", "false");
            //区域
            tableNameMapping["PartnerDistrict"] = ReportSqlBuilder.GetLeftTableMapping("AA_District ", " left join ", "Vendor", "Vendor.IDDistrict=PartnerDistrict.id", "false");
            //业务员
            tableNameMapping["SaleMan"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person ", " left join ", "Vendor", "Vendor.IDSaleman=SaleMan.id", "false");
            //业务部门
            tableNameMapping["SaleDepartment"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "Vendor", "Vendor.IDSaledepartment=SaleDepartment.id", "false");
            //币种
            tableNameMapping["Currency"] = ReportSqlBuilder.GetLeftTableMapping("AA_Currency  ", " left join ", "RDRecord", "RDRecord.idcurrency=Currency.id", "false");
            /**明细表关联的表**/
            //存货
            tableNameMapping["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory  ", " inner join ", "RDRecord_b", "RDRecord_b.idinventory=Inventory.id", "false");
            //存货分类
            tableNameMapping["InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass  ", " left join ", "Inventory", "InventoryClass.id=Inventory.idInventoryClass", "false");
            //项目
            tableNameMapping["Project"] = ReportSqlBuilder.GetLeftTableMapping("AA_Project  ", " left join ", "RDRecord_b", "RDRecord_b.idProject=Project.id", "false");
            //项目分类
            tableNameMapping["Project_ProjectClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass ", " left join ", "Project", "Project.idclass=Project_ProjectClass.id", "false");
            //品牌
            tableNameMapping["Brand"] = ReportSqlBuilder.GetLeftTableMapping("(select ID,Code,Name from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37')  ", " left join ", "Inventory", "Inventory.productInfo = Brand.id", "false");
            //计量单位
            tableNameMapping["Unit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " left join ", "RDRecord_b", "RDRecord_b.IDUnit=Unit.id", "false");
            //基本计量单位
            tableNameMapping["BaseUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " inner join ", "RDRecord_b", "RDRecord_b.idBaseUnit=BaseUnit.id", "false");
            //仓库
            tableNameMapping["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse  ", " inner join ", "RDRecord_b", "RDRecord_b.idwarehouse=Warehouse.id", "false");


            /**其他关联**/
            //收发类别
            tableNameMapping["ReceiveStyle"] = ReportSqlBuilder.GetLeftTableMapping("(Select * from AA_RDStyle)  ", " left join ", "RDRecord", "RDRecord.idRDStyle=ReceiveStyle.id", "false");
            //业务类型
            tableNameMapping["BusinessType"] = ReportSqlBuilder.GetLeftTableMapping("AA_BusiType  ", " left join ", "RDRecord", "RDRecord.idBusiType=BusinessType.id", "false");
            //单据-单据状态
            tableNameMapping["VoucherState"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846' )  ", " left join ", "RDRecord", "RDRecord.VoucherState=VoucherState.id", "false");
            //单据-是否已记账
            tableNameMapping["AccountState"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='C536E71C-9021-48C1-B217-E2B8523E1E8E'  )  ", " left join ", "RDRecord", "RDRecord.AccountState=AccountState.id", "false");
            //采购结算单
            string CUMPS = @"(Select psv_b.idrdrecorddetail ID ,IDunit
            ,sum(case when psv.voucherdate<'{$BeginDate$}' then psv_b.settleAmount else 0 end) AS Begin_CumulativeSettlementAmount
            ,sum(case when psv.voucherdate<'{$BeginDate$}' then psv_b.RdSettleQuantity else 0 end) AS Begin_CumulativeSettlementBaseQuantity";
            // The sub-quantity sums exist only in multi-unit mode. The BeginBalanceSubQuantity,
            // CurrentAccountSubQuantity and EndBalanceSubQuantity fields are registered under the
            // same condition.
            if (STSqlHelper.IsHaveUsedMultiUnit())
            {
                CUMPS += @"
                --注意换算为附单位
                ,sum(case when psv.voucherdate<'{$BeginDate$}' then psv_b.RdSettleQuantity else 0 end) AS Begin_CumulativeSettlementSubQuantity
                --注意换算为附单位
                ,sum(case when psv.voucherdate between '{$BeginDate$}' and '{$EndDate$}' then psv_b.RdSettleQuantity else 0 end) AS Cur_cumulativeSettlementSubQuantity";
            }
            // Each sum is split by settlement date: dated before the begin date goes to Begin_,
            // dated within begin through end inclusive goes to Cur_, and the Where drops anything
            // after the end date. Example: 3 settled before the period and 2 inside it give Begin
            // 3 and Cur 2 for that detail and IDunit.
            CUMPS += @" 
            ,sum(case when psv.voucherdate<'{$BeginDate$}' then psv_b.RdSettleQuantity else 0 end) AS Begin_CumulativeSettlementQuantity
            ,sum(case when psv.voucherdate between '{$BeginDate$}' and '{$EndDate$}' then psv_b.settleAmount else 0 end) AS Cur_CumulativeSettlementAmount
            ,sum(case when psv.voucherdate between '{$BeginDate$}' and '{$EndDate$}' then psv_b.RdSettleQuantity else 0 end) AS Cur_cumulativeSettlementBaseQuantity
            ,sum(case when psv.voucherdate between '{$BeginDate$}' and '{$EndDate$}' then psv_b.RdSettleQuantity else 0 end) AS Cur_cumulativeSettlementQuantity
            FROM ST_PurchaseSettleVoucher_b psv_b
            inner join ST_PurchaseSettleVoucher psv on psv.id =psv_b.idPurchaseSettleVoucherDTO  
            Where psv.voucherdate <='{$EndDate$}' {$isAudit$} 
              group by psv_b.idrdrecorddetail,IDunit)";
            // Joined to the detail line by CUMPS.ID = RDRECORD_B.ID. The date and audit
            // placeholders in this text stay as they are until GetReportSql replaces them.
            tableNameMapping["CUMPS"] = ReportSqlBuilder.GetLeftTableMapping(CUMPS, "left join ", "RDRECORD_B", "CUMPS.ID=RDRECORD_B.ID", "false");


            //营销组织
            tableNameMapping["RDRecord_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan  ", " left join ", "RDRecord", "RDRecord.idmarketingOrgan=RDRecord_MarketingOrgan.id", "false");
            //存货表的附单位
            idUnit = SCMHelper.GetSubUnit(sqlContext, DefaultUnit);

            // idUnit is set just above through SCMHelper.GetSubUnit(sqlContext, ...). This method
            // must therefore run after sqlContext is built, which InitReportSqlContext does before
            // calling it.
            string strReportSubUnit = string.Format(@"inventory.{0}=ReportSubunitName.id", idUnit);
            tableNameMapping["ReportSubunitName"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit ",
                 "Left join", "Inventory", strReportSubUnit, "False");


            //附单位价格表，用于获取附单位 左关联重复当前单位关联 价格表的实际单价
            strReportSubUnit = string.Format(@"ReportSubunitPrice.idunit=inventory.{0} and inventory.id=ReportSubunitPrice.Idinventory", idUnit);

            // Joins the price row for the inventory's report sub unit, matched on both unit and
            // inventory, so each inventory has at most one price row per unit.
            tableNameMapping["ReportSubunitPrice"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryUnitPrice",
                "left join", "Inventory", strReportSubUnit, "False");

            return tableNameMapping;
        }


        #endregion


        /// <summary>
        /// Order matters here. The context must exist before the mapping is built, because the
        /// mapping reads sqlContext. The mapping supplies the aliases (CUMPS, Unit, UnitPrice,
        /// BaseUnit) that all the special fields below refer to.
        /// </summary>
        protected override ExecutionReportSqlContext InitReportSqlContext(ReportQueryContext sqlContext)
        {
            this.sqlContext = new ExecutionReportSqlContextBuilder(sqlContext).GenerateReportSqlContext();
            this.sqlContext.FieldsAndLeftTablesMappingInfo = this.GetTempValueBalanceLeftJoinDictionary();
            this.sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();

            // The sub unit shown in the report is the name from the ReportSubunitName join, not
            // the detail's own SubUnit alias.
            this.sqlContext.SpecialFields.Add("SubUnit", "ReportSubunitName.name");

            // 附单位数量
            this.sqlContext.SpecialFields.Add("SubQuantity", SCMHelper.GetReportSubQuantity(this.QuantityPrecision, "BaseUnit", "RDRecord_b.idbaseunit", "RDRecord_b.baseQuantity", "RDRecord_b.subQuantity"));

            #region 第三个模块期初余额数值集
            //期初余额数量的特殊字段
            this.sqlContext.SpecialFields.Add("BeginBalanceQuantity", "(case when RDRecord.VoucherDate<'" + "{$BeginDate$}" +
                "' then RDRecord_b.Quantity-isnull((case when RDRecord_b.iDBaseUnit = RDRecord_b.idunit then CUMPS.Begin_cumulativeSettlementBaseQuantity else (case when Unit.Changetype1='" +
                "2B546B32-645F-4194-9D60-095680384982".ToLower() + "' then CUMPS.Begin_cumulativeSettlementBaseQuantity/UnitPrice.rateOfExchange else CUMPS.Begin_cumulativeSettlementBaseQuantity/RDRecord_b.changeRate end) end),0) else 0 end)");

            // The opening sub-quantity subtracts the settled base and sub quantities before the
            // begin date, then converts through GetReportSubQuantity. Its case has no else, so
            // rows dated on or after the begin date yield NULL, not 0.
            if (this.isHaveMultiUnit)//多计量单位
            {
                //期初余额附数量的特殊字段
                this.sqlContext.SpecialFields.Add("BeginBalanceSubQuantity", "case when RDRecord.VoucherDate<'" + "{$BeginDate$}" +
                    "' then (" +
                    SCMHelper.GetReportSubQuantity(
                    this.QuantityPrecision, "BaseUnit", "RDRecord_b.idbaseunit",
                        "RDRecord_b.BaseQuantity-ISNULL(CUMPS.Begin_cumulativeSettlementBaseQuantity,0)",
                        "RDRecord_b.SubQuantity-ISNULL(CUMPS.Begin_cumulativeSettlementSubQuantity,0)")
                    + ")END");
            }

            //期初余额基本数量的特殊字段
            this.sqlContext.SpecialFields.Add("BeginBalanceBaseQuantity", "(case when RDRecord.VoucherDate<'" + "{$BeginDate$}" +
              "' then RDRecord_b.BaseQuantity-isnull(CUMPS.Begin_CumulativeSettlementQuantity,0) else 0 end)");
            //期初余额金额的特殊字段
            this.sqlContext.SpecialFields.Add("BeginBalanceAmount", "(case when RDRecord.VoucherDate<'" + "{$BeginDate$}" +
                "' then ((RDRecord_b.Amount-isnull(feeAmount,0)+isnull(feeAdjust,0))-(isnull(CUMPS.Begin_CumulativeSettlementBaseQuantity,0)*isnull(baseEstimatedPrice,0))) else 0 end)");

            #endregion

            #region  本期收入数值集

            //本期入库数量的特殊字段
            string CurrentReceiveQuantity = "(case when RDRecord.VoucherDate between '" + "{$BeginDate$}" + "' and '" + "{$EndDate$}" +
                 @"' then RDRecord_b.Quantity else 0 end)";
            // A row counts as a current receipt only when its voucher date lies between the begin
            // and end dates inclusive; otherwise it contributes 0. The matching amount field nets
            // out feeAmount and adds feeAdjust.
            this.sqlContext.SpecialFields.Add("CurrentReceiveQuantity", CurrentReceiveQuantity);

            // Declared outside the branch but assigned and registered only in multi-unit mode.
            string CurrentReceiveSubQuantity;
            if (isHaveMultiUnit)
            {
                //本期入库附数量的特殊字段
                CurrentReceiveSubQuantity = "(case when RDRecord.VoucherDate between '" + "{$BeginDate$}" + "' and '" + "{$EndDate$}" +
                    "' then " + SCMHelper.GetReportSubQuantity(
                       this.QuantityPrecision, "BaseUnit", "RDRecord_b.idbaseunit",
                       "RDRecord_b.BaseQuantity",
                       "RDRecord_b.SubQuantity")
                       + @" else 0 end)";

                this.sqlContext.SpecialFields.Add("CurrentReceiveSubQuantity", CurrentReceiveSubQuantity);
            }
            //本期入库基本数量的特殊字段
            this.sqlContext.SpecialFields.Add("CurrentReceiveBaseQuantity", "(case when RDRecord.VoucherDate between '" + "{$BeginDate$}" + "' and '" + "{$EndDate$}" +
              "' then RDRecord_b.BaseQuantity else 0 end)");
            //本期入库金额的特殊字段
            this.sqlContext.SpecialFields.Add("CurrentReceiveAmount", "(case when RDRecord.VoucherDate between '" + "{$BeginDate$}" + "' and '" + "{$EndDate$}" +
                "' then (RDRecord_b.Amount-isnull(feeAmount,0)+isnull(feeAdjust,0)) else 0 end)");
            #endregion

            #region 第四个模块本期结算数值集
            #region 本期结算单本月发生数
            //本期结算单本月发生数量的特殊字段
            string CurrentAccountQuantity = "(case when RDRecord_b.iDBaseUnit = RDRecord_b.idunit then CUMPS.Cur_cumulativeSettlementBaseQuantity else (case when Unit.Changetype1='" +
                "2B546B32-645F-4194-9D60-095680384982".ToLower() + "' then CUMPS.Cur_cumulativeSettlementBaseQuantity/UnitPrice.rateOfExchange else CUMPS.Cur_cumulativeSettlementBaseQuantity/RDRecord_b.changeRate end) end)";
            // Settled base quantity is converted back to the detail's unit. If the base unit
            // equals the unit it is used as is; when Unit.Changetype1 matches the given id it is
            // divided by UnitPrice.rateOfExchange; otherwise it is divided by the detail's
            // changeRate. Example: 24 settled with changeRate 12 gives 2.
            this.sqlContext.SpecialFields.Add("CurrentAccountQuantity", CurrentAccountQuantity);

            if (isHaveMultiUnit)
            {
                //本期结算单本月发生附数量的特殊字段
                string CurrentAccountSubQuantity = SCMHelper.GetReportSubQuantity(
                       this.QuantityPrecision, "BaseUnit", "RDRecord_b.idbaseunit",
                       "CUMPS.Cur_cumulativeSettlementBaseQuantity",
                       "CUMPS.Cur_cumulativeSettlementSubQuantity");
                // Registered only in multi-unit mode, using the current-period base and sub
                // settlement columns that CUMPS has only in that mode.
                this.sqlContext.SpecialFields.Add("CurrentAccountSubQuantity", CurrentAccountSubQuantity);
            }

            //本期结算单本月发生基本数量的特殊字段
            this.sqlContext.SpecialFields.Add("CurrentAccountBaseQuantity", "CUMPS.Cur_cumulativeSettlementBaseQuantity");

            #endregion

            #region 本期结算 金额
            //本期暂估冲回
            this.sqlContext.SpecialFields.Add("CurrentEstimateAccountAmount", @" (case  when abs(BaseQuantity-isnull(CUMPS.Begin_CumulativeSettlementBaseQuantity,0)-isnull(CUMPS.Cur_cumulativeSettlementBaseQuantity,0))<0.00000001 then (RDRecord_b.Amount-isnull(feeAmount,0)+isnull(feeAdjust,0)) - (isnull(CUMPS.Begin_CumulativeSettlementBaseQuantity,0)*isnull(baseEstimatedPrice,0)) else isnull(CUMPS.Cur_cumulativeSettlementBaseQuantity,0) * isnull(baseEstimatedPrice,0) end) ");

            //本期结算单本月发生金额的特殊字段
            this.sqlContext.SpecialFields.Add("CurrentAccountAmount", "CUMPS.Cur_CumulativeSettlementAmount");
            #endregion
            #endregion

            #region   第五个模块期末数值集
            //期末余额数量的特殊字段
            this.sqlContext.SpecialFields.Add("EndBalanceQuantity", "(case when RDRecord_b.iDBaseUnit = RDRecord_b.idunit then (isnull(BaseQuantity,0)-isnull(CUMPS.Begin_CumulativeSettlementBaseQuantity,0)-isnull(CUMPS.Cur_cumulativeSettlementBaseQuantity,0)) else (case when Unit.Changetype1='" +
                  "2B546B32-645F-4194-9D60-095680384982".ToLower() + "' then (isnull(BaseQuantity,0)-isnull(CUMPS.Begin_CumulativeSettlementBaseQuantity,0)-isnull(CUMPS.Cur_cumulativeSettlementBaseQuantity,0))/UnitPrice.rateOfExchange else (isnull(BaseQuantity,0)-isnull(CUMPS.Begin_CumulativeSettlementBaseQuantity,0)-isnull(CUMPS.Cur_cumulativeSettlementBaseQuantity,0))/RDRecord_b.changeRate end) end)");

            // Every closing field uses the remainder base quantity minus settlement before and
            // within the period. When that remainder's absolute value is below 1e-8,
            // EndBalanceAmount is 0 and CurrentEstimateAccountAmount takes the whole remaining
            // estimate. Otherwise settled quantity is priced at baseEstimatedPrice. Example: 10
            // received, 4 and 6 settled gives 0.
            if (isHaveMultiUnit)
            {
                //期末余额附数量的特殊字段
                this.sqlContext.SpecialFields.Add("EndBalanceSubQuantity", SCMHelper.GetReportSubQuantity(
                       this.QuantityPrecision, "BaseUnit", "RDRecord_b.idbaseunit",
                       "(isnull(BaseQuantity,0)-isnull(CUMPS.Begin_CumulativeSettlementBaseQuantity,0)-isnull(CUMPS.Cur_cumulativeSettlementBaseQuantity,0))",
                       "(isnull(subQuantity,0)-isnull(CUMPS.Begin_CumulativeSettlementSubQuantity,0)-isnull(CUMPS.Cur_cumulativeSettlementSubQuantity,0))"));

            }

            //期末余额基本数量(辅计量)的，特殊字段
            this.sqlContext.SpecialFields.Add("EndBalanceBaseQuantity", "isnull(BaseQuantity,0)-isnull(CUMPS.Begin_CumulativeSettlementBaseQuantity,0)-isnull(CUMPS.Cur_cumulativeSettlementBaseQuantity,0)");

            //期末余额金额的特殊字段
            this.sqlContext.SpecialFields.Add("EndBalanceAmount", @"(case  when abs(BaseQuantity-isnull(CUMPS.Begin_CumulativeSettlementBaseQuantity,0)-isnull(CUMPS.Cur_cumulativeSettlementBaseQuantity,0))<0.00000001 then 0 " +
                                                                     "else ((case when RDRecord.VoucherDate<'" + "{$BeginDate$}" +
                                                                         "' then ((RDRecord_b.Amount-isnull(feeAmount,0)+isnull(feeAdjust,0))-(isnull(CUMPS.Begin_CumulativeSettlementBaseQuantity,0)*isnull(baseEstimatedPrice,0))) else 0 end)+(case when RDRecord.VoucherDate between '" + "{$BeginDate$}" + "' and '" + "{$EndDate$}" +
                                                                     "' then (RDRecord_b.Amount-isnull(feeAmount,0)+isnull(feeAdjust,0)) else 0 end)-(isnull(CUMPS.Cur_cumulativeSettlementBaseQuantity,0)*isnull(baseEstimatedPrice,0))) end)");

            #endregion


            // Hides the VoucherTypeCode and IDRDRecord columns added in GetReportSql, so they
            // reach the temp table without being displayed.
            this.sqlContext.NoShowFields.Add("VoucherTypeCode");
            this.sqlContext.NoShowFields.Add("IDRDRecord");

            // The same object is stored in this.sqlContext, which GetReportSql reads later.
            return this.sqlContext;
        }
        #region -----数据权限---------

        /// <summary>
        /// 构造DataAuth中参照字段与Sql语句相应字段的匹配
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            Dictionary<string, string> dataAuthFieldMapping = new Dictionary<string, string>();
            // Keys are data-permission reference types. Values are columns on the RDRecord header
            // or RDRecord_b detail aliases, so those alias names must match the ones used in the
            // joins.
            dataAuthFieldMapping["DepartmentDTO"] = "RDRecord.iddepartment";
            dataAuthFieldMapping["PersonDTO"] = "RDRecord.idclerk";
            dataAuthFieldMapping["UserDTO"] = "RDRecord.makerId";
            dataAuthFieldMapping["WarehouseDTO"] = "RDRecord_b.idwarehouse";
            dataAuthFieldMapping["PartnerDTO"] = "RDRecord.idpartner";
            dataAuthFieldMapping["InventoryDTO"] = "RDRecord_b.idinventory";
            dataAuthFieldMapping["ProjectDTO"] = "RDRecord_b.idproject";

            return dataAuthFieldMapping;
        }

        #endregion
    }

}
