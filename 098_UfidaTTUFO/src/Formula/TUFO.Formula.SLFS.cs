/*
 * Computes the SLFS formula: a cumulative quantity total for each leaf account under the given
 * parent account codes, read from GL_Journal for one year. The constructor turns the raw argument
 * strings into a positional Argslists whose size depends on how many arguments were passed, and
 * Result reads those same positions back, so both must agree on the index of every parameter.
 * Result binds each value as a command parameter on DB, adds extra AND conditions only for values
 * that are present, fills the SQL template and passes it with the split account codes to the
 * inherited Result, aggregating SUM(quantity).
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
using Ufida.T.BAP.Base;

namespace Ufida.T.TUFO.Formula
{
    /// <summary>
    /// 数量累计发生 SLFS
    /// </summary> 
    [Extension("SLFS", "数量累计发生 SLFS", Description = "", DisplayFmt = "数量累计发生 SLFS(科目编码表达式,[币种代码|*],年度表达式,[会计期间表达式|*],[方向|*],[日期表达式|*],[是否包含未记账凭证][辅助核算维度:项目名称[\r\n或]职员名称[\r\n或]供应商名称[\r\n或]客户名称类别[\r\n或]多维业务表；维度值或表达式]）")]
    public class TUFOFormulaSLFS : FormulaBase
    {
        #region 构造函数
        /// <summary>
        /// Argslists is positional: 0 account, 1 currency, 2 year, then period, direction, date,
        /// posted flag and auxiliary dimension, each added only when args is long enough. A default
        /// posted flag built from empty text is always appended last. For example, seven args give
        /// account, currency, year, period, direction and the default flag, which is six entries.
        /// </summary>
        public TUFOFormulaSLFS(string[] args, List<ReportKeyWordsDataDTO> keyWordsList)
        {
            List<IParameter> argslists = new List<IParameter>();
            AccountBase account = new AccountBase(args[0], true);   
            argslists.Add(account);
            CurrencyBase currency = new CurrencyBase(args[1]);
            argslists.Add(currency);
            AccountYearBase year = new AccountYearBase(args[2], keyWordsList);
            argslists.Add(year);

           
            // The period comes from args[3] only when args has more than five entries. Each later
            // optional argument needs one more entry, so the thresholds climb from 5 to 9 while
            // the source index climbs from 3 to 7.
            if (args.Length > 5)
            {
                PeriodBase period = new PeriodBase(args[3], keyWordsList,year,false);
                argslists.Add(period);
            }

            if (args.Length > 6)
            {
                DCDirectionBase direction = new DCDirectionBase(args[4]);
                argslists.Add(direction);
            }

            if (args.Length > 7)
            {
                TDateTimeBase tdate = new TDateTimeBase(args[5]);
                argslists.Add(tdate);
            }

            if (args.Length > 8)
            {
                IsContainBase isContainNoCertificate = new IsContainBase(args[6], keyWordsList);
                argslists.Add(isContainNoCertificate);
            }

            //辅助核算参数
            string keyValue = string.Empty;
            if (args.Length > 9)
            {
                keyValue = args[7];
                AuxAccBase auxAcc = new AuxAccBase(keyValue);
                argslists.Add(auxAcc);
            }

            //是否记账凭证

            IsContainBase isPost = new IsContainBase(string.Empty, keyWordsList);            
            // This trailing flag is what Result reads at index Count - 1 when no posted-flag
            // argument was given.
            argslists.Add(isPost);

            this.Argslists = argslists;

        }
        #endregion

        #region 取值处理函数

        private static string TUFOSQL =
            @"--数量累发生（SLFS）
            select  b.code, sum(
                case when @direction is null or @direction = '' then  --借
                    case when b.dcdirection = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12' then quantityDr else quantityCr end
                else case when @direction = 'debit' then quantityDr else quantityCr end end) quantity {0}
            from GL_Journal a
            inner join AA_Account b on a.idaccount = b.id 
           
            where b.isEndNode = 1
                 and b.id in(
                     select  parentAccount.idson from AA_parentAccount AS parentAccount 
                     INNER JOIN AA_Account AS parent ON parentAccount.idParent = parent.id                
                     and parent.code in(#)
			     )                
                and ( a.isPeriodBegin = 1 or (
                        --a.madedate >= case when @begindate is null or @begindate = '' then a.madedate else @begindate end
                         a.madedate <= case when @enddate is null or @enddate = '' then a.madedate else @enddate end 
                        and a.currentperiod <= case when @toperiod is null or @toperiod = ''  then 99  else @toperiod end) )
                
                --and  a.idcurrency = case when @currency = '*' or @currency is null or @currency = ''  then a.idcurrency else @currency end   
                and a.year = @year 
                --and (a.summary like case when @summarymatchingtype = '=' then '%' + @summary + '%'
				--	                    when @summarymatchingtype = '==' then @summary else '%%' end 
                --    or a.summary is null)
                --and ispost like @ispost
               {1}
                group by b.code {2}";
        #endregion
        /// <summary>
        /// 取值    取"SLFS(科目编码表达式,[币种代码|*],年度表达式,[会计期间表达式|*],[方向|*],[日期表达式|*],[是否包含未记账凭证|*],[辅助核算维度])
        /// </summary>
        /// <returns></returns>
        public override UFTable Result()
        {
            // length is the index of the trailing default flag, so length > n means position n
            // holds a real formula argument rather than that default. With six entries length is
            // 5: period (3) and direction (4) are read, but the date (5) is not.
            int length = this.Argslists.Count - 1;
   
            //取公共参数
            string baseSql = TUFOSQL;
            int year;
            string currency = string.Empty;
            string condition = string.Empty;

            //辅助核算参数
            string departingTable = string.Empty;
            string departingTableAlias = string.Empty;
            string departingCondition = string.Empty;

            // Nine entries occur only when every optional argument was supplied, including the
            // auxiliary dimension at index 7.
            if (this.Argslists.Count == 9)
            {
                FormulaUtil.GetAuxaccSearchContion(((AuxAccBase)this.Argslists[7]).AuxAcc, out departingTable, out departingTableAlias, out departingCondition);
            }
            //币种
            currency = ((CurrencyBase)this.Argslists[1]).CurrencyCode;
            // The currency filter is appended only for a non-empty code, but the parameter is
            // bound either way, with null sent as DBNull.
            if (!string.IsNullOrEmpty(currency))
            {
                condition += " and a.idcurrency = @currency";
            }
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "currency", (object)((CurrencyBase)this.Argslists[1]).CurrencyCode ?? DBNull.Value));
            //年度处理  系统默认年度为系统当前年，如果参数表达式存在，则使用参数表达式中指定的年度
            //取系统年度
            year = BusinessContext.Current.UserInfo.AccountantYear;
            //转换参数表达式中的年度
            string accountyear = ((AccountYearBase)this.Argslists[2]).AccountYear;
            // The session's accountant year is the default, and a non-empty year expression
            // overrides it. Convert.ToInt32 throws FormatException if that text is not numeric.
            if (accountyear != string.Empty)
            {
                year = Convert.ToInt32(accountyear);
            }
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "year", year));

            // The year's start comes from the inherited GetBeginDate, is converted by
            // FormulaUtil.GetStartTime and is bound as @firstday.
            string firstday = GetBeginDate();
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "firstday", FormulaUtil.GetStartTime(firstday)));

            if (length > 3)
            {
                // @period and @toperiod carry the same code, and the template uses @toperiod as an
                // upper bound. So period 3 keeps every row whose currentperiod is at most 3, plus
                // opening rows.
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "period", (object)((PeriodBase)this.Argslists[3]).PeriodCode ?? DBNull.Value));
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "toperiod", (object)((PeriodBase)this.Argslists[3]).PeriodCode ?? DBNull.Value));
            }
            else
            {
                // With null bounds the template's CASE falls back to 99, so every period of the
                // year counts.
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "period", DBNull.Value));
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "toperiod", DBNull.Value));
            }
            if (length > 4)
            {
                // With a null or empty @direction, the template picks quantityDr or quantityCr
                // from each account's dcdirection. The value 'debit' forces quantityDr, and any
                // other value forces quantityCr.
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "direction", (object)((DCDirectionBase)this.Argslists[4]).DCDircetion ?? DBNull.Value));
            }
            else
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "direction", DBNull.Value));
            }

            //截止日期
            string enddate;
            if (length > 5)
            {
                // Only a non-empty end time adds the explicit madedate filter. Otherwise DBNull
                // makes the template compare madedate with itself.
                enddate = FormulaUtil.GetEndTime(((TDateTimeBase)this.Argslists[5]).TdateTime);
                if (enddate != string.Empty)
                {
                    condition += " and a.madedate <= @enddate";
                    DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "enddate", enddate));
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
            //参数6-是否包含未记账凭证
            if (length > 6)
            {
                // Position 6 holds the posted-flag argument. The value "1" restricts rows to
                // ispost = '1', and any other value leaves posting status unfiltered.
                IsContainBase isPost = (IsContainBase)this.Argslists[6];
                if (isPost.IsContain == "1")
                {
                    condition += " and ispost ='1'";
                }
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "ispost", (object)((IsContainBase)this.Argslists[6]).IsContain ?? DBNull.Value));
            }
            else
            {
                //默认取值
                int index= length;
                // Without that argument, the trailing default flag at the last index supplies
                // @ispost and no posting condition is added.
                IsContainBase isPost = (IsContainBase)this.Argslists[index];
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "ispost", (object)isPost.IsContain ?? DBNull.Value));
            }
            // Account codes are split on commas, so "1001,1002" yields two codes for the inherited
            // Result.
            string[] codelist = ((AccountBase)this.Argslists[0]).AccountCodes.Split(',');            
            // {0} and {2} get the same table text, while the alias and the conditions are joined
            // with a space into {1}.
            baseSql = string.Format(TUFOSQL, departingTable, departingTableAlias + " " + condition, departingTable);
            // '#' becomes {0} only after string.Format has run. Had the template held {0} there,
            // Format would already have put the auxiliary table text in that place.
            baseSql = baseSql.Replace("#", "{0}");
            // The inherited overload receives the command, the SQL, the codes and SUM(quantity) as
            // the aggregate expression.
            return Result(DB, baseSql, codelist, "SUM(quantity)");
        }




    }
}
