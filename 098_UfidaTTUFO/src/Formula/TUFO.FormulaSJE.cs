/*
 * Computes the SJE formula: a net quantity for each leaf account under the given parent account
 * codes, from GL_Journal for one year. The constructor always fills five positions (account,
 * currency, year, period, posted flag), defaulting missing ones to empty text, and adds the
 * auxiliary dimension as a sixth only when there are exactly eight args. Result reads the
 * positions back, binds them on DB, appends conditions only for values that are set, and passes
 * the filled template with the split account codes to the inherited Result, aggregating
 * SUM(quantity).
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
    /// 数量净额SJE
    /// </summary> 
    [Extension("SJE", "数量净额 SJE", Description = "", DisplayFmt = "SJE(科目编码表达式,[币种代码|*],年度表达式,[会计期间表达式|*],[是否包含未记账凭证|*],[辅助核算维度：项目名称[\r\n或]职员名称[\r\n或]供应商名称[\r\n或]客户名称类别[\r\n或]多维业务表；维度值或表达式])")]
    public class TUFOFormulaSJE : FormulaBase
    {
        #region 构造函数
        public TUFOFormulaSJE(string[] args, List<ReportKeyWordsDataDTO> keyWordsList)
        {
            List<IParameter> argslists = new List<IParameter>();
            AccountBase account = new AccountBase(args[0], true);
            argslists.Add(account);
            CurrencyBase currency = new CurrencyBase(args[1]);
            argslists.Add(currency);
            AccountYearBase year = new AccountYearBase(args[2], keyWordsList);
            argslists.Add(year);
            string period = string.Empty;
            // The period is read only when args has more than 5 entries, the posted flag only when it has more than 6.
            // Shorter calls leave both empty.
            if (args.Length > 5)
            {
                period = args[3];
            }
            PeriodBase period1 = new PeriodBase(period, keyWordsList,year,false);
            argslists.Add(period1);
            string isPost = string.Empty;
            if (args.Length > 6)
            {
                isPost = args[4];
            }
            IsContainBase isPosts = new IsContainBase(isPost, keyWordsList);
            argslists.Add(isPosts);
            string keyValue = string.Empty;
            // Only exactly eight args supply the auxiliary dimension, from args[5]; Result finds
            // it by checking Count > 5.
            if (args.Length == 8)
            {
                keyValue = args[5];
                AuxAccBase auxAcc = new AuxAccBase(keyValue);
                argslists.Add(auxAcc);
            }
            this.Argslists = argslists;
        }
        #endregion

        #region 取值处理函数
        
        /// <summary>
        /// Quantity is signed by dcdirection: a matching account gives quantityDr minus quantityCr,
        /// any other the reverse, and nulls count as 0, so Dr 5 and Cr 2 give 3 or -3. Both {0}
        /// slots take the auxiliary table text, {1} takes the conditions and # marks the account
        /// codes.
        /// </summary>
        private static string TUFOSQL =
            @"--数量净额（SJE）
                select
                b.code AS code,
                sum(
                case when b.dcdirection = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12'
                    then isnull(quantityDr,0)-isnull(quantityCr,0)
                    else isnull(quantityCr,0)-isnull(quantityDr,0) end) quantity
            {0}
            from GL_Journal a
            inner join AA_Account b on a.idaccount = b.id           
            where  b.isEndNode = 1 and year = @year 
                and b.id in(
                     select  parentAccount.idson from AA_parentAccount AS parentAccount 
                     INNER JOIN AA_Account AS parent ON parentAccount.idParent = parent.id                
                     and parent.code in(#)
			     )
                --and a.idcurrency = case when @currency = '*' or @currency is null or @currency = ''  then a.idcurrency else @currency end 
                --and currentperiod = case when @period  is null or @period = '' then currentperiod else @period end
                --and a.isPeriodBegin like case when @period  is null or @period = '' then '%' else '0' end
                --and ispost like @ispost
            {1} group by b.code{0}";
        #endregion

        /// <summary>
        /// 取值
        /// 取"SJE(科目编码表达式,[币种代码|*],年度表达式,[会计期间表达式|*],[是否包含未记账凭证|*])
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
            if (this.Argslists.Count > 5)
            {
                // The auxiliary lookup fills a table text for {0} and a condition for {1}.
                FormulaUtil.GetAuxaccSearchContion(((AuxAccBase)this.Argslists[5]).AuxAcc, out departingTable, out departingCondition);
            }

            //币种
            currency = ((CurrencyBase)this.Argslists[1]).CurrencyCode;
            if (currency != null && currency.Length > 0)
            {
                // This text has no leading space, but it is still separated because {1} is filled
                // with departingCondition plus a space before it.
                condition += "and a.idcurrency = @currency";
            }
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "currency", (object)((CurrencyBase)this.Argslists[1]).CurrencyCode ?? DBNull.Value));

            //年度
            //统一为空时默认当前年
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "year", (object)((AccountYearBase)this.Argslists[2]).AccountYear ?? DBNull.Value));

            //期间
            currency = ((PeriodBase)this.Argslists[3]).PeriodCode;
            // A non-empty period code keeps only that period and drops opening rows. An empty code
            // keeps the whole year, opening rows included.
            if (!string.IsNullOrEmpty(currency))
            {
                condition = condition + " and currentperiod =@period and  a.isPeriodBegin = '0' ";
            }
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "period", (object)((PeriodBase)this.Argslists[3]).PeriodCode ?? DBNull.Value));

            //参数4-是否包含未记账凭证
            IsContainBase isPost = (IsContainBase)this.Argslists[4];
            // Only "1" adds a.ispost = '1'; any other value leaves posting status unfiltered.
            if (isPost.IsContain == "1")
            {
                condition += " and a.ispost ='1'";
            }
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "ispost", (object)((IsContainBase)this.Argslists[4]).IsContain ?? DBNull.Value));
            string[] codelist = ((AccountBase)this.Argslists[0]).AccountCodes.Split(',');
            // Both {0} slots get departingTable, and {1} gets the joined conditions.
            baseSql = string.Format(TUFOSQL, departingTable, departingCondition + " " + condition);
            // '#' becomes {0} only after Format, so the account-code slot is still there for the
            // inherited Result.
            baseSql = baseSql.Replace("#", "{0}");
            // The command, SQL, split codes and SUM(quantity) go to the inherited Result.
            return Result(DB, baseSql, codelist, "SUM(quantity)");

        }




    }
}
