/*
 * Builds the SQL for a sales-order summary report on top of SumReportTemplateBase, and the
 * detail-ID SQL used when another report drills into this one. InitReportSqlContext registers
 * extra join mappings and SpecialFields expressions, and GetLeftJoinDictionary supplies the
 * alias-to-table graph. GetReportSql then assembles the framework's select, join, where, group and
 * order pieces into one lowercased SQL string. Search-plan options reach the where clause through
 * GetSearchOption and GetOptionSql, while leftJoinBySpecialFields adds aggregated
 * execution-quantity subqueries only when the selected columns name them. GetReportSql also leaves
 * a detail-ID query in the user session, which ExecuteAssociate later reads back by
 * SourceReportName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.EAP.ReportModel;
using Ufida.T.EAP.DTOPersister;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.Report;
using Ufida.T.SA.DTO;
using Ufida.T.BAP.Base.ReportExt;
using Ufida.T.BAP.BusinessApplication.Base.Report;
using Ufida.T.BAP.BusinessApplication.Report.Sum;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.SCM.Base;
using Ufida.T.SA.Interface;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.QueryExt.Interface;


namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// 销售订单汇总表
    /// </summary>
    public class SaleOrderSumRpt : SumReportTemplateBase, IReportAssociate
    {
        /// <summary>
        /// Serves as the user-session key under which GetReportSql stores its detail-ID query;
        /// ExecuteAssociate looks that key up again when the request's SourceReportName carries the
        /// same text.
        /// </summary>
        private const string currentReportName = "SA_SaleOrderSumRpt";
        /// <summary>
        /// Names the saved search plan that leftJoinBySpecialFields loads from ISearchService when
        /// the report search type is OneSelf.
        /// </summary>
        private const string currentSearchName = "SA_SaleOrderSumRpt";
        /// <summary>
        /// 销售订单
        /// </summary>
        public string SaleOrderID = VoucherType.SaleOrder.ID.ToString();
        /// <summary>
        /// 销货单
        /// </summary>
        public string SaleDeliveryID = VoucherType.SaleDelivery.ID.ToString();
        /// <summary>
        /// 销货出库
        /// </summary>
        public string SaleDispatchID = VoucherType.SaleOut.ID.ToString();
        /// <summary>
        /// 未审核标识
        /// </summary>
        public string UnAuditStateID = VoucherState.Unaudit.Id;

        /// <summary>
        /// Passed to SCMHelper.GetSubUnit and GetSourceRelationBySubUnitJoinSql as the inventory
        /// column that selects the sub unit, so every sub-quantity and sub-unit join in this class
        /// uses the same unit column.
        /// </summary>
        string DefaultUnit = "idUnitBySale";

        /// <summary>
        /// Read from BusinessContext.Current once, when the instance is constructed, and fed to
        /// every GetReportSubQuantity call so that all sub-quantity expressions round the same way.
        /// </summary>
        int QuantityPrecision = BusinessContext.Current.AccountInfo.QuantityPrecision;

        /// <summary>
        /// 报表Sql生成。
        /// </summary>
        /// <param name="sqlResult"></param>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            // Starts empty; it is replaced below by the framework's WhereSql and then only grows
            // by appended " and ..." fragments.
            string where = string.Empty;

            // The query is built as "select " + SelectSql + JoinSql + extra joins + where +
            // data-auth + group by + order by, so each Append below must keep that order.
            StringBuilder fromSql = new StringBuilder("select ");

            // SelectSql already ends with the from clause of the SaleOrderDetailDTO root, which is
            // why joins can follow directly.
            fromSql.AppendLine(sqlResult.SelectSql);

            // JoinSql holds joins the framework derived from GetLeftJoinDictionary for the columns
            // in use; the checks below add only aliases it did not already produce, so no alias is
            // declared twice.
            fromSql.AppendLine(sqlResult.JoinSql);
            // SaleOrder is always needed because the where branches below filter on SaleOrder
            // columns even when no selected column uses it.
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("SaleOrder"))
            {
                fromSql.Append(" left join SA_SaleOrder SaleOrder on SaleOrderDetailDTO.idSaleOrderDTO=SaleOrder.id ");
            }
            // Inventory is joined unconditionally for the same reason: GetOptionSql can emit
            // Inventory.isLaborCost filters and the purchase-quantity joins reference
            // inventory.id.
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("Inventory"))
            {
                fromSql.AppendLine(" inner join AA_Inventory as Inventory on SaleOrderDetailDTO.idinventory=Inventory.id ");

            }

            // The check is done on a lowercased copy so that any casing of the purchaseQuantity
            // aliases in the select list matches; these joins feed the UnitPrice and BaseUnit
            // references inside the purchaseQuantity SpecialFields expression.
            if (sqlResult.SelectSql.ToLower().Contains("purchasequantity") || sqlResult.SelectSql.ToLower().Contains("purchasequantity2"))
            {
                // BaseUnit is required by the purchaseQuantity CASE on BaseUnit.Changetype1 and by
                // the baseUnitPrice join on the next lines.
                if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("BaseUnit"))
                {
                    fromSql.AppendLine(" inner join aa_unit  as baseunit on saleorderdetaildto.idbaseunit=baseunit.id ");
                    
                }
                // These two price joins are appended without checking CurrentLeftTablesCollection,
                // because neither alias appears in GetLeftJoinDictionary.
                fromSql.AppendLine(" left join aa_inventoryunitprice  as baseUnitPrice on  baseUnitPrice.idunit = baseunit.id and baseUnitPrice.idinventory = inventory.id");
                fromSql.AppendLine(" left join AA_InventoryUnitPrice as subUnitPrice on subUnitPrice.idinventory=Inventory.id AND Inventory.idUnitBySale=subUnitPrice.idunit");
                // The unit alias must exist before the UnitPrice join below, which matches on
                // unit.id.
                if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("Unit"))
                {
                    
                    fromSql.AppendLine(" left join aa_unit  as unit on saleorderdetaildto.idunit=unit.id ");
                }
                // UnitPrice.rateOfExchange is the multiplier used by the purchaseQuantity
                // expression when the line unit differs from the base unit.
                fromSql.AppendLine(" left join aa_inventoryunitprice  as  UnitPrice on  UnitPrice.idunit = unit.id and UnitPrice.idinventory = inventory.id");
                
            }


            string leftJoinBySpecialFieldsSql = string.Empty;
            // Returns the aggregated delivery, outbound and distribution subqueries for whichever
            // of their aliases appear in the select text; it returns an empty string when none
            // appear.
            leftJoinBySpecialFieldsSql = leftJoinBySpecialFields(sqlResult.SelectSql);
            if (!string.IsNullOrEmpty(leftJoinBySpecialFieldsSql))
            {
                fromSql.Append(leftJoinBySpecialFieldsSql);
            }
            // SASqlHelper.SetJoin receives and returns the builder, so its result is reassigned
            // before the where clause is appended.
            fromSql = SASqlHelper.SetJoin(sqlResult, fromSql, "SaleOrderDetailDTO");
            where = sqlResult.WhereSql;
            // Set to true only in the managed-full-view branch, when the permission where clause
            // refers to the SaleOrder_Customer alias, so the customer join can be added after the
            // branches.
            bool flag = false; //判断是否有join Customer
            // The session object is shared with ExecuteAssociate, which later reads the detail-ID
            // SQL stored here.
            UserSession us = Ufida.T.EAP.Aop.Session.SessionManager.getSession();
            us[currentReportName] = null;//清除当前报表Session值,防止第二次查询无结果(例如市场组织下有线下客户和零售客户,第一次设置值包括零售客户了,那么第二次没有值了).
            //是否启用替换功能
            if (SASqlHelper.GetManageFullViewArgu(sqlContext))
            {
                // The full-view branch builds its filter separately because the same fragment is
                // reused twice: once appended to the report where clause, and once in the
                // detail-ID query kept in the session.
                string sessionWhereSql = string.Empty;
                //解析出权限交集,并设置会话值
                sessionWhereSql = SASqlHelper.AnalyManageFullViewArgu("SaleOrder.VoucherDate", "SaleOrder.IdMarketingOrgan", "SaleOrder_Customer.CustomerType", true);
                flag = sessionWhereSql.Contains("SaleOrder_Customer.");
                //客户主页跳转过来
                if (!string.IsNullOrEmpty(sqlContext.QueryString["partnerID"]))
                {
                    // partnerID comes from the query string, so it is passed through
                    // EscapeSqlValue; a value such as a'b becomes a''b inside the quoted literal.
                    sessionWhereSql = sessionWhereSql + " and saleorder.idcustomer='" + EscapeSqlValue(sqlContext.QueryString["partnerID"]) + "'";
                }

                // Query-string IsLaborCost "02" restricts to IsLaborCost=0 and "03" to
                // IsLaborCost=1; any other value adds no filter.
                if (sqlContext.QueryString["IsLaborCost"] == "02") //是否折扣行
                {
                    sessionWhereSql += " and IsLaborCost=0 ";
                }
                else if (sqlContext.QueryString["IsLaborCost"] == "03")
                {
                    sessionWhereSql += " and IsLaborCost=1 ";
                }
                //添加过滤已冻结的单据
                if (sqlContext.QueryString["ContainSuspend"] == "true")
                {
                    // With ContainSuspend set to "true", rows in either of the two listed voucher
                    // states are kept; otherwise only the first state is kept.
                    sessionWhereSql += " and (voucherState='CB61249F-8222-44E0-B177-61FBC108AB61' \r\n                                    or voucherstate = 'fddc74ed-4027-4575-9cbb-7bf27965ee9b' \r\n                                        ) ";
                }
                else
                {
                    sessionWhereSql += " and voucherState='CB61249F-8222-44E0-B177-61FBC108AB61' ";
                }
                where += sessionWhereSql;

                // This detail-ID query repeats the report's filter but joins its own delivery and
                // outbound aggregates, so it runs independently of the report's select list;
                // ExecuteAssociate appends the linked report's where clause after the trailing
                // "where 1=1" condition.
                us[currentReportName] =
              @"  select SaleOrderDetailDTO.id 
                            from SA_SaleOrder_b SaleOrderDetailDTO
                             LEFT JOIN SA_SaleOrder SaleOrder ON SaleOrderDetailDTO.idSaleOrderDTO = SaleOrder.id 
                             LEFT JOIN AA_Partner SaleOrder_Customer ON SaleOrder.idcustomer = SaleOrder_Customer.id 
                             LEFT JOIN (SELECT   Sum(sa_saledeliverysourcerelation.basequantity) basequantity,
                                                 Sum(" + SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "sa_saledeliverysourcerelation.idbaseunit", "sa_saledeliverysourcerelation.basequantity", "sa_saledeliverysourcerelation.subquantity") + @") subquantity,
                                                 sa_saledeliverysourcerelation.sourcevoucherdetailid sourcevoucherdetailid
                                        FROM     sa_saledeliverysourcerelation,
                                                 sa_saledelivery,
                                                 sa_saledelivery_b " + SCMHelper.GetSourceRelationBySubUnitJoinSql(sqlContext, DefaultUnit, "sa_saledelivery_b") + @"
                                        WHERE    sa_saledeliverysourcerelation.idSaleDeliveryDetailDTO=sa_saledelivery_b.id AND
                                                 sa_saledeliverysourcerelation.idsourcevouchertype = 'dd4f2c12-2ba7-4a04-9e4d-4f5d42a0c193'
                                                 AND sa_saledeliverysourcerelation.voucherid = sa_saledelivery.id
                                                 AND ((0 = 0
                                                       AND sa_saledelivery.voucherstate <> 'D6C5E975-900D-40D3-AEF0-5D189D230FB1')
                                                       OR (0 = 1))
                                        GROUP BY sa_saledeliverysourcerelation.sourcevoucherdetailid) sa_saledeliverysourcerelationquantity
                               ON sa_saledeliverysourcerelationquantity.sourcevoucherdetailid = saleorderdetaildto.id
                             LEFT JOIN (SELECT   Sum(st_rdrecordsourcerelation.basequantity) basequantity,
                                                 Sum(" + SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "st_rdrecordsourcerelation.idbaseunit", "st_rdrecordsourcerelation.basequantity", "st_rdrecordsourcerelation.subquantity") + @") subquantity,
                                                 st_rdrecordsourcerelation.sourcevoucherdetailid sourcevoucherdetailid
                                        FROM     st_rdrecordsourcerelation,
                                                 st_rdrecord,
                                                 st_rdrecord_b " + SCMHelper.GetSourceRelationBySubUnitJoinSql(sqlContext, DefaultUnit, "st_rdrecord_b") + @"
                                        WHERE    st_rdrecordsourcerelation.idRDRecordDetailDTO=st_rdrecord_b.id AND
                                                 st_rdrecordsourcerelation.idsourcevouchertype = 'dd4f2c12-2ba7-4a04-9e4d-4f5d42a0c193'
                                                 AND (st_rdrecord.idvouchertype = 'bb007f33-c0f0-4a19-8588-1e0e314d1f56'
                                                       OR st_rdrecord.idvouchertype = 'eb475f0d-3379-4568-bb37-77877e830594')
                                                 AND st_rdrecordsourcerelation.voucherid = st_rdrecord.id
                                                 AND ((0 = 0
                                                       AND st_rdrecord.voucherstate <> 'D6C5E975-900D-40D3-AEF0-5D189D230FB1')
                                                       OR (0 = 1))
                                        GROUP BY st_rdrecordsourcerelation.sourcevoucherdetailid) st_rdrecordsourcerelationquantity
                               ON st_rdrecordsourcerelationquantity.sourcevoucherdetailid = saleorderdetaildto.id
                            where 1=1 " + sessionWhereSql;
            }
            //是否启用控制台功能
            else if (SASqlHelper.GetCustomerCentreArgu(sqlContext) && !"true".Equals(sqlContext.QueryString["IsSearched"]))
            {
                //权限过滤月份
                string thisMonth = SASqlHelper.GetThisMonth("SaleOrder.voucherdate");
                where = where + " and SaleOrder.idcustomer='" + EscapeSqlValue(sqlContext.QueryString["partnerID"]) + "'";
                where = where + " and " + thisMonth;

                // The customer-centre branch runs only until the user performs a search
                // ("IsSearched" not "true"); it limits both the report and the stored detail-ID
                // query to the partnerID customer and the current month.
                us[currentReportName] =
              @"  select SaleOrderDetailDTO.id 
                        from SA_SaleOrder_b SaleOrderDetailDTO
                        LEFT JOIN SA_SaleOrder SaleOrder ON SaleOrderDetailDTO.idSaleOrderDTO = SaleOrder.id 
                        where SaleOrder.idcustomer='" + EscapeSqlValue(sqlContext.QueryString["partnerID"]) + "' and " + thisMonth;
            }
            //存货中心跳转过来
            else if (SASqlHelper.GetInventoryCentreArgu(sqlContext))
            {
                where = where + " and SaleOrderDetailDTO.idinventory='" + EscapeSqlValue(sqlContext.QueryString["partnerID"]) + "'";
            }
            else
            {
                //重新设置市场组织的where条件
                where = ReplaceMarketingOrganWhere(where, sqlContext.SearchPlanInfo);
                // ContainRetailCustomer is read only when the search plan carries that item; when
                // the item is absent no retail-customer filter is applied.
                if (sqlContext.SearchPlanItems["ContainRetailCustomer"] != null)
                {
                    // Any BeginValue other than "1", including empty or null, leads to the
                    // exclusion on the following lines.
                    string ContainRetailCustomer = sqlContext.SearchPlanItems["ContainRetailCustomer"].BeginValue;
                    string retailCustomerSql = string.Empty;
                    // 不包含
                    if (!"1".Equals(ContainRetailCustomer))
                    {
                        
                        // Excludes orders whose customer row in aa_partner has SellCustomer=1,
                        // using a correlated NOT EXISTS so that no extra join is needed.
                        retailCustomerSql = " AND ( not exists  (select id from aa_partner where SellCustomer=1 and SaleOrder.idcustomer = aa_partner.id) )";
                        where += retailCustomerSql;
                    }
                }
            }
            // The customer join is added only when the full-view filter needs it and JoinSql does
            // not already declare that alias, because a second declaration of the same alias would
            // make the SQL invalid.
            if (flag && !sqlResult.JoinSql.ToLower().Contains("saleorder_customer."))
            {
                //join
                fromSql.Append(" left join AA_Partner as SaleOrder_Customer on SaleOrder.idcustomer=SaleOrder_Customer.id ");
            }


            var searchOption = this.GetSearchOption(sqlContext.UserID, where, sqlContext.ReportSearchType);
            // Turns HasMRP, HasPRA, isLaborCost and voucher-state choices into where fragments;
            // these are appended after all branch-specific filters.
            string optionSql = this.GetOptionSql(searchOption);
            if (!string.IsNullOrEmpty(optionSql))
            {
                where += " and " + optionSql;

            }

            // Every where fragment begins with " and", so WhereSql is expected to begin with a
            // where clause that they can follow.
            fromSql.Append(where);
            // SetWhereSum receives and returns the builder after the where text is in place, so it
            // runs before the data-auth, group by and order by parts are appended.
            fromSql=SASqlHelper.SetWhereSum(sqlContext, fromSql);
            // DataAuthSql comes after the report filters and before group by, so the permission
            // condition applies to detail rows before they are aggregated.
            fromSql.Append(sqlResult.DataAuthSql);
            fromSql.Append(" group by " + sqlResult.GroupBySql);
            fromSql.Append(sqlResult.OrderBySql);
            // The option value is a search-plan string; it is parsed with the invariant culture so
            // that number formats from the user's locale cannot change the result.
            string backVoucherState = searchOption["backVoucherState"];
            int backVoucherStateValue;
            if (!int.TryParse(backVoucherState, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out backVoucherStateValue))
            {
                // An unparsable or empty value falls back to 0, so {flag} always becomes a number.
                backVoucherStateValue = 0;
            }
            // The {flag} placeholder comes from the MPQuantities subquery in
            // GetSpecialTableExpression. It must be replaced after that join text is present. With
            // 1 the expression "(({flag}=0 and ...) or ({flag}=1))" keeps every manufacture-order
            // state; with 0 it excludes the state named there.
            fromSql.Replace("{flag}", backVoucherStateValue.ToString(System.Globalization.CultureInfo.InvariantCulture));


            //#如果当前客户分组按照行政区域分组时,客户分类框架分类不一样时,行政区域分组返回的客户分类不一样客户类用模拟分组方式解决
            //#如果当前客户分组按照行政区域分组时
            string fromSqlStr = fromSql.ToString().ToLower();
            // Stays empty unless the SQL groups by a settle-customer class level column, in which
            // case it holds a suffix such as "_lev12".
            string levelNumExpression = string.Empty;
            if (fromSqlStr.Contains("settlecustomerclass.partnerclassid_lev"))
            {
                // Takes 40 characters from the start of the match. The searched text is 38
                // characters long, so the slice also holds the two characters after "_lev".
                levelNumExpression = fromSqlStr.Substring(fromSqlStr.IndexOf("settlecustomerclass.partnerclassid_lev"), 40);
                // Cuts six characters from the last underscore. For "...partnerclassid_lev12" this
                // yields "_lev12", which is appended to the class-name column and alias below so
                // that the name comes from the same tree level as the grouping code.
                levelNumExpression = levelNumExpression.Substring(levelNumExpression.LastIndexOf('_'), 6);
            }
            //客户分类名称模拟分组方式解决，使用客户分类的树形码对应的客户分类名称
            fromSqlStr = fromSqlStr.Replace("settlecustomerclass.name as settlecustomerclass", "settlecustomerclass.partnerclassname" + levelNumExpression + " as settlecustomerclass" + levelNumExpression);
            // The replacements run on the lowercased SQL, so they rewrite every matching select
            // item and reference together; with an empty suffix, only the source column is
            // renamed.
            fromSqlStr = fromSqlStr.Replace("settlecustomerclass.partnerclassname as settlecustomerclass", "settlecustomerclass.partnerclassname" + levelNumExpression + " as settlecustomerclass" + levelNumExpression);
            fromSqlStr = fromSqlStr.Replace("settleCustomerclass.partnerclassname", "settleCustomerclass.partnerclassname" + levelNumExpression);
            fromSqlStr = fromSqlStr.Replace("settlecustomerclass.name", "settleCustomerclass.partnerclassname" + levelNumExpression);
            // The virtual column collaborateinfo is not stored in a table; its filter values '00'
            // and '01' are turned into conditions on collaboratevouchercode and CollaborateState.
            fromSqlStr = fromSqlStr.Replace("saleorder.collaborateinfo='00'", "(isnull(saleorder.collaboratevouchercode, '') = '' and SaleOrder.CollaborateState is null) ")
                .Replace("saleorder.collaborateinfo='01'", "(isnull(saleorder.collaboratevouchercode, '') <> '' or SaleOrder.CollaborateState is not null) ");
            // The returned SQL is entirely lowercase, including any literal values appended
            // earlier in this method.
            return fromSqlStr;
        }

        protected override SumReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {
            // The base call fills base.sqlContext. Everything below changes that shared instance,
            // which GetReportSql, leftJoinBySpecialFields and GetSearchOption read later.
            base.InitReportSqlContext(c);
            SumReportSqlContext sqlContext = base.sqlContext;

            // MPQuantities is registered here and in GetLeftJoinDictionary with the same subquery
            // text, so columns mapped to that alias can be joined to SaleOrderDetailDTO.Id.
            sqlContext.FieldsAndLeftTablesMappingInfo["MPQuantities"] = Ufida.T.BAP.Util.ReportSqlBuilder.GetLeftTableMapping(GetSpecialTableExpression("MPQuantities"), "left join", "SaleOrderDetailDTO", "MPQuantities.sourceVoucherDetailId=SaleOrderDetailDTO.Id", "False");
            // ReportSubunitName joins AA_Unit on the inventory's sub-unit column chosen through
            // DefaultUnit and skips single-unit rows, so the subunitname special field is null for
            // items that have no separate sub unit.
            sqlContext.FieldsAndLeftTablesMappingInfo.Add("ReportSubunitName", Ufida.T.BAP.Util.ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", "Left join", "SaleOrderDetailDTO,Inventory,BaseUnit", "inventory." + SCMHelper.GetSubUnit(sqlContext, DefaultUnit) +
               "=ReportSubunitName.id and ReportSubunitName.isSingleUnit!=1", "False"));
            // ReportSubunitPrice joins the price row for the same sub unit and inventory, so each
            // item gets at most the rows that match both columns.
            sqlContext.FieldsAndLeftTablesMappingInfo.Add("ReportSubunitPrice", Ufida.T.BAP.Util.ReportSqlBuilder.GetLeftTableMapping("AA_InventoryUnitPrice", "left join", "SaleOrderDetailDTO,Inventory,BaseUnit", "ReportSubunitPrice.idunit=inventory." + SCMHelper.GetSubUnit(sqlContext, DefaultUnit) + "  and inventory.id=ReportSubunitPrice.Idinventory", "false"));

            //如果查询条件有状态，则设置当前状态到特殊字段里面
            string voucherState = sqlContext.SearchPlanInfo.SearchPlanItems["SaleOrder_VoucherState.id"] == null
                ? string.Empty : sqlContext.SearchPlanInfo.SearchPlanItems["SaleOrder_VoucherState.id"].BeginText;
            // The state's display text is stored as a quoted SQL literal under SaleOrderState, so
            // a report column can show the chosen filter state; it is escaped because it comes
            // from user input.
            if (voucherState != string.Empty)
            {
                sqlContext.SpecialFields.Add("SaleOrderState", "'" + EscapeSqlValue(voucherState) + "'");
            }
            // The data-auth mapping is assigned here and again near the end of this method; both
            // calls build the same dictionary.
            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
            //#特殊字段
            sqlContext.SpecialFields.Add("subQuantity", SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "saleorderdetaildto.idbaseunit", "saleorderdetaildto.basequantity", "saleorderdetaildto.subQuantity"));
            sqlContext.SpecialFields.Add("subunitname", "ReportSubunitName.name");
            // The isNULL wrappers make these amount columns sum to 0 rather than NULL when rows
            // have no value.
            sqlContext.SpecialFields.Add("baseQuantity", "isNULL(SaleOrderDetailDTO.baseQuantity,0)");
            sqlContext.SpecialFields.Add("origDiscountAmount", "isNULL(SaleOrderDetailDTO.origDiscountAmount,0)");
            sqlContext.SpecialFields.Add("origTax", "isNULL(SaleOrderDetailDTO.origTax,0)");
            sqlContext.SpecialFields.Add("origTaxAmount", "isNULL(SaleOrderDetailDTO.origTaxAmount,0)");
            sqlContext.SpecialFields.Add("origDiscount", "isNULL(SaleOrderDetailDTO.origDiscount,0)");
            sqlContext.SpecialFields.Add("discountAmount", "isNULL(SaleOrderDetailDTO.discountAmount,0)");
            sqlContext.SpecialFields.Add("tax", "isNULL(SaleOrderDetailDTO.tax,0)");
            sqlContext.SpecialFields.Add("taxAmount", "isNULL(SaleOrderDetailDTO.taxAmount,0)");
            sqlContext.SpecialFields.Add("discount", "isNULL(SaleOrderDetailDTO.discount,0)");

            // Executed sub-quantity is taken from the delivery aggregate when the order's
            // destination voucher type is the sale delivery, and from the outbound aggregate when
            // it is the sale dispatch; any other type gives NULL, which isNULL turns into 0. Both
            // aggregates are joined by leftJoinBySpecialFields.
            sqlContext.SpecialFields.Add("executedSubQuantity", @"isNULL((
                        case SaleOrderDetailDTO.IddestVoucherType
                         when '" + SaleDeliveryID + @"' then 
                             --先销货后出库
                            SA_SaleDeliverySourceRelationQuantity.subQuantity
            	         when '" + SaleDispatchID + @"' then
            	            --先出库后销货
                            ST_RDRecordSourceRelationQuantity.subQuantity
            	         end
                        ),0)");
            // Same choice as executedSubQuantity but on base quantities, so the two columns always
            // come from the same downstream voucher for a given row.
            sqlContext.SpecialFields.Add("executedBaseQuantity", @"isNULL((
                        case SaleOrderDetailDTO.IddestVoucherType
                        when '" + SaleDeliveryID + @"' then
                            --先销货后出库                
                             SA_SaleDeliverySourceRelationQuantity.baseQuantity	
                        when '" + SaleDispatchID + @"' then
            	            --先出库后销货
                               ST_RDRecordSourceRelationQuantity.baseQuantity
            	        end
                        ),0)");
            // purchaseQuantity2 is the purchase quantity converted through GetReportSubQuantity,
            // and the purchaseQuantity expression below refers to it.
            sqlContext.SpecialFields.Add("purchaseQuantity2", SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "saleorderdetaildto.idbaseunit", "saleorderdetaildto", "purchasequantity", "purchaseQuantity2"));
            // Chooses by the base unit's Changetype1. For the first listed type, a line whose unit
            // differs from its base unit is multiplied by UnitPrice.rateOfExchange; for the second
            // type it uses purchaseQuantity2; every other case uses the raw value. The UnitPrice
            // and BaseUnit aliases come from the joins in GetReportSql.
            sqlContext.SpecialFields.Add("purchaseQuantity", @"case BaseUnit.Changetype1 
                when '2b546b32-645f-4194-9d60-095680384982' 
                   -- then purchaseQuantity2  
                   then (case saleorderdetaildto.idunit when saleorderdetaildto.idbaseunit then purchaseQuantity
                  else purchaseQuantity* UnitPrice.rateOfExchange
                  end) 
                when '176EAF90-D977-41A5-98AB-4FCADB4612D7' 
                    then (case saleorderdetaildto.idunit when saleorderdetaildto.idbaseunit then purchaseQuantity else purchaseQuantity2 end) 
                else purchaseQuantity 
                end");

            //#数据权限
            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
          
            // The context returned is the same object stored in base.sqlContext, not a copy.
            return sqlContext;
        }
        public ReportAssociateResult ExecuteAssociate(ReportQueryContext c)
        {
            // The context is initialised through the base method directly, so the overridden
            // special fields and mappings are not registered on this path.
            base.InitReportSqlContext(c);
            SumReportSqlContext sqlContext = base.sqlContext;
            
            // A drill-in from the receipt detail report is answered at once with receipt IDs for
            // the given SaleOrderId, bypassing all other filters.
            if (sqlContext.QueryString["ReportName"] == "ARAP_ReceiveVoucherDetailRpt")//订单回款明细表特殊处理
            {
                var receiveResult = new ReportAssociateResult();
                receiveResult.DetailIDSql = "select ID from ARAP_ReceivePayment where SaleOrderID='" + EscapeSqlValue(sqlContext.QueryString["SaleOrderId"]) + "'";
                return receiveResult;
            }

            // Builds the where clause from the linked report's search conditions; it begins with
            // "where 1=1", as the Replace below expects.
            string where = Ufida.T.BAP.BusinessApplication.Report.Util.ReportSqlBuilder.GetWhereSql(sqlContext);
            string sql = "";
            string contionSql = "";

            //修正关联下推的报表中选中的市场组织为空时传回的条件语句不能使用的bug
            UserSession us = Ufida.T.EAP.Aop.Session.SessionManager.getSession();
            // When the source report has left a detail-ID query in the session (see GetReportSql),
            // that query is reused, so full-view, customer-centre and partner filters still apply
            // to the drill-down.
            if (us[sqlContext.QueryString["SourceReportName"]] != null)
            {
                contionSql = us[sqlContext.QueryString["SourceReportName"]].ToString();
                // Dropping "where 1=1" turns the linked where into plain " and ..." conditions
                // that follow the stored query's own "where 1=1". For example, "where 1=1 and X"
                // becomes " and X".
                sql = contionSql + where.Replace("where 1=1", "");
            }
            else
            {
                where = SASqlHelper.GetChildMarketingOrganSqlByLink("SaleOrder.IdMarketingOrgan", where, sqlContext.SearchPlanInfo, "SA_SaleOrder", "SaleOrderDetailDTO.idSaleOrderDTO = SaleOrder.id");
                sql += " select SaleOrderDetailDTO.id from SA_SaleOrder_b SaleOrderDetailDTO \r\n" +
                        " inner join SA_SaleOrder as SaleOrder on SaleOrderDetailDTO.idSaleOrderDTO=SaleOrder.id " + where;
                // Only the voucher-state option is applied on this path, through the same
                // GetOptionSql used by the report.
                var searchOption = new Dictionary<string, string>();
                string stateWhereSql = "";
                // A state whose BeginText is blank is skipped, so the ID query then has no state
                // filter.
                if (sqlContext.SearchPlanInfo.SearchPlanItems["SaleOrder_VoucherState.id"] != null && !string.IsNullOrWhiteSpace(sqlContext.SearchPlanInfo.SearchPlanItems["SaleOrder_VoucherState.id"].BeginText))
                {
                    searchOption["SaleOrder_VoucherState.id"] = sqlContext.SearchPlanInfo.SearchPlanItems["SaleOrder_VoucherState.id"].BeginText;
                    // For the three execution states, GetOptionSql also executes a stored
                    // procedure before returning the filter on detailVoucherState.
                    string optionSql = this.GetOptionSql(searchOption);
                    if (!string.IsNullOrEmpty(optionSql))
                    {
                        stateWhereSql = " and " + optionSql;

                    }
                }
                sql += stateWhereSql;
               
               
            }

            // isready is true only for detail-type reports and is passed only to the distribution
            // drill-in.
            bool isready = false;
            if (sqlContext.ReportType == ReportType.Detail)
            {
                isready = true;
            }
            else
            {
                isready = false;
            }
            var result = new ReportAssociateResult();
            //分配明细表联查：销售订单汇总表
            if (sqlContext.QueryString["ReportName"] == "DI_DistributionDetailRpt")
            {
                string distributionDetailIDSql = string.Empty;
                // A missing FromField leaves an empty string rather than null.
                if (sqlContext.QueryString["FromField"] != null)
                {
                    distributionDetailIDSql = sqlContext.QueryString["FromField"].ToString();

                }
                contionSql = SaleOrderExecutetLink.GetAssociateDistributionDetailIds(c, sqlContext, isready, distributionDetailIDSql);
                result.DetailIDSql = contionSql;

            }
            else
            {
                // For every other source report, the detail-ID query built above (stored or
                // rebuilt) is returned.
                result.DetailIDSql = sql;
            }
            return result;

        }


        /// <summary>
        /// 重新设置市场组织的where条件
        /// </summary>
        /// <param name="where"></param>
        /// <param name="searchPlanInfo"></param>
        /// <returns></returns>
        private string ReplaceMarketingOrganWhere(string where, Ufida.T.EAP.QueryExt.DTO.SearchPlanInfo searchPlanInfo)
        {
            // Delegates to SASqlHelper.GetChildMarketingOrganSql, which receives the current where
            // clause and the search plan and returns the new where clause that GetReportSql uses
            // in its default branch.
            return SASqlHelper.GetChildMarketingOrganSql("SaleOrder.IdMarketingOrgan", where, searchPlanInfo);
        }

        /// <summary>
        /// 左表连接字典
        /// </summary>
        /// <returns></returns>
        protected override Dictionary<string, Dictionary<string, string>> GetLeftJoinDictionary()
        {
            // Each entry maps an alias to a mapping built from a table expression, a join keyword,
            // the aliases it depends on, the ON condition and a final flag. The framework uses
            // these entries to produce JoinSql for the columns in use.
            Dictionary<string, Dictionary<string, string>> leftTableJoin = new Dictionary<string, Dictionary<string, string>>();


            // SaleOrderDetailDTO is the root: it uses " from" and has no dependency or ON
            // condition, and every other alias chains back to it.
            leftTableJoin["SaleOrderDetailDTO"] = BAP.Util.ReportSqlBuilder.GetLeftTableMapping("SA_SaleOrder_b", " from", "", "", "True");
            // Inner join, so detail lines without a header row never appear in the report.
            leftTableJoin["SaleOrder"] = BAP.Util.ReportSqlBuilder.GetLeftTableMapping("SA_SaleOrder ", "Inner join", "SaleOrderDetailDTO", "SaleOrderDetailDTO.idSaleOrderDTO=SaleOrder.id", "False");
            leftTableJoin["SaleOrder_ReciveType"] = BAP.Util.ReportSqlBuilder.GetLeftTableMapping("EAP_EnumItem ", "left join", "SaleOrder", "SaleOrder.reciveType = SaleOrder_ReciveType.id", "False");

            leftTableJoin["SaleOrder_DeliveryMode"] = BAP.Util.ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", "left join", "SaleOrder", "SaleOrder.deliveryMode=SaleOrder_DeliveryMode.id", "False");
            // SaleOrder_VoucherState is the alias behind the "SaleOrder_VoucherState.id" search
            // item used for state filtering.
            leftTableJoin["SaleOrder_VoucherState"] = BAP.Util.ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", "left join", "SaleOrder", "SaleOrder.voucherState=SaleOrder_VoucherState.id", "False");
            // SaleOrder_Customer is also the alias that the full-view permission filter refers to;
            // GetReportSql adds it itself when JoinSql lacks it.
            leftTableJoin["SaleOrder_Customer"] = BAP.Util.ReportSqlBuilder.GetLeftTableMapping("AA_Partner ", "left join", "SaleOrder", "SaleOrder.idcustomer=SaleOrder_Customer.id", "False");
            leftTableJoin["SaleOrder_Customer_SaleMan"] = BAP.Util.ReportSqlBuilder.GetLeftTableMapping("AA_Person ", "left join", "SaleOrder_Customer", "SaleOrder_Customer.idSaleMan=SaleOrder_Customer_SaleMan.id", "False");
            leftTableJoin["SaleOrder_Customer_SaleDepartment"] = BAP.Util.ReportSqlBuilder.GetLeftTableMapping("AA_Department ", "left join", "SaleOrder_Customer", "SaleOrder_Customer.idSaleDepartment=SaleOrder_Customer_SaleDepartment.id", "False");
            leftTableJoin["SaleOrder_Customer_PartnerClass"] = BAP.Util.ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", "left join", "SaleOrder_Customer", "SaleOrder_Customer.idpartnerclass=SaleOrder_Customer_PartnerClass.id", "False");
            leftTableJoin["SaleOrder_Customer_District"] = BAP.Util.ReportSqlBuilder.GetLeftTableMapping("AA_District ", "left join", "SaleOrder_Customer", "SaleOrder_Customer.iddistrict=SaleOrder_Customer_District.id", "False");
            leftTableJoin["SaleOrder_Department"] = BAP.Util.ReportSqlBuilder.GetLeftTableMapping("AA_Department ", "left join", "SaleOrder", "SaleOrder.iddepartment=SaleOrder_Department.id", "False");
            leftTableJoin["SaleOrder_Clerk"] = BAP.Util.ReportSqlBuilder.GetLeftTableMapping("AA_Person ", "left join", "SaleOrder", "SaleOrder.idclerk=SaleOrder_Clerk.id", "False");
            leftTableJoin["SaleOrder_Currency"] = BAP.Util.ReportSqlBuilder.GetLeftTableMapping("AA_Currency ", "left join", "SaleOrder", "SaleOrder.idcurrency=SaleOrder_Currency.id", "False");


            // Inner join, matching the unconditional Inventory join in GetReportSql, so lines
            // without an inventory row are excluded either way.
            leftTableJoin["Inventory"] = BAP.Util.ReportSqlBuilder.GetLeftTableMapping("AA_Inventory ", "Inner join", "SaleOrderDetailDTO", "SaleOrderDetailDTO.idinventory=Inventory.id", "False");
            leftTableJoin["Inventory_InventoryClass"] = BAP.Util.ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass ", "left join", "Inventory", "Inventory.idinventoryclass=Inventory_InventoryClass.id", "False");
            leftTableJoin["SubUnit"] = BAP.Util.ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", "left join", "SaleOrderDetailDTO", "SaleOrderDetailDTO.idsubunit=SubUnit.id", "False");
            // BaseUnit is an inner join because the purchaseQuantity and sub-quantity expressions
            // use it.
            leftTableJoin["BaseUnit"] = BAP.Util.ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", "Inner join", "SaleOrderDetailDTO", "SaleOrderDetailDTO.idbaseunit=BaseUnit.id", "False");
            // The settle customer is a separate partner from the order customer; its class alias
            // SettleCustomerClass is the one whose level columns GetReportSql rewrites.
            leftTableJoin["SettleCustomer"] = BAP.Util.ReportSqlBuilder.GetLeftTableMapping("AA_Partner ", "left join", "SaleOrder", "SaleOrder.idsettleCustomer=SettleCustomer.id", "False");
            leftTableJoin["SettleCustomerClass"] = BAP.Util.ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", "left join", "SettleCustomer", "SettleCustomer.idpartnerclass=SettleCustomerClass.id", "False");
            leftTableJoin["SettleSaleDepartment"] = BAP.Util.ReportSqlBuilder.GetLeftTableMapping("AA_Department ", " left join ", "SettleCustomer", "SettleCustomer.idsaledepartment=SettleSaleDepartment.id", "false");
            leftTableJoin["SettleSaleMan"] = BAP.Util.ReportSqlBuilder.GetLeftTableMapping("AA_Person ", " left join ", "SettleCustomer", "SettleCustomer.idsaleman=SettleSaleMan.id", "false");

            // Project_ProjectClass depends on the Project alias declared on the next line, so its
            // join can follow only after Project has been joined.
            leftTableJoin["Project_ProjectClass"] = BAP.Util.ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass ", " left join ", "Project", "Project.idClass=Project_ProjectClass.id", "false");
            leftTableJoin["Project"] = BAP.Util.ReportSqlBuilder.GetLeftTableMapping("AA_Project ", " left join ", "SaleOrderDetailDTO", "SaleOrderDetailDTO.idproject=Project.id", "false");

            // Brand is a filtered enum subquery joined on Inventory.productInfo; the idEnum
            // literal restricts which enum items it contains.
            leftTableJoin["Brand"] = BAP.Util.ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37')", " left join ", "Inventory", "Brand.ID=Inventory.productInfo", "false");
            leftTableJoin["BOM"] = BAP.Util.ReportSqlBuilder.GetLeftTableMapping("AA_BOM ", " left join ", "SaleOrderDetailDTO", "SaleOrderDetailDTO.idBOM=BOM.id", "false");


            // The MPQuantities subquery still holds the {flag} placeholder, which GetReportSql
            // replaces after the whole SQL is assembled.
            leftTableJoin["MPQuantities"] = BAP.Util.ReportSqlBuilder.GetLeftTableMapping(GetSpecialTableExpression("MPQuantities"), "left join", "SaleOrderDetailDTO", "MPQuantities.sourceVoucherDetailId=SaleOrderDetailDTO.Id", "False");
            // Inner join, so orders whose marketing organisation row is missing are dropped
            // whenever this alias is used.
            leftTableJoin["SaleOrder_MarketingOrgan"] = BAP.Util.ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan ", " Inner join ", "SaleOrder", "SaleOrder.IdmarketingOrgan=SaleOrder_MarketingOrgan.id", "false");
            // CustomerType depends on SaleOrder_Customer, so using it also brings in the customer
            // join.
            leftTableJoin["CustomerType"] = BAP.Util.ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join ", "SaleOrder_Customer", "SaleOrder_Customer.CustomerType=CustomerType.id", "false");
            return leftTableJoin;

        }






        /// <summary>
        /// 根据字段别名获取指定的子查询表达式
        /// </summary>
        /// <param name="fieldAliasName">sql查询中的字段别名</param>
        /// <returns></returns>
        private string GetSpecialTableExpression(string fieldAliasName)
        {
            // Any alias other than MPQuantities returns an empty string.
            string SpecialTableStr = "";
            switch (fieldAliasName)
            {
                // MPQuantities has one row per sale-order detail ID. It sums the manufacture
                // quantities in main, sub and base units, and keeps the smallest manufacture order
                // code.
                case "MPQuantities"://订单预计生产量,已完工量

                    // The first part of the union sums manufacture-order lines that point straight
                    // at the sale-order line and are in the unfinished state. The second part
                    // follows stock-record detail lines that carry both a sale-order source (A)
                    // and a manufacture-order source (B) and counts finished lines. The outer
                    // query then adds the two parts per sourceVoucherDetailId.
                    SpecialTableStr += "(\r\n" +
                        @"select 
                                sourceVoucherDetailId,
                                min( manufactureCode) manufactureCode, 
                                sum(manufactureQuantity) manufactureQuantity,
                                sum(manufactureSubQuantity)manufactureSubQuantity,
                                sum(manufactureBaseQuantity) manufactureBaseQuantity
                                from
                                (
		                            select 
		                            sum(F3.quantity)  as manufactureQuantity,
		                            sum(" + SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "F3.idbaseunit", "F3.basequantity", "F3.subquantity") + @") as manufactureSubQuantity,
		                            sum(F3.baseQuantity) as manufactureBaseQuantity,
		                            
                                    F3.sourceVoucherDetailId,
		                            min(F1.Code) as manufactureCode
                                    from  MP_ManufactureOrder F1,MP_ManufactureOrder_SourceRelation F3,MP_ManufactureOrder_b F2
                                    " + SCMHelper.GetSourceRelationBySubUnitJoinSql(sqlContext, DefaultUnit, "F2") + @"
                                    where F1.Id=F3.VoucherId and  F1.Id=F2.IdmanufactureOrderDTO and F2.id =f3.idManufactureOrderDetailDTO
		                            and (({flag}=0 and F1.voucherState<>'D6C5E975-900D-40D3-AEF0-5D189D230FB1') or ({flag}=1))
		                            and F2.finishState='EBF6B1FA-8F3A-4455-9A5D-9345D5BFF36B' --未完工
		                            group by F3.sourceVoucherDetailId
                                
                                   union
                                
		                            select 
		                            sum(A.quantity) as manufactureQuantity,
		                            sum(" + SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "A.idbaseunit", "A.basequantity", "A.subquantity") + @") as manufactureSubQuantity,
		                            sum(A.baseQuantity) as manufactureBaseQuantity,

                                    A.sourceVoucherDetailId,
		                            min(F1.Code) as manufactureCode
		                            from  ST_RDRecordSourceRelation A  ,ST_RDRecordSourceRelation B,MP_ManufactureOrder F1,MP_ManufactureOrder_b F2
                                    " + SCMHelper.GetSourceRelationBySubUnitJoinSql(sqlContext, DefaultUnit, "F2") + @"
		                            where  A.voucherId=B.voucherId and A.idRDRecordDetailDTO =B.idRDRecordDetailDTO
		                            --A:销售订单，B：生产加工单
		                            and  A.idsourcevouchertype='DD4F2C12-2BA7-4A04-9E4D-4F5D42A0C193' and B.idsourcevouchertype='7ECE187A-9539-4663-BE52-8420EDCC0F81'
		                            and F1.saleOrderId =A.sourceVoucherId and F2.saleOrderDetailId =A.sourceVoucherDetailId
		                            and   F1.Id =B.sourceVoucherId and F2.id =B.sourceVoucherDetailId
		                            and F1.Id=F2.IdmanufactureOrderDTO
		                            and (({flag}=0 and F1.voucherState<>'D6C5E975-900D-40D3-AEF0-5D189D230FB1') or ({flag}=1))
		                            and F2.finishState='71EC4175-1C29-4721-A672-F2238A0581C1' --已完工
		                            group by A.sourceVoucherDetailId
                                )tmp
                                group by tmp.sourceVoucherDetailId)";



                    // The text is meant to be a derived table: it opens with "(" and ends with ")"
                    // without an alias, and the join mapping supplies the MPQuantities alias.
                    break;
            }
            return SpecialTableStr;
        }
        /// <summary>
        /// 获取数据权限对应的FieldMapping
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            // Keys are data-permission DTO names and values are the columns checked for that
            // permission; the framework uses this map to build DataAuthSql.
            Dictionary<string, string> dataAuthFieldMapping = new Dictionary<string, string>();
            dataAuthFieldMapping["PersonDTO"] = "SaleOrder.idclerk";
            dataAuthFieldMapping["DepartmentDTO"] = "SaleOrder.iddepartment";
            // Two columns, comma-separated, are listed for partners, so the partner permission
            // involves both the order customer and the settle customer.
            dataAuthFieldMapping["PartnerDTO"] = "SaleOrder.idcustomer,SaleOrder.idsettleCustomer";
            // Inventory, project and warehouse permissions use the detail line's columns rather
            // than the order header's.
            dataAuthFieldMapping["InventoryDTO"] = "SaleOrderDetailDTO.idinventory";
            dataAuthFieldMapping["ProjectDTO"] = "SaleOrderDetailDTO.idproject";
            dataAuthFieldMapping["WarehouseDTO"] = "SaleOrderDetailDTO.idWarehouse";
            return dataAuthFieldMapping;
        }


        /// <summary>
        /// 根据查出来的selectFieldsSQL判断需要连接的表格
        /// </summary>
        /// <param name="selectFieldsSQL"></param>
        /// <returns></returns>
        private string leftJoinBySpecialFields(string selectFieldsSQL)
        {
            // Collects zero to three left-join fragments; callers append the result only when it
            // is not empty.
            string leftJoinSQL = string.Empty;
            // "0" is the default when no search plan item supplies backVoucherState.
            string tempBackVoucherState = "0";//从明细汇总表设置的数量来源
            //当前过滤方案带有此回退状态
            if (sqlContext.ReportSearchType == ReportSearchType.OneSelf)
            {
                ISearchService service = Ufida.T.EAP.Aop.ServiceFactory.getService<ISearchService>();
                var searchPlanInfo = service.GetCurrentSearchPlan(currentSearchName, Ufida.T.EAP.QueryExt.DTO.SearchStyle.Report, sqlContext.UserID);
                if (searchPlanInfo.SearchPlanItems["backVoucherState"] != null)
                {
                    tempBackVoucherState = searchPlanInfo.SearchPlanItems["backVoucherState"].BeginValue;
                }
            }
            else
            {
                //当前查询方案
                if (sqlContext.SearchPlanItems["backVoucherState"] != null) // 是否显示手工红字出库单
                {
                    // The item is checked on sqlContext.SearchPlanItems but read from
                    // sqlContext.SearchPlanInfo.SearchPlanItems.
                    tempBackVoucherState = sqlContext.SearchPlanInfo.SearchPlanItems["backVoucherState"].BeginValue;
                }
            }

            // tempState becomes 1 only for the exact string "1"; every other value, including
            // null, leaves it at 0.
            int tempState = 0;
            if (tempBackVoucherState != "0" && tempBackVoucherState == "1") //包含
            {
                tempState = 1;
            }

            // The delivery aggregate is added only when a selected column names its alias and the
            // framework has not joined it, which keeps the alias unique.
            if (selectFieldsSQL.Contains("SA_SaleDeliverySourceRelationQuantity") && !sqlContext.CurrentLeftTablesCollection.ContainsKey("SA_SaleDeliverySourceRelationQuantity"))
            {
                // Sums the quantities of delivery lines sourced from each sale-order line. With
                // tempState 0 it skips deliveries in the unaudited state; with 1 it counts every
                // state. The result feeds the executed-quantity special fields.
                leftJoinSQL = @"  left join (
                                        select 
                                        sum(SA_SaleDeliverySourceRelation.baseQuantity)  baseQuantity,
                                        sum(" + SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "SA_SaleDeliverySourceRelation.idbaseunit", "SA_SaleDeliverySourceRelation.basequantity", "SA_SaleDeliverySourceRelation.subquantity") + @")  subQuantity,
                                        SA_SaleDeliverySourceRelation.SourceVoucherDetailId SourceVoucherDetailId
                                        from SA_SaleDeliverySourceRelation,SA_SaleDelivery,SA_SaleDelivery_b
                                        " + SCMHelper.GetSourceRelationBySubUnitJoinSql(sqlContext, DefaultUnit, "SA_SaleDelivery_b") + @"  
                                        where SA_SaleDeliverySourceRelation.idsourcevouchertype='{@SaleOrderID}' and 
                                        SA_SaleDeliverySourceRelation.VoucherID=SA_SaleDelivery.ID and 
                                        ((" + tempState + "=0 and SA_SaleDelivery.voucherState<>'{@UnAuditStateID}') \r\n" +
                                        " or (" + tempState + "=1))\r\n" +
                                        @"and SA_SaleDeliverySourceRelation.idSaleDeliveryDetailDTO=SA_SaleDelivery_b.id
                                        group  by  SA_SaleDeliverySourceRelation.SourceVoucherDetailId
                                        ) SA_SaleDeliverySourceRelationQuantity  on SA_SaleDeliverySourceRelationQuantity.SourceVoucherDetailId=SaleOrderDetailDTO.id ";
            }

            //销售出库单
            if (selectFieldsSQL.Contains("ST_RDRecordSourceRelationQuantity") && !sqlContext.CurrentLeftTablesCollection.ContainsKey("ST_RDRecordSourceRelationQuantity"))
            {
                // Same shape as the delivery aggregate, but it is restricted to stock records of
                // the two voucher types listed, and it is joined under
                // ST_RDRecordSourceRelationQuantity.
                leftJoinSQL += @"  left join (
                                        select 
                                        sum(ST_RDRecordSourceRelation.baseQuantity)  baseQuantity,
                                        sum(" + SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "ST_RDRecordSourceRelation.idbaseunit", "ST_RDRecordSourceRelation.basequantity", "ST_RDRecordSourceRelation.subquantity") + @")  subQuantity,
                                        ST_RDRecordSourceRelation.SourceVoucherDetailId SourceVoucherDetailId
                                        from ST_RDRecordSourceRelation,ST_RDRecord,ST_RDRecord_b 
                                        " + SCMHelper.GetSourceRelationBySubUnitJoinSql(sqlContext, DefaultUnit, "ST_RDRecord_b") + @"  
                                        where ST_RDRecordSourceRelation.idsourcevouchertype='{@SaleOrderID}' and 
                                        (ST_RDRecord.idvouchertype='BB007F33-C0F0-4A19-8588-1E0E314D1F56' or ST_RDRecord.idvouchertype='EB475F0D-3379-4568-BB37-77877E830594') and 
                                        ST_RDRecordSourceRelation.VoucherID=ST_RDRecord.ID and 
                                        ((" + tempState + "=0 and ST_RDRecord.voucherState<>'{@UnAuditStateID}') \r\n" +
                                        @" or (" + tempState + @"=1)) 
                                        and ST_RDRecordSourceRelation.idRDRecordDetailDTO=ST_RDRecord_b.id
                                        group by ST_RDRecordSourceRelation.SourceVoucherDetailId
                                        ) ST_RDRecordSourceRelationQuantity on ST_RDRecordSourceRelationQuantity.SourceVoucherDetailId=SaleOrderDetailDTO.id ";
            }

            //分配关系
            if (selectFieldsSQL.Contains("DistributionQuantity"))
            {
                // Sums distribution quantities per sale-order line. Nulls are treated as 0 before
                // summing, and the same tempState rule as the other aggregates decides whether
                // unaudited distributions count.
                leftJoinSQL += @"  left join (
                                                            select 
                                                            sum(isnull(DI_DistributionSourceRelation.basequantity,0))  basequantity,
                                                            sum(isnull(DI_DistributionSourceRelation.subquantity,0))  subquantity,
                                                            DI_DistributionSourceRelation.sourcevoucherdetailid sourcevoucherdetailid
                                                            from DI_DistributionSourceRelation,DI_Distribution  
                                                            where DI_DistributionSourceRelation.idsourcevouchertype='dd4f2c12-2ba7-4a04-9e4d-4f5d42a0c193' 
                                                            and 
                                                            DI_DistributionSourceRelation.voucherid=DI_Distribution.id and 
                                                            (" + tempState + @"=1 or (DI_Distribution.voucherstate<>'{@UnAuditStateID}' and " + tempState + @"=0 ))
                                                            group  by  DI_DistributionSourceRelation.sourcevoucherdetailid
                                                            ) as DistributionQuantity on DistributionQuantity.sourcevoucherdetailid=saleorderdetaildto.id  ";

            }
            // Fills the voucher-type and state placeholders with the ID strings from this class's
            // fields; the order of the Replace calls makes no difference here.
            leftJoinSQL = leftJoinSQL.Replace("{@SaleOrderID}", SaleOrderID).
                                                                    Replace("{@SaleDeliveryID}", SaleDeliveryID).
                                                                    Replace("@SaleDispatchID", SaleDispatchID).
                                                                    Replace("@UnAuditStateID", UnAuditStateID);



            return leftJoinSQL;

        }
        /// <summary>
        /// 获取检索方案
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, string> GetSearchOption(object userId, string urlString, ReportSearchType reportSearchType)
        {
            // The service is obtained and not stored; everything below reads
            // sqlContext.SearchPlanInfo, already loaded for the request.
            Ufida.T.EAP.Aop.ServiceFactory.getService<ISearchService>();
         
            Ufida.T.EAP.QueryExt.DTO.SearchPlanInfo searchPlanInfo = null;
            searchPlanInfo = sqlContext.SearchPlanInfo;
           
            // groupInfo is read from the context and is not used later in this method.
            var groupInfo = sqlContext.GroupColInfoCollection;

            // Only options present in the search plan are added, so GetOptionSql can test each key
            // with ContainsKey.
            var searchOption = new Dictionary<string, string>();
            if (sqlContext.SearchPlanInfo.SearchPlanItems["HasMRP"] != null)
            {
                searchOption["HasMRP"] = searchPlanInfo.SearchPlanItems["HasMRP"].BeginValue;

            }
            if (sqlContext.SearchPlanInfo.SearchPlanItems["HasPRA"] != null)
            {
                searchOption["HasPRA"] = searchPlanInfo.SearchPlanItems["HasPRA"].BeginValue;
            }
            if (sqlContext.SearchPlanInfo.SearchPlanItems["backVoucherState"] != null) //显示回退单据
            {
                // When the item exists, its BeginValue is copied as-is and may still be empty or
                // non-numeric; GetReportSql falls back to 0 in that case.
                searchOption["backVoucherState"] = searchPlanInfo.SearchPlanItems["backVoucherState"].BeginValue;

            }
            else
            {
                // Always setting this key lets GetReportSql read searchOption["backVoucherState"]
                // without a KeyNotFoundException.
                searchOption["backVoucherState"] = "0";
            }
            //是否劳务费用
            if (sqlContext.SearchPlanInfo.SearchPlanItems["isLaborCost"] != null)
            {
                searchOption["isLaborCost"] = sqlContext.SearchPlanInfo.SearchPlanItems["isLaborCost"].BeginValue;

            }
            if (sqlContext.SearchPlanInfo.SearchPlanItems["SaleOrder_VoucherState.id"] != null) //单据状态
            {
                // The state is stored as display text (BeginText), because GetOptionSql compares
                // it with state names and looks the state up in eap_EnumItem by Name.
                searchOption["SaleOrder_VoucherState.id"] = sqlContext.SearchPlanInfo.SearchPlanItems["SaleOrder_VoucherState.id"].BeginText;

            }
            return searchOption;
        }
        /// <summary>
        /// 根据不同的情况动态获取where条件
        /// </summary>
        /// <param name="dict"></param>
        /// <returns></returns>
        private string GetOptionSql(Dictionary<string, string> dict)
        {
            // Each option adds its condition after " and " once optionSql is not empty. The result
            // has no leading "and", and callers add that themselves.
            string optionSql = string.Empty;
            if (dict.ContainsKey("HasMRP"))
            {
                string HasMRP = dict["HasMRP"];
                // An empty HasMRP choice adds no condition; "HaveNotCalc" selects HasMRP=0 and any
                // other non-empty value selects HasMRP=1.
                if (string.IsNullOrEmpty(HasMRP))
                {
                    optionSql = "";
                }
                else if (HasMRP == "HaveNotCalc")
                {
                    optionSql = "SaleOrderDetailDTO.HasMRP=0 ";
                }
                else
                {
                    optionSql = "SaleOrderDetailDTO.HasMRP=1 ";
                }

            }
            if (dict.ContainsKey("HasPRA"))
            {
                string HasPRA = dict["HasPRA"];
                if (optionSql.Length > 0)
                {
                    optionSql += " and ";
                }

                // HasPRA works the same way: empty adds nothing, "HaveNotAnalist" gives HasPRA=0
                // and any other value gives HasPRA=1.
                if (string.IsNullOrEmpty(HasPRA))
                {
                    optionSql = (optionSql ?? "");
                }
                else if (HasPRA == "HaveNotAnalist")
                {
                    optionSql += "SaleOrderDetailDTO.HasPRA=0 ";
                }
                else
                {
                    optionSql += "SaleOrderDetailDTO.HasPRA=1 ";
                }

            }
            if (dict.ContainsKey("isLaborCost"))
            {
                string isLaborCost = dict["isLaborCost"];
                if (optionSql.Length > 0)
                {
                    optionSql += " and ";
                }
                // "01" adds no condition here; "02" and "03" filter on the inventory's isLaborCost
                // flag, which needs the Inventory join from GetReportSql.
                if (isLaborCost == "01") //全部
                {

                }
                else if (isLaborCost == "02") //不是
                {
                    optionSql += " Inventory.isLaborCost=0 ";
                }
                else if (isLaborCost == "03") //是
                {
                    optionSql += " Inventory.isLaborCost=1 ";
                }
            }
            if (dict.ContainsKey("SaleOrder_VoucherState.id"))
            {
                string voucherState = dict["SaleOrder_VoucherState.id"];
                // An empty state string adds nothing, and in that case no separator is appended
                // either.
                if (voucherState != string.Empty)
                {
                    if (optionSql.Length > 0)
                    {
                        optionSql += " and ";
                    }
                    // The three named execution states are stored per line in detailVoucherState,
                    // so the filter reads the detail column instead of the header state.
                    if (voucherState == "生效未执行" || voucherState == "执行中" || voucherState == "执行完")
                    {
                        // The stored procedure is executed on a session from DBSessionFactory each
                        // time one of these states is chosen, before the filter text is returned.
                        var dbsession = Ufida.T.EAP.Dal.DBSessionFactory.getUserCtrlTranSession();
                        dbsession.execute("exec Pro_SA_SaleOrderUpdateVoucherState");
                        optionSql += " SaleOrderDetailDTO.detailVoucherState='" + EscapeSqlValue(voucherState) + "'";
                    }
                    else
                    {
                        // Other states are matched by name against the enum items of the listed
                        // idEnum, and the header voucherState must equal that item's ID. The
                        // subquery must return at most one row.
                        optionSql += "  SaleOrder.voucherState=(select ID from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846' and Name='" + EscapeSqlValue(voucherState) + "')";
                    }
                }
            }
            // For example, HasMRP "HaveNotCalc" with isLaborCost "03" yields
            // "SaleOrderDetailDTO.HasMRP=0  and  Inventory.isLaborCost=1 ".
            return optionSql;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlValue(string value)
        {
            // Doubles each single quote so that a value can sit inside a quoted SQL literal; for
            // example a'b becomes a''b. Null is passed through as null.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
