/*
 * Builds the SQL for a report of current stock whose shelf life has reached a warning point,
 * optionally valued at a price chosen in the search plan. InitReportSqlContext runs first: it
 * builds sqlContext, hides the helper columns Amount and IDInventoryClass, and registers how each
 * table alias is joined and which columns carry data rights. GetReportSql then wraps the
 * framework's select, join, where and group-by pieces, adds joins only for aliases not already in
 * CurrentLeftTablesCollection, and calls GetAmountSelect for the price expression. The PriceSource
 * value and the current marketing organ decide which price tables, unit joins and price filters
 * are added.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.BusinessApplication.Report.Detail;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.BAP.Base;
using Ufida.T.ST.Interface;
using Ufida.T.ST.BE;

namespace Ufida.T.ST.Report.Service
{
    /// <summary>
    /// Stock-expiry detail report; its IReportAssociate part only throws NotSupportedException, so
    /// no drill-through can start from this report.
    /// </summary>
    public class ExpiredRpt : DetailReportTemplateBase, IReportAssociate
    {
        /// <summary>
        /// Stock service resolved once per report object; IdMarketingOrgan calls it again on every
        /// read.
        /// </summary>
        private ICommonOfStock commonOfStock = ServiceFactory.getService(typeof(ICommonOfStock)) as ICommonOfStock;
        /// <summary>
        /// 是否为连锁版
        /// </summary>
        private bool IsMultiMarketing = CommonOfStock.GetProperty("APP", "IsMultiMarketing").Value == "1" || CommonOfStock.GetProperty("APP", "APP_Lanmeria_Franchise").Value == "1";
        /// <summary>
        /// 当前营业组织的IDmarketingOrgan
        /// </summary>
        public string IdMarketingOrgan
        {
            // Upper-cased so the Equals checks against the upper-case ID literals below can match;
            // each access calls the service again, so the ID is fetched several times per query.
            get { return commonOfStock.GetCurrentMarketingOrgan().ID.ToString().ToUpper(); }
        }

        /// <summary>
        /// Assembles the query in a fixed order: select list, amount column, framework joins, extra
        /// joins, where, data rights, fixed filters, expiry test, group by. A join that refers to
        /// another alias is appended after it, e.g. unit after InventoryPrice, InventoryPriceTrace
        /// or saleVoucher.
        /// </summary>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            StringBuilder reportSql = new StringBuilder("select ");
            // An empty value turns off the amount column and every price join and price filter
            // below.
            string priceSource = sqlContext.SearchPlanInfo.SearchPlanItems["PriceSource"].BeginValue; //过期食品信息统计表-价格来源，若不选（即项为空），则不需要处理关联表.
            //数量改成基础数量
            if (sqlResult.SelectSql.Contains("CurrentStock.Subquantity"))
            {
                // Quantity is recomputed from the base quantity, e.g. 24 base units with a SubUnit
                // changeRate of 12 give 2; this relies on the SubUnit join added further down.
                sqlResult.SelectSql = sqlResult.SelectSql.Replace("CurrentStock.Subquantity", "CurrentStock.baseQuantity/SubUnit.changeRate");
            }
            if (sqlResult.SelectSql.Contains("InventoryClass.Name"))
            {
                // Adds the class ID next to the class name; InitReportSqlContext lists
                // IDInventoryClass as a hidden field.
                sqlResult.SelectSql = sqlResult.SelectSql + " ,InventoryClass.id as idinventoryClass ";
            }
            reportSql.Append(sqlResult.SelectSql);

            string priceSql;
            // Amount = quantity × price. The two sources whose price GetAmountSelect reads from
            // Inventory or MarketingOrgan multiply the base quantity directly; the others first
            // divide it by unit.changeRate (24 base units, changeRate 12, price 5 gives 10), so
            // they need the unit join added later.
            if (priceSource != "")
            {
                //金额
                priceSql = GetAmountSelect(priceSource);
                //默认成本 和 最新出库价格（零售基本单位）
                if (priceSource.ToUpper().Equals("D258A1C3-D3C8-4358-BD15-610217A33074") || priceSource.ToUpper().Equals("72C5149E-604C-4287-95F3-54061D0E81C7"))
                {
                    reportSql.Append(",CurrentStock.baseQuantity *" + priceSql + " as amount ");
                }
                else
                {
                    reportSql.Append(",CurrentStock.baseQuantity/unit.changeRate *" + priceSql + " as amount ");
                }
            }
            reportSql.Append(sqlResult.JoinSql);
            // Each extra join is added only when the framework's JoinSql has not already joined
            // that alias, so no alias is declared twice.
            if (sqlContext.CurrentLeftTablesCollection.ContainsKey("Inventory") == false)
            {
                // Inventory must precede the joins that refer to it: MarketingOrgan, SubUnit and
                // InventoryPriceTrace.
                reportSql.Append(" left join AA_Inventory as Inventory on CurrentStock.idInventory=Inventory.id ");
            }
            if (sqlContext.CurrentLeftTablesCollection.ContainsKey("InventoryPrice") == false)
            {
                if (priceSource != "")
                {
                    // InventoryPrice is needed only by the price sources that GetAmountSelect
                    // reads from InventoryPrice columns.
                    if (!priceSource.ToUpper().Equals("DEF394E4-6694-4DA4-B53D-BD1682CEDFC5") && !priceSource.ToUpper().Equals("72C5149E-604C-4287-95F3-54061D0E81C7") && !priceSource.ToUpper().Equals("D258A1C3-D3C8-4358-BD15-610217A33074"))
                    {
                        reportSql.Append(" left join AA_InventoryPrice as InventoryPrice on InventoryPrice.idinventory=CurrentStock.idinventory ");
                    }
                }
            }
            if (sqlContext.CurrentLeftTablesCollection.ContainsKey("MarketingOrgan") == false)
            {
                // Joined only in the multi-marketing case, matching GetAmountSelect, which then
                // reads MarketingOrgan.LatestCost; the join keeps the current organ's price row.
                if (IsMultiMarketing && priceSource != "")
                {
                    if (priceSource.ToUpper().Equals("72C5149E-604C-4287-95F3-54061D0E81C7"))
                    {
                        reportSql.Append(" left join st_marketingorganinvprice as MarketingOrgan on  MarketingOrgan.idinventory=Inventory.ID and  MarketingOrgan.idMarketingOrgan='" + IdMarketingOrgan + "' ");
                    }
                }
            }
            if (sqlContext.CurrentLeftTablesCollection.ContainsKey("BaseUnit") == false)
            {
                reportSql.Append(" left join AA_Unit as BaseUnit on baseUnit.id=CurrentStock.idbaseunit ");
            }
            if (sqlContext.CurrentLeftTablesCollection.ContainsKey("SubUnit") == false)
            {
                // Required by the SubUnit.changeRate expression substituted into the select list
                // above.
                reportSql.Append(" left join AA_Unit SubUnit on SubUnit.id=Inventory.idSubUnitByReport ");
            }
            if (priceSource != "")
            {
                if (sqlContext.CurrentLeftTablesCollection.ContainsKey("InventoryPriceTrace") == false)
                {
                    // For this source the price comes from AA_InventoryPriceTrace when the current
                    // organ is the fixed ID, otherwise from sales detail lines; the where part
                    // later narrows the sales lines to one per item.
                    if (priceSource.ToUpper().Equals("DEF394E4-6694-4DA4-B53D-BD1682CEDFC5"))
                    {
                        if (IdMarketingOrgan.Equals("4AD74463-E871-4DC1-BEB0-6E6EAA0A6386"))
                        {
                            reportSql.Append(" left join AA_InventoryPriceTrace  as InventoryPriceTrace  on InventoryPriceTrace.idInventory=Inventory.ID  ");
                        }
                        else
                        {
                            string saLeftJoin = "left join {0}  saleVoucher on saleVoucher.idinventory=CurrentStock.idinventory ";
                            // Delivery lines or invoice lines are chosen by IsSaDeliveryAccount;
                            // the later subquery makes the same choice, so both refer to the same
                            // table.
                            if (ReportCommonHelper.IsSaDeliveryAccount())
                                saLeftJoin = string.Format(saLeftJoin, "sa_saledelivery_b");
                            else
                                saLeftJoin = string.Format(saLeftJoin, "SA_SaleInvoice_b");
                            reportSql.Append(saLeftJoin);
                        }
                    }
                }
            }
            // The unit alias feeds the changeRate divisor of the amount column; it is joined to
            // whichever price table was chosen above, so it has to come after those joins.
            if (sqlContext.CurrentLeftTablesCollection.ContainsKey("Unit") == false && priceSource != "")
            {
                //默认成本 和 最新出库价格（零售基本单位）
                if (!priceSource.ToUpper().Equals("D258A1C3-D3C8-4358-BD15-610217A33074") && !priceSource.ToUpper().Equals("72C5149E-604C-4287-95F3-54061D0E81C7"))
                {
                    if (priceSource.ToUpper().Equals("DEF394E4-6694-4DA4-B53D-BD1682CEDFC5"))
                    {
                        if (IdMarketingOrgan.Equals("4AD74463-E871-4DC1-BEB0-6E6EAA0A6386"))
                        {
                            reportSql.Append(" left join AA_Unit as unit on InventoryPriceTrace.idunit=unit.id ");
                        }
                        else
                        {
                            reportSql.Append(" left join AA_Unit as unit on salevoucher.idunit=unit.id ");
                        }

                    }
                    else
                    {
                        reportSql.Append(" left join AA_Unit as unit on InventoryPrice.idunit=unit.id ");
                    }
                }
            }
            // The conditions appended after the data-rights SQL all begin with "and", so they rely
            // on WhereSql having opened the where clause.
            reportSql.Append(sqlResult.WhereSql);

            reportSql.Append(sqlResult.DataAuthSql);
            // Keeps rows with a positive base quantity, items flagged for quality period and a
            // known production date; the expiry test below needs that date.
            reportSql.Append(" and isnull(CurrentStock.Basequantity,0)>0.00000001 " +
                             " and inventory.IsQualityPeriod=1" +
                             " and CurrentStock.productiondate is not null ");

            // Defaults are 0 advance days and a stage factor of 0.5; a negative day count is reset
            // to 0 and a stage of 0 or less back to 0.5. Int32.Parse and Decimal.Parse throw on
            // text that is not a number.
            object warningAdvanceDays = 0; //预警提前天数 有效日:存货档案中的有效日； 距离有效日n天以及超过有效日的提前天数，默认：30 
            decimal? warningStage = 0.5M;  // 预警阶段	50%*有效日 存货档案中的有效日
            if (sqlContext.SearchPlanInfo.SearchPlanItems["WarningAdvanceDays"] != null && sqlContext.SearchPlanInfo.SearchPlanItems["WarningAdvanceDays"].BeginValue != "")
            {
                warningAdvanceDays = sqlContext.SearchPlanInfo.SearchPlanItems["WarningAdvanceDays"].BeginValue;
                if (Int32.Parse(warningAdvanceDays.ToString()) < 0)
                {
                    warningAdvanceDays = 0;
                }
            }
            if (sqlContext.SearchPlanInfo.SearchPlanItems["WarningSatge"] != null && sqlContext.SearchPlanInfo.SearchPlanItems["WarningSatge"].BeginValue != "")
            {
                warningStage = Decimal.Parse(sqlContext.SearchPlanInfo.SearchPlanItems["WarningSatge"].BeginValue);
                if (warningStage <= 0) warningStage = 0.5M;
            }

            if (priceSource != "")
            {
                // With sales lines joined, a stock row is kept only when its sales line is the
                // newest qualifying one (ispricetrace 1, ispresent 0, positive quantity, current
                // organ, sorted by createdtime then code, both descending) or when no sales line
                // matched, so each stock row appears at most once.
                if (!IdMarketingOrgan.Equals("4AD74463-E871-4DC1-BEB0-6E6EAA0A6386") && priceSource.ToUpper().Equals("DEF394E4-6694-4DA4-B53D-BD1682CEDFC5"))
                {
                    if (ReportCommonHelper.IsSaDeliveryAccount())
                        reportSql.Append(" and (saleVoucher.id =(select top 1 detail.id from SA_SaleDelivery_b  detail  with(nolock)    left join SA_SaleDelivery dto on detail.idSaleDeliveryDTO=dto.id   where detail.idinventory=CurrentStock.idinventory and dto.ispricetrace = 1 and detail.ispresent = 0 and detail.quantity > 0 and dto.idmarketingorgan='" + IdMarketingOrgan + "'     order     by dto.createdtime desc,detail.code desc)  or saleVoucher.id is null) ");
                    else
                        reportSql.Append(" and (saleVoucher.id =(select top 1 detail.id from SA_SaleInvoice_b  detail  with(nolock)   left join SA_SaleInvoice dto on detail.idSaleInvoiceDTO=dto.id   where detail.idinventory=CurrentStock.idinventory and dto.ispricetrace = 1 and detail.ispresent = 0 and detail.quantity > 0 and dto.idmarketingorgan='" + IdMarketingOrgan + "'     order     by dto.createdtime desc,detail.code desc) or saleVoucher.id is null) ");
                }
                //默认成本
                if (!priceSource.ToUpper().Equals("D258A1C3-D3C8-4358-BD15-610217A33074") && !priceSource.ToUpper().Equals("72C5149E-604C-4287-95F3-54061D0E81C7") && !priceSource.ToUpper().Equals("DEF394E4-6694-4DA4-B53D-BD1682CEDFC5"))
                {
                    // Joining InventoryPrice by item alone can yield one row per price unit; this
                    // keeps the unit of the first price row when sorted by isMainUnit descending,
                    // or rows without a unit. The price expression is moved onto the subquery
                    // alias a by replacing "InventoryPrice.".
                    reportSql.Append("  and (unit.id = (select top 1 a.idunit from AA_InventoryPrice a left join AA_Unit b on a.idunit=b.id  and " + GetAmountSelect(priceSource).Replace("InventoryPrice.", "a.") + " is not null  where a.idinventory=CurrentStock.idinventory   order     by b.isMainUnit desc ) or unit.id is null) ");
                }

                if (priceSource.ToUpper().Equals("DEF394E4-6694-4DA4-B53D-BD1682CEDFC5"))
                {
                    if (IdMarketingOrgan.Equals("4AD74463-E871-4DC1-BEB0-6E6EAA0A6386"))
                    {
                        // Same single-unit choice against AA_InventoryPriceTrace for the fixed
                        // organ ID.
                        reportSql.Append("  and (unit.id = (select top 1 a.idunit from AA_InventoryPriceTrace a left join AA_Unit b on a.idunit=b.id  and " + GetAmountSelect(priceSource).Replace("InventoryPriceTrace.", "a.") + " is not null  where a.idinventory=CurrentStock.idinventory   order     by b.isMainUnit desc ) or unit.id is null) ");
                    }
                }
            }


            // Expiry test: production date + FLOOR(shelf life × stage) − advance days ≤ now.
            // Expired is taken as is for the fixed ExpiredUnit ID and multiplied by 30 otherwise.
            // Example: Expired 12 with another unit gives 360, × 0.5 = 180, − 30 advance days =
            // 150, so stock produced on day 0 is listed from day 150 on.
            reportSql.Append(" and (CONVERT(datetime,CurrentStock.productiondate)+FLOOR((" +
                                                    " select case when inv.ExpiredUnit='d899f707-67fe-477d-b664-a31700b44d86' then isnull(inv.Expired,0) else isnull(inv.Expired,0)*30 end from aa_inventory inv where " +
                                                    " inv.id=inventory.id )*" +
                                                    warningStage +
                                                    " )-" + warningAdvanceDays + ")<=GETDATE() ");


            // Group by is appended only when the framework supplied a non-empty clause.
            if (sqlResult.GroupBySql != null && sqlResult.GroupBySql.Length > 0)
            {
                reportSql.Append(" group by " + sqlResult.GroupBySql);
            }
            return reportSql.ToString();
        }

        #region 字段取值处理
        /// <summary>
        /// 取价格查询字段
        /// </summary>
        private string GetAmountSelect(string p)
        {
            string reportSql = string.Empty;
            switch (p.ToUpper())
            {
                case "DEF394E4-6694-4DA4-B53D-BD1682CEDFC5":
                    // Must agree with the joins GetReportSql adds for this source:
                    // InventoryPriceTrace for the fixed organ ID, saleVoucher otherwise.
                    if (IdMarketingOrgan.ToUpper().Equals("4AD74463-E871-4DC1-BEB0-6E6EAA0A6386"))
                    {
                        reportSql = " (case when isnull( InventoryPriceTrace.LatestSalePrice,0)=0 then null else InventoryPriceTrace.LatestSalePrice end )";
                    }
                    else
                    {
                        reportSql = " (case when isnull( saleVoucher.origTaxPrice,0)=0 then null else saleVoucher.origTaxPrice end )";
                    }
                    break;
                case "68D3B5B9-DEBD-40E2-BF58-4323CAC392EB":
                    reportSql = "  (case when isnull( InventoryPrice.RetailPriceNew,0)=0 then null else InventoryPrice.RetailPriceNew end ) ";
                    break;
                case "E44735C6-59F2-4220-96B5-FC616C0FF7BD":
                    // The ten InvSCost columns are compared with '' rather than 0, so only empty
                    // values become null.
                    reportSql = " (case when  InventoryPrice.InvSCost1='' then null else InventoryPrice.InvSCost1 end )";
                    break;
                case "610D5A65-179C-45A1-ABDE-B3DD92230396":
                    reportSql = " (case when  InventoryPrice.InvSCost2='' then null else InventoryPrice.InvSCost2 end )";
                    break;
                case "C68C1C00-6255-48FB-8609-5BF795FAD608":
                    reportSql = " (case when  InventoryPrice.InvSCost3='' then null else InventoryPrice.InvSCost3 end )";
                    break;
                case "C5007408-891F-48BF-998A-DF04CDF9ACCF":
                    reportSql = " (case when  InventoryPrice.InvSCost4='' then null else InventoryPrice.InvSCost4 end )";
                    break;
                case "BB295104-95D5-4BFF-B551-48E90404B691":
                    reportSql = " (case when  InventoryPrice.InvSCost5='' then null else InventoryPrice.InvSCost5 end )";
                    break;
                case "533E127F-B5B5-41A1-9566-35481BC95E5F":
                    reportSql = " (case when  InventoryPrice.InvSCost6='' then null else InventoryPrice.InvSCost6 end )";
                    break;
                case "1F22F7A4-3A74-4DB8-8B09-C19A3545C13A":
                    reportSql = " (case when  InventoryPrice.InvSCost7='' then null else InventoryPrice.InvSCost7 end )";
                    break;
                case "306610DD-DCEC-4522-9866-D8D4BE19ADA9":
                    reportSql = " (case when  InventoryPrice.InvSCost8='' then null else InventoryPrice.InvSCost8 end )";
                    break;
                case "B12304AD-1C41-4277-89DA-2FE49F0E772B":
                    reportSql = " (case when  InventoryPrice.InvSCost9='' then null else InventoryPrice.InvSCost9 end )";
                    break;
                case "8781B404-6F17-460D-AB5B-F094170F98B5":
                    reportSql = " (case when  InventoryPrice.InvSCost10='' then null else InventoryPrice.InvSCost10 end )";
                    break;
                case "72C5149E-604C-4287-95F3-54061D0E81C7":
                    reportSql = "   (case when isnull(  Inventory.LatestCost,0)=0 then null else  Inventory.LatestCost end ) ";
                    // MarketingOrgan is joined by GetReportSql only in this same multi-marketing
                    // case.
                    if (IsMultiMarketing)
                    {
                        reportSql = "   (case when isnull(   MarketingOrgan.LatestCost,0)=0 then null else   MarketingOrgan.LatestCost end )";
                    }

                    break;
                case "D258A1C3-D3C8-4358-BD15-610217A33074":
                    reportSql = "  (case when isnull(  Inventory.InvSCost,0)=0 then null else  Inventory.InvSCost end )";
                    break;
                default:
                    break;

            }
            return reportSql;
        }
        #endregion
        /// <summary>
        /// Builds the context with DetailReportSqlContextBuilder instead of the base
        /// implementation, then registers this report's alias mappings; GetReportSql reads the
        /// sqlContext set here.
        /// </summary>
        protected override DetailReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {

            sqlContext = new DetailReportSqlContextBuilder(c).GenerateReportSqlContext();
            // Amount and IDInventoryClass are the helper columns GetReportSql adds to the select
            // list.
            sqlContext.NoShowFields.Add("Amount");
            sqlContext.NoShowFields.Add("IDInventoryClass");
            //非显示字段
            sqlContext.FieldsAndLeftTablesMappingInfo["CurrentStock"] = ReportSqlBuilder.GetLeftTableMapping("ST_CurrentStock ", " from", "", "", "true");

            sqlContext.FieldsAndLeftTablesMappingInfo["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse ", " left join ", " CurrentStock ", "CurrentStock.idwarehouse=Warehouse.id", "false");

            sqlContext.FieldsAndLeftTablesMappingInfo["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory ", " left join ", "CurrentStock ", "CurrentStock.idinventory=Inventory.id", "false");

            sqlContext.FieldsAndLeftTablesMappingInfo["InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass ", " left join ", "Inventory", "Inventory.idInventoryClass=InventoryClass.id", "false");

            // Unit is registered as an inner join on inventoryPrice.idunit, while GetReportSql's
            // own unit join depends on the price source.
            sqlContext.FieldsAndLeftTablesMappingInfo["Unit"] = ReportSqlBuilder.GetLeftTableMapping(" AA_Unit ", " inner join ", " CurrentStock ", " inventoryPrice.idunit=unit.id", "false");

            sqlContext.FieldsAndLeftTablesMappingInfo["BaseUnit"] = ReportSqlBuilder.GetLeftTableMapping(" AA_Unit ", " Left join ", " CurrentStock ", "  CurrentStock.idBaseUnit=BaseUnit.id ", "false");

            sqlContext.FieldsAndLeftTablesMappingInfo["SubUnit"] = ReportSqlBuilder.GetLeftTableMapping(" AA_Unit ", " Left join ", " Inventory ", "  Inventory.idSubUnitByReport=SubUnit.id ", "false");

            // This mapping matches MarketingOrgan on Inventory.idMarketingOrgan, whereas
            // GetReportSql's own join uses the current organ ID.
            sqlContext.FieldsAndLeftTablesMappingInfo["MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping("st_marketingorganinvprice ", " Left join ", " Inventory ", "  MarketingOrgan.idInventory=Inventory.ID and MarketingOrgan.idMarketingOrgan=Inventory.idMarketingOrgan ", "false");




            //数据权限信息
            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();

            return sqlContext;
        }
        /// <summary>
        /// Maps each data-right dimension to the CurrentStock column it filters; only warehouse and
        /// item are mapped.
        /// </summary>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            Dictionary<string, string> dataAuthFiledMapping = new Dictionary<string, string>();
            //单据中没有部门、营业员，默认显示所有
            dataAuthFiledMapping["WarehouseDTO"] = "CurrentStock.idwarehouse";
            dataAuthFiledMapping["InventoryDTO"] = " CurrentStock.idinventory";
            return dataAuthFiledMapping;
        }
        public ReportAssociateResult ExecuteAssociate(ReportQueryContext c)
        {
            throw new NotSupportedException();
        }
    }
}
