/*
 * Computes, for each leaf account under the requested parent account codes, the amount posted on
 * one side of the ledger over a fiscal year, or from a given period. The side is chosen by an
 * explicit direction argument or, when that is absent, by each account's own balance direction.
 * The constructor turns the positional formula arguments into a seven-slot parameter list in
 * Argslists. Result reads that list by index, binds each value as a SQL parameter on DB, adds
 * optional filters, and passes the SQL, the account codes and SUM(fsamount) to FormulaBase.Result.
 * The constructor must run first, and the slot order must match the indexes Result uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.FormReport.DTO;
using Ufida.T.TUFO.BP.Formula.Base;
using Ufida.T.TUFO.BP.Parameter.Base;
using Ufida.T.TUFO.Interface;


namespace Ufida.T.TUFO.Formula
{
    /// <summary>
    /// 非经营活动费用发生
    /// </summary>
    public class TUFOFormulaFJYFS : FormulaBase
    {
        protected string TUFOSQL = @"-- 非经营活动的财务费用发生（FJYFS）        
            select
             b.code,
            sum(case when @getvalue is null or @getvalue = '' then
                --本币						
                case when @direction is null then  --借
                    case when b.dcdirection = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12' then amountDr else amountcr end
                    else case when @direction = 'debit' then AmountDr else AmountCr end end
                else 
                --原币
                case when @direction is null then  --借
                    case when b.dcdirection = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12' then origAmountDr else OrigAmountCr end
                    else case when @direction = 'debit' then OrigAmountDr else OrigAmountCr end end
            end) fsamount,
            sum(--本币						
                case when @direction is null then
                    case when b.dcdirection = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12' then amountDr else amountcr end
                else 
                    case when @direction = 'debit' then AmountDr else AmountCr end end
            ) amount, 
            SUM(--原币
                case when @direction is null then 
                    case when b.dcdirection = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12' then origAmountDr else OrigAmountCr end
                else 
                    case when @direction = 'debit' then OrigAmountDr else OrigAmountCr end end
            ) origamount
            from GL_Journal a
            inner join AA_Account b on a.idaccount = b.id 
            
            where b.isEndNode = 1 
                and a.isPeriodBegin like case when (@toperiod is null or @toperiod = '')  then '%' else '0' end
                and  a.year = @year
                and b.id in(
                     select  parentAccount.idson from AA_parentAccount AS parentAccount 
                     INNER JOIN AA_Account AS parent ON parentAccount.idParent = parent.id                
                     and parent.code in(#)
			     )
                --and  a.idcurrency = case when @currency = '*' or @currency is null or @currency = ''  then a.idcurrency else @currency end  
                --and b.code in ( select str from @temp ) and b.isEndNode = 1 
                and  currentperiod between case when @period is null or @period = '' then 1 else @period end  and case when @toperiod is null or @toperiod = '' then 99 else @toperiod end
                --and ispost like @ispost
                {0}
                group by b.code";

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="args">公式中的各个参数</param>
        public TUFOFormulaFJYFS(string[] args,List<ReportKeyWordsDataDTO> keyWordsList)
        {
            // Slot order defines the indexes Result reads: 0 account, 1 currency, 2 year, 3
            // period, 4 direction, 5 value kind, 6 posted-voucher flag.
            List<IParameter> parameterList = new List<IParameter>();

            AccountBase accountBase = new AccountBase(args[0],true);
            parameterList.Add(accountBase);

            CurrencyBase currencyBase = new CurrencyBase(args[1]);
            parameterList.Add(currencyBase);

            AccountYearBase accountYearBase = new AccountYearBase(args[2], keyWordsList);
            parameterList.Add(accountYearBase);

            PeriodBase start = new PeriodBase(args[3], keyWordsList, accountYearBase, false);
            parameterList.Add(start);

            // args[4] is bound as @direction, and a null DCDircetion becomes SQL NULL so each
            // account's own direction decides the side.
            DCDirectionBase direction = new DCDirectionBase(args[4]);
            parameterList.Add(direction);

            // The value kind is taken from args[5] only when exactly eight arguments are passed;
            // otherwise it stays 本币.
            string getvalue = "本币";
            if (args.Length == 8)
            {
                getvalue = args[5];
            }

            GetValueBase getValue = new GetValueBase(getvalue);
            parameterList.Add(getValue);

            // This flag is built from an empty argument and the report keywords rather than from
            // args, and Result reads IsContain from it.
            IsContainBase isCountBase = new IsContainBase(string.Empty, keyWordsList);
            parameterList.Add(isCountBase);

            Argslists = parameterList;
        }

        /// <summary>
        /// 公式解析的入口，参数的提取，parser执行
        /// </summary>
        public override UFTable Result()
        {
            string strSQL = TUFOSQL;
            string strValue = string.Empty;
            string additionalWhere = string.Empty;
            //合并sql语句
            strSQL = strSQL + @"select * from(" + strSQL + ") aa where not((fsamount is null or fsamount = 0) and (amount is null or fsamount = 0) and (origamount is null or fsamount = 0))";

            //币种
            strValue = (Argslists[1] as CurrencyBase).CurrencyCode;
            // A non-empty currency code restricts rows to that currency, while null or empty sums
            // all currencies. @currency is bound in both cases.
            if (!string.IsNullOrEmpty(strValue))
            {
                additionalWhere += @" and a.idcurrency = @currency";  //自定义参数不能与数据库字段重复，否则报错
            }
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "currency", (object)(Argslists[1] as CurrencyBase).CurrencyCode ?? DBNull.Value));

            //年度
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "year", (object)(Argslists[2] as AccountYearBase).AccountYear ?? DBNull.Value));

            //结束期间
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "toperiod", (object)(Argslists[3] as PeriodBase).PeriodCode ?? DBNull.Value));

            //会计期间
            strValue = (Argslists[3] as PeriodBase).PeriodCode;
            // @period and @toperiod both receive PeriodCode, so for period 3 the SQL range becomes
            // 3 to 3 with opening rows excluded, and this extra 3-to-99 clause leaves that
            // unchanged. With no period, periods 1 through 99 of the year are summed, opening rows
            // included.
            if (!string.IsNullOrEmpty(strValue) && strValue.Length > 0)
            {
                additionalWhere += " and currentperiod between @period and 99 ";
            }
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "period", (object)(Argslists[3] as PeriodBase).PeriodCode ?? DBNull.Value));
            
            //借贷方向
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "direction", (object)(Argslists[4] as DCDirectionBase).DCDircetion ?? DBNull.Value));

            //取值
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "getvalue", (object)(Argslists[5] as GetValueBase).GetValueInfo ?? DBNull.Value));

            //是否包含凭证
            IsContainBase flag = (IsContainBase)Argslists[6];
            // Only an IsContain of "1" restricts the sum to posted entries; any other value, null
            // included, adds no filter.
            if (flag.IsContain == "1")
            {
                additionalWhere += " and ispost ='1'";
            }
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "ispost", (object)(Argslists[6] as IsContainBase).IsContain ?? DBNull.Value));

            // AccountCodes must be non-null, since it is split on commas directly into the codes
            // for the parent-code IN clause.
            string[] accountCode = (Argslists[0] as AccountBase).AccountCodes.Split(',');

            // TUFOSQL gets its filter slot filled first. The # placeholder then becomes {0} for
            // the account codes, and reversing the steps would put the filters where the codes
            // belong.
            strSQL = string.Format(TUFOSQL, additionalWhere);
            strSQL = strSQL.Replace("#", "{0}");

            // FormulaBase.Result receives the SQL with its remaining {0} slot, the split account
            // codes and an aggregate over the query's fsamount column.
            return base.Result(DB, strSQL, accountCode, "SUM(fsamount)");
        }
        
    }
}
