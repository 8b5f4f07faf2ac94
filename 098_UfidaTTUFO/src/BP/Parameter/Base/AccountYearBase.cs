/*
 * Year parameter that accepts a plain year, the token 年, or 年+N and 年-N, and resolves it to a
 * concrete year string in the constructor. Validation runs on the raw text first. For non-numeric
 * text, the base year comes from a keyyear report keyword when one is present, otherwise from the
 * period service for the user's login date, and the offset is then applied. SqlWhere then filters
 * on that year.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.SqlClient;
using Ufida.T.TUFO.Interface;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Offer;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Security;
using Ufida.T.EAP.MDP.CommonModel;
using Ufida.T.TUFO.BP.Companent.BaseInfo;
using Ufida.T.TUFO.BP.Common;
using Ufida.T.BAP.Base;


namespace Ufida.T.TUFO.BP.Parameter.Base
{
    /// <summary>
    /// 帐期年份
    /// </summary>
    public class AccountYearBase : IParameter
    {
        private string _accountyear;

        /// <summary>
        /// 参数 
        /// </summary>
        public string AccountYear
        {
            get { return _accountyear; }
            set { _accountyear = value; }
        }

        /// <summary>
        /// 参数1：年份       
        /// 年 - 1：上年
        /// 年份: 年份
        /// 年+年：当前年的后几年。例如：当前2011年，年+2年的年份为2013
        /// </summary>
        /// <param name="stryear"></param>
        public AccountYearBase(string stryear, List<Ufida.T.EAP.FormReport.DTO.ReportKeyWordsDataDTO> keyWordsList)
        {
            // Holds the raw expression until resolution below replaces it; a plain integer is kept
            // unchanged.
            _accountyear = stryear;

            // Validates the raw text, so anything outside the four accepted forms throws before
            // any service call.
            if (!Verify())
            {
                throw new Exception("程序员查看：参数验证没通过");
            }
            string currentstryear = string.Empty;
            // The period service is fetched even when the year is already an integer, although it
            // is used only in the non-integer branch.
            Ufida.T.SM.PeriodSetting.Interface.IPeriodService iperiodservice = Ufida.T.EAP.Aop.ServiceFactory.getService<Ufida.T.SM.PeriodSetting.Interface.IPeriodService>() as Ufida.T.SM.PeriodSetting.Interface.IPeriodService;
            if (!Ufida.T.TUFO.BP.Common.ParamerUtil.StrIsInt(_accountyear))
            {
                //参数自动取当期
                bool isNoKeyYear = true;
                if (keyWordsList != null && keyWordsList.Count > 0)
                {
                    foreach (Ufida.T.EAP.FormReport.DTO.ReportKeyWordsDataDTO groupText in keyWordsList)
                    {
                        // The match ignores case, and if several keyyear entries exist, the last
                        // one wins.
                        if (string.Equals(groupText.KeyName, "keyyear", StringComparison.OrdinalIgnoreCase))
                        {
                            isNoKeyYear = false;
                            if (string.IsNullOrEmpty(groupText.KeyValue))
                            {
                                // A keyyear keyword with an empty value falls back to the current
                                // year from the period service for the login date.
                                int tempyear = iperiodservice.GetPeriodInfo(BusinessContext.Current.UserInfo.LoginDate).CurrentYear;
                                currentstryear = tempyear.ToString();
                            }
                            else
                            {
                                // A non-empty keyword value is used as given; if it is not
                                // numeric, the Convert.ToInt32 calls below throw FormatException.
                                currentstryear = groupText.KeyValue;
                            }
                        }
                    }
                }

                // Covers both a null or empty list and a list with no keyyear entry.
                if (isNoKeyYear)
                {
                    int tempyear = iperiodservice.GetPeriodInfo(BusinessContext.Current.UserInfo.LoginDate).CurrentYear;
                    currentstryear = tempyear.ToString();
                }

                // A non-integer text of length 1 that passed Verify can only be 年, so the base
                // year is used without offset.
                if (stryear.Length == 1)//参数只包括“年”时，年份取当前登录会计年
                {
                    _accountyear = currentstryear;
                    return;
                }
                else
                {
                    string[] strs = new string[2];
                    // The '+' check comes first, matching Verify, so the operator found here is
                    // the one Verify accepted.
                    if (stryear.Contains("+"))
                    {
                        strs = stryear.Split('+');
                        // With a base year Y, "年+2" splits into 年 and 2 and yields Y+2.
                        _accountyear = ((Convert.ToInt32(currentstryear)) + (Convert.ToInt32(strs[1]))).ToString();
                        return;
                    }
                    else
                    {
                        strs = stryear.Split('-');
                        // With a base year Y, "年-1" yields Y-1; no return is needed because this
                        // is the constructor's last step.
                        _accountyear = ((Convert.ToInt32(currentstryear)) - (Convert.ToInt32(strs[1]))).ToString();
                    }
                }
            }
        }

        /// <summary>
        /// 参数验证
        /// </summary>
        /// <returns></returns>
        public bool Verify()
        {
            //年
            if (Ufida.T.TUFO.BP.Common.ParamerUtil.StrIsInt(_accountyear))
            {
                return true;
            }
            // Only the exact text 年 is accepted here; surrounding spaces fail.
            if (_accountyear == "年")
            {
                return true;
            }
            else
            {
                if (_accountyear.Contains("+") || _accountyear.Contains("-"))
                {
                    // Splits on '+' when present, else on '-'; the first part must be exactly 年
                    // and the second an integer, so "年+2" passes while "年+" or "x+2" fail.
                    string[] strs = _accountyear.Contains("+") ? _accountyear.Split('+') : _accountyear.Split('-');
                    if (strs[0] == "年" && Ufida.T.TUFO.BP.Common.ParamerUtil.StrIsInt(strs[1].ToString()))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        public string SqlWhere()
        {
            if (AccountYear == string.Empty)
            {
                return string.Empty;
            }
            // Single quotes in the year are doubled before the value is embedded in the quoted
            // literal.
            return " year='" + AccountYear.Replace("'", "''") + "'";

        }
    }

}
