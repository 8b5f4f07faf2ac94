/*
 * Computes, for each leaf account under the requested parent account codes, a net increase over
 * one fiscal year, and over one period when a period is given. The sign of each amount follows the
 * account's balance direction. The constructor turns the positional formula arguments into a
 * fixed-order parameter list in Argslists. Result reads that list back by index, binds each value
 * as a SQL parameter on DB, adds optional filters, and hands the SQL, the account codes and
 * SUM(jeamount) to FormulaBase.Result. The constructor must therefore run first, and the slot
 * order must match the indexes Result uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.FormReport.DTO;
using Ufida.T.TUFO.Interface;
using Ufida.T.TUFO.BP.Parameter;
using Ufida.T.TUFO.BP.Formula.Base;
using Ufida.T.TUFO.BP.Parameter.Base;

namespace Ufida.T.TUFO.BP.Formula
{
    /// <summary>
    /// 负债增加
    /// </summary>
    public class TUFOFormulaFZZJ : FormulaBase
    {
        /// <summary>
        /// SQL语句
        /// </summary>
        private static readonly string TUFOSQL = @"--负债增加（FZZJ）
            select 
             b.code,
           sum(case when @getvalue is null or @getvalue = '' then
                    --本币						
                    case when b.dcdirection = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12' then isnull(amountDr,0)-isnull(amountcr,0) else isnull(amountcr,0)-isnull(amountDr,0) end
                    else 
                    --原币
                    case when b.dcdirection = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12' then isnull(origAmountDr,0)-isnull(OrigAmountCr,0) else isnull(OrigAmountCr,0)-isnull(OrigAmountDr,0) end
                end) jeamount,
            sum(--本币						
                case when b.dcdirection = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12' then isnull(amountDr,0)-isnull(amountcr,0) else isnull(amountcr,0)-isnull(amountDr,0) end) amount, 
            SUM(--原币
                case when b.dcdirection = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12' then isnull(origAmountDr,0)-isnull(OrigAmountCr,0) else isnull(OrigAmountCr,0)-isnull(OrigAmountDr,0) end) origamount
            from GL_Journal a
            inner join AA_Account b on a.idaccount = b.id 
            
            where b.isEndNode = 1 
                and year = @year 
                and b.id in(
                     select  parentAccount.idson from AA_parentAccount AS parentAccount 
                     INNER JOIN AA_Account AS parent ON parentAccount.idParent = parent.id                
                     and parent.code in(#)
			     )
                --a.idcurrency = case when @currency = '*' or @currency is null or @currency = ''  then a.idcurrency else @currency end
                --and b.code in ( select str from @temp ) and b.isEndNode = 1 
                --and currentperiod = case when @period  is null or @period = '' then currentperiod else @period end
                --and a.isPeriodBegin like case when @period  is null or @period = '' then '%' else '0' end
                --and ispost like @ispost
                {0}
            group by b.code
           ";
     

        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="args">公式中的各个参数</param>
        public TUFOFormulaFZZJ(string[] args, List<ReportKeyWordsDataDTO> keyWordsList)
        {
            // Slot order defines the indexes Result reads: 0 account, 1 currency, 2 year, 3
            // period, 4 value kind, 5 posted-voucher flag.
            List<IParameter> parameterList = new List<IParameter>();

            // args[0] carries the account codes, which Result splits on commas into the list
            // placed in the parent-code IN clause.
            AccountBase accountBase = new AccountBase(args[0],true);
            parameterList.Add(accountBase);

            CurrencyBase currencyBase = new CurrencyBase(args[1]);
            parameterList.Add(currencyBase);

            AccountYearBase accountYearBase = new AccountYearBase(args[2], keyWordsList);
            parameterList.Add(accountYearBase);

            PeriodBase start = new PeriodBase(args[3], keyWordsList, accountYearBase, false);
            parameterList.Add(start);
            
            // The value kind is taken from args[4] only when exactly seven arguments are passed;
            // any other count keeps the 本币 default.
            string getvalue = "本币";
            if (args.Length == 7)
            {
                getvalue = args[4];
            }

            GetValueBase getValue = new GetValueBase(getvalue);
            parameterList.Add(getValue);

            // This flag is built from an empty argument and the report keywords rather than from
            // args, and Result adds the posted-only filter only when its IsContain is "1".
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

            //币种
            strValue = (Argslists[1] as CurrencyBase).CurrencyCode;
            // A non-empty currency code limits journal rows to that currency, while a null or
            // empty code sums all currencies. @currency is bound either way, as DBNull when the
            // code is null.
            if (strValue != null && strValue.Length > 0)
            {
                additionalWhere += "and a.idcurrency = @currency ";
            }
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "currency", (object)(Argslists[1] as CurrencyBase).CurrencyCode ?? DBNull.Value));
          
            //年度
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "year", (object)(Argslists[2] as AccountYearBase).AccountYear ?? DBNull.Value));

            //会计期间
            strValue = (Argslists[3] as PeriodBase).PeriodCode;
            // With a period, only that period's non-opening rows (isPeriodBegin = 0) are summed.
            // Without one, the year filter alone applies, so opening rows are included.
            if (!string.IsNullOrEmpty(strValue))
            {
                additionalWhere += "and currentperiod =@period and  a.isPeriodBegin =0 ";
            }
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "toperiod", (object)(Argslists[3] as PeriodBase).PeriodCode ?? DBNull.Value));
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "period", (object)(Argslists[3] as PeriodBase).PeriodCode ?? DBNull.Value));
            
            //取值
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "getvalue", (object)(Argslists[4] as GetValueBase).GetValueInfo ?? DBNull.Value));

            //是否包含凭证
            IsContainBase isContain = (IsContainBase)Argslists[5];
            if (isContain.IsContain == "1")
            {
                additionalWhere += "and a.ispost ='1'";
            }
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "ispost", (object)(Argslists[5] as IsContainBase).IsContain ?? DBNull.Value));

            // AccountCodes must be non-null here, since Split is called on it directly; e.g.
            // "2202,2241" yields two codes.
            string[] accountCode = (Argslists[0] as AccountBase).AccountCodes.Split(',');

            // In the SQL, the net is debit minus credit when the account's dcdirection equals the
            // fixed GUID, and credit minus debit otherwise; missing amounts count as 0. For
            // example, Dr 100 and Cr 30 give 70 in the first case and -70 in the second. jeamount
            // uses local-currency columns when @getvalue is null or empty and original-currency
            // columns otherwise.
            strSQL = string.Format(TUFOSQL, additionalWhere);
            // Formatting must precede this replace: the {0} produced from # is the slot for the
            // account codes, and an earlier replace would let string.Format fill it with the extra
            // filters instead.
            strSQL = strSQL.Replace("#", "{0}");

            // FormulaBase.Result receives the SQL with its remaining {0} slot, the split account
            // codes and an aggregate over the query's jeamount column.
            return base.Result(DB, strSQL, accountCode, "SUM(jeamount)");
        }

       


    }
}
