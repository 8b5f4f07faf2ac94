/*
 * Builds SQL WHERE fragments for report views from a query-parameter dictionary, and builds
 * per-user data-permission filters. The date-condition methods take the caller's "whereSql" text
 * and/or the begDate, endDate or EndDate values. They then add, extract or neutralise VoucherDate
 * comparisons and pass the result through SepcialField. SepcialField calls SetFieldMap to reset
 * the shared field map for a voucher-type code, then renames the generic names VoucherDate,
 * IdMarketingOrgan and IdCustomerType to that view's real columns, returning a Partner join
 * through an out parameter when needed. Default date bounds come from the account-info service's
 * first period or first unclosed period. The Get…AuthSql methods map permission DTO names to
 * columns and hand them to GetStrAuthSql, which wraps the session user's condition as " and (...)
 * ".
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// Base class for report view queries: derived classes implement Query and call these helpers.
    /// An instance keeps the field map in the fieldMap field between calls, and every SepcialField
    /// call reads whatever SetFieldMap last left there.
    /// </summary>
    public abstract class AbstractViewQuery : IViewQuery
    {
        /// <summary>
        /// 数据库操作
        /// </summary>
        public Ufida.T.EAP.Dal.DBSession dao = Ufida.T.EAP.Dal.DBSessionFactory.getUserCtrlTranSession();
  
        
        /// <summary>
        /// Backing store for FieldMap. It stays null until FieldMap is first read. SetFieldMap sets
        /// it back to null so that the next FieldMap read builds a fresh default map before new
        /// column names are written into it.
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> fieldMap;
        /// <summary>
        /// 一层视图表中真实对应的字段名字（在具体的模块里的FieldFormat方法设置）
        /// </summary>
        private Dictionary<string, Dictionary<string, string>> FieldMap
        {
            get
            {
                // Each rebuild creates the three keys VoucherDate, IdMarketingOrgan and
                // IdCustomerType, each with an empty fieldName and joinSql. An empty fieldName
                // tells SepcialField to leave that generic name unchanged in the SQL.
                if (fieldMap == null)
                {
                    fieldMap = new Dictionary<string, Dictionary<string, string>>() { 
                            { "VoucherDate",new Dictionary<string,string>(){ 
                             {"fieldName","" },
                            {"joinSql","" }
                            }
                            }, 
                           { "IdMarketingOrgan",new Dictionary<string,string>(){ {"fieldName","" },{"joinSql","" }}},
                            { "IdCustomerType",new Dictionary<string,string>(){ {"fieldName","" },{"joinSql","" }}}
                    };
                }
                return fieldMap;
            }
            set { fieldMap = value; }
        }


        /// <summary>
        /// 查询数据
        /// </summary>
        /// <param name="queryParameters">条件对象</param>
        /// <returns>查询结果</returns>
        public abstract DataTable Query(Dictionary<string, object> queryParameters);
       
        /// <summary>
        /// 构造sql来替换一层视图中条件sql
        /// </summary>
        /// <param name="queryParameters">条件对象</param>         
        /// <param name="voucherTypeCode">单据表格代码</param>  
        /// <param name="joinSql">需要使用关联客户sql返回</param>
        /// <param name="specialField">特殊字段数组（如：交货供应商，交货客户）</param>        
        /// <returns>sql串</returns>
        public string FirstLayerWhereSql(Dictionary<string, object> queryParameters, string voucherTypeCode, out string joinSql, params string[] specialField)
        {
            // The caller's condition is used unchanged apart from the column renaming. The indexer
            // throws KeyNotFoundException when "whereSql" is absent, and the as-cast gives null
            // when the value is not a string.
            string whereSql = queryParameters["whereSql"] as string;            
            return SepcialField(whereSql, voucherTypeCode, out joinSql, specialField);
        }
        
        /// <summary>
        ///构造sql来替换一层视图(第一层期初供应商统计表)  voucherdate<期初
        /// </summary>
        /// <param name="queryParameters"></param>
        /// <returns></returns>
        public string FirstLayerWhereSqlBegDate(Dictionary<string, object> queryParameters, string voucherTypeCode, out string joinSql, params string[] specialField)
        {
            string whereSql = queryParameters["whereSql"] as string;
            string beginDate = string.Empty;
            // Takes the first quoted literal after the first ">=" as the start date. For " a>='X'
            // and b<='Y'", the substring from ">=" split on the quote gives [">=", "X", " and
            // b<=", "Y", ""], so beginDate becomes "X". The first ">=" is used whatever column it
            // belongs to.
            if (whereSql.Contains(">="))
            {                
                string temp = "'";
                string[] arr = whereSql.Substring(whereSql.IndexOf(">=")).Split(temp.ToCharArray());
                // When no quote follows the ">=", the split yields a single element and beginDate
                // stays empty.
                if (arr.Length > 1)
                {
                    beginDate = arr[1];
                }
            }
            else
            {
                // With no lower bound in the condition, the start of the first accounting period
                // from GetSysBeginDate is used instead.
                beginDate = GetSysBeginDate();
            }          

            // The result holds only this single "before the start date" condition. All other
            // clauses of the incoming whereSql are dropped here, so the query covers the balance
            // brought forward up to the period start.
            beginDate = " VoucherDate<'" + beginDate + "' ";
            
            return SepcialField(beginDate, voucherTypeCode, out joinSql, specialField);
        }

        /// <summary>
        /// 构造sql来替换一层视图(上期供应商统计表) voucherdate<上年年末
        /// </summary>
        /// <param name="queryParameters"></param>
        /// <returns></returns>
        public string FirstLayerWhereSqlEndDate(Dictionary<string, object> queryParameters, string voucherTypeCode, out string joinSql, params string[] specialField)
        {
            string whereSql = queryParameters["whereSql"] as string;

            string sql = "";
            // Reads the key "EndDate" with a capital E, while the SecondLayer methods read
            // "endDate". Keys in a default Dictionary are matched case-sensitively.
            if (queryParameters.ContainsKey("EndDate") && !string.IsNullOrEmpty(queryParameters["EndDate"] as string))
            {
                // Doubling single quotes keeps the value inside the SQL string literal it is
                // placed in.
                sql += " and VoucherDate<='" + (queryParameters["EndDate"] as string).Replace("'", "''") + "' ";
            }
            // The lazy pattern matches from "VoucherDate" through the next quoted literal, so each
            // date comparison becomes 1=1. For example, "VoucherDate>='X' and VoucherDate<='Y'"
            // becomes "1=1 and 1=1" and the other clauses are kept.
            whereSql = Regex.Replace(whereSql, "VoucherDate.*?'.*?'", "1=1");
            // The new upper bound is appended only after the regex has run; appending it first
            // would let the regex turn it into 1=1 as well.
            sql = whereSql + sql;

            return SepcialField(sql, voucherTypeCode, out joinSql, specialField);
        }

      
        /// <summary>
        /// 构造sql 来替换一层视图中条件sql
        /// </summary>
        /// <param name="queryParameters">条件对象</param>         
        /// <param name="voucherTypeCode">单据表格代码</param> 
        /// <param name="joinSql">需要使用关联客户sql返回</param>
        /// <param name="specialField">特殊字段数组（如：交货供应商，交货客户）</param>
        /// <returns>sql串</returns>
        public string SpecialEndDate(Dictionary<string, object> queryParameters, string voucherTypeCode, out string joinSql, params string[] specialField)
        {
            string whereSql = string.Empty;
            // With a "whereSql" parameter the caller's condition is reused. Without one, a
            // condition is assembled from begDate/endDate by SecondLayerWhereSql. Either call also
            // sets joinSql.
            if (queryParameters.ContainsKey("whereSql"))
            {
                whereSql = FirstLayerWhereSql(queryParameters, voucherTypeCode, out joinSql);
            }
            else
            {
                whereSql = SecondLayerWhereSql(queryParameters, voucherTypeCode, out joinSql);
            }
            //如果不包含包含小于等于时间（无'结束日期'查询条件），截至日期为第一个未结束期间
            if (!whereSql.Contains("<="))
            {              
                // The returned condition is only an upper bound at the end date of the first
                // period not yet closed. The second SepcialField call overwrites the joinSql set
                // by the earlier call.
                string endDateFirstNoEndAccperiod = " VoucherDate<='" + GetFirstNoTerminalProcessedPeriod() + "'";
                return SepcialField(endDateFirstNoEndAccperiod, voucherTypeCode, out joinSql, specialField);  
            }

            // Callers receive null when the condition already has an upper bound; joinSql then
            // keeps the value from the first-layer or second-layer call above.
            return null;
        }
        
        /// <summary>
        /// 构造sql 来替换二层视图中条件sql
        /// </summary>
        /// <param name="whereSql">一层的查询语句</param>       
        /// <param name="voucherTypeCode">单据表格代码</param> 
        /// <param name="joinSql">需要使用关联客户sql返回</param>
      /// <param name="specialField">特殊字段数组（如：交货供应商，交货客户）</param>
        /// <returns>sql串</returns>
        public string SecondLayerWhereSql(Dictionary<string, object> queryParameters, string voucherTypeCode, out string joinSql, params string[] specialField)
        {
            // An absent or empty "whereSql" starts as " 1=1 ", so the " and …" clauses below
            // always follow a valid predicate. Example: no whereSql, begDate "X" and endDate "Y"
            // give " 1=1  and VoucherDate>='X'  and VoucherDate<='Y' " before renaming.
            string whereSql = queryParameters.ContainsKey("whereSql") ? queryParameters["whereSql"] as string : string.Empty;
            if (string.IsNullOrEmpty(whereSql))
            {
                whereSql = " 1=1 ";
            }
            // Each bound is added only when its key exists and holds a non-empty string. A
            // non-string value casts to null and is skipped.
            if (queryParameters.ContainsKey("begDate") && !string.IsNullOrEmpty(queryParameters["begDate"] as string))
            {
                whereSql += " and VoucherDate>='" + (queryParameters["begDate"] as string).Replace("'", "''") + "' ";
            }
            if (queryParameters.ContainsKey("endDate") && !string.IsNullOrEmpty(queryParameters["endDate"] as string))
            {
                whereSql += " and VoucherDate<='" + (queryParameters["endDate"] as string).Replace("'", "''") + "' ";
            }            
            return SepcialField(whereSql, voucherTypeCode, out joinSql, specialField);
        }

        /// <summary>
        /// 构造sql 来替换二层视图中条件sql VoucherDate<'起始日期'
        /// </summary>
        /// <param name="whereSql">一层的查询语句</param>       
        /// <param name="voucherTypeCode">单据表格代码</param> 
        /// <param name="joinSql">需要使用关联客户sql返回</param>
        /// <param name="specialField">特殊字段数组（如：交货供应商，交货客户）</param>
        /// <returns>sql串</returns>
        public string SecondLayerWhereSqlBegDate(Dictionary<string, object> queryParameters, string voucherTypeCode, out string joinSql, params string[] specialField)
        {
            // Delegates entirely to the first-layer begin-date logic, so it also needs the
            // "whereSql" key and returns only the "VoucherDate<start" condition.
            return FirstLayerWhereSqlBegDate(queryParameters, voucherTypeCode, out joinSql);
        }

        /// <summary>
        /// 构造sql 来替换二层视图中条件sql(上期现金/银行账统计表) Voucherdate<=上年年末
        /// </summary>
        /// <param name="whereSql">一层的查询语句</param>       
        /// <param name="voucherTypeCode">单据表格代码</param> 
        /// <param name="joinSql">需要使用关联客户sql返回</param>
        /// <param name="specialField">特殊字段数组（如：交货供应商，交货客户）</param>
        /// <returns>sql串</returns>
        public string SecondLayerWhereSqlEndDate(Dictionary<string, object> queryParameters, string voucherTypeCode, out string joinSql, params string[] specialField)
        {
            // Same steps as FirstLayerWhereSqlEndDate, except that the new upper bound comes from
            // the lowercase "endDate" key.
            string whereSql = queryParameters["whereSql"] as string;
            string sql = "";

            if (queryParameters.ContainsKey("endDate") && !string.IsNullOrEmpty(queryParameters["endDate"] as string))
            {
                sql += " and VoucherDate<='" + (queryParameters["endDate"] as string).Replace("'", "''") + "' ";
            }
            // Turns every existing VoucherDate comparison into 1=1 before the new bound is
            // appended, so the only remaining date limit is endDate, or none when endDate is
            // empty.
            whereSql = Regex.Replace(whereSql, "VoucherDate.*?'.*?'", "1=1");
            sql = whereSql + sql;

            return SepcialField(sql, voucherTypeCode, out joinSql, specialField);
        }

        /// <summary>
        /// 修改上期供应商统计表，上期现金/银行账统计表，供应商收支明细表，现金/银行账目表 对应的差别字段
        /// </summary>
        /// <param name="whereSql"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public string SepcialField(string whereSql, string voucherTypeCode,out string joinSql, string[] specialField)
        {
            // SetFieldMap must run first: it replaces the map for recognised codes. For an
            // unrecognised code it leaves the map from the previous call on this instance, so
            // those earlier column names are applied again.
            SetFieldMap(voucherTypeCode);
            // joinSql stays empty unless a customer-type condition is present and the current map
            // supplies a join for it.
            joinSql = "";
            // string.Replace is an ordinal, case-sensitive substring replace, so every occurrence
            // of "VoucherDate" is renamed, including occurrences inside longer words.
            if (!string.IsNullOrWhiteSpace(FieldMap["VoucherDate"]["fieldName"]))
            {
                whereSql = whereSql.Replace("VoucherDate", FieldMap["VoucherDate"]["fieldName"]);
            }
            if (!string.IsNullOrWhiteSpace(FieldMap["IdMarketingOrgan"]["fieldName"]))
            {
                whereSql = whereSql.Replace("IdMarketingOrgan", FieldMap["IdMarketingOrgan"]["fieldName"]);
            }
            if (!string.IsNullOrWhiteSpace(FieldMap["IdCustomerType"]["fieldName"]))
            {
                string temp = FieldMap["IdCustomerType"]["fieldName"];
                // The marker "NULL" means the view has no customer-type column. Each
                // "IdCustomerType … 'literal'" comparison becomes " 1=1 ", so "IdCustomerType='X'"
                // no longer filters anything.
                if (temp == "NULL")
                {
                    whereSql = Regex.Replace(whereSql, "IdCustomerType.*?'.*?'", " 1=1 ");
                }
                else
                {
                    // The presence check must come before the Replace below, because the generic
                    // name is gone afterwards. It makes the Partner join be returned only when the
                    // condition really filters by customer type.
                    if (whereSql.Contains("IdCustomerType"))
                    {
                        joinSql = FieldMap["IdCustomerType"]["joinSql"];
                    }
                    whereSql = whereSql.Replace("IdCustomerType", temp);
                }             
            }  
          
            // An empty or whitespace result is turned into " 1=1 " so that it can still be placed
            // after WHERE or AND.
            if (string.IsNullOrWhiteSpace(whereSql))
                whereSql = " 1=1 ";
            return whereSql;
        }

        #region 获取系统/第一个未结帐账套/单据类型开始日期区间
        /// <summary>
        /// 获取系统开始日期
        /// </summary>
        /// <returns></returns>
        public string GetSysBeginDate()
        {            
            //账套信息
            var AccInfo = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(EAP.CommonInterface.SystemManagement.AccountInfo)) as EAP.CommonInterface.SystemManagement.AccountInfo;
            // 获取第一会计期
            var firstPeriod = AccInfo.GetFirstPeriodInfo();
            // The result is the begin date of the first accounting period, cast to PeriodDTO. The
            // custom format writes a literal 00:00:00, so the time is always midnight whatever
            // DBegin contains.
            return ((SM.PeriodSetting.DTO.PeriodDTO)firstPeriod).DBegin.ToString("yyyy-MM-dd 00:00:00");
        }

        /// <summary>
        /// 获取单据类型的系统日期
        /// </summary>
        /// <param name="voucherTypeCode"></param>
        /// <param name="specialField"></param>
        /// <returns></returns>
        public string GetVoucherSysBeginDate(string voucherTypeCode, params string[] specialField)
        {
            // The leading " and " lets the result be appended to an existing condition. The join
            // returned through joinSql is discarded here.
            string vSql = " and VoucherDate>='" + GetSysBeginDate() + "'";
            string joinSql = "";
            vSql = SepcialField(vSql, voucherTypeCode, out joinSql, specialField);
            return vSql;
        }

        /// <summary>
        /// 获取第一个未结帐的账套日期
        /// </summary>
        /// <returns></returns>
        public string GetFirstNoTerminalProcessedPeriod()
        {
            var acc = EAP.Aop.ServiceFactory.getService(typeof(EAP.CommonInterface.SystemManagement.AccountInfo)) as EAP.CommonInterface.SystemManagement.AccountInfo;
            var per = acc.GetFirstNoTerminalProcessedPeriod();
            // Uses the end date (DEnd) of the first period not yet closed, again with the time
            // part written as a literal 00:00:00.
            return ((SM.PeriodSetting.DTO.PeriodDTO)per).DEnd.ToString("yyyy-MM-dd 00:00:00");
        }

        #endregion

        #region 账套信息与账套参数开始
        /// <summary>
        /// 是否选择账套参数：以耗用出库单/销售发票开票日期为核算日期生成凭证。
        /// </summary>
        /// <returns></returns>
        public bool IsSAWorkflow()
        {           
            var service = EAP.Aop.ServiceFactory.getService(typeof(SM.AccountOption.Interface.IAccountOptionService)) as SM.AccountOption.Interface.IAccountOptionService;
            var result = service.GetAccountInfo("SA", "SAWorkflow");
            // True only when the option value is exactly "1"; any other value, including empty,
            // gives false.
            if (result.Value == "1")
                return true;
            return false;

        }

        /// <summary>
        /// 销售账套参数 是否 1)“先发货后开票”＝1 的情况，如果选择是，销售发票与所对应的销售发货单：(1)两次金额核算必须一致；(2)反向控制核算必须一致。
        ///如果选择否，销售发票与所对应的销售发货单：(1)即两次加总金额核算必须一致；(2)反向控制核算可以不一致	
        /// </summary>
        /// <returns></returns>
        public bool IsSADeliveryAccount()
        {
            var service = EAP.Aop.ServiceFactory.getService(typeof(SM.AccountOption.Interface.IAccountOptionService)) as SM.AccountOption.Interface.IAccountOptionService;
            var result = service.GetAccountInfo("SA", "SAAccount");
            // Unlike IsSAWorkflow, this returns true when the option value is "0"; every other
            // value gives false.
            if (result.Value == "0")
                return true;
            return false;
        }

        /// <summary>
        /// 采购账套参数 是否 1)“先入库后开票”＝1 的情况，如果选择是，采购发票与所对应的采购入库单：(1)两次金额核算必须一致；(2)反向控制核算必须一致。
        ///如果选择否，采购发票与所对应的采购入库单：(1)即两次加总金额核算必须一致；(2)反向控制核算可以不一致
        /// </summary>
        /// <returns></returns>
        public bool IsPUArrivalAccount()
        {
            var service = EAP.Aop.ServiceFactory.getService(typeof(SM.AccountOption.Interface.IAccountOptionService)) as SM.AccountOption.Interface.IAccountOptionService;
            var result = service.GetAccountInfo("PU", "PUAccount");
            // Returns true only when the PU option "PUAccount" holds "0", the same inverted test
            // as IsSADeliveryAccount.
            if (result.Value == "0")
                return true;
            return false;
        }
        #endregion

        #region getAuthSql
        /// <summary>
        /// 获得采购订单/采购到货单/采购发票的多选过滤条件(采购到货单/采购发票选择时需判断账套参数是否需要在SQL中把采购到货转换为发票)
        /// </summary>
        /// <returns></returns>
        public string GetPurchaseSql()
        {
            // Keys are permission-type DTO names and values are the columns those permissions
            // restrict. GetStrAuthSql turns the map into the user's filter.
            Dictionary<string, string> dic = new Dictionary<string, string>()
            {
                 {"DepartmentDTO","PurchaseArrival.iddepartment"},
                {"InventoryDTO","PurchaseArrivalDetailDTO.idinventory"},
                { "PersonDTO","PurchaseArrival.idclerk"},
                { "WarehouseDTO","PurchaseArrivalDetailDTO.idwarehouse"},
                {"PartnerDTO","PurchaseArrival.idpartner"},
                 { "ProjectDTO","PurchaseArrival.idproject"}
            };

            string result = GetStrAuthSql(dic);
            // When the option test fails, the generated filter is moved from arrival tables to
            // invoice tables by replacing prefixes. "PurchaseArrival." does not match inside
            // "PurchaseArrivalDetailDTO.", so the two replacements do not interfere.
            if (!IsPUArrivalAccount())
            {
                result = result.Replace("PurchaseArrival.", "PurchaseInvoice.").Replace("PurchaseArrivalDetailDTO.", "PurchaseInvoiceDetailDTO.");
            }

            return result;
        }

        /// <summary>
        /// 获得销售订单/销售发货单/销售出库单/销售发票的多选过滤条件(销售发货单/销售出库单/销售发票选择时需判断账套参数是否需要在SQL中把发货出库转换为发票)
        /// </summary>
        /// <returns></returns>
        public string GetSaleAuthSql()
        {
            // Uses the same permission-key scheme as GetPurchaseSql but points at sale delivery
            // columns, with the customer column standing for the partner.
            Dictionary<string, string> dic = new Dictionary<string, string>()
            {
                {"DepartmentDTO","SaleDelivery.iddepartment"},
                {"InventoryDTO","SaleDeliveryDetailDTO.idinventory"},
                { "PersonDTO","SaleDelivery.idclerk"},
                { "WarehouseDTO","SaleDeliveryDetailDTO.idwarehouse"},
                {"PartnerDTO","SaleDelivery.idcustomer"},
                { "ProjectDTO","SaleDeliveryDetailDTO.idproject"}
            };
            string result = GetStrAuthSql(dic);
            // When IsSADeliveryAccount is false, the delivery table prefixes are rewritten to the
            // matching invoice prefixes, as in GetPurchaseSql.
            if (!IsSADeliveryAccount())
            {
                result = result.Replace("SaleDelivery.", "SaleInvoice.").Replace("SaleDeliveryDetailDTO.", "SaleInvoiceDetailDTO.");
            }
            return result;
        }

        /// <summary>
        /// 销售结算单获得销售订单/销售发货单/销售出库单/销售发票的多选过滤条件
        /// </summary>
        /// <returns></returns>
        public string GetSettleVoucherAuthSql()
        {
            // Store, inventory, person and partner permissions point at the RetailSettle header
            // and RetailSettle_b detail columns. The result is used without any account-option
            // switch.
            Dictionary<string, string> dic = new Dictionary<string, string>()
            {
                {"StoreDTO","RetailSettle.idstore"},
                {"InventoryDTO","RetailSettle_b.idinventory"},
                { "PersonDTO","RetailSettle.idperson"},
                {"PartnerDTO","RetailSettle.idcustomer"}
            };
            string result = GetStrAuthSql(dic);
            return result;
        }

        /// <summary>
        /// 调拨单/调拨出库单/调拨入库单通用过滤(以and开头)
        /// </summary>
        /// <returns></returns>
        public string GetDistriCostVoucherAuthSql()
        {
            // Covers seven permission types on the RDRecord header and RDRecord_b detail columns.
            // It passes the GetStrAuthSql result straight through, so it starts with " and ".
            Dictionary<string, string> dic = new Dictionary<string, string>()
            {                
                {"DepartmentDTO","RDRecord.iddepartment"},
                {"StoreDTO","RDRecord.idstore"},
                { "PersonDTO","RDRecord.idclerk"},               
                {"WarehouseDTO","RDRecord_b.idwarehouse"},
                {"PartnerDTO","RDRecord.idpartner"},
                {"InventoryDTO","RDRecord_b.idinventory"},
                { "ProjectDTO","RDRecord_b.idproject"}
            };
            return GetStrAuthSql(dic);
        }

        /// <summary>
        /// 获得采购订单的过滤条件
        /// </summary>
        /// <returns></returns>
        public String GetPurchaseOrderAuthSql()
        {
            // Header fields come from purchaseorder and detail fields from the alias ppbo; the
            // query that uses this filter must define those aliases.
            Dictionary<string, string> dic = new Dictionary<string, string>()
            {
                {"DepartmentDTO","purchaseorder.iddepartment"},
                {"InventoryDTO","ppbo.idinventory"},
                { "PersonDTO","purchaseorder.idclerk"},
                {"PartnerDTO","purchaseorder.idpartner"},
                { "ProjectDTO","ppbo.idproject"}
            };
            return GetStrAuthSql(dic);
        }
        /// <summary>
        /// 获取销售订单的过滤条件
        /// </summary>
        /// <returns></returns>
        public String GetSaleOrderAuthSql()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>()
            {
                {"DepartmentDTO","SaleOrder.iddepartment"},
                {"InventoryDTO","SaleOrderDetailDTO.idinventory"},
                { "PersonDTO","SaleOrder.idclerk"},
                {"PartnerDTO","SaleOrder.idcustomer,SaleOrder.idsettleCustomer"},
                { "ProjectDTO","SaleOrderDetailDTO.idproject"}
            };
            return GetStrAuthSql(dic);
        }
        /// <summary>
        /// 获取销售发货单的过滤条件
        /// </summary>
        /// <returns></returns>
        public String GetSaleDispatchAuthSql()
        {
            // Uses RDRecord columns like the transfer filter, but has no StoreDTO entry.
            Dictionary<string, string> dic = new Dictionary<string, string>()
            {
                {"DepartmentDTO","RDRecord.iddepartment"},
                { "PersonDTO","RDRecord.idclerk"},               
                {"WarehouseDTO","RDRecord_b.idwarehouse"},
                {"PartnerDTO","RDRecord.idpartner"},
                {"InventoryDTO","RDRecord_b.idinventory"},
                { "ProjectDTO","RDRecord_b.idproject"}
            };
            return GetStrAuthSql(dic);
        }

        /// <summary>
        /// 获得产成品入库单/材料出库单/其他入库单/其他出库单多选过滤条件
        /// </summary>
        /// <returns></returns>
        public string GetOtherDispatchAuthSql()
        {
            // Uses the same RDRecord mapping without partner or store permissions, since only
            // department, person, warehouse, inventory and project are listed.
            Dictionary<string, string> dic = new Dictionary<string, string>()
            {
                {"DepartmentDTO","RDRecord.iddepartment"},
                { "PersonDTO","RDRecord.idclerk"},
                {"WarehouseDTO","RDRecord_b.idwarehouse"},
                {"InventoryDTO","RDRecord_b.idinventory"},
                { "ProjectDTO","RDRecord_b.idproject"}
            };
            return GetStrAuthSql(dic);
        }
      
     
        #region 资金收支权限条件
        /// <summary>
        /// 收款单授权过滤条件(仅供现金流量统计表)使用
        /// </summary>
        /// <returns></returns>
        public string GetIncomeAuthSql()
        {
            // Entries are set through the indexer, so assigning the same key twice would keep only
            // the last value instead of throwing.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic["PartnerDTO"] = "IncomeVoucherDTO.Idpartner";
            dic["DepartmentDTO"] = "IncomeVoucherDTO.idDepartment";
            dic["PersonDTO"] = "IncomeVoucherDTO.idClerk";
            dic["ProjectDTO"] = "IncomeVoucherDTO.idproject";
            return GetStrAuthSql(dic);
        }
        /// <summary>
        /// 付款单授权过滤条件           
        /// </summary>
        /// <returns></returns>
        public string GetPaymentVoucherAuthSql()
        {
            // All four permission types point at columns of the alias arap, which the query using
            // this filter must define.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic["PartnerDTO"] = "arap.Idpartner";
            dic["DepartmentDTO"] = "arap.Iddepartment";
            dic["PersonDTO"] = "arap.Idperson";
            dic["ProjectDTO"] = "arap.Idproject";
            return GetStrAuthSql(dic);
        }
        /// <summary>
        /// 费用单授权过滤条件
        /// </summary>
        /// <returns></returns>
        public string GetExpenseAuthSql()
        {
            // Project is checked on the Detail alias while the other permissions use
            // ExpenseVoucherDTO header columns.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic["DepartmentDTO"] = "ExpenseVoucherDTO.iddepartment";
            dic["PersonDTO"] = "ExpenseVoucherDTO.idClerk";
            dic["PartnerDTO"] = "ExpenseVoucherDTO.idpartner";
            dic["ProjectDTO"] = "Detail.idproject";
            return GetStrAuthSql(dic);
        }
        /// <summary>
        /// 应收/应付单授权过滤条件(供应商/客户收支明细表)
        /// </summary>
        /// <returns></returns>
        public string GetPaymentAccountSql()
        {            
            // Only department, person and partner are restricted, all on the Detail alias.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic["DepartmentDTO"] = "Detail.iddepartment";
            dic["PersonDTO"] = "Detail.idperson";
            dic["PartnerDTO"] = "Detail.idpartner";
            return GetStrAuthSql(dic);
        }
        /// <summary>
        /// 获得现金/银行账统计表的过滤sql
        /// </summary>
        /// <returns></returns>
        public string GetCashSumSql()
        {
            // Only bank-account permission applies, checked against
            // CashAccountDaily.idbankaccount.
            Dictionary<string, string> dic = new Dictionary<string, string>() { { "BankAccountDTO", "CashAccountDaily.idbankaccount" } };
            return GetStrAuthSql(dic);
        }
        /// <summary>
        ///获得应收账款统计表的过滤sql
        /// </summary>
        /// <returns></returns>
        public string GetReceiveAccountSumSql()
        {
            // Same mapping as GetPaymentAccountSql: department, person and partner on the Detail
            // alias.
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic["DepartmentDTO"] = "Detail.iddepartment";
            dic["PersonDTO"] = "Detail.idperson";
            dic["PartnerDTO"] = "Detail.idpartner";
            return GetStrAuthSql(dic);
        }

        /// <summary>
        /// 现金流量表的过滤sql
        /// </summary>
        /// <returns></returns>
        public string GetCashSumAccountAuthSql()
        {
            // Same bank-account permission as GetCashSumSql, but on the CashAccount table.
            Dictionary<string, string> dic = new Dictionary<string, string>() { { "BankAccountDTO", "CashAccount.idbankaccount" } };
            return GetStrAuthSql(dic);
        }


        #endregion
        /// <summary>
        /// 构造授权过滤条件
        /// </summary>
        /// <param name="dic"></param>
        /// <returns></returns>
        public string GetStrAuthSql(Dictionary<string, string> dic)
        {           
            // Reads the current user from the session's "UserInfo" entry. If that entry is missing
            // or of another type, the as-cast yields null and reading UserID throws
            // NullReferenceException.
            var userSession = EAP.Aop.Session.SessionManager.getSession();
            var userInfo = userSession["UserInfo"] as EAP.DataStruct.Context.UserInfo;
            string situationSql = SASqlHelper.GetDataAuthSql(userInfo.UserID,dic);
            // The condition is wrapped in parentheses with a leading " and " so callers can append
            // it to an existing WHERE without disturbing OR precedence.
            return " and (" + situationSql + " ) ";
        }
        #endregion

       
        #region 视图名对应的字段名修改

        /// <summary>
        /// Fills the field map for one voucher-type or view code. Each recognised case first sets
        /// fieldMap to null so that the FieldMap getter builds fresh defaults; this clears names
        /// set for a previously used code.
        /// </summary>
        private void SetFieldMap(string key)
        {

            // The default branch does nothing, so an unlisted code keeps whatever mapping the
            // previous call on this instance left. Only arap_detail and cs_cashaccount rename
            // VoucherDate.
            switch (key)
            {
                // The customer type is read from the joined Partner row, so the join is emitted
                // together with the renamed column.
                case "ST1021": //零售出库单 销售出库单
                    fieldMap = null;
                    FieldMap["IdMarketingOrgan"]["fieldName"] = "rdrecord.IdMarketingOrgan"; 
                    FieldMap["IdCustomerType"]["fieldName"] = "[Partner].CustomerType";
                    FieldMap["IdCustomerType"]["joinSql"] = " left JOIN AA_Partner [Partner] on [Partner].id=rdrecord.idpartner "; //销售出库单,零售出库单
                    break;
                    case "ST1024":
                    fieldMap = null;
                    FieldMap["IdMarketingOrgan"]["fieldName"] = "rdrecord.IdMarketingOrgan";
                    // The "NULL" marker makes SepcialField turn customer-type comparisons into 1=1
                    // instead of renaming them; no join is needed.
                    FieldMap["IdCustomerType"]["fieldName"] = "NULL" ;
                    FieldMap["IdCustomerType"]["joinSql"] ="";
                        break;
                //费用统计表CS02
                case "CS02":
                    fieldMap = null;
                    FieldMap["IdMarketingOrgan"]["fieldName"] = "ExpenseVoucherDTO.IdMarketingOrgan";
                    FieldMap["IdCustomerType"]["fieldName"] = "[Partner].CustomerType";
                    FieldMap["IdCustomerType"]["joinSql"] = " left JOIN AA_Partner [Partner] on ExpenseVoucherDTO.idpartner=[Partner].id ";
                    break;

                // Columns are qualified with the arap alias, matching GetPaymentVoucherAuthSql.
                case "ARAP01":
                    fieldMap = null;
                    FieldMap["IdMarketingOrgan"]["fieldName"] = "arap.IdMarketingOrgan";
                    FieldMap["IdCustomerType"]["fieldName"] = "[Partner].CustomerType";
                    FieldMap["IdCustomerType"]["joinSql"] = " left JOIN AA_Partner [Partner] on arap.idpartner=[Partner].id ";
                    break;

                //销售发货单统计表ST1025
                case "ST1025":
                    fieldMap = null;
                    FieldMap["IdMarketingOrgan"]["fieldName"] = "rdrecord.IdMarketingOrgan";
                    FieldMap["IdCustomerType"]["fieldName"] = "[Partner].CustomerType";
                    FieldMap["IdCustomerType"]["joinSql"] = " left JOIN AA_Partner [Partner] on [Partner].id=rdrecord.idpartner ";
                    break;

                // The purchase cases PU02, PU03 and PU04 differ only in which header table
                // supplies IdMarketingOrgan and the partner id for the join.
                case "PU02":
                    fieldMap = null;
                    FieldMap["IdMarketingOrgan"]["fieldName"] = "purchaseorder.IdMarketingOrgan";
                    FieldMap["IdCustomerType"]["fieldName"] = "[Partner].CustomerType";
                    FieldMap["IdCustomerType"]["joinSql"] = "left JOIN AA_Partner [Partner] on purchaseorder.idpartner=[Partner].id";
                    break;

                case "PU03":
                    fieldMap = null;
                    FieldMap["IdMarketingOrgan"]["fieldName"] = "purchasearrival.IdMarketingOrgan";
                    FieldMap["IdCustomerType"]["fieldName"] = "[Partner].CustomerType";
                    FieldMap["IdCustomerType"]["joinSql"] = "left JOIN AA_Partner [Partner] on purchaseArrival.idpartner=[Partner].id";
                    break;

                case "PU04":
                    fieldMap = null;
                    FieldMap["IdMarketingOrgan"]["fieldName"] = "purchaseinvoice.IdMarketingOrgan";
                    FieldMap["IdCustomerType"]["fieldName"] = "[Partner].CustomerType";
                    FieldMap["IdCustomerType"]["joinSql"] = "left JOIN AA_Partner [Partner] on purchaseInvoice.idpartner=[Partner].id";
                    break;

                // The sale cases SA03, SA04 and SA05 join Partner on the customer column instead
                // of a partner column.
                case "SA03":
                    fieldMap = null;
                    FieldMap["IdMarketingOrgan"]["fieldName"] = "saleorder.IdMarketingOrgan";
                    FieldMap["IdCustomerType"]["fieldName"] = "[Partner].CustomerType";
                    FieldMap["IdCustomerType"]["joinSql"] = "left JOIN AA_Partner [Partner] on saleorder.idcustomer=[Partner].id";
                    break;

                case "SA04":
                    fieldMap = null;
                    FieldMap["IdMarketingOrgan"]["fieldName"] = "saledelivery.IdMarketingOrgan";
                    FieldMap["IdCustomerType"]["fieldName"] = "[Partner].CustomerType";
                    FieldMap["IdCustomerType"]["joinSql"] = "left JOIN AA_Partner [Partner] on saleDelivery.idcustomer=[Partner].id";
                    break;

                case "SA05":
                    fieldMap = null;
                    FieldMap["IdMarketingOrgan"]["fieldName"] = "saleinvoice.IdMarketingOrgan";
                    FieldMap["IdCustomerType"]["fieldName"] = "[Partner].CustomerType";
                    FieldMap["IdCustomerType"]["joinSql"] = "left JOIN AA_Partner [Partner] on saleInvoice.idcustomer=[Partner].id";
                    break;

                // Retail settlement joins Partner through RetailSettle.idcustomer.
                case "RE20":
                    fieldMap = null;
                    FieldMap["IdMarketingOrgan"]["fieldName"] = "RetailSettle.IdMarketingOrgan";
                    FieldMap["IdCustomerType"]["fieldName"] = "[Partner].CustomerType";
                    FieldMap["IdCustomerType"]["joinSql"] = "left JOIN AA_Partner [Partner] on RetailSettle.idcustomer=[Partner].id";
                    break;

                // Income vouchers use the incomevoucherdto alias for both the organ column and the
                // join.
                case "CS03":
                    fieldMap = null;
                    FieldMap["IdMarketingOrgan"]["fieldName"] = "incomevoucherdto.IdMarketingOrgan";
                    FieldMap["IdCustomerType"]["fieldName"] = "[Partner].CustomerType";
                    FieldMap["IdCustomerType"]["joinSql"] = "left JOIN AA_Partner [Partner] on incomevoucherdto.idpartner=[Partner].id";
                    break;



                // Besides the organ and customer-type mapping, VoucherDate is renamed to
                // detail.registerdate, so date bounds filter on that column.
                case "arap_detail":
                    fieldMap = null;
                    FieldMap["IdMarketingOrgan"]["fieldName"] = "detail.IdMarketingOrgan";
                    FieldMap["VoucherDate"]["fieldName"] = "detail.registerdate";
                    FieldMap["IdCustomerType"]["fieldName"] = "[Partner].CustomerType";
                    FieldMap["IdCustomerType"]["joinSql"] = "left JOIN AA_Partner [Partner] on detail.idpartner=[Partner].id";
                    break;
                // VoucherDate becomes sourceVoucherDate here. Since Replace is a substring
                // replace, a condition that already holds "sourceVoucherDate" would have its inner
                // "VoucherDate" replaced as well.
                case "cs_cashaccount":
                    fieldMap = null;
                    FieldMap["IdMarketingOrgan"]["fieldName"] = "cashaccount.IdMarketingOrgan";
                    FieldMap["VoucherDate"]["fieldName"] = "sourceVoucherDate";
                    FieldMap["IdCustomerType"]["fieldName"] = "[Partner].CustomerType";
                    FieldMap["IdCustomerType"]["joinSql"] = "left JOIN AA_Partner [Partner] on cashaccount.idpartner=[Partner].id";
                    break;
                                
                default:
                    break;
            }

        }
        #endregion
      
 

    
    }
}
