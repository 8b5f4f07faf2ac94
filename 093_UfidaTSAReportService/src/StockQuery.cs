/*
 * Computes the stock-balance figure for the dashboard and turns a date filter into accounting
 * periods. Query first rewrites the caller's canWhereSql: it replaces customer-type conditions
 * with 1=1 and qualifies column names. It then sums inbound minus outbound amounts in the
 * subsidiary book from the first account period up to the end date and returns one row.
 * GetManageFullViewSplitDate pulls begin and end date strings out of a where clause, falling back
 * to the account's first and last period bounds. GetManageFullViewPeriod maps that pair to period
 * DTOs through the period service; when a lookup throws, it stores a fallback period string
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using Ufida.T.EAP.Query.Common.Service;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.SM.PeriodSetting.Interface;
using Ufida.T.Utility.Conatant;
using Ufida.T.Utility.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Query.Common.Util;
using System.Text.RegularExpressions;

namespace Ufida.T.SA.Report.Service
{
    public class StockQuery : AbstractViewQuery
    {

        /// <summary>
        /// Each instance gets its own session from the factory when it is created, and all queries
        /// in this class run through it.
        /// </summary>
        public DBSession dao = DBSessionFactory.getDBSession();
        /// <summary>
        /// Set only in GetManageFullViewPeriod's catch blocks, to the string
        /// SASqlHelper.GetStrPeriodFrom returns for a date whose period lookup threw.
        /// </summary>
        private string specialBegPeriod;
        private string specialEndPeriod;
        public override System.Data.DataTable Query(Dictionary<string, object> queryParameters)
        {
            DataTable table = new DataTable("Table_Stock");

            // queryParameters must contain canWhereSql, BeginDate and EndDate; a missing key
            // throws from the indexer.
            string canWhereSql = (String)queryParameters["canWhereSql"];
            // The non-greedy pattern stops at the first closing parenthesis, so
            // "(IdCustomerType=5) and x" becomes " 1=1  and x". The surrounding AND/OR structure
            // stays valid while the condition is dropped.
            Regex r1 = new Regex(@"\(IdCustomerType=(.*?)\)", RegexOptions.IgnoreCase);
            canWhereSql = r1.Replace(canWhereSql, " 1=1 ");
            string currentDate = queryParameters["BeginDate"].ToString();
            string endDate = queryParameters["EndDate"].ToString();


            AccountInfo info = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo)) as Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo;

            Ufida.T.SM.PeriodSetting.DTO.PeriodDTO begPeriod = info.GetFirstPeriodInfo();
            // Encodes the first period as year plus period/100; for example, year 2020, period 3
            // gives 2020.03, formatted as the text "2020.03". It is compared against
            // accountyear+0.01*accountperiod in the SQL.
            decimal begPeriodKey = (Decimal)(begPeriod.ICurrentYear + 0.01 * begPeriod.IID);
            string begPeriodStr = begPeriodKey.ToString("####.00");

            // Both replacements qualify every occurrence of these names so that they match the
            // rddetail and Warehouse aliases used in the query below.
            canWhereSql = canWhereSql.Replace("VoucherDate", "rddetail.VoucherDate");
            canWhereSql = canWhereSql.Replace("IdMarketingOrgan", "Warehouse.IdMarketingOrgan");

            // Conditions on the partner's customer type are neutralised the same way as
            // IdCustomerType above.
            r1 = new Regex(@"\(\[Partner\].CustomerType=(.*?)\)", RegexOptions.IgnoreCase);
            canWhereSql = r1.Replace(canWhereSql, " 1=1 ");
            //存货余额.
            string sql = "select isnull(sum(isnull(inamount,0)) - sum(isnull(outamount,0)),0) as stockamount\n" +
                         "                from  st_subsidiarybook as rddetail\n" +
                         "                left join AA_Warehouse as Warehouse on Warehouse.id =rddetail.idwarehouse  \n" +
                         "                left JOIN AA_Partner Partner on Partner.id=rddetail.idpartner \n" +
                         "                where \n" +
                         "                (accountperiod = 0 \n" +
                         "                or ( accountyear+0.01*accountperiod>='" + begPeriodStr + "'";
            if (endDate.Length > 0)
            {
                // Quotes in the date are doubled before splicing, and 23:59:59 is appended so the
                // whole end day counts; for example, 2020-03-31 becomes '2020-03-31 23:59:59 '.
                sql = sql + " and rddetail.Voucherdate<='" + endDate.Replace("'", "''") + " 23:59:59 ' ";
            }
            sql = sql + ")) and " + canWhereSql;

            UFTable stockTable = dao.findTable(sql);

            //计算
            table.Columns.Add("__x", typeof(decimal));
            table.Columns.Add("stockAmount", typeof(decimal));
            table.LoadDataRow(new object[] { "1", stockTable.DataTable.Rows[0][0] }, true);
            return table;
        }


        //获取全景视图查询区间
        public void GetManageFullViewPeriod(String[] sArray, ref Ufida.T.EAP.DataStruct.Context.PeriodDTO begPeriod, ref Ufida.T.EAP.DataStruct.Context.PeriodDTO endPeriod)
        {
            // sArray[0] is the begin date and sArray[1] the end date, as returned by
            // GetManageFullViewSplitDate. An empty entry leaves the matching ref period unchanged,
            // and a non-empty entry that is not a valid date makes DateTime.Parse throw.
            bool hasBeginDate = !string.IsNullOrEmpty(sArray[0]);
            bool hasEndDate = !string.IsNullOrEmpty(sArray[1]);

            IPeriodService periodService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IPeriodService)) as IPeriodService;
            AccountInfo info = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo)) as Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo;

            if (hasBeginDate)
            {
                Ufida.T.SM.PeriodSetting.DTO.PeriodDTO periodBeginDate = null;
                // A date before the system start date uses its own period; if that lookup throws,
                // the fallback string is kept and begPeriod is not set.
                if (System.DateTime.Parse(sArray[0]) < System.DateTime.Parse(SASqlHelper.GetSysBeginDate()))  //开始日期早于系统开始日期取该日期所在期间
                {
                    //启用日期的选择控件选择的开始日期小于启用日期时，对应的SQL语句报表期间的语句为select @begperiodstr = '0000.00'，实际上应该是（select @begperiodstr = 启用期间），否则会导致查询条件语句错误。
                    try
                    {
                        periodBeginDate = periodService.GetPeriodInfo(System.DateTime.Parse(sArray[0]));
                    }
                    catch
                    {
                        specialBegPeriod = SASqlHelper.GetStrPeriodFrom(sArray[0]);
                    }
                }
                else if (DateTime.Parse(sArray[0]) > (info.GetLastPeriodInfo() as Ufida.T.SM.PeriodSetting.DTO.PeriodDTO).DEnd)  //开始日期晚于系统结束日期取系统结束期间
                {
                    System.DateTime dateTime = (info.GetLastPeriodInfo() as Ufida.T.SM.PeriodSetting.DTO.PeriodDTO).DEnd;
                    periodBeginDate = periodService.GetPeriodInfo(dateTime);
                }
                else
                {
                    try
                    {
                        periodBeginDate = periodService.GetPeriodInfo(DateTime.Parse(sArray[0]));
                    }
                    catch
                    {
                        specialBegPeriod = SASqlHelper.GetStrPeriodFrom(sArray[0]);
                    }
                }

                //取到期间时设置开始期间
                if (periodBeginDate != null)
                {
                    // begPeriod is filled by reference only when a period DTO was found; after a
                    // caught exception it keeps its incoming value.
                    info.GetPeriodInfo(periodBeginDate.ICurrentYear, Convert.ToInt32(periodBeginDate.IID), ref begPeriod);
                }
            }

            if (hasEndDate)
            {
                Ufida.T.SM.PeriodSetting.DTO.PeriodDTO periodEndDate = null;
                // The end date follows the same three cases as the begin date, with
                // specialEndPeriod as its fallback.
                if (System.DateTime.Parse(sArray[1]) < System.DateTime.Parse(SASqlHelper.GetSysBeginDate()))  //结束日期早于系统开始日期取该日期所在期间
                {
                    try
                    {
                        periodEndDate = periodService.GetPeriodInfo(System.DateTime.Parse(sArray[1]));
                    }
                    catch
                    {
                        specialEndPeriod = SASqlHelper.GetStrPeriodFrom(sArray[1]);
                    }
                }
                else if (DateTime.Parse(sArray[1]) > (info.GetLastPeriodInfo() as Ufida.T.SM.PeriodSetting.DTO.PeriodDTO).DEnd)  //结束日期晚于系统结束日期取系统结束期间
                {
                    System.DateTime dateTime = (info.GetLastPeriodInfo() as Ufida.T.SM.PeriodSetting.DTO.PeriodDTO).DEnd;
                    periodEndDate = periodService.GetPeriodInfo(dateTime);
                }
                else
                {
                    try
                    {
                        periodEndDate = periodService.GetPeriodInfo(System.DateTime.Parse(sArray[1]));
                    }
                    catch
                    {
                        specialEndPeriod = SASqlHelper.GetStrPeriodFrom(sArray[1]);
                    }
                }

                //取到期间时设置结束期间
                if (periodEndDate != null)
                {
                    // The year is converted with Convert.ToInt32 here, while the begin branch
                    // passes ICurrentYear directly.
                    info.GetPeriodInfo(Convert.ToInt32(periodEndDate.ICurrentYear), Convert.ToInt32(periodEndDate.IID), ref endPeriod);
                }
            }
        }

        /// <summary>
        /// For "VoucherDate&gt;='2020-01-01' and VoucherDate&lt;='2020-03-31'" this returns
        /// ["2020-01-01", "2020-03-31"]. A missing bound is replaced with the first period's DBegin
        /// or the last period's DEnd in yyyy-MM-dd 00:00:00 form. The markers are matched
        /// case-sensitively.
        /// </summary>
        public String[] GetManageFullViewSplitDate(string whereSql)
        {
            AccountInfo accountInfo = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(AccountInfo)) as AccountInfo;
            Ufida.T.SM.PeriodSetting.DTO.PeriodDTO sysBeginDate = accountInfo.GetFirstPeriodInfo();
            Ufida.T.SM.PeriodSetting.DTO.PeriodDTO sysEndDate = accountInfo.GetLastPeriodInfo() as Ufida.T.SM.PeriodSetting.DTO.PeriodDTO;
            const char Delimiter = '\'';

            String[] sArray = new String[2];
            String[] strArray = whereSql.Split(Delimiter);
            if (whereSql.Contains("VoucherDate>") && whereSql.Contains("VoucherDate<"))
            {
                sArray[0] = GetQuotedValueAfter(whereSql, "VoucherDate>");
                sArray[1] = GetQuotedValueAfter(whereSql, "VoucherDate<");
            }
            else if (whereSql.Contains("VoucherDate>") && !whereSql.Contains("VoucherDate<"))
            {
                sArray[0] = GetQuotedValueAfter(whereSql, "VoucherDate>");
                sArray[1] = sysEndDate.DEnd.ToString("yyyy-MM-dd 00:00:00");
            }
            else if (!whereSql.Contains("VoucherDate>") && whereSql.Contains("VoucherDate<"))
            {
                sArray[0] = sysBeginDate.DBegin.ToString("yyyy-MM-dd 00:00:00");
                sArray[1] = GetQuotedValueAfter(whereSql, "VoucherDate<");
            }
            else
            {
                sArray[0] = sysBeginDate.DBegin.ToString("yyyy-MM-dd 00:00:00");
                sArray[1] = sysEndDate.DEnd.ToString("yyyy-MM-dd 00:00:00");
            }
            return sArray;
        }

        /// <summary>
        /// Returns the text between the first pair of single quotes after the first occurrence of
        /// marker. The caller checks that marker is present, and a quoted literal must follow it.
        /// </summary>
        private static string GetQuotedValueAfter(string whereSql, string marker)
        {
            int pos = whereSql.IndexOf(marker, StringComparison.Ordinal);
            int start = whereSql.IndexOf('\'', pos) + 1;
            int end = whereSql.IndexOf('\'', start);
            return whereSql.Substring(start, end - start);
        }
    }
}
