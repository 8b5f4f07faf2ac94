/*
 * Sums quantity per end-node account lying under a set of parent account codes for one year, as a
 * report formula. Optional filters cover period, direction, made-date range, summary, posting and
 * auxiliary accounts. The constructor stores the positional arguments as typed parameters in
 * Argslists, only ever extending the list at its end, and appends an empty-string IsContainBase
 * last. Result reads them back by index, binds SQL parameters on DB and builds extra where text
 * for currency, dates and posting. It then hands the statement and the split account codes to
 * base.Result with the aggregate SUM(quantity).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.TUFO.BP.Formula.Base;
using Ufida.T.TUFO.Interface;
using Ufida.T.TUFO.BP.Parameter.Base;
using Ufida.T.EAP.Data;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.EAP.FormReport.DTO;
using Ufida.T.TUFO.BP.Common;
namespace Ufida.T.TUFO.Formula
{
    /// <summary>
    /// Argslists layout: 0 account, 1 currency, 2 year, then at 3 to 10 the optional period,
    /// direction, begin date, end date, summary, matching type, inclusion flag and auxiliary
    /// accounts, followed by the trailing IsContainBase.
    /// </summary>
    public class TUFOFormulaSFS : FormulaBase
    {
        protected string TUFOSQL = @"--数量发生（SFS）
            select b.code,  sum(
                case when @direction is null then  --借
                    case when b.dcdirection = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12' then quantityDr else quantityCr end
                else case when @direction = 'debit' then quantityDr else quantityCr end end) quantity
               {0}
            from GL_Journal a
            inner join AA_Account b on a.idaccount = b.id            
            where a.isPeriodBegin like case when (@toperiod is null or @toperiod = '') and  (@begindate is null or  @begindate = '' or (@begindate is not null  and @begindate < @firstday)) 
                     then '%' else '0' end
                  and b.id in(
                     select  parentAccount.idson from AA_parentAccount AS parentAccount 
                     INNER JOIN AA_Account AS parent ON parentAccount.idParent = parent.id                
                     and parent.code in(#)
			     )
                  and b.isEndNode = 1 
                  and a.year = @year
                  and currentperiod between case when @period is null or @period = '' then 1 else @period end  and case when @toperiod is null or @toperiod = '' then 99 else @toperiod end
                  and (a.summary like case when @summarymatchingtype = '=' then '%' + @summary + '%'
					                    when @summarymatchingtype = '==' then @summary else '%%' end 
                     or a.summary is null)
                --and  a.idcurrency = case when @currency = '*' or @currency is null or @currency = ''  then a.idcurrency else @currency end 
                --and a.madedate >= case when @begindate is null then a.madedate else @begindate end
                --and a.madedate <= case when @enddate is null then a.madedate else @enddate end 
                --and ispost like @ispost
                {1} 
                group by b.code {2}";

        /// <summary>
        /// An optional argument at index i is read only when args has at least i + 3 entries; for
        /// example, the begin date at args[5] needs 8. The thresholds rise by one, so the list has
        /// no gaps, and with everything supplied it holds 12 entries.
        /// </summary>
        public TUFOFormulaSFS(string[] args, List<ReportKeyWordsDataDTO> keyWordsList)
        {
            List<IParameter> Ilist = new List<IParameter>();
            //科目编码
            AccountBase Account = new AccountBase(args[0], true);
            Ilist.Add(Account);
            //原币编码
            CurrencyBase Currency = new CurrencyBase(args[1]);
            Ilist.Add(Currency);
            //科目年份
            AccountYearBase AccoutYear = new AccountYearBase(args[2], keyWordsList);
            Ilist.Add(AccoutYear);

            if (args.Length > 5)
            {
                PeriodBase Period = new PeriodBase(args[3], keyWordsList, AccoutYear, false);
                Ilist.Add(Period);
            }

            //方向
            if (args.Length > 6)
            {
                DCDirectionBase DCDirect = new DCDirectionBase(args[4]);
                Ilist.Add(DCDirect);
            }
            if (args.Length > 7)
            {
                TDateTimeBase BeginDate = new TDateTimeBase(args[5]);
                Ilist.Add(BeginDate);
            }

            if (args.Length > 8)
            {
                TDateTimeBase EndDate = new TDateTimeBase(args[6]);
                Ilist.Add(EndDate);
            }
            //摘要
            if (args.Length > 9)
            {
                SummaryBase Summary = new SummaryBase(args[7]);
                Ilist.Add(Summary);
            }
            if (args.Length > 10)
            {
                SummaryMatchingTypeBase SMatchingType = new SummaryMatchingTypeBase(args[8], args[7]);
                Ilist.Add(SMatchingType);
            }
            if (args.Length > 11)
            {
                IsContainBase IsContain = new IsContainBase(args[9], keyWordsList);
                Ilist.Add(IsContain);
            }
            string aux = string.Empty;
            if (args.Length > 12)
            {
                aux = args[10];
                AuxAccBase AuxAcc = new AuxAccBase(aux);
                Ilist.Add(AuxAcc);
            }

            // Always last; Result uses it for the posting filter when no inclusion argument exists
            // at index 9.
            IsContainBase IsPostToQuantity = new IsContainBase(string.Empty, keyWordsList);
            Ilist.Add(IsPostToQuantity);

            Argslists = Ilist;
        }

        public override UFTable Result()
        {
            // This is the index of the trailing IsContainBase; an optional entry at index k is
            // present only when ParaIndex is greater than k.
            int ParaIndex = Argslists.Count - 1;
            string SQL = TUFOSQL;
            string currencyCond = string.Empty;
            string condition = string.Empty;

            string auxCond = string.Empty;
            string auxSet = string.Empty;
            string auxExist = string.Empty;
            // Twelve entries means every option was given, so index 10 is the AuxAccBase.
            // Otherwise the three aux strings stay empty and add nothing to the statement.
            if (Argslists.Count == 12)
            {
                FormulaUtil.GetAuxaccSearchContion(((AuxAccBase)Argslists[10]).AuxAcc, out auxCond, out auxSet, out auxExist);
            }            

            // The currency filter exists only in this appended condition, so a null or empty code
            // keeps lines of every currency. The parameter is bound either way.
            currencyCond = ((CurrencyBase)Argslists[1]).CurrencyCode;
            if (!string.IsNullOrEmpty(currencyCond))
            {
                condition += " and a.idcurrency = @currency";
            }

            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "currency", (object)((CurrencyBase)Argslists[1]).CurrencyCode ?? DBNull.Value));

            int year = BusinessContext.Current.UserInfo.AccountantYear;
            string accYear = ((AccountYearBase)Argslists[2]).AccountYear;
            if (accYear != string.Empty)
            {
                year = Convert.ToInt32(accYear);
            }
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "year", year));

            string firstDate = GetBeginDate();
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "firstday", FormulaUtil.GetStartTime(firstDate)));

            // Period and toperiod get the same code, so the between range covers one period; for
            // example, period 3 gives between 3 and 3. A set @toperiod also limits rows to
            // isPeriodBegin 0.
            if (ParaIndex > 3)
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "period", (object)((PeriodBase)Argslists[3]).PeriodCode ?? DBNull.Value));
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "toperiod", (object)((PeriodBase)Argslists[3]).PeriodCode ?? DBNull.Value));
            }
            else
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "period", DBNull.Value));
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "toperiod", DBNull.Value));
            }

            if (ParaIndex > 4)
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "direction", (object)((DCDirectionBase)Argslists[4]).DCDircetion ?? DBNull.Value));
            }
            else
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "direction", DBNull.Value));
            }

            string beginDate = string.Empty;
            // The lower bound on madedate is added only when GetStartTime returns non-empty text.
            // @begindate is bound even when absent because the isPeriodBegin test always
            // references it.
            if (ParaIndex > 5)
            {
                beginDate = FormulaUtil.GetStartTime(((TDateTimeBase)Argslists[5]).TdateTime);
                if (beginDate != string.Empty)
                {
                    condition += " and a.madedate >= @begindate";

                    DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "begindate", beginDate));

                }
                else
                {
                    DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "begindate", DBNull.Value));
                }
            }
            else
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "begindate", DBNull.Value));
            }

            string endDate = string.Empty;
            // Works like the begin date, using GetEndTime, and gives an upper bound on madedate.
            if (ParaIndex > 6)
            {
                endDate = FormulaUtil.GetEndTime(((TDateTimeBase)Argslists[6]).TdateTime);
                if (endDate != string.Empty)
                {
                    condition += " and a.madedate <= @enddate";

                    DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "enddate", endDate));
                }
                else
                {
                    DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "enddate", DBNull.Value));
                }
            }
            else
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "enddate", DBNull.Value));
            }
            if (ParaIndex > 7)
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "summary", (object)((SummaryBase)Argslists[7]).SummaryName ?? DBNull.Value));
            }
            else
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "summary", DBNull.Value));
            }
            // '=' asks for a contains match and '==' for an exact one. Any other type, null
            // included, yields '%%'.
            if (ParaIndex > 8)
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "summarymatchingtype", (object)((SummaryMatchingTypeBase)Argslists[8]).SummaryMatchingType ?? DBNull.Value));
            }
            else
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "summarymatchingtype", DBNull.Value));
            }

            // Only the value "1" adds the ispost = '1' filter; any other value, null included,
            // keeps both posted and unposted lines. When no inclusion argument was given, the
            // trailing empty-string IsContainBase is checked instead.
            if (ParaIndex > 9)
            {
                IsContainBase config = (IsContainBase)Argslists[9];
                if (config.IsContain == "1")
                {
                    condition += " and ispost ='1'";
                }
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "ispost", (object)((IsContainBase)Argslists[9]).IsContain ?? DBNull.Value));
            }
            else
            {


                IsContainBase isContain = (IsContainBase)Argslists[ParaIndex];
                if (isContain.IsContain == "1")
                {
                    condition += " and ispost ='1'";
                }
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "ispost", (object)isContain.IsContain ?? DBNull.Value));
            }

            // Codes are split on commas, and the pieces go to base.Result along with the
            // statement.
            string[] codes = ((AccountBase)Argslists[0]).AccountCodes.Split(',');
            // Format runs before '#' becomes '{0}', so that placeholder is still in the text when
            // base.Result receives it. auxCond fills both the select columns and the group by
            // after b.code, and auxSet comes before the built condition.
            SQL = string.Format(TUFOSQL, auxCond, auxSet + condition, auxCond);
            SQL = SQL.Replace("#", "{0}");
            return base.Result(DB, SQL, codes, "SUM(quantity)");

    
           
        }
    }
}
