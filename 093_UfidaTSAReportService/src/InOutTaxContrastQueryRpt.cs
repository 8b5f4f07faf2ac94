/*
 * Builds the SQL for a summary report that sets purchase invoice lines (incoming) against sale
 * invoice lines (outgoing) per inventory item, each split into an opening part dated before the
 * start date and a current part inside the chosen range. InitReportSqlContext must run first. It
 * sets the shared sqlContext, registers the join map whose MainTable entry is a four-branch union
 * subquery from GetSpecialTableExpression, and adds computed retained and balance columns.
 * GetReportSql then joins the template's select, join, where, group and order pieces and fills the
 * subquery placeholders from the date and flag texts returned by getSearchAndGroupOptions.
 * searchTotalAmont runs a separate query that sums the same four amount streams into one totals
 * row.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Text;

using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.Base.Util;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Sum;
using Ufida.T.BAP.Util;
using LoginInfoHelper = Ufida.T.BAP.Base.Util.LoginInfoHelper;
using Ufida.T.Debug;
using Ufida.T.EAP.DataStruct.QueryExt;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Privilege.Data;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.EAP.Report.Interface.Query;
using Ufida.T.EAP.Report.Model;
using Ufida.T.EAP.Report.Service;
using Ufida.T.SA.Report.Interface;

namespace Ufida.T.SA.Report.Service
{

    /// <summary>
    /// Overrides the sum-report template hooks; sqlContext and queryContext are inherited fields,
    /// and sqlContext is the one InitReportSqlContext assigns.
    /// </summary>
    public class InOutTaxContrastQueryRpt : SumReportTemplateBase, IInOutTaxContrastQueryRpt
    {
        /// <summary>
        /// Assembles the final statement in a fixed order: select, joins, the optional
        /// customer-type joins, where, data permission, group by, order by, and only then the
        /// placeholder replacement. The replacement runs over the whole text, so the placeholders
        /// are filled wherever the MainTable subquery text ends up.
        /// </summary>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            StringBuilder reportSql = new StringBuilder("select ");
            StringBuilder periodWhereSql = new StringBuilder();
            StringBuilder curWhereSql = new StringBuilder();
            // This condition names Invoice.IdmarketingOrgan, an alias that exists only inside the
            // subquery branches, so it is used in the branch filters and never in the outer where.
            string marketingOrganWhere = SASqlHelper.GetChildMarketingOrganSql("Invoice.IdmarketingOrgan", sqlResult.WhereSql, sqlContext.SearchPlanInfo);
            // 查询和分组选项
            Dictionary<string, string> SearchAndGroupOptions = getSearchAndGroupOptions(sqlContext.UserID, sqlContext.ReportSearchType);

            reportSql.AppendLine(sqlResult.SelectSql);
            reportSql.AppendLine(sqlResult.JoinSql);

            // Stays empty unless a customer type was entered; a present item with an empty
            // BeginValue counts as no filter.
            string customerTypeWhereSql = "";
            if (sqlContext.SearchPlanInfo.SearchPlanItems["CustomerType.ID"] != null && sqlContext.SearchPlanInfo.SearchPlanItems["CustomerType.ID"].BeginValue != "")
            {
                // The partner and enum-item joins are written by hand only when the template has
                // not already joined MainTable_Customer, so the alias is never declared twice; the
                // aliases match those in GetLeftJoinDictionary.
                if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("MainTable_Customer"))
                {
                    reportSql.AppendLine(@"
                    left join AA_Partner  as MainTable_Customer on MainTable.idPartner=MainTable_Customer.id
                    left join  eap_EnumItem  as CustomerType on MainTable_Customer.CustomerType=CustomerType.id");
                }
                customerTypeWhereSql = GetCustomerTypeWhereSql(sqlContext);
            }

            // For Material and Customer searches the branch filter comes from the caller-supplied
            // AssociateWhere value instead of the marketing organ condition. ToString is called on
            // it, so the value must be present, and it must be a boolean expression because it
            // follows "where 1=1 and".
            if (sqlContext.ReportSearchType == ReportSearchType.Material || sqlContext.ReportSearchType == ReportSearchType.Customer)
            {
                string AssociateWhere = " where 1=1 and  " + queryContext.UserDefinedInfo["AssociateWhere"].ToString();
                periodWhereSql.AppendLine(AssociateWhere)
                        .AppendLine(SearchAndGroupOptions["PeriodDate"]);
                curWhereSql.AppendLine(AssociateWhere)
                        .AppendLine(SearchAndGroupOptions["CurDate"]);
            }
            else
            {
                // The subquery text has no where keyword of its own and the date fragments start
                // with "and", so the organ condition has to supply the where clause for each
                // branch.
                periodWhereSql.AppendLine(marketingOrganWhere)
                           .AppendLine(SearchAndGroupOptions["PeriodDate"]);
                curWhereSql.AppendLine(marketingOrganWhere)
                            .AppendLine(SearchAndGroupOptions["CurDate"]);
            }


            // The constant true condition lets each following fragment begin with "and" whether or
            // not earlier fragments are empty.
            reportSql.AppendLine(" where 1=1 ");

            // The customer-type condition joins the outer where only after an explicit search; on
            // a first load without IsSearched it is built but not applied.
            if (sqlContext.QueryString["IsSearched"] != null)
            {
                reportSql.AppendLine(customerTypeWhereSql);
            }




            // Permission filtering is keyed on MainTable.idinventory through the mapping from
            // GetDataAuthFieldMapping.
            reportSql.AppendLine(sqlResult.DataAuthSql);
            //分组
            if (!string.IsNullOrEmpty(sqlResult.GroupBySql))
            {
                reportSql.AppendLine("group by " + sqlResult.GroupBySql);
            }
            //排序
            if (!string.IsNullOrEmpty(sqlResult.OrderBySql))
            {
                reportSql.AppendLine("order by " + sqlResult.OrderBySql);
            }
            // {PeriodWhere} goes into the two opening branches and {CurWhere} into the two current
            // ones; {hasAuditFlag} becomes an integer literal in all four.
            reportSql.Replace("{PeriodWhere}", periodWhereSql.ToString())
                        .Replace("{CurWhere}", curWhereSql.ToString())
                        .Replace("{hasAuditFlag}", SearchAndGroupOptions["hasUnAudit"]);
            return reportSql.ToString();
        }
        /// <summary>
        /// 获取查询选项和分组选项
        /// </summary>
        /// <param name="userId"></param>
        /// <param name="reportSearchType"></param>
        /// <returns></returns>
        public Dictionary<string, string> getSearchAndGroupOptions(object userId, ReportSearchType reportSearchType)
        {
            // Returns three SQL fragments for GetReportSql: the audit flag and the date conditions
            // for the opening and current branches.
            Dictionary<string, string> rstDict = new Dictionary<string, string>();

            //分组选项
            Dictionary<string, GroupColInfoWithMetaData> gqInfo = sqlContext.GroupColInfoCollection;

            //查询选项
            SearchPlanInfo searchPlanInfo = sqlContext.SearchPlanInfo;
            //是否未审核
            string hasUnAuditValue = searchPlanInfo.SearchPlanItems["hasUnAudit"] == null ? "0" : searchPlanInfo.SearchPlanItems["hasUnAudit"].BeginValue;
            // Any value that does not parse as an integer, including an empty one, becomes "0", so
            // the placeholder is always an integer literal. With 0 the branches drop rows carrying
            // the fixed voucher state id; with 1 they keep all rows; any other integer matches
            // neither side of the branch condition.
            int hasUnAuditFlag;
            rstDict["hasUnAudit"] = int.TryParse(hasUnAuditValue, out hasUnAuditFlag)
                ? hasUnAuditFlag.ToString(System.Globalization.CultureInfo.InvariantCulture)
                : "0";
            //本期约束和年初约束
            string beginDate = string.Empty;
            // Both bounds stay empty unless one of the paths below sets them.
            string endDate = string.Empty;
            //报表默认查询日期为本月
            if (sqlContext.QueryString["IsSearched"] == null && !string.IsNullOrEmpty(sqlContext.QueryString["SourceReportName"]))
            {
                //本月
                DateTime now = LoginInfoHelper.GetLoginDate();
                // Moves back to day 1 of the login month: on day 17, AddDays(1 - 17) subtracts 16
                // days. The time of day of now is kept.
                DateTime theMonthStartDate = now.AddDays(1 - now.Day);
                beginDate = theMonthStartDate.ToString("yyyy-MM-dd HH:mm:ss");
                // Adds 23:59:59 to the login moment, giving the last second of the login day when
                // now carries no time of day.
                DateTime nowEndTime = now.AddHours(23).AddMinutes(59).AddSeconds(59);
                endDate = nowEndTime.ToString("yyyy-MM-dd HH:mm:ss");
                // Opening rows are strictly before the start; current rows run from start to end
                // with both ends included, so each invoice date falls in exactly one of the two
                // streams.
                rstDict["PeriodDate"] = " and Invoice.VoucherDate <'" + beginDate + "' ";
                rstDict["CurDate"] = " and " + "'" + beginDate
                        + "'" + "<= Invoice.VoucherDate and  Invoice.VoucherDate" + "<=" + "'" + endDate + "' ";
            }
            else
            {
                // Takes the date range entered in the search plan and widens it to whole days: the
                // start gets 00:00:00 and the end gets 23:59:59. Single quotes are doubled because
                // the values are placed inside quoted literals. An empty bound stays empty and is
                // still written into the comparison.
                if (searchPlanInfo.SearchPlanItems["VoucherDate"] != null)
                {
                    beginDate = searchPlanInfo.SearchPlanItems["VoucherDate"].BeginValue;
                    if (!string.IsNullOrEmpty(beginDate))
                    {
                        beginDate = EscapeSqlValue(beginDate) + " 00:00:00";
                    }
                    endDate = searchPlanInfo.SearchPlanItems["VoucherDate"].EndValue;
                    if (!string.IsNullOrEmpty(endDate))
                    {
                        endDate = EscapeSqlValue(endDate) + " 23:59:59";
                    }
                    rstDict["PeriodDate"] = " and Invoice.VoucherDate <'" + beginDate + "' ";

                    rstDict["CurDate"] = " and " + "'" + beginDate
                            + "'" + "<= Invoice.VoucherDate and  Invoice.VoucherDate" + "<=" + "'" + endDate + "' ";
                }
                else
                {
                    // With no date item both fragments are empty, so the opening and current
                    // branches read the same invoice rows, limited only by the organ or associate
                    // condition and the audit flag.
                    rstDict["PeriodDate"] = "";
                    rstDict["CurDate"] = "";
                }
            }
            return rstDict;
        }
        /// <summary>
        /// 初始化，组装sql上下文数据
        /// </summary>
        /// <param name="queryContext"></param>
        /// <returns></returns>
        protected override SumReportSqlContext InitReportSqlContext(ReportQueryContext queryContext)
        {
            // Stores the context in the inherited sqlContext field, which GetReportSql and
            // getSearchAndGroupOptions read later, so this must run before them.
            this.sqlContext = new SumReportSqlContextBuilder(queryContext).GenerateReportSqlContext();
            sqlContext.FieldsAndLeftTablesMappingInfo = GetLeftJoinDictionary(sqlContext);
            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
            //期初余额数量、金额
            sqlContext.SpecialFields.Add("RetainedQuantity", "isnull(RetainedInQuantity,0)-isnull(RetainedOutQuantity,0)");
            sqlContext.SpecialFields.Add("RetainedAmount", "isnull(RetainedInAmount,0)-isnull(RetainedOutAmount,0)");
            //结余数量、金额
            sqlContext.SpecialFields.Add("BalanceQuantity", "isnull(RetainedInQuantity,0)-isnull(RetainedOutQuantity,0)+isnull(CurInInvoiceQuantity,0)-isnull(CurOutInvoiceQuantity,0)");
            sqlContext.SpecialFields.Add("BalanceAmount", "isnull(RetainedInAmount,0)-isnull(RetainedOutAmount,0)+isnull(CurInInvoiceAmount,0)-isnull(CurOutInvoiceAmount,0)");

            return sqlContext;
        }
        /// <summary>
        /// 得到抽取报告中左连的数据表集合
        /// </summary>
        /// <param name="sqlContext"></param>
        /// <returns></returns>
        private Dictionary<string, Dictionary<string, string>> GetLeftJoinDictionary(SumReportSqlContext sqlContext)
        {
            // Maps each alias to its join description: table or expression, join kind, the alias
            // it hangs from, and the on condition. The chains run MainTable to Inventory to
            // InventoryClass, Unit and Brand, and MainTable to MainTable_Customer to CustomerType.
            Dictionary<string, Dictionary<string, string>> allFieldsLeftJoinTablesAndItsInfo = new Dictionary<string, Dictionary<string, string>>();

            // MainTable is the union subquery, not a plain table, and its join kind " from" makes
            // it the source of the from clause.
            allFieldsLeftJoinTablesAndItsInfo["MainTable"]
                  = ReportSqlBuilder.GetLeftTableMapping(GetSpecialTableExpression("MainTable", sqlContext), " from", "", "", "True");

            // The inner join drops subquery rows whose idinventory has no AA_Inventory record; the
            // branches already inner join the same table.
            allFieldsLeftJoinTablesAndItsInfo["Inventory"]
                = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory ", "Inner join"
                        , "MainTable", "MainTable.idinventory=Inventory.id ", "False");

            allFieldsLeftJoinTablesAndItsInfo["InventoryClass"]
                = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass ", "left join",
                             "Inventory", "Inventory.idinventoryclass=InventoryClass.id", "False");
            //销售常用单位
            allFieldsLeftJoinTablesAndItsInfo["Unit"]
                = ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", "left join",
                             "Inventory", "Inventory.idUnitBySale=Unit.id", "False");
            allFieldsLeftJoinTablesAndItsInfo["Brand"]
           = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join ", "Inventory", "Inventory.productInfo=Brand.id", "false");
            //供应商
            allFieldsLeftJoinTablesAndItsInfo["MainTable_Customer"] =
                ReportSqlBuilder.GetLeftTableMapping("AA_Partner ", "left join"
                        , "MainTable", "MainTable.idPartner=MainTable_Customer.id", "False");
            allFieldsLeftJoinTablesAndItsInfo["MainTable_MarketingOrgan"] =
                ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan", "left join"
                        , "MainTable", "MainTable.idmarketingOrgan=MainTable_MarketingOrgan.id", "false");

            //客户类别
            allFieldsLeftJoinTablesAndItsInfo["CustomerType"] =
                ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join ", "MainTable_Customer", "MainTable_Customer.CustomerType=CustomerType.id", "false");

            return allFieldsLeftJoinTablesAndItsInfo;
        }

        /// <summary>
        /// 获取SQL左连表和子查询表表达式
        /// </summary>
        /// <param name="tableAliasName"></param>
        /// <param name="sqlText"></param>
        /// <returns></returns>
        private string GetSpecialTableExpression(string tableAliasName, ReportSqlContext sqlText)
        {
            // Only the alias "MainTable" produces text; any other alias leaves the builder empty,
            // and the result is an empty string after the free-item replacement.
            StringBuilder rstSql = new StringBuilder();
            string tempFreeItems;
            switch (tableAliasName)
            {
                case "MainTable":
                    // Four union all branches return the same column list. Each fills one quantity
                    // and amount pair and sets the rest to 0, so summing per group keeps opening
                    // in, opening out, current in and current out apart. Quantity is baseQuantity
                    // divided by the sale unit's rateOfExchange, or by 1 when no such row exists:
                    // 24 base units at a rate of 12 give 2. Amounts are taxAmount with null as 0,
                    // and a null batch becomes ''.
                    rstSql.AppendLine(@"(select 
                                --期初来票数量
                                InvoiceDetailDTO.idinventory  idinventory,
                                Invoice.IdmarketingOrgan  IdmarketingOrgan,
                                Invoice.idpartner  idPartner,
                                (baseQuantity/isnull(SaleUnit.rateOfExchange,1))  as RetainedInQuantity,
                                isnull(InvoiceDetailDTO.taxAmount,0)  as RetainedInAmount,
                                0  as RetainedOutQuantity,
                                0  as RetainedOutAmount,
                                0  as  CurInInvoiceQuantity,
                                0  as  CurInInvoiceAmount,
                                0  as CurOutInvoiceQuantity, --销售常用单位对应的数量
                                0  as  CurOutInvoiceAmount,
                                isnull(InvoiceDetailDTO.batch,'') batch
                                {freeitems}

                                from PU_PurchaseInvoice_b  InvoiceDetailDTO
                                left join PU_PurchaseInvoice Invoice on Invoice.id=InvoiceDetailDTO.idPurchaseInvoiceDTO
                                inner join AA_Inventory Inventory  on Inventory.id=InvoiceDetailDTO.idinventory
                                left join AA_InventoryUnitPrice as SaleUnit on SaleUnit.idinventory=Inventory.id AND SaleUnit.idunit = Inventory.idUnitBySale 
                                 {PeriodWhere}
                                 and (({hasAuditFlag}=0 and Invoice.voucherState<>'D6C5E975-900D-40D3-AEF0-5D189D230FB1') or ({hasAuditFlag}=1))
                                 

                                union all

                                select 
                                --期初开票数量
                                InvoiceDetailDTO.idinventory  idinventory,
                                Invoice.IdmarketingOrgan  IdmarketingOrgan,
                                Invoice.idCustomer  idPartner,
                                0 as RetainedInQuantity,
                                0 as RetainedInAmount,

                                (baseQuantity/isnull(SaleUnit.rateOfExchange,1))  as RetainedOutQuantity,
                                isnull(InvoiceDetailDTO.taxAmount,0)  as RetainedOutAmount,

                                0  as  CurInInvoiceQuantity,
                                0  as  CurInInvoiceAmount,
                                0  as CurOutInvoiceQuantity, --销售常用单位对应的数量
                                0  as  CurOutInvoiceAmount,
                                isnull(InvoiceDetailDTO.batch,'') batch
                                {freeitems}
                                from SA_SaleInvoice_b  InvoiceDetailDTO
                                left join SA_SaleInvoice  Invoice on Invoice.id=InvoiceDetailDTO.idSaleInvoiceDTO
                                inner join AA_Inventory Inventory  on Inventory.id=InvoiceDetailDTO.idinventory
                                left join AA_InventoryUnitPrice as SaleUnit on SaleUnit.idinventory=Inventory.id AND SaleUnit.idunit = Inventory.idUnitBySale 
                                {PeriodWhere}
                                and (({hasAuditFlag}=0 and Invoice.voucherState<>'D6C5E975-900D-40D3-AEF0-5D189D230FB1') or ({hasAuditFlag}=1))
                                



                                union  all
                                --本期来票数量

                                select 
                                InvoiceDetailDTO.idinventory  idinventory,
                                Invoice.IdmarketingOrgan  IdmarketingOrgan,
                                Invoice.idpartner  idPartner,
                                0  as RetainedInQuantity,
                                0  as RetainedInAmount,
                                0  as RetainedOutQuantity,
                                0  as RetainedOutAmount,
                                (baseQuantity/isnull(SaleUnit.rateOfExchange,1))  as  CurInInvoiceQuantity,
                                isnull(InvoiceDetailDTO.taxAmount,0)   as  CurInInvoiceAmount,
                                0  as  CurOutInvoiceQuantity, --销售常用单位对应的数量
                                0  as  CurOutInvoiceAmount,
                                isnull(InvoiceDetailDTO.batch,'') batch
                                {freeitems}

                                from PU_PurchaseInvoice_b  InvoiceDetailDTO
                                left join PU_PurchaseInvoice Invoice on Invoice.id=InvoiceDetailDTO.idPurchaseInvoiceDTO
                                inner join AA_Inventory Inventory  on Inventory.id=InvoiceDetailDTO.idinventory

                                left join AA_InventoryUnitPrice as SaleUnit on SaleUnit.idinventory=Inventory.id AND SaleUnit.idunit = Inventory.idUnitBySale 
                               {CurWhere}
                                and (({hasAuditFlag}=0 and Invoice.voucherState<>'D6C5E975-900D-40D3-AEF0-5D189D230FB1') or ({hasAuditFlag}=1))
                                 

                                union  all
                                --本期开票数量
                                select 
                                InvoiceDetailDTO.idinventory  idinventory,
                                Invoice.IdmarketingOrgan  IdmarketingOrgan,
                                Invoice.idCustomer  idPartner,
                                0  as RetainedInQuantity,
                                0  as RetainedInAmount,
                                0  as RetainedOutQuantity,
                                0  as RetainedOutAmount,
                                0  as  CurInInvoiceQuantity,
                                0  as  CurInInvoiceAmount,
                                (baseQuantity/isnull(SaleUnit.rateOfExchange,1)) as CurOutInvoiceQuantity, --销售常用单位对应的数量
                                isnull(InvoiceDetailDTO.taxAmount,0) CurOutInvoiceAmount,
                                isnull(InvoiceDetailDTO.batch,'') batch
                                {freeitems}

                                from SA_SaleInvoice_b  InvoiceDetailDTO
                                left join SA_SaleInvoice Invoice on Invoice.id=InvoiceDetailDTO.idSaleInvoiceDTO
                                inner join AA_Inventory Inventory  on Inventory.id=InvoiceDetailDTO.idinventory

                                left join AA_InventoryUnitPrice as SaleUnit on SaleUnit.idinventory=Inventory.id AND SaleUnit.idunit = Inventory.idUnitBySale 
                                 {CurWhere}
                                and (({hasAuditFlag}=0 and Invoice.voucherState<>'D6C5E975-900D-40D3-AEF0-5D189D230FB1') or ({hasAuditFlag}=1))
                               )");
                    break;
            }
            // The same ten free-item columns are added after batch in every branch, which keeps
            // the union column lists aligned.
            tempFreeItems = this.getFreeitemString();

            return rstSql.Replace("{freeitems}",tempFreeItems).ToString();
        }
        /// <summary>
        /// Points the InventoryDTO permission key at the outer subquery's idinventory column, so
        /// item-level permissions filter the report rows.
        /// </summary>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {

            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict["InventoryDTO"] = "MainTable.idinventory";
            return dict;
        }

        /// <summary>
        /// 查询用查询抽取的汇总金额
        /// </summary>
        /// <param name="BeginDate"></param>
        /// <param name="EndDate"></param>
        /// <param name="userId"></param>
        /// <param name="whereSql"></param>
        /// <returns></returns>
        public DataTable searchTotalAmont(string BeginDate, string EndDate, string userId, string whereSql)
        {
            // Works apart from sqlContext: the caller passes the dates, the user for the
            // permission condition and an extra where fragment, and the query returns the four
            // amount totals.
            DBSession db = DBSessionFactory.getDBSession();

            StringBuilder strb = new StringBuilder();
            string periodWhere;
            string curWhereSql;
            Dictionary<string, string> fieldsAndLeftTablesMappingInfo = new Dictionary<string, string>();
            // Here the permission key points at InvoiceDetailDTO.idinventory, because this query
            // filters inside each branch rather than on the outer alias.
            fieldsAndLeftTablesMappingInfo["InventoryDTO"] = "InvoiceDetailDTO.idinventory";
            //准入数据
            string otherAuthSql = Ufida.T.BAP.BusinessApplication.Report.Util.ReportSqlBuilder.GetDataAuthSql(userId, fieldsAndLeftTablesMappingInfo);

            // The dates are used as given, with no time of day added. Opening is strictly before
            // BeginDate and current runs from BeginDate to EndDate inclusive.
            periodWhere = " and Invoice.VoucherDate <'" + EscapeSqlValue(BeginDate) + "'";

            curWhereSql = " and Invoice.VoucherDate >='" + EscapeSqlValue(BeginDate) + "' and Invoice.VoucherDate <='" + EscapeSqlValue(EndDate) + "'";

            // Every branch sets Rowid to 1, so the group by folds all rows into one totals row;
            // when no branch returns rows, the query returns no rows at all. The audit condition
            // appears only on SQL comment lines, so its placeholder has no effect here. For
            // example, opening in 100, opening out 30, current in 50 and current out 20 give a
            // retained total of 70 and a balance total of 100.
            strb.AppendLine(@"
		                    select 
		                    SUM(RetainedInAmount-RetainedOutAmount)  as TotalRetainedAmount,
		                    SUM(CurInInvoiceAmount) as TotalCurInInvoiceAmount,
                            SUM(CurOutInvoiceAmount) as TotalCurOutInvoiceAmount,
		                    SUM(RetainedInAmount-RetainedOutAmount+CurInInvoiceAmount-CurOutInvoiceAmount) as TotalBalanceAmount
		                    from 
		                    (select 
		                    --期初来票数量
		                    1  Rowid,
		                    isnull(InvoiceDetailDTO.taxAmount,0)  as RetainedInAmount,
		                    0  as RetainedOutAmount,
		                    0  as  CurInInvoiceAmount,
		                    0  as  CurOutInvoiceAmount
		                    from PU_PurchaseInvoice_b  InvoiceDetailDTO
		                    left join PU_PurchaseInvoice Invoice on Invoice.id=InvoiceDetailDTO.idPurchaseInvoiceDTO
		                    where 1=1 {PeriodDate} {marketingOrganWhere}
		                   -- and (({hasAuditFlag}=0 and Invoice.voucherState<>'D6C5E975-900D-40D3-AEF0-5D189D230FB1') or ({hasAuditFlag}=1))
                            and {AuthSql}

		                    union all
		
		                    select 
		                    1  Rowid,
		                    --期初开票数量
		                    0 as RetainedInAmount,
		                    isnull(InvoiceDetailDTO.taxAmount,0)  as RetainedOutAmount,
		                    0  as  CurInInvoiceAmount,
		                    0  as  CurOutInvoiceAmount
		                    from SA_SaleInvoice_b  InvoiceDetailDTO
		                    left join SA_SaleInvoice  Invoice on Invoice.id=InvoiceDetailDTO.idSaleInvoiceDTO
		                     where 1=1 {PeriodDate} {marketingOrganWhere}
		                    -- and (({hasAuditFlag}=0 and Invoice.voucherState<>'D6C5E975-900D-40D3-AEF0-5D189D230FB1') or ({hasAuditFlag}=1))
                            and {AuthSql}

		                    union  all
		                    --本期来票数量
		                    select 
		                    1  Rowid,
		                    0  as RetainedInAmount,
		                    0  as RetainedOutAmount,
		                    isnull(InvoiceDetailDTO.taxAmount,0)  as  CurInInvoiceAmount,
		                    0  as  CurOutInvoiceAmount
		                    from PU_PurchaseInvoice_b  InvoiceDetailDTO
		                    left join PU_PurchaseInvoice  Invoice on Invoice.id=InvoiceDetailDTO.idPurchaseInvoiceDTO
		                    where 1=1 {CurDate} {marketingOrganWhere}
		                    -- and (({hasAuditFlag}=0 and Invoice.voucherState<>'D6C5E975-900D-40D3-AEF0-5D189D230FB1') or ({hasAuditFlag}=1))
                             and {AuthSql}

		                    union  all
		                    --本期开票数量
		                    select 
		                    1  Rowid,
		                    0  as RetainedInAmount,
		                    0  as RetainedOutAmount,
		                    0  as  CurInInvoiceAmount,
		                    isnull(InvoiceDetailDTO.taxAmount,0) CurOutInvoiceAmount
		                    from SA_SaleInvoice_b  InvoiceDetailDTO
		                    left join SA_SaleInvoice Invoice on Invoice.id=InvoiceDetailDTO.idSaleInvoiceDTO
		                    where 1= 1 {CurDate} {marketingOrganWhere}
                             and {AuthSql}
		                    -- and (({hasAuditFlag}=0 and Invoice.voucherState<>'D6C5E975-900D-40D3-AEF0-5D189D230FB1') or ({hasAuditFlag}=1))
                    )MainTable
                    group by MainTable.Rowid
                    ");
            // whereSql follows "where 1=1 {PeriodDate}" directly, so it must be empty or begin
            // with "and". The permission text follows a bare "and", so it must be a complete
            // condition.
            strb.Replace("{CurDate}", curWhereSql).Replace("{PeriodDate}", periodWhere).Replace("{AuthSql}", otherAuthSql).Replace("{marketingOrganWhere}", whereSql);

            // Runs the built statement through the session from DBSessionFactory and returns the
            // result table unchanged.
            DataTable dt = db.findDataTable(strb.ToString());

            return dt;
        }

        private string getFreeitemString()
        {
            StringBuilder freeItemsInfo = new StringBuilder();

            // Produces ",InvoiceDetailDTO.freeitem0 as freeitem0" through freeitem9, one per line;
            // the leading comma lets the block sit right after the batch column.
            for (int i = 0; i < 10; i++)
            {//define 10 freeitems;
                freeItemsInfo.AppendLine(",InvoiceDetailDTO.freeitem" + i + " as freeitem" + i + " ");

            }

            return freeItemsInfo.ToString();
        }

        /// <summary>
        /// 获取客户类型货物sql
        /// </summary>
        /// <param name="sqlContext"></param>
        /// <returns></returns>
        private string GetCustomerTypeWhereSql(ReportSqlContext sqlContext)
        {
            // Returns an empty string when no customer-type item exists or when it yields no
            // condition. Otherwise the condition is wrapped as " and ... " so it can follow the
            // outer "where 1=1".
            string rstSql = "";

            SearchPlanInfo searchPlanInfo = sqlContext.SearchPlanInfo;
            SearchPlanItem customeridField = searchPlanInfo.SearchPlanItems["CustomerType.ID"];

            if (customeridField == null)
            {
                return rstSql;
            }

            rstSql = Ufida.T.BAP.BusinessApplication.Report.Util.ReportSqlBuilder.GetSqlWhereByItemInfo(customeridField);
            if (!string.IsNullOrEmpty(rstSql))
            {
                rstSql = " and " + rstSql + " ";
            }

            return rstSql;
        }

        /// <summary>
        /// Doubles each single quote so a value stays inside its quoted SQL literal, turning O'Neil
        /// into O''Neil; null is passed through as null.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
