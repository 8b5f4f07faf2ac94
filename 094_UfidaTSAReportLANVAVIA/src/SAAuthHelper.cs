/*
 * Static helpers for the sales reports. They cover a field-permission check for the current user,
 * a condition text for the login month, several account-option flags read through
 * IAccountOptionService, and two helpers that write and read column visibility as "code:0" or
 * "code:1" strings. Each option helper fetches its service from ServiceFactory on every call and
 * compares one option Value string. JoinAndFlags writes entries in the same format that
 * GetColumnDisplayDic parses.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.BAP.Util;
using Ufida.T.SA.DTO.Response;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SA.Interface;
using Ufida.T.SM.DTO.Response;
using Ufida.T.AA.DTO;
using Ufida.T.ST.Interface;
using Ufida.T.SA.DTO;
using Ufida.T.SA.DTO.Request;
using Ufida.T.AA.Interface.Readonly;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.WebControls;
using Ufida.T.SM.AccountInfo.DTO;



namespace Ufida.T.SA.Report.LANVAVIA
{
    class SAAuthHelper
    {
        /// <summary>
        /// 判断当前权限组是否有 最新成本、存货核算成本 权限
        /// </summary>
        /// <param name="businessCode">报表所在单据的businessCode</param>
        /// <param name="fieldCode">最新成本：LatestCost   ；    存货核算成本： InvSCost</param>
        /// <returns></returns>
        public static bool IsHaveLatestAndInvSCostGroupAuth(string businessCode, string fieldCode)
        {
            // Gets the current user's field permission codes for the business code. Returns true
            // at the first code equal to fieldCode, ignoring case and surrounding spaces, and
            // false when the list has no match or is empty.
            IFieldAuthService service = ServiceFactory.getService(typeof(IFieldAuthService)) as IFieldAuthService;
            List<string> authList = service.GetFieldAuth(GetCurrentUserId().ToString(), businessCode);
            foreach (string authCode in authList)
            {
                if (authCode.Trim().ToLower() == fieldCode.Trim().ToLower())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the logged-in user id as an object; callers turn it into text with ToString.
        /// </summary>
        protected static object GetCurrentUserId()
        {
            return LoginInfoHelper.GetUserID();
        }


        /// <summary>
        /// 获取本月   日期范围
        /// </summary>
        public static string GetThisMonth(string FieldName)
        {
            // The month comes from the login date stored in the session, not from the system
            // clock.
            UserSession session = SessionManager.getSession();
            UserInfo userInfo = (UserInfo)session["UserInfo"];
            DateTime dateNow = userInfo.LoginDate;
            string beginTime = "";
            string endTime = "";
            // Subtracting (Day - 1) days moves to the first of the month; for example, day 17
            // minus 16 days gives day 1.
            beginTime = dateNow.AddDays(1 - dateNow.Day).ToString("yyyy-MM-dd");
            DateTime nextMonth = dateNow.AddMonths(1);
            // Going one month ahead and then back by that month's day number lands on the last day
            // of the login month. For example, from the 31st of a month followed by a 30-day
            // month, AddMonths clamps to the 30th, and minus 30 days gives the 31st again.
            // 23:59:59 is then added to the time of day before formatting.
            endTime = nextMonth.AddDays(-nextMonth.Day).AddHours(23).AddMinutes(59).AddSeconds(59).ToString("yyyy-MM-dd HH:mm:ss");
            if ((beginTime == "") && (endTime == ""))
            {
                return "";
            }
            else
                if ((beginTime != "") && (endTime == ""))
                {

                    return string.Format("{0}>='{1}'", FieldName, beginTime);
                }
                else
                    if ((beginTime == "") && (endTime != ""))
                    {

                        return string.Format("{0}<='{1}'", FieldName, endTime);
                    }
                    else
                    {
                        // FieldName is inserted as given, and both bounds are quoted, in the form
                        // F>='begin' AND F<='end'.
                        return string.Format("{0}>='{1}' AND {0}<='{2}'", FieldName, beginTime, endTime);
                    }
        }


        public static bool IsInvoiceAccount()
        {
            IAccountOptionService service = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            AccInformationDTO item = service.GetAccountInfo("", "SAAccount");
            // True only when the option value is exactly "1".
            if (item.Value == "1")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 是否衅业模式
        /// </summary>
        /// <returns></returns>
        public static bool IsMember()
        {

            IAccountOptionService service = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            AccInformationDTO item = service.GetAccountInfo("SM", "Member");
            if (item.Value == "1")
            {
                return true;
            }
            return false;
        }


        //是否启用多币种
        public static bool IsMultiCurrency()
        {
            IAccountOptionService service = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            AccInformationDTO amountOption = service.GetAccountInfo("UA", "IsMultiCurrency");
            // Any value other than "0" counts as enabled, including an empty value.
            if (amountOption.Value == "0")
            {
                return false;
            }
            return true;
        }

        public static bool HaveUsedMultiUnit()
        {
            IAccountOptionService service = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            AccInformationDTO amountOption = service.GetAccountInfo("UA", "HaveUsedMultiUnit");
            // As with IsMultiCurrency, any value other than "0" gives true.
            if (amountOption.Value == "0")
            {
                return false;
            }
            return true;
        }


        /// <summary>
        /// 判断账套选项中，是否启用销售工作流
        /// </summary>
        /// <returns></returns>
        public static bool IsSAWorkFlow()
        {
            IAccountOptionService service = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            AccInformationDTO item = service.GetAccountInfo("SA", "SAWorkflow");
            if (item.Value == "0")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断账套中采购是否启用工作流
        /// </summary>
        /// <returns></returns>
        public static bool IsPUWorkFlow()
        {
            IAccountOptionService service = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            AccInformationDTO puData = service.GetAccountInfo("PU", "PUWorkflow");
            if (puData.Value == "0")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 判断是否标准IERP套装
        /// </summary>
        /// <returns></returns>
        public static bool IsStdIERP()
        {
            IAccountOptionService service = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            AccInformationDTO puData = service.GetAccountInfo("SM", "StdIERP");
            // True only when the option value is exactly "1".
            if (puData.Value == "1")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 生成报表列名,添加code:0 .显示的字段用code：1表示
        /// </summary>
        /// <param name="cols"></param>
        /// <param name="fieldCodes"></param>
        /// <param name="flags"></param>
        public static void JoinAndFlags(ref IList<string> cols, string fieldCodes, params bool[] flags)
        {
            //根据flags得到 0/1字符串
            bool result = true;
            // All flags must be true for the mark to be "1". With no flags at all, the fold stays
            // true and the mark is "1".
            string str = "";
            foreach (bool flag in flags)
            {
                result = result && flag;
            }
            if (result)
            {
                str = "1";
            }
            else
            {
                str = "0";
            }

            // fieldCodes may mix ';', ',' and ':' separators. Each piece is trimmed and added with
            // the same mark; for example, "A; B" with flags (true, false) adds "A:0" and "B:0".
            // Empty pieces, such as those from a trailing separator, are added too, as ":0" or
            // ":1".
            string[] splitted = fieldCodes.Split(new char[] { ';', ',', ':' });
            foreach (string item in splitted)
            {
                string fieldCode = item.Trim();
                //生成列名
                if (string.IsNullOrEmpty(str) == false)
                {
                    cols.Add(fieldCode + ":" + str);
                }
            }
        }
        //根据报表中模板中列显示得到原先的列
        public static Dictionary<string, bool> GetColumnDisplayDic(IList<string> oldColumns)
        {
            // Maps each column code to true unless its mark is "0". The first entry for a code
            // wins and later duplicates are ignored. An entry without a separator has no split[1]
            // and throws IndexOutOfRangeException.
            Dictionary<string, bool> hiddenColumns = new Dictionary<string, bool>();
            string[] split;
            foreach (string item in oldColumns)
            {
                split = item.Split(new char[] { ',', ';', ':' });

                if (!hiddenColumns.ContainsKey(split[0]))
                {
                    if (split[1] == "0")
                    {
                        hiddenColumns.Add(split[0], false);
                    }
                    else
                    {
                        hiddenColumns.Add(split[0], true);
                    }
                }
            }
            return hiddenColumns;
        }
    }

}
