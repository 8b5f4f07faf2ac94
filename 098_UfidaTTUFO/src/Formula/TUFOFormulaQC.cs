/*
 * Builds an opening-balance query over one or more parent account codes. The constructor turns
 * positional formula arguments into typed parameter objects in Argslists. Result reads them back
 * by index, binds them as SQL parameters, fills the template's placeholders and hands the text to
 * base.Result. Both methods depend on a fixed list layout: code, currency and year at 0-2,
 * optional entries at 3-6 that are present only for longer argument arrays, and the IsContainBase
 * flag always last. The query sums journal rows of isEndNode accounts under the given parents up
 * to, but not including, the requested period.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.TUFO.BP.Formula.Base;
using Ufida.T.TUFO.BP.Parameter.Base;
using Ufida.T.TUFO.Interface;
using Ufida.T.EAP.FormReport.DTO;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.TUFO.BP.Common;
using System.Data.Common;

namespace Ufida.T.TUFO.Formula
{
    public class TUFOFormulaQC : FormulaBase
    {
        /// <summary>
        /// Each optional entry needs a longer array than the one before it, so present entries
        /// never leave gaps. With 6 args the list is code, currency, year, period and flag (5
        /// entries). With 10 args it holds indexes 0-6 plus the flag (8 entries). With 11 args the
        /// auxiliary item sits at 7 and the flag at 8 (9 entries).
        /// </summary>
        public TUFOFormulaQC(string[] args, List<ReportKeyWordsDataDTO> keyWordsList)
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
            // Only an 11-element array supplies args[8]. The resulting Count of 9 is what Result
            // tests before casting index 7 to AuxAccBase.
            if (args.Length == 11)
            {
                auxAcc = args[8];
                AuxAccBase auxItem = new AuxAccBase(auxAcc);
                Pargs.Add(auxItem);
            }
            string isContain = string.Empty;
            // Calls with 10 or 11 args read the posted-only flag from args[7]; shorter calls pass
            // an empty string.
            if (args.Length >= 10)
            {
                isContain = args[7];
            }
            // This is appended last in every case, which lets Result find it at Argslists.Count -
            // 1.
            IsContainBase contain = new IsContainBase(isContain, keyWordsList);
            Pargs.Add(contain);
            this.Argslists = Pargs;
        }
        //期初余额（QC）SQL
        private static readonly string SQLTUFOQC = @"--期初余额（QC）
                   SELECT  code, 
	                      case when @direction is null or @direction = '' then case when @getvalue is null or @getvalue = '' then 
												                    case when dcdirection = 'D' then amountdr - amountcr else amountcr - amountdr end 
									                           else case when dcdirection = 'D' then origamountdr - origamountcr else origamountcr - origamountdr end end
		                     when @direction = 'debit' then case when @getvalue is null or @getvalue = '' then amountdr else origamountdr end
		                     when @direction = 'credit' then case when @getvalue is null or @getvalue = '' then amountcr else origamountcr end end amount,idaccount, name, dcdirection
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
			                     then (case when ((@period is null or @period = '') and (@enddate is null or @enddate = ''))  then isnull(a.periodbeginamountdr, 0) - isnull(a.periodbeginamountcr, 0)
                                            else isnull(a.periodbeginamountdr, 0) - isnull(a.periodbeginamountcr, 0) + isnull(a.amountdr, 0) - isnull(a.amountcr, 0) end)
			                     else (case when ((@period is null or @period = '') and (@enddate is null or @enddate = ''))  then isnull(a.periodbeginamountcr, 0) - isnull(a.periodbeginamountdr, 0)
                                            else isnull(a.periodbeginamountcr, 0) - isnull(a.periodbeginamountdr, 0) + isnull(a.amountcr, 0) - isnull(a.amountdr, 0) end) end) balance,	
	                    sum(case when b.dcdirection = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12' 
			                     then (case when ((@period is null or @period = '') and (@enddate is null or @enddate = ''))  then isnull(a.periodbeginorigamountdr, 0) - isnull(a.periodbeginorigamountcr, 0)
                                            else isnull(a.periodbeginorigamountdr, 0) - isnull(a.periodbeginorigamountcr, 0) + isnull(a.origamountdr, 0) - isnull(a.origamountcr, 0) end)
			                     else (case when ((@period is null or @period = '') and (@enddate is null or @enddate = ''))  then isnull(a.periodbeginorigamountcr, 0) - isnull(a.periodbeginorigamountdr, 0)
                                            else isnull(a.periodbeginorigamountcr, 0) - isnull(a.periodbeginorigamountdr, 0) + isnull(a.origamountcr, 0) - isnull(a.origamountdr, 0) end) end) origbalance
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
                        and a.currentperiod < case when (@period is null or @period = '') and ( @enddate is null or @enddate = '') then 1 else 
                        case when @period is null or @period = ''  then 99  else @period end end ) )                  
                    --判断科目是否启用辅助核算
                    and ( 1=1 {1} )
                    --辅助核算过滤
                    and ( 1=1 {2} )
                    and b.isEndNode = 1 
                    and a.year = @year
                    {3}
                    {4}
                    group by a.idaccount, b.code, b.name,  b.dcdirection {0}
                    ) A
                    GROUP BY idaccount, code, name, dcdirection
                    ) A";
        /// <summary>
        /// In the template, each row's balance is signed toward its account's side: accounts whose
        /// direction equals the fixed GUID are labelled 'D', all others 'C'. Per account, a
        /// positive net goes to that side's column and a negative one flips to the other. For
        /// example, a 'D' account netting -50 gives amountdr 0 and amountcr 50.
        /// </summary>
        public override UFTable Result()
        {
            // This is the index of the flag entry. Because optional entries fill 3-6 in order,
            // iWhere > n means index n holds a real parameter. For example, with 6 args iWhere is
            // 4, so period (index 3) is bound and direction falls back to NULL.
            int iWhere = Argslists.Count - 1;
            string sqlString = SQLTUFOQC;
            string sqlJoin = string.Empty;
            string sqlSearch = string.Empty;
            string sqlWhere = string.Empty;
            string sqlCurrency = string.Empty;
            string sqlIsContain = string.Empty;
            string currency = string.Empty;
            // A Count of 9 arises only from the 11-argument form. The first fragment goes into
            // both the journal column list and the inner GROUP BY, sqlWhere fills {1}, and
            // sqlSearch fills {2}.
            if (Argslists.Count == 9)
            {
                FormulaUtil.GetAuxaccSearchContion(((AuxAccBase)Argslists[7]).AuxAcc, out sqlJoin, out sqlSearch, out sqlWhere);
            }
            currency=((Ufida.T.TUFO.BP.Parameter.Base.CurrencyBase)Argslists[1]).CurrencyCode;
            // The currency filter text is added only for a non-empty code, while @currency is
            // bound regardless, so an empty code keeps all currencies.
            if (currency!=null&&currency.Length>0)
            {
                sqlCurrency = "and a.idcurrency = @currency";
            }
            
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "currency", (object)((CurrencyBase)Argslists[1]).CurrencyCode ?? DBNull.Value));
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "year", (object)((AccountYearBase)Argslists[2]).AccountYear ?? DBNull.Value));
            // If both @period and @enddate are NULL, the template keeps only period-begin rows or
            // rows with currentperiod < 1, and takes only their period-begin amounts. With period
            // 3, rows from earlier periods add their movements, giving the balance at the start of
            // period 3. An end date alone uses 99 as the period bound.
            if (iWhere > 3)
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "period", (object)((PeriodBase)Argslists[3]).PeriodCode ?? DBNull.Value));
            }
            else
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "period", DBNull.Value));
            }
            // @direction chooses the output. NULL or empty gives the net in the account's own
            // direction, 'debit' the debit column, 'credit' the credit column, and any other value
            // leaves amount NULL.
            if (iWhere > 4)
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "direction", (object)((Ufida.T.TUFO.BP.Parameter.Base.DCDirectionBase)Argslists[4]).DCDircetion ?? DBNull.Value));
            }
            else
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "direction", DBNull.Value));
            }
            // An empty or NULL @getvalue reads the local-amount columns; any other value switches
            // to the orig* columns.
            if (iWhere > 5)
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "getvalue", (object)((Ufida.T.TUFO.BP.Parameter.Base.GetValueBase)Argslists[5]).GetValueInfo ?? DBNull.Value));
            }
            else
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "getvalue", DBNull.Value));
            }
            // When set, @enddate also drops rows made after it, except period-begin rows.
            if (iWhere > 6)
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "enddate", (object)((Ufida.T.TUFO.BP.Parameter.Base.TDateTimeBase)Argslists[6]).TdateTime ?? DBNull.Value));
            }
            else
            {
                DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "enddate", DBNull.Value));
            }
            IsContainBase isContain = (IsContainBase)Argslists[iWhere];
            // Only the exact string "1" adds the posted-only filter at {4}.
            if (isContain.IsContain == "1")
            {
                sqlIsContain = "and a.ispost ='1'";
            }
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "ispost", (object)isContain.IsContain ?? DBNull.Value));
            // AccountCodes is split on commas into the parent codes passed to base.Result.
            string[] queryCode = ((AccountBase)Argslists[0]).AccountCodes.Split(',');
            // This formatting must happen before the '#' swap, or the literal {0} inserted there
            // would be consumed by this call. Placeholders {0}-{4} receive the join, where,
            // search, currency and posted-only text, in that order.
            sqlString = string.Format(SQLTUFOQC, sqlJoin, sqlWhere, sqlSearch, sqlCurrency, sqlIsContain);
            // This turns the parent-code slot into a {0} placeholder for base.Result, which
            // receives queryCode.
            sqlString = sqlString.Replace("#", "{0}");
            return base.Result(DB, sqlString, queryCode, "SUM(amount)");
        }
    }
}
