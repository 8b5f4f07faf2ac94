/*
 * Computes a cash opening-balance figure for a report formula by running one SQL query over
 * gl_journal joined to AA_Account and summing its amount column. The constructor turns the
 * positional formula arguments into seven parameter objects and stores them in Argslists in a
 * fixed order. Result reads them back by index and binds them as SQL parameters. It then splices
 * optional currency and posted-only filters into the query text and passes the query, the split
 * account codes and the aggregate "SUM(amount)" to FormulaBase.Result. The period argument decides
 * which journal rows count toward the opening balance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.Data;
using Ufida.T.TUFO.Interface;
using Ufida.T.EAP.FormReport.DTO;
using Ufida.T.TUFO.BP.Parameter.Base;
using Ufida.T.TUFO.BP.Formula.Base;

namespace Ufida.T.TUFO.BP.Formula
{
    /// <summary>
    /// 现金期初
    /// </summary>
    public class TUFOFormulaXJQC:FormulaBase
    {
        private static readonly string TUFOSQL = "--现金的期初（XJQC）\r\n                    SELECT  code,  \r\n\t                    case when @direction is null or @direction = '' then case when @getvalue is null or @getvalue = '' then \r\n\t\t\t\t\t\t\t\t\t\t\t\t                    case when dcdirection = 'D' then amountdr - amountcr else amountcr - amountdr end \r\n\t\t\t\t\t\t\t\t\t                           else case when dcdirection = 'D' then origamountdr - origamountcr else origamountcr - origamountdr end end\r\n\t\t                     when @direction = 'debit' then case when @getvalue is null or @getvalue = '' then amountdr else origamountdr end\r\n\t\t                     when @direction = 'credit' then case when @getvalue is null or @getvalue = '' then amountcr else origamountcr end end amount\r\n                    ,idaccount,name, dcdirection\r\n                    FROM\r\n                    (\r\n                    SELECT idaccount, code, name, dcdirection,  \r\n\t                    SUM(case when dcdirection = 'D' and balance > 0 then balance \r\n\t\t\t                     when dcdirection = 'C' and balance < 0 then -balance else 0 end) amountdr,\r\n\t                    SUM(case when dcdirection = 'D' and balance < 0 then -balance\r\n\t\t\t                     when dcdirection = 'C' and balance > 0 then balance else 0 end) amountcr,\r\n\t                    SUM(case when dcdirection = 'D' and origbalance > 0 then origbalance\r\n\t\t\t                     when dcdirection = 'C' and origbalance < 0 then -origbalance else 0 end) origamountdr,\r\n\t                    SUM(case when dcdirection = 'D' and origbalance < 0 then -origbalance\r\n\t\t\t                     when dcdirection = 'C' and origbalance > 0 then origbalance else 0 end) origamountcr\r\n                    FROM (\r\n                    SELECT a.idaccount, b.code, b.name, \r\n\t                    case when b.dcdirection = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12' then 'D' else 'C' end dcdirection, \t\r\n\t                    sum(case when b.dcdirection = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12' \r\n\t\t\t                     then (case when ((@period is null or @period = ''))  then isnull(a.periodbeginamountdr, 0) - isnull(a.periodbeginamountcr, 0)\r\n                                            else isnull(a.periodbeginamountdr, 0) - isnull(a.periodbeginamountcr, 0) + isnull(a.amountdr, 0) - isnull(a.amountcr, 0) end)\r\n\t\t\t                     else (case when ((@period is null or @period = ''))  then isnull(a.periodbeginamountcr, 0) - isnull(a.periodbeginamountdr, 0)\r\n                                            else isnull(a.periodbeginamountcr, 0) - isnull(a.periodbeginamountdr, 0) + isnull(a.amountcr, 0) - isnull(a.amountdr, 0) end) end) balance,\t\r\n\t                    sum(case when b.dcdirection = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12' \r\n\t\t\t                     then (case when ((@period is null or @period = ''))  then isnull(a.periodbeginorigamountdr, 0) - isnull(a.periodbeginorigamountcr, 0)\r\n                                            else isnull(a.periodbeginorigamountdr, 0) - isnull(a.periodbeginorigamountcr, 0) + isnull(a.origamountdr, 0) - isnull(a.origamountcr, 0) end)\r\n\t\t\t                     else (case when ((@period is null or @period = ''))  then isnull(a.periodbeginorigamountcr, 0) - isnull(a.periodbeginorigamountdr, 0)\r\n                                            else isnull(a.periodbeginorigamountcr, 0) - isnull(a.periodbeginorigamountdr, 0) + isnull(a.origamountcr, 0) - isnull(a.origamountdr, 0) end) end) origbalance\r\n                    FROM (select id, code, name, docid, entryid, auxiliaryinfoid, docno, docbusinesstype, rowno, isnull(summary, '') summary, \r\n                    maker, madedate, auditorname, auditdate, supervisorname, supervisorauditdate, cashiername, cashierauditdate, \r\n                    bookkeepername, postdate, istaxed, seqno, direction, exchangerate, price,\r\n                    createdtime, sequencenumber, ispost, year, currentperiod, ts, updated, updatedBy, idclerk, idcurrency, idaccount, \r\n                    isnull(cast(idauxAccPerson as varchar(40)), '') idauxAccPerson, isnull(cast(idauxAccInventory as varchar(40)), '') idauxAccInventory, \r\n                    isnull(cast(idauxAccDepartment as varchar(40)), '') idauxAccDepartment, isnull(cast(idauxAccProject as varchar(40)), '') idauxAccProject, \r\n                    isnull(cast(idauxAccCustomer as varchar(40)), '') idauxAccCustomer, isnull(cast(idauxAccSupplier as varchar(40)), '') idauxAccSupplier, \r\n                    isnull(cast(idexauxacc1 as varchar(40)), '') idexauxacc1, isnull(cast(idexauxacc2 as varchar(40)), '') idexauxacc2, \r\n                    isnull(cast(idexauxacc3 as varchar(40)), '') idexauxacc3, isnull(cast(idexauxacc4 as varchar(40)), '') idexauxacc4, \r\n                    isnull(cast(idexauxacc5 as varchar(40)), '') idexauxacc5, isnull(cast(idexauxacc6 as varchar(40)), '') idexauxacc6, \r\n                    isnull(cast(idexauxacc7 as varchar(40)), '') idexauxacc7, isnull(cast(idexauxacc8 as varchar(40)), '') idexauxacc8, \r\n                    isnull(cast(idexauxacc9 as varchar(40)), '') idexauxacc9, isnull(cast(idexauxacc10 as varchar(40)), '') idexauxacc10, \r\n                    idsettlestyle, quantityDr, idaccountingperiod, quantityCr, amountDr, \r\n                    amountCr, origAmountDr, idDocType, OrigAmountCr, periodBeginOrigAmountDr, periodBeginOrigAmountCr, periodBeginAmountDr, \r\n                    periodBeginAmountCr, periodBeginQuantityDr, periodBeginQuantityCr, isPeriodBegin, bizNo, bizDate, billNo, \r\n                    billDate, dueDate from gl_journal) a\r\n                    INNER JOIN  AA_Account b on a.idaccount = b.id\r\n                    \r\n                    where b.isEndNode = 1                   \r\n                    and (a.isPeriodBegin = 1 or ( \r\n                         a.currentperiod < case when (@period is null or @period = '')  then 1 else \r\n                            case when @period is null or @period = ''  then 99  else @period end end ) )\r\n                    and a.year = @year\r\n                    and b.id in(\r\n                     select  parentAccount.idson from AA_parentAccount AS parentAccount \r\n                     INNER JOIN AA_Account AS parent ON parentAccount.idParent = parent.id                \r\n                     and parent.code in(#)\r\n\t\t\t     )\r\n                    {0}\r\n                    group by a.idaccount, b.code, b.name, b.dcdirection\r\n                   ) A\r\n                    GROUP BY idaccount, code, name, dcdirection\r\n                    ) A";

        /// <summary>
        /// Builds the parameters from the formula arguments: args[0] account codes, args[1]
        /// currency, args[2] year, args[3] period and args[4] direction, plus args[5] as the value
        /// type only when exactly eight arguments arrive. Fewer than five arguments throw
        /// IndexOutOfRangeException at the first missing index.
        /// </summary>
        public TUFOFormulaXJQC(string[] args, List<ReportKeyWordsDataDTO> keyWordsList)
        {
            // The insertion order below is the index order Result casts from (0 account through 6
            // posted flag), so reordering, adding or removing an entry breaks those casts.
            List<IParameter> argslist = new List<IParameter>();


            AccountBase account = new AccountBase(args[0], true);
            argslist.Add(account);

            CurrencyBase curr = new CurrencyBase(args[1]);
            argslist.Add(curr);

            AccountYearBase year = new AccountYearBase(args[2], keyWordsList);
            argslist.Add(year);

            // The period object receives the year object, so the year has to be built first.
            PeriodBase toPeriod = new PeriodBase(args[3], keyWordsList, year, false);
            argslist.Add(toPeriod);
            

            DCDirectionBase dcdirection = new DCDirectionBase(args[4]);
            argslist.Add(dcdirection);

            // With any argument count other than eight, the value type falls back to "本币" and
            // args[5] is never read.
            string getValue = "本币";
            if (args.Length == 8)
            {
                getValue = args[5];
            }
            GetValueBase getVal = new GetValueBase(getValue);
            argslist.Add(getVal);

            // The posted-only flag comes from an empty string and the report keywords rather than
            // from a formula argument; Result adds the posted filter only when its IsContain is
            // "1".
            IsContainBase isPost = new IsContainBase(string.Empty, keyWordsList);
            argslist.Add(isPost);

            Argslists = argslist;
        }

        /// <summary>
        /// 财务公式结果
        /// </summary>
        /// <returns></returns>
        public override UFTable Result()
        {
            string tuFOSQL = TUFOSQL;
            string currency = string.Empty;
            string ispost = string.Empty;
            currency = ((CurrencyBase)Argslists[1]).CurrencyCode;
            // A null or empty currency code adds no currency filter, so rows in every currency are
            // summed. The clause is collected in the ispost string, which holds all extra WHERE
            // text.
            if (currency != null && currency.Length > 0)
            {
                ispost += " and a.idcurrency = @currency";
            }

            //找到参数对应的参数值为null时改为DBNull.Value
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "currency", (object)((CurrencyBase)Argslists[1]).CurrencyCode ?? DBNull.Value));
            // Each value falls back to DBNull.Value when null, so the query's "is null" tests
            // treat a missing year, period, direction or value type the same way as an empty one.
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "year", (object)((AccountYearBase)Argslists[2]).AccountYear ?? DBNull.Value));
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "toperiod", (object)((PeriodBase)Argslists[3]).PeriodCode ?? DBNull.Value));
            // The period code is bound under both names; the row filter and the balance formula in
            // the query read @period.
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "period", (object)((PeriodBase)Argslists[3]).PeriodCode ?? DBNull.Value));
            // An empty @direction gives the net balance on the account's own side, 'debit' gives
            // the debit-side amount and 'credit' the credit-side amount. Any other value leaves
            // amount NULL, because that CASE has no ELSE.
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "direction", (object)((DCDirectionBase)Argslists[4]).DCDircetion ?? DBNull.Value));
            // An empty @getvalue selects the local amount columns; any non-empty value selects the
            // original-currency columns.
            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command, "getvalue", (object)((GetValueBase)Argslists[5]).GetValueInfo ?? DBNull.Value));


            IsContainBase isPost = (IsContainBase)Argslists[6];          
            // Only the exact string "1" adds the posted-only filter; any other value, null
            // included, keeps unposted rows.
            if (isPost.IsContain == "1")
            { 
                ispost += " and a.ispost ='1'";
            }

            DB.addParamenter(DbParameterHelper.CreateParameter(DB.Command,"ispost",(object)((IsContainBase)Argslists[6]).IsContain ?? DBNull.Value));         

            // Splits the comma-separated account codes into the list handed over with the query; a
            // null AccountCodes throws here.
            string[] code = ((AccountBase)Argslists[0]).AccountCodes.Split(',');
           
            // Format must run before "#" becomes "{0}". The ispost text fills the query's single
            // {0}, and swapping first would create a second {0} that Format would also fill with
            // that text.
            tuFOSQL = string.Format(TUFOSQL, ispost);
            tuFOSQL = tuFOSQL.Replace("#", "{0}");
            // Example: a 'D' account with @period = 3 whose kept rows total opening debit 100,
            // debit 50 and credit 30 gets balance 120, so amountdr is 120, amountcr is 0, and an
            // empty direction returns 120. Had balance been -20, amountcr would be 20 and the net
            // would be -20.
            return base.Result(DB,tuFOSQL,code,"SUM(amount)");
           
        }
    }
}
