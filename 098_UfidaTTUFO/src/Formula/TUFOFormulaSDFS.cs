/*
 * Sums quantities on an account's journal lines, for a report formula, when the same document also
 * has an opposite-direction line on a counter account. The constructor turns the positional
 * formula arguments into typed parameter objects in Argslists, in a fixed order. Result reads them
 * back by index, binds them as SQL parameters and runs the statement through DB. Optional
 * arguments only extend the list at its end, and an IsContainBase built from an empty string is
 * always appended last, so Result can tell from the list's count which options are present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.Data;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.TUFO.BP.Formula.Base;
using Ufida.T.TUFO.Interface;
using Ufida.T.TUFO.BP.Parameter.Base;
using Ufida.T.EAP.FormReport.DTO;
using Ufida.T.TUFO.BP.Common;

namespace Ufida.T.TUFO.Formula
{
    /// <summary>
    /// 公式类，实现公式需要实现的参数提取、数据访问及结果集的组合.
    /// </summary>
    public class TUFOFormulaSDFS : FormulaBase
    {
        /// <summary>
        /// An optional argument at index i is read only when args has at least i + 3 entries; for
        /// example, the period at args[4] needs 7. Each threshold is one higher than the last, so
        /// no position is ever skipped. With every option given, the list holds 11 entries.
        /// </summary>
        public TUFOFormulaSDFS(string[] args, List<ReportKeyWordsDataDTO> keyWordsList)
        {
            List<IParameter> Ilist = new List<IParameter>();
            //科目编码
            AccountBase Account = new AccountBase(args[0], true);
            Ilist.Add(Account);
            //对方科目
            AccountBase PAccount = new AccountBase(args[1], true);
            Ilist.Add(PAccount);
            //币种编码 可为空
            CurrencyBase Currency = new CurrencyBase(args[2]);
            Ilist.Add(Currency);
            //科目年份
            AccountYearBase AccoutYear = new AccountYearBase(args[3], keyWordsList);
            Ilist.Add(AccoutYear);

            if (args.Length > 6)
            {
                PeriodBase Period = new PeriodBase(args[4], keyWordsList, AccoutYear, false);
                Ilist.Add(Period);
            }
            //方向
            if (args.Length > 7)
            {
                DCDirectionBase DCDirect = new DCDirectionBase(args[5]);
                Ilist.Add(DCDirect);
            }
            //摘要
            if (args.Length > 8)
            {
                SummaryBase Summary = new SummaryBase(args[6]);
                Ilist.Add(Summary);
            }
            if (args.Length > 9)
            {
                SummaryMatchingTypeBase SMatchingType = new SummaryMatchingTypeBase(args[7], args[6]);
                Ilist.Add(SMatchingType);
            }
            if (args.Length > 10)
            {
                IsContainBase IsContain = new IsContainBase(args[8], keyWordsList);
                Ilist.Add(IsContain);
            }
            string aux = string.Empty;
            if (args.Length > 11)
            {
                aux = args[9];
                AuxAccBase AuxAcc = new AuxAccBase(aux);
                Ilist.Add(AuxAcc);
            }

            // Appended last whatever was supplied; Result falls back to it for @ispost when no
            // inclusion argument exists at index 8.
            IsContainBase IsPostToQuantity = new IsContainBase(string.Empty, keyWordsList);
            Ilist.Add(IsPostToQuantity);

            Argslists = Ilist;

        }

        private static string TUFOSQL = @"select sum(
                case when @direction is null or @direction = '' then  --借
                   case when dcdirection = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12' then quantityDr else quantityCr end
                else case when @direction = 'debit' then quantityDr else quantityCr end end) quantity {0}
            from 
                (select distinct a.*,b.adverdirection,b.adverseaccountcode
                    from
                     (select a.*,b.code as accountcode,b.isEndNode,b.dcdirection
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

        public override UFTable Result()
        {
            // This is the index of the trailing IsContainBase; an optional entry at index k is
            // present only when ParaIndex is greater than k.
            int ParaIndex = Argslists.Count - 1;
            string SQL = TUFOSQL;
            // Eleven entries occur only when every option was given, so index 9 is then the
            // AuxAccBase.
            if (Argslists.Count == 11)
            {
                string auxCond, auxSet, auxExist;

                FormulaUtil.GetAuxaccSearchContion(((AuxAccBase)Argslists[9]).AuxAcc, out auxCond, out auxSet, out auxExist);

                // Both the columns and the condition text are needed; if either is empty all
                // placeholders are cleared so the statement stays well formed. The columns follow
                // the quantity and are grouped by, so the quantity stays the first column.
                if (auxCond!=String.Empty && auxSet!=String.Empty)
                {
                    // Trim(',') strips commas at both ends only, so a column list such as ',x,y'
                    // would give ' group by x,y'.
                    SQL = string.Format(SQL, auxCond, auxSet, " group by " + auxCond.Trim(','));
                }
                else
                {
                    SQL = string.Format(TUFOSQL, String.Empty, string.Empty, string.Empty);
                }
            }
            else
            {
                SQL = string.Format(TUFOSQL, String.Empty, string.Empty, string.Empty);
            }

            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "accountcode", (object)((AccountBase)Argslists[0]).AccountCodes ?? DBNull.Value));
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "adverseaccount", (object)((AccountBase)Argslists[1]).AccountCodes ?? DBNull.Value));
            // In the statement, a currency of '*', null or empty matches lines of every currency.
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "currency", (object)((CurrencyBase)Argslists[2]).CurrencyCode ?? DBNull.Value));

            // The year defaults to the current user's accountant year. A non-empty year argument
            // replaces it, and Convert.ToInt32 throws if that text is not a number.
            int year = BusinessContext.Current.UserInfo.AccountantYear;
            string accYear = ((AccountYearBase)Argslists[3]).AccountYear;
            if (accYear != string.Empty)
            {
                year = Convert.ToInt32(accYear);
            }
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "year", year));

            string firstDate = GetBeginDate();
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "firstday", FormulaUtil.GetStartTime(firstDate)));

            // ParaIndex > 4 means at least six entries, so index 4 is the period and not the
            // trailing IsContainBase. A null or empty period drops the period filter.
            if (ParaIndex > 4)
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "period", (object)((PeriodBase)Argslists[4]).PeriodCode ?? DBNull.Value));
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "toperiod", (object)((PeriodBase)Argslists[4]).PeriodCode ?? DBNull.Value));

            }
            else
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "period", DBNull.Value));
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "toperiod", DBNull.Value));
            }
            // Any direction other than 'debit' sums quantityCr; null or empty falls back to the
            // account's own direction.
            if (ParaIndex > 5)
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "direction", (object)((DCDirectionBase)Argslists[5]).DCDircetion ?? DBNull.Value));
            }
            else
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "direction", DBNull.Value));
            }
            if (ParaIndex > 6)
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "summary", (object)((SummaryBase)Argslists[6]).SummaryName ?? DBNull.Value));
            }
            else
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "summary", DBNull.Value));
            }
            // With '=' the summary must contain @summary, and with '==' it must equal it. Any
            // other type, null included, yields '%%', which matches every line because a null
            // summary is compared as ''.
            if (ParaIndex > 7)
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "summarymatchingtype", (object)((SummaryMatchingTypeBase)Argslists[7]).SummaryMatchingType ?? DBNull.Value));
            }
            else
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "summarymatchingtype", DBNull.Value));
            }
            // Without an inclusion argument at index 8, @ispost comes from the trailing
            // empty-string IsContainBase. The statement compares ispost with like, so the value
            // acts as a pattern.
            if (ParaIndex > 8)
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "ispost", (object)((IsContainBase)Argslists[8]).IsContain ?? DBNull.Value));
            }
            else
            {
                IsContainBase isContain = (IsContainBase)Argslists[ParaIndex];
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "ispost", (object)isContain.IsContain ?? DBNull.Value));
            }

            return DB.findTable(SQL);
        }
    }
}
