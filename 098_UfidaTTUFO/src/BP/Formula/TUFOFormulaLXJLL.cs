/*
 * Computes the cumulative net cash flow of one cash flow item, up to a period or an end date
 * within an account year. The constructor turns the string arguments into a positional parameter
 * list (year, period, end date, item code, posted filter) stored in Argslists. Result reads that
 * list back by index, picks one of two SQL statements, binds the same five values as named
 * parameters and returns the query table. The UNION ALL statement also adds the item's opening
 * amount from GL_CashFlowPeriodBegin, and it is used when the requested year is the enable year
 * and the enable period is not 1.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Data;
using Ufida.T.TUFO.Interface;
using Ufida.T.EAP.Dal;
using Ufida.T.TUFO.BP.Parameter.Base;
using Ufida.T.EAP.FormReport.DTO;
using Ufida.T.TUFO.BP.Formula.Base;
using Ufida.T.TUFO.BP.Common;
using Ufida.T.SM.AccountInfo.DTO;
using System.Data.Common;
namespace Ufida.T.TUFO.BP.Formula
{
    /// <summary>
    /// 分类现金流量表：（期间）累积现金净流量公式
    /// </summary>
    public class TUFOFormulaLXJLL : FormulaBase
    {
        /// <summary>
        /// 无期初新增的公式语句
        /// </summary>
        private static readonly string SQL = @"select sum(isnull(b.amount,0)) amount,c.code  --a.madedate,d.currentyear,d.currentperiod  
              from gl_doc a 
              inner join gl_CashFlowInfo b on b.iddocdto = a.id 
              inner join aa_cashflowitem c on b.idcashflowitem = c.id
              inner join sm_period d on d.id = a.idperiod
              where c.code = @xjllproject 
                AND d.currentyear = @year
                AND ispost like @ispost 
                AND a.isinvalidate = 0
                AND d.currentperiod <=  case when @period is null or @period=''  then d.currentperiod else @period end 
                AND a.voucherdate <= case when @enddate is null or @enddate = '' then a.voucherdate else @enddate end 
              GROUP BY c.code
            ";
        /// <summary>
        /// 有期初新增公式语句
        /// </summary>
        private static readonly string SQLUNIONALL = @"select sum(isnull(amount,0)) as amount,code from ( select sum(isnull(b.amount,0)) as amount,c.code 
              from gl_doc a 
              inner join gl_CashFlowInfo b on b.iddocdto = a.id 
              inner join aa_cashflowitem c on b.idcashflowitem = c.id
              inner join sm_period d on d.id = a.idperiod
              where c.code = @xjllproject 
                AND d.currentyear = case when  @year is null or  @year = '' then  d.currentyear else  @year end
                AND ispost like @ispost 
                AND a.isinvalidate = 0
                AND d.currentperiod <=  case when @period is null or @period=''  then d.currentperiod  else @period end
                AND a.voucherdate <= case when @enddate is null or @enddate = '' then a.voucherdate else @enddate end 
              GROUP BY c.code
              UNION ALL
              Select a.periodbeginamount as amount,b.code
              from GL_CashFlowPeriodBegin a 
              inner join aa_cashflowitem b on b.id = a.idcashflowitem
              where b.code = @xjllproject) aa  group by code
            ";
        /// <summary>
        /// 构造初始化
        /// </summary>
        /// <param name="args">参数</param>
        /// <param name="keyWordsList">关键字列表</param>
        public TUFOFormulaLXJLL(string[] args, List<ReportKeyWordsDataDTO> keyWordsList)
        {
            // Order matters: Result reads the entries by index 0 to 4 and casts each one to these
            // exact types, so inserting a parameter shifts every later index.
            List<IParameter> listParams = new List<IParameter>();
            AccountYearBase accYear = new AccountYearBase(args[0], keyWordsList);
            listParams.Add(accYear);
            PeriodBase period = new PeriodBase(args[1], keyWordsList, accYear, false);
            listParams.Add(period);

            string value = args[2];
            DateTime enddate;
            // A non-empty end date that parses is reduced to its date and given 23:59:59, so
            // "voucherdate <= @enddate" includes the whole last day; text that does not parse is
            // passed on unchanged.
            if (value.Length > 0 && DateTime.TryParse(value, out enddate))
            {
                // "hh" is a 12-hour clock, but Substring(0, 10) keeps only the yyyy-MM-dd part, so
                // the hour format never reaches the result.
                value = enddate.ToString("yyyy-MM-dd hh:mm:ss").Substring(0, 10) + " 23:59:59";
            }
            TDateTimeBase tdatime = new TDateTimeBase(value);
            listParams.Add(tdatime);
            //现金流量表项目编码
            CashFlowInfoProjectBase cashFlowInfoProject = new CashFlowInfoProjectBase(args[3]);
            listParams.Add(cashFlowInfoProject);
            
            string IsPostReplace = string.Empty;
            // Only a call with exactly seven arguments supplies the posted filter from args[4];
            // any other count gives IsContainBase an empty string.
            if (args.Length == 7)
            {
                IsPostReplace = args[4];
            }
            IsContainBase isPosteding = new IsContainBase(IsPostReplace,keyWordsList);
            listParams.Add(isPosteding);
            Argslists = listParams;
        }
        /// <summary>
        /// 进行计算的方法
        /// </summary>
        public override UFTable Result()
        {   
            //获取账套信息
            string mysql = string.Empty;

            char[] c = { '0' };
            // Account information is read under "StdAccount" first, and "Ledger" is tried when
            // that result has no EnablePeriod.
            AccInformationDTO accInformation = FormulaUtil.GetAccInformationDTO(string.Empty,"StdAccount");
            if(accInformation.EnablePeriod == null)
            {
                accInformation = FormulaUtil.GetAccInformationDTO(string.Empty, "Ledger");
            }
            AccountYearBase year = Argslists[0] as AccountYearBase;
            int AccountYear = 0;
            TDateTimeBase tdate = Argslists[2] as TDateTimeBase;
            // The year that chooses the statement comes from the end date when one is set,
            // otherwise from the year parameter; @year itself is always bound from the year
            // parameter.
            if(tdate != null && tdate.TdateTime != string.Empty)
            {
                AccountYear = DateTime.Parse(tdate.TdateTime).Year;
            }
            else
            {
                AccountYear = int.Parse(year.AccountYear);
            }
            string month = ((PeriodBase)Argslists[1]).PeriodCode.Trim(c);
            // A year before the enable year returns null without querying.
            if(AccountYear < accInformation.EnablePeriod.CurrentYear)
            {
                return null;
            }
            else if(accInformation.EnablePeriod.CurrentYear == AccountYear && accInformation.EnablePeriod.CurrentPeriod != 1)
            {
                mysql = SQLUNIONALL;
            }
            else
            {                
                mysql = SQL;
            }
            // A null value is sent as DBNull.Value; in both statements a null or empty period or
            // end date turns that bound off through CASE, and only SQLUNIONALL also treats an
            // empty year as any year.
            DB.addParamenter(DbParameterHelper
                .CreateParameter(DB.Command, "year",
                (object)((AccountYearBase)Argslists[0]).AccountYear ?? DBNull.Value));
            DB.addParamenter(DbParameterHelper
                .CreateParameter(DB.Command, "period",
                (object)((PeriodBase)Argslists[1]).PeriodCode ?? DBNull.Value));
            DB.addParamenter(DbParameterHelper
                .CreateParameter(DB.Command, "enddate",
                (object)((TDateTimeBase)Argslists[2]).TdateTime ?? DBNull.Value));
            DB.addParamenter(DbParameterHelper
                .CreateParameter(DB.Command, "xjllproject",
                (object)((CashFlowInfoProjectBase)Argslists[3]).CashFlowInfoProjectCode ?? DBNull.Value));
            DB.addParamenter(DbParameterHelper
                .CreateParameter(DB.Command, "ispost",
                (object)((IsContainBase)Argslists[4]).IsContain ?? DBNull.Value));
            // The parameters must already be on DB before findTable runs the chosen statement.
            return DB.findTable(mysql);
        }
    }
}
