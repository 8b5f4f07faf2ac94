/*
 * Builds a closing-balance query using the same argument layout and Result flow as the
 * opening-balance formula. Its template always adds each row's movements and includes the
 * requested period itself. The constructor stores typed parameters in Argslists: code, currency
 * and year at 0-2, optional period, direction, retrieval mode and end date at 3-6, an auxiliary
 * item at 7 only for 11 arguments, and the posted-only flag last. Result reads them back by
 * position, binds SQL parameters, fills the placeholders and delegates to base.Result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.TUFO.BP.Formula.Base;
using Ufida.T.TUFO.BP.Parameter.Base;
using Ufida.T.TUFO.Interface;
using Ufida.T.EAP.FormReport.DTO;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.TUFO.BP.Common;
using System.Data.Common;

namespace Ufida.T.TUFO.Formula
{
    public class TUFOFormulaQM : FormulaBase
    {
        /// <summary>
        /// The thresholds rise by one (more than 5, 6, 7, 8 elements), so present entries keep
        /// indexes 3-6 without gaps. For example, 8 args give code, currency, year, period,
        /// direction, retrieval mode and flag.
        /// </summary>
        public TUFOFormulaQM(string[] args, List<ReportKeyWordsDataDTO> keyWordsList)
        {
            List<IParameter> Pargs = new List<IParameter>();
            //0编号
            AccountBase queryCode = new AccountBase(args[0], true);
            Pargs.Add(queryCode);
            //1币种
            CurrencyBase currency = new CurrencyBase(args[1]);
            Pargs.Add(currency);
            //2年
            AccountYearBase year = new AccountYearBase(args[2], keyWordsList);
            Pargs.Add(year);
            //3期间
            if (args.Length > 5)
            {
                PeriodBase period = new PeriodBase(args[3], keyWordsList, year, false);
                Pargs.Add(period);
            }

            //4借贷方向
            if (args.Length > 6)
            {
                DCDirectionBase direction = new DCDirectionBase(args[4]);
                Pargs.Add(direction);
            }
            //5取数方式
            if (args.Length > 7)
            {
                GetValueBase getvalue = new GetValueBase(args[5]);
                Pargs.Add(getvalue);
            }
            //6取数日期
            if (args.Length > 8)
            {
                TDateTimeBase enddate = new TDateTimeBase(args[6]);
                Pargs.Add(enddate);
            }
            //7辅助核算编码 
            string auxAcc = string.Empty;
            // args[8] is read only when exactly 11 arguments arrive. The 9-entry list then places
            // this item at index 7, matching Result's Count == 9 check.
            if (args.Length == 11)
            {
                auxAcc = args[8];
                AuxAccBase auxItem = new AuxAccBase(auxAcc);
                Pargs.Add(auxItem);
            }
            string isContain = string.Empty;
            // Calls shorter than 10 entries get an empty posted-only flag, so the report's
            // keyproof keyword decides.
            if (args.Length >= 10)
            {
                isContain = args[7];
            }
            // This is always appended last; Result locates it as Argslists.Count - 1 rather than
            // by a fixed index.
            IsContainBase contain = new IsContainBase(isContain, keyWordsList);
            Pargs.Add(contain);
            this.Argslists = Pargs;
        }
        //期末余额（QM）SQL
        private static readonly string SQLTUFOQM = @"--期末余额（QM）
                    SELECT  code, 
	                    case when @direction is null or @direction = '' then case when @getvalue is null or @getvalue = '' then 
												                    case when dcdirection = 'D' then amountdr - amountcr else amountcr - amountdr end 
									                           else case when dcdirection = 'D' then origamountdr - origamountcr else origamountcr - origamountdr end end
		                     when @direction = 'debit' then case when @getvalue is null or @getvalue = '' then amountdr else origamountdr end
		                     when @direction = 'credit' then case when @getvalue is null or @getvalue = '' then amountcr else origamountcr end end amount,name, dcdirection, idaccount
                    FROM
                    (
                    SELECT idaccount, code, name, dcdirection,  
	                    SUM(case when dcdirection = 'D' and balance > 0 then balance 
			                     when dcdirection = 'C' and balance < 0 then -balance else 0 end) amountdr,
	                    SUM(case when dcdirection = 'D' and balance < 0 then -balance
			                     when dcdirection = 'C' and balance > 0 then balance else 0 end) amountcr,
	                    SUM(case when dcdirection = 'D' and origbalance > 0 then origbalance
			                     when dcdirection = 'C' and origbalance < 0 then -origbalance else 0 end) origamountdr,
	                    SUM(case when dcdirection = 'D' and origbalance < 0 then -origbalance
			                     when dcdirection = 'C' and origbalance > 0 then origbalance else 0 end) origamountcr
                    FROM (
                    SELECT a.idaccount, b.code, b.name,
	                    case when b.dcdirection = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12' then 'D' else 'C' end dcdirection, 	
	                    sum(case when b.dcdirection = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12' 
			                     then isnull(a.periodbeginamountdr, 0) + isnull(a.amountdr, 0) - isnull(a.amountcr, 0) - isnull(a.periodbeginamountcr, 0) 
			                     else isnull(a.periodbeginamountcr, 0) + isnull(a.amountcr, 0) - isnull(a.amountdr, 0) - isnull(a.periodbeginamountdr, 0) end) balance,	
	                    sum(case when b.dcdirection = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12' 
			                     then isnull(a.periodbeginorigamountdr, 0) + isnull(a.origamountdr, 0) - isnull(a.origamountcr, 0) - isnull(a.periodbeginorigamountcr, 0) 
			                     else isnull(a.periodbeginorigamountcr, 0) + isnull(a.origamountcr, 0) - isnull(a.origamountdr, 0) - isnull(a.periodbeginorigamountdr, 0) end) origbalance
                    FROM (select id, code, name, docid, entryid, auxiliaryinfoid, docno, docbusinesstype, rowno, isnull(summary, '') summary, 
                    maker, madedate, auditorname, auditdate, supervisorname, supervisorauditdate, cashiername, cashierauditdate, 
                    bookkeepername, postdate, istaxed, seqno, direction, exchangerate, price,
                    createdtime, sequencenumber, ispost, year, currentperiod, ts, updated, updatedBy, idclerk, idcurrency, idaccount, 
                    
                    idsettlestyle, quantityDr, idaccountingperiod, quantityCr, amountDr, 
                    amountCr, origAmountDr, idDocType, OrigAmountCr, periodBeginOrigAmountDr, periodBeginOrigAmountCr, periodBeginAmountDr, 
                    periodBeginAmountCr, periodBeginQuantityDr, periodBeginQuantityCr, isPeriodBegin, bizNo, bizDate, billNo, 
                    billDate, dueDate {0} from gl_journal) a
                    INNER JOIN  AA_Account b on a.idaccount = b.id
                    
                    where  
                    b.id in(
                     select  parentAccount.idson from AA_parentAccount AS parentAccount 
                     INNER JOIN AA_Account AS parent ON parentAccount.idParent = parent.id                
                     and parent.code in(#)
			      ) 
                    and (a.isPeriodBegin = 1 or ( 
                         a.madedate <= case when @enddate is null or @enddate = '' then a.madedate else @enddate end 
                        and a.currentperiod <= case when @period is null or @period = ''  then 99  else @period end) )
                    --判断科目是否启用辅助核算
                    and ( 1=1 {1} )
                    --辅助核算过滤
                    and ( 1=1{2} )
                    and b.isEndNode = 1 
                    and a.year = @year
                    --币种
                    {3}
                    --是否包含未记账凭证
                    {4}
                    group by a.idaccount, b.code, b.name,  b.dcdirection {0}
                    ) A
                    GROUP BY idaccount, code, name, dcdirection
                    ) A";
        public override UFTable Result()
        {
            // A larger iWhere means more optional entries exist. For example, 11 args give 8,
            // which enables every check below and places the auxiliary item at 7.
            int iWhere = Argslists.Count - 1;
            string sqlString = SQLTUFOQM;
            string sqljoin = string.Empty;
            string sqlsearch = string.Empty;
            string sqlwhere = string.Empty;
            string sqlCurrency = string.Empty;
            string sqlIsContain = string.Empty;
            string currency=string.Empty;
            // The helper's first fragment fills {0} in both the column list and the GROUP BY, the
            // third (sqlwhere) fills {1}, and the second (sqlsearch) fills {2}.
            if (Argslists.Count == 9)
            {
                FormulaUtil.GetAuxaccSearchContion(((AuxAccBase)Argslists[7]).AuxAcc, out sqljoin, out sqlsearch, out sqlwhere);
            }
            currency=((Ufida.T.TUFO.BP.Parameter.Base.CurrencyBase)Argslists[1]).CurrencyCode;
            // An empty code adds no currency filter, even though @currency is still bound below.
            if (currency != null && currency.Length > 0)
            {
                sqlCurrency = "and a.idcurrency = @currency";
            }
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "currency", (object)((CurrencyBase)Argslists[1]).CurrencyCode ?? DBNull.Value));
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "year", (object)((AccountYearBase)Argslists[2]).AccountYear ?? DBNull.Value));
            // A NULL @period lifts the bound to 99, so every period of the year counts. @enddate
            // can still limit non-period-begin rows by madedate.
            if (iWhere > 3)
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "period", (object)((PeriodBase)Argslists[3]).PeriodCode ?? DBNull.Value));
            }
            else
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "period", DBNull.Value));
            }
            // Absent direction, retrieval mode or end date bind NULL, which the template treats
            // like an empty string. That gives the net in the account's own direction, local
            // amounts and no date limit.
            if (iWhere > 4)
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "direction", (object)((Ufida.T.TUFO.BP.Parameter.Base.DCDirectionBase)Argslists[4]).DCDircetion ?? DBNull.Value));
            }
            else
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "direction", DBNull.Value));
            }
            if (iWhere > 5)
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "getvalue", (object)((Ufida.T.TUFO.BP.Parameter.Base.GetValueBase)Argslists[5]).GetValueInfo ?? DBNull.Value));
            }
            else
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "getvalue", DBNull.Value));
            }
            if (iWhere > 6)
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "enddate", (object)((Ufida.T.TUFO.BP.Parameter.Base.TDateTimeBase)Argslists[6]).TdateTime ?? DBNull.Value));
            }
            else
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "enddate", DBNull.Value));
            }
            IsContainBase isContain = (IsContainBase)Argslists[iWhere];
            // Any value other than "1" leaves unposted rows in the sums.
            if (isContain.IsContain == "1")
            {
                sqlIsContain = "and a.ispost ='1'";
            }
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "ispost", (object)isContain.IsContain ?? DBNull.Value));
            // The parent codes come from one comma-separated string.
            string[] queryCode = ((AccountBase)Argslists[0]).AccountCodes.Split(',');
            // The template must be formatted before '#' becomes {0}, or that placeholder would be
            // consumed here instead of reaching base.Result.
            sqlString = string.Format(SQLTUFOQM, sqljoin, sqlwhere, sqlsearch, sqlCurrency, sqlIsContain);
            sqlString = sqlString.Replace("#", "{0}");
            // "SUM(amount)" is the aggregate expression passed to the base class with the split
            // codes.
            return base.Result(DB, sqlString, queryCode, "SUM(amount)");
        }
    }
}
