/*
 * Builds and runs a parameterised SQL query that totals journal movements (fsamount, amount,
 * origamount) per leaf account under the requested parent account codes, for one accounting year.
 * The constructor turns the positional formula arguments into an ordered Argslists. Optional
 * entries are added only when the argument array is long enough, and a default IsContainBase
 * always goes last. Result reads that list back by index, registers every SQL parameter the
 * template needs and gathers extra filters into a condition string. It then fills the template and
 * passes it, with the split account codes, to the inherited Result overload.
 */
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data.SqlClient;
using System;
using System.Data.Common;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.TUFO.BP.Parameter.Base;
using Ufida.T.BAP.Base.MDUtility;
using Ufida.T.EAP.DataStruct.DynamicQuery;
using Ufida.T.EAP.FormReport.DTO;
using Ufida.T.EAP.FormReport.Interface;
using Ufida.T.TUFO.BP.Formula.Base;
using Ufida.T.TUFO.Interface;
using Ufida.T.BAP.Base;
using Ufida.T.TUFO.BP.Common;

namespace Ufida.T.TUFO.Formula
{
       /// <summary>
       /// 生成自定义公式所需要的SQL,目前只实现了T+的明细级科目发生（FS）
       /// </summary>
    public class TUFOFormulaFS : FormulaBase
    {
        private static string TUFOSQL =
"--发生（FS）\r\n            select b.code,\r\n            sum(case when @getvalue is null or @getvalue = '' then\r\n                --本币\t\t\t\t\t\t\r\n                case when @direction is null then  --借\r\n                    case when b.dcdirection = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12' then amountDr else amountcr end\r\n                    else case when @direction = 'debit' then AmountDr else AmountCr end end\r\n                else \r\n                --原币\r\n                case when @direction is null then  --借\r\n                    case when b.dcdirection = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12' then origAmountDr else OrigAmountCr end\r\n                    else case when @direction = 'debit' then OrigAmountDr else OrigAmountCr end end\r\n            end) fsamount,\r\n            sum(--本币\t\t\t\t\t\t\r\n                case when @direction is null then\r\n                    case when b.dcdirection = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12' then amountDr else amountcr end\r\n                else \r\n                    case when @direction = 'debit' then AmountDr else AmountCr end end\r\n            ) amount, \r\n            SUM(--原币\r\n                case when @direction is null then \r\n                    case when b.dcdirection = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12' then origAmountDr else OrigAmountCr end\r\n                else \r\n                    case when @direction = 'debit' then OrigAmountDr else OrigAmountCr end end\r\n            ) origamount {0}\r\n            from GL_Journal a\r\n            inner join AA_Account b on a.idaccount = b.id             \r\n            where b.isEndNode = 1  \r\n                 and a.year = @year                 \r\n                 and b.id in(\r\n                     select  parentAccount.idson from AA_parentAccount AS parentAccount \r\n                     INNER JOIN AA_Account AS parent ON parentAccount.idParent = parent.id                \r\n                     and parent.code in(#)\r\n\t\t\t     )\r\n                 and a.isPeriodBegin like case when (@toperiod is null or @toperiod = '') and  (@begindate is null or  @begindate = '' or (@begindate is not null  and @begindate < @firstday)) then '%' else '0' end\r\n                 and (a.summary like case when @summarymatchingtype = '=' then '%' + @summary + '%'\r\n\t\t\t\t\t                    when @summarymatchingtype = '==' then @summary else '%%' end or a.summary is null)\r\n                --and a.idcurrency = case when @currency = '*' or @currency is null or @currency = ''  then a.idcurrency else @currency end \r\n                --and b.isEndNode = 1 \r\n                --and b.code in ( select str from @temp ) and b.isEndNode = 1 \r\n                --and currentperiod between case when @period is null or @period = '' then 1 else @period end  and case when @toperiod is null or @toperiod = '' then 99 else @toperiod end\r\n                --and a.madedate >= case when @begindate is null then a.madedate else @begindate end\r\n                --and a.madedate <= case when @enddate is null then a.madedate else @enddate end \r\n                --and ispost like @ispost\r\n                {1}\r\n                group by b.code {0}";
        /// <param name="args">函数类型下的公式参数集合</param>
        /// <param name="keyWordsList">关键字参数列表</param>
        public TUFOFormulaFS(string[] args, List<ReportKeyWordsDataDTO> keyWordsList)
        {
            // Entries are added in a fixed order and Result reads them back by index, so inserting
            // or reordering an argument shifts every later index.
            List<IParameter> arglists = new List<IParameter>();
            TUFO.BP.Parameter.Base.AccountBase accountEntity = new AccountBase(args[0], true);
            arglists.Add(accountEntity);
            TUFO.BP.Parameter.Base.CurrencyBase currencyEntity = new CurrencyBase(args[1]);
            arglists.Add(currencyEntity);
            AccountYearBase accountYearEntity = new AccountYearBase(args[2], keyWordsList);
            arglists.Add(accountYearEntity);
            PeriodBase periodEntity;
            // Each optional argument is taken only when args is longer than its own index plus
            // two. For example, a six-element array yields the period from args[3] but no
            // direction, giving account, currency, year, period, default.
            if (args.Length > 5)
            {
                periodEntity = new PeriodBase(args[3], keyWordsList, accountYearEntity, false);
                arglists.Add(periodEntity);
            }
            DCDirectionBase dcDireactionEntity;
            if (args.Length > 6)
            {
                dcDireactionEntity = new DCDirectionBase(args[4]);
                arglists.Add(dcDireactionEntity);
            }
            //如果取值方式为空，则按本币取
            GetValueBase getValueEntity;
            if (args.Length > 7)
            {
                // An empty value is replaced by the fixed default before wrapping; the assignment
                // also changes the caller's array.
                if (args[5] == string.Empty)
                {
                    args[5] = "本币";
                }
                getValueEntity = new GetValueBase(args[5]);
                arglists.Add(getValueEntity);
            }
            TDateTimeBase tBeginDateTimeEntity;
            if (args.Length > 8)
            {
                tBeginDateTimeEntity = new TDateTimeBase(args[6]);
                arglists.Add(tBeginDateTimeEntity);
            }
            TDateTimeBase tEndDateTimeEntity;
            if (args.Length > 9)
            {
                tEndDateTimeEntity = new TDateTimeBase(args[7]);
                arglists.Add(tEndDateTimeEntity);
            }
            SummaryBase summaryEntity;
            if (args.Length > 10)
            {
                summaryEntity = new SummaryBase(args[8]);
                arglists.Add(summaryEntity);
            }
            SummaryMatchingTypeBase summaryMatchTypeEntity;
            if (args.Length > 11)
            {
                summaryMatchTypeEntity = new SummaryMatchingTypeBase(args[9], args[8]);
                arglists.Add(summaryMatchTypeEntity);
            }
            IsContainBase isContainsEntity;
            if (args.Length > 12)
            {
                isContainsEntity = new IsContainBase(args[10], keyWordsList);
                arglists.Add(isContainsEntity);
            }
            string auxAccWhere = string.Empty;
            AuxAccBase auxAccEntity;
            // With every optional argument present (14 or more elements), 12 entries precede the
            // default, and Result detects the auxiliary case by Argslists.Count being 13.
            if (args.Length > 13)
            {
                auxAccWhere = args[11];
                auxAccEntity = new AuxAccBase(auxAccWhere);
                arglists.Add(auxAccEntity);
            }
            // Always appended last, so Result falls back to this entry when no explicit
            // IsContainBase was supplied.
            IsContainBase defaultIsContainEntity = new IsContainBase(string.Empty, keyWordsList);
                arglists.Add(defaultIsContainEntity);
            Argslists = arglists;
        }
        
        public override UFTable Result()
        {
            // Index of the trailing default entry, which equals the number of real arguments, so
            // each "count > n" test means Argslists[n] holds a supplied argument. Example:
            // account, currency, year, period plus the default gives Count 5 and count 4, so the
            // period branch runs and the direction branch does not.
            int count = Argslists.Count-1;
            string sql = TUFOSQL;
            string currency = string.Empty;
            string condition = string.Empty;
            string auxAcc = string.Empty;
            string auxWhere = string.Empty;
            string group = string.Empty;


            // Only in this case is index 11 an AuxAccBase; the helper returns the extra columns
            // and where text through out parameters.
            if (Argslists.Count == 13)//辅助核算的情况
            {
                //辅助核算项
                FormulaUtil.GetAuxaccSearchContion(((AuxAccBase)Argslists[11]).AuxAcc, out auxAcc, out auxWhere,out group);
            }
            //对应非通配符的精确查询
            currency = ((CurrencyBase)Argslists[1]).CurrencyCode;
            // The currency filter is added only for a non-empty code, while the parameter itself
            // is always registered.
            if (!string.IsNullOrEmpty(currency))
            {
                condition += " and a.idcurrency = @currency";
            }

            //币种
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "currency", ((CurrencyBase)Argslists[1]).CurrencyCode ?? (Object)DBNull.Value));
            //会计年
            int year = BusinessContext.Current.UserInfo.AccountantYear;
            // The year defaults to the current user's accounting year and is replaced by a
            // non-empty argument; Convert.ToInt32 throws FormatException on non-numeric text.
            string TempStr = ((AccountYearBase)Argslists[2]).AccountYear;
            if (TempStr != string.Empty)
            {
                year = Convert.ToInt32(TempStr);
            }
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "year", year));
            //会计年开始时间
            string beginDate = GetBeginDate();
            // In the template, when @toperiod is empty (always so here) and @begindate is empty or
            // earlier than @firstday, isPeriodBegin is matched with '%', so opening rows count.
            // Otherwise only rows whose isPeriodBegin is like '0' are summed.
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "firstday", FormulaUtil.GetStartTime(beginDate)));
            //会计期间
            if (count > 3)
            {
                // The currency variable holds the period code from here on. An exact currentperiod
                // filter is added only when that code is non-empty.
                currency = ((PeriodBase)Argslists[3]).PeriodCode;
                if (!string.IsNullOrEmpty(currency) && currency.Length > 0)
                {
                    condition += " and currentperiod = @period  ";
                }
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "period", ((PeriodBase)Argslists[3]).PeriodCode ?? (Object)DBNull.Value));
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "toperiod", DBNull.Value));
            }
            else
            {
                //会计期间为默认空
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "period", DBNull.Value));
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "toperiod", DBNull.Value));
            }
            //借贷方向
            if (count > 4)
            {
               
                // Every parameter the template mentions is registered in both branches, with
                // DBNull as the fallback, so the query never references an undeclared parameter.
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "direction", ((DCDirectionBase)Argslists[4]).DCDircetion ?? (Object)DBNull.Value));
            }
            else
            {
                //借贷方向为默认空
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "direction", DBNull.Value));
            }
            //取值方式
            if (count > 5)
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "getvalue", ((GetValueBase)Argslists[5]).GetValueInfo ?? (Object)DBNull.Value));
            }
            else
            {
                //取值方式默认为空
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "getvalue", DBNull.Value));
            }
            string date;
            if (count > 6)
            {
                //起始日期
                date = FormulaUtil.GetStartTime(((TDateTimeBase)Argslists[6]).TdateTime);
                // GetStartTime returns a string, and an empty result means no lower bound. The
                // filter is then omitted and @begindate becomes DBNull, which also lets the
                // isPeriodBegin test admit opening rows.
                if (date != string.Empty)
                {
                    condition += " and a.madedate >= @begindate";
                    DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "begindate", date));

                }
                else
                {
                    //起始时间为默认空
                    DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "begindate", DBNull.Value));
                }
            }
            else
            {
                //起始时间为默认空
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "begindate", DBNull.Value));
            }
            if (count > 7)
            {
                //结束日期
                date = FormulaUtil.GetEndTime(((TDateTimeBase)Argslists[7]).TdateTime);
                // An empty string from GetEndTime likewise drops the madedate upper bound.
                if (date != string.Empty)
                {
                    condition += " and a.madedate <= @enddate";
                    DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "enddate", date));

                }
                else
                {
                    //结束时间为默认空
                    DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "enddate", DBNull.Value));
                }
            }
            else
            {
                //结束时间为默认空
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "enddate", DBNull.Value));
            }
            // In the template, matching type '=' wraps @summary in % for a contains match, '=='
            // compares it exactly, and anything else falls back to '%%'. Rows with a null summary
            // pass in every case.
            if (count > 8)
            {
                //摘要
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "summary", ((SummaryBase)Argslists[8]).SummaryName ?? (Object)DBNull.Value));
            }
            else
            {
                //摘要为默认空
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "summary", DBNull.Value));
            }
            if (count > 9)
            {
                //摘要匹配方式
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "summarymatchingtype", ((SummaryMatchingTypeBase)Argslists[9]).SummaryMatchingType ?? (Object)DBNull.Value));
            }
            else
            {
                //摘要匹配方式为默认空
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "summarymatchingtype", DBNull.Value));
            }
            IsContainBase isContain;
            int i;
            IsContainBase IsContainEntity;
            if (count > 10)
            {
                //是否包含凭证
                isContain = (IsContainBase)Argslists[10];
                // The posted-only filter is added only when IsContain is exactly "1"; any other
                // value, including null, leaves rows of every ispost value in.
                if(isContain.IsContain=="1")
                {
                    condition += " and ispost ='1'";
                }
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "ispost", ((IsContainBase)Argslists[10]).IsContain ?? (Object)DBNull.Value)); ;
            }
            else
            {
                //是否包含凭证取默认值
                i = count;
                // Here count points at the trailing default built from an empty string, so its
                // IsContain decides the filter.
                IsContainEntity = (IsContainBase)Argslists[i];
                if (IsContainEntity.IsContain=="1")
                {
                    condition += " and ispost ='1'";
                }
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "ispost", IsContainEntity.IsContain ?? (Object)DBNull.Value)); ;
            }
            // AccountCodes is split on commas and handed, with the SUM(fsamount) expression, to
            // the inherited Result overload.
            string[] codes = ((AccountBase)Argslists[0]).AccountCodes.Split(',');
            // auxAcc fills both {0} slots; the aux where clause and the conditions share {1},
            // separated by a space.
            sql = string.Format(TUFOSQL, auxAcc, auxWhere + " " + condition);
            // Turning # into {0} only after Format keeps an account-code slot for the inherited
            // Result call.
            sql = sql.Replace("#", "{0}");
            return Result(DB, sql, codes, "SUM(fsamount)");
        }
    }
}
