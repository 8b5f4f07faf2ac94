/*
 * Builds the SQL for a location-level stock detail report and for its filter drop-down lists.
 * GetReportSql first builds one opening-balance block, which sums and groups seven unioned
 * sources. It then adds the receipt/dispatch, adjust-in and adjust-out detail blocks with Union
 * All and fills the numbered format items last. Every block reuses the shared sqlContext:
 * SpecialFields is cleared and refilled, and FieldsAndLeftTablesMappingInfo is swapped, before
 * each GetReportSqlResult call, so the order of these steps matters. InitReportSqlContext must
 * create sqlContext first. Associate searches swap user filters for where fragments, dates and an
 * audit flag from IReportAssociate.
 */
namespace Ufida.T.ST.Report.Service
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Text;
    using Ufida.T.BAP.BusinessApplication.Report;
    using Ufida.T.BAP.BusinessApplication.Report.Detail;
    using Ufida.T.BAP.BusinessApplication.Util;
    using Ufida.T.BAP.Base;
    using Ufida.T.BAP.Base.DataStructure;
    using Ufida.T.BAP.Base.Report;
    using Ufida.T.EAP.Aop;
    using Ufida.T.EAP.CommonInterface.SystemManagement;
    using Ufida.T.EAP.DataStruct.Context;
    using Ufida.T.EAP.QueryExt.DTO;
    using Ufida.T.EAP.QueryExt.Interface;
    using Ufida.T.EAP.ReportModel;
    using Ufida.T.SCM.Base;
    using SMPeriodDTO = Ufida.T.SM.PeriodSetting.DTO.PeriodDTO;

    /// <summary>
    /// 即时盘存（接口入参、关联联查中修改）
    /// </summary>
    public class RDSPositionDetailRpt : DetailReportTemplateBase
    {
        /// <summary>
        /// Name of the Inventory column that holds the report's sub-unit id. It is set from
        /// SCMHelper.GetSubUnit at the start of GetReportSql and formatted straight into the
        /// ReportSubunit join conditions, so it must be a bare column name.
        /// </summary>
        private string idUnit = null;

        /// <summary>
        /// Group By fragment for the marketing-organ level columns. GetReportSql adds three
        /// POSDetail columns for each selected level between 1 and 15, and GetGroupByStr appends
        /// the text. It is filled only when marketing-organ grouping is summed.
        /// </summary>
        private System.Text.StringBuilder MarketingOrganClassGroupBy = new System.Text.StringBuilder();

        /// <summary>
        /// Group By fragment for the inventory-class level columns. It is built the same way as the
        /// marketing-organ one and is read by GetGroupByStr only when class grouping is summed.
        /// </summary>
        private System.Text.StringBuilder InventoryClassGroupBy = new System.Text.StringBuilder();

        /// <summary>
        /// Column name passed to SCMHelper.GetSubUnit as the default. Whatever the helper returns
        /// is stored in idUnit and used in place of this value.
        /// </summary>
        private string DefaultUnit = "idUnitByStock";

        /// <summary>
        /// Quantity precision of the current account, read once when the instance is constructed.
        /// Every SCMHelper.GetReportSubQuantity call below receives it, so all sub-quantity
        /// expressions round the same way.
        /// </summary>
        private int QuantityPrecision = BusinessContext.Current.AccountInfo.QuantityPrecision;

        /// <summary>
        /// 返回报表执行的Sql
        /// </summary>
        /// <param name="sqlResult">初始化的ReportSqlResult</param>
        /// <returns>返回执行sql</returns>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            // Where clause used for the first checks. For associate searches it becomes a fixed
            // '(1=1)', so the user's search plan does not narrow those queries.
            var tempWhere = string.Empty;

            #region 取得是否需要考虑计量单位换算
            // Set true only for associate or associate-first-view searches. When true, the user's
            // where clause and the warehouse/location filters below are skipped, and the associate
            // fragments narrow the rows instead.
            var nounit = false;
            // Resolves which Inventory column supplies the sub-unit. The two join conditions below
            // are built from the result, so they must be formed after this call.
            idUnit=SCMHelper.GetSubUnit(this.sqlContext, DefaultUnit);
            string Sqlwhere2 = string.Format(" Inventory.{0}=ReportSubunit.id ", this.idUnit);
            string Sqlwhere1 = string.Format(" ReportSubunitPrice.idunit=Inventory.{0} and Inventory.id=ReportSubunitPrice.Idinventory ", this.idUnit);

            // Two LEFT JOINs that are appended to every block and to the outer opening query.
            // ReportSubunit supplies the sub-unit name and code, and ReportSubunitPrice the
            // matching per-inventory unit row. Because they are LEFT joins, items without a
            // sub-unit keep their rows with nulls. Each place this text lands must already have an
            // Inventory alias for the conditions to bind.
            var strJoinWash = string.Format(" LEFT join AA_Unit AS ReportSubunit ON {0} ", Sqlwhere2)
                      + string.Format(" LEFT join AA_InventoryUnitPrice AS ReportSubunitPrice ON {0} ", Sqlwhere1);
            //关联联查跳转
            if (this.sqlContext.ReportSearchType == ReportSearchType.Associate || this.sqlContext.ReportSearchType==ReportSearchType.AssociateFirstView)
            {
                nounit = true;
            }
            #endregion

            // Marketing-organ restriction derived from the search plan. The same string is
            // appended again to each detail block's where clause, because every later
            // GetReportSqlResult call produces a fresh WhereSql without it.
            var marketOrgAuthStr = STSqlHelper.GetChildMarketingOrganSql("RDRecord.IdmarketingOrgan", "", this.sqlContext.SearchPlanInfo);
            sqlResult.WhereSql += marketOrgAuthStr;


            // AddFilterOpe adds the disabled-inventory and expiry conditions. When
            // Inventory.Disabled is '1' it also removes that item from the search plan, which
            // changes what later interpreter calls see.
            sqlResult.WhereSql = AddFilterOpe(sqlResult.WhereSql);

            // For associate searches the user's conditions are dropped here. Otherwise the
            // adjusted WhereSql, including the organ restriction, is used for the checks that
            // follow.
            tempWhere = nounit ? " where (1=1) " : sqlResult.WhereSql;

            #region 取得所有过滤条件查询方案
            SearchPlanItemCollection SPs = new SearchPlanItemCollection();
            StringBuilder tempWherePartSql = new StringBuilder();
            // Runs only when the where text mentions sourcereportname, compared
            // case-insensitively. In that case the saved plan of the position total report is
            // loaded, and its warehouse and location IDs are turned into IN conditions.
            if (tempWhere.ToLower().Contains("sourcereportname"))  //联查过来的不受影响
            {
                ISearchService searchService = ServiceFactory.getService<ISearchService>() as ISearchService;
                // Fetches the current user's saved plan for the total report. The OLAP style is
                // chosen only when the search type is StartIFOLAPSearch; every other type uses the
                // report-template style.
                SPs = searchService.GetCurrentSearchPlan("ST_RDSPositionTotalRpt", (this.sqlContext.ReportSearchType == ReportSearchType.StartIFOLAPSearch) ? SearchStyle.OLAP : SearchStyle.ReportTempalte, this.sqlContext.UserID.ToString()).SearchPlanItems;
                string WarehouseInfo = "";
                string InventoryLocationInfo = "";
                if (SPs["Warehouse.ID"] != null)
                {
                    // ToSqlInList quotes and escapes each id. When it returns an empty string, no
                    // condition is added, so a blank BeginValue leaves the query unfiltered.
                    WarehouseInfo = ToSqlInList(SPs["Warehouse.ID"].BeginValue);
                    tempWherePartSql.Append(WarehouseInfo.Length > 0 ? " and Warehouse.ID in (" + WarehouseInfo + ")" : "");
                }

                if (SPs["InventoryLocation.ID"] != null)
                {
                    InventoryLocationInfo = ToSqlInList(SPs["InventoryLocation.ID"].BeginValue);
                    // The location filter includes child locations through
                    // AA_ParentInventoryLocation: any IDSon whose IDParent is in the list
                    // qualifies, so picking a parent location also brings in its descendants.
                    tempWherePartSql.Append(InventoryLocationInfo.Length > 0 ? " and InventoryLocation.ID in (select IDSon from AA_ParentInventoryLocation where IDParent in (" + InventoryLocationInfo + ")) " : "");
                }

            }
            #endregion 

            #region 取得关联联查语句            

            // One where fragment per source, filled only for associate searches. Each is spliced
            // in later after its 'where 1=1' prefix is stripped. For ordinary searches they stay
            // empty, so appending them adds nothing.
            string wheresqlRDRecord_bHWBLQC = "";    //货位采购期初
            string wheresqlRDRecord_bPOSPeriodDetail = ""; //货位采购明细
            string wheresqlRDRecord_bPOSCheckDetail = "";  //盘点
            string wheresqlRDRecord_bPOSQCPD = "";    //采购期初盘点
            string wheresqlRDRecord_bPOSPeriodPositionAdjustOutDetail = "";    //出库调整期初库存
            string wheresqlRDRecord_bPOPeriodSPositionAdjustInDetail = "";   //入库调整期初库存
            string wheresqlRDRecord_bPOSPositionAdjustOutDetail = "";    //出库调整明细
            string wheresqlRDRecord_bPOSPositionAdjustInDetai = "";    //入库调整明细
            string wheresqlRDRecord_bPOSPositionPeriodDetai = ""; //货位调整期初明细
            //特殊情况处理，关联联查是从仓库货位结存表跳转过来的，需要考虑有效性
            if (this.sqlContext.ReportSearchType == ReportSearchType.Associate || this.sqlContext.ReportSearchType==ReportSearchType.AssociateFirstView)
            {
                // Runs the associate query for the source report. Every key read below is expected
                // in the returned dictionary, and each value is used verbatim as SQL.
                IReportAssociate iReportAssociate = ServiceFactory.getService<IReportAssociate>() as IReportAssociate;
                // ReportName on the shared queryContext is set to the source report name taken
                // from the query string before ExecuteAssociate receives that context.
                queryContext.ReportName = this.sqlContext.QueryString["SourceReportName"];
                SerializableDictionary<string, string> detailIDSqlOfDict = iReportAssociate.ExecuteAssociate(queryContext).DetailIDSqlOfDict;
                wheresqlRDRecord_bHWBLQC = detailIDSqlOfDict["wheresqlHWBLQC"].ToString();
                wheresqlRDRecord_bPOSPeriodDetail = detailIDSqlOfDict["wheresqlPOSPeriodDetail"].ToString();
                wheresqlRDRecord_bPOSCheckDetail = detailIDSqlOfDict["wheresqlPOSCheckDetail"].ToString();
                wheresqlRDRecord_bPOSQCPD = detailIDSqlOfDict["wheresqlPOSQCPD"].ToString();
                wheresqlRDRecord_bPOSPeriodPositionAdjustOutDetail = detailIDSqlOfDict["wheresqlPOSPeriodPositionAdjustOutDetail"].ToString();
                wheresqlRDRecord_bPOPeriodSPositionAdjustInDetail = detailIDSqlOfDict["wheresqlPOPeriodSPositionAdjustInDetail"].ToString();
                wheresqlRDRecord_bPOSPositionAdjustOutDetail = detailIDSqlOfDict["wheresqlPOSPositionAdjustOutDetail"].ToString();
                wheresqlRDRecord_bPOSPositionAdjustInDetai = detailIDSqlOfDict["wheresqlPOSPositionAdjustInDetai"].ToString();
                wheresqlRDRecord_bPOSPositionPeriodDetai = detailIDSqlOfDict["wheresqlPOSPositionPeriodDetai"].ToString();
            }
            #endregion 取得关联联查语句
            // Default grouping: warehouse, location and barcode are summed; batch, dates, free
            // items, organ levels and class levels are not. A GroupColumnInfo found for a column
            // overrides its default with its GroupSum value.
            var warehouseIsGroupSum = true;
            var inventoryLocationIsGroupSum = true;
            var inventoryBarCodeIsGroupSum = true;
            var batchIsGroupSum = false;
            var expiryDateIsGroupSum = false;
            var productionDateIsGroupSum = false;

            var freeItem0IsGroupSum = false;
            var freeItem1IsGroupSum = false;
            var freeItem2IsGroupSum = false;
            var freeItem3IsGroupSum = false;
            var freeItem4IsGroupSum = false;
            var freeItem5IsGroupSum = false;
            var freeItem6IsGroupSum = false;
            var freeItem7IsGroupSum = false;
            var freeItem8IsGroupSum = false;
            var freeItem9IsGroupSum = false;
            var marketingOrganClassIsGroupSum = false;
            var isGroupSumInventoryClass = false;

            #region 取得分组信息
            // Each lookup uses the key exactly as configured in the group columns. The keys mix
            // plain and qualified forms (IDWarehouse, RDRecord_b.Batch, ProductionDate), so a key
            // that does not match leaves the default in place.
            GroupColumnInfo groupInfo = ((ReportSqlContext)this.sqlContext).GroupColInfoCollection.GetGroupInfo("IDWarehouse");
            if (groupInfo!=null)
            {
                warehouseIsGroupSum = groupInfo.GroupSum;
            }
            groupInfo = ((ReportSqlContext)this.sqlContext).GroupColInfoCollection.GetGroupInfo("IDInventoryLocation");
            if (groupInfo != null)
            {
                inventoryLocationIsGroupSum = groupInfo.GroupSum;
            }
            groupInfo = ((ReportSqlContext)this.sqlContext).GroupColInfoCollection.GetGroupInfo("InventoryBarCode");
            if (groupInfo != null)
            {
                inventoryBarCodeIsGroupSum = groupInfo.GroupSum;
            }
            groupInfo = ((ReportSqlContext)this.sqlContext).GroupColInfoCollection.GetGroupInfo("RDRecord_b.Batch");
            if (groupInfo != null)
            {
                batchIsGroupSum = groupInfo.GroupSum;
            }
            groupInfo = ((ReportSqlContext)this.sqlContext).GroupColInfoCollection.GetGroupInfo("RDRecord_b.ExpiryDate");
            if (groupInfo != null)
            {
                expiryDateIsGroupSum = groupInfo.GroupSum;
            }
            groupInfo = ((ReportSqlContext)this.sqlContext).GroupColInfoCollection.GetGroupInfo("ProductionDate");
            if (groupInfo != null)
            {
                productionDateIsGroupSum = groupInfo.GroupSum;
            }

            groupInfo = ((ReportSqlContext)this.sqlContext).GroupColInfoCollection.GetGroupInfo("RDRecord_b.Freeitem0");
            if (groupInfo != null)
            {
                freeItem0IsGroupSum = groupInfo.GroupSum;
            }
            groupInfo = ((ReportSqlContext)this.sqlContext).GroupColInfoCollection.GetGroupInfo("RDRecord_b.Freeitem1");
            if (groupInfo != null)
            {
                freeItem1IsGroupSum = groupInfo.GroupSum;
            }
            groupInfo = ((ReportSqlContext)this.sqlContext).GroupColInfoCollection.GetGroupInfo("RDRecord_b.Freeitem2");
            if (groupInfo != null)
            {
                freeItem2IsGroupSum = groupInfo.GroupSum;
            }
            groupInfo = ((ReportSqlContext)this.sqlContext).GroupColInfoCollection.GetGroupInfo("RDRecord_b.Freeitem3");
            if (groupInfo != null)
            {
                freeItem3IsGroupSum = groupInfo.GroupSum;
            }
            groupInfo = ((ReportSqlContext)this.sqlContext).GroupColInfoCollection.GetGroupInfo("RDRecord_b.Freeitem4");
            if (groupInfo != null)
            {
                freeItem4IsGroupSum = groupInfo.GroupSum;
            }
            groupInfo = ((ReportSqlContext)this.sqlContext).GroupColInfoCollection.GetGroupInfo("RDRecord_b.Freeitem5");
            if (groupInfo != null)
            {
                freeItem5IsGroupSum = groupInfo.GroupSum;
            }
            groupInfo = ((ReportSqlContext)this.sqlContext).GroupColInfoCollection.GetGroupInfo("RDRecord_b.Freeitem6");
            if (groupInfo != null)
            {
                freeItem6IsGroupSum = groupInfo.GroupSum;
            }
            groupInfo = ((ReportSqlContext)this.sqlContext).GroupColInfoCollection.GetGroupInfo("RDRecord_b.Freeitem7");
            if (groupInfo != null)
            {
                freeItem7IsGroupSum = groupInfo.GroupSum;
            }
            groupInfo = ((ReportSqlContext)this.sqlContext).GroupColInfoCollection.GetGroupInfo("RDRecord_b.Freeitem8");
            if (groupInfo != null)
            {
                freeItem8IsGroupSum = groupInfo.GroupSum;
            }
            groupInfo = ((ReportSqlContext)this.sqlContext).GroupColInfoCollection.GetGroupInfo("RDRecord_b.Freeitem9");
            if (groupInfo != null)
            {
                freeItem9IsGroupSum = groupInfo.GroupSum;
            }
            groupInfo = ((ReportSqlContext)this.sqlContext).GroupColInfoCollection.GetGroupInfo("marketingOrganID");
            if (groupInfo != null)
            {
                marketingOrganClassIsGroupSum = groupInfo.GroupSum;
            }
            groupInfo = ((ReportSqlContext)this.sqlContext).GroupColInfoCollection.GetGroupInfo("IDInventoryClass");
            if (groupInfo != null)
            {
                isGroupSumInventoryClass = groupInfo.GroupSum;
            }
            // Index i holds the flag for FreeItem i. Both GetFreeIetmFeilds overloads walk this
            // array, and the Group By overload reads exactly ten entries.
            bool[] isFreeItemsGroup = new bool[10] { freeItem0IsGroupSum, freeItem1IsGroupSum, freeItem2IsGroupSum, freeItem3IsGroupSum, freeItem4IsGroupSum, freeItem5IsGroupSum, freeItem6IsGroupSum, freeItem7IsGroupSum, freeItem8IsGroupSum, freeItem9IsGroupSum };
            #endregion
            //查询截止日期
            System.DateTime DateBegin = System.DateTime.MinValue;
            // Both dates are reassigned on every path below. They become the opening cut-off and
            // the detail range.
            System.DateTime DateEnd = System.DateTime.MaxValue;

            var accountSrv = ServiceFactory.getService<AccountInfo>() as AccountInfo;

            PeriodDTO periodDTOFirst = new PeriodDTO();
            PeriodDTO periodDTOLast = new PeriodDTO();
            // The first and last account periods supply the default range. DBegin and EndDate are
            // read after a cast to the period-setting PeriodDTO. Example: a VoucherDate item with
            // a typed BeginValue and a blank EndValue gives the typed start and the last period's
            // end.
            periodDTOFirst = accountSrv.GetFirstPeriodInfo();
            periodDTOLast = accountSrv.GetLastPeriodInfo();

            if (this.sqlContext.SearchPlanInfo.SearchPlanItems["VoucherDate"] != null)
            {
                if (this.sqlContext.SearchPlanInfo.SearchPlanItems["VoucherDate"].BeginValue != "")
                {
                    // Convert.ToDateTime throws on text it cannot parse. A blank BeginValue never
                    // reaches it, because the empty-string check sends that case to the period
                    // default.
                    DateBegin = Convert.ToDateTime(this.sqlContext.SearchPlanInfo.SearchPlanItems["VoucherDate"].BeginValue);
                }
                else
                {
                    DateBegin = ((SMPeriodDTO)periodDTOFirst).DBegin;
                }
                if (this.sqlContext.SearchPlanInfo.SearchPlanItems["VoucherDate"].EndValue != "")
                {
                    DateEnd = Convert.ToDateTime(this.sqlContext.SearchPlanInfo.SearchPlanItems["VoucherDate"].EndValue);
                }
                else
                {
                    DateEnd = ((SMPeriodDTO)periodDTOLast).EndDate;
                }
            }
            else
            {
                DateBegin = ((SMPeriodDTO)periodDTOFirst).DBegin;
                DateEnd = ((SMPeriodDTO)periodDTOLast).EndDate;

            }
            //需要加上isaudit的参数判断是否审核单据
            bool isAudit = false;

            // Only a BeginValue of exactly '1' sets isAudit. When isAudit stays false, every block
            // later keeps only rows whose state enum code is '01', or whose voucherState equals
            // the fixed id in the initialisation source.
            if (this.sqlContext.SearchPlanInfo.SearchPlanItems["IsAudit"] != null && this.sqlContext.SearchPlanInfo.SearchPlanItems["IsAudit"].BeginValue == "1")
            {
                isAudit = true;
            }
            //特殊情况处理，关联联查是从仓库货位结存表跳转过来的，需要考虑有效性
            if (this.sqlContext.ReportSearchType == ReportSearchType.Associate || this.sqlContext.ReportSearchType==ReportSearchType.AssociateFirstView)
            {
                // Second associate call with the same service and context. This time the audit
                // flag and date range are read, and they override the values taken from the search
                // plan above.
                IReportAssociate iReportAssociate = ServiceFactory.getService<IReportAssociate>() as IReportAssociate;
                queryContext.ReportName = this.sqlContext.QueryString["SourceReportName"];
                SerializableDictionary<string, string> detailIDSqlOfDict = iReportAssociate.ExecuteAssociate(queryContext).DetailIDSqlOfDict;
                //有效性
                var strIsAudit = detailIDSqlOfDict["isAuditFlagLink"].ToString();
                // Only the exact lowercase text 'true' lifts the state restriction. Any other
                // value keeps the isAudit already derived from the search plan.
                if (strIsAudit == "true") //不考虑有效性
                {
                    isAudit = true;
                }

                //联查日期
                DateBegin = Convert.ToDateTime(detailIDSqlOfDict["BeginDate"]);
                // Associate dates replace the search-plan or period dates entirely, for both the
                // opening cut-off and the detail range.
                DateEnd = Convert.ToDateTime(detailIDSqlOfDict["EndDate"]);

            }

            // sb1 selects marketing-organ level columns under fixed aliases, and sb2 selects nulls
            // under the same aliases. sbOfInventoryClass1 and sbOfInventoryClass2 both select
            // class level columns and differ only in the letter case of the source column names.
            var sb1 = new System.Text.StringBuilder();
            var sb2 = new System.Text.StringBuilder();
            var sbOfInventoryClass1 = new System.Text.StringBuilder();
            var sbOfInventoryClass2 = new System.Text.StringBuilder();

            if (marketingOrganClassIsGroupSum)
            {
                // Levels 1 to 15 are scanned, and a level is used only if the generated SelectSql
                // mentions its name, code or id column. Example: if only MarketingOrganName_lev2
                // is selected, l=2 adds three aliased columns to sb1, three nulls to sb2 and three
                // POSDetail columns to the Group By field.
                for (int l = 1; l <= 15; l++)
                {
                    if (sqlResult.SelectSql.Contains("RDRecord_MarketingOrgan.MarketingOrganName_lev" + l) ||
                        sqlResult.SelectSql.Contains("RDRecord_MarketingOrgan.MarketingOrganCode_lev" + l) ||
                        sqlResult.SelectSql.Contains("RDRecord_MarketingOrgan.MarketingOrganID_lev" + l))
                    {

                        // The trailing comma matters because this text is spliced into the middle
                        // of a select list, ahead of the unit columns.
                        sb1.Append("RDRecord_MarketingOrgan.MarketingOrganName_lev" + l + " as marketingOrganName_lev" + l +
                        ",RDRecord_MarketingOrgan.MarketingOrganID_lev" + l + " as marketingOrganID_lev" + l +
                        ",RDRecord_MarketingOrgan.MarketingOrganCode_lev" + l + " as marketingOrganCode_lev" + l + ",");

                        // Group By entries name POSDetail, the outer derived table, and begin with
                        // a comma because GetGroupByStr appends them after its fixed columns.
                        MarketingOrganClassGroupBy.Append(",POSDetail.MarketingOrganID_lev" + l +
                        ",POSDetail.MarketingOrganCode_lev" + l +
                        ",POSDetail.MarketingOrganName_lev" + l);
                        sb2.Append("null as marketingOrganName_lev" + l +
                        ",null as marketingOrganID_lev" + l +
                        ",null as marketingOrganCode_lev" + l + ",");
                    }
                }
            }
            if (isGroupSumInventoryClass)
            {
                // Same level scan for inventory classes. Only levels the report actually selects
                // get aliased select columns and POSDetail Group By columns.
                for (int l = 1; l <= 15; l++)
                {
                    if (sqlResult.SelectSql.Contains("InventoryClass.InventoryClassName_lev" + l) ||
                        sqlResult.SelectSql.Contains("InventoryClass.InventoryClassCode_lev" + l) ||
                        sqlResult.SelectSql.Contains("InventoryClass.InventoryClassID_lev" + l))
                    {

                        sbOfInventoryClass1.Append("InventoryClass.InventoryClassName_lev" + l + " as InventoryClassName_lev" + l +
                        ",InventoryClass.InventoryClassID_lev" + l + " as InventoryClassID_lev" + l +
                        ",InventoryClass.InventoryClassCode_lev" + l + " as InventoryClassCode_lev" + l + ",");

                        InventoryClassGroupBy.Append(",POSDetail.InventoryClassID_lev" + l +
                        ",POSDetail.InventoryClassCode_lev" + l +
                        ",POSDetail.InventoryClassName_lev" + l);
                        sbOfInventoryClass2.Append("InventoryClass.inventoryClassname_lev" + l + " as InventoryClassName_lev" + l +
                        ",InventoryClass.inventoryClassid_lev" + l + " as InventoryClassID_lev" + l +
                        ",InventoryClass.inventoryClasscode_lev" + l + " as InventoryClassCode_lev" + l + ",");
                    }
                }
            }

            // These filters start empty, which is also what associate searches keep. In that case
            // the warehouse and location limits come only from the associate fragments.
            var inventoryLocationInfo = "";
            var inventoryLocationInfo_1 = "";
            var inventoryLocationInfo_2 = "";
            var warehouse = "";
            #region 仓库、货位过滤
            if (!nounit)
            {
                // The plan's warehouse counts only when the where clause is not blank and
                // BeginValue is not empty. The same rule applies to the location just below.
                if (tempWhere.Trim().Length > 0 && this.sqlContext.SearchPlanItems["Warehouse.ID"] != null && this.sqlContext.SearchPlanItems["Warehouse.ID"].BeginValue != "")
                {
                    warehouse = ToSqlInList(this.sqlContext.SearchPlanItems["Warehouse.ID"].BeginValue);
                }

                var inventoryLocation = "";
                if (tempWhere.Trim().Length > 0 && this.sqlContext.SearchPlanItems["InventoryLocation.ID"] != null && this.sqlContext.SearchPlanItems["InventoryLocation.ID"].BeginValue != "")
                {
                    inventoryLocation = ToSqlInList(this.sqlContext.SearchPlanItems["InventoryLocation.ID"].BeginValue);
                }
                // Three forms of one location filter, each for a different column:
                // LocationDetail.IDInvLocation for voucher and initialisation rows,
                // idadjustTolocation for adjust-in rows, and idadjustFromlocation for adjust-out
                // rows. All three include child locations.
                inventoryLocationInfo = inventoryLocation.Length > 0 ? " and LocationDetail.IDInvLocation in (select IDSon from AA_ParentInventoryLocation where IDParent in (" + inventoryLocation + ")) " : "";
                inventoryLocationInfo_1 = inventoryLocation.Length > 0 ? " and idadjustTolocation in (select IDSon from AA_ParentInventoryLocation where IDParent in (" + inventoryLocation + ")) " : "";
                inventoryLocationInfo_2 = inventoryLocation.Length > 0 ? " and idadjustFromlocation in (select IDSon from AA_ParentInventoryLocation where IDParent in (" + inventoryLocation + ")) " : "";
            }
            #endregion

            #region 货位初始化期初数据
            var specFieldSB = new System.Text.StringBuilder();
            // Opening source for the location initialisation document. It uses detail lines joined
            // to ST_MultiLocationDetail, keeps their own voucherdate and base/sub quantities, and
            // sets amount to zero.
            specFieldSB.Append(@" SELECT InventoryLocation.Name AS InventoryLocation,InventoryLocation.Code AS InventoryLocationCode,InventoryLocation.ID IDInventoryLocation, 
                    Warehouse.name AS Warehouse,Warehouse.code AS WarehouseCode,Warehouse.ID IDWarehouse,");
            // When class levels are summed, the level columns replace the plain class code, name
            // and id, and the join below switches to AA_InventoryClass_Ext. The select and the
            // join must change together.
            specFieldSB.Append(isGroupSumInventoryClass ? sbOfInventoryClass2.ToString() : "InventoryClass.Code AS InventoryClassCode,InventoryClass.Name AS InventoryClass,InventoryClass.ID IDInventoryClass,");
            specFieldSB.Append(@"RDRecord_b.FreeItem0,RDRecord_b.FreeItem1,RDRecord_b.FreeItem2,RDRecord_b.FreeItem3,RDRecord_b.FreeItem4,
                    RDRecord_b.FreeItem5,RDRecord_b.FreeItem6,RDRecord_b.FreeItem7,RDRecord_b.FreeItem8,RDRecord_b.FreeItem9,
                        
                    Inventory.name AS Inventory,Inventory.code AS InventoryCode,Inventory.ID IDInventory,
                    Inventory.shorthand AS InventoryShorthand,Inventory.Specification,
                    '' as InventoryBarCode,");
            // When organ levels are summed, this source supplies nulls for every level through
            // sb2. Otherwise it selects the organ joined through the warehouse.
            specFieldSB.Append(marketingOrganClassIsGroupSum ? sb2.ToString() : "RDRecord_MarketingOrgan.ID as marketingOrganID,RDRecord_MarketingOrgan.Code as marketingOrganCode,RDRecord_MarketingOrgan.Name as marketingOrganName,");

            // Column order and count must match every other SELECT in the opening union, because
            // Union All pairs columns by position. The last three unit ids feed the outer
            // NoShowBaseUnit join and the sub-quantity expression.
            specFieldSB.Append(@"BaseUnit.Name BaseUnit,BaseUnit.Code BaseUnitCode,
                    ReportSubunit.Name SubUnit,ReportSubunit.Code SubUnitCode,
                        
                    RDRecord_b.Batch,RDRecord_b.ProductionDate,RDRecord_b.ExpiryDate,RDRecord_b.voucherdate,                        

                    LocationDetail.baseQuantity BaseQuantity, LocationDetail.subQuantity SubQuantity,
                    CAST(0.00 as numeric(28,8))  * LocationDetail.BaseQuantity Amount
                    ,RDRecord_b.idbaseunit
                    ,RDRecord_b.idunit
                    ,RDRecord_b.idunit2
                    From ST_PositionInitDetail AS RDRecord_b
                    Inner Join ST_PositionInit AS RDRecord on RDRecord_b.IDPositionInitDTO=RDRecord.ID
                    Inner Join AA_Inventory Inventory On RDRecord_b.IDInventory=Inventory.ID  left join ");
            specFieldSB.Append(isGroupSumInventoryClass ? "AA_InventoryClass_Ext" : "AA_InventoryClass");
            specFieldSB.Append(" as InventoryClass on Inventory.idInventoryClass = InventoryClass.id  INNER JOIN AA_Unit AS BaseUnit ON RDRecord_b.idBaseUnit=BaseUnit.id ");
            specFieldSB.Append(strJoinWash);
            specFieldSB.Append(@"Left  JOIN AA_Warehouse Warehouse ON RDRecord_b.idwarehouse=Warehouse.id 
                    INNER Join ST_MultiLocationDetail LocationDetail On RDRecord_b.ID=LocationDetail.IDPositionInitDetailDTO 
                    INNER join AA_InventoryLocation InventoryLocation on LocationDetail.IDInvLocation=InventoryLocation.ID  left join ");
            specFieldSB.Append(marketingOrganClassIsGroupSum ? "AA_MarketingOrgan_Ext" : "AA_MarketingOrgan");
            // {0} is a format item filled at the end with the initialisation where clause, the
            // associate fragment and the initialisation auth. It comes right after the last join,
            // so that text must open the where clause.
            specFieldSB.Append(" as RDRecord_MarketingOrgan on Warehouse.idmarketingOrgan = RDRecord_MarketingOrgan.id  {0}  ");
            // When isAudit is false, rows are limited to one fixed voucherState id, which is
            // compared directly instead of through the State enum join.
            specFieldSB.Append(!isAudit ? " and RDRecord_b.voucherState='CB61249F-8222-44E0-B177-61FBC108AB61' " : "");
            specFieldSB.Append("  ");
            specFieldSB.Append(inventoryLocationInfo);
            specFieldSB.Append(warehouse.Length > 0 ? " and RDRecord_b.idwarehouse in(" + warehouse + ")" : "");
            // Data-authority conditions from the first interpretation are appended last, after the
            // warehouse and location filters.
            specFieldSB.Append(sqlResult.DataAuthSql);
            var fieldPositionInit = specFieldSB.ToString();
            #endregion

            #region 单据期初数据
            // Opening source for posted receipt/dispatch lines split by location through
            // ST_LocationDetail. voucherdate is forced to '1900-01-01', so the outer filter keeps
            // these rows, and their own date limit comes from format item {2}.
            var specFieldSBRDRecord = new System.Text.StringBuilder();
            specFieldSBRDRecord.Append(@" SELECT InventoryLocation.Name AS InventoryLocation,InventoryLocation.Code AS InventoryLocationCode,InventoryLocation.ID IDInventoryLocation, 
                                        Warehouse.name AS Warehouse,Warehouse.code AS WarehouseCode,Warehouse.ID IDWarehouse,");
            // Uses sbOfInventoryClass1 when class levels are summed. The initialisation source
            // used sbOfInventoryClass2, and both produce identical aliases.
            specFieldSBRDRecord.Append(isGroupSumInventoryClass ? sbOfInventoryClass1.ToString() : "InventoryClass.Code AS InventoryClassCode,InventoryClass.Name AS InventoryClass,InventoryClass.ID IDInventoryClass,");
            specFieldSBRDRecord.Append(@"RDRecord_b.FreeItem0,RDRecord_b.FreeItem1,RDRecord_b.FreeItem2,RDRecord_b.FreeItem3,RDRecord_b.FreeItem4,
                                        RDRecord_b.FreeItem5,RDRecord_b.FreeItem6,RDRecord_b.FreeItem7,RDRecord_b.FreeItem8,RDRecord_b.FreeItem9,
                                        
                                        Inventory.name AS Inventory,Inventory.code AS InventoryCode,Inventory.ID IDInventory,
                                        Inventory.shorthand AS InventoryShorthand,Inventory.Specification,
                                        '' as InventoryBarCode,");
            specFieldSBRDRecord.Append(marketingOrganClassIsGroupSum ? sb1.ToString() : "RDRecord_MarketingOrgan.ID as marketingOrganID,RDRecord_MarketingOrgan.Code as marketingOrganCode,RDRecord_MarketingOrgan.Name as marketingOrganName,");

            // The sign comes from rddirectionflag: 1 adds and any other value subtracts.
            // SubQuantity is recomputed as base quantity over the rate of exchange when the
            // sub-unit's Changetype1 matches the given id. Example: flag 0, base 12, rate 6 gives
            // -2.
            specFieldSBRDRecord.Append(@"BaseUnit.Name BaseUnit,BaseUnit.Code BaseUnitCode,
                                        ReportSubunit.Name SubUnit,ReportSubunit.Code SubUnitCode,
                        
                                        RDRecord_b.Batch,RDRecord_b.ProductionDate,RDRecord_b.ExpiryDate,'1900-01-01' voucherdate,
                        
                                        (case rddirectionflag when 1 then 1 else -1 end)*LocationDetail.BaseQuantity BaseQuantity,
                                        (case rddirectionflag when 1 then 1 else -1 end)*(case Subunit.Changetype1  when '" + "2B546B32-645F-4194-9D60-095680384982".ToLower() + @"' then LocationDetail.BaseQuantity/SubUnitPrice.rateOfExchange else LocationDetail.SubQuantity end) SubQuantity,
                                        (case rddirectionflag when 1 then 1 else -1 end)*RDRecord_b.Price * LocationDetail.BaseQuantity Amount
                                        ,RDRecord_b.idbaseunit
                                        ,RDRecord_b.idunit
                                        ,RDRecord_b.idunit2
                                        From ST_RDRecord_b AS RDRecord_b 
                                        INNER JOIN ST_RDRecord AS RDRecord on RDRecord_b.IDRDRecordDTO=RDRecord.ID     
                                        INNER JOIN AA_Inventory Inventory On RDRecord_b.IDInventory=Inventory.ID  left join ");
            // The class table choice must match the select fragment above, because the level
            // columns exist only in the _Ext table.
            specFieldSBRDRecord.Append(isGroupSumInventoryClass ? "AA_InventoryClass_Ext" : "AA_InventoryClass");
            specFieldSBRDRecord.Append(@" as InventoryClass on Inventory.idInventoryClass = InventoryClass.id  INNER JOIN AA_Unit AS BaseUnit ON RDRecord_b.idBaseUnit=BaseUnit.id 
                                             LEFT  JOIN AA_Unit AS SubUnit ON RDRecord_b.idSubUnit=SubUnit.id  ");
            specFieldSBRDRecord.Append(strJoinWash);
            specFieldSBRDRecord.Append(@"left join AA_InventoryUnitPrice SubUnitPrice on SubUnit.id=SubUnitPrice.idunit and SubUnitPrice.idinventory=Inventory.id                
                                        Left  JOIN AA_Warehouse Warehouse ON RDRecord_b.idwarehouse=Warehouse.id 
                                        INNER JOIN SM_VoucherType AS VoucherType ON RDRecord.idVoucherType=VoucherType.id 
                                        Left  JOIN AA_BusiType AS BusinessType ON RDRecord.idBusiType=BusinessType.id 
                                        LEFT JOIN AA_Unit NoShowBaseUnit ON RDRecord_b.idbaseunit=NoShowBaseUnit.id ");
            // Voucher sources take the organ from the document header (RDRecord.idmarketingOrgan),
            // while the initialisation source took it from the warehouse.
            specFieldSBRDRecord.Append(marketingOrganClassIsGroupSum ? " left join dbo.AA_MarketingOrgan_Ext as RDRecord_MarketingOrgan on RDRecord.idmarketingOrgan = RDRecord_MarketingOrgan.id " : " left join dbo.AA_MarketingOrgan as RDRecord_MarketingOrgan on RDRecord.idmarketingOrgan = RDRecord_MarketingOrgan.id ");
            specFieldSBRDRecord.Append(@"INNER JOIN ST_LocationDetail as LocationDetail On RDRecord_b.ID=LocationDetail.idRDRecordDetailDTO 
                                        INNER JOIN AA_InventoryLocation as InventoryLocation on LocationDetail.IDInvLocation=InventoryLocation.ID");

            // The where clause follows the joins: {1} receives the detail where clause, the
            // associate fragment and the detail auth. The State join maps VoucherState to its enum
            // code.
            var fieldHWBLQC = specFieldSBRDRecord.ToString();
            fieldHWBLQC += @" LEFT JOIN (select id,Code  from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846') State on RDRecord.VoucherState=State.id {1}";
            // Keeps vouchers of type SYS0911 regardless of date, plus vouchers dated on or after
            // the system begin date that also meet {2}, which is filled with 'VoucherDate before
            // the report start'. Together they form the balance brought forward.
            fieldHWBLQC += @" and (VoucherType.Code='SYS0911' or (RDRecord.VoucherDate>='" + ReportDateHelper.GetSysBeginDate() + "' {2})) ";
            fieldHWBLQC += !isAudit ? " and State.Code='01' " : "";
            // These three voucher type codes are left out here, in the zero-row source and in the
            // detail block.
            fieldHWBLQC += @" and VoucherType.Code not in ('SYS0931','SYS0932','SYS0923') ";
            fieldHWBLQC += inventoryLocationInfo;
            // Voucher lines carry their own warehouse, so the warehouse filter targets RDRecord_b
            // here. The adjustment sources filter the header warehouse instead.
            fieldHWBLQC += warehouse.Length > 0 ? " and RDRecord_b.idwarehouse in(" + warehouse + ")" : "";

            fieldHWBLQC += sqlResult.DataAuthSql;
            #endregion

            #region 补期初行单据数据
            // Opening source with zero quantities for voucher lines dated before the end date. It
            // makes sure items that move only inside the range still get an opening row. Its
            // Begin* aliases do not matter, because Union All takes column names from the first
            // SELECT.
            var fieldStr1 = @" SELECT InventoryLocation.Name AS InventoryLocation,InventoryLocation.Code AS InventoryLocationCode,InventoryLocation.ID IDInventoryLocation, 
                                        Warehouse.name AS Warehouse,Warehouse.code AS WarehouseCode,Warehouse.ID IDWarehouse," + (isGroupSumInventoryClass ? sbOfInventoryClass1.ToString() : "InventoryClass.Code AS InventoryClassCode,InventoryClass.Name AS InventoryClass,InventoryClass.ID IDInventoryClass,")
                          + @"RDRecord_b.FreeItem0,RDRecord_b.FreeItem1,RDRecord_b.FreeItem2,RDRecord_b.FreeItem3,RDRecord_b.FreeItem4,
                                        RDRecord_b.FreeItem5,RDRecord_b.FreeItem6,RDRecord_b.FreeItem7,RDRecord_b.FreeItem8,RDRecord_b.FreeItem9,
                                        
                                        Inventory.name AS Inventory,Inventory.code AS InventoryCode,Inventory.ID IDInventory,
                                        Inventory.shorthand AS InventoryShorthand,Inventory.Specification,
                                        '' as InventoryBarCode," + (marketingOrganClassIsGroupSum ? sb1.ToString() : "RDRecord_MarketingOrgan.ID as marketingOrganID,RDRecord_MarketingOrgan.Code as marketingOrganCode,RDRecord_MarketingOrgan.Name as marketingOrganName,")
                          + @"BaseUnit.Name BaseUnit,BaseUnit.Code BaseUnitCode,
                                        ReportSubunit.Name SubUnit,ReportSubunit.Code SubUnitCode,
                                        
                                        RDRecord_b.Batch,RDRecord_b.ProductionDate,RDRecord_b.ExpiryDate,voucherdate,
                        
                                        CAST(0.00 as numeric(28,8)) BeginBaseQuantity,CAST(0.00 as numeric(28,8)) BeginSubQuantity,CAST(0.00 as numeric(28,8)) BeginAmount
                                        ,RDRecord_b.idbaseunit
                                        ,RDRecord_b.idunit
                                        ,RDRecord_b.idunit2
                                        From ST_RDRecord_b AS RDRecord_b 
                                        INNER JOIN ST_RDRecord AS RDRecord on RDRecord_b.IDRDRecordDTO=RDRecord.ID     
                                        INNER JOIN AA_Inventory Inventory On RDRecord_b.IDInventory=Inventory.ID  left join " + (isGroupSumInventoryClass ? "AA_InventoryClass_Ext" : "AA_InventoryClass")
                          + " as InventoryClass on Inventory.idInventoryClass = InventoryClass.id  INNER JOIN AA_Unit AS BaseUnit ON RDRecord_b.idBaseUnit=BaseUnit.id" + strJoinWash
                          + @"Left  JOIN AA_Warehouse Warehouse ON RDRecord_b.idwarehouse=Warehouse.id 
                                        INNER JOIN SM_VoucherType AS VoucherType ON RDRecord.idVoucherType=VoucherType.id 
                                        Left  JOIN AA_BusiType AS BusinessType ON RDRecord.idBusiType=BusinessType.id"
                          + (marketingOrganClassIsGroupSum ? " left join dbo.AA_MarketingOrgan_Ext as RDRecord_MarketingOrgan on RDRecord.idmarketingOrgan = RDRecord_MarketingOrgan.id " : " left join dbo.AA_MarketingOrgan as RDRecord_MarketingOrgan on RDRecord.idmarketingOrgan = RDRecord_MarketingOrgan.id ")
                          + @"INNER JOIN ST_LocationDetail as LocationDetail On RDRecord_b.ID=LocationDetail.idRDRecordDetailDTO 
                                        INNER JOIN AA_InventoryLocation as InventoryLocation on LocationDetail.IDInvLocation=InventoryLocation.ID ";
            // {3} takes the detail where clause with the check fragment, and {4} limits to
            // VoucherDate before the end date. This source keeps its real voucherdate, so the
            // outer filter applies to it.
            fieldStr1 = fieldStr1 + @" LEFT JOIN (select id,Code  from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846') State on RDRecord.VoucherState=State.id {3} {4} "
                          + (!isAudit ? " and State.Code='01' " : "")
                          + "   and VoucherType.Code not in ('SYS0931','SYS0932','SYS0923') ";

            fieldStr1 += inventoryLocationInfo;
            fieldStr1 += warehouse.Length > 0 ? " and RDRecord_b.idwarehouse in(" + warehouse + ")" : "";
            fieldStr1 += sqlResult.DataAuthSql;
            #endregion

            #region 货位入库调整期初结存
            // Opening source for location adjustment lines counted at the target location, with
            // positive quantities and zero amount. {5} and {6} limit it to dates before the report
            // start. Warehouse and warehouse filter come from the adjustment header.
            var fieldStrPOSAdjustIn = @" SELECT InventoryLocation.Name AS InventoryLocation,InventoryLocation.Code AS InventoryLocationCode,InventoryLocation.ID IDInventoryLocation, 
                                        Warehouse.name AS Warehouse,Warehouse.code AS WarehouseCode,Warehouse.ID IDWarehouse," + (isGroupSumInventoryClass ? sbOfInventoryClass1.ToString() : "InventoryClass.Code AS InventoryClassCode,InventoryClass.Name AS InventoryClass,InventoryClass.ID IDInventoryClass,")
                          + @" RDRecord_b.FreeItem0,RDRecord_b.FreeItem1,RDRecord_b.FreeItem2,RDRecord_b.FreeItem3,RDRecord_b.FreeItem4,
                                        RDRecord_b.FreeItem5,RDRecord_b.FreeItem6,RDRecord_b.FreeItem7,RDRecord_b.FreeItem8,RDRecord_b.FreeItem9,
                                        
                                        Inventory.name AS Inventory,Inventory.code AS InventoryCode,Inventory.ID IDInventory,
                                        Inventory.shorthand AS InventoryShorthand,Inventory.Specification,
                                        '' as InventoryBarCode," + (marketingOrganClassIsGroupSum ? sb1.ToString() : "RDRecord_MarketingOrgan.ID as marketingOrganID,RDRecord_MarketingOrgan.Code as marketingOrganCode,RDRecord_MarketingOrgan.Name as marketingOrganName,")
                          + @" BaseUnit.Name BaseUnit,BaseUnit.Code BaseUnitCode,
                                        ReportSubunit.Name SubUnit,ReportSubunit.Code SubUnitCode,
                        
                                        RDRecord_b.Batch,RDRecord_b.ProductionDate,RDRecord_b.ExpiryDate,'1900-01-01' voucherdate,
                        
                                        BaseQuantity BaseQuantity,
                                        SubQuantity SubQuantity,
                                        CAST(0.00 as numeric(28,8)) Amount
                                        ,RDRecord_b.idbaseunit
                                        ,RDRecord_b.idunit
                                        ,RDRecord_b.idunit2
                                        From ST_PositionAdjustVoucher_b AS RDRecord_b 
                                        INNER JOIN ST_PositionAdjustVoucher AS RDRecord on RDRecord_b.idPositionAdjustVoucherDTO=RDRecord.ID     
                                        INNER JOIN AA_Inventory Inventory On RDRecord_b.IDInventory=Inventory.ID  left join " + (isGroupSumInventoryClass ? "AA_InventoryClass_Ext" : "AA_InventoryClass")
                          + " as InventoryClass on Inventory.idInventoryClass = InventoryClass.id  INNER JOIN AA_Unit AS BaseUnit ON RDRecord_b.idBaseUnit=BaseUnit.id" + strJoinWash
                          + @"Left  JOIN AA_Warehouse Warehouse ON RDRecord.idwarehouse=Warehouse.id 
                                        INNER JOIN SM_VoucherType AS VoucherType ON RDRecord.idVoucherType=VoucherType.id "
                          + (marketingOrganClassIsGroupSum ? " left join dbo.AA_MarketingOrgan_Ext as RDRecord_MarketingOrgan on RDRecord.idmarketingOrgan = RDRecord_MarketingOrgan.id " : " left join dbo.AA_MarketingOrgan as RDRecord_MarketingOrgan on RDRecord.idmarketingOrgan = RDRecord_MarketingOrgan.id ")
                          + "INNER JOIN AA_InventoryLocation as InventoryLocation on RDRecord_b.idadjustTolocation=InventoryLocation.ID";
            fieldStrPOSAdjustIn = fieldStrPOSAdjustIn + " LEFT JOIN (select id,Code from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846') State on RDRecord.VoucherState=State.id {5} {6} "
                          + (!isAudit ? " and State.Code='01' " : "") + "  ";

            // Uses the target-location form of the location filter, because these rows are placed
            // by idadjustTolocation.
            fieldStrPOSAdjustIn += inventoryLocationInfo_1;
            fieldStrPOSAdjustIn += warehouse.Length > 0 ? " and RDRecord.idwarehouse in(" + warehouse + ")" : "";
            fieldStrPOSAdjustIn += sqlResult.DataAuthSql;
            #endregion

            #region 货位入库调整期初结存 补期初行
            // Zero-quantity adjust-in rows for adjustments before the end date. {7} and {8}
            // receive the same adjust-in where clause as above, with the end-date limit instead of
            // the begin-date one.
            var fieldStrPOSQC = @" 
                                        --货位入库调整期初结存 补期初行
                                        SELECT InventoryLocation.Name AS InventoryLocation,InventoryLocation.Code AS InventoryLocationCode,InventoryLocation.ID IDInventoryLocation, 
                                        Warehouse.name AS Warehouse,Warehouse.code AS WarehouseCode,Warehouse.ID IDWarehouse," + (isGroupSumInventoryClass ? sbOfInventoryClass1.ToString() : "InventoryClass.Code AS InventoryClassCode,InventoryClass.Name AS InventoryClass,InventoryClass.ID IDInventoryClass,")
                          + @"RDRecord_b.FreeItem0,RDRecord_b.FreeItem1,RDRecord_b.FreeItem2,RDRecord_b.FreeItem3,RDRecord_b.FreeItem4,
                                        RDRecord_b.FreeItem5,RDRecord_b.FreeItem6,RDRecord_b.FreeItem7,RDRecord_b.FreeItem8,RDRecord_b.FreeItem9,                                        
                                        Inventory.name AS Inventory,Inventory.code AS InventoryCode,Inventory.ID IDInventory,
                                        Inventory.shorthand AS InventoryShorthand,Inventory.Specification,
                                        '' as InventoryBarCode," + (marketingOrganClassIsGroupSum ? sb1.ToString() : "RDRecord_MarketingOrgan.ID as marketingOrganID,RDRecord_MarketingOrgan.Code as marketingOrganCode,RDRecord_MarketingOrgan.Name as marketingOrganName,")
                          + @" BaseUnit.Name BaseUnit,BaseUnit.Code BaseUnitCode,
                                        ReportSubunit.Name SubUnit,ReportSubunit.Code SubUnitCode,
                        
                                        RDRecord_b.Batch,RDRecord_b.ProductionDate,RDRecord_b.ExpiryDate,'1900-01-01' voucherdate,
                        
                                        CAST(0.00 as numeric(28,8)) BaseQuantity,
                                        CAST(0.00 as numeric(28,8)) SubQuantity,
                                        CAST(0.00 as numeric(28,8)) Amount
                                        ,RDRecord_b.idbaseunit
                                        ,RDRecord_b.idunit
                                        ,RDRecord_b.idunit2
                                        From ST_PositionAdjustVoucher_b AS RDRecord_b 
                                        INNER JOIN ST_PositionAdjustVoucher AS RDRecord on RDRecord_b.idPositionAdjustVoucherDTO=RDRecord.ID     
                                        INNER JOIN AA_Inventory Inventory On RDRecord_b.IDInventory=Inventory.ID  left join " + (isGroupSumInventoryClass ? "AA_InventoryClass_Ext" : "AA_InventoryClass")
                          + " as InventoryClass on Inventory.idInventoryClass = InventoryClass.id  INNER JOIN AA_Unit AS BaseUnit ON RDRecord_b.idBaseUnit=BaseUnit.id" + strJoinWash
                          + @"Left  JOIN AA_Warehouse Warehouse ON RDRecord.idwarehouse=Warehouse.id 
                                        INNER JOIN SM_VoucherType AS VoucherType ON RDRecord.idVoucherType=VoucherType.id"
                          + (marketingOrganClassIsGroupSum ? " left join dbo.AA_MarketingOrgan_Ext as RDRecord_MarketingOrgan on RDRecord.idmarketingOrgan = RDRecord_MarketingOrgan.id " : " left join dbo.AA_MarketingOrgan as RDRecord_MarketingOrgan on RDRecord.idmarketingOrgan = RDRecord_MarketingOrgan.id ")
                          + "INNER JOIN AA_InventoryLocation as InventoryLocation on RDRecord_b.idadjustTolocation=InventoryLocation.ID";
            fieldStrPOSQC = fieldStrPOSQC + " LEFT JOIN (select id,Code  from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846') State on RDRecord.VoucherState=State.id {7} {8} "
                          + (!isAudit ? " and State.Code='01' " : "") + "  ";

            fieldStrPOSQC += inventoryLocationInfo_1;
            fieldStrPOSQC += warehouse.Length > 0 ? " and RDRecord.idwarehouse in(" + warehouse + ")" : "";
            fieldStrPOSQC += sqlResult.DataAuthSql;
            #endregion

            #region 货位出库调整期初结存
            // Opening source for adjust-out lines at the source location. Quantities are negated
            // (zero minus the value) so they reduce stock, and amount is zero. {9} and {10} limit
            // it to dates before the report start.
            var fieldStrPOSQC1 = @" 
                                        -- 货位出库调整期初结存
                                        SELECT InventoryLocation.Name AS InventoryLocation,InventoryLocation.Code AS InventoryLocationCode,InventoryLocation.ID IDInventoryLocation, 
                                        Warehouse.name AS Warehouse,Warehouse.code AS WarehouseCode,Warehouse.ID IDWarehouse," + (isGroupSumInventoryClass ? sbOfInventoryClass2.ToString() : "InventoryClass.Code AS InventoryClassCode,InventoryClass.Name AS InventoryClass,InventoryClass.ID IDInventoryClass,")
                          + @"RDRecord_b.FreeItem0,RDRecord_b.FreeItem1,RDRecord_b.FreeItem2,RDRecord_b.FreeItem3,RDRecord_b.FreeItem4,
                                        RDRecord_b.FreeItem5,RDRecord_b.FreeItem6,RDRecord_b.FreeItem7,RDRecord_b.FreeItem8,RDRecord_b.FreeItem9,
                                        
                                        Inventory.name AS Inventory,Inventory.code AS InventoryCode,Inventory.ID IDInventory,
                                        Inventory.shorthand AS InventoryShorthand,Inventory.Specification,
                                        '' as InventoryBarCode," + (marketingOrganClassIsGroupSum ? sb1.ToString() : "RDRecord_MarketingOrgan.ID as marketingOrganID,RDRecord_MarketingOrgan.Code as marketingOrganCode,RDRecord_MarketingOrgan.Name as marketingOrganName,")
                          + @"BaseUnit.Name BaseUnit,BaseUnit.Code BaseUnitCode,
                                        ReportSubunit.Name SubUnit,ReportSubunit.Code SubUnitCode,
                        
                                        RDRecord_b.Batch,RDRecord_b.ProductionDate,RDRecord_b.ExpiryDate,'1900-01-01' voucherdate,
                        
                                        CAST(0.00 as numeric(28,8))-BaseQuantity BaseQuantity,
                                        CAST(0.00 as numeric(28,8))-SubQuantity SubQuantity,
                                        CAST(0.00 as numeric(28,8))Amount
                                        ,RDRecord_b.idbaseunit
                                        ,RDRecord_b.idunit
                                        ,RDRecord_b.idunit2
                                        From ST_PositionAdjustVoucher_b AS RDRecord_b 
                                        INNER JOIN ST_PositionAdjustVoucher AS RDRecord on RDRecord_b.idPositionAdjustVoucherDTO=RDRecord.ID     
                                        INNER JOIN AA_Inventory Inventory On RDRecord_b.IDInventory=Inventory.ID  left join " + (isGroupSumInventoryClass ? "AA_InventoryClass_Ext" : "AA_InventoryClass")
                          + " as InventoryClass on Inventory.idInventoryClass = InventoryClass.id  INNER JOIN AA_Unit AS BaseUnit ON RDRecord_b.idBaseUnit=BaseUnit.id" + strJoinWash
                          + @"Left  JOIN AA_Warehouse Warehouse ON RDRecord.idwarehouse=Warehouse.id 
                                        INNER JOIN SM_VoucherType AS VoucherType ON RDRecord.idVoucherType=VoucherType.id"
                          + (marketingOrganClassIsGroupSum ? " left join dbo.AA_MarketingOrgan_Ext as RDRecord_MarketingOrgan on RDRecord.idmarketingOrgan = RDRecord_MarketingOrgan.id " : " left join dbo.AA_MarketingOrgan as RDRecord_MarketingOrgan on RDRecord.idmarketingOrgan = RDRecord_MarketingOrgan.id ")
                          + "INNER JOIN AA_InventoryLocation as InventoryLocation on RDRecord_b.idadjustFromlocation=InventoryLocation.ID";
            fieldStrPOSQC1 = fieldStrPOSQC1 + " LEFT JOIN (select id,Code  from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846') State on RDRecord.VoucherState=State.id {9} {10} "
                          + (!isAudit ? " and State.Code='01' " : "") + "  ";

            // Uses the source-location form of the location filter, matching the
            // idadjustFromlocation join.
            fieldStrPOSQC1 += inventoryLocationInfo_2;
            fieldStrPOSQC1 += warehouse.Length > 0 ? " and RDRecord.idwarehouse in(" + warehouse + ")" : "";
            fieldStrPOSQC1 += sqlResult.DataAuthSql;
            #endregion

            #region 货位出库调整期初结存 补期初行
            // Zero-quantity adjust-out rows for adjustments before the end date, placed at the
            // source location. Organ levels come from sb2 here, and {11} and {12} fill its where
            // clause.
            var fieldStrPOSQC2 = @" 
                                        --货位出库调整期初结存 补期初行
                                        SELECT InventoryLocation.Name AS InventoryLocation,InventoryLocation.Code AS InventoryLocationCode,InventoryLocation.ID IDInventoryLocation, 
                                        Warehouse.name AS Warehouse,Warehouse.code AS WarehouseCode,Warehouse.ID IDWarehouse," + (isGroupSumInventoryClass ? sbOfInventoryClass2.ToString() : "InventoryClass.Code AS InventoryClassCode,InventoryClass.Name AS InventoryClass,InventoryClass.ID IDInventoryClass,")
                          + @"RDRecord_b.FreeItem0,RDRecord_b.FreeItem1,RDRecord_b.FreeItem2,RDRecord_b.FreeItem3,RDRecord_b.FreeItem4,
                                        RDRecord_b.FreeItem5,RDRecord_b.FreeItem6,RDRecord_b.FreeItem7,RDRecord_b.FreeItem8,RDRecord_b.FreeItem9,
                                        
                                        Inventory.name AS Inventory,Inventory.code AS InventoryCode,Inventory.ID IDInventory,
                                        Inventory.shorthand AS InventoryShorthand,Inventory.Specification,
                                        '' as InventoryBarCode," + (marketingOrganClassIsGroupSum ? sb2.ToString() : "RDRecord_MarketingOrgan.ID as marketingOrganID,RDRecord_MarketingOrgan.Code as marketingOrganCode,RDRecord_MarketingOrgan.Name as marketingOrganName,")
                          + @"BaseUnit.Name BaseUnit,BaseUnit.Code BaseUnitCode,
                                        ReportSubunit.Name SubUnit,ReportSubunit.Code SubUnitCode,
                        
                                        RDRecord_b.Batch,RDRecord_b.ProductionDate,RDRecord_b.ExpiryDate,'1900-01-01' voucherdate,
                        
                                        0 BaseQuantity,
                                        0 SubQuantity,
                                        0 Amount
                                        ,RDRecord_b.idbaseunit
                                        ,RDRecord_b.idunit
                                        ,RDRecord_b.idunit2
                                        From ST_PositionAdjustVoucher_b AS RDRecord_b 
                                        INNER JOIN ST_PositionAdjustVoucher AS RDRecord on RDRecord_b.idPositionAdjustVoucherDTO=RDRecord.ID     
                                        INNER JOIN AA_Inventory Inventory On RDRecord_b.IDInventory=Inventory.ID  left join " + (isGroupSumInventoryClass ? "AA_InventoryClass_Ext" : "AA_InventoryClass")
                          + " as InventoryClass on Inventory.idInventoryClass = InventoryClass.id  INNER JOIN AA_Unit AS BaseUnit ON RDRecord_b.idBaseUnit=BaseUnit.id" + strJoinWash
                          + @"Left  JOIN AA_Warehouse Warehouse ON RDRecord.idwarehouse=Warehouse.id 
                                        INNER JOIN SM_VoucherType AS VoucherType ON RDRecord.idVoucherType=VoucherType.id "
                          + (marketingOrganClassIsGroupSum ? " left join dbo.AA_MarketingOrgan_Ext as RDRecord_MarketingOrgan on RDRecord.idmarketingOrgan = RDRecord_MarketingOrgan.id " : " left join dbo.AA_MarketingOrgan as RDRecord_MarketingOrgan on RDRecord.idmarketingOrgan = RDRecord_MarketingOrgan.id ")
                          + "INNER JOIN AA_InventoryLocation as InventoryLocation on RDRecord_b.idadjustFromlocation=InventoryLocation.ID";
            fieldStrPOSQC2 = fieldStrPOSQC2 + " LEFT JOIN (select id,Code  from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846') State on RDRecord.VoucherState=State.id  {11} {12} "
                          + (!isAudit ? " and State.Code='01' " : "") + " ";

            fieldStrPOSQC2 += inventoryLocationInfo_2;
            fieldStrPOSQC2 += warehouse.Length > 0 ? " and RDRecord.idwarehouse in(" + warehouse + ")" : "";
            fieldStrPOSQC2 += sqlResult.DataAuthSql;
            #endregion

            #region 获取  在最后处理filed
            //统一的filed
            var filedStr = @" select 0 eap_reportrowtype,";
            // Opening-row mapping with row type 0. SpecialFields maps report column names to the
            // SQL the interpreter will select in the next GetReportSqlResult call. Voucher columns
            // become blanks because the opening row sums many documents. Dictionary.Add throws on
            // a duplicate key.
            this.sqlContext.SpecialFields.Add("VoucherCode", "''");
            this.sqlContext.SpecialFields.Add("VoucherDate", "null");
            this.sqlContext.SpecialFields.Add("IDRDRecord", "null");
            // Location columns read from POSDetail only when location is grouped. GetGroupByStr
            // adds the same columns under the same flag, and the two must agree or the grouped
            // query cannot bind.
            if (inventoryLocationIsGroupSum)
            {
                this.sqlContext.SpecialFields.Add("InventoryLocation", "POSDetail.InventoryLocation");
                this.sqlContext.SpecialFields.Add("InventoryLocationCode", "POSDetail.InventoryLocationCode");
                this.sqlContext.SpecialFields.Add("IDInventoryLocation", "POSDetail.IDInventoryLocation");
            }
            else
            {
                this.sqlContext.SpecialFields.Add("InventoryLocation", "''");
                this.sqlContext.SpecialFields.Add("InventoryLocationCode", "''");
                this.sqlContext.SpecialFields.Add("IDInventoryLocation", "null");
            }
            // The voucher type shows localised text from the ST resource key, quoted as a SQL
            // string literal.
            this.sqlContext.SpecialFields.Add("VoucherType", "'" + Ufida.T.BAP.BusinessApplication.Util.BapResourceHelper.GetGlobalResourceText("ST", "ClientTip_Common_Report7") + "'");
            this.sqlContext.SpecialFields.Add("VoucherTypeCode", "''");
            this.sqlContext.SpecialFields.Add("IDVoucherType", "null");
            this.sqlContext.SpecialFields.Add("BusiTypeCode", "''");
            this.sqlContext.SpecialFields.Add("BusinessType", "''");
            this.sqlContext.SpecialFields.Add("IDBusinessType", "null");
            // Warehouse columns follow the same rule as location: POSDetail values only when
            // grouped, otherwise a blank or null literal.
            if (warehouseIsGroupSum)
            {
                this.sqlContext.SpecialFields.Add("Warehouse", "POSDetail.Warehouse");
                this.sqlContext.SpecialFields.Add("WarehouseCode", "POSDetail.WarehouseCode");
                this.sqlContext.SpecialFields.Add("IDWarehouse", "POSDetail.IDWarehouse");
            }
            else
            {
                this.sqlContext.SpecialFields.Add("Warehouse", "''");
                this.sqlContext.SpecialFields.Add("WarehouseCode", "''");
                this.sqlContext.SpecialFields.Add("IDWarehouse", "null");
            }
            // When class levels are summed, no plain class columns are mapped. The level columns
            // are renamed to POSDetail after interpretation instead.
            if (!isGroupSumInventoryClass)
            {
                this.sqlContext.SpecialFields.Add("IDInventoryClass", "POSDetail.IDInventoryClass");
                this.sqlContext.SpecialFields.Add("InventoryClassCode", "POSDetail.InventoryClassCode");
                this.sqlContext.SpecialFields.Add("InventoryClass", "POSDetail.InventoryClass");
            }
            this.sqlContext.SpecialFields.Add("Inventory", "POSDetail.Inventory");
            this.sqlContext.SpecialFields.Add("InventoryCode", "POSDetail.InventoryCode");
            this.sqlContext.SpecialFields.Add("IDInventory", "POSDetail.IDInventory");
            this.sqlContext.SpecialFields.Add("InventoryShorthand", "POSDetail.InventoryShorthand");
            this.sqlContext.SpecialFields.Add("Specification", "POSDetail.Specification");
            this.sqlContext.SpecialFields.Add("BaseUnit", "POSDetail.BaseUnit");
            this.sqlContext.SpecialFields.Add("BaseUnitCode", "POSDetail.BaseUnitCode");
            this.sqlContext.SpecialFields.Add("SubUnit", "POSDetail.SubUnit");
            this.sqlContext.SpecialFields.Add("SubUnitCode", "POSDetail.SubUnitCode");
            // GetGroupByStr looks for exactly this expression in the select text before grouping
            // by it, so changing the text here changes the Group By too.
            this.sqlContext.SpecialFields.Add("InventoryBarCode", "isnull(POSDetail.InventoryBarCode,'')");
            // When organ levels are summed, the plain organ columns are left unmapped, and the
            // level columns are renamed later.
            if (!marketingOrganClassIsGroupSum)
            {
                this.sqlContext.SpecialFields.Add("marketingOrganID", "POSDetail.marketingOrganID");
                this.sqlContext.SpecialFields.Add("marketingOrganCode", "POSDetail.marketingOrganCode");
                this.sqlContext.SpecialFields.Add("marketingOrganName", "POSDetail.marketingOrganName");

            }
            // Free items map to POSDetail columns only when grouped, mirroring the free-item part
            // of the Group By.
            GetFreeIetmFeilds(isFreeItemsGroup, this.sqlContext.SpecialFields);
            // Inventory user-defined fields are wrapped in max(), so they can be selected without
            // joining the Group By.
            GetInventoryPriuserdefnvc(this.sqlContext.SpecialFields);


            // Batch, expiry date and production date each read from POSDetail only when grouped,
            // matching the flags passed to GetGroupByStr.
            if (batchIsGroupSum)
            {
                this.sqlContext.SpecialFields.Add("Batch", "POSDetail.Batch");
            }
            else
            {
                this.sqlContext.SpecialFields.Add("Batch", "''");
            }
            if (expiryDateIsGroupSum)
            {
                this.sqlContext.SpecialFields.Add("ExpiryDate", "POSDetail.ExpiryDate");
            }
            else
            {
                this.sqlContext.SpecialFields.Add("ExpiryDate", "null");
            }
            if (productionDateIsGroupSum)
            {
                this.sqlContext.SpecialFields.Add("ProductionDate", "POSDetail.ProductionDate");
            }
            else
            {
                this.sqlContext.SpecialFields.Add("ProductionDate", "null");
            }
            // Begin, arrival and dispatch columns are null on the opening row; only the balance
            // columns below carry sums.
            this.sqlContext.SpecialFields.Add("Expired", "null");
            this.sqlContext.SpecialFields.Add("ExpiredUnit", "null");
            this.sqlContext.SpecialFields.Add("BeginBaseQuantity", "null");
            this.sqlContext.SpecialFields.Add("BeginSubQuantity", "null");
            this.sqlContext.SpecialFields.Add("BeginAmount", "null");
            this.sqlContext.SpecialFields.Add("BeginPrice", "null");
            this.sqlContext.SpecialFields.Add("ArrivalBaseQuantity", "null");
            this.sqlContext.SpecialFields.Add("ArrivalSubQuantity", "null");
            this.sqlContext.SpecialFields.Add("ArrivalAmount", "null");
            this.sqlContext.SpecialFields.Add("ArrivalPrice", "null");
            this.sqlContext.SpecialFields.Add("DispatchBaseQuantity", "null");
            this.sqlContext.SpecialFields.Add("DispatchSubQuantity", "null");
            this.sqlContext.SpecialFields.Add("DispatchAmount", "null");
            this.sqlContext.SpecialFields.Add("DispatchPrice", "null");
            this.sqlContext.SpecialFields.Add("BaseQuantity", "sum(BaseQuantity)");
            // Sub quantity is computed per row from base quantity and the outer NoShowBaseUnit
            // join, using the account precision, and then summed.
            this.sqlContext.SpecialFields.Add("SubQuantity", "sum(" + SCMHelper.GetReportSubQuantity(QuantityPrecision, "NoShowBaseUnit", "POSDetail.idbaseunit", "BaseQuantity", "SubQuantity") + ")");
            this.sqlContext.SpecialFields.Add("Amount", "sum(Amount)");
            // Price stays zero on the opening row, so only quantities and amount are summed.
            this.sqlContext.SpecialFields.Add("Price", "CAST(0.00 as numeric(28,8))");
            this.sqlContext.SpecialFields.Add("Brand", "''");
            this.sqlContext.SpecialFields.Add("IDBrand", "null");
            this.sqlContext.SpecialFields.Add("IDProject", "null");
            this.sqlContext.SpecialFields.Add("Project", "''");
            this.sqlContext.SpecialFields.Add("Currency", "null");
            this.sqlContext.SpecialFields.Add("IDCurrency", "null");
            this.sqlContext.SpecialFields.Add("SaleOrderCode", "''");
            this.sqlContext.SpecialFields.Add("SaleOrderID", "null");
            //单头
            this.sqlContext.SpecialFields.Add("RDRecordpubuserdefnvc1", "null");
            this.sqlContext.SpecialFields.Add("RDRecordpubuserdefnvc2", "null");
            this.sqlContext.SpecialFields.Add("RDRecordpubuserdefnvc3", "null");
            this.sqlContext.SpecialFields.Add("RDRecordpubuserdefnvc4", "null");
            this.sqlContext.SpecialFields.Add("RDRecordpubuserdefnvc5", "null");
            this.sqlContext.SpecialFields.Add("RDRecordpubuserdefnvc6", "null");
            this.sqlContext.SpecialFields.Add("RDRecordpubuserdefdecm1", "null");
            this.sqlContext.SpecialFields.Add("RDRecordpubuserdefdecm2", "null");
            this.sqlContext.SpecialFields.Add("RDRecordpubuserdefdecm3", "null");
            this.sqlContext.SpecialFields.Add("RDRecordpubuserdefdecm4", "null");
            this.sqlContext.SpecialFields.Add("RDRecordpubuserdefdecm5", "null");
            this.sqlContext.SpecialFields.Add("RDRecordpubuserdefdecm6", "null");
            //单身
            this.sqlContext.SpecialFields.Add("RDRecord_bpubuserdefdecm1", "null");
            this.sqlContext.SpecialFields.Add("RDRecord_bpubuserdefdecm2", "null");
            this.sqlContext.SpecialFields.Add("RDRecord_bpubuserdefdecm3", "null");
            this.sqlContext.SpecialFields.Add("RDRecord_bpubuserdefdecm4", "null");
            this.sqlContext.SpecialFields.Add("RDRecord_bpubuserdefnvc1", "null");
            this.sqlContext.SpecialFields.Add("RDRecord_bpubuserdefnvc2", "null");
            this.sqlContext.SpecialFields.Add("RDRecord_bpubuserdefnvc3", "null");
            this.sqlContext.SpecialFields.Add("RDRecord_bpubuserdefnvc4", "null");
            #endregion
            #region 获取期初明细语句

            // Interprets the plan with the mapping above. sqlResult is replaced, so the where and
            // auth text from the first interpretation survive only in strings already built.
            sqlResult = ReportSqlInterpreterFactory<DetailReportSqlContext>.GetReportSqlResult(this.sqlContext);

            // The new WhereSql needs the disabled-inventory and expiry conditions added again.
            sqlResult.WhereSql = AddFilterOpe(sqlResult.WhereSql);

            // The interpreter emits organ level columns under the RDRecord_MarketingOrgan alias.
            // They are renamed to POSDetail so the outer query reads them from the derived table,
            // where sb1 and sb2 gave them these aliases.
            if (marketingOrganClassIsGroupSum)
            {
                for (int l = 1; l <= 15; l++)
                {
                    if (sqlResult.SelectSql.Contains("RDRecord_MarketingOrgan.MarketingOrganName_lev" + l) ||
                        sqlResult.SelectSql.Contains("RDRecord_MarketingOrgan.MarketingOrganCode_lev" + l) ||
                        sqlResult.SelectSql.Contains("RDRecord_MarketingOrgan.MarketingOrganID_lev" + l))
                    {

                        sqlResult.SelectSql = sqlResult.SelectSql.Replace("RDRecord_MarketingOrgan.MarketingOrganName_lev" + l, "POSDetail.marketingOrganName_lev" + l)
                        .Replace("RDRecord_MarketingOrgan.MarketingOrganID_lev" + l, "POSDetail.marketingOrganID_lev" + l)
                        .Replace("RDRecord_MarketingOrgan.MarketingOrganCode_lev" + l, "POSDetail.marketingOrganCode_lev" + l);
                    }
                }
            }
            // Same renaming for class level columns, moving them from the InventoryClass alias to
            // POSDetail.
            if (isGroupSumInventoryClass)
            {
                for (int l = 1; l <= 15; l++)
                {
                    if (sqlResult.SelectSql.Contains("InventoryClass.InventoryClassName_lev" + l) ||
                        sqlResult.SelectSql.Contains("InventoryClass.InventoryClassCode_lev" + l) ||
                        sqlResult.SelectSql.Contains("InventoryClass.InventoryClassID_lev" + l))
                    {

                        sqlResult.SelectSql = sqlResult.SelectSql.Replace("InventoryClass.InventoryClassName_lev" + l, "POSDetail.InventoryClassName_lev" + l)
                        .Replace("InventoryClass.InventoryClassID_lev" + l, "POSDetail.InventoryClassID_lev" + l)
                        .Replace("InventoryClass.InventoryClassCode_lev" + l, "POSDetail.InventoryClassCode_lev" + l);
                    }
                }
            }

            var specStrOfSqlResult = new System.Text.StringBuilder();
            specStrOfSqlResult.Append(sqlResult.SelectSql);
            // Opening rows get a fixed minimal CreatedTime, while detail rows use
            // RDRecord.CreatedTime, so all union members have the same column count.
            specStrOfSqlResult.Append(",'0001-01-01 00:00:00' as CreatedTime ");

            // The outer opening query selects from POSDetail, which is the initialisation source
            // unioned with the other six. Those six are kept only when voucherdate is '1900-01-01'
            // or {12} holds, which means before the end date. Inventory, NoShowBaseUnit and the
            // sub-unit joins are then added, and GetGroupByStr groups the result.
            var selectSqlStrForZero = filedStr + specStrOfSqlResult.ToString();

            //期初数据汇总
            selectSqlStrForZero = selectSqlStrForZero + " From (" + fieldPositionInit + " Union All  Select * from (" +
                               fieldHWBLQC + " Union All " +
                               fieldStr1 + " Union All " +
                               fieldStrPOSAdjustIn + " Union All " +
                               fieldStrPOSQC + " Union All " +
                               fieldStrPOSQC1 + " Union All " +
                               fieldStrPOSQC2 +
                               ") ThisPOSDetail where (voucherdate='1900-01-01' or (1=1 {12})) ) POSDetail INNER JOIN AA_Inventory Inventory On POSDetail.IDInventory=Inventory.ID    LEFT JOIN AA_Unit NoShowBaseUnit ON POSDetail.idbaseunit=NoShowBaseUnit.id " +
                               strJoinWash +
                               GetGroupByStr(isFreeItemsGroup, warehouseIsGroupSum, inventoryLocationIsGroupSum, batchIsGroupSum, expiryDateIsGroupSum, productionDateIsGroupSum, selectSqlStrForZero, marketingOrganClassIsGroupSum, isGroupSumInventoryClass);
            #endregion

            #region 货位业务发生明细
            // Detail block for receipt/dispatch lines inside the range, with row type 10. The join
            // mapping switches to the detail dictionary, and SpecialFields is cleared so the new
            // Add calls do not hit existing keys.
            this.sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetRDSPositionDetailRptPOSPeriodDetailLeftJoinDictionary();
            var specFieldDetail = new StringBuilder();
            var selectSqlDetail = new StringBuilder(" select 10 eap_reportrowtype,");
            this.sqlContext.SpecialFields.Clear();

            // For merged-flow lines, or lines whose source type is ST1031, the voucher code, id
            // and type come from the source voucher instead of this record.
            this.sqlContext.SpecialFields.Add("VoucherCode", "(case when isMergedFlow=1 or SourceVoucherType.Code='ST1031' then RDRecord_b.Sourcevouchercode else RDRecord.Code end)");

            this.sqlContext.SpecialFields.Add("IDRDRecord", "(case when isMergedFlow=1 or SourceVoucherType.Code='ST1031' then RDRecord_b.SourceVoucherID else RDRecord.ID end)");
            this.sqlContext.SpecialFields.Add("VoucherType", "(case when isMergedFlow=1 or SourceVoucherType.Code='ST1031' then SourceVoucherType.Name else VoucherType.Name end)");
            this.sqlContext.SpecialFields.Add("VoucherTypeCode", "(case when isMergedFlow=1 or SourceVoucherType.Code='ST1031' then SourceVoucherType.Code else VoucherType.Code end)");
            this.sqlContext.SpecialFields.Add("IDVoucherType", "(case when isMergedFlow=1 or SourceVoucherType.Code='ST1031' then RDRecord.idSourceVoucherType else RDRecord.idVoucherType end)");


            this.sqlContext.SpecialFields.Add("BeginBaseQuantity", "CAST(0.00 as numeric(28,8))");
            this.sqlContext.SpecialFields.Add("BeginSubQuantity", "CAST(0.00 as numeric(28,8))");
            this.sqlContext.SpecialFields.Add("BeginAmount", "CAST(0.00 as numeric(28,8))");
            this.sqlContext.SpecialFields.Add("BeginPrice", "CAST(0.00 as numeric(28,8))");
            // rddirectionflag 1 puts the location quantity in Arrival and leaves Dispatch null;
            // any other flag does the reverse. Example: flag 1, base 4, price 2.5 gives
            // ArrivalBaseQuantity 4 and ArrivalAmount 10.
            var arrivalBaseQuantity = "(case rddirectionflag when 1 then LocationDetail.BaseQuantity else null end)";
            this.sqlContext.SpecialFields.Add("ArrivalBaseQuantity", arrivalBaseQuantity);
            var arrivalSubQuantity = "(case rddirectionflag when 1 then LocationDetail.SubQuantity  else null end)";
            // Arrival and dispatch sub quantities come from the flag-split base and sub
            // expressions above, through SCMHelper, with the account precision.
            this.sqlContext.SpecialFields.Add("ArrivalSubQuantity", SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "RDRecord_b.idbaseunit", arrivalBaseQuantity, arrivalSubQuantity));
            this.sqlContext.SpecialFields.Add("ArrivalAmount", "(case rddirectionflag when 1 then (RDRecord_b.Price * LocationDetail.BaseQuantity) else null end)");
            this.sqlContext.SpecialFields.Add("ArrivalPrice", "(case rddirectionflag when 1 then ((RDRecord_b.Price * LocationDetail.BaseQuantity)/(LocationDetail.BaseQuantity)) else null end)");
            var dispatchBaseQuantity = "(case rddirectionflag when 1 then null else LocationDetail.BaseQuantity end)";
            this.sqlContext.SpecialFields.Add("DispatchBaseQuantity", dispatchBaseQuantity);
            var dispatchSubQuantity = "(case rddirectionflag when 1 then null else LocationDetail.SubQuantity end)";
            this.sqlContext.SpecialFields.Add("DispatchSubQuantity", SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "RDRecord_b.idbaseunit", dispatchBaseQuantity, dispatchSubQuantity));
            this.sqlContext.SpecialFields.Add("DispatchAmount", "(case rddirectionflag when 1 then null else (RDRecord_b.Price * LocationDetail.BaseQuantity) end)");
            this.sqlContext.SpecialFields.Add("DispatchPrice", "(case rddirectionflag when 1 then null else ((RDRecord_b.Price * LocationDetail.BaseQuantity)/(LocationDetail.BaseQuantity)) end)");
            // Balance columns are zero on detail rows, while the opening columns are zero casts of
            // numeric(28,8).
            this.sqlContext.SpecialFields.Add("BaseQuantity", "CAST(0.00 as numeric(28,8))");
            this.sqlContext.SpecialFields.Add("SubQuantity", "CAST(0.00 as numeric(28,8))");
            this.sqlContext.SpecialFields.Add("Amount", "CAST(0.00 as numeric(28,8))");
            this.sqlContext.SpecialFields.Add("Price", "CAST(0.00 as numeric(28,8))");
            this.sqlContext.SpecialFields.Add("InventoryLocation", "InventoryLocation.Name ");
            this.sqlContext.SpecialFields.Add("IDInventoryLocation", "InventoryLocation.ID ");
            this.sqlContext.SpecialFields.Add("InventoryBarCode", "isnull(RDRecord_b.InvBarCode,'')");

            sqlResult = ReportSqlInterpreterFactory<DetailReportSqlContext>.GetReportSqlResult(this.sqlContext);

            sqlResult.WhereSql = AddFilterOpe(sqlResult.WhereSql);

            // The organ restriction is added again, because this fresh WhereSql does not contain
            // it.
            sqlResult.WhereSql += marketOrgAuthStr;

            // Associate searches keep a '$_WhereSqlForFilter$' token. It is later replaced by
            // filter conditions from queryContext.FilterContext, using this block's warehouse and
            // location columns.
            tempWhere = nounit ? " where (1=1) $_WhereSqlForFilter$ " : sqlResult.WhereSql;
            specFieldDetail.Append(sqlResult.SelectSql);
            specFieldDetail.Append(",RDRecord.CreatedTime ");
            selectSqlDetail.Append(specFieldDetail.ToString());

            // Each join is added only when the interpreter has not already emitted that alias, so
            // the same alias is never joined twice. State and VoucherType refer to RDRecord, so
            // that join is appended first.
            if (!this.sqlContext.CurrentLeftTablesCollection.ContainsKey("RDRecord"))
                sqlResult.JoinSql += @" Inner JOIN ST_RDRecord RDRecord on RDRecord.ID=RDRecord_b.idRDRecordDTO ";
            if (!this.sqlContext.CurrentLeftTablesCollection.ContainsKey("State"))
                sqlResult.JoinSql += @" LEFT JOIN (select id,Code  from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846') State on RDRecord.VoucherState=State.id ";
            if (!this.sqlContext.CurrentLeftTablesCollection.ContainsKey("SourceVoucherType"))
                sqlResult.JoinSql += @" Left  JOIN SM_VoucherType AS SourceVoucherType ON RDRecord_b.idSourceVoucherType=SourceVoucherType.id ";
            if (!this.sqlContext.CurrentLeftTablesCollection.ContainsKey("InventoryClass"))
                sqlResult.JoinSql += @" left join  AA_InventoryClass   as InventoryClass on InventoryClass.ID=Inventory.idInventoryClass ";
            if (!this.sqlContext.CurrentLeftTablesCollection.ContainsKey("VoucherType"))
                sqlResult.JoinSql += @" INNER JOIN SM_VoucherType AS VoucherType ON RDRecord.idVoucherType=VoucherType.id ";
            //获取自己拼的from字符串
            selectSqlDetail.Append(" " + sqlResult.JoinSql.ToString() + strJoinWash);

            // Format items {0} and {1} are filled when the block is appended to the result. {0}
            // receives the date range with the location and warehouse filters, and {1} the detail
            // auth.
            tempWhere = tempWhere + (!isAudit ? " and State.Code='01' " : "") + " {0} {1} and VoucherType.Code not in ('SYS0931','SYS0932','SYS0923') ";
            // Lines dated before the system begin date never appear as detail.
            tempWhere = tempWhere + " and RDRecord.VoucherDate>='" + ReportDateHelper.GetSysBeginDate() + "' ";
            selectSqlDetail.Append(" " + tempWhere);
            // The associate fragment for checked details is appended after its 'where 1=1' prefix
            // is removed.
            selectSqlDetail.Append(" " + wheresqlRDRecord_bPOSCheckDetail.Replace("where 1=1", ""));
            // In the non-associate case the where clause has no token, so this Replace changes
            // nothing.
            selectSqlDetail.Replace("$_WhereSqlForFilter$", GetQueryContextWhereSQL(queryContext.FilterContext, "RDRecord_b.idwarehouse", "LocationDetail.IDInvLocation"));

            selectSqlDetail.Append(sqlResult.DataAuthSql);
            #endregion

            #region 取调整单@「入库」
            // Adjust-in lines appear as receipts: base quantity goes in Arrival, amounts are zero
            // and dispatch is null. Their join mapping comes from the adjust-in dictionary.
            this.sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetRDSPositionDetailRptPOSPositionAdjustInDetailLeftJoinDictionary();

            var specFieldAdjustInStr = new System.Text.StringBuilder();

            var selectSqlOfAdjustIn = new System.Text.StringBuilder(" select 10 eap_reportrowtype,");

            this.sqlContext.SpecialFields.Clear();

            //数量金额要置为0.00 此时报表的数据统一放在"收入"里面   
            this.sqlContext.SpecialFields.Add("BusiTypeCode", "null");
            this.sqlContext.SpecialFields.Add("BusinessType", "null");
            this.sqlContext.SpecialFields.Add("IDBusinessType", "null");
            this.sqlContext.SpecialFields.Add("BeginBaseQuantity", "CAST(0.00 as numeric(28,8))");
            this.sqlContext.SpecialFields.Add("BeginSubQuantity", "CAST(0.00 as numeric(28,8))");
            this.sqlContext.SpecialFields.Add("BeginAmount", "CAST(0.00 as numeric(28,8))");
            this.sqlContext.SpecialFields.Add("BeginPrice", "CAST(0.00 as numeric(28,8))");
            this.sqlContext.SpecialFields.Add("ArrivalBaseQuantity", "BaseQuantity");
            this.sqlContext.SpecialFields.Add("ArrivalSubQuantity", SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "RDRecord_b.idbaseunit", "BaseQuantity", "SubQuantity"));
            this.sqlContext.SpecialFields.Add("ArrivalAmount", "CAST(0.00 as numeric(28,8))");
            this.sqlContext.SpecialFields.Add("ArrivalPrice", "CAST(0.00 as numeric(28,8))");
            this.sqlContext.SpecialFields.Add("DispatchBaseQuantity", "null");
            this.sqlContext.SpecialFields.Add("DispatchSubQuantity", "null");
            this.sqlContext.SpecialFields.Add("DispatchAmount", "null");
            this.sqlContext.SpecialFields.Add("DispatchPrice", "null");
            this.sqlContext.SpecialFields.Add("BaseQuantity", "CAST(0.00 as numeric(28,8))");
            this.sqlContext.SpecialFields.Add("SubQuantity", "CAST(0.00 as numeric(28,8))");
            this.sqlContext.SpecialFields.Add("Amount", "CAST(0.00 as numeric(28,8))");
            this.sqlContext.SpecialFields.Add("Price", "CAST(0.00 as numeric(28,8))");

            this.sqlContext.SpecialFields.Add("VoucherCode", "RDRecord.Code");
            this.sqlContext.SpecialFields.Add("IDProject", "null ");
            this.sqlContext.SpecialFields.Add("Project", "''");
            this.sqlContext.SpecialFields.Add("Currency", "null ");
            this.sqlContext.SpecialFields.Add("IDCurrency", "null ");
            this.sqlContext.SpecialFields.Add("InventoryLocation", "InventoryLocation.Name ");
            this.sqlContext.SpecialFields.Add("IDInventoryLocation", "InventoryLocation.ID ");
            this.sqlContext.SpecialFields.Add("Brand", "''");
            this.sqlContext.SpecialFields.Add("IDBrand", "null");
            this.sqlContext.SpecialFields.Add("SaleOrderCode", "''");
            this.sqlContext.SpecialFields.Add("SaleOrderID", "null");
            this.sqlContext.SpecialFields.Add("InventoryBarCode", "isnull(RDRecord_b.InvBarCode,'')");

            sqlResult = ReportSqlInterpreterFactory<DetailReportSqlContext>.GetReportSqlResult(this.sqlContext);

            sqlResult.WhereSql = AddFilterOpe(sqlResult.WhereSql);

            sqlResult.WhereSql += marketOrgAuthStr;

            // The associate form again ends with the filter token, replaced below using the header
            // warehouse and InventoryLocation.id.
            tempWhere = nounit ? " where (1=1) $_WhereSqlForFilter$" : sqlResult.WhereSql;

            specFieldAdjustInStr.Append(sqlResult.SelectSql);
            specFieldAdjustInStr.Append(",RDRecord.CreatedTime ");
            selectSqlOfAdjustIn.Append(specFieldAdjustInStr.ToString());

            // The RDRecord join is added only if missing and links by idPositionAdjustVoucherDTO.
            if (!this.sqlContext.CurrentLeftTablesCollection.ContainsKey("RDRecord"))
                sqlResult.JoinSql += @" Inner JOIN ST_RDRecord RDRecord on RDRecord.ID=RDRecord_b.idPositionAdjustVoucherDTO ";
            if (!this.sqlContext.CurrentLeftTablesCollection.ContainsKey("State"))
                sqlResult.JoinSql += @" LEFT JOIN (select id,Code  from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846') State on RDRecord.VoucherState=State.id ";
            if (!this.sqlContext.CurrentLeftTablesCollection.ContainsKey("InventoryClass"))
                sqlResult.JoinSql += @" left join  AA_InventoryClass   as InventoryClass on InventoryClass.ID=Inventory.idInventoryClass ";
            if (!this.sqlContext.CurrentLeftTablesCollection.ContainsKey("VoucherType"))
                sqlResult.JoinSql += @" INNER JOIN SM_VoucherType AS VoucherType ON RDRecord.idVoucherType=VoucherType.id ";

            selectSqlOfAdjustIn.Append(" " + sqlResult.JoinSql.ToString() + strJoinWash);

            // Unlike the detail block, there is no voucher-type exclusion or system-begin limit
            // here. {0} and {1} receive the adjustment range and the adjustment auth.
            tempWhere = tempWhere + (!isAudit ? " and State.Code='01' " : "") + " {0} {1} ";
            selectSqlOfAdjustIn.Append(" " + tempWhere);
            //调整单关联联查条件
            selectSqlOfAdjustIn.Append(" " + wheresqlRDRecord_bPOSPositionAdjustInDetai.Replace("where 1=1", ""));
            selectSqlOfAdjustIn.Replace("$_WhereSqlForFilter$", GetQueryContextWhereSQL(queryContext.FilterContext, "RDRecord.idwarehouse", "InventoryLocation.id"));

            selectSqlOfAdjustIn.Append(sqlResult.DataAuthSql);
            #endregion

            #region 取调整单@「出库」
            // Adjust-out lines appear as dispatches: base quantity goes in Dispatch, amounts are
            // zero and arrival is null.
            this.sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetRDSPositionDetailRptPOSPositionAdjustOutDetailLeftJoinDictionary();


            var specFieldAdjustOutStr = new System.Text.StringBuilder();

            var selectSqlOfAdjustOut = new System.Text.StringBuilder(" select 10 eap_reportrowtype,");

            this.sqlContext.SpecialFields.Clear();
            this.sqlContext.SpecialFields.Add("BusiTypeCode", "null");
            this.sqlContext.SpecialFields.Add("BusinessType", "null");
            this.sqlContext.SpecialFields.Add("IDBusinessType", "null");
            this.sqlContext.SpecialFields.Add("BeginBaseQuantity", "CAST(0.00 as numeric(28,8))");
            this.sqlContext.SpecialFields.Add("BeginSubQuantity", "CAST(0.00 as numeric(28,8))");
            this.sqlContext.SpecialFields.Add("BeginAmount", "CAST(0.00 as numeric(28,8))");
            this.sqlContext.SpecialFields.Add("BeginPrice", "CAST(0.00 as numeric(28,8))");
            this.sqlContext.SpecialFields.Add("ArrivalBaseQuantity", "null");
            this.sqlContext.SpecialFields.Add("ArrivalSubQuantity", "null");
            this.sqlContext.SpecialFields.Add("ArrivalAmount", "null");
            this.sqlContext.SpecialFields.Add("ArrivalPrice", "null");
            this.sqlContext.SpecialFields.Add("DispatchBaseQuantity", "BaseQuantity");
            // The dispatch sub quantity is computed from the line's own base and sub quantities,
            // qualified with RDRecord_b.
            this.sqlContext.SpecialFields.Add("DispatchSubQuantity", SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "RDRecord_b.idbaseunit", "RDRecord_b.baseQuantity", "RDRecord_b.subQuantity"));
            this.sqlContext.SpecialFields.Add("DispatchAmount", "CAST(0.00 as numeric(28,8))");
            this.sqlContext.SpecialFields.Add("DispatchPrice", "CAST(0.00 as numeric(28,8))");
            this.sqlContext.SpecialFields.Add("BaseQuantity", "CAST(0.00 as numeric(28,8))");
            this.sqlContext.SpecialFields.Add("SubQuantity", "CAST(0.00 as numeric(28,8))");
            this.sqlContext.SpecialFields.Add("Amount", "CAST(0.00 as numeric(28,8))");
            this.sqlContext.SpecialFields.Add("Price", "CAST(0.00 as numeric(28,8)) ");

            this.sqlContext.SpecialFields.Add("VoucherCode", "RDRecord.Code");
            this.sqlContext.SpecialFields.Add("IDProject", "null ");
            this.sqlContext.SpecialFields.Add("Project", "''");
            this.sqlContext.SpecialFields.Add("Currency", "null ");
            this.sqlContext.SpecialFields.Add("IDCurrency", "null ");
            this.sqlContext.SpecialFields.Add("InventoryLocation", "InventoryLocation.Name ");
            this.sqlContext.SpecialFields.Add("IDInventoryLocation", "InventoryLocation.ID ");
            this.sqlContext.SpecialFields.Add("Brand", "''");
            this.sqlContext.SpecialFields.Add("IDBrand", "null");
            this.sqlContext.SpecialFields.Add("SaleOrderCode", "''");
            this.sqlContext.SpecialFields.Add("SaleOrderID", "null");
            this.sqlContext.SpecialFields.Add("InventoryBarCode", "isnull(RDRecord_b.InvBarCode,'')");

            sqlResult = ReportSqlInterpreterFactory<DetailReportSqlContext>.GetReportSqlResult(this.sqlContext);

            sqlResult.WhereSql = AddFilterOpe(sqlResult.WhereSql);

            sqlResult.WhereSql += marketOrgAuthStr;

            tempWhere = nounit ? " where (1=1) $_WhereSqlForFilter$ " : sqlResult.WhereSql;

            specFieldAdjustOutStr.Append(sqlResult.SelectSql);
            specFieldAdjustOutStr.Append(",RDRecord.CreatedTime ");
            selectSqlOfAdjustOut.Append(specFieldAdjustOutStr.ToString());

            if (!this.sqlContext.CurrentLeftTablesCollection.ContainsKey("RDRecord"))
                sqlResult.JoinSql += @" Inner JOIN ST_RDRecord RDRecord on RDRecord.ID=RDRecord_b.idPositionAdjustVoucherDTO ";
            if (!this.sqlContext.CurrentLeftTablesCollection.ContainsKey("State"))
                sqlResult.JoinSql += @" LEFT JOIN (select id,Code  from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846') State on RDRecord.VoucherState=State.id ";
            if (!this.sqlContext.CurrentLeftTablesCollection.ContainsKey("InventoryClass"))
                sqlResult.JoinSql += @" left join  AA_InventoryClass   as InventoryClass on InventoryClass.ID=Inventory.idInventoryClass ";
            if (!this.sqlContext.CurrentLeftTablesCollection.ContainsKey("VoucherType"))
                sqlResult.JoinSql += @" INNER JOIN SM_VoucherType AS VoucherType ON RDRecord.idVoucherType=VoucherType.id ";
            // Joins are added in the same order as the adjust-in block, and the sub-unit joins
            // come last.
            selectSqlOfAdjustOut.Append(" " + sqlResult.JoinSql.ToString() + strJoinWash);
            tempWhere += (!isAudit ? " and State.Code='01' " : "");
            tempWhere += " {0} {1} ";

            selectSqlOfAdjustOut.Append(" " + tempWhere);
            //调整单关联联查条件
            selectSqlOfAdjustOut.Append(" " + wheresqlRDRecord_bPOSPositionAdjustOutDetail.Replace("where 1=1", ""));
            selectSqlOfAdjustOut.Replace("$_WhereSqlForFilter$", GetQueryContextWhereSQL(queryContext.FilterContext, "RDRecord.idwarehouse", "InventoryLocation.id"));

            selectSqlOfAdjustOut.Append(sqlResult.DataAuthSql);
            #endregion

            #region 汇总所有明细语句
            var strResult = new StringBuilder();
            // lastWhere uses the WhereSql of the most recent interpretation, the adjust-out one,
            // so reordering the blocks would change the where clause the opening sources receive.
            var lastWhere = nounit ? " where (1=1) $_WhereSqlForFilter$ " : sqlResult.WhereSql;
            // whereSqlOfAdjust fills the filter token with header warehouse and
            // InventoryLocation.id. For format item {0}, barcode becomes a blank literal and the
            // header organ becomes Warehouse.IdmarketingOrgan, because the initialisation source
            // joins the organ through the warehouse.
            var whereSqlOfAdjust = lastWhere.Replace("$_WhereSqlForFilter$", GetQueryContextWhereSQL(queryContext.FilterContext, "RDRecord.idwarehouse", "InventoryLocation.id"));
            // whereSqlOfDetail fills the token with line warehouse and
            // LocationDetail.IDInvLocation. It is used for {1} and {3}, while {5}, {7}, {9} and
            // {11} use the adjust form. The even items from {2} to {12} are the begin or end date
            // limits.
            var whereSqlOfDetail = lastWhere.Replace("$_WhereSqlForFilter$", GetQueryContextWhereSQL(queryContext.FilterContext, "RDRecord_b.idwarehouse", "LocationDetail.IDInvLocation"));

            //期初部分
            strResult.AppendFormat(selectSqlStrForZero,
                whereSqlOfAdjust.Replace("RDRecord_b.InvBarCode", "' '").Replace("RDRecord.IdmarketingOrgan", " Warehouse.IdmarketingOrgan ") + " " + wheresqlRDRecord_bHWBLQC.Replace("where 1=1", "").Replace("RDRecord_b.InvBarCode", "' '").Replace("RDRecord.idmarketingOrgan", "Warehouse.idmarketingOrgan").Replace("RDRecord.IdmarketingOrgan", "Warehouse.idmarketingOrgan") + STAuthHelper.GetRDSPositionFromPositionInitAuth(),
                whereSqlOfDetail + " " + wheresqlRDRecord_bPOSPeriodDetail.Replace("where 1=1", "") + STAuthHelper.GetRDSPositionDetailAuth(),
                " and VoucherDate<'" + ReportDateHelper.GetBeginDate(DateBegin) + "' ",
                whereSqlOfDetail + " " + wheresqlRDRecord_bPOSCheckDetail.Replace("where 1=1", "") + STAuthHelper.GetRDSPositionDetailAuth(),
                " and VoucherDate<'" + ReportDateHelper.GetEndDate(DateEnd) + "' ",
                whereSqlOfAdjust + " " + wheresqlRDRecord_bPOPeriodSPositionAdjustInDetail.Replace("where 1=1", "") + STAuthHelper.GetRDSPositionFromPositionAdjustVoucherAuth(),
                " and VoucherDate<'" + ReportDateHelper.GetBeginDate(DateBegin) + "' ",
                whereSqlOfAdjust + " " + wheresqlRDRecord_bPOPeriodSPositionAdjustInDetail.Replace("where 1=1", "") + STAuthHelper.GetRDSPositionFromPositionAdjustVoucherAuth(),
                " and VoucherDate<'" + ReportDateHelper.GetEndDate(DateEnd) + "' ",
                whereSqlOfAdjust + wheresqlRDRecord_bPOSPeriodPositionAdjustOutDetail.Replace("where 1=1", "") + STAuthHelper.GetRDSPositionFromPositionAdjustVoucherAuth(),
                " and VoucherDate<'" + ReportDateHelper.GetBeginDate(DateBegin) + "' ",
                whereSqlOfAdjust + " " + wheresqlRDRecord_bPOSPeriodPositionAdjustOutDetail.Replace("where 1=1", "") + STAuthHelper.GetRDSPositionFromPositionAdjustVoucherAuth(),
                "  and VoucherDate<'" + ReportDateHelper.GetEndDate(DateEnd) + "' ",
                "  and VoucherDate<'" + ReportDateHelper.GetBeginDate(DateBegin) + "' ");
            // The comment text and the Union All join the opening block to the first detail block,
            // and each later block is joined the same way.
            strResult.Append(" \r\n                      -- 以下是明细信息 \r\n                      ");
            strResult.Append(" Union All ");

            // The detail range includes both ends, with boundary text from ReportDateHelper. The
            // opening sources used strict 'less than' cut-offs, so a date is never counted in
            // both.
            var dateRangeSql = " and VoucherDate>='" + ReportDateHelper.GetBeginDate(DateBegin) + "' and VoucherDate<='" + ReportDateHelper.GetEndDate(DateEnd) + "' ";
            //业务发生明细
            strResult.AppendFormat(selectSqlDetail.ToString(),
                dateRangeSql + inventoryLocationInfo + (warehouse.Length > 0 ? " and RDRecord_b.idwarehouse in(" + warehouse + ")" : ""),
                STAuthHelper.GetRDSPositionDetailAuth());
            strResult.Append(" Union All ");

            // Adjustment blocks need the location filter on InventoryLocation.id and the warehouse
            // filter on Warehouse.id, so the detail form is rewritten here.
            var adjustRangeSql = dateRangeSql + inventoryLocationInfo.Replace("and LocationDetail.IDInvLocation in ", "and InventoryLocation.id in") + (warehouse.Length > 0 ? " and Warehouse.id in(" + warehouse + ")" : "");
            //入库调整明细
            strResult.AppendFormat(selectSqlOfAdjustIn.ToString(), adjustRangeSql, STAuthHelper.GetRDSPositionFromPositionAdjustVoucherAuth());
            strResult.Append(" Union All ");
            //出库调整明细
            strResult.AppendFormat(selectSqlOfAdjustOut.ToString(), adjustRangeSql, STAuthHelper.GetRDSPositionFromPositionAdjustVoucherAuth());
            // Any SubUnit.Name in the assembled text is renamed to ReportSubunit.Name. This is a
            // case-sensitive match, so the existing ReportSubunit.Name text is left alone.
            strResult.Replace("SubUnit.Name", "ReportSubunit.Name");
            #endregion

            // The whole union becomes derived table POSTotal. TOP 100 PERCENT keeps every row.
            return "  select TOP 100 PERCENT  *  from (" + strResult.ToString() + ") POSTotal";
        }

        /// <summary>
        /// 获取所有自由项特为赋值为''
        /// </summary>
        /// <param name="isFreeItemsGroup"></param>
        /// <param name="specFields"></param>
        private void GetFreeIetmFeilds(bool[] isFreeItemsGroup, Dictionary<string, string> specFields)
        {
            // Each flag yields either a POSDetail column or a blank literal for that free item.
            // Because Dictionary.Add is used, the keys FreeItem0 upward must not already be in the
            // map.
            for (int i = 0; i < isFreeItemsGroup.Length; i++)
            {
                if (isFreeItemsGroup[i])
                {
                    specFields.Add("FreeItem" + i, " POSDetail.FreeItem" + i);
                }
                else
                {
                    specFields.Add("FreeItem" + i, "''");
                }
            }
        }

        /// <summary>
        /// Inventory user-defined fields are wrapped in max() so the grouped opening query can
        /// select them. Inventory here is the outer join alias, not the one inside POSDetail.
        /// </summary>
        private void GetInventoryPriuserdefnvc(Dictionary<string, string> specFields)
        {
            specFields.Add("Inventorypriuserdefnvc1", "max(Inventory.priuserdefnvc1)");
            specFields.Add("Inventorypriuserdefnvc2", "max(Inventory.priuserdefnvc2)");
            specFields.Add("Inventorypriuserdefnvc3", "max(Inventory.priuserdefnvc3)");
            specFields.Add("Inventorypriuserdefnvc4", "max(Inventory.priuserdefnvc4)");
            specFields.Add("Inventorypriuserdefnvc5", "max(Inventory.priuserdefnvc5)");
            specFields.Add("Inventorypriuserdefdecm1", "max(Inventory.priuserdefdecm1)");
            specFields.Add("Inventorypriuserdefdecm2", "max(Inventory.priuserdefdecm2)");
            specFields.Add("Inventorypriuserdefdecm3", "max(Inventory.priuserdefdecm3)");
            specFields.Add("Inventorypriuserdefdecm4", "max(Inventory.priuserdefdecm4)");
            specFields.Add("Inventorypriuserdefdecm5", "max(Inventory.priuserdefdecm5)");
        }

        private string GetGroupByStr(bool[] isFreeItemsGroup, bool isWarehouseGrouped, bool isInventoryLocationGrouped,
           bool isBatchGrouped, bool isExpiryDateGrouped, bool isProductionDate, string selectSql, bool isMarketingOrganClassGrouped, bool isInventoryClassGrouped)
        {
            StringBuilder sb = new StringBuilder();
            // The fixed inventory and unit columns are always grouped, and each optional dimension
            // is appended only when its flag is set. Example: warehouse and batch grouped with no
            // level grouping yields
            // '...SubUnitCode,POSDetail.IDWarehouse,Warehouse,WarehouseCode,POSDetail.marketingOrganID,...,Batch'.
            sb.Append(" Group By POSDetail.Inventory,InventoryCode,POSDetail.IDInventory,Inventoryshorthand,POSDetail.Specification,BaseUnit,BaseUnitCode,SubUnit,SubUnitCode");

            if (isWarehouseGrouped)
            {
                sb.Append(",POSDetail.IDWarehouse,Warehouse,WarehouseCode");
            }
            else
            {
                sb.Append(" ");
            }
            if (isMarketingOrganClassGrouped)
            {
                // Appends the level fragment built in GetReportSql. It is empty when no level
                // column was selected.
                sb.Append(MarketingOrganClassGroupBy);
            }
            else
            {
                // Without level grouping, the plain organ columns are always grouped, matching
                // their unconditional POSDetail mapping.
                sb.Append(",POSDetail.marketingOrganID,POSDetail.marketingOrganCode,POSDetail.marketingOrganName ");
            }
            if (isInventoryClassGrouped)
            {
                sb.Append(InventoryClassGroupBy);
            }
            else
            {
                sb.Append(",POSDetail.IDInventoryClass,POSDetail.InventoryClassCode,POSDetail.InventoryClass ");
            }
            if (isInventoryLocationGrouped)
            {
                // Location is grouped under the same flag that chose POSDetail location columns in
                // the opening SpecialFields.
                sb.Append(",IDInventoryLocation,InventoryLocation,InventoryLocationCode");
            }
            else
            {
                sb.Append(" ");
            }

            if (isBatchGrouped)
            {
                sb.Append(",Batch");
            }
            else
            {
                sb.Append(" ");
            }
            if (isExpiryDateGrouped)
            {
                sb.Append(",ExpiryDate");
            }
            else
            {
                sb.Append(" ");
            }
            if (isProductionDate)
            {
                sb.Append(",ProductionDate");
            }
            else
            {
                sb.Append(" ");
            }

            // Barcode is grouped only if the select text contains this exact expression, which the
            // opening SpecialFields always maps.
            if (selectSql.Contains("isnull(POSDetail.InventoryBarCode,'')"))
            {
                sb.Append(",isnull(POSDetail.InventoryBarCode,'')");
            }
            else
            {
                sb.Append("");
            }

            string freeItemGroupStr = GetFreeIetmFeilds(isFreeItemsGroup);

            return sb.ToString() + freeItemGroupStr;
        }

        #region 获取分组后的字符串
        /// <summary>
        /// Walks exactly ten flags and adds ',Freeitem' with the index for each one set. An array
        /// shorter than ten throws IndexOutOfRangeException.
        /// </summary>
        private string GetFreeIetmFeilds(bool[] isFreeItemsGroup)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < 10; i++)
            {
                if (isFreeItemsGroup[i])
                {
                    sb.Append(",Freeitem" + i);
                }
                else
                {
                    sb.Append(" ");
                }
            }

            return sb.ToString();
        }
        #endregion

        /// <summary>
        /// 将逗号分隔的ID列表转换为IN子句中的字符串常量列表
        /// </summary>
        private static string ToSqlInList(string values)
        {
            // A null or empty input gives an empty string, and callers treat that as no filter.
            if (string.IsNullOrEmpty(values))
            {
                return "";
            }
            var items = new List<string>();
            foreach (string part in values.Split(','))
            {
                var item = part.Trim();
                // Splits on commas, trims, strips one pair of surrounding quotes, skips blanks and
                // doubles inner quotes. Example: "a, 'b',,c'd" gives 'a','b','c''d'.
                if (item.Length >= 2 && item.StartsWith("'") && item.EndsWith("'"))
                {
                    item = item.Substring(1, item.Length - 2);
                }
                if (item.Length == 0)
                {
                    continue;
                }
                items.Add("'" + item.Replace("'", "''") + "'");
            }
            return string.Join(",", items);
        }


        /// <summary>
        /// 根据过滤方案上下文查询存储上下文条件SQL
        /// </summary>
        /// <returns>返回存储上下文条件的SQL</returns>
        private string GetQueryContextWhereSQL(FilterContext filterContext, string warehouseField, string inventorylocationField)
        {
            // Acts only when queryContext.FilterContext is set and IsFilterSearch is true. For
            // each key whose table has a first cell that is not DBNull, one equality is added;
            // other rows are ignored. Example: key Warehouse with value W1 gives " and
            // RDRecord.idwarehouse='W1'".
            var whereSql = "";
            //查看查询过程如果有查询条件过滤SQL执行
            if (queryContext.FilterContext != null && queryContext.FilterContext.IsFilterSearch)
            {
                foreach (string filterKey in filterContext.FilterInfo.Keys)
                {
                    DataTable filterDT = filterContext.FilterInfo[filterKey];
                    if (filterDT != null && filterDT.Rows.Count != 0 && !DBNull.Value.Equals(filterDT.Rows[0].ItemArray[0]))
                    {
                        //判断过滤SQL
                        if ((filterKey.ToLower()).Equals("inventory") && filterDT.Rows.Count > 0)
                        {
                            whereSql += " and RDRecord_b.IDInventory='" + filterDT.Rows[0].ItemArray[0].ToString().Replace("'", "''") + "'";
                        }
                        //判断过滤SQL
                        if (filterKey.ToLower().Equals("warehouse") && filterDT.Rows.Count > 0)
                        {
                            whereSql += " and " + warehouseField + "='" + filterDT.Rows[0].ItemArray[0].ToString().Replace("'", "''") + "'";
                        }
                        //判断过滤SQL
                        if (filterKey.ToLower().Equals("inventorylocation") && filterDT.Rows.Count > 0)
                        {
                            whereSql += " and " + inventorylocationField + "='" + filterDT.Rows[0].ItemArray[0].ToString().Replace("'", "''") + "'";
                        }
                        //判断过滤SQL
                        if (filterKey.ToLower().Equals("batch") && filterDT.Rows.Count > 0)
                        {
                            // Batch is compared through isnull, so a null batch matches the empty
                            // string.
                            whereSql += " and isnull(RDRecord_b.Batch,'')='" + filterDT.Rows[0].ItemArray[0].ToString().Replace("'", "''") + "'";
                        }
                    }
                }
            }
            return whereSql;
        }

        /// <summary>
        /// 处理过滤操作
        /// </summary>
        /// <param name="whereSQL">原始StockWhere语句</param>
        /// <returns>返回StockWhere语句</returns>
        private string AddFilterOpe(string whereSQL)
        {
            // Acts only if the plan has Inventory.Disabled and the where clause does not already
            // mention it. A BeginValue of '1' removes the item, so later calls skip it. Any other
            // value keeps only enabled or null-flagged inventory. Expiry conditions are always
            // appended.
            if (this.sqlContext.SearchPlanItems["Inventory.Disabled"] != null && !whereSQL.Contains("Inventory.Disabled"))
            {
                if (this.sqlContext.SearchPlanItems["Inventory.Disabled"].BeginValue == "1")
                {
                    this.sqlContext.SearchPlanItems.Remove(this.sqlContext.SearchPlanItems["Inventory.Disabled"]);
                }
                else
                {
                    whereSQL += " and (Inventory.Disabled = 0 or Inventory.Disabled is null) ";
                }
            }

            string expirySql = SCMHelper.GetExpiryWhereSql(this.sqlContext);

            whereSQL = whereSQL + expirySql;

            return whereSQL;
        }

        /// <summary>
        /// 获取单据范围过滤表的SQL数据
        /// </summary>
        /// <param name="filterContext">过滤上下文</param>
        /// <param name="sqlResult">初始化的ReportSqlResult</param>
        /// <returns>返回执行结果DataTable</returns>
        protected override System.Collections.Generic.Dictionary<string, string> GetFilterSqlDic(FilterContext filterContext, ReportSqlResult sqlResult)
        {
            // Through InitReportSqlContext, this assigns this.sqlContext as well, so the local
            // sqlContext and this.sqlContext refer to the same object below.
            var sqlContext = this.InitReportSqlContext(queryContext);

            sqlResult = ReportSqlInterpreterFactory<DetailReportSqlContext>.GetReportSqlResult(sqlContext);

            #region sql语句组织

            sqlResult.WhereSql = AddFilterOpe(sqlResult.WhereSql);

            string filterSql = "";
            string filterTableSQL = "";
            Dictionary<string, string> dic = new System.Collections.Generic.Dictionary<string, string>();

            var specSB = new System.Text.StringBuilder();

            bool isExistMutiLevelFilter = sqlContext.GroupColInfoCollection.IsExistMutiLevelGroup("IDInventoryLocation");

            var tempWhereHasPostion = "";
            string warehouse = "";
            if (this.sqlContext.SearchPlanInfo.SearchPlanItems["Warehouse.ID"] != null && this.sqlContext.SearchPlanInfo.SearchPlanItems["Warehouse.ID"].BeginValue != "")
            {
                warehouse = ToSqlInList(this.sqlContext.SearchPlanInfo.SearchPlanItems["Warehouse.ID"].BeginValue);
            }
            var inventoryLocation = "";
            if (this.sqlContext.SearchPlanInfo.SearchPlanItems["InventoryLocation.ID"] != null && this.sqlContext.SearchPlanInfo.SearchPlanItems["InventoryLocation.ID"].BeginValue != "")
            {
                inventoryLocation = ToSqlInList(this.sqlContext.SearchPlanInfo.SearchPlanItems["InventoryLocation.ID"].BeginValue);
            }


            var searchPlanInfo = this.sqlContext.SearchPlanInfo.SearchPlanItems;

            var isAudit = false;

            // Same audit rule as GetReportSql: only '1' lifts the state restriction, and associate
            // searches may override it.
            if (searchPlanInfo["IsAudit"] != null && searchPlanInfo["IsAudit"].BeginValue == "1")
            {
                isAudit = true;
            }

            //查询截止日期
            System.DateTime DateBegin = System.DateTime.MinValue;
            // Both dates are reassigned on every path below.
            System.DateTime DateEnd = System.DateTime.MinValue;

            var accountSrv = ServiceFactory.getService<AccountInfo>() as AccountInfo;

            PeriodDTO periodDTOFirst = new PeriodDTO();
            PeriodDTO periodDTOLast = new PeriodDTO();
            accountSrv.GetFirstPeriodInfo();
            periodDTOFirst = accountSrv.GetFirstPeriodInfo();
            periodDTOLast = accountSrv.GetLastPeriodInfo();

            if (searchPlanInfo["VoucherDate"] != null)
            {
                if (searchPlanInfo["VoucherDate"].BeginValue != "")
                {
                    DateBegin = Convert.ToDateTime(searchPlanInfo["VoucherDate"].BeginValue);
                }
                else
                {
                    DateBegin = ((SMPeriodDTO)periodDTOFirst).DBegin;
                }
                if (searchPlanInfo["VoucherDate"].EndValue != "")
                {
                    DateEnd = Convert.ToDateTime(searchPlanInfo["VoucherDate"].EndValue);
                }
                else
                {
                    DateEnd = ((SMPeriodDTO)periodDTOLast).EndDate;
                }
            }
            else
            {
                DateBegin = ((SMPeriodDTO)periodDTOFirst).DBegin;
                DateEnd = ((SMPeriodDTO)periodDTOLast).EndDate;

            }

            // Only the LocationDetail form is built here; the adjustment sources write their own
            // column forms inline.
            var inventoryLocationInfo = inventoryLocation.Length > 0 ? " and LocationDetail.IDInvLocation in (select IDSon from AA_ParentInventoryLocation where IDParent in (" + inventoryLocation + ")) " : "";
            var wheresqlRDRecord_bHWBLQC = "";
            var wheresqlPOSPeriodDetail = "";
            var wheresqlPOSCheckDetail = "";
            var wheresqlPOSQCPD = "";
            var wheresqlPOSPeriodPositionAdjustOutDetail = "";
            var wheresqlPOPeriodSPositionAdjustInDetail = "";
            var wheresqlPOSPositionAdjustOutDetail = "";
            var wheresqlPOSPositionAdjustInDetai = "";
            var wheresqlPOSPositionPeriodDetai = "";

            //特殊情况处理，关联联查是从仓库货位结存表跳转过来的，需要考虑有效性
            if (this.sqlContext.ReportSearchType == ReportSearchType.Associate || this.sqlContext.ReportSearchType == ReportSearchType.AssociateFirstView)
            {
                IReportAssociate iReportAssociate = ServiceFactory.getService<IReportAssociate>() as IReportAssociate;
                queryContext.ReportName = this.sqlContext.QueryString["SourceReportName"];
                SerializableDictionary<string, string> detailIDSqlOfDict = iReportAssociate.ExecuteAssociate(queryContext).DetailIDSqlOfDict;
                wheresqlRDRecord_bHWBLQC = detailIDSqlOfDict["wheresqlHWBLQC"].ToString();
                wheresqlPOSPeriodDetail = detailIDSqlOfDict["wheresqlPOSPeriodDetail"].ToString();
                wheresqlPOSCheckDetail = detailIDSqlOfDict["wheresqlPOSCheckDetail"].ToString();
                wheresqlPOSQCPD = detailIDSqlOfDict["wheresqlPOSQCPD"].ToString();
                wheresqlPOSPeriodPositionAdjustOutDetail = detailIDSqlOfDict["wheresqlPOSPeriodPositionAdjustOutDetail"].ToString();
                wheresqlPOPeriodSPositionAdjustInDetail = detailIDSqlOfDict["wheresqlPOPeriodSPositionAdjustInDetail"].ToString();
                wheresqlPOSPositionAdjustOutDetail = detailIDSqlOfDict["wheresqlPOSPositionAdjustOutDetail"].ToString();
                wheresqlPOSPositionAdjustInDetai = detailIDSqlOfDict["wheresqlPOSPositionAdjustInDetai"].ToString();
                wheresqlPOSPositionPeriodDetai = detailIDSqlOfDict["wheresqlPOSPositionPeriodDetai"].ToString();

                //有效性
                var strIsAudit = detailIDSqlOfDict["isAuditFlagLink"].ToString();
                if (strIsAudit == "true") //不考虑有效性
                {
                    isAudit = true;
                }

                //联查日期
                DateBegin = Convert.ToDateTime(detailIDSqlOfDict["BeginDate"]);
                DateEnd = Convert.ToDateTime(detailIDSqlOfDict["EndDate"]);

            }

            // Common select list for all five sources, with only the warehouse, inventory,
            // location and batch columns the four drop-down queries read.
            var fieldStr1 = @"select  Warehouse.id AS IDwarehouse,Warehouse.code WarehouseCode,Warehouse.Name Warehouse,Inventory.ID as IDInventory, Inventory.Code InventoryCode,Inventory.Name Inventory,Inventory.shorthand shorthand,
               InventoryLocation.ID as IDInventoryLocation,InventoryLocation.Name as InventoryLocation, RDRecord_b.Batch ";

            var fieldStr1_Sb = new System.Text.StringBuilder(fieldStr1);
            #region 货位初始化数据
            // Source for initialisation lines. The interpreter supplies the joins from the
            // initialisation dictionary.
            sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetRDSPositionTotalHWBLQCLeftJoinDictionary();
            sqlResult = ReportSqlInterpreterFactory<DetailReportSqlContext>.GetReportSqlResult(sqlContext);
            sqlResult.WhereSql = AddFilterOpe(sqlResult.WhereSql);

            // Strips the header organ join in both its _Ext and plain forms, matching the exact
            // text. The where reference to RDRecord.IdmarketingOrgan becomes a blank literal just
            // below.
            sqlResult.JoinSql = sqlResult.JoinSql.Replace("left join  AA_MarketingOrgan_Ext as RDRecord_MarketingOrgan on RDRecord.idmarketingOrgan=RDRecord_MarketingOrgan.id", "");
            sqlResult.JoinSql = sqlResult.JoinSql.Replace("left join  AA_MarketingOrgan   as RDRecord_MarketingOrgan on RDRecord.idmarketingOrgan=RDRecord_MarketingOrgan.id", "");

            fieldStr1_Sb.Append(sqlResult.JoinSql);
            if (!this.sqlContext.CurrentLeftTablesCollection.ContainsKey("RDRecord"))
            { fieldStr1_Sb.Append(@"Inner Join ST_PositionInit AS RDRecord on RDRecord_b.IDPositionInitDTO=RDRecord.ID"); }

            //期初不处理市场组织(单头)
            sqlResult.WhereSql = sqlResult.WhereSql.Replace("RDRecord.IdmarketingOrgan", "' '");
            tempWhereHasPostion = sqlResult.WhereSql;
            tempWhereHasPostion = tempWhereHasPostion.Replace("RDRecord_b.InvBarCode", "' '");
            //加入额外的过滤条件 
            tempWhereHasPostion += (!isAudit ? "  and RDRecord_b.voucherState='CB61249F-8222-44E0-B177-61FBC108AB61' " : "");
            tempWhereHasPostion += inventoryLocationInfo;
            tempWhereHasPostion += warehouse.Length > 0 ? " and RDRecord_b.idwarehouse in (" + warehouse + ")" : "";
            fieldStr1_Sb.Append(@" " + tempWhereHasPostion);


            if (this.sqlContext.ReportSearchType == ReportSearchType.Associate || this.sqlContext.ReportSearchType == ReportSearchType.AssociateFirstView)
            {
                fieldStr1_Sb.Append(" " + wheresqlRDRecord_bHWBLQC.Replace("where 1=1", "") + " ");
            }

            fieldStr1_Sb.Append(STAuthHelper.GetRDSPositionFromPositionInitAuth());
            fieldStr1_Sb.Append(sqlResult.DataAuthSql);
            specSB.Append(fieldStr1_Sb);
            specSB.Append(" union all  ");
            #endregion
            #region 货位业务明细数据
            // Source for voucher detail lines inside the date range, which includes both ends.
            // Joins are added only when the interpreter has not emitted those aliases.
            sqlContext.SpecialFields.Clear();
            var fieldStr2_Sb = new System.Text.StringBuilder(fieldStr1);
            sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetRDSPositionTotalRptPOSCheckDetailLeftJoinDictionary();
            sqlResult = ReportSqlInterpreterFactory<DetailReportSqlContext>.GetReportSqlResult(sqlContext);
            sqlResult.WhereSql = AddFilterOpe(sqlResult.WhereSql);
            fieldStr2_Sb.Append(sqlResult.JoinSql);
            if (!this.sqlContext.CurrentLeftTablesCollection.ContainsKey("RDRecord"))
                fieldStr2_Sb.Append("  inner join  ST_RDRecord   as RDRecord on RDRecord_b.IDRDRecordDTO=RDRecord.ID");
            if (!this.sqlContext.CurrentLeftTablesCollection.ContainsKey("VoucherType"))
                fieldStr2_Sb.Append(" INNER JOIN SM_VoucherType AS VoucherType ON RDRecord.idVoucherType=VoucherType.id ");
            //有效性
            if (!this.sqlContext.CurrentLeftTablesCollection.ContainsKey("State"))
                fieldStr2_Sb.Append(@" LEFT JOIN (select id,code from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846') State on RDRecord.VoucherState=State.id ");
            if (!this.sqlContext.CurrentLeftTablesCollection.ContainsKey("LocationDetail"))
                fieldStr2_Sb.Append(" inner join ST_LocationDetail AS LocationDetail ON RDRecord_b.ID=LocationDetail.idRDRecordDetailDTO");

            tempWhereHasPostion = sqlResult.WhereSql;
            tempWhereHasPostion += @" and VoucherDate>='" + ReportDateHelper.GetBeginDate(DateBegin) + "' and VoucherDate<='" + ReportDateHelper.GetEndDate(DateEnd) + "' " +
                                    STAuthHelper.GetRDSPositionDetailAuth() +
                                    @" and VoucherType.Code not in ('SYS0931','SYS0932','SYS0923') ";
            tempWhereHasPostion += inventoryLocationInfo;
            tempWhereHasPostion += warehouse.Length > 0 ? " and RDRecord_b.idwarehouse in (" + warehouse + ")" : "";
            tempWhereHasPostion += (!isAudit ? " and State.Code = '01' " : "");
            fieldStr2_Sb.Append(" " + tempWhereHasPostion);

            if (this.sqlContext.ReportSearchType == ReportSearchType.Associate || this.sqlContext.ReportSearchType == ReportSearchType.AssociateFirstView)
            {
                fieldStr2_Sb.Append(" " + wheresqlPOSCheckDetail.Replace("where 1=1", ""));
            }
            fieldStr2_Sb.Append(sqlResult.DataAuthSql);
            specSB.Append(fieldStr2_Sb);
            specSB.Append(" union all  ");
            #endregion
            #region 查询货位出库调整明细数据
            // Source for adjust-out lines. The location filter uses idadjustfromlocation, and the
            // warehouse filter uses the header.
            sqlContext.SpecialFields.Clear();
            var fieldStr6_Sb = new System.Text.StringBuilder(fieldStr1);

            sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetRDSPositionTotalRptPOSPositionAdjustOutDetailLeftJoinDictionary();
            sqlResult = ReportSqlInterpreterFactory<DetailReportSqlContext>.GetReportSqlResult(sqlContext);
            sqlResult.WhereSql = AddFilterOpe(sqlResult.WhereSql);

            //累加明细 
            fieldStr6_Sb.Append(sqlResult.JoinSql);

            if (!this.sqlContext.CurrentLeftTablesCollection.ContainsKey("State"))
                fieldStr6_Sb.Append(@" LEFT JOIN (select id,code from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846') State on RDRecord.VoucherState=State.id ");

            tempWhereHasPostion = sqlResult.WhereSql;
            tempWhereHasPostion += @" and VoucherDate>='" + ReportDateHelper.GetBeginDate(DateBegin) + "' and VoucherDate<='" + ReportDateHelper.GetEndDate(DateEnd) + "' " +
                                 STAuthHelper.GetRDSPositionFromPositionAdjustVoucherAuth();

            //调出货位
            tempWhereHasPostion += inventoryLocation.Length > 0 ? " and RDRecord_b.idadjustfromlocation in (select IDSon from AA_ParentInventoryLocation where IDParent in (" + inventoryLocation + ")) " : "";
            tempWhereHasPostion += warehouse.Length > 0 ? " and RDRecord.idwarehouse in (" + warehouse + ")" : "";
            tempWhereHasPostion += (!isAudit ? " and State.Code = '01' " : "");

            fieldStr6_Sb.Append(tempWhereHasPostion);

            if (this.sqlContext.ReportSearchType == ReportSearchType.Associate || this.sqlContext.ReportSearchType == ReportSearchType.AssociateFirstView)
            {
                fieldStr6_Sb.Append(" " + wheresqlPOSPositionAdjustOutDetail.Replace("where 1=1", ""));
            }

            fieldStr6_Sb.Append(sqlResult.DataAuthSql);

            specSB.Append(" " + fieldStr6_Sb);

            specSB.Append(" union all  ");
            #endregion
            #region 入库调整明细
            // Source for adjust-in lines. The location filter uses IDAdjustToLocation, and the
            // warehouse filter uses the header.
            var fieldStr3_Sb = new System.Text.StringBuilder(fieldStr1);
            sqlContext.SpecialFields.Clear();
            sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetRDSPositionTotalRptPOSPositionAdjustInDetailLeftJoinDictionary();
            sqlResult = ReportSqlInterpreterFactory<DetailReportSqlContext>.GetReportSqlResult(sqlContext);
            sqlResult.WhereSql = AddFilterOpe(sqlResult.WhereSql);

            //累加明细 
            fieldStr3_Sb.Append(sqlResult.JoinSql);
            if (!this.sqlContext.CurrentLeftTablesCollection.ContainsKey("State"))
                fieldStr3_Sb.Append(@" LEFT JOIN (select id,code from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846') State on RDRecord.VoucherState=State.id ");

            tempWhereHasPostion = sqlResult.WhereSql;
            tempWhereHasPostion += @" and VoucherDate>='" + ReportDateHelper.GetBeginDate(DateBegin) + "' and VoucherDate<='" + ReportDateHelper.GetEndDate(DateEnd) + "' " +
                                 STAuthHelper.GetRDSPositionFromPositionAdjustVoucherAuth();

            //调入货位
            tempWhereHasPostion += inventoryLocation.Length > 0 ? " and RDRecord_b.IDAdjustToLocation in (select IDSon from AA_ParentInventoryLocation where IDParent in (" + inventoryLocation + ")) " : "";
            tempWhereHasPostion += warehouse.Length > 0 ? " and RDRecord.idwarehouse in (" + warehouse + ")" : "";
            tempWhereHasPostion += (!isAudit ? " and State.Code = '01' " : "");

            fieldStr3_Sb.Append(" " + tempWhereHasPostion);

            if (this.sqlContext.ReportSearchType == ReportSearchType.Associate || this.sqlContext.ReportSearchType == ReportSearchType.AssociateFirstView)
            {
                fieldStr3_Sb.Append(" " + wheresqlPOSPositionAdjustInDetai.Replace("where 1=1", ""));
            }

            fieldStr3_Sb.Append(sqlResult.DataAuthSql);

            specSB.Append(fieldStr3_Sb);

            specSB.Append(" union all  ");
            #endregion
            #region 查询货位期初调整明细数据
            // Source for voucher lines of type SYS0911, or dated between the system begin date and
            // the range start. Items with only earlier stock therefore still appear in the lists.
            var fieldStr4_Sb = new System.Text.StringBuilder(fieldStr1);
            sqlContext.SpecialFields.Clear();
            sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetRDSPositionTotalRptPOSPositionPeriodDetailLeftJoinDictionary();
            sqlResult = ReportSqlInterpreterFactory<DetailReportSqlContext>.GetReportSqlResult(sqlContext);
            sqlResult.WhereSql = AddFilterOpe(sqlResult.WhereSql);


            //累加明细 
            fieldStr4_Sb.Append(sqlResult.JoinSql);

            if (!this.sqlContext.CurrentLeftTablesCollection.ContainsKey("State"))
                fieldStr4_Sb.Append(@" LEFT JOIN (select id,code from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846') State on RDRecord.VoucherState=State.id ");

            if (!this.sqlContext.CurrentLeftTablesCollection.ContainsKey("VoucherType"))
                fieldStr4_Sb.Append(@" inner join SM_VoucherType as  VoucherType on RDRecord.idVoucherType=VoucherType.id");

            tempWhereHasPostion = sqlResult.WhereSql;

            tempWhereHasPostion += @" and (VoucherType.Code='SYS0911' or (RDRecord.VoucherDate>='" +
                                                  ReportDateHelper.GetSysBeginDate() + @"' and VoucherDate<'" +
                                                  ReportDateHelper.GetBeginDate(DateBegin) + @"')) " +
                                                  STAuthHelper.GetRDSPositionDetailAuth() +
                                                  @" and VoucherType.Code not in ('SYS0931','SYS0932','SYS0923') ";
            tempWhereHasPostion += inventoryLocationInfo;
            tempWhereHasPostion += warehouse.Length > 0 ? " and RDRecord_b.idwarehouse in (" + warehouse + ")" : "";
            tempWhereHasPostion += (!isAudit ? " and State.Code = '01' " : "");
            fieldStr4_Sb.Append(" " + tempWhereHasPostion);

            if (this.sqlContext.ReportSearchType == ReportSearchType.Associate || this.sqlContext.ReportSearchType == ReportSearchType.AssociateFirstView)
            {
                fieldStr4_Sb.Append(" " + wheresqlPOSPositionPeriodDetai.Replace("where 1=1", ""));
            }
            fieldStr4_Sb.Append(sqlResult.DataAuthSql);
            #endregion
            #region 获取汇总的SQL语句
            sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetRDSPositionTotalHWBLQCLeftJoinDictionary();
            sqlResult = ReportSqlInterpreterFactory<DetailReportSqlContext>.GetReportSqlResult(sqlContext);
            sqlResult.WhereSql = AddFilterOpe(sqlResult.WhereSql);
            specSB.Append(fieldStr4_Sb);
            #endregion

            // Each filter key gets its own distinct id/value query over the five unioned sources.
            // Warehouse, inventory and location lists are ordered by their display text, and batch
            // is left unordered.
            foreach (string filterKey in filterContext.FilterInfo.Keys)
            {
                if (filterKey.ToLower().Equals("warehouse"))
                {
                    filterSql = "select distinct theTemp.IDwarehouse  as id,(theTemp.warehousecode+' '+theTemp.warehouse) as value ";
                }
                if (filterKey.ToLower().Equals("inventory"))
                {
                    filterSql = "select distinct theTemp.IDinventory as id,(theTemp.Inventorycode+' '+theTemp.Inventory+' '+ isnull(theTemp.shorthand,'')) as value ";
                }
                if (filterKey.ToLower().Equals("inventorylocation"))
                {
                    filterSql = "select distinct theTemp.IDinventorylocation as id,theTemp.inventorylocation as value ";
                }
                if (filterKey.ToLower().Equals("batch"))
                {
                    filterSql = "select distinct theTemp.Batch as id,theTemp.Batch as value ";
                }

                // StringBuilder.Replace changes specSB itself, removing any filter token before
                // the text is wrapped as derived table theTemp. Example: a warehouse with code W1
                // and name Main gives the value 'W1 Main'.
                dic[filterKey] = filterSql + " from("
              + specSB.Replace("$_WhereSqlForFilter$", "").ToString() + ") theTemp " + filterTableSQL +
              (filterKey.ToLower().Equals("warehouse") ? "  order by (theTemp.warehousecode+' '+theTemp.warehouse) asc " : "") +
              (filterKey.ToLower().Equals("inventory") ? "  order by (theTemp.Inventorycode+' '+theTemp.Inventory+' '+ isnull(theTemp.shorthand,'')) asc " : "") +
              (filterKey.ToLower().Equals("inventorylocation") ? "  order by theTemp.inventorylocation asc " : "")
                ;
            }

            #endregion
            return dic;
        }

        /// <summary>
        /// Creates the shared sqlContext that the other methods use. It sets the detail-position
        /// join mapping, the data-auth mapping and custom ordering, and turns off isUseFilterTemp.
        /// GetReportSql swaps the mapping per block, so this one is only the starting mapping.
        /// </summary>
        protected override DetailReportSqlContext InitReportSqlContext(ReportQueryContext context)
        {
            this.isUseFilterTemp = false;
            sqlContext = new DetailReportSqlContextBuilder(context).GenerateReportSqlContext();

            //指定各个字段对应的关联表配置
            this.sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetRDSPositionDetailRptPOSPeriodDetailLeftJoinDictionary();
            this.sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();

            this.sqlContext.IsCustomizeOrder = true;
            return this.sqlContext;
        }

        /// <summary>
        /// 指定影响到数据权限的字段
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            // Gives the column text for the WarehouseDTO and InventoryDTO data-auth checks. Both
            // refer to the Warehouse and RDRecord_b aliases that every block here joins.
            Dictionary<string, string> mapping = new Dictionary<string, string>();
            mapping["WarehouseDTO"] = "Warehouse.ID";
            mapping["InventoryDTO"] = "RDRecord_b.idinventory";
            return mapping;
        }

    }
}
