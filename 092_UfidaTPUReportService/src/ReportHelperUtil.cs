using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.DBLayer.DataAccess;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Query.Interface;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.BAP.Base;
using Ufida.T.SCM.Base;
using Ufida.T.BAP.Base.Report;
using Ufida.T.DBLayer.Metadata;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.BAP.BusinessApplication.DWF.Define;
using Ufida.T.EAP.Data;
using System.Data;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.PU.DTO;
using Ufida.T.PU.Interface;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.SM.LoginDialog.DTO;

namespace Ufida.T.PU.Report.Service
{
    /// <summary>
    /// Static helpers that build SQL text fragments for reports (row-permission filters, IN lists,
    /// hierarchy joins, user-defined columns) and read account options, query parameters and the
    /// login date through ServiceFactory. Most fragment builders return plain strings that callers
    /// splice into a larger statement, so the leading " and " or trailing comma each one emits is
    /// part of its contract.
    /// </summary>
    public class ReportHelperUtil
    {
        #region === 万能条件处理函数 ===
        /// <summary>
        /// 万能条件--市场组织
        /// </summary>
        public static string GetChildMarketingOrganSql(string fieldName, string where, SearchPlanInfo searchPlanInfo, string MarketingOrganQZ)
        {
            //自动拼写加载市场组织——万能条件
            Dictionary<MarketingOrganSearchFields, string> fields = new Dictionary<MarketingOrganSearchFields, string>();
            // The field name supplied by the caller goes under MarketingOrganFieldName, while the
            // two flag entries carry fixed literal names; ReportSqlBuilder reads all three from
            // this dictionary together with the search plan.
            fields.Add(MarketingOrganSearchFields.MarketingOrganFieldName, fieldName);//市场组织
            fields.Add(MarketingOrganSearchFields.ContainChild, "ContainChild");
            fields.Add(MarketingOrganSearchFields.OnlySearchChild, "OnlySearchChild");
            where += ReportSqlBuilder.GetSearchWhereSQL(fields, searchPlanInfo, MarketingOrganQZ + ".id");
            return where;
        }
        /// <summary>
        /// 获取最终末级节点
        /// </summary>
        public static string GetMarketingOrganEndnodeID(ReportQueryContext queryContext, string MarketingOrganQZ)
        {
            // The level names and query-string values used below both come from the SQL context
            // built from the current query context.
            ReportSqlContext sqlContext = new ReportSqlContextBuilder<ReportSqlContext>(queryContext).GenerateReportSqlContext();
            string levelName = "";
            int maxIndex = 0;
            // Picks the marketing-organ level name with the highest number after "_lev". For
            // example, names "MarketingOrganID_lev2" and "MarketingOrganID_lev3" leave levelName
            // on the lev3 entry with maxIndex 3.
            foreach (string e in sqlContext.NameCollectionDictionary["levelNames"])
            {
                if (e.ToLower().Contains("marketingorgan"))
                {
                    // A matching name must contain "_lev" followed by an integer, or the indexing
                    // and int.Parse below throw.
                    string[] n = e.Split(new string[] { "_lev" }, StringSplitOptions.None);
                    int index = int.Parse(n[1]);
                    if (index > maxIndex)
                    {
                        levelName = e;
                        maxIndex = index;
                    }
                }
            }

            // The id chosen in the report's query string for the deepest selected level.
            var MarketingOrganID = sqlContext.QueryString[levelName];
            // With no id selected there is nothing to restrict, so an empty condition is returned.
            if (string.IsNullOrWhiteSpace(MarketingOrganID))
            {
                return "";
            }
            // Quotes are doubled before the id is embedded in the literal SQL below.
            MarketingOrganID = EscapeSqlValue(MarketingOrganID);

            StringBuilder unstr = new StringBuilder("( ");
            // One SELECT per deeper level, from maxIndex+1 through 15, each reading
            // AA_MarketingOrgan_Ext rows whose column at the selected level equals the id. With
            // maxIndex 3 that gives twelve SELECTs over lev4..lev15, joined by " union ".
            for (int i = maxIndex + 1; i <= 15; i++)
            {
                unstr.Append(string.Format(" select  marketingorganid_lev{0} as id from AA_MarketingOrgan_Ext where marketingorganid_lev{1}='{2}' ", i, maxIndex, MarketingOrganID));
                if (i < 15)
                {
                    unstr.Append(" union ");
                }
            }
            // The selected id itself is unioned in, so the set covers that node plus every id
            // found in the deeper level columns.
            unstr.Append(string.Format(" union select '{0}' as id ) ", MarketingOrganID));

            // The result starts with " and ", so callers append it directly to an existing where
            // clause.
            var where = string.Format(" and {0}.id in {1} ", MarketingOrganQZ, unstr.ToString());
            return where;
        }

        /// <summary>
        /// 分析万能条件
        /// </summary>
        /// <param name="voucherDateFieldName">日期字段</param>
        /// <param name="marketingOrganFieldName">市场组织字段</param>
        /// <param name="customerTypeFieldName">客户类型字段</param>
        /// <param name="whereSql">对参数查询的字段</param>
        /// <param name="MarketingOrganQZ">MarketingOrgan前缀</param>
        public static string AnalyManageFullViewArgu(string voucherDateFieldName, string marketingOrganFieldName, string customerTypeFieldName, string whereSql, string MarketingOrganQZ)
        {
            // Reads the current search plan of the SA_ManageFullViewRPT report and turns it into
            // SQL text whose columns are still the generic names VoucherDate, IdMarketingOrgan and
            // IdCustomerType.
            ISearchService srv = ServiceFactory.getService(typeof(ISearchService)) as ISearchService;
            SearchPlanInfo searchPlanInfo = srv.GetCurrentSearchPlan("SA_ManageFullViewRPT", SearchStyle.FromMainUserArgu);
            string where = srv.GetSearchPlanSQLWhere(searchPlanInfo);

            // Removes the plan's own IdMarketingOrgan IN (...) condition by replacing it with "
            // 1=1 ", which keeps the surrounding and/or structure valid.
            System.Text.RegularExpressions.Regex reg = new System.Text.RegularExpressions.Regex(@"IdMarketingOrgan in \((.*?)\)\)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            where = reg.Replace(where, " 1=1 ");

            // Also neutralises, in the caller's whereSql, any marketing-organ IN ('...') condition
            // that follows the text "Purchase". This keeps the filter from being applied twice
            // once the replacement from the next step is added.
            reg = new System.Text.RegularExpressions.Regex(@"Purchase.+MarketingOrgan([^\.]*?).id\s+in\s+\(\'(.*?)\)", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            // The call after this one re-adds the marketing-organ restriction through
            // GetChildMarketingOrganSql, still under the generic IdMarketingOrgan name. It must
            // come after both regex passes so the new condition is not stripped.
            whereSql = reg.Replace(whereSql, " 1=1 ");

            where = GetChildMarketingOrganSql("IdMarketingOrgan", where, searchPlanInfo, MarketingOrganQZ);

            where = " and " + where.Replace("VoucherDate", voucherDateFieldName).Replace("IdMarketingOrgan", marketingOrganFieldName).Replace("IdCustomerType", customerTypeFieldName);

            // The generic names are mapped to the caller's real columns only after everything is
            // assembled, so the re-added marketing-organ condition is renamed too. For example,
            // with marketingOrganFieldName "v.IdMarketingOrgan", every IdMarketingOrgan becomes
            // v.IdMarketingOrgan.
            whereSql += where;
            return whereSql;
        }

        #endregion === 万能条件处理函数 === 

        #region SQL拼装通用函数
        /// <param name="authCodes">authCode1:tablename1.id,authcode2:tablename2.id ....</param>
        public static string GetAuthSql(params string[] authCodes)
        {
            // Each entry is "authCode:column". For "X:t.id" this emits "( isnull(t.id,K) in
            // (select K union all <row auth of X>))", where K is the constant written in the code.
            // Entries are joined with " and ".
            StringBuilder sb = new StringBuilder();
            // IAuthHelper.GetRowAuth supplies the permitted-id subquery for each auth code.
            IAuthHelper service = ServiceFactory.getService(typeof(IAuthHelper)) as IAuthHelper;
            int index = 0;
            foreach (string e in authCodes)
            {
                index++;
                // An entry without ':' leaves ss[1] out of range and throws.
                string[] ss = e.Split(':');
                sb.Append("(");
                // The same constant appears as the isnull fallback and in the unioned SELECT, so
                // rows whose column is null always satisfy the permission test.
                sb.Append(" isnull(" + ss[1] + ",'00000000-0000-0000-0000-000000000000') in (select '00000000-0000-0000-0000-000000000000' union all " + service.GetRowAuth(ss[0]) + ")");
                sb.Append(")");
                // No " and " follows the last entry, and an empty array yields an empty string.
                if (index < authCodes.Length)
                {
                    sb.Append(" and ");
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Returns true only when FromSourceName equals "InventoryCentre", SolutionID is non-empty
        /// and partnerID holds a real value.
        /// </summary>
        public static bool GetInventoryCentreArgu(ReportSqlContext sqlContext)
        {
            var param = sqlContext.QueryString;
            if (!string.IsNullOrEmpty(param["FromSourceName"]) && param["FromSourceName"] == "InventoryCentre" && !string.IsNullOrEmpty(param["SolutionID"]))
            {
                // The literal strings "undefined" and "null" are treated like a missing partnerID.
                if (!string.IsNullOrEmpty(param["partnerID"]) && param["partnerID"] != "undefined" && param["partnerID"] != "null")
                    return true;
                else
                    return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Same output shape as the params-only overload when isNull is true.
        /// </summary>
        public static string GetAuthSql(bool isNull, params string[] authCodes)
        {
            StringBuilder sb = new StringBuilder();
            IAuthHelper service = ServiceFactory.getService(typeof(IAuthHelper)) as IAuthHelper;
            int index = 0;
            foreach (string e in authCodes)
            {
                index++;
                string[] ss = e.Split(':');
                sb.Append("(");
                string authStr = service.GetRowAuth(ss[0]);
                if (isNull)
                {
                    sb.Append(" isnull(" + ss[1] + ",'00000000-0000-0000-0000-000000000000') in (select '00000000-0000-0000-0000-000000000000' union all " + authStr + ")");
                }
                else
                {
                    // With isNull false the plain "column in (auth)" form is used. Under SQL
                    // semantics a NULL column never matches IN, so rows with no value are
                    // excluded.
                    sb.Append(ss[1] + " in (" + authStr + ")");
                }
                sb.Append(")");
                if (index < authCodes.Length)
                {
                    sb.Append(" and ");
                }
            }
            return sb.ToString();
        }

        /// <summary> 
        /// 基本单据查询控制：ConditionRelateRowsAuth
        /// </summary>
        /// <param name="userId">登录用户ID</param>
        /// <param name="dtoName">数据库表</param>
        public static string GetDataAuthSql(string userId,Dictionary<string,string> dtoName)
        {
            // Delegates entirely to IHoldRowAuthService.GetDataAuth with the user id and the
            // dictionary of tables. The returned text is passed back unchanged.
            IHoldRowAuthService holdRowAuthService = ServiceFactory.getService(typeof(IHoldRowAuthService)) as IHoldRowAuthService;
            var result = holdRowAuthService.GetDataAuth(userId, dtoName);
            return result;
        }

        /// <summary> 
        /// 将sql语句用and连接起来
        /// </summary>
        /// <param name="sqlWheres">sql语句</param>
        public static string JoinAnd(params string[] sqlWheres)
        {
            // Null and empty fragments are skipped, and each kept fragment is wrapped in
            // parentheses so or-conditions inside it keep their meaning. ("a=1", "", "b=2") gives
            // "(a=1) and (b=2)"; all-empty input gives "".
            StringBuilder sb = new StringBuilder();
            foreach (string e in sqlWheres)
            {
                if (!string.IsNullOrEmpty(e))
                {
                    if (sb.Length > 0)
                    {
                        sb.Append(" and ");
                    }
                    sb.Append("(");
                    sb.Append(e);
                    sb.Append(")");
                }
            }
            return sb.ToString();
        }

        /// <summary>  
        /// 为结果集列追加flags标志
        /// </summary>
        /// <param name="cols">结果集列的表名、flags的Key1到key100</param>
        /// <param name="fieldCodes">需要增加的结果集的flags的Key</param>
        /// <param name="flags">标志，是否需要增加列的flags</param>
        public static void JoinAndFlags(ref IList<string> cols, string fieldCodes, params bool[] flags)
        {            
            // b becomes the logical AND of every flag. With no flags at all it stays true, so the
            // suffix is "1".
            bool b = true;
            string p = "";

            foreach (bool f in flags)
            {
                b = b ? f : false;
            }

            if (b)
            {
                p = "1";
            }
            else
            {
                p = "0";
            }

            // fieldCodes may be separated by ';', ',' or ':'. For example, "A, B" with flags
            // (true, false) adds "A:0" and "B:0" to cols.
            string[] ss = fieldCodes.Split(';',',',':');
            foreach (string s in ss)
            {
                var s2 = s.Trim();             
                // p is always set to "1" or "0" above, so this test passes for every code.
                if (!string.IsNullOrEmpty(p))
                {
                    cols.Add(s2 + ":" + p);
                }
            }
        }

        /// <summary>
        /// OQL连接函数
        /// </summary>
        public static void AppendWhere(ref StringBuilder sb, string whereOql)
        {
            // Adds the WHERE keyword, surrounded by newlines, only when there is a condition, so
            // an empty filter leaves the statement unchanged.
            if (!string.IsNullOrEmpty(whereOql))
            {
                sb.Append("\n where \n");
                sb.Append(whereOql);
            }
        }

        /// <summary>
        /// OQL连接函数
        /// </summary>
        public static void AppendOrderBy(ref StringBuilder sb, string orderBy)
        {
            // Appends orderBy verbatim. The text must already contain its own ORDER BY keyword and
            // leading whitespace.
            if (!string.IsNullOrEmpty(orderBy))
            {
                sb.Append(orderBy);
            }
        }

        /// <summary>
        /// 统一获取SQL中单据及其表体单号列的语句
        /// </summary>
        public static string GetSaleOrderFields(string objectName)
        {
            // The template's object prefix is replaced by objectName. The three columns end with a
            // trailing comma, so the caller must follow them with further select items.
            string sql = @"
                                  MainObject_Flags.SaleOrderId as IdSaleOrder,
                                  MainObject_Flags.SaleOrderCode as SaleOrderCode,
                                  MainObject_Flags.SaleOrderDetailId as IdSaleOrderDetail,
                                  ";
            var r = sql.Replace("MainObject_Flag", objectName);
            return r;
        }

        /// <summary>
        /// 汇总方案拼写函数-返回拼装字符串
        /// </summary>
        /// <param name="dict">需要拼装的字段列表</param>
        /// <param name="isUnionGroup">是否合并同比项</param>
        public static string GetGroupLevelField(Dictionary<string, string> dict,bool isUnionGroup)
        {
            // The dictionary must contain all five is* keys, or the indexer throws
            // KeyNotFoundException. Every fragment ends with a comma, so more columns must follow.
            var result = new StringBuilder();
            if (!isUnionGroup)
	        {
                // Detail rows get eap_detailuniqueid 1 and rolled-up rows get 0.
                result.Append("1  AS eap_detailuniqueid," );
	        }
            else
	        {
                result.Append("0 as eap_detailuniqueid," );
	        }
            if (dict["isDepartment"] == "true")
            {
                if (!isUnionGroup)
                {
                    result.Append(@"1 as eap_isend_Department,
                            department.id AS Iddepartment,
                            department.Idparent as IdparentDepartment,");
                }
                else
                {
                    // In grouped mode the end-node flag and ids come from the parentDepartment
                    // alias and the re-pointed department alias that GetGroupLevelTable emits when
                    // its isGroup is true. The two methods must be called with matching flags so
                    // these aliases exist.
                    result.Append(@"parentDepartment.isendNode as eap_isend_Department,
                            department.id AS Iddepartment,
                            department.Idparent as IdparentDepartment,");
                }
            }
            if (dict["isSaleDepartment"] == "true")
            {
                if (!isUnionGroup)
                {
                    result.Append(@"1 as eap_isend_SaleDepartment,
                            saleDepartment.id AS IdSaleDepartment,
                            saleDepartment.Idparent as IdparentSaleDepartment,");
                }
                else
                {
                    result.Append(@"parentSaleDepartment.isendNode as eap_isend_SaleDepartment,
                            saleDepartment.id AS IdSaleDepartment,
                            saleDepartment.Idparent as IdparentSaleDepartment,");
                }
            }
            if (dict["isPartnerClass"] == "true")
            {
                if (!isUnionGroup)
                {
                    result.Append(@"1 as eap_isend_PartnerClass,
                            PartnerClass.id IdpartnerClass,
                            PartnerClass.Idparent as IdparentPartnerClass,");
                }
                else
                {
                    result.Append(@"parentPartnerClass.isendNode as eap_isend_PartnerClass,
                            PartnerClass.id IdpartnerClass,
                            PartnerClass.Idparent as IdparentPartnerClass,");
                }
            }

            if (dict["isDistrict"] == "true")
            {
                if (!isUnionGroup)
                {
                    result.Append(@"1 as eap_isend_District,
                              district.id Iddistrict,
                              district.idparent as IdparentDistrict,");
                }
                else
                {
                    result.Append(@"parentDistrict.isendNode as eap_isend_District,
                            district.id Iddistrict,
                            district.Idparent as IdparentDistrict,");
                }
            }
            if (dict["isInventoryClass"] == "true")
            {
                if (!isUnionGroup)
                {
                    result.Append(@"1 as eap_isend_InventoryClass,
                               InventoryClass.id IdinventoryClass,
                               InventoryClass.Idparent as IdparentInventoryClass,");
                }
                else
                {
                    result.Append(@"parentInventoryClass.isendNode as eap_isend_InventoryClass,
                               InventoryClass.id IdinventoryClass,
                               InventoryClass.Idparent as IdparentInventoryClass,");
                }
            }
            return result.ToString();
        }

        /// <summary>
        /// 拼装表连接LeftJoin语句-考虑需要分组与否
        /// </summary>
        /// <param name="departmentId">部门的ID，用于替换Purchase_DT_VoucherList.idDepartment</param>
        /// <param name="isGroup">是否分组</param>
        public static string GetGroupLevelTable(string departmentId, Dictionary<string, string> dict, bool isGroup)
        {
            // By default each dimension is a plain left join from its key column to its table.
            // departmentId supplies the left-hand column for the department join, and the other
            // joins expect aliases named partner and inventory in the surrounding query.
            var sb = new StringBuilder();
            string departmentStr = string.Empty;
            string saleDepartmentStr = string.Empty;
            string partnerClassStr = string.Empty;
            string districtStr = string.Empty;
            string inventoryClassStr = string.Empty;

            // JoinLeftTable("d.IdDepartment", "AA_Department department", "department.Id") yields
            // "\n left join AA_Department department on d.IdDepartment=department.Id".
            departmentStr = JoinLeftTable(departmentId, "AA_Department department", "department.Id");
            saleDepartmentStr = JoinLeftTable("partner.IdsaleDepartment", "AA_Department saleDepartment", "saleDepartment.Id");
            partnerClassStr = JoinLeftTable("partner.IdpartnerClass", "AA_PartnerClass partnerClass", "partnerClass.Id");
            districtStr = JoinLeftTable("partner.Iddistrict", "AA_District district", "district.Id");
            inventoryClassStr = JoinLeftTable("inventory.IdinventoryClass", "AA_InventoryClass inventoryClass", "inventoryClass.Id");

            // In grouped mode each enabled dimension is replaced by a two-step join. The son id is
            // first joined to every (idSon, idParent, isEndNode) row of the parent table, and the
            // entity alias is then joined to idParent. A source row therefore repeats once per
            // recorded parent, and totals can be rolled up at each level.
            if (isGroup)
            {
                if (dict["isDepartment"] == "true")
                {
                    // Here departmentId is concatenated straight into the ON clause in place of
                    // the son column.
                    departmentStr = @"
                             left Join 
                             (select distinct idSon,idParent,isEndNode From AA_ParentDepartment) parentDepartment 
                               On " + departmentId + @"=parentDepartment.idSon 
                             left Join AA_Department department 
			                   On parentDepartment.Idparent=department.id ";
                    departmentStr.Replace("MainObjectTable_Flag", departmentId);
                }
                if (dict["isSaleDepartment"] == "true")
                {
                    saleDepartmentStr = @"
                             left Join (select distinct idSon,idParent,isEndNode From AA_ParentDepartment) parentSaleDepartment 
                              On partner.IdsaleDepartment=ParentSaleDepartment.idSon 
                             left Join AA_Department saleDepartment 
                              on parentSaleDepartment.Idparent=saleDepartment.Id ";
                }

                if (dict["isPartnerClass"] == "true")
                {
                    partnerClassStr = @" 
                             left Join (select distinct idSon,idParent,isEndNode From AA_ParentPartnerClass) parentPartnerClass 
                               On partner.IdpartnerClass=ParentPartnerClass.idSon 
                             left Join AA_PartnerClass partnerClass 
                               On parentPartnerClass.Idparent=partnerClass.id ";
                }
                if (dict["isDistrict"] == "true")
                {
                    districtStr = @"
                             left join (select distinct idSon,idParent,isEndNode from AA_ParentDistrict) parentDistrict 
                               on partner.iddistrict=parentDistrict.idSon
                             left join AA_District district 
                               on parentDistrict.Idparent=district.Id ";
                }
                if (dict["isInventoryClass"] == "true")
                {
                    inventoryClassStr = @" 
                                   left Join (select distinct idSon,idParent,isEndNode From AA_ParentInventoryClass) parentInventoryClass
                                      On Inventory.IDInventoryClass=parentInventoryClass.idSon  
                                   left Join AA_InventoryClass inventoryClass 
                                      On parentInventoryClass.Idparent=inventoryClass.Id ";
                }
            }
            // The five joins are always appended in this fixed order, and the other dimensions are
            // not gated by the dictionary. A grouped dimension replaces only its own default join.
            sb.Append(departmentStr);
            sb.Append(saleDepartmentStr);
            sb.Append(partnerClassStr);
            sb.Append(districtStr);
            sb.Append(inventoryClassStr);
            return sb.ToString();
        }

        public static string GetAssociateLevelSql(string value, string tableName, string key)
        {
            // A null or empty value yields "", so no filter is added.
            if (string.IsNullOrEmpty(value))
            {
                return "";
            }
            var r = new StringBuilder();
            r.Append("(");
            r.Append(key);
            r.Append(" in (select F1.Id from ");
            r.Append(tableName);
            // Keeps only end-node rows whose InId contains the value anywhere. Value "abc" with
            // key "department.Id" gives "(department.Id in (select F1.Id from AA_Department F1
            // where F1.IsEndNode=1 and F1.InId like '%abc%'))".
            r.Append(" F1 where F1.IsEndNode=1 and F1.InId like '%");
            // Quotes are doubled before the value is placed inside the LIKE literal.
            r.Append(EscapeSqlValue(value));
            r.Append("%'))");
            return r.ToString();   
        }

        public static string GetAssociateLevelSql(Dictionary<string, string> dict)
        {
            var r = new StringBuilder();
            // Keys are matched exactly, in lower case. Each present, non-empty key adds " and
            // (...)", so the result is either "" or starts with " and ".
            if (dict.ContainsKey("partnerclass.id"))
            {
                var s = GetAssociateLevelSql(dict["partnerclass.id"], "AA_PartnerClass", "partnerClass.Id");
                if (!string.IsNullOrEmpty(s))
                {
                    r.Append(" and ");
                    r.Append(s);
                }
            }

            if (dict.ContainsKey("department.id"))
            {
                var s = GetAssociateLevelSql(dict["department.id"], "AA_Department", "department.Id");
                if (!string.IsNullOrEmpty(s))
                {
                    r.Append(" and ");
                    r.Append(s);
                }

            }
            if (dict.ContainsKey("district.id"))
            {
                var s = GetAssociateLevelSql(dict["district.id"], "AA_District", "district.Id");
                if (!string.IsNullOrEmpty(s))
                {
                    r.Append(" and ");
                    r.Append(s);
                }
            }
            if (dict.ContainsKey("saledepartment.id"))
            {
                // The sale department filter reuses the AA_Department table but applies it to the
                // saleDepartment alias.
                var s = GetAssociateLevelSql(dict["saledepartment.id"], "AA_Department", "saleDepartment.Id");
                if (!string.IsNullOrEmpty(s))
                {
                    r.Append(" and ");
                    r.Append(s);
                }

            }
            if (dict.ContainsKey("inventoryclass.id"))
            {
                var s = GetAssociateLevelSql(dict["inventoryclass.id"], "AA_InventoryClass", "inventoryClass.Id");
                if (!string.IsNullOrEmpty(s))
                {
                    r.Append(" and ");
                    r.Append(s);
                }
            }
            return r.ToString();
        }

        /// <summary>
        /// 拼装表连接的leftjoin语句①根据主对象找到表②根据参照找到表链接语句
        /// </summary>
        public static string JoinLeftTable(string leftKey, string rightTable, string rightKey)
        {
            // Uses a single equality ON condition and a leading newline, so several joins can be
            // concatenated one after another.
            string r = "\n left join " + rightTable + " on " + leftKey + "=" + rightKey;
            return r;
        }

        /// <summary>
        /// 拼装iq中in的子句
        /// </summary>
        public static string JoinCmdWhere(IList<string> Ids)
        {
            // Null or empty lists yield "", and the caller must then omit the column reference as
            // well.
            if (Ids == null || Ids.Count == 0)
            {
                return "";
            }
            StringBuilder sb = new StringBuilder();
            sb.Append(" in (");
            int index = 0;
            int count = Ids.Count;
            // ["a", "O'b"] gives " in ('a','O''b')". Each id is quoted and escaped, and the
            // closing parenthesis is written after the last id.
            foreach (string e in Ids)
            {
                index++;
                sb.Append("'");
                sb.Append(EscapeSqlValue(e));
                sb.Append("'");
                if (index == count)
                {
                    sb.Append(")");
                }
                else
                {
                    sb.Append(",");
                }
            }
            return sb.ToString();

        }

        /// <summary>
        /// 拼装iq中in的子句
        /// </summary>
        public static string JoinCmdWhere(string cmdText, IList<string> Ids)
        {
            // cmdText is split on '{' and '}'. ss[0] is the text before the placeholder and ss[2]
            // the text after it. "t.id{0} and x=1" splits into "t.id", "0" and " and x=1".
            if (Ids == null || Ids.Count == 0)
            {
                return "";
            }
            StringBuilder sb = new StringBuilder();
            var ss = cmdText.Split('{', '}');
            sb.Append(ss[0]);
            // A single id becomes an equality rather than IN, and the text after the placeholder
            // is kept. One id "a" gives "t.id='a' and x=1". cmdText must contain a brace pair, or
            // ss[2] is out of range.
            if (Ids.Count == 1)
            {
                sb.Append("='");
                sb.Append(EscapeSqlValue(Ids[0]));
                sb.Append("'");
                sb.Append(ss[2]);
                return sb.ToString();
            }
            // With two or more ids only the prefix and the IN list are written.
            sb.Append(" in (");
            int index = 0;
            int count = Ids.Count;
            foreach (string e in Ids)
            {
                index++;
                sb.Append("'");
                sb.Append(EscapeSqlValue(e));
                sb.Append("'");
                if (index == count)
                {
                    sb.Append(")");
                }
                else
                {
                    sb.Append(",");
                }
            }
            sb.Append(")");
            return sb.ToString();
        }

        /// <summary>
        /// in 多语言的替换功能
        /// </summary>
        /// <param name="cmdText">"月份:{1}{month}",</param>
        public static string ReplaceCmdWhere(string cmdText, IList<string> Ids)
        {
            // Replaces every occurrence of the first {...} token with the condition from
            // GetCmdWhere. "t.id{0}" with ids ["a","b"] becomes "t.id in ('a','b')".
            StringBuilder sb = new StringBuilder();
            var ss = cmdText.Split('{', '}');
            // Text with no braces splits into fewer than three parts, and an empty string is
            // returned.
            if (ss != null && ss.Length > 2)
            {
                sb.Append(cmdText.Replace("{" + ss[1] + "}", GetCmdWhere(Ids)));
            }
            return sb.ToString();
        }

        /// <summary>
        /// 拼装iq中in的子句
        /// </summary>
        public static string GetCmdWhere(IList<string> Ids)
        {
            // An empty or null list still returns a comparison, against a fixed literal, so the
            // surrounding SQL stays syntactically complete. This differs from JoinCmdWhere, which
            // returns "".
            if (Ids == null || Ids.Count == 0)
            {
                return "='{00000000-0000-0000-0000-000000000000}'";
            }
            StringBuilder sb = new StringBuilder();
            // One id gives "='a'"; more ids give " in ('a','b')".
            if (Ids.Count == 1)
            {
                sb.Append("='");
                sb.Append(EscapeSqlValue(Ids[0]));
                sb.Append("'");                
            }
            else
            {
                sb.Append(" in (");
                int index = 0;
                int count = Ids.Count;
                foreach (string e in Ids)
                {
                    index++;
                    sb.Append("'");
                    sb.Append(EscapeSqlValue(e));
                    sb.Append("'");
                    if (index == count)
                    {
                        sb.Append(")");
                    }
                    else
                    {
                        sb.Append(",");
                    }
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            // A null value is passed through unchanged. Otherwise each single quote is doubled, so
            // O'Neil becomes O''Neil and stays inside its SQL string literal.
            if (value == null)
            {
                return null;
            }
            return value.Replace("'", "''");
        }

        public static IList<string> ConvertList(UFTable table, string fieldName)
        {

            // Distinct values are collected by using each value as its own dictionary key, so
            // repeated column values appear once. DBNull converts to "" through ToString.
            Dictionary<string, string> r = new Dictionary<string, string>();
            string v;
            foreach (DataRow drv in table.DataTable.Rows)
            {
                v = drv[fieldName].ToString();
                r[v] = v;
            }
            // The values are copied out of the dictionary into a new list. Dictionary does not
            // guarantee enumeration order, so callers should not rely on row order.
            IList<string> vals = new List<string>();
            foreach (string s in r.Values)
            {
                vals.Add(s);
            }
            r = null;
            return vals;
        }

        /// <summary>
        /// 设定某一个value值是否在values字符串中包含
        /// </summary>
        public static bool HasValue(string value, string values)
        {
            // values may be separated by ':', ',' or ';', and the comparison ignores case.
            // HasValue("ab", "x;AB") is true. A null or empty value returns false, but a null
            // values string throws at Split first.
            bool result = false;
            string[] ss = values.Split(':', ',', ';');
            if (!string.IsNullOrEmpty(value))
            {
                foreach (var s in ss)
                {
                    if (value.ToLower() == s.ToLower())
                    {
                        result = true;
                        break;
                    }
                }
            }
            return result;
        }
        #endregion
        #region 账簿选项控制函数

        /// <summary>
        /// 是否启用开票核算功能
        /// </summary>
        public static bool IsInvoiceAccount()
        {
            // Enabled only when the PUAccount option value is exactly "1"; any other value counts
            // as disabled.
            var accountService = ServiceFactory.getService(typeof(Ufida.T.SM.AccountOption.Interface.IAccountOptionService)) as Ufida.T.SM.AccountOption.Interface.IAccountOptionService;
            var accountOptionInfo = accountService.GetAccountInfo("", "PUAccount");
            if (accountOptionInfo.Value == "1")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 是否启用存货分类关联
        /// </summary>
        public static bool IsInventoryClass()
        {
            var accountService = ServiceFactory.getService(typeof(Ufida.T.SM.AccountOption.Interface.IAccountOptionService)) as Ufida.T.SM.AccountOption.Interface.IAccountOptionService;
            // This check and the next three treat only "0" as off. Any other value, including
            // empty or null, returns true.
            var accountOptionInfo = accountService.GetAccountInfo("UA", "IsInventoryClass");
            if (accountOptionInfo.Value == "0")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 是否启用伙伴分类
        /// </summary>
        public static bool IsPartnerClass()
        {
            var accountService = ServiceFactory.getService(typeof(Ufida.T.SM.AccountOption.Interface.IAccountOptionService)) as Ufida.T.SM.AccountOption.Interface.IAccountOptionService;
            Ufida.T.SM.AccountInfo.DTO.AccInformationDTO accountOptionInfo = accountService.GetAccountInfo("UA", "IsPartnerClass");
            if (accountOptionInfo.Value == "0")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 是否启用多币种功能
        /// </summary>
        public static bool IsMultiCurrency()
        {
            var accountService = ServiceFactory.getService(typeof(Ufida.T.SM.AccountOption.Interface.IAccountOptionService)) as Ufida.T.SM.AccountOption.Interface.IAccountOptionService;
            var accountOptionInfo = accountService.GetAccountInfo("UA", "IsMultiCurrency");
            if (accountOptionInfo.Value == "0")
            {
                return false;
            }
            return true;
        }

        public static bool HaveUsedMultiUnit()
        {
            var accountService = ServiceFactory.getService(typeof(Ufida.T.SM.AccountOption.Interface.IAccountOptionService)) as Ufida.T.SM.AccountOption.Interface.IAccountOptionService;
            var accountOptionInfo = accountService.GetAccountInfo("UA", "HaveUsedMultiUnit");
            if (accountOptionInfo.Value == "0")
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 是否启用业务工作流
        /// </summary>
        public static bool IsPUMerger()
        {
            var accountService = ServiceFactory.getService(typeof(Ufida.T.SM.AccountOption.Interface.IAccountOptionService)) as Ufida.T.SM.AccountOption.Interface.IAccountOptionService;
            // Returns true only when the PUWorkflow option value is "0", and false for every other
            // value.
            var accountOptionInfo = accountService.GetAccountInfo("PU", "PUWorkflow");
            if (accountOptionInfo.Value == "0")
            {
                return true;
            }
            return false;
        }


        #endregion

        #region 账簿选项无控制函数

        public static string GeSystemBeginDate()
        {
            var accountInfoService = ServiceFactory.getService(typeof(AccountInfo)) as AccountInfo;
            // The result of GetFirstPeriodInfo is cast to PeriodDTO, so any other returned type
            // throws InvalidCastException.
            var currentBaseAccountBeginDate = (Ufida.T.SM.PeriodSetting.DTO.PeriodDTO)accountInfoService.GetFirstPeriodInfo();
            // The time part is written as literal zeros in a "yyyy-MM-dd 00:00:00" string that can
            // be embedded in SQL.
            return currentBaseAccountBeginDate.DBegin.ToString("yyyy-MM-dd 00:00:00");
        }

        #endregion

        #region 层次汇总相关函数

        /// <summary>
        /// 是否拥有汇总层次-关联部门，关联往来客户...
        /// </summary>
        /// <param name="dict">拥有数据的汇总层次</param>
        /// <returns>有返回true</returns>
        public static bool HasGroupLevel(Dictionary<string, string> dict)
        {
            // Dimension keys are read left to right and reading stops at the first "true".
            // isGrather is read only when some dimension is on, and the method returns true only
            // when it is "1".
            if (dict["isDepartment"] == "true"
                || dict["isSaleDepartment"] == "true"
                || dict["isPartnerClass"] == "true"
                || dict["isDistrict"] == "true"
                || dict["isInventoryClass"] == "true")
            {
                if (dict["isGrather"] == "1")
                {
                    return true;
                }
            }
            return false;
        }

        #endregion

        #region 多NVarchar与Decimal字段相关

        /// <summary>
        /// 拼装多NVarchar与Decimal字段
        /// </summary>
        /// <param name="voucherName">单据名称</param>
        /// <param name="voucherType">单据类别</param>
        /// <param name="isUnion">是否是多单据类别</param>
        public static string SqlCategoryOfDefine(string voucherName, UserDefineSourceType voucherType, bool isUnion)
        {
            // Every generated column line ends with ",\n". Output order is private nvarchar,
            // private decimal, public nvarchar, public decimal.
            var sb = new StringBuilder("\n");
            var priSb = new StringBuilder("\n");
            var priSb2 = new StringBuilder("\n");
            var pubSb = new StringBuilder("\n");
            var pubSb2 = new StringBuilder("\n");
            int priIndex = 0, pubIndex = 0;
            // MainAndDetail uses 6 private and 6 public columns, MainObject 4 and 4, and any other
            // type 5 private and no public ones.
            if (voucherType == UserDefineSourceType.MainAndDetail)
            {
                priIndex = pubIndex = 6;
            }
            else if (voucherType == UserDefineSourceType.MainObject)
            {
                priIndex = pubIndex = 4;
            }
            else
            {
                priIndex = 5;
            }
            //转化
            if (!isUnion)
            {
                for (int i = 1; i <= priIndex; i++)
                {
                    // Each alias is voucherName joined to the column name without a dot.
                    // voucherName "v" and i=1 give "v.priuserdefnvc1 vpriuserdefnvc1,".
                    priSb.Append(voucherName + ".priuserdefnvc" + i + " " + voucherName + "priuserdefnvc" + i + ",\n");
                    priSb2.Append(voucherName + ".priuserdefdecm" + i + " " + voucherName + "priuserdefdecm" + i + ",\n");
                }

                if (pubIndex > 0)
                {
                    for (int i = 1; i <= pubIndex; i++)
                    {
                        pubSb.Append(voucherName + ".pubuserdefnvc" + i + " " + voucherName + "pubuserdefnvc" + i + ",\n");
                        pubSb2.Append(voucherName + ".pubuserdefdecm" + i + " " + voucherName + "pubuserdefdecm" + i + ",\n");
                    }
                }
            }
            else
            {
                // In union mode the text columns stay real, but the decimal columns become "null
                // alias" except private decimals of Balance. Every branch still supplies the same
                // aliases in the same order.
                for (int i = 1; i <= priIndex; i++)
                {
                    priSb.Append(voucherName + ".priuserdefnvc" + i + " " + voucherName + "priuserdefnvc" + i + ",\n");
                    if (voucherType == UserDefineSourceType.Balance)
                    {
                        priSb2.Append(voucherName + ".priuserdefdecm" + i + " " + voucherName + "priuserdefdecm" + i + ",\n");
                    }
                    else
                    {
                        priSb2.Append("null " + voucherName + "priuserdefdecm" + i + ",\n");
                    }
                }

                for (int i = 1; i <= pubIndex; i++)
                {
                    pubSb.Append(voucherName + ".pubuserdefnvc" + i + " " + voucherName + "pubuserdefnvc" + i + ",\n");
                    pubSb2.Append("null " + voucherName + "pubuserdefdecm" + i + ",\n");
                }
            }

            sb.Append(priSb.ToString() + priSb2.ToString() + pubSb.ToString() + pubSb2.ToString());
            return sb.ToString();
        }

        #endregion

        #region 根据URLquery获得汇总层次
        public static IList<string> GetUrlGroupInfo(string urlString, string groupType)
        {
            // Only the "[QueryTypes]" parameter is read. Its value is a '|'-separated list of
            // "id,type" pairs. "a,dept|b,cls" with groupType "dept" returns ["a"].
            var obj = System.Web.HttpUtility.ParseQueryString(urlString);
            var r = new List<string>();
            var urlInfo = obj["[QueryTypes]"];
            if (urlInfo != null && urlInfo != "")
            {
                var parentDepartments = urlInfo.Split('|');
                foreach (var e in parentDepartments)
                {
                    // Each pair must contain a comma, or ss[1] is out of range. Pairs with an
                    // empty id are skipped, and the type comparison is case-sensitive.
                    var ss = e.Split(',');
                    if (!string.IsNullOrEmpty(ss[0]) && ss[1] == groupType)
                    {
                        r.Add(ss[0]);
                    }
                }

            }
            return r;
        }

        #endregion

        #region 全视图参数中获取
        /// <summary>
        /// 从全视图参数中获取参数
        /// </summary>
        public static bool GetManageFullViewArgu(ReportSqlContext sqlContext)
        {
            // Returns true only when FromSourceName equals "ManageFullView" and a SolutionID is
            // present.
            var param = sqlContext.QueryString;
            
            if(!string.IsNullOrEmpty(param["FromSourceName"]) && param["FromSourceName"] == "ManageFullView" && !string.IsNullOrEmpty(param["SolutionID"]))
            {
                return true;
            }
            return false;
        }
        
        #endregion

        /// <summary>
        /// 获得登录日期
        /// </summary>
        public static DateTime GetLoginDate()
        { 
             // The login date is read from the purchase option service. The cast result is used
             // directly, so a missing service surfaces as NullReferenceException.
             var loginDate = (ServiceFactory.getService(typeof(IPurchaseOption)) as IPurchaseOption).GetLoginDate();
             return loginDate;
        }
    }
}
