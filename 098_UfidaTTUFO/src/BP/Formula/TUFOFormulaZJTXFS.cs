/*
 * Sums general-ledger journal amounts per account code, for every leaf under a list of parent
 * accounts, within one year and a period range, with optional currency and posted-only filters.
 * The constructor turns the raw string arguments into parameter objects and stores them in
 * Argslists in a fixed order. Result reads them back by index, binds them as SQL parameters and
 * fills the template's placeholders. It then passes the account codes to the base Result, which
 * fills the remaining account-list placeholder and runs the query.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using Ufida.T.TUFO.Interface;
using Ufida.T.TUFO.BP.Parameter.Base;
using Ufida.T.TUFO.BP.Formula.Base;
using Ufida.T.TUFO.BP.Data.TUFOLib;
using Ufida.T.EAP.DataStruct.Query;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Dal.SqlServer;
using System.Data.Common;
using Ufida.T.EAP.FormReport.DTO;
using Ufida.T.EAP.Data;
using Ufida.T.TUFO.BP.Optimization;


namespace Ufida.T.TUFO.BP.Formula
{
    /// <summary>
    /// 折旧、摊销的发生
    /// </summary>
    public class TUFOFormulaZJTXFS : FormulaBase
    {

        protected string TUFOSQL = @" --折旧、摊销的发生（ZJTXFS）         
            select {0}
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
            where a.isPeriodBegin like case when (@toperiod is null or @toperiod = '')  then '%' else '0' end
                {3}
                --and  a.idcurrency = case when @currency = '*' or @currency is null or @currency = ''  then a.idcurrency else @currency end  
                --and b.code in ( select str from @temp ) and b.isEndNode = 1 
                and b.id in(
                     select  parentAccount.idson from AA_parentAccount AS parentAccount 
                     INNER JOIN AA_Account AS parent ON parentAccount.idParent = parent.id                
                     and parent.code in(#)
			     )
                and  a.year = @year
                and  currentperiod between case when @period is null or @period = '' then 1 else @period end  and case when @toperiod is null or @toperiod = '' then 99 else @toperiod end
                --and ispost like @ispost
                {4}
                group by b.code
            {1} {2}";


        /// <summary>
        /// The argument count decides which optional slots are read. The period comes from args[3]
        /// only when there are more than 5 arguments, and the direction from args[4] only when
        /// there are more than 6. The value type comes from args[5] only when there are exactly 8
        /// arguments; otherwise it stays "本币". For example, with 7 arguments the period and
        /// direction are read and the value type keeps its default.
        /// </summary>
        public TUFOFormulaZJTXFS(string[] args, List<ReportKeyWordsDataDTO> keyWordsList)
        {
            List<IParameter> listArgs = new List<IParameter>();
            string strIsNeedGroup = string.Empty;

            // 1、科目代码，并且判断是否需要分组
            AccountBase account = new AccountBase(args[0],true);
            listArgs.Add(account);

            // 2、币种(*)
            CurrencyBase currency = new CurrencyBase(args[1]);
            listArgs.Add(currency);

            // 3、年(本年)	
            AccountYearBase accountYear = new AccountYearBase(args[2], keyWordsList);
            listArgs.Add(accountYear);

            //  4、会计期间(1)   ， 支持本期数
            if (args.Length > 5)
            {
                strIsNeedGroup = args[3];
            }
            PeriodBase period = new PeriodBase(strIsNeedGroup, keyWordsList, accountYear, false);
            listArgs.Add(period);

            // 5、借贷方向
            strIsNeedGroup = string.Empty;
            if (args.Length > 6)
            {
                strIsNeedGroup = args[4];
            }
            DCDirectionBase dCirection = new DCDirectionBase(strIsNeedGroup);
            listArgs.Add(dCirection);


            // 6、取值（本币/原币）
            strIsNeedGroup = "本币";
            if (args.Length == 8)
            {
                strIsNeedGroup = args[5];
            }
            GetValueBase getvalue = new GetValueBase(strIsNeedGroup);
            listArgs.Add(getvalue);

            // 7
            IsContainBase isContain = new IsContainBase(string.Empty, keyWordsList);
            listArgs.Add(isContain);
            // Result casts Argslists[0] to Argslists[6] by position, so this order of Adds is a
            // contract; inserting or reordering a parameter breaks those casts.
            this.Argslists = listArgs;
        }


        public override UFTable Result()
        {
            string strSql = TUFOSQL;
            string strWhereSql = string.Empty;
            string strWhereSql2 = string.Empty;
            string strCurrency = string.Empty;

            #region 构造SQL
            // 构造表结构,添加-代码
            strSql = "select * from(" + strSql + ") aa where not((fsamount is null or fsamount = 0) and (amount is null or fsamount = 0) and (origamount is null or fsamount = 0))";


            // 2、币种
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "currency", (object)((CurrencyBase)Argslists[1]).CurrencyCode ?? DBNull.Value));
            strCurrency = ((CurrencyBase)Argslists[1]).CurrencyCode;
            // The @currency parameter is always bound, as DBNull when there is no code. It is
            // referenced only through {3}, which is set only for a non-empty code.
            if (strCurrency != null && strCurrency.Length > 0)
            {
                strWhereSql = "and a.idcurrency = @currency";
            }

            // 3、
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "year", (object)((AccountYearBase)Argslists[2]).AccountYear ?? DBNull.Value));

            // 4、
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "toperiod", (object)((PeriodBase)Argslists[3]).PeriodCode ?? DBNull.Value));
            // @toperiod and @period get the same PeriodCode. A period of 3 therefore gives
            // "between 3 and 3", a single period, and also restricts rows to isPeriodBegin '0'. An
            // empty code selects periods 1 to 99.
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "period", (object)((PeriodBase)Argslists[3]).PeriodCode ?? DBNull.Value));

            // 5、
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "direction", (object)((DCDirectionBase)Argslists[4]).DCDircetion ?? DBNull.Value));

            // 6、
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "getvalue", (object)((GetValueBase)Argslists[5]).GetValueInfo ?? DBNull.Value));

            // 7 
            IsContainBase isPost = (IsContainBase)Argslists[6];
            // Only the exact string "1" adds the posted-only clause; any other value includes
            // unposted journals.
            if (isPost.IsContain == "1")
            {
                strWhereSql2 = "and a.ispost ='1'";
            }

            /// 构造公式（因为是通用公式）
            string[] strAccountCode = ((AccountBase)Argslists[0]).AccountCodes.Split(',');
            // Format must run before # is turned into {0}; otherwise Format would consume that
            // placeholder here instead of leaving it for the account codes.
            strSql = string.Format(strSql, string.Empty, string.Empty, string.Empty, strWhereSql, strWhereSql2);
            strSql = strSql.Replace("#", "{0}");
            #endregion

            return Result(DB, strSql, strAccountCode, "SUM(fsamount)");
        }
    }
}
