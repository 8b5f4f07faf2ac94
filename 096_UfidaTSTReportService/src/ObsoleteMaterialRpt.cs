/*
 * Builds a stock-ageing report in the database from RDRecord_b movement rows. For each inventory
 * item, optionally split by warehouse, barcode, batch, brand, project or free items, it sums net
 * base quantity and amount, finds the latest qualifying movement date, and keeps groups that have
 * positive stock and whose latest date is before a cutoff taken from the query date and
 * ObsoleteDays. GetReportSql does the work through a chain of temp tables: an optional
 * first-in-stock date table, a last-business-date table, the report rows, and finally the table
 * named by sqlContext.DbTempTableName, which adds a row index and each row's ObsoleteRate share of
 * the total amount. InitReportSqlContext runs first and registers the join mappings, field
 * expressions, hidden fields and data-auth columns that the SQL interpreter uses. GetReportSql
 * leaves TotalAmount and isGroup in instance fields, and HandleReportQueryResult later copies them
 * into the result, so it has to run after GetReportSql.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Text.RegularExpressions;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Sum;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.ReportModel;
using Ufida.T.SCM.Base;

namespace Ufida.T.ST.Report.Service
{
    /// <summary>
    /// 方法说明：呆滞物料实时报表
    /// </summary>
    public class ObsoleteMaterialRpt : SumReportTemplateBase
    {
        /// <summary>
        /// Sum of Amount over the report rows, written by GetReportSql with four decimals. It keeps
        /// its initial text when that sum is DBNull. HandleReportQueryResult returns it to the
        /// caller, and GetReportSql inserts it into SQL as the divisor for ObsoleteRate.
        /// </summary>
        private string TotalAmount = "0.00";
        /// <summary>
        /// GetReportSql sets this to "true" when batch, brand, project or any FreeItem column is a
        /// gathered group column. Grouping only by warehouse or barcode leaves it at "false". It is
        /// returned through UserDefinedInfo.
        /// </summary>
        private string isGroup = "false";
        /// <summary>
        /// Passed to SCMHelper.GetSubUnit as the default unit choice when InitReportSqlContext
        /// resolves idUnit.
        /// </summary>
        private string DefaultUnit = "idUnitByStock";
        /// <summary>
        /// Read once, when the instance is created, from the current account context. It is handed
        /// to SCMHelper.GetReportSubQuantity for the SubQuantity expression.
        /// </summary>
        private int QuantityPrecision = BusinessContext.Current.AccountInfo.QuantityPrecision;
        /// <summary>
        /// Column name returned by SCMHelper.GetSubUnit. It is formatted straight into the
        /// ReportSubunitName and ReportSubunitPrice join conditions against inventory, so it must
        /// name a column of AA_Inventory.
        /// </summary>
        private string idUnit;

        /// <summary>
        /// 获取报表查询的SQL脚本
        /// </summary>
        /// <returns>返回报表的SQL脚本</returns>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            //报表语句
            StringBuilder SBD = new StringBuilder("select sum(isNull(RDRecord_b.ArrivalBaseQuantity,0)-isNull(RDRecord_b.DispatchBaseQuantity,0))-(Inventory.TopQuantity) as  OverReserves ,"
                + "Inventory.TopQuantity as TopQuantity "
                + ",CAST(0.00 as numeric(24,8)) ObsoleteRate, ");
            // SBD above opens the final select. OverReserves is net base quantity minus
            // Inventory.TopQuantity: arrivals 120, dispatches 20 and TopQuantity 60 give 40.
            // ObsoleteRate starts as 0 and is filled later by an update. marketingOrganSql is kept
            // so the same organ filter can be appended again after sqlResult is replaced.
            string marketingOrganSql = "";
            string LastBusinessDate = "";
            // LastBusinessDate chooses which voucher types count as the last business movement.
            // When the search item is absent it stays empty, and no voucher-type filter is added
            // to the sub-query below.
            if (sqlContext.SearchPlanInfo.SearchPlanItems["LastBusinessDate"] != null)
            {
                LastBusinessDate = sqlContext.SearchPlanInfo.SearchPlanItems["LastBusinessDate"].BeginValue;
            }
            //过期天数
            int ObsoleteDays = 0;
            // A missing or empty ObsoleteDays leaves 0. A value that is not an integer makes
            // int.Parse throw FormatException, and the report is not built.
            if (sqlContext.SearchPlanInfo.SearchPlanItems["ObsoleteDays"] != null
                && sqlContext.SearchPlanInfo.SearchPlanItems["ObsoleteDays"].BeginValue.Length != 0)
            {
                ObsoleteDays = int.Parse(
                    sqlContext.SearchPlanInfo.SearchPlanItems["ObsoleteDays"].BeginValue);
            }
            //时间
            string VoucherDate = "";
            // The query date. Without this search item the system begin date is used, so every
            // later DateTime.Parse(VoucherDate) has a value to parse.
            if (sqlContext.SearchPlanInfo.SearchPlanItems["RDRecord_b.VoucherDate"] != null)
            {
                VoucherDate = sqlContext.SearchPlanInfo.SearchPlanItems["RDRecord_b.VoucherDate"].BeginValue;
                // Under full-view management the date string comes from
                // STSqlHelper.AnalyManageFullViewArgu instead of the search item's BeginValue.
                if (STSqlHelper.GetManageFullViewArgu(sqlContext))
                {
                    //存在系统起始日期之前的数据
                    //全视图管理下，若截止日期早于系统开启期间，以系统开始日期为界
                    PeriodDTO beginPeriod = new PeriodDTO();
                    PeriodDTO endPeriod = new PeriodDTO();
                    VoucherDate = STSqlHelper.AnalyManageFullViewArgu(sqlContext, "ObsoleteMaterialRpt", false);
                    beginPeriod = ReportDateHelper.GetSysBeginPeriodDTO();
                    endPeriod = ReportDateHelper.GetSysEndPeriodDTO();
                    // A date on or before the begin date of the system's first period is replaced
                    // by a fixed early literal. All later cutoffs and the ObsoleteDays difference
                    // are then computed from that literal.
                    if (Convert.ToDateTime(VoucherDate) <= ((Ufida.T.SM.PeriodSetting.DTO.PeriodDTO)beginPeriod).BeginDate)
                    {
                        VoucherDate = "1800-01-01 23:59:59";
                    }
                }
            }
            else
                VoucherDate = ReportDateHelper.GetSysBeginDate();
            // regex1 is shared by both full-view branches: the one here on the caller's WhereSql,
            // and the one further down on the regenerated WhereSql.
            Regex regex1;
            //数据权限
            if (STSqlHelper.GetManageFullViewArgu(sqlContext))
            {
                //全视图管理时，调整日期权限和数量权限，不调整视图权限
                sqlResult.WhereSql += STSqlHelper.GetManageFullViewArgu("RDRecord_b.VoucherDate", "RDRecord_b.IdmarketingOrgan",
                    "IdCustomerType", false);
                // The lazy pattern matches each "(IdCustomerType=...)" fragment up to its first
                // closing parenthesis and puts " 1=1 " in its place, so customer type no longer
                // filters. For example, "and (IdCustomerType='x')" becomes "and  1=1 ".
                regex1 = new Regex(@"\(IdCustomerType=(.*?)\)", RegexOptions.IgnoreCase);
                sqlResult.WhereSql = regex1.Replace(sqlResult.WhereSql, " 1=1 ");
            }
            else
            {
                // Outside full view, the marketing-organ condition from the search plan is
                // appended now for the sub-queries. It is also kept in marketingOrganSql for the
                // regenerated WhereSql later.
                marketingOrganSql = STSqlHelper.GetChildMarketingOrganSql("RDRecord_b.IdmarketingOrgan", "", sqlContext.SearchPlanInfo);
                sqlResult.WhereSql += marketingOrganSql;
            }
            // One flag per optional grouping column. The same flags drive the select list, the
            // group by and the join keys of both date tables, so those three stay on the same keys
            // and the later left joins match one date row per group.
            bool groupByWareHouse = false;
            bool groupByBatch = false;
            bool groupByBrand = false;
            bool groupByProject = false;
            bool groupByFreeItem0 = false;
            bool groupByFreeItem1 = false;
            bool groupByFreeItem2 = false;
            bool groupByFreeItem3 = false;
            bool groupByFreeItem4 = false;
            bool groupByFreeItem5 = false;
            bool groupByFreeItem6 = false;
            bool groupByFreeItem7 = false;
            bool groupByFreeItem8 = false;
            bool groupByFreeItem9 = false;
            bool groupInventoryBarCode = false;
            // Each lookup reuses groupCol. A column missing from GroupColInfoCollection returns
            // null, and a column present without Gather also leaves its flag false.
            GroupColumnInfo groupCol = sqlContext.GroupColInfoCollection.GetGroupInfoByColuName("IDWarehouse");
            if (groupCol != null && groupCol.Gather)
            {
                groupByWareHouse = true;
            }
            groupCol = sqlContext.GroupColInfoCollection.GetGroupInfoByColuName("InventoryBarCode");
            if (groupCol != null && groupCol.Gather)
            {
                groupInventoryBarCode = true;
            }
            groupCol = sqlContext.GroupColInfoCollection.GetGroupInfoByColuName("Batch");
            if (groupCol != null && groupCol.Gather)
            {
                groupByBatch = true;
            }
            groupCol = sqlContext.GroupColInfoCollection.GetGroupInfoByColuName("IDBrand");
            if (groupCol != null && groupCol.Gather)
            {
                groupByBrand = true;
            }
            groupCol = sqlContext.GroupColInfoCollection.GetGroupInfoByColuName("IDProject");
            if (groupCol != null && groupCol.Gather)
            {
                groupByProject = true;
            }
            groupCol = sqlContext.GroupColInfoCollection.GetGroupInfoByColuName("FreeItem0");
            if (groupCol != null && groupCol.Gather)
            {
                groupByFreeItem0 = true;
            }
            groupCol = sqlContext.GroupColInfoCollection.GetGroupInfoByColuName("FreeItem1");
            if (groupCol != null && groupCol.Gather)
            {
                groupByFreeItem1 = true;
            }
            groupCol = sqlContext.GroupColInfoCollection.GetGroupInfoByColuName("FreeItem2");
            if (groupCol != null && groupCol.Gather)
            {
                groupByFreeItem2 = true;
            }
            groupCol = sqlContext.GroupColInfoCollection.GetGroupInfoByColuName("FreeItem3");
            if (groupCol != null && groupCol.Gather)
            {
                groupByFreeItem3 = true;
            }
            groupCol = sqlContext.GroupColInfoCollection.GetGroupInfoByColuName("FreeItem4");
            if (groupCol != null && groupCol.Gather)
            {
                groupByFreeItem4 = true;
            }
            groupCol = sqlContext.GroupColInfoCollection.GetGroupInfoByColuName("FreeItem5");
            if (groupCol != null && groupCol.Gather)
            {
                groupByFreeItem5 = true;
            }
            groupCol = sqlContext.GroupColInfoCollection.GetGroupInfoByColuName("FreeItem6");
            if (groupCol != null && groupCol.Gather)
            {
                groupByFreeItem6 = true;
            }
            groupCol = sqlContext.GroupColInfoCollection.GetGroupInfoByColuName("FreeItem7");
            if (groupCol != null && groupCol.Gather)
            {
                groupByFreeItem7 = true;
            }
            groupCol = sqlContext.GroupColInfoCollection.GetGroupInfoByColuName("FreeItem8");
            if (groupCol != null && groupCol.Gather)
            {
                groupByFreeItem8 = true;
            }
            groupCol = sqlContext.GroupColInfoCollection.GetGroupInfoByColuName("FreeItem9");
            if (groupCol != null && groupCol.Gather)
            {
                groupByFreeItem9 = true;
            }
            // sbdVarCheck builds the last-business-date sub-query: the latest VoucherDate per
            // inventory and per active grouping column. It starts with "(" and is closed by ")
            // tempTable" when it is executed with SELECT INTO.
            StringBuilder sbdVarCheck = new StringBuilder();
            sbdVarCheck.Append("(select max(VoucherDate) as VoucherDate,RDRecord_b.idinventory");
            if (groupByWareHouse)
            {
                sbdVarCheck.Append(",RDRecord_b.idwarehouse");
            }
            if (groupInventoryBarCode)
            {
                // NULL barcodes, batches and free items are turned into '' here, and the joins
                // below apply the same isnull to RDRecord_b. Rows without a value therefore still
                // find their date row.
                sbdVarCheck.Append(",isnull(RDRecord_b.InventoryBarCode,'') as InventoryBarCode");
            }
            if (groupByBatch)
            {
                sbdVarCheck.Append(",isnull(RDRecord_b.Batch,'') as Batch");
            }
            if (groupByBrand)
            {
                // Brand and project use a fixed GUID text for NULL. The later join conditions
                // apply the identical isnull, so both sides compare equal.
                sbdVarCheck.Append(",isnull(Inventory.productInfo,'00000000-0000-0000-0000-000000000000') as productInfo");
            }
            if (groupByProject)
            {
                sbdVarCheck.Append(",isnull(RDRecord_b.IDProject,'00000000-0000-0000-0000-000000000000') as IDProject");
            }
            if (groupByFreeItem0)
            {
                sbdVarCheck.Append(",isnull(RDRecord_b.FreeItem0,'') as FreeItem0");
            }
            if (groupByFreeItem1)
            {
                sbdVarCheck.Append(",isnull(RDRecord_b.FreeItem1,'') as FreeItem1");
            }
            if (groupByFreeItem2)
            {
                sbdVarCheck.Append(",isnull(RDRecord_b.FreeItem2,'') as FreeItem2");
            }
            if (groupByFreeItem3)
            {
                sbdVarCheck.Append(",isnull(RDRecord_b.FreeItem3,'') as FreeItem3");
            }
            if (groupByFreeItem4)
            {
                sbdVarCheck.Append(",isnull(RDRecord_b.FreeItem4,'') as FreeItem4");
            }
            if (groupByFreeItem5)
            {
                sbdVarCheck.Append(",isnull(RDRecord_b.FreeItem5,'') as FreeItem5");
            }
            if (groupByFreeItem6)
            {
                sbdVarCheck.Append(",isnull(RDRecord_b.FreeItem6,'') as FreeItem6");
            }
            if (groupByFreeItem7)
            {
                sbdVarCheck.Append(",isnull(RDRecord_b.FreeItem7,'') as FreeItem7");
            }
            if (groupByFreeItem8)
            {
                sbdVarCheck.Append(",isnull(RDRecord_b.FreeItem8,'') as FreeItem8");
            }
            if (groupByFreeItem9)
            {
                sbdVarCheck.Append(",isnull(RDRecord_b.FreeItem9,'') as FreeItem9");
            }
            // Warehouse and barcode are left out of this test, so isGroup reports only the other
            // optional groupings.
            if (groupByBatch || groupByBrand || groupByProject || groupByFreeItem0 || groupByFreeItem1 ||
                groupByFreeItem2 || groupByFreeItem3 || groupByFreeItem4 || groupByFreeItem5 || groupByFreeItem6 ||
                groupByFreeItem7 || groupByFreeItem8 || groupByFreeItem9)
            {
                isGroup = "true";
            }
            // bIsStockIn is set for the LastSaleDate and LastRequestDate choices. These also build
            // a first-in-stock date table, used as the next fallback when a group has no matching
            // voucher of the chosen types.
            bool bIsStockIn = false;
            string strGroupSql = "";
            // Both switches are read from ReportCommonHelper. They choose between alternative
            // voucher-type lists in the filters below.
            bool isPUMerger = ReportCommonHelper.IsPUMerger();
            bool isSAWorkFlow = ReportCommonHelper.IsSAWorkFlow();
            // The sub-queries use the JoinSql of the sqlResult passed in. AA_Inventory is joined
            // unless Inventory is already among the left tables, because the brand column reads
            // Inventory.productInfo.
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("Inventory"))
            {
                sqlResult.JoinSql += "inner join  AA_Inventory   as Inventory on RDRecord_b.idinventory=Inventory.id ";//需要链接到这张表，不然整个语句无法运行
            }
            // Join and where text still come from the caller's sqlResult, before it is replaced.
            // The last-date sub-query is therefore filtered by the same search conditions.
            sbdVarCheck.Append(" " + sqlResult.JoinSql);
            sbdVarCheck.Append(sqlResult.WhereSql);
            // Only movements dated before the end bound of the query date and carrying the fixed
            // VoucherState count toward the last date.
            sbdVarCheck.Append(" and RDRecord_b.VoucherDate<'" + ReportDateHelper.GetEndDate(DateTime.Parse(VoucherDate)) + "' ");
            sbdVarCheck.Append(" and RDRecord_b.VoucherState = 'CB61249F-8222-44E0-B177-61FBC108AB61' ");
            // The LastBusinessDate choices are compared case-insensitively. Each adds its own
            // IDVoucherType list, and an unmatched value adds none, so any voucher type in the
            // listed state then counts.
            if (String.Compare(LastBusinessDate, "LastSaleDate", StringComparison.OrdinalIgnoreCase) == 0)
            {
                bIsStockIn = true;
                if (!isSAWorkFlow)
                {
                    sbdVarCheck.Append(" and IDVoucherType in ('BB007F33-C0F0-4A19-8588-1E0E314D1F56',"
                        + "'CE55890B-19DE-45B7-969D-99CAEB47A050')");
                }
                else
                {
                    sbdVarCheck.Append(" and IDVoucherType in ('BB007F33-C0F0-4A19-8588-1E0E314D1F56',"
                        + "'5794D3DD-7FE4-4B5C-AF53-D21DDC13BF16',"
                        + "'CE55890B-19DE-45B7-969D-99CAEB47A050')");
                }
                // ReportCommonHelper.RemoveRetailString receives the builder and the
                // comma-prefixed text of the last GUID in the list just appended. It is called
                // after the list's closing parenthesis is already in place.
                ReportCommonHelper.RemoveRetailString(sbdVarCheck, ",'CE55890B-19DE-45B7-969D-99CAEB47A050'");
            }

            // LastRequestDate uses a fixed pair of voucher types and also turns on the
            // first-in-stock fallback.
            if (String.Compare(LastBusinessDate, "LastRequestDate", StringComparison.OrdinalIgnoreCase) == 0)
            {
                bIsStockIn = true;
                sbdVarCheck.Append(" and IDVoucherType in ('8D7408AD-00B4-4B5B-A2EB-1E3E19386C0A',"
                    + "'C3BE052D-F6CE-4D17-970F-270111C59518')");
            }
            // LastPurchaseDate uses one voucher type, or two when isPUMerger is set. It does not
            // set bIsStockIn, so the fallback goes straight to the system begin date.
            if (String.Compare(LastBusinessDate, "LastPurchaseDate", StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (!isPUMerger)
                {
                    sbdVarCheck.Append(" and IDVoucherType='9A2C7C5A-A428-4669-AA40-0AA07758241B'");
                }
                else
                {
                    sbdVarCheck.Append(" and IDVoucherType in('9A2C7C5A-A428-4669-AA40-0AA07758241B',"
                        + "'5399D7A6-8B61-459A-AC53-5C208D1BC871')");
                }
            }
            // LastProductInDate uses a fixed pair of voucher types, without the first-in-stock
            // fallback.
            if (String.Compare(LastBusinessDate, "LastProductInDate", StringComparison.OrdinalIgnoreCase) == 0)
            {
                sbdVarCheck.Append(" and IDVoucherType in ('5BC94E04-28DF-4B00-B809-198E3943BE16',"
                    + "'D4BCB761-85B3-4F2B-9F8A-1B2A28C78AC6')");
            }
            // The LastRDDate list is assembled in pieces. An opening GUID is chosen by isPUMerger,
            // a shared middle part follows, and a closing GUID chosen by isSAWorkFlow also closes
            // the parenthesis.
            if (String.Compare(LastBusinessDate, "LastRDDate", StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (!isPUMerger)
                {
                    sbdVarCheck.Append("and IDVoucherType in ('9A2C7C5A-A428-4669-AA40-0AA07758241B',");
                }
                else
                {
                    sbdVarCheck.Append(" and IDVoucherType in ('5399D7A6-8B61-459A-AC53-5C208D1BC871',");
                }
                sbdVarCheck.Append("'5BC94E04-28DF-4B00-B809-198E3943BE16',"
                    + "'D4BCB761-85B3-4F2B-9F8A-1B2A28C78AC6',"
                    + "'71778230-49C1-4C8A-8AFB-1C462CDFB3ED',"
                    + "'21EA9921-40C1-46EB-BF55-2DF64C7CDDFB',"
                    + "'8D7408AD-00B4-4B5B-A2EB-1E3E19386C0A',"
                    + "'C3BE052D-F6CE-4D17-970F-270111C59518',"
                    + "'9CDE6B76-266C-47F3-AAF6-347D3B23F10B',"
                    + "'CE55890B-19DE-45B7-969D-99CAEB47A050',");
                // Here RemoveRetailString runs while the list is still open, before the final GUID
                // and ")" are appended.
                ReportCommonHelper.RemoveRetailString(sbdVarCheck, ",'CE55890B-19DE-45B7-969D-99CAEB47A050'");
                if (!isSAWorkFlow)
                {
                    sbdVarCheck.Append("'BB007F33-C0F0-4A19-8588-1E0E314D1F56')");
                }
                else
                {
                    sbdVarCheck.Append("'5794D3DD-7FE4-4B5C-AF53-D21DDC13BF16')");
                }
            }
            // Table name derived from sqlContext.DbTempTableName. It is created, and joined by the
            // main query, only when bIsStockIn is true.
            string varFirstInDate = "T_ST_" + sqlContext.DbTempTableName + "LastInStock";
            StringBuilder sbdVarFirstCheck = new StringBuilder();
            // dbSession is reassigned before each statement. Every execute below uses a session
            // freshly obtained from DBSessionFactory.getUserCtrlTranSession.
            DBSession dbSession;
            if (bIsStockIn)
            {
                // The first-in-stock sub-query selects the same grouping columns as sbdVarCheck,
                // so both tables join to RDRecord_b on identical keys.
                sbdVarFirstCheck.Append("(select MAX(VoucherDate) as VoucherDate,RDRecord_b.idinventory");
                if (groupByWareHouse)
                {
                    sbdVarFirstCheck.Append(",RDRecord_b.idwarehouse");
                }
                if (groupInventoryBarCode)
                {
                    sbdVarFirstCheck.Append(",isnull(RDRecord_b.InventoryBarCode,'') as InventoryBarCode");
                }
                if (groupByBatch)
                {
                    sbdVarFirstCheck.Append(",isnull(RDRecord_b.Batch,'') as Batch");
                }
                if (groupByBrand)
                {
                    sbdVarFirstCheck.Append(",isnull(Inventory.productInfo,'00000000-0000-0000-0000-000000000000') as productInfo");
                }
                if (groupByProject)
                {
                    sbdVarFirstCheck.Append(",isnull(RDRecord_b.IDProject,'00000000-0000-0000-0000-000000000000') as IDProject");
                }
                if (groupByFreeItem0)
                {
                    sbdVarFirstCheck.Append(",isnull(RDRecord_b.FreeItem0,'') as FreeItem0");
                }
                if (groupByFreeItem1)
                {
                    sbdVarFirstCheck.Append(",isnull(RDRecord_b.FreeItem1,'') as FreeItem1");
                }
                if (groupByFreeItem2)
                {
                    sbdVarFirstCheck.Append(",isnull(RDRecord_b.FreeItem2,'') as FreeItem2");
                }
                if (groupByFreeItem3)
                {
                    sbdVarFirstCheck.Append(",isnull(RDRecord_b.FreeItem3,'') as FreeItem3");
                }
                if (groupByFreeItem4)
                {
                    sbdVarFirstCheck.Append(",isnull(RDRecord_b.FreeItem4,'') as FreeItem4");
                }
                if (groupByFreeItem5)
                {
                    sbdVarFirstCheck.Append(",isnull(RDRecord_b.FreeItem5,'') as FreeItem5");
                }
                if (groupByFreeItem6)
                {
                    sbdVarFirstCheck.Append(",isnull(RDRecord_b.FreeItem6,'') as FreeItem6");
                }
                if (groupByFreeItem7)
                {
                    sbdVarFirstCheck.Append(",isnull(RDRecord_b.FreeItem7,'') as FreeItem7");
                }
                if (groupByFreeItem8)
                {
                    sbdVarFirstCheck.Append(",isnull(RDRecord_b.FreeItem8,'') as FreeItem8");
                }
                if (groupByFreeItem9)
                {
                    sbdVarFirstCheck.Append(",isnull(RDRecord_b.FreeItem9,'') as FreeItem9");
                }
                // Checks the JoinSql text as well as the left-table collection, because the
                // Inventory join may already have been appended above. Appending it twice would
                // give a duplicate alias.
                if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("Inventory") && !sqlResult.JoinSql.Contains("AA_Inventory   as Inventory on"))
                {
                    sqlResult.JoinSql += "inner join  AA_Inventory   as Inventory on RDRecord_b.idinventory=Inventory.id ";//需要链接到这张表，不然整个语句无法运行
                }

                sbdVarFirstCheck.Append(" " + sqlResult.JoinSql);
                sbdVarFirstCheck.Append(sqlResult.WhereSql);
                sbdVarFirstCheck.Append(" and RDRecord_b.VoucherDate<'" + ReportDateHelper.GetEndDate(DateTime.Parse(VoucherDate)) + "' ");
                sbdVarFirstCheck.Append(" and RDRecord_b.VoucherState = 'CB61249F-8222-44E0-B177-61FBC108AB61' ");
                // A fixed set of voucher types counts. One more type counts only for rows with
                // ArrivalBaseQuantity > 0.
                sbdVarFirstCheck.Append(" and (IDVoucherType in ('9A2C7C5A-A428-4669-AA40-0AA07758241B','5BC94E04-28DF-4B00-B809-198E3943BE16',"
                    + "'D4BCB761-85B3-4F2B-9F8A-1B2A28C78AC6',"
                    + "'71778230-49C1-4C8A-8AFB-1C462CDFB3ED') "
                    + " or (IDVoucherType = '9CDE6B76-266C-47F3-AAF6-347D3B23F10B' and ArrivalBaseQuantity > 0))");
                // The group by lists the same grouping columns as the select, in the same flag
                // order.
                sbdVarFirstCheck.Append(" group by RDRecord_b.idinventory");
                if (groupByWareHouse)
                {
                    sbdVarFirstCheck.Append(",RDRecord_b.idwarehouse ");
                }
                if (groupInventoryBarCode)
                {
                    sbdVarFirstCheck.Append(",isnull(RDRecord_b.InventoryBarCode,'')");
                }
                if (groupByBatch)
                {
                    sbdVarFirstCheck.Append(",isnull(RDRecord_b.Batch,'') ");
                }
                if (groupByBrand)
                {
                    sbdVarFirstCheck.Append(",Inventory.productInfo ");
                }
                if (groupByProject)
                {
                    sbdVarFirstCheck.Append(",RDRecord_b.IDProject ");
                }
                if (groupByFreeItem0)
                {
                    sbdVarFirstCheck.Append(",RDRecord_b.FreeItem0 ");
                }
                if (groupByFreeItem1)
                {
                    sbdVarFirstCheck.Append(",RDRecord_b.FreeItem1 ");
                }
                if (groupByFreeItem2)
                {
                    sbdVarFirstCheck.Append(",RDRecord_b.FreeItem2 ");
                }
                if (groupByFreeItem3)
                {
                    sbdVarFirstCheck.Append(",RDRecord_b.FreeItem3 ");
                }
                if (groupByFreeItem4)
                {
                    sbdVarFirstCheck.Append(",RDRecord_b.FreeItem4 ");
                }
                if (groupByFreeItem5)
                {
                    sbdVarFirstCheck.Append(",RDRecord_b.FreeItem5 ");
                }
                if (groupByFreeItem6)
                {
                    sbdVarFirstCheck.Append(",RDRecord_b.FreeItem6 ");
                }
                if (groupByFreeItem7)
                {
                    sbdVarFirstCheck.Append(",RDRecord_b.FreeItem7 ");
                }
                if (groupByFreeItem8)
                {
                    sbdVarFirstCheck.Append(",RDRecord_b.FreeItem8 ");
                }
                if (groupByFreeItem9)
                {
                    sbdVarFirstCheck.Append(",RDRecord_b.FreeItem9 ");
                }
                // Any existing user table with this name is truncated and dropped first, so the
                // SELECT INTO below can create it again without a name clash.
                dbSession = DBSessionFactory.getUserCtrlTranSession();
                //先试图删除原表
                dbSession.execute(" if exists (select name from sysobjects where id = object_id(N'" + varFirstInDate + "') and OBJECTPROPERTY(id, N'IsUserTable') = 1)begin truncate table " + varFirstInDate + "; drop table " + varFirstInDate + " end");
                //创建中间表
                dbSession = DBSessionFactory.getUserCtrlTranSession();
                // SELECT INTO materialises the first-in-stock dates. The table must exist before
                // the main query, which left joins it, is executed.
                dbSession.execute("select * into " + varFirstInDate + " from "
                    + sbdVarFirstCheck.ToString() + ") tempTable");
            }
            //报表语句
            sqlResult = ReportSqlInterpreterFactory<SumReportSqlContext>.GetReportSqlResult(sqlContext);
            // The preceding statement replaced sqlResult with the interpreter's result for
            // sqlContext, so select, join, where and group-by text are regenerated from here on.
            // Amount is added when the interpreter left it out, because SUM(Amount) and the
            // ObsoleteRate update read that column.
            if (!sqlResult.SelectSql.Contains("Amount"))
            {
                sqlResult.SelectSql += ",sum(isNull(RDRecord_b.ArrivalAmount,0)-isNull(RDRecord_b.DispatchAmount,0)) as Amount";
            }
            sqlResult.JoinSql.Remove(0, sqlResult.JoinSql.Length);
            // ObsoleteDays is the day count from the last business date to the query date. The
            // fallback goes to the first in-stock date, then to the system begin date; for
            // example, a last date 40 days before the query date gives 40. The same fallback chain
            // is selected as LastBusinessDate.
            if (bIsStockIn)
            {
                sqlResult.SelectSql += ",(Datediff(day,  isNull(LastVarDateTable.VoucherDate ,isNull(FirstInStockDateTable.VoucherDate,'" + ReportDateHelper.GetSysBeginDate() + "')),'" + VoucherDate + "')) as ObsoleteDays";
                SBD.Append(sqlResult.SelectSql.ToString() + ", isNull(LastVarDateTable.VoucherDate ,isNull(FirstInStockDateTable.VoucherDate,'" + ReportDateHelper.GetSysBeginDate() + "')) as LastBusinessDate ");
            }
            else
            {
                // Without bIsStockIn there is no first-in-stock table, so the fallback goes
                // directly to the system begin date.
                sqlResult.SelectSql += ",(Datediff(day,  isNull(LastVarDateTable.VoucherDate ,'" + ReportDateHelper.GetSysBeginDate() + "'),'" + VoucherDate + "')) as ObsoleteDays";
                SBD.Append(sqlResult.SelectSql.ToString() + ", isNull(LastVarDateTable.VoucherDate ,'" + ReportDateHelper.GetSysBeginDate() + "'    ) as LastBusinessDate ");
            }

            // The regenerated JoinSql needs its own Inventory join, because Inventory.TopQuantity
            // and Inventory.topQuantity appear in the select and group by.
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("Inventory"))
            {
                sqlResult.JoinSql += "inner join  AA_Inventory   as Inventory on RDRecord_b.idinventory=Inventory.id ";//需要链接到这张表，不然整个语句无法运行
            }

            // SBD now holds the full select list, followed here by the joins. The two date tables
            // are appended after sbdVarCheck has been executed.
            SBD.Append(" " + sqlResult.JoinSql.ToString());
            // Completes the last-date sub-query's group by with the grouping columns it selects,
            // so each group yields one maximum date.
            sbdVarCheck.Append(" group by RDRecord_b.idinventory");
            if (groupByWareHouse)
            {
                sbdVarCheck.Append(",RDRecord_b.idwarehouse ");
            }

            if (groupInventoryBarCode)
            {
                sbdVarCheck.Append(",isnull(RDRecord_b.InventoryBarCode,'')");
            }
            if (groupByBatch)
            {
                sbdVarCheck.Append(",isnull(RDRecord_b.Batch,'') ");
            }
            if (groupByBrand)
            {
                sbdVarCheck.Append(",Inventory.productInfo ");
            }
            if (groupByProject)
            {
                sbdVarCheck.Append(",RDRecord_b.IDProject ");
            }
            if (groupByFreeItem0)
            {
                sbdVarCheck.Append(",RDRecord_b.FreeItem0 ");
            }
            if (groupByFreeItem1)
            {
                sbdVarCheck.Append(",RDRecord_b.FreeItem1 ");
            }
            if (groupByFreeItem2)
            {
                sbdVarCheck.Append(",RDRecord_b.FreeItem2 ");
            }
            if (groupByFreeItem3)
            {
                sbdVarCheck.Append(",RDRecord_b.FreeItem3 ");
            }
            if (groupByFreeItem4)
            {
                sbdVarCheck.Append(",RDRecord_b.FreeItem4 ");
            }
            if (groupByFreeItem5)
            {
                sbdVarCheck.Append(",RDRecord_b.FreeItem5 ");
            }
            if (groupByFreeItem6)
            {
                sbdVarCheck.Append(",RDRecord_b.FreeItem6 ");
            }
            if (groupByFreeItem7)
            {
                sbdVarCheck.Append(",RDRecord_b.FreeItem7 ");
            }
            if (groupByFreeItem8)
            {
                sbdVarCheck.Append(",RDRecord_b.FreeItem8 ");
            }
            if (groupByFreeItem9)
            {
                sbdVarCheck.Append(",RDRecord_b.FreeItem9 ");
            }
            dbSession = DBSessionFactory.getUserCtrlTranSession();

            // Last-business-date table. The "1" suffix keeps it apart from tempTableName, which is
            // built from the same base name and created later.
            string varDate = "TEMP_0_ST_" + sqlContext.DbTempTableName + "1";
            //先试图删除原表
            dbSession.execute(" if exists (select name from sysobjects where id = object_id(N'" + varDate + "') and OBJECTPROPERTY(id, N'IsUserTable') = 1)begin truncate table " + varDate + "; drop table " + varDate + " end");
            //创建中间表
            dbSession = DBSessionFactory.getUserCtrlTranSession();
            // SELECT INTO materialises the last dates. It must complete before SBD runs, because
            // SBD left joins this table.
            dbSession.execute("select * into " + varDate + " from " + sbdVarCheck.ToString() + ") tempTable");

            // A left join keeps stock rows with no matching voucher, which then fall back to the
            // next date in the chain. Each key compares against the same isnull default used when
            // the table was built.
            SBD.Append("left join " + varDate + " as LastVarDateTable on (LastVarDateTable.idinventory=RDRecord_b.idinventory");
            if (groupByWareHouse)
            {
                SBD.Append(" and LastVarDateTable.IDWareHouse=RDRecord_b.IDWareHouse ");
            }
            if (groupInventoryBarCode)
            {
                SBD.Append(" and LastVarDateTable.InventoryBarCode=ISNULL(RDRecord_b.InventoryBarCode,'') ");
            }
            if (groupByBatch)
            {
                SBD.Append(" and LastVarDateTable.Batch=isnull(RDRecord_b.Batch,'') ");
            }
            if (groupByBrand)
            {
                SBD.Append(" and LastVarDateTable.productInfo=isnull(Inventory.productInfo,'00000000-0000-0000-0000-000000000000')  ");
            }
            if (groupByProject)
            {
                SBD.Append(" and LastVarDateTable.IDProject=isnull(RDRecord_b.IDProject,'00000000-0000-0000-0000-000000000000')  ");
            }
            if (groupByFreeItem0)
            {
                SBD.Append(" and LastVarDateTable.FreeItem0=isnull(RDRecord_b.FreeItem0,'') ");
            }
            if (groupByFreeItem1)
            {
                SBD.Append(" and LastVarDateTable.FreeItem1=isnull(RDRecord_b.FreeItem1,'')  ");
            }
            if (groupByFreeItem2)
            {
                SBD.Append(" and LastVarDateTable.FreeItem2=isnull(RDRecord_b.FreeItem2,'')  ");
            }
            if (groupByFreeItem3)
            {
                SBD.Append(" and LastVarDateTable.FreeItem3=isnull(RDRecord_b.FreeItem3,'')  ");
            }
            if (groupByFreeItem4)
            {
                SBD.Append(" and LastVarDateTable.FreeItem4=isnull(RDRecord_b.FreeItem4,'')  ");
            }
            if (groupByFreeItem5)
            {
                SBD.Append(" and LastVarDateTable.FreeItem5=isnull(RDRecord_b.FreeItem5,'')  ");
            }
            if (groupByFreeItem6)
            {
                SBD.Append(" and LastVarDateTable.FreeItem6=isnull(RDRecord_b.FreeItem6,'')  ");
            }
            if (groupByFreeItem7)
            {
                SBD.Append(" and LastVarDateTable.FreeItem7=isnull(RDRecord_b.FreeItem7,'')  ");
            }
            if (groupByFreeItem8)
            {
                SBD.Append(" and LastVarDateTable.FreeItem8=isnull(RDRecord_b.FreeItem8,'')  ");
            }
            if (groupByFreeItem9)
            {
                SBD.Append(" and LastVarDateTable.FreeItem9=isnull(RDRecord_b.FreeItem9,'')  ");
            }
            // Closes the join condition opened with "(".
            SBD.Append(")");
            if (bIsStockIn)
            {
                // Joined only when the first-in-stock table was created above, on the same
                // grouping keys as LastVarDateTable.
                SBD.Append("left join " + varFirstInDate + " as FirstInStockDateTable on (FirstInStockDateTable.idinventory=RDRecord_b.idinventory");
                if (groupByWareHouse)
                {
                    SBD.Append(" and FirstInStockDateTable.IDWareHouse=RDRecord_b.IDWareHouse ");
                }
                if (groupInventoryBarCode)
                {
                    SBD.Append(" and FirstInStockDateTable.InventoryBarCode=ISNULL(RDRecord_b.InventoryBarCode,'') ");
                }
                if (groupByBatch)
                {
                    SBD.Append(" and FirstInStockDateTable.Batch=isnull(RDRecord_b.Batch,'') ");
                }
                if (groupByBrand)
                {
                    SBD.Append(" and FirstInStockDateTable.productInfo=isnull(Inventory.productInfo,'00000000-0000-0000-0000-000000000000')  ");
                }
                if (groupByProject)
                {
                    SBD.Append(" and FirstInStockDateTable.IDProject=isnull(RDRecord_b.IDProject,'00000000-0000-0000-0000-000000000000')  ");
                }
                if (groupByFreeItem0)
                {
                    SBD.Append(" and FirstInStockDateTable.FreeItem0=isnull(RDRecord_b.FreeItem0,'') ");
                }
                if (groupByFreeItem1)
                {
                    SBD.Append(" and FirstInStockDateTable.FreeItem1=isnull(RDRecord_b.FreeItem1,'')  ");
                }
                if (groupByFreeItem2)
                {
                    SBD.Append(" and FirstInStockDateTable.FreeItem2=isnull(RDRecord_b.FreeItem2,'')  ");
                }
                if (groupByFreeItem3)
                {
                    SBD.Append(" and FirstInStockDateTable.FreeItem3=isnull(RDRecord_b.FreeItem3,'')  ");
                }
                if (groupByFreeItem4)
                {
                    SBD.Append(" and FirstInStockDateTable.FreeItem4=isnull(RDRecord_b.FreeItem4,'')  ");
                }
                if (groupByFreeItem5)
                {
                    SBD.Append(" and FirstInStockDateTable.FreeItem5=isnull(RDRecord_b.FreeItem5,'')  ");
                }
                if (groupByFreeItem6)
                {
                    SBD.Append(" and FirstInStockDateTable.FreeItem6=isnull(RDRecord_b.FreeItem6,'')  ");
                }
                if (groupByFreeItem7)
                {
                    SBD.Append(" and FirstInStockDateTable.FreeItem7=isnull(RDRecord_b.FreeItem7,'')  ");
                }
                if (groupByFreeItem8)
                {
                    SBD.Append(" and FirstInStockDateTable.FreeItem8=isnull(RDRecord_b.FreeItem8,'')  ");
                }
                if (groupByFreeItem9)
                {
                    SBD.Append(" and FirstInStockDateTable.FreeItem9=isnull(RDRecord_b.FreeItem9,'')  ");
                }
                SBD.Append(")");
            }
            // The regenerated WhereSql lacks the full-view or marketing-organ condition added to
            // the first sqlResult, so it is appended again in the same way.
            if (STSqlHelper.GetManageFullViewArgu(sqlContext))
            {
                sqlResult.WhereSql += STSqlHelper.GetManageFullViewArgu("RDRecord_b.VoucherDate", "RDRecord_b.IdmarketingOrgan",
                    "IdCustomerType", false);
                regex1 = new Regex(@"\(IdCustomerType=(.*?)\)", RegexOptions.IgnoreCase);
                sqlResult.WhereSql = regex1.Replace(sqlResult.WhereSql, " 1=1 ");
            }
            else
            {
                sqlResult.WhereSql += marketingOrganSql;
            }
            strGroupSql = sqlResult.WhereSql;
            // Cutoff is the query date moved back ObsoleteDays - 1 days, then passed through
            // GetEndDate. ObsoleteDays 30 moves it back 29 days, and ObsoleteDays 0 moves it
            // forward one day. Only movements before this bound are summed.
            strGroupSql += " and RDRecord_b.VoucherDate<'" + ReportDateHelper.GetEndDate(DateTime.Parse(VoucherDate).AddDays(-ObsoleteDays + 1)) + "'";
            // STAuthHelper.GetMaterialDispatchSummaryAuth supplies extra where text that is
            // appended after the cutoff.
            strGroupSql += STAuthHelper.GetMaterialDispatchSummaryAuth();
            SBD.Append(strGroupSql);
            SBD.Append(" and RDRecord_b.VoucherState = 'CB61249F-8222-44E0-B177-61FBC108AB61'");
            // A group is kept only when its last business date, after the fallbacks, is before the
            // same cutoff. In other words, it has been idle for at least the requested span.
            if (bIsStockIn)
            {
                SBD.Append("and isNull(LastVarDateTable.VoucherDate ,isNull(FirstInStockDateTable.VoucherDate,'" + ReportDateHelper.GetSysBeginDate() + "'))<'" + ReportDateHelper.GetEndDate(DateTime.Parse(VoucherDate).AddDays(-ObsoleteDays + 1)) + "'");
            }
            else
            {
                SBD.Append("and isNull(LastVarDateTable.VoucherDate ,'" + ReportDateHelper.GetSysBeginDate() + "')<'" + ReportDateHelper.GetEndDate(DateTime.Parse(VoucherDate).AddDays(-ObsoleteDays + 1)) + "'");
            }
            // Rows dated before the system begin date are dropped unless they carry the one listed
            // IDVoucherType.
            SBD.Append(" and ( RDRecord_b.VoucherDate>='" + ReportDateHelper.GetSysBeginDate() + "' or IDVoucherType='AC3E4CA8-18ED-4E48-8464-F64379BCB10D')");

            // Data-auth text built by the interpreter from the mapping set in InitReportSqlContext
            // is appended after the fixed filters.
            SBD.Append(sqlResult.DataAuthSql);

            // The date columns and Inventory.topQuantity appear unaggregated in the select, so
            // they must also be grouping columns for the query to run.
            if (bIsStockIn)
            {
                SBD.Append(" group by " + sqlResult.GroupBySql + ",LastVarDateTable.VoucherDate,FirstInStockDateTable.VoucherDate,"
                    + "Inventory.topQuantity  ");
            }
            else
            {
                SBD.Append(" group by " + sqlResult.GroupBySql + ",LastVarDateTable.VoucherDate"
                    + ",Inventory.topQuantity  ");
            }

            // Only groups with positive net base quantity on hand reach the report. Groups that
            // net to zero or below are filtered out after grouping.
            SBD.Append("    having SUM( isNull(RDRecord_b.ArrivalBaseQuantity,0)-isNull(RDRecord_b.DispatchBaseQuantity,0) ) >0");
            SBD.Replace("$_WhereSqlForFilter$", "");
            //呆滞天数的集合查询暂时去除
            SBD.Replace("min( LastBusinessDate ) as LastBusinessDate,", "");
            // These Replace calls match exact text, spaces included. An aggregate written with
            // different spacing would stay in the SQL unchanged.
            SBD.Replace("max( ObsoleteDays ) as ObsoleteDays,", "");
            SBD.Replace("sum( OverReserves )", "null");//不允许查询Overreserves字段的累计
            // Intermediate table for the finished report rows. The final table uses the bare
            // DbTempTableName.
            string tempTableName = "TEMP_0_ST_" + sqlContext.DbTempTableName;

            // Both the intermediate table and the final DbTempTableName table are dropped if
            // present, because the next two SELECT INTO statements create them again.
            dbSession = DBSessionFactory.getUserCtrlTranSession();
            //先试图删除原表
            dbSession.execute(" if exists (select name from sysobjects where id = object_id(N'" + tempTableName + "') and OBJECTPROPERTY(id, N'IsUserTable') = 1)begin truncate table " + tempTableName + ";drop table " + tempTableName + " end");
            dbSession = DBSessionFactory.getUserCtrlTranSession();
            dbSession.execute(" if exists (select name from sysobjects where id = object_id(N'" + sqlContext.DbTempTableName + "') and OBJECTPROPERTY(id, N'IsUserTable') = 1)begin truncate table " + sqlContext.DbTempTableName + ";drop table " + sqlContext.DbTempTableName + " end");
            dbSession = DBSessionFactory.getUserCtrlTranSession();
            // Runs the assembled report query once and stores its rows in tempTableName.
            dbSession.execute(" select * into " + tempTableName + " from (" + SBD.ToString() + ") temptable ");
            //从中间表进行统计查询
            dbSession = DBSessionFactory.getUserCtrlTranSession();
            // SUM over an empty table returns one row holding NULL, so the DBNull check leaves
            // TotalAmount at its initial text.
            DataTable idDataTable = dbSession.findDataTable("select SUM(Amount) Amount from " + tempTableName);
            if (idDataTable.Rows.Count > 0 && !(idDataTable.Rows[0].ItemArray[0] is DBNull))
            {
                // Formatted with four decimals, so 1234.5 becomes "1234.5000". That text is later
                // concatenated into SQL as a number.
                TotalAmount = ((decimal)idDataTable.Rows[0].ItemArray[0]).ToString("0.0000");
            }

            dbSession = DBSessionFactory.getUserCtrlTranSession();
            // Identity(int,1,1) adds a rowIndex column numbering the copied rows from 1, alongside
            // every column of the intermediate table.
            dbSession.execute(" select rowIndex=Identity(int,1,1),* into " + sqlContext.DbTempTableName + " from " + tempTableName);
            // The update is skipped only when the formatted sum is exactly "0.0000". Otherwise
            // each row's ObsoleteRate becomes its Amount divided by the total, so 250 against
            // "1000.0000" gives 0.25.
            if (!TotalAmount.Equals("0.0000"))
            {
                dbSession = DBSessionFactory.getUserCtrlTranSession();
                dbSession.execute(" update " + sqlContext.DbTempTableName + " set [ObsoleteRate] = Amount/" + TotalAmount);
            }
            // The report rows are already stored in the table named by sqlContext.DbTempTableName.
            // This method returns a constant query text rather than the report SQL.
            return " select 1 ";
        }

        /// <summary>
        /// Left empty because GetReportSql has already created and filled the data table itself.
        /// </summary>
        protected override void CreateDataBaseTableByReportSql(string reportSql) { }

        ///<summary>
        ///对返回的报表数据对象进行特殊处理
        ///</summary>
        ///<param name="result"></param>
        ///<returns></returns>
        protected override ReportQueryResult HandleReportQueryResult(ReportQueryResult result)
        {
            // A new UserDefinedInfo replaces any earlier one on the result and receives the two
            // values GetReportSql stored. Before GetReportSql runs, they hold their initial
            // defaults.
            result.UserDefinedInfo = new UserDefinedInfo();
            result.UserDefinedInfo.Add("TotalAmount", TotalAmount);
            result.UserDefinedInfo.Add("isGroup", isGroup);
            return result;
        }
        /// <summary>
        /// 左关联
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> ObsoleteMaterialSumLeftJoin()
        {
            // Maps each alias used in the report SQL to a table mapping: the table or derived
            // query, the join kind, the alias it hangs off, the join condition and a flag.
            // RDRecord_b is the only "from" entry and the only one flagged "true".
            Dictionary<string, Dictionary<string, string>> fieldsAndLeftTablesMappingInfo = new Dictionary<string, Dictionary<string, string>>();
            fieldsAndLeftTablesMappingInfo.Add("RDRecord_b", ReportSqlBuilder.GetLeftTableMapping("ST_RDDetail", " from", "", "", "true"));
            fieldsAndLeftTablesMappingInfo.Add("Warehouse", ReportSqlBuilder.GetLeftTableMapping(" AA_Warehouse  ", " inner join ", "RDRecord_b", "RDRecord_b.idwarehouse=Warehouse.id", "false"));
            fieldsAndLeftTablesMappingInfo.Add("Inventory", ReportSqlBuilder.GetLeftTableMapping("AA_Inventory  ", " inner join ", "RDRecord_b", "RDRecord_b.idinventory=Inventory.id", "false"));
            // InventoryClass hangs off Inventory, and Project_ProjectClass hangs off Project, so
            // those child joins rely on their parent aliases being present.
            fieldsAndLeftTablesMappingInfo.Add("InventoryClass", ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass  ", " LEFT  JOIN ", "Inventory", "Inventory.idInventoryClass=InventoryClass.id", "false"));
            fieldsAndLeftTablesMappingInfo.Add("BaseUnit", ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " inner join ", "RDRecord_b", "RDRecord_b.idBaseUnit=BaseUnit.id", "false"));
            fieldsAndLeftTablesMappingInfo.Add("SubUnit", ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " LEFT  JOIN ", "RDRecord_b", "RDRecord_b.idSubUnit=SubUnit.id", "false"));
            // Brand is a derived table over eap_EnumItem filtered by one idEnum and joined on
            // Inventory.productInfo. This is the same column the brand grouping reads in the date
            // tables.
            fieldsAndLeftTablesMappingInfo.Add("Brand", ReportSqlBuilder.GetLeftTableMapping("(select ID,Code,Name from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37')  ", " left join ", "Inventory", "Inventory.productInfo = Brand.id", "false"));
            fieldsAndLeftTablesMappingInfo.Add("Project", ReportSqlBuilder.GetLeftTableMapping("AA_Project", " left join ", "RDRecord_b", "RDRecord_b.idProject=Project.id", "false"));
            fieldsAndLeftTablesMappingInfo.Add("Project_ProjectClass", ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass ", " left join ", "Project", "Project.idclass=Project_ProjectClass.id", "false"));
            fieldsAndLeftTablesMappingInfo.Add("RDRecord_b_MarketingOrgan", ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan  ", " left join ", "RDRecord_b", "RDRecord_b.idmarketingOrgan=RDRecord_b_MarketingOrgan.id", "false"));
            return fieldsAndLeftTablesMappingInfo;
        }

        protected override SumReportSqlContext InitReportSqlContext(ReportQueryContext ctx)
        {
            // Builds the base context from the query context, then installs this report's own
            // left-table mapping and data-auth mapping on it.
            sqlContext = new SumReportSqlContextBuilder(ctx).GenerateReportSqlContext();
            sqlContext.FieldsAndLeftTablesMappingInfo = ObsoleteMaterialSumLeftJoin();
            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
            //初始化idUnit
            idUnit = SCMHelper.GetSubUnit(sqlContext, DefaultUnit);
            string sql = string.Format("inventory.{0}=ReportSubunitName.id", idUnit);
            sqlContext.FieldsAndLeftTablesMappingInfo.Add("ReportSubunitName", ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", "Left join", "Inventory", sql, "False"));
            // The price join needs both the unit column and the inventory id, so each inventory
            // row finds its own price row for that unit.
            sql = string.Format("ReportSubunitPrice.idunit=inventory.{0} and inventory.id=ReportSubunitPrice.Idinventory", idUnit);
            sqlContext.FieldsAndLeftTablesMappingInfo.Add("ReportSubunitPrice", ReportSqlBuilder.GetLeftTableMapping("AA_InventoryUnitPrice", "left join", "Inventory", sql, "False"));
            //字段特殊处理
            sqlContext.SpecialFields.Add("SubUnit", "ReportSubunitName.name");
            // SpecialFields replace report field names with SQL expressions. Quantities and amount
            // become arrival minus dispatch with NULL counted as 0, so arrival 10 and dispatch
            // NULL gives 10. SubQuantity comes from SCMHelper.GetReportSubQuantity, using the base
            // and sub quantity differences.
            sqlContext.SpecialFields.Add("SubQuantity", SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "RDRecord_b.idbaseunit",
                " isNull(RDRecord_b.ArrivalBaseQuantity,0)-isNull(RDRecord_b.DispatchBaseQuantity,0 ) ",
                " isNull(RDRecord_b.ArrivalSubQuantity,0)-isNull(RDRecord_b.DispatchSubQuantity,0)  "));
            sqlContext.SpecialFields.Add("BaseQuantity", " isNull(RDRecord_b.ArrivalBaseQuantity,0)-isNull(RDRecord_b.DispatchBaseQuantity,0 ) ");
            sqlContext.SpecialFields.Add("Amount", "isNull(RDRecord_b.ArrivalAmount,0)-isNull(RDRecord_b.DispatchAmount,0) ");
            // Empty text for a NULL barcode matches the isnull used in the date tables and their
            // join keys.
            sqlContext.SpecialFields.Add("InventoryBarCode", "ISNULL(RDRecord_b.InventoryBarCode,'')");
            // The three computed columns are hidden from the generated field list. GetReportSql
            // writes them itself at the head of SBD, and ObsoleteRate is filled in by the later
            // update.
            sqlContext.NoShowFields.Add("OverReserves");
            sqlContext.NoShowFields.Add("TopQuantity");
            sqlContext.NoShowFields.Add("ObsoleteRate");
            return sqlContext;
        }

        /// <summary>
        /// Static mapping from data-auth dictionary names to RDRecord_b columns, rebuilt on every
        /// call. InitReportSqlContext assigns it to sqlContext.DataAuthFieldMapping, so every
        /// mapped column is on the movement detail rows.
        /// </summary>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            //数据权限过滤字典名和表中字段的映射
            Dictionary<string, string> dataAuthFieldMapping = new Dictionary<string, string>();
            dataAuthFieldMapping.Add("DepartmentDTO", "RDRecord_b.iddepartment");
            dataAuthFieldMapping.Add("PersonDTO", "RDRecord_b.idclerk");
            dataAuthFieldMapping.Add("UserDTO", "RDRecord_b.makerId");
            dataAuthFieldMapping.Add("WarehouseDTO", "RDRecord_b.idwarehouse");
            dataAuthFieldMapping.Add("PartnerDTO", "RDRecord_b.idpartner");
            dataAuthFieldMapping.Add("InventoryDTO", "RDRecord_b.idinventory");
            dataAuthFieldMapping.Add("ProjectDTO", "RDRecord_b.IDProject");
            return dataAuthFieldMapping;
        }
    }
}
