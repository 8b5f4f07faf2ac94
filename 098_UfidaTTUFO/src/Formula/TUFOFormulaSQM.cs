/*
 * Computes a closing quantity balance for one or more accounts from the general-ledger journal, as
 * of the end of a period or an end date. It builds the same positional parameter list as the
 * opening-balance formula and binds the same SQL parameters. Only the template differs: it always
 * adds in-period movements to the opening quantities, and it includes the requested period itself.
 * Result must run after construction because it reads Argslists by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.TUFO.BP.Formula.Base;
using Ufida.T.TUFO.BP.Common;
using Ufida.T.TUFO.BP.Parameter.Base;


namespace Ufida.T.TUFO.Formula
{
    public class TUFOFormulaSQM : FormulaBase
    {

        private static readonly string SQLTUFOSQM = @"--数量期末函数SQM
                    SELECT  code,  
	                case when @direction is null or @direction = '' then case when dcdirection = 'D' then quantitydr - quantitycr else quantitycr - quantitydr end
		                 when @direction = 'debit' then quantitydr
		                 when @direction = 'credit' then quantitycr end quantity,name, dcdirection, idaccount
                FROM
                (
                SELECT idaccount, code, name, dcdirection, 
	                SUM(case when dcdirection = 'D' and balance > 0 then balance 
			                 when dcdirection = 'C' and balance < 0 then -balance else 0 end) quantitydr,
	                SUM(case when dcdirection = 'D' and balance < 0 then -balance
			                 when dcdirection = 'C' and balance > 0 then balance else 0 end) quantitycr
                FROM (
                SELECT a.idaccount, b.code, b.name, 
	                case when b.dcdirection = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12' then 'D' else 'C' end dcdirection, 	
	                sum(case when b.dcdirection = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12' 
			                 then isnull(a.periodBeginQuantityDr, 0) + isnull(a.quantityDr, 0) - isnull(a.quantityCr, 0) - isnull(a.periodBeginQuantityCr, 0) 
			                 else isnull(a.periodBeginQuantityCr, 0) + isnull(a.quantityCr, 0) - isnull(a.quantityDr, 0) - isnull(a.periodBeginQuantityDr, 0) end) balance
                FROM (select id, code, name, docid, entryid, auxiliaryinfoid, docno, docbusinesstype, rowno, isnull(summary, '') summary, 
                maker, madedate, auditorname, auditdate, supervisorname, supervisorauditdate, cashiername, cashierauditdate, 
                bookkeepername, postdate, istaxed, seqno, direction, exchangerate, price,
                createdtime, sequencenumber, ispost, year, currentperiod, ts, updated, updatedBy, idclerk, idcurrency, idaccount, 
                
                idsettlestyle, quantityDr, idaccountingperiod, quantityCr, amountDr, 
                amountCr, origAmountDr, idDocType, OrigAmountCr, periodBeginOrigAmountDr, periodBeginOrigAmountCr, periodBeginAmountDr, 
                periodBeginAmountCr, periodBeginQuantityDr, periodBeginQuantityCr, isPeriodBegin, bizNo, bizDate, billNo, 
                billDate, dueDate {0} from gl_journal) a
                INNER JOIN  AA_Account b on a.idaccount = b.id
                
                where b.isEndNode = 1
                and b.id in(
                     select  parentAccount.idson from AA_parentAccount AS parentAccount 
                     INNER JOIN AA_Account AS parent ON parentAccount.idParent = parent.id                
                     and parent.code in(#)
			     )
                and (a.isPeriodBegin = 1 or ( 
                      
                         a.madedate <= case when @enddate is null or @enddate = '' then a.madedate else @enddate end 
                        and a.currentperiod <= case when @period is null or @period = ''  then 99  else @period end) )
               
                --判断科目是否启用辅助核算
                and ( 1=1 {1})
                --辅助核算过滤
                and ( 1=1 {2})
              
                and a.year = @year
                {3}
               
                {4}
                --and a.ispost like @ispost 
                group by a.idaccount, b.code, b.name, b.dcdirection {0}
                ) A
                WHERE balance <> 0
                GROUP BY idaccount, code, name, dcdirection
                ) A";

        public TUFOFormulaSQM(string[] args, List<EAP.FormReport.DTO.ReportKeyWordsDataDTO> keyWordsList)
        {
            // The order is fixed (account, currency, year, optional period, direction, end date,
            // auxiliary condition, then the include flag), and Result relies on these indices.
            List<TUFO.Interface.IParameter> argsPList = new List<TUFO.Interface.IParameter>();
            // 公式参数：科目编码

            AccountBase account = new AccountBase(args[0], true);
            argsPList.Add(account);

            //公式参数：币种

            CurrencyBase currency = new CurrencyBase(args[1]);
            argsPList.Add(currency);

            //公式参数：会计年

            AccountYearBase accountYear = new AccountYearBase(args[2], keyWordsList);
            argsPList.Add(accountYear);

            //公式参数：会计月

            PeriodBase period;
            // Period needs more than 5 items, direction more than 6 and end date more than 7.
            // Missing ones are simply left out, so the later entries shift down.
            if (args.Length > 5)
            {
                period = new PeriodBase(args[3], keyWordsList, accountYear, false);
                argsPList.Add(period);
            }

            //公式参数：方向（"'debit'/'credit'"）

            DCDirectionBase dcDirection;
            if (args.Length > 6)
            {
                dcDirection = new DCDirectionBase(args[4]);
                argsPList.Add(dcDirection);
            }

            //公式参数：截止日期

            TDateTimeBase tdatetime;
            if (args.Length > 7)
            {
                tdatetime = new TDateTimeBase(args[5]);
                argsPList.Add(tdatetime);
            }

            string auxAccitem = string.Empty;
            //公式参数：辅助核算条件
            if (args.Length == 10)
            {
                // Only a 10-item array carries an auxiliary condition, read from index 7. It then
                // lands at list index 6, where Result reads it when there are 8 parameters.
                auxAccitem = args[7];
                AuxAccBase auxAcc;
                auxAcc = new AuxAccBase(auxAccitem);
                argsPList.Add(auxAcc);
            }
            string isPost = string.Empty;
            // With fewer than 9 items the include flag stays empty.
            if (args.Length >= 9)
            {
                isPost = args[6];
            }

            //公式参数：是否含未记账

            IsContainBase isContain = new IsContainBase(isPost, keyWordsList);
            // Kept last, so that Argslists.Count - 1 always points at it.
            argsPList.Add(isContain);


            Argslists = argsPList;
        }

        /// <summary>
        /// 返回的函数值
        /// </summary>
        /// <returns></returns>
        public override EAP.Data.UFTable Result()
        {

            // ct indexes the include flag. Because optional entries are added in order, ct > 3, ct
            // > 4 and ct > 5 mean period, direction and end date are present. For example, 8 args
            // give 7 parameters and ct = 6, so all three are bound.
            int ct = Argslists.Count - 1;
            string sql = SQLTUFOSQM;

            string sqlJoin = string.Empty;
            string sqlSearch = string.Empty;
            string sqlWhere = string.Empty;
            string sqlCurrency = string.Empty;
            string sqlIsContain = string.Empty;
            string currency = string.Empty;

            // Only the 10-argument form produces 8 parameters. Otherwise the fragments stay empty,
            // and the 1=1 guards keep the SQL valid.
            if (Argslists.Count == 8)
            {
                // 科目辅助核算条件执行 
                FormulaUtil.GetAuxaccSearchContion(((AuxAccBase)Argslists[6]).AuxAcc, out sqlJoin, out sqlSearch, out sqlWhere);
            }
            currency = ((CurrencyBase)Argslists[1]).CurrencyCode;
            // The currency filter appears only for a non-empty code, while @currency is bound
            // regardless, with null becoming DBNull.
            if (currency != null && currency.Length > 0)
            {
                sqlCurrency = "and a.idcurrency = @currency";
            }

            //过滤参数传入
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "currency", ((CurrencyBase)Argslists[1]).CurrencyCode ?? (Object)DBNull.Value));
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "year", ((AccountYearBase)Argslists[2]).AccountYear ?? (Object)DBNull.Value));

            if (ct > 3)
            {
                // Unlike the opening formula, periods up to and including @period are summed. With
                // no period given, every period below 100 counts, limited only by @enddate when
                // that is set.
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "period", (((PeriodBase)Argslists[3]).PeriodCode) ?? (object)DBNull.Value));
            }
            else
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "period", DBNull.Value));
            }

            if (ct > 4)
            {
                // 'debit' or 'credit' chooses one side of the split balance, and null returns the
                // net quantity.
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "direction", (((DCDirectionBase)Argslists[4]).DCDircetion) ?? (Object)DBNull.Value));
            }
            else
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "direction", DBNull.Value));
            }

            if (ct > 5)
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "enddate", (((TDateTimeBase)Argslists[5]).TdateTime) ?? (object)DBNull.Value));
            }
            else
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "enddate", DBNull.Value));
            }

            IsContainBase isContain = (IsContainBase)(Argslists[ct]);
            // "1" restricts the sum to rows with ispost = '1'; other values add no posting filter.
            if (isContain.IsContain == "1")
            {
                sqlIsContain = "and a.ispost ='1'";
            }
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "ispost", (Object)isContain.IsContain ?? DBNull.Value));

            // The comma-separated codes are split for the base Result overload.
            string[] arrayAccCode = ((AccountBase)Argslists[0]).AccountCodes.Split(',');

            // sqlJoin fills {0} in both the select list and the GROUP BY. sqlWhere fills {1},
            // sqlSearch fills {2}, and the currency and posting filters fill {3} and {4}.
            sql = string.Format(SQLTUFOSQM, sqlJoin, sqlWhere, sqlSearch, sqlCurrency, sqlIsContain);
            // Replacing # only after string.Format keeps the account-code slot intact for the base
            // Result overload, which also receives the split codes and SUM(quantity).
            sql = sql.Replace("#", "{0}");

            return Result(DB, sql, arrayAccCode, "SUM(quantity)");
        }
    }
}
