/*
 * Builds pieces of SQL text for the sales reports, and reads the account options, session login
 * data and search plans that decide which pieces apply. Most members are static and return strings
 * that callers put together. Condition fragments from GetAuthSql, GetLevelSql or the date helpers
 * go through JoinAnd or AppendWhere, select-list fragments come from GetGroupLevelField and
 * SqlCategoryOfFree, and join text comes from JoinLeftTable or SetJoin. Text from query strings,
 * search plans or id lists that this class quotes itself first passes through EscapeSqlValue or
 * EscapeSqlInList, while field, table and report names are pasted in as given. The class keeps no
 * fields, and methods that need a platform service fetch it from ServiceFactory on each call.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.BAP.Util;
using Ufida.T.SM.Interface;
using System.Collections.Specialized;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.BAP.Base;
using System.Data;
using Ufida.T.EAP.Query.Interface;
using Ufida.T.EAP.Aop;
using System.Text.RegularExpressions;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.Context;
using Ufida.T.EAP.LANVAVIA;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.EAP.DataStruct;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.SM.PeriodSetting.Interface;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using System.Web;
using Ufida.T.ST.Interface;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.EAP.Privilege.Interface;

namespace Ufida.T.SA.Report.Service
{
    public class SASqlHelper
    {
        /// <summary>
        /// Returns the logged-in user's id as an object; IsHaveFieldAuth turns it into text with
        /// ToString before asking for that user's field rights.
        /// </summary>
        protected static object GetCurrentUserId()
        {
            return LoginInfoHelper.GetUserID();
        }

        /// <summary>
        /// Doubles each single quote so the value can sit between quotes in SQL text, e.g. a'b
        /// becomes a''b; null is returned as null.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        /// <summary>
        /// Rebuilds a comma-separated value list so that each item becomes a literal usable inside
        /// an IN (...) body; null or empty input is returned unchanged.
        /// </summary>
        private static string EscapeSqlInList(string values)
        {
            if (string.IsNullOrEmpty(values))
            {
                return values;
            }
            List<string> result = new List<string>();
            foreach (string raw in values.Split(','))
            {
                string item = raw.Trim();
                long number;
                // Items already wrapped in quotes are unwrapped and their doubled quotes undone,
                // so they are not escaped twice: 'a''b' becomes a'b here and is written back as
                // 'a''b' below.
                if (item.Length >= 2 && item.StartsWith("'") && item.EndsWith("'"))
                {
                    item = item.Substring(1, item.Length - 2).Replace("''", "'");
                }
                else if (long.TryParse(item, out number))
                {
                    // Unquoted whole numbers that fit a long are written bare in their parsed
                    // form, so " 007 " becomes 7; anything else, including the empty item that
                    // ",," produces, falls through and is quoted.
                    result.Add(number.ToString());
                    continue;
                }
                result.Add("'" + EscapeSqlValue(item) + "'");
            }
            // Example: the input "'x', 12 ,y" yields "'x',12,'y'".
            return string.Join(",", result.ToArray());
        }
        /// <summary>
        /// 获取本月日期SQL
        /// </summary>
        /// <param name="FieldName"></param>
        /// <returns></returns>
        public static string GetThisMonth(string FieldName)
        {
            // The month is taken from the session user's login date, not from the machine clock;
            // the session must hold a UserInfo under "UserInfo".
            UserSession userSession = SessionManager.getSession();
            UserInfo userInfo = (UserInfo)userSession["UserInfo"];
            DateTime businessDate = userInfo.LoginDate;
            string beginDate = "";
            string endDate = "";
            // Going back Day-1 days lands on the first of the login month.
            beginDate = businessDate.AddDays(1 - businessDate.Day).ToString("yyyy-MM-dd");
            // One month forward, then back by that later date's day number, gives the last day of
            // the login month; e.g. a login on the 15th of a 30-day month goes to the 15th of the
            // next month, minus 15 days is the 30th, and the time is set to 23:59:59 so the whole
            // last day is included. A login on the 31st still works, because AddMonths clamps to
            // the next month's last day.
            endDate = businessDate.AddMonths(1).AddDays(-businessDate.AddMonths(1).Day).AddHours(23).AddMinutes(59).AddSeconds(59).ToString("yyyy-MM-dd HH:mm:ss");
            if (beginDate == "" && endDate == "")
            {
                return "";
            }
            if (beginDate != "" && endDate == "")
            {
                return String.Format("{0}>='{1}'", FieldName, beginDate);
            }
            if (beginDate == "" && endDate != "")
            {
                return String.Format("{0}<='{1}'", FieldName, endDate);
            }
            // The result reads F>='first' AND F<='last 23:59:59', with FieldName pasted in
            // unquoted.
            return String.Format("{0}>='{1}' AND {0}<='{2}'", FieldName, beginDate, endDate);
        }
        /// <summary>
        /// 穿透条件
        /// </summary>
        /// <param name="reportName"></param>
        /// <param name="QueryString"></param>
        /// <param name="levelNameCollection"></param>
        /// <returns></returns>
        public static string GetLevelSql(string reportName, NameValueCollection QueryString, IList<string> levelNameCollection)
        {
            // Each requested level name adds one fragment and unknown names add nothing; the
            // fragments are joined with nothing in between, so each one returned by
            // ReportSqlBuilder.GetLevelSql must carry its own connector.
            StringBuilder sql = new StringBuilder();
            foreach (string levelName in levelNameCollection)
            {
                // The drill-through value arrives URL-encoded in the query string and is decoded
                // before it is used.
                string levelKey = HttpUtility.UrlDecode(QueryString[levelName]);
                // The three partner-class spellings share this branch; the report name picks which
                // customer alias gets the filter, and the sales order customer is the default.
                if (levelName == "idPartnerClass" || levelName == "partnerClassID" || levelName == "IDCustomerClass")
                {
                    string fieldCode = "";
                    if (reportName == "SA_SaleDeliverySumRpt" || reportName == "SA_SaleDeliveryExecuteRpt")
                    {
                        fieldCode = "SaleDelivery_Customer.idPartnerClass";
                    }
                    else if (reportName == "SA_SaleDispatchBilledExecuteRpt")
                    {
                        fieldCode = "RDRecord_Customer.idpartnerclass";
                    }
                    else
                    {
                        fieldCode = "SaleOrder_Customer.idPartnerClass";
                    }
                    sql.Append(Ufida.T.BAP.Util.ReportSqlBuilder.GetLevelSql(levelKey, "AA_parentPartnerClass", fieldCode));
                }
                // Inventory class filters the same inventory column for every report.
                if (levelName == "inventoryClassID")
                {
                    sql.Append(Ufida.T.BAP.Util.ReportSqlBuilder.GetLevelSql(levelKey, "AA_parentInventoryClass", "Inventory.idInventoryClass"));
                }

                // Department defaults to the sales delivery column; only the order sum report and
                // the dispatch billed report use other columns.
                if (levelName == "departmentID")
                {
                    string fieldCode = "";
                    if (reportName == "SA_SaleOrderSumRpt")
                    {
                        fieldCode = "SaleOrder.iddepartment";
                    }
                    else if (reportName == "SA_SaleDispatchBilledExecuteRpt")
                    {
                        fieldCode = "RDRecord_Department.id";
                    }
                    else
                    {
                        fieldCode = "SaleDelivery.iddepartment";
                    }
                    sql.Append(Ufida.T.BAP.Util.ReportSqlBuilder.GetLevelSql(levelKey, "AA_parentDepartment", fieldCode));
                }
                // District follows the same report split as partner class, but uses the district
                // columns.
                if (levelName == "districtID")
                {
                    string fieldCode = "";
                    if (reportName == "SA_SaleDeliverySumRpt" || reportName == "SA_SaleDeliveryExecuteRpt")
                    {
                        fieldCode = "SaleDelivery_Customer.iddistrict";
                    }
                    else if (reportName == "SA_SaleDispatchBilledExecuteRpt")
                    {
                        fieldCode = "RDRecord_Customer_District.id";
                    }
                    else
                    {
                        fieldCode = "SaleOrder_Customer.iddistrict";
                    }
                    sql.Append(Ufida.T.BAP.Util.ReportSqlBuilder.GetLevelSql(levelKey, "AA_ParentDistrict", fieldCode));
                }
            }
            return sql.ToString();

        }
        /// <summary>
        /// 根据数组拼接权限sql
        /// </summary>
        /// <param name="authCodes">权限码:字段[:true]，第三段为true时为IN，否则空值也视为有权限</param>
        /// <returns></returns>
        public static string GetAuthSql(params string[] authCodes)
        {
            // The row-authority helper is fetched once, then asked once for each code.
            IAuthHelper authHelper = ServiceFactory.getService(typeof(IAuthHelper)) as IAuthHelper;
            StringBuilder sb = new StringBuilder();
            int j = 0;
            foreach (string authCode in authCodes)
            {
                j++;
                // Each code has the form authority:field[:flag]. A third part equal to "true", in
                // any case, gives a strict IN; any other third part, or none, also lets rows whose
                // field is null through.
                string[] args = authCode.Split(':');
                sb.Append("(");
                if (args.Length > 2)
                {
                    if (args[2].ToLower() == "true")
                    {
                        // Strict form: only rows whose field value is in the allowed set pass, so
                        // rows with a null field drop out.
                        sb.Append(args[1] + " in ( " + authHelper.GetRowAuth(args[0]) + ")");
                    }
                    else
                    {
                        // Lenient form: a null field is swapped for a constant key, and that same
                        // constant is unioned into the allowed set, so rows without a value still
                        // match. Because the GetRowAuth text follows "union all" here and sits
                        // inside "in ( )" above, it has to be a single-column select.
                        sb.Append("isnull(" + args[1] + ",'00000000-0000-0000-0000-000000000000')");
                        sb.Append(" in (select '00000000-0000-0000-0000-000000000000' union all " + authHelper.GetRowAuth(args[0]) + ")");
                    }

                }
                else
                {
                    sb.Append("isnull(" + args[1] + ",'00000000-0000-0000-0000-000000000000')");
                    sb.Append(" in (select '00000000-0000-0000-0000-000000000000' union all " + authHelper.GetRowAuth(args[0]) + ")");
                }

                sb.Append(")");
                // j counts the codes handled so far, so " and " goes only between parts; e.g.
                // ("A:t.x:true","B:t.y") gives "(t.x in ( ...)) and (isnull(t.y,...) in (select
                // ... union all ...))". With no codes the result is empty.
                if (j < authCodes.Length)
                {
                    sb.Append(" and ");
                }

            }
            return sb.ToString();
        }

        public static string GetDataAuthSql(string userId, Dictionary<string, string> dtoName)
        {
            // Hands the user id and the entity-name map straight to the row-authority service and
            // returns its text unchanged.
            IHoldRowAuthService holdRowAuthService = ServiceFactory.getService(typeof(IHoldRowAuthService)) as IHoldRowAuthService;
            return holdRowAuthService.GetDataAuth(userId, dtoName);
        }

        /// <summary>
        /// 多个条件合并为一个Where条件
        /// </summary>
        /// <param name="sqlWheres">条件段组合，空段被忽略</param>
        /// <returns></returns>
        public static string JoinAnd(params string[] sqlWheres)
        {
            StringBuilder sb = new StringBuilder();
            // Example: JoinAnd("a", "", null, "b") yields "(a) and (b)". When every part is null
            // or empty the result is empty, so callers can test it before writing a where.
            foreach (string sql in sqlWheres)
            {
                if (!string.IsNullOrEmpty(sql))
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(" and ");
                    }
                    sb.Append("(");
                    sb.Append(sql);
                    sb.Append(")");
                }
            }
            return sb.ToString();

        }
        /// <summary>
        /// 多个bool进行and后，把字段和结果值添加到列表中
        /// </summary>
        /// <param name="fieldCodes">添加的字段</param>
        /// <param name="flags">需要判断的bool类型</param>
        public static void JoinAndFlags(ref IList<string> cols, string fieldCodes, params bool[] flags)
        {
            // flag starts true, so a call with no flags counts as "1"; once one flag is false the
            // loop stops and the value becomes "0".
            bool flag = true;
            string value = "";
            foreach (bool p in flags)
            {
                if (flag == false)
                {
                    break;
                }
                flag = flag && p;
            }

            if (flag == true)
            {
                value = "1";
            }
            else
            {
                value = "0";
            }
            // Field names may be separated by comma, semicolon or colon, and each trimmed name is
            // added as name:1 or name:0; e.g. ("a; b", true, false) adds "a:0" and "b:0". An empty
            // segment, as in "a,,b", adds ":0".
            string[] codes = fieldCodes.Split(new char[]{',', ';', ':'});
            foreach(string code in codes)
            {
                string field = code.Trim();
                if(!string.IsNullOrEmpty(value))
                {
                    cols.Add(field + ":" + value);
                }
            }
        }
        /// <summary>
        /// 添加Where条件
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="whereOql"></param>
        public static void AppendWhere(ref StringBuilder sb,string whereOql)
        {
            // The keyword is written only when there is condition text, so an empty condition
            // leaves the builder as it was; the builder must not already hold its own where.
            if(!string.IsNullOrEmpty(whereOql))
            {
                sb.Append("\n where \n");
                sb.Append(whereOql);
            }

        }
        /// <summary>
        /// 添加Orby
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="orderBy"></param>
        public static void AppendOrderBy(ref StringBuilder sb, string orderBy)
        {
            // The text is appended as given, so it must bring its own leading space and "order by"
            // keyword.
            if (!string.IsNullOrEmpty(orderBy))
            {
                sb.Append(orderBy);
            }
        }
        /// <summary>
        /// Builds the start of a select list for the group-level tree columns; every piece ends
        /// with a comma, so the caller has to add more columns after it.
        /// </summary>
        public static string GetGroupLevelField(Dictionary<string, string> dict, bool isUnionGroup)
        {
            StringBuilder result = new StringBuilder();
            // eap_detailuniqueid is 1 for the plain query and 0 for the union-group query, so rows
            // from the two queries can be told apart.
            if (isUnionGroup == false)
            {
                result.Append("1  AS eap_detailuniqueid,");
            }
            else
            {
                result.Append("0 as eap_detailuniqueid,");
            }
            // The four level flags must all be present in dict, because the Dictionary indexer
            // throws on a missing key, and each counts only when it is exactly "true" with that
            // case.
            if (dict["isDepartment"] == "true")
            {
                // The plain query marks every row as an end node with a constant 1; the
                // union-group query reads the parent node's isendNode and uses 1 when there is no
                // parent.
                if (isUnionGroup == false)
                {
                    result.Append("1 eap_isend_Department,SaleDelivery_Department.id AS departmentID,SaleDelivery_Department.IDParent parentDepartmentID,");
                }
                else
                {
                    result.Append("isNULL(SaleDelivery_Department_ParentDepartment.isendNode,1) eap_isend_Department,SaleDelivery_Department.id AS departmentID,SaleDelivery_Department.IDParent parentDepartmentID,");

                }
            }
            if (dict["isPartnerClass"] == "true")
            {
                if (isUnionGroup == false)
                {
                    result.Append("1 eap_isend_PartnerClass,SaleDelivery_Customer_PartnerClass.id partnerClassID,SaleDelivery_Customer_PartnerClass.IDParent parentPartnerClassID,");
                }
                else
                {
                    result.Append("isNULL(SaleDelivery_Customer_PartnerClass_ParentPartnerClass.isendNode,1) eap_isend_PartnerClass,SaleDelivery_Customer_PartnerClass.id idPartnerClass,SaleDelivery_Customer_PartnerClass.IDParent parentPartnerClassID,");
                }
            }
            if (dict["isDistrict"] == "true")
            {
                if (isUnionGroup == false)
                {
                    result.Append("1 eap_isend_District,SaleDelivery_Customer_District.id AS districtID,SaleDelivery_Customer_District.IDParent AS parentDistrictID,");
                }
                else
                {
                    result.Append("isNULL(SaleDelivery_Customer_District_ParentDistrict.isendNode,1) eap_isend_District,SaleDelivery_Customer_District.id AS districtID,SaleDelivery_Customer_District.IDParent AS parentDistrictID,");
                }
            }
            //存货分类
            if (dict["isInventoryClass"] == "true")
            {
                if (isUnionGroup == false)
                {
                    result.Append("1 eap_isend_InventoryClass,Inventory_InventoryClass.id inventoryClassID,Inventory_InventoryClass.IDParent AS parentInventoryClassID,");
                }
                else
                {
                    result.Append("isNULL(Inventory_InventoryClass_ParentInventoryClass.isendNode,1) eap_isend_InventoryClass,Inventory_InventoryClass.id inventoryClassID,Inventory_InventoryClass.IDParent AS parentInventoryClassID,");
                }
            }
            return result.ToString();
        }
        /// <summary>
        /// 拼接基表
        /// </summary>
        /// <param name="leftKey"></param>
        /// <param name="rightTable"></param>
        /// <param name="rightKey"></param>
        /// <returns></returns>
        public static string JoinLeftTable(string leftKey, string rightTable, string rightKey)
        {
            // Example: JoinLeftTable("a.id", "T b", "b.id") gives a line break followed by " left
            // join T b on a.id=b.id"; rightTable may carry its alias.
            string result = "\n left join " + rightTable + " on " + leftKey + "=" + rightKey;
            return result;
        }
        /// <summary>
        /// 拼接业务ID的where
        /// </summary>
        /// <param name="Ids">stockID之类的ID</param>
        public static string JoinCmdWhere(IList<string> Ids)
        {
            //单据ID来自于一个查询结果的单据ID列
            if (Ids == null || Ids.Count == 0)
            {
                // A null or empty list gives an empty string, so the caller must check for it
                // before writing the column name that the fragment follows.
                return "";
            }
            else
            {
                StringBuilder cmdWhere = new StringBuilder();
                cmdWhere.Append(" in (");
                int index = 0;
                int maxIndex = Ids.Count;
                // Example: ids "1" and "a'b" give " in ('1','a''b')"; the last id closes the list
                // instead of adding a comma.
                foreach (string id in Ids)
                {
                    index++;
                    cmdWhere.Append("'");
                    cmdWhere.Append(EscapeSqlValue(id));
                    cmdWhere.Append("'");
                    if (index == maxIndex)
                    {
                        cmdWhere.Append(")");
                    }
                    else
                    {
                        cmdWhere.Append(",");
                    }
                }
                return cmdWhere.ToString();
            }
        }
        /// <summary>
        /// Splits the command text around a {...} placeholder. Part 0 is the text before it and
        /// part 2 the text after it, so cmdText needs one pair of braces or the single-id path
        /// fails on the index.
        /// </summary>
        public static string JoinCmdWhere(string cmdText, IList<string> Ids)
        {
            //单据ID来自于一个查询结果的单据ID列
            if (Ids == null || Ids.Count == 0)
            {
                return "";
            }
            else
            {
                StringBuilder cmdWhere = new StringBuilder();
                string[] sql = cmdText.Split(new char[] { '{', '}' });
                cmdWhere.Append(sql[0]);
                // A single id uses equality: "t.id{0} and x=1" with id 5 gives "t.id='5' and x=1".
                if (Ids.Count == 1)
                {
                    cmdWhere.Append("='");
                    cmdWhere.Append(EscapeSqlValue(Ids[0]));
                    cmdWhere.Append("'");
                    cmdWhere.Append(sql[2]);
                    return cmdWhere.ToString();
                }
                // With several ids, an IN list of escaped ids follows part 0.
                cmdWhere.Append(" in (");
                int index = 0;
                int maxIndex = Ids.Count;
                foreach (string id in Ids)
                {

                    index++;
                    cmdWhere.Append("'");
                    cmdWhere.Append(EscapeSqlValue(id));
                    cmdWhere.Append("'");
                    if (index == maxIndex)
                    {
                        cmdWhere.Append(")");
                    }
                    else
                    {
                        cmdWhere.Append(",");
                    }

                }
                cmdWhere.Append(")");

                return cmdWhere.ToString();
            }
        }
        /// <summary>
        /// 转换List
        /// </summary>
        /// <param name="table"></param>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        public static IList<string> ConvertList(UFTable table, string fieldName)
        {
            // The dictionary drops repeated values, compared as case-sensitive text; DBNull cells
            // become empty strings through ToString.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            string id;
            foreach (DataRow row in table.DataTable.Rows)
            {
                // fieldName must name a column of the table, or the row indexer throws.
                id = row[fieldName].ToString();
                dic[id] = id;
            }
            IList<string> result = new List<string>();
            foreach (string id1 in dic.Values)
            {
                result.Add(id1);
            }
            dic = null;
            return result;
        }
        /// <summary>
        /// 暂时用到判断类型 
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool HasValue(string value, string values)
        {
            // Case-insensitive exact match against a list split on colon, comma or semicolon.
            // Items are not trimmed, so "b" is found in "a,b" but not in "a, b".
            bool result = false;
            string[] array = values.Split(new char[] { ':', ',', ';' });
            foreach (string a in array)
            {
                if (value.ToLower() == a.ToLower())
                {
                    result = true;
                    break;
                }
            }
            return result;
        }
        /// <summary>
        /// 销售发票参数获取
        /// </summary>
        /// <returns></returns>
        public static bool IsInvoiceAccount()
        {
            // Reads the sales invoice option with an empty category; only "1" counts as enabled,
            // and any other value gives false.
            IAccountOptionService AccountOption = ServiceFactory.getService(typeof(IAccountOptionService)) as
                IAccountOptionService;
            SM.AccountInfo.DTO.AccInformationDTO dtoInfo = AccountOption.GetAccountInfo("",
                "SAAccount");

            // 销售发票参数：0 已取消  1：已启用
            if (dtoInfo.Value == "1")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 采购发票参数获取
        /// </summary>
        /// <returns></returns>
        public static bool IsPUInvoiceAccount()
        {
            // Applies the same "only 1 enables" rule to the purchase invoice option.
            IAccountOptionService AccountOption = ServiceFactory.getService(typeof(IAccountOptionService)) as
                IAccountOptionService;
            SM.AccountInfo.DTO.AccInformationDTO dtoInfo = AccountOption.GetAccountInfo("",
                "PUAccount");

            // 采购发票参数：0 已取消  1：已启用
            if (dtoInfo.Value == "1")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 存货分类启用
        /// </summary>
        /// <returns></returns>
        public static bool IsInventoryClass()
        {
            // The test is reversed here: only "0" disables, so any other value, including an
            // unexpected one, counts as enabled.
            IAccountOptionService AccountOption = ServiceFactory.getService(typeof(IAccountOptionService)) as
                IAccountOptionService;
            SM.AccountInfo.DTO.AccInformationDTO dtoInfo = AccountOption.GetAccountInfo("UA",
                "IsInventoryClass");
            // 0 已取消  1：已启用
            if (dtoInfo.Value == "0")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 客户分类启用
        /// </summary>
        /// <returns></returns>
        public static bool IsPartnerClass()
        {
            // Uses the same "only 0 disables" rule as IsInventoryClass, for customer classes.
            IAccountOptionService AccountOption = ServiceFactory.getService(typeof(IAccountOptionService)) as
                IAccountOptionService;
            SM.AccountInfo.DTO.AccInformationDTO dtoInfo = AccountOption.GetAccountInfo("UA",
                "IsPartnerClass");

            // 0 已取消  1：已启用
            if (dtoInfo.Value == "0")
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 是否启用多币种，1启用，0不启用
        /// </summary>
        /// <returns></returns>
        public static bool IsMultiCurrency()
        {
            // Uses the same "only 0 disables" rule, for the multi-currency option.
            IAccountOptionService AccountOption = ServiceFactory.getService(typeof(IAccountOptionService)) as
                IAccountOptionService;
            SM.AccountInfo.DTO.AccInformationDTO dtoInfo = AccountOption.GetAccountInfo("UA",
                "IsMultiCurrency");

            // 0 已取消  1：已启用
            if (dtoInfo.Value == "0")
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 是否启用多档计量单位，1是，0否
        /// </summary>
        /// <returns></returns>
        public static bool HaveUsedMultiUnit()
        {
            // Uses the same "only 0 disables" rule, for the multiple measuring units option.
            IAccountOptionService AccountOption = ServiceFactory.getService(typeof(IAccountOptionService)) as
                IAccountOptionService;
            SM.AccountInfo.DTO.AccInformationDTO dtoInfo = AccountOption.GetAccountInfo("UA",
                "HaveUsedMultiUnit");

            // 0 已取消  1：已启用
            if (dtoInfo.Value == "0")
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 销售工作流参数获取
        /// </summary>
        /// <returns></returns>
        public static bool IsSAWorkFlow()
        {
            // The workflow option is inverted: per its comment, "0" means on, so true is returned
            // only for "0".
            IAccountOptionService AccountOption = ServiceFactory.getService(typeof(IAccountOptionService)) as
                IAccountOptionService;
            SM.AccountInfo.DTO.AccInformationDTO dtoInfo = AccountOption.GetAccountInfo("SA",
                "SAWorkflow");
            // 0 启用  1：未启用
            if (dtoInfo.Value == "0")
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 采购工作流参数获取
        /// </summary>
        /// <returns></returns>
        public static bool IsPUWorkFlow()
        {
            // Applies the same inverted rule to the purchase workflow option.
            IAccountOptionService AccountOption = ServiceFactory.getService(typeof(IAccountOptionService)) as
                IAccountOptionService;
            SM.AccountInfo.DTO.AccInformationDTO dtoInfo = AccountOption.GetAccountInfo("PU",
                "PUWorkflow");

            // 0 启用  1：未启用
            if (dtoInfo.Value == "0")
            {
                return true;
            }
            return false;
        }
		/// <summary>
        /// 销售参数报价是否含税
        /// </summary>
        /// <returns></returns>
        public static bool IsPriceReportingWithTax()
        {
            // "0" means quoted prices exclude tax; every other value is read as tax-included.
            IAccountOptionService AccountOption = ServiceFactory.getService(typeof(IAccountOptionService)) as
                IAccountOptionService;
            SM.AccountInfo.DTO.AccInformationDTO dtoInfo = AccountOption.GetAccountInfo("SA",
                "IsPriceReportingWithTax");


            // 0 不含税  1：含税
            if (dtoInfo.Value == "0")
            {
                return false;
            }
            return true;
        }
     /// <summary>
        /// 获取数量小数位数
        /// </summary>
        /// <returns></returns>
        public static string QuantityPrecision()
        {
            // The precision getters return the raw option value as text, with no parsing and no
            // default, so callers convert it themselves.
            IAccountOptionService AccountOption = ServiceFactory.getService(typeof(IAccountOptionService)) as
                IAccountOptionService;
            SM.AccountInfo.DTO.AccInformationDTO dtoInfo = AccountOption.GetAccountInfo("UA",
                "QuantityPrecision");

            return dtoInfo.Value.ToString();
        }
        /// <summary>
        /// 获取单价、金额小数位数
        /// </summary>
        /// <returns></returns>
        public static string PricePrecision()
        {
            // Uses the same raw lookup, for the price and amount precision.
            IAccountOptionService AccountOption = ServiceFactory.getService(typeof(IAccountOptionService)) as
                IAccountOptionService;
            SM.AccountInfo.DTO.AccInformationDTO dtoInfo = AccountOption.GetAccountInfo("UA",
                "PricePrecision");

            return dtoInfo.Value.ToString();
        }
        /// <summary>
        /// 获取开票价和开票价金额小数位数
        /// </summary>
        /// <returns></returns>
        public static string InvoicePricePrecision()
        {
            // Uses the same raw lookup, for the invoice price and invoice amount precision.
            IAccountOptionService AccountOption = ServiceFactory.getService(typeof(IAccountOptionService)) as
                IAccountOptionService;
            SM.AccountInfo.DTO.AccInformationDTO dtoInfo = AccountOption.GetAccountInfo("UA",
                "InvoicePricePrecision");

            return dtoInfo.Value.ToString();
        }
        /// <summary>
        /// 获取折扣率、数量比率小数位数
        /// </summary>
        /// <returns></returns>
        public static string ProportionRatePrecision()
        {
            // Uses the same raw lookup, for the discount rate and quantity ratio precision.
            IAccountOptionService AccountOption = ServiceFactory.getService(typeof(IAccountOptionService)) as
                IAccountOptionService;
            SM.AccountInfo.DTO.AccInformationDTO dtoInfo = AccountOption.GetAccountInfo("UA",
                "ProportionRatePrecision");

            return dtoInfo.Value.ToString();
        }
         /// <summary>
        /// 获取汇率小数位数
        /// </summary>
        /// <returns></returns>
        public static string ExchangeRatePrecision()
        {
            // Uses the same raw lookup, for the exchange rate precision.
            IAccountOptionService AccountOption = ServiceFactory.getService(typeof(IAccountOptionService)) as
                IAccountOptionService;
            SM.AccountInfo.DTO.AccInformationDTO dtoInfo = AccountOption.GetAccountInfo("UA",
                "ExchangeRatePrecision");

            return dtoInfo.Value.ToString();
        }


        /// <summary>
        /// 判断是否存在分组级次
        /// </summary>
        /// <param name="dict">报表查询参数集合</param>
        /// <returns>存在分组级次确返回true之外的情况都返回false</returns>
        public static bool HasGroupLevel(Dictionary<string, string> dict)
        {
            // All five flags and isGrather must be present in dict. The flags are compared without
            // regard to case, but isGrather must be exactly "1"; e.g. isDistrict "TRUE" with
            // isGrather "1" gives true, while isGrather "0" gives false whatever the flags hold.
            if ((dict["isDepartment"].ToLower() == "true"
               || dict["isPartnerClass"].ToLower() == "true"
               || dict["isDistrict"].ToLower() == "true"
               || dict["isSaleDepartment"].ToLower() == "true"
               || dict["isInventoryClass"].ToLower() == "true")
               && dict["isGrather"] == "1")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 拼接单据的自由项字段
        /// </summary>
        /// <param name="voucherName"></param>
        /// <returns></returns>
        public static string SqlCategoryOfFree(string voucherName)
        {
            // The result starts with a comma and a line break, so it goes after an existing
            // column, and it lists FreeItem0 through FreeItem9 with no trailing comma; e.g.
            // voucherName "SO" gives ",\nSO.FreeItem0,\n...,\nSO.FreeItem9".
            StringBuilder sb = new StringBuilder(",\n");
            for (int i = 0; i < 10; i++)
            {
                if (i < 9)
                {
                    sb.Append(voucherName + ".FreeItem" + i + ",\n");
                }
                else
                {
                    sb.Append(voucherName + ".FreeItem" + i);
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 当前用户是否有字段权限
        /// </summary>
        /// <param name="businessCode"></param>
        /// <param name="fieldCode"></param>
        /// <returns></returns>
        public static bool IsHaveFieldAuth(string businessCode, string fieldCode)
        {
            // Both sides are trimmed and lower-cased, so "Price " matches "price"; the first match
            // returns true, and a user with no field rights gets false.
            IFieldAuthService fieldAuthService = ServiceFactory.getService(typeof(IFieldAuthService)) as IFieldAuthService;
            foreach (string field in fieldAuthService.GetFieldAuth(GetCurrentUserId().ToString(), businessCode))
            {
                if (field.Trim().ToLower() == fieldCode.Trim().ToLower())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 获取系统启用日期
        /// </summary>
        /// <returns></returns>
        public static string GetSysBeginDate()
        {
            // The format keeps only the date of the first period's start; the zeros are literal
            // text, so the time part reads as midnight.
            AccountInfo AccountInfo = ServiceFactory.getService(typeof(AccountInfo)) as AccountInfo;
            PeriodDTO firstPeriodInfo = AccountInfo.GetFirstPeriodInfo();
            return ((Ufida.T.SM.PeriodSetting.DTO.PeriodDTO)firstPeriodInfo).DBegin.ToString("yyyy-MM-dd 00:00:00");
        }

        /// <summary>
        /// 穿透传参是否为往来明细穿透
        /// </summary>
        /// <param name="sqlContext"></param>
        /// <returns></returns>
        public static bool GetCustomerCentreArgu(ReportSqlContext sqlContext)
        {
            // True only when the source is the customer centre, a solution id is present, and
            // partnerID holds a real value; the texts "undefined" and "null" count as missing.
            if (!string.IsNullOrEmpty(sqlContext.QueryString["FromSourceName"]) && sqlContext.QueryString["FromSourceName"] == "CustomerCentre"
                 && !string.IsNullOrEmpty(sqlContext.QueryString["SolutionID"]))
            {
                if (!string.IsNullOrEmpty(sqlContext.QueryString["partnerID"])
                    && sqlContext.QueryString["partnerID"] != "undefined" && sqlContext.QueryString["partnerID"] != "null")
                {

                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// 穿透传参是否为库存中心穿透
        /// </summary>
        /// <param name="sqlContext"></param>
        /// <returns></returns>
        public static bool GetInventoryCentreArgu(ReportSqlContext sqlContext)
        {
            // Applies the same test for the inventory centre source, partner id included.
            if (!string.IsNullOrEmpty(sqlContext.QueryString["FromSourceName"]) && sqlContext.QueryString["FromSourceName"] == "InventoryCentre"
                 && !string.IsNullOrEmpty(sqlContext.QueryString["SolutionID"]))
            {
                if (!string.IsNullOrEmpty(sqlContext.QueryString["partnerID"])
                    && sqlContext.QueryString["partnerID"] != "undefined" && sqlContext.QueryString["partnerID"] != "null")
                {

                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// 穿透传参是否为管理全景穿透
        /// </summary>
        /// <param name="sqlContext"></param>
        /// <returns></returns>
        public static bool GetManageFullViewArgu(ReportSqlContext sqlContext)
        {
            // Management overview drill-through needs no partner id, only the source name and a
            // solution id.
            if (!string.IsNullOrEmpty(sqlContext.QueryString["FromSourceName"]) && sqlContext.QueryString["FromSourceName"] == "ManageFullView"
                              && !string.IsNullOrEmpty(sqlContext.QueryString["SolutionID"]))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Builds date conditions from begDate and endDate in the query string. Each condition
        /// starts with " and ", so the result goes after an existing where, and it is empty when
        /// neither date is given.
        /// </summary>
        public static string AnalyManageFullViewArgu(ReportSqlContext sqlContext, string voucher, bool dateAnaly)
        {
            string strExpressionArgus = string.Empty;
            string vBeginDate = string.Empty;
            string vEndDate = string.Empty;

            bool vbBeginDate = string.IsNullOrEmpty(sqlContext.QueryString["begDate"]) ? false : true;
            bool vbEndDate = string.IsNullOrEmpty(sqlContext.QueryString["endDate"]) ? false : true;

            // The text "undefined" counts as no date, the same as an empty value.
            vbBeginDate = vbBeginDate && sqlContext.QueryString["begDate"] != "undefined";
            vbEndDate = vbEndDate && sqlContext.QueryString["endDate"] != "undefined";

            // With dateAnaly the voucherdate column is qualified by the voucher alias, otherwise
            // the bare column is used; e.g. voucher "SO" with dates B and E gives " and
            // SO.voucherdate>='B' and SO.voucherdate<='E 23:59:59' ".
            if (dateAnaly)
            {
                if (vbBeginDate)
                {
                    vBeginDate = "'" + EscapeSqlValue(sqlContext.QueryString["begDate"]) + "'";
                    strExpressionArgus = strExpressionArgus + " and " + voucher + ".voucherdate>=" + vBeginDate;
                }
                if (vbEndDate)
                {
                    //将vEndDate按时分秒赋59
                    vEndDate = "'" + EscapeSqlValue(sqlContext.QueryString["endDate"]) + " 23:59:59' ";
                    strExpressionArgus = strExpressionArgus + " and " + voucher + ".voucherdate<=" + vEndDate;
                }
            }
            else
            {
                if (vbBeginDate)
                {
                    vBeginDate = "'" + EscapeSqlValue(sqlContext.QueryString["begDate"]) + "'";
                    strExpressionArgus = strExpressionArgus + " and voucherdate>=" + vBeginDate;
                }
                if (vbEndDate)
                {
                    //将vEndDate按时分秒赋59
                    vEndDate = "'" + EscapeSqlValue(sqlContext.QueryString["endDate"]) + " 23:59:59' ";
                    strExpressionArgus = strExpressionArgus + " and voucherdate<=" + vEndDate;
                }
            }
            return strExpressionArgus;
        }

        /// <summary>
        /// Builds the condition from the saved current search plan of the management overview
        /// report instead of from the query string.
        /// </summary>
        public static string AnalyManageFullViewArgu(string voucherDateFieldName, string marketingOrganFieldName, string customerTypeFieldName, bool dateAnaly)
        {
            ISearchService searchService = ServiceFactory.getService(typeof(ISearchService)) as ISearchService;
            SearchPlanInfo searchPlanInfo = searchService.GetCurrentSearchPlan("SA_ManageFullViewRPT", SearchStyle.Report);

            string strWhere = searchService.GetSearchPlanSQLWhere(searchPlanInfo);
            // Marketing organisation conditions in the plan's where are rewritten by
            // ManageFullViewService before the date bounds are added.
            strWhere = new ManageFullViewService().GetChildMarketingOrganSql("IdMarketingOrgan", strWhere, searchPlanInfo);
            if (searchPlanInfo.SearchPlanItems != null && searchPlanInfo.SearchPlanItems["VoucherDate"] != null)
            {
                if (!string.IsNullOrEmpty(searchPlanInfo.SearchPlanItems["VoucherDate"].BeginValue))
                {
                    // The begin and end dates come from the plan's VoucherDate item, and each
                    // bound is added only when it has a value.
                    strWhere = strWhere + " and VoucherDate >='" + EscapeSqlValue(searchPlanInfo.SearchPlanItems["VoucherDate"].BeginValue) + "' ";
                }
                if (!string.IsNullOrEmpty(searchPlanInfo.SearchPlanItems["VoucherDate"].EndValue))
                {
                    //将结束日期按时分秒赋59
                    strWhere = strWhere + " and VoucherDate <='" + EscapeSqlValue(searchPlanInfo.SearchPlanItems["VoucherDate"].EndValue) + " 23:59:59' ";
                }
            }
            // The plan uses the fixed names VoucherDate, IdMarketingOrgan and IdCustomerType. A
            // plain, case-sensitive Replace maps every occurrence to the caller's columns, and the
            // result is prefixed with " and ".
            strWhere = " and " + strWhere.Replace("VoucherDate", voucherDateFieldName).Replace("IdMarketingOrgan", marketingOrganFieldName).Replace("IdCustomerType", customerTypeFieldName);
            return strWhere;
        }
        //加载本月销售商品情况
        //加载本月应收账款情况
        public static string GetCustomerCentreWhere(string voucherDateFieldName, string customerFieldName,string customerId)
        {
            // Starts with " where 1=1 " so every later part can begin with " and ".
            string result = " where 1=1 ";

            string beginDate = "";
            string endDate = "";

            // The bounds use the machine's current date rather than the login date: the first day
            // of this month, and the last day found by going one month forward and back by that
            // day number; the end bound gets 23:59:59 in the text.
            beginDate = DateTime.Now.AddDays(-DateTime.Now.Day + 1).ToString("yyyy-MM-dd");
            endDate = DateTime.Now.AddMonths(1).AddDays(-DateTime.Now.AddMonths(1).Day).ToString("yyyy-MM-dd");

            result += " and " + voucherDateFieldName + ">= '" + beginDate + "' and " + voucherDateFieldName + " <= '" + endDate + " 23:59:59' ";

            // An empty customer id filters for rows with no customer instead of dropping the
            // filter.
            if (!string.IsNullOrEmpty(customerId))
            {
                result += " and " + customerFieldName + "='" + EscapeSqlValue(customerId) + "' ";
            }
            else
            {
                result += " and " + customerFieldName + " is null ";
            }

            return result;
        }

        /// <summary>
        /// Fills begPeriod and endPeriod from the query string dates; a date that is absent leaves
        /// its argument as passed in.
        /// </summary>
        public static void GetManageFullViewPeriod(ReportSqlContext sqlContext, ref PeriodDTO begPeriod, ref PeriodDTO endPeriod)
        {
            bool vbBeginDate = string.IsNullOrEmpty(sqlContext.QueryString["begDate"]) ? false : true;
            bool vbEndDate = string.IsNullOrEmpty(sqlContext.QueryString["endDate"]) ? false : true;

            IPeriodService service = ServiceFactory.getService(typeof(IPeriodService)) as IPeriodService;
            AccountInfo AccountInfo = ServiceFactory.getService(typeof(AccountInfo)) as AccountInfo;

            if (vbBeginDate)
            {
                // The date is first mapped to the period that contains it, and that period's year
                // and id then load the full period record into the ref argument;
                // Convert.ToDateTime throws FormatException on text it cannot read.
                var period = service.GetPeriodInfo(Convert.ToDateTime(sqlContext.QueryString["begDate"]));

                AccountInfo.GetPeriodInfo(period.ICurrentYear, Convert.ToInt32(period.IID), ref begPeriod);
            }

            if (vbEndDate)
            {
                var period = service.GetPeriodInfo(Convert.ToDateTime(sqlContext.QueryString["endDate"]));

                AccountInfo.GetPeriodInfo(Convert.ToInt32(period.ICurrentYear), Convert.ToInt32(period.IID), ref endPeriod);
            }
        }

        public static Ufida.T.SM.PeriodSetting.DTO.PeriodDTO GetManageFullViewPeriod(string date)
        {
            IPeriodService service = ServiceFactory.getService(typeof(IPeriodService)) as IPeriodService;

            // DateTime.Parse reads the text with the current culture and throws FormatException
            // when it cannot.
            var period = service.GetPeriodInfo(DateTime.Parse(date));

            return period;
        }

        public static string GetStrPeriodFrom(string dateTime)
        {
            // Expects year-month text. The month gets a leading zero when it has one digit, so
            // year Y with month 3 gives "Y.03" and month 11 gives "Y.11"; text without a '-' fails
            // on the index.
            string[] tempsArray = dateTime.Split('-');
            string periodMonth = tempsArray[1];
            if (periodMonth.Length == 1)
            {
                periodMonth = "0" + periodMonth;
            }
            string periodFrom = tempsArray[0] + "." + periodMonth;

            return periodFrom;
        }

        /// <summary>
        /// Splits the where text on single quotes to find quoted dates. Two or three parts mean one bound: a
        /// missing "&gt;" means only the end is given, and a missing "&lt;" means only the start.
        /// Four or more parts take the first two quoted values. Anything else falls back to the
        /// period range from the first period's start to the end of the first period that has not
        /// been terminally processed.
        /// </summary>
        public static string[] GetManageFullViewSplitDate(string whereSql)
        {
            // Both boundary periods are loaded first, even when the where text supplies both
            // dates.
            AccountInfo AccountInfo = (AccountInfo)ServiceFactory.getService(typeof(AccountInfo));
            PeriodDTO firstPeriodInfo = AccountInfo.GetFirstPeriodInfo();
            PeriodDTO firstNoTermProPeriodInfo = AccountInfo.GetFirstNoTerminalProcessedPeriod();
            char a = '\'';
            string[] results = new string[2];
            string[] array = whereSql.Split(new char[] { a });
            // Example: d>='A' and d<='B' splits into five parts, so A and B are used; d>='A' gives
            // three parts and has no '<', so the end becomes the end of the first period not yet
            // terminally processed.
            if (array.Length > 1 && array.Length < 4)
            {
                // When neither '>' nor '<' appears, both branches run and the second one wins;
                // when both appear with only two or three parts, neither runs and both results
                // stay null.
                if (!whereSql.Contains(">"))
                {
                    results[0] = ((Ufida.T.SM.PeriodSetting.DTO.PeriodDTO)firstPeriodInfo).DBegin.ToString("yyyy-MM-dd 00:00:00");
                    results[1] = array[1];
                }
                if (!whereSql.Contains("<"))
                {
                    results[0] = array[1];
                    results[1] = ((Ufida.T.SM.PeriodSetting.DTO.PeriodDTO)firstNoTermProPeriodInfo).DEnd.ToString("yyyy-MM-dd 00:00:00");
                }
            }
            else if (array.Length > 3)
            {
                results[0] = array[1];
                results[1] = array[3];
            }
            else
            {
                results[0] = ((Ufida.T.SM.PeriodSetting.DTO.PeriodDTO)firstPeriodInfo).DBegin.ToString("yyyy-MM-dd 00:00:00");
                results[1] = ((Ufida.T.SM.PeriodSetting.DTO.PeriodDTO)firstNoTermProPeriodInfo).DEnd.ToString("yyyy-MM-dd 00:00:00");
            }
            return results;
        }

        /// <summary>
        /// 根据营销组织搜索方案带出的营销组织和包含下级、只包含下级获得搜索条件
        /// </summary>
        /// <param name="fieldName">营销组织</param>
        /// <param name="where">条件where条件</param>
        /// <returns></returns>
        public static string GetChildMarketingOrganSql(string fieldName, string where, SearchPlanInfo searchPlanInfo)
        {
            // fieldName goes into the pattern unescaped, so a '.' in it matches any character, and
            // the lazy (.*?) stops at the first ')'.
            string regExpOrganizationInExpression = fieldName + @" in \((.*?)\)";
            // When the where uses the parent-organisation subquery form, the pattern is widened to
            // cover the whole subquery and its two closing brackets.
            if (!string.IsNullOrEmpty(where) && where.ToLower().Contains("select IDSon from AA_ParentMarketingOrgan".ToLower()))
            {
                regExpOrganizationInExpression = fieldName + @" in \(select IDSon from AA_ParentMarketingOrgan where IDParent in \((.*?)\)\)";
            }
            // Each matching organisation filter is replaced by " 1=1 ", which keeps the
            // surrounding and/or text valid, and the plan's own organisation condition is appended
            // to the end.
            Regex regex = new Regex(regExpOrganizationInExpression, RegexOptions.IgnoreCase);
            where = regex.Replace(where, " 1=1 ");

            // The dictionary tells ReportSqlBuilder which plan items hold the organisation and the
            // contain-child and only-child switches.
            Dictionary<MarketingOrganSearchFields, string> fieldDict = new Dictionary<MarketingOrganSearchFields, string>();
            fieldDict.Add(MarketingOrganSearchFields.MarketingOrganID, fieldName);
            fieldDict.Add(MarketingOrganSearchFields.ContainChild, "ContainChild");
            fieldDict.Add(MarketingOrganSearchFields.OnlySearchChild, "OnlySearchChild");
            where += Ufida.T.BAP.BusinessApplication.Report.Util.ReportSqlBuilder.GetSearchWhereSQL(fieldDict, searchPlanInfo, fieldName);

            return where;
        }
        /// <summary>
        /// 根据营销组织搜索方案带出的营销组织和包含下级、只包含下级获得搜索条件
        /// </summary>
        /// <param name="fieldName">营销组织</param>
        /// <param name="where">条件where条件</param>
        /// <returns></returns>
        public static string GetChildMarketingOrganSqlByLink(string fieldName, string where, SearchPlanInfo searchPlanInfo, string maintable, string mainSubTableOnWhereSQL)
        {
            // Like GetChildMarketingOrganSql, but the plan's organisation condition is built
            // first, then placed wherever a filter was removed and again inside an exists test on
            // the main table.
            Dictionary<MarketingOrganSearchFields, string> fieldDict = new Dictionary<MarketingOrganSearchFields, string>();
            fieldDict.Add(MarketingOrganSearchFields.MarketingOrganID, fieldName);
            fieldDict.Add(MarketingOrganSearchFields.ContainChild, "ContainChild");
            fieldDict.Add(MarketingOrganSearchFields.OnlySearchChild, "OnlySearchChild");
            string strWhere= Ufida.T.BAP.BusinessApplication.Report.Util.ReportSqlBuilder.GetSearchWhereSQL(fieldDict, searchPlanInfo, fieldName);

            string regExpOrganizationInExpression = fieldName + @" in \((.*?)\)";
            if (!string.IsNullOrEmpty(where) && where.ToLower().Contains("select IDSon from AA_ParentMarketingOrgan".ToLower()))
            {
                regExpOrganizationInExpression = fieldName + @" in \(select IDSon from AA_ParentMarketingOrgan where IDParent in \((.*?)\)\)";
                Regex regex = new Regex(regExpOrganizationInExpression, RegexOptions.IgnoreCase);
                where = regex.Replace(where, " 1=1 "+ strWhere);
            }


             // The second pattern needs a quote right after the bracket, so it matches literal id
             // lists and not the subquery form handled above.
             regExpOrganizationInExpression = fieldName + @" in \('(.*?)\)";
            if (!string.IsNullOrEmpty(where))
            {
                Regex regex1 = new Regex(regExpOrganizationInExpression, RegexOptions.IgnoreCase);
                where = regex1.Replace(where, " 1=1 " + strWhere);
            }
            where = where + "and exists (select id from " + maintable + " SaleDeliveryDTO   where " + mainSubTableOnWhereSQL + strWhere + ")";
            // Inside exists, the main table is aliased SaleDeliveryDTO; mainSubTableOnWhereSQL has
            // to tie it to the outer rows, and strWhere follows it directly.
            return where;
        }
        /// <summary>
        /// 根据营销组织搜索方案带出的营销组织和包含下级、只包含下级获得搜索条件
        /// </summary>
        /// <param name="fieldName">营销组织</param>
        /// <param name="where">条件where条件</param>
        /// <returns></returns>
        public static string GetChildMarketingOrganSqlByLinkNew(string fieldName, string where, SearchPlanInfo searchPlanInfo, string maintable, string mainSubTableOnWhereSQL)
        {
            // Works the same as GetChildMarketingOrganSqlByLink, except for the exists alias and
            // the handling of an empty link condition.
            Dictionary<MarketingOrganSearchFields, string> fieldDict = new Dictionary<MarketingOrganSearchFields, string>();
            fieldDict.Add(MarketingOrganSearchFields.MarketingOrganID, fieldName);
            fieldDict.Add(MarketingOrganSearchFields.ContainChild, "ContainChild");
            fieldDict.Add(MarketingOrganSearchFields.OnlySearchChild, "OnlySearchChild");
            string strWhere = Ufida.T.BAP.BusinessApplication.Report.Util.ReportSqlBuilder.GetSearchWhereSQL(fieldDict, searchPlanInfo, fieldName);

            string regExpOrganizationInExpression = fieldName + @" in \((.*?)\)";
            if (!string.IsNullOrEmpty(where) && where.ToLower().Contains("select IDSon from AA_ParentMarketingOrgan".ToLower()))
            {
                regExpOrganizationInExpression = fieldName + @" in \(select IDSon from AA_ParentMarketingOrgan where IDParent in \((.*?)\)\)";
                Regex regex = new Regex(regExpOrganizationInExpression, RegexOptions.IgnoreCase);
                where = regex.Replace(where, " 1=1 " + strWhere);
            }


            regExpOrganizationInExpression = fieldName + @" in \('(.*?)\)";
            if (!string.IsNullOrEmpty(where))
            {
                Regex regex1 = new Regex(regExpOrganizationInExpression, RegexOptions.IgnoreCase);
                where = regex1.Replace(where, " 1=1 " + strWhere);
            }
            // With no link condition, the first four characters of strWhere are cut off before it
            // follows "where"; strWhere must then be at least four characters long, or Remove
            // throws.
            if (string.IsNullOrEmpty(mainSubTableOnWhereSQL))
            {
                strWhere = strWhere.Remove(0,4);
            }
            where = where + "and exists (select id from " + maintable + " OtherNameDTO   where " + mainSubTableOnWhereSQL + strWhere + ")";
            return where;
        }
        /// <summary>
        /// 获取实际业务日期
        /// </summary>
        /// <returns></returns>
        public static DateTime GetLoginDate()
        {
            // The business date comes from the stock service, not from the session user that
            // GetThisMonth reads.
            DateTime result = (ServiceFactory.getService(typeof(ICommonOfStock)) as
             ICommonOfStock).GetLoginDate();
            return result;
        }
        /// <summary>
        /// 报价策略，促销策略中对于促销名称的取值
        /// </summary>
        /// <param name="sqlResult"></param>
        /// <param name="sql"></param>
        /// <param name="tablename"></param>
        /// <returns></returns>
        public static StringBuilder SetJoin(ReportSqlResult sqlResult, StringBuilder sql, string tablename)
        {
            // Adds each lookup join only when the select list uses that alias and the existing
            // join text does not already join it. The existing join is searched in lower case with
            // exactly two spaces after "on", and the pattern is lowered to match.
            if (sqlResult.SelectSql.Contains("PriceStrategyType.")
                &&!sqlResult.JoinSql.ToLower().Contains(("on  " + tablename + ".idPriceStrategyType=PriceStrategyType.id").ToLower()))
            {
                // Joins are appended to the builder passed in, and that same builder is returned,
                // so calls can be chained.
                sql.Append(" left join AA_SalePriceSource as PriceStrategyType "
                    + "on  " + tablename + ".PriceStrategyTypeId=PriceStrategyType.id ");
            }
            if (sqlResult.SelectSql.Contains("PromotionSingleType.")
                &&!sqlResult.JoinSql.ToLower().Contains(("on  " + tablename + ".idPromotionSingleType=PromotionSingleType.id").ToLower()))
            {
                // Both promotion type lookups read id and name from eap_EnumItem, limited to one
                // enum id, under different aliases.
                sql.Append(" left join (select id,name from eap_EnumItem "
                    + "where idEnum = '82FF5245-D4F7-49D8-A32B-003E4FED786F') as PromotionSingleType "
                    + "on  " + tablename + ".PromotionSingleTypeID=PromotionSingleType.id ");
            }
            if (sqlResult.SelectSql.Contains("PromotionPresentType.")
                &&!sqlResult.JoinSql.ToLower().Contains(("on  " + tablename + ".idPromotionPresentType=PromotionPresentType.id").ToLower()))
            {
                sql.Append(" left join (select id,name from eap_EnumItem "
                    + "where  idEnum = '82FF5245-D4F7-49D8-A32B-003E4FED786F') as PromotionPresentType "
                    + "on  " + tablename + ".PromotionPresentTypeID=PromotionPresentType.id ");
            }
            if (sqlResult.SelectSql.Contains("PromotionSingleVoucher.")
                &&!sqlResult.JoinSql.ToLower().Contains(("on  " + tablename + ".idPromotionSingleVoucher=PromotionSingleVoucher.id").ToLower()))
            {
                // Both voucher lookups expose id and code from PR_SalesPromotion under their own
                // aliases.
                sql.Append(" left join (select id,code from PR_SalesPromotion) as PromotionSingleVoucher "
                    + "on  " + tablename + ".PromotionSingleVoucherID=PromotionSingleVoucher.id ");
            }
            if (sqlResult.SelectSql.Contains("PromotionPresentVoucher.")
                &&!sqlResult.JoinSql.ToLower().Contains(("on  " + tablename + ".idPromotionPresentVoucher=PromotionPresentVoucher.id").ToLower()))
            {
                sql.Append(" left join (select id,code from PR_SalesPromotion) as PromotionPresentVoucher "
                    + "on  " + tablename + ".PromotionPresentVoucherID=PromotionPresentVoucher.id ");
            }
            return sql;
        }

        public static StringBuilder SetWhere(DetailReportSqlContext sqlContext, StringBuilder sql)
        {
            string id;
            //报价策略过滤条件，为空字符时不过滤
            if (sqlContext.SearchPlanItems["PriceStrategyType"] != null)
            {
                // BeginValue is a comma list of quoted ids that may also hold the markers
                // 'wholevalue', which keeps every strategy, and 'nullvalue', which also matches
                // rows without a strategy.
                string value = sqlContext.SearchPlanItems["PriceStrategyType"].BeginValue;
                string wholeSql = "";
                bool flag = false;
                if (value.Contains("wholevalue"))//'wholevalue'
                {
                    value = value.Replace("'wholevalue'", "");
                    flag = true;
                }
                // The test looks for the bare word, but only the quoted form is removed, so an
                // unquoted nullvalue stays in the list and is quoted as an ordinary value.
                if (value.Contains("nullvalue"))//'nullvalue'
                {
                    wholeSql = " OR PriceStrategyTypeId is null ";
                    value = value.Replace("'nullvalue'", "");
                }
                // Removing markers leaves stray commas; trimming the ends and collapsing runs of
                // commas restores the list, e.g. 'nullvalue','a','b' becomes 'a','b'.
                value = value.TrimEnd(',').TrimStart(',').Replace(",,,", ",").Replace(",,", ",");
                if (!string.IsNullOrEmpty(value)&&!flag)
                {
                    // That list gives " AND (PriceStrategyTypeId in ('a','b')  OR
                    // PriceStrategyTypeId is null ) ", and wholeSql is cleared so the null test is
                    // not appended a second time.
                    sql.Append(" AND (PriceStrategyTypeId in (" + EscapeSqlInList(value) + ") " + wholeSql + ") ");
                    wholeSql = "";
                }
                //如果检索方案和辅助检索条件同时存在，但markvalue为空字符的时候，去掉OR的语义。
                else if (wholeSql != ""&&!flag)
                {
                    // When only 'nullvalue' was chosen, the "OR" becomes "AND", so the filter
                    // means "strategy is null" instead of widening an earlier condition. If
                    // 'wholevalue' is also present, every strategy is kept and nothing is appended.
                    wholeSql = wholeSql.Replace("OR", "AND");
                }
                sql.Append(flag ? "" : wholeSql);

            }
            if (sqlContext.SearchPlanItems["PriceStrategyScheme"] != null)
            {
                // Scheme ids are matched against both the single-promotion type and the
                // present-promotion type.
                id = EscapeSqlInList(sqlContext.SearchPlanItems["PriceStrategyScheme"].BeginValue);
                if (!string.IsNullOrEmpty(id))
                {
                    sql.Append(" AND (PromotionSingleTypeID in (" + id + ") "
                        + " or PromotionPresentTypeID in (" + id + "))");
                }
            }
            if (sqlContext.SearchPlanItems["PromotionVoucherCode"] != null)
            {
                // Only quotes are escaped, so % and _ in the code still work as LIKE wildcards;
                // the code may appear anywhere in either voucher code.
                string code = EscapeSqlValue(sqlContext.SearchPlanItems["PromotionVoucherCode"].BeginValue);
                if (!string.IsNullOrEmpty(code))
                {
                    sql.Append(" AND (PromotionPresentVoucherCode like '%" + code + "%' "
                        + " or PromotionSingleVoucherCode like '%" + code + "%')");
                }
            }
            return sql;
        }


        /// <summary>
        /// Applies the same three filters as SetWhere, to a sum-report context, so a change to one
        /// needs the same change in the other.
        /// </summary>
        public static StringBuilder SetWhereSum(SumReportSqlContext sqlContext, StringBuilder sql)
        {
            string id;
            //报价策略过滤条件，为空字符时不过滤
            if (sqlContext.SearchPlanItems["PriceStrategyType"] != null)
            {
                string value = sqlContext.SearchPlanItems["PriceStrategyType"].BeginValue;
                string wholeSql = "";
                bool flag = false;
                if (value.Contains("wholevalue"))//'wholevalue'
                {
                    value = value.Replace("'wholevalue'", "");
                    flag = true;
                }
                if (value.Contains("nullvalue"))//'nullvalue'
                {
                    wholeSql = " OR PriceStrategyTypeId is null ";
                    value = value.Replace("'nullvalue'", "");
                }
                value = value.TrimEnd(',').TrimStart(',').Replace(",,,", ",").Replace(",,", ",");
                if (!string.IsNullOrEmpty(value) && !flag)
                {
                    sql.Append(" AND (PriceStrategyTypeId in (" + EscapeSqlInList(value) + ") " + wholeSql + ") ");
                    wholeSql = "";
                }
                    //如果检索方案和辅助检索条件同时存在，但markvalue为空字符的时候，去掉OR的语义。
                else if (wholeSql != "" && !flag)
                {
                    wholeSql = wholeSql.Replace("OR", "AND");
                }
                sql.Append(flag ? "" : wholeSql);

            }
            if (sqlContext.SearchPlanItems["PriceStrategyScheme"] != null)
            {
                id = EscapeSqlInList(sqlContext.SearchPlanItems["PriceStrategyScheme"].BeginValue);
                if (!string.IsNullOrEmpty(id))
                {
                    sql.Append(" AND (PromotionSingleTypeID in (" + id + ") "
                        + " or PromotionPresentTypeID in (" + id + "))");
                }
            }
            if (sqlContext.SearchPlanItems["PromotionVoucherCode"] != null)
            {
                string code = EscapeSqlValue(sqlContext.SearchPlanItems["PromotionVoucherCode"].BeginValue);
                if (!string.IsNullOrEmpty(code))
                {
                    sql.Append(" AND (PromotionPresentVoucherCode like '%" + code + "%' "
                        + " or PromotionSingleVoucherCode like '%" + code + "%')");
                }
            }
            return sql;
        }
        /// <summary>
        /// 组装检索方案中的报价策略，促销策略和定义方案的where条件
        /// true：主表，false：子表
        /// </summary>
        /// <param name="searchPlanInfo"></param>
        /// <returns></returns>
        public Dictionary<int, string> GetPromotionSearchSql(SearchPlanInfo searchPlanInfo, bool isMain)
        {
            // Returns one condition per usable search item, keyed by the item's OrderNum;
            // Dictionary.Add throws when two usable items share an OrderNum.
            Dictionary<int, string> sqlDic = new Dictionary<int, string>();
            string sql = "";
            foreach (SearchPlanItem item in searchPlanInfo.SearchPlanItems)
            {
                if (item.SearchItem.FieldName == "PriceStrategyType")
                {
                    sql = "";
                    string type = EscapeSqlInList(item.BeginValue);
                    // Items with empty values add nothing, and the conditions have no leading AND,
                    // so the caller has to join them.
                    if (!string.IsNullOrEmpty(type))
                    {
                        sql = " PriceStrategyTypeId in (" + type + ") ";
                        sqlDic.Add(item.OrderNum, sql);
                        continue;
                    }
                }
                if (item.SearchItem.FieldName == "PriceStrategyScheme")
                {
                    sql = "";
                    string schemeType = EscapeSqlInList(item.BeginValue);
                    if (!string.IsNullOrEmpty(schemeType))
                    {
                        sql = " (PromotionSingleTypeID in (" + schemeType + ") "
                + " or PromotionPresentTypeID in (" + schemeType + "))";
                        sqlDic.Add(item.OrderNum, sql);
                        continue;
                    }
                }
                if (item.SearchItem.FieldName == "PromotionVoucherCode")
                {
                    // The voucher code is matched as a substring of either voucher code, with only
                    // its quotes escaped.
                    string code = EscapeSqlValue(item.BeginValue);
                    if (!string.IsNullOrEmpty(code))
                    {
                        sql = " (PromotionPresentVoucherCode like '%" + code + "%' "
                        + " or PromotionSingleVoucherCode like '%" + code + "%')";
                        sqlDic.Add(item.OrderNum, sql);
                    }
                }
            }
            return sqlDic;
        }

    }
}
