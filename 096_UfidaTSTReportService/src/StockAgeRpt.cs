/*
 * Builds a stock-age summary report. For each inventory group it splits stock on hand into age
 * buckets counted back from a query date, and reports quantity, optional secondary-unit quantity
 * and amount per bucket plus a total. GetReportSql does most of the work: it unions a query over
 * remaining subsidiary-book balances (ValueType 1) with a signed movement query (ValueType 0),
 * copies the result into a staging table, then regroups it with a last-outbound-date lookup and
 * leaves the final rows in sqlContext.DbTempTableName. GetInterval loads the per-user day limits
 * from ST_AgeAnalysisRptSet, or seeds 30, 60, 90 and 120, and GetIntervalName turns them into
 * bucket titles. UpdateInterval stores a changed list and rebuilds the user's columns through
 * GenerateColumn and AddColumn, whose client-side expressions decide how much net stock each
 * bucket shows. The day list and an entry flag live in the web session between calls, and
 * GetReportSql reads the sqlContext built by InitReportSqlContext.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.Data;
using System.Web;

using Ufida.T.EAP.Report.Interface;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Query;
using Ufida.T.EAP.Base;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Util;
using Ufida.T.ST.Report.Interface;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Util;
using Ufida.T.BAP.BusinessApplication.Report.Sum;
using Ufida.T.SCM.Base;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.ReportModel;
using Ufida.T.BAP.BusinessApplication.Exceptions;

namespace Ufida.T.ST.Report.Service
{
    /// <summary>
    /// 库存账龄统计表
    /// </summary>
    public partial class StockAgeRpt : SumReportTemplateBase, IAgeAnalysisSumRpt, IReportAssociate
    {
        /// <summary>
        /// Refreshed from STSqlHelper.IsHaveUsedMultiUnit in InitReportSqlContext and
        /// UpdateInterval. When true, GetReportSql adds secondary-unit joins and SubQuantity
        /// columns, and AddColumn adds a secondary-quantity child column.
        /// </summary>
        private bool isHaveMultiUnit = false;
        /// <summary>
        /// Mirrors the "isEnterFromInventory" session value. GetInterval sets it when the report is
        /// opened from the inventory centre with default limits. The next call that finds saved
        /// limits clears it and forces a column rebuild.
        /// </summary>
        private bool isEnterFromInventory;
        /// <summary>
        /// Fetched again from DBSessionFactory.getUserCtrlTranSession before each statement in this
        /// class, so every execute uses the session the factory returns at that moment.
        /// </summary>
        private DBSession dbSession;
        /// <summary>
        /// Day limits last loaded by GetInterval, held as strings and ending with an empty entry
        /// that marks the open-ended oldest bucket.
        /// </summary>
        private ArrayList daysList;
        /// <summary>
        /// Name of the Inventory column that holds the secondary unit id, as returned by
        /// SCMHelper.GetSubUnit for DefaultUnit; it is formatted into the unit-name and unit-price
        /// join conditions.
        /// </summary>
        private string idUnit;

        /// <summary>
        /// 得到报表sql语句
        /// </summary>
        /// <param name="sqlResult">Select from Where From 子句</param>
        /// <returns>报表SQL语句</returns>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            // inserttable collects the extra select list for the final regroup over the staging
            // table: voucher type plus one sum per bucket column and per total. groupBystr
            // collects the matching extra group-by names. Both are appended to r3 near the end.
            StringBuilder inserttable = new StringBuilder(" ");
            StringBuilder groupBystr = new StringBuilder();

            // sql holds the whole union. The first half is tagged ValueType 1 and the half after
            // "union all" ValueType 0. AddColumn's expressions test this tag to choose between
            // showing a bucket value raw or reallocating the net total across buckets.
            StringBuilder sql = new StringBuilder("select 1 ValueType, ");

            // querysql is the outer query that regroups the stage-one table by ValueType plus the
            // report's grouping columns.
            StringBuilder querysql = new StringBuilder("select ValueType, ");

            // Red vouchers are included unless the search plan says otherwise. The flag only
            // affects which voucher types feed the last-outbound-date lookup; the dating of red
            // rows is switched separately through VoucherDateExp.
            bool isIncludeRedVoucher = true;
            System.Collections.ArrayList al = new System.Collections.ArrayList();
            System.Collections.ArrayList alName = new System.Collections.ArrayList();

            // Never reassigned, so warehouse is always part of the last-outbound-date select, its
            // group-by and its join key.
            bool isScarpColVisible = true;
            // Each flag is set further down when Batch or the matching FreeItem column is a
            // grouping column with GroupSum. It then adds that column to the lookup's select,
            // group-by and join key, so last dates are found at the same granularity as the report
            // rows.
            bool isBatch = false;
            bool isffree0 = false;
            bool isffree1 = false;
            bool isffree2 = false;
            bool isffree3 = false;
            bool isffree4 = false;
            bool isffree5 = false;
            bool isffree6 = false;
            bool isffree7 = false;
            bool isffree8 = false;
            bool isffree9 = false;


            // Query date that every age bucket counts back from; it is replaced below by the
            // search-plan date, the manage-view date or the login date.
            DateTime date = DateTime.Now;
            // Together these two flags pick which source voucher types take their code from the
            // source voucher when RDRecord.Code is rewritten below.
            bool ispumerger = ReportCommonHelper.IsPUMerger();
            bool isSAWorkFlow = ReportCommonHelper.IsSAWorkFlow();
            string searchCodeB = "";
            string searchNameB = "";
            string searchNameE = "";
            string reportMarketingOrgans = null;
            string unitName = null;
            string VoucherDateExp = null;

            // The warehouse selection is re-quoted through ToSqlInList into an IN list. That list
            // is used in the subsidiary-book subquery and in the last-outbound-date lookup.
            if (sqlContext.SearchPlanItems["RDRecord_b.IDWarehouse"] != null)
                if (sqlContext.SearchPlanItems["RDRecord_b.IDWarehouse"].BeginValue.Length > 0)
                    searchCodeB = ToSqlInList(sqlContext.SearchPlanItems["RDRecord_b.IDWarehouse"].BeginValue);
            // Inventory code range bounds, with quotes doubled for SQL literals. Either bound may
            // be empty, which selects one of the three range forms written further down.
            if (sqlContext.SearchPlanItems["Inventory.Code"] != null)
                if (sqlContext.SearchPlanItems["Inventory.Code"].BeginValue.Length > 0)
                {
                    searchNameB = EscapeSqlLiteral(sqlContext.SearchPlanItems["Inventory.Code"].BeginValue);
                    searchNameE = EscapeSqlLiteral(sqlContext.SearchPlanItems["Inventory.Code"].EndValue);
                }
            // When the item is present and non-empty, only "1" keeps red vouchers; any other value
            // turns them off.
            if (sqlContext.SearchPlanItems["IsIncludeRedVoucher"] != null)
                if (sqlContext.SearchPlanItems["IsIncludeRedVoucher"].BeginValue.Length > 0)
                    isIncludeRedVoucher = sqlContext.SearchPlanItems["IsIncludeRedVoucher"].BeginValue == "1" ? true : false;
            // Manage full-view mode takes its period condition and date from STSqlHelper. It does
            // not add the marketing-organ condition, so reportMarketingOrgans stays null, and
            // appending null later adds no text.
            if (STSqlHelper.GetManageFullViewArgu(sqlContext))
            {
                sqlResult.WhereSql += STSqlHelper.GetManageFullViewArgu("RDRecord.VoucherDate", "RDRecord.IdmarketingOrgan", "IdCustomerType", false);
                // The regex replaces every "(IdCustomerType=...)" group with " 1=1 ". This keeps
                // the surrounding and/or text valid SQL while removing the customer-type test from
                // the appended condition.
                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"\(IdCustomerType=(.*?)\)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                sqlResult.WhereSql = regex.Replace(sqlResult.WhereSql, " 1=1 ");

                //权限处理
                date = DateTime.Parse(STSqlHelper.AnalyManageFullViewArgu(sqlContext, "ObsoleteMaterialRpt", false));
                PeriodDTO PeriodDTO = new PeriodDTO();
                PeriodDTO endPeriodDTO = new PeriodDTO();
                PeriodDTO = ReportDateHelper.GetSysBeginPeriodDTO();
                endPeriodDTO = ReportDateHelper.GetSysEndPeriodDTO();
                // If the parsed date is on or before the start of the first system period, the
                // date moves to a fixed early day. The cutoff VoucherDate <= end of that day then
                // admits only vouchers dated that day or earlier.
                if (System.Convert.ToDateTime(date) <= PeriodDTO.BeginDate)
                {
                    date = DateTime.Parse("1800-01-01 23:59:59");
                }
            }
            else
            {

                // The search-plan date wins. Otherwise, inventory-centre calls use the login date
                // and restrict rows to the inventory id in the query string "partnerID", with
                // quotes doubled; any other call uses the current time.
                if (sqlContext.SearchPlanItems["RDRecord.VoucherDate"] != null && sqlContext.SearchPlanItems["RDRecord.VoucherDate"].BeginValue.Length > 0)
                {
                    date = System.Convert.ToDateTime(sqlContext.SearchPlanItems["RDRecord.VoucherDate"].BeginValue);
                }
                else
                {
                    if (STSqlHelper.GetInventoryCentreArgu(sqlContext))
                    {
                        date = ReportDateHelper.GetLoginDate();
                        sqlResult.WhereSql = sqlResult.WhereSql + " and RDRecord_b.idinventory='" + EscapeSqlLiteral(Convert.ToString(sqlContext.QueryString["partnerID"])) + "'";
                    }
                    else
                    {
                        date = Convert.ToDateTime(DateTime.Now);
                    }

                }


                // The marketing-organ condition is kept in reportMarketingOrgans so the same text
                // can be added to the second union half, whose WHERE text is generated separately.
                reportMarketingOrgans = STSqlHelper.GetChildMarketingOrganSql("RDRecord.IdmarketingOrgan", "", sqlContext.SearchPlanInfo);
                sqlResult.WhereSql += reportMarketingOrgans;
            }

            // al holds the day limits and alName the bucket titles. alName has one title per
            // non-empty limit before the trailing entry, plus one open-ended title, so with the
            // defaults both lists have five entries.
            al = GetInterval(1);
            alName = GetIntervalName(al);

            // arr[i,0] is the bucket title and arr[i,1] the SQL date test placed after the voucher
            // date expression. With the defaults and query date D: bucket 0 runs from the start of
            // D-30 to the end of D, bucket 1 from D-60 to D-31, bucket 2 from D-90 to D-61, bucket
            // 3 from D-120 to D-91, and the last bucket is everything before the start of D-120.
            string[,] arr = new string[alName.Count, 2];
            for (int i = 0; i < alName.Count; i++)
            {
                arr[i, 0] = alName[i].ToString();
                if (i == alName.Count - 1)
                {
                    // The last bucket is open-ended: everything before the start of the day given
                    // by the previous limit.
                    arr[i, 1] = " < '" + ReportDateHelper.GetBeginDate(date.AddDays(-1 * Convert.ToDouble(al[i - 1]))) + "'";
                }
                else if (i == 0)
                {
                    arr[i, 1] = " between  '" + ReportDateHelper.GetBeginDate(date.AddDays(-1 * Convert.ToDouble(al[i]))) + "' and '" + ReportDateHelper.GetEndDate(date) + "'";
                }
                else
                {
                    // A middle bucket ends one day after the previous limit. The extra -1 leaves
                    // the shared boundary day in the newer bucket, e.g. D-30 falls in bucket 0 and
                    // D-31 in bucket 1.
                    arr[i, 1] = " between '" + ReportDateHelper.GetBeginDate(date.AddDays(-1 * Convert.ToDouble(al[i]))) + "' and '" + ReportDateHelper.GetEndDate(date.AddDays(-1 - Convert.ToDouble(al[i - 1]))) + "'";
                }


            }
           
            string rptWhere = "";

            // Part-one filter: the report's own conditions plus a cutoff at the end of the query
            // date, so vouchers dated after D are ignored.
            rptWhere = sqlResult.WhereSql + " and RDRecord.VoucherDate<='" + ReportDateHelper.GetEndDate(date) + "'";
            // StockAge narrows rows by age in days. BeginValue n keeps vouchers at least n days
            // old (on or before the end of D-n), and EndValue m keeps those at most m days old (on
            // or after the start of D-m). The same pair is repeated for the second half.
            if (sqlContext.SearchPlanItems["StockAge"] != null)
            {
                if (sqlContext.SearchPlanItems["StockAge"].BeginValue.Length > 0)
                {
                    rptWhere = rptWhere + " and voucherdate <= '" + ReportDateHelper.GetEndDate(date.AddDays(-1 * Convert.ToDouble(sqlContext.SearchPlanItems["StockAge"].BeginValue))) + "'";
                }
                if (sqlContext.SearchPlanItems["StockAge"].EndValue.Length > 0)
                {
                    rptWhere = rptWhere + " and voucherdate >= '" + ReportDateHelper.GetBeginDate(date.AddDays(-1 * Convert.ToDouble(sqlContext.SearchPlanItems["StockAge"].EndValue))) + "'";
                }
            }

            // Only vouchers in this voucher state are counted. The same test is repeated in the
            // second half and in the last-outbound-date lookup.
            rptWhere += " and voucherState='CB61249F-8222-44E0-B177-61FBC108AB61' ";

            rptWhere += sqlResult.DataAuthSql;
            // The header table is joined here only when the interpreter has not already joined it,
            // which avoids declaring the RDRecord alias a second time.
            if (!(sqlContext.CurrentLeftTablesCollection.ContainsKey("RDRecord")))
            {
                sqlResult.JoinSql += " inner join  ST_RDRecord as RDRecord on RDRecord_b.idRDRecordDTO=RDRecord.id ";
            }
            // In part one, the last dispatch date is the latest date of the subsidiary-book rows
            // that consumed each inbound detail, taken from QuantityView below.
            sqlResult.SelectSql += " ,max(QuantityView.LastDispatchDate) as  LastDispatchDate ";//转储日期
            // Voucher-level output only: when the voucher code is selected, its expression is
            // rewritten, and voucher type, voucher id and linked voucher type columns are added.
            if (sqlResult.SelectSql.IndexOf("RDRecord.Code") >= 0)
            {
                #region 单号合并
                // Each of the four flag combinations substitutes a CASE with its own list of
                // source voucher type ids; rows of those types show the source voucher code. One
                // id appears in every list. GroupBySql gets the identical substitution below,
                // because the selected expression has to match a grouped expression.
                if (ispumerger && !isSAWorkFlow)
                {
                    sqlResult.SelectSql = sqlResult.SelectSql.Replace("RDRecord.Code"
                        , @"(case when RDRecord_b.idsourcevouchertype in('8813103D-65D9-4B58-8888-DBD028D4005F','5399D7A6-8B61-459A-AC53-5C208D1BC871','9CDE6B76-266C-47F3-AAF6-347D3B23F10B') then RDRecord_b.sourcevouchercode else RDRecord.code end )");//单号
                }
                else if (isSAWorkFlow && !ispumerger)
                {
                    sqlResult.SelectSql = sqlResult.SelectSql.Replace("RDRecord.Code"
             , @"(case when RDRecord_b.idsourcevouchertype in('201720E7-82F9-4C1F-AEA9-0892A121EACD','5794D3DD-7FE4-4B5C-AF53-D21DDC13BF16','9CDE6B76-266C-47F3-AAF6-347D3B23F10B') then RDRecord_b.sourcevouchercode else RDRecord.code end )");//单号
                }
                else if (ispumerger && isSAWorkFlow == true)
                {
                    sqlResult.SelectSql = sqlResult.SelectSql.Replace("RDRecord.Code"
         , @"(case when RDRecord_b.idsourcevouchertype in('8813103D-65D9-4B58-8888-DBD028D4005F','201720E7-82F9-4C1F-AEA9-0892A121EACD','5794D3DD-7FE4-4B5C-AF53-D21DDC13BF16','5399D7A6-8B61-459A-AC53-5C208D1BC871','9CDE6B76-266C-47F3-AAF6-347D3B23F10B') then RDRecord_b.sourcevouchercode else RDRecord.code end )");//单号
                }
                else if (!ispumerger && !isSAWorkFlow)
                {
                    sqlResult.SelectSql = sqlResult.SelectSql.Replace("RDRecord.Code"
            , @"(case when RDRecord_b.idsourcevouchertype in('9CDE6B76-266C-47F3-AAF6-347D3B23F10B') then RDRecord_b.sourcevouchercode else RDRecord.code end )");//单号
                }

                #endregion

                // Voucher type name is added both to this select and to the outer regroup. It is
                // added to the group-by only when not already grouped, so the column is never
                // listed twice.
                if (sqlResult.SelectSql.IndexOf("VoucherType.Name") < 0)
                {
                    sqlResult.SelectSql += ",VoucherType.Name as VoucherType ";
                    inserttable.Append(" ,VoucherType as VoucherType ");
                    if (sqlResult.GroupBySql.IndexOf("VoucherType.Name") < 0)
                    {
                        sqlResult.GroupBySql += ",VoucherType.Name ";
                        groupBystr.Append(" ,VoucherType ");
                    }
                }
                //单据id列
                sqlResult.SelectSql += ",(case when isMergedFlow=1 or RDRecord_b.idsourcevouchertype='9CDE6B76-266C-47F3-AAF6-347D3B23F10B' then RDRecord_b.SourceVoucherID else RDRecord.ID end) as voucherId,VoucherType.Code as VoucherTypeCode ";
                //关联单据类型列
                sqlResult.SelectSql += ",LinkVoucherType.Name as LinkVoucherType,LinkVoucherType.Code as LinkVoucherTypeCode";
                // VoucherType and LinkVoucherType are joined with the same rule: the header
                // voucher type when isMergedFlow is 0, and the detail's source voucher type when
                // the row is merged or has the one listed source type.
                if (!(sqlContext.CurrentLeftTablesCollection.ContainsKey("VoucherType")))
                {
                    sqlResult.JoinSql += " inner join SM_VoucherType as VoucherType     on ((RDRecord.idVoucherType=    VoucherType.id and isMergedFlow=0) or ((isMergedFlow=1 or RDRecord_b.idsourcevouchertype='9CDE6B76-266C-47F3-AAF6-347D3B23F10B') and RDRecord_b.idsourcevouchertype=VoucherType.id    )) ";
                }

                if (!(sqlContext.CurrentLeftTablesCollection.ContainsKey("LinkVoucherType")))
                {
                    sqlResult.JoinSql += " inner join SM_VoucherType as LinkVoucherType on ((RDRecord.idVoucherType=LinkVoucherType.id and isMergedFlow=0) or ((isMergedFlow=1 or RDRecord_b.idsourcevouchertype='9CDE6B76-266C-47F3-AAF6-347D3B23F10B') and RDRecord_b.idsourcevouchertype=LinkVoucherType.id)) ";
                }
            }

            System.DateTime firstPeriodBeginTime;
            System.DateTime firstPeriodEndTime;
            // With red vouchers excluded, rows with rddirectionflag 0 and a negative BaseQuantity
            // are dated to the day before the first system period begins. The bucket tests then
            // place them by that date instead of their own voucher date. Otherwise the plain
            // voucher date is used.
            if (sqlContext.SearchPlanItems["IsIncludeRedVoucher"] != null && sqlContext.SearchPlanItems["IsIncludeRedVoucher"].BeginValue == "0")
            {
                VoucherDateExp = "(CASE WHEN ( rddirectionflag = 0 AND BaseQuantity < 0) THEN '{0}' ELSE voucherdate END)";
                firstPeriodBeginTime = ReportDateHelper.GetSysBeginPeriodDTO().BeginDate;
                firstPeriodEndTime = firstPeriodBeginTime.AddDays(-1);
                // The substitute date is written as a quoted literal in "yyyy-MM-dd 00:00:00"
                // form; firstPeriodEndTime is the period begin date minus one day.
                VoucherDateExp = string.Format(VoucherDateExp, firstPeriodEndTime.ToString("yyyy-MM-dd 00:00:00"));                
            }
            else
            {
                VoucherDateExp = " voucherdate ";
            }
               
            // For the secondary unit, unitName is an SQL expression from SCMHelper over bQuantity
            // and sQuantity, rounded with QuantityPrecision. Two joins then bring in the unit name
            // and the inventory unit price for the unit column named by idUnit. The second half
            // repeats this over BaseQuantity and SubQuantity.
            if (isHaveMultiUnit)
            {
                unitName = SCMHelper.GetReportSubQuantity(QuantityPrecision, "NoShowBaseUnit", "RDRecord_b.idbaseunit", "bQuantity", "sQuantity");
                sqlResult.JoinSql += " LEFT JOIN AA_Unit NoShowBaseUnit ON RDRecord_b.idbaseunit=NoShowBaseUnit.id ";

                idUnit = SCMHelper.GetSubUnit(this.sqlContext, DefaultUnit);

                string customerSql = " Inventory.{0}=ReportSubunitName.id";
                string condition = string.Format(customerSql, idUnit);

                sqlResult.JoinSql += string.Format(" LEFT join AA_Unit AS ReportSubunitName ON {0}", condition);
                customerSql = @" ReportSubunitPrice.idunit=Inventory.{0} and Inventory.id=ReportSubunitPrice.Idinventory";
                condition = string.Format(customerSql, idUnit);
                sqlResult.JoinSql += string.Format(" LEFT join AA_InventoryUnitPrice AS ReportSubunitPrice ON {0}", condition);

            }


            // Each bucket gets a quantity column, an optional secondary quantity column and an
            // amount column. Each holds the group's summed remaining quantity or amount, but only
            // when that sum is positive and the group's date expression falls in the bucket's
            // window. E.g. a group dated D-45 with 12 remaining gives BaseQuantity1 = 12 and 0
            // elsewhere. The matching sum(...) is queued in inserttable for the regroup.
            for (int j = 0, len = arr.GetLength(0); j < len; j++)
            {
                sqlResult.SelectSql += " ,(case when " + VoucherDateExp + arr[j, 1] + " then (case when sum(isNull(bQuantity,0))>0 then sum(isNull(bQuantity,0)) else 0 end) else 0 end)  as  BaseQuantity" + j;
                if (isHaveMultiUnit)
                    sqlResult.SelectSql += " ,(case when " + VoucherDateExp + arr[j, 1] + " then (case when sum(isNull(bQuantity,0))>0 then sum(isNull(" + unitName + ",0)) else 0 end) else 0 end)  as  SubQuantity" + j;
                sqlResult.SelectSql += " ,(case when " + VoucherDateExp + arr[j, 1] + " then (case when sum(isNull(bQuantity,0))>0 then sum(isNull(tAmount,0)) else 0 end) else 0 end)  as  Amount" + j;
                inserttable.Append(" ,sum(BaseQuantity" + j + ") as BaseQuantity" + j);
                if (isHaveMultiUnit)
                    inserttable.Append(" ,sum(SubQuantity" + j + ") as SubQuantity" + j);
                inserttable.Append(" ,sum(Amount" + j + ") as Amount" + j);

            }

            //条件总数量与总金额
            sqlResult.SelectSql += " ,(case when " + VoucherDateExp + " <= '" + ReportDateHelper.GetEndDate(date) + "' then (case when sum(isNull(bQuantity,0))>0 then sum(isNull(bQuantity,0)) else 0 end) else 0 end) as BaseQuantity";
            // The totals use the same positive-only rule as the buckets, applied to everything
            // dated up to the end of D, for base quantity, secondary quantity and amount.
            if (isHaveMultiUnit)
                sqlResult.SelectSql += " ,(case when  " + VoucherDateExp + " <= '" + ReportDateHelper.GetEndDate(date) + "' then (case when sum(isNull(bQuantity,0))>0 then sum(isNull(" + unitName + ",0)) else 0 end) else 0 end)  as  SubQuantity";
            sqlResult.SelectSql += " ,(case when  " + VoucherDateExp + " <= '" + ReportDateHelper.GetEndDate(date) + "' then (case when sum(isNull(bQuantity,0))>0 then sum(isNull(tAmount,0)) else 0 end) else 0 end)  as  Amount";
            inserttable.Append(" ,sum(BaseQuantity) as BaseQuantity");
            if (isHaveMultiUnit)
                inserttable.Append(" ,sum(SubQuantity) as SubQuantity");
            inserttable.Append(" ,sum(Amount) as Amount");


            // Part one is the interpreter's select and joins, followed by the hand-built
            // QuantityView join and the part-one filter.
            sql.Append(sqlResult.SelectSql.ToString());
            sql.Append(sqlResult.JoinSql);

            // For each subsidiary-book row a, QuantityView computes what remains: its own in minus
            // out, minus the outs and plus the ins of the rows b whose individualID points at its
            // detail. E.g. a received 10 and two b rows issued 3 and 4, leaving bQuantity 3.
            // Secondary quantity and amount are done the same way, and MAX(b.voucherdate) is the
            // latest such movement.
            sql.Append(
            @" left join (select a.id,a.idinventory,a.voucherDetailID,      
            (isnull(a.inQuantity,0))-(isnull(a.OutQuantity,0))-SUM(isnull(b.outQuantity,0))+SUM(isnull(b.inQuantity,0)) as bQuantity,                        
            (isnull(a.inSubQuantity,0))-(isnull(a.outSubQuantity,0))-SUM(isnull(b.outSubQuantity,0))+SUM(isnull(b.inSubQuantity,0)) as sQuantity,
            (isnull(a.inAmount,0))-(isnull(a.outAmount,0))-SUM(isnull(b.outAmount,0))+SUM(isnull(b.inAmount,0)) as tAmount,            
            MAX(b.voucherdate) as LastDispatchDate                        
            from ST_SubsidiaryBook a
            left join ST_RDRecord_b r on a.voucherDetailID=r.id");

            // b rows are matched only when a is not a back voucher (backVoucher = 0); a's
            // inventory is joined so the code range can filter it.
            sql.Append(
                    @" inner join  ( select id,code from AA_Inventory) as Inventory on a.idinventory=Inventory.id
                               left join ST_SubsidiaryBook b on (a.voucherDetailID = b.individualID AND b.individualID IS NOT null and a.backVoucher = 0)");

            // Each optional condition ends in "and", so the fixed tail appended afterwards always
            // completes the WHERE clause, whichever filters are present.
            sql.Append(" where ");
            if (searchCodeB.Length > 0)
            {
                sql.Append(" a.IDWarehouse in(" + searchCodeB + ") and ");
            }
            // Both bounds give a closed code range, one bound gives a one-sided range, and no
            // bound adds nothing.
            if ((searchNameB.Length > 0) && (searchNameE.Length > 0))
            {
                sql.Append(" (Inventory.Code>='" + searchNameB + "' AND Inventory.Code<='" + searchNameE + "') and");
            }
            else if ((searchNameB.Length == 0) && (searchNameE.Length > 0))
            {
                sql.Append(" (Inventory.Code<='" + searchNameE + "') and ");
            }
            else if ((searchNameB.Length > 0) && (searchNameE.Length == 0))
            {
                sql.Append(" (Inventory.Code>='" + searchNameB + "') and");
            }

            // Only rows without an individualID are used as a, and rows whose code starts with
            // 'SYS0911' are excluded. a is grouped by all of its own in/out columns, so they can
            // stand unaggregated beside the sums over b.
            sql.Append(" a.individualID is null AND left(ISNULL(a.code,''),7)<>'SYS0911' group by a.id,a.idinventory,a.voucherDetailID,a.inquantity,a.outquantity,a.insubquantity,a.outsubquantity,a.inamount,a.outamount) QuantityView on QuantityView.voucherDetailID=RDRecord_b.id ");
            sql.Append(rptWhere);
            // The bucket CASE reads RDRecord.VoucherDate outside SUM, so it has to be a grouped
            // column.
            if (sqlResult.GroupBySql.IndexOf("RDRecord.VoucherDate") < 0)
            {
                sqlResult.GroupBySql += " ,RDRecord.VoucherDate ";
            }
            // The code rewrite is applied to the grouping as well. The source voucher id, source
            // voucher type, merge flag and linked type columns are grouped too, because the
            // voucher id and type expressions read them.
            if (sqlResult.GroupBySql.IndexOf("RDRecord.Code") >= 0)
            {
                #region 单号合并
                if (ispumerger && !isSAWorkFlow)
                {
                    sqlResult.GroupBySql = sqlResult.GroupBySql.Replace("RDRecord.Code"
                        , @"(case when RDRecord_b.idsourcevouchertype in('8813103D-65D9-4B58-8888-DBD028D4005F','5399D7A6-8B61-459A-AC53-5C208D1BC871','9CDE6B76-266C-47F3-AAF6-347D3B23F10B') then RDRecord_b.sourcevouchercode else RDRecord.code end )");
                }
                else if (isSAWorkFlow && !ispumerger)
                {
                    sqlResult.GroupBySql = sqlResult.GroupBySql.Replace("RDRecord.Code"
             , @"(case when RDRecord_b.idsourcevouchertype in('201720E7-82F9-4C1F-AEA9-0892A121EACD','5794D3DD-7FE4-4B5C-AF53-D21DDC13BF16','9CDE6B76-266C-47F3-AAF6-347D3B23F10B') then RDRecord_b.sourcevouchercode else RDRecord.code end )");
                }
                else if (ispumerger && isSAWorkFlow == true)
                {
                    sqlResult.GroupBySql = sqlResult.GroupBySql.Replace("RDRecord.Code"
                    , @"(case when RDRecord_b.idsourcevouchertype in('8813103D-65D9-4B58-8888-DBD028D4005F','201720E7-82F9-4C1F-AEA9-0892A121EACD','5794D3DD-7FE4-4B5C-AF53-D21DDC13BF16','5399D7A6-8B61-459A-AC53-5C208D1BC871','9CDE6B76-266C-47F3-AAF6-347D3B23F10B') then RDRecord_b.sourcevouchercode else RDRecord.code end )");
                }
                else if (!ispumerger && !isSAWorkFlow)
                {
                    sqlResult.GroupBySql = sqlResult.GroupBySql.Replace("RDRecord.Code"
            , @"(case when RDRecord_b.idsourcevouchertype ='9CDE6B76-266C-47F3-AAF6-347D3B23F10B' then RDRecord_b.sourcevouchercode else RDRecord.code end )");
                }
                #endregion
                sqlResult.GroupBySql += ",RDRecord_b.idsourcevouchertype,RDRecord_b.sourceVoucherId,isMergedFlow,LinkVoucherType.Name,LinkVoucherType.Code,RDRecord.code ";
            }
            // When voucher id or voucher type code are selected, they are grouped here and also
            // carried into the regroup through groupBystr.
            if (sqlResult.SelectSql.IndexOf(" voucherId") >= 0)
            {
                sqlResult.GroupBySql += " ,RDRecord.ID ";
                groupBystr.Append(" ,voucherId ");
            }
            if (sqlResult.SelectSql.IndexOf("VoucherTypeCode") >= 0)
            {
                sqlResult.GroupBySql += " ,VoucherType.Code ";
                groupBystr.Append(" ,VoucherTypeCode ");
            }
            //库存账用数量系数排除红蓝字标志。加上BaseQuantity以便发红字单时，不能负库存
            sqlResult.GroupBySql += ",RDRecord.rddirectionflag,RDRecord_b.BaseQuantity";

            // The second half reuses this same group-by list, so both halves are grouped by
            // identical expressions.
            sql.Append(" group by " + sqlResult.GroupBySql);

            //用于分页设置输出报表列的，此时该名字没有任意用处
            sql.Append(" union all  select 0 ValueType,");
            // sqlContext is changed here and the interpreter is run a second time, so the second
            // half gets its own select and joins. The changes stay on the context for the rest of
            // the call.
            sqlContext.SpecialFields.Clear();
            sqlContext.NoShowFields.Clear();
            sqlContext.NoShowFields.Add("BaseQuantity0");
            sqlContext.NoShowFields.Add("SubQuantity0");
            sqlContext.NoShowFields.Add("Amount0");
            sqlContext.NoShowFields.Add("BaseQuantity1");
            sqlContext.NoShowFields.Add("SubQuantity1");
            sqlContext.NoShowFields.Add("Amount1");
            sqlContext.NoShowFields.Add("BaseQuantity2");
            sqlContext.NoShowFields.Add("SubQuantity2");
            sqlContext.NoShowFields.Add("Amount2");
            sqlContext.NoShowFields.Add("BaseQuantity3");
            sqlContext.NoShowFields.Add("SubQuantity3");
            sqlContext.NoShowFields.Add("Amount3");
            sqlContext.NoShowFields.Add("BaseQuantity4");
            sqlContext.NoShowFields.Add("SubQuantity4");
            sqlContext.NoShowFields.Add("Amount4");
            sqlContext.NoShowFields.Add("BaseQuantity");
            sqlContext.NoShowFields.Add("SubQuantity");
            sqlContext.NoShowFields.Add("Amount");
            sqlContext.NoShowFields.Add("VoucherTypeCode");

            sqlContext.NoShowFields.Add("LinkVoucherType");
            sqlContext.NoShowFields.Add("LinkVoucherTypeCode");

            sqlContext.NoShowFields.Add("voucherId");
            sqlContext.NoShowFields.Add("LastDispatchDate");

            sqlContext.SpecialFields.Add("SubUnit", "ReportSubunitName.name");
            sqlContext.FieldsAndLeftTablesMappingInfo.Remove("Inventory");
            // The Inventory mapping is swapped for the opposite valueType test from
            // GetFieldsAndLeftTablesMapping. The second half therefore covers the inventory rows
            // that the first half's Inventory join leaves out.
            sqlContext.FieldsAndLeftTablesMappingInfo["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory", " inner join ", "RDRecord_b", "(valueType<>'859E1F5F-A3EC-4BA1-A2EA-43CC903DB904' and RDRecord_b.idinventory=Inventory.id)", "false");

            // sqlResult1 comes from a fresh interpreter run, so text appended to sqlResult earlier
            // (filters, joins, the code rewrite) is not in it and is added again where needed.
            ReportSqlResult sqlResult1 = ReportSqlInterpreterFactory<SumReportSqlContext>.GetReportSqlResult(sqlContext);

            if (!(sqlContext.CurrentLeftTablesCollection.ContainsKey("RDRecord")))
            {
                sqlResult1.JoinSql += "  inner join  ST_RDRecord   as RDRecord on RDRecord_b.idRDRecordDTO=RDRecord.id ";
            }
            // In the second half, the last dispatch date is simply the latest voucher date in each
            // group.
            sqlResult1.SelectSql += " ,max(RDRecord.VoucherDate) as  LastDispatchDate ";//转储日期
            // Voucher type, code and date become null in the second half. The replaced texts must
            // match the interpreter's output exactly; otherwise the original columns stay in
            // place.
            sqlResult1.SelectSql = sqlResult1.SelectSql.Replace("VoucherType.Name as VoucherType", "null as VoucherType");
            if (sqlResult1.SelectSql.IndexOf("RDRecord.Code") >= 0)
            {
                sqlResult1.SelectSql = sqlResult1.SelectSql.Replace("RDRecord.Code as VoucherCode", "null as VoucherCode").Replace("(case when len(RDRecord.Code)>0 then RDRecord.Code else null end) as VoucherCode", "null as VoucherCode");
                if (sqlResult1.SelectSql.IndexOf("RDRecord.VoucherDate") >= 0)
                {
                    sqlResult1.SelectSql = sqlResult1.SelectSql.Replace("RDRecord.VoucherDate as VoucherDate", "null as VoucherDate").Replace("(case when len(RDRecord.VoucherDate)>0 then RDRecord.VoucherDate else null end) as VoucherDate", "null as VoucherDate");
                }

                //只让单据名称为null了，但后面还是需要判断，删除会引发问题
                if (sqlResult1.SelectSql.IndexOf("VoucherType") < 0)
                {
                    sqlResult1.SelectSql += ",null as VoucherType";
                }
                sqlResult1.SelectSql += ",null as voucherId,null as VoucherTypeCode ";
                //关联单据类型列
                sqlResult1.SelectSql += ",LinkVoucherType.Name as LinkVoucherType,LinkVoucherType.Code as LinkVoucherTypeCode";
                // Same joins as in part one, except that merged rows compare
                // idSourceVoucherTypeByMergedFlow instead of idsourcevouchertype.
                if (!(sqlContext.CurrentLeftTablesCollection.ContainsKey("VoucherType")))
                {
                    sqlResult1.JoinSql += " inner join SM_VoucherType as VoucherType     on ((RDRecord.idVoucherType=    VoucherType.id and isMergedFlow=0) or ((isMergedFlow=1 or RDRecord_b.idsourcevouchertype='9CDE6B76-266C-47F3-AAF6-347D3B23F10B') and RDRecord_b.idSourceVoucherTypeByMergedFlow=VoucherType.id    )) ";
                }

                if (!(sqlContext.CurrentLeftTablesCollection.ContainsKey("LinkVoucherType")))
                {
                    sqlResult1.JoinSql += " inner join SM_VoucherType as LinkVoucherType on ((RDRecord.idVoucherType=LinkVoucherType.id and isMergedFlow=0) or ((isMergedFlow=1 or RDRecord_b.idsourcevouchertype='9CDE6B76-266C-47F3-AAF6-347D3B23F10B') and RDRecord_b.idSourceVoucherTypeByMergedFlow=LinkVoucherType.id)) ";
                }
            }
            // Secondary-unit joins and the unitName expression are rebuilt for the second half
            // over BaseQuantity and SubQuantity.
            if (isHaveMultiUnit)
            {
                unitName = SCMHelper.GetReportSubQuantity(QuantityPrecision, "NoShowBaseUnit", "RDRecord_b.idbaseunit", "BaseQuantity", "SubQuantity");
                sqlResult1.JoinSql += " LEFT JOIN AA_Unit NoShowBaseUnit ON RDRecord_b.idbaseunit=NoShowBaseUnit.id ";


                idUnit = SCMHelper.GetSubUnit(this.sqlContext, DefaultUnit);

                string customerSql = " Inventory.{0}=ReportSubunitName.id";
                string condition = string.Format(customerSql, idUnit);

                sqlResult1.JoinSql += string.Format(" LEFT join AA_Unit AS ReportSubunitName ON {0}", condition);
                customerSql = @" ReportSubunitPrice.idunit=Inventory.{0} and Inventory.id=ReportSubunitPrice.Idinventory";
                condition = string.Format(customerSql, idUnit);
                sqlResult1.JoinSql += string.Format(" LEFT join AA_InventoryUnitPrice AS ReportSubunitPrice ON {0}", condition);
            }
            // Second-half buckets sign each line +1 when rddirectionflag is 1 and -1 otherwise.
            // Inside a window, only lines with a positive signed quantity are summed: lines of +8
            // and -5 in one bucket give 8. The totals below sum all signed lines, giving the net
            // 3.
            for (int j = 0, len = arr.GetLength(0); j < len; j++)
            {
                sqlResult1.SelectSql += " ,(case when " + VoucherDateExp + arr[j, 1] + " then sum(case when (case rddirectionflag when 1 then 1 else -1 end)*isNull(BaseQuantity,0)>0 then (case rddirectionflag when 1 then 1 else -1 end)*isNull(BaseQuantity,0) else 0 end) else 0 end)  as  BaseQuantity" + j;
                if (isHaveMultiUnit)
                    sqlResult1.SelectSql += " ,(case when" + VoucherDateExp + arr[j, 1] + " then sum(case when (case rddirectionflag when 1 then 1 else -1 end)*isNull(BaseQuantity,0)>0 then (case rddirectionflag when 1 then 1 else -1 end)*isNull(" + unitName + ",0) else 0 end) else 0 end)  as  SubQuantity" + j;
                sqlResult1.SelectSql += " ,(case when" + VoucherDateExp + arr[j, 1] + " then sum(case when (case rddirectionflag when 1 then 1 else -1 end)*isNull(BaseQuantity,0)>0 then (case rddirectionflag when 1 then 1 else -1 end)*isNull(RDRecord_b.Amount,0) else 0 end) else 0 end)  as  Amount" + j;
            }
            //条件总数量与总金额
            sqlResult1.SelectSql += " ,(case when " + VoucherDateExp + " <= '" + ReportDateHelper.GetEndDate(date) + "'"
                + "  "
                + "then sum((case rddirectionflag when 1 then 1 else -1 end)*isNull(BaseQuantity,0)) else 0 end) as BaseQuantity";
            // Net totals include negative lines, so a group can end with a negative BaseQuantity;
            // the regroup's HAVING and AddColumn's expressions deal with that.
            if (isHaveMultiUnit)
                sqlResult1.SelectSql += " ,(case when " + VoucherDateExp + " <= '" + ReportDateHelper.GetEndDate(date) + "'"
                    + "  "
                    +
                "then sum((case rddirectionflag when 1 then 1 else -1 end)*isNull(" + unitName + ",0)) else 0 end)  as  SubQuantity";
            sqlResult1.SelectSql += " ,(case when " + VoucherDateExp + " <= '" + ReportDateHelper.GetEndDate(date) + "'"
                + "  "
                +
            "then sum((case rddirectionflag when 1 then 1 else -1 end)*isNull(RDRecord_b.Amount,0)) else 0 end)  as  Amount";
            sql.Append(sqlResult1.SelectSql);
            sql.Append(sqlResult1.JoinSql);
            // The inventory-centre restriction or the manage full-view condition is added again
            // here, because sqlResult1 was generated without the text appended to sqlResult.
            if (STSqlHelper.GetInventoryCentreArgu(sqlContext))
            {
                sqlResult1.WhereSql = sqlResult1.WhereSql + " and RDRecord_b.idinventory='" + EscapeSqlLiteral(Convert.ToString(sqlContext.QueryString["partnerID"])) + "'";
            }
            else if (STSqlHelper.GetManageFullViewArgu(sqlContext))
            {
                //权限处理
                sqlResult1.WhereSql += STSqlHelper.GetManageFullViewArgu("RDRecord.VoucherDate", "RDRecord.IdmarketingOrgan", "IdCustomerType", false);
                System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"\(IdCustomerType=(.*?)\)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                sqlResult1.WhereSql = regex.Replace(sqlResult1.WhereSql, " 1=1 ");
            }
            //用于查询库存账的渠道合作伙伴权限条件

            sqlResult1.WhereSql += reportMarketingOrgans;
            // Same StockAge day window as in part one, measured from the same query date.
            if (sqlContext.SearchPlanItems["StockAge"] != null)
            {
                if (sqlContext.SearchPlanItems["StockAge"].BeginValue.Length > 0)
                {
                    sqlResult1.WhereSql = sqlResult1.WhereSql + " and voucherdate <= '" + ReportDateHelper.GetEndDate(date.AddDays(-1 * Convert.ToDouble(sqlContext.SearchPlanItems["StockAge"].BeginValue))) + "'";
                }
                if (sqlContext.SearchPlanItems["StockAge"].EndValue.Length > 0)
                {
                    sqlResult1.WhereSql = sqlResult1.WhereSql + " and voucherdate >= '" + ReportDateHelper.GetBeginDate(date.AddDays(-1 * Convert.ToDouble(sqlContext.SearchPlanItems["StockAge"].EndValue))) + "'";
                }
            }

            sqlResult1.WhereSql += " and voucherState='CB61249F-8222-44E0-B177-61FBC108AB61' ";

            // The second half is cut off at the end of D and keeps only vouchers dated from the
            // system start date on, unless the voucher type is the single listed id.
            sql.Append(sqlResult1.WhereSql + " and RDRecord.VoucherDate<='" + ReportDateHelper.GetEndDate(date) + "'");

            sql.Append(" and (RDRecord.VoucherDate>='" + ReportDateHelper.GetSysBeginDate() + "' or IDVoucherType='AC3E4CA8-18ED-4E48-8464-F64379BCB10D') ");
            // Data-permission conditions of the second interpreter run.
            sql.Append(sqlResult1.DataAuthSql);
            sql.Append(" group by " + sqlResult.GroupBySql);
            //用于分页设置输出报表列的，此时该名字没有任意用处
            sqlContext.SpecialFields.Clear();
            sqlContext.NoShowFields.Clear();
            // One hidden quantity/secondary/amount triple is registered per bucket in arr,
            // followed by the fixed names and the totals.
            for (int j = 0, len = arr.GetLength(0); j < len; j++)
            {
                sqlContext.NoShowFields.Add("BaseQuantity" + j);
                sqlContext.NoShowFields.Add("SubQuantity" + j);
                sqlContext.NoShowFields.Add("Amount" + j);

            }
            sqlContext.NoShowFields.Add("BaseQuantity0");
            sqlContext.NoShowFields.Add("SubQuantity0");
            sqlContext.NoShowFields.Add("Amount0");
            sqlContext.NoShowFields.Add("BaseQuantity1");
            sqlContext.NoShowFields.Add("SubQuantity1");
            sqlContext.NoShowFields.Add("Amount1");
            sqlContext.NoShowFields.Add("BaseQuantity2");
            sqlContext.NoShowFields.Add("SubQuantity2");
            sqlContext.NoShowFields.Add("Amount2");
            sqlContext.NoShowFields.Add("BaseQuantity3");
            sqlContext.NoShowFields.Add("SubQuantity3");
            sqlContext.NoShowFields.Add("Amount3");
            sqlContext.NoShowFields.Add("BaseQuantity4");
            sqlContext.NoShowFields.Add("SubQuantity4");
            sqlContext.NoShowFields.Add("Amount4");

            sqlContext.NoShowFields.Add("BaseQuantity");
            sqlContext.NoShowFields.Add("SubQuantity");
            sqlContext.NoShowFields.Add("Amount");
            sqlContext.NoShowFields.Add("LastDispatchDate");
            sqlContext.SpecialFields.Add("VoucherCode", "VoucherCode");
            // When the account option reports multi-unit as unused ("0"), SubQuantity is hidden as
            // well.
            IAccountOptionService aoService = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            if (aoService.GetAccountInfo("UA", "HaveUsedMultiUnit").Value == "0")
            {
                sqlContext.NoShowFields.Add("SubQuantity");
            }

            // A grouping column counts only when it is found and its GroupSum is set; otherwise
            // its flag stays false.
            GroupColumnInfo gcInfo = sqlContext.GroupColInfoCollection.GetGroupInfoByColuName("Batch");
            if (gcInfo != null && gcInfo.GroupSum)
            {
                isBatch = true;
            }
            gcInfo = sqlContext.GroupColInfoCollection.GetGroupInfoByColuName("FreeItem0");
            if (gcInfo != null && gcInfo.GroupSum)
            {
                isffree0 = true;
            }
            gcInfo = sqlContext.GroupColInfoCollection.GetGroupInfoByColuName("FreeItem1");
            if (gcInfo != null && gcInfo.GroupSum)
            {
                isffree1 = true;
            }
            gcInfo = sqlContext.GroupColInfoCollection.GetGroupInfoByColuName("FreeItem2");
            if (gcInfo != null && gcInfo.GroupSum)
            {
                isffree2 = true;
            }
            gcInfo = sqlContext.GroupColInfoCollection.GetGroupInfoByColuName("FreeItem3");
            if (gcInfo != null && gcInfo.GroupSum)
            {
                isffree3 = true;
            }
            gcInfo = sqlContext.GroupColInfoCollection.GetGroupInfoByColuName("FreeItem4");
            if (gcInfo != null && gcInfo.GroupSum)
            {
                isffree4 = true;
            }
            gcInfo = sqlContext.GroupColInfoCollection.GetGroupInfoByColuName("FreeItem5");
            if (gcInfo != null && gcInfo.GroupSum)
            {
                isffree5 = true;
            }
            gcInfo = sqlContext.GroupColInfoCollection.GetGroupInfoByColuName("FreeItem6");
            if (gcInfo != null && gcInfo.GroupSum)
            {
                isffree6 = true;
            }
            gcInfo = sqlContext.GroupColInfoCollection.GetGroupInfoByColuName("FreeItem7");
            if (gcInfo != null && gcInfo.GroupSum)
            {
                isffree7 = true;
            }
            gcInfo = sqlContext.GroupColInfoCollection.GetGroupInfoByColuName("FreeItem8");
            if (gcInfo != null && gcInfo.GroupSum)
            {
                isffree8 = true;
            }
            gcInfo = sqlContext.GroupColInfoCollection.GetGroupInfoByColuName("FreeItem9");
            if (gcInfo != null && gcInfo.GroupSum)
            {
                isffree9 = true;
            }
            // Last-outbound-date lookup: the latest voucher date per inventory, warehouse and each
            // active batch or free item. Free items are wrapped in isnull(...,'') so that null and
            // empty values form one group and match the same way in the join.
            StringBuilder sbLastVarDate = new StringBuilder(34);
            sbLastVarDate.Append(@"Select max(RDRecord.Voucherdate) as LastDispatchDate,RDRecord_b.idinventory LastIdinventory");
            if (isScarpColVisible)
            {
                sbLastVarDate.Append(",RDRecord_b.idwarehouse Lastidwarehouse");
            }
            if (isBatch)
            {
                sbLastVarDate.Append(",RDRecord_b.Batch LastBatch");
            }
            if (isffree0)
            {
                sbLastVarDate.Append(",isnull(RDRecord_b.FreeItem0,'') LastFreeItem0");
            }
            if (isffree1)
            {
                sbLastVarDate.Append(",isnull(RDRecord_b.FreeItem1,'') LastFreeItem1");
            }
            if (isffree2)
            {
                sbLastVarDate.Append(",isnull(RDRecord_b.FreeItem2,'') LastFreeItem2");
            }
            if (isffree3)
            {
                sbLastVarDate.Append(",isnull(RDRecord_b.FreeItem3,'') LastFreeItem3");
            }
            if (isffree4)
            {
                sbLastVarDate.Append(",isnull(RDRecord_b.FreeItem4,'') LastFreeItem4");
            }
            if (isffree5)
            {
                sbLastVarDate.Append(",isnull(RDRecord_b.FreeItem5,'') LastFreeItem5");
            }
            if (isffree6)
            {
                sbLastVarDate.Append(",isnull(RDRecord_b.FreeItem6,'') LastFreeItem6");
            }
            if (isffree7)
            {
                sbLastVarDate.Append(",isnull(RDRecord_b.FreeItem7,'') LastFreeItem7");
            }
            if (isffree8)
            {
                sbLastVarDate.Append(",isnull(RDRecord_b.FreeItem8,'') LastFreeItem8");
            }
            if (isffree9)
            {
                sbLastVarDate.Append(",isnull(RDRecord_b.FreeItem9,'') LastFreeItem9");
            }
            sbLastVarDate.Append(@" from ST_RDRecord_b as RDRecord_b
                 inner join  ST_RDRecord as RDRecord on RDRecord_b.idRDRecordDTO=RDRecord.id                  
                 ");
            // Inventory is joined only when a code bound exists, because only the code range reads
            // it.
            if ((searchNameB.Length > 0) || (searchNameE.Length > 0))
            {
                sbLastVarDate.Append(@"
                                  inner join  ( select id,code from AA_Inventory )   as Inventory on RDRecord_b.idinventory=Inventory.id");
            }
            sbLastVarDate.Append(" where ");
            if (searchCodeB.Length > 0)
            {
                sbLastVarDate.Append(" RDRecord_b.IDWarehouse in(" + searchCodeB + ") and ");
            }
            if ((searchNameB.Length > 0) && (searchNameE.Length > 0))
            {
                sbLastVarDate.Append(" (Inventory.Code>='" + searchNameB + "' AND Inventory.Code<='" + searchNameE + "') and");
            }
            else if ((searchNameB.Length == 0) && (searchNameE.Length > 0))
            {
                sbLastVarDate.Append(" (Inventory.Code<='" + searchNameE + "') and ");
            }
            else if ((searchNameB.Length > 0) && (searchNameE.Length == 0))
            {
                sbLastVarDate.Append(" (Inventory.Code>='" + searchNameB + "') and");
            }
            // Lines of the first id list count only when their signed quantity is negative, using
            // the same +1/-1 sign rule as the second half.
            sbLastVarDate.Append(@"((IDVoucherType in(");
            sbLastVarDate.Append("'BB007F33-C0F0-4A19-8588-1E0E314D1F56','CE55890B-19DE-45B7-969D-99CAEB47A050'");
            ReportCommonHelper.RemoveRetailString(sbLastVarDate, ",'CE55890B-19DE-45B7-969D-99CAEB47A050'");

            sbLastVarDate.Append(",'21EA9921-40C1-46EB-BF55-2DF64C7CDDFB','8D7408AD-00B4-4B5B-A2EB-1E3E19386C0A'");
            sbLastVarDate.Append(",'C3BE052D-F6CE-4D17-970F-270111C59518'");
            sbLastVarDate.Append(",'9CDE6B76-266C-47F3-AAF6-347D3B23F10B'");
            sbLastVarDate.Append(@") and (case rddirectionflag when 1 then 1 else -1 end)*isNull(RDRecord_b.baseQuantity,0)<0) ");
            // With red vouchers included, lines of a second list of voucher types also count when
            // their signed quantity is negative.
            if (isIncludeRedVoucher)
            {
                sbLastVarDate.Append(@" or (IDVoucherType in('9A2C7C5A-A428-4669-AA40-0AA07758241B','5BC94E04-28DF-4B00-B809-198E3943BE16',
            'D4BCB761-85B3-4F2B-9F8A-1B2A28C78AC6','71778230-49C1-4C8A-8AFB-1C462CDFB3ED','F20C24F5-8559-419F-9C14-1C9FF7F01E28',
            '0CD1BD25-C2E3-4015-8044-6891F33A75CD') and (case rddirectionflag when 1 then 1 else -1 end)*isNull(RDRecord_b.baseQuantity,0)<0)");
            }
            // The parenthesis closes the OR group opened at "((IDVoucherType". The voucher state
            // test and grouping follow, and the group-by columns below must mirror the optional
            // select columns above.
            sbLastVarDate.Append(@") AND  RDRecord.voucherState='CB61249F-8222-44E0-B177-61FBC108AB61' Group by RDRecord_b.idinventory");
            if (isScarpColVisible)
            {
                sbLastVarDate.Append(",RDRecord_b.idwarehouse ");
            }
            if (isBatch)
            {
                sbLastVarDate.Append(",RDRecord_b.Batch ");
            }
            if (isffree0)
            {
                sbLastVarDate.Append(",isnull(RDRecord_b.FreeItem0,'') ");
            }
            if (isffree1)
            {
                sbLastVarDate.Append(",isnull(RDRecord_b.FreeItem1,'') ");
            }
            if (isffree2)
            {
                sbLastVarDate.Append(",isnull(RDRecord_b.FreeItem2,'') ");
            }
            if (isffree3)
            {
                sbLastVarDate.Append(",isnull(RDRecord_b.FreeItem3,'') ");
            }
            if (isffree4)
            {
                sbLastVarDate.Append(",isnull(RDRecord_b.FreeItem4,'') ");
            }
            if (isffree5)
            {
                sbLastVarDate.Append(",isnull(RDRecord_b.FreeItem5,'') ");
            }
            if (isffree6)
            {
                sbLastVarDate.Append(",isnull(RDRecord_b.FreeItem6,'') ");
            }
            if (isffree7)
            {
                sbLastVarDate.Append(",isnull(RDRecord_b.FreeItem7,'') ");
            }
            if (isffree8)
            {
                sbLastVarDate.Append(",isnull(RDRecord_b.FreeItem8,'') ");
            }
            if (isffree9)
            {
                sbLastVarDate.Append(",isnull(RDRecord_b.FreeItem9,'') ");
            }

            // r3 is a third interpreter pass, over sqlContext converted to an
            // AccountReportSqlContext. Its select and group-by name the stage-one columns for the
            // regroup, and inserttable and groupBystr are appended to them.
            sqlContext.SpecialFields.Add("ExpiryDate", "ExpiryDate");
            AccountReportSqlContext accountReportSqlContext = SqlContextConvert<SumReportSqlContext, AccountReportSqlContext>.Convert(sqlContext);
            ReportSqlResult r3 = ReportSqlInterpreterFactory<AccountReportSqlContext>.GetReportSqlResult(accountReportSqlContext);

            r3.SelectSql += inserttable;
            r3.GroupBySql += groupBystr;
            // When voucher code is grouped, voucher code and type code are selected. Voucher id
            // and linked voucher type are taken with min(...) unless already selected, so they
            // need not be grouped.
            if (r3.GroupBySql.IndexOf("VoucherCode") > 0)
            {
                r3.SelectSql += ", VoucherCode as VoucherCode,VoucherTypeCode as VoucherTypeCode ";
                if (!r3.SelectSql.Contains("as voucherId"))
                {
                    r3.SelectSql += ",min(cast( voucherId as varchar(50))) as voucherId";
                }
                if (!r3.SelectSql.Contains("as LinkVoucherType"))
                {
                    r3.SelectSql += ",min(LinkVoucherType) LinkVoucherType  ";
                }
                if (!r3.SelectSql.Contains("as LinkVoucherTypeCode"))
                {
                    r3.SelectSql += ",min(LinkVoucherTypeCode) LinkVoucherTypeCode  ";
                }
            }
            querysql.Append("max(LastVarDateTable.LastDispatchDate) as LastDispatchDate,");
            querysql.Append(r3.SelectSql);

            // In a filter search, the $_WhereSqlForFilter$ marker inside the built SQL becomes the
            // conditions from GetQueryContextWhereSQL.
            if ((queryContext.FilterContext != null) && (queryContext.FilterContext.IsFilterSearch))
            {
                sql = sql.Replace("$_WhereSqlForFilter$", GetQueryContextWhereSQL(queryContext.FilterContext));
            }
            // Stage one is named after the context's temp table name plus "1". SELECT ... INTO
            // fails if the target already exists, so any leftover table is truncated and dropped
            // first.
            string tmpTableName = "TEMP_0_ST_" + sqlContext.DbTempTableName + "1";
            this.dbSession = DBSessionFactory.getUserCtrlTranSession();
            this.dbSession.execute(" if exists (select name from sysobjects where id = object_id(N'"
               + tmpTableName + "') and OBJECTPROPERTY(id, N'IsUserTable') = 1)"
               + "begin truncate table " + tmpTableName + "; drop table " + tmpTableName + " end");
            this.dbSession = DBSessionFactory.getUserCtrlTranSession();
            // The whole union is materialized into stage one under the derived-table alias
            // tempTable.
            this.dbSession.execute("select * into "
                        + tmpTableName + " from (" + sql.ToString() + ") tempTable ");

            // The regroup reads stage one as totalTable and left-joins the lookup on inventory,
            // warehouse and any active batch or free item. Keys are compared through
            // isnull(...,'') so null keys still match.
            querysql.Append(" from " + tmpTableName + " as totalTable ");
            querysql.Append(" Left join (" + sbLastVarDate.ToString()); ;
            querysql.Append(") LastVarDateTable on (LastVarDateTable.Lastidinventory=totalTable.idinventory ");

            if (isScarpColVisible)
            {
                querysql.Append(" and LastVarDateTable.LastIDWareHouse=totalTable.IDWareHouse ");
            }
            if (isBatch)
            {
                querysql.Append(" and isnull(LastVarDateTable.LastBatch,'')=isnull(totalTable.Batch,'') ");
            }
            if (isffree0)
            {
                querysql.Append(" and isnull(LastVarDateTable.LastFreeItem0,'')=isnull(totalTable.FreeItem0,'') ");
            }
            if (isffree1)
            {
                querysql.Append(" and isnull(LastVarDateTable.LastFreeItem1,'')=isnull(totalTable.FreeItem1,'') ");
            }
            if (isffree2)
            {
                querysql.Append(" and isnull(LastVarDateTable.LastFreeItem2,'')=isnull(totalTable.FreeItem2,'') ");
            }
            if (isffree3)
            {
                querysql.Append(" and isnull(LastVarDateTable.LastFreeItem3,'')=isnull(totalTable.FreeItem3,'') ");
            }
            if (isffree4)
            {
                querysql.Append(" and isnull(LastVarDateTable.LastFreeItem4,'')=isnull(totalTable.FreeItem4,'') ");
            }
            if (isffree5)
            {
                querysql.Append(" and isnull(LastVarDateTable.LastFreeItem5,'')=isnull(totalTable.FreeItem5,'') ");
            }
            if (isffree6)
            {
                querysql.Append(" and isnull(LastVarDateTable.LastFreeItem6,'')=isnull(totalTable.FreeItem6,'') ");
            }
            if (isffree7)
            {
                querysql.Append(" and isnull(LastVarDateTable.LastFreeItem7,'')=isnull(totalTable.FreeItem7,'') ");
            }
            if (isffree8)
            {
                querysql.Append(" and isnull(LastVarDateTable.LastFreeItem8,'')=isnull(totalTable.FreeItem8,'') ");
            }
            if (isffree9)
            {
                querysql.Append(" and isnull(LastVarDateTable.LastFreeItem9,'')=isnull(totalTable.FreeItem9,'') ");
            }
            // Grouping starts with ValueType, so rows from the two union halves are never merged.
            // HAVING drops groups whose summed BaseQuantity is zero or negative.
            querysql.Append(") group by ValueType, " + r3.GroupBySql.ToString());
            querysql.Append(" Having sum(basequantity)>0");

            // Stage two and the final table are cleared the same way before being filled, because
            // both are created with SELECT ... INTO.
            string OutTmpTableName = "TEMP_0_ST_" + this.sqlContext.DbTempTableName;
            this.dbSession = DBSessionFactory.getUserCtrlTranSession();
            this.dbSession.execute(" if exists (select name from sysobjects where id = object_id(N'"
               + OutTmpTableName + "') and OBJECTPROPERTY(id, N'IsUserTable') = 1)"
               + "begin truncate table " + OutTmpTableName + ";drop table " + OutTmpTableName + " end");
            this.dbSession = DBSessionFactory.getUserCtrlTranSession();
            this.dbSession.execute(" if exists (select name from sysobjects where id = object_id(N'"
              + this.sqlContext.DbTempTableName + "') and OBJECTPROPERTY(id, N'IsUserTable') = 1)"
              + "begin truncate table " + this.sqlContext.DbTempTableName + ";drop table " + this.sqlContext.DbTempTableName + " end");

            this.dbSession = DBSessionFactory.getUserCtrlTranSession();
            this.dbSession.execute(" select * into "
              + OutTmpTableName + " from (" + querysql.ToString() + ") temptable ");

            this.dbSession = DBSessionFactory.getUserCtrlTranSession();

            // The final table copies stage two and adds rowIndex numbered by IDENTITY(int,1,1),
            // e.g. three rows get 1, 2 and 3.
            this.dbSession.execute(" select rowIndex=Identity(int,1,1),* into " + this.sqlContext.DbTempTableName + " from " + OutTmpTableName);

            // The rows are already in sqlContext.DbTempTableName; only " select 1 " is handed
            // back.
            return " select 1 ";
        }

        /// <summary>
        /// The result table is built inside GetReportSql, so this override does nothing with the
        /// SQL it receives.
        /// </summary>
        protected override void CreateDataBaseTableByReportSql(string reportSql)
        { }

        /// <summary>
        /// 创建报表查询上下文
        /// </summary>
        /// <param name="queryContext">报表查询上下文</param>
        /// <returns>报表查询上下文</returns>
        protected override SumReportSqlContext InitReportSqlContext(ReportQueryContext queryContext)
        {
            // The context is built from the query, then given this report's left-table mappings
            // and data-permission mapping. The multi-unit flag is refreshed here, before
            // GetReportSql reads it.
            sqlContext = new SumReportSqlContextBuilder(queryContext).GenerateReportSqlContext();
            //公共部分处理
            sqlContext.FieldsAndLeftTablesMappingInfo = GetFieldsAndLeftTablesMapping();
            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
            isHaveMultiUnit = STSqlHelper.IsHaveUsedMultiUnit();

            // The SubUnit output column reads the unit name from the ReportSubunitName join that
            // GetReportSql adds.
            sqlContext.SpecialFields.Add("SubUnit", "ReportSubunitName.name");

            // Date choice: the search-plan begin date if present, otherwise the manage full-view
            // date, otherwise the current time.
            DateTime date;
            if (sqlContext.SearchPlanItems["RDRecord.VoucherDate"] != null && sqlContext.SearchPlanItems["RDRecord.VoucherDate"].BeginValue.Length > 0)
            {
                date = System.Convert.ToDateTime(sqlContext.SearchPlanItems["RDRecord.VoucherDate"].BeginValue);
            }
            else
            {
                if (STSqlHelper.GetManageFullViewArgu(sqlContext))
                {
                    date = System.DateTime.Parse(STSqlHelper.AnalyManageFullViewArgu(sqlContext, "ObsoleteMaterialRpt", false));
                }
                else
                {
                    date = System.Convert.ToDateTime(DateTime.Now);
                }

            }

            //由于虚表的关系，DBUtil内部生成的那些NoShowField，在内存表的情况下获取不到，所以改成写到这里
            #region 这些名字没有任意用处，用于分页设置输出报表列的
            sqlContext.NoShowFields.Add("BaseQuantity0");
            sqlContext.NoShowFields.Add("SubQuantity0");
            sqlContext.NoShowFields.Add("Amount0");
            sqlContext.NoShowFields.Add("BaseQuantity1");
            sqlContext.NoShowFields.Add("SubQuantity1");
            sqlContext.NoShowFields.Add("Amount1");
            sqlContext.NoShowFields.Add("BaseQuantity2");
            sqlContext.NoShowFields.Add("SubQuantity2");
            sqlContext.NoShowFields.Add("Amount2");
            sqlContext.NoShowFields.Add("BaseQuantity3");
            sqlContext.NoShowFields.Add("SubQuantity3");
            sqlContext.NoShowFields.Add("Amount3");
            sqlContext.NoShowFields.Add("BaseQuantity4");
            sqlContext.NoShowFields.Add("SubQuantity4");
            sqlContext.NoShowFields.Add("Amount4");
            sqlContext.NoShowFields.Add("BaseQuantity");
            sqlContext.NoShowFields.Add("SubQuantity");
            sqlContext.NoShowFields.Add("Amount");

            sqlContext.NoShowFields.Add("VoucherTypeCode");
            sqlContext.NoShowFields.Add("LinkVoucherType");
            sqlContext.NoShowFields.Add("LinkVoucherTypeCode");
            sqlContext.NoShowFields.Add("voucherId");
            sqlContext.NoShowFields.Add("LastDispatchDate");
            #endregion


            return sqlContext;
        }

        /// <summary>
        /// 数据权限属性外键关联字典（数据权限属性名和所属单据外键列名的映射）
        /// </summary>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            // Warehouse, inventory and project rights map to detail (RDRecord_b) columns;
            // department, clerk, maker and partner map to header (RDRecord) columns. Each call
            // returns a new dictionary.
            Dictionary<string, string> dicDataAuthFieldMapping = new Dictionary<string, string>();

            dicDataAuthFieldMapping["DepartmentDTO"] = "RDRecord.iddepartment";
            dicDataAuthFieldMapping["PersonDTO"] = "RDRecord.idclerk";
            dicDataAuthFieldMapping["UserDTO"] = "RDRecord.makerId";
            dicDataAuthFieldMapping["WarehouseDTO"] = "RDRecord_b.idwarehouse";
            dicDataAuthFieldMapping["PartnerDTO"] = "RDRecord.idpartner";
            dicDataAuthFieldMapping["InventoryDTO"] = "RDRecord_b.idinventory";
            dicDataAuthFieldMapping["ProjectDTO"] = "RDRecord_b.IDProject";
            return dicDataAuthFieldMapping;
        }

        /// <summary>
        /// Adds one header column and its child columns (quantity, optional secondary quantity and
        /// amount) through reportService.AddCustomerTableCols. index selects the bucket fields,
        /// e.g. BaseQuantity2, while isSum switches to the unnumbered total fields and the "Total"
        /// header. flag sets whether the secondary column can be displayed.
        /// </summary>
        private void AddColumn(IReportService reportService, object userId, string reportName, string Column, int index, bool flag, bool isSum)
        {
            object colID;
            //避免与其他行的序号重叠。与固定列保持间隔，所有列之间保持间隔。
            int showIndex = 300 + 4 * index;
            Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo accountInfo = ServiceFactory.getService(typeof(Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo)) as Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo;
            // Quantity decimal digits from the account settings feed the number format, e.g. 2
            // digits gives "N2".
            int QuantityDigits = accountInfo.GetQuantityDecimalDigits("QuantityPrecision");
            IList<ReportTableCol> cols = new List<ReportTableCol>();
            //上级节点
            ReportTableCol upCol = new ReportTableCol();
            // Each column takes the next number after 300 + 4*index. For index 2 the header gets
            // 309, quantity 310, secondary quantity 311 and amount 312, or 311 when there is no
            // secondary column.
            showIndex++;
            colID = Guid.NewGuid();
            upCol.ID = colID;
            upCol.Idparent = null;

            upCol.Title = Column;
            // Bucket headers are named BeginColumn{index}, which matches a pattern GenerateColumn
            // deletes before rebuilding.
            upCol.FieldName = isSum ? "Total" : "BeginColumn" + index.ToString();
            upCol.Display = true;
            upCol.MustDisplay = true;
            upCol.FixedHeader = false;
            upCol.TotalSum = false;
            upCol.CanSum = (int)FieldComputeType.NotSetted;
            upCol.UserSort = false;
            upCol.Width = 360;
            upCol.CanDisplay = true;
            upCol.IsHeader = false;
            upCol.OriginalTitle = upCol.Title;
            upCol.SqlSort = (int)SortType.RPT_NOSORT;
            upCol.ShowIndex = showIndex;

            cols.Add(upCol);

            ReportTableCol t = new ReportTableCol();
            showIndex++;
            t.ID = Guid.NewGuid();
            t.Idparent = colID;
            StringBuilder sColumn = new StringBuilder();
            StringBuilder sbSumSub = new StringBuilder();
            t.Title = "数量";
            t.FieldName = "BaseQuantity" + (isSum ? "" : index.ToString());
            t.Display = true;
            t.FixedHeader = false;
            t.TotalSum = true;
            t.CanSum = (int)FieldComputeType.Sum;
            t.UserSort = true;
            t.Width = 120;
            t.Format = "N" + QuantityDigits;
            t.CanDisplay = true;
            t.IsHeader = false;
            t.OriginalTitle = t.Title;
            t.SqlSort = (int)SortType.RPT_NOSORT;
            //“累计日期前”期初数量列值=（累计日期之前日期所有入库（进仓类转储单、进仓入库类单据等）数量-所有出库（出仓类转储单.出仓出库类单据等）数量>0?（
            //累计日期之前日期所有入库（进仓类转储单、进仓入库类单据等的）数量-所有出库（出仓类转储单.出仓出库类单据等的）数量）:0）
            //“1-30天”期初数量 =（1-30天之间进仓类转储单、进仓入库类单据等数量>0?（1-30天之间进仓类转储单、进仓入库类单据等的）数量 :0
            //，,,30-45天，45-60天
            //最后一列“61天以上”期初数量=（61天以上的进仓类转储单、进仓入库类单据等的）数量。
            t.DataType = (int)DataType.Num;
            t.HideZeroValue = true;
            t.ShowIndex = showIndex;
            //累计日期前的期初AndAmount3
            if (!isSum)
            {
                // Bucket 0: ValueType 1 rows show BaseQuantity0 as is. Other rows show 0 when it
                // is not positive, all of it when the net total covers it, otherwise the positive
                // net total, otherwise 0. E.g. BaseQuantity0 40 with net total 25 shows 25. Footer
                // and group rows sum the same expression.
                if (index == 0)
                {
                    t.OutputValue = @"=IIF(Fields!ValueType.Value=1,fields!BaseQuantity0.value,iif(CDbl(fields!BaseQuantity0.value)<=0.00,0.00,iif( CDbl(CDbl(fields!BaseQuantity.value) - CDbl(fields!BaseQuantity0.value)) >= CDbl(0),CDbl(fields!BaseQuantity0.value),iif( CDbl(fields!BaseQuantity.value) > CDbl(0),CDbl(fields!BaseQuantity.value),0) )))";
                    t.FootOutputValue = "=sum(IIF(Fields!ValueType.Value=1,fields!BaseQuantity0.value,iif(CDbl(fields!BaseQuantity0.value)<=0.00,0.00,iif( CDbl(CDbl(fields!BaseQuantity.value) - CDbl(fields!BaseQuantity0.value)) >= CDbl(0),CDbl(fields!BaseQuantity0.value),iif( CDbl(fields!BaseQuantity.value) > CDbl(0),CDbl(fields!BaseQuantity.value),0) ))))";
                    t.GroupOutputValue = "=sum(IIF(Fields!ValueType.Value=1,fields!BaseQuantity0.value,iif(CDbl(fields!BaseQuantity0.value)<=0.00,0.00,iif( CDbl(CDbl(fields!BaseQuantity.value) - CDbl(fields!BaseQuantity0.value)) >= CDbl(0),CDbl(fields!BaseQuantity0.value),iif( CDbl(fields!BaseQuantity.value) > CDbl(0),CDbl(fields!BaseQuantity.value),0) ))))";
                }
                else
                {
                    //公式：（相对日期内的截止该日期前所有异动-相对日期内的截止该日期前所有出库异动）>0？（相对日期内的截止该日期前所有异动-相对日期内的出库异动）:
                    //（逐级累减 (截止该日期前所有异动-截止该日期前所有出库异动）>0？（逐级累减（截止该日期前所有异动-截止该日期前所有出库异动））:0）；
                    sColumn.Append(@"iif( CDbl(CDbl(fields!BaseQuantity.value) - iif(CDbl(fields!BaseQuantity" + index.ToString() +
                        ".value)<=0.00,0.00,CDbl(fields!BaseQuantity" + index.ToString() + ".value)) ");
                    // Later buckets subtract the positive parts of all newer buckets. The bucket
                    // shows in full if the net total still covers it, otherwise whatever is left
                    // of the total, otherwise 0. With net total 100 and buckets 30, 50, 40: bucket
                    // 1 shows 50 because 100-50-30 = 20 ≥ 0, and bucket 2 shows 20 because
                    // 100-40-30-50 < 0 but 100-30-50 = 20.
                    for (int i = 0; i < index; i++)
                    {

                        sbSumSub.Append(" - iif(CDbl(fields!BaseQuantity" + i + ".value)<=0.00,0.00,CDbl(fields!BaseQuantity" + i + ".value))");
                    }
                    sColumn.Append(sbSumSub.ToString()
                        + ")>= CDbl(0),CDbl(fields!BaseQuantity" + index.ToString() + ".value),iif(CDbl(CDbl(fields!BaseQuantity.value) "
                        + sbSumSub.ToString() + ") >= CDbl(0),CDbl(CDbl(fields!BaseQuantity.value) " + sbSumSub.ToString() + "),0))");

                    // ValueType 1 rows skip the allocation and show the bucket value directly;
                    // only ValueType 0 rows go through the deduction chain.
                    t.OutputValue = @"=IIF(Fields!ValueType.Value=1,CDbl(fields!" + t.FieldName + ".value)," + sColumn.ToString() + " )";
                    t.FootOutputValue = "=sum(IIF(Fields!ValueType.Value=1,CDbl(fields!" + t.FieldName + ".value)," + sColumn.ToString() + " ))";
                    t.GroupOutputValue = "=sum(IIF(Fields!ValueType.Value=1,CDbl(fields!" + t.FieldName + ".value)," + sColumn.ToString() + " ))";
                }
            }
            else
            {
                // The total quantity column shows a negative net as 0.
                t.OutputValue = "=IIF(CDbl(Fields!BaseQuantity.Value)<=0.00,0.00,CDbl(Fields!BaseQuantity.Value))";
                t.FootOutputValue = "=sum(IIF(CDbl(Fields!BaseQuantity.Value)<=0.00,0.00,CDbl(Fields!BaseQuantity.Value)))";
                t.GroupOutputValue = "=sum(IIF(CDbl(Fields!BaseQuantity.Value)<=0.00,0.00,CDbl(Fields!BaseQuantity.Value)))";
            }
            cols.Add(t);

            // The secondary quantity column follows the same allocation over the SubQuantity
            // fields and exists only when multi-unit is in use.
            if (isHaveMultiUnit)
            {
                t = new ReportTableCol();
                showIndex++;
                t.ID = Guid.NewGuid();
                t.Idparent = colID;
                sColumn = new StringBuilder();
                sbSumSub = new StringBuilder();
                t.Title = "辅数量";
                t.FieldName = "SubQuantity" + (isSum ? "" : index.ToString());
                t.Display = flag;
                t.FixedHeader = false;
                t.TotalSum = true;
                t.CanSum = (int)FieldComputeType.Sum;
                t.UserSort = true;
                t.Width = 120;
                t.Format = "N" + QuantityDigits;
                t.CanDisplay = flag;
                t.IsHeader = false;
                t.OriginalTitle = t.Title;
                t.SqlSort = (int)SortType.RPT_NOSORT;

                t.DataType = (int)DataType.Num;
                t.HideZeroValue = true;
                t.ShowIndex = showIndex;
                if (!isSum)
                {
                    //累计日期前的期初AndAmount3
                    if (index == 0)
                    {
                        t.OutputValue = @"=IIF(Fields!ValueType.Value=1,CDbl(fields!SubQuantity0.value),iif(CDbl(fields!SubQuantity0.value)<=0.00,0.00,iif( CDbl(CDbl(fields!SubQuantity.value) - CDbl(fields!SubQuantity0.value)) > CDbl(0),CDbl(fields!SubQuantity0.value),iif( CDbl(fields!SubQuantity.value) > CDbl(0),CDbl(fields!SubQuantity.value),0) )))";
                        t.FootOutputValue = "=sum(IIF(Fields!ValueType.Value=1,CDbl(fields!SubQuantity0.value),iif(CDbl(fields!SubQuantity0.value)<=0.00,0.00,iif( CDbl(CDbl(fields!SubQuantity.value) - CDbl(fields!SubQuantity0.value)) > CDbl(0),CDbl(fields!SubQuantity0.value),iif( CDbl(fields!SubQuantity.value) > CDbl(0),CDbl(fields!SubQuantity.value),0) ))))";
                        t.GroupOutputValue = "=sum(IIF(Fields!ValueType.Value=1,CDbl(fields!SubQuantity0.value),iif(CDbl(fields!SubQuantity0.value)<=0.00,0.00,iif( CDbl(CDbl(fields!SubQuantity.value) - CDbl(fields!SubQuantity0.value)) > CDbl(0),CDbl(fields!SubQuantity0.value),iif( CDbl(fields!SubQuantity.value) > CDbl(0),CDbl(fields!SubQuantity.value),0) ))))";
                    }
                    else
                    {
                        sColumn.Append(@"iif( CDbl(CDbl(fields!SubQuantity.value) - iif(CDbl(fields!SubQuantity" + index.ToString() +
                            ".value)<=0.00,0.00,CDbl(fields!SubQuantity" + index.ToString() + ".value)) ");
                        for (int i = 0; i < index; i++)
                        {
                            sbSumSub.Append(" - iif(CDbl(fields!SubQuantity" + i + ".value)<=0.00,0.00,CDbl(fields!SubQuantity" + i + ".value)) ");
                        }
                        sColumn.Append(sbSumSub.ToString() + ") >= CDbl(0),CDbl(fields!SubQuantity" + index.ToString() + ".value),iif(CDbl(CDbl(fields!SubQuantity.value) "
                            + sbSumSub.ToString() + ") >= CDbl(0),CDbl(CDbl(fields!SubQuantity.value) " + sbSumSub.ToString() + "),0))");

                        t.OutputValue = @"=IIF(Fields!ValueType.Value=1,CDbl(fields!" + t.FieldName + ".value)," + sColumn.ToString() + " )";
                        t.FootOutputValue = "=sum(IIF(Fields!ValueType.Value=1,CDbl(fields!" + t.FieldName + ".value)," + sColumn.ToString() + " ))";
                        t.GroupOutputValue = "=sum(IIF(Fields!ValueType.Value=1,CDbl(fields!" + t.FieldName + ".value)," + sColumn.ToString() + " ))";
                    }
                }
                else
                {
                    t.OutputValue = "=IIF(CDbl(Fields!SubQuantity.Value)<=0.00,0.00,CDbl(Fields!SubQuantity.Value))";
                    t.FootOutputValue = "=sum(IIF(CDbl(Fields!SubQuantity.Value)<=0.00,0.00,CDbl(Fields!SubQuantity.Value)))";
                    t.GroupOutputValue = "=sum(IIF(CDbl(Fields!SubQuantity.Value)<=0.00,0.00,CDbl(Fields!SubQuantity.Value)))";
                }

                cols.Add(t);
            }

            t = new ReportTableCol();
            showIndex++;
            t.ID = Guid.NewGuid();
            t.Idparent = colID;
            sColumn = new StringBuilder();
            sbSumSub = new StringBuilder();
            t.Title = "库存金额";
            t.FieldName = "Amount" + (isSum ? "" : index.ToString());
            t.Display = true;
            t.FixedHeader = false;
            t.TotalSum = true;
            t.IsShowChart = true;
            t.CanSum = (int)FieldComputeType.Sum;
            t.UserSort = true;
            t.Width = 120;
            t.CanDisplay = true;
            t.IsHeader = false;
            t.Format = "N2";
            t.OriginalTitle = t.Title;
            t.SqlSort = (int)SortType.RPT_NOSORT;
            t.DataType = (int)DataType.Num;
            t.HideZeroValue = true;
            t.ShowIndex = showIndex;
            if (!isSum)
            {
                // Amount columns run the tests on quantities but show amounts. A bucket shows
                // Amount{index} when its quantity fits inside the net total; otherwise it shows
                // the total Amount minus the positive amounts of the newer buckets.
                if (index == 0)//累计日期前的期初AndAmount3
                {
                    t.OutputValue = @"=IIF(Fields!ValueType.Value=1,CDbl(fields!Amount0.value),iif(CDbl(fields!BaseQuantity0.value)<=0.00,0.00,iif( CDbl(CDbl(fields!BaseQuantity.value) - CDbl(fields!BaseQuantity0.value)) >= CDbl(0),CDbl(fields!Amount0.value),iif( CDbl(fields!BaseQuantity.value) > CDbl(0),CDbl(fields!Amount.value),0) )))";
                    t.FootOutputValue = "=sum(IIF(Fields!ValueType.Value=1,CDbl(fields!Amount0.value),iif(CDbl(fields!BaseQuantity0.value)<=0.00,0.00,iif( CDbl(CDbl(fields!BaseQuantity.value) - CDbl(fields!BaseQuantity0.value)) >= CDbl(0),CDbl(fields!Amount0.value),iif( CDbl(fields!BaseQuantity.value) > CDbl(0),CDbl(fields!Amount.value),0) ))))";
                    t.GroupOutputValue = "=sum(IIF(Fields!ValueType.Value=1,CDbl(fields!Amount0.value),iif(CDbl(fields!BaseQuantity0.value)<=0.00,0.00,iif( CDbl(CDbl(fields!BaseQuantity.value) - CDbl(fields!BaseQuantity0.value)) >= CDbl(0),CDbl(fields!Amount0.value),iif( CDbl(fields!BaseQuantity.value) > CDbl(0),CDbl(fields!Amount.value),0) ))))";
                }
                else
                {
                    // sbSumSub holds the quantity deductions used in the tests; sbSumSub1 holds
                    // the amount deductions used for the fallback value.
                    StringBuilder sbSumSub1 = new StringBuilder();
                    sColumn.Append(@"iif( CDbl(CDbl(fields!BaseQuantity.value) - iif(CDbl(fields!BaseQuantity" + index.ToString() +
                        ".value)<=0.00,0.00,CDbl(fields!BaseQuantity" + index.ToString() + ".value)) ");
                    for (int i = 0; i < index; i++)
                    {
                        sbSumSub.Append(" - iif(CDbl(fields!BaseQuantity" + i + ".value)<=0.00,0.00,CDbl(fields!BaseQuantity" + i + ".value))");
                        sbSumSub1.Append(" - iif(CDbl(fields!Amount" + i + ".value)<=0.00,0.00,CDbl(fields!Amount" + i + ".value)) ");
                    }


                    sColumn.Append(sbSumSub.ToString() + ")>= CDbl(0),CDbl(fields!Amount" + index.ToString() + ".value),iif(CDbl(CDbl(fields!BaseQuantity.value) "
                        + sbSumSub.ToString() + ") >= CDbl(0),CDbl(CDbl(fields!Amount.value) " + sbSumSub1.ToString() + "),0))");

                    t.OutputValue = @"=IIF(Fields!ValueType.Value=1,CDbl(fields!" + t.FieldName + ".value)," + sColumn.ToString() + " )";
                    t.FootOutputValue = "=sum(IIF(Fields!ValueType.Value=1,CDbl(fields!" + t.FieldName + ".value)," + sColumn.ToString() + " ))";
                    t.GroupOutputValue = "=sum(IIF(Fields!ValueType.Value=1,CDbl(fields!" + t.FieldName + ".value)," + sColumn.ToString() + " ))";
                }
            }
            else
            {
                // The total amount is shown as is, including negative values.
                t.OutputValue = "=CDbl(Fields!Amount.Value)";
                t.FootOutputValue = "=sum(CDbl(Fields!Amount.Value))";
                t.GroupOutputValue = "=sum(CDbl(Fields!Amount.Value))";
            }

            cols.Add(t);

            // All columns are registered in one call, with the header first so that its ID exists
            // for the children's Idparent.
            reportService.AddCustomerTableCols(reportName, false, userId, cols, false);

        }

        private string getCurrentUserId()
        {
            // The user comes from the session's "userInfo" entry; a missing entry throws
            // SessionException instead of returning an empty id.
            UserSession session = SessionManager.getSession(); ;
            UserInfo userInfo = (UserInfo)session["userInfo"];
            if (userInfo == null)
            {
                throw new Ufida.T.EAP.ErrorInfo.SessionException();
            }

            return userInfo.UserID;
        }

        private static string EscapeSqlLiteral(string value)
        {
            // Doubles each single quote so the value fits inside a quoted SQL literal, e.g. a'b
            // becomes a''b; null is returned as null.
            return value == null ? value : value.Replace("'", "''");
        }

        private static string ToSqlInList(string value)
        {
            // Splits on commas, trims each item, strips one pair of enclosing quotes (turning
            // doubled quotes back into single ones) and re-quotes it escaped. E.g. "'A', B" gives
            // 'A','B', and an empty string gives ''.
            string[] items = value.Split(',');
            for (int i = 0; i < items.Length; i++)
            {
                string item = items[i].Trim();
                if (item.Length >= 2 && item.StartsWith("'") && item.EndsWith("'"))
                {
                    item = item.Substring(1, item.Length - 2).Replace("''", "'");
                }
                items[i] = "'" + EscapeSqlLiteral(item) + "'";
            }
            return string.Join(",", items);
        }

        /// <summary>
        /// Current user's id, refreshed by GetInterval and UpdateInterval and written into the
        /// ST_AgeAnalysisRptSet statements.
        /// </summary>
        private string userId = "";

        /// <summary>
        /// Runs when the new list differs from the session's "dayList" or when isArFlag is 2. The
        /// user's saved limits are deleted, each non-empty entry is inserted again, and
        /// GenerateColumn rebuilds the columns. Any exception from GenerateColumn is caught and
        /// discarded, so the saved limits remain even when the columns are not rebuilt.
        /// </summary>
        public void UpdateInterval(ArrayList daysList, int isArFlag)
        {
            isHaveMultiUnit = STSqlHelper.IsHaveUsedMultiUnit();
            ArrayList olddaysList = (ArrayList)HttpContext.Current.Session["dayList"];
            if (!(Equals(olddaysList, daysList)) || isArFlag == 2 || !(Equals(olddaysList, daysList)))
            {

                userId = getCurrentUserId();
                string dayperiod = "";

                this.dbSession = DBSessionFactory.getUserCtrlTranSession();
                this.dbSession.executeNonQuery("delete from ST_AgeAnalysisRptSet where reportName='ST_AgeAnalysisRpt'  and userId='" + userId + "' ");

                // Null and empty entries, including the trailing open-bucket marker, are not
                // stored; GetInterval adds the marker back when reading.
                for (int i = 0; i < daysList.Count; i++)
                {
                    if (daysList[i] == null)
                    {
                        dayperiod = "";
                    }
                    else
                    {
                        dayperiod = daysList[i].ToString();
                    }
                    if (dayperiod.Length > 0)
                    {
                        this.dbSession = DBSessionFactory.getUserCtrlTranSession();
                        this.dbSession.executeNonQuery("insert ST_AgeAnalysisRptSet(id,userId,reportName,days) values(newid(),'" + userId + "','ST_AgeAnalysisRpt','" + EscapeSqlLiteral(dayperiod) + "')");
                    }


                }

                try
                {
                    GenerateColumn(userId, daysList);
                }
                catch (Exception)
                {
                }
            }

        }

        /// <summary>
        /// The calls in UpdateInterval bind to this ArrayList overload rather than object.Equals.
        /// Lists are equal only when both exist, have the same count, and every pair of items has
        /// the same ToString text, so "30" and 30 compare equal.
        /// </summary>
        private bool Equals(ArrayList al1, ArrayList al2)
        {
            bool isEqual = true;
            if (al1 == null || al2 == null)
            {
                return false;
            }
            if (al1.Count != al2.Count)
            {
                return false;
            }
            int maxCount = 0;

            if (al1.Count > al2.Count)
            {
                maxCount = al1.Count;
            }
            else
            {
                maxCount = al2.Count;
            }
            for (int i = 0; i < maxCount; i++)
            {
                if (al1[i].ToString() == al2[i].ToString())
                {
                    isEqual = true;
                }
                else
                {
                    isEqual = false;
                    return isEqual;
                }
            }
            return isEqual;
        }

        /// <summary>
        /// Saved limits for the user come first, then "" for the open bucket. If none are saved,
        /// the defaults are used, and UpdateInterval stores them and builds the columns. The list
        /// goes into the session after UpdateInterval, because UpdateInterval compares against the
        /// list left by the previous call.
        /// </summary>
        public ArrayList GetInterval(int isArFlag)
        {
            daysList = new ArrayList();

            userId = getCurrentUserId();

            if (HttpContext.Current.Session["isEnterFromInventory"] != null)
            {
                isEnterFromInventory = (bool)HttpContext.Current.Session["isEnterFromInventory"];
            }
            //验证是否保存过用户自定义的区间
            this.dbSession = DBSessionFactory.getUserCtrlTranSession();
            // distinct drops repeated limits; the ordering of the days column is done by the
            // database.
            UFTable UFTable = this.dbSession.findTable("select distinct days from ST_AgeAnalysisRptSet  where reportName='ST_AgeAnalysisRpt'and userId='" + userId + "' Order by Days asc ");
            if (UFTable.DataTable != null && UFTable.DataTable.Rows.Count >= 1)
            {
                string day = "";
                //用户自定义区间
                for (int i = 0; i < UFTable.DataTable.Rows.Count; i++)
                {
                    day = UFTable.DataTable.Rows[i]["days"].ToString();
                    daysList.Add(day);
                }
                daysList.Add("");

                // The flag set on an earlier default-limits call from the inventory centre is
                // cleared here. UpdateInterval is called with isArFlag 2, so columns are rebuilt
                // even when the list is unchanged.
                if (isEnterFromInventory)//从进销存
                {
                    isEnterFromInventory = false;
                    HttpContext.Current.Session["isEnterFromInventory"] = isEnterFromInventory;
                    UpdateInterval(daysList, 2);
                }
            }
            else
            {
                //默认的
                daysList.Add("30");
                daysList.Add("60");
                daysList.Add("90");
                daysList.Add("120");
                daysList.Add("");
                UpdateInterval(daysList, 1);
                // GetInventoryCentreArgu reads sqlContext, so this path needs the context to be
                // built already.
                if (STSqlHelper.GetInventoryCentreArgu(sqlContext))
                {
                    isEnterFromInventory = true;
                    HttpContext.Current.Session["isEnterFromInventory"] = isEnterFromInventory;
                }
            }
            HttpContext.Current.Session["dayList"] = daysList;

            return daysList;
        }

        /// <summary>
        /// 列区间
        /// </summary>
        /// <param name="userId"></param>
        private void GenerateColumn(string userId, ArrayList daysList)
        {
            // Removes the user's custom columns on ST_StockAgeRpt whose field names contain
            // BeginColumn, Quantity, Amount or Total. It then adds one column group per bucket
            // title and a final total group at an index equal to the bucket count. desArList is
            // left holding the titles.
            IReportService reportService = ServiceFactory.getService(typeof(IReportService)) as IReportService;
            string strWhere = "(fieldname like '%BeginColumn%' or fieldname like '%Quantity%' or fieldname like '%Amount%' or fieldname like '%Total%')";
            reportService.DeleteCustomerTableColsByWhere("ST_StockAgeRpt", false, userId, strWhere);
            desArList = GetIntervalName(daysList);
            for (int i = 0; i < desArList.Count; i++)
            {
                AddColumn(reportService, userId, "ST_StockAgeRpt", desArList[i].ToString(), i, isHaveMultiUnit, false);
            }
            AddColumn(reportService, userId, "ST_StockAgeRpt", "合计", desArList.Count, isHaveMultiUnit, true);
        }
        /// <summary>
        /// Bucket titles from the most recent GetIntervalName call; every call overwrites it.
        /// </summary>
        ArrayList desArList = null;//月份对应的账龄
        /// <summary>
        /// Inventory column name passed to SCMHelper.GetSubUnit to find the secondary unit column.
        /// </summary>
        string DefaultUnit = "idUnitByStock";
        /// <summary>
        /// This field initializer reads BusinessContext.Current when the report object is
        /// constructed, so a current business context must exist at that time. The value is the
        /// precision argument for the secondary-quantity expression.
        /// </summary>
        int QuantityPrecision = Ufida.T.BAP.Base.BusinessContext.Current.AccountInfo.QuantityPrecision;
        /// <summary>
        /// 账龄区间
        /// </summary>
        /// <param name="daysList"></param>
        /// <returns></returns>
        public ArrayList GetIntervalName(ArrayList daysList)
        {
            // Each non-empty limit before the last entry closes a bucket that starts one day after
            // the previous limit. The last entry is skipped, and a final "over" title is built
            // from the last limit. With 30, 60, 90, 120 and "" this gives 0-30, 31-60, 61-90 and
            // 91-120 with the day text, then 120 with the over-day text. A null list returns an
            // empty list.
            string beginDat = "0";
            string endDat = "";
            desArList = new ArrayList();
            int newWeekday = 0;
            if (daysList == null)
            {
                return desArList;
            }
            // Title suffixes come from the ST global resources, so the text follows the resource
            // language.
            string dayText = BapResourceHelper.GetGlobalResourceText("ST", "ClientTip_Common_Day");
            string overDayText = BapResourceHelper.GetGlobalResourceText("ST", "ClientTip_Common_OverDay");
            //账龄区间
            for (int i = 0; i < daysList.Count; i++)
            {
                if (daysList[i] != null && daysList[i].ToString().Length > 0 && i != daysList.Count - 1)
                {
                    endDat = daysList[i].ToString();
                    desArList.Add(beginDat + "-" + endDat + dayText);
                    // A limit that is not an integer makes Convert.ToInt32 throw here.
                    newWeekday = Convert.ToInt32(endDat) + 1;
                    beginDat = newWeekday.ToString();

                }
            }
            //最后天以上 期初数量=(累计日期之前日期所有入库（进仓类转储单、进仓入库类单据等的）数量-所有出库（出仓类转储单.出仓出库类单据等的）数量）大于0的
            desArList.Add(endDat + overDayText);
            return desArList;
        }

        /// <summary>
        /// Returns the columns in order, with any template column named "interval" replaced by one
        /// column per bucket through SetInterval.
        /// </summary>
        public IList<ReportTableColumnInfo> GetDisplayCols(IList<ReportTableColumnInfo> cols, int isArFlag)
        {
            IList<ReportTableColumnInfo> colsList = new List<ReportTableColumnInfo>();
            foreach (ReportTableColumnInfo col in cols)
            {
                if (col.FieldName == "interval")
                {
                    SetInterval(col, ref colsList, isArFlag);
                }
                else
                {
                    colsList.Add(col);
                }
            }
            return colsList;
        }
        /// <summary>
        /// 设置区间
        /// </summary>
        /// <param name="col"></param>
        /// <param name="colsList"></param>
        private void SetInterval(ReportTableColumnInfo col, ref IList<ReportTableColumnInfo> colsList, int isArFlag)
        {
            // Each bucket gets a clone of the template with new ids, FieldName interval1,
            // interval2 and so on, and the bucket title. Children are renamed with the same
            // suffix, and "origAmount" in child footer and group expressions gets it too, e.g.
            // origAmount2 in the second clone. Calling GetInterval here can store limits or
            // rebuild columns as a side effect.
            ArrayList intervalNames = GetIntervalName(GetInterval(isArFlag));

            for (int i = 0; i < intervalNames.Count; i++)
            {
                ReportTableColumnInfo newCol = col.Clone();
                newCol.id = Guid.NewGuid().ToString();
                newCol.FieldName = "interval" + (i + 1);
                newCol.SelectFieldName = newCol.FieldName;
                newCol.Title = intervalNames[i].ToString();
                newCol.OriginalTitle = newCol.Title;

                for (int j = 0; j < newCol.Childs.Count; j++)
                {
                    ReportTableColumnInfo child = newCol.Childs[j];
                    child.id = Guid.NewGuid().ToString();
                    child.FieldName = child.FieldName + (i + 1);
                    child.SelectFieldName = child.FieldName;
                    child.Parent = newCol;
                    if (child.FootOutputValue != null && child.FootOutputValue.Length > 0)
                    {
                        child.FootOutputValue = child.FootOutputValue.Replace("origAmount", "origAmount" + (i + 1));
                    }
                    if (child.GroupOutputValue != null && child.GroupOutputValue.Length > 0)
                    {
                        child.GroupOutputValue = child.GroupOutputValue.Replace("origAmount", "origAmount" + (i + 1));
                    }
                }
                colsList.Add(newCol);
            }
        }

        /// <summary>
        /// 获取筛选Filter的sql:此方法兼容挂ExpandInfo的调用保持与原来的逻辑一致,    1、期间字段单独处理，2、单据类型字段的处理，单据中，单据内容和明细关联实现查询（把该单据下的内容或明细中的物料显示出来）
        /// </summary>
        /// <param name="filterContext"></param>
        /// <returns>filter查询sql</returns>
        protected override Dictionary<string, string> GetFilterSqlDic(FilterContext filterContext, ReportSqlResult sqlResult)
        {
            // For each filter table key (warehouse, inventory or vendor, compared without case),
            // builds a distinct id/name query over the report joins. It adds the table's own join
            // when the interpreter has not joined it, then the report WHERE with the filter marker
            // blanked and the search-plan date range.
            string selectSql = "";
            string nowhereSql = "";
            Dictionary<string, string> filterSqlDic = new Dictionary<string, string>();
            DateTime beginDate = ReportDateHelper.GetBeginDate(sqlContext.SearchPlanInfo.SearchPlanItems);
            DateTime endDate = ReportDateHelper.GetEndDate(sqlContext.SearchPlanInfo.SearchPlanItems);

            // The range covers full days from the start of the begin date to the end of the end
            // date.
            nowhereSql += " and RDRecord.VoucherDate>='" + ReportDateHelper.GetBeginDate(beginDate) + "'  and RDRecord.VoucherDate<='" + ReportDateHelper.GetEndDate(endDate) + "'";
            foreach (string tableName in filterContext.FilterInfo.Keys)
            {
                if (string.Compare(tableName, "warehouse", StringComparison.OrdinalIgnoreCase) == 0)//表名大小写不敏感
                {
                    selectSql = "select distinct warehouse.id as id,warehouse.name as value ";
                    selectSql += sqlResult.JoinSql;
                    if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("Warehouse"))
                    {
                        selectSql += " left join aa_Warehouse Warehouse on Warehouse.id=RDRecord_b.IDWarehouse ";
                    }
                }

                if (string.Compare(tableName, "inventory", StringComparison.OrdinalIgnoreCase) == 0)//表名大小写不敏感
                {
                    selectSql = "select distinct inventory.id as id,inventory.name as value ";
                    selectSql += sqlResult.JoinSql;
                    if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("Inventory"))
                    {
                        selectSql += " left join aa_Inventory Inventory on Inventory.id=RDRecord_b.IDInventory  ";
                    }
                }
                if (string.Compare(tableName, "vendor", StringComparison.OrdinalIgnoreCase) == 0)//表名大小写不敏感，非上下级往来单位是没有往来用意的
                {
                    selectSql = "select distinct vendor.id as id,vendor.name as value ";
                    selectSql += sqlResult.JoinSql;
                    if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("Vendor"))
                    {
                        selectSql += " left join aa_Partner vendor on vendor.id=RDRecord.IDPartner ";
                    }
                }


                // The entry is keyed by the filter table name exactly as given in FilterInfo.
                filterSqlDic[tableName] = selectSql + sqlResult.WhereSql.Replace("$_WhereSqlForFilter$", " ") + nowhereSql;
            }
            return filterSqlDic;
        }

        #region 查询方案中相关信息处理
        /// <summary>
        /// 查询方案中相关信息处理
        /// </summary>
        /// <param name="filterContext"></param>
        /// <returns></returns>
        private string GetQueryContextWhereSQL(FilterContext filterContext)
        {
            // Only the first row's first value of each filter table is used, e.g. the first chosen
            // warehouse id becomes RDRecord_b.IDWarehouse='…'. A DBNull vendor becomes IDPartner
            // is null, and empty tables add nothing.
            string titleWhereSql = "";
            if ((queryContext.FilterContext != null) && (queryContext.FilterContext.IsFilterSearch))
            {
                foreach (string tableName in filterContext.FilterInfo.Keys)
                {
                    DataTable valueTable = filterContext.FilterInfo[tableName];
                    if (string.Compare(tableName, "inventory", StringComparison.OrdinalIgnoreCase) == 0 && valueTable.Rows.Count > 0)
                    {
                        titleWhereSql += " and RDRecord_b.IDInventory='" + EscapeSqlLiteral(valueTable.Rows[0].ItemArray[0].ToString()) + "'";

                    }
                    if (string.Compare(tableName, "warehouse", StringComparison.OrdinalIgnoreCase) == 0 && valueTable.Rows.Count > 0)
                    {
                        titleWhereSql += " and RDRecord_b.IDWarehouse='" + EscapeSqlLiteral(valueTable.Rows[0].ItemArray[0].ToString()) + "'";

                    }
                    if (string.Compare(tableName, "vendor", StringComparison.OrdinalIgnoreCase) == 0 && valueTable.Rows.Count > 0)
                    {
                        if (valueTable.Rows[0].ItemArray[0] is DBNull)
                        {
                            titleWhereSql += " and RDRecord.IDPartner is null ";
                        }
                        else
                        {
                            titleWhereSql += " and RDRecord.IDPartner='" + EscapeSqlLiteral(valueTable.Rows[0].ItemArray[0].ToString()) + "'";
                        }
                    }
                }
            }

            return titleWhereSql;
        }
        #endregion


        /// <summary>
        /// Maps each alias to a table, join text, parent alias and join condition. RDRecord_b is
        /// the root, with " from" and no parent; the others hang from it directly or through
        /// RDRecord, Inventory, Vendor or Project. GetReportSql later replaces the Inventory entry
        /// with the opposite valueType test.
        /// </summary>
        protected Dictionary<string, Dictionary<string, string>> GetFieldsAndLeftTablesMapping()
        {
            Dictionary<string, Dictionary<string, string>> fieldsAndLeftTablesMapping = new Dictionary<string, Dictionary<string, string>>();

            fieldsAndLeftTablesMapping["RDRecord_b"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord_b", " from",
                 "", "", "true");
            // Each a row repeats once per matching b row, so the summed in-quantity is divided by
            // the b count (1 when there is none) before the b outs are subtracted. E.g. an in of
            // 10 matched by two b rows issuing 3 and 4 gives 20/2-7 = 3. Only details with at
            // least one b row are kept.
            fieldsAndLeftTablesMapping["QuantityView"] = ReportSqlBuilder.GetLeftTableMapping(
                 @"(select a.idinventory,a.voucherDetailID,
            SUM(isnull(a.inQuantity,0))/(case when isnull(COUNT(b.id),0)=0 then 1 else isnull(COUNT(b.id),0)  end)-SUM(isnull(b.outQuantity,0)) as bQuantity,
            SUM(isnull(a.inSubQuantity,0))/(case when isnull(COUNT(b.id),0)=0 then 1 else isnull(COUNT(b.id),0)  end)-SUM(isnull(b.outSubQuantity,0)) as sQuantity,
            SUM(isnull(a.inAmount,0))/(case when isnull(COUNT(b.id),0)=0 then 1 else isnull(COUNT(b.id),0)  end)-SUM(isnull(b.outAmount,0)) as tAmount
            from
             ST_SubsidiaryBook a
             left join ST_SubsidiaryBook b on a.voucherDetailID=b.individualID
             where b.individualID is not null
              group by a.idinventory,a.voucherDetailID)  ",
                " left join ", "RDRecord_b",
                   "QuantityView.voucherDetailID=RDRecord_b.id", "false");


            fieldsAndLeftTablesMapping["RDRecord"] = ReportSqlBuilder.GetLeftTableMapping(
                    "ST_RDRecord  ", " inner join ", "RDRecord_b", "RDRecord_b.idRDRecordDTO=RDRecord.id", "false");

            fieldsAndLeftTablesMapping["Inventory"] = ReportSqlBuilder.GetLeftTableMapping(
                    "AA_Inventory", " inner join ", "RDRecord_b", "(valueType='859E1F5F-A3EC-4BA1-A2EA-43CC903DB904' and RDRecord_b.idinventory=Inventory.id)", "false");

            fieldsAndLeftTablesMapping["InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping(
                    "AA_InventoryClass  ", " left join ", "Inventory", "Inventory.idInventoryClass=InventoryClass.id", "false");

            fieldsAndLeftTablesMapping["Vendor"] = ReportSqlBuilder.GetLeftTableMapping(
                    "AA_Partner  ", " left join ", "RDRecord", "RDRecord.idpartner=Vendor.id", "false");

            fieldsAndLeftTablesMapping["VendorClass"] = ReportSqlBuilder.GetLeftTableMapping(
                    "AA_PartnerClass ", " left join ", "Vendor", "Vendor.idpartnerClass=VendorClass.id", "false");

            fieldsAndLeftTablesMapping["Department"] = ReportSqlBuilder.GetLeftTableMapping(
                    "AA_Department  ", " left join ", "RDRecord", "RDRecord.iddepartment=Department.id", "false");

            fieldsAndLeftTablesMapping["Clerk"] = ReportSqlBuilder.GetLeftTableMapping(
                    "AA_Person  ", " left join ", "RDRecord", "RDRecord.idClerk=Clerk.id", "false");

            fieldsAndLeftTablesMapping["BaseUnit"] = ReportSqlBuilder.GetLeftTableMapping(
                    "AA_Unit  ", " inner join ", "RDRecord_b", "RDRecord_b.idBaseUnit=BaseUnit.id", "false");

            fieldsAndLeftTablesMapping["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping(
                    "AA_Warehouse  ", " inner join ", "RDRecord_b", "RDRecord_b.idwarehouse=Warehouse.id", "false");

            // Same voucher-type rule as the hand-written joins in GetReportSql: header type for
            // unmerged rows, source type for merged rows or the listed source type.
            fieldsAndLeftTablesMapping["VoucherType"] = ReportSqlBuilder.GetLeftTableMapping(
                    "SM_VoucherType  ", " inner join ", "RDRecord", "((RDRecord.idVoucherType=VoucherType.id and isMergedFlow=0) or ((isMergedFlow=1 or RDRecord_b.idsourcevouchertype='9CDE6B76-266C-47F3-AAF6-347D3B23F10B') and RDRecord_b.idsourcevouchertype=VoucherType.id))", "false");

            fieldsAndLeftTablesMapping["LinkVoucherType"] = ReportSqlBuilder.GetLeftTableMapping(
                    "SM_VoucherType  ", " inner join ", "RDRecord", "((RDRecord.idVoucherType=LinkVoucherType.id and isMergedFlow=0) or ((isMergedFlow=1 or RDRecord_b.idsourcevouchertype='9CDE6B76-266C-47F3-AAF6-347D3B23F10B') and RDRecord_b.idsourcevouchertype=LinkVoucherType.id))", "false");

            fieldsAndLeftTablesMapping["Project"] = ReportSqlBuilder.GetLeftTableMapping(
                   "AA_Project  ", " left join ", "RDRecord_b", "RDRecord_b.idProject=Project.id", "false");

            fieldsAndLeftTablesMapping["Project_ProjectClass"] = ReportSqlBuilder.GetLeftTableMapping(
                   "AA_ProjectClass ", " left join ", "Project", "Project.idclass=Project_ProjectClass.id", "false");

            // Brand reads the enum items of one fixed enum id and matches them on
            // Inventory.productInfo.
            fieldsAndLeftTablesMapping["Brand"] = ReportSqlBuilder.GetLeftTableMapping(
                  "(select * from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37' )  ",
                  " left join ", "Inventory", @" Brand.ID=Inventory.productInfo", "false");

            fieldsAndLeftTablesMapping["RDRecord_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_MarketingOrgan  ",
                 " left join ", "RDRecord", "RDRecord.idmarketingOrgan=RDRecord_MarketingOrgan.id", "false");
            return fieldsAndLeftTablesMapping;
        }
    }
}
