/*
 * Builds the SQL fragments and query settings for a summary report over ST_RDDetail rows, which
 * carry arrival and dispatch quantities and amounts. InitReportSqlContext creates sqlContext,
 * records which grouping columns were chosen, and rejects any other grouping. GetLeftJoinSql reads
 * that sqlContext to choose the inventory unit column, so it can only run after
 * InitReportSqlContext. GetBusinessStateSQL joins the base WHERE text from sqlResult with voucher
 * date bounds and an authority filter, then wraps them in an inner join that keeps only
 * inventories in the chosen arrival/dispatch state. GetBeginDate and GetEndDate turn search-plan
 * items into a date range bounded by the account's periods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.BAP.BusinessApplication.Components.Exceptions;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Sum;
using Ufida.T.BAP.BusinessApplication.Util;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.Report;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.Datastruct.Payload;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.DBLayer;
using Ufida.T.EAP.Query.Interface;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.ReportModel;
using Ufida.T.EAP.ReportService.Service;
using Ufida.T.SCM.Base;
using Ufida.T.ST.Report.DTO;
using Ufida.T.SM.Interface;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Report.Interface.Controller;
using Ufida.T.ST.Report.Service;
using Ufida.T.AA.Interface;

namespace Ufida.T.ST.Report.Service 
{
    ///<summary>
    ///汇总统计表
    ///</summary>
    public partial class RDSSummaryRpt : SumReportTemplateBase
    {
        //选择的业务状态
        private string GetBusinessStateSQL(string businessStateCode, DateTime begionDate, DateTime endDate,bool isAudit)
        {
            // Filter for subqueries that use the Inventory alias from GetLeftJoinSql. When isAudit
            // is false, rows are also limited to one fixed VoucherState id. Both date bounds are
            // inclusive, and the authority condition is appended at the end.
            var beginCom = this.sqlResult.WhereSql + " AND rrecord.idinventory=Inventory.ID " + (isAudit?"  " : "  and VoucherState='CB61249F-8222-44E0-B177-61FBC108AB61' ") + " AND  rrecord.voucherdate>='" + ReportDateHelper.GetBeginDate(begionDate) + "' and rrecord.voucherdate<='" + ReportDateHelper.GetEndDate(endDate) + "'" + STAuthHelper.GetRDSSummaryAuth();

            // The shared WHERE text names the outer table as RDRecord or rdrecord, but the
            // subqueries alias it as rrecord. Replace is case-sensitive, so both spellings are
            // rewritten here.
            beginCom = beginCom.Replace("RDRecord", "rrecord").Replace("rdrecord", "rrecord");

            // Same filter as beginCom, except that it links rrecord to Inventory_AA, the outer
            // table of the NotRNotD subquery. That link makes the NOT EXISTS a per-inventory test.
            var notBeginCom = this.sqlResult.WhereSql + " and rrecord.idinventory=Inventory_AA.ID " + (isAudit ? "  " : "  and VoucherState='CB61249F-8222-44E0-B177-61FBC108AB61' ") + " AND  rrecord.voucherdate>='" + ReportDateHelper.GetBeginDate(begionDate) + "' and rrecord.voucherdate<='" + ReportDateHelper.GetEndDate(endDate) + "'" + STAuthHelper.GetRDSSummaryAuth();

            notBeginCom = notBeginCom.Replace("RDRecord", "rrecord").Replace("rdrecord", "rrecord");

            // Each branch yields an inner join aliased BusinessState on idinventory. Inventories
            // missing from the derived table are dropped from the report.
            switch (businessStateCode)
            {
                // Keeps inventories from AA_Inventory that have no detail row at all matching the
                // filter in the date range.
                case "NotRNotD":                    
                    return " inner join ( select distinct id as idinventory from AA_Inventory as Inventory_AA " +
                        "                        where not exists ( select distinct rrecord.idinventory,rrecord.IDWarehouse from ST_RDDetail rrecord " + GetLeftJoinSql() + notBeginCom + " ))" +
                        "BusinessState on RDRecord.idinventory=BusinessState.idinventory ";
                // Keeps every inventory that has at least one matching detail row. DISTINCT stops
                // the join from duplicating report rows.
                case "RD":
                    return " inner join ( " +
                        "select distinct rrecord.idinventory from ST_RDDetail rrecord " + GetLeftJoinSql() + beginCom + " )" +
                        "BusinessState on RDRecord.idinventory=BusinessState.idinventory ";
                // Keeps inventories with a nonzero arrival quantity or amount and no matching row
                // with a nonzero dispatch quantity or amount. The inner query renames rrecord to
                // drecord in both the joins and the filter, so it can be correlated on idinventory
                // against the outer rrecord.
                case "RNotD":
                    return " inner join ( " +
                        "select distinct rrecord.idinventory from ST_RDDetail rrecord " + GetLeftJoinSql() + beginCom + " And (ArrivalBaseQuantity <> CAST(0.00 as numeric(28,8)) or ArrivalAmount <> CAST(0.00 as numeric(28,8)))  " +
                        " and not exists (select drecord.idinventory from ST_RDDetail drecord " + GetLeftJoinSql().Replace("rrecord", "drecord") + beginCom.Replace("rrecord", "drecord") +
                        " And rrecord.idinventory=drecord.idinventory and (DispatchBaseQuantity <> CAST(0.00 as numeric(28,8)) or DispatchAmount <> CAST(0.00 as numeric(28,8)))  ) ) " +
                        "BusinessState on RDRecord.idinventory=BusinessState.idinventory ";
                // Adds no join, so the report is not narrowed by business state.
                case "NotLimit":
                    return "";
                // Mirror of RNotD: keeps inventories with nonzero dispatch and no matching nonzero
                // arrival.
                case "NotRD":
                    return " inner join (" +
                        "select distinct rrecord.idinventory from ST_RDDetail rrecord " + GetLeftJoinSql() + beginCom + " And (DispatchBaseQuantity <> CAST(0.00 as numeric(28,8)) or DispatchAmount <> CAST(0.00 as numeric(28,8)))  " +
                        " and not exists (select drecord.idinventory from ST_RDDetail drecord " + GetLeftJoinSql().Replace("rrecord", "drecord") + beginCom.Replace("rrecord", "drecord") +
                        " And rrecord.idinventory=drecord.idinventory and (ArrivalBaseQuantity <> CAST(0.00 as numeric(28,8)) or ArrivalAmount <>CAST(0.00 as numeric(28,8)))  ))" +
                        "BusinessState on RDRecord.idinventory=BusinessState.idinventory  ";
            }
            // Any code that no case handles also returns an empty string, which means no
            // business-state filter.
            return "";
        }
        private string GetVoucherDateSQL(DateTime begionDate, DateTime endDate)
        {
            if (endDate == DateTime.MaxValue)
            {
                return " and VoucherDate <= '" + ReportDateHelper.GetBeginDate(begionDate) + "'";
            }
            else if (begionDate == DateTime.MinValue)
            {
                // A MinValue begin date means no lower bound. Only the end of the end date is
                // applied.
                return " and VoucherDate <= '" + ReportDateHelper.GetEndDate(endDate) + "'"; ;
            }
            // Normal case: both bounds inclusive, with ReportDateHelper widening them to the start
            // of the begin day and the end of the end day.
            return " and VoucherDate >= '" + ReportDateHelper.GetBeginDate(begionDate) + "' and VoucherDate <= '" + ReportDateHelper.GetEndDate(endDate) + "'";
        }
        /// <summary>
        /// Starts from the first period's begin date and moves it later when the voucher-date or
        /// period criteria demand it. The result is the latest of the three candidates.
        /// </summary>
        private DateTime GetBeginDate(SearchPlanItemCollection info)
        {
            AccountInfo account = ServiceFactory.getService(typeof(AccountInfo)) as AccountInfo;
            Ufida.T.EAP.DataStruct.Context.PeriodDTO firstPeriodInfo = account.GetFirstPeriodInfo();
            DateTime dBegin = ((Ufida.T.SM.PeriodSetting.DTO.PeriodDTO)firstPeriodInfo).DBegin;

            // The VoucherDate criterion counts only when the item exists, is selected and has a
            // begin value.
            if (((info["VoucherDate"] != null) && info["VoucherDate"].Selected) && (info["VoucherDate"].BeginValue != ""))
            {
                DateTime time2 = Convert.ToDateTime(info["VoucherDate"].BeginValue);
                if (time2 > dBegin)
                {
                    dBegin = time2;
                }
            }
            if (((info["Period"] != null) && info["Period"].Selected) && (info["Period"].BeginValue != ""))
            {
                // The period value must contain a dot. The part before it and the part after it
                // are converted to integers and passed as the two period arguments; with no dot,
                // strArray[1] throws.
                string[] strArray = info["Period"].BeginValue.Split(new char[] { '.' });
                // GetPeriodInfo overwrites firstPeriodInfo through ref, so DBegin below is that
                // period's begin date.
                account.GetPeriodInfo(Convert.ToInt32(strArray[0]), Convert.ToInt32(strArray[1]), ref firstPeriodInfo);
                if (((Ufida.T.SM.PeriodSetting.DTO.PeriodDTO)firstPeriodInfo).DBegin > dBegin)
                {
                    dBegin = ((Ufida.T.SM.PeriodSetting.DTO.PeriodDTO)firstPeriodInfo).DBegin;
                }
            }
            return dBegin;
        }
        /// <summary>
        /// Starts from the last period's end date. A selected Period criterion takes precedence;
        /// the voucher-date end is used only when Period is unselected or missing.
        /// </summary>
        private DateTime GetEndDate(SearchPlanItemCollection info)
        {
            AccountInfo account = ServiceFactory.getService(typeof(AccountInfo)) as AccountInfo;
            Ufida.T.EAP.DataStruct.Context.PeriodDTO lastPeriodInfo = new Ufida.T.EAP.DataStruct.Context.PeriodDTO();
            lastPeriodInfo = account.GetLastPeriodInfo();
            DateTime endDate = ((Ufida.T.SM.PeriodSetting.DTO.PeriodDTO)lastPeriodInfo).EndDate;

            // If Period is selected but its end value is empty, the VoucherDate criterion is not
            // consulted and the last period's end remains.
            if (((info["Period"] != null) && info["Period"].Selected))
            {
                if (info["Period"].EndValue.Length != 0)
                {
                    string[] strArray = info["Period"].EndValue.Split(new char[] { '.' });
                    account.GetPeriodInfo(Convert.ToInt32(strArray[0]), Convert.ToInt32(strArray[1]), ref lastPeriodInfo);
                    // Reformats the period's end date to 23:59:59 and parses it back, so records
                    // from the final day fall inside the range.
                    endDate = Convert.ToDateTime(((Ufida.T.SM.PeriodSetting.DTO.PeriodDTO)lastPeriodInfo).EndDate.ToString("yyyy/MM/dd 23:59:59"));
                }
            }
            else if (((info["VoucherDate"] != null) && info["VoucherDate"].Selected) && (info["VoucherDate"].EndValue.Length != 0))
            {
                // The end value is a date string to which the last second of the day is appended,
                // as in the period branch.
                endDate = Convert.ToDateTime(info["VoucherDate"].EndValue + " 23:59:59");
            }

            return endDate;
        }
        //如果是负数则显示成红色
        private string GetRedBlackColor()
        {
            // Expression string for a report cell's Color property. A null or non-negative value,
            // including zero, is shown black.
            return "Color:=IIf(not isNothing(Me.Value) And Me.Value<0,\"Red\",\"Black\")";
        }
        private string GetLeftJoinSql()
        {
            // Sets the idUnit field as a side effect. It reads sqlContext, so InitReportSqlContext
            // must have assigned it first.
            idUnit = SCMHelper.GetSubUnit(sqlContext, DefaultUnit);
            string reportSubunitSql = string.Format(" Inventory.{0}=ReportSubunitName.id", idUnit);
            string reportSubunitPriceSql = string.Format(" ReportSubunitPrice.idunit=Inventory.{0} and Inventory.id=ReportSubunitPrice.Idinventory", idUnit);
            // Every join hangs off the alias rrecord. GetBusinessStateSQL relies on this when it
            // textually renames rrecord to drecord for its correlated subquery.
            string reportSqlCommand = @" Left  JOIN AA_Person AS Clerk ON rrecord.idClerk=Clerk.id 

                     LEFT  JOIN AA_RDStyle AS RDStyle ON RDStyle.id=rrecord.idRDStyle 
                     Left  JOIN AA_Department AS Department ON rrecord.iddepartment=Department.id 
                     INNER JOIN AA_Inventory AS Inventory ON rrecord.idinventory=Inventory.id 

                     LEFT  JOIN AA_InventoryClass AS InventoryClass ON Inventory.idInventoryClass=InventoryClass.id 
                     Left  Join AA_Partner AS Partner ON rrecord.idpartner=Partner.id 
                     LEFT  JOIN AA_PartnerClass PartnerClass ON Partner.idpartnerClass=PartnerClass.id 
                     INNER JOIN AA_Unit AS BaseUnit ON rrecord.idBaseUnit=BaseUnit.id 
                     LEFT  JOIN AA_Unit AS SubUnit ON rrecord.idSubUnit=SubUnit.id 
                     Left  JOIN AA_Warehouse Warehouse ON rrecord.idwarehouse=Warehouse.id 

                     INNER JOIN SM_VoucherType AS VoucherType ON rrecord.idVoucherType= VoucherType.id 
                     Left  JOIN SM_VoucherType AS SourceVoucherType ON rrecord.idSourceVoucherType=SourceVoucherType.id 
                     Left  JOIN AA_BusiType AS BusinessType ON rrecord.idBusiType=BusinessType.id 
                     Left  JOIN eap_EnumItem  State ON rrecord.VoucherState=State.id " +
                string.Format(" LEFT join AA_Unit AS ReportSubunitName ON {0}", reportSubunitSql) +
                string.Format(" LEFT join AA_InventoryUnitPrice AS ReportSubunitPrice ON {0}", reportSubunitPriceSql);


            return reportSqlCommand;
        }

        /// <summary>
        /// Produces the sqlContext that later SQL building reads, and sets the grouping flags from
        /// the chosen grouping columns.
        /// </summary>
        protected override SumReportSqlContext InitReportSqlContext(ReportQueryContext reportQueryContext)
        {
            this.sqlContext = new SumReportSqlContextBuilder(reportQueryContext).GenerateReportSqlContext();
            this.sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetRDSSummaryLeftJoinDictionary();
            this.sqlContext.DataAuthFieldMapping = RDSSummaryRpt.GetDataAuthFieldMapping();
            this.sqlContext.SpecialFields.Add("SubUnit", "ReportSubunitName.name");
            this.groupColumnInfo = this.sqlContext.GroupColInfoCollection.GetColumnExpendGroupInfoList();
            if (this.groupColumnInfo != null)
            {
                foreach (GroupColumnInfo info in this.groupColumnInfo)
                {
                    // Lowers the grouping level of each column by one. The inventory class and
                    // partner class cases add it back, so their level is unchanged.
                    info.MutiGroupLevel--;
                    switch (info.FieldName.ToLower())
                    {
                        case "idwarehouse":
                            this.isHWareHouse = true;
                            break;

                        case "idinventoryclass":
                            this.isHInventoryClass = true;
                            info.MutiGroupLevel++;
                            break;

                        case "idpartnerclass":
                            this.isHPartnerClass = true;
                            info.MutiGroupLevel++;
                            break;

                        case "iddepartment":
                            this.isHDepartment = true;
                            break;

                        case "idrdstyle":
                            this.isHRDStyle = true;
                            break;

                        case "vouchertype":
                            this.isHVoucherType = true;
                            break;

                        case "businesstype":
                            this.isHBusinessType = true;
                            break;

                        case "marketingorganid":
                            this.isHMarketingOrgan = true;
                            break;

                        // Only the eight listed grouping fields are accepted. Any other one aborts
                        // the query with a localized error message.
                        default:
                            {
                                string gReSText = BapResourceHelper.GetGlobalResourceText("ST", "ClientTip_RDSSummaryRpt_Error");
                                throw new Exception(gReSText);
                            }
                    }
                }
            }

            this.sqlContext.NoShowFields.Add("VoucherType");
            this.sqlContext.NoShowFields.Add("Price");
            this.sqlContext.NoShowFields.Add("BeginPrice");
            // Empty-string expiry and production dates become NULL, and a NULL SaleOrderCode
            // becomes an empty string.
            this.sqlContext.SpecialFields.Add("ExpiryDate", "(case when len(RDRecord.ExpiryDate)=0 then null else RDRecord.ExpiryDate end)");
            this.sqlContext.SpecialFields.Add("ProductionDate", "(case when len(RDRecord.ProductionDate)=0 then null else RDRecord.ProductionDate end)");
            this.sqlContext.SpecialFields.Add("SaleOrderCode", "isnull(RDRecord.SaleOrderCode,'')");
            return this.sqlContext;
        }


        /// <summary>
        /// Default unit column name passed to SCMHelper.GetSubUnit in GetLeftJoinSql.
        /// </summary>
        private string DefaultUnit = "idUnitByStock";
        /// <summary>
        /// Read from the current business context when the instance is created.
        /// </summary>
        private int QuantityPrecision = BusinessContext.Current.AccountInfo.QuantityPrecision;

        /// <summary>
        /// Maps each data-authority DTO name to the RDRecord column it restricts. A new dictionary
        /// is built on every call, so callers may change it freely.
        /// </summary>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            Dictionary<string, string> dicAuthFieldCol = new Dictionary<string, string>();
            dicAuthFieldCol["DepartmentDTO"] = "RDRecord.iddepartment";
            dicAuthFieldCol["WarehouseDTO"] = "RDRecord.idwarehouse";
            dicAuthFieldCol["InventoryDTO"] = "RDRecord.idinventory";
            dicAuthFieldCol["ProjectDTO"] = "RDRecord.IDProject";
            return dicAuthFieldCol;

        }
    }
}
