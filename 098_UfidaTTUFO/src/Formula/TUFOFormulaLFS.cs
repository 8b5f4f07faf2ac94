/*
 * Computes cumulative movement per leaf account under the requested parent codes, with the same
 * three totals as the FS query. Every row flagged isPeriodBegin = 1 is always counted, and the
 * remaining rows are bounded by an end date and an upper period. The constructor builds a
 * positional Argslists ending in a default IsContainBase. Result reads it by index, registers the
 * SQL parameters, builds extra conditions and passes the filled template with the split account
 * codes to the inherited Result overload.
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
    /// 生成累发生自定义函数所需要的SQL
    /// </summary>
    public class TUFOFormulaLFS : FormulaBase
    {
        private static string TUFOSQL =
"--累发生（LFS）\r\n            select b.code,\r\n            sum(case when @getvalue is null or @getvalue = '' then\r\n                --本币\t\t\t\t\t\t\r\n                case when @direction is null or @direction = '' then  --借\r\n                    case when b.dcdirection = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12' then amountDr else amountcr end\r\n                    else case when @direction = 'debit' then AmountDr else AmountCr end end\r\n                else \r\n                --原币\r\n                case when @direction is null or @direction = '' then  --借\r\n                    case when b.dcdirection = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12' then origAmountDr else OrigAmountCr end\r\n                    else case when @direction = 'debit' then OrigAmountDr else OrigAmountCr end end\r\n            end) fsamount,\r\n            sum(--本币\t\t\t\t\t\t\r\n                case when @direction is null or @direction = '' then\r\n                    case when b.dcdirection = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12' then amountDr else amountcr end\r\n                else \r\n                    case when @direction = 'debit' then AmountDr else AmountCr end end\r\n            ) amount, \r\n            SUM(--原币\r\n                case when @direction is null or @direction = '' then \r\n                    case when b.dcdirection = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12' then origAmountDr else OrigAmountCr end\r\n                else \r\n                    case when @direction = 'debit' then OrigAmountDr else OrigAmountCr end end\r\n            ) origamount  {0}\r\n            from GL_Journal a\r\n            inner join AA_Account b on a.idaccount = b.id            \r\n            where b.isEndNode = 1  \r\n                  and a.year = @year                \r\n                  and b.id in(\r\n                     select  parentAccount.idson from AA_parentAccount AS parentAccount \r\n                     INNER JOIN AA_Account AS parent ON parentAccount.idParent = parent.id                \r\n                     and parent.code in(#)\r\n\t\t\t     )\r\n                  and ( a.isPeriodBegin = 1 or ( a.madedate >= case when @begindate is null or @begindate = '' then a.madedate else @begindate end\r\n                        and a.madedate <= case when @enddate is null or @enddate = '' then a.madedate else @enddate end \r\n                        and a.currentperiod <= case when @toperiod is null or @toperiod = ''  then 99  else @toperiod end) )\r\n\r\n                --and  a.idcurrency = case when @currency = '*' or @currency is null or @currency = ''  then a.idcurrency else @currency end  \r\n                --and ispost like @ispost \r\n                {1}{2}\r\n                group by b.code {0}";
        public TUFOFormulaLFS(string[] args, List<ReportKeyWordsDataDTO> keyWordsList)
        {
            // Order is the contract with Result: account, currency and year, then optional period,
            // direction, get-value, end date, IsContain and aux entries, then the default.
            List<IParameter> arglists = new List<IParameter>();
            TUFO.BP.Parameter.Base.AccountBase accountEntity = new AccountBase(args[0], true);
            arglists.Add(accountEntity);
            TUFO.BP.Parameter.Base.CurrencyBase currencyEntity = new CurrencyBase(args[1]);
            arglists.Add(currencyEntity);
            AccountYearBase accountYearEntity = new AccountYearBase(args[2], keyWordsList);
            arglists.Add(accountYearEntity);
            PeriodBase periodEntity;
            // Thresholds sit two above the argument index. An 11-element array fills every
            // optional slot, so Argslists.Count is 10 and Result reads index 8 as AuxAccBase.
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
                // An empty value is replaced by the fixed default; the assignment also changes the
                // caller's array.
                if (args[5] == string.Empty)
                {
                    args[5] = "本币";
                }
                getValueEntity = new GetValueBase(args[5]);
                arglists.Add(getValueEntity);
            }
            TDateTimeBase tEndDateTimeEntity;
            // Only an end date is taken here; this function has no start-date argument.
            if (args.Length > 8)
            {
                tEndDateTimeEntity = new TDateTimeBase(args[6]);
                arglists.Add(tEndDateTimeEntity);
            }
            IsContainBase isContainsEntity;
            if (args.Length > 9)
            {
                isContainsEntity = new IsContainBase(args[7], keyWordsList);
                arglists.Add(isContainsEntity);
            }
            string auxAccWhere = string.Empty;
            AuxAccBase auxAccEntity;
            if (args.Length > 10)
            {
                auxAccWhere = args[8];
                auxAccEntity = new AuxAccBase(auxAccWhere);
                arglists.Add(auxAccEntity);
            }
            // Always last, so Result can fall back to it at index count when no IsContainBase
            // argument was given.
            IsContainBase defaultIsContainEntity = new IsContainBase(string.Empty, keyWordsList);
            arglists.Add(defaultIsContainEntity);
            Argslists = arglists;
        }
        
        public override UFTable Result()
        {
            // Equals the number of real arguments; each "count > n" test means Argslists[n] was
            // supplied.
            int count = Argslists.Count-1;
            string sql = TUFOSQL;
            string currency = string.Empty;
            string condition = string.Empty;
            string auxAcc = string.Empty;
            string auxWhere = string.Empty;
            string group = string.Empty;

            // Ten entries means every optional argument is present, so index 8 is the AuxAccBase.
            if (Argslists.Count == 10)//辅助核算的情况
            {
                FormulaUtil.GetAuxaccSearchContion(((AuxAccBase)Argslists[8]).AuxAcc, out auxAcc, out auxWhere, out group);
            }
            //对应非通配符的精确查询
            currency = ((CurrencyBase)Argslists[1]).CurrencyCode;
            if (!string.IsNullOrEmpty(currency))
            {
                condition += " and a.idcurrency = @currency";
            }
            //币种
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "currency", ((CurrencyBase)Argslists[1]).CurrencyCode ?? (Object)DBNull.Value));
            //会计年
            int year = BusinessContext.Current.UserInfo.AccountantYear;
            string TempStr = ((AccountYearBase)Argslists[2]).AccountYear;
            // An empty string keeps the user's accounting year; Convert.ToInt32 throws
            // FormatException on non-numeric text.
            if (TempStr != string.Empty)
            {
                year = Convert.ToInt32(TempStr);
            }
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "year", year));
            //会计年起始时间
            string beginDate = GetBeginDate();
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "firstday", FormulaUtil.GetStartTime(beginDate)));
            //会计期间
            if (count > 3)
            {
                // @period and @toperiod both get the period code. With period 3, non-opening rows
                // are limited to currentperiod <= 3, while opening rows still count.
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "period", ((PeriodBase)Argslists[3]).PeriodCode ?? (Object)DBNull.Value));
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "toperiod", ((PeriodBase)Argslists[3]).PeriodCode ?? (Object)DBNull.Value));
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
            //起始时间为默认空
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "begindate", DBNull.Value));
            // @begindate is always DBNull here, so the template's lower date bound compares
            // madedate with itself and never excludes a row.
            string date;
            if (count > 6)
            {
                date = FormulaUtil.GetEndTime(((TDateTimeBase)Argslists[6]).TdateTime);
                // An empty string from GetEndTime binds @enddate to DBNull, removing the upper
                // date bound inside the SQL rather than through the condition string.
                if (date != string.Empty)
                {
                    DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "enddate", date));
                }
                else
                {
                    DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "enddate", DBNull.Value));
                }
            }
            else
            {
                //结束时间为默认空
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "enddate", DBNull.Value));
            }
            IsContainBase isContain;
            int i;
            IsContainBase IsContainEntity;
            if (count > 7)
            {
                //是否包含凭证
                isContain = (IsContainBase)Argslists[7];
                // Posted-only filtering is added only when IsContain is exactly "1".
                if (isContain.IsContain == "1")
                {
                    condition += " and ispost ='1'";
                }
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "ispost", ((IsContainBase)Argslists[7]).IsContain ?? (Object)DBNull.Value)); ;
            }
            else
            {
                //是否包含凭证取默认值
                i = count;
                // count indexes the trailing default built from an empty string.
                IsContainEntity = (IsContainBase)Argslists[i];
                if (IsContainEntity.IsContain == "1")
                {
                    condition += " and ispost ='1'";
                }
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "ispost", IsContainEntity.IsContain ?? (Object)DBNull.Value)); ;
            }
            string[] codes = ((AccountBase)Argslists[0]).AccountCodes.Split(',');
            // The aux where clause and the conditions go to separate slots {1} and {2}; each
            // condition begins with " and", so no separator is added.
            sql = string.Format(TUFOSQL, auxAcc, auxWhere, condition);
            // Turning # into {0} after Format leaves the account-code slot for the inherited
            // Result, which also receives the split codes and SUM(fsamount).
            sql = sql.Replace("#", "{0}");
            return Result(DB, sql, codes, "SUM(fsamount)");
        }
    }
}
