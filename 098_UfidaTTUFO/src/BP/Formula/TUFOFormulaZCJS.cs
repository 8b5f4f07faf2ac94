/*
 * Computes the ZCJS report figure: per account code, the negated net movement of end-node accounts
 * under the given parent codes for one year, optionally narrowed by currency, period and posting
 * state. The constructor stores six parameter objects in Argslists by position. Result reads them
 * back by index, turns them into SQL parameters and optional filter clauses on the inherited DB
 * session, and returns what FormulaBase.Result produces for SUM(jeamount).
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.FormReport.DTO;
using Ufida.T.TUFO.BP.Formula.Base;
using Ufida.T.TUFO.BP.Parameter.Base;
using Ufida.T.TUFO.Interface;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;

namespace Ufida.T.TUFO.BP.Formula
{
    /// <summary>
    /// 资产减少（ZCJS）jeamount：发生额
    /// 参数1：科目编码
    /// 参数2：币种
    /// 参数3：会计年
    /// 参数4：期间
    /// 参数5：取值方式
    /// 参数6：是否包含未记账
    /// </summary>
    public class TUFOFormulaZCJS : FormulaBase
    {
        /// <summary>
        /// 初始化参数
        /// </summary> 
        public TUFOFormulaZCJS(string[] args, List<ReportKeyWordsDataDTO> keyWordsList)
        {
            List<IParameter> paramList = new List<IParameter>();

            var accountBase = new AccountBase(args[0], true);
            paramList.Add(accountBase);

            var currencyBase = new CurrencyBase(args[1]);
            paramList.Add(currencyBase);

            var accountYearBase = new AccountYearBase(args[2], keyWordsList);
            paramList.Add(accountYearBase);

            var periodBase = new PeriodBase(args[3], keyWordsList, accountYearBase, false);
            paramList.Add(periodBase);

            var getType = "本币";
            // The value mode is read from args[4] only when exactly seven arguments arrive; any
            // other count keeps "本币".
            if (args.Length == 7)//是否有此参数
            {
                getType = args[4];
            }
            var getValueBase = new GetValueBase(getType);
            paramList.Add(getValueBase);

            // No argument is read for the posting flag; IsContainBase gets an empty string along
            // with the report keywords.
            var isContainBase = new IsContainBase(string.Empty, keyWordsList);
            paramList.Add(isContainBase);

            // Result casts indexes 0 to 5 back to these types, so the order here must not change.
            this.Argslists = paramList;
        }

        /// <summary>
        /// 计算处理
        /// </summary>
        public override UFTable Result()
        {
            // 拼接SQL
            var strSql = TUFOSQL;
            //  可能需要添加科目过滤
            string idCurrency = string.Empty;
            string sqlString = string.Empty;
            //添加币种
            idCurrency = ((CurrencyBase)this.Argslists[1]).CurrencyCode;
            // The currency clause is added only for a non-empty code, while the parameter is
            // always added, as DBNull when the code is null.
            if (idCurrency != null && idCurrency.Length > 0)
            {
                sqlString += " and a.idcurrency=@currency ";
            }
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "currency", ((CurrencyBase)this.Argslists[1]).CurrencyCode ?? (object)DBNull.Value));
            //添加年度
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "year", ((AccountYearBase)this.Argslists[2]).AccountYear ?? (object)DBNull.Value));
            //添加会计期间
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "toperiod", ((PeriodBase)this.Argslists[3]).PeriodCode ?? (object)DBNull.Value));
            idCurrency = ((PeriodBase)this.Argslists[3]).PeriodCode;
            if (!string.IsNullOrEmpty(idCurrency) && idCurrency.Length > 0)
            {
                // With a period, rows must match currentperiod exactly and have isPeriodBegin =
                // '0'; without one, every row of the year is summed.
                sqlString += " and currentperiod =@period and a.isPeriodBegin ='0'";
            }
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "period", ((PeriodBase)this.Argslists[3]).PeriodCode ?? (object)DBNull.Value));
            //添加获取方式
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "getvalue", ((GetValueBase)this.Argslists[4]).GetValueInfo ?? (object)DBNull.Value));
            //添加是否包含未记账
            var containBase = (IsContainBase)this.Argslists[5];
            // Only IsContain equal to "1" limits rows to ispost = '1'; any other value adds no
            // posting filter.
            if (containBase.IsContain == "1")
            {
                sqlString += " and ispost ='1'";
            }          
            //拼接SQL
            string strtotalSql = TUFOSQL;
            //可能需要添加科目过滤
            strSql = string.Format(strtotalSql, string.Empty, string.Empty, string.Empty, sqlString).Replace("#", "{0}");
            string[] accountSet = (((AccountBase)this.Argslists[0]).AccountCodes).Split(',');
            // 获取结果集
            return base.Result(DB, strSql, accountSet, "SUM(jeamount)");
        }


        private static readonly String TUFOSQL =
            @"--资产减少函数（ZCJS）
            select {0}
             b.code,
            -sum(case when @getvalue is null or @getvalue = '' then
                    --本币						
                    case when b.dcdirection = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12' then isnull(amountDr,0)-isnull(amountcr,0) else isnull(amountcr,0)-isnull(amountDr,0) end
                    else 
                    --原币
                    case when b.dcdirection = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12' then isnull(origAmountDr,0)-isnull(OrigAmountCr,0) else isnull(OrigAmountCr,0)-isnull(OrigAmountDr,0) end
                end) jeamount,
            -sum(--本币						
                case when b.dcdirection = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12' then isnull(amountDr,0)-isnull(amountcr,0) else isnull(amountcr,0)-isnull(amountDr,0) end) amount, 
            -SUM(--原币
                case when b.dcdirection = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12' then isnull(origAmountDr,0)-isnull(OrigAmountCr,0) else isnull(OrigAmountCr,0)-isnull(OrigAmountDr,0) end) origamount
            from GL_Journal a
            inner join AA_Account b on a.idaccount = b.id             
            where
                b.id in(
                     select  parentAccount.idson from AA_parentAccount AS parentAccount 
                     INNER JOIN AA_Account AS parent ON parentAccount.idParent = parent.id                
                     and parent.code in(#)
			     )
                and b.isEndNode = 1
                and year = @year 
                 {3}
                 --a.idcurrency = case when @currency = '*' or @currency is null or @currency = ''  then a.idcurrency else @currency end
                 -- and b.code in ( select str from @temp ) and b.isEndNode = 1 
                 --and currentperiod = case when @period  is null or @period = '' then currentperiod else @period end
                 --and a.isPeriodBegin like case when @period  is null or @period = '' then '%' else '0' end
                 --and ispost like @ispost
                 {1}
            group by b.code
             {2}";
    }
}
