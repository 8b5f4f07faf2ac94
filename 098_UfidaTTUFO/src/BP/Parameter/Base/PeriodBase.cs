/*
 * Turns the period argument of a report formula into a concrete period number and builds the SQL
 * condition on currentperiod for it. Each constructor stores the raw text and checks it with
 * Verify. For the relative forms "月", "月+N" and "月-N", it then takes the base month from a
 * keymonth keyword, or else from the period service for the user's login date. A lone "月" becomes
 * that base month; with an integer account year, an offset form looks up the base period and
 * passes N to FormulaUtil.GetNextNumPeriodInfo for '+' or GetPreNumPeriodInfo otherwise. The
 * overload taking an AccountYearBase also writes the resulting period's year back into that
 * object, and SqlWhere reads the resolved PeriodCode afterwards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.TUFO.Interface;
using Ufida.T.TUFO.BP.Common;
using Ufida.T.EAP.FormReport.DTO;
using Ufida.T.SM.PeriodSetting.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.ErrorInfo;

namespace Ufida.T.TUFO.BP.Parameter.Base
{
    #region
    /// <summary>
    /// 帐表公式中的Period类的帮助类
    /// </summary>
    public class PeriodBase : IParameter
    {
        #region 字段

        /// <summary>
        /// Holds the raw period text until a constructor replaces a relative form with the resolved
        /// period number as a string.
        /// </summary>
        private string _periodcode;

        /// <summary>
        /// When false, Verify accepts an empty period code.
        /// </summary>
        private bool _isMustInput;
        #endregion

        #region 属性
        /// <summary>
        /// 与前台交互的PeriodCode
        /// </summary>
        public string PeriodCode
        {
            get { return _periodcode; }
            // The setter does not rerun Verify, so a value set here reaches SqlWhere exactly as
            // given.
            set { _periodcode = value; }

        }
        /// <summary>
        /// 是否能为空
        /// </summary>
        public bool IsMustInput
        {
            get { return _isMustInput; }
            // Changing this after construction only affects later calls to Verify.
            set { _isMustInput = value; }

        }

        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="periodstr">期间</param>
        /// <param name="keyWordsList">关键字列表</param>
        /// <param name="accountYear">会计年</param>
        /// <param name="ismustinput">是否允许为空</param>
        public PeriodBase(string periodstr, List<ReportKeyWordsDataDTO> keyWordsList, string accountYear, bool ismustinput)
        {
            // Fields are assigned before Verify because Verify reads the fields, not the
            // constructor parameters.
            _periodcode = periodstr;
            _isMustInput = ismustinput;
            //参数验证
            if (!Verify())
            {
                // This overload throws a plain Exception on invalid input, while the other two
                // throw BusinessException.
                throw new Exception("程序员查看：参数验证没通过");
            }

            // Base month for the relative forms. It stays empty when the code is empty or an
            // integer, because the branch below is then skipped.
            string keyMonthStr = string.Empty;

            // The period service supplies both the login-date period and the year-and-month lookup
            // used below.
            IPeriodService vService = ServiceFactory.getService(typeof(IPeriodService)) as IPeriodService;

            // After Verify, only "月", "月+N" or "月-N" can reach this branch; empty and integer
            // codes are kept unchanged.
            if (!string.IsNullOrEmpty(_periodcode) && !ParamerUtil.StrIsInt(_periodcode))
            {
                bool isexitmounth = true;
                // A keyword named keymonth, matched case-insensitively, sets the base month. An
                // empty keymonth value, a missing keymonth, or a null or empty list all fall back
                // to the current period for the login date.
                if (keyWordsList != null && keyWordsList.Count > 0)
                {
                    foreach (ReportKeyWordsDataDTO keyword in keyWordsList)
                    {
                        // The loop does not stop at a match, so when several keymonth entries
                        // exist, the last one decides.
                        if (string.Equals(keyword.KeyName, "keymonth", StringComparison.OrdinalIgnoreCase))
                        {
                            isexitmounth = false;
                            if (string.IsNullOrEmpty(keyword.KeyValue))
                            {
                                keyMonthStr = vService.GetPeriodInfo(BusinessContext.Current.UserInfo.LoginDate).CurrentPeriod.ToString();
                            }
                            else
                            {
                                keyMonthStr = keyword.KeyValue.ToString();
                            }
                        }
                    }

                    if (isexitmounth)
                    {
                        keyMonthStr = vService.GetPeriodInfo(BusinessContext.Current.UserInfo.LoginDate).CurrentPeriod.ToString();
                    }
                }
                else
                {
                    keyMonthStr = vService.GetPeriodInfo(BusinessContext.Current.UserInfo.LoginDate).CurrentPeriod.ToString();
                }

                // After Verify, a one-character code can only be "月", so the base month itself is
                // the result, e.g. keymonth "7" gives PeriodCode "7".
                if (periodstr.Length == 1)
                {
                    _periodcode = keyMonthStr;
                    // Returns so the offset handling below is not run.
                    return;
                }
                else if (!string.IsNullOrEmpty(accountYear) && ParamerUtil.StrIsInt(accountYear))
                {
                    // Reached only for "月+N" or "月-N" with an integer account year. Otherwise
                    // PeriodCode keeps its relative text.
                    string[] vStrs = new string[2];
                    if (periodstr.Contains("+"))
                    {
                        // Splitting on '+' leaves the offset in the second piece, e.g. "月+2"
                        // becomes {"月","2"} and N is 2.
                        vStrs = periodstr.Split('+');
                        PeriodDTO period = new PeriodDTO();
                        // Loads the base period for the account year and base month into period
                        // through the ref argument.
                        vService.GetPeriodInfo(Convert.ToInt32(accountYear), Convert.ToInt32(keyMonthStr), ref period);
                        PeriodDTO nextPeriod = FormulaUtil.GetNextNumPeriodInfo(period, Convert.ToInt32(vStrs[1]));
                        // A null result means no period exists at that offset; it is reported as
                        // an error rather than left unresolved.
                        if (nextPeriod == null)
                        {
                            throw new Exception("程序员查看：公式中的会计期间不存在");
                        }
                        _periodcode = nextPeriod.CurrentPeriod.ToString();
                        return;
                    }
                    else
                    {
                        // Without '+', Verify guarantees a '-', so "月-3" splits into {"月","3"} and
                        // GetPreNumPeriodInfo receives 3.
                        vStrs = periodstr.Split('-');
                        PeriodDTO period = new PeriodDTO();
                        vService.GetPeriodInfo(Convert.ToInt32(accountYear), Convert.ToInt32(keyMonthStr), ref period);
                        PeriodDTO preNumPeriod = FormulaUtil.GetPreNumPeriodInfo(period, Convert.ToInt32(vStrs[1]));
                        if (preNumPeriod == null)
                        {
                            throw new Exception("程序员查看：公式中的会计期间不存在");
                        }
                        _periodcode = preNumPeriod.CurrentPeriod.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Resolves the code the same way as the first overload, but it always requires input,
        /// throws BusinessException, and also checks an integer code against the first period of
        /// the account year.
        /// </summary>
        public PeriodBase(string periodstr, List<ReportKeyWordsDataDTO> keyWordsList, string accountYear)
        {
            _periodcode = periodstr;
            // Forcing must-input means the empty-code shortcut in Verify does not apply for this
            // overload.
            _isMustInput = true;
            //参数验证
            if (!Verify())
            {
                throw new BusinessException("参数验证没通过");
            }

            string keyMonthStr = string.Empty;

            IPeriodService vService = ServiceFactory.getService(typeof(IPeriodService)) as IPeriodService;

            if (!string.IsNullOrEmpty(_periodcode) && !ParamerUtil.StrIsInt(_periodcode))
            {
                bool isexitmounth = true;
                if (keyWordsList != null && keyWordsList.Count > 0)
                {
                    foreach (ReportKeyWordsDataDTO keyword in keyWordsList)
                    {
                        if (string.Equals(keyword.KeyName, "keymonth", StringComparison.OrdinalIgnoreCase))
                        {
                            isexitmounth = false;
                            if (string.IsNullOrEmpty(keyword.KeyValue))
                            {
                                keyMonthStr = vService.GetPeriodInfo(BusinessContext.Current.UserInfo.LoginDate).CurrentPeriod.ToString();
                            }
                            else
                            {
                                keyMonthStr = keyword.KeyValue.ToString();
                            }
                        }
                    }

                    if (isexitmounth)
                    {
                        keyMonthStr = vService.GetPeriodInfo(BusinessContext.Current.UserInfo.LoginDate).CurrentPeriod.ToString();
                    }
                }
                else
                {
                    keyMonthStr = vService.GetPeriodInfo(BusinessContext.Current.UserInfo.LoginDate).CurrentPeriod.ToString();
                }

                // Unlike the other overloads there is no return here, but nothing else runs in
                // this branch, so the outcome is the same.
                if (periodstr.Length == 1)
                {
                    _periodcode = keyMonthStr;
                }
                else if (!string.IsNullOrEmpty(accountYear) && ParamerUtil.StrIsInt(accountYear))
                {
                    string[] vStrs = new string[2];
                    if (periodstr.Contains("+"))
                    {
                        vStrs = periodstr.Split('+');
                        PeriodDTO period = new PeriodDTO();
                        vService.GetPeriodInfo(Convert.ToInt32(accountYear), Convert.ToInt32(keyMonthStr), ref period);
                        PeriodDTO nextPeriod = FormulaUtil.GetNextNumPeriodInfo(period, Convert.ToInt32(vStrs[1]));
                        if (nextPeriod == null)
                        {
                            throw new BusinessException("公式中的会计期间不存在");
                        }
                        _periodcode = nextPeriod.CurrentPeriod.ToString();
                    }
                    else
                    {
                        vStrs = periodstr.Split('-');
                        PeriodDTO period = new PeriodDTO();
                        vService.GetPeriodInfo(Convert.ToInt32(accountYear), Convert.ToInt32(keyMonthStr), ref period);
                        PeriodDTO preNumPeriod = FormulaUtil.GetPreNumPeriodInfo(period, Convert.ToInt32(vStrs[1]));
                        if (preNumPeriod == null)
                        {
                            throw new BusinessException("公式中的会计期间不存在");
                        }
                        _periodcode = preNumPeriod.CurrentPeriod.ToString();
                    }
                }
            }
            else
            {
                // For an integer code with an integer account year, the code is compared with the
                // year's first period, e.g. first period 3 with code "2" throws, while code "3"
                // passes.
                if (accountYear != string.Empty && ParamerUtil.StrIsInt(accountYear) && ParamerUtil.StrIsInt(_periodcode))
                {
                    int lngAccYear;
                    // TryParse repeats the StrIsInt test on the year. lngAccYear is then reused to
                    // hold the period number for the comparison.
                    if (int.TryParse(accountYear, out lngAccYear))
                    {
                        var firstPeri = vService.GetFirstPeriodInfo(lngAccYear);
                        lngAccYear = int.Parse(_periodcode);
                        if (firstPeri.CurrentPeriod > lngAccYear)
                        {
                            throw new BusinessException("公式中的会计期间不存在");
                        }
                    }

                }
            }
        }


        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="periodstr">期间</param>
        /// <param name="keyWordsList">关键字列表</param>
        /// <param name="yearcount">年包装类</param>
        /// <param name="ismustinput">是否必输</param>
        public PeriodBase(string periodstr, List<ReportKeyWordsDataDTO> keyWordsList, AccountYearBase yearcount, bool ismustinput)
        {
            _periodcode = periodstr;
            _isMustInput = ismustinput;
            //参数验证
            if (!Verify())
            {
                throw new BusinessException("参数验证没通过");
            }

            //获取年
            string accountyear = yearcount.AccountYear;
            // The year is read from the AccountYearBase and may be overwritten below.
            string keyMonthStr = string.Empty;

            IPeriodService vService = ServiceFactory.getService(typeof(IPeriodService)) as IPeriodService;

            if (!string.IsNullOrEmpty(_periodcode) && !ParamerUtil.StrIsInt(_periodcode))
            {
                bool isexitmounth = true;
                if (keyWordsList != null && keyWordsList.Count > 0)
                {
                    foreach (ReportKeyWordsDataDTO keyword in keyWordsList)
                    {
                        if (string.Equals(keyword.KeyName, "keymonth", StringComparison.OrdinalIgnoreCase))
                        {
                            isexitmounth = false;
                            if (string.IsNullOrEmpty(keyword.KeyValue))
                            {
                                keyMonthStr = vService.GetPeriodInfo(BusinessContext.Current.UserInfo.LoginDate).CurrentPeriod.ToString();
                            }
                            else
                            {
                                keyMonthStr = keyword.KeyValue.ToString();
                            }
                        }
                    }

                    if (isexitmounth)
                    {
                        keyMonthStr = vService.GetPeriodInfo(BusinessContext.Current.UserInfo.LoginDate).CurrentPeriod.ToString();
                    }
                }
                else
                {
                    keyMonthStr = vService.GetPeriodInfo(BusinessContext.Current.UserInfo.LoginDate).CurrentPeriod.ToString();
                }
                if (periodstr.Length == 1)
                {
                    _periodcode = keyMonthStr;
                    return;
                }
                else if (!string.IsNullOrEmpty(accountyear) && ParamerUtil.StrIsInt(accountyear))
                {
                    string[] vStrs = new string[2];
                    if (periodstr.Contains("+"))
                    {
                        vStrs = periodstr.Split('+');

                        PeriodDTO period = new PeriodDTO();
                        vService.GetPeriodInfo(Convert.ToInt32(accountyear), Convert.ToInt32(keyMonthStr), ref period);
                        // Unlike the other overloads, this one checks that the ref lookup left
                        // period non-null before applying the offset.
                        if (period != null)
                        {
                            PeriodDTO nextPeriod = FormulaUtil.GetNextNumPeriodInfo(period, Convert.ToInt32(vStrs[1]));
                            if (nextPeriod == null)
                            {
                                throw new BusinessException("公式中的会计期间不存在");
                            }
                            // Both the period and its year are taken from the result, and the year
                            // is written into yearcount, so a caller sharing that object sees the
                            // year of the resolved period.
                            _periodcode = nextPeriod.CurrentPeriod.ToString();
                            //设置年
                            yearcount.AccountYear = nextPeriod.CurrentYear.ToString();
                        }
                        else
                        {
                            throw new BusinessException("公式中的会计期间不存在");
                        }

                        // Returns so the '-' branch is not reached.
                        return;
                    }
                    else
                    {
                        vStrs = periodstr.Split('-');
                        PeriodDTO period = new PeriodDTO();
                        vService.GetPeriodInfo(Convert.ToInt32(accountyear), Convert.ToInt32(keyMonthStr), ref period);
                        if (period != null)
                        {
                            PeriodDTO preNumPeriod = FormulaUtil.GetPreNumPeriodInfo(period, Convert.ToInt32(vStrs[1]));
                            if (preNumPeriod == null)
                            {
                                throw new BusinessException("公式中的会计期间不存在");
                            }
                            _periodcode = preNumPeriod.CurrentPeriod.ToString();
                            //设置年
                            yearcount.AccountYear = preNumPeriod.CurrentYear.ToString();
                        }
                        else
                        {
                            throw new BusinessException("公式中的会计期间不存在");
                        }
                    }
                }
            }
        }

        #endregion

        #region 成员函数
        /// <summary>
        /// 验证方法
        /// </summary>
        /// <returns>布尔类型</returns>
        public bool Verify()
        {
            // An empty code is valid only when input is optional.
            if (IsMustInput == false && _periodcode == string.Empty)
                return true;
            
            // Plain integers are accepted here without any range check.
            if (ParamerUtil.StrIsInt(_periodcode))
                return true;

            // The bare month marker stands for the base month.
            if (_periodcode == "月")
                return true;

            // For an offset form, the text before the sign must be exactly "月" and the text after
            // it an integer. When both signs appear, the split is on '+'.
            if (_periodcode.Contains("+") || _periodcode.Contains("-"))
            {
                string[] _periodStrs = _periodcode.Contains("+") ? _periodcode.Split(new char[] { '+' }) : _periodcode.Split(new char[] { '-' });
                if (_periodStrs[0] == "月" && ParamerUtil.StrIsInt(_periodStrs[1].ToString()))
                    return true;
            }

            // Anything else, such as "年" or "月*2", is rejected.
            return false;
        }
        /// <summary>
        /// sql中where条件
        /// </summary>
        /// <returns>where条件字符串</returns>
        public string SqlWhere()
        {
            // Returns a condition with a leading space, or an empty string when the period code is
            // empty.
            if (this.PeriodCode == string.Empty)
            {
                return string.Empty;
            }
            else if (this.PeriodCode == null || ParamerUtil.StrIsInt(this.PeriodCode))
            {
                // Integer codes are written unquoted, e.g. "5" gives " currentperiod=5".
                return " currentperiod=" + this.PeriodCode;
            }
            else
            {
                // Other text is quoted, with each single quote doubled, e.g. "a'b" gives "
                // currentperiod='a''b'".
                return " currentperiod='" + this.PeriodCode.Replace("'", "''") + "'";
            }
        }
        #endregion
    }
    #endregion
}
