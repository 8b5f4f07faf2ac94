/*
 * Builds an inventory capital-occupancy summary by netting arrival minus dispatch amounts and
 * quantities from ST_RDDetail into a per-session intermediate table. GetReportSql resolves a begin
 * and end period from the search plan, the query string or system defaults. It runs one SELECT
 * INTO, or one statement per period when rows are grouped by period. It then either adds a total
 * and occupancy rate into the framework's temp table, or pivots by warehouse, period or marketing
 * organ into numbered columns that AddColumn registers as custom report columns.
 * InitReportSqlContext must run first, because it creates sqlContext, gci and isPeriodGrouped;
 * HandleReportQueryResult later reads the TotalAmountdt table that GetReportSql fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Data;
using System.Text.RegularExpressions;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Sum;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.BAP.BusinessApplication.Util;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.Util;
using Ufida.T.SCM.Base;
using Ufida.T.EAP.Query.Interface;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.ReportModel;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.ST.DTO;
using Ufida.T.SCM.DTO;
using Ufida.T.ST.Report.Interface;
namespace Ufida.T.ST.Report.Service
{
    /// <summary>
    /// Fills sqlContext.DbTempTableName itself inside GetReportSql, so the SQL it returns is only a
    /// placeholder and the table-creation override does nothing.
    /// </summary>
    public class CapitalOccupancyRpt : SumReportTemplateBase, ICapitalOccupancyRpt
    {
        /// <summary>
        /// One-row totals table filled by GetReportSql: a single Amount column in plain mode, or
        /// TotalAmount followed by TotalAmount0..n in pivot mode. HandleReportQueryResult turns it
        /// into report parameters.
        /// </summary>
        private DataTable TotalAmountdt;
        /// <summary>
        /// Assigned in GetReportSql only when the report solution is rewritten, just before
        /// AddColumn is called; AddColumn uses it to delete and add columns.
        /// </summary>
        private IReportService reportService;
        /// <summary>
        /// Evaluated once when the object is built; when true, every SubQuantity column is emitted,
        /// both in the pivot SQL and in AddColumn.
        /// </summary>
        private bool isHaveMultiUnit = STSqlHelper.IsHaveUsedMultiUnit();
        /// <summary>
        /// Fallback unit column passed to SCMHelper.GetSubUnit; the name it returns is spliced in
        /// as an Inventory column in the unit joins.
        /// </summary>
        private string DefaultUnit = "idUnitByStock";
        /// <summary>
        /// Horizontal-analysis flags set from the expanded group columns in GetReportSql; when any
        /// is true the output is pivoted instead of ranked.
        /// </summary>
        private bool isHWareHouse;
        private bool isHInventoryClass;
        private bool isHMarketingOrgan;
        private bool isHPeriod;
        /// <summary>
        /// Account service used to resolve periods from year and period numbers and to step to the
        /// next period in the multi-period loop.
        /// </summary>
        private AccountInfo accountInfo;
        /// <summary>
        /// Set in InitReportSqlContext when a period group column exists; it changes the
        /// Userdefined marker and the total and cumulative column definitions in AddColumn.
        /// </summary>
        private bool isPeriodGrouped;
        /// <summary>
        /// Period group info; null means rows are not grouped by period, so GetReportSql computes
        /// the period per voucher row instead of looping over periods.
        /// </summary>
        private GroupColumnInfo gci;
        private String idUnit;
        /// <summary>
        /// Read from the current account context when the object is built and passed to the
        /// sub-quantity SQL helper.
        /// </summary>
        private int QuantityPrecision = BusinessContext.Current.AccountInfo.QuantityPrecision;
        /// <summary>
        /// Builds the SQL template, resolves the period range, materialises the balances into the
        /// intermediate table, picks plain or pivot mode, rewrites the report solution if needed,
        /// and finally fills sqlContext.DbTempTableName and TotalAmountdt. Steps are ordered
        /// because each SELECT INTO needs the earlier drops and the pivot reads the intermediate
        /// table.
        /// </summary>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            StringBuilder sqlBuilder = new StringBuilder(17);

            string beginDateStr = null;
            string endDateStr = null;
            bool isDateOK = false;
            Ufida.T.EAP.DataStruct.Context.PeriodDTO dtoBeginPeriod = new Ufida.T.EAP.DataStruct.Context.PeriodDTO();
            Ufida.T.EAP.DataStruct.Context.PeriodDTO dtoEndPeriod = new Ufida.T.EAP.DataStruct.Context.PeriodDTO();
            Ufida.T.EAP.DataStruct.Context.PeriodDTO dtoBPeriod = new Ufida.T.EAP.DataStruct.Context.PeriodDTO();
            Ufida.T.EAP.DataStruct.Context.PeriodDTO dtoEPeriod = new Ufida.T.EAP.DataStruct.Context.PeriodDTO();
            // SQL fragment limiting rows to the chosen marketing organ and its children; it is
            // appended to WhereSql after the period branches.
            String mos = STSqlHelper.GetChildMarketingOrganSql("RDRecord.IdmarketingOrgan", "", sqlContext.SearchPlanInfo);//得到该销售组织以及其子的销售组织
            // Uses the search plan's voucher-date range only when the item exists and neither
            // value is an empty string; otherwise one of the default period sources below is used.
            if (this.sqlContext.SearchPlanInfo.SearchPlanItems["RDRecord.VoucherDate"] != null && this.sqlContext.SearchPlanInfo.SearchPlanItems["RDRecord.VoucherDate"].BeginValue != "" && this.sqlContext.SearchPlanInfo.SearchPlanItems["RDRecord.VoucherDate"].EndValue != "")
            {
                // A null value passes the empty-string test above, so a missing begin value ends
                // in this exception rather than falling back to defaults.
                if (this.sqlContext.SearchPlanInfo.SearchPlanItems["RDRecord.VoucherDate"].BeginValue != null)
                {
                    beginDateStr = this.sqlContext.SearchPlanInfo.SearchPlanItems["RDRecord.VoucherDate"].BeginValue;
                }
                else
                {
                    throw new Exception("开始期间不能为空");
                }
                if (this.sqlContext.SearchPlanInfo.SearchPlanItems["RDRecord.VoucherDate"].EndValue != null)
                {
                    endDateStr = this.sqlContext.SearchPlanInfo.SearchPlanItems["RDRecord.VoucherDate"].EndValue;
                }
                else
                {
                    throw new Exception("结束期间不能为空");
                }
                // Values are expected as year and period joined by a dot, so a value such as "Y.3"
                // yields year Y and period 3 for GetPeriodInfo.
                string[] begindates = beginDateStr.Split('.');
                string[] enddates = endDateStr.Split('.');
                accountInfo = ServiceFactory.getService(typeof(AccountInfo)) as AccountInfo;
                // GetPeriodInfo fills the period DTO through ref; the DTOs created above are only
                // containers for it.
                accountInfo.GetPeriodInfo(Convert.ToInt32(begindates[0]), Convert.ToInt32(begindates[1]), ref dtoBeginPeriod);
                accountInfo.GetPeriodInfo(Convert.ToInt32(enddates[0]), Convert.ToInt32(enddates[1]), ref dtoEndPeriod);
            }
            else
            {
                #region 初始化期初和期终数据

                // Full-view mode starts from the system begin and end periods and narrows them
                // using the optional begDate and endDate query parameters.
                if (STSqlHelper.GetManageFullViewArgu(this.sqlContext))
                {
                    accountInfo = ServiceFactory.getService(typeof(AccountInfo)) as AccountInfo;
                    dtoBeginPeriod = ReportDateHelper.GetSysBeginPeriodDTO();
                    dtoEndPeriod = ReportDateHelper.GetSysEndPeriodDTO();
                    if (!string.IsNullOrEmpty(sqlContext.QueryString["begDate"]) && !string.IsNullOrEmpty(sqlContext.QueryString["endDate"]))
                    {
                        // A begin date at or after the end of the system range collapses both
                        // periods to year 1000 period 1 and moves the voucher-date cutoff to
                        // 1000-01-01.
                        if ((Convert.ToDateTime(sqlContext.QueryString["begDate"]) >= dtoEndPeriod.DEnd))
                        {
                            dtoBeginPeriod.BeginDate = dtoEndPeriod.EndDate = Convert.ToDateTime("1000-01-01 00:00:00");
                            dtoBeginPeriod.CurrentYear = dtoEndPeriod.CurrentYear = 1000;
                            dtoBeginPeriod.CurrentPeriod = dtoEndPeriod.CurrentPeriod = 1;
                        }
                        else if ((Convert.ToDateTime(sqlContext.QueryString["begDate"].ToString()) > dtoBeginPeriod.DBegin && Convert.ToDateTime(sqlContext.QueryString["begDate"].ToString()) < dtoEndPeriod.DEnd))
                        {
                            STSqlHelper.GetManageFullViewPeriod(sqlContext.QueryString["begDate"].ToString(), ref dtoBeginPeriod);
                        }
                        // Mirror of the begin-date check: an end date at or before the system
                        // start collapses both periods to year 1000 period 1.
                        if ((Convert.ToDateTime(sqlContext.QueryString["endDate"]) <= dtoBeginPeriod.DBegin))
                        {
                            dtoEndPeriod.EndDate = dtoBeginPeriod.BeginDate = Convert.ToDateTime("1000-01-01 00:00:00");
                            dtoEndPeriod.CurrentYear = dtoBeginPeriod.CurrentYear = 1000;
                            dtoEndPeriod.CurrentPeriod = dtoBeginPeriod.CurrentPeriod = 1;
                        }
                        else if ((Convert.ToDateTime(sqlContext.QueryString["endDate"]) < dtoEndPeriod.DEnd && Convert.ToDateTime(sqlContext.QueryString["endDate"]) > dtoBeginPeriod.DBegin))
                        {
                            STSqlHelper.GetManageFullViewPeriod(sqlContext.QueryString["endDate"].ToString(), ref dtoEndPeriod);
                        }
                    }
                    else if (!string.IsNullOrEmpty(sqlContext.QueryString["begDate"]) && string.IsNullOrEmpty(sqlContext.QueryString["endDate"]))
                    {
                        if ((Convert.ToDateTime(sqlContext.QueryString["begDate"]) >= dtoEndPeriod.DEnd))
                        {
                            dtoBeginPeriod.BeginDate = dtoEndPeriod.EndDate = Convert.ToDateTime("1000-01-01 00:00:00");
                            dtoBeginPeriod.CurrentYear = dtoEndPeriod.CurrentYear = 1000;
                            dtoBeginPeriod.CurrentPeriod = dtoEndPeriod.CurrentPeriod = 1;
                        }
                        else if ((Convert.ToDateTime(sqlContext.QueryString["begDate"].ToString()) > dtoBeginPeriod.DBegin && Convert.ToDateTime(sqlContext.QueryString["begDate"].ToString()) < dtoEndPeriod.DEnd))
                        {
                            STSqlHelper.GetManageFullViewPeriod(sqlContext.QueryString["begDate"].ToString(), ref dtoBeginPeriod);
                        }
                    }
                    else if (string.IsNullOrEmpty(sqlContext.QueryString["begDate"]) && !string.IsNullOrEmpty(sqlContext.QueryString["endDate"]))
                    {
                        if ((Convert.ToDateTime(sqlContext.QueryString["endDate"]) <= dtoBeginPeriod.DBegin))
                        {
                            dtoBeginPeriod.BeginDate = dtoEndPeriod.EndDate = Convert.ToDateTime("1000-01-01 00:00:00");
                            dtoBeginPeriod.CurrentYear = dtoEndPeriod.CurrentYear = 1000;
                            dtoBeginPeriod.CurrentPeriod = dtoEndPeriod.CurrentPeriod = 1;
                        }
                        else if ((Convert.ToDateTime(sqlContext.QueryString["endDate"]) < dtoEndPeriod.DEnd && Convert.ToDateTime(sqlContext.QueryString["endDate"]) > dtoBeginPeriod.DBegin))
                        {
                            STSqlHelper.GetManageFullViewPeriod(sqlContext.QueryString["endDate"].ToString(), ref dtoEndPeriod);
                        }
                    }
                    // Appends the full-view filter, then the regex replaces every parenthesised
                    // IdCustomerType condition with " 1=1 ", so that filter is dropped while the
                    // surrounding and-chain stays valid SQL; the lazy match stops at the first
                    // closing parenthesis.
                    sqlResult.WhereSql += STSqlHelper.GetManageFullViewArgu("RDRecord.VoucherDate", "RDRecord.IdmarketingOrgan", "IdCustomerType", false);
                    Regex reg = new Regex(@"\(IdCustomerType=(.*?)\)", RegexOptions.IgnoreCase);
                    sqlResult.WhereSql = reg.Replace(sqlResult.WhereSql, " 1=1 ");
                }
                else if (STSqlHelper.GetInventoryCentreArgu(sqlContext))
                {
                    // Inventory-centre mode filters on the partnerID inventory, with single quotes
                    // doubled inside the literal, and takes both periods from the login date.
                    sqlResult.WhereSql += " and RDRecord.idinventory='" + (sqlContext.QueryString["partnerID"] ?? "").Replace("'", "''") + "'";//以库存中心为条件
                    beginDateStr = ReportDateHelper.GetLoginDate().ToString("yyyy-MM-dd 00:00:00");
                    endDateStr = ReportDateHelper.GetLoginDate().ToString("yyyy-MM-dd 23:59:59");

                    // Splitting the yyyy-MM-dd text on '-' gives the year in [0] and the month in
                    // [1]; the day and time in [2] are ignored.
                    string[] begindates = beginDateStr.Split('-');
                    string[] enddates = endDateStr.Split('-');
                    accountInfo = ServiceFactory.getService(typeof(AccountInfo)) as AccountInfo;
                    accountInfo.GetPeriodInfo(Convert.ToInt32(begindates[0]), Convert.ToInt32(begindates[1]), ref dtoBeginPeriod);
                    accountInfo.GetPeriodInfo(Convert.ToInt32(enddates[0]), Convert.ToInt32(enddates[1]), ref dtoEndPeriod);
                }
                else
                {
                    // With no date source, the whole system period range is used.
                    dtoBeginPeriod = ReportDateHelper.GetSysBeginPeriodDTO();
                    dtoEndPeriod = ReportDateHelper.GetSysEndPeriodDTO();
                }
                // Set on every default-date path; the multi-period loop checks it to decide
                // whether to fetch the account service again.
                isDateOK = true;
                #endregion
            }
            sqlResult.WhereSql += mos;

            // The first column is the net amount: for example, arrival 500 minus dispatch 120
            // gives 380. A missing side counts as 0 through isnull.
            sqlBuilder.Append("select ");
            sqlBuilder.Append("CAST(sum(isnull(RDRecord.ArrivalAmount,0)-isnull(RDRecord.DispatchAmount,0)) as numeric(28,8)) as Amount,");
            sqlBuilder.Append("sum(isnull(RDRecord.ArrivalBaseQuantity,0)-isnull(RDRecord.DispatchBaseQuantity,0)) as BaseQuantity,");
            sqlBuilder.Append("sum(" + SCMHelper.GetReportSubQuantity(QuantityPrecision, "NoShowBaseUnit", "RDRecord.idbaseunit", "(isnull(RDRecord.ArrivalBaseQuantity,0)-isnull(RDRecord.DispatchBaseQuantity,0))", "(isnull(RDRecord.ArrivalSubQuantity,0)-isnull(RDRecord.DispatchSubQuantity,0))") + ") SubQuantity,");
            // Zero-valued placeholder columns give the intermediate table OccupancyRate,
            // CumulativeAmount and totalAmount columns for the UPDATEs that run later in plain
            // mode.
            sqlBuilder.Append("CAST(0.00 as numeric(28,8)) as OccupancyRate,");
            sqlBuilder.Append("CAST(0.00 as numeric(28,8)) as CumulativeAmount,");
            sqlBuilder.Append("CAST(0.00 as numeric(28,8)) as totalAmount,");

            // The trailing comma after totalAmount expects the framework's select list to add at
            // least one more column.
            sqlBuilder.Append(sqlResult.SelectSql);


            // Contains is a substring test, so any selected expression that mentions Amount
            // triggers this extra column.
            if (sqlResult.SelectSql.Contains("Amount"))
            {
                sqlBuilder.Append(",sum(isnull(RDRecord.ArrivalAmount,0)-isnull(RDRecord.DispatchAmount,0)) as Amount");
            }

            // Placeholder that later becomes " into <intermediate table>" for the first statement
            // and is removed for later INSERT statements.
            sqlBuilder.Append(" {sqlectIntoDbTempTableName} ");

            //新表联查结果
            if (sqlResult.JoinSql.ToString() == " " || sqlResult.JoinSql.Length == 0)//表联查为空时
            {
                sqlBuilder.Append(" from ST_RDDetail as RDRecord ");
            }
            else
            {
                //Inventory
                if (!sqlResult.JoinSql.Contains("AA_Inventory"))
                {
                    sqlResult.JoinSql += " INNER JOIN AA_Inventory AS Inventory ON RDRecord.IDInventory = Inventory.ID ";
                }

                idUnit = SCMHelper.GetSubUnit(sqlContext as ReportSqlContext, DefaultUnit);
                //数量精度设置
                sqlResult.JoinSql += " LEFT JOIN AA_Unit NoShowBaseUnit ON RDRecord.idbaseunit=NoShowBaseUnit.id ";

                // ReportSubunitName is the alias that the SubUnit special field set in
                // InitReportSqlContext resolves to.
                String condition = string.Format(" Inventory.{0}=ReportSubunitName.id", idUnit);
                sqlResult.JoinSql += string.Format(" LEFT join AA_Unit AS ReportSubunitName ON {0}", condition);

                // Links the inventory's report unit to its unit-price row; the join matches on
                // both unit and inventory.
                condition = string.Format(" ReportSubunitPrice.idunit=Inventory.{0} and Inventory.id=ReportSubunitPrice.Idinventory", idUnit);
                sqlResult.JoinSql += string.Format(" LEFT join AA_InventoryUnitPrice AS ReportSubunitPrice ON {0}", condition);

                sqlBuilder.Append(sqlResult.JoinSql);
            }

            sqlBuilder.Append(sqlResult.WhereSql);
            // {PeriodWhereSQL} is later replaced by a voucher-date cutoff plus a voucher-state
            // filter, differing for each period statement.
            sqlBuilder.Append("{PeriodWhereSQL}");
            // Keeps vouchers dated on or after the system begin date, plus every voucher of one
            // fixed voucher type whatever its date.
            sqlBuilder.Append(" and (VoucherDate>='" + ReportDateHelper.GetSysBeginDate() + "' or IDVoucherType='AC3E4CA8-18ED-4E48-8464-F64379BCB10D')");

            sqlBuilder.Append(sqlResult.DataAuthSql);
            sqlBuilder.Append(sqlResult.OrderBySql);

            #region  资金占用表查询
            DBSession dbsession = DBSessionFactory.getUserCtrlTranSession();
            // The intermediate table name adds a fixed prefix to the framework's temp table name;
            // it is stored in the session so that GetOccupayData can query it later.
            string CapitalOccupancyTempTableName = "TEMP_0_ST_" + sqlContext.DbTempTableName;
            UserSession session = SessionManager.getSession();

            // Clears and then resets the session key, so the last run in this session wins.
            session.removeAttribute("ST_CapitalOccupancyRpt");
            session["ST_CapitalOccupancyRpt"] = CapitalOccupancyTempTableName;

            // Both tables are created by SELECT INTO below, so any earlier copy is truncated and
            // dropped first; the existence check avoids an error on the first run.
            dbsession.execute(" if exists (select name from sysobjects where id = object_id(N'" + CapitalOccupancyTempTableName + "') and OBJECTPROPERTY(id, N'IsUserTable') = 1)"
                              + "begin truncate table " + CapitalOccupancyTempTableName + ";drop table " + CapitalOccupancyTempTableName + " end");
            dbsession = DBSessionFactory.getUserCtrlTranSession();
            dbsession.execute(" if exists (select name from sysobjects where id = object_id(N'" + sqlContext.DbTempTableName + "') and OBJECTPROPERTY(id, N'IsUserTable') = 1)"
                              + "begin truncate table " + sqlContext.DbTempTableName + ";drop table " + sqlContext.DbTempTableName + " end");

            #endregion

            // Without period grouping the period is computed per row: period 3 of year Y becomes Y
            // + 0.03. A single statement then captures balances up to the end period.
            if (gci == null)
            {
                sqlBuilder.Replace("{periodfieldselect}", "VoucherYear + 0.01*VoucherPeriod as period");
                sqlBuilder.Replace("{sqlectIntoDbTempTableName}", " into " + CapitalOccupancyTempTableName);
                // The cutoff has no lower bound on this path, so each group holds the net balance
                // accumulated up to the end of the end period rather than that period's movement
                // alone.
                sqlBuilder.Replace("{PeriodWhereSQL}", " and rdrecord.voucherdate <= '" + ReportDateHelper.GetEndDate(dtoEndPeriod.EndDate) + "' and VoucherState='CB61249F-8222-44E0-B177-61FBC108AB61' ");
                sqlBuilder.Append(" group by " + sqlResult.GroupBySql);
                // Drops groups whose net amount is within 0.005 of zero and whose net base
                // quantity is exactly zero; amount 0.004 with quantity 2 is kept, amount 0.004
                // with quantity 0 is dropped.
                sqlBuilder.Append(" having abs(SUM(isnull(RDRecord.ArrivalAmount,0)-isnull(RDRecord.DispatchAmount,0)))>0.005 or SUM(isnull(RDRecord.ArrivalBaseQuantity,0)-isnull(RDRecord.DispatchBaseQuantity,0))<>0");
                dbsession = DBSessionFactory.getUserCtrlTranSession();
                dbsession.execute(sqlBuilder.ToString());
            }
            else
            {
                // With period grouping each statement uses a constant period value, so the
                // placeholder is removed from GROUP BY. "a, {periodfieldselect}, b" loses its
                // spaces and becomes "a,b".
                string tempSql = sqlResult.GroupBySql;
                tempSql = tempSql.Replace(" ", "").Replace(",{periodfieldselect}", "");
                tempSql = tempSql.Replace("{periodfieldselect},", "").Replace("{periodfieldselect}", "");
                // If nothing remains, no GROUP BY is emitted and each statement aggregates into a
                // single row.
                if (tempSql.Length > 0)
                    sqlBuilder.Append(" group by " + tempSql);

                // Begin and end are the same period, so one statement writes a literal period
                // value formatted as "0.00" (year Y period 3 gives Y.03).
                if (dtoBeginPeriod.ID.ToString() == dtoEndPeriod.ID.ToString())
                {
                    sqlBuilder.Replace("{periodfieldselect}", (dtoBeginPeriod.CurrentYear + 0.01 * dtoBeginPeriod.CurrentPeriod).ToString("0.00"));
                    sqlBuilder.Replace("{sqlectIntoDbTempTableName}", " into " + CapitalOccupancyTempTableName);
                    sqlBuilder.Replace("{PeriodWhereSQL}", " and rdrecord.voucherdate <= '" + ReportDateHelper.GetEndDate(dtoEndPeriod.EndDate) + "' and VoucherState='CB61249F-8222-44E0-B177-61FBC108AB61' ");
                    sqlBuilder.Append(" having abs(SUM(isnull(RDRecord.ArrivalAmount,0)-isnull(RDRecord.DispatchAmount,0)))>0.005 or SUM(isnull(RDRecord.ArrivalBaseQuantity,0)-isnull(RDRecord.DispatchBaseQuantity,0))<>0");
                    dbsession = DBSessionFactory.getUserCtrlTranSession();
                    dbsession.execute(sqlBuilder.ToString());
                }
                else
                {
                    // Different begin and end periods: one statement per period, from begin to
                    // end. The first creates the intermediate table with SELECT INTO and the rest
                    // append with INSERT, so the order of isInto matters.
                    bool isInto = true;//是否是第一张表
                    // When dates came from the search plan, the account service is fetched again
                    // before the loop uses it to step periods.
                    if (!isDateOK) accountInfo = ServiceFactory.getService(typeof(AccountInfo)) as AccountInfo;
                    // HAVING is added to the template once, after GROUP BY, so that every
                    // per-period copy inherits it.
                    sqlBuilder.Append(" having abs(SUM(isnull(RDRecord.ArrivalAmount,0)-isnull(RDRecord.DispatchAmount,0)))>0.005 or SUM(isnull(RDRecord.ArrivalBaseQuantity,0)-isnull(RDRecord.DispatchBaseQuantity,0))<>0");
                    // Compares periods as year + 0.01 * period. Begin Y.11 and end (Y+1).02 run
                    // four statements: Y.11, Y.12, (Y+1).01 and (Y+1).02. The loop stops once the
                    // next period passes the end or is null.
                    while (dtoBeginPeriod != null && (dtoBeginPeriod.CurrentYear + 0.01 * dtoBeginPeriod.CurrentPeriod) <= (dtoEndPeriod.CurrentYear + 0.01 * dtoEndPeriod.CurrentPeriod))
                    {
                        StringBuilder temp = new StringBuilder();
                        // Each iteration works on a copy, so the placeholders in sqlBuilder stay
                        // intact for the next period.
                        temp.Append(sqlBuilder);
                        // The period is written as a quoted string literal built from ICurrentYear
                        // and CurrentPeriod.
                        temp.Replace("{periodfieldselect}", "'" + (dtoBeginPeriod.ICurrentYear + 0.01 * dtoBeginPeriod.CurrentPeriod).ToString("0.00") + "'");
                        // Each period's cutoff is that period's DEnd, so every period row holds
                        // the cumulative balance up to that period's end.
                        temp.Replace("{PeriodWhereSQL}", " and rdrecord.voucherdate <= '" + ReportDateHelper.GetEndDate(dtoBeginPeriod.DEnd) + "' and VoucherState='CB61249F-8222-44E0-B177-61FBC108AB61' ");
                        if (isInto)
                        {
                            temp.Replace("{sqlectIntoDbTempTableName}", " into " + CapitalOccupancyTempTableName);
                        }
                        else
                        {
                            temp.Replace("{sqlectIntoDbTempTableName}", "");
                            // Later periods drop the INTO clause and prefix INSERT, so their rows
                            // are appended to the table created by the first statement.
                            temp.Insert(0, "insert " + CapitalOccupancyTempTableName + " ");
                        }
                        dbsession = DBSessionFactory.getUserCtrlTranSession();
                        dbsession.executeNonQuery(temp.ToString());
                        isInto = false;
                        //获取下一个期间
                        dtoBeginPeriod = accountInfo.GetNextPeriodInfo(dtoBeginPeriod);
                    }
                }
            }
            #region 处理组分析字段查询数据
            // Marketing-organ level suffix; the default is "1", and it is overwritten by each
            // expanded group column, so the last one wins.
            string groupLevel = "1";
            // Only period, warehouse and marketing-organ fields may be expanded horizontally; any
            // other expanded field throws a localised error before any layout is changed.
            IList<GroupColumnInfo> gcis = sqlContext.GroupColInfoCollection.GetColumnExpendGroupInfoList();
            if (gcis != null)
            {
                foreach (GroupColumnInfo item in gcis)
                {
                    groupLevel = item.MutiGroupLevel.ToString();
                    switch (item.FieldName.ToLower())
                    {
                        case "rdrecord.period":
                            isHPeriod = true;
                            break;
                        case "rdrecord.idwarehouse":
                            isHWareHouse = true;
                            break;
                        case "marketingorganid":
                            isHMarketingOrgan = true;
                            break;
                        default:
                            string str = BapResourceHelper.GetGlobalResourceText("ST", "ClientTip_RDSSummaryRpt_Error");
                            throw new Exception(str);
                    }
                }
            }
            #endregion

            #region 更改字段隐藏，报表配置信息
            // Captured and written back unchanged, so that editing Userdefined and saving the
            // solution keeps these two settings as they were.
            bool isSum = sqlContext.ReportSolution.IsSum;
            bool isGroupSum = sqlContext.ReportSolution.IsGroupSum;
            bool needUpdateSolution = true;//是否需要修改报表模式；默认修改
            // Userdefined records the previous run's layout. With an empty marker the solution is
            // always rewritten, and a column-click run never rewrites it.
            if (!string.IsNullOrEmpty(sqlContext.ReportSolution.Userdefined))
            {
                if (sqlContext.ReportSolution.Userdefined.Contains("ReportColumnClick"))//列点击时不修改报表方案
                {
                    needUpdateSolution = false;
                }
                //以下情况当上次运行不包含期间时，且现在包含期间分析，仍然需要修改报表方案
                //要使行列同时显示,但报表展现方式会默认去除行按期间分组属性
                else if (!isHWareHouse && !isHInventoryClass && !this.isHPeriod && !isHMarketingOrgan
                    && sqlContext.ReportSolution.Userdefined.Contains("NoHorizon") && sqlContext.ReportSolution.Userdefined.Contains("IsPeriod") == this.isPeriodGrouped)
                {
                    needUpdateSolution = false;

                }
                else
                {
                    needUpdateSolution = true;
                }
            }
            // The rewrite stores a marker such as
            // "EapReport_Userdefined:NoClear;NoHorizon;IsPeriod" and saves the solution; the next
            // run compares against that marker.
            if (needUpdateSolution)
            {
                sqlContext.ReportSolution.IsGroupSum = isGroupSum;
                sqlContext.ReportSolution.IsSum = isSum;
                if (!isHWareHouse && !isHInventoryClass && !isHPeriod && !isHMarketingOrgan)
                {
                    sqlContext.ReportSolution.Userdefined = "EapReport_Userdefined:NoClear;NoHorizon" + (this.isPeriodGrouped ? ";IsPeriod" : "");
                }
                else
                {
                    sqlContext.ReportSolution.Userdefined = "EapReport_Userdefined:NoClear" + (this.isPeriodGrouped ? ";IsPeriod" : "");
                }
                // reportService must be assigned here because AddColumn, called only under the
                // same condition, uses it.
                reportService = ServiceFactory.getService(typeof(IReportService)) as IReportService;
                reportService.EditReportSolution(sqlContext.ReportSolution);
            }
            #endregion

            #region 生成与报表方案对应的透视表结构,增加占用比例，累计金额，累计比例
            // Plain mode: no horizontal analysis, so one ranked list gets a grand total and
            // occupancy rates.
            if (!isHWareHouse && !isHInventoryClass && !isHPeriod && !isHMarketingOrgan)
            {
                dbsession = DBSessionFactory.getUserCtrlTranSession();
                // SUM over the intermediate table; an empty table yields one row holding NULL.
                TotalAmountdt = dbsession.findDataTable("select SUM(Amount) Amount from " + CapitalOccupancyTempTableName);
                if (needUpdateSolution)
                {
                    // An empty dictionary makes AddColumn emit only the top-level total columns,
                    // without a HorizonTotalColumn parent.
                    AddColumn(sqlContext.UserID, sqlContext.ReportName, new Dictionary<string, string>(), isHPeriod);
                }

                // A NULL sum becomes an empty string, so totalAmount is set to 0 instead of
                // splicing an empty value into the UPDATE.
                if (TotalAmountdt.Rows[0]["Amount"].ToString() == "")
                {
                    dbsession = DBSessionFactory.getUserCtrlTranSession();
                    dbsession.execute(" Update " + CapitalOccupancyTempTableName + " set totalAmount=0");
                }
                else
                {
                    dbsession = DBSessionFactory.getUserCtrlTranSession();
                    // Writes the grand total, for example 1500.25, into every row so the rate
                    // UPDATE can divide row by row.
                    dbsession.execute(" Update " + CapitalOccupancyTempTableName + " set totalAmount=" + TotalAmountdt.Rows[0]["Amount"]);
                }
                dbsession = DBSessionFactory.getUserCtrlTranSession();
                // The rate is Amount / totalAmount: 300 of 1500 gives 0.2. A total within 0.000001
                // of zero gives 0 instead of dividing.
                dbsession.execute(" Update " + CapitalOccupancyTempTableName + " set OccupancyRate=(case when abs(ISNULL(totalAmount,0))<0.000001 then 0.000000 else Amount/totalAmount end)");
                dbsession = DBSessionFactory.getUserCtrlTranSession();
                // Copies the ranked rows into the framework table with a rowIndex identity column,
                // applying the ORDER BY built by GetOrderBY.
                dbsession.execute(" select rowIndex=Identity(int,1,1),* into " + sqlContext.DbTempTableName + " from " + CapitalOccupancyTempTableName + GetOrderBY());
            }
            #endregion

            #region 生成与报表方案对应的存储结构,增加占用比例，累计金额，累计比例
            else
            {
                // Pivot mode: the distinct values of the expanded field become column groups. If
                // several flags are set, the later assignment wins: period over warehouse,
                // marketing organ over both.
                string sql = "";
                if (isHWareHouse)
                {
                    sql = "select distinct IDwarehouse as id ,Warehouse as Value from " + CapitalOccupancyTempTableName + " order by Warehouse";
                }
                if (isHPeriod)
                {
                    sql = "select distinct period as id ,period as Value from " + CapitalOccupancyTempTableName + " order by period";
                }
                if (isHMarketingOrgan)
                {
                    // Column names carry the level suffix, so groupLevel "2" reads
                    // marketingOrganID_lev2; rows whose name at that level is NULL are left out.
                    sql = "select distinct marketingOrganID_lev" + groupLevel + " as id,marketingOrganName_lev" + groupLevel + " as Value from  " + CapitalOccupancyTempTableName + " where marketingOrganName_lev" + groupLevel + " is not null order by marketingOrganName_lev" + groupLevel;
                }
                dbsession = DBSessionFactory.getUserCtrlTranSession();
                DataTable dtColumns = dbsession.findDataTable(sql);
                Dictionary<string, string> thelist = new Dictionary<string, string>();
                // Dictionary.Add throws on a repeated id, so each id is expected to appear once in
                // the distinct list.
                foreach (DataRow row in dtColumns.Rows)
                {
                    thelist.Add(row["ID"].ToString(), row["Value"].ToString());
                }
                // AddColumn rejects more than 40 values before any columns are touched.
                if (needUpdateSolution)
                {
                    AddColumn(sqlContext.UserID, sqlContext.ReportName, thelist, isHPeriod);
                }
                //选仓库或按期间分组时汇总行不显示累计金额、累计比例
                sqlContext.NoShowFields.Clear();
                sqlContext.NoShowFields.Add("totalAmount");
                sqlContext.NoShowFields.Add("CumulativeRate");
                sqlContext.NoShowFields.Add("CumulativeAmount");
                sqlContext.NoShowFields.Add("OccupancyRate");
                sqlContext.NoShowFields.Add("Amount");
                sqlContext.NoShowFields.Add("SubQuantity");
                sqlContext.NoShowFields.Add("BaseQuantity");
                if (isHPeriod)
                {
                    sqlContext.NoShowFields.Add("Period");
                }
                if (isHWareHouse)
                {
                    sqlContext.NoShowFields.Add("WareHouse");
                    sqlContext.NoShowFields.Add("WarehouseCode");
                    sqlContext.NoShowFields.Add("IDWarehouse");
                }
                if (isHMarketingOrgan)
                {
                    sqlContext.NoShowFields.Add("marketingOrganID");
                    sqlContext.NoShowFields.Add("marketingOrganCode");
                    sqlContext.NoShowFields.Add("marketingOrganName");
                }
                for (int k = 0; k < 40; k++)
                {
                    sqlContext.NoShowFields.Add("totalAmount" + k.ToString());
                    sqlContext.NoShowFields.Add("CumulativeRate" + k.ToString());
                    sqlContext.NoShowFields.Add("CumulativeAmount" + k.ToString());
                    sqlContext.NoShowFields.Add("OccupancyRate" + k.ToString());
                    sqlContext.NoShowFields.Add("Amount" + k.ToString());
                    sqlContext.NoShowFields.Add("BaseQuantity" + k.ToString());
                    sqlContext.NoShowFields.Add("SubQuantity" + k.ToString());
                }

                // Converts the context to get a select and group list for the second-stage query
                // over the intermediate table, with the period placeholder mapped to its Period
                // column.
                AccountReportSqlContext itemContext = SqlContextConvert<SumReportSqlContext, AccountReportSqlContext>.Convert(sqlContext);
                ReportSqlResult result = ReportSqlInterpreterFactory<AccountReportSqlContext>.GetReportSqlResult(itemContext);
                string resultSelectSql = result.SelectSql.Replace("{periodfieldselect}", "Period").Replace("\n", "");
                string resultGroupBySql = result.GroupBySql.Replace("{periodfieldselect}", "Period");

                // The expanded field becomes columns, so it is removed from select and GROUP BY:
                // "Warehouse as Warehouse,X as X" becomes "X as X".
                if (isHPeriod)
                {
                    resultSelectSql = resultSelectSql.Replace("Period as Period,", "").Replace(",Period as Period", "").Replace("Period as Period", "");
                    resultGroupBySql = resultGroupBySql.Replace("Period,", "").Replace(",Period", "").Replace("Period", "");
                }
                if (isHWareHouse)
                {
                    resultSelectSql = resultSelectSql.Replace("Warehouse as Warehouse,", "").Replace(",Warehouse as Warehouse", "").Replace("Warehouse as Warehouse", "");
                    resultGroupBySql = resultGroupBySql.Replace("Warehouse,", "").Replace(",Warehouse", "").Replace("Warehouse", "");
                }
                // Length greater than 3 serves as the non-empty test before a separator is added.
                if (isHMarketingOrgan)
                {
                    if (resultSelectSql.Length > 3)
                    {
                        resultSelectSql += ",";
                    }
                    resultSelectSql += " marketingOrganID_lev" + groupLevel + " as marketingOrganID_lev" + groupLevel + ",marketingOrganCode_lev" + groupLevel + " as marketingOrganCode_lev" + groupLevel + ",marketingOrganName_lev" + groupLevel + " as marketingOrganName_lev" + groupLevel + " ";

                    if (resultGroupBySql.Length > 3)
                    {
                        resultGroupBySql += ",";
                    }
                    resultGroupBySql += "marketingOrganID_lev" + groupLevel + ",marketingOrganCode_lev" + groupLevel + ",marketingOrganName_lev" + groupLevel + "";
                }
                // Adds GROUP BY and the leading comma only when the lists are non-empty; an empty
                // GROUP BY collapses everything into one row.
                if (resultGroupBySql.Length > 3)
                {
                    resultGroupBySql = " Group By " + resultGroupBySql;
                }
                if (resultSelectSql.Length > 3)
                {
                    resultSelectSql = "," + resultSelectSql;
                }

                StringBuilder sqlSelectBuilder = new StringBuilder();

                // The rowIndex identity and the overall sums come first; the per-value columns
                // follow in dictionary order.
                sqlSelectBuilder.Append("Select rowIndex=Identity(int,1,1),sum(Amount) as Amount,sum(BaseQuantity) BaseQuantity,sum(SubQuantity) SubQuantity ");
                sqlSelectBuilder.Append(resultSelectSql);

                // For value number i, rows whose key equals it feed BaseQuantity{i} and Amount{i}:
                // with warehouses a1 and b2, Amount0 sums rows of a1. AddColumn enumerates the
                // same dictionary, so i matches its column index j.
                int i = 0;
                foreach (KeyValuePair<string, string> item in thelist)
                {
                    if (isHWareHouse)
                    {
                        sqlSelectBuilder.Append(",Sum(case IDWarehouse when '" + item.Key + "' then Basequantity else CAST(0.00 as numeric(28,8)) end) BaseQuantity" + i.ToString()
                            + ",Sum(case IDWarehouse when '" + item.Key + "' then Amount else CAST(0.00 as numeric(28,8)) end) Amount" + i.ToString()
                            + ", CAST(0.00 as numeric(28,8)) as OccupancyRate" + i.ToString()
                            + ", CAST(0.00 as numeric(28,8)) as CumulativeAmount" + i.ToString()
                            + ", CAST(0.00 as numeric(28,8)) as CumulativeRate" + i.ToString());
                        if (isHaveMultiUnit)
                        {
                            sqlSelectBuilder.Append(",Sum(case IDWarehouse when '" + item.Key + "' then SubQuantity else CAST(0.00 as numeric(28,8)) end) SubQuantity" + i.ToString());
                        }
                        i++;
                    }

                    if (isHPeriod)
                    {
                        sqlSelectBuilder.Append(",Sum(case Period when '" + item.Key + "' then Basequantity else CAST(0.00 as numeric(28,8)) end) as BaseQuantity" + i.ToString()
                            + ",Sum(case Period when '" + item.Key + "' then Amount else CAST(0.00 as numeric(28,8)) end) as Amount" + i.ToString()
                            + ", CAST(0.00 as numeric(28,8)) as OccupancyRate" + i.ToString()
                            + ", CAST(0.00 as numeric(28,8)) as CumulativeAmount" + i.ToString()
                            + ", CAST(0.00 as numeric(28,8)) as CumulativeRate" + i.ToString());
                        if (isHaveMultiUnit)
                        {
                            sqlSelectBuilder.Append(",Sum(case Period when '" + item.Key + "' then SubQuantity else CAST(0.00 as numeric(28,8)) end) SubQuantity" + i.ToString());
                        }
                        i++;
                    }
                    if (isHMarketingOrgan)
                    {
                        sqlSelectBuilder.Append(",Sum(case marketingOrganID_lev" + groupLevel + " when '" + item.Key + "' then Basequantity else CAST(0.00 as numeric(28,8)) end) BaseQuantity" + i.ToString()
                            + ",Sum(case marketingOrganID_lev" + groupLevel + " when '" + item.Key + "' then Amount else CAST(0.00 as numeric(28,8)) end) Amount" + i.ToString()
                            + ", CAST(0.00 as numeric(28,8)) as OccupancyRate" + i.ToString()
                            + ", CAST(0.00 as numeric(28,8)) as CumulativeAmount" + i.ToString()
                            + ", CAST(0.00 as numeric(28,8)) as CumulativeRate" + i.ToString());
                        if (isHaveMultiUnit)
                        {
                            sqlSelectBuilder.Append(",Sum(case marketingOrganID_lev" + groupLevel + " when '" + item.Key + "' then SubQuantity else CAST(0.00 as numeric(28,8)) end) SubQuantity" + i.ToString());
                        }
                        i++;
                    }
                }
                dbsession = DBSessionFactory.getUserCtrlTranSession();
                // SELECT INTO creates the framework temp table from the intermediate table,
                // grouped by the remaining row fields.
                dbsession.execute(sqlSelectBuilder.ToString() + " into " + sqlContext.DbTempTableName + " from " + CapitalOccupancyTempTableName + resultGroupBySql + " ");


                //生成总金额记录集
                StringBuilder TotalsqlSelectBuilder = new StringBuilder("select SUM(Amount) TotalAmount");
                i = 0;
                foreach (KeyValuePair<string, string> item in thelist)
                {

                    TotalsqlSelectBuilder.Append(",SUM(Amount" + i + ") as TotalAmount" + i + "");

                    i++;
                }
                TotalsqlSelectBuilder.Append(" from " + sqlContext.DbTempTableName);
                dbsession = DBSessionFactory.getUserCtrlTranSession();
                TotalAmountdt = dbsession.findDataTable(TotalsqlSelectBuilder.ToString());

            }
            #endregion

            // The data is already in sqlContext.DbTempTableName, so a constant query is returned
            // and CreateDataBaseTableByReportSql does nothing.
            return "select 1 "; ;
        }

        /// <summary>
        /// 动态增加报表自定义列
        /// </summary>
        /// <param name="userId">用户ID</param>
        /// <param name="reportName">报表名称</param>
        /// <param name="thelist">列</param>
        /// <param name="isHPeriod">是否包含期间</param>
        private void AddColumn(object userId, string reportName, Dictionary<string, string> thelist, bool isHPeriod)
        {
            //需限制横向分析条目数为40条以内
            if (thelist.Count > 40)
            {
                // Fails with error ST6061001 before deleting anything when more than 40 horizontal
                // values are passed.
                throw new BusinessException("ST6061001");
            }
            // Removes the columns a previous run generated, matched by field-name prefix. A
            // failure here is caught and ignored, so column creation still proceeds.
            try
            {
                string whereCol = "(fieldname like 'Horizon%' or fieldname like 'Price%' or fieldname like 'BaseQuantity%' or fieldname like 'SubQuantity%' \r\n                  or (fieldname like 'Amount%') or fieldname like 'OccupancyRate%' or fieldname like 'Cumulative%') ";
                reportService.DeleteCustomerTableColsByWhere(reportName, false, userId, whereCol);
            }
            catch (Exception ex)
            {
                
            }

            accountInfo = ServiceFactory.getService(typeof(AccountInfo)) as AccountInfo;
            // The quantity digits give the number format, so 2 digits becomes "N2" for the
            // quantity columns.
            int digitNum = accountInfo.GetQuantityDecimalDigits("QuantityPrecision");
            Object customerMainColId = null;
            // ShowIndex numbering starts at 300 and is incremented before each column, so the
            // first generated column is shown at 301.
            int i = 300;
            IList<ReportTableCol> cols = new List<ReportTableCol>();
            ReportTableCol reportTableCol;
            // j numbers the value groups to match the SQL suffixes; customerColCount is
            // incremented as columns are added and is checked against 255 at the end.
            int j = 0;
            int customerColCount = 0;
            foreach (KeyValuePair<string, string> items in thelist)
            {
                // Parent header for one value: titled with the display value, named
                // HorizonColumn{j}, 720 wide; its child columns hang under it through Idparent.
                reportTableCol = new ReportTableCol();
                i++;
                customerMainColId = Guid.NewGuid();
                reportTableCol.ID = customerMainColId;
                reportTableCol.Idparent = null;
                reportTableCol.Title = items.Value.ToString();
                reportTableCol.FieldName = "HorizonColumn" + j.ToString();
                reportTableCol.Display = true;
                reportTableCol.MustDisplay = true;
                reportTableCol.FixedHeader = false; //是否固定表头
                reportTableCol.TotalSum = false; // 是否合计
                reportTableCol.CanSum = 0;//是否可以汇总 0:正常1：不可用
                reportTableCol.UserSort = false;//是否可排，默认否
                reportTableCol.Width = 720; // 宽
                reportTableCol.CanDisplay = true;// 报表如果设置显示，是否可见，取决于这个属性
                reportTableCol.IsHeader = false;    //是否主表
                reportTableCol.OriginalTitle = reportTableCol.Title;
                reportTableCol.SqlSort = 0; // 报表默认是0，不可排序，1升序，2是降序
                reportTableCol.ShowIndex = i;
                cols.Add(reportTableCol);
                customerColCount++;
                // Base quantity of this value, read from the BaseQuantity{j} column produced by
                // the pivot SQL.
                reportTableCol = new ReportTableCol();
                i++;
                reportTableCol.ID = Guid.NewGuid();
                reportTableCol.Idparent = customerMainColId;
                reportTableCol.Title = "数量";
                reportTableCol.FieldName = "BaseQuantity" + j.ToString();
                reportTableCol.Display = true;
                reportTableCol.FixedHeader = false; //是否固定表头
                reportTableCol.TotalSum = true; // 是否合计
                reportTableCol.CanSum = 1;//是否可以汇总 0:正常1：不可用
                reportTableCol.UserSort = true;//是否可排，默认否
                reportTableCol.Width = 120; // 宽
                reportTableCol.Format = "N" + digitNum.ToString();
                reportTableCol.CanDisplay = true;// 报表如果设置显示，是否可见，取决于这个属性
                reportTableCol.IsShowChart = false;
                reportTableCol.IsHeader = false;    //是否主表
                reportTableCol.OriginalTitle = reportTableCol.Title;
                reportTableCol.IsShowChart = false;
                reportTableCol.SqlSort = 0; // 报表默认是0，不可排序，1升序，2是降序
                reportTableCol.DataType = 1;
                reportTableCol.HideZeroValue = true;
                reportTableCol.ShowIndex = i;
                reportTableCol.OutputValue = "";
                cols.Add(reportTableCol);

                //是否多计量单位
                if (isHaveMultiUnit)
                {
                    customerColCount++;
                    reportTableCol = new ReportTableCol();
                    i++;
                    reportTableCol.ID = Guid.NewGuid();
                    reportTableCol.Idparent = customerMainColId;
                    reportTableCol.Title = "辅数量";
                    reportTableCol.FieldName = "SubQuantity" + j.ToString();
                    reportTableCol.Display = true;
                    reportTableCol.IsShowChart = false;
                    reportTableCol.FixedHeader = false; //是否固定表头
                    reportTableCol.TotalSum = true; // 是否合计
                    reportTableCol.CanSum = 1;//是否可以汇总 0:正常1：不可用
                    reportTableCol.UserSort = true;//是否可排，默认否
                    reportTableCol.Width = 120; // 宽
                    reportTableCol.Format = "N" + digitNum.ToString();
                    reportTableCol.CanDisplay = true;// 报表如果设置显示，是否可见，取决于这个属性
                    reportTableCol.IsShowChart = false;
                    reportTableCol.IsHeader = false;    //是否主表
                    reportTableCol.OriginalTitle = reportTableCol.Title;
                    reportTableCol.SqlSort = 0; // 报表默认是0，不可排序，1升序，2是降序
                    reportTableCol.DataType = 1;
                    reportTableCol.HideZeroValue = true;
                    reportTableCol.ShowIndex = i;
                    reportTableCol.OutputValue = "";
                    cols.Add(reportTableCol);
                }

                // Stock amount of this value, read from Amount{j}.
                customerColCount++;
                reportTableCol = new ReportTableCol();
                i++;
                reportTableCol.ID = Guid.NewGuid();
                reportTableCol.Idparent = customerMainColId;
                reportTableCol.Title = "库存金额";
                reportTableCol.FieldName = "Amount" + j.ToString();
                reportTableCol.Display = true;
                reportTableCol.IsShowChart = false;
                reportTableCol.FixedHeader = false; //是否固定表头
                reportTableCol.TotalSum = true; // 是否合计
                reportTableCol.CanSum = 1;//是否可以汇总 0:正常1：不可用
                reportTableCol.UserSort = true;//是否可排，默认否
                reportTableCol.Width = 120; // 宽
                reportTableCol.Format = "N2";
                reportTableCol.CanDisplay = true;// 报表如果设置显示，是否可见，取决于这个属性
                reportTableCol.IsShowChart = false;
                reportTableCol.IsHeader = false;    //是否主表
                reportTableCol.OriginalTitle = reportTableCol.Title;
                reportTableCol.SqlSort = 0; // 报表默认是0，不可排序，1升序，2是降序
                reportTableCol.DataType = 1;
                reportTableCol.HideZeroValue = true;
                reportTableCol.ShowIndex = i;
                reportTableCol.OutputValue = "";
                cols.Add(reportTableCol);

                // Computed by the report: Amount{j} divided by the TotalAmount{j} parameter from
                // HandleReportQueryResult, so 300 of 1200 shows as 25%.
                customerColCount++;
                reportTableCol = new ReportTableCol();
                i++;
                reportTableCol.ID = Guid.NewGuid();
                reportTableCol.Idparent = customerMainColId;
                reportTableCol.Title = "占用比例%";
                reportTableCol.FieldName = "OccupancyRate" + j.ToString();
                reportTableCol.Format = "P";
                reportTableCol.Display = true;
                reportTableCol.FixedHeader = false; //是否固定表头
                reportTableCol.TotalSum = false; // 是否合计
                reportTableCol.CanSum = 6;//是否可以汇总 0:正常1：不可用
                reportTableCol.UserSort = true;//是否可排，默认否
                reportTableCol.Width = 120; // 宽
                reportTableCol.CanDisplay = true;// 报表如果设置显示，是否可见，取决于这个属性
                reportTableCol.IsHeader = false;    //是否主表
                reportTableCol.OriginalTitle = reportTableCol.Title;
                reportTableCol.SqlSort = 3; // 报表默认是0，不可排序，1升序，2是降序
                reportTableCol.DataType = 1;
                reportTableCol.HideZeroValue = true;
                reportTableCol.ShowIndex = i;
                reportTableCol.OutputValue = "=Fields!Amount" + j + ".Value/(Parameters!TotalAmount" + j + ".Value)";
                cols.Add(reportTableCol);

                // Running sum of Amount{j} over the whole dataset (scope Nothing): amounts 100,
                // 200 and 50 show 100, 300 and 350.
                customerColCount++;
                reportTableCol = new ReportTableCol();
                i++;
                reportTableCol.ID = Guid.NewGuid();
                reportTableCol.Idparent = customerMainColId;
                reportTableCol.Title = "累计金额";
                reportTableCol.FieldName = "CumulativeAmount" + j.ToString();
                reportTableCol.Display = true;
                reportTableCol.FixedHeader = false; //是否固定表头
                reportTableCol.TotalSum = false; // 是否合计
                reportTableCol.CanSum = 6;//是否可以汇总 0:正常1：不可用
                reportTableCol.UserSort = false;//是否可排，默认否
                reportTableCol.Width = 120; // 宽
                reportTableCol.Format = "N2";
                reportTableCol.CanDisplay = true;// 报表如果设置显示，是否可见，取决于这个属性
                reportTableCol.IsHeader = false;    //是否主表
                reportTableCol.OriginalTitle = reportTableCol.Title;
                reportTableCol.SqlSort = 0; // 报表默认是0，不可排序，1升序，2是降序
                reportTableCol.DataType = 1;
                reportTableCol.HideZeroValue = true;
                reportTableCol.ShowIndex = i;
                reportTableCol.OutputValue = "=RunningValue(Fields!Amount" + j + ".Value,Sum,Nothing)";
                cols.Add(reportTableCol);

                // Running sum divided by TotalAmount{j}: with total 350, the rows above show
                // 28.57%, 85.71% and 100%.
                customerColCount++;
                reportTableCol = new ReportTableCol();
                i++;
                reportTableCol.ID = Guid.NewGuid();
                reportTableCol.Idparent = customerMainColId;
                reportTableCol.Title = "累计比例%";
                reportTableCol.FieldName = "CumulativeRate" + j.ToString();
                reportTableCol.Format = "P";
                reportTableCol.Display = true;
                reportTableCol.FixedHeader = false; //是否固定表头
                reportTableCol.TotalSum = false; // 是否合计
                reportTableCol.CanSum = 6;//是否可以汇总 0:正常1：不可用
                reportTableCol.UserSort = false;//是否可排，默认否
                reportTableCol.Width = 120; // 宽
                reportTableCol.CanDisplay = true;// 报表如果设置显示，是否可见，取决于这个属性
                reportTableCol.IsHeader = false;    //是否主表
                reportTableCol.OriginalTitle = reportTableCol.Title;
                reportTableCol.SqlSort = 3; // 报表默认是0，不可排序，1升序，2是降序
                reportTableCol.DataType = 1;
                reportTableCol.HideZeroValue = true;
                reportTableCol.ShowIndex = i;
                reportTableCol.OutputValue = "=RunningValue(Fields!Amount" + j + ".Value,Sum,Nothing)/(Parameters!TotalAmount" + j + ".Value)";
                cols.Add(reportTableCol);

                j++;
            }
            // The overall total columns are built only when rows are not expanded by period.
            if (!isHPeriod)
            {
                // Resetting the parent makes the total columns top-level when no values exist;
                // with values they are grouped under HorizonTotalColumn.
                customerMainColId = null;
                if (thelist.Count > 0)
                {
                    reportTableCol = new ReportTableCol();
                    i++;
                    customerMainColId = Guid.NewGuid();
                    reportTableCol.ID = customerMainColId;
                    reportTableCol.Idparent = null;
                    reportTableCol.Title = "合计";
                    reportTableCol.FieldName = "HorizonTotalColumn";
                    reportTableCol.Display = true;
                    reportTableCol.MustDisplay = true;
                    reportTableCol.FixedHeader = false; //是否固定表头
                    reportTableCol.TotalSum = false; // 是否合计
                    reportTableCol.CanSum = 0;//是否可以汇总 0:正常1：不可用
                    reportTableCol.UserSort = false;//是否可排，默认否
                    reportTableCol.Width = 720; // 宽
                    reportTableCol.CanDisplay = true;// 报表如果设置显示，是否可见，取决于这个属性
                    reportTableCol.IsHeader = false;    //是否主表
                    reportTableCol.OriginalTitle = reportTableCol.Title;
                    reportTableCol.SqlSort = 0; // 报表默认是0，不可排序，1升序，2是降序
                    reportTableCol.ShowIndex = i;
                    cols.Add(reportTableCol);
                }

                #region 期间分析时以现有数据为准；显示Repeat列；期间折叠显示虚列；resS002==0.01
                bool totalIsShowChart = false;
                bool subQuantityIsShowChart = false;
                bool amountIsShowChart = true;
                // Carries over chart settings for BaseQuantity, SubQuantity and Amount from the
                // current layout; only child columns of each top-level column are inspected, and
                // the defaults are false, false and true.
                for (int headIndex = 0; headIndex < sqlContext.ColumnsInfoList.Count; headIndex++)
                {
                    for (int colIndex = 0; colIndex < sqlContext.ColumnsInfoList[headIndex].Childs.Count; colIndex++)
                    {
                        if (((ReportTableCol)sqlContext.ColumnsInfoList[headIndex].Childs[colIndex]).FieldName == "BaseQuantity")
                        {
                            totalIsShowChart = ((ReportTableCol)sqlContext.ColumnsInfoList[headIndex].Childs[colIndex]).IsShowChart;
                        }
                        else if (((ReportTableCol)sqlContext.ColumnsInfoList[headIndex].Childs[colIndex]).FieldName == "SubQuantity")
                        {
                            subQuantityIsShowChart = ((ReportTableCol)sqlContext.ColumnsInfoList[headIndex].Childs[colIndex]).IsShowChart;
                        }
                        else if (((ReportTableCol)sqlContext.ColumnsInfoList[headIndex].Childs[colIndex]).FieldName == "Amount")
                        {
                            amountIsShowChart = ((ReportTableCol)sqlContext.ColumnsInfoList[headIndex].Childs[colIndex]).IsShowChart;
                        }
                    }
                }

                customerColCount++;
                reportTableCol = new ReportTableCol();
                i++;
                reportTableCol.ID = Guid.NewGuid();
                reportTableCol.Idparent = customerMainColId;
                reportTableCol.Title = "数量";
                reportTableCol.FieldName = "BaseQuantity";
                reportTableCol.Display = true;
                reportTableCol.FixedHeader = false; //是否固定表头
                // With period grouping the base quantity is not totalled and takes the same CanSum
                // value 6 as the rate columns; otherwise it is totalled with CanSum 1.
                if (isPeriodGrouped)
                {
                    reportTableCol.TotalSum = false; // 是否合计
                    reportTableCol.CanSum = 6;//是否可以汇总 0:正常1：不可用
                }
                else
                {
                    reportTableCol.TotalSum = true; // 是否合计
                    reportTableCol.CanSum = 1;//是否可以汇总 0:正常1：不可用
                }
                reportTableCol.UserSort = true;//是否可排，默认否
                reportTableCol.Width = 120; // 宽
                reportTableCol.Format = "N" + digitNum.ToString();
                reportTableCol.CanDisplay = true;// 报表如果设置显示，是否可见，取决于这个属性
                reportTableCol.IsShowChart = totalIsShowChart;
                reportTableCol.IsHeader = false;    //是否主表
                reportTableCol.OriginalTitle = reportTableCol.Title;
                reportTableCol.SqlSort = 0; // 报表默认是0，不可排序，1升序，2是降序
                reportTableCol.DataType = 1;
                reportTableCol.HideZeroValue = true;
                reportTableCol.ShowIndex = i;
                reportTableCol.OutputValue = "";
                // GroupOutputValue is cleared only without period grouping; with it, that property
                // is left unset.
                if (!isPeriodGrouped)
                    reportTableCol.GroupOutputValue = "";
                cols.Add(reportTableCol);

                if (isHaveMultiUnit)
                {
                    customerColCount++;
                    reportTableCol = new ReportTableCol();
                    i++;
                    reportTableCol.ID = Guid.NewGuid();
                    reportTableCol.Idparent = customerMainColId;
                    reportTableCol.Title = "辅数量";
                    reportTableCol.FieldName = "SubQuantity";
                    reportTableCol.Display = true;
                    reportTableCol.FixedHeader = false; //是否固定表头
                    if (isPeriodGrouped)
                    {
                        reportTableCol.TotalSum = false; // 是否合计
                        reportTableCol.CanSum = 6;//是否可以汇总 0:正常1：不可用
                    }
                    else
                    {
                        reportTableCol.TotalSum = true; // 是否合计
                        reportTableCol.CanSum = 1;//是否可以汇总 0:正常1：不可用
                    }
                    reportTableCol.UserSort = true;//是否可排，默认否
                    reportTableCol.Width = 120; // 宽
                    reportTableCol.Format = "N" + digitNum.ToString();
                    reportTableCol.CanDisplay = true;// 报表如果设置显示，是否可见，取决于这个属性
                    reportTableCol.IsShowChart = subQuantityIsShowChart;
                    reportTableCol.IsHeader = false;    //是否主表
                    reportTableCol.OriginalTitle = reportTableCol.Title;
                    reportTableCol.SqlSort = 0; // 报表默认是0，不可排序，1升序，2是降序
                    reportTableCol.DataType = 1;
                    reportTableCol.HideZeroValue = true;
                    reportTableCol.ShowIndex = i;
                    reportTableCol.OutputValue = "";
                    if (!isPeriodGrouped)
                        reportTableCol.GroupOutputValue = "";
                    cols.Add(reportTableCol);
                }

                // The overall amount column follows the same period-grouping rule; its chart flag
                // is taken from the scan above.
                customerColCount++;
                reportTableCol = new ReportTableCol();
                i++;
                reportTableCol.ID = Guid.NewGuid();
                reportTableCol.Idparent = customerMainColId;
                reportTableCol.Title = "库存金额";
                reportTableCol.FieldName = "Amount";
                reportTableCol.Display = true;
                reportTableCol.FixedHeader = false; //是否固定表头
                if (isPeriodGrouped)
                {
                    reportTableCol.TotalSum = false; // 是否合计
                    reportTableCol.CanSum = 6;//是否可以汇总 0:正常1：不可用
                }
                else
                {
                    reportTableCol.TotalSum = true; // 是否合计
                    reportTableCol.CanSum = 1;//是否可以汇总 0:正常1：不可用
                }
                reportTableCol.UserSort = true;//是否可排，默认否
                reportTableCol.IsShowChart = true;
                reportTableCol.Width = 120; // 宽
                reportTableCol.Format = "N2";
                reportTableCol.CanDisplay = true;// 报表如果设置显示，是否可见，取决于这个属性
                reportTableCol.IsShowChart = amountIsShowChart;
                reportTableCol.IsHeader = false;    //是否主表
                reportTableCol.OriginalTitle = reportTableCol.Title;
                reportTableCol.SqlSort = 0; // 报表默认是0，不可排序，1升序，2是降序
                reportTableCol.DataType = 1;
                reportTableCol.HideZeroValue = true;
                reportTableCol.ShowIndex = i;
                reportTableCol.OutputValue = "";
                if (!isPeriodGrouped)
                    reportTableCol.GroupOutputValue = "";
                cols.Add(reportTableCol);

                customerColCount++;
                reportTableCol = new ReportTableCol();
                i++;
                reportTableCol.ID = Guid.NewGuid();
                reportTableCol.Idparent = customerMainColId;
                reportTableCol.Title = "占用比例%";
                reportTableCol.FieldName = "OccupancyRate";
                reportTableCol.Format = "P";
                reportTableCol.Display = true;
                reportTableCol.FixedHeader = false; //是否固定表头
                reportTableCol.TotalSum = false; // 是否合计
                reportTableCol.CanSum = 6;//是否可以汇总 0:正常1：不可用
                reportTableCol.UserSort = true;//是否可排，默认否
                reportTableCol.Width = 120; // 宽
                reportTableCol.CanDisplay = true;// 报表如果设置显示，是否可见，取决于这个属性
                reportTableCol.IsHeader = false;    //是否主表
                reportTableCol.OriginalTitle = reportTableCol.Title;
                reportTableCol.SqlSort = 3; // 报表默认是0，不可排序，1升序，2是降序
                reportTableCol.DataType = 1;
                reportTableCol.HideZeroValue = true;
                reportTableCol.ShowIndex = i;
                // Occupancy is Amount divided by the TotalAmount parameter; a NULL total is
                // published as 0.01.
                reportTableCol.OutputValue = "=Fields!Amount.Value/(Parameters!TotalAmount.Value)";
                cols.Add(reportTableCol);

                customerColCount++;
                reportTableCol = new ReportTableCol();
                i++;
                reportTableCol.ID = Guid.NewGuid();
                reportTableCol.Idparent = customerMainColId;
                reportTableCol.Title = "累计金额";
                reportTableCol.FieldName = "CumulativeAmount";
                reportTableCol.Display = true;
                reportTableCol.FixedHeader = false; //是否固定表头
                reportTableCol.TotalSum = false; // 是否合计
                reportTableCol.CanSum = 6;//是否可以汇总 0:正常1：不可用
                reportTableCol.UserSort = false;//是否可排，默认否
                reportTableCol.Width = 120; // 宽
                reportTableCol.Format = "N2";
                reportTableCol.CanDisplay = true;// 报表如果设置显示，是否可见，取决于这个属性
                reportTableCol.IsHeader = false;    //是否主表
                reportTableCol.OriginalTitle = reportTableCol.Title;
                reportTableCol.SqlSort = 0; // 报表默认是0，不可排序，1升序，2是降序
                reportTableCol.DataType = 1;
                reportTableCol.HideZeroValue = true;
                reportTableCol.ShowIndex = i;
                // With period grouping each row already holds the balance accumulated to its
                // period end, so the row's own Amount is shown; otherwise a running sum is used.
                if (isPeriodGrouped)
                    reportTableCol.OutputValue = "=Fields!Amount" + ".Value";
                else
                    reportTableCol.OutputValue = "=RunningValue(Fields!Amount" + ".Value,Sum,Nothing)";
                cols.Add(reportTableCol);

                customerColCount++;
                reportTableCol = new ReportTableCol();
                i++;
                reportTableCol.ID = Guid.NewGuid();
                reportTableCol.Idparent = customerMainColId;
                reportTableCol.Title = "累计比例%";
                reportTableCol.FieldName = "CumulativeRate";
                reportTableCol.Format = "P";
                reportTableCol.Display = true;
                reportTableCol.FixedHeader = false; //是否固定表头
                reportTableCol.TotalSum = false; // 是否合计
                reportTableCol.CanSum = 6;//是否可以汇总 0:正常1：不可用
                reportTableCol.UserSort = false;//是否可排，默认否
                reportTableCol.Width = 120; // 宽
                reportTableCol.CanDisplay = true;// 报表如果设置显示，是否可见，取决于这个属性
                reportTableCol.IsHeader = false;    //是否主表
                reportTableCol.OriginalTitle = reportTableCol.Title;
                reportTableCol.SqlSort = 3; // 报表默认是0，不可排序，1升序，2是降序
                reportTableCol.DataType = 1;
                reportTableCol.HideZeroValue = true;
                reportTableCol.ShowIndex = i;
                // The cumulative rate is always the running sum divided by the TotalAmount
                // parameter, whatever the period grouping.
                reportTableCol.OutputValue = "=RunningValue(Fields!Amount.Value,Sum,Nothing)/(Parameters!TotalAmount.Value)";
                cols.Add(reportTableCol);
                #endregion
            }
            // Uses the same error code as the 40-value limit when the counter passes 255.
            if (customerColCount > 255) { throw new BusinessException("ST6061001"); }
            // Saves the generated columns for this user and report; the column set shown on the
            // next query comes from these records.
            reportService.AddCustomerTableCols(reportName, false, userId, cols, false);
        }

        /// <summary>
        /// Builds a comma-prefixed list of visible, displayable fields for each gathered group
        /// column. A bundle contributes all its visible children when any child matches, giving for
        /// example ",Warehouse,WarehouseCode".
        /// </summary>
        private string GetGroupBY()
        {
            string GroupSql = "";
            foreach (GroupColumnInfo groupcolumninfo in sqlContext.GroupColInfoCollection.GroupColumnInfos)
            {
                if (groupcolumninfo.Gather)
                {
                    foreach (ReportTableColumnInfo item in sqlContext.ColumnsInfoList)
                    {
                        if (item.IsBundle)
                        {
                            bool isBundle = false;
                            string strColumn = "";
                            foreach (ReportTableColumnInfo col in item.Childs)
                            {
                                if (groupcolumninfo.ColumnName == ((ReportTableCol)col).FieldName)
                                    isBundle = true;
                                if (((ReportTableCol)col).Display && ((ReportTableCol)col).CanDisplay)
                                {
                                    strColumn += "," + ((ReportTableCol)col).FieldName;
                                }
                            }

                            if (isBundle)
                            {
                                GroupSql += strColumn;
                            }
                        }
                        else if (groupcolumninfo.ColumnName == ((ReportTableCol)item).FieldName)
                        {
                            if (((ReportTableCol)item).Display && ((ReportTableCol)item).CanDisplay)
                            {
                                GroupSql += "," + ((ReportTableCol)item).FieldName;
                            }
                        }
                    }
                }

            }
            return GroupSql;
        }

        /// <summary>
        /// Builds the ORDER BY from the sort dictionary. Each key is bracket-quoted with ']'
        /// doubled, and the direction is desc only when the value is "desc" in any case;
        /// {Amount:"DESC ", Code:null} gives " order by [Amount] desc,[Code] asc".
        /// </summary>
        private string GetOrderBY()
        {
            string OrderSql = "";
            if (sqlContext.SortColumnDict != null && sqlContext.SortColumnDict.Count > 0)
            {
                List<string> orderSqlList = new List<string>();
                foreach (KeyValuePair<string, string> keyvalue in sqlContext.SortColumnDict)
                {
                    string direction = string.Equals((keyvalue.Value ?? "").Trim(), "desc", StringComparison.OrdinalIgnoreCase) ? "desc" : "asc";
                    orderSqlList.Add("[" + keyvalue.Key.Trim().Replace("]", "]]") + "] " + direction);
                }
                OrderSql += string.Join(",", orderSqlList.ToArray());
            }
            // With no sort columns a single space is returned, so concatenating the result never
            // adds an empty ORDER BY.
            return (OrderSql.Length > 0 ? " order by " : " ") + OrderSql;
        }

        /// <summary>
        /// Turns TotalAmountdt into report parameters and publishes the horizontal flags. It
        /// expects GetReportSql to have filled TotalAmountdt in this instance.
        /// </summary>
        protected override ReportQueryResult HandleReportQueryResult(ReportQueryResult result)
        {
            result.UserDefinedInfo = new UserDefinedInfo();
            if (TotalAmountdt.Rows.Count > 0)
            {
                // Column 0 becomes TotalAmount and column i becomes TotalAmount{i-1}: a row
                // (1500.256, 700, NULL) yields "1500.26" and "700.00", and TotalAmount1 is
                // omitted.
                for (int i = 0; i < TotalAmountdt.Rows[0].ItemArray.Length; i++)
                {
                    if (i == 0)
                    {
                        // A NULL grand total is published as "0.01", so the report's division in
                        // the rate columns has a non-zero divisor.
                        if (!(TotalAmountdt.Rows[0].ItemArray[0] is DBNull))
                            result.UserDefinedInfo.Add("TotalAmount", ((decimal)(TotalAmountdt.Rows[0].ItemArray[i])).ToString("0.00"));
                        else if (TotalAmountdt.Rows[0].ItemArray[0] is DBNull)
                            result.UserDefinedInfo.Add("TotalAmount", "0.01");
                    }
                    else
                    {
                        // The cast to decimal relies on SQL SUM over numeric columns returning
                        // decimals.
                        if (!(TotalAmountdt.Rows[0].ItemArray[i] is DBNull))
                            result.UserDefinedInfo.Add("TotalAmount" + (i - 1), ((decimal)(TotalAmountdt.Rows[0].ItemArray[i])).ToString("0.00"));
                    }
                }
            }
            string isHWareHouseStr = "";
            if (isHWareHouse)
            {
                isHWareHouseStr = "true";
            }
            else
            {
                isHWareHouseStr = "false";
            }
            string isHPeriodStr = "";
            if (isHPeriod)
            {
                isHPeriodStr = "true";
            }
            else
            {
                isHPeriodStr = "false";
            }
            string isHInventoryClassStr = "";
            if (isHInventoryClass)
            {
                isHInventoryClassStr = "true";
            }
            else
            {
                isHInventoryClassStr = "false";
            }
            // Publishes the warehouse, period and inventory-class flags as lowercase "true" or
            // "false" strings.
            result.UserDefinedInfo.Add("isHWareHouse", isHWareHouseStr);
            result.UserDefinedInfo.Add("isHPeriod", isHPeriodStr);
            result.UserDefinedInfo.Add("isHInventoryClass", isHInventoryClassStr);
            return result;
        }

        /// <summary>
        /// Empty because GetReportSql has already built the temp table; the returned placeholder
        /// SQL is not run here.
        /// </summary>
        protected override void CreateDataBaseTableByReportSql(string reportSql)
        {

        }

        /// <summary>
        /// Builds the SQL context before GetReportSql runs and sets gci and isPeriodGrouped, which
        /// decide the single-statement or per-period path.
        /// </summary>
        protected override SumReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {
            sqlContext = new SumReportSqlContextBuilder(c).GenerateReportSqlContext();
            sqlContext.FieldsAndLeftTablesMappingInfo = CapitalOccupancySumLeftJoin();
            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
            // SubUnit resolves to the ReportSubunitName alias, which GetReportSql joins whenever
            // framework joins exist.
            sqlContext.SpecialFields.Add("SubUnit", "ReportSubunitName.name");
            gci = sqlContext.GroupColInfoCollection.GetGroupInfoByColuName("period");
            if (gci != null)
            {
                isPeriodGrouped = true;
            }
            // Period is a placeholder that GetReportSql replaces with the per-row expression or a
            // literal period value.
            sqlContext.SpecialFields.Add("Period", " {periodfieldselect}");
            sqlContext.SpecialFields.Add("Batch", "isnull(Batch,'')");
            // The computed measure fields are hidden by default; pivot mode rebuilds this list in
            // GetReportSql.
            sqlContext.NoShowFields.Add("IDParentInventoryClass");
            sqlContext.NoShowFields.Add("totalAmount");
            sqlContext.NoShowFields.Add("CumulativeRate");
            sqlContext.NoShowFields.Add("CumulativeAmount");
            sqlContext.NoShowFields.Add("OccupancyRate");
            sqlContext.NoShowFields.Add("Amount");
            sqlContext.NoShowFields.Add("BaseQuantity");
            sqlContext.NoShowFields.Add("SubQuantity");
            return sqlContext as SumReportSqlContext;
        }

        /// <summary>
        /// Maps warehouse and inventory data permissions to the detail-table columns they filter
        /// on.
        /// </summary>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            Dictionary<string, string> dataAuthFieldMapping = new Dictionary<string, string>();
            //仓库档案
            dataAuthFieldMapping["WarehouseDTO"] = "RDRecord.idwarehouse";
            //存货档案
            dataAuthFieldMapping["InventoryDTO"] = "RDRecord.idinventory";
            return dataAuthFieldMapping;
        }

        /// <summary>
        /// 对应到CapitalOccupancySumLeftJoin
        /// </summary>
        /// <returns></returns>
        public Dictionary<string, Dictionary<string, string>> CapitalOccupancySumLeftJoin()
        {
            // Each entry maps an alias to its table, join kind, parent alias and join condition;
            // RDRecord is the root read with FROM, and the other aliases join onto it or onto
            // Inventory.
            Dictionary<string, Dictionary<string, string>> dic = new Dictionary<string, Dictionary<string, string>>();
            //出库单，客户销售订单部分
            dic["RDRecord"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDDetail", " from", "", "", "true");
            //仓库档案
            dic["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse  ", " inner join ", "RDRecord", "RDRecord.idwarehouse=Warehouse.id", "false");
            //存货档案
            dic["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory  ", " inner join ", "RDRecord", "RDRecord.IDInventory=Inventory.ID", "false");
            //存货分类
            dic["InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass  ", " left join ", "Inventory", "Inventory.idInventoryClass=InventoryClass.id", "false");
            //主计量单位
            dic["BaseUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " inner join ", "RDRecord", "RDRecord.idBaseUnit=BaseUnit.id", "false");
            // Brand is a subquery of enum items filtered by one fixed enum id and joined through
            // Inventory.productInfo.
            dic["Brand"] = ReportSqlBuilder.GetLeftTableMapping("(select ID,Code,Name from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37')  ", " left join ", "Inventory", "Inventory.productInfo = Brand.id", "false");
            //销售组织
            dic["RDRecord_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan  ", " left join ", "RDRecord", "RDRecord.idmarketingOrgan=RDRecord_MarketingOrgan.id", "false");
            return dic;
        }

        /// <summary>
        /// 获取资金占用表数据：替换sqlContext.DbTempTableName表数据
        /// </summary>
        /// <returns></returns>
        public DataTable GetOccupayData()
        {
            // Reads the intermediate table name stored by GetReportSql earlier in the same
            // session, so GetReportSql must have run first.
            UserSession session = SessionManager.getSession();
            string TableName = " select * from " + session["ST_CapitalOccupancyRpt"].ToString();
            //按D2表格查询特性，无法影响sqlContext.DbTempTableName
            DBSession dbsession = DBSessionFactory.getUserCtrlTranSession();
            // Returns the intermediate balances before pivoting or ranking, without the rowIndex
            // column.
            return dbsession.findDataTable(TableName);
        }
    }
}
