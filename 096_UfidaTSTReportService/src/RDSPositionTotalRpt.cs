/*
 * Builds the SQL for a stock summary by warehouse, inventory and storage location, the lookup
 * queries behind its filter lists, and the conditions used to drill from a summary row into detail
 * rows. GetReportSql drops and recreates a temp table and fills it with one select-into and six
 * inserts. Each insert comes from a different source mapping and is shaped into opening, arrival,
 * dispatch and stock columns; the method then returns a grouped select over that table.
 * InitReportSqlContext builds the sqlContext that GetReportSql, AddFilterOpe and GetFilterSqlDic
 * read and change in place, so it must have run before them. GetFilterSqlDic unions similar
 * sources to list distinct filter values, and ExecuteAssociate returns a keyed set of where
 * fragments for the associated detail report.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.DataStructure;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Sum;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.ST.Report;
using Ufida.T.ST.DataStruct;
using Ufida.T.EAP.DBLayer;
using Ufida.T.EAP.DataStruct;
using Ufida.T.ST.BusinessService;
using Ufida.T.SCM.Base;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.EAP.ReportModel;
using Ufida.T.ST.Interface;
using Ufida.T.EAP.Report.Model;
using Ufida.T.EAP.Report.DTO;

namespace Ufida.T.ST.Report.Service
{

    /// <summary>
    /// Summary report template that also implements IReportAssociate through ExecuteAssociate. The
    /// two unit fields below and the inherited sqlContext are shared by every method.
    /// InitReportSqlContext replaces sqlContext and idUnit. GetReportSql, GetFilterSqlDic and
    /// AddFilterOpe then rewrite sqlContext.SpecialFields, FieldsAndLeftTablesMappingInfo and
    /// SearchPlanItems as they go, so one method can see changes left behind by another.
    /// </summary>
    public class RDSPositionTotalRpt : SumReportTemplateBase, IReportAssociate
    {
        #region private override method

        /// <summary>
        /// Name of the Inventory column that holds the unit used for sub quantities, as returned by
        /// SCMHelper.GetSubUnit with DefaultUnit passed in. InitReportSqlContext sets it and
        /// GetReportSql sets it again. It is spliced unquoted into the join conditions to AA_Unit
        /// (alias ReportSubunitName) and AA_InventoryUnitPrice (alias ReportSubunitPrice), so it
        /// must be a plain column name.
        /// </summary>
        private string idUnit;
        /// <summary>
        /// Default unit column handed to GetSubUnit. It ends up in SQL text such as
        /// Inventory.idUnitByStock, so it has to stay a bare column name with no quoting.
        /// </summary>
        private string DefaultUnit = "idUnitByStock";
        /// <summary>
        /// Read once from BusinessContext.Current when the instance is constructed. Every
        /// GetReportSubQuantity call receives it, so all sub-quantity expressions in the generated
        /// SQL use the same account quantity precision for the life of the instance.
        /// </summary>
        private int QuantityPrecision = BusinessContext.Current.AccountInfo.QuantityPrecision;

        /// <summary>
        /// Returns the final report select and, as a side effect, fills the temp table that select
        /// reads. First it builds a having clause from the visible quantity columns and reads
        /// warehouse, location, audit and date filters from the search plan. Then it runs seven
        /// statements against TEMP_0_ST_ plus the context's temp name. The first statement's select
        /// list fixes the table's columns. Each later "Insert &lt;table&gt; select" matches columns
        /// by position, so every branch must produce the same columns in the same order.
        /// </summary>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            bool existMutilevelGroup = sqlContext.GroupColInfoCollection.IsExistMutiLevelGroup("IDInventoryLocation");
            string wheresql = "";
            string Warehousewhere = "";
            string strWhere = "";
            // Builds strWhere, the having clause of the final select. Each visible child of the
            // opening, receipt, dispatch and stock groups adds one "sum(...) <> 0" test, and the
            // tests are joined with or, so a row survives when any shown quantity is non-zero.
            // Example: with BeginBaseQuantity and SubQuantity shown, the text is the
            // BeginBaseQuantity test, then " or ", then the stock sub-quantity test. When none of
            // these columns is shown, strWhere stays empty and no row is dropped.
            foreach (ReportTableColumnInfo groupCol in sqlContext.VisibleColumnsInfoList)
            {
                if (groupCol.FieldName.Equals("PeriodStartColumn", StringComparison.OrdinalIgnoreCase))
                {
                    foreach (ReportTableColumnInfo groupColchild in groupCol.Childs)
                    {
                        if (groupColchild.FieldName.Equals("BeginBaseQuantity", StringComparison.OrdinalIgnoreCase) && groupColchild.Display)
                        {
                            // The " or " separator goes in only after a first test, so the clause
                            // never starts with an operator; the same guard is repeated for every
                            // column below.
                            if (strWhere.Length > 0)
                            {
                                strWhere += " or ";
                            }
                            strWhere += " (sum(BeginBaseQuantity)<>CAST(0.00 as numeric(28,8))) ";
                        }
                        else if (groupColchild.FieldName.Equals("BeginSubQuantity", StringComparison.OrdinalIgnoreCase) && groupColchild.Display)
                        {
                            if (strWhere.Length > 0)
                            {
                                strWhere += " or ";
                            }
                            strWhere += " (sum(BeginSubQuantity)<>CAST(0.00 as numeric(28,8))) ";
                        }
                    }
                }
                if (groupCol.FieldName.Equals("ReceiveColumn", StringComparison.OrdinalIgnoreCase))
                {
                    foreach (ReportTableColumnInfo groupColchild in groupCol.Childs)
                    {
                        if (groupColchild.FieldName.Equals("ArrivalBaseQuantity", StringComparison.OrdinalIgnoreCase) && groupColchild.Display)
                        {
                            if (strWhere.Length > 0)
                            {
                                strWhere += " or ";
                            }
                            strWhere += " (sum(ArrivalBaseQuantity)<>CAST(0.00 as numeric(28,8))) ";
                        }
                        else if (groupColchild.FieldName.Equals("ArrivalSubQuantity", StringComparison.OrdinalIgnoreCase) && groupColchild.Display)
                        {
                            if (strWhere.Length > 0)
                            {
                                strWhere += " or ";
                            }
                            strWhere += " (sum(ArrivalSubQuantity)<>CAST(0.00 as numeric(28,8))) ";
                        }
                    }
                }

                if (groupCol.FieldName.Equals("DispatchColumn", StringComparison.OrdinalIgnoreCase))
                {
                    foreach (ReportTableColumnInfo groupColchild in groupCol.Childs)
                    {
                        if (groupColchild.FieldName.Equals("DispatchBaseQuantity", StringComparison.OrdinalIgnoreCase) && groupColchild.Display)
                        {
                            if (strWhere.Length > 0)
                            {
                                strWhere += " or ";
                            }
                            strWhere += " (sum(DispatchBaseQuantity)<>CAST(0.00 as numeric(28,8))) ";
                        }
                        else if (groupColchild.FieldName.Equals("DispatchSubQuantity", StringComparison.OrdinalIgnoreCase) && groupColchild.Display)
                        {
                            if (strWhere.Length > 0)
                            {
                                strWhere += " or ";
                            }
                            strWhere += " (sum(DispatchSubQuantity)<>CAST(0.00 as numeric(28,8))) ";
                        }
                    }
                }
                if (groupCol.FieldName.Equals("StockColumn", StringComparison.OrdinalIgnoreCase))
                {
                    foreach (ReportTableColumnInfo groupColchild in groupCol.Childs)
                    {
                        if (groupColchild.FieldName.Equals("BaseQuantity", StringComparison.OrdinalIgnoreCase) && groupColchild.Display)
                        {
                            if (strWhere.Length > 0)
                            {
                                strWhere += " or ";
                            }
                            // The closing-stock test recomputes stock as summed opening plus
                            // arrivals minus dispatches rather than reading a stored stock column.
                            // Example: opening 10, arrivals 5 and dispatches 15 give 0, so when
                            // this is the only test the row is dropped.
                            strWhere += " ((sum(BeginBaseQuantity)+sum(ArrivalBaseQuantity)-sum(DispatchBaseQuantity))<>CAST(0.00 as numeric(28,8))) ";
                        }
                        else if (groupColchild.FieldName.Equals("SubQuantity", StringComparison.OrdinalIgnoreCase) && groupColchild.Display)
                        {
                            if (strWhere.Length > 0)
                            {
                                strWhere += " or ";
                            }
                            strWhere += " ((sum(BeginSubQuantity)+sum(ArrivalSubQuantity)-sum(DispatchSubQuantity))<>CAST(0.00 as numeric(28,8))) ";
                        }
                    }
                }
            }
            // A non-empty Warehouse.ID plan value, a comma-separated list, becomes a quoted SQL
            // list through ToSqlInList. Warehousewhere stays empty when the item is missing or
            // blank. Every branch below adds its warehouse condition only when this text is
            // non-empty, so a value made only of commas also adds no filter.
            if (sqlContext.SearchPlanInfo.SearchPlanItems["Warehouse.ID"] != null && sqlContext.SearchPlanInfo.SearchPlanItems["Warehouse.ID"].BeginValue != "")
            {
                Warehousewhere = ToSqlInList(sqlContext.SearchPlanInfo.SearchPlanItems["Warehouse.ID"].BeginValue);
            }

            // Locations are handled the same way. Each branch later matches the chosen locations
            // and all of their children through AA_ParentInventoryLocation, so choosing a parent
            // location also brings in the rows stored under its sub-locations.
            string invLocationWhere = "";
            if (sqlContext.SearchPlanInfo.SearchPlanItems["InventoryLocation.ID"] != null
                && sqlContext.SearchPlanInfo.SearchPlanItems["InventoryLocation.ID"].BeginValue != "")
            {
                invLocationWhere = ToSqlInList(sqlContext.SearchPlanInfo.SearchPlanItems["InventoryLocation.ID"].BeginValue);
            }
            SearchPlanItemCollection planItem = sqlContext.SearchPlanInfo.SearchPlanItems;
            // isAudit is true only when the plan value is exactly "1". When it is false, every
            // branch adds a voucher-state test: the first branch compares RDRecord_b.voucherState
            // with a fixed id, and the others require State.Code '01' through the eap_EnumItem
            // join.
            bool isAudit = false;
            if (planItem["IsAudit"] != null && planItem["IsAudit"].BeginValue == "1")
            {
                isAudit = true;
            }
            // Marketing-organisation condition built from the search plan. It is added to the base
            // where text here. Each later branch appends it again, because their where text is
            // regenerated by the interpreter and does not carry it over.
            string where = STSqlHelper.GetChildMarketingOrganSql("RDRecord.IdmarketingOrgan", "", sqlContext.SearchPlanInfo);
            sqlResult.WhereSql += where;
            // AddFilterOpe can remove the Inventory.Disabled item from sqlContext.SearchPlanItems,
            // so this first call also decides what the later calls in this method see.
            sqlResult.WhereSql = AddFilterOpe(sqlResult.WhereSql);
            #region 查询期初库存数[期初数]：
            // Resolves the reporting window. An empty begin falls back to the first period's
            // DBegin, and an empty end falls back to the last period's EndDate. A missing
            // VoucherDate item uses both fallbacks. Convert.ToDateTime throws FormatException on
            // text it cannot parse, which aborts the report.
            DateTime beginDate = DateTime.MinValue;
            DateTime endDate = DateTime.MinValue;
            AccountInfo accountInfo = ServiceFactory.getService(typeof(AccountInfo)) as AccountInfo;
            PeriodDTO firstPeriod = new PeriodDTO();
            PeriodDTO lastPeriod = new PeriodDTO();
            accountInfo.GetFirstPeriodInfo();
            firstPeriod = accountInfo.GetFirstPeriodInfo();
            lastPeriod = accountInfo.GetLastPeriodInfo();
            DateTime sysBeginDate = firstPeriod.DBegin;
            DateTime sysEnddate = lastPeriod.EndDate;
            if (planItem["VoucherDate"] != null)
            {
                if (planItem["VoucherDate"].BeginValue != "")
                {
                    beginDate = Convert.ToDateTime(planItem["VoucherDate"].BeginValue);
                }
                else
                {
                    beginDate = sysBeginDate;
                }
                if (planItem["VoucherDate"].EndValue != "")
                {
                    endDate = Convert.ToDateTime(planItem["VoucherDate"].EndValue);
                }
                else
                {
                    endDate = sysEnddate;
                }
            }
            else
            {
                beginDate = sysBeginDate;
                endDate = sysEnddate;
            }
            #endregion
            bool isGroup = false;
            // isGroup is set when marketingOrganID is one of the grouping columns. The first
            // statement then blanks out the organisation level columns and removes the inner join
            // that supplies them.
            GroupColumnInfo groupCol1 = sqlContext.GroupColInfoCollection.GetGroupInfo("marketingOrganID");
            if (groupCol1 != null)
            {
                isGroup = true;
            }
            //计算期末库存
            DBSession session = DBSessionFactory.getUserCtrlTranSession();


            // The temp table name comes from the context's DbTempTableName. A user table of that
            // name is truncated and dropped first, because SELECT ... INTO fails when its target
            // already exists.
            string tempTable = "TEMP_0_ST_" + sqlContext.DbTempTableName;
            session.execute(" if exists (select name from sysobjects where id = object_id(N'" + tempTable + "') and OBJECTPROPERTY(id, N'IsUserTable') = 1)"
                                + "begin truncate table " + tempTable + ";drop table " + tempTable + " end");

            string tempwhereSql = "";

            // First statement: SELECT ... INTO creates the temp table from the column list the
            // interpreter produced for the context built in InitReportSqlContext. In that context,
            // opening and closing quantities come from LocationDetail and every movement column is
            // zero.
            StringBuilder sql = new StringBuilder("select ");
            sql.Append(sqlResult.SelectSql);
            sql.Append(" into " + tempTable + " ");
            //因为查询工业制药方案时，就算没开启多营销组织，需要查询营销组织的层级字段
            //但打开分析维度查询时，分析维度上无营销组织字段，导致 select Warehouse.IdmarketingOrgan... 都被替换为空
            //所以会报错找不到营销组织的层级字段
            sqlResult.JoinSql = sqlResult.JoinSql.Replace("left join  AA_MarketingOrgan_Ext as RDRecord_MarketingOrgan on RDRecord.idmarketingOrgan=RDRecord_MarketingOrgan.id", "");
            sql.Append(sqlResult.JoinSql);
            // When the join text never mentions rdrecord (checked after lower-casing),
            // ST_PositionInit is joined under the RDRecord alias so that RDRecord references in
            // the rest of the statement resolve.
            if (!sqlResult.JoinSql.ToLower().Contains("rdrecord"))
            {
                sql.Append("Inner Join ST_PositionInit AS RDRecord on RDRecord_b.IDPositionInitDTO=RDRecord.ID");
            }
            // Fills the filter placeholder with the filter panel's equality tests, naming this
            // branch's warehouse and location columns. Later branches pass their own columns; the
            // adjust branches, for example, use RDRecord.idwarehouse together with the source or
            // destination location.
            wheresql = sqlResult.WhereSql.Replace("$_WhereSqlForFilter$", GetQueryContextWhereSQL(queryContext.FilterContext, "RDRecord_b.idwarehouse", "LocationDetail.IDInvLocation"));
            // In this branch the organisation test is applied to the warehouse's IdmarketingOrgan
            // instead of RDRecord's.
            wheresql = wheresql.Replace("RDRecord.IdmarketingOrgan", "Warehouse.IdmarketingOrgan");
            wheresql += isAudit ? "" : " and RDRecord_b.voucherState='CB61249F-8222-44E0-B177-61FBC108AB61' ";
            // IDSon lists every descendant of the chosen IDParent values, so the location filter
            // covers whole subtrees. The same subquery pattern is used in every branch.
            wheresql += invLocationWhere.Length > 0 ? " and LocationDetail.IDInvLocation in (select IDSon from AA_ParentInventoryLocation where IDParent in (" + invLocationWhere + ")) " : "";
            wheresql += Warehousewhere.Length > 0 ? " and RDRecord_b.idwarehouse in (" + Warehousewhere + ")" : "";
            sql.Append(" " + wheresql);
            sql.Append(sqlResult.DataAuthSql);
            sql.Append(STAuthHelper.GetRDSPositionFromPositionInitAuth());
            // Groups by the interpreter's grouping columns, so each temp-table row is already
            // summed per report dimension before the final select sums again.
            sql.Append(" group by " + sqlResult.GroupBySql);

            //处理InventoryMapping.BarCode是临时字段
            sql = sql.Replace("RDRecord_b.InvBarCode,", "").Replace("RDRecord_b.InvBarCode", "cast('' as nvarchar(128))");

            if (isGroup)
            {
                int i;
                // Handles organisation levels 1 through 15 for ID, code and name. A reference
                // preceded by a comma is deleted, and any other reference becomes an empty
                // nvarchar(128) literal. Afterwards the inner join to AA_MarketingOrgan_Ext is
                // removed, so nothing refers to that alias any more.
                for (i = 1; i <= 15; i++)
                {
                    sql = sql.Replace(",RDRecord_MarketingOrgan.MarketingOrganID_lev" + i, "")
                    .Replace("RDRecord_MarketingOrgan.MarketingOrganID_lev" + i, "cast('' as nvarchar(128))");
                    sql = sql.Replace(",RDRecord_MarketingOrgan.MarketingOrganCode_lev" + i, "")
                    .Replace("RDRecord_MarketingOrgan.MarketingOrganCode_lev" + i, "cast('' as nvarchar(128))");
                    sql = sql.Replace(",RDRecord_MarketingOrgan.MarketingOrganName_lev" + i, "")
                    .Replace("RDRecord_MarketingOrgan.MarketingOrganName_lev" + i, "cast('' as nvarchar(128))");
                }

                sql = sql.Replace("inner join  AA_MarketingOrgan_Ext as RDRecord_MarketingOrgan on RDRecord.idmarketingOrgan=RDRecord_MarketingOrgan.id", "");
            }
            // Keeps only groups whose summed location base or sub quantity is non-zero. isnull
            // turns missing LocationDetail values into 0 before they are summed.
            tempwhereSql += " having sum(isnull(LocationDetail.baseQuantity,0)) <> CAST(0.00 as numeric(28,8))";
            tempwhereSql += " or sum(isnull(LocationDetail.subQuantity,0)) <> CAST(0.00 as numeric(28,8))";//有当前日期的仓位期初
            if (tempwhereSql != "")
                sql.Append(tempwhereSql);
            session = DBSessionFactory.getUserCtrlTranSession();
            session.execute(sql.ToString());

            tempwhereSql = "";

            sql = new StringBuilder("select ");
            // Second statement: adjust-out vouchers dated before the window. The mapping is
            // replaced and SpecialFields is cleared and refilled before the interpreter runs
            // again, so no expression from the previous branch carries over.
            sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetRDSPositionTotalRptPOSPeriodPositionAdjustOutDetailLeftJoinDictionary();
            #region 获取期初出库的前台数据
            #region 生成映射字段
            sqlContext.SpecialFields.Clear();
            #region 单据单据类别相关统一处理
            sqlContext.SpecialFields.Add("RDStyle", "null");
            sqlContext.SpecialFields.Add("BusiTypeCode", "null");
            sqlContext.SpecialFields.Add("BusinessType", "null");
            sqlContext.SpecialFields.Add("IDBusinessType", "null");
            #endregion
            // Quantities moved out of a location before the begin date lower that location's
            // opening stock, hence the sign flip. Example: 8 units moved out earlier give
            // BeginBaseQuantity -8. Every movement and stock column is zero in this branch.
            sqlContext.SpecialFields.Add("BeginBaseQuantity", "-1*BaseQuantity");
            sqlContext.SpecialFields.Add("BeginSubQuantity", SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "RDRecord_b.idbaseunit", "-1*BaseQuantity", "-1*SubQuantity"));
            sqlContext.SpecialFields.Add("BeginAmount", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("ArrivalBaseQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("ArrivalSubQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("ArrivalAmount", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("DispatchBaseQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("DispatchSubQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("DispatchAmount", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("BaseQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("SubQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("Amount", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("Price", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("IDProject", "null");
            sqlContext.SpecialFields.Add("Project", "''");
            sqlContext.SpecialFields.Add("SaleOrderCode", "''");
            sqlContext.SpecialFields.Add("InventoryBarCode", "cast(RDRecord_b.InvBarCode as nvarchar(128))");
            sqlContext.SpecialFields.Add("SubUnit", "ReportSubunitName.name");
            #endregion
            // The interpreter regenerates the select, join, where and group-by text from the new
            // mapping and special fields; sqlResult now describes this branch only.
            sqlResult = ReportSqlInterpreterFactory<SumReportSqlContext>.GetReportSqlResult(sqlContext);
            sql.Append(sqlResult.SelectSql);
            sql.Append(sqlResult.JoinSql);
            // State is needed for the State.Code test when isAudit is false. It is joined only
            // when the mapping has not already added it, so the alias is never declared twice.
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("State"))
            {
                sql.Append(" LEFT JOIN (select id,code from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846') State on RDRecord.VoucherState=State.id ");
            }
            // idUnit is recomputed and both join conditions are built once here. Every later
            // branch appends the same two LEFT JOINs as plain text, because the SubUnit column
            // refers to ReportSubunitName and this method never adds that alias to the mappings it
            // installs.
            idUnit = Ufida.T.SCM.Base.SCMHelper.GetSubUnit(sqlContext, DefaultUnit);
            string joinOnString = string.Format(" Inventory.{0}=ReportSubunitName.id", idUnit);
            string joinOnString1 = string.Format(" ReportSubunitPrice.idunit=Inventory.{0} and Inventory.id=ReportSubunitPrice.Idinventory", idUnit);
            sql.Append(string.Format(" LEFT join AA_Unit AS ReportSubunitName ON {0} ", joinOnString));
            sql.Append(string.Format(" LEFT join AA_InventoryUnitPrice AS ReportSubunitPrice ON {0} ", joinOnString1));



            // Filter-panel tests for this branch use the voucher header's warehouse and the
            // location the stock was moved from.
            wheresql = sqlResult.WhereSql.Replace("$_WhereSqlForFilter$", GetQueryContextWhereSQL(queryContext.FilterContext, "RDRecord.idwarehouse", "RDRecord_b.idadjustfromlocation"));

            // Only vouchers dated strictly before the window start count here.
            // ReportDateHelper.GetBeginDate supplies the text placed inside the quotes.
            wheresql = wheresql + " and VoucherDate <'" + BusinessService.Common.ReportDateHelper.GetBeginDate(beginDate) + "' ";
            wheresql += invLocationWhere.Length > 0 ? " and RDRecord_b.idadjustfromlocation in (select IDSon from AA_ParentInventoryLocation where IDParent in (" + invLocationWhere + ")) " : "";
            wheresql += Warehousewhere.Length > 0 ? " and RDRecord.idwarehouse in (" + Warehousewhere + ")" : "";
            // The organisation fragment and AddFilterOpe are applied on top of the freshly
            // generated where text, just as they were for the base where text.
            wheresql += where;
            wheresql = AddFilterOpe(wheresql);
            if (!isAudit)
            {
                wheresql += " and State.Code = '01' ";
            }
            sql.Append(" " + wheresql);
            sql.Append(sqlResult.DataAuthSql);
            sql.Append(STAuthHelper.GetRDSPositionFromPositionAdjustVoucherAuth());
            sql.Append(" group by " + sqlResult.GroupBySql);

            // Drops groups whose negated base and sub sums are both zero, so locations with no net
            // earlier movement add no rows.
            tempwhereSql += " having sum(isnull(-1*BaseQuantity,0)) <> CAST(0.00 as numeric(28,8))";
            tempwhereSql += " or sum(isnull(-1*SubQuantity,0)) <> CAST(0.00 as numeric(28,8))";//有当前日期的仓位期初
            if (tempwhereSql != "")
                sql.Append(tempwhereSql);
            #endregion
            session = DBSessionFactory.getUserCtrlTranSession();
            // Appends this branch's rows to the temp table by column position.
            session.execute("Insert " + tempTable + " " + sql.ToString());
            tempwhereSql = "";
            #region 获取期初入库的前台数据
            sqlContext.SpecialFields.Clear();
            sql = new StringBuilder("select ");
            // Third statement: adjust-in vouchers dated before the window. They are read at the
            // destination location (IDAdjustToLocation) and added to opening stock with a positive
            // sign. Example: 5 units moved in earlier and 8 moved out earlier leave a net
            // adjustment of -3 in that location's opening.
            sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetRDSPositionTotalRptPOPeriodSPositionAdjustInDetailLeftJoinDictionary();

            #region 生成映射字段
            #region 单据单据类别相关统一处理
            sqlContext.SpecialFields.Add("RDStyle", "null");
            sqlContext.SpecialFields.Add("BusiTypeCode", "null");
            sqlContext.SpecialFields.Add("BusinessType", "null");
            sqlContext.SpecialFields.Add("IDBusinessType", "null");
            #endregion
            sqlContext.SpecialFields.Add("BeginBaseQuantity", "BaseQuantity");
            sqlContext.SpecialFields.Add("BeginSubQuantity", SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "RDRecord_b.idbaseunit", "BaseQuantity", "SubQuantity"));
            sqlContext.SpecialFields.Add("BeginAmount", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("ArrivalBaseQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("ArrivalSubQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("ArrivalAmount", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("DispatchBaseQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("DispatchSubQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("DispatchAmount", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("BaseQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("SubQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("Amount", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("Price", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("IDProject", "null");
            sqlContext.SpecialFields.Add("Project", "''");
            sqlContext.SpecialFields.Add("SaleOrderCode", "''");
            sqlContext.SpecialFields.Add("InventoryBarCode", "cast(RDRecord_b.InvBarCode as nvarchar(128))");
            sqlContext.SpecialFields.Add("SubUnit", "ReportSubunitName.name");
            #endregion
            sqlResult = ReportSqlInterpreterFactory<SumReportSqlContext>.GetReportSqlResult(sqlContext);
            sql.Append(sqlResult.SelectSql);
            sql.Append(sqlResult.JoinSql);
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("State"))
            {
                sql.Append(" LEFT JOIN (select id,code from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846') State on RDRecord.VoucherState=State.id ");
            }
            sql.Append(string.Format(" LEFT join AA_Unit AS ReportSubunitName ON {0} ", joinOnString));
            sql.Append(string.Format(" LEFT join AA_InventoryUnitPrice AS ReportSubunitPrice ON {0} ", joinOnString1));

            wheresql = sqlResult.WhereSql.Replace("$_WhereSqlForFilter$", GetQueryContextWhereSQL(queryContext.FilterContext, "RDRecord.idwarehouse", "RDRecord_b.IDAdjustToLocation"));

            wheresql = wheresql + " and VoucherDate <'" + BusinessService.Common.ReportDateHelper.GetBeginDate(beginDate) + "' ";
            wheresql += invLocationWhere.Length > 0 ? " and RDRecord_b.IDAdjustToLocation in (select IDSon from AA_ParentInventoryLocation where IDParent in (" + invLocationWhere + ")) " : "";
            wheresql += Warehousewhere.Length > 0 ? " and RDRecord.idwarehouse in (" + Warehousewhere + ")" : "";
            wheresql += where;
            wheresql = AddFilterOpe(wheresql);
            if (!isAudit)
            {
                wheresql += " and State.Code = '01' ";
            }
            sql.Append(" " + wheresql);
            sql.Append(sqlResult.DataAuthSql);
            //单据权限
            sql.Append(STAuthHelper.GetRDSPositionFromPositionAdjustVoucherAuth());
            sql.Append(" group by " + sqlResult.GroupBySql);

            tempwhereSql += " having sum(isnull(BaseQuantity,0)) <> CAST(0.00 as numeric(28,8))";
            tempwhereSql += " or sum(isnull(SubQuantity,0)) <> CAST(0.00 as numeric(28,8))";//有当前日期的仓位期初
            if (tempwhereSql != "")
                sql.Append(tempwhereSql);
            #endregion
            session = DBSessionFactory.getUserCtrlTranSession();
            // Appends the pre-window adjust-in rows by column position.
            session.execute("Insert " + tempTable + " " + sql.ToString());


            tempwhereSql = "";
            #region 获取No盘点单回数据
            sqlContext.SpecialFields.Clear();
            sql = new StringBuilder("select ");
            sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetRDSPositionTotalRptPOSCheckDetailLeftJoinDictionary();
            #region 生成映射字段
            // Fourth statement: vouchers inside the window, taken from ST_RDRecord together with
            // their location detail. For merged-flow rows, or rows whose source voucher type code
            // is ST1031, the voucher id, type code and type name come from the source voucher
            // rather than from the row's own header.
            sqlContext.SpecialFields.Add("IDRDRecord", "(case when isMergedFlow=1 or SourceVoucherType.Code='ST1031' then RDRecord_b.SourceVoucherID else RDRecord.ID end)");
            sqlContext.SpecialFields.Add("VoucherTypeCode", "(case when isMergedFlow=1 or SourceVoucherType.Code='ST1031' then SourceVoucherType.Code else VoucherType.Code end)");
            sqlContext.SpecialFields.Add("VoucherType", " (case when isMergedFlow=1 or SourceVoucherType.Code='ST1031' then SourceVoucherType.Name else VoucherType.Name end)");


            sqlContext.SpecialFields.Add("BeginBaseQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("BeginSubQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("BeginAmount", "CAST(0.00 as numeric(28,8))");
            // rddirectionflag 1 sends a row to arrivals, and any other value sends it to
            // dispatches. Example: flag 1, quantity 4, price 2.5 give arrival 4 and arrival amount
            // 10. Flag 0 with quantity 3 gives dispatch 3 and a dispatch amount of 3 times the
            // price.
            string ArrivalColumnBaseQuantity = "(case rddirectionflag when 1 then LocationDetail.BaseQuantity else CAST(0.00 as numeric(28,8)) end) ";
            sqlContext.SpecialFields.Add("ArrivalBaseQuantity", ArrivalColumnBaseQuantity);
            string ArrivalColumnSubQuantity = "(case rddirectionflag when 1 then LocationDetail.SubQuantity else CAST(0.00 as numeric(28,8)) end)";
            sqlContext.SpecialFields.Add("ArrivalSubQuantity", SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "RDRecord_b.idbaseunit", ArrivalColumnBaseQuantity, ArrivalColumnSubQuantity));
            // This expression has no else branch, so rows that are not arrivals yield NULL. SUM
            // ignores NULL, so only arrival rows add to the amount.
            sqlContext.SpecialFields.Add("ArrivalAmount", "(case rddirectionflag when 1 then RDRecord_b.Price * LocationDetail.BaseQuantity end)");
            string DispatchBaseQuantity = "(case rddirectionflag when 1 then CAST(0.00 as numeric(28,8)) else LocationDetail.BaseQuantity end)";
            sqlContext.SpecialFields.Add("DispatchBaseQuantity", DispatchBaseQuantity);
            string DispatchSubQuantity = "(case rddirectionflag when 1 then CAST(0.00 as numeric(28,8)) else LocationDetail.SubQuantity end)";
            sqlContext.SpecialFields.Add("DispatchSubQuantity", SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "RDRecord_b.idbaseunit", DispatchBaseQuantity, DispatchSubQuantity));
            sqlContext.SpecialFields.Add("DispatchAmount", "(case rddirectionflag when 1 then CAST(0.00 as numeric(28,8)) else RDRecord_b.Price * LocationDetail.BaseQuantity end)");
            sqlContext.SpecialFields.Add("BaseQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("SubQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("Amount", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("Price", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("InventoryBarCode", "cast(RDRecord_b.InvBarCode as nvarchar(128))");
            sqlContext.SpecialFields.Add("SubUnit", "ReportSubunitName.name");

            #endregion
            sqlResult = ReportSqlInterpreterFactory<SumReportSqlContext>.GetReportSqlResult(sqlContext);
            sql.Append(sqlResult.SelectSql);
            sql.Append(sqlResult.JoinSql);
            // Each join is added only when the mapping did not supply it. RDRecord, VoucherType,
            // State and LocationDetail are all read by the special fields or the where text below.
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("RDRecord"))
            {
                sql.Append("  inner join  ST_RDRecord   as RDRecord on RDRecord_b.IDRDRecordDTO=RDRecord.ID");
            }
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("VoucherType"))
            {
                sql.Append(" INNER JOIN SM_VoucherType AS VoucherType ON RDRecord.idVoucherType=VoucherType.id ");
            }
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("State"))
            {
                sql.Append(" LEFT JOIN (select id,code from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846') State on RDRecord.VoucherState=State.id ");
            }

            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("LocationDetail"))
            {
                sql.Append(" inner join ST_LocationDetail AS LocationDetail ON RDRecord_b.ID=LocationDetail.idRDRecordDetailDTO");
            }
            sql.Append(string.Format(" LEFT join AA_Unit AS ReportSubunitName ON {0} ", joinOnString));
            sql.Append(string.Format(" LEFT join AA_InventoryUnitPrice AS ReportSubunitPrice ON {0} ", joinOnString1));

            wheresql = sqlResult.WhereSql.Replace("$_WhereSqlForFilter$", GetQueryContextWhereSQL(queryContext.FilterContext, "RDRecord_b.idwarehouse", " LocationDetail.IDInvLocation"));

            // Window bounds are inclusive on both ends, and rows must also be no earlier than the
            // system start date. The detail auth fragment is added, and four voucher type codes
            // are excluded. SYS0911 is among them here but is admitted by the last branch whatever
            // its date, so those rows count only toward opening stock.
            wheresql = wheresql + " and VoucherDate>='" + BusinessService.Common.ReportDateHelper.GetBeginDate(beginDate) + "' and VoucherDate<='" + BusinessService.Common.ReportDateHelper.GetEndDate(endDate) + "'and VoucherDate>='" + BusinessService.Common.ReportDateHelper.GetSysBeginDate() + "' " + STAuthHelper.GetRDSPositionDetailAuth() + " and VoucherType.Code not in ('SYS0931','SYS0932','SYS0923','SYS0911') ";
            wheresql += invLocationWhere.Length > 0 ? " and LocationDetail.IDInvLocation in (select IDSon from AA_ParentInventoryLocation where IDParent in (" + invLocationWhere + ")) " : "";
            wheresql += Warehousewhere.Length > 0 ? " and RDRecord_b.idwarehouse in (" + Warehousewhere + ")" : "";
            wheresql += where;
            wheresql = AddFilterOpe(wheresql);
            if (!isAudit)
            {
                wheresql += " and State.Code = '01' ";
            }

            sql.Append(" " + wheresql);

            sql.Append(sqlResult.DataAuthSql);
            sql.Append(" group by " + sqlResult.GroupBySql);

            // Keeps a group when any of the six arrival or dispatch quantity and amount sums is
            // non-zero.
            tempwhereSql += " having sum((case rddirectionflag when 1 then LocationDetail.BaseQuantity else CAST(0.00 as numeric(28,8)) end)) <> CAST(0.00 as numeric(28,8))";
            tempwhereSql += " or sum((case rddirectionflag when 1 then LocationDetail.SubQuantity else CAST(0.00 as numeric(28,8)) end)) <> CAST(0.00 as numeric(28,8))";
            tempwhereSql += " or sum((case rddirectionflag when 1 then RDRecord_b.Price * LocationDetail.BaseQuantity end)) <> CAST(0.00 as numeric(28,8))";
            tempwhereSql += " or sum((case rddirectionflag when 1 then CAST(0.00 as numeric(28,8)) else LocationDetail.BaseQuantity end)) <> CAST(0.00 as numeric(28,8))";
            tempwhereSql += " or sum((case rddirectionflag when 1 then CAST(0.00 as numeric(28,8)) else LocationDetail.SubQuantity end)) <> CAST(0.00 as numeric(28,8))";
            tempwhereSql += " or sum((case rddirectionflag when 1 then CAST(0.00 as numeric(28,8)) else RDRecord_b.Price * LocationDetail.BaseQuantity end)) <> CAST(0.00 as numeric(28,8))";
            if (tempwhereSql != "")
                sql.Append(tempwhereSql);
            #endregion
            session = DBSessionFactory.getUserCtrlTranSession();
            session.execute("Insert " + tempTable + " " + sql.ToString());
            tempwhereSql = "";

            #region 获取本期出库的前台数据
            // Fifth statement: adjust-out vouchers inside the window. They count as dispatches at
            // the source location (idadjustfromlocation), with positive quantity.
            sqlContext.SpecialFields.Clear();
            sql = new StringBuilder("select ");
            sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetRDSPositionTotalRptPOSPositionAdjustOutDetailLeftJoinDictionary();
            #region 生成映射字段
            sqlContext.SpecialFields.Add("RDStyle", "NULL");
            sqlContext.SpecialFields.Add("BusiTypeCode", "NULL");
            sqlContext.SpecialFields.Add("BusinessType", "NULL");
            sqlContext.SpecialFields.Add("IDBusinessType", "NULL");
            sqlContext.SpecialFields.Add("BeginBaseQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("BeginSubQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("BeginAmount", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("ArrivalBaseQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("ArrivalSubQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("ArrivalAmount", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("DispatchBaseQuantity", "BaseQuantity");
            sqlContext.SpecialFields.Add("DispatchSubQuantity", SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "RDRecord_b.idbaseunit", "BaseQuantity", "SubQuantity"));
            sqlContext.SpecialFields.Add("DispatchAmount", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("BaseQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("SubQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("Amount", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("Price", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("IDProject", "null");
            sqlContext.SpecialFields.Add("Project", "''");
            sqlContext.SpecialFields.Add("SaleOrderCode", "''");
            sqlContext.SpecialFields.Add("InventoryBarCode", "cast(RDRecord_b.InvBarCode as nvarchar(128))");
            sqlContext.SpecialFields.Add("SubUnit", "ReportSubunitName.name");
            #endregion
            sqlResult = ReportSqlInterpreterFactory<SumReportSqlContext>.GetReportSqlResult(sqlContext);
            sql.Append(sqlResult.SelectSql);
            sql.Append(sqlResult.JoinSql);
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("State"))
            {
                sql.Append(" LEFT JOIN (select id,code from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846') State on RDRecord.VoucherState=State.id ");
            }
            sql.Append(string.Format(" LEFT join AA_Unit AS ReportSubunitName ON {0} ", joinOnString));
            sql.Append(string.Format(" LEFT join AA_InventoryUnitPrice AS ReportSubunitPrice ON {0} ", joinOnString1));

            wheresql = sqlResult.WhereSql.Replace("$_WhereSqlForFilter$", GetQueryContextWhereSQL(queryContext.FilterContext, "RDRecord.idwarehouse", "RDRecord_b.idadjustfromlocation"));
            // Here the adjust voucher auth fragment is placed in the where text itself, directly
            // after the date bounds.
            wheresql = wheresql + " and VoucherDate>='" + BusinessService.Common.ReportDateHelper.GetBeginDate(beginDate) + "' and VoucherDate<='" + BusinessService.Common.ReportDateHelper.GetEndDate(endDate) + "' " + STAuthHelper.GetRDSPositionFromPositionAdjustVoucherAuth();
            wheresql += invLocationWhere.Length > 0 ? " and RDRecord_b.idadjustfromlocation in (select IDSon from AA_ParentInventoryLocation where IDParent in (" + invLocationWhere + ")) " : "";
            wheresql += Warehousewhere.Length > 0 ? " and RDRecord.idwarehouse in (" + Warehousewhere + ")" : "";
            wheresql += where;
            wheresql = AddFilterOpe(wheresql);
            if (!isAudit)
            {
                wheresql += " and State.Code = '01' ";
            }
            sql.Append(wheresql);
            sql.Append(sqlResult.DataAuthSql);
            sql.Append(" group by " + sqlResult.GroupBySql);

            tempwhereSql += " having sum(isnull(BaseQuantity,0)) <> CAST(0.00 as numeric(28,8))";
            tempwhereSql += " or sum(isnull(SubQuantity,0)) <> CAST(0.00 as numeric(28,8))";
            if (tempwhereSql != "")
                sql.Append(tempwhereSql);
            #endregion
            session = DBSessionFactory.getUserCtrlTranSession();
            session.execute("Insert " + tempTable + " " + sql.ToString());
            tempwhereSql = "";

            #region 获取本期入库的前台数据
            sql = new StringBuilder("select ");
            sqlContext.SpecialFields.Clear();
            sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetRDSPositionTotalRptPOSPositionAdjustInDetailLeftJoinDictionary();
            #region 生成映射字段
            sqlContext.SpecialFields.Add("RDStyle", "NULL");
            sqlContext.SpecialFields.Add("BusiTypeCode", "NULL");
            sqlContext.SpecialFields.Add("BusinessType", "NULL");
            sqlContext.SpecialFields.Add("IDBusinessType", "NULL");
            sqlContext.SpecialFields.Add("BeginBaseQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("BeginSubQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("BeginAmount", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("ArrivalBaseQuantity", "BaseQuantity");
            // The sub quantity for arrivals is derived from the detail row's own baseQuantity and
            // subQuantity columns.
            sqlContext.SpecialFields.Add("ArrivalSubQuantity", SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "RDRecord_b.idbaseunit", "RDRecord_b.baseQuantity", "RDRecord_b.subQuantity"));
            sqlContext.SpecialFields.Add("ArrivalAmount", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("DispatchBaseQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("DispatchSubQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("DispatchAmount", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("BaseQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("SubQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("Amount", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("Price", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("IDProject", "null");
            sqlContext.SpecialFields.Add("Project", "''");
            sqlContext.SpecialFields.Add("SaleOrderCode", "''");
            sqlContext.SpecialFields.Add("InventoryBarCode", "cast(RDRecord_b.InvBarCode as nvarchar(128))");
            sqlContext.SpecialFields.Add("SubUnit", "ReportSubunitName.name");
            #endregion
            sqlResult = ReportSqlInterpreterFactory<SumReportSqlContext>.GetReportSqlResult(sqlContext);
            sql.Append(sqlResult.SelectSql);
            sql.Append(sqlResult.JoinSql);
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("State"))
            {
                sql.Append(" LEFT JOIN (select id,code from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846') State on RDRecord.VoucherState=State.id ");
            }
            sql.Append(string.Format(" LEFT join AA_Unit AS ReportSubunitName ON {0} ", joinOnString));
            sql.Append(string.Format(" LEFT join AA_InventoryUnitPrice AS ReportSubunitPrice ON {0} ", joinOnString1));

            wheresql = sqlResult.WhereSql.Replace("$_WhereSqlForFilter$", GetQueryContextWhereSQL(queryContext.FilterContext, "RDRecord.idwarehouse", "RDRecord_b.IDAdjustToLocation"));
            wheresql = wheresql + " and VoucherDate>='" + BusinessService.Common.ReportDateHelper.GetBeginDate(beginDate) + "' and VoucherDate<='" + BusinessService.Common.ReportDateHelper.GetEndDate(endDate) + "' " + STAuthHelper.GetRDSPositionFromPositionAdjustVoucherAuth();
            wheresql += invLocationWhere.Length > 0 ? " and RDRecord_b.IDAdjustToLocation in (select IDSon from AA_ParentInventoryLocation where IDParent in (" + invLocationWhere + ")) " : "";
            wheresql += Warehousewhere.Length > 0 ? " and RDRecord.idwarehouse in (" + Warehousewhere + ")" : "";
            wheresql += where;
            wheresql = AddFilterOpe(wheresql);
            if (!isAudit)
            {
                wheresql += " and State.Code = '01' ";
            }
            sql.Append(" " + wheresql);
            sql.Append(sqlResult.DataAuthSql);
            sql.Append(" group by " + sqlResult.GroupBySql);

            tempwhereSql += " having sum(isnull(BaseQuantity,0)) <> CAST(0.00 as numeric(28,8))";
            tempwhereSql += " or sum(isnull(SubQuantity,0)) <> CAST(0.00 as numeric(28,8))";
            if (tempwhereSql != "")
                sql.Append(tempwhereSql);
            #endregion
            session = DBSessionFactory.getUserCtrlTranSession();
            session.execute("Insert " + tempTable + " " + sql.ToString());
            tempwhereSql = "";

            #region 获取期初仓位的前台数据
            sql = new StringBuilder("select ");
            sqlContext.SpecialFields.Clear();
            sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetRDSPositionTotalRptPOSPositionPeriodDetailLeftJoinDictionary();
            #region 生成映射字段
            sqlContext.SpecialFields.Add("IDRDRecord", "(case when isMergedFlow=1 or SourceVoucherType.Code='ST1031' then RDRecord_b.SourceVoucherID else RDRecord.ID end)");
            sqlContext.SpecialFields.Add("VoucherTypeCode", "(case when isMergedFlow=1 or SourceVoucherType.Code='ST1031' then SourceVoucherType.Code else VoucherType.Code end)");
            sqlContext.SpecialFields.Add("VoucherType", "(case when isMergedFlow=1 or SourceVoucherType.Code='ST1031' then SourceVoucherType.Name else VoucherType.Name end)");
            string PeriodColumnBaseQuantity = "(case rddirectionflag when 1 then 1 else -1 end)*LocationDetail.BaseQuantity ";
            sqlContext.SpecialFields.Add("BeginBaseQuantity", PeriodColumnBaseQuantity);
            string PeriodColumnSubQuantity = "(case rddirectionflag when 1 then 1 else -1 end)*(case Subunit.Changetype1  when '2B546B32-645F-4194-9D60-095680384982' then LocationDetail.BaseQuantity/SubUnitPrice.rateOfExchange else LocationDetail.SubQuantity end)";
            sqlContext.SpecialFields.Add("BeginSubQuantity", SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "RDRecord_b.idbaseunit", PeriodColumnBaseQuantity, PeriodColumnSubQuantity));
            sqlContext.SpecialFields.Add("BeginAmount", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("ArrivalBaseQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("ArrivalSubQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("ArrivalAmount", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("DispatchBaseQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("DispatchSubQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("DispatchAmount", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("BaseQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("SubQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("Amount", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("Price", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("InventoryBarCode", "cast(RDRecord_b.InvBarCode as nvarchar(128))");
            sqlContext.SpecialFields.Add("SubUnit", "ReportSubunitName.name");

            #endregion


            sqlResult = ReportSqlInterpreterFactory<SumReportSqlContext>.GetReportSqlResult(sqlContext);
            sql.Append(sqlResult.SelectSql);
            sql.Append(sqlResult.JoinSql);
            // These joins supply BaseUnit, Inventory, SubUnit and SubUnitPrice, which the
            // sub-quantity expression above reads. SubUnitPrice is always added; the other three
            // are added only when the mapping lacks them.
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("BaseUnit"))
            {
                sql.Append("   INNER JOIN AA_Unit AS BaseUnit ON RDRecord_b.idBaseUnit=BaseUnit.id ");
            }
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("Inventory"))
            {
                sql.Append(" INNER JOIN AA_Inventory AS Inventory ON RDRecord_b.IDInventory=Inventory.id ");
            }
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("SubUnit"))
            {
                sql.Append("  Left JOIN AA_Unit AS SubUnit ON RDRecord_b.idSubUnit=SubUnit.id ");
            }
            sql.Append(" left join AA_InventoryUnitPrice SubUnitPrice on SubUnit.id=SubUnitPrice.idunit and SubUnitPrice.idinventory=Inventory.id ");
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("VoucherType"))
            {
                sql.Append(" INNER JOIN SM_VoucherType AS VoucherType ON RDRecord.idVoucherType=VoucherType.id ");
            }
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("State"))
            {
                sql.Append(" LEFT JOIN (select id,code from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846') State on RDRecord.VoucherState=State.id ");
            }

            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("LocationDetail"))
            {
                sql.Append(" inner join ST_LocationDetail AS LocationDetail ON RDRecord_b.ID=LocationDetail.idRDRecordDetailDTO");
            }
            sql.Append(string.Format(" LEFT join AA_Unit AS ReportSubunitName ON {0} ", joinOnString));
            sql.Append(string.Format(" LEFT join AA_InventoryUnitPrice AS ReportSubunitPrice ON {0} ", joinOnString1));

            wheresql = sqlResult.WhereSql.Replace("$_WhereSqlForFilter$", GetQueryContextWhereSQL(queryContext.FilterContext, "RDRecord_b.idwarehouse", "LocationDetail.IDInvLocation"));
            // A row qualifies when its voucher type is SYS0911, whatever its date, or when it is
            // dated from the system start up to but not including the window start. Three other
            // type codes are excluded.
            wheresql += " and (VoucherType.Code='SYS0911' or (RDRecord.VoucherDate>='" + BusinessService.Common.ReportDateHelper.GetSysBeginDate() + "'" + " and VoucherDate<'" + BusinessService.Common.ReportDateHelper.GetBeginDate(beginDate) + "'" + ")) " + STAuthHelper.GetRDSPositionDetailAuth() + " and VoucherType.Code not in ('SYS0931','SYS0932','SYS0923') ";
            wheresql += invLocationWhere.Length > 0 ? " and LocationDetail.IDInvLocation in (select IDSon from AA_ParentInventoryLocation where IDParent in (" + invLocationWhere + ")) " : "";
            wheresql += Warehousewhere.Length > 0 ? " and RDRecord_b.idwarehouse in (" + Warehousewhere + ")" : "";
            wheresql += where;
            wheresql = AddFilterOpe(wheresql);
            if (!isAudit)
            {
                wheresql += " and State.Code = '01' ";
            }
            sql.Append(" " + wheresql);
            sql.Append(sqlResult.DataAuthSql);
            sql.Append(" group by " + sqlResult.GroupBySql);
            // Keeps a group when its signed base or sub sum is non-zero; the expressions repeat
            // the special fields exactly.
            tempwhereSql += " having sum((case rddirectionflag when 1 then 1 else -1 end)*LocationDetail.BaseQuantity) <> CAST(0.00 as numeric(28,8))";
            tempwhereSql += " or sum((case rddirectionflag when 1 then 1 else -1 end)*(case Subunit.Changetype1  when '2B546B32-645F-4194-9D60-095680384982' then LocationDetail.BaseQuantity/SubUnitPrice.rateOfExchange else LocationDetail.SubQuantity end)) <> CAST(0.00 as numeric(28,8))";
            if (tempwhereSql != "")
                sql.Append(tempwhereSql);
            #endregion
            session = DBSessionFactory.getUserCtrlTranSession();
            session.execute("Insert " + tempTable + " " + sql.ToString());

            #region 汇总临时表数据
            // Final select: the mapping returns to the one InitReportSqlContext used.
            // InventoryBarCode loses its special expression, and the free items and batch are
            // wrapped in isnull, so NULL and empty text fall into the same group. These changes
            // are made before the context is converted to an AccountReportSqlContext, whose select
            // and group-by text form the result.
            sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetRDSPositionTotalHWBLQCLeftJoinDictionary();
            sqlResult = ReportSqlInterpreterFactory<SumReportSqlContext>.GetReportSqlResult(sqlContext);
            sqlContext.SpecialFields.Remove("InventoryBarCode");
            sqlContext.SpecialFields.Add("FreeItem0", "isnull(FreeItem0,'')");
            sqlContext.SpecialFields.Add("FreeItem1", "isnull(FreeItem1,'')");
            sqlContext.SpecialFields.Add("FreeItem2", "isnull(FreeItem2,'')");
            sqlContext.SpecialFields.Add("FreeItem3", "isnull(FreeItem3,'')");
            sqlContext.SpecialFields.Add("FreeItem4", "isnull(FreeItem4,'')");
            sqlContext.SpecialFields.Add("FreeItem5", "isnull(FreeItem5,'')");
            sqlContext.SpecialFields.Add("FreeItem6", "isnull(FreeItem6,'')");
            sqlContext.SpecialFields.Add("FreeItem7", "isnull(FreeItem7,'')");
            sqlContext.SpecialFields.Add("FreeItem8", "isnull(FreeItem8,'')");
            sqlContext.SpecialFields.Add("FreeItem9", "isnull(FreeItem9,'')");
            sqlContext.SpecialFields.Add("Batch", "isnull(Batch,'')");
            AccountReportSqlContext accountSqlContext = SqlContextConvert<SumReportSqlContext, AccountReportSqlContext>.Convert(sqlContext);
            ReportSqlResult accountSqlResult = ReportSqlInterpreterFactory<AccountReportSqlContext>.GetReportSqlResult(accountSqlContext);
            // The final query reads only from the temp table, where the unit name is stored in the
            // SubUnit column, so references to ReportSubunitName.name are pointed at that column.
            accountSqlResult.SelectSql = accountSqlResult.SelectSql.Replace("ReportSubunitName.name", "SubUnit");
            accountSqlResult.GroupBySql = accountSqlResult.GroupBySql.Replace("ReportSubunitName.name", "SubUnit");
            // The visible-column tests gathered at the start become a having clause; an empty
            // strWhere adds nothing to the query.
            if (strWhere.Length > 0)
            {
                strWhere = " having " + strWhere;
            }
            #endregion
            // The temp table is left in place for this statement to read. It is dropped at the
            // start of the next run of this method that uses the same temp name.
            return "Select " + accountSqlResult.SelectSql + " from " + tempTable + " Group By " + accountSqlResult.GroupBySql + strWhere;
        }

        /// <summary>
        /// Builds " and column='value'" tests from the report's filter panel. Inventory always
        /// tests RDRecord_b.IDInventory, while warehouse and inventorylocation use the columns the
        /// caller passes. Only the first row's first column is used, and single quotes are doubled.
        /// Example: warehouse W01 with RDRecord_b.idwarehouse gives " and
        /// RDRecord_b.idwarehouse='W01'". An empty string is returned when
        /// queryContext.FilterContext is null or is not a filter search; every caller here passes
        /// that same filter context.
        /// </summary>
        private string GetQueryContextWhereSQL(Ufida.T.BAP.Base.Report.FilterContext filterContext, string warehouseField, string inventorylocationField)
        {

            string whereSQL = "";
            if (queryContext.FilterContext != null && queryContext.FilterContext.IsFilterSearch)
            {

                DataTable dataTable;
                // Keys are compared after lower-casing, so their case does not matter. A key whose
                // table has no rows adds nothing, and unrecognised keys are ignored. Each value is
                // cast to DataTable, which throws InvalidCastException if it holds anything else.
                foreach (string name in filterContext.FilterInfo.Keys)
                {
                    dataTable = (DataTable)filterContext.FilterInfo[name];
                    if (name.ToLower().Equals("inventory"))
                    {
                        if (dataTable.Rows.Count > 0)
                        {
                            whereSQL += " and " + "RDRecord_b.IDInventory" + "='" + dataTable.Rows[0].ItemArray[0].ToString().Replace("'", "''") + "'";
                        }

                    }
                    if (name.ToLower().Equals("warehouse"))
                    {
                        if (dataTable.Rows.Count > 0)
                        {
                            whereSQL += " and " + warehouseField + "='" + dataTable.Rows[0].ItemArray[0].ToString().Replace("'", "''") + "'";
                        }

                    }
                    if (name.ToLower().Equals("inventorylocation"))
                    {
                        if (dataTable.Rows.Count > 0)
                        {
                            whereSQL += " and " + inventorylocationField + "='" + dataTable.Rows[0].ItemArray[0].ToString().Replace("'", "''") + "'";
                        }

                    }
                }
            }

            return whereSQL;
        }
        /// <summary>
        /// Returns, for each filter key, a query that lists the distinct values that filter list
        /// can offer. It rebuilds the context, then unions five selects that share one column list:
        /// opening balances, in-window vouchers, in-window adjust-outs, in-window adjust-ins, and
        /// pre-window location detail. Each select carries warehouse, location, audit and date
        /// filters like those in GetReportSql. The queries are only returned here; none is
        /// executed.
        /// </summary>
        protected override Dictionary<string, string> GetFilterSqlDic(
            FilterContext filterContext,
            ReportSqlResult sqlResult)
        {
            SumReportSqlContext sqlContext = InitReportSqlContext(queryContext);
            sqlResult = ReportSqlInterpreterFactory<SumReportSqlContext>.GetReportSqlResult(sqlContext);

            #region 合并SQL
            string selectmid = "";
            string outerSql = "";
            Dictionary<string, string> dicSql = new Dictionary<string, string>();

            StringBuilder str = new StringBuilder();
            bool existMutilevelGroup = sqlContext.GroupColInfoCollection.IsExistMutiLevelGroup("IDInventoryLocation");
            string r = "";
            string Warehousewhere = "";

            if (sqlContext.SearchPlanInfo.SearchPlanItems["Warehouse.ID"] != null && sqlContext.SearchPlanInfo.SearchPlanItems["Warehouse.ID"].BeginValue != "")
            {
                Warehousewhere = ToSqlInList(sqlContext.SearchPlanInfo.SearchPlanItems["Warehouse.ID"].BeginValue);
            }
            string invLocationWhere = "";
            if (sqlContext.SearchPlanInfo.SearchPlanItems["InventoryLocation.ID"] != null
                && sqlContext.SearchPlanInfo.SearchPlanItems["InventoryLocation.ID"].BeginValue != "")
            {
                invLocationWhere = ToSqlInList(sqlContext.SearchPlanInfo.SearchPlanItems["InventoryLocation.ID"].BeginValue);
            }
            SearchPlanItemCollection planItem = sqlContext.SearchPlanInfo.SearchPlanItems;
            bool isAudit = false;
            if (planItem["IsAudit"] != null && planItem["IsAudit"].BeginValue == "1")
            {
                isAudit = true;
            }
            #region 查询期初库存数[期初数]：
            // Same window resolution as GetReportSql: blank bounds fall back to the first period's
            // DBegin and the last period's EndDate.
            DateTime beginDate = DateTime.MinValue;
            DateTime endDate = DateTime.MinValue;
            AccountInfo accountInfo = ServiceFactory.getService(typeof(AccountInfo)) as AccountInfo;
            PeriodDTO firstPeriod = new PeriodDTO();
            PeriodDTO lastPeriod = new PeriodDTO();
            accountInfo.GetFirstPeriodInfo();
            firstPeriod = accountInfo.GetFirstPeriodInfo();
            lastPeriod = accountInfo.GetLastPeriodInfo();
            DateTime sysBeginDate = firstPeriod.DBegin;
            DateTime sysEnddate = lastPeriod.EndDate;
            if (planItem["VoucherDate"] != null)
            {
                if (planItem["VoucherDate"].BeginValue != "")
                {
                    beginDate = Convert.ToDateTime(planItem["VoucherDate"].BeginValue);
                }
                else
                {
                    beginDate = sysBeginDate;
                }
                if (planItem["VoucherDate"].EndValue != "")
                {
                    endDate = Convert.ToDateTime(planItem["VoucherDate"].EndValue);
                }
                else
                {
                    endDate = sysEnddate;
                }
            }
            else
            {
                beginDate = sysBeginDate;
                endDate = sysEnddate;
            }
            #endregion
            // AddFilterOpe may add the disabled-inventory test here or remove the
            // Inventory.Disabled plan item for later calls.
            sqlResult.WhereSql = AddFilterOpe(sqlResult.WhereSql);


            // whereSql holds the shared select list of ids, codes, names and shorthand. Every
            // unioned branch starts from it, which keeps the column counts equal, as UNION ALL
            // requires.
            string whereSql = @"select  Warehouse.id AS IDwarehouse,Warehouse.code WarehouseCode,Warehouse.Name Warehouse,Inventory.ID as IDInventory,  Inventory.Code InventoryCode,Inventory.Name Inventory,Inventory.shorthand shorthand,
               InventoryLocation.ID as IDInventoryLocation,InventoryLocation.Name as InventoryLocation ";
            StringBuilder sql = new StringBuilder(whereSql);

            #region 仓位期初
            sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetRDSPositionTotalHWBLQCLeftJoinDictionary();


            // Same exact-text removal of the organisation join as in GetReportSql; the text must
            // match character for character.
            sqlResult.JoinSql = sqlResult.JoinSql.Replace("left join  AA_MarketingOrgan_Ext as RDRecord_MarketingOrgan on RDRecord.idmarketingOrgan=RDRecord_MarketingOrgan.id", "");
            sql.Append(sqlResult.JoinSql);
            if (!sqlResult.JoinSql.ToLower().Contains("rdrecord"))
            {
                sql.Append("Inner Join ST_PositionInit AS RDRecord on RDRecord_b.IDPositionInitDTO=RDRecord.ID");
            }
            sqlResult.WhereSql = sqlResult.WhereSql.Replace("RDRecord.IdmarketingOrgan", "' '");

            r = sqlResult.WhereSql;
            r = r.Replace("RDRecord_b.InvBarCode", "' '");
            // Without the audit option, opening balances are limited to one fixed voucher state
            // id, matching the first statement of GetReportSql.
            r += isAudit ? "" : " and RDRecord_b.voucherState='CB61249F-8222-44E0-B177-61FBC108AB61' ";
            r += invLocationWhere.Length > 0 ? " and LocationDetail.IDInvLocation in (select IDSon from AA_ParentInventoryLocation where IDParent in (" + invLocationWhere + ")) " : "";
            r += Warehousewhere.Length > 0 ? " and RDRecord_b.idwarehouse in (" + Warehousewhere + ")" : "";

            sql.Append(" " + r);
            sql.Append(sqlResult.DataAuthSql);
            sql.Append(STAuthHelper.GetRDSPositionFromPositionInitAuth());
            //过滤条件加入前台数据项
            str.Append(sql);
            // " union all " follows each of the first four branches. The fifth (sql12) is appended
            // without one, so the combined text ends on a complete select.
            str.Append(" union all  ");
            #endregion

            #region 盘点及出入库单据
            sqlContext.SpecialFields.Clear();
            StringBuilder sql3 = new StringBuilder(whereSql);


            // In-window vouchers; this branch joins RDRecord, VoucherType, State and
            // LocationDetail only when the mapping lacks them.
            sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetRDSPositionTotalRptPOSCheckDetailLeftJoinDictionary();
            sqlResult = ReportSqlInterpreterFactory<SumReportSqlContext>.GetReportSqlResult(sqlContext);
            sql3.Append(sqlResult.JoinSql);
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("RDRecord"))
            {
                sql3.Append("  inner join  ST_RDRecord   as RDRecord on RDRecord_b.IDRDRecordDTO=RDRecord.ID");
            }
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("VoucherType"))
            {
                sql3.Append(" INNER JOIN SM_VoucherType AS VoucherType ON RDRecord.idVoucherType=VoucherType.id ");
            }
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("State"))
            {
                sql3.Append(" LEFT JOIN (select id,code from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846') State on RDRecord.VoucherState=State.id ");
            }
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("LocationDetail"))
            {
                sql3.Append(" inner join ST_LocationDetail AS LocationDetail ON RDRecord_b.ID=LocationDetail.idRDRecordDetailDTO");
            }
            r = sqlResult.WhereSql;
            // Inclusive window bounds, detail auth, and the same four excluded voucher type codes
            // as in GetReportSql.
            r += " and VoucherDate>='" + BusinessService.Common.ReportDateHelper.GetBeginDate(beginDate) + "' and VoucherDate<='" + BusinessService.Common.ReportDateHelper.GetEndDate(endDate) + "' " + STAuthHelper.GetRDSPositionDetailAuth() + " and VoucherType.Code not in ('SYS0931','SYS0932','SYS0923','SYS0911') ";
            r += invLocationWhere.Length > 0 ? " and LocationDetail.IDInvLocation in (select IDSon from AA_ParentInventoryLocation where IDParent in (" + invLocationWhere + ")) " : "";
            r += Warehousewhere.Length > 0 ? " and RDRecord_b.idwarehouse in (" + Warehousewhere + ")" : "";
            r += isAudit ? "" : " and State.Code = '01' ";

            sql3.Append(" " + r);
            sql3.Append(sqlResult.DataAuthSql);
            //过滤条件加入前台数据项
            str.Append(sql3);
            str.Append(" union all  ");
            #endregion

            #region 获取本期出库的前台数据
            sqlContext.SpecialFields.Clear();
            StringBuilder sql6 = new StringBuilder(whereSql);
            // In-window adjust-outs are matched by source location, and adjust-ins below by
            // destination location, as in GetReportSql.
            sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetRDSPositionTotalRptPOSPositionAdjustOutDetailLeftJoinDictionary();
            sqlResult = ReportSqlInterpreterFactory<SumReportSqlContext>.GetReportSqlResult(sqlContext);

            sql6.Append(sqlResult.JoinSql);
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("State"))
            {
                sql6.Append(" LEFT JOIN (select id,code from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846') State on RDRecord.VoucherState=State.id ");
            }

            r = sqlResult.WhereSql;
            r += " and VoucherDate>='" + BusinessService.Common.ReportDateHelper.GetBeginDate(beginDate) + "' and VoucherDate<='" + BusinessService.Common.ReportDateHelper.GetEndDate(endDate) + "' " + STAuthHelper.GetRDSPositionFromPositionAdjustVoucherAuth();
            r += invLocationWhere.Length > 0 ? " and RDRecord_b.idadjustfromlocation in (select IDSon from AA_ParentInventoryLocation where IDParent in (" + invLocationWhere + ")) " : "";
            r += Warehousewhere.Length > 0 ? " and RDRecord.idwarehouse in (" + Warehousewhere + ")" : "";
            r += isAudit ? "" : " and State.Code = '01' ";
            sql6.Append(r);
            sql6.Append(sqlResult.DataAuthSql);
            //过滤条件加入前台数据项
            str.Append(" " + sql6);
            str.Append(" union all  ");
            #endregion

            #region 获取本期入库的前台数据
            sqlContext.SpecialFields.Clear();
            StringBuilder sql7_7 = new StringBuilder(whereSql);
            sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetRDSPositionTotalRptPOSPositionAdjustInDetailLeftJoinDictionary();
            sqlResult = ReportSqlInterpreterFactory<SumReportSqlContext>.GetReportSqlResult(sqlContext);

            sql7_7.Append(sqlResult.JoinSql);
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("State"))
            {
                sql7_7.Append(" LEFT JOIN (select id,code from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846') State on RDRecord.VoucherState=State.id ");
            }
            r = sqlResult.WhereSql;

            r += " and VoucherDate>='" + BusinessService.Common.ReportDateHelper.GetBeginDate(beginDate) + "' and VoucherDate<='" + BusinessService.Common.ReportDateHelper.GetEndDate(endDate) + "' " + STAuthHelper.GetRDSPositionFromPositionAdjustVoucherAuth();
            r += invLocationWhere.Length > 0 ? " and RDRecord_b.IDAdjustToLocation in (select IDSon from AA_ParentInventoryLocation where IDParent in (" + invLocationWhere + ")) " : "";
            r += Warehousewhere.Length > 0 ? " and RDRecord.idwarehouse in (" + Warehousewhere + ")" : "";
            r += isAudit ? "" : " and State.Code = '01' ";
            sql7_7.Append(" " + r);
            sql7_7.Append(sqlResult.DataAuthSql);
            //过滤条件加入前台数据项
            str.Append(sql7_7);
            str.Append(" union all  ");
            #endregion

            #region 获取期初仓位的前台数据
            // Pre-window location detail, including SYS0911 vouchers regardless of date;
            // VoucherType is joined if missing because the where text tests its code.
            sqlContext.SpecialFields.Clear();
            StringBuilder sql12 = new StringBuilder(whereSql);
            sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetRDSPositionTotalRptPOSPositionPeriodDetailLeftJoinDictionary();
            sqlResult = ReportSqlInterpreterFactory<SumReportSqlContext>.GetReportSqlResult(sqlContext);

            sql12.Append(sqlResult.JoinSql);
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("State"))
            {
                sql12.Append(" LEFT JOIN (select id,code from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846') State on RDRecord.VoucherState=State.id ");
            }
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("VoucherType"))
            {
                sql12.Append(" inner join SM_VoucherType as  VoucherType on RDRecord.idVoucherType=VoucherType.id");
            }
            r = sqlResult.WhereSql;

            r += " and (VoucherType.Code='SYS0911' or (RDRecord.VoucherDate>='" + BusinessService.Common.ReportDateHelper.GetSysBeginDate() + "' and VoucherDate<'" + BusinessService.Common.ReportDateHelper.GetBeginDate(beginDate) + "')) " + STAuthHelper.GetRDSPositionDetailAuth() + " and VoucherType.Code not in ('SYS0931','SYS0932','SYS0923') ";
            r += invLocationWhere.Length > 0 ? " and LocationDetail.IDInvLocation in (select IDSon from AA_ParentInventoryLocation where IDParent in (" + invLocationWhere + ")) " : "";
            r += Warehousewhere.Length > 0 ? " and RDRecord_b.idwarehouse in (" + Warehousewhere + ")" : "";
            r += isAudit ? "" : " and State.Code = '01' ";

            sql12.Append(" " + r);
            sql12.Append(sqlResult.DataAuthSql);
            #endregion

            sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetRDSPositionTotalHWBLQCLeftJoinDictionary();
            sqlResult = ReportSqlInterpreterFactory<SumReportSqlContext>.GetReportSqlResult(sqlContext);
            str.Append(sql12);

            // One query per filter key. The select list picks the id and display value for
            // warehouse, inventory or location. For any other key, selectmid keeps the list set
            // for the previous key, or stays empty for the first key.
            foreach (string key in filterContext.FilterInfo.Keys)
            {
                if (key.ToLower().Equals("warehouse"))
                {
                    selectmid = "select distinct theTemp.IDwarehouse  as id,(theTemp.warehousecode+' '+theTemp.warehouse) as value ";

                }
                if (key.ToLower().Equals("inventory"))
                {
                    selectmid = "select distinct theTemp.IDinventory as id,(theTemp.Inventorycode+' '+theTemp.Inventory+' '+ isnull(theTemp.shorthand,'')) as value ";

                }
                if (key.ToLower().Equals("inventorylocation"))
                {
                    selectmid = "select distinct theTemp.IDinventorylocation as id,theTemp.inventorylocation as value ";
                }

                // StringBuilder.Replace edits str in place and removes the filter placeholder, so
                // current panel selections do not limit these lists. Each list is sorted by its
                // display text. Example for warehouse: select distinct theTemp.IDwarehouse as id,
                // code + ' ' + name as value from (...) theTemp, ordered by the same text.
                dicSql[key] = selectmid + " from(" + str.Replace("$_WhereSqlForFilter$", "").ToString() + ") theTemp " + outerSql
                    + (key.ToLower().Equals("warehouse") ? "  order by (theTemp.warehousecode+' '+theTemp.warehouse) asc " : "")
                    + (key.ToLower().Equals("inventory") ? "  order by (theTemp.Inventorycode+' '+theTemp.Inventory+' '+ isnull(theTemp.shorthand,'')) asc " : "")
                    + (key.ToLower().Equals("inventorylocation") ? "  order by theTemp.inventorylocation asc " : "");
            }
            #endregion
            return dicSql;
        }
        /// <summary>
        /// Creates the report context, stores it in the inherited sqlContext field and returns it.
        /// It turns the inherited isUseFilterTemp flag off, installs the opening-balance mapping,
        /// adds the two unit joins keyed on idUnit, and sets the data-auth mapping. It then
        /// registers default expressions: LocationDetail quantities for opening and closing, zero
        /// for amounts and movements, and null or empty text for voucher, project and user-defined
        /// fields. These defaults shape the temp table's columns in GetReportSql.
        /// </summary>
        protected override SumReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {
            isUseFilterTemp = false;
            sqlContext = new SumReportSqlContextBuilder(c).
                GenerateReportSqlContext();

            sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetRDSPositionTotalHWBLQCLeftJoinDictionary();

            idUnit = Ufida.T.SCM.Base.SCMHelper.GetSubUnit(sqlContext, DefaultUnit);
            string joinOnString = string.Format("inventory.{0}=ReportSubunitName.id", idUnit);
            // GetLeftTableMapping registers AA_Unit under the alias ReportSubunitName, joined from
            // Inventory on the idUnit column; the SubUnit special field reads its name. The next
            // mapping adds the unit-price row for the same unit.
            sqlContext.FieldsAndLeftTablesMappingInfo.Add("ReportSubunitName", ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", "Left join", "Inventory", joinOnString, "False"));
            joinOnString = string.Format("ReportSubunitPrice.idunit=inventory.{0} and inventory.id=ReportSubunitPrice.Idinventory", idUnit);
            sqlContext.FieldsAndLeftTablesMappingInfo.Add("ReportSubunitPrice", ReportSqlBuilder.GetLeftTableMapping("AA_InventoryUnitPrice", "left join", "Inventory", joinOnString, "False"));

            //得到数据权限
            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
            sqlContext.SpecialFields.Add("SubUnit", "ReportSubunitName.name");
            sqlContext.SpecialFields.Add("RDStyle", "''");
            sqlContext.SpecialFields.Add("VoucherTypeCode", "''");
            sqlContext.SpecialFields.Add("VoucherType", "''");
            sqlContext.SpecialFields.Add("BusiTypeCode", "''");
            sqlContext.SpecialFields.Add("BusinessType", "''");
            sqlContext.SpecialFields.Add("IDBusinessType", "null");
            sqlContext.SpecialFields.Add("BeginBaseQuantity", "LocationDetail.baseQuantity");
            sqlContext.SpecialFields.Add("BeginSubQuantity", SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "RDRecord_b.idbaseunit", "LocationDetail.baseQuantity", "LocationDetail.subQuantity"));
            sqlContext.SpecialFields.Add("BeginAmount", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("ArrivalBaseQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("ArrivalSubQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("ArrivalAmount", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("DispatchBaseQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("DispatchSubQuantity", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("DispatchAmount", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("BaseQuantity", "LocationDetail.baseQuantity");
            sqlContext.SpecialFields.Add("SubQuantity", SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "RDRecord_b.idbaseunit", "LocationDetail.baseQuantity", "LocationDetail.subQuantity"));
            sqlContext.SpecialFields.Add("Amount", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("Price", "CAST(0.00 as numeric(28,8))");
            sqlContext.SpecialFields.Add("IDProject", "null");
            sqlContext.SpecialFields.Add("Project", "''");
            sqlContext.SpecialFields.Add("SaleOrderCode", "''");
            sqlContext.SpecialFields.Add("RDRecordpubuserdefnvc1", "null");
            sqlContext.SpecialFields.Add("RDRecordpubuserdefnvc2", "null");
            sqlContext.SpecialFields.Add("RDRecordpubuserdefnvc3", "null");
            sqlContext.SpecialFields.Add("RDRecordpubuserdefnvc4", "null");
            sqlContext.SpecialFields.Add("RDRecordpubuserdefnvc5", "null");
            sqlContext.SpecialFields.Add("RDRecordpubuserdefnvc6", "null");
            sqlContext.SpecialFields.Add("RDRecordpubuserdefdecm1", "null");
            sqlContext.SpecialFields.Add("RDRecordpubuserdefdecm2", "null");
            sqlContext.SpecialFields.Add("RDRecordpubuserdefdecm3", "null");
            sqlContext.SpecialFields.Add("RDRecordpubuserdefdecm4", "null");
            sqlContext.SpecialFields.Add("RDRecordpubuserdefdecm5", "null");
            sqlContext.SpecialFields.Add("RDRecordpubuserdefdecm6", "null");

            sqlContext.SpecialFields.Add("RDRecord_bpubuserdefdecm1", "null");
            sqlContext.SpecialFields.Add("RDRecord_bpubuserdefdecm2", "null");
            sqlContext.SpecialFields.Add("RDRecord_bpubuserdefdecm3", "null");
            sqlContext.SpecialFields.Add("RDRecord_bpubuserdefdecm4", "null");
            sqlContext.SpecialFields.Add("RDRecord_bpubuserdefnvc1", "null");
            sqlContext.SpecialFields.Add("RDRecord_bpubuserdefnvc2", "null");
            sqlContext.SpecialFields.Add("RDRecord_bpubuserdefnvc3", "null");
            sqlContext.SpecialFields.Add("RDRecord_bpubuserdefnvc4", "null");
            return sqlContext;
        }

        /// <summary>
        /// 报表关联明细账报表
        /// </summary>
        public ReportAssociateResult ExecuteAssociate(ReportQueryContext qc)
        {
            // Prepares the drill-down from the summary to the detail report. It returns where
            // fragments keyed by source. Each fragment combines that source's mapping filters, the
            // organisation condition, date bounds where the source has them, and the link-group
            // values with warehouse and location limits. The result also carries the audit flag
            // and both dates as text.
            ReportSqlContext sqlContext = new ReportSqlContextBuilder<ReportSqlContext>(qc).GenerateReportSqlContext();

            //从数据库中重新读取方案的形式的上下文
            ISearchService serviceForQueryTemplat = ServiceFactory.getService(typeof(ISearchService)) as ISearchService;
            // Reads the saved search plan for this report and user again from ISearchService,
            // using the association style for relation queries. The dates, audit flag, warehouses
            // and locations below come from this plan, not from sqlContext.
            SearchStyle style = sqlContext.ReportSearchType == ReportSearchType.RelationQuery ? SearchStyle.Associate : SearchStyle.Query;
            SearchPlanItemCollection searchplanItems = serviceForQueryTemplat.GetCurrentSearchPlan("ST_RDSPositionTotalRpt", style, sqlContext.UserID.ToString()).SearchPlanItems;


            ReportAssociateResult result = new ReportAssociateResult();
            result.DetailIDSqlOfDict = new SerializableDictionary<string, string>();

            bool isMutliMarketing = false;
            AccountInfo Accountinfo = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(AccountInfo)) as AccountInfo;
            // The organisation condition is built only when either account setting is "1".
            // Otherwise where stays empty and the fragments get nothing appended.
            if (Accountinfo.GetAccountInfo("APP", "IsMultiMarketing").Value == "1"
                || Accountinfo.GetAccountInfo("APP", "APP_Lanmeria_Franchise").Value == "1") //专卖店也是用了多营销
            {
                isMutliMarketing = true;
            }
            string where = "";
            if (isMutliMarketing)
                where = STSqlHelper.GetChildMarketingOrganSql("RDRecord.IdmarketingOrgan", "", sqlContext.SearchPlanInfo);

            bool InvBarCodeGroup = false;
            // InventoryBarCode is taken out of the group names only while the opening-balance
            // where text is generated, and is then put back. Before the link-group text is built
            // it is removed again and not restored.
            if (sqlContext.NameCollectionDictionary["groupNames"].Contains("InventoryBarCode"))
            {
                InvBarCodeGroup = true;
                sqlContext.NameCollectionDictionary["groupNames"].Remove("InventoryBarCode");
            }
            sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetRDSPositionTotalHWBLQCLeftJoinDictionary();

            // Each GetWhereSql call reads the mapping assigned just before it, so the order of the
            // assignments pairs each fragment with its source. The period-detail mapping is used
            // twice, for wheresqlPOSPeriodDetail and for wheresqlPOSPositionPeriodDetail.
            string wheresqlHWBLQC = ReportSqlBuilder.GetWhereSql(sqlContext);
            if (InvBarCodeGroup)
                sqlContext.NameCollectionDictionary["groupNames"].Add("InventoryBarCode");

            sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetRDSPositionTotalRptPOSPositionPeriodDetailLeftJoinDictionary();

            string wheresqlPOSPeriodDetail = ReportSqlBuilder.GetWhereSql(sqlContext);

            //加上营销组织
            wheresqlPOSPeriodDetail += where;

            sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetRDSPositionTotalRptPOSCheckDetailLeftJoinDictionary();

            string wheresqlPOSCheckDetail = ReportSqlBuilder.GetWhereSql(sqlContext);

            //加上营销组织
            wheresqlPOSCheckDetail += where;

            sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetRDSPositionTotalRptPOSQCPDLeftJoinDictionary();

            string wheresqlPOSQCPD = ReportSqlBuilder.GetWhereSql(sqlContext);
            //加上营销组织
            wheresqlPOSQCPD += where;

            sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetRDSPositionTotalRptPOSPeriodPositionAdjustOutDetailLeftJoinDictionary();

            string wheresqlPOSPeriodPositionAdjustOutDetail = ReportSqlBuilder.GetWhereSql(sqlContext);

            //加上营销组织
            wheresqlPOSPeriodPositionAdjustOutDetail += where;

            sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetRDSPositionTotalRptPOPeriodSPositionAdjustInDetailLeftJoinDictionary();

            string wheresqlPOPeriodSPositionAdjustInDetail = ReportSqlBuilder.GetWhereSql(sqlContext);
            //加上营销组织
            wheresqlPOPeriodSPositionAdjustInDetail += where;
            sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetRDSPositionTotalRptPOSPositionAdjustOutDetailLeftJoinDictionary();

            string wheresqlPOSPositionAdjustOutDetail = ReportSqlBuilder.GetWhereSql(sqlContext);
            //加上营销组织
            wheresqlPOSPositionAdjustOutDetail += where;

            sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetRDSPositionTotalRptPOSPositionAdjustInDetailLeftJoinDictionary();

            string wheresqlPOSPositionAdjustInDetail = ReportSqlBuilder.GetWhereSql(sqlContext);
            //加上营销组织
            wheresqlPOSPositionAdjustInDetail += where;

            sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetRDSPositionTotalRptPOSPositionPeriodDetailLeftJoinDictionary();
            string wheresqlPOSPositionPeriodDetail = ReportSqlBuilder.GetWhereSql(sqlContext);
            //加上营销组织
            wheresqlPOSPositionPeriodDetail += where;

            // Detail window: blank bounds fall back to the first period's DBegin and the last
            // period's DEnd.
            DateTime beginDate = DateTime.MinValue;

            DateTime endDate = DateTime.MinValue;
            PeriodDTO firstPeriod = new PeriodDTO();
            PeriodDTO LastPeriod = new PeriodDTO();
            Accountinfo.GetFirstPeriodInfo();
            firstPeriod = Accountinfo.GetFirstPeriodInfo();
            LastPeriod = Accountinfo.GetLastPeriodInfo();
            DateTime sysEnddate = LastPeriod.DEnd;
            if (searchplanItems["VoucherDate"] != null)
            {
                if (searchplanItems["VoucherDate"].BeginValue != "")
                {
                    beginDate = Convert.ToDateTime(searchplanItems["VoucherDate"].BeginValue);
                }
                else
                {
                    beginDate = firstPeriod.DBegin;
                }
                if (searchplanItems["VoucherDate"].EndValue != "")
                {
                    endDate = Convert.ToDateTime(searchplanItems["VoucherDate"].EndValue);
                }
                else
                {
                    endDate = sysEnddate;
                }
            }
            else
            {
                beginDate = firstPeriod.DBegin;
                endDate = sysEnddate;
            }

            // As elsewhere, the audit option is on only for the value "1"; it is passed on as
            // "true" or an empty string.
            bool isAudit = false;
            if (searchplanItems["IsAudit"] != null && searchplanItems["IsAudit"].BeginValue == "1")
            {
                isAudit = true;
            }

            string isAuditFlagLink = "";//取启动阶段(图窗口）启用审核过滤
            if (isAudit) isAuditFlagLink = "true";
            string where2 = "";
            // where2 collects the plan's location subtree and warehouse limits. Example: warehouse
            // value W1 gives " and Warehouse.ID='W1'", while W1,W2 gives " and Warehouse.ID in
            // ('W1','W2')".
            if (searchplanItems["InventoryLocation.ID"] != null && !string.IsNullOrEmpty(searchplanItems["InventoryLocation.ID"].BeginValue))
            {

                where2 = where2 + " and InventoryLocation.ID  in (select IDSon from AA_ParentInventoryLocation where IDParent in (" + ToSqlInList(searchplanItems["InventoryLocation.ID"].BeginValue) + ")) ";
            }
            if (searchplanItems["Warehouse.ID"] != null && !string.IsNullOrEmpty(searchplanItems["Warehouse.ID"].BeginValue))
            {
                if (searchplanItems["Warehouse.ID"].BeginValue.IndexOf(',') == -1)
                {
                    where2 = where2 + " and Warehouse.ID=" + ToSqlInList(searchplanItems["Warehouse.ID"].BeginValue);
                }
                else
                {
                    where2 = where2 + " and Warehouse.ID in (" + ToSqlInList(searchplanItems["Warehouse.ID"].BeginValue) + ")";

                }
            }
            // Strips the empty-project and empty-bar-code tests that GetWhereSql can emit, in each
            // fragment that contains one. The same step repeats for each source below.
            if (wheresqlHWBLQC.Contains("isNull(cast(RDRecord_b.IDProject as varchar(100)),'') = ''") || wheresqlHWBLQC.Contains("and isNull(cast(RDRecord_b.InvBarCode as varchar(100)),'') = ''"))
            {
                wheresqlHWBLQC = wheresqlHWBLQC.Replace("isNull(cast(RDRecord_b.IDProject as varchar(100)),'') = ''", " ");
                wheresqlHWBLQC = wheresqlHWBLQC.Replace("and isNull(cast(RDRecord_b.InvBarCode as varchar(100)),'') = ''", "");
            }
            if (wheresqlPOSPeriodDetail.Contains("isNull(cast(RDRecord_b.IDProject as varchar(100)),'') = ''") || wheresqlPOSPeriodDetail.Contains("and isNull(cast(RDRecord_b.InvBarCode as varchar(100)),'') = ''"))
            {
                wheresqlPOSPeriodDetail = wheresqlPOSPeriodDetail.Replace("isNull(cast(RDRecord_b.IDProject as varchar(100)),'') = ''", " ");
                wheresqlPOSPeriodDetail = wheresqlPOSPeriodDetail.Replace("and isNull(cast(RDRecord_b.InvBarCode as varchar(100)),'') = ''", "");
            }
            if (wheresqlPOSCheckDetail.Contains("isNull(cast(RDRecord_b.IDProject as varchar(100)),'') = ''") || wheresqlPOSCheckDetail.Contains("and isNull(cast(RDRecord_b.InvBarCode as varchar(100)),'') = ''"))
            {
                wheresqlPOSCheckDetail = wheresqlPOSCheckDetail.Replace("isNull(cast(RDRecord_b.IDProject as varchar(100)),'') = ''", " ");
                wheresqlPOSCheckDetail = wheresqlPOSCheckDetail.Replace("and isNull(cast(RDRecord_b.InvBarCode as varchar(100)),'') = ''", "");
            }
            // In-window sources get both bounds, and the pre-window adjust sources get only an
            // upper bound before the begin date. The opening and period-detail fragments get no
            // date text here.
            wheresqlPOSCheckDetail += " and VoucherDate>='" + BusinessService.Common.ReportDateHelper.GetBeginDate(beginDate) + "' and VoucherDate<='" + BusinessService.Common.ReportDateHelper.GetEndDate(endDate) + "'";
            if (wheresqlPOSQCPD.Contains("isNull(cast(RDRecord_b.IDProject as varchar(100)),'') = ''") || wheresqlPOSQCPD.Contains("and isNull(cast(RDRecord_b.InvBarCode as varchar(100)),'') = ''"))
            {
                wheresqlPOSQCPD = wheresqlPOSQCPD.Replace("isNull(cast(RDRecord_b.IDProject as varchar(100)),'') = ''", " ");
                wheresqlPOSQCPD = wheresqlPOSQCPD.Replace("and isNull(cast(RDRecord_b.InvBarCode as varchar(100)),'') = ''", "");
            }
            wheresqlPOSQCPD += " and VoucherDate>='" + BusinessService.Common.ReportDateHelper.GetBeginDate(beginDate) + "' and VoucherDate<='" + BusinessService.Common.ReportDateHelper.GetEndDate(endDate) + "'";
            if (wheresqlPOSPeriodPositionAdjustOutDetail.Contains("isNull(cast(RDRecord_b.IDProject as varchar(100)),'') = ''") || wheresqlPOSPeriodPositionAdjustOutDetail.Contains("and isNull(cast(RDRecord_b.InvBarCode as varchar(100)),'') = ''"))
            {
                wheresqlPOSPeriodPositionAdjustOutDetail = wheresqlPOSPeriodPositionAdjustOutDetail.Replace("isNull(cast(RDRecord_b.IDProject as varchar(100)),'') = ''", " ");
                wheresqlPOSPeriodPositionAdjustOutDetail = wheresqlPOSPeriodPositionAdjustOutDetail.Replace("and isNull(cast(RDRecord_b.InvBarCode as varchar(100)),'') = ''", "");
            }
            // Adjustment-outs for the opening part are limited to dates before the begin bound.
            wheresqlPOSPeriodPositionAdjustOutDetail = wheresqlPOSPeriodPositionAdjustOutDetail + " and VoucherDate<'" + BusinessService.Common.ReportDateHelper.GetBeginDate(beginDate) + "'";
            if (wheresqlPOPeriodSPositionAdjustInDetail.Contains("isNull(cast(RDRecord_b.IDProject as varchar(100)),'') = ''") || wheresqlPOPeriodSPositionAdjustInDetail.Contains("and isNull(cast(RDRecord_b.InvBarCode as varchar(100)),'') = ''"))
            {
                wheresqlPOPeriodSPositionAdjustInDetail = wheresqlPOPeriodSPositionAdjustInDetail.Replace("isNull(cast(RDRecord_b.IDProject as varchar(100)),'') = ''", " ");
                wheresqlPOPeriodSPositionAdjustInDetail = wheresqlPOPeriodSPositionAdjustInDetail.Replace("and isNull(cast(RDRecord_b.InvBarCode as varchar(100)),'') = ''", "");
            }
            wheresqlPOPeriodSPositionAdjustInDetail = wheresqlPOPeriodSPositionAdjustInDetail + " and VoucherDate<'" + BusinessService.Common.ReportDateHelper.GetBeginDate(beginDate) + "'";
            if (wheresqlPOSPositionAdjustOutDetail.Contains("isNull(cast(RDRecord_b.IDProject as varchar(100)),'') = ''") || wheresqlPOSPositionAdjustOutDetail.Contains("and isNull(cast(RDRecord_b.InvBarCode as varchar(100)),'') = ''"))
            {
                wheresqlPOSPositionAdjustOutDetail = wheresqlPOSPositionAdjustOutDetail.Replace("isNull(cast(RDRecord_b.IDProject as varchar(100)),'') = ''", " ");
                wheresqlPOSPositionAdjustOutDetail = wheresqlPOSPositionAdjustOutDetail.Replace("and isNull(cast(RDRecord_b.InvBarCode as varchar(100)),'') = ''", "");
            }
            wheresqlPOSPositionAdjustOutDetail = wheresqlPOSPositionAdjustOutDetail + " and VoucherDate>='" + BusinessService.Common.ReportDateHelper.GetBeginDate(beginDate) + "' and VoucherDate<='" + BusinessService.Common.ReportDateHelper.GetEndDate(endDate) + "'";
            if (wheresqlPOSPositionAdjustInDetail.Contains("isNull(cast(RDRecord_b.IDProject as varchar(100)),'') = ''") || wheresqlPOSPositionAdjustInDetail.Contains("and isNull(cast(RDRecord_b.InvBarCode as varchar(100)),'') = ''"))
            {
                wheresqlPOSPositionAdjustInDetail = wheresqlPOSPositionAdjustInDetail.Replace("isNull(cast(RDRecord_b.IDProject as varchar(100)),'') = ''", " ");
                wheresqlPOSPositionAdjustInDetail = wheresqlPOSPositionAdjustInDetail.Replace("and isNull(cast(RDRecord_b.InvBarCode as varchar(100)),'') = ''", "");
            }
            wheresqlPOSPositionAdjustInDetail = wheresqlPOSPositionAdjustInDetail + " and VoucherDate>='" + BusinessService.Common.ReportDateHelper.GetBeginDate(beginDate) + "' and VoucherDate<='" + BusinessService.Common.ReportDateHelper.GetEndDate(endDate) + "'";

            // Start texts of the expiry-date and brand equality tests. ProessWhereSql removes such
            // a test, its quoted value included, from the link-group text.
            string DetelewheresqlPOSPeriodDetail = "and RDRecord_b.ExpiryDate='";
            string DetelewheresqlPOSPeriodDetail1 = "and Brand.id='";
            if (sqlContext.NameCollectionDictionary["groupNames"].Contains("InventoryBarCode"))
            {
                sqlContext.NameCollectionDictionary["groupNames"].Remove("InventoryBarCode");
            }


            // Where text built from the link-group values in the context. After its empty-brand
            // and empty-bar-code tests are stripped, it is appended to every fragment.
            string LinkGroupSql = ReportSqlBuilder.GetWhereSqlFromLinkGroup(sqlContext);

            if (LinkGroupSql.Contains("and isNull(cast(Brand.id as varchar(100)),'') = ''") || LinkGroupSql.Contains("and isNull(cast(RDRecord_b.InvBarCode as varchar(100)),'') = ''"))
            {

                LinkGroupSql = LinkGroupSql.Replace("and isNull(cast(Brand.id as varchar(100)),'') = ''", " ");
                LinkGroupSql = LinkGroupSql.Replace("and isNull(cast(RDRecord_b.InvBarCode as varchar(100)),'') = ''", "");
            }

            LinkGroupSql = ProessWhereSql(LinkGroupSql, DetelewheresqlPOSPeriodDetail);
            LinkGroupSql = ProessWhereSql(LinkGroupSql, DetelewheresqlPOSPeriodDetail1);

            // where2 adds the warehouse and location limits, so the same suffix goes onto every
            // fragment.
            LinkGroupSql += where2;
            // Entries are stored under the exact key strings shown, including the two ending in
            // "Detai", so any reader must use the same spelling.
            result.DetailIDSqlOfDict.Add("wheresqlHWBLQC", wheresqlHWBLQC + LinkGroupSql);
            result.DetailIDSqlOfDict.Add("wheresqlPOSPeriodDetail", wheresqlPOSPeriodDetail + LinkGroupSql);
            result.DetailIDSqlOfDict.Add("wheresqlPOSCheckDetail", wheresqlPOSCheckDetail + LinkGroupSql);


            result.DetailIDSqlOfDict.Add("wheresqlPOSQCPD", wheresqlPOSQCPD + LinkGroupSql);

            result.DetailIDSqlOfDict.Add("wheresqlPOSPeriodPositionAdjustOutDetail", wheresqlPOSPeriodPositionAdjustOutDetail + LinkGroupSql);

            result.DetailIDSqlOfDict.Add("wheresqlPOPeriodSPositionAdjustInDetail", wheresqlPOPeriodSPositionAdjustInDetail + LinkGroupSql);

            result.DetailIDSqlOfDict.Add("wheresqlPOSPositionAdjustOutDetail", wheresqlPOSPositionAdjustOutDetail + LinkGroupSql);
            result.DetailIDSqlOfDict.Add("wheresqlPOSPositionAdjustInDetai", wheresqlPOSPositionAdjustInDetail + LinkGroupSql);
            result.DetailIDSqlOfDict.Add("wheresqlPOSPositionPeriodDetai", wheresqlPOSPositionPeriodDetail + LinkGroupSql);
            result.DetailIDSqlOfDict.Add("isAuditFlagLink", isAuditFlagLink);
            // Dates are turned into text with DateTime.ToString, which follows the current
            // culture.
            result.DetailIDSqlOfDict.Add("BeginDate", beginDate.ToString());
            result.DetailIDSqlOfDict.Add("EndDate", endDate.ToString());

            return result;
        }
        /// <summary>
        /// Turns a comma-separated list into quoted SQL literals. Each part is trimmed. Surrounding
        /// single quotes are stripped and doubled quotes inside are undone, then the value is
        /// escaped and quoted again, and empty parts are dropped. Example: "a, 'b''c' ,,d" becomes
        /// "'a','b''c','d'". An empty or all-comma input returns an empty string.
        /// </summary>
        private static string ToSqlInList(string values)
        {
            List<string> items = new List<string>();
            foreach (string part in values.Split(','))
            {
                string item = part.Trim();
                if (item.Length >= 2 && item.StartsWith("'") && item.EndsWith("'"))
                    item = item.Substring(1, item.Length - 2).Replace("''", "'");
                if (item.Length > 0)
                    items.Add("'" + item.Replace("'", "''") + "'");
            }
            return string.Join(",", items.ToArray());
        }
        /// <summary>
        /// Removes a test that starts with needRemove and ends at the second single quote after
        /// that position, so the value is removed along with the test. Example: with "and
        /// Brand.id='", the text "x and Brand.id='B7' and y" loses "and Brand.id='B7'". If fewer
        /// than two quotes follow, everything from the match to the end is removed. Replace removes
        /// every copy of that exact text, and input without a match is returned unchanged.
        /// </summary>
        private string ProessWhereSql(string wheresql, string needRemove)
        {
            string needRemoveStr = "";
            char[] CArray = null;
            int count = 0;
            int nums = 0;
            if (wheresql.Contains(needRemove))
            {
                int pos = wheresql.IndexOf(needRemove);
                needRemoveStr = wheresql.Substring(pos);
                CArray = needRemoveStr.ToCharArray(0, needRemoveStr.Length);
                foreach (char temp in CArray)
                {
                    if (temp == '\'')
                        count++;
                    nums++;
                    if (count == 2)
                        break;
                }
                needRemoveStr = needRemoveStr.Substring(0, nums);
                return wheresql.Replace(needRemoveStr, "");
            }
            return wheresql;
        }
        #endregion

        #region private or protected method

        /// <summary>
        /// Maps data-auth object names to the columns their rights are checked against. A new
        /// dictionary is built on each call, so callers may change it freely.
        /// </summary>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic["WarehouseDTO"] = "Warehouse.ID";
            dic["InventoryDTO"] = "RDRecord_b.idinventory";
            return dic;
        }

        #endregion

        /// <summary>
        /// Applies the plan's Inventory.Disabled option unless the where text already mentions that
        /// column. A value of "1" removes the item from sqlContext.SearchPlanItems, so later calls
        /// find nothing to do and disabled inventory stays visible. Any other value appends a test
        /// that keeps only inventory whose Disabled is 0 or null.
        /// </summary>
        private string AddFilterOpe(string whereSQL)
        {
            if (sqlContext.SearchPlanItems["Inventory.Disabled"] != null)
            {
                if (!whereSQL.Contains("Inventory.Disabled"))
                {
                    if (sqlContext.SearchPlanItems["Inventory.Disabled"].BeginValue == "1")
                    {
                        sqlContext.SearchPlanItems.Remove(sqlContext.SearchPlanItems["Inventory.Disabled"]);
                    }
                    else
                    {
                        whereSQL += " and (Inventory.Disabled = 0 or Inventory.Disabled is null) ";
                    }
                }
            }
            return whereSQL;
        }
    }

}
