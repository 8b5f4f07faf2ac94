/*
 * Builds and runs a gross-profit estimate over current stock. For each stock row it prices the
 * on-hand quantity at a chosen sale price and a chosen cost, then stores the rows with gross
 * profit and gross-profit rate in a SQL Server table. InitReportSqlContext must run first. It
 * reads the price, cost and unit choices into fields, builds the alias-to-join mapping through
 * GetLeftJoinDictionary, and registers the computed special fields. GetReportSql then uses those
 * fields to add joins, assemble and execute the query into temp tables, and return a placeholder
 * query. CurrentLeftTablesCollection records which aliases are already joined, so the joins added
 * in GetReportSql and leftJoinBySpecialFields skip aliases already present.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Ufida.T.SA.Interface.Report;
using Ufida.T.EAP.ReportModel;
using Ufida.T.EAP.DBLayer;
using Ufida.T.SA.BE;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.EApp.Enumerate;
using Ufida.T.SA.Utils;
using Ufida.T.AA.BP;
using Ufida.T.BAP.BusinessApplication.Report.Execution;
using Ufida.T.SA.DTO.Report;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.EAP.Aop;
using Ufida.T.ST.Interface;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.BAP.Util;

namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// Report template whose data is fully materialized into DbTempTableName during GetReportSql
    /// rather than by the base table-creation step.
    /// </summary>
    public class StoctInventoryGrossProfitEstimateRpt : ExecutionReportTemplateBase
    {

        #region 公共业务
        /// <summary>
        /// Current marketing organization, fetched in InitReportSqlContext. Its ID is substituted
        /// into the latest-price subquery, and its IsHeaderQuaters flag affects the tax setting.
        /// </summary>
        private Ufida.T.AA.DTO.MarketingOrganDTO mo;
        /// <summary>
        /// SQL column that the price and quantity unit comes from: Inventory.idUnitBySale when the
        /// unit choice is "01", otherwise CurrentStockDTO.idbaseUnit.
        /// </summary>
        private string saleOrBaseUnitFieldName = string.Empty;
        /// <summary>
        /// Validated column name of the price source. It replaces every {salePrice} placeholder in
        /// the assembled SQL.
        /// </summary>
        private string salePriceFieldName = string.Empty;
        /// <summary>
        /// Cost column used for costAmount: "01" gives invSCost, "02" latestCost, "03" avagCost,
        /// and anything else falls back to invSCost.
        /// </summary>
        private string costFieldName = string.Empty;
        /// <summary>
        /// Raw price, cost and unit choices taken from the search plan before they are mapped to
        /// column names.
        /// </summary>
        private string salePrice = string.Empty;
        private string cost = string.Empty;
        private string saleOrBaseUnit = string.Empty;
        /// <summary>
        /// Evaluated once per instance. It is true when either application metadata property equals
        /// "1", and it switches prices and costs to per-marketing-organ sources.
        /// </summary>
        private bool IsMultiMarketing = (MetaDataProcessor.GetProperty("APP", "IsMultiMarketing") == "1"
            || MetaDataProcessor.GetProperty("APP", "APP_Lanmeria_Franchise") == "1");

        /// <summary>
        /// Completes the joins, builds a select with computed cost and sale amounts, and writes the
        /// result into a staging table. It then fills gross profit and rate, and copies the rows
        /// into DbTempTableName with a row index. It relies on the fields set by
        /// InitReportSqlContext.
        /// </summary>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            StringBuilder strSql = new StringBuilder();
            StringBuilder strSelect = new StringBuilder();
            StringBuilder strLeftJoinTables = new StringBuilder();
            string strWhere = string.Empty;

            strSelect.Append(sqlResult.SelectSql);

            // The price join is added here only when the framework has not already joined
            // InventoryUnitPrice. Unit is joined with it because the quantity conversion in the
            // price expression needs it.
            if (!((ReportSqlContext)sqlContext).CurrentLeftTablesCollection.ContainsKey("InventoryUnitPrice"))
            {
                if (!((ReportSqlContext)sqlContext).CurrentLeftTablesCollection.ContainsKey("Unit"))
                {
                    ((ReportSqlContext)sqlContext).CurrentLeftTablesCollection["Unit"] = "";
                    // Joins Unit on the same unit column the price join uses, so the price and the
                    // converted quantity refer to one unit.
                    sqlResult.JoinSql += " left join AA_Unit as Unit on Unit.id=" + saleOrBaseUnitFieldName;
                }

                if (!((ReportSqlContext)sqlContext).CurrentLeftTablesCollection.ContainsKey("InventoryUnitPrice"))
                {
                    ((ReportSqlContext)sqlContext).CurrentLeftTablesCollection["InventoryUnitPrice"] = "";
                    // For "latestSalePrice" the table is the latest-price subquery, with the organ
                    // ID substituted into its {0} when multi-marketing. Any other price column is
                    // read from AA_InventoryPrice.
                    string priceTable = salePriceFieldName != "latestSalePrice" ? "AA_InventoryPrice" : (IsMultiMarketing ? inventoryPriceByUnit.Replace("{0}", this.mo.ID.ToString()) : inventoryPriceByUnit);
                    sqlResult.JoinSql += " left join " + priceTable + " as InventoryUnitPrice on (InventoryUnitPrice.idinventory=Inventory.id and InventoryUnitPrice.idunit=" + saleOrBaseUnitFieldName + ")";
                }
            }

            if (!((ReportSqlContext)sqlContext).CurrentLeftTablesCollection.ContainsKey("TaxRate"))
            {
                ((ReportSqlContext)sqlContext).CurrentLeftTablesCollection["TaxRate"] = "";

                sqlResult.JoinSql += " left join eap_enumitem  as TaxRate on TaxRate.id=Inventory.taxRate ";
            }

            // With multi-marketing and a cost other than invSCost, cost comes from per-organ
            // inventory prices instead of the Inventory row. This condition matches the one
            // choosing the costAmount prefix below.
            if (IsMultiMarketing && costFieldName != "invSCost")
            {
                // This alias is not tracked in CurrentLeftTablesCollection, so the join text
                // itself is checked to avoid adding it twice.
                if (!sqlResult.JoinSql.Contains("AA_MarketingOrgan"))
                {
                    sqlResult.JoinSql += " left join AA_MarketingOrgan as CurrentStockDTO_MarketingOrgan on CurrentStockDTO.idmarketingOrgan=CurrentStockDTO_MarketingOrgan.id  ";
                }
                string marketingOrganID = ((ICommonOfStock)ServiceFactory.getService(typeof(ICommonOfStock))).GetCurrentMarketingOrgan().ID.ToString();
                // Matches per-organ price rows to the stock row's own marketing organ through the
                // alias joined just above.
                sqlResult.JoinSql += @" left join st_marketingorganinvprice as MarketingInventory on Inventory.id=MarketingInventory.idInventory and CurrentStockDTO_MarketingOrgan.id=MarketingInventory.idMarketingOrgan  ";
            }

            if (!((ReportSqlContext)sqlContext).CurrentLeftTablesCollection.ContainsKey("BaseUnit"))
            {
                ((ReportSqlContext)sqlContext).CurrentLeftTablesCollection["BaseUnit"] = "";
                sqlResult.JoinSql += " left join AA_Unit BaseUnit on CurrentStockDTO.idbaseUnit=BaseUnit.id ";
            }
            if (!((ReportSqlContext)sqlContext).CurrentLeftTablesCollection.ContainsKey("InventoryUnit"))
            {
                ((ReportSqlContext)sqlContext).CurrentLeftTablesCollection["InventoryUnit"] = "";
                sqlResult.JoinSql += " left join AA_Inventory_MultiUnit InventoryUnit on CurrentStockDTO.idinventory=InventoryUnit.IDInventory ";
            }

            strLeftJoinTables.Append(sqlResult.JoinSql);

            // Zero placeholders of type numeric(28,8). They give the staging table these columns
            // with that type so the later updates can fill them.
            strSql.Append(" SELECT CAST(0.00 as numeric(28,8)) as grossProfit,CAST(0.00 as numeric(28,8)) as grossProfitRate,");
            bool isDetail = false;
            if (((ReportSqlContext)sqlContext).ReportType == ReportType.DetailTable)
            {
                isDetail = true;
            }

            // Detail tables keep one value per row, and other report types sum. For example,
            // latestCost without multi-marketing yields
            // "Sum(Inventory.latestCost*CurrentStockDTO.BaseQuantity) as costAmount".
            strSql.Append((isDetail ? "(" : "Sum(") + ((IsMultiMarketing && costFieldName != "invSCost") ? "MarketingInventory." : "Inventory.") + costFieldName + "*CurrentStockDTO.BaseQuantity) as costAmount,");
            // Sale amount is price times the quantity converted to the chosen unit. A null change
            // type uses base quantity. The change type tagged fixed divides base quantity by
            // Unit.changeRate, or by 1 when Unit is the base unit. Other types use base quantity
            // for unit "02", or else subQuantity unless the base unit is the sale unit. For
            // example, base quantity 24 with rate 12 at price 5 gives 2 × 5 = 10. The tax
            // placeholder becomes "*1", so this amount carries no tax.
            strSql.Append((isDetail ? "(" : "Sum(") + @"
                ((InventoryUnitPrice.{salePrice}*
                (
                case 
	            when Unit.changetype1 is null then    CurrentStockDTO.baseQuantity  --单计量
                when Unit.changetype1='2B546B32-645F-4194-9D60-095680384982' then --固定    
                    CurrentStockDTO.baseQuantity/(case BaseUnit.id when Unit.id then 1.00 else Unit.changeRate end)
	            else
                    {floatUnitQuantity}        
                end
                )) ){*isPriceReportingWithTax}) discountAmount,"
                    .Replace("{*isPriceReportingWithTax}", "*1")
                    .Replace("{floatUnitQuantity}", saleOrBaseUnit == "02" ? "CurrentStockDTO.baseQuantity" : "case CurrentStockDTO.idbaseUnit when Inventory.idUnitBySale then CurrentStockDTO.baseQuantity else CurrentStockDTO.subQuantity end")
            );

            // Framework select columns follow the computed ones. Special fields inside them may
            // still hold {salePrice}, which is replaced further down.
            strSql.Append(strSelect.ToString());
            // Must run before the join text is appended, because it may add joins to
            // strLeftJoinTables based on names found in the select list.
            this.leftJoinBySpecialFields(strSelect, strLeftJoinTables, sqlContext);
            strSql.Append(" " + strLeftJoinTables.ToString());

            // Search conditions are applied only for search types other than Dtl and ComparePrice.
            // The marketing-organ condition is widened to include child organs.
            if (((ReportSqlContext)sqlContext).ReportSearchType != ReportSearchType.Dtl && ((ReportSqlContext)sqlContext).ReportSearchType != ReportSearchType.ComparePrice)
            {
                strWhere = sqlResult.WhereSql;
                strWhere = SASqlHelper.GetChildMarketingOrganSql("CurrentStockDTO.IdmarketingOrgan", strWhere, ((ReportSqlContext)sqlContext).SearchPlanInfo);
            }

            if (SASqlHelper.GetInventoryCentreArgu(sqlContext))
            {
                // Single quotes are doubled so the value stays inside the SQL literal. The result
                // limits rows to that one inventory ID.
                string partnerId = Convert.ToString(((ReportSqlContext)sqlContext).QueryString["partnerID"]).Replace("'", "''");
                strWhere += " and CurrentStockDTO.idinventory='" + partnerId + "'";
            }

            strSql.Append(strWhere);

            // Only rows with a positive, non-null base quantity are kept.
            string currentstockWhere = " (CurrentStockDTO.baseQuantity is not null and CurrentStockDTO.baseQuantity>0) ";
            strSql.Append(" and " + currentstockWhere + " ");

            strSql.Append(sqlResult.DataAuthSql);

            // Grouping is added only for cross tables, which use the Sum() forms above.
            if (((ReportSqlContext)sqlContext).ReportType == ReportType.CrossTable && !string.IsNullOrEmpty(sqlResult.GroupBySql))
            {
                strSql.Append(" group by " + sqlResult.GroupBySql);
            }

            // Ordering is applied only for detail tables.
            if (((ReportSqlContext)sqlContext).ReportType == ReportType.DetailTable)
            {
                strSql.Append(sqlResult.OrderBySql);
            }

            // Replaced after every fragment is appended, so placeholders from the discount
            // expression and from the special fields are all resolved in one pass.
            strSql.Replace("{salePrice}", salePriceFieldName);
            DBSession session = DBSessionFactory.getDBSession();
            // Two tables are used: a staging table named with the "TEMP_0_SA_" prefix and the
            // final DbTempTableName. Any existing user table with either name is dropped first
            // because select into fails if the target exists.
            var tempTableName = "TEMP_0_SA_" + ((ReportSqlContext)sqlContext).DbTempTableName;
            session.execute(" if exists (select name from sysobjects where id = object_id(N'" + tempTableName + "') and OBJECTPROPERTY(id, N'IsUserTable') = 1) drop table " + tempTableName);
            session.execute(" if exists (select name from sysobjects where id = object_id(N'" + ((ReportSqlContext)sqlContext).DbTempTableName + "') and OBJECTPROPERTY(id, N'IsUserTable') = 1) drop table " + ((ReportSqlContext)sqlContext).DbTempTableName);
            // Creates the staging table with the query's columns and rows.
            session.execute(" select * into " + tempTableName + " from (" + strSql.ToString() + ") temptable ");

            #region 毛利、毛利率
            // Gross profit is discountAmount minus costAmount, with nulls read as 0 and
            // differences under 1e-7 forced to 0. For example, 10 − 7.5 = 2.5.
            session.execute(" Update " + tempTableName + " set grossprofit=(case when abs(ISNULL(discountAmount,0.00)-ISNULL(CostAmount,0))<0.0000001 then 0.00 else (ISNULL(discountAmount,0)-ISNULL(CostAmount,0)) end)");
            // Runs after the gross profit update because it reads grossprofit. A near-zero
            // discountAmount gives rate 0 instead of dividing by zero. For example, 2.5 / 10 =
            // 0.25.
            session.execute(" Update " + tempTableName + " set grossprofitRate=(case when abs(ISNULL(discountAmount,0.00))<0.0000001 then 0.00 else grossprofit/discountAmount end)");
            #endregion

            // The final table gets an identity rowIndex that starts at 1 and increases by 1 per
            // copied row.
            session.execute(" select rowIndex=Identity(int,1,1),* into " + ((ReportSqlContext)sqlContext).DbTempTableName + " from " + tempTableName);

            //执行这条SQL语句只是为了能查出来这张报表的列
            return " select 1 ";
        }

        /// <summary>
        /// Left empty because GetReportSql already creates and fills DbTempTableName.
        /// </summary>
        protected override void CreateDataBaseTableByReportSql(string reportSql)
        {
        }

        /// <summary>
        /// 创建表示模型对应的各种数据的ReportSqlContext
        /// </summary>
        /// <param name="queryContext"></param>
        /// <returns></returns>
        protected override ExecutionReportSqlContext InitReportSqlContext(ReportQueryContext queryContext)
        {
            // Stored in the inherited sqlContext, which GetReportSql and GetLeftJoinDictionary
            // read later.
            sqlContext = new ExecutionReportSqlContextBuilder(queryContext).GenerateReportSqlContext();

            #region 额外赋值
            //本次报表主要用作分析用，不显示如下列
            mo = ((ICommonOfStock)ServiceFactory.getService(typeof(ICommonOfStock))).GetCurrentMarketingOrgan();
            sqlContext.NoShowFields.Add("discountAmount");
            sqlContext.NoShowFields.Add("costAmount");
            sqlContext.NoShowFields.Add("grossProfit");
            sqlContext.NoShowFields.Add("grossProfitRate");
            // In a drill, price, cost and unit all come from the context's search plan. Otherwise
            // only price does, and cost and unit come from the user's current saved search plan
            // for this report. A missing price means "latestSalePrice", "retailPrice" maps to
            // "retailPriceNew", and a missing cost or unit means "01".
            if (((ReportSqlContext)sqlContext).ReportSearchType == ReportSearchType.Drill)
            {
                salePrice = ((ReportSqlContext)sqlContext).SearchPlanInfo.SearchPlanItems["price"] == null ? "latestSalePrice" : (((ReportSqlContext)sqlContext).SearchPlanInfo.SearchPlanItems["price"].BeginValue == "retailPrice" ? "retailPriceNew" : ((ReportSqlContext)sqlContext).SearchPlanInfo.SearchPlanItems["price"].BeginValue);
                cost = ((ReportSqlContext)sqlContext).SearchPlanInfo.SearchPlanItems["cost"] == null ? "01" : ((ReportSqlContext)sqlContext).SearchPlanInfo.SearchPlanItems["cost"].BeginValue;
                saleOrBaseUnit = ((ReportSqlContext)sqlContext).SearchPlanInfo.SearchPlanItems["unit"] == null ? "01" : ((ReportSqlContext)sqlContext).SearchPlanInfo.SearchPlanItems["unit"].BeginValue;

            }
            else
            {
                var searchService = ServiceFactory.getService(typeof(ISearchService)) as ISearchService;
                SearchPlanInfo searchPlanInfo = searchService.GetCurrentSearchPlan("AA_StoctInventoryGrossProfitEstimateRpt", SearchStyle.BillList, ((ReportSqlContext)sqlContext).UserID);
                //价格字段
                salePrice = (((ReportSqlContext)sqlContext).SearchPlanInfo.SearchPlanItems["price"] == null ? "latestSalePrice" : (((ReportSqlContext)sqlContext).SearchPlanInfo.SearchPlanItems["price"].BeginValue == "retailPrice" ? "retailPriceNew" : ((ReportSqlContext)sqlContext).SearchPlanInfo.SearchPlanItems["price"].BeginValue));
                //成本取值
                cost = searchPlanInfo.SearchPlanItems["cost"] == null ? "01" : (searchPlanInfo.SearchPlanItems["cost"].BeginValue);
                //数量取值单位
                saleOrBaseUnit = searchPlanInfo.SearchPlanItems["unit"] == null ? "01" : (searchPlanInfo.SearchPlanItems["unit"].BeginValue);
            }
            // For example, unit "01" takes the sale unit from Inventory. "02", or any other value,
            // takes the stock row's base unit.
            saleOrBaseUnitFieldName = (saleOrBaseUnit == "01") ? "Inventory.idUnitBySale" : "CurrentStockDTO.idbaseUnit"; //选找取值字段
            // An empty price choice falls back to the latest sale price.
            salePrice = salePrice == "" ? "latestSalePrice" : salePrice;
            // The price name is spliced into SQL after "InventoryUnitPrice.", so only
            // identifier-shaped names are kept. For example, "retailPriceNew" passes, while
            // "price;x" or null falls back to "latestSalePrice".
            if (!Regex.IsMatch(salePrice ?? string.Empty, "^[A-Za-z_][A-Za-z0-9_]*$"))
            {
                salePrice = "latestSalePrice";
            }
            // Must be final before GetLeftJoinDictionary runs below, since the price mapping
            // branches on it.
            salePriceFieldName = salePrice;

            // Latest sale price under multi-marketing in a non-headquarters organ turns this flag
            // off. Every other case takes the system setting.
            if (salePriceFieldName == "latestSalePrice" && IsMultiMarketing && !mo.IsHeaderQuaters)
            {
                isPriceReportingWithTax = false;
            }
            else
            {
                isPriceReportingWithTax = SASqlHelper.IsPriceReportingWithTax();
            }

            // Decided before GetLeftJoinDictionary, which adds the MarketingInventory mapping only
            // when the cost is not invSCost.
            if (cost == "01")
            {
                costFieldName = "invSCost";
            }
            else if (cost == "02")
            {
                costFieldName = "latestCost";
            }
            else if (cost == "03")
            {
                costFieldName = "avagCost";
            }
            else
            {
                costFieldName = "invSCost";
            }
            ((ReportSqlContext)sqlContext).FieldsAndLeftTablesMappingInfo = GetLeftJoinDictionary(sqlContext);

            ((ReportSqlContext)sqlContext).SpecialFields.Add("quantity", @"
                (case Unit.changetype1
	            when null then  CurrentStockDTO.baseQuantity   --单计量
                when '2B546B32-645F-4194-9D60-095680384982' then --固定
                    CurrentStockDTO.baseQuantity/(case BaseUnit.id when Unit.id then 1.00 else Unit.changeRate end)
	            else {floatUnitQuantity}  --浮动
                end)".Replace("{floatUnitQuantity}", saleOrBaseUnit == "02" ? " CurrentStockDTO.baseQuantity " : " case CurrentStockDTO.idbaseUnit when Inventory.idUnitBySale then CurrentStockDTO.baseQuantity else CurrentStockDTO.subQuantity end "));
            ((ReportSqlContext)sqlContext).SpecialFields.Add("taxAmount", @" InventoryUnitPrice.{salePrice}*
                (
                case 
                when Unit.changetype1 is null then   CurrentStockDTO.baseQuantity  --单计量
		        when Unit.changetype1='2B546B32-645F-4194-9D60-095680384982' then  --固定                          
                    CurrentStockDTO.baseQuantity/(case BaseUnit.id when Unit.id then 1.00 else Unit.changeRate end)
	            else {floatUnitQuantity} --浮动                                               
                end
                )".Replace("{floatUnitQuantity}", saleOrBaseUnit == "02" ? " CurrentStockDTO.baseQuantity " : "(case CurrentStockDTO.idbaseUnit when Inventory.idUnitBySale then CurrentStockDTO.baseQuantity else CurrentStockDTO.subQuantity end)")
                 + @"*(1+(isnull(TaxRate.name,0)/100.00) )");
            ((ReportSqlContext)sqlContext).SpecialFields.Add("tax", @"
                (
                InventoryUnitPrice.{salePrice}*(
                case 
	            when Unit.changetype1 is null then   CurrentStockDTO.baseQuantity  --单计量
                when Unit.changetype1='2B546B32-645F-4194-9D60-095680384982' then  --固定                               
                    CurrentStockDTO.baseQuantity/(case BaseUnit.id when Unit.id then 1.00 else Unit.changeRate end)
	            else {floatUnitQuantity} --浮动                                  
                end))".Replace("{floatUnitQuantity}", saleOrBaseUnit == "02" ? " CurrentStockDTO.baseQuantity " : "(case CurrentStockDTO.idbaseUnit when Inventory.idUnitBySale then CurrentStockDTO.baseQuantity else CurrentStockDTO.subQuantity end)")
                 + @"*(isnull(TaxRate.name,0)/100.00)");
            ((ReportSqlContext)sqlContext).SpecialFields.Add("changeRate", @"
                (
                case Unit.changetype1
	            when '2B546B32-645F-4194-9D60-095680384982' then (case BaseUnit.id when Unit.id then 1.00 else Unit.changeRate end)  --固定
	            when null then  null              --单计量 
	            else {floatChangeRate} --浮动                   
                end)".Replace("{floatChangeRate}", saleOrBaseUnit == "02" ? "1.00" : "case CurrentStockDTO.subQuantity when 0 then null when null then null else Unit.ChangeRate end"));

            ((ReportSqlContext)sqlContext).SpecialFields.Add("salePrice", "InventoryUnitPrice.{salePrice}");
            ((ReportSqlContext)sqlContext).SpecialFields.Add("taxRate", "isnull(TaxRate.name,0)/100.00");
            #endregion

            //数据权限控制映射字段
            ((ReportSqlContext)sqlContext).DataAuthFieldMapping = GetDataAuthFieldMapping();
            // The context now holds the join mapping, the data-authority mapping and the special
            // fields. In those fields, taxAmount is amount × (1 + rate / 100), so 10 at rate name
            // 13 gives 11.3. Tax is amount × rate / 100, giving 1.3. Their {salePrice}
            // placeholders are filled in GetReportSql.
            return sqlContext;
        }


        /// <summary>
        /// Maps each alias to its table, join keyword, parent alias and join condition, so the
        /// framework can join whatever the chosen columns need. CurrentStockDTO is the root, opened
        /// with "from".
        /// </summary>
        protected Dictionary<string, Dictionary<string, string>> GetLeftJoinDictionary(ReportSqlContext sqlText)
        {
            #region
            Dictionary<string, Dictionary<string, string>> dictionaryList = new Dictionary<string, Dictionary<string, string>>();
            dictionaryList.Add("CurrentStockDTO", ReportSqlBuilder.GetLeftTableMapping("ST_CurrentStock", " from ", "", "", "true"));

            dictionaryList.Add("Warehouse", ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse ", " left join  ", "CurrentStockDTO",
                "Warehouse.id=CurrentStockDTO.idwarehouse", "false"));

            // An inner join with isSale=1, so stock of items not flagged for sale drops out of the
            // report.
            dictionaryList.Add("Inventory", ReportSqlBuilder.GetLeftTableMapping("AA_Inventory ", " inner join  ", "CurrentStockDTO",
                "Inventory.id=CurrentStockDTO.idinventory and Inventory.isSale=1", "false"));

            dictionaryList.Add("InventoryClass", ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass  ", " left join ", "Inventory",
                "Inventory.idInventoryClass=InventoryClass.id", "false"));

            dictionaryList.Add("BaseUnit", ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", " left join  ", "CurrentStockDTO",
                "CurrentStockDTO.idbaseUnit=BaseUnit.id", "false"));

            dictionaryList.Add("TaxRate", ReportSqlBuilder.GetLeftTableMapping("eap_enumitem ", " left join  ", "Inventory",
                 "TaxRate.id=Inventory.taxRate", "false"));

            // The parent alias follows the unit column: Inventory for the sale unit,
            // CurrentStockDTO for the base unit.
            dictionaryList.Add("Unit", ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", " left join ",
                (saleOrBaseUnitFieldName == "Inventory.idUnitBySale") ? "Inventory" : "CurrentStockDTO"
                , "Unit.id=" + saleOrBaseUnitFieldName, "false"));
            // When amounts are not taken from sale deliveries, the latest-price subquery is
            // rewritten to read invoice tables and their foreign key. The aliases inside it keep
            // their delivery names. This changes the field that GetReportSql uses later.
            if (!SaleOption.IsAmountBySaleDelivery())
            {
                inventoryPriceByUnit = inventoryPriceByUnit.Replace("SA_SaleDelivery_b", "SA_SaleInvoice_b");
                inventoryPriceByUnit = inventoryPriceByUnit.Replace("SA_SaleDelivery", "SA_SaleInvoice");
                inventoryPriceByUnit = inventoryPriceByUnit.Replace("IDSaleDeliveryDTO", "idSaleInvoiceDTO");
            }
            // 价格选择
            if (salePriceFieldName == ("latestSalePrice"))
            {
                if (!SaleOption.IsAmountBySaleDelivery())
                {
                    inventoryPriceByUnit = inventoryPriceByUnit.Replace("SA_SaleDelivery_b", "SA_SaleInvoice_b");
                }
                if (IsMultiMarketing)
                {
                    // The "1=1" placeholders in both union branches become an organ filter. The
                    // field keeps its {0}, and the ID is substituted only in the mapping's copy
                    // and again in GetReportSql.
                    inventoryPriceByUnit = inventoryPriceByUnit.Replace("1=1", "SaleDeliveryDTO.idmarketingOrgan ='{0}'");
                    dictionaryList.Add("InventoryUnitPrice", ReportSqlBuilder.GetLeftTableMapping(
                        inventoryPriceByUnit.Replace("{0}", this.mo.ID.ToString()), " left join  ", "Inventory",
                         "InventoryUnitPrice.idinventory=Inventory.id and InventoryUnitPrice.idunit=" + saleOrBaseUnitFieldName, "false"));
                    // This mapping is added under the same condition GetReportSql uses for its
                    // MarketingInventory join.
                    if (costFieldName != "invSCost")
                    {
                        dictionaryList.Add("MarketingInventory", ReportSqlBuilder.GetLeftTableMapping(
                        "st_marketingorganinvprice  ", " left join ", "", "Inventory.id=MarketingInventory.idInventory and CurrentStockDTO_MarketingOrgan.id=MarketingInventory.idMarketingOrgan", "false"));
                    }
                }
                else
                {
                    dictionaryList.Add("InventoryUnitPrice", ReportSqlBuilder.GetLeftTableMapping(
                        inventoryPriceByUnit, " left join  ", "Inventory",
                         "InventoryUnitPrice.idinventory=Inventory.id and InventoryUnitPrice.idunit=" + saleOrBaseUnitFieldName, "false"));
                }
            }
            else //零售价
            {
                // Any price other than the latest sale price is read from the AA_InventoryPrice
                // table for the same inventory and unit.
                dictionaryList.Add("InventoryUnitPrice", ReportSqlBuilder.GetLeftTableMapping("AA_InventoryPrice", " left join  ", "Inventory",
                  "InventoryUnitPrice.idinventory=Inventory.id and InventoryUnitPrice.idunit=" + saleOrBaseUnitFieldName, "false"));
            }
            // Needed by the marketing-inventory join condition and by the child-organ filter on
            // CurrentStockDTO.IdmarketingOrgan.
            dictionaryList.Add("CurrentStockDTO_MarketingOrgan", ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan  ", " left join ", "CurrentStockDTO",
                "CurrentStockDTO.idmarketingOrgan=CurrentStockDTO_MarketingOrgan.id", "false"));

            dictionaryList.Add("InventoryUnit", ReportSqlBuilder.GetLeftTableMapping("AA_Inventory_MultiUnit  ", " left join ", "CurrentStockDTO",
                "CurrentStockDTO.idinventory=InventoryUnit.IDInventory", "false"));
            #endregion
            return dictionaryList;
        }

        /// <summary>
        /// Applies inventory and warehouse data rights to the current-stock columns that hold those
        /// IDs.
        /// </summary>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            Dictionary<string, string> dataAuthFieldMapping = new Dictionary<string, string>();
            dataAuthFieldMapping.Add("InventoryDTO", "CurrentStockDTO.idinventory");
            dataAuthFieldMapping.Add("WarehouseDTO", "CurrentStockDTO.idwarehouse");
            return dataAuthFieldMapping;
        }

        /// <summary>
        /// Adds joins needed by the price, tax and unit special fields found in the select text,
        /// recording each alias it adds in CurrentLeftTablesCollection. The checks are lower-case
        /// substring matches, so "tax" also matches names such as "taxrate".
        /// </summary>
        private void leftJoinBySpecialFields(StringBuilder selectFieldsSQL, StringBuilder leftTablesSQL, ReportSqlContext sqlText)
        {
            if (selectFieldsSQL.ToString().ToLower().Contains("taxamount") || selectFieldsSQL.ToString().ToLower().Contains("tax") || selectFieldsSQL.ToString().ToLower().Contains("discountamount"))
            {
                // Inventory is joined here only if neither it nor InventoryUnitPrice is recorded.
                if (!sqlText.CurrentLeftTablesCollection.ContainsKey("InventoryUnitPrice") && !sqlText.CurrentLeftTablesCollection.ContainsKey("Inventory"))
                {
                    sqlText.CurrentLeftTablesCollection["Inventory"] = "";
                    leftTablesSQL.Append(" inner join AA_Inventory Inventory on Inventory.id=CurrentStockDTO.idinventory and Inventory.isSale=1 ");
                }

                // Unit must point to the same column as saleOrBaseUnitFieldName: the sale unit for
                // "01", otherwise the base unit.
                if (saleOrBaseUnit == "01")
                {
                    if (!sqlText.CurrentLeftTablesCollection.ContainsKey("Inventory"))
                    {
                        sqlText.CurrentLeftTablesCollection["Inventory"] = "";
                        leftTablesSQL.Append(" inner join AA_Inventory Inventory on (Inventory.id=CurrentStockDTO.idinventory and Inventory.isSale=1) ");
                    }

                    if (!sqlText.CurrentLeftTablesCollection.ContainsKey("Unit"))//销售单位
                    {
                        sqlText.CurrentLeftTablesCollection["Unit"] = "";
                        leftTablesSQL.Append(" left join AA_Unit Unit on Unit.id=Inventory.idUnitBySale ");
                    }
                }
                else
                {
                    if (!sqlText.CurrentLeftTablesCollection.ContainsKey("Unit"))//基本单位
                    {
                        sqlText.CurrentLeftTablesCollection["Unit"] = "";
                        leftTablesSQL.Append(" left join AA_Unit Unit on Unit.id=CurrentStockDTO.idbaseUnit ");
                    }
                }

                if (!sqlText.CurrentLeftTablesCollection.ContainsKey("TaxRate"))
                {
                    sqlText.CurrentLeftTablesCollection["TaxRate"] = "";
                    // The join text is checked too, because GetReportSql appends this TaxRate join
                    // itself when the alias was not yet recorded.
                    if (!leftTablesSQL.ToString().Contains("TaxRate.id=Inventory.taxRate"))
                    {
                        leftTablesSQL.Append(" left join eap_enumitem TaxRate on TaxRate.id=Inventory.taxRate ");
                    }
                }
            }

            // changeRate reads Unit.changetype1 and Unit.changeRate, so Unit is joined if it is
            // still missing.
            if (selectFieldsSQL.ToString().ToLower().Contains("changerate")
                && !sqlText.CurrentLeftTablesCollection.ContainsKey("Unit"))
            {
                if (saleOrBaseUnit == "01")
                {
                    if (!sqlText.CurrentLeftTablesCollection.ContainsKey("Inventory"))
                    {
                        sqlText.CurrentLeftTablesCollection["Inventory"] = "";
                        leftTablesSQL.Append(" inner join AA_Inventory Inventory on Inventory.id=CurrentStockDTO.idinventory and Inventory.isSale=1 ");
                    }

                    leftTablesSQL.Append(" left join AA_Unit Unit on Unit.id=Inventory.idUnitBySale ");
                }
                else
                {
                    leftTablesSQL.Append(" left join AA_Unit Unit on Unit.id=CurrentStockDTO.idbaseUnit ");
                }
                sqlText.CurrentLeftTablesCollection["Unit"] = "";
            }

            // This substring also matches names such as baseQuantity. Any such column adds the
            // Unit join, and Inventory with it, if Unit is still missing.
            if (selectFieldsSQL.ToString().ToLower().Contains("quantity") && !sqlText.CurrentLeftTablesCollection.ContainsKey("Unit"))
            {
                if (!sqlText.CurrentLeftTablesCollection.ContainsKey("Inventory"))
                {
                    sqlText.CurrentLeftTablesCollection["Inventory"] = "";
                    leftTablesSQL.Append(" inner join AA_Inventory Inventory on Inventory.id=CurrentStockDTO.idinventory and Inventory.isSale=1 ");
                }

                if (saleOrBaseUnit == "01")
                {
                    leftTablesSQL.Append(" left join AA_Unit Unit on Unit.id=Inventory.idUnitBySale ");
                }
                else
                {
                    leftTablesSQL.Append(" left join AA_Unit Unit on Unit.id=CurrentStockDTO.idbaseUnit ");
                }
                sqlText.CurrentLeftTablesCollection["Unit"] = "";
            }
        }

        /// <summary>
        /// Derived table of the most recent positive unit sale price per inventory and unit.
        /// Non-gift lines give amount divided by base quantity, keyed by base unit, and amount
        /// divided by sub quantity, keyed by sub unit. Rows are ranked by voucher date and then
        /// update time, newest first, and gid=1 keeps the newest. For example, lines of 100/10 and
        /// an older 90/10 give 10. "1=1" and {0} are placeholders filled for the organ filter.
        /// </summary>
        private string inventoryPriceByUnit =
  @"(   select * from(
                        select row_number() over(partition by idinventory,SaleDeliveryDetailDTO.idbaseunit order by SaleDeliveryDTO.voucherdate desc,SaleDeliveryDetailDTO.updated desc) gid,
                        SaleDeliveryDetailDTO.idinventory,SaleDeliveryDetailDTO.idbaseunit as IDunit, (SaleDeliveryDetailDTO.discountAmount/basequantity) as latestSalePrice
                        from SA_SaleDelivery_b [SaleDeliveryDetailDTO]
                        inner join SA_SaleDelivery SaleDeliveryDTO on SaleDeliveryDTO.ID=SaleDeliveryDetailDTO.IDSaleDeliveryDTO
                        where baseQuantity>0  and (SaleDeliveryDetailDTO.discountAmount/basequantity)>0 and isPresent=0 and 1=1
                        union
                        select row_number() over(partition by idinventory,SaleDeliveryDetailDTO.idsubunit order by SaleDeliveryDTO.voucherdate desc,SaleDeliveryDetailDTO.updated desc) gid,
                        SaleDeliveryDetailDTO.idinventory,SaleDeliveryDetailDTO.idsubunit as IDunit, (SaleDeliveryDetailDTO.discountAmount/subquantity) as latestSalePrice
                        from SA_SaleDelivery_b [SaleDeliveryDetailDTO]
                        inner join SA_SaleDelivery SaleDeliveryDTO on SaleDeliveryDTO.ID=SaleDeliveryDetailDTO.IDSaleDeliveryDTO
                        where subquantity>0  and (SaleDeliveryDetailDTO.discountAmount/subquantity)>0 and isPresent=0 and 1=1
                        ) tmp where gid=1) ";
        /// <summary>
        /// Set in InitReportSqlContext from the marketing-organ rule or the system setting.
        /// </summary>
        private bool isPriceReportingWithTax;
        #endregion
    }
}
