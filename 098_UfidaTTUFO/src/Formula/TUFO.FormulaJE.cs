/*
 * Computes the JE formula: a net amount for each leaf account under the given parent account
 * codes, taken from GL_Journal for one year. The constructor always fills six positions (account,
 * currency, year, period, value type, posted flag), using defaults when args is short, and adds
 * the auxiliary dimension as a seventh only when there are exactly nine args. Result reads those
 * positions back, binds each as a parameter on DB, appends conditions for the values that are set,
 * fills the template and passes it with the split account codes to the inherited Result,
 * aggregating SUM(jeamount).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.FormReport.DTO;
using Ufida.T.EAP.FormReport.BP.BizRule.Interface.FromulaManage;
using Ufida.T.TUFO.Interface;
using Ufida.T.EAP.AopBase;
using Ufida.T.TUFO.BP.Common;
using Ufida.T.TUFO.BP.Formula.Base;
using Ufida.T.TUFO.BP.Parameter.Base;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.FormReport.BP.Interface.FromulaManage;

namespace Ufida.T.TUFO.Formula
{
    /// <summary>
    /// 净额JE
    /// </summary> 
    [Extension("JE", "净额 JE", Description = "", DisplayFmt = "JE(科目编码表达式,[币种代码|*],年度表达式,[会计期间表达式|*],[取值类型……原币、折本汇率、记账汇率、调整汇率、补充汇率|*],[是否包含未记账凭证])")]
    public class TUFOFormulaJE : FormulaBase
    {
        #region 构造函数
        /// <summary>
        /// Missing optional arguments still get a parameter object built from a default: empty
        /// text, or "本币" for the value type. So indexes 3 to 5 always exist for Result.
        /// </summary>
        public TUFOFormulaJE(string[] args, List<ReportKeyWordsDataDTO> keyWordsList)
        {
            List<IParameter> argslists = new List<IParameter>();
            AccountBase account = new AccountBase(args[0], true);
            argslists.Add(account);
            CurrencyBase currency = new CurrencyBase(args[1]);
            argslists.Add(currency);
            AccountYearBase year = new AccountYearBase(args[2], keyWordsList);
            argslists.Add(year);
            string period = string.Empty;
            // Each threshold is two more than its source index: period args[3] needs more than
            // five entries, value type args[4] more than six, and posted flag args[5] more than
            // seven.
            if (args.Length > 5)
            {
                period = args[3];
            }
            PeriodBase period1 = new PeriodBase(period, keyWordsList,year,false);
            argslists.Add(period1);
            string getValue = "本币";
            if (args.Length > 6)
            {
                getValue = args[4];
            }
            GetValueBase getValues = new GetValueBase(getValue);
            argslists.Add(getValues);
            string isPost = string.Empty;
            if (args.Length > 7)
            {
                isPost = args[5];
            }
            IsContainBase isPosts = new IsContainBase(isPost, keyWordsList);
            argslists.Add(isPosts);
            //辅助核算参数
            string keyValue = string.Empty;
            // The auxiliary dimension is read only when there are exactly nine args. Any other
            // length leaves it out, and Result then keeps the auxiliary parts empty.
            if (args.Length == 9)
            {
                keyValue = args[6];
                AuxAccBase auxAcc = new AuxAccBase(keyValue);
                argslists.Add(auxAcc);
            }
            this.Argslists = argslists;
        }
        #endregion

        #region 取值处理函数
        private static readonly string TUFOSQL =
            @"--净额（JE）
            select b.code,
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
           
            {0}
            from GL_Journal a
            inner join AA_Account b on a.idaccount = b.id 
            
            where   b.isEndNode = 1 and year = @year 
                --a.idcurrency = case when @currency = '*' or @currency is null or @currency = ''  then a.idcurrency else @currency end 
                and b.id in( 
                     select  parentAccount.idson from AA_parentAccount AS parentAccount 
                     INNER JOIN AA_Account AS parent ON parentAccount.idParent = parent.id                
                     and parent.code in(#)
			     )
                --and b.code in ( select str from @temp )
                --and currentperiod = case when @period  is null or @period = '' then currentperiod else @period end
                --and a.isPeriodBegin like case when @period  is null or @period = '' then '%' else '0' end
                --and ispost like @ispost
            {1}  group by b.code {0}";
        #endregion

        /// <summary>
        /// 取值
        /// 取"JE(科目编码表达式,[币种代码|*],年度表达式,[会计期间表达式|*],[取值类型……原币、折本汇率、记账汇率、调整汇率、补充汇率|*],[是否包含未记账凭证])
        /// </summary>
        /// <returns></returns>
        public override UFTable Result()
        {
            //取公共参数
            string baseSql = TUFOSQL;
            string currency = string.Empty;
            string condition = string.Empty;

            //辅助核算参数
            string departingTable = string.Empty;
            string departingCondition = string.Empty;

            //辅助核算
            if (this.Argslists.Count > 6)
            {
                // This two-output overload gives a table text for {0} and a condition for {1}.
                FormulaUtil.GetAuxaccSearchContion(((AuxAccBase)this.Argslists[6]).AuxAcc, out departingTable, out departingCondition);
            }

            //币种
            currency = ((CurrencyBase)this.Argslists[1]).CurrencyCode;
            if (currency != null && currency.Length > 0)
            {
                condition += " and a.idcurrency = @currency";
            }
            // The currency parameter is bound even when no currency condition was added.
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "currency", (object)((CurrencyBase)this.Argslists[1]).CurrencyCode ?? DBNull.Value));

            //年度
            //统一为空时默认当前年
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "year", (object)((AccountYearBase)this.Argslists[2]).AccountYear ?? DBNull.Value));

            //期间
            currency = ((PeriodBase)this.Argslists[3]).PeriodCode;
            // The period code is held in the currency variable here. A non-empty period restricts
            // rows to that one period and excludes opening rows (isPeriodBegin = '0'). An empty
            // period keeps the whole year, opening rows included.
            if (!string.IsNullOrEmpty(currency))
            {
                condition = condition + " and currentperiod =@period and  a.isPeriodBegin = '0' ";
            }
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "period", (object)((PeriodBase)this.Argslists[3]).PeriodCode ?? DBNull.Value));

            //取值类型
            #region 取值类型
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "getvalue", (object)((GetValueBase)this.Argslists[4]).GetValueInfo ?? DBNull.Value));
            #endregion

            //参数5-是否包含未记账凭证
            IsContainBase isPost = (IsContainBase)this.Argslists[5];
            // Only "1" adds a.ispost = '1'; any other value leaves posting status unfiltered.
            if (isPost.IsContain == "1")
            {
                condition += " and a.ispost ='1'";
            }
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "ispost", (object)((IsContainBase)this.Argslists[5]).IsContain ?? DBNull.Value));
            // The comma-separated account codes become the list passed to the inherited Result.
            string[] codelist = ((AccountBase)this.Argslists[0]).AccountCodes.Split(',');
            // departingCondition and condition are joined with a space into {1}, and both {0}
            // slots get departingTable.
            baseSql = string.Format(TUFOSQL, departingTable, departingCondition + " " + condition);
            // '#' turns into {0} only after Format, so the account-code slot survives the first
            // formatting pass.
            baseSql = baseSql.Replace("#", "{0}");
            // SUM(jeamount) is the aggregate expression handed to the inherited Result together
            // with the codes.
            return Result(DB, baseSql, codelist, "SUM(jeamount)");
        }




    }
}
