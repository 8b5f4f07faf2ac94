/*
 * Totals journal amounts posted to one account on vouchers that also carry an opposite-direction
 * line on a given counter account. The constructor turns the raw argument strings into a
 * positional list of parameter objects and stores it in Argslists. That list always ends with a
 * default posting-state parameter. Result reads the list by index and binds each value as a named
 * command parameter, with null becoming DBNull. It then fills the auxiliary-accounting
 * placeholders of the SQL template and returns the query result as a table.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Data.Common;

using Ufida.T.BAP.Base;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.FormReport.DTO;

using Ufida.T.TUFO.Interface;
using Ufida.T.TUFO.BP.Parameter.Base;

using Ufida.T.TUFO.BP.Formula.Base;
using Ufida.T.TUFO.BP.Common;

namespace Ufida.T.TUFO.Formula
{
    /// <summary>
    /// 解析TUFO公式
    /// 【G/L/TUFO】_DFS(科目编号,对方科目,币种,年,期间,'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12',取数方式,摘要,摘要匹配方式,是否过账,辅助核算)
    /// </summary>
    public class TUFOFormulaDFS : FormulaBase
    {
        /// <summary>
        /// Account, counter account, currency and year are read unconditionally, so args needs at
        /// least four entries; every later parameter depends on args.Length.
        /// </summary>
        public TUFOFormulaDFS(string[] args, List<ReportKeyWordsDataDTO> keyWordsList)
        {
            // Result casts each index to a fixed type, so optional parameters must be appended in
            // exactly this order with no gaps.
            List<IParameter> IParameterList = new List<IParameter>();

            AccountBase account = new AccountBase(args[0],true);//科目
            IParameterList.Add(account);

            AccountBase adverseAccount = new AccountBase(args[1],true);//对方科目
            IParameterList.Add(adverseAccount);

            CurrencyBase currency = new CurrencyBase(args[2]);//币种
            IParameterList.Add(currency);

            AccountYearBase accountYear = new AccountYearBase(args[3], keyWordsList);//年度
            IParameterList.Add(accountYear);
                
            // Each optional parameter is added only when args is longer than its index plus two
            // (the function name and the call text follow the arguments), so the list stays
            // contiguous and later code can find parameters by position.
            if (args.Length > 6)
            {
                PeriodBase period = new PeriodBase(args[4], keyWordsList, accountYear, false);
                IParameterList.Add(period);
            }

            if (args.Length > 7)//借贷方向
            {
                DCDirectionBase direction = new DCDirectionBase(args[5]);
                IParameterList.Add(direction);
            }

            if (args.Length > 8)//取值方式
            {
                // An empty value mode is replaced with the literal "本币" before parsing, which also
                // writes into the caller's args array.
                if (args[6] == string.Empty) { args[6] = "本币"; }
                GetValueBase getValue = new GetValueBase(args[6]);
                IParameterList.Add(getValue);
            }

            if (args.Length > 9)//摘要
            {
                SummaryBase summary = new SummaryBase(args[7]);
                IParameterList.Add(summary);
            }

            if (args.Length > 10)//摘要匹配方式
            {
                // The matching mode also receives the summary text, args[7], even though the
                // summary parameter is built separately above.
                SummaryMatchingTypeBase summaryMatchingType = new SummaryMatchingTypeBase(args[8],args[7]);
                IParameterList.Add(summaryMatchingType);
            }

            if (args.Length > 11)//是否过账
            {
                IsContainBase isContain = new IsContainBase(args[9],keyWordsList);
                IParameterList.Add(isContain);
            }

            string vAuxAcc = string.Empty;

            if (args.Length > 12)//辅助核算
            {
                vAuxAcc = args[10];
                AuxAccBase auxaccbase = new AuxAccBase(vAuxAcc);
                IParameterList.Add(auxaccbase);
            }

            //是否过账（默认）
            IsContainBase defaultIsContain = new IsContainBase(string.Empty,keyWordsList);

            // Added after every optional parameter, so the list's last element is always this
            // default, and Result falls back to it when no posting flag was given. With all
            // optional arguments present the list holds 12 entries, indices 0–10 plus this one at
            // 11.
            IParameterList.Add(defaultIsContain);

            Argslists = IParameterList;
        }

        public override UFTable Result()
        {
            // This is the index of the trailing default, so "mParacount > k" means index k holds a
            // supplied parameter. For example, args of length 9 yields year, period, direction and
            // value mode, giving Count 8 and mParacount 7. The summary at index 7 and the matching
            // mode then bind as DBNull.
            int mParacount = Argslists.Count - 1;

            //H辅助核算条件
            string mAuxSql = TUFOSQL;

            // Only a count of 12 means the auxiliary-accounting parameter sits at index 10.
            if (Argslists.Count == 12)
            {
                string vAuxaccSelect, vAuxaccWhere, vAuxaccGroup;

                // The three out fragments go into the template's {0} (extra select columns), {1}
                // (extra where) and {2} (group by) slots.
                FormulaUtil.GetAuxaccSearchContion(((AuxAccBase)Argslists[10]).AuxAcc, out vAuxaccSelect, out vAuxaccWhere, out vAuxaccGroup);

                if (vAuxaccSelect != string.Empty && vAuxaccWhere != string.Empty)
                {
                    // Trim(',') strips commas at both ends of the select fragment so it can be
                    // reused as the group-by column list.
                    mAuxSql = string.Format(TUFOSQL, vAuxaccSelect, vAuxaccWhere, " group by " + vAuxaccSelect.Trim(','));
                }
                else
                {
                    // If either fragment is empty, all placeholders are cleared and the query
                    // returns one ungrouped total row.
                    mAuxSql = string.Format(TUFOSQL, string.Empty, string.Empty, string.Empty);
                }
            }
            else
            {
                mAuxSql = string.Format(TUFOSQL, string.Empty, string.Empty, string.Empty);
            }

            // The (object) cast lets ?? turn a null code into DBNull.Value, which the SQL tests
            // with "is null".
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "accountcode", (object)((AccountBase)Argslists[0]).AccountCodes ?? DBNull.Value) );
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "adverseaccount", (object)((AccountBase)Argslists[1]).AccountCodes ?? DBNull.Value));
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "currency", (object)((CurrencyBase)Argslists[2]).CurrencyCode ?? DBNull.Value));
            // The user's current accounting year is the default; a non-empty year argument
            // overrides it, and Convert.ToInt32 throws if that text is not numeric.
            int vYear = BusinessContext.Current.UserInfo.AccountantYear;
            string year = ((AccountYearBase)Argslists[3]).AccountYear;
            if(year != string.Empty)  vYear = Convert.ToInt32(year);
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "year", vYear));
            if (mParacount > 4) DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "period", (object)((PeriodBase)Argslists[4]).PeriodCode ?? DBNull.Value));
            else DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "period", DBNull.Value));
            if (mParacount > 5) DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "direction", (object)((DCDirectionBase)Argslists[5]).DCDircetion ?? DBNull.Value));
            else DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "direction", DBNull.Value));
            if (mParacount > 6) DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "getvalue", (object)((GetValueBase)Argslists[6]).GetValueInfo ?? DBNull.Value));
            else DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "getvalue", DBNull.Value));
            if (mParacount > 7) DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "summary", (object)((SummaryBase)Argslists[7]).SummaryName ?? DBNull.Value));
            else DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "summary", DBNull.Value));
            if (mParacount > 8) DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "summarymatchingtype", (object)((SummaryMatchingTypeBase)Argslists[8]).SummaryMatchingType ?? DBNull.Value));
            else DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "summarymatchingtype", DBNull.Value));
            
            //是否过账
            if (mParacount > 9) DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "ispost", (object)((IsContainBase)Argslists[9]).IsContain ?? DBNull.Value));
            else
            {
                // Without an explicit posting flag, the trailing default built from an empty
                // string supplies the ispost pattern.
                IsContainBase isContainBase = ((IsContainBase)Argslists[mParacount]);
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "ispost", (object)isContainBase.IsContain ?? DBNull.Value));
            }

            return DB.findTable(mAuxSql);
        }

        private static string TUFOSQL = @"select
            sum(case when @getvalue is null or @getvalue = '' then
                --本币						
                case when @direction is null then  --借
                    case when direction = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12' then amountDr else amountcr end
                    else case when @direction = 'debit' then AmountDr else AmountCr end end
                else 
                --原币
                case when @direction is null then  --借
                    case when direction = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12' then origAmountDr else OrigAmountCr end
                    else case when @direction = 'debit' then OrigAmountDr else OrigAmountCr end end
            end) fsamount,
            sum(--本币						
                case when @direction is null then
                    case when direction = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12' then amountDr else amountcr end
                else 
                    case when @direction = 'debit' then AmountDr else AmountCr end end
            ) amount, 
            SUM(--原币
                case when @direction is null then 
                    case when direction = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12' then origAmountDr else OrigAmountCr end
                else 
                    case when @direction = 'debit' then OrigAmountDr else OrigAmountCr end end
            ) origamount
               {0}
            from 
                (select distinct a.*,b.adverdirection,b.adverseaccountcode
                    from
                     (select a.*,b.code as accountcode,b.isEndNode
                     from GL_Journal a inner join aa_account b on a.idaccount = b.id
                      and b.code like @accountcode + '%' and a.year=@year 
                     )a
                    inner join
                     (select a.isPeriodBegin,a.docid,a.direction as adverdirection,b.code as adverseaccountcode
                     from GL_Journal a inner join aa_account b on a.idaccount = b.id
                      and b.code like @adverseaccount + '%' and a.year=@year 
                     )b
                    on a.docid=b.docid and a.isPeriodBegin=b.isPeriodBegin and a.direction <> b.adverdirection --case when (CHARINDEX(@accountcode,accountcode) = 1 and CHARINDEX(@adverseaccount,accountcode) = 1 ) then null else b.adverdirection end
                )a
                    where accountcode  is not null and adverseaccountcode is not null 
                        AND idcurrency = case when @currency = '*' or @currency is null or @currency = ''  then idcurrency else @currency end 
                        AND isPeriodBegin <> 1 AND isEndNode = 1 
                        AND currentperiod = case when @period  is null or @period = '' then currentperiod else @period end
                        AND ispost like @ispost
                        AND isnull(summary,'') like case when @summarymatchingtype = '=' then '%' + @summary + '%'
					                        when @summarymatchingtype = '==' then @summary else '%%' end
            {1} {2}";

        

    }
}
