/*
 * Assembles and runs the SQL for a purchase, sales and stock summary report. The rows are written
 * into two temp tables, and GetReportSql hands back only a trivial select. GetReportSql depends on
 * InitReportSqlContext having set sqlContext, the two account flags and the cached warehouse and
 * project permission clauses. getSearchAndGroupOptions turns the search plan and grouping layout
 * into a string dictionary. From it GetReportSql builds a driving CommanTable of distinct grouping
 * keys and left-joins two aggregates: SA_PU for purchase, sale and retail lines, and ST for stock
 * movements. The SQL templates carry {token} markers that later Replace passes fill;
 * group-dependent tokens become empty text or the SQL line-comment marker, so whole select lines
 * drop out together.
 */
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Sum;
using Ufida.T.BAP.Base.Report;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.SCM.Base;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.SA.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.ReportModel;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.EAP.Dal;
namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// 采购销售库存汇总表（单据统计）
    /// </summary>  
    internal class PurchaseSaleStockSumRpt : SumReportTemplateBase
    {
        #region 属性
        /// <summary>
        /// 是否按销售启用月份显示发出商品贷方余额。默认否。
        /// </summary>
        bool IsDeliveryAccount = false;
        /// <summary>
        /// 是否按采购启用月份显示发出商品借方余额。默认否。
        /// </summary>
        bool IsArrivalAccount = false;

        #endregion
        #region 字段
        /// <summary>
        /// Filled by InitReportSqlContext from GetWarehouseDataAuthSql and null before that. When
        /// it is not empty it begins with ' and', so GetReportSql can append it straight after
        /// other conditions on the purchase/sale, stock-balance and CommanTable branches.
        /// </summary>
        string warehouseDateAuthSql;
        /// <summary>
        /// Filled by InitReportSqlContext from GetProjectDataAuthSql. It filters on f2.idproject
        /// and is appended only to the purchase and sale branches of CommanTable, because the
        /// retail branch selects no project column.
        /// </summary>
        string projectDateAuthSql;
        /// <summary>
        /// Handed to SCMHelper.GetSubUnit, and the returned text is placed after 'inventory.' as a
        /// column name in the sub-unit joins. The value therefore has to lead to an AA_Inventory
        /// column that holds a unit id.
        /// </summary>
        string DefaultUnit = "idUnitBySale";
        string marketingOrganAuthSql;
        /// <summary>
        /// Read from the current business context when the instance is created. It is passed to
        /// every SCMHelper.GetReportSubQuantity call, so all sub-unit quantity expressions in one
        /// query use the same precision.
        /// </summary>
        int QuantityPrecision = Ufida.T.BAP.Base.BusinessContext.Current.AccountInfo.QuantityPrecision;

        #endregion

        #region 方法
        /// <summary>
        /// 销售按仓库，按部门业务权限过滤
        /// </summary>
        public string WarehouseDateAuthSql
        {
            get
            {
                // Holds null until InitReportSqlContext has run; appending null to a StringBuilder
                // adds nothing, so the report then has no warehouse restriction.
                return warehouseDateAuthSql;
            }
        }

        /// <summary>
        /// 销售按仓库，按项目业务权限过滤
        /// </summary>
        public string ProjectDateAuthSql
        {
            get
            {
                // Holds null until InitReportSqlContext has run, in which case the CommanTable
                // branches get no project restriction.
                return projectDateAuthSql;
            }
        }

        /// <summary>
        /// Returns only ' select 1 '. The real output is the grouped table named by
        /// sqlContext.DbTempTableName, which this method creates and fills before returning, after
        /// first writing a detail table with the TEMP_0_SA_ prefix.
        /// </summary>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            //搜索条件

            Dictionary<string, string> options = getSearchAndGroupOptions(sqlContext.UserID, sqlResult.WhereSql, sqlContext.ReportSearchType, sqlContext);

            // Collects the outer query in this order: grouping columns, category columns, measure
            // columns, the CommanTable source from filterSql, dimension joins, SA_PU, StockSQL and
            // finally the external where text. Token replacements on sb near the end therefore
            // affect every part at once.
            StringBuilder sb = new StringBuilder();

            sb.Append("SELECT ");

            //分组字段--declear
            string groupbyfields = "";

            //仓库
            if (Convert.ToBoolean(options["hasWarehouseGroup"]))
            {
                // Warehouse columns refer to the AA_Warehouse join, which is added only when
                // warehouse grouping is on. The null branch keeps the same two column names, so
                // the max(warehouseCode) and max(warehouseName) expressions set up later still
                // find them.
                groupbyfields += @"
            warehouse.code as warehouseCode,			    --仓库编码	
            warehouse.name as warehouseName,				--仓库";
            }
            else
            {
                groupbyfields += @"
            null as warehouseCode,			    --仓库编码	
            null as warehouseName,				--仓库";
            }


            //存货分类

            if (Convert.ToBoolean(options["isInventoryClass"]))
            {
                // Emits one id/name pair per class level from the AA_InventoryClass_Ext join. For
                // InventoryClassMutiLevel 2 it yields inventoryClassId_lev1,
                // inventoryClassName_lev1, inventoryClassId_lev2 and inventoryClassName_lev2, each
                // followed by a comma that the inventory columns added next rely on.
                for (int i = 1; i <= Convert.ToInt16(options["InventoryClassMutiLevel"]); i++)
                {
                    groupbyfields = groupbyfields + @"
                    inventoryClass.InventoryClassid_lev" + i + " as inventoryClassId_lev" + i + @", 
                    inventoryClass.InventoryClassName_lev" + i + " as inventoryClassName_lev" + i + @",";
                }
            }
            else
            {
                // With a single class level, the plain AA_InventoryClass join supplies the id and
                // name; the trailing comma plays the same role as in the multi-level branch.
                groupbyfields += @"
                inventoryClass.id as inventoryClassId,          --存货分类ID
                inventoryClass.name as inventoryClassName,		--存货分类";
            }
            //项目分类
            if (Convert.ToBoolean(options["hasProjectClassGroup"]))
            {
                // ProjectClassMutiLevel is read only under this flag, because
                // getSearchAndGroupOptions adds that key only when multi-level project-class
                // grouping exists. The columns come from the Project_ProjectClass join added
                // later.
                for (int i = 1; i <= Convert.ToInt16(options["ProjectClassMutiLevel"]); i++)
                {
                    groupbyfields = groupbyfields + @"
                    Project_ProjectClass.projectClassid_lev" + i + " as projectClassID_lev" + i + @", 
                    Project_ProjectClass.projectClassName_lev" + i + " as projectClassName_lev" + i + @",";
                }
            }

            // The inventory columns end without a comma, so every optional column appended after
            // this point must start with its own leading comma.
            groupbyfields += @"
            inventory.code as inventoryCode,				--存货编码
            inventory.name as inventoryName,				--存货
            inventory.specification as specification		--规格型号";

            //自由项
            for (int i = 0; i < 10; i++)
            {
                // There are ten free-item slots, numbered 0 to 9, and a slot's column is added
                // only when it is grouped. All ten hasfreeitemNGroup keys always exist, because
                // getSearchAndGroupOptions adds every one of them.
                if (Convert.ToBoolean(options["hasfreeitem" + i + "Group"]))
                {
                    groupbyfields += "\n";
                    groupbyfields = groupbyfields + ", CommanTable.freeitem" + i + " as freeItem" + i + @"				--自由项" + i + 1;
                }
            }

            //生产批号，失效日期，销售订单号
            groupbyfields += @" \n
            {batch},CommanTable.batch as batch				    --批号
            {expiryDate},(case when (CommanTable.expiryDate is null or CommanTable.expiryDate ='') then '' else  {CommanTable.expiryDate} end)as expiryDate			--失效日期
            {productionDate},(case when (CommanTable.productionDate is null or CommanTable.productionDate ='') then '' else  {CommanTable.productionDate} end)as productionDate			--生产日期
            {saleOrderCode},CommanTable.saleOrderCode as saleOrderCode	--销售订单号
            {inventoryBarCode},isnull(CommanTable.inventoryBarCode,'') as inventoryBarCode--条形码
            ,baseUnit.name as baseUnitName,					--主单位
            subUnit.name as subUnitName,					--辅单位
            Brand.Name as Brand,                            --品牌";

            //市场组织
            if (Convert.ToBoolean(options["hasMarketingOrganGroup"]))
            {
                // For each organisation level, adds the id, name and code from
                // CommanTable_MarketingOrgan, the AA_MarketingOrgan_Ext join that is added under
                // the same flag. Two levels give six columns.
                for (int i = 1; i <= Convert.ToInt16(options["MarketingOrganMutiLevel"]); i++)
                {
                    groupbyfields = groupbyfields + @"
                    CommanTable_MarketingOrgan.MarketingOrganid_lev" + i + " as marketingOrganId_lev" + i + @", 
                    CommanTable_MarketingOrgan.MarketingOrganname_lev" + i + " as marketingOrganName_lev" + i + @",
                    CommanTable_MarketingOrgan.MarketingOrgancode_lev" + i + " as marketingOrganCode_lev" + i + @",";
                }
            }

            //返回字段
            //项目
            if (Convert.ToBoolean(options["hasProjectGroup"]))
            {
                // IDProject and Project come from the AA_Project join. When only project-class
                // grouping is on, that join is still added for the class lookup, but these two
                // columns are not selected.
                groupbyfields += @" 
                Project.id as IDProject,  --项目
                Project.Name as Project, ";
            }


            //采购sql
            StringBuilder selectSaleSql = new StringBuilder();
            // Join condition between SA_PU and CommanTable. Both sides go through isnull with the
            // same substitute value, so rows whose inventory is null on both sides still match.
            // AppendGroupWhereSql then adds one equality for each active grouping dimension.
            selectSaleSql.Append(@"
            isnull(SA_PU.idinventory,'00000000-0000-0000-0000-000000000000')=isnull(CommanTable.idinventory,'00000000-0000-0000-0000-000000000000') ");
            //采购分组时需加的where子句
            AppendGroupWhereSql(ref selectSaleSql, "SA_PU", options);
            StringBuilder selectStockSql = new StringBuilder();
            // The same join condition for the ST stock aggregate, extended by AppendGroupWhereSql
            // with the ST alias.
            selectStockSql.Append(@"
            isnull(ST.idinventory,'00000000-0000-0000-0000-000000000000')=isnull(CommanTable.idinventory,'00000000-0000-0000-0000-000000000000') ");
            //库存分组时需加的where子句
            AppendGroupWhereSql(ref selectStockSql, "ST", options);


            StringBuilder WhereBetweenDates;
            StringBuilder WherePeriodBetweenDates;
            StringBuilder WherePeriodBetweenDates2;
            StringBuilder WhereBetweenDatesWarehouse;
            // The inbound and outbound adjustment-voucher filters start as ' and 1=1 '. Every
            // fragment added later begins with ' and', so each can be appended without checking
            // whether the builder is empty.
            StringBuilder inAdjustVoucherWhereSql = new StringBuilder();
            StringBuilder outAdjustVoucherWhere = new StringBuilder();
            StringBuilder CommonSTWarehouseSql = new StringBuilder();
            inAdjustVoucherWhereSql.Append(" and 1=1 ");
            outAdjustVoucherWhere.Append(" and 1=1 ");


            //公共where语句部分
            //时间范围
            //select
            //前期体现在where语句中
            //期间体现在
            //f1.voucherdate>='@voucherDateBeginValue' and f1.voucherdate<='@voucherDateEndValue' and  f1.voucherdate>='@SystemBeginDate'
            //入库体现在where外
            //f2.voucherdate>='@voucherDateBeginValue' and f2.voucherdate<='@voucherDateEndValue' 

            //whereCommon
            //1，f1.voucherdate>='@SystemBeginDate' 业务系统启动时间
            StringBuilder tmp = new StringBuilder();
            // Four condition sets feed the templates. WhereBetweenDates fills {CommonWhereSql} for
            // purchase and sale lines. WhereBetweenDatesWarehouse fills
            // {CommonWhereSqlStockPeriod} for opening stock. WherePeriodBetweenDates fills
            // {CommonWhereSqlStock} for stock balances. WherePeriodBetweenDates2 fills
            // {CommonWhereSqlStockForDate} for adjustment vouchers and dispatch cost.
            WhereBetweenDates = new StringBuilder();
            WhereBetweenDatesWarehouse = new StringBuilder();
            WherePeriodBetweenDates = new StringBuilder();
            WherePeriodBetweenDates2 = new StringBuilder();
            //1销售、采购
            WhereBetweenDates.Append(@"
            (({hasUnAudit}=0 and f1.voucherState<>'D6C5E975-900D-40D3-AEF0-5D189D230FB1') or ({hasUnAudit}=1))");

            //4仓库
            //5库存期间语句
            WhereBetweenDatesWarehouse.Append(@" (({hasUnAudit}=0 and f2.voucherState<>'D6C5E975-900D-40D3-AEF0-5D189D230FB1') or ({hasUnAudit}=1)) ");
            // Both stock-balance sets copy the audit clause now, before the opening-date clause is
            // added to WhereBetweenDatesWarehouse, so only the opening set receives that clause.
            WherePeriodBetweenDates.Append(WhereBetweenDatesWarehouse.ToString());
            WherePeriodBetweenDates2.Append(WhereBetweenDatesWarehouse.ToString());

            //库存期初
            if (options["voucherDateBeginValue"] == "")
            {
                // With no begin date there is no earlier window to sum, so opening stock keeps
                // only rows of one fixed voucher type, whatever their date.
                WhereBetweenDatesWarehouse.AppendLine(" and f2.idvouchertype='AC3E4CA8-18ED-4E48-8464-F64379BCB10D' ");
            }
            else
            {
                // Opening rows are those dated from the system start date up to, but not
                // including, the begin date, plus every row of the fixed voucher type whatever its
                // date.
                WhereBetweenDatesWarehouse.AppendLine(" and ((f2.voucherdate>='{SystemBeginDate}' and f2.voucherdate<'{voucherDateBeginValue}') or f2.idvouchertype='AC3E4CA8-18ED-4E48-8464-F64379BCB10D') ");
            }
            //2.3开始和结束的处理
            if (options["voucherDateBeginValue"] != "" && options["voucherDateEndValue"] != "")
            {
                // With both bounds, purchase and sale lines must fall inside the range and not
                // before the system start date. The end placeholder gets ' 23:59:59' when it is
                // substituted, so the whole end day is included.
                WhereBetweenDates.Append(@" and
                (f1.voucherdate>='{voucherDateBeginValue}' and f1.voucherdate<='{voucherDateEndValue}' and f1.voucherdate>='{SystemBeginDate}')");
                // The date-bounded stock set used for adjustment vouchers and dispatch cost
                // applies the same range to the detail alias f2.
                WherePeriodBetweenDates2.Append(@" and
                (f2.voucherdate>='{voucherDateBeginValue}' and f2.voucherdate<='{voucherDateEndValue}' and f2.voucherdate>='{SystemBeginDate}')");

                // A stock-balance row passes if it lies in the range while the begin date is not
                // before the start date, or lies between the start date and the end date, or is of
                // the fixed voucher type. Because of the second alternative, rows earlier than the
                // begin date are also summed, so arrival minus dispatch gives a balance up to the
                // end date.
                WherePeriodBetweenDates.Append(@" and (('{voucherDateBeginValue}' >='{SystemBeginDate}'and f2.voucherdate>='{voucherDateBeginValue}' and f2.voucherdate<='{voucherDateEndValue}'  )
or ((f2.voucherdate>='{SystemBeginDate}' and f2.voucherdate<='{voucherDateEndValue}' ) or f2.idvouchertype='AC3E4CA8-18ED-4E48-8464-F64379BCB10D'))");
            }
            else
            if (options["voucherDateBeginValue"] == "" && options["voucherDateEndValue"] == "")
            {
                // With no date bounds, only the system start date limits purchase, sale and stock
                // rows, and the fixed voucher type still passes the balance set.
                WhereBetweenDates.Append(@" and
                (f1.voucherdate>='{SystemBeginDate}')");
                WherePeriodBetweenDates2.Append(@" and
                (f2.voucherdate>='{SystemBeginDate}')");
                WherePeriodBetweenDates.Append(@" and
                (f2.voucherdate>='{SystemBeginDate}' or f2.idvouchertype='AC3E4CA8-18ED-4E48-8464-F64379BCB10D')");
            }
            else
            if (options["voucherDateBeginValue"] != "" && options["voucherDateEndValue"] == "")
            {
                // Only a begin date: each set keeps rows on or after both the begin date and the
                // system start date, and the balance set uses the same three-way test without an
                // upper limit.
                WhereBetweenDates.Append(@" and
                (f1.voucherdate>='{voucherDateBeginValue}' and f1.voucherdate>='{SystemBeginDate}')");
                WherePeriodBetweenDates2.Append(@" and
                (f2.voucherdate>='{voucherDateBeginValue}' and f2.voucherdate>='{SystemBeginDate}')");
                WherePeriodBetweenDates.Append(@" and (('{voucherDateBeginValue}' >='{SystemBeginDate}'and f2.voucherdate>='{voucherDateBeginValue}')
or ((f2.voucherdate>='{SystemBeginDate}' ) or f2.idvouchertype='AC3E4CA8-18ED-4E48-8464-F64379BCB10D'))");
            }
            else
            if (options["voucherDateBeginValue"] == "" && options["voucherDateEndValue"] != "")
            {
                // Only an end date: rows run from the system start date to the end of the end day,
                // and the balance set also admits the fixed voucher type.
                WhereBetweenDates.Append(@" and
                (f1.voucherdate>='{SystemBeginDate}' and f1.voucherdate<='{voucherDateEndValue}')");
                WherePeriodBetweenDates2.Append(@" and
                (f2.voucherdate>='{SystemBeginDate}' and f2.voucherdate<='{voucherDateEndValue}')");
                WherePeriodBetweenDates.Append(@" and ( (f2.voucherdate>='{SystemBeginDate}' and f2.voucherdate<='{voucherDateEndValue}') or f2.idvouchertype='AC3E4CA8-18ED-4E48-8464-F64379BCB10D')");
            }

            // tmp takes a snapshot of the audit and date clauses before the department and
            // warehouse conditions are added, and becomes the retail filter {RECommonWhereSql}.
            // Retail lines therefore get no department filter, and their warehouse test below uses
            // the store's f3.idwarehouse instead of f2.
            tmp.Append(WhereBetweenDates.ToString());

            //6部门
            if (options.ContainsKey("department") && !string.IsNullOrEmpty(options["department"]))
            {
                // A line passes if its department is a descendant of one of the chosen departments
                // through AA_ParentDepartment, or if it has no department. The guard skips this
                // clause when the department value is empty.
                WhereBetweenDates.Append(@" and
                        (f1.iddepartment in (select IDSon from AA_ParentDepartment where IDParent in ({department}))
                         or  isnull(f1.iddepartment,'00000000-0000-0000-0000-000000000000')='00000000-0000-0000-0000-000000000000') ");
                WherePeriodBetweenDates.Append(@" and
                        (f2.iddepartment in (select IDSon from AA_ParentDepartment where IDParent in ({department}))
                         or  isnull(f2.iddepartment,'00000000-0000-0000-0000-000000000000')='00000000-0000-0000-0000-000000000000')");
            }

            //7仓库 30000
            if (options["warehouse"] != null)
            {
                // The warehouse list reaches the sale, stock-balance, shared stock and retail
                // conditions. The opening set has no copy of its own; the opening branch of
                // StockSQL gets CommonSTWarehouseSql through {CommonSTWarehouseSql}. A null value,
                // which comes from an empty plan entry, skips every warehouse clause.
                WhereBetweenDates.Append(@" and
                f2.idwarehouse in ({warehouse})");
                WherePeriodBetweenDates.Append(@" and
                f2.idwarehouse in ({warehouse})");
                CommonSTWarehouseSql.Append(@" and
                f2.idwarehouse in ({warehouse})");
                tmp.Append(@" and
                f3.idwarehouse in ({warehouse})");
            }

            StringBuilder expiryDate = new StringBuilder();
            StringBuilder productionDate = new StringBuilder();
            StringBuilder batch = new StringBuilder();
            StringBuilder project = new StringBuilder();
            StringBuilder saleOrderCode = new StringBuilder();

            //特有搜索条件失效日期
            if (options["expiryDateBeginValue"] == "")
            {
                // Each empty bound appends ' and 1=1 ', so the range builder always holds text and
                // always starts with ' and'.
                expiryDate.Append(" and 1=1 ");
            }
            else
            {
                // Single quotes are doubled before the value is placed between quotes, so a'b
                // becomes 'a''b'. The begin value already ends with ' 00:00:00', added by
                // getSearchAndGroupOptions.
                expiryDate.Append(" and f2.expiryDate >='" + options["expiryDateBeginValue"].Replace("'", "''") + "'");
            }

            if (options["expiryDateEndValue"] == "")
            {
                expiryDate.Append(" and 1=1 ");
            }
            else
            {
                // The end value already ends with ' 23:59:59', so the whole last day counts.
                expiryDate.Append(" and f2.expiryDate <='" + options["expiryDateEndValue"].Replace("'", "''") + "'");
            }

            //生产日期

            if (options["productionDateBeginValue"] == "")
            {
                productionDate.Append(" and 1=1 ");
            }
            else
            {
                // The production-date bounds are built in the same shape as the expiry-date
                // bounds, with ' 00:00:00' and ' 23:59:59' already attached to the values.
                productionDate.Append(" and f2.productionDate >='" + options["productionDateBeginValue"].Replace("'", "''") + "'");
            }

            if (options["productionDateEndValue"] == "")
            {
                productionDate.Append(" and 1=1 ");
            }
            else
            {
                productionDate.Append(" and f2.productionDate <='" + options["productionDateEndValue"].Replace("'", "''") + "'");
            }


            //监控编号
            if (options["batchBeginValue"] == "")
            {
                batch.Append(" and 1=1 ");
            }
            else
            {
                // Batch bounds are compared as strings, so the order is lexical: with a begin
                // value of B2, B10 fails because 'B10' sorts before 'B2'.
                batch.Append(" and f2.batch >='" + options["batchBeginValue"].Replace("'", "''") + "'");
            }

            if (options["batchEndValue"] == "")
            {
                batch.Append(" and 1=1 ");
            }
            else
            {
                batch.Append(" and f2.batch <='" + options["batchEndValue"].Replace("'", "''") + "'");
            }


            //销售订单号
            if (options["saleOrderCodeBeginValue"] == "")
            {
                saleOrderCode.Append(" and 1=1 ");
            }
            else
            {
                // Sale order codes are also compared lexically, using the raw plan values with
                // their quotes doubled.
                saleOrderCode.Append(" and f2.saleOrderCode >='" + options["saleOrderCodeBeginValue"].Replace("'", "''") + "'");
            }

            if (options["saleOrderCodeEndValue"] == "")
            {
                saleOrderCode.Append(" and 1=1 ");
            }
            else
            {
                saleOrderCode.Append(" and f2.saleOrderCode <='" + options["saleOrderCodeEndValue"].Replace("'", "''") + "'");
            }


            //项目

            if (options["projectValue"] == "")
            {
                project.Append(" and 1=1 ");
            }
            else
            {
                // projectValue is split on commas and each item quoted by ToSqlInList, so p1,p2
                // becomes 'p1','p2' inside the in list.
                project.Append(" and f2.idproject in(" + ToSqlInList(options["projectValue"]) + ") ");
            }

            StringBuilder sbMarketingOrgan = new StringBuilder();
            if (options["marketingOrganValue"] == "")
            {
                sbMarketingOrgan.Append(" and 1=1 ");
            }
            else
            {
                sbMarketingOrgan.Append(" and f1.IdmarketingOrgan in(" + options["marketingOrganValue"] + ") ");
            }
            //以前的没有去重，所以有问题 
            sbMarketingOrgan.Clear();
            // Builds the organisation clause for column f1.IdmarketingOrgan from the current
            // search plan. The text is reused below, with f1 swapped for f2 wherever the source
            // has no header alias.
            sbMarketingOrgan.AppendLine(SASqlHelper.GetChildMarketingOrganSql("f1.IdmarketingOrgan", sbMarketingOrgan.ToString(), sqlContext.SearchPlanInfo));

            var marketingOrganValue = sbMarketingOrgan.ToString();//f1.IdmarketingOrgan

            // The purchase and sale conditions receive the expiry, batch, sale-order, project and
            // organisation filters in one chain.
            WhereBetweenDates.Append(expiryDate).Append(batch).Append(saleOrderCode).Append(project).Append(marketingOrganValue);
            // Stock rows carry the organisation on the detail alias f2, so the f1 column name is
            // rewritten before appending. The same rewrite is used for every stock-side condition
            // below.
            WherePeriodBetweenDates.Append(expiryDate).Append(batch).Append(saleOrderCode).Append(project).Append(marketingOrganValue.Replace("f1.IdmarketingOrgan", "f2.IdmarketingOrgan"));//期初时的外面的
            WherePeriodBetweenDates2.Append(expiryDate).Append(batch).Append(saleOrderCode).Append(project).Append(marketingOrganValue.Replace("f1.IdmarketingOrgan", "f2.IdmarketingOrgan"));//期初时的外
            WhereBetweenDatesWarehouse.Append(expiryDate).Append(batch).Append(saleOrderCode).Append(project).Append(marketingOrganValue.Replace("f1.IdmarketingOrgan", "f2.IdmarketingOrgan"));//期初时的外面的
            // The adjustment-voucher filters are appended inside the adjustment branches next to
            // {CommonWhereSqlStockForDate}, so those branches get the range filters on top of the
            // date window.
            inAdjustVoucherWhereSql.Append(expiryDate).Append(batch).Append(saleOrderCode).Append(project).Append(marketingOrganValue.Replace("f1.IdmarketingOrgan", "f2.IdmarketingOrgan"));
            outAdjustVoucherWhere.Append(expiryDate).Append(batch).Append(saleOrderCode).Append(project).Append(marketingOrganValue.Replace("f1.IdmarketingOrgan", "f2.IdmarketingOrgan"));
            // CommonSTWarehouseSql, which holds the warehouse list if one was set, gains the same
            // range filters. It is added to the adjustment, opening and dispatch-cost branches of
            // StockSQL.
            CommonSTWarehouseSql.Append(expiryDate).Append(batch).Append(saleOrderCode).Append(project).Append(marketingOrganValue.Replace("f1.IdmarketingOrgan", "f2.IdmarketingOrgan"));
            // Retail gets the organisation filter here but not the range and project filters.
            // Retail rows have an empty sale order code and no project.
            tmp.Append(marketingOrganValue);//从供应商报表提出出来的临时变量

            // The warehouse permission clause filters purchase/sale lines and stock-balance rows.
            // Opening, adjustment and dispatch-cost rows are not filtered by it.
            WhereBetweenDates.Append(this.WarehouseDateAuthSql);
            WherePeriodBetweenDates.Append(this.WarehouseDateAuthSql);
            //采购
            StringBuilder BetweenCommonSql = new StringBuilder();
            // Puts a warehouse equality in front of the SA_PU join condition. This combined form
            // is used only when warehouse grouping is on; otherwise plain selectSaleSql is the
            // join condition.
            BetweenCommonSql.Append(@"
            (isnull(SA_PU.idwarehouse,'00000000-0000-0000-0000-000000000000')=isnull(CommanTable.idwarehouse,'00000000-0000-0000-0000-000000000000')) and");
            BetweenCommonSql.Append(selectSaleSql.ToString());

            //库存
            StringBuilder StockCommonSql = new StringBuilder();
            // The ST counterpart of the warehouse-aware join condition, chosen under the same
            // flag.
            StockCommonSql.Append(@"
            (isnull(ST.idwarehouse,'00000000-0000-0000-0000-000000000000')=isnull(CommanTable.idwarehouse,'00000000-0000-0000-0000-000000000000')) and");
            StockCommonSql.Append(selectStockSql.ToString());


            //最内。相对于公共表
            StringBuilder innerSelectSql = new StringBuilder();
            // Three versions of one key column list. innerSelectSql has bare columns for GROUP BY.
            // innerSelectSqlU wraps nullable keys in isnull and names them for select lists.
            // innerRESelectSqlU does the same for retail lines but forces an empty sale order code
            // and a null project.
            StringBuilder innerSelectSqlU = new StringBuilder();
            StringBuilder innerRESelectSqlU = new StringBuilder();

            //采购销售用到的，相对于公共表的内部group语句
            innerSelectSql.Append(@"
		    f2.idinventory
		    {f2freeitem}
		    {batch},f2.batch
		    {expiryDate},f2.expiryDate
            {productionDate},f2.productionDate
		    {saleOrderCode},f2.saleOrderCode
           
            {,f2.idproject}");

            // Most lines start with a token such as {batch}. When that dimension is not grouped
            // the token becomes '--', which comments out the rest of the line. For example,
            // {batch},isnull(f2.batch,'') batch becomes --,isnull(f2.batch,'') batch and the
            // column disappears.
            innerSelectSqlU.Append(@"
		    f2.idinventory
		    {f2freeitem}
		    {batch},isnull(f2.batch,'') batch
		    {expiryDate},isnull(f2.expiryDate,'') expiryDate
            {productionDate},isnull(f2.productionDate,'') productionDate
		    {saleOrderCode},isnull(f2.saleOrderCode,'') saleOrderCode
            
            {,f2.idproject idproject} ");

            // Retail keeps the same column positions as the other sources so that their unions
            // line up, with constants in place of the sale order code and project.
            innerRESelectSqlU.Append(@"
		    f2.idinventory
		    {f2freeitem}
		    {batch},isnull(f2.batch,'') batch
		    {expiryDate},isnull(f2.expiryDate,'') expiryDate
            {productionDate},isnull(f2.productionDate,'') productionDate
		    {saleOrderCode},'' saleOrderCode
           
            {,null idproject} ");

            //库存用到的
            StringBuilder StockInnerSelectSql = new StringBuilder();
            // The stock versions put the warehouse column first and replace the plain lists when
            // warehouse grouping is on. The retail stock version takes its warehouse from the
            // store alias f3.
            StringBuilder StockInnerSelectSqlU = new StringBuilder();
            StringBuilder StockInnerRESelectSqlU = new StringBuilder();
            StockInnerSelectSqlU.Append(@"f2.idwarehouse,");
            StockInnerSelectSqlU.Append(innerSelectSqlU.ToString());
            StockInnerRESelectSqlU.AppendLine("f3.idwarehouse,");
            StockInnerRESelectSqlU.AppendLine(innerRESelectSqlU.ToString());
            StockInnerSelectSql.Append(@"
            f2.idwarehouse,");
            // StockInnerSelectSql is the bare GROUP BY form with the warehouse prepended. It is
            // also the source of {innerSelectSqlGroup} under warehouse grouping.
            StockInnerSelectSql.Append(innerSelectSql.ToString());

            //f2最内部

            string SA_PU = @"
            /*采购销售*/
            left join
	        (
	        select 
             max(cast((inventory." + SCMHelper.GetSubUnit(sqlContext, DefaultUnit) + @")as varchar(50) ))  as idsubunit,
             {inventoryBarCode}(isnull(f2.inventoryBarCode,''))  inventoryBarCode,  
	        isnull(sum(arrivalBaseQuantity),0) as arrivalBaseQuantity,

		    isnull(sum(" + SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "f2.idbaseunit", "f2.arrivalBaseQuantity", "f2.arrivalSubQuantity") + @"),0) as arrivalSubQuantity,

		    isnull(sum(arrivalTaxAmount),0) as arrivalTaxAmount,
		    isnull(sum(returnArrivalBaseQuantity),0) as returnArrivalBaseQuantity,

		    isnull(sum(" + SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "f2.idbaseunit", "f2.returnArrivalBaseQuantity", "f2.returnArrivalSubQuantity") + @"),0) as returnArrivalSubQuantity,

		    isnull(sum(returnArrivalTaxAmount),0) as returnArrivalTaxAmount,
		    isnull(sum(arrivalPresentBaseQuantity),0) as arrivalPresentBaseQuantity,

		    isnull(sum(" + SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "f2.idbaseunit", "f2.arrivalPresentBaseQuantity", "f2.arrivalPresentSubQuantity") + @"),0) as arrivalPresentSubQuantity,

		    isnull(sum(deliveryBaseQuantity),0) as deliveryBaseQuantity,

		    isnull(sum(" + SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "f2.idbaseunit", "f2.deliveryBaseQuantity", "f2.deliverySubQuantity") + @"),0) as deliverySubQuantity,

		    isnull(sum(deliveryTaxAmount),0) as deliveryTaxAmount,
		    isnull(sum(returnDeliveryBaseQuantity),0) as returnDeliveryBaseQuantity,

		    isnull(sum(" + SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "f2.idbaseunit", "f2.returnDeliveryBaseQuantity", "f2.returnDeliverySubQuantity") + @"),0) as returnDeliverySubQuantity,

		    isnull(sum(returnDeliveryTaxAmount),0) as returnDeliveryTaxAmount,
		    isnull(sum(deliveryPresentBaseQuantity),0) as deliveryPresentBaseQuantity,
		    isnull(sum(" + SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "f2.idbaseunit", "f2.deliveryPresentBaseQuantity", "f2.deliveryPresentSubQuantity") + @"),0) as deliveryPresentSubQuantity,
             {innerSelectSqlU}
              {marketingOrgan},f2.idMarketingOrgan
	        from
	        (
                select
                f2.idsubUnit,
                 isnull(f2.inventorybarcode,'')  inventoryBarCode,   
                f2.Quantity as arrivalQuantity,
		        0 as returnArrivalQuantity,
		        0 as arrivalPresentQuantity,
		        0 as deliveryQuantity,
		        0 as returnDeliveryQuantity,
		        0 as deliveryPresentQuantity,
		        f2.idunit as idunit,
                f2.idbaseunit as idbaseunit,

                f2.baseQuantity as arrivalBaseQuantity,
		        f2.subQuantity as arrivalSubQuantity,
		        f2.TaxAmount as arrivalTaxAmount,
		        0 as returnArrivalBaseQuantity,
		        0 as returnArrivalSubQuantity,
		        0 as returnArrivalTaxAmount,
		        0 as arrivalPresentBaseQuantity,
		        0 as arrivalPresentSubQuantity,
		        0 as deliveryBaseQuantity,
		        0 as deliverySubQuantity,
		        0 as deliveryTaxAmount,
		        0 as returnDeliveryBaseQuantity,
		        0 as returnDeliverySubQuantity,
		        0 as returnDeliveryTaxAmount,
		        0 as deliveryPresentBaseQuantity,
		        0 as deliveryPresentSubQuantity,
                {innerSelectSqlU}
                {marketingOrgan},f1.idMarketingOrgan
                from 
                    PU_PurchaseArrival_b f2
                    left join PU_PurchaseArrival f1 on f1.id=f2.idPurchaseArrivalDTO
                where  
                    --普通采购（与需求确认，不按照业务类型控制）
                    f2.quantity>0 and
                    f2.isPresent=0 and
                    {CommonWhereSql}
    	
	            union all

	            select
                f2.idsubUnit,
                  isnull(f2.inventorybarcode,'')  inventoryBarCode,   
                0 as arrivalQuantity,
		        f2.Quantity as returnArrivalQuantity,
		        0 as arrivalPresentQuantity,
		        0 as deliveryQuantity,
		        0 as returnDeliveryQuantity,
		        0 as deliveryPresentQuantity,
		        f2.idunit as idunit,
                f2.idbaseunit as idbaseunit,

                0 as arrivalBaseQuantity,
		        0 as arrivalSubQuantity,
		        0 as arrivalTaxAmount,
		        f2.baseQuantity as returnArrivalBaseQuantity,
		        f2.subQuantity as returnArrivalSubQuantity,
		        f2.TaxAmount as returnArrivalTaxAmount,
		        0 as arrivalPresentBaseQuantity,
		        0 as arrivalPresentSubQuantity,
		        0 as deliveryBaseQuantity,
		        0 as deliverySubQuantity,
		        0 as deliveryTaxAmount,
		        0 as returnDeliveryBaseQuantity,
		        0 as returnDeliverySubQuantity,
		        0 as returnDeliveryTaxAmount,
		        0 as deliveryPresentBaseQuantity,
		        0 as deliveryPresentSubQuantity,
		        {innerSelectSqlU}
                {marketingOrgan},f1.idMarketingOrgan
                from 
                    PU_PurchaseArrival_b f2
                    left join PU_PurchaseArrival f1 on f1.id=f2.idPurchaseArrivalDTO
                where  
                    --普通采购（与需求确认，不按照业务类型控制）
                    f2.quantity<0 and
                    f2.isPresent=0 and
                    {CommonWhereSql}

	            union all

	            select
                f2.idsubUnit,
                  isnull(f2.inventorybarcode,'')  inventoryBarCode,   
                0 as arrivalQuantity,
		        0 as returnArrivalQuantity,
		        f2.Quantity as arrivalPresentQuantity,
		        0 as deliveryQuantity,
		        0 as returnDeliveryQuantity,
		        0 as deliveryPresentQuantity,
		        f2.idunit as idunit,
                f2.idbaseunit as idbaseunit,

                0 as arrivalBaseQuantity,
		        0 as arrivalSubQuantity,
		        0 as arrivalTaxAmount,
		        0 as returnArrivalBaseQuantity,
		        0 as returnArrivalSubQuantity,
		        0 as returnArrivalTaxAmount,
		        f2.baseQuantity as arrivalPresentBaseQuantity,
		        f2.subQuantity as arrivalPresentSubQuantity,
		        0 as deliveryBaseQuantity,
		        0 as deliverySubQuantity,
		        0 as deliveryTaxAmount,
		        0 as returnDeliveryBaseQuantity,
		        0 as returnDeliverySubQuantity,
		        0 as returnDeliveryTaxAmount,
		        0 as deliveryPresentBaseQuantity,
		        0 as deliveryPresentSubQuantity,
		        {innerSelectSqlU}
                {marketingOrgan},f1.idMarketingOrgan
                from 
                    PU_PurchaseArrival_b f2
                    left join PU_PurchaseArrival f1 on f1.id=f2.idPurchaseArrivalDTO
                where  
                    --普通采购（与需求确认，不按照业务类型控制）
                    f2.isPresent=1 and
                    {CommonWhereSql}
	            union all

	            select
                f2.idsubUnit,
                  isnull(f2.inventorybarcode,'')  inventoryBarCode,   
                0 as arrivalQuantity,
		        0 as returnArrivalQuantity,
		        0 as arrivalPresentQuantity,
		        f2.Quantity as deliveryQuantity,
		        0 as returnDeliveryQuantity,
		        0 as deliveryPresentQuantity,
		        f2.idunit as idunit,
                f2.idbaseunit as idbaseunit,

                0 as arrivalBaseQuantity,
		        0 as arrivalSubQuantity,
		        0 as arrivalTaxAmount,
		        0 as returnArrivalBaseQuantity,
		        0 as returnArrivalSubQuantity,
		        0 as returnArrivalTaxAmount,
		        0 as arrivalPresentBaseQuantity,
		        0 as arrivalPresentSubQuantity,
		        f2.baseQuantity as deliveryBaseQuantity,
		        f2.subQuantity as deliverySubQuantity,
		        f2.TaxAmount as deliveryTaxAmount,
		        0 as returnDeliveryBaseQuantity,
		        0 as returnDeliverySubQuantity,
		        0 as returnDeliveryTaxAmount,
		        0 as deliveryPresentBaseQuantity,
		        0 as deliveryPresentSubQuantity,
		        {innerSelectSqlU}
                 {marketingOrgan},f1.idMarketingOrgan
                from 
                    SA_SaleDelivery_b f2
                    left join SA_SaleDelivery f1 on f1.id=f2.idSaleDeliveryDTO
                where  
                    --普通采购（与需求确认，不按照业务类型控制）
                    f2.quantity>0 and
                    f2.isPresent=0 and
                    {CommonWhereSql}

         ---------begin  数量》0
                 union all

	            select
                f2.idsubUnit,
                  isnull(f2.inventorybarcode,'')  inventoryBarCode,   
                0 as arrivalQuantity,
		        0 as returnArrivalQuantity,
		        0 as arrivalPresentQuantity,
		        f2.Quantity as deliveryQuantity,
		        0 as returnDeliveryQuantity,
		        0 as deliveryPresentQuantity,
		        f2.idunit as idunit,
                f2.idbaseunit as idbaseunit,

                0 as arrivalBaseQuantity,
		        0 as arrivalSubQuantity,
		        0 as arrivalTaxAmount,
		        0 as returnArrivalBaseQuantity,
		        0 as returnArrivalSubQuantity,
		        0 as returnArrivalTaxAmount,
		        0 as arrivalPresentBaseQuantity,
		        0 as arrivalPresentSubQuantity,
		        f2.baseQuantity as deliveryBaseQuantity,
		        f2.subQuantity as deliverySubQuantity,
		        f2.TaxAmount as deliveryTaxAmount,
		        0 as returnDeliveryBaseQuantity,
		        0 as returnDeliverySubQuantity,
		        0 as returnDeliveryTaxAmount,
		        0 as deliveryPresentBaseQuantity,
		        0 as deliveryPresentSubQuantity,
		        {innerRESelectSqlU}
                 {marketingOrgan},f1.idMarketingOrgan
                from 
                     RE_Retail_b f2
                    left join RE_Retail f1 on f1.id=f2.idRetailDTO
                    left join AA_DR_Store f3 on f3.id = f1.idstore
                where  
                    --普通采购（与需求确认，不按照业务类型控制）
                    f2.quantity>0 and
                    f2.isPresent=0 and
                    {RECommonWhereSql}

         -----------end


	            union all

	            select
                f2.idsubUnit,
                  isnull(f2.inventorybarcode,'')  inventoryBarCode,   
                0 as arrivalQuantity,
		        0 as returnArrivalQuantity,
		        0 as arrivalPresentQuantity,
		        0 as deliveryQuantity,
		        f2.Quantity as returnDeliveryQuantity,
		        0 as deliveryPresentQuantity,
		        f2.idunit as idunit,
                f2.idbaseunit as idbaseunit,

                0 as arrivalBaseQuantity,
		        0 as arrivalSubQuantity,
		        0 as arrivalTaxAmount,
		        0 as returnArrivalBaseQuantity,
		        0 as returnArrivalSubQuantity,
		        0 as returnArrivalTaxAmount,
		        0 as arrivalPresentBaseQuantity,
		        0 as arrivalPresentSubQuantity,
		        0 as deliveryBaseQuantity,
		        0 as deliverySubQuantity,
		        0 as deliveryTaxAmount,
		        f2.baseQuantity as returnDeliveryBaseQuantity,
		        f2.subQuantity as returnDeliverySubQuantity,
		        f2.TaxAmount as returnDeliveryTaxAmount,
		        0 as deliveryPresentBaseQuantity,
		        0 as deliveryPresentSubQuantity,
		        {innerSelectSqlU}
                {marketingOrgan},f1.idMarketingOrgan
                from 
                    SA_SaleDelivery_b f2
                    left join SA_SaleDelivery f1 on f1.id=f2.idSaleDeliveryDTO
                where  
                    --普通采购（与需求确认，不按照业务类型控制）
                    f2.quantity<0 and
                    f2.isPresent=0 and
                    {CommonWhereSql}
              --------------begin 
                union all

	            select
                f2.idsubUnit,
                  isnull(f2.inventorybarcode,'')  inventoryBarCode,   
                0 as arrivalQuantity,
		        0 as returnArrivalQuantity,
		        0 as arrivalPresentQuantity,
		        0 as deliveryQuantity,
		        f2.Quantity as returnDeliveryQuantity,
		        0 as deliveryPresentQuantity,
		        f2.idunit as idunit,
                f2.idbaseunit as idbaseunit,

                0 as arrivalBaseQuantity,
		        0 as arrivalSubQuantity,
		        0 as arrivalTaxAmount,
		        0 as returnArrivalBaseQuantity,
		        0 as returnArrivalSubQuantity,
		        0 as returnArrivalTaxAmount,
		        0 as arrivalPresentBaseQuantity,
		        0 as arrivalPresentSubQuantity,
		        0 as deliveryBaseQuantity,
		        0 as deliverySubQuantity,
		        0 as deliveryTaxAmount,
		        f2.baseQuantity as returnDeliveryBaseQuantity,
		        f2.subQuantity as returnDeliverySubQuantity,
		        f2.TaxAmount as returnDeliveryTaxAmount,
		        0 as deliveryPresentBaseQuantity,
		        0 as deliveryPresentSubQuantity,
		        {innerRESelectSqlU}
                 {marketingOrgan},f1.idMarketingOrgan
                from 
                     RE_Retail_b f2
                    left join RE_Retail f1 on f1.id=f2.idRetailDTO
                    left join AA_DR_Store f3 on f3.id = f1.idstore
                where  
                    --普通采购（与需求确认，不按照业务类型控制）
                    f2.quantity<0 and
                    f2.isPresent=0 and
                    {RECommonWhereSql}


              ----------------end
	            union all

	            select
                f2.idsubUnit,
                  isnull(f2.inventorybarcode,'')  inventoryBarCode,   
                0 as arrivalQuantity,
		        0 as returnArrivalQuantity,
		        0 as arrivalPresentQuantity,
		        0 as deliveryQuantity,
		        0 as returnDeliveryQuantity,
		        f2.Quantity as deliveryPresentQuantity,
		        f2.idunit as idunit,
                f2.idbaseunit as idbaseunit,

                0 as arrivalBaseQuantity,
		        0 as arrivalSubQuantity,
		        0 as arrivalTaxAmount,
		        0 as returnArrivalBaseQuantity,
		        0 as returnArrivalSubQuantity,
		        0 as returnArrivalTaxAmount,
		        0 as arrivalPresentBaseQuantity,
		        0 as arrivalPresentSubQuantity,
		        0 as deliveryBaseQuantity,
		        0 as deliverySubQuantity,
		        0 as deliveryTaxAmount,
		        0 as returnDeliveryBaseQuantity,
		        0 as returnDeliverySubQuantity,
		        0 as returnDeliveryTaxAmount,
		        f2.baseQuantity as deliveryPresentBaseQuantity,
		        f2.subQuantity as deliveryPresentSubQuantity,
		        {innerSelectSqlU}
                 {marketingOrgan},f1.idMarketingOrgan
                from 
                    SA_SaleDelivery_b f2
                    left join SA_SaleDelivery f1 on f1.id=f2.idSaleDeliveryDTO
                where  
                    --普通采购（与需求确认，不按照业务类型控制）
                    f2.isPresent=1 and
                    {CommonWhereSql}

             ------------begin 零售赠品
               union all

	            select
                f2.idsubUnit,
                  isnull(f2.inventorybarcode,'')  inventoryBarCode,   
                0 as arrivalQuantity,
		        0 as returnArrivalQuantity,
		        0 as arrivalPresentQuantity,
		        0 as deliveryQuantity,
		        0 as returnDeliveryQuantity,
		        f2.Quantity as deliveryPresentQuantity,
		        f2.idunit as idunit,
                f2.idbaseunit as idbaseunit,

                0 as arrivalBaseQuantity,
		        0 as arrivalSubQuantity,
		        0 as arrivalTaxAmount,
		        0 as returnArrivalBaseQuantity,
		        0 as returnArrivalSubQuantity,
		        0 as returnArrivalTaxAmount,
		        0 as arrivalPresentBaseQuantity,
		        0 as arrivalPresentSubQuantity,
		        0 as deliveryBaseQuantity,
		        0 as deliverySubQuantity,
		        0 as deliveryTaxAmount,
		        0 as returnDeliveryBaseQuantity,
		        0 as returnDeliverySubQuantity,
		        0 as returnDeliveryTaxAmount,
		        f2.baseQuantity as deliveryPresentBaseQuantity,
		        f2.subQuantity as deliveryPresentSubQuantity,
		        {innerRESelectSqlU}
                {marketingOrgan},f1.idMarketingOrgan
                from 
                    RE_Retail_b f2
                    left join RE_Retail f1 on f1.id=f2.idRetailDTO
                    left join AA_DR_Store f3 on f3.id = f1.idstore
                where  
                    --普通采购（与需求确认，不按照业务类型控制）
                    f2.isPresent=1 and
                    {RECommonWhereSql}
             -------------end
	        ) as f2
            left join AA_Unit Unit on f2.idunit=Unit.id
	        left join AA_Inventory Inventory on f2.idinventory=Inventory.id
            left join AA_Unit stockUnit on Inventory.idUnitByStock=stockUnit.id 
	        left join AA_Unit SubUnit on Inventory.idUnitByStock=SubUnit.id
            left join AA_Unit BaseUnit on f2.idbaseunit=BaseUnit.id
            left join aa_inventoryunitprice  as  ReportSubunitPrice on  ReportSubunitPrice.idunit =inventory." + SCMHelper.GetSubUnit(sqlContext, DefaultUnit) + @" and inventory.id=ReportSubunitPrice.idinventory
	        group by 
		    {innerSelectSqlGroup}
            {inventoryBarCode},f2.inventorybarcode
            {marketingOrgan},f2.idMarketingOrgan
            ) as SA_PU on
	        {innerWhereSql}
             left join AA_Unit subUnit on SA_PU.idsubUnit=subUnit.id ";


            //T+没有退库单，先判断有无其他类型出库单，再按部门设置去掉或保留零售、、
            //15 采购与销售库存汇总表 （公共的部分）

            //库存sql
            StringBuilder StockSQL = new StringBuilder();
            // ST unions five row sources with one column layout. They are ST_RDDetail movements
            // summed as arrival minus dispatch, inbound and outbound cost-adjustment vouchers of
            // two fixed types, opening rows chosen by the period condition, and dispatch cost from
            // records of three fixed types. Each source fills only its own measures and sets the
            // rest to 0, and the outer query sums them per key. For example, arrivals of 10 and
            // dispatches of 4 on one key give stockBaseQuantity 6.
            StockSQL.Append(@"
            left join
	        (
            select  
            sum(stockBaseQuantity)             stockBaseQuantity,
            sum(stockSubQuantity)              stockSubQuantity,
            sum(stockTaxAmount)                stockTaxAmount ,
            sum(periodBaseQuantity)            periodBaseQuantity,
            sum(periodSubQuantity)             periodSubQuantity,
            sum(periodAmount)                  periodAmount,
            sum(disPatchCost)                  disPatchCost,
            sum(inAdjustAmount)                inAdjustAmount,
            sum(outAdjustAmount)               outAdjustAmount,
            SUM( DispatchBaseQuantity)         dispatchBaseQuantity,-- 出库主数量
            SUM( DispatchSubQuantity)         dispatchSubQuantity, --出库辅数量
            null                               InOutBalance,
            null                               grossProfit,
            null                               grossProfitRate,
             {hasInventoryBarGroup} null        inventoryBarCode,   

            {innerSelectSqlU}   
            {marketingOrgan},f2.idMarketingOrgan        
            from
			( select
                --期初+入库-出库+入调整单金额-出库调整单+回冲单金额
                sum(isnull(f2.ArrivalBaseQuantity,0)-isnull(f2.DispatchBaseQuantity,0)) as stockBaseQuantity, 
	            sum(isnull(" + SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "f2.idbaseunit", "f2.ArrivalBaseQuantity", "f2.ArrivalSubQuantity") + @",0)
                    -isnull(" + SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "f2.idbaseunit", "f2.DispatchBaseQuantity", "f2.DispatchSubQuantity") + @",0)) as stockSubQuantity,
	            sum(isnull(f2.ArrivalAmount,0)-isnull(f2.DispatchAmount,0)) as stockTaxAmount, 
	            0 as periodBaseQuantity,
	            0 as periodSubQuantity,
	            0 as periodAmount,
	            0 as disPatchCost,
	            0 as inAdjustAmount,
	            0 as outAdjustAmount, 
                0 as InOutBalance,
                0 as grossProfit,
	            0 as grossProfitRate,
                sum(isnull(f2.DispatchBaseQuantity,0)) as DispatchBaseQuantity, --出库主数量
	             isnull(sum(" + SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "f2.idbaseunit", "f2.DispatchBaseQuantity", "f2.DispatchSubQuantity") + @"),0) as DispatchSubQuantity,  --出库辅数量
	             
	            {innerSelectSqlU} 
                {marketingOrgan},f2.idMarketingOrgan         	        
                from ST_RDDetail f2
                Inner join AA_Inventory Inventory on f2.idinventory=Inventory.id
                left join aa_inventoryunitprice  as  ReportSubunitPrice on  ReportSubunitPrice.idunit =inventory." + SCMHelper.GetSubUnit(sqlContext, DefaultUnit) + @" and inventory.id=ReportSubunitPrice.idinventory
                left join AA_Unit BaseUnit on f2.idbaseunit=BaseUnit.id
                where  
                {CommonWhereSqlStock}
	            group by 
		        {innerSelectSqlGroup}            
                {marketingOrgan},f2.idMarketingOrgan        
                union all
              
              select
                --入库调整单
                0 as stockBaseQuantity, 
	            0 as stockSubQuantity,
	            0 as stockTaxAmount, 
	            0 as periodBaseQuantity,
	            0 as periodSubQuantity,
	            0 as periodAmount,
	            0 as disPatchCost,
	            sum(isnull(f2.ArrivalAmount,0)) as inAdjustAmount,
	            0 as outAdjustAmount, 
	            0 as InOutBalance,
                0 as grossProfit,
	            0 as grossProfitRate,
                 0 as dispatchBaseQuantity, --出库主数量
	            0 as dispatchSubQuantity,  --出库辅数量
	            {innerSelectSqlU}  	
                {marketingOrgan},f2.idMarketingOrgan                
                from (
                            select    
                            voucher.voucherdate,
							voucher.voucherState,
							detail.idinventory,
							detail.idProject,
							detail.batch,
							null as expiryDate,
							null as productionDate,
							null as saleOrderCode,
							detail.idwarehouse,
							detail.amount AS ArrivalAmount
						    {detailfreeitem}
                            ,voucher.idMarketingOrgan  
                   from     ST_AdjustCostVoucher voucher,ST_AdjustCostVoucher_b detail
                   where  detail.idAdjustCostVoucherDTO =voucher.id
                   and  voucher.idvouchertype='F20C24F5-8559-419F-9C14-1C9FF7F01E28'
                ) f2

                where  
                {CommonWhereSqlStockForDate} {inAdjustVoucherWhereSql} {CommonSTWarehouseSql}
	            group by 
		        {innerSelectSqlGroup}        
		         {marketingOrgan},f2.idMarketingOrgan  
		        union all
              
                select
                --出库调整单
                0 as stockBaseQuantity, 
	            0 as stockSubQuantity,
	            0 as stockTaxAmount, 
	            0 as periodBaseQuantity,
	            0 as periodSubQuantity,
	            0 as periodAmount,
	            0 as disPatchCost,
	            0 as inAdjustAmount,
	            sum(isnull(f2.DispatchAmount,0)) as outAdjustAmount, 
	            0 as InOutBalance,
	            0 as grossProfit,
	            0 as grossProfitRate, 
                 0 as dispatchBaseQuantity, --出库主数量
	            0 as dispatchSubQuantity,  --出库辅数量 
	            {innerSelectSqlU}  
                 {marketingOrgan},f2.idMarketingOrgan  	        
                 from (
                            select    
                            voucher.voucherdate,
							voucher.voucherState,
							detail.idinventory,
							detail.idProject,
							detail.batch,
							null as expiryDate,
                            null as productionDate,
							null as saleOrderCode,
							detail.idwarehouse,
							detail.amount AS DispatchAmount
						   {detailfreeitem}
                             ,voucher.idMarketingOrgan  
                   from     ST_AdjustCostVoucher voucher,ST_AdjustCostVoucher_b detail
                   where  detail.idAdjustCostVoucherDTO =voucher.id
                   and  voucher.idvouchertype='145FE0D6-1939-4EA4-8FCC-31C6C2C1BBA0'
                ) f2

                where  
                {CommonWhereSqlStockForDate} {outAdjustVoucherWhere} {CommonSTWarehouseSql}
	            group by 
		        {innerSelectSqlGroup}     
		         {marketingOrgan},f2.idMarketingOrgan  
		        union all
              
                select
                --库存期初数量，库存期初金额
                0 as stockBaseQuantity, 
	            0 as stockSubQuantity,
	            0 as stockTaxAmount, 
	            sum(isnull(f2.ArrivalBaseQuantity,0)-isnull(f2.DispatchBaseQuantity,0)) as periodBaseQuantity,
	            sum(" + SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "f2.idbaseunit", "isnull(f2.ArrivalBaseQuantity,0)-isnull(f2.DispatchBaseQuantity,0)", "isnull(f2.ArrivalSubQuantity,0)-isnull(f2.DispatchSubQuantity,0)") + @") as periodSubQuantity,
	            sum(isnull(f2.ArrivalAmount,0)-isnull(f2.DispatchAmount,0)) as periodAmount,
	            0 as disPatchCost,
	            0 as inAdjustAmount,
	            0 as outAdjustAmount, 
	            0 as InOutBalance,
	            0 as grossProfit,
	            0 as grossProfitRate,  
                 0 as dispatchBaseQuantity, --出库主数量
	            0 as dispatchSubQuantity,  --出库辅数量
	            {innerSelectSqlU}  
                {marketingOrgan},f2.idMarketingOrgan  	        
                from ST_RDDetail f2
                Inner join AA_Inventory Inventory on f2.idinventory=Inventory.id
                left join aa_inventoryunitprice  as  ReportSubunitPrice on  ReportSubunitPrice.idunit =inventory." + SCMHelper.GetSubUnit(sqlContext, DefaultUnit) + @" and inventory.id=ReportSubunitPrice.idinventory
                left join AA_Unit BaseUnit on f2.idbaseunit=BaseUnit.id

                where  
                {CommonWhereSqlStockPeriod} {CommonSTWarehouseSql}
	            group by 
		        {innerSelectSqlGroup} 
                 {marketingOrgan},f2.idMarketingOrgan   
		        
		         union all
		         
                select
                --出库成本
                0 as stockBaseQuantity, 
	            0 as stockSubQuantity,
	            0 as stockTaxAmount, 
	            0 as periodBaseQuantity,
	            0 as periodSubQuantity,
	            0 as periodAmount,
	            sum(isnull(f2.DispatchAmount,0))  as disPatchCost,
	            0 as inAdjustAmount,
	            0 as outAdjustAmount, 
	            0 as InOutBalance,
	            0 as grossProfit,
	            0 as grossProfitRate, 
                0 as dispatchBaseQuantity, --出库主数量
	             0 as dispatchSubQuantity,  --出库辅数量 
	            {innerSelectSqlU}  
                {marketingOrgan},f2.idMarketingOrgan  	        
                from ST_RDDetail f2
                LEFT JOIN ST_RDRecord HEADER ON HEADER.id= F2.IDRDRecord 
                where  HEADER.idvouchertype in ('BB007F33-C0F0-4A19-8588-1E0E314D1F56','EB475F0D-3379-4568-BB37-77877E830594','CE55890B-19DE-45B7-969D-99CAEB47A050') and
                {CommonWhereSqlStockForDate} {CommonSTWarehouseSql} 
	            group by 
		        {innerSelectSqlGroup}   
                 {marketingOrgan},f2.idMarketingOrgan   
		              

               )as f2
               group  by
                {innerSelectSqlGroup}   
                 {marketingOrgan},f2.idMarketingOrgan  
                
                         

            ) as ST on
	        {innerWhereSqlStock}");


 
            //共用的部分
            StringBuilder filterSql = new StringBuilder();
            // CommanTable is the distinct set of grouping keys found in purchase, sale and retail
            // lines. SA_PU and ST are left-joined onto it, so a key whose only activity is stock
            // movement produces no report row.
            filterSql.Append(@"
            /*采购、销售、库存的公共表*/
            from
            (
                select
                distinct
                {innerSelectSqlU},
                 {marketingOrgan} f2.idMarketingOrgan,
                 --f2.idproject,                                
                 f2.idbaseunit        
                 {hasInventoryBarGroup},isnull(f2.inventorybarcode,'') as InventoryBarcode



                from (
                /*采购*/
                select 
                ");


            // The warehouse column must match the outer {innerSelectSqlU}, which starts with
            // f2.idwarehouse exactly when this flag is set.
            if (Convert.ToBoolean(options["hasWarehouseGroup"]))
            {
                filterSql.Append(@"
                f2.idwarehouse,						            --仓库");
            }

            // UNION matches columns by position, so the purchase, sale and retail branches must
            // list their columns in the same order. Tokens such as {freeitemSelect} and {batch}
            // expand the same way in each branch.
            filterSql.Append(@"
                f2.idinventory						            --存货
                {freeitemSelect}

               
                {batch},isnull(f2.batch,'') batch
                {expiryDate},isnull(f2.expiryDate,'') expiryDate
                {productionDate},isnull(f2.productionDate,'') productionDate
                {saleOrderCode},isnull(f2.saleOrderCode,'') saleOrderCode
                {marketingOrgan},f1.idMarketingOrgan 
                ,f2.idbaseunit as idbaseunit,					--主单位
                f2.idsubunit as idsubunit,						--辅单位
                {f2.idproject as idproject,}                       --项目
                isnull(f2.inventorybarcode,'') as InventoryBarcode
                from 
                PU_PurchaseArrival_b f2
                left join PU_PurchaseArrival f1 on f1.id=f2.idPurchaseArrivalDTO
                where 
                (({hasUnAudit}=0 and f1.voucherState<>'D6C5E975-900D-40D3-AEF0-5D189D230FB1') or ({hasUnAudit}=1))");


            // The purchase-header date window follows the same four begin/end cases as
            // WhereBetweenDates.
            if (options["voucherDateBeginValue"] != "" && options["voucherDateEndValue"] != "")
            {
                filterSql.Append(@" and
                        (f1.voucherdate>='{voucherDateBeginValue}' and f1.voucherdate<='{voucherDateEndValue}' and f1.voucherdate>='{SystemBeginDate}')");
            }
            else
            if (options["voucherDateBeginValue"] == "" && options["voucherDateEndValue"] == "")
            {
                filterSql.Append(@" and
                        (f1.voucherdate>='{SystemBeginDate}')");
            }
            else
            if (options["voucherDateBeginValue"] != "" && options["voucherDateEndValue"] == "")
            {
                filterSql.Append(@" and
                        (f1.voucherdate>='{voucherDateBeginValue}' and f1.voucherdate>='{SystemBeginDate}')");
            }
            else
            if (options["voucherDateBeginValue"] == "" && options["voucherDateEndValue"] != "")
            {
                filterSql.Append(@" and
                        (f1.voucherdate<='{voucherDateEndValue}' and f1.voucherdate>='{SystemBeginDate}')");
            }

            // The department key always exists, because getSearchAndGroupOptions adds it. When its
            // value is empty, this clause contains 'in ()', which is rewritten to 1=1 near the end
            // of GetReportSql.
            if (options.ContainsKey("department"))
            {
                filterSql.Append(@" and
                        (f1.iddepartment in (select IDSon from AA_ParentDepartment where IDParent in ({department}))
                         or  isnull(f1.iddepartment,'00000000-0000-0000-0000-000000000000')='00000000-0000-0000-0000-000000000000') ");
            }

            // A null warehouse value, which comes from an empty plan entry, leaves CommanTable
            // without a warehouse filter.
            if (options.ContainsKey("warehouse") && options["warehouse"] != null)
            {
                filterSql.Append(@" and
                    f2.idwarehouse in ({warehouse})");
            }


            // inventoryWhere is either a single space or an exists test on
            // AA_Inventory.IsLaborCost, chosen from the IsLaborCost option.
            filterSql.Append(expiryDate).Append(batch).Append(saleOrderCode).Append(project).Append(sbMarketingOrgan).Append(options["inventoryWhere"]);
            // Permission clauses follow the other filters. Both reference f2 columns, which the
            // purchase and sale branches provide.
            filterSql.Append(this.WarehouseDateAuthSql);
            filterSql.Append(this.ProjectDateAuthSql);

            // Plain UNION removes duplicate rows between the purchase, sale and retail branches,
            // and the outer DISTINCT then reduces the keys again.
            filterSql.Append(@"
                union 

                /*销售*/
                select");

            if (Convert.ToBoolean(options["hasWarehouseGroup"]))
            {
                filterSql.Append(@"
                f2.idwarehouse,						            --仓库");
            }

            filterSql.Append(@"
                f2.idinventory					            --存货
                {freeitemSelect}
                {batch},isnull(f2.batch,'') batch
                {expiryDate},isnull(f2.expiryDate,'') expiryDate
                {productionDate},isnull(f2.productionDate,'') productionDate
                {saleOrderCode},isnull(f2.saleOrderCode,'') saleOrderCode
                {marketingOrgan},f1.idMarketingOrgan  
                ,f2.idbaseunit as idbaseunit,					--主单位
                f2.idsubunit as idsubunit, 						--辅单位
                {f2.idproject as idproject,}                       --项目
                 isnull(f2.inventorybarcode,'')  as InventoryBarcode
                from SA_SaleDelivery_b f2
                left join SA_SaleDelivery f1 on f1.id=f2.idSaleDeliveryDTO
                where 
                (({hasUnAudit}=0 and f1.voucherState<>'D6C5E975-900D-40D3-AEF0-5D189D230FB1') or ({hasUnAudit}=1))");


            // The sale branch repeats the purchase date, department and warehouse filters against
            // sale headers and lines.
            if (options["voucherDateBeginValue"] != "" && options["voucherDateEndValue"] != "")
            {
                filterSql.Append(@" and
                        (f1.voucherdate>='{voucherDateBeginValue}' and f1.voucherdate<='{voucherDateEndValue}' and f1.voucherdate>='{SystemBeginDate}')");
            }
            else
            if (options["voucherDateBeginValue"] == "" && options["voucherDateEndValue"] == "")
            {
                filterSql.Append(@" and
                        (f1.voucherdate>='{SystemBeginDate}')");
            }
            else
            if (options["voucherDateBeginValue"] != "" && options["voucherDateEndValue"] == "")
            {
                filterSql.Append(@" and
                        (f1.voucherdate>='{voucherDateBeginValue}' and f1.voucherdate>='{SystemBeginDate}')");
            }
            else
            if (options["voucherDateBeginValue"] == "" && options["voucherDateEndValue"] != "")
            {
                filterSql.Append(@" and
                        (f1.voucherdate<='{voucherDateEndValue}' and f1.voucherdate>='{SystemBeginDate}')");
            }

            if (options.ContainsKey("department"))
            {
                filterSql.Append(@" and
                        (f1.iddepartment in (select IDSon from AA_ParentDepartment where IDParent in ({department}))
                         or  isnull(f1.iddepartment,'00000000-0000-0000-0000-000000000000')='00000000-0000-0000-0000-000000000000') ");
            }

            if (options.ContainsKey("warehouse") && options["warehouse"] != null)
            {
                filterSql.Append(@" and
                    f2.idwarehouse in ({warehouse})");
            }



            filterSql.Append(expiryDate).Append(batch).Append(saleOrderCode).Append(project).Append(sbMarketingOrgan).Append(options["inventoryWhere"]);
            filterSql.Append(this.WarehouseDateAuthSql);
            filterSql.Append(this.ProjectDateAuthSql);

            filterSql.Append(@"
                union 

                /*零售*/
                select");

            // Retail lines take their warehouse from the store joined as f3.
            if (Convert.ToBoolean(options["hasWarehouseGroup"]))
            {
                filterSql.Append(@"
                f3.idwarehouse  idwarehouse,				--仓库");
            }


            filterSql.Append(@"
                f2.idinventory						            --存货
               {freeitemSelect}
                {batch},isnull(f2.batch,'') batch
                {expiryDate},isnull(f2.expiryDate,'') expiryDate
                {productionDate},isnull(f2.productionDate,'') productionDate
                {saleOrderCode},     '' saleOrderCode
                {marketingOrgan},f1.idMarketingOrgan
                ,f2.idbaseunit as idbaseunit,					--主单位
                f2.idsubunit as idsubunit, 						--辅单位
                {null as idproject,}                       --项目
                 isnull(f2.inventorybarcode,'')  as InventoryBarcode
               from RE_Retail_b f2
                left join RE_Retail f1 on f1.id=f2.idRetailDTO
                left join AA_DR_Store f3 on f3.id = f1.idstore
                where 
                (({hasUnAudit}=0 and f1.voucherState<>'D6C5E975-900D-40D3-AEF0-5D189D230FB1') or ({hasUnAudit}=1))");



            // Retail headers use the same date window as purchases and sales.
            if (options["voucherDateBeginValue"] != "" && options["voucherDateEndValue"] != "")
            {
                filterSql.Append(@" and
                        (f1.voucherdate>='{voucherDateBeginValue}' and f1.voucherdate<='{voucherDateEndValue}' and f1.voucherdate>='{SystemBeginDate}')");
            }
            else
            if (options["voucherDateBeginValue"] == "" && options["voucherDateEndValue"] == "")
            {
                filterSql.Append(@" and
                        (f1.voucherdate>='{SystemBeginDate}')");
            }
            else
            if (options["voucherDateBeginValue"] != "" && options["voucherDateEndValue"] == "")
            {
                filterSql.Append(@" and
                        (f1.voucherdate>='{voucherDateBeginValue}' and f1.voucherdate>='{SystemBeginDate}')");
            }
            else
            if (options["voucherDateBeginValue"] == "" && options["voucherDateEndValue"] != "")
            {
                filterSql.Append(@" and
                        (f1.voucherdate<='{voucherDateEndValue}' and f1.voucherdate>='{SystemBeginDate}')");
            }



            if (options.ContainsKey("warehouse") && options["warehouse"] != null)
            {
                filterSql.Append(@" and
                    f3.idwarehouse in ({warehouse})");
            }

            // Retail gets no sale-order, project or permission filters. Its branch emits '' and
            // null for those columns.
            filterSql.Append(expiryDate).Append(batch).Append(sbMarketingOrgan).Append(options["inventoryWhere"]);

            // Closes the union and exposes the keys as CommanTable. The inventory join here exists
            // only inside the derived table.
            filterSql.AppendLine(@"    
            ) as f2
		    left join AA_Inventory inventory on f2.idinventory=inventory.id   
            )AS CommanTable");


            // Outer select starts with the grouping columns built above. The comment markers
            // embedded in those fragments become SQL comments in the final text.
            sb.AppendLine(groupbyfields);

            //分类
            sb.AppendLine(ReportSqlBuilder.SqlCategoryOfDefine("inventory", UserDefineSourceType.Inventory, true));

            //采购
            sb.Append(@"
            /*采购*/
            SA_PU.arrivalBaseQuantity,					--进货数量(主单位)
            SA_PU.arrivalSubQuantity,					--进货数量(辅单位)
            SA_PU.arrivalTaxAmount,					    --进货金额
            SA_PU.returnArrivalBaseQuantity,		    --退货数量(主单位)
            SA_PU.returnArrivalSubQuantity,				--退货数量(辅单位)
            SA_PU.returnArrivalTaxAmount,				--退货金额
            SA_PU.arrivalPresentBaseQuantity,			--赠品数量(主单位)
            SA_PU.arrivalPresentSubQuantity,			--赠品数量(辅单位)

            /*销售*/
            SA_PU.deliveryBaseQuantity,					--进货数量(主单位)
            SA_PU.deliverySubQuantity,					--进货数量(辅单位)
            SA_PU.deliveryTaxAmount,					--进货金额
            SA_PU.returnDeliveryBaseQuantity,			--退货数量(主单位)
            SA_PU.returnDeliverySubQuantity,			--退货数量(辅单位)
            SA_PU.returnDeliveryTaxAmount,				--退货金额
            SA_PU.deliveryPresentBaseQuantity,			--赠品数量(主单位)
            SA_PU.deliveryPresentSubQuantity,			--赠品数量(辅单位)

	        /*库存*/
	        ST.stockBaseQuantity,					    --库存数量(主单位)
            ST.stockSubQuantity,					    --库存数量(辅单位)
            ST.stockTaxAmount,						    --库存金额
            ST.periodBaseQuantity,                      --期初数量(主单位)
            ST.periodSubQuantity,                       --期初数量(辅单位)
            ST.periodAmount,                            --期初金额
            ST.dispatchBaseQuantity,
            ST.dispatchSubQuantity,
            ST.disPatchCost,                             --出库成本
            ST.inAdjustAmount,                           --入库调整金额
            ST.outAdjustAmount,                          --出库调整金额
            null   InOutBalance,                         --进销差额
            CAST(0.00 as decimal(22,8))  grossProfit,                          --毛利
            --null  grossProfitRate                     --毛利比重
		    CAST(0.00 as decimal(22,8)) grossProfitRate									
");

            // '{innerSelectSql}' cannot match '{innerSelectSqlU}' or '{innerSelectSqlGroup}',
            // because its closing brace follows 'Sql'. The three tokens therefore stay independent
            // whatever the replacement order.
            if (Convert.ToBoolean(options["hasWarehouseGroup"]))
            {
                filterSql = filterSql.Replace("{innerSelectSql}", StockInnerSelectSql.ToString()).Replace("{innerSelectSqlU}", StockInnerSelectSqlU.ToString()).Replace("{innerRESelectSqlU}", StockInnerRESelectSqlU.ToString());
            }
            else
            {
                filterSql = filterSql.Replace("{innerSelectSql}", innerSelectSql.ToString()).Replace("{innerSelectSqlU}", innerSelectSqlU.ToString());
            }

            if (Convert.ToBoolean(options["hasWarehouseGroup"]))
            {
                // GROUP BY cannot take column aliases, so the group copy swaps {f2freeitem} for
                // {f2freeitemGroup}. For slot 2, the select gets ' ,isnull(f2.freeitem2,'') as
                // freeItem2' and the group list gets ' ,isnull(f2.freeitem2,'')'.
                filterSql = filterSql.Replace("{innerSelectSqlGroup}", StockInnerSelectSql.ToString().Replace("{f2freeitem}","{f2freeitemGroup}"));
            }
            else
            {
                filterSql = filterSql.Replace("{innerSelectSqlGroup}", innerSelectSql.ToString().Replace("{f2freeitem}", "{f2freeitemGroup}"));
            }

            // Only the date, department, audit, warehouse and start-date tokens are filled in
            // filterSql here. The grouping and free-item tokens are left for the later passes over
            // sb, which cover CommanTable, SA_PU and StockSQL together. The end date gets '
            // 23:59:59'.
            sb.Append(filterSql.Replace("{voucherDateBeginValue}", options["voucherDateBeginValue"].Replace("'", "''"))
                          .Replace("{voucherDateEndValue}", options["voucherDateEndValue"].Replace("'", "''") + " 23:59:59")
                          .Replace("{department}", (options["department"]))
                          .Replace("{hasUnAudit}", options["hasUnAudit"])
                          .Replace("{warehouse}", (options["warehouse"]))
                          .Replace("{SystemBeginDate}", (options["SystemBeginDate"])));

            //分组后的关联语句
            if (Convert.ToBoolean(options["hasWarehouseGroup"]))
            {
                // The warehouse join is added only under warehouse grouping, matching the
                // warehouse columns chosen at the top of the method.
                sb.AppendLine(@"
                left join AA_Warehouse warehouse on CommanTable.idwarehouse=warehouse.id			        --仓库");
            }

            // Inventory, base unit and brand joins are always present. The brand name comes from
            // eap_EnumItem through inventory.productInfo.
            sb.AppendLine(@"
                left join AA_Inventory inventory on CommanTable.idinventory=inventory.Id			        --存货
                left join AA_Unit baseUnit on CommanTable.idbaseunit=baseUnit.id 				            --主单位
                left join eap_EnumItem Brand on inventory.productInfo=Brand.id                              --品牌
               ");

            if (Convert.ToBoolean(options["hasProjectGroup"]))
            {
                // Adds the project join used by the IDProject and Project columns.
                sb.AppendLine(@"left join AA_Project Project on CommanTable.idproject=Project.id  --项目");
            }

            if (Convert.ToBoolean(options["hasMarketingOrganGroup"]))
            {
                // AA_MarketingOrgan_Ext supplies the per-level id, name and code columns that the
                // organisation grouping selects.
                sb.AppendLine(@" left join AA_MarketingOrgan_Ext as CommanTable_MarketingOrgan on CommanTable_MarketingOrgan.id=CommanTable.idMarketingOrgan");
            }

            if (Convert.ToBoolean(options["isInventoryClass"]))
            {
                // Multi-level class grouping reads the _lev columns from the _Ext view. Otherwise
                // the plain class table supplies a single id and name.
                sb.AppendLine(@"
                left join AA_InventoryClass_Ext inventoryClass on inventory.idinventoryClass=inventoryClass.Id ");
            }
            else
            {
                sb.AppendLine(@"
                left join AA_InventoryClass inventoryClass on inventory.idinventoryClass=inventoryClass.Id ");
            }


            if (Convert.ToBoolean(options["hasProjectClassGroup"]))
            {
                // Class grouping needs the Project alias, but it may already exist from project
                // grouping. A second join with the same alias would make the query fail, so the
                // join is added only if the text is not already in sb.
                if (!sb.ToString().Contains(@"left join AA_Project Project on CommanTable.idproject=Project.id"))
                {
                    sb.AppendLine(@"left join AA_Project Project on CommanTable.idproject=Project.id  --项目");
                }
                sb.AppendLine(@"
                left join AA_ProjectClass_Ext Project_ProjectClass on Project.idClass=Project_ProjectClass.Id ");
            }

            //采购
            if (Convert.ToBoolean(options["hasWarehouseGroup"]))
            {
                // SA_PU unions purchase arrivals, sale deliveries and retail lines. Each row is
                // split by quantity sign and isPresent into exactly one of six measure groups:
                // arrival, arrival return, arrival gift, delivery, delivery return and delivery
                // gift, with zeros elsewhere. Retail rows use the retail key list and the retail
                // filter. The warehouse-aware variants are substituted here.
                SA_PU = SA_PU.Replace("{innerSelectSql}", StockInnerSelectSql.ToString()).Replace("{CommonWhereSql}", WhereBetweenDates.ToString()).Replace("{RECommonWhereSql}", tmp.ToString()).Replace("{innerWhereSql}", BetweenCommonSql.ToString()).Replace("{innerSelectSqlU}", StockInnerSelectSqlU.ToString()).Replace("{innerRESelectSqlU}", StockInnerRESelectSqlU.ToString());
                // Maps each StockSQL token to its condition set. Stock balances use
                // WherePeriodBetweenDates, opening rows use WhereBetweenDatesWarehouse, and
                // adjustment and dispatch-cost rows use WherePeriodBetweenDates2 plus the voucher
                // and shared warehouse filters.
                StockSQL = StockSQL.Replace("{innerSelectSql}", StockInnerSelectSql.ToString()).Replace("{CommonWhereSqlStock}", WherePeriodBetweenDates.ToString()).Replace("{innerWhereSqlStock}", StockCommonSql.ToString()).Replace("{innerSelectSqlU}", StockInnerSelectSqlU.ToString()).Replace("{CommonWhereSqlStockPeriod}", WhereBetweenDatesWarehouse.ToString()).Replace("{CommonWhereSqlStockForDate}", WherePeriodBetweenDates2.ToString()).Replace("{inAdjustVoucherWhereSql}", inAdjustVoucherWhereSql.ToString()).Replace("{outAdjustVoucherWhere}", outAdjustVoucherWhere.ToString()).Replace("{CommonSTWarehouseSql}", CommonSTWarehouseSql.ToString());
            }
            else
            {
                // Without warehouse grouping, the join conditions are the plain selectSaleSql and
                // selectStockSql, so SA_PU and ST match CommanTable without comparing warehouses.
                SA_PU = SA_PU.Replace("{innerSelectSql}", innerSelectSql.ToString()).Replace("{CommonWhereSql}", WhereBetweenDates.ToString()).Replace("{RECommonWhereSql}", tmp.ToString()).Replace("{innerWhereSql}", selectSaleSql.ToString()).Replace("{innerSelectSqlU}", innerSelectSqlU.ToString()).Replace("{innerRESelectSqlU}", innerRESelectSqlU.ToString());
                StockSQL = StockSQL.Replace("{innerSelectSql}", innerSelectSql.ToString()).Replace("{CommonWhereSqlStock}", WherePeriodBetweenDates.ToString()).Replace("{innerWhereSqlStock}", selectStockSql.ToString()).Replace("{innerSelectSqlU}", innerSelectSqlU.ToString()).Replace("{CommonWhereSqlStockPeriod}", WhereBetweenDatesWarehouse.ToString()).Replace("{CommonWhereSqlStockForDate}", WherePeriodBetweenDates2.ToString()).Replace("{inAdjustVoucherWhereSql}", inAdjustVoucherWhereSql.ToString()).Replace("{outAdjustVoucherWhere}", outAdjustVoucherWhere.ToString()).Replace("{CommonSTWarehouseSql}", CommonSTWarehouseSql.ToString());

            }
            //采购分组后的where语句
            if (Convert.ToBoolean(options["hasWarehouseGroup"]))
            {
                // Group lists are substituted after the select lists, using the alias-free
                // free-item token for the same reason as in filterSql.
                SA_PU = SA_PU.Replace("{innerSelectSqlGroup}", StockInnerSelectSql.ToString().Replace("{f2freeitem}", "{f2freeitemGroup}"));

                StockSQL = StockSQL.Replace("{innerSelectSqlGroup}", StockInnerSelectSql.ToString().Replace("{f2freeitem}", "{f2freeitemGroup}"));
            }
            else
            {
                SA_PU = SA_PU.Replace("{innerSelectSqlGroup}", innerSelectSql.ToString().Replace("{f2freeitem}","{f2freeitemGroup}"));
                StockSQL = StockSQL.Replace("{innerSelectSqlGroup}", innerSelectSql.ToString().Replace("{f2freeitem}", "{f2freeitemGroup}"));

            }


            // SA_PU is appended first and StockSQL after it, each as a left join onto CommanTable.
            // Their date and filter tokens are filled the same way as in filterSql.
            sb.Append(SA_PU.Replace("{voucherDateBeginValue}", options["voucherDateBeginValue"].Replace("'", "''"))
                          .Replace("{voucherDateEndValue}", options["voucherDateEndValue"].Replace("'", "''") + " 23:59:59")
                          .Replace("{department}", (options["department"]))
                          .Replace("{hasUnAudit}", options["hasUnAudit"])
                          .Replace("{warehouse}", (options["warehouse"]))
                          .Replace("{SystemBeginDate}", (options["SystemBeginDate"])));


            //最后填加库存条件
            sb.Append(StockSQL.Replace("{voucherDateBeginValue}", options["voucherDateBeginValue"].Replace("'", "''"))
                          .Replace("{voucherDateEndValue}", options["voucherDateEndValue"].Replace("'", "''") + " 23:59:59")
                          .Replace("{department}", (options["department"]))
                          .Replace("{hasUnAudit}", options["hasUnAudit"])
                          .Replace("{warehouse}", (options["warehouse"]))
                          .Replace("{SystemBeginDate}", (options["SystemBeginDate"])));




            //外界搜索条件
            string expiryDateWhereSql = SCMHelper.GetExpiryWhereSql(sqlContext);

            // The external where text and the expiry condition from SCMHelper.GetExpiryWhereSql go
            // after the last join, so they filter the outer rows.
            sb.AppendLine(options["whereSql"] + expiryDateWhereSql);

            // '--' comments out the barcode column lines in ST and CommanTable when barcode
            // grouping is off. A space keeps those lines.
            if (!Convert.ToBoolean(options["hasInventoryBarGroup"]))
            {
                sb.Replace("{hasInventoryBarGroup}", "--");
            }
            else
            {
                sb.Replace("{hasInventoryBarGroup}", @" ");

            }




            // Project keys stay in the key lists when either project or project-class grouping is
            // on, because the class join reaches the class through CommanTable.idproject.
            if (!Convert.ToBoolean(options["hasProjectGroup"])
                && !Convert.ToBoolean(options["hasProjectClassGroup"]))
            {
                sb.Replace("{,f2.idproject idproject}", @" ");
                sb.Replace("{,f2.idproject}", @"");
                sb.Replace("{f2.idproject as idproject,}", @" ");
                sb.Replace("{null as idproject,}", @" ");
                sb.Replace("{,null idproject}", @" ");

            }
            else
            {
                sb.Replace("{,f2.idproject idproject}", @",f2.idproject idproject");
                sb.Replace("{,null idproject}", @",null idproject");
                sb.Replace("{,f2.idproject}", @",f2.idproject");
                sb.Replace("{f2.idproject as idproject,}", "f2.idproject as idproject,");
                sb.Replace("{null as idproject,}", "null as idproject,");
            }



            // The grouping tokens below use one rule: an empty string keeps the line and '--'
            // turns the rest of that line into a SQL comment. A token's column and its group-by
            // entry disappear together.
            if (Convert.ToBoolean(options["hasBatchGroup"]))
            {
                sb.Replace("{batch}", @"");
            }
            else
            {
                sb.Replace("{batch}", @"--");
            }

            if (Convert.ToBoolean(options["hasExpiryDateGroup"]))
            {
                sb.Replace("{expiryDate}", @"");
            }
            else
            {
                sb.Replace("{expiryDate}", @"--");
            }


            if (Convert.ToBoolean(options["hasProductionDateGroup"]))
            {
                sb.Replace("{productionDate}", @"");
            }
            else
            {
                sb.Replace("{productionDate}", @"--");
            }

            if (Convert.ToBoolean(options["hasSaleOrderCodeGroup"]))
            {
                sb.Replace("{saleOrderCode}", @"");
            }
            else
            {
                sb.Replace("{saleOrderCode}", @"--");
            }

            // Organisation lines appear in CommanTable, SA_PU and ST select and group lists, and
            // they all switch on this one flag.
            if (Convert.ToBoolean(options["hasMarketingOrganGroup"]))
            {
                sb.Replace("{marketingOrgan}", @"");
            }
            else
            {
                sb.Replace("{marketingOrgan}", @"--");
            }

            // {inventoryBarCode} marks the barcode lines in SA_PU and in the outer column list.
            if (Convert.ToBoolean(options["hasInventoryBarGroup"]))
            {
                sb.Replace("{inventoryBarCode}", @"");
            }
            else
            {
                sb.Replace("{inventoryBarCode}", @"--");
            }


            // freeitemSelect always yields ten columns, real values for grouped slots and '' for
            // the rest, so every CommanTable branch keeps the same width. The other three strings
            // list only the grouped slots.
            string freeitemSelect = string.Empty;
            string detailfreeitem = string.Empty;
            string f2freeitem = string.Empty;
            string f2freeitemGroup = string.Empty;
            for (int i = 0; i < 10; i++)
            {
                if (Convert.ToBoolean(options["hasfreeitem" + i + "Group"]))
                {
                    // With slot 3 grouped, freeitemSelect gains ' ,isnull(f2.freeitem3,'') as
                    // freeItem3' and the adjustment-voucher detail list gains '
                    // ,detail.freeitem3'.
                    freeitemSelect = freeitemSelect + " ,isnull(f2.freeitem" + i + ",'') as freeItem" + i;
                    detailfreeitem = detailfreeitem + " ,detail.freeitem" + i;
                    f2freeitem = f2freeitem + " ,isnull(f2.freeitem" + i + ",'') as freeItem" + i;
                    f2freeitemGroup = f2freeitemGroup + " ,isnull(f2.freeitem" + i + ",'')";
                }
                else
                {
                    freeitemSelect = freeitemSelect + @", ''  as freeItem"+i ;
                    detailfreeitem = detailfreeitem ?? "";
                    f2freeitem = f2freeitem ?? "";
                    f2freeitemGroup = f2freeitemGroup ?? "";
                }
            }

            // Free-item tokens are filled last, after the group copies have already been given
            // {f2freeitemGroup}.
            sb = sb.Replace("{freeitemSelect}", freeitemSelect).Replace("{detailfreeitem}", detailfreeitem).Replace("{f2freeitem}", f2freeitem).Replace("{f2freeitemGroup}", f2freeitemGroup);
            #region //未启用期初会计月前后改为发货单，到货单
            // By default, sale deliveries are read from the sale invoice tables. Replacing the
            // shorter name also rewrites SA_SaleDelivery_b, so header and detail tables switch
            // together along with their foreign-key column.
            if (!IsDeliveryAccount)
            {
                sb = sb.Replace(@"idSaleDeliveryDTO", "idSaleInvoiceDTO")
                        .Replace(@"SA_SaleDelivery", "SA_SaleInvoice");
            }
            // The same switch for purchase arrivals, which are read from the purchase invoice
            // tables unless IsArrivalAccount is set.
            if (!IsArrivalAccount)
            {
                sb = sb.Replace(@"idPurchaseArrivalDTO", "idPurchaseInvoiceDTO")
                        .Replace(@"PU_PurchaseArrival", "PU_PurchaseInvoice");
            }
            #endregion


            // Turns the expiry-date output into a year, month, week or quarter expression
            // according to how the column is grouped, and keeps the raw field otherwise.
            string expiryDateExpression = FormatDate("CommanTable.expiryDate", "expiryDate");
            // An empty department value leaves 'IDParent in ()' in the CommanTable branches, which
            // SQL Server rejects. The membership test becomes 1=1 and the surrounding or-clause
            // passes every line.
            sb.Replace("f1.iddepartment in (select IDSon from AA_ParentDepartment where IDParent in ())"
                , " 1=1  ").Replace(@"{CommanTable.expiryDate}", expiryDateExpression);
            
            // The production-date output gets the same period formatting as expiry date.
            string productionDateExpression = FormatDate("CommanTable.productionDate", "productionDate");
            sb.Replace("f1.iddepartment in (select IDSon from AA_ParentDepartment where IDParent in ())"
                    , " 1=1  ").Replace(@"{CommanTable.productionDate}", productionDateExpression);

            //创建临时表，以参数替换生成的sql
            var session = DBSessionFactory.getDBSession();
            // The detail table name adds the TEMP_0_SA_ prefix to the report's temp name, so it
            // never collides with the grouped table that uses the bare name.
            string dbTempName = "TEMP_0_SA_" + sqlContext.DbTempTableName;
            // Drops either table left over from an earlier run, because SELECT INTO fails if the
            // target already exists.
            session.execute(@" if exists (select name from sysobjects where id = object_id(N'" + dbTempName + @"') and OBJECTPROPERTY(id, N'IsUserTable') = 1) drop table " + dbTempName);

            session.execute(" if exists (select name from sysobjects where id = object_id(N'" + sqlContext.DbTempTableName + "') and OBJECTPROPERTY(id, N'IsUserTable') = 1) drop table " + sqlContext.DbTempTableName);


            // Materialises the full assembled query, one row per CommanTable key with its SA_PU
            // and ST measures, into the detail table.
            session.execute(" select * into " + dbTempName + " from (" + sb.ToString() + ") temptable ");

            //特殊字段即需要在最外层重新定义的字段，比如项目，部门，职员
            if (Convert.ToBoolean(options["isInventoryClass"]))
            {
                // Marks the single class name field as not shown, since the multi-level _lev
                // columns take its place.
                this.sqlContext.NoShowFields.Add("inventoryClassName");

            }
            if (Convert.ToBoolean(options["hasProjectClassGroup"]))
            {
                this.sqlContext.NoShowFields.Add("projectClassName");

            }
            if (Convert.ToBoolean(options["hasMarketingOrganGroup"]))
            {
                this.sqlContext.NoShowFields.Add("marketingOrganName");
                this.sqlContext.NoShowFields.Add("marketingOrganCode");

            }

            // Tells the report framework how to output descriptive columns. A grouped column is
            // used as it stands; an ungrouped one is collapsed with max() so it fits the outer
            // grouping. IDProject is cast to varchar because SQL Server's MAX does not accept
            // uniqueidentifier.
            this.sqlContext.SpecialFields.Add("inventoryClassName", Convert.ToBoolean(options["isInventoryClass"]) ? "inventoryClassName" : "max(inventoryClassName)");
            this.sqlContext.SpecialFields.Add("warehouseCode", Convert.ToBoolean(options["hasWarehouseGroup"]) ? "warehouseCode" : "max(warehouseCode)");
            this.sqlContext.SpecialFields.Add("warehouseName", Convert.ToBoolean(options["hasWarehouseGroup"]) ? "warehouseName" : "max(warehouseName)");
            this.sqlContext.SpecialFields.Add("IDProject", Convert.ToBoolean(options["hasProjectGroup"]) ? "IDProject" : "max(cast(IDProject as varchar(50)))");
            this.sqlContext.SpecialFields.Add("Project", Convert.ToBoolean(options["hasProjectGroup"]) ? "Project" : "max(Project)");
            this.sqlContext.SpecialFields.Add("inventoryCode", Convert.ToBoolean(options["hasInventoryGroup"]) ? "inventoryCode" : "max(inventoryCode)");
            this.sqlContext.SpecialFields.Add("inventoryName", Convert.ToBoolean(options["hasInventoryGroup"]) ? "inventoryName" : "max(inventoryName)");
            this.sqlContext.SpecialFields.Add("specification", Convert.ToBoolean(options["hasInventoryGroup"]) ? "specification" : "max(specification)");
            this.sqlContext.SpecialFields.Add("Brand", Convert.ToBoolean(options["hasProductInfoGroup"]) ? "Brand" : "max(Brand)");
            this.sqlContext.SpecialFields.Add("saleOrderCode", Convert.ToBoolean(options["hasSaleOrderCodeGroup"]) ? "saleOrderCode" : "max(saleOrderCode)");

            // Converts the sum context into an account context and asks the interpreter for select
            // and group-by text. These are patched below to match the detail table's columns.
            AccountReportSqlContext accountReportSqlContext = SqlContextConvert<SumReportSqlContext, AccountReportSqlContext>.Convert(this.sqlContext);
            ReportSqlResult accountReportSqlResult = ReportSqlInterpreterFactory<AccountReportSqlContext>.GetReportSqlResult(accountReportSqlContext);

            if (Convert.ToBoolean(options["isInventoryClass"]))
            {
                // Removes the single class name from the group list and tidies commas. For
                // example, 'a,inventoryClassName,b' becomes 'a,,b' and then 'a,b'.
                accountReportSqlResult.GroupBySql = accountReportSqlResult.GroupBySql.Replace("inventoryClassName", "").Replace(",,", ",").TrimStart(',');
                for (int i = 1; i <= Convert.ToInt16(options["InventoryClassMutiLevel"]); i++)
                {
                    // Each level adds its id and name to both select and group lists, so the class
                    // columns used by multi-level grouping survive the outer grouping.
                    accountReportSqlResult.SelectSql = accountReportSqlResult.SelectSql + ",InventoryClassid_lev" + i + " as InventoryClassid_lev" + i;
                    accountReportSqlResult.SelectSql = accountReportSqlResult.SelectSql + ",InventoryClassName_lev" + i + " as inventoryClassName_lev" + i;

                    accountReportSqlResult.GroupBySql = accountReportSqlResult.GroupBySql + ",InventoryClassid_lev" + i;
                    accountReportSqlResult.GroupBySql = accountReportSqlResult.GroupBySql + ",InventoryClassName_lev" + i;
                }
            }

            //模板表加了这三个字段，在这儿重新定义下

            if (!accountReportSqlResult.SelectSql.Contains("warehouseCode"))
            {


                // These checks use substring matching on the generated text. Any column missing
                // from the interpreter's select list is added as a max() aggregate, so the
                // descriptive columns always reach the final table.
                accountReportSqlResult.SelectSql += @"
                ,max(warehouseCode) as warehouseCode			    	
                ,max(warehouseName) as warehouseName";
            }

            if (!accountReportSqlResult.SelectSql.Contains("inventoryCode"))
            {
                accountReportSqlResult.SelectSql += @",max(inventoryCode) as inventoryCode";
            }

            if (!accountReportSqlResult.SelectSql.Contains("inventoryName"))
            {
                accountReportSqlResult.SelectSql += @",max(inventoryName) as inventoryName";
            }

            if (!accountReportSqlResult.SelectSql.Contains("Brand"))
            {
                accountReportSqlResult.SelectSql += @",max(Brand) as Brand";
            }

            if (!accountReportSqlResult.SelectSql.Contains("specification"))
            {
                accountReportSqlResult.SelectSql += @",max(specification) as specification";
            }

            for (int i = 0; i < 10; i++)
            {
                if (Convert.ToBoolean(options["hasfreeitem" + i + "Group"]))
                {
                    groupbyfields += "\n";
                    groupbyfields = groupbyfields + " ,freeitem" + i + " as freeItem" + i + @"				--自由项" + i + 1;

                    // Each grouped free-item slot joins the outer group list.
                    accountReportSqlResult.GroupBySql += ",freeItem" + i;

                }
            }



            if (Convert.ToBoolean(options["hasProjectClassGroup"]))
            {
                for (int i = 1; i <= Convert.ToInt16(options["ProjectClassMutiLevel"]); i++)
                {
                    // Project-class level columns go into both lists, so each level combination
                    // becomes its own row.
                    accountReportSqlResult.SelectSql += @"
                    ,projectClassid_lev" + i + " as projectClassID_lev" + i + @" 
                    ,projectClassName_lev" + i + " as projectClassName_lev" + i;

                    accountReportSqlResult.GroupBySql += ",projectClassid_lev" + i;
                    accountReportSqlResult.GroupBySql += ",projectClassName_lev" + i;
                }
            }

            if (Convert.ToBoolean(options["hasMarketingOrganGroup"]))
            {
                for (int i = 1; i <= Convert.ToInt16(options["MarketingOrganMutiLevel"]); i++)
                {
                    accountReportSqlResult.SelectSql += @"
                    ,MarketingOrganid_lev" + i + " as marketingOrganId_lev" + i + @" 
                    ,MarketingOrganname_lev" + i + " as marketingOrganName_lev" + i + @"
                    ,MarketingOrgancode_lev" + i + " as marketingOrganCode_lev" + i;

                    // Organisation levels are grouped by id, name and code.
                    accountReportSqlResult.GroupBySql += @",marketingOrganId_lev" + i + @"
                                               ,marketingOrganName_lev" + i + @"
                                               ,marketingOrganCode_lev" + i;
                }

            }


            // grossProfit, deliveryTaxAmount, returnDeliveryTaxAmount, disPatchCost and
            // grossProfitRate are all referenced by the UPDATE statements that follow. Each is
            // added here if the select text lacks it, so those statements always find their
            // columns.
            if (!accountReportSqlResult.SelectSql.Contains("null as grossProfit"))
            {
                accountReportSqlResult.SelectSql += @",null as grossProfit";

            }

            if (!accountReportSqlResult.SelectSql.Contains("sum( deliveryTaxAmount )"))
            {
                accountReportSqlResult.SelectSql += @",sum( deliveryTaxAmount ) as deliveryTaxAmount";
            }
            if (!accountReportSqlResult.SelectSql.Contains("sum( returnDeliveryTaxAmount )"))
            {
                accountReportSqlResult.SelectSql += @",sum( returnDeliveryTaxAmount ) as returnDeliveryTaxAmount";
            }
            if (!accountReportSqlResult.SelectSql.Contains("disPatchCost"))
            {
                accountReportSqlResult.SelectSql += @",sum( disPatchCost ) as disPatchCost";
            }
            if (!accountReportSqlResult.SelectSql.Contains("grossProfitRate"))
            {
                accountReportSqlResult.SelectSql += @",max( grossProfitRate ) as grossProfitRate";
            }
            if (!accountReportSqlResult.SelectSql.Contains("dispatchBaseQuantity"))
            {
                accountReportSqlResult.SelectSql += @",sum( dispatchBaseQuantity ) as dispatchBaseQuantity";
            }
            // Strips stray leading and trailing commas left by the concatenations. An empty group
            // list then leaves out the Group by clause entirely.
            accountReportSqlResult.SelectSql = accountReportSqlResult.SelectSql.Trim().TrimEnd(',').TrimStart(',');
            accountReportSqlResult.GroupBySql = accountReportSqlResult.GroupBySql.Trim().TrimEnd(',').TrimStart(',');
            //再创建一个主表，使用其来产生sequece
            session.execute(@" select rowIndex=Identity(int,1,1)," + accountReportSqlResult.SelectSql + " into " + sqlContext.DbTempTableName  + " from " + dbTempName + @" " + (accountReportSqlResult.GroupBySql.Length > 0 ? "Group by " + accountReportSqlResult.GroupBySql : ""));

            //毛利计算放在sql语句组合后面
            session.execute(@" Update " + sqlContext.DbTempTableName + @" set grossProfit=(ISNULL(deliveryTaxAmount,0)+ISNULL(returnDeliveryTaxAmount,0))-ISNULL(disPatchCost,0) ");
            // The first UPDATE sets grossProfit to sale amount plus return amount minus dispatch
            // cost; this one divides that profit by the same amount total. For example, 1000 sold,
            // -200 returned and 500 cost give profit 300 and rate 0.375. A zero amount total gives
            // a rate of 0 instead of dividing by zero.
            session.execute(@" Update " + sqlContext.DbTempTableName + @" set grossProfitRate=case when ISNULL(ISNULL(deliveryTaxAmount,0)+ISNULL(returnDeliveryTaxAmount,0),0) =0  then 0 else ISNULL((ISNULL(deliveryTaxAmount,0)+ISNULL(returnDeliveryTaxAmount,0))-ISNULL(disPatchCost,0),0)/ISNULL(ISNULL(deliveryTaxAmount,0)+ISNULL(returnDeliveryTaxAmount,0),0) end ");

            // The framework receives this trivial query. The grouped rows are already in
            // sqlContext.DbTempTableName.
            return @" select 1 ";
        }

        /// <summary>
        /// Does nothing, so the framework creates no table from the returned SQL. GetReportSql has
        /// already built and filled the tables itself.
        /// </summary>
        protected override void CreateDataBaseTableByReportSql(string reportSql)
        {

        }

        /// <summary>
        /// Must run before GetReportSql. It sets the two account flags, sqlContext, the
        /// data-permission mapping and the cached warehouse and project permission clauses that
        /// GetReportSql reads.
        /// </summary>
        protected override SumReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {
            //获取是否按销售启用月份显示发出商品贷方余额
            string IsDeliveryUseDate = MetaDataProcessor.GetProperty("SA", "SAAccount");
            // A flag becomes true only when the metadata property equals "0". Any other value,
            // including null, leaves the field as it was, and a false flag makes GetReportSql read
            // the invoice tables.
            if (IsDeliveryUseDate == "0")
            {
                IsDeliveryAccount = true;
            }

            //获取是否按采购启用月份显示发出商品借方余额
            string IsArrivalUseDate = MetaDataProcessor.GetProperty("PU", "PUAccount");
            if (IsArrivalUseDate == "0")
            {
                IsArrivalAccount = true;
            }

            // sqlContext has to be assigned before the two permission helpers run, because both
            // read sqlContext.UserID.
            this.sqlContext = new SumReportSqlContextBuilder(c).GenerateReportSqlContext();

            this.sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
            //取项目过滤sql赋值
            projectDateAuthSql = this.GetProjectDataAuthSql();
            //取仓库过滤sql赋值
            warehouseDateAuthSql = this.GetWarehouseDataAuthSql();

            return this.sqlContext;
        }


        /// <summary>
        /// Every value is a string: flags are bool.ToString() results that are parsed back with
        /// Convert.ToBoolean. Each key is added once with Add, which throws on a duplicate key, so
        /// any later change to a key has to use the indexer.
        /// </summary>
        private Dictionary<string, string> getSearchAndGroupOptions(object userId,string whereSql,Ufida.T.BAP.Base.ReportSearchType reportSearchType,ReportSqlContext sqlText)
        {
            Dictionary<string, string> options = new Dictionary<string, string>();
            GroupColumnInfoCollection GroupInfos = TReportControler.GetGroupColumnInfoCollectionFromReportSolution(sqlText.ReportSolution);

            //期初会计月
            ISaleOptionService saleOptionService = ServiceFactory.getService(typeof(ISaleOptionService)) as ISaleOptionService;

            // The system start date is written as yyyy-MM-dd HH:mm:ss and placed inside quotes in
            // the date conditions.
            options.Add("SystemBeginDate", saleOptionService.GetSystemInuseDate().ToString("yyyy-MM-dd HH:mm:ss"));


            //存货分类多级
            options.Add("isInventoryClass", GroupInfos.IsExistMutiLevelGroup("inventoryClassId").ToString());
            if (Convert.ToBoolean(options["isInventoryClass"]))
            {
                // This level count is added only when multi-level class grouping exists, and
                // GetReportSql reads it only under the same flag.
                options.Add("InventoryClassMutiLevel", GroupInfos.GetMutiLevelGroupInfo("inventoryClassId").MutiGroupLevel.ToString());
            }

            //项目分类多级
            options.Add("hasProjectClassGroup", GroupInfos.IsExistMutiLevelGroup("projectClassID").ToString());
            if (Convert.ToBoolean(options["hasProjectClassGroup"]))
            {
                options.Add("ProjectClassMutiLevel", GroupInfos.GetMutiLevelGroupInfo("projectClassID").MutiGroupLevel.ToString());
            }

            //分组条件
            options.Add("hasWarehouseGroup", GroupInfos.IsExistGroupByColuName("warehouseCode").ToString());
            options.Add("hasProjectGroup", GroupInfos.IsExistGroupByColuName("IDProject").ToString());
            // Uses the indexer because the key already exists. It replaces the multi-level test
            // with a plain grouping test on ProjectClassID.
            options["hasProjectClassGroup"] = GroupInfos.IsExistGroupByColuName("ProjectClassID").ToString();
            options.Add("hasInventoryClassGroup", GroupInfos.IsExistGroupByColuName("inventoryClassId").ToString());
            options.Add("hasInventoryBarGroup", GroupInfos.IsExistGroupByColuName("inventoryBarCode").ToString());
            options.Add("hasInventoryGroup", GroupInfos.IsExistGroupByColuName("inventoryCode").ToString());
            options.Add("hasProductInfoGroup", GroupInfos.IsExistGroupByColuName("Brand").ToString());
            options.Add("hasBatchGroup", GroupInfos.IsExistGroupByColuName("batch").ToString());
            options.Add("hasExpiryDateGroup", GroupInfos.IsExistGroupByColuName("expiryDate").ToString());
            options.Add("hasProductionDateGroup", GroupInfos.IsExistGroupByColuName("productionDate").ToString());
            options.Add("hasSaleOrderCodeGroup", GroupInfos.IsExistGroupByColuName("saleOrderCode").ToString());

            //市场组织
            options.Add("hasMarketingOrganGroup", GroupInfos.IsExistGroupByColuName("marketingOrganID").ToString());
            if (Convert.ToBoolean(options["hasMarketingOrganGroup"]))
            {
                options.Add("MarketingOrganMutiLevel", GroupInfos.GetMutiLevelGroupInfo("marketingOrganID").MutiGroupLevel.ToString());
            }


            //自由项1-10
            for (int i = 0; i < 10; i++)
            {
                // Adds keys hasfreeitem0Group to hasfreeitem9Group, one for each slot that
                // GetReportSql and AppendGroupWhereSql loop over.
                options.Add("hasfreeitem" + i + "Group", GroupInfos.IsExistGroupByColuName("freeitem" + i).ToString());
            }
            //手动设置搜索条件的值
            ISearchService searchService = ServiceFactory.getService(typeof(ISearchService)) as ISearchService;
            searchService.GetCurrentSearchPlan(sqlText.ReportName, SearchStyle.SearchCondition, sqlText.UserID);

            // A missing audit item yields "0". A present value is quoted by ToSqlInList, so 1
            // becomes '1' before it goes into the {hasUnAudit}=0 and {hasUnAudit}=1 tests.
            options.Add("hasUnAudit", sqlText.SearchPlanItems["hasUnAudit"] == null ? "0" : ToSqlInList(sqlText.SearchPlanInfo.SearchPlanItems["hasUnAudit"].BeginValue));
            // A missing IsLaborCost item yields "01", which matches neither "02" nor "03" below,
            // so the labour-cost filter stays a single space.
            options.Add("IsLaborCost",sqlText.SearchPlanItems["IsLaborCost"] == null ? "01" : sqlText.SearchPlanInfo.SearchPlanItems["IsLaborCost"].BeginValue);
            

            if (sqlText.SearchPlanItems["CommanTable.voucherdate"] != null)
            {
                if (!string.IsNullOrEmpty(sqlText.SearchPlanInfo.SearchPlanItems["CommanTable.voucherdate"].BeginValue))
                {
                    // ' 00:00:00' is attached to the begin date now. The end date is stored raw
                    // and gets ' 23:59:59' only when it is substituted into the SQL.
                    options.Add("voucherDateBeginValue", sqlText.SearchPlanInfo.SearchPlanItems["CommanTable.voucherdate"].BeginValue + " 00:00:00");
                }
                else
                {
                    options.Add("voucherDateBeginValue", "");
                }

                if (!string.IsNullOrEmpty(sqlText.SearchPlanInfo.SearchPlanItems["CommanTable.voucherdate"].EndValue))
                {
                    options.Add("voucherDateEndValue", sqlText.SearchPlanInfo.SearchPlanItems["CommanTable.voucherdate"].EndValue);
                }
                else
                {
                    options.Add("voucherDateEndValue", "");
                }
            }
            else
            {
                options.Add("voucherDateBeginValue", "");
                options.Add("voucherDateEndValue", "");
            }

            if (sqlText.SearchPlanItems["department.code"] != null)
            {
                if (!string.IsNullOrEmpty(sqlText.SearchPlanInfo.SearchPlanItems["department.code"].BeginValue))
                {
                    // The department codes are quoted into an in list by ToSqlInList.
                    options.Add("department", ToSqlInList(sqlText.SearchPlanInfo.SearchPlanItems["department.code"].BeginValue));
                }
                else
                {
                    // A present but empty department item yields an empty value. GetReportSql then
                    // skips the department filter in the stock-side conditions, and the
                    // CommanTable branches get 'in ()', which is rewritten to 1=1.
                    options.Add("department", "");
                }
            }
            else
            {
                // With no department item, the in list becomes a subquery over every AA_Department
                // id.
                options.Add("department", @"select id from AA_Department");
            }

            if (sqlText.SearchPlanItems["warehouse.code"] != null)
            {
                if (!string.IsNullOrEmpty(sqlText.SearchPlanInfo.SearchPlanItems["warehouse.code"].BeginValue))
                {
                    // The warehouse codes are quoted into an in list by ToSqlInList.
                    options.Add("warehouse", ToSqlInList(sqlText.SearchPlanInfo.SearchPlanItems["warehouse.code"].BeginValue));
                }
                else
                {
                    // An empty warehouse item is stored as null, which turns off every warehouse
                    // clause in GetReportSql.
                    options.Add("warehouse", null);
                }
            }
            else
            {
                // With no warehouse item, a single quoted constant GUID is used as the list.
                options.Add("warehouse", "'00000000-0000-0000-0000-000000000000'");
            }

            if (sqlText.SearchPlanItems["CommanTable.expiryDate"] != null)
            {
                if (!string.IsNullOrEmpty(sqlText.SearchPlanInfo.SearchPlanItems["CommanTable.expiryDate"].BeginValue))
                {
                    options.Add("expiryDateBeginValue", sqlText.SearchPlanInfo.SearchPlanItems["CommanTable.expiryDate"].BeginValue + " 00:00:00");
                }
                else
                {
                    options.Add("expiryDateBeginValue", "");
                }

                if (!string.IsNullOrEmpty(sqlText.SearchPlanInfo.SearchPlanItems["CommanTable.expiryDate"].EndValue))
                {
                    // The expiry end value gets ' 23:59:59' here; GetReportSql adds no time to it.
                    options.Add("expiryDateEndValue", sqlText.SearchPlanInfo.SearchPlanItems["CommanTable.expiryDate"].EndValue + " 23:59:59");
                }
                else
                {
                    options.Add("expiryDateEndValue", "");
                }
            }
            else
            {
                options.Add("expiryDateBeginValue", "");
                options.Add("expiryDateEndValue", "");
            }

            if (sqlText.SearchPlanItems["CommanTable.productionDate"] != null)
            {
                if (!string.IsNullOrEmpty(sqlText.SearchPlanInfo.SearchPlanItems["CommanTable.productionDate"].BeginValue))
                {
                    options.Add("productionDateBeginValue", sqlText.SearchPlanInfo.SearchPlanItems["CommanTable.productionDate"].BeginValue + " 00:00:00");
                }
                else
                {
                    options.Add("productionDateBeginValue", "");
                }

                if (!string.IsNullOrEmpty(sqlText.SearchPlanInfo.SearchPlanItems["CommanTable.productionDate"].EndValue))
                {
                    options.Add("productionDateEndValue", sqlText.SearchPlanInfo.SearchPlanItems["CommanTable.productionDate"].EndValue + " 23:59:59");
                }
                else
                {
                    options.Add("productionDateEndValue", "");
                }
            }
            else
            {
                options.Add("productionDateBeginValue", "");
                options.Add("productionDateEndValue", "");
            }

            if (sqlText.SearchPlanItems["CommanTable.batch"] != null)
            {
                if (!string.IsNullOrEmpty(sqlText.SearchPlanInfo.SearchPlanItems["CommanTable.batch"].BeginValue))
                {
                    // Batch and sale order bounds are stored raw; GetReportSql doubles their
                    // quotes before inlining them.
                    options.Add("batchBeginValue", sqlText.SearchPlanInfo.SearchPlanItems["CommanTable.batch"].BeginValue);
                }
                else
                {
                    options.Add("batchBeginValue", "");
                }

                if (!string.IsNullOrEmpty(sqlText.SearchPlanInfo.SearchPlanItems["CommanTable.batch"].EndValue))
                {
                    options.Add("batchEndValue", sqlText.SearchPlanInfo.SearchPlanItems["CommanTable.batch"].EndValue);
                }
                else
                {
                    options.Add("batchEndValue", "");
                }
            }
            else
            {
                options.Add("batchBeginValue", "");
                options.Add("batchEndValue", "");
            }

            if (sqlText.SearchPlanItems["CommanTable.saleOrderCode"] != null)
            {
                if (!string.IsNullOrEmpty(sqlText.SearchPlanInfo.SearchPlanItems["CommanTable.saleOrderCode"].BeginValue))
                {
                    options.Add("saleOrderCodeBeginValue", sqlText.SearchPlanInfo.SearchPlanItems["CommanTable.saleOrderCode"].BeginValue);
                }
                else
                {
                    options.Add("saleOrderCodeBeginValue", "");
                }

                if (!string.IsNullOrEmpty(sqlText.SearchPlanInfo.SearchPlanItems["CommanTable.saleOrderCode"].EndValue))
                {
                    options.Add("saleOrderCodeEndValue", sqlText.SearchPlanInfo.SearchPlanItems["CommanTable.saleOrderCode"].EndValue);
                }
                else
                {
                    options.Add("saleOrderCodeEndValue", "");
                }
            }
            else
            {
                options.Add("saleOrderCodeBeginValue", "");
                options.Add("saleOrderCodeEndValue", "");
            }
            if (sqlText.SearchPlanItems["Project.id"] != null)
            {
                if (!string.IsNullOrEmpty(sqlText.SearchPlanInfo.SearchPlanItems["Project.id"].BeginValue))
                {
                    // The project ids are stored raw; GetReportSql quotes them with ToSqlInList.
                    options.Add("projectValue", sqlText.SearchPlanInfo.SearchPlanItems["Project.id"].BeginValue);
                }
                else
                {
                    options.Add("projectValue", "");
                }
            }
            else
            {
                options.Add("projectValue", "");
            }


            if (sqlText.SearchPlanItems["f1.IdmarketingOrgan"] != null)
            {
                if (!string.IsNullOrEmpty(sqlText.SearchPlanInfo.SearchPlanItems["f1.IdmarketingOrgan"].BeginValue))
                {
                    options.Add("marketingOrganValue", sqlText.SearchPlanInfo.SearchPlanItems["f1.IdmarketingOrgan"].BeginValue);
                }
                else
                {
                    options.Add("marketingOrganValue", "");
                }
            }
            else
            {
                options.Add("marketingOrganValue", "");
            }

            //成本
            string strIsLaborCost = " ";

            // "02" keeps only inventories with IsLaborCost=0 and "03" keeps only those with
            // IsLaborCost=1. Any other value adds no condition.
            if (options["IsLaborCost"] == "02")
            {
                strIsLaborCost = @" and exists(select id from AA_Inventory  temInventory where f2.idinventory=temInventory.id 
and temInventory.IsLaborCost=0) ";
            }
            else if (options["IsLaborCost"] == "03")
            {
                strIsLaborCost = @" and exists(select id from AA_Inventory  temInventory where f2.idinventory=temInventory.id 
and temInventory.IsLaborCost=1) ";
            }

            // The external where text is stored here, and GetReportSql appends it after the last
            // join of the outer query.
            options.Add("whereSql", sqlResult.WhereSql);
            options.Add("inventoryWhere", strIsLaborCost);
  
            options.Add("orderSql", "");
            return options;
        }

        /// <summary>
        /// 将逗号分隔的值转换为带引号的SQL值列表
        /// </summary>
        private static string ToSqlInList(string value)
        {
            // Null or empty input is returned unchanged, not as an empty quoted list.
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }
            // Trims every item, strips its outer quotes, doubles inner quotes and wraps it again.
            // For example, a, 'b' becomes 'a','b', and O'Neil becomes 'O''Neil'.
            return string.Join(",", value.Split(',').Select(v => "'" + v.Trim().Trim('\'').Replace("'", "''") + "'").ToArray());
        }
        /// <summary>
        /// 数据权限条件，是报表模板中固定关键字到业务要素的映射关系
        /// </summary>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            // Maps permission keys to CommanTable columns. The framework can then apply inventory
            // and project permissions to the outer query, which sees only CommanTable.
            Dictionary<string, string> dic = new Dictionary<string, string>();

            dic["InventoryDTO"] = "CommanTable.idinventory";
            dic["ProjectDTO"] = "CommanTable.idproject";
            return dic;
        }

        /// <summary>
        /// 销售按仓库，按部门业务权限过滤
        /// </summary>
        /// <returns></returns>
        private string GetWarehouseDataAuthSql()
        {
            string strSql = string.Empty;
            Dictionary<string, string> dataAuthTableFieldMapping = new Dictionary<string, string>();
            // Maps warehouse and inventory permissions onto the detail alias f2. The clause
            // therefore works only where f2 carries those columns.
            dataAuthTableFieldMapping["WarehouseDTO"] = "f2.idwarehouse";
            dataAuthTableFieldMapping["InventoryDTO"] = "f2.idinventory";
            strSql = ReportSqlBuilder.GetDataAuthSql(sqlContext.UserID, dataAuthTableFieldMapping);
            if (!string.IsNullOrEmpty(strSql))
            {
                // Adds the ' and' prefix only to a non-empty clause, so the result can be appended
                // after existing conditions or left out as an empty string.
                strSql = " and" + strSql;
            }

            return strSql;
        }


        /// <summary>
        /// Only columns present in the grouping layout are reformatted, according to their
        /// DateFieldGrpStyle. A column that is not grouped is returned as the raw field name.
        /// </summary>
        private string FormatDate(string fieldName,string columnName)
        {

            string expression = fieldName;

            DateFieldGroupStyle dateFieldGrpStyle = DateFieldGroupStyle.NoGrouped;
            if (this.sqlContext.GroupColInfoCollection.IsExistGroupByColuName(columnName))
            {
                dateFieldGrpStyle = this.sqlContext.GroupColInfoCollection.GetGroupInfoByColuName(columnName).DateFieldGrpStyle;
                switch (dateFieldGrpStyle)
                {
                    case DateFieldGroupStyle.ByYear:
                        // By year, CommanTable.expiryDate becomes
                        // DATENAME(Year,CommanTable.expiryDate).
                        expression = "DATENAME(Year,{fieldName})";
                        break;
                    case DateFieldGroupStyle.ByMonth:
                        // By month, the year and month names are joined with a dot.
                        expression = @"DATENAME(Year,{fieldName})+'.'+DATENAME(month
,{fieldName})";
                        break;
                    case DateFieldGroupStyle.ByWeek:
                        expression = @"DATENAME(Year,{fieldName})+'.'+DATENAME(week
,{fieldName})";
                        break;
                    case DateFieldGroupStyle.ByQuarter:
                        expression = "DATENAME(Year,{fieldName})+'.'+DATENAME(Quarter,{fieldName})";
                        break;
                    default:
                        // A grouped column with any other style keeps the raw field, through the
                        // same {fieldName} substitution.
                        expression = "{fieldName}";
                        break;
                }

                // Fills every {fieldName} occurrence, so the multi-part expressions repeat the
                // same column.
                return expression.Replace("{fieldName}", fieldName);
            }
            else
                return expression;
        }

        private void AppendGroupWhereSql(ref StringBuilder JoinWhere, string tableName, Dictionary<string, string> options)
        {
            // Starts on a new line so each condition begins with ' and' after the base inventory
            // equality.
            JoinWhere.AppendLine("");
            if (Convert.ToBoolean(options["hasProjectGroup"]))
            {
                // Null projects on both sides compare equal because each side uses the same isnull
                // substitute.
                JoinWhere.AppendLine(" and  isnull({tableName}.idproject,'00000000-0000-0000-0000-000000000000')=isnull(CommanTable.idproject,'00000000-0000-0000-0000-000000000000') ");

            }

            if (Convert.ToBoolean(options["hasInventoryBarGroup"]))
            {
                JoinWhere.AppendLine(" and  isnull({tableName}.inventoryBarCode,'')=isnull(CommanTable.inventoryBarCode,'')");

            }

            if (Convert.ToBoolean(options["hasBatchGroup"]))
            {
                JoinWhere.AppendLine(" and  isnull({tableName}.batch,'')=isnull(CommanTable.batch,'') ");
            }

            if (Convert.ToBoolean(options["hasExpiryDateGroup"]))
            {
                JoinWhere.AppendLine(" and  isnull({tableName}.expiryDate,'')=isnull(CommanTable.expiryDate,'') ");
            }

            if (Convert.ToBoolean(options["hasProductionDateGroup"]))
            {
                JoinWhere.AppendLine(" and  isnull({tableName}.productionDate,'')=isnull(CommanTable.productionDate,'') ");
            }

            if (Convert.ToBoolean(options["hasSaleOrderCodeGroup"]))
            {
                JoinWhere.AppendLine(" and  isnull({tableName}.saleOrderCode,'')=isnull(CommanTable.saleOrderCode,'') ");
            }

            if (Convert.ToBoolean(options["hasMarketingOrganGroup"]))
            {
                JoinWhere.AppendLine(" and  isnull({tableName}.idmarketingOrgan,'00000000-0000-0000-0000-000000000000')=isnull(CommanTable.idmarketingOrgan,'00000000-0000-0000-0000-000000000000') ");
            }

            for (int i = 0; i < 10; i++)
            {
                if (Convert.ToBoolean(options["hasfreeitem" + i + "Group"]))
                {
                    // {i} is replaced right after each append, so every free-item condition keeps
                    // its own slot number before the next iteration appends another.
                    JoinWhere.AppendLine(@" and  isnull({tableName}.freeitem{i},'')=isnull(CommanTable.freeitem{i},'') ");
                    JoinWhere.Replace("{i}", i.ToString());
                }
            }
            // {tableName} is filled once at the end, for every condition in the builder. The
            // caller passes the alias, SA_PU or ST, whose columns the conditions compare with
            // CommanTable.
            JoinWhere.Replace("{tableName}", tableName); 
        }

        /// <summary>
        /// 销售按项目，按部门业务权限过滤
        /// </summary>
        /// <returns></returns>
        private string GetProjectDataAuthSql()
        {
            string strSql = string.Empty;
            Dictionary<string, string> dataAuthTableFieldMapping = new Dictionary<string, string>();
            // Maps project permission onto f2.idproject, which the purchase and sale branches of
            // CommanTable provide.
            dataAuthTableFieldMapping["ProjectDTO"] = "f2.idproject";
            strSql = ReportSqlBuilder.GetDataAuthSql(sqlContext.UserID, dataAuthTableFieldMapping);
            if (!string.IsNullOrEmpty(strSql))
            {
                // Same ' and' prefix rule as the warehouse clause, with an empty string when there
                // is no restriction.
                strSql = " and" + strSql;
            }

            return strSql;
        }

    }
    #endregion 
}
