/*
 * Computes one figure for the ZCCZ report formula: the summed journal amount of one account set on
 * the debit side, minus the summed amount of a second account set on the credit side. The
 * constructor turns the positional formula arguments into seven parameter objects held in
 * Argslists. Result reads them back by fixed index and cast, so their order binds the two methods.
 * Result fills one SQL template with filters built from those parameters and runs it twice through
 * FormulaBase.Result on two sessions. It then folds both result tables into a one-row, one-column
 * table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ufida.T.TUFO.Interface;
using Ufida.T.TUFO.BP.Parameter.Base;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.FormReport.DTO;
using Ufida.T.TUFO.BP.Formula.Base;

namespace Ufida.T.TUFO.BP.Formula
{
    /// <summary>
    /// 资产处置的报废损失（ZCCZ）fsamount：发生额；amount：本币发生额；origamount：原币发生额
    /// 参数1：科目编码
    /// 参数2：减去的科目编码
    /// 参数3：币种
    /// 参数4：会计年
    /// 参数5：期间
    /// 参数6：取值方式
    /// 参数7：是否包含未记账
    /// </summary>
    public class TUFOFormulaZCCZ : FormulaBase
    {
        /// <summary>
        /// 初始化参数
        /// </summary> 
        public TUFOFormulaZCCZ(string[] args, List<ReportKeyWordsDataDTO> keyWordsList)
        {
            List<IParameter> paramList = new List<IParameter>();

            // args[0] holds the comma-separated codes whose debit amounts are added; Result later
            // splits AccountCodes on commas.
            var accountBase = new AccountBase(args[0], true);
            paramList.Add(accountBase);

            // args[1] holds the codes whose credit amounts are subtracted, and it must stay at
            // index 1 because Result reads it from there.
            accountBase = new AccountBase(args[1], true);
            paramList.Add(accountBase);

            var currencyBase = new CurrencyBase(args[2]);
            paramList.Add(currencyBase);

            var accountYearBase = new AccountYearBase(args[3], keyWordsList);
            paramList.Add(accountYearBase);

            // The period parameter is given the year parameter, so the period is resolved against
            // the same year the formula uses.
            var periodBase = new PeriodBase(args[4], keyWordsList, accountYearBase, false);
            paramList.Add(periodBase);

            var getType = "本币";
            // The value mode comes from args[5] when it is passed (args ends with the function name
            // and the call text). Otherwise it falls back to "本币".
            if (args.Length > 7)//是否有此参数
            {
                // Example: with nine arguments, args[5] is read here and args[6] below; with
                // eight, only args[5]; with seven, both keep their defaults.
                getType = args[5];
            }
            var getValueBase = new GetValueBase(getType);
            paramList.Add(getValueBase);

            // The posting flag comes from args[6] when it is passed; otherwise the report keywords
            // (KeyProof) decide.
            var isContainBase = new IsContainBase(args.Length > 8 ? args[6] : string.Empty, keyWordsList);
            paramList.Add(isContainBase);

            // Result casts Argslists[0] to [6] back to these types by position, so reordering or
            // dropping an entry breaks those casts.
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

            strSql = "select * from(" + strSql + ") aa where not((fsamount is null or fsamount = 0) and (amount is null or fsamount = 0) and (origamount is null or fsamount = 0))";
            DBSession df = DBSessionFactory.getDBSession();
            UFTable dt = null;
            #region 正常公式不参与逻辑
            //添加币种
            idCurrency = ((CurrencyBase)this.Argslists[2]).CurrencyCode;
            // Each filter clause is appended only when its value is present, while the matching
            // parameter is still added, carrying DBNull when the value is null.
            if (idCurrency != null && idCurrency.Length > 0)
            {
                sqlString += " and a.idcurrency=@currency ";
            }
            df.addParamenter(DbParameterHelper.CreateParameter(df.Command, "currency", ((CurrencyBase)this.Argslists[2]).CurrencyCode ?? (object)DBNull.Value));
            //添加年度
            df.addParamenter(DbParameterHelper.CreateParameter(df.Command, "year", ((AccountYearBase)this.Argslists[3]).AccountYear ?? (object)DBNull.Value));
            //添加会计期间
            idCurrency = ((PeriodBase)this.Argslists[4]).PeriodCode;
            if (!string.IsNullOrEmpty(idCurrency) && idCurrency.Length > 0)
            {
                sqlString += " and currentperiod = @period ";
            }
            df.addParamenter(DbParameterHelper.CreateParameter(df.Command, "toperiod", ((PeriodBase)this.Argslists[4]).PeriodCode ?? (object)DBNull.Value));
            df.addParamenter(DbParameterHelper.CreateParameter(df.Command, "period", ((PeriodBase)this.Argslists[4]).PeriodCode ?? (object)DBNull.Value));
            //添加方向
            var dcDirectionBase = new DCDirectionBase("借");
            df.addParamenter(DbParameterHelper.CreateParameter(df.Command, "direction", dcDirectionBase.DCDircetion));

            //添加获取方式
            df.addParamenter(DbParameterHelper.CreateParameter(df.Command, "getvalue", ((GetValueBase)this.Argslists[5]).GetValueInfo ?? (object)DBNull.Value));
            //添加是否包含未记账
            var containBase = (IsContainBase)this.Argslists[6];
            // Only IsContain equal to "1" restricts rows to ispost = '1'; any other value adds no
            // posting filter.
            if (containBase.IsContain == "1")
            {
                sqlString += " and ispost ='1'";
            }
            df.addParamenter(DbParameterHelper.CreateParameter(df.Command, "ispost", ((IsContainBase)this.Argslists[6]).IsContain ?? (object)DBNull.Value));
            // 拼接SQL
            string strtotalSql = TUFOSQL;
            //  可能需要添加科目过滤
            strSql = string.Format(strtotalSql, string.Empty, string.Empty, string.Empty, sqlString).Replace("#", "{0}");
            string[] accountSet = (((AccountBase)this.Argslists[0]).AccountCodes).Split(',');
            // The debit pass uses the args[0] codes; a null or empty table is treated below as a
            // debit total of zero.
            dt = base.Result(df, strSql, accountSet, "SUM(fsamount)");
            #endregion
            #region
            // The result is a one-column string table seeded with "0", so a missing debit result
            // still yields a numeric total.
            DataTable dtTotal = new DataTable();
            dtTotal.Columns.Add("Total", Type.GetType("System.String"));
            DataRow dr = dtTotal.NewRow();
            dr["Total"] = "0";
            dtTotal.Rows.Add(dr);
            if (dt != null && dt.Count > 0)
            {
                dr["Total"] = GetTableSum(dt.DataTable);

            }
            //添加贷方累计
            DBSession dbSession = DBSessionFactory.getDBSession();
            dbSession.addParamenter(DbParameterHelper.CreateParameter(df.Command, "accountcode", ((AccountBase)this.Argslists[1]).AccountCodes ?? (object)DBNull.Value));
            dbSession.addParamenter(DbParameterHelper.CreateParameter(df.Command, "currency", ((CurrencyBase)this.Argslists[2]).CurrencyCode ?? (object)DBNull.Value));
            dbSession.addParamenter(DbParameterHelper.CreateParameter(df.Command, "year", ((AccountYearBase)this.Argslists[3]).AccountYear ?? (object)DBNull.Value));
            //添加会计期间
            dbSession.addParamenter(DbParameterHelper.CreateParameter(df.Command, "toperiod", ((PeriodBase)this.Argslists[4]).PeriodCode ?? (object)DBNull.Value));
            dbSession.addParamenter(DbParameterHelper.CreateParameter(df.Command, "period", ((PeriodBase)this.Argslists[4]).PeriodCode ?? (object)DBNull.Value));
            //添加方向
            dcDirectionBase = new DCDirectionBase("贷");
            dbSession.addParamenter(DbParameterHelper.CreateParameter(df.Command, "direction", dcDirectionBase.DCDircetion));
            dbSession.addParamenter(DbParameterHelper.CreateParameter(df.Command, "getvalue", ((GetValueBase)this.Argslists[5]).GetValueInfo ?? (object)DBNull.Value));
            //添加是否包含未记账
             dbSession.addParamenter(DbParameterHelper.CreateParameter(df.Command, "ispost", ((IsContainBase)this.Argslists[6]).IsContain ?? (object)DBNull.Value));
            // The credit pass uses the args[1] codes, split on commas the same way.
            string[] accountSet1 = (((AccountBase)this.Argslists[1]).AccountCodes).Split(',');
            dt = base.Result(dbSession, strSql, accountSet1, "SUM(fsamount)");
            //借贷方相减
            if (dt != null && dt.DataTable!=null)
            {
                // Example: a debit sum of 500 and a credit sum of 120 give Total "380". When the
                // credit table is null, the subtraction is skipped and the debit sum stays.
                dtTotal.Rows[0][0] = (double.Parse(dtTotal.Rows[0][0].ToString()) - GetTableSum(dt.DataTable)).ToString();
            }
            // The caller gets a new UFTable wrapping only the Total table; the per-account rows
            // from both queries are not returned.
            dt = new UFTable();
            dt.DataTable = dtTotal;
            #endregion
            return dt;
        }
        /// <summary>
        /// Adds the value at column index 1 of every row, skipping null or empty cells. A null or
        /// empty table gives 0, and text that double.Parse cannot read throws FormatException.
        /// </summary>
        public double GetTableSum(DataTable dt)
        {
            double resmony = 0;
            if (dt != null && dt.Rows.Count > 0)
            {
                foreach (DataRow dr in dt.Rows)
                {
                    if (dr[1] != null && !string.IsNullOrEmpty(dr[1].ToString()))
                    {

                        resmony = resmony + double.Parse(dr[1].ToString());
                    }
                }
            }
            return resmony;
        }

        private static readonly String TUFOSQL =
            @"--资产处置的报废损失-收益（ZCCZ）
            select {0}
             b.code,
            sum(case when @getvalue is null or @getvalue = '' then
                --本币						
                case when @direction is null then  --借
                    case when b.dcdirection = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12' then amountDr else amountcr end
                    else case when @direction = 'debit' then AmountDr else AmountCr end end
                else 
                --原币
                case when @direction is null then  --借
                    case when b.dcdirection = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12' then origAmountDr else OrigAmountCr end
                    else case when @direction = 'debit' then OrigAmountDr else OrigAmountCr end end
            end) fsamount,
            sum(--本币						
                case when @direction is null then
                    case when b.dcdirection = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12' then amountDr else amountcr end
                else 
                    case when @direction = 'debit' then AmountDr else AmountCr end end
            ) amount, 
            SUM(--原币
                case when @direction is null then 
                    case when b.dcdirection = 'BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12' then origAmountDr else OrigAmountCr end
                else 
                    case when @direction = 'debit' then OrigAmountDr else OrigAmountCr end end
            ) origamount
            from GL_Journal a
            inner join AA_Account b on a.idaccount = b.id 
            
            where  b.id in(
                     select  parentAccount.idson from AA_parentAccount AS parentAccount 
                     INNER JOIN AA_Account AS parent ON parentAccount.idParent = parent.id                
                     and parent.code in(#)
			     )
                and b.isEndNode = 1
                and a.year = @year
                 {3}
                --and a.isPeriodBegin like case when (@toperiod is null or @toperiod = '') then '%' else '0' end
                --and  a.idcurrency = case when @currency = '*' or @currency is null or @currency = ''  then a.idcurrency else @currency end
                --and currentperiod between case when @period is null or @period = '' then 1 else @period end  and case when @toperiod is null or @toperiod = '' then 99 else @toperiod end
                --and ispost like @ispost
            {1} {2} 
             group by b.code  ";
    }
}
