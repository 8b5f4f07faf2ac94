/*
 * Computes the net cash flow of one cash flow item within a single period or within a range of
 * voucher dates. The constructor builds six positional parameters: year, period, begin date, end
 * date, item code and posted filter. FormulaVerify adds a check on how the two dates are paired.
 * Result derives a begin date from SM_Period when only a period is given. It compares that begin
 * date with GetBeginDate() to decide whether the opening amount from GL_CashFlowPeriodBegin must
 * be added through the UNION ALL statement, then binds the six values and runs the chosen query.
 * When a begin date is bound, both statements drop the period filter and filter on voucher date
 * instead.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Data;
using Ufida.T.TUFO.Interface;
using Ufida.T.TUFO.BP.Formula.Base;
using Ufida.T.EAP.Dal;
using Ufida.T.TUFO.BP.Parameter.Base;
using Ufida.T.EAP.FormReport.DTO;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.Base;
using System.Data;
namespace Ufida.T.TUFO.BP.Formula
{
    /// <summary>
    /// 现金流量表：（期间）增加现金净流量公式
    /// </summary>
    public class TUFOFormulaXJLL : FormulaBase
    {
        /// <summary>
        /// 无期初增加的公式语句
        /// </summary>
        private static readonly string SQL = @"select sum(isnull(b.amount,0)) amount,c.code  --a.madedate,d.currentyear,d.currentperiod  
              from gl_doc a 
              inner join gl_CashFlowInfo b on b.iddocdto = a.id 
              inner join aa_cashflowitem c on b.idcashflowitem = c.id
              inner join sm_period d on d.id = a.idperiod
              where c.code = @xjllproject 
                AND d.currentyear = @year
                AND ispost like @ispost 
                AND a.isinvalidate = 0
                AND d.currentperiod = case when @begindate is null  or @begindate = '' then 
                    case when @period is null or  @period = '' then d.currentperiod else @period end  else d.currentperiod end
                AND a.voucherdate >= case when @begindate is null or @begindate = '' then a.voucherdate else @begindate end
                AND a.voucherdate <= case when @enddate is null or @enddate = '' then a.voucherdate else @enddate end 
              GROUP BY c.code
            ";
        /// <summary>
        /// 有期初增加的公式语句
        /// </summary>
        private static readonly string SQLUNIONALL = @"select sum(isnull(amount,0)) as amount,code from( select sum(isnull(b.amount,0)) as amount,c.code 
              from gl_doc a 
              inner join gl_CashFlowInfo b on b.iddocdto = a.id 
              inner join aa_cashflowitem c on b.idcashflowitem = c.id
              inner join sm_period d on d.id = a.idperiod
              where c.code = @xjllproject 
                    AND d.currentyear = case when @begindate is null or @begindate = '' then @year else d.currentyear end
                    AND ispost like @ispost 
                    AND a.isinvalidate = 0
                    AND d.currentperiod = case when @begindate is null  or @begindate = '' then 
                        case when @period is null or  @period = '' then d.currentperiod else 999 end  else d.currentperiod end
                    AND a.voucherdate >= case when @begindate is null or @begindate = '' then a.voucherdate else @begindate end
                    AND a.voucherdate <= case when @enddate is null or @enddate = '' then a.voucherdate else @enddate end 
              GROUP BY c.code
              UNION ALL
              Select a.periodbeginamount as amount,b.code
              from   GL_CashFlowPeriodBegin a 
              inner  join aa_cashflowitem b on b.id = a.idcashflowitem
              where  b.code = @xjllproject) aa group by code
            ";
        /// <summary>
        /// 构造函数初始化
        /// </summary>
        /// <param name="args">参数</param>
        /// <param name="keyWordsList">关键字列表</param>
        public TUFOFormulaXJLL(string[] args, List<ReportKeyWordsDataDTO> keyWordsList)
        {
            // FormulaVerify and Result read these entries by index 0 to 5, so the order of the Add
            // calls is part of the contract.
            List<IParameter> listParams = new List<IParameter>();
            AccountYearBase accYear = new AccountYearBase(args[0], keyWordsList);
            listParams.Add(accYear);
            PeriodBase period = new PeriodBase(args[1], keyWordsList, accYear, false);
            listParams.Add(period);
            string value = args[2];
            DateTime begindate;
            // A begin date that parses is moved to 00:00:00 and the end date (below) to 23:59:59,
            // so the range includes both end days in full.
            if (value.Length > 0 && DateTime.TryParse(value, out begindate))
            {
                value = begindate.ToString("yyyy-MM-dd hh:mm:ss").Substring(0, 10) + " 00:00:00";
            }
            TDateTimeBase tdatime = new TDateTimeBase(value);
            listParams.Add(tdatime);


            value = args[3];
            DateTime enddate;
            if (value.Length > 0 && DateTime.TryParse(value, out enddate))
            {
                value = enddate.ToString("yyyy-MM-dd hh:mm:ss").Substring(0, 10) + " 23:59:59";
            }
            tdatime = new TDateTimeBase(value);
            listParams.Add(tdatime);
            //现金流量表项目编码
            CashFlowInfoProjectBase cashFlowInfoProject = new CashFlowInfoProjectBase(args[4]);
            listParams.Add(cashFlowInfoProject);
            
            string IsPostReplace = string.Empty;
            // Only exactly eight arguments supply the posted filter from args[5]; otherwise
            // IsContainBase gets an empty string.
            if (args.Length == 8)
            {
                IsPostReplace = args[5];
            }
            IsContainBase isPosteding = new IsContainBase(IsPostReplace, keyWordsList);
            listParams.Add(isPosteding);
            Argslists = listParams;
        }
        /// <summary>
        /// After the base checks pass, this fails a formula whose begin date is set while its end
        /// date is empty, or whose begin date is null while an end date is set.
        /// </summary>
        public override bool FormulaVerify()
        {
            bool result = base.FormulaVerify();
            if (result == true)
            {
                TDateTimeBase bindate = Argslists[2] as TDateTimeBase;
                string begin = bindate.TdateTime;
                bindate = Argslists[3] as TDateTimeBase;
                string end = bindate.TdateTime;
                if ((begin != string.Empty && end == string.Empty) || (begin == null && end != string.Empty))
                {
                    return false;
                }
            }
            return result;
        }
        /// <summary>
        /// 计算的方法
        /// </summary>
        /// <returns>返回对应的数据</returns>
        public override UFTable Result()
        {   
            string mysql = string.Empty;
            ServiceFactory.getService();
            PeriodDTO period = new PeriodDTO();

            AccountYearBase accountyear = Argslists[0] as AccountYearBase;
            PeriodBase accountperiod = Argslists[1] as PeriodBase;
            TDateTimeBase datebegin = Argslists[2] as TDateTimeBase;
            // Null and empty begin dates both become string.Empty, so the later IsNullOrEmpty test
            // and CompareTo see one form.
            string beginDateValue = (datebegin == null || datebegin.TdateTime == null || string.IsNullOrEmpty(datebegin.TdateTime)) ? string.Empty : datebegin.TdateTime;
            bool isNeedCompareDate = false;
            //如果起始日期为空，period为所选年，月，取起始日期
            DBSession session = DBSessionFactory.getDBSession();
            // With no begin date but a period code, the start of that period is looked up in
            // SM_Period; isNeedCompareDate records that the begin date was derived, not given.
            if (string.IsNullOrEmpty(beginDateValue) && accountperiod.PeriodCode != string.Empty)
            {
                session.addParamenter(DbParameterHelper
                    .CreateParameter(session.Command, "periodyear",
                    (object)accountyear.AccountYear ?? DBNull.Value));
                session.addParamenter(DbParameterHelper
                    .CreateParameter(session.Command, "periodcode",
                    (object)accountperiod.PeriodCode ?? DBNull.Value));
                DataTable dt = session.findDataTable("select begindate from SM_Period where currentyear=@periodyear and currentperiod=@periodcode");
                if (dt.Rows.Count > 0)
                {
                    beginDateValue = DateTime.Parse(dt.Rows[0][0].ToString()).ToString("yyyy-MM-dd hh:mm:ss").Substring(0, 10) + " 00:00:00";
                }
                else
                {
                    // If SM_Period has no row, the begin date is built from the parts as they are:
                    // year Y and period code 3 give "Y-3-01 00:00:00".
                    beginDateValue = accountyear.AccountYear + "-" + accountperiod.PeriodCode + "-01 00:00:00";
                }
                isNeedCompareDate = true;
            }

            string currentBeginDate = GetBeginDate();
            // This is a string comparison, so it orders dates correctly only when both use the
            // same yyyy-MM-dd layout.
            int temp = currentBeginDate.CompareTo(beginDateValue);
            // A positive result means the requested start lies before the current begin date, so
            // the opening amount is added; for a derived begin date, this applies only when the
            // year equals the logged-in user's accountant year.
            if (temp > 0 && (isNeedCompareDate == false || (isNeedCompareDate == true && accountyear.AccountYear.CompareTo(BusinessContext.Current.UserInfo.AccountantYear.ToString()) == 0)))
            {
                mysql = SQLUNIONALL;
            }
            else
            {
                mysql = SQL;
            }
            // The six values are bound by name, with null sent as DBNull.Value; an empty begin
            // date makes both statements filter by year and period again.
            DBSession dbSession = DBSessionFactory.getDBSession();
            dbSession.addParamenter(DbParameterHelper
                .CreateParameter(session.Command, "year",
                (object)((AccountYearBase)Argslists[0]).AccountYear??DBNull.Value));
            dbSession.addParamenter(DbParameterHelper
            .CreateParameter(session.Command, "period",
            (object)((PeriodBase)Argslists[1]).PeriodCode??DBNull.Value));
            dbSession.addParamenter(DbParameterHelper
            .CreateParameter(session.Command, "begindate",
            (object)((TDateTimeBase)Argslists[2]).TdateTime??DBNull.Value));
            dbSession.addParamenter(DbParameterHelper
            .CreateParameter(session.Command, "enddate",
            (object)((TDateTimeBase)Argslists[3]).TdateTime??DBNull.Value));
            dbSession.addParamenter(DbParameterHelper
            .CreateParameter(session.Command, "xjllproject",
            (object)((CashFlowInfoProjectBase)Argslists[4]).CashFlowInfoProjectCode??DBNull.Value));
            dbSession.addParamenter(DbParameterHelper
            .CreateParameter(session.Command, "ispost",
            (object)((IsContainBase)Argslists[5]).IsContain??DBNull.Value));
            // Returns the table for the chosen statement: one row per item code holding the summed
            // amount.
            return dbSession.findTable(mysql);
        }
    }
}
