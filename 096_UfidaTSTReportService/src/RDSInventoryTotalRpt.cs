/*
 * Builds an inventory summary report of opening balances, receipts and dispatches from the
 * ST_SubsidiaryBook table by generating SQL Server text. The rows are stored in temp tables, and
 * the base engine receives only a placeholder query. InitReportSqlContext prepares the shared
 * sqlContext with joins and field mappings. GetReportSql reuses that context, swaps its mappings
 * for a movement SELECT, unions opening-balance SELECTs (one per period when grouped by period)
 * with it, and regroups the result into the report's temp table. GetFilterSqlDic and
 * GetQueryContextWhereSQL build filter lookups and drill conditions, and AddFilterOpe appends
 * disabled-inventory and expiry conditions to every WHERE text. Session entries written during the
 * query carry the period pair and the last drill filter to ExecuteAssociate.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Exceptions;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.ReportModel;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.DataStructure;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Sum;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.SCM.Base;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.FunctionEnableSetting.Interface;

namespace Ufida.T.ST.Report.Service
{
    /// <summary>
    /// 进销存汇总表
    /// </summary>
    /// <remarks>Represents the RDSInventoryTotalRpt report business handler</remarks>
    public class RDSInventoryTotalRpt : SumReportTemplateBase, IReportAssociate
    {
        /// <summary>
        /// Inventory column naming the reporting unit, set in InitReportSqlContext from
        /// SCMHelper.GetSubUnit (given DefaultUnit) and spliced into the ReportSubunitName and
        /// ReportSubunitPrice join conditions as inventory.{idUnit}.
        /// </summary>
        string idUnit;//换算单位
        /// <summary>
        /// Passed to SCMHelper.GetSubUnit; when that name comes back, the unit join reads
        /// inventory.idUnitByStock=ReportSubunitName.id.
        /// </summary>
        private string DefaultUnit = "idUnitByStock";
        //数量显示位数
        private int QuantityPrecision = BusinessContext.Current.AccountInfo.QuantityPrecision;
        /// <summary>
        /// Price display option; GetPriceMode overwrites the "Inventory" start value before the
        /// only comparison, and only the value "1" changes behaviour, by dropping the warehouse
        /// condition in GetQueryContextWhereSQL.
        /// </summary>
        private string priceMode = "Inventory";
        /// <summary>
        /// AccountInfo服务接口
        /// </summary>
        private AccountInfo accountInfo;

        #region ReportSqlResult GetReportSql(ReportSqlResult sqlResult)
        /// <summary>
        /// Runs the report query itself instead of returning it. Opening-balance SELECTs and one
        /// movement SELECT are joined with Union All and written with SELECT INTO to a staging
        /// table. They are then regrouped into DbTempTableName, and the literal "select 1" is
        /// returned. Both tables are dropped and rebuilt, so each call replaces the previous
        /// result.
        /// </summary>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            string wheresql = "";
            string timewheresql = "";
            string receiveVoucherWhereSql = "";
            // BeGather is true only when the Period column is grouped with Gather set; it turns on
            // per-period opening SELECTs, the Period output column and accountyear,accountperiod
            // grouping throughout the method.
            GroupColumnInfo group = sqlContext.GroupColInfoCollection.GetGroupInfo("Period");
            bool BeGather = false;
            if (group != null)
            {
                BeGather = group.Gather;
            }
            bool IsSearchReceiveVoucher = false;
            // The receive-voucher range applies when either bound value is non-empty; the SQL uses
            // the display texts BeginText and EndText, each added only if present, so a one-sided
            // range gives a single >= or <= condition.
            if (sqlContext.SearchPlanInfo != null && sqlContext.SearchPlanInfo.SearchPlanItems["Individual.ReceiveVoucherCode"] != null)
            {
                if (sqlContext.SearchPlanInfo.SearchPlanItems["Individual.ReceiveVoucherCode"].BeginValue != "" || sqlContext.SearchPlanInfo.SearchPlanItems["Individual.ReceiveVoucherCode"].EndValue != "")
                {
                    IsSearchReceiveVoucher = true;
                    // Single quotes are doubled so the text stays inside its SQL string literal;
                    // the result feeds the individualID IN subquery appended to both the opening
                    // and movement SELECTs.
                    receiveVoucherWhereSql += string.IsNullOrEmpty(sqlContext.SearchPlanInfo.SearchPlanItems["Individual.ReceiveVoucherCode"].BeginText) ? "" : " and ReceiveVoucherCode>='" + sqlContext.SearchPlanInfo.SearchPlanItems["Individual.ReceiveVoucherCode"].BeginText.Replace("'", "''") + "' ";
                    receiveVoucherWhereSql += string.IsNullOrEmpty(sqlContext.SearchPlanInfo.SearchPlanItems["Individual.ReceiveVoucherCode"].EndText) ? "" : "and ReceiveVoucherCode<='" + sqlContext.SearchPlanInfo.SearchPlanItems["Individual.ReceiveVoucherCode"].EndText.Replace("'", "''") + "' ";
                }
            }

            //对启用了多市场或加盟商的账套不显示固定市场或加盟商的信息
            accountInfo = ServiceFactory.getService(typeof(AccountInfo)) as AccountInfo;
            AccountInfoDTO multiMarketing = accountInfo.GetAccountInfo("APP", "IsMultiMarketing");
            AccountInfoDTO IdFranchisor = accountInfo.GetAccountInfo("APP", "APP_Chanjet_Franchise");
            // Accounts with multiple markets or the franchise option turned on get the
            // marketing-organ filter and an extra adjust-cost-voucher copy of every SELECT below.
            bool IsAccSpecialized = (multiMarketing.Value == "1" || IdFranchisor.Value == "1") ? true : false;
            //进销存报表将会计期间改成了业务日期，电子账本的业务日期实际上只是由会计年度和会计期间组成的字符串，并不存在日期对象。
            //因此这里依旧要去取会计期间信息，根据会计年度和期间得到日期范围
            PeriodDTO dtoBegin = new PeriodDTO();
            PeriodDTO dtoEnd = new PeriodDTO();
            // The default range runs from the account's first to its last period; the branches
            // below narrow it from the full-view query string or from the Period search item.
            dtoBegin = accountInfo.GetFirstPeriodInfo();
            dtoEnd = accountInfo.GetLastPeriodInfo();

            UserSession session = SessionManager.getSession();
            // Clears the period pair left by an earlier run. It is written again only in the
            // full-view branch, and ExecuteAssociate reads a session entry named by its
            // SourceReportName parameter as a two-element string array.
            session.removeAttribute("ST_RDSInventoryTotalRpt");

            IFunctionEnable adjustPriceConfig = ServiceFactory.getService(typeof(IFunctionEnable)) as IFunctionEnable;
            AccountInfoDTO StdIERPConfig = accountInfo.GetAccountInfo("SM", "StdIERP");//标准进销存
            AccountInfoDTO stockConfig = accountInfo.GetAccountInfo("SM", "Stock");//销售库存启用
            AccInformationDTO adjustPriceConfigDTO = new AccInformationDTO();
            string adjustpricevalue = "";
            // Enable-period info comes from the Stock option when it is on, otherwise from
            // StdIERP; with neither on, the newly created AccInformationDTO is used.
            if (stockConfig.Value == "1")
            {
                adjustPriceConfigDTO = adjustPriceConfig.GetAccountInfo("SM", "Stock");
            }
            else if (StdIERPConfig.Value == "1")
            {
                adjustPriceConfigDTO = adjustPriceConfig.GetAccountInfo("SM", "StdIERP");
            }
            // The day before the enable period begins, at 00:00:00. Rows with accountperiod 0
            // stamped with exactly this VoucherDate are counted in every opening-balance SELECT.
            // For an enable period starting on the first of a month, this is the last day of the
            // previous month.
            DateTime enablePeriodbeginDate = adjustPriceConfigDTO.EnablePeriod.BeginDate.AddDays(-1);
            adjustpricevalue = enablePeriodbeginDate.ToString("yyyy-MM-dd 00:00:00");
            // In full-view mode the begDate and endDate query parameters narrow the period range.
            // A date strictly inside the account's span is mapped to its period by
            // GetManageFullViewPeriod. A begDate at or after the last period's end, or an endDate
            // at or before the first period's start, sets both years to 1000.
            if (STSqlHelper.GetManageFullViewArgu(sqlContext))
            {
                if (!string.IsNullOrEmpty(sqlContext.QueryString["begDate"]) && !string.IsNullOrEmpty(sqlContext.QueryString["endDate"]))
                {
                    if (Convert.ToDateTime(sqlContext.QueryString["begDate"]) >= dtoEnd.DEnd)
                    {
                        // Setting both years to 1000 marks the requested range as lying outside
                        // the account's periods; the same marker is used in the other two
                        // branches.
                        dtoEnd.ICurrentYear = dtoBegin.ICurrentYear = 1000;
                    }
                    else if (Convert.ToDateTime(sqlContext.QueryString["begDate"].ToString()) > dtoBegin.DBegin && Convert.ToDateTime(sqlContext.QueryString["begDate"].ToString()) < dtoEnd.DEnd)
                    {
                        STSqlHelper.GetManageFullViewPeriod(sqlContext.QueryString["begDate"].ToString(), ref dtoBegin);
                    }

                    if (Convert.ToDateTime(sqlContext.QueryString["endDate"]) <= dtoBegin.DBegin)
                    {
                        dtoEnd.ICurrentYear = dtoBegin.ICurrentYear = 1000;
                    }
                    else if (Convert.ToDateTime(sqlContext.QueryString["endDate"]) < dtoEnd.DEnd && Convert.ToDateTime(sqlContext.QueryString["endDate"]) > dtoBegin.DBegin)
                    {
                        STSqlHelper.GetManageFullViewPeriod(sqlContext.QueryString["endDate"].ToString(), ref dtoEnd);
                    }
                }
                else if (!string.IsNullOrEmpty(sqlContext.QueryString["begDate"]) && string.IsNullOrEmpty(sqlContext.QueryString["endDate"]))
                {
                    if (Convert.ToDateTime(sqlContext.QueryString["begDate"]) >= dtoEnd.DEnd)
                    {
                        dtoBegin.ICurrentYear = dtoEnd.ICurrentYear = 1000;
                    }
                    else if (Convert.ToDateTime(sqlContext.QueryString["begDate"].ToString()) > dtoBegin.DBegin && Convert.ToDateTime(sqlContext.QueryString["begDate"].ToString()) < dtoEnd.DEnd)
                    {
                        STSqlHelper.GetManageFullViewPeriod(sqlContext.QueryString["begDate"].ToString(), ref dtoBegin);
                    }
                }
                else if (string.IsNullOrEmpty(sqlContext.QueryString["begDate"]) && !string.IsNullOrEmpty(sqlContext.QueryString["endDate"]))
                {
                    if (Convert.ToDateTime(sqlContext.QueryString["endDate"]) <= dtoBegin.DBegin)
                    {
                        dtoEnd.ICurrentYear = dtoBegin.ICurrentYear = 1000;
                    }
                    else if (Convert.ToDateTime(sqlContext.QueryString["endDate"]) < dtoEnd.DEnd && Convert.ToDateTime(sqlContext.QueryString["endDate"]) > dtoBegin.DBegin)
                    {
                        STSqlHelper.GetManageFullViewPeriod(sqlContext.QueryString["endDate"].ToString(), ref dtoEnd);
                    }
                }
                // The three-argument overload runs after the query-string adjustments, and the
                // resulting pair is stored as strings under the key cleared above.
                STSqlHelper.GetManageFullViewPeriod(sqlContext, ref dtoBegin, ref dtoEnd);
                session["ST_RDSInventoryTotalRpt"] = new string[] { dtoBegin.ToString(), dtoEnd.ToString() };
            }
            else if (sqlContext.SearchPlanInfo.SearchPlanItems["Period"] != null)
            {
                // Period search values have the form year.period: "Y.3" splits into year Y and
                // period 3, which GetPeriodInfo turns into the period DTO; an empty side keeps the
                // first or last period.
                string[] begin = sqlContext.SearchPlanInfo.SearchPlanItems["Period"].BeginValue.Split('.');
                string[] end = sqlContext.SearchPlanInfo.SearchPlanItems["Period"].EndValue.Split('.');
                if (sqlContext.SearchPlanInfo.SearchPlanItems["Period"].BeginValue != null && sqlContext.SearchPlanInfo.SearchPlanItems["Period"].BeginValue.Length != 0)
                {
                    accountInfo.GetPeriodInfo(Convert.ToInt32(begin[0]), Convert.ToInt32(begin[1]), ref dtoBegin);
                }
                if (sqlContext.SearchPlanInfo.SearchPlanItems["Period"].EndValue != null && sqlContext.SearchPlanInfo.SearchPlanItems["Period"].EndValue.Length != 0)
                {
                    accountInfo.GetPeriodInfo(Convert.ToInt32(end[0]), Convert.ToInt32(end[1]), ref dtoEnd);
                }
            }
            PeriodDTO firstPeriod = accountInfo.GetFirstPeriodInfo();
            SearchPlanItemCollection info = sqlContext.SearchPlanInfo.SearchPlanItems;
            DateTime beginDate, endDate;
            // With VoucherDate selected, an empty lower bound falls back to the first period's
            // start and an empty upper bound to dtoEnd's end date; otherwise both dates come from
            // the period range.
            if (info["VoucherDate"] != null && info["VoucherDate"].Selected)
            {
                if (info["VoucherDate"].BeginValue != "")
                {
                    beginDate = Convert.ToDateTime(info["VoucherDate"].BeginValue);
                }
                else
                {
                    beginDate = firstPeriod.DBegin;
                }
                if (info["VoucherDate"].EndValue != "")
                {
                    endDate = Convert.ToDateTime(info["VoucherDate"].EndValue);
                }
                else
                {
                    endDate = dtoEnd.EndDate;
                }
            }
            else
            {
                beginDate = dtoBegin.DBegin;
                endDate = dtoEnd.EndDate;
            }
            // Period code as a decimal, year plus period in hundredths: period 3 of year Y gives
            // Y.03, formatted with two decimals. Comparing accountyear+0.01*accountperiod against
            // it in SQL keeps rows from the account's first period onward.
            decimal beginFirstPeriod = firstPeriod.ICurrentYear + 0.01M * firstPeriod.IID;
            if (STSqlHelper.GetManageFullViewArgu(sqlContext))
            {
                // Full-view mode adds that first-period lower bound to the VoucherDate window;
                // otherwise only the date window applies.
                timewheresql = " and (RDDetail.VoucherDate <= '" + ReportDateHelper.GetEndDate(endDate) + "' and RDDetail.VoucherDate >= '" + ReportDateHelper.GetBeginDate(beginDate) + "' and  accountyear+0.01*accountperiod>=" + beginFirstPeriod.ToString("####.00") + ")";
            }
            else
            {
                timewheresql = " and RDDetail.VoucherDate <= '" + ReportDateHelper.GetEndDate(endDate) + "' and RDDetail.VoucherDate >= '" + ReportDateHelper.GetBeginDate(beginDate) + "'   ";
            }
            wheresql += STAuthHelper.GetRDSInventoryTotalAuth();
            // sb is a composite-format template filled once per opening SELECT below. {0} receives
            // a period literal when BeGather is set, and {1} receives an extra WHERE fragment. A
            // constant 1 serves as eap_detailuniqueid.
            StringBuilder sb = new StringBuilder("SELECT 1 AS eap_detailuniqueid,");
            if (BeGather)
            {
                // The comma after Period is added only when a select list follows, keeping the
                // SELECT syntax valid.
                if (sqlResult.SelectSql == null || sqlResult.SelectSql.Length == 0)
                {
                    sb.Append("{0} Period ");
                }
                else
                {
                    sb.Append("{0} Period,");
                }
            }
            StringBuilder joinPartSb = new StringBuilder();
            string IdmarketingOrganSQL = "";
            if (STSqlHelper.GetManageFullViewArgu(sqlContext))
            {
                // Conditions shaped (IdCustomerType=...) become 1=1; the lazy match stops at the
                // first closing parenthesis, so "(IdCustomerType=5)" turns into " 1=1 ".
                Regex p1 = new Regex(@"\(IdCustomerType=(.*?)\)", RegexOptions.IgnoreCase);
                if (IsAccSpecialized)
                {
                    //列表的魔术表头全视野特殊处理，将隐式市场放在单据里的概念改成后面左连表的一个隐形字段
                    IdmarketingOrganSQL = STSqlHelper.GetChildMarketingOrganSql("RDRecord.IdmarketingOrgan", "", sqlContext.SearchPlanInfo);
                    // In full view the organ condition is widened: "AND RDRecord.IdmarketingOrgan
                    // ..." becomes "AND (RDRecord.IdmarketingOrgan ... or
                    // RDRecord.IdmarketingOrgan is null)", so rows without an organ also pass.
                    sqlResult.WhereSql = sqlResult.WhereSql + IdmarketingOrganSQL.Replace("AND RDRecord.IdmarketingOrgan", "AND (RDRecord.IdmarketingOrgan") + " or RDRecord.IdmarketingOrgan is null) ";
                }
                sqlResult.WhereSql = p1.Replace(sqlResult.WhereSql, " 1=1 ");
            }
            else if (IsAccSpecialized)
            {
                IdmarketingOrganSQL = STSqlHelper.GetChildMarketingOrganSql("RDRecord.IdmarketingOrgan", "", sqlContext.SearchPlanInfo);
                sqlResult.WhereSql += IdmarketingOrganSQL;
            }
            sb.Append(sqlResult.SelectSql);
            // Each join is added only if the interpreter has not already brought in that alias.
            // The FROM clause on ST_SubsidiaryBook aliased RDDetail is supplied here when absent.
            // RDRecord is joined only when the WHERE text refers to it.
            if (!((ReportSqlContext)sqlContext).CurrentLeftTablesCollection.ContainsKey("RDDetail"))
            {
                sqlResult.JoinSql = sqlResult.JoinSql + " from ST_SubsidiaryBook RDDetail ";
            }
            if (!((ReportSqlContext)sqlContext).CurrentLeftTablesCollection.ContainsKey("RDRecord") && sqlResult.WhereSql.Contains("RDRecord"))
            {
                sqlResult.JoinSql = sqlResult.JoinSql + " Left join  ST_RDRecord as RDRecord ON RDDetail.voucherID=RDRecord.id";
            }
            if (!((ReportSqlContext)sqlContext).CurrentLeftTablesCollection.ContainsKey("Inventory"))
            {
                sqlResult.JoinSql = sqlResult.JoinSql + " Left join  AA_Inventory as Inventory ON RDDetail.idinventory=Inventory.id";
            }
            if (!((ReportSqlContext)sqlContext).CurrentLeftTablesCollection.ContainsKey("Warehouse"))
            {
                sqlResult.JoinSql = sqlResult.JoinSql + "  Left  JOIN AA_Warehouse Warehouse ON RDDetail.idwarehouse=Warehouse.id";
            }

            sb.Append(sqlResult.JoinSql);
            // The join text is kept so the movement SELECT uses the same tables and aliases as the
            // opening one.
            joinPartSb.Append(sqlResult.JoinSql);

            sqlResult.WhereSql = AddFilterOpe(sqlResult.WhereSql);
            // {1} sits after the report WHERE and before the authorisation filter, so each opening
            // SELECT can add its own date conditions there.
            sb.Append(sqlResult.WhereSql + " {1} " + wheresql);
            if (IsSearchReceiveVoucher)
            {
                sb.Append("and individualID in  (select distinct receiveVoucherDetailID from ST_RDRecord_b where 1=1 " + receiveVoucherWhereSql + ")");
            }
            sb.Append(sqlResult.DataAuthSql);
            sb.Append(" group by ");
            // With BeGather the rows are grouped by accountyear and accountperiod ahead of the
            // report's own grouping columns; an empty report grouping leaves only those two.
            if (BeGather)
            {
                if (sqlResult.GroupBySql.Length != 0)
                {
                    sb.Append("accountyear,accountperiod,").Append(sqlResult.GroupBySql);
                }
                else
                {
                    sb.Append("accountyear,accountperiod");
                }
            }
            else
            {
                sb.Append(sqlResult.GroupBySql);
            }
            StringBuilder sb2 = new StringBuilder("SELECT 1 AS eap_detailuniqueid,");
            // The context's field mappings are replaced by the movement set: opening and balance
            // columns become 0, receipts come from the In columns and dispatches from the Out
            // columns. The interpreter is then rerun to produce sqlResult2.
            sqlContext.SpecialFields = new Dictionary<string, string>();
            sqlContext.SpecialFields.Add("BeginBaseQuantity", "0");
            sqlContext.SpecialFields.Add("BeginSubQuantity", "0");
            sqlContext.SpecialFields.Add("BeginAmount", "0");
            sqlContext.SpecialFields.Add("BeginPrice", "0");
            sqlContext.SpecialFields.Add("BeginSubPrice", "0");
            sqlContext.SpecialFields.Add("ArrivalBaseQuantity", "ISNULL(InQuantity,0)");
            sqlContext.SpecialFields.Add("ArrivalSubQuantity", SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "RDDetail.idbaseunit", "RDDetail.InQuantity", "RDDetail.InSubQuantity"));
            sqlContext.SpecialFields.Add("ArrivalAmount", "ISNULL(InAmount,0)");
            sqlContext.SpecialFields.Add("ArrivalPrice", "0");
            sqlContext.SpecialFields.Add("ArrivalSubPrice", "0");
            sqlContext.SpecialFields.Add("DispatchBaseQuantity", "ISNULL(OutQuantity,0)");
            sqlContext.SpecialFields.Add("DispatchSubQuantity", SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "RDDetail.idbaseunit", "RDDetail.OutQuantity", "RDDetail.OutSubQuantity"));
            sqlContext.SpecialFields.Add("DispatchAmount", "ISNULL(OutAmount,0)");
            sqlContext.SpecialFields.Add("DispatchPrice", "0");
            sqlContext.SpecialFields.Add("DispatchSubPrice", "0");
            sqlContext.SpecialFields.Add("IDParentInventoryClass", "Inventory.IDInventoryClass");
            sqlContext.SpecialFields.Add("BaseQuantity", "0");
            sqlContext.SpecialFields.Add("SubQuantity", "0");
            sqlContext.SpecialFields.Add("Amount", "0");
            sqlContext.SpecialFields.Add("Price", "0");
            sqlContext.SpecialFields.Add("SubPrice", "0");
            sqlContext.SpecialFields.Add("SaleOrderCode", "ISNULL(RDDetail.SaleOrderCode,'')");
            sqlContext.NoShowFields.Add("Period");
            sqlContext.SpecialFields.Add("InventoryBarCode", "ISNULL(RDRecord_b.InvBarCode,'')");
            sqlContext.SpecialFields.Add("SubUnit", "ReportSubunitName.name");
            ReportSqlResult sqlResult2 = ReportSqlInterpreterFactory<SumReportSqlContext>.GetReportSqlResult(sqlContext);
            // In the movement SELECT, Period is computed from each row's own year and period,
            // while the opening SELECTs receive it as a fixed literal per period.
            if (BeGather)
            {
                if (sqlResult2.SelectSql == null || sqlResult2.SelectSql.Length == 0)
                {
                    sb2.Append("accountyear+0.01*accountperiod Period ");
                }
                else
                {
                    sb2.Append("accountyear+0.01*accountperiod Period,");
                }
            }

            sb2.Append(sqlResult2.SelectSql).Append(" " + joinPartSb.ToString());
            // The same organ widening and IdCustomerType removal as for the opening SELECT are
            // applied, since the two texts come from separate interpreter runs. In the other
            // branch IdmarketingOrganSQL is empty unless IsAccSpecialized, so the append then adds
            // nothing.
            if (STSqlHelper.GetManageFullViewArgu(sqlContext))
            {
                if (IdmarketingOrganSQL != "")
                {
                    sqlResult2.WhereSql = sqlResult2.WhereSql + IdmarketingOrganSQL.Replace("AND RDRecord.IdmarketingOrgan", "AND (RDRecord.IdmarketingOrgan") + " or RDRecord.IdmarketingOrgan is null) ";
                }
                Regex p1 = new Regex(@"\(IdCustomerType=(.*?)\)", RegexOptions.IgnoreCase);
                sqlResult2.WhereSql = p1.Replace(sqlResult2.WhereSql, " 1=1 ");
            }
            else
            {
                sqlResult2.WhereSql += IdmarketingOrganSQL;
            }
            sqlResult2.WhereSql = AddFilterOpe(sqlResult2.WhereSql);
            // Here the template has a single {0} for the extra WHERE fragment; it is filled at the
            // end with the non-zero-period and date conditions.
            sb2.Append(sqlResult2.WhereSql + " {0} " + wheresql);
            if (IsSearchReceiveVoucher)
            {
                sb2.Append("and individualID in  (select distinct receiveVoucherDetailID from ST_RDRecord_b where 1=1 " + receiveVoucherWhereSql + ")");
            }
            sb2.Append(sqlResult2.DataAuthSql);
            sb2.Append(" group by ");
            if (BeGather)
            {
                // Grouping uses the first result's GroupBySql, so both halves of the union group
                // by the same columns.
                if (sqlResult.GroupBySql.Length != 0)
                {
                    sb2.Append("accountyear,accountperiod," + sqlResult.GroupBySql);
                }
                else
                {
                    sb2.Append("accountyear,accountperiod");
                }
            }
            else
            {
                sb2.Append(sqlResult.GroupBySql);
            }
            #region 20140507 功能优化 无余额 余额计算过滤掉汇总为0的记录
            // Drops groups whose receipts and dispatches all sum to zero, so the movement part
            // returns only rows with some activity.
            sb2.Append(
    @" having(sum(isNull(InQuantity,0))<>  CAST(0.00 as numeric(28,8)) or sum(isNull(inSubQuantity,0))<>  CAST(0.00 as numeric(28,8)) or sum(isNull(inAmount,0))<>  CAST(0.00 as numeric(28,8)) or sum(isNull(OutQuantity,0))<>  CAST(0.00 as numeric(28,8))or sum(isNull(outSubQuantity,0))<>  CAST(0.00 as numeric(28,8))or sum(isNull(outAmount,0))<>  CAST(0.00 as numeric(28,8))) ");
            #endregion

            PeriodDTO firstTime = new PeriodDTO();
            // firstTime starts at dtoBegin and is advanced with GetNextPeriodInfo in the loop
            // below.
            firstTime = dtoBegin;
            StringBuilder unionSb = new StringBuilder();
            if (BeGather)
            {
                // One opening-balance SELECT is emitted per period from dtoBegin to dtoEnd
                // inclusive, compared as year+0.01*period, and the loop also stops when no next
                // period exists. Each SELECT takes rows before that period or before beginDate,
                // but not before the first period, plus the accountperiod 0 rows of the enable
                // day.
                while (dtoEnd.ICurrentYear + 0.01 * dtoEnd.IID >= firstTime.ICurrentYear + 0.01 * firstTime.IID)
                {
                    // The period literal uses the last two characters of "0"+IID: period 3 gives
                    // "03", and period 12 gives "012" and then "12". The string therefore compares
                    // as year.03 or year.12 against accountyear+0.01*accountperiod.
                    string adjustPriceWhereSql = " and ((accountperiod=0 and RDDetail.VoucherDate = '" + adjustpricevalue + "') or ((accountyear+0.01*accountperiod<'" + firstTime.ICurrentYear + "." + ("0" + firstTime.IID).ToString().Substring(("0" + firstTime.IID).ToString().Length - 2, 2) + "' or RDDetail.VoucherDate < '" + ReportDateHelper.GetBeginDate(beginDate) + "')  and accountyear+0.01*accountperiod>=" + beginFirstPeriod.ToString("####.00") + "))";
                    StringBuilder adjustPriceWarehouseSet = new StringBuilder();
                    if (IsAccSpecialized)
                    {
                        adjustPriceWarehouseSet = new StringBuilder();
                        // The adjust-cost copy is the same opening SELECT with the record and
                        // record-line tables renamed to the adjust-cost voucher tables; it is
                        // unioned right after the main opening SELECT for the same period.
                        adjustPriceWarehouseSet.AppendFormat(sb.ToString(), " '" + firstTime.ICurrentYear + "." + (("0" + firstTime.IID).ToString().Substring((("0" + firstTime.IID).ToString().Length) - 2, 2) + "' "), adjustPriceWhereSql);
                        adjustPriceWarehouseSet.Append(" having (sum( isnull(InQuantity,0)-isnull(OutQuantity,0) )<>  CAST(0.00 as numeric(28,8)) or sum( isnull(inSubQuantity,0)-isnull(outSubQuantity,0) )<>  CAST(0.00 as numeric(28,8))  or sum( isnull(inAmount,0)-isnull(outAmount,0) )<>  CAST(0.00 as numeric(28,8)) ) ");//无余额表期初数量金额不能为0
                        //任何报表使用升级表都需要做替换，除了生产情况报表，其它报表替换时尽可能不替换虚拟单据，但用户修改表结构时需要替换
                        adjustPriceWarehouseSet = adjustPriceWarehouseSet.Replace("ST_RDRecord_b", "ST_AdjustCostVoucher_b").Replace("ST_RDRecord", "ST_AdjustCostVoucher");
                    }
                    unionSb.AppendFormat(sb.ToString(), " '" + firstTime.ICurrentYear + "." + (("0" + firstTime.IID).ToString().Substring((("0" + firstTime.IID).ToString().Length) - 2, 2)) + "' ", adjustPriceWhereSql);
                    // Keeps only groups whose net in minus out quantity, sub quantity or amount is
                    // non-zero, so items without an opening balance yield no opening row.
                    unionSb.Append(" having (sum( isnull(InQuantity,0)-isnull(OutQuantity,0) )<>  CAST(0.00 as numeric(28,8)) or sum( isnull(inSubQuantity,0)-isnull(outSubQuantity,0) )<>  CAST(0.00 as numeric(28,8))  or sum( isnull(inAmount,0)-isnull(outAmount,0) )<>  CAST(0.00 as numeric(28,8)) ) ");//无余额表期初数量金额不能为0
                    if (IsAccSpecialized)
                    {
                        unionSb.Append(" Union All " + adjustPriceWarehouseSet.ToString());//适应重构的无发余额表发生调价单不能调价的问题
                    }
                    // Every opening part ends in Union All, which the movement SELECT appended
                    // after the loop completes.
                    unionSb.Append(" Union All ");
                    firstTime = accountInfo.GetNextPeriodInfo(firstTime);
                    if (firstTime == null)
                    {
                        break;
                    }
                }
            }
            else
            {
                // Without period grouping, one opening SELECT covers everything dated before
                // beginDate. sb then has no {0}, so AppendFormat ignores the period literal
                // argument.
                string adjustPriceWhereSql = " and ((accountperiod=0 and RDDetail.VoucherDate = '" + adjustpricevalue + "') or (RDDetail.VoucherDate < '" + ReportDateHelper.GetBeginDate(beginDate) + "'  and accountyear+0.01*accountperiod>=" + beginFirstPeriod.ToString("####.00") + "))";
                StringBuilder adjustPriceWarehouseSet = new StringBuilder();
                if (IsAccSpecialized)
                {
                    adjustPriceWarehouseSet = new StringBuilder();
                    adjustPriceWarehouseSet.AppendFormat(sb.ToString(), " '" + firstTime.ICurrentYear + "." + (("0" + firstTime.IID).ToString().Substring((("0" + firstTime.IID).ToString().Length) - 2, 2) + "' "), adjustPriceWhereSql);
                    adjustPriceWarehouseSet.Append(" having (sum( isnull(InQuantity,0)-isnull(OutQuantity,0) )<>  CAST(0.00 as numeric(28,8)) or sum( isnull(inSubQuantity,0)-isnull(outSubQuantity,0) )<>  CAST(0.00 as numeric(28,8))  or sum( isnull(inAmount,0)-isnull(outAmount,0) )<>  CAST(0.00 as numeric(28,8)) ) ");//无余额表期初数量金额不能为0
                    adjustPriceWarehouseSet = adjustPriceWarehouseSet.Replace("ST_RDRecord_b", "ST_AdjustCostVoucher_b").Replace("ST_RDRecord", "ST_AdjustCostVoucher");//任何报表使用升级表都需要做替换，除了生产情况报表，其它报表替换时尽可能不替换虚拟单据，但用户修改表结构时需要替换
                }
                unionSb.AppendFormat(sb.ToString(), " '" + firstTime.ICurrentYear + "." + (("0" + firstTime.IID).ToString().Substring((("0" + firstTime.IID).ToString().Length) - 2, 2)) + "' ", adjustPriceWhereSql);
                unionSb.Append(" having (sum( isnull(InQuantity,0)-isnull(OutQuantity,0) )<>  CAST(0.00 as numeric(28,8)) or sum( isnull(inSubQuantity,0)-isnull(outSubQuantity,0) )<>  CAST(0.00 as numeric(28,8))  or sum( isnull(inAmount,0)-isnull(outAmount,0) )<>  CAST(0.00 as numeric(28,8)) ) ");//无余额表期初数量金额不能为0
                if (IsAccSpecialized)
                {
                    unionSb.Append(" Union All " + adjustPriceWarehouseSet.ToString());
                }
                unionSb.Append(" Union All ");
            }

            StringBuilder adjustPriceWarehouseSet2 = new StringBuilder();
            if (IsAccSpecialized)
            {
                // Movement rows are those with a non-zero accountperiod inside the date window;
                // the accountperiod 0 rows are left to the opening SELECTs.
                adjustPriceWarehouseSet2.AppendFormat(sb2.ToString(), " and (accountperiod>0 or accountperiod<0) " + timewheresql);//非科目核算调价单日期改为业务日期，需要统一按业务日期过滤
                adjustPriceWarehouseSet2 = adjustPriceWarehouseSet2.Replace("ST_RDRecord_b", "ST_AdjustCostVoucher_b").Replace("ST_RDRecord", "ST_AdjustCostVoucher");
            }
            unionSb.AppendFormat(sb2.ToString(), " and (accountperiod>0 or accountperiod<0) " + timewheresql);
            if (IsAccSpecialized)
            {
                unionSb.Append(" Union All " + adjustPriceWarehouseSet2.ToString());
            }
            // The placeholder is filled with the inventory and warehouse filter-search conditions,
            // and this also refreshes the drill-down filter kept in the user's session.
            unionSb = unionSb.Replace("$_WhereSqlForFilter$", GetQueryContextWhereSQL(queryContext.FilterContext));
            Ufida.T.EAP.Dal.DBSession sessionTemp = Ufida.T.EAP.Dal.DBSessionFactory.getUserCtrlTranSession();
            // The staging table is the report's temp table name prefixed with TEMP_0_ST_. Both
            // tables are dropped when they exist as user tables, so a rerun starts from scratch.
            string tempTableName = "TEMP_0_ST_" + ((ReportSqlContext)sqlContext).DbTempTableName;
            //UAP在查询时会先新建一个临时表
            sessionTemp.execute(" if exists (select name from sysobjects where id = object_id(N'" + tempTableName + "') and OBJECTPROPERTY(id, N'IsUserTable') = 1)" + "begin truncate table " + tempTableName + ";" + "drop table " + tempTableName + " end");
            sessionTemp = Ufida.T.EAP.Dal.DBSessionFactory.getUserCtrlTranSession();
            sessionTemp.execute(" if exists (select name from sysobjects where id = object_id(N'" + ((ReportSqlContext)sqlContext).DbTempTableName + "') and OBJECTPROPERTY(id, N'IsUserTable') = 1)" + "begin truncate table " + ((ReportSqlContext)sqlContext).DbTempTableName + ";" + "drop table " + ((ReportSqlContext)sqlContext).DbTempTableName + " end");
            sessionTemp = Ufida.T.EAP.Dal.DBSessionFactory.getUserCtrlTranSession();
            // SELECT INTO creates the staging table from the union's columns. It must run after
            // the drops above, because it fails when the table already exists.
            sessionTemp.execute(" select * into " + tempTableName + " from (" + unionSb.ToString() + ") temptable ");

            sessionTemp = Ufida.T.EAP.Dal.DBSessionFactory.getUserCtrlTranSession();

            ((ReportSqlContext)sqlContext).SpecialFields.Clear();
            if (BeGather)
            {
                ((ReportSqlContext)sqlContext).NoShowFields.Clear();
                ((ReportSqlContext)sqlContext).SpecialFields.Add("Period", "Period");
            }

            // The context is converted to an account-report context, whose interpreter yields the
            // SELECT list and GROUP BY used to regroup the staging rows. The final SELECT INTO
            // numbers them with an identity rowIndex starting at 1.
            AccountReportSqlContext newSqlContext = SqlContextConvert<SumReportSqlContext, AccountReportSqlContext>.Convert(sqlContext);
            ReportSqlResult SqlResult = ReportSqlInterpreterFactory<AccountReportSqlContext>.GetReportSqlResult(newSqlContext);

            sessionTemp.execute("Select rowIndex=Identity(int,1,1)," + SqlResult.SelectSql + " into " + ((ReportSqlContext)sqlContext).DbTempTableName + " from " +
                tempTableName + " Group By " + SqlResult.GroupBySql);
            // The caller gets only a placeholder query; the data is already in DbTempTableName.
            return "select 1";
        }
        #endregion

        /// <summary>
        /// Left empty: the result table is created and filled inside GetReportSql.
        /// </summary>
        protected override void CreateDataBaseTableByReportSql(string reportSql)
        {

        }

        /// <summary>
        /// 返回过滤条件对应的where部分的TSQL语句。
        /// </summary>
        /// <param name="filterContext"></param>
        /// <returns></returns>
        private string GetQueryContextWhereSQL(FilterContext filterContext)
        {
            // Builds conditions from the filter search. The first cell of the inventory table's
            // first row becomes an RDDetail.IDInventory condition. The warehouse table's first
            // cell becomes an RDDetail.IDWarehouse condition unless the price mode is "1". The
            // text always passes through AddFilterOpe, so even without a filter it can carry
            // disabled-inventory and expiry conditions.
            string whereSql = "";
            //过滤条件应该放在这儿
            if (queryContext.FilterContext != null)
            {
                // The checks read queryContext.FilterContext while the loop reads the parameter;
                // GetReportSql passes that same object.
                if (queryContext.FilterContext.IsFilterSearch)
                {
                    priceMode = GetPriceMode();
                    foreach (string tableName in filterContext.FilterInfo.Keys)
                    {
                        //添加所要搜索字段信息
                        DataTable dt = filterContext.FilterInfo[tableName];
                        if (string.Compare(tableName, "inventory", StringComparison.OrdinalIgnoreCase) == 0 && dt.Rows.Count > 0)
                        {
                            whereSql += " and RDDetail.IDInventory='" + dt.Rows[0].ItemArray[0].ToString().Replace("'", "''") + "'";
                        }
                        if (priceMode != "1" && string.Compare(tableName, "warehouse", StringComparison.OrdinalIgnoreCase) == 0 && dt.Rows.Count > 0)
                        {
                            whereSql += " and RDDetail.IDWarehouse='" + dt.Rows[0].ItemArray[0].ToString().Replace("'", "''") + "'";
                        }
                    }
                }
                // The user's session keeps the last filter for ExecuteAssociate to pass on, and
                // it is reset when there is no filter context.
                if (filterContext.ActionClass == string.Empty)
                {
                    // The saved text is taken before the AddFilterOpe additions below;
                    // ExecuteAssociate returns it as linkwheresql. With a non-empty ActionClass,
                    // the previously saved value stays.
                    SessionManager.getSession()["ST_RDSInventoryTotalRpt_linkwheresql"] = whereSql;
                }
            }
            else
            {
                // A missing filter context clears the saved drill filter.
                SessionManager.getSession()["ST_RDSInventoryTotalRpt_linkwheresql"] = string.Empty;
            }
            whereSql = AddFilterOpe(whereSql);

            return whereSql;
        }

        /// <summary>
        /// 表格搜索条件Sql语句解析
        /// </summary>
        /// <param name="filterContext">searchPlan搜索方案对应的条件参数</param>
        /// <param name="sqlResult">查询结果</param>
        /// <returns>包含SearchPlanItem中TableName字段的Key以及对应搜索语句Value的键值对集合</returns>
        protected override Dictionary<string, string> GetFilterSqlDic(FilterContext filterContext, ReportSqlResult sqlResult)
        {
            // For each filter table, the dictionary receives a lookup query of distinct id and
            // display-value pairs: warehouses as code plus name, inventories as code, name and
            // shorthand. It reuses the report's joins, WHERE and data-authorisation text, bounded
            // only by the end date.
            string wheresql = "";
            string timewheresql = "";
            Dictionary<string, string> filterSqlDic = new Dictionary<string, string>();
            priceMode = GetPriceMode();

            GetBeginDate(sqlContext.SearchPlanInfo.SearchPlanItems);
            DateTime endDate = GetEndDate(sqlContext.SearchPlanInfo.SearchPlanItems);
            // Only the upper VoucherDate bound limits the lookup, so rows before the report's
            // begin date still supply candidates.
            timewheresql = timewheresql + "  and RDDetail.VoucherDate<='" + ReportDateHelper.GetEndDate(endDate) + "'";
            int inde = 0;
            foreach (string tableName in filterContext.FilterInfo.Keys)
            {
                if (string.Compare(tableName, "warehouse", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    wheresql = @"select distinct warehouse.id as id,(warehouse.code+' '+warehouse.name) as value ";
                    wheresql += sqlResult.JoinSql;
                    // When the report produced no join text, the subsidiary book becomes the FROM
                    // table here; the entity table is joined only if the interpreter has not
                    // already.
                    if (sqlResult.JoinSql.Length == 0 || sqlResult.JoinSql.ToString() == " ")
                    {
                        wheresql += " from ST_SubsidiaryBook as RDDetail ";
                    }
                    if (!((ReportSqlContext)sqlContext).CurrentLeftTablesCollection.ContainsKey("Warehouse"))
                    {
                        wheresql += " left join aa_Warehouse Warehouse on Warehouse.id=RDDetail.IDWarehouse ";
                    }
                }
                if (string.Compare(tableName, "inventory", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    wheresql = @"select distinct inventory.id as id,(inventory.code+' '+inventory.name+' '+ isnull(inventory.shorthand,'')) as value ";
                    wheresql += sqlResult.JoinSql;
                    if (sqlResult.JoinSql.Length == 0 || sqlResult.JoinSql.ToString() == " ")
                    {
                        wheresql += " from ST_SubsidiaryBook as RDDetail ";
                    }
                    if (!((ReportSqlContext)sqlContext).CurrentLeftTablesCollection.ContainsKey("Inventory"))
                    {
                        wheresql += " left join aa_Inventory Inventory on Inventory.id=RDDetail.IDInventory  ";
                    }
                    // When the current filter step is a chosen warehouse, the inventory list is
                    // limited to items booked in that warehouse.
                    if (filterContext.CurFilterName == "Warehouse" && inde == 0 && filterContext.CurFilterValue != null)
                    {
                        timewheresql = timewheresql + " and RDDetail.IDwarehouse = '" + filterContext.CurFilterValue.ToString().Replace("'", "''") + "'";
                    }
                }
                timewheresql = AddFilterOpe(timewheresql);
                // The filter placeholder is blanked, so the lookup ignores the current
                // filter-search conditions. ORDER BY repeats the value expression because SQL
                // Server requires ORDER BY items of a SELECT DISTINCT to appear in its select
                // list.
                filterSqlDic[tableName] = wheresql + sqlResult.WhereSql.Replace("$_WhereSqlForFilter$", " ") + timewheresql + sqlResult.DataAuthSql +
                        (tableName.ToLower().Equals("warehouse") ? "  order by (warehouse.code+' '+warehouse.name) asc " : "") + (tableName.ToLower().Equals("inventory") ? "  order by (inventory.code+' '+inventory.name+' '+ isnull(inventory.shorthand,'')) asc " : "");
            }
            return filterSqlDic;
        }


        /// <summary>
        /// 取开始日期，处理选中日期为空的情况
        /// </summary>
        /// <param name="info">取约束值的SearchPlanInfo</param>
        /// <returns>月初日期</returns>
        private DateTime GetBeginDate(SearchPlanItemCollection info)
        {
            // Returns the latest of three dates: the first period's start, the selected
            // VoucherDate lower bound and the start of the selected Period lower bound. A
            // VoucherDate after the first period's start replaces it; an earlier one does not. The
            // service is also stored in the accountInfo field.
            accountInfo = ServiceFactory.getService(typeof(AccountInfo)) as AccountInfo;
            PeriodDTO firstPeriodDto = accountInfo.GetFirstPeriodInfo();
            DateTime beginDate = firstPeriodDto.DBegin;
            if (info["VoucherDate"] != null && info["VoucherDate"].BeginValue.Length != 0
                && info["VoucherDate"].Selected)
            {
                DateTime paramDate = Convert.ToDateTime(info["VoucherDate"].BeginValue);
                if (paramDate > beginDate)
                {
                    beginDate = paramDate;
                }
            }
            if (info["Period"] != null && info["Period"].BeginValue.Length != 0 && info["Period"].Selected)
            {
                string[] strtemp = info["Period"].BeginValue.Split('.');
                // GetPeriodInfo overwrites firstPeriodDto, so the comparison below uses the chosen
                // period's start.
                accountInfo.GetPeriodInfo(Convert.ToInt32(strtemp[0]), Convert.ToInt32(strtemp[1]), ref firstPeriodDto);
                if (firstPeriodDto.DBegin > beginDate)
                {
                    beginDate = firstPeriodDto.DBegin;
                }
            }
            return beginDate;
        }

        /// <summary>
        /// 取结束日期，处理选中日期为空的情况
        /// </summary>
        /// <param name="info">取约束值的SearchPlanInfo</param>
        /// <returns>月末日期</returns>
        private DateTime GetEndDate(SearchPlanItemCollection info)
        {
            // The end is the last period's end date at 23:59:59, or the end of the Period upper
            // bound when one is given. Neither the Selected flag nor VoucherDate is consulted.
            // Formatting through a string replaces the time with 23:59:59, so rows on the last day
            // are included.
            AccountInfo accountInfo = ServiceFactory.getService(typeof(AccountInfo)) as AccountInfo;
            PeriodDTO lastPeriodDto = accountInfo.GetLastPeriodInfo();
            DateTime endDate = Convert.ToDateTime(lastPeriodDto.EndDate.ToString("yyyy-MM-dd 23:59:59"));
            if (info["Period"] != null && info["Period"].EndValue.Length != 0)
            {
                string[] strtemp = info["Period"].EndValue.Split('.');
                accountInfo.GetPeriodInfo(Convert.ToInt32(strtemp[0]), Convert.ToInt32(strtemp[1]), ref lastPeriodDto);
                endDate = Convert.ToDateTime(lastPeriodDto.EndDate.ToString("yyyy-MM-dd 23:59:59"));
            }
            return endDate;
        }

        /// <summary>
        /// 提供UIP的QueryContext转化为报表引擎使用的上下文,初始化报表SQL语句相关上下文处理使用
        /// </summary>
        /// <param name="queryContext"></param>
        /// <returns></returns>
        protected override SumReportSqlContext InitReportSqlContext(ReportQueryContext queryContext)
        {
            // Builds the report context and registers two left joins keyed on idUnit: AA_Unit as
            // ReportSubunitName for the unit name and AA_InventoryUnitPrice as ReportSubunitPrice.
            // With idUnit idUnitByStock, the name join reads
            // inventory.idUnitByStock=ReportSubunitName.id.
            sqlContext = new SumReportSqlContextBuilder(queryContext).GenerateReportSqlContext();
            sqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetRDSInventoryToTalLeftJoinDictionary();
            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
            idUnit = SCMHelper.GetSubUnit(sqlContext, DefaultUnit);
            string leftTableSqlWhere = @String.Format(@"inventory.{0}=ReportSubunitName.id", idUnit);
            sqlContext.FieldsAndLeftTablesMappingInfo.Add("ReportSubunitName", ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", "Left join", "Inventory", leftTableSqlWhere, "False"));
            leftTableSqlWhere = @String.Format(@"ReportSubunitPrice.idunit=inventory.{0} and inventory.id=ReportSubunitPrice.Idinventory", idUnit);
            sqlContext.FieldsAndLeftTablesMappingInfo.Add("ReportSubunitPrice", ReportSqlBuilder.GetLeftTableMapping("AA_InventoryUnitPrice", "left join", "Inventory", leftTableSqlWhere, "False"));
            sqlContext.SpecialFields.Add("SubUnit", "ReportSubunitName.name");

            // In this mapping each row counts only toward the opening columns, as net in minus
            // out, and every other measure is 0; GetReportSql later swaps in the movement mapping
            // for its second SELECT.
            sqlContext.SpecialFields.Add("BeginBaseQuantity", "isnull(InQuantity,0)-isnull(OutQuantity,0)");
            sqlContext.SpecialFields.Add("BeginSubQuantity", SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "RDDetail.idbaseunit", "isnull(InQuantity,0)-isnull(OutQuantity,0)", "isnull(InSubQuantity,0)-isnull(OutSubQuantity,0)"));
            sqlContext.SpecialFields.Add("BeginAmount", "isnull(InAmount,0)-isnull(OutAmount,0)");
            sqlContext.SpecialFields.Add("BeginPrice", "0");
            sqlContext.SpecialFields.Add("BeginSubPrice", "0");
            sqlContext.SpecialFields.Add("ArrivalBaseQuantity", "0");
            sqlContext.SpecialFields.Add("ArrivalSubQuantity", "0");
            sqlContext.SpecialFields.Add("ArrivalAmount", "0");
            sqlContext.SpecialFields.Add("ArrivalPrice", "0");
            sqlContext.SpecialFields.Add("ArrivalSubPrice", "0");
            sqlContext.SpecialFields.Add("DispatchBaseQuantity", "0");
            sqlContext.SpecialFields.Add("DispatchSubQuantity", "0");
            sqlContext.SpecialFields.Add("DispatchAmount", "0");
            sqlContext.SpecialFields.Add("DispatchPrice", "0");
            sqlContext.SpecialFields.Add("DispatchSubPrice", "0");
            sqlContext.SpecialFields.Add("BaseQuantity", "0");
            sqlContext.SpecialFields.Add("SubQuantity", "0");
            sqlContext.SpecialFields.Add("Amount", "0");
            sqlContext.SpecialFields.Add("Price", "0");
            sqlContext.SpecialFields.Add("SubPrice", "0");
            sqlContext.SpecialFields.Add("SaleOrderCode", "ISNULL(RDDetail.SaleOrderCode,'')");
            sqlContext.SpecialFields.Add("IDParentInventoryClass", "Inventory.IDInventoryClass");
            sqlContext.SpecialFields.Add("InventoryBarCode", "ISNULL(RDRecord_b.InvBarCode,'')");
            // Period stays hidden here; GetReportSql clears this and maps Period again for the
            // final regrouping when BeGather is set.
            sqlContext.NoShowFields.Add("Period");
            return sqlContext;
        }

        /// <summary>
        /// 数据权限字段映射
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            // Data-permission keys map to the subsidiary-book columns that the authorisation SQL
            // filters on; only warehouse and inventory are covered.
            Dictionary<string, string> dataAuthFieldMapping = new Dictionary<string, string>();
            dataAuthFieldMapping["WarehouseDTO"] = "RDDetail.idwarehouse";
            dataAuthFieldMapping["InventoryDTO"] = "RDDetail.idinventory";
            return dataAuthFieldMapping;
        }

        /// <summary>
        /// 获取价格显示模式
        /// </summary>
        /// <returns></returns>
        private string GetPriceMode()
        {
            // Reads the ST PriceMode account option; GetQueryContextWhereSQL compares the value
            // with "1" to skip the warehouse condition.
            IAccountOptionService accountOption = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;//获取启用账套选项类
            AccInformationDTO priceMode = accountOption.GetAccountInfo("ST", "PriceMode");
            return priceMode.Value;
        }

        private string AddFilterOpe(string whereSQL)
        {
            // The Inventory.Disabled search item is handled only while the text does not yet
            // mention it. A BeginValue of "1" removes the item from the plan, so later calls add
            // nothing and disabled items stay visible. Any other value adds a condition keeping
            // enabled or unset inventories. The expiry conditions from SCMHelper are appended on
            // every call.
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
            string expiryWhereSql = SCMHelper.GetExpiryWhereSql(sqlContext);
            whereSQL += expiryWhereSql;
            return whereSQL;
        }

        /// <summary>
        /// 进销存汇总表 钻取显示
        /// </summary>
        /// <param name="queryContext"></param>
        /// <returns></returns>
        public ReportAssociateResult ExecuteAssociate(ReportQueryContext queryContext)
        {
            // Gathers drill-down parameters in DetailIDSqlOfDict: the period bounds, the
            // receive-voucher code range and the saved linkwheresql. The report WHERE, with its
            // period conditions blanked, is returned as DetailIDSql.
            ReportSqlContext psqlContext = new ReportSqlContextBuilder<ReportSqlContext>(queryContext).GenerateReportSqlContext();

            ISearchService searchService = ServiceFactory.getService(typeof(ISearchService)) as ISearchService;


            // The current search plan for this report is loaded for the current user, in the basic
            // style for the subsidiary-book search type and the other style otherwise.
            SearchPlanInfo searchPlanInfo = searchService.GetCurrentSearchPlan("ST_RDSInventoryTotalRpt", psqlContext.ReportSearchType == ReportSearchType.MastSubsidiaryBook ? SearchStyle.Basic : SearchStyle.Energy, psqlContext.UserID.ToString());
            searchPlanInfo = searchService.FormatSearchPlan(searchPlanInfo);//搜索方案信息
            SearchPlanItemCollection info = searchPlanInfo.SearchPlanItems;

            ReportAssociateResult result = new ReportAssociateResult();
            result.DetailIDSqlOfDict = new SerializableDictionary<string, string>();


            AccountInfo accountInfo = ServiceFactory.getService(typeof(AccountInfo)) as AccountInfo;
            AccountInfoDTO multiMarketing = accountInfo.GetAccountInfo("APP", "IsMultiMarketing");
            AccountInfoDTO IdFranchisor = accountInfo.GetAccountInfo("APP", "APP_Chanjet_Franchise");
            bool IsAccSpecialized = (multiMarketing.Value == "1" || IdFranchisor.Value == "1") ? true : false;
            String IdmarketingOrganSQL = "";

            //对启用了多市场或加盟商的账套不显示固定市场或加盟商的信息
            if (IsAccSpecialized)
            {
                IdmarketingOrganSQL = STSqlHelper.GetChildMarketingOrganSql("RDRecord.IdmarketingOrgan", "", psqlContext.SearchPlanInfo);
            }
            psqlContext.FieldsAndLeftTablesMappingInfo = ST_ReportJoinDictionary.GetRDSInventoryToTalLeftJoinDictionary();
            string wheresql = ReportSqlBuilder.GetWhereSql(psqlContext);
            // The empty-project condition is removed, so the drill is not limited to rows without
            // a project.
            if (wheresql.Contains("and (isNull(cast(RDDetail.IDProject  as varchar(100)),'') = '')"))
            {
                wheresql = wheresql.Replace("and (isNull(cast(RDDetail.IDProject  as varchar(100)),'') = '')", "");
            }
            UserSession session = SessionManager.getSession();
            // A session entry named by SourceReportName marks a full-view drill. The organ filter
            // is then widened to allow null organs, and IdCustomerType conditions become 1=1, as
            // in GetReportSql.
            if (session[psqlContext.QueryString["SourceReportName"]] != null)
            {
                if (IdmarketingOrganSQL != "")
                {
                    wheresql = wheresql + IdmarketingOrganSQL.Replace("AND RDRecord.IdmarketingOrgan", "AND (RDRecord.IdmarketingOrgan") + " or RDRecord.IdmarketingOrgan is null) ";
                }
                Regex p1 = new Regex(@"\(IdCustomerType=(.*?)\)", RegexOptions.IgnoreCase);
                wheresql = p1.Replace(wheresql, " 1=1 ");
            }
            else
            {
                wheresql = wheresql + IdmarketingOrganSQL;
            }
            // Period bounds are taken in this order of preference: a Period query parameter (one
            // drilled period used as both bounds), the session pair, the selected Period search
            // item, then the selected VoucherDate item. Empty VoucherDate ends are replaced by the
            // first period's start and the last period's end as yyyy-MM-dd.
            if (psqlContext.QueryString["Period"] == null)
            {
                if (session[psqlContext.QueryString["SourceReportName"]] != null)
                {
                    string[] periodsession = session[psqlContext.QueryString["SourceReportName"]] as string[];
                    result.DetailIDSqlOfDict.Add("PeriodBeginValue", periodsession[0]);
                    result.DetailIDSqlOfDict.Add("PeriodEndValue", periodsession[1]);
                }
                else if (info["Period"].Selected)
                {
                    result.DetailIDSqlOfDict.Add("PeriodBeginValue", info["Period"].BeginValue);
                    result.DetailIDSqlOfDict.Add("PeriodEndValue", info["Period"].EndValue);
                }
                else if (info["VoucherDate"].Selected)
                {
                    if (info["VoucherDate"].BeginValue != "")
                    {
                        result.DetailIDSqlOfDict.Add("PeriodBeginValue", info["VoucherDate"].BeginValue);
                    }
                    else
                    {
                        result.DetailIDSqlOfDict.Add("PeriodBeginValue", accountInfo.GetFirstPeriodInfo().DBegin.ToString("yyyy-MM-dd"));
                    }
                    if (info["VoucherDate"].EndValue != "")
                    {
                        result.DetailIDSqlOfDict.Add("PeriodEndValue", info["VoucherDate"].EndValue);
                    }
                    else
                    {
                        result.DetailIDSqlOfDict.Add("PeriodEndValue", accountInfo.GetLastPeriodInfo().EndDate.ToString("yyyy-MM-dd"));
                    }
                }
            }
            else
            {
                result.DetailIDSqlOfDict.Add("PeriodBeginValue", psqlContext.QueryString["Period"]);
                result.DetailIDSqlOfDict.Add("PeriodEndValue", psqlContext.QueryString["Period"]);
            }
            // Receive-voucher bounds come from the query parameter when given, used as both ends,
            // otherwise from the search item. Without the item both are empty strings, so the two
            // keys are always present.
            if (info["Individual.ReceiveVoucherCode"] != null)
            {
                if (psqlContext.QueryString["Individual.ReceiveVoucherCode"] == null)
                {
                    result.DetailIDSqlOfDict.Add("ReceiveVoucherCodeBeginValue", info["Individual.ReceiveVoucherCode"].BeginValue);
                    result.DetailIDSqlOfDict.Add("ReceiveVoucherCodeEndValue", info["Individual.ReceiveVoucherCode"].EndValue);
                }
                else
                {
                    result.DetailIDSqlOfDict.Add("ReceiveVoucherCodeBeginValue", psqlContext.QueryString["Individual.ReceiveVoucherCode"]);
                    result.DetailIDSqlOfDict.Add("ReceiveVoucherCodeEndValue", psqlContext.QueryString["Individual.ReceiveVoucherCode"]);
                }
            }
            else
            {
                result.DetailIDSqlOfDict.Add("ReceiveVoucherCodeBeginValue", "");
                result.DetailIDSqlOfDict.Add("ReceiveVoucherCodeEndValue", "");
            }
            // The WHERE text is split on spaces, and each token starting with Period becomes 1=1,
            // so a token Period>='x' turns into 1=1. Period conditions thus do not restrict the
            // detail query, and the range travels in the dictionary instead. The tokens are
            // rejoined with single spaces.
            String[] lst = wheresql.Split(' ');
            string tempStr = "";
            for (int i = 0; i < lst.Length; i++)
            {
                if (lst[i].StartsWith("Period"))
                {
                    lst[i] = "1=1";
                }
                tempStr = tempStr + ' ' + lst[i];
            }
            // linkwheresql is the filter GetQueryContextWhereSQL last saved in the session during
            // the report query.
            result.DetailIDSqlOfDict.Add("linkwheresql", session["ST_RDSInventoryTotalRpt_linkwheresql"] as string);
            result.DetailIDSql = tempStr;
            return result;
        }
    }
}
