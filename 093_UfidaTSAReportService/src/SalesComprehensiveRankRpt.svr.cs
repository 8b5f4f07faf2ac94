/*
 * Builds a top-N ranking report that merges sales documents and retail documents into one result.
 * GetReportSql asks the report framework twice for select, join, where and group-by fragments:
 * first with the sale-side field-to-table mapping set in InitReportSqlContext, then with the
 * retail mapping. It patches column names for the chosen source tables and joins the two halves
 * with UNION ALL. The union is regrouped into the context's temp table with TOP N, a series of
 * UPDATEs fill the average price, cost, share and margin columns, and a placeholder query is
 * returned. ExecuteAssociate reuses the same source choices to build the detail-id query for
 * drill-through, and InitReportSqlContext must run before GetReportSql because it sets the source
 * fields and mappings that GetReportSql reads.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Ufida.T.EAP.Core;
using Ufida.T.EAP.StaticReference;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Aop;
using Ufida.T.AA;
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.BizStatusWorkflow;
using Ufida.T.AA.DTO;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Base.Report;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.BAP.BusinessApplication.SM;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.ST.Interface;

namespace Ufida.T.SA.Report.Service
{
   /// <summary>
   /// Sum-report template whose GetReportSql writes its rows into the temp table itself, and which
   /// also answers drill-through requests through IReportAssociate.ExecuteAssociate.
   /// </summary>
   public class SalesComprehensiveRankRpt : Ufida.T.BAP.BusinessApplication.Report.Sum.SumReportTemplateBase, Ufida.T.BAP.Base.Report.IReportAssociate
    {
        /// <summary>
        /// Sale-side source: header table, linked detail report, its title code and tip text. These
        /// defaults are overwritten by InitReportSqlContext and ExecuteAssociate according to the
        /// SaleDataSource item.
        /// </summary>
        string saleMainTable = "SA_SaleDelivery";
        string saleReport = "SA_SaleDeliveryDetailRpt";
        string saleReportTitle = "SA4002";
        string saleReportTips = "销货单明细表";

        /// <summary>
        /// Retail-side source, in the same shape as the sale fields. RetailDataSource "01" switches
        /// it to ST_RDRecord in InitReportSqlContext and ExecuteAssociate.
        /// </summary>
        string retailMainTable = "RE_Retail";
        string retailReport = "RE_RetailSumRpt";
        string retailReportTitle = "RE4501";
        string retailReportTips = "零售单统计表";

        /// <summary>
        /// Detail-to-header join conditions for each side; GetLeftJoinDictionary uses them as the
        /// ON text of the SaleDeliveryDTO join.
        /// </summary>
        string saleOnWhereSQL = "SaleDeliveryDetailDTO.idSaleDeliveryDTO=SaleDeliveryDTO.id";
        string retailOnWhereSQL = "SaleDeliveryDetailDTO.idRetailDTO=SaleDeliveryDTO.id";
        private Ufida.T.AA.DTO.MarketingOrganDTO mo;
        /// <summary>
        /// 获取报表格式｛需要时可以添加报表需要的参数｝
        /// </summary>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            // sbSaleSql accumulates both halves of the UNION ALL; at the end it becomes the
            // derived table "temptable" of the final SELECT INTO.
            StringBuilder sbSaleSql = new StringBuilder();
            string strOnline = "";//零售发货单查询条件
            bool isAudit = false;//仅显示已审核
            // xCount is the TOP count as text, spliced directly after " top " near the end; it
            // defaults to "10".
            string xCount = "10";
            // Multi-marketing mode is on when either app property equals "1". It switches the cost
            // columns to the per-organ price table and adds the child-organ filter to both halves.
            bool isMultiMarketing = (MetaDataProcessor.GetProperty("APP", "IsMultiMarketing") == "1" || MetaDataProcessor.GetProperty("APP", "APP_Lanmeria_Franchise") == "1");
            // An XNum item whose BeginValue is empty also falls back to 10.
            if (sqlContext.SearchPlanItems["XNum"] != null)
            {
                xCount = sqlContext.SearchPlanItems["XNum"].BeginValue;
                if (xCount == "")
                {
                    xCount = "10";
                }
            }
            // A minus sign is stripped before parsing, so "-5" becomes "5". Text that still isn't
            // an integer, such as "abc" or "5.5", reverts to "10". topCount itself isn't read
            // afterwards; only the validated text is used.
            xCount = xCount.Replace("-", "");
            int topCount;
            if (!int.TryParse(xCount, out topCount))
            {
                xCount = "10";
            }
            // Applies the child-organ filter to the where clause already in sqlResult for the sale
            // half. The retail half regenerates sqlResult later and applies the filter again.
            if (isMultiMarketing)
            {
                sqlResult.WhereSql = SASqlHelper.GetChildMarketingOrganSql("SaleDeliveryDTO.IDmarketingOrgan", sqlResult.WhereSql, this.sqlContext.SearchPlanInfo);
            }
            // SaleDataSource picks the sale header table joined below: "01" gives ST_RDRecord,
            // "02" SA_SaleInvoice, and "00" or anything else SA_SaleDelivery.
            string strDataSource = "";
            if (sqlContext.SearchPlanItems["SaleDataSource"] != null)
            {
                strDataSource = sqlContext.SearchPlanItems["SaleDataSource"].BeginValue;
            }
            // strPrice is a column expression used as unit cost in every TotalCost and
            // gross-profit sum of both halves.
            string strPrice = "Inventory.invSCost";
            if (sqlContext.SearchPlanItems["CostPriceType"] != null)
            {
                strPrice = sqlContext.SearchPlanItems["CostPriceType"].BeginValue;
                // Codes map as follows: "01" or empty gives Inventory.invSCost, "02" gives
                // latestCost and "03" gives avagCost. The columns come from MarketingOrganInvPrice
                // in multi-marketing mode and from Inventory otherwise. Any other code is left as
                // given and then checked below.
                if (strPrice == "01" || strPrice == "")
                {
                    strPrice = "Inventory.invSCost";
                }
                else if (isMultiMarketing)
                {
                    if (strPrice == "02")
                    {
                        strPrice = "MarketingOrganInvPrice.latestCost";
                    }
                    if (strPrice == "03")
                    {
                        strPrice = "MarketingOrganInvPrice.avagCost";
                    }
                }
                else
                {
                    if (strPrice == "02")
                    {
                        strPrice = "Inventory.latestCost";
                    }
                    if (strPrice == "03")
                    {
                        strPrice = "Inventory.avagCost";
                    }
                }
                // Only a bare Inventory.* or MarketingOrganInvPrice.* column passes. For example,
                // code "04" stays "04", fails the check and becomes Inventory.invSCost.
                if (!IsPriceColumn(strPrice))
                {
                    strPrice = "Inventory.invSCost";
                }
            }
          
            // isAudit becomes true only for the exact value "1".
            if (sqlContext.SearchPlanItems["isAudit"] != null)
            {
                isAudit = (sqlContext.SearchPlanItems["isAudit"].BeginValue == "1");
            }
            if (sqlContext.SearchPlanItems["ContainRetailCustomer"] != null)
            {
                bool ContainRetailCustomer = (sqlContext.SearchPlanItems["ContainRetailCustomer"].BeginValue == "1");
            }
            // strOnline gathers extra conditions appended after the where clauses of both halves.
            // The voucher-state condition is added only when isAudit is false and the framework
            // has already brought the header or detail alias into the query.
            if (sqlContext.CurrentLeftTablesCollection.ContainsKey("SaleDeliveryDTO")||sqlContext.CurrentLeftTablesCollection.ContainsKey("SaleDeliveryDetailDTO"))
            {
                if (!isAudit) 
                {
                strOnline += " and SaleDeliveryDTO.voucherState ='CB61249F-8222-44E0-B177-61FBC108AB61' ";
                }
            }

            // IsLaborcost "02" keeps inventory with IsLaborcost=0 and "03" keeps those with
            // IsLaborcost=1; other values add no condition. Both conditions use the Inventory
            // alias, which the joins below always supply.
            string strLaborcost;
            if (sqlContext.SearchPlanInfo.SearchPlanItems["IsLaborcost"] != null)
            {
                strLaborcost = sqlContext.SearchPlanInfo.SearchPlanItems["IsLaborcost"].BeginValue;
                if (strLaborcost == "02")
                {
                    strOnline += " and Inventory.IsLaborcost=0 ";
                }
                else if (strLaborcost == "03")
                {
                    strOnline += " and Inventory.IsLaborcost=1 ";
                }
            }

            //拼凑SQL语句
            sbSaleSql.Append("Select CAST(0.00 as decimal(22,8)) as AvgPrice,");
            // The sale half fills the Sale* and Total* columns and casts every Retail* and ratio
            // column to zero. This lets the two halves line up column by column for UNION ALL, so
            // the order here must match the retail list below.
            sbSaleSql.Append("InventoryPrice.retailPriceNew as RetailPrice,");
            // Source, tip and title strings are constant on every row; the outer query passes them
            // through max(), so each final row carries the linked report names.
            sbSaleSql.Append("'" + saleReport + "' as SaleSource,");
            sbSaleSql.Append("'" + saleReportTips + "' as SaleSourceTips,");
            sbSaleSql.Append("'" + saleReportTitle + "' as SaleSourceTitle,");
            sbSaleSql.Append("'" + retailReport + "' as RetailSource,");
            sbSaleSql.Append("'" + retailReportTitle + "' as RetailSourceTitle,");
            sbSaleSql.Append("'" + retailReportTips + "' as RetailSourceTips,");
            // Cost per line is quantity times unit cost; for example, BaseQuantity 10 at a cost of
            // 30 gives 300.
            sbSaleSql.Append("sum(SaleDeliveryDetailDTO.BaseQuantity*" + strPrice + ") as TotalCost,");
            sbSaleSql.Append("sum(SaleDeliveryDetailDTO.BaseQuantity) as SaleQuantity,");
            // For ST_RDRecord the detail amount columns are SaleAmount and TaxSaleAmount; for the
            // delivery and invoice sources they are discountAmount and TaxAmount.
            sbSaleSql.Append("sum(isnull(SaleDeliveryDetailDTO." + (saleMainTable == "ST_RDRecord" ? "SaleAmount" : "discountAmount") + ",0)) as SaleAmount,");
            sbSaleSql.Append("sum(isnull(SaleDeliveryDetailDTO." + (saleMainTable == "ST_RDRecord" ? "TaxSaleAmount" : "TaxAmount") + ",0)) as SaleTaxAmount,");
            sbSaleSql.Append("CAST(0.00 as decimal(22,8)) as SaleAmount_X,");
            sbSaleSql.Append("CAST(0.00 as decimal(22,8)) as SaleAmount_Y,");
            // Gross profit is amount minus quantity times cost, with null amounts and null costs
            // read as 0. For example, amount 500, quantity 10 and cost 30 give 200.
            sbSaleSql.Append(
                "sum(isnull(SaleDeliveryDetailDTO." + (saleMainTable == "ST_RDRecord" ? "saleAmount" : "discountAmount") + ",0)" +
                "-SaleDeliveryDetailDTO.BaseQuantity*isnull(" + strPrice + ",0)) as SaleGrossProfit,");
            sbSaleSql.Append("CAST(0.00 as decimal(22,8)) as SaleGrossProfitRate,");
            sbSaleSql.Append("CAST(0.00 as decimal(22,8)) as SaleGrossProfitRate_X,");
            sbSaleSql.Append("CAST(0.00 as decimal(22,8)) as SaleGrossProfitRate_Y,");
            sbSaleSql.Append("CAST(0.00 as decimal(22,8)) as RetailQuantity,");
            sbSaleSql.Append("CAST(0.00 as decimal(22,8)) as RetailAmount,");
            sbSaleSql.Append("CAST(0.00 as decimal(22,8)) as RetailTaxAmount,");
            sbSaleSql.Append("CAST(0.00 as decimal(22,8)) as RetailAmount_X,");
            sbSaleSql.Append("CAST(0.00 as decimal(22,8)) as RetailAmount_Y,");
            sbSaleSql.Append("CAST(0.00 as decimal(22,8)) as RetailGrossProfit,");
            sbSaleSql.Append("CAST(0.00 as decimal(22,8)) as RetailGrossProfitRate,");
            sbSaleSql.Append("CAST(0.00 as decimal(22,8)) as RetailGrossProfitRate_X,");
            sbSaleSql.Append("CAST(0.00 as decimal(22,8)) as RetailGrossProfitRate_Y,");

            // Total* columns repeat the sale values here; after the union and regrouping they
            // become sale plus retail.
            sbSaleSql.Append("sum(SaleDeliveryDetailDTO.BaseQuantity) as TotalQuantity,");
            sbSaleSql.Append("sum(SaleDeliveryDetailDTO." + (saleMainTable == "ST_RDRecord" ? "saleAmount" : "discountAmount") + ") as TotalAmount,");
            sbSaleSql.Append("sum(SaleDeliveryDetailDTO." + (saleMainTable == "ST_RDRecord" ? "TaxSaleAmount" : "TaxAmount") + ") as TotalTaxAmount,");
            sbSaleSql.Append("CAST(0.00 as decimal(22,8)) as TotalAmount_Y,");
            sbSaleSql.Append("sum(isnull(SaleDeliveryDetailDTO." + (saleMainTable == "ST_RDRecord" ? "saleAmount" : "discountAmount") + ",0)" +
                "-SaleDeliveryDetailDTO.BaseQuantity*isnull(" + strPrice + ",0)) as TotalGrossProfit,");
            sbSaleSql.Append("CAST(0.00 as decimal(22,8)) as TotalGrossProfitRate,");
            sbSaleSql.Append("CAST(0.00 as decimal(22,8)) as TotalGrossProfitRate_Y,");
            // The ST_RDRecord header keeps the member address in Address, so the framework's
            // MemberAddress reference is renamed here and in the where and group-by clauses below.
            if ((saleMainTable == "ST_RDRecord") && sqlResult.SelectSql.Contains("SaleDeliveryDTO.MemberAddress"))
            {
                sqlResult.SelectSql = sqlResult.SelectSql.Replace("SaleDeliveryDTO.MemberAddress", "SaleDeliveryDTO.Address");
            }
            // The framework's select list supplies the grouping columns after the fixed measure
            // columns.
            sbSaleSql.Append(sqlResult.SelectSql);
            // Each join is added only when the framework hasn't already brought that alias in, so
            // no alias appears twice in the FROM clause.
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("Inventory"))
            {
                sqlResult.JoinSql += " INNER JOIN AA_Inventory Inventory on SaleDeliveryDetailDTO.IDInventory=Inventory.ID ";
            }
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("InventoryPrice"))
            {
                // The retail price row is matched on both the inventory and the inventory's unit.
                sqlResult.JoinSql += " Left join AA_InventoryPrice InventoryPrice on (InventoryPrice.idinventory = SaleDeliveryDetailDTO.idinventory and Inventory.idunit=InventoryPrice.idunit) ";
            }
            // When the header alias isn't already present, its table follows SaleDataSource, with
            // the same detail-to-header key as saleOnWhereSQL.
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("SaleDeliveryDTO"))
            {
                if (strDataSource == "00")
                {
                sqlResult.JoinSql += " Inner join SA_SaleDelivery as SaleDeliveryDTO on SaleDeliveryDetailDTO.idSaleDeliveryDTO=SaleDeliveryDTO.id ";
                }
                else if (strDataSource == "01")
                {
                    sqlResult.JoinSql += " Inner join ST_RDRecord as SaleDeliveryDTO on SaleDeliveryDetailDTO.idRDRecordDTO=SaleDeliveryDTO.id ";
                }
                else if (strDataSource == "02")
                {
                    sqlResult.JoinSql += " Inner join SA_SaleInvoice as SaleDeliveryDTO on SaleDeliveryDetailDTO.idSaleInvoiceDTO=SaleDeliveryDTO.id ";
                }
                else
                {
                    sqlResult.JoinSql += " Inner join SA_SaleDelivery as SaleDeliveryDTO on SaleDeliveryDetailDTO.idSaleDeliveryDTO=SaleDeliveryDTO.id ";
                }
            }
            // The per-organ price join refers to both Inventory and SaleDeliveryDTO, so it is
            // appended after those joins.
            if (strPrice.Contains("MarketingOrganInvPrice")
                && !sqlContext.CurrentLeftTablesCollection.ContainsKey("MarketingOrganInvPrice"))
            {
                sqlResult.JoinSql += " left join st_marketingorganinvprice MarketingOrganInvPrice on (Inventory.id=MarketingOrganInvPrice.idInventory " +
                    " and SaleDeliveryDTO.idMarketingOrgan = MarketingOrganInvPrice.idMarketingOrgan) ";
            }

            // GetLeftJoinDictionary registers SaleDeliveryDetailDTO with a "From " keyword. When
            // the framework has already included it, the FROM text arrives with JoinSql; otherwise
            // it is written here, before the joins.
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("SaleDeliveryDetailDTO"))
            {
                sbSaleSql.Append(" From SA_SaleDelivery_b as SaleDeliveryDetailDTO ");
            }
            //完善SQL中的表关联
            sbSaleSql.Append(sqlResult.JoinSql);
            // On ST_RDRecord details the barcode column is invBarCode, so the where clause is
            // renamed to match.
            if (saleMainTable == "ST_RDRecord")
            {
                sqlResult.WhereSql = sqlResult.WhereSql.Replace("SaleDeliveryDTO.MemberAddress", "SaleDeliveryDTO.Address");
                sqlResult.WhereSql = sqlResult.WhereSql.Replace("SaleDeliveryDetailDTO.inventoryBarCode", "SaleDeliveryDetailDTO.invBarCode");
            }
            sbSaleSql.Append(sqlResult.WhereSql);
            // DataAuthSql, built from the mapping in GetDataAuthFieldMapping, follows the where
            // clause directly.
            sbSaleSql.Append( sqlResult.DataAuthSql);
            // Sale documents carry no store, because InitReportSqlContext maps IDStore, Store and
            // StoreCode to null. When the filter names specific stores, 2=1 empties the sale half
            // and only retail rows remain.
            if (sqlResult.WhereSql.Contains("Store.id in ('"))
            {
                sbSaleSql.Append(" and 2=1 ");
            }
                       
            //加入在线发货单查询条件
            sbSaleSql.Append(strOnline);
            // saleOnWhereSQL holds this voucher-type id only when SaleDataSource is "01". In that
            // case, if the framework hasn't joined the header, an EXISTS restricts detail rows to
            // record headers of that voucher type.
            if ((!sqlContext.CurrentLeftTablesCollection.ContainsKey("SaleDeliveryDTO"))
                && saleOnWhereSQL.Contains("BB007F33-C0F0-4A19-8588-1E0E314D1F56"))
            {
                sbSaleSql.Append("and exists (select id from ST_RDRecord SaleDeliveryDTO where SaleDeliveryDetailDTO.IDRDRecordDTO=SaleDeliveryDTO.ID and SaleDeliveryDTO.IDVoucherType='BB007F33-C0F0-4A19-8588-1E0E314D1F56')");
            }
            if ((saleMainTable == "ST_RDRecord") && sqlResult.GroupBySql.Contains("SaleDeliveryDTO.MemberAddress"))
            {
                sqlResult.GroupBySql = sqlResult.GroupBySql.Replace("SaleDeliveryDTO.MemberAddress", "SaleDeliveryDTO.Address");
            }
            // RetailPrice is selected without an aggregate, so InventoryPrice.retailPriceNew must
            // be in GROUP BY. It is added once, with a comma only when other columns are already
            // there. When GroupBySql is null, no GROUP BY is written at all.
            if (sqlResult.GroupBySql != null)
            {
                if (sqlResult.GroupBySql.Length == 0)
                {
                    sqlResult.GroupBySql += " InventoryPrice.retailPriceNew ";
                }else if(sqlResult.GroupBySql.Length > 0 && !sqlResult.GroupBySql.Contains("InventoryPrice.retailPriceNew"))
                {
                    sqlResult.GroupBySql += ",InventoryPrice.retailPriceNew ";
                }
            }
            if (sqlResult.GroupBySql != null)
            {
                sbSaleSql.Append(" group by " + sqlResult.GroupBySql);
            }
            // Each half keeps the OrderBySql that the framework produced for it.
            sbSaleSql.Append(sqlResult.OrderBySql);

            // From here the context is switched to the retail side: the sale mapping is dropped
            // and replaced by the retail one before the framework is asked for fresh fragments.
            sqlContext.FieldsAndLeftTablesMappingInfo.Clear();

            // The barcode special field added for SaleDataSource "01" points at InvBarCode, which
            // the RE_Retail half doesn't use, so it is removed for that table.
            if ((retailMainTable == "RE_Retail") && sqlContext.SpecialFields.ContainsKey("inventoryBarCode"))
            {
                sqlContext.SpecialFields.Remove("inventoryBarCode");
            }
            // The null store mappings exist only for the sale half. Removing them lets the retail
            // half resolve store fields through the real AA_DR_Store join.
            if (sqlContext.SpecialFields.ContainsKey("IDStore"))
            {
                sqlContext.SpecialFields.Remove("IDStore");
            }
            if (sqlContext.SpecialFields.ContainsKey("Store"))
            {
                sqlContext.SpecialFields.Remove("Store");
            }
            if (sqlContext.SpecialFields.ContainsKey("StoreCode"))
            {
                sqlContext.SpecialFields.Remove("StoreCode");
            }
            //零售单查询字段列与左关联表的映射关系
            sqlContext.FieldsAndLeftTablesMappingInfo = GetLeftJoinDictionary("Retail", retailMainTable, retailOnWhereSQL);
            // The retail clerk column is idperson on RE_Retail and IDClerk on ST_RDRecord.
            sqlContext.SpecialFields.Add("IDClerk", "SaleDeliveryDTO." + (retailMainTable == "RE_Retail" ? "idperson" : "IDClerk"));

            //零售没有项目，拼SQL中需要为基础表的字段，需要置成空
            sqlContext.SpecialFields.Add("IDProject", "null");

            // Regenerating sqlResult with the retail mapping yields new select, join, where,
            // group-by and data-auth text. The sale-half values are already written to sbSaleSql,
            // so nothing there changes.
            sqlResult = ReportSqlInterpreterFactory<SumReportSqlContext>
                .GetReportSqlResult(this.sqlContext);
            // The child-organ filter is applied again because the regenerated where clause no
            // longer contains it.
            if (isMultiMarketing)
            {
                sqlResult.WhereSql = SASqlHelper.GetChildMarketingOrganSql("SaleDeliveryDTO.IDmarketingOrgan", sqlResult.WhereSql, this.sqlContext.SearchPlanInfo);
            }
            // UNION ALL keeps every row of both halves; rows of the same group are combined only
            // by the outer sums.
            sbSaleSql.Append(" Union all ");
            //拼凑SQL语句
            sbSaleSql.Append("Select CAST(0.00 as decimal(22,8)) as AvgPrice,");
            // The retail half mirrors the sale column list: Sale* columns are zero, and Retail*
            // plus Total* carry the retail sums.
            sbSaleSql.Append("InventoryPrice.retailPriceNew as RetailPrice,");
            sbSaleSql.Append("'" + saleReport + "' as SaleSource,");
            sbSaleSql.Append("'" + saleReportTips + "' as SaleSourceTips,");
            sbSaleSql.Append("'" + saleReportTitle + "' as SaleSourceTitle,");
            sbSaleSql.Append("'" + retailReport + "' as RetailSource,");
            sbSaleSql.Append("'" + retailReportTitle + "' as RetailSourceTitle,");
            sbSaleSql.Append("'" + retailReportTips + "' as RetailSourceTips,");
            // TotalCost uses the same strPrice as the sale half, so both sides are costed alike.
            sbSaleSql.Append("sum(SaleDeliveryDetailDTO.BaseQuantity*" + strPrice + ") as TotalCost,");
            sbSaleSql.Append("CAST(0.00 as decimal(22,8)) as SaleQuantity,");
            sbSaleSql.Append("CAST(0.00 as decimal(22,8)) as SaleAmount,");
            sbSaleSql.Append("CAST(0.00 as decimal(22,8)) as SaleTaxAmount,");
            sbSaleSql.Append("CAST(0.00 as decimal(22,8)) as SaleAmount_X,");
            sbSaleSql.Append("CAST(0.00 as decimal(22,8)) as SaleAmount_Y,");
            sbSaleSql.Append("CAST(0.00 as decimal(22,8)) as SaleGrossProfit,");
            sbSaleSql.Append("CAST(0.00 as decimal(22,8)) as SaleGrossProfitRate,");
            sbSaleSql.Append("CAST(0.00 as decimal(22,8)) as SaleGrossProfitRate_X,");
            sbSaleSql.Append("CAST(0.00 as decimal(22,8)) as SaleGrossProfitRate_Y,");
            sbSaleSql.Append("sum(SaleDeliveryDetailDTO.BaseQuantity) as RetailQuantity,");
            // The RE_Retail detail amount is Amount and ST_RDRecord uses RetailNoTaxAmount; the
            // tax amount is TaxAmount for both.
            sbSaleSql.Append("sum(isnull(SaleDeliveryDetailDTO." 
                + (retailMainTable == "RE_Retail" ? "Amount" : "RetailNoTaxAmount") + ",0)) as RetailAmount,");
            sbSaleSql.Append("sum(isnull(SaleDeliveryDetailDTO.TaxAmount,0)) as RetailTaxAmount,");
            sbSaleSql.Append("CAST(0.00 as decimal(22,8)) as RetailAmount_X,");
            sbSaleSql.Append("CAST(0.00 as decimal(22,8)) as RetailAmount_Y,");

            // Same gross-profit formula as the sale half, using the retail amount column; for
            // example, amount 120, quantity 4 and cost 20 give 40.
            if (retailMainTable == "RE_Retail")
            {
                sbSaleSql.Append("sum(isnull(SaleDeliveryDetailDTO.Amount,0)-SaleDeliveryDetailDTO.BaseQuantity*isnull(" + strPrice + ",0)) as RetailGrossProfit,");
            }
            else
            {
                sbSaleSql.Append("sum(isnull(SaleDeliveryDetailDTO.RetailNoTaxAmount,0)-SaleDeliveryDetailDTO.BaseQuantity*isnull(" + strPrice + ",0)) as RetailGrossProfit,");
            }
            sbSaleSql.Append("CAST(0.00 as decimal(22,8)) as RetailGrossProfitRate,");
            sbSaleSql.Append("CAST(0.00 as decimal(22,8)) as RetailGrossProfitRate_X,");
            sbSaleSql.Append("CAST(0.00 as decimal(22,8)) as RetailGrossProfitRate_Y,");

            sbSaleSql.Append("sum(SaleDeliveryDetailDTO.BaseQuantity) as TotalQuantity,");
            sbSaleSql.Append("sum(SaleDeliveryDetailDTO." + (retailMainTable == "RE_Retail" ? "Amount" : "RetailNoTaxAmount") + ") as TotalAmount,");
            sbSaleSql.Append("sum(SaleDeliveryDetailDTO.TaxAmount) as TotalTaxAmount,");
            sbSaleSql.Append("CAST(0.00 as decimal(22,8)) as TotalAmount_Y,");
            if (retailMainTable == "RE_Retail")
            {
                sbSaleSql.Append("sum(isnull(SaleDeliveryDetailDTO.Amount,0)-SaleDeliveryDetailDTO.BaseQuantity*isnull(" + strPrice + ",0)) as TotalGrossProfit,");
            }
            else
            {
                sbSaleSql.Append("sum(isnull(SaleDeliveryDetailDTO.RetailNoTaxAmount,0)-SaleDeliveryDetailDTO.BaseQuantity*isnull(" + strPrice + ",0)) as TotalGrossProfit,");
            }
            sbSaleSql.Append("CAST(0.00 as decimal(22,8)) as TotalGrossProfitRate,");
            sbSaleSql.Append("CAST(0.00 as decimal(22,8)) as TotalGrossProfitRate_Y,");

            if (retailMainTable == "RE_Retail")
            {
                // On RE_Retail the phone and address are read from the member, through the Member
                // alias that is joined further down.
                if(sqlResult.SelectSql.Contains("SaleDeliveryDTO.Mobilephone") || sqlResult.SelectSql.Contains("SaleDeliveryDTO.MemberAddress"))
                {
                    sqlResult.SelectSql = sqlResult.SelectSql.Replace("SaleDeliveryDTO.Mobilephone", "Member.Mobilephone").
                        Replace("SaleDeliveryDTO.MemberAddress", "Member.Address");
                }
            }
            // Retail rows show a missing barcode as '' instead of null.
            if ((retailMainTable == "RE_Retail") && sqlResult.SelectSql.Contains("(case when len(SaleDeliveryDetailDTO.inventoryBarCode)>0 then SaleDeliveryDetailDTO.inventoryBarCode else null end) as InventoryBarCode"))
            {
                sqlResult.SelectSql = sqlResult.SelectSql.Replace("(case when len(SaleDeliveryDetailDTO.inventoryBarCode)>0 then SaleDeliveryDetailDTO.inventoryBarCode else null end) as InventoryBarCode", "(case when len(SaleDeliveryDetailDTO.inventoryBarCode)>0 then SaleDeliveryDetailDTO.inventoryBarCode else '' end) as InventoryBarCode");
            }
            if ((retailMainTable == "ST_RDRecord") && sqlResult.SelectSql.Contains("SaleDeliveryDTO.MemberAddress"))
            {
                sqlResult.SelectSql = sqlResult.SelectSql.Replace("SaleDeliveryDTO.MemberAddress", "SaleDeliveryDTO.Address");
            }
            if ((retailMainTable == "ST_RDRecord") && sqlResult.SelectSql.Contains("SaleDeliveryDetailDTO.inventoryBarCode"))
            {
                sqlResult.SelectSql = sqlResult.SelectSql.Replace("SaleDeliveryDetailDTO.inventoryBarCode", "SaleDeliveryDetailDTO.invBarCode");
            }
            sbSaleSql.Append(sqlResult.SelectSql);
            // The same guards as in the sale half decide whether Inventory and InventoryPrice
            // still need a join.
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("Inventory"))
            {
                sqlResult.JoinSql += " INNER JOIN AA_Inventory Inventory on SaleDeliveryDetailDTO.IDInventory=Inventory.ID ";
            }
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("InventoryPrice"))
            {
                sqlResult.JoinSql += " Left join AA_InventoryPrice InventoryPrice on (InventoryPrice.idinventory = SaleDeliveryDetailDTO.idinventory and Inventory.idunit=InventoryPrice.idunit) ";
            }
            // The header join follows retailMainTable, with the key that matches retailOnWhereSQL.
            if ((retailMainTable == "RE_Retail") && !sqlContext.CurrentLeftTablesCollection.ContainsKey("SaleDeliveryDTO"))
            {
                sqlResult.JoinSql += " Inner join RE_Retail as SaleDeliveryDTO on SaleDeliveryDetailDTO.idRetailDTO=SaleDeliveryDTO.id ";
            }
            if ((retailMainTable == "ST_RDRecord") && !sqlContext.CurrentLeftTablesCollection.ContainsKey("SaleDeliveryDTO"))
            {
                sqlResult.JoinSql += " Inner join ST_RDRecord as SaleDeliveryDTO on SaleDeliveryDetailDTO.idRDRecordDTO=SaleDeliveryDTO.id ";
            }
            if (strPrice.Contains("MarketingOrganInvPrice")
                && !sqlContext.CurrentLeftTablesCollection.ContainsKey("MarketingOrganInvPrice"))
            {
                sqlResult.JoinSql += " left join st_marketingorganinvprice MarketingOrganInvPrice on (Inventory.id=MarketingOrganInvPrice.idInventory " +
                    "and SaleDeliveryDTO.idMarketingOrgan = MarketingOrganInvPrice.idMarketingOrgan) ";
            }

            //完善SQL中的表关联
            if (retailMainTable == "RE_Retail")
            {
                // The where clause is renamed for RE_Retail: member fields move to Member, the
                // clerk to IDPerson, and the project column to the detail ID, because IDProject is
                // mapped to null for retail.
                sqlResult.WhereSql = sqlResult.WhereSql.Replace("SaleDeliveryDTO.Mobilephone", "Member.Mobilephone").
                    Replace("SaleDeliveryDTO.MemberAddress", "Member.Address");
                sqlResult.WhereSql = sqlResult.WhereSql.Replace("SaleDeliveryDTO.IDClerk", "SaleDeliveryDTO.IDPerson");
                if (sqlResult.WhereSql.Contains("SaleDeliveryDetailDTO.IDProject"))
                {
                    sqlResult.WhereSql = sqlResult.WhereSql.Replace("SaleDeliveryDetailDTO.IDProject", "SaleDeliveryDetailDTO.ID");
                }

                // Member is joined only when the header alias is already tracked by the framework
                // and Member isn't.
                if (sqlContext.CurrentLeftTablesCollection.ContainsKey("SaleDeliveryDTO") && !sqlContext.CurrentLeftTablesCollection.ContainsKey("Member"))
                {
                    sqlResult.JoinSql += " Left join AA_DR_Member as Member on SaleDeliveryDTO.idMember=Member.id ";
                }

            }
            if (retailMainTable == "ST_RDRecord")
            {
                sqlResult.WhereSql = sqlResult.WhereSql.Replace("SaleDeliveryDTO.MemberAddress", "SaleDeliveryDTO.Address");
                sqlResult.WhereSql = sqlResult.WhereSql.Replace("SaleDeliveryDetailDTO.inventoryBarCode", "SaleDeliveryDetailDTO.invBarCode");
            }
            // retailregDataAuthSql rewrites the department permission check to use the store's
            // department; for RE_Retail it also maps the clerk to idperson and adds the Store join
            // if it is missing.
            string retailregDataAuthSql = "";
            if (retailMainTable == "ST_RDRecord")
            {
                retailregDataAuthSql = sqlResult.DataAuthSql.Replace("SaleDeliveryDTO.iddepartment", "Store.iddepartment");
            }
            else
            {
                retailregDataAuthSql = sqlResult.DataAuthSql.Replace("SaleDeliveryDTO.iddepartment", "Store.iddepartment").Replace("SaleDeliveryDTO.idclerk", "SaleDeliveryDTO.idperson");
                if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("Store"))
                {
                    sqlResult.JoinSql += " Left join AA_DR_Store as Store on SaleDeliveryDTO.idstore=Store.id ";
                }
            }
            sbSaleSql.Append(sqlResult.JoinSql);
            // A department filter becomes a store filter. For example,
            // "(SaleDeliveryDTO.IDDepartment in (...))" turns into " SaleDeliveryDTO.idstore in
            // (select id from AA_DR_Store where iddepartment  in (...))". The removed opening
            // bracket is replaced by the subquery's own, so the brackets still balance.
            sbSaleSql.Append(sqlResult.WhereSql.Replace("(SaleDeliveryDTO.IDDepartment", " SaleDeliveryDTO.idstore in (select id from AA_DR_Store where iddepartment "));
                
            // strOnline from the sale half is reused unchanged, so the voucher-state and
            // labor-cost conditions apply to retail rows too.
            sbSaleSql.Append(strOnline);
            // Mirrors the sale-side EXISTS: retailOnWhereSQL holds this voucher-type id only for
            // RetailDataSource "01".
            if ((!sqlContext.CurrentLeftTablesCollection.ContainsKey("SaleDeliveryDTO"))
                && retailOnWhereSQL.Contains("CE55890B-19DE-45B7-969D-99CAEB47A050"))
            {
                sbSaleSql.Append("and exists (select id from ST_RDRecord SaleDeliveryDTO where SaleDeliveryDetailDTO.IDRDRecordDTO=SaleDeliveryDTO.ID and SaleDeliveryDTO.IDVoucherType='CE55890B-19DE-45B7-969D-99CAEB47A050')");
            }
            // The rewritten data-auth copy is appended after the extra conditions.
            sbSaleSql.Append(retailregDataAuthSql);
            if ((retailMainTable == "ST_RDRecord") && sqlResult.GroupBySql.Contains("SaleDeliveryDTO.MemberAddress"))
            {
                sqlResult.GroupBySql = sqlResult.GroupBySql.Replace("SaleDeliveryDTO.MemberAddress", "SaleDeliveryDTO.Address");
            }
            if (sqlResult.GroupBySql != null)
            {
                if (!sqlResult.GroupBySql.Contains("InventoryPrice.retailPriceNew"))
                {
                    // Same retail-price grouping rule as the sale half, followed by the member and
                    // barcode renames that match the select list.
                    sqlResult.GroupBySql += (sqlResult.GroupBySql.Length == 0 ? " " : ",") + "InventoryPrice.retailPriceNew ";
                }
                if (retailMainTable == "RE_Retail")
                {
                    if (sqlResult.GroupBySql.Contains("SaleDeliveryDTO.Mobilephone") || sqlResult.GroupBySql.Contains("SaleDeliveryDTO.MemberAddress"))
                    {
                        sqlResult.GroupBySql = sqlResult.GroupBySql.Replace("SaleDeliveryDTO.Mobilephone", "Member.Mobilephone").
                            Replace("SaleDeliveryDTO.MemberAddress", "Member.Address");
                    }
                }
                if ((retailMainTable == "ST_RDRecord") && sqlResult.GroupBySql.Contains("SaleDeliveryDetailDTO.inventoryBarCode"))
                {
                    sqlResult.GroupBySql = sqlResult.GroupBySql.Replace("SaleDeliveryDetailDTO.inventoryBarCode", "SaleDeliveryDetailDTO.invBarCode");
                }
                sbSaleSql.Append(" group by " + sqlResult.GroupBySql);
            }
            sbSaleSql.Append(sqlResult.OrderBySql);


            // SpecialFields is cleared so that the conversion below builds the outer select
            // without the half-specific overrides.
            sqlContext.SpecialFields.Clear();

            // Neither half produces a TotalAmount_X column, so it is kept out of the outer column
            // list.
            sqlContext.NoShowFields.Add("TotalAmount_X");

            //销售和零售合并并满足销售排序要求
            AccountReportSqlContext sqlContextTemp = SqlContextConvert<SumReportSqlContext, AccountReportSqlContext>.Convert(sqlContext);
            // The converted context yields the outer select and group-by over the union's column
            // names; the ordering is supplied separately by GetOrderBY.
            ReportSqlResult sqlResultTemp = ReportSqlInterpreterFactory<AccountReportSqlContext>.GetReportSqlResult(sqlContextTemp);



            StringBuilder moidfyNullSql = new StringBuilder();
            // The temp table named by DbTempTableName is truncated and dropped if it exists,
            // because SELECT INTO fails when the target table already exists.
            moidfyNullSql.Append("if exists (select name from sysobjects where id = object_id(N'" + this.sqlContext.DbTempTableName +
                "') and OBJECTPROPERTY(id, N'IsUserTable') = 1)begin truncate table " + this.sqlContext.DbTempTableName + ";drop table " + this.sqlContext.DbTempTableName + " end");


            // With the default xCount "10" this yields " top 10".
            string top_Num = " top " + xCount;
            //构建新SQL
            StringBuilder mergeTempTable = new StringBuilder();
            mergeTempTable.Append(moidfyNullSql.ToString());
            // IDENTITY(int,1,1) adds the rowIndex column to the new table; the IDENTITY function
            // is accepted only in SELECT INTO, which this statement is.
            mergeTempTable.Append(" select" + top_Num + " IDENTITY(int,1,1) AS [rowIndex],");
            mergeTempTable.Append("CAST(0.00 as decimal(22,8)) as AvgPrice,");
            // The source strings are constant across both halves, so max() just carries them
            // through the grouping.
            mergeTempTable.Append("max(SaleSource) as SaleSource,");
            mergeTempTable.Append("max(RetailSource) as RetailSource,");
            mergeTempTable.Append("max(SaleSourceTips) as SaleSourceTips,");
            mergeTempTable.Append("max(SaleSourceTitle) as SaleSourceTitle,");
            mergeTempTable.Append("max(RetailSourceTips) as RetailSourceTips,");
            mergeTempTable.Append("max(RetailSourceTitle) as RetailSourceTitle,");
            // Both sale and retail rows of a group carry the retail price, so it is averaged
            // rather than summed.
            mergeTempTable.Append("avg(RetailPrice)  as RetailPrice,");
            // TotalCost is zeroed here and later recomputed as TotalAmount minus TotalGrossProfit
            // by the ratio updates.
            mergeTempTable.Append("CAST(0.00 as decimal(22,8)) as TotalCost,");
            mergeTempTable.Append("sum(SaleQuantity) as SaleQuantity,");
            mergeTempTable.Append("sum(SaleAmount) as SaleAmount,");
            mergeTempTable.Append("sum(SaleTaxAmount) as SaleTaxAmount,");
            mergeTempTable.Append("sum(SaleAmount_X) as SaleAmount_X,");
            mergeTempTable.Append("sum(SaleAmount_Y) as SaleAmount_Y,");
            mergeTempTable.Append("sum(SaleGrossProfit) as SaleGrossProfit,");
            mergeTempTable.Append("sum(SaleGrossProfitRate) as SaleGrossProfitRate,");
            mergeTempTable.Append("sum(SaleGrossProfitRate_X) as SaleGrossProfitRate_X,");
            mergeTempTable.Append("sum(SaleGrossProfitRate_Y) as SaleGrossProfitRate_Y,");
            mergeTempTable.Append("sum(RetailQuantity) as RetailQuantity,");
            mergeTempTable.Append("sum(RetailAmount) as RetailAmount,");
            mergeTempTable.Append("sum(RetailTaxAmount) as RetailTaxAmount,");
            mergeTempTable.Append("sum(RetailAmount_X) as RetailAmount_X,");
            mergeTempTable.Append("sum(RetailAmount_Y) as RetailAmount_Y,");
            mergeTempTable.Append("sum(RetailGrossProfit) as RetailGrossProfit,");
            mergeTempTable.Append("sum(RetailGrossProfitRate) as RetailGrossProfitRate,");
            mergeTempTable.Append("sum(RetailGrossProfitRate_X) as RetailGrossProfitRate_X,");
            mergeTempTable.Append("sum(RetailGrossProfitRate_Y) as RetailGrossProfitRate_Y,");
            mergeTempTable.Append("sum(TotalQuantity) as TotalQuantity,");
            mergeTempTable.Append("sum(TotalAmount) as TotalAmount,");
            mergeTempTable.Append("sum(TotalTaxAmount) as TotalTaxAmount,");
            mergeTempTable.Append("sum(TotalAmount_Y) as TotalAmount_Y,");
            mergeTempTable.Append("sum(TotalGrossProfit) as TotalGrossProfit,");
            mergeTempTable.Append("sum(TotalGrossProfitRate) as TotalGrossProfitRate,");
            mergeTempTable.Append("sum(TotalGrossProfitRate_Y) as TotalGrossProfitRate_Y,");
            // The converted select already contains max(RetailSource), which the fixed list above
            // also outputs. Replacing it with "null as Total" avoids a duplicate column name in
            // the new table.
            mergeTempTable.Append(sqlResultTemp.SelectSql.Replace("max( RetailSource ) as RetailSource", "null as Total"));
            // The union text becomes the derived table temptable, and the grouped result goes into
            // DbTempTableName.
            mergeTempTable.Append(" into " + this.sqlContext.DbTempTableName + " from (" + sbSaleSql.ToString() + ") temptable ");
            if (sqlResultTemp.GroupBySql != null)
            {
                mergeTempTable.Append(" group by " + sqlResultTemp.GroupBySql);
            }
            // The sort from GetOrderBY decides which N groups TOP keeps.
            mergeTempTable.Append(GetOrderBY());
            // Each statement opens its own session from the factory and closes it right after use.
            DBSession hzSession = DBSessionFactory.getUserCtrlTranSession();
            hzSession.execute(mergeTempTable.ToString());
            hzSession.close();
            // These grand totals cover only the rows kept by TOP, so the _Y shares below are
            // relative to the top N.
            string totalsaql = @"select 
                Sum(SaleAmount) TotalSaleAmount,Sum(SaleGrossProfit) TotalSaleGrossProfit,
                Sum(RetailAmount) TotalRetailAmount,Sum(RetailGrossProfit) TotalRetailGrossProfit,                             
                Sum(TotalAmount) TotalAmount,Sum(TotalGrossProfit) as TotalGrossProfit  
                from " + this.sqlContext.DbTempTableName;

            hzSession = DBSessionFactory.getUserCtrlTranSession();
            DataTable dtr = hzSession.findDataTable(totalsaql);
            hzSession.close();
            // An aggregate without GROUP BY returns one row even over an empty table. In that case
            // every total is DBNull, its ToString() is empty, and no _Y term is built.
            if (dtr.Rows.Count > 0)
            {
                string TotalSaleAmount = dtr.Rows[0]["TotalSaleAmount"].ToString();
                string TotalRetailAmount = dtr.Rows[0]["TotalRetailAmount"].ToString();
                string TotalSaleGrossProfit = dtr.Rows[0]["TotalSaleGrossProfit"].ToString();
                string TotalRetailGrossProfit = dtr.Rows[0]["TotalRetailGrossProfit"].ToString();
                string TotalAmount = dtr.Rows[0]["TotalAmount"].ToString();
                string TotalGrossProfit = dtr.Rows[0]["TotalGrossProfit"].ToString();
                hzSession = DBSessionFactory.getUserCtrlTranSession();

                // Per-row shares are computed next. For example, SaleAmount 300 and RetailAmount
                // 100 with TotalAmount 400 give SaleAmount_X 0.75 and RetailAmount_X 0.25; rows
                // with |TotalAmount| ≤ 0.000001 keep 0. Gross-profit shares are computed the same
                // way.
                StringBuilder execRatio = new StringBuilder("update " + this.sqlContext.DbTempTableName + " \r\n                    set SaleAmount_X= SaleAmount/TotalAmount,RetailAmount_X =RetailAmount/TotalAmount where abs(TotalAmount)>0.000001;\r\n                    ");
                execRatio.Append("update " + this.sqlContext.DbTempTableName + "  \r\n                    set SaleGrossProfitRate_X=SaleGrossProfit/TotalGrossProfit,RetailGrossProfitRate_X=RetailGrossProfit/TotalGrossProfit                    \r\n                    where abs(TotalGrossProfit)>0.000001;\r\n                    ");
                // Margins are computed next. For example, TotalAmount 400 and TotalGrossProfit 100
                // give TotalGrossProfitRate 0.25 and TotalCost 300. A near-zero amount yields null
                // instead of a division by zero.
                execRatio.Append("update " + this.sqlContext.DbTempTableName + "  \r\n                     set RetailGrossProfitRate=(case when abs(RetailAmount)>0.000001 then RetailGrossProfit/RetailAmount else null end),\r\n                          SaleGrossProfitRate=(case when abs(SaleAmount)>0.000001 then SaleGrossProfit/SaleAmount else null end),                          \r\n                          TotalGrossProfitRate= (case when abs(TotalAmount)>0.000001 then TotalGrossProfit/TotalAmount else null end),\r\n                          TotalCost =isNull(TotalAmount,0) - isNull(TotalGrossProfit,0)\r\n                    ");
                hzSession.execute(execRatio.ToString());
                hzSession.close();
                hzSession = DBSessionFactory.getUserCtrlTranSession();
                // AvgPrice is TotalAmount over TotalQuantity, so 400 over 20 gives 20; a near-zero
                // quantity yields null.
                hzSession.execute(" update " + this.sqlContext.DbTempTableName + " set AvgPrice=(case when abs(TotalQuantity) >0.000001 then TotalAmount/TotalQuantity else null end)");
                hzSession.close();
                // The builder is reused for one UPDATE that sets only the _Y columns whose grand
                // total is non-zero, each term ending with a comma.
                execRatio.Clear();
                execRatio.Append("Update " + this.sqlContext.DbTempTableName + " set ");
                // Each total's text is spliced in as the divisor. For example, TotalSaleAmount
                // 2000 and a row SaleAmount 300 give SaleAmount_Y 0.15. Both the empty-text check
                // and the non-zero check must pass, and the (decimal) cast relies on the column
                // arriving as decimal.
                if (!string.IsNullOrEmpty(TotalSaleAmount))
                {
                    if (Math.Abs((decimal)dtr.Rows[0]["TotalSaleAmount"]) > 0M)
                    {
                        execRatio.Append(" SaleAmount_Y=SaleAmount/" + TotalSaleAmount + ",");
                    }
                }
                if (!string.IsNullOrEmpty(TotalRetailAmount))
                {
                    if (Math.Abs((decimal)dtr.Rows[0]["TotalRetailAmount"]) > 0M)
                    {
                        execRatio.Append(" RetailAmount_Y=RetailAmount/" + TotalRetailAmount + ",");
                    }
                }
                if (!string.IsNullOrEmpty(TotalAmount))
                {
                    if (Math.Abs((decimal)dtr.Rows[0]["TotalAmount"]) > 0M)
                    {
                        execRatio.Append(" TotalAmount_Y=TotalAmount/" + TotalAmount + ",");
                    }
                }
                if (!string.IsNullOrEmpty(TotalGrossProfit))
                {
                    if (Math.Abs((decimal)dtr.Rows[0]["TotalGrossProfit"]) > 0M)
                    {
                        execRatio.Append(" TotalGrossProfitRate_Y=TotalGrossProfit/" + TotalGrossProfit + ",");
                    }
                }
                if (!string.IsNullOrEmpty(TotalSaleGrossProfit))
                {
                    if (Math.Abs((decimal)dtr.Rows[0]["TotalSaleGrossProfit"]) > 0M)
                    {
                        execRatio.Append(" SaleGrossProfitRate_Y=SaleGrossProfit/" + TotalSaleGrossProfit + ",");
                    }
                }
                if (!string.IsNullOrEmpty(TotalRetailGrossProfit))
                {
                    if (Math.Abs((decimal)dtr.Rows[0]["TotalRetailGrossProfit"]) > 0M)
                    {
                        execRatio.Append(" RetailGrossProfitRate_Y=RetailGrossProfit/" + TotalRetailGrossProfit + ",");
                    }
                }
                // When no term was appended the text is just the update prefix and isn't run;
                // otherwise the trailing comma is removed before execution.
                if (execRatio.Length > 91)
                {
                    hzSession = DBSessionFactory.getUserCtrlTranSession();
                    hzSession.execute(execRatio.Remove(execRatio.Length - 1, 1).ToString());
                    hzSession.close();
                }
            }

            // The rows already sit in the temp table, so a placeholder query is returned.
            // CreateDataBaseTableByReportSql is overridden as empty, so nothing is built from this
            // query here.
            return "select 1 as a ";
        }

        /// <summary>
        /// Accepts only "Table.Column", where Table is Inventory or MarketingOrganInvPrice and
        /// Column is non-empty letters, digits or underscores. "Inventory.avagCost" passes.
        /// "Inventory." fails on the empty column, "avagCost" fails because its table part is "",
        /// and "Inventory.a b" fails on the space. GetReportSql uses the check so that only such a
        /// column reference goes into the cost expressions.
        /// </summary>
        private static bool IsPriceColumn(string value)
        {
            if (value == null)
            {
                return false;
            }
            int dot = value.IndexOf('.');
            // With no dot, the table part is empty and the check fails immediately; Substring(dot
            // + 1) is reached only after a dot was found.
            string table = dot < 0 ? "" : value.Substring(0, dot);
            if (table != "Inventory" && table != "MarketingOrganInvPrice")
            {
                return false;
            }
            string column = value.Substring(dot + 1);
            return column.Length > 0 && column.All(c => char.IsLetterOrDigit(c) || c == '_');
        }

        /// <summary>
        /// Joins the SortColumnDict entries as "key value" pairs. For example, {TotalAmount: desc,
        /// SaleAmount: asc} gives " order by TotalAmount desc,SaleAmount asc". A null or empty
        /// dictionary returns a single space, so appending it adds no clause.
        /// </summary>
        private string GetOrderBY()
        {
            string strOrderBy = "";
            if (sqlContext.SortColumnDict != null && sqlContext.SortColumnDict.Count > 0)
            {
                List<string> enumerable = new List<string>();
                foreach (KeyValuePair<string, string> item in sqlContext.SortColumnDict)
                {
                    enumerable.Add(item.Key + " " + item.Value);
                }
                strOrderBy += string.Join(",", enumerable.ToArray());
            }
            return (strOrderBy.Length > 0 ? " order by " : " ") + strOrderBy;
        }
        /// <summary>
        /// Left empty because GetReportSql already creates and fills the temp table itself.
        /// </summary>
        protected override void CreateDataBaseTableByReportSql(string reportSql)
        {
        }

        /// <summary>
        /// 初始化，由该方法生成报表模板所需的ReportSqlContext
        /// </summary>
        /// <param name="reportQueryContext">查询方案上下文</param>
        /// <returns></returns>
        protected override SumReportSqlContext InitReportSqlContext(ReportQueryContext reportQueryContext)
        {
            // The context built here is stored in sqlContext, which GetReportSql later reads and
            // modifies.
            sqlContext = new SumReportSqlContextBuilder(reportQueryContext)
                .GenerateReportSqlContext();

            mo = ((ServiceFactory.getService(typeof(ICommonOfStock)) as ICommonOfStock).GetCurrentMarketingOrgan());



            #region 销货单时销售发货单查询条件
            // The sale fields are reset to the delivery-note defaults before SaleDataSource is
            // checked, so a choice from an earlier call doesn't carry over.
            saleMainTable = "SA_SaleDelivery";
            saleReport = "SA_SaleDeliveryDetailRpt";
            saleReportTitle = "SA4002";
            saleReportTips = "销货单明细表";
            saleOnWhereSQL = "SaleDeliveryDetailDTO.idSaleDeliveryDTO=SaleDeliveryDTO.id";
            // SaleDataSource "01" switches to ST_RDRecord, puts a voucher-type condition in the
            // join and maps inventoryBarCode to InvBarCode. "02" switches to the invoice tables,
            // and other values keep the delivery defaults.
            if (sqlContext.SearchPlanItems["SaleDataSource"] != null)
            {
                if (sqlContext.SearchPlanItems["SaleDataSource"].BeginValue == "01")
                {
                    saleMainTable = "ST_RDRecord";
                    saleReport = "ST_SaleDispatchDetailRpt";
                    saleReportTitle = "ST4005";
                    saleReportTips = "销售出库单明细表";
                    saleOnWhereSQL = "(SaleDeliveryDetailDTO.idRDRecordDTO=SaleDeliveryDTO.id and SaleDeliveryDTO.idVoucherType='BB007F33-C0F0-4A19-8588-1E0E314D1F56')";
                    sqlContext.SpecialFields.Add("inventoryBarCode", "SaleDeliveryDetailDTO.InvBarCode");
                }
                else if (sqlContext.SearchPlanItems["SaleDataSource"].BeginValue == "02")
                {
                    saleMainTable = "SA_SaleInvoice";
                    saleReport = "SA_SaleInvoiceDetailRpt";
                    saleReportTitle = "SA4003";
                    saleReportTips = "销售发票明细表";
                    saleOnWhereSQL = "SaleDeliveryDetailDTO.idSaleInvoiceDTO=SaleDeliveryDTO.id";
                }
            }
            #endregion
            #region 零售单查询条件
            // The retail fields get the same reset before RetailDataSource is checked.
            retailMainTable = "RE_Retail";
            retailReport = "RE_RetailDetailRpt";
            retailReportTitle = "RE09";
            retailReportTips = "零售数据中心";
            // RetailDataSource "01" switches to ST_RDRecord. The barcode mapping is added only if
            // the sale side hasn't already added one, so the key is present at most once.
            if (sqlContext.SearchPlanItems["RetailDataSource"] != null)
            {
                if (sqlContext.SearchPlanItems["RetailDataSource"].BeginValue == "01")
                {

                    retailMainTable = "ST_RDRecord";
                    retailReport = "ST_RetailDispatchDetailRpt";
                    retailReportTitle = "ST4010";
                    retailReportTips = "零售出库单明细表";
                    retailOnWhereSQL = "(SaleDeliveryDetailDTO.idRDRecordDTO=SaleDeliveryDTO.id and SaleDeliveryDTO.IDVoucherType='CE55890B-19DE-45B7-969D-99CAEB47A050')";
                    if (!sqlContext.SpecialFields.ContainsKey("inventoryBarCode"))
                    {
                        sqlContext.SpecialFields.Add("inventoryBarCode", "SaleDeliveryDetailDTO.inventoryBarCode");
                    }
                }
            }

            #endregion

            //销售单查询字段列与左关联表的映射关系
            sqlContext.FieldsAndLeftTablesMappingInfo = GetLeftJoinDictionary("Sale", saleMainTable, saleOnWhereSQL);
            //数据权限字段映射
            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();

            // RetailPrice is written by the fixed SQL, so it is listed as not shown.
            sqlContext.NoShowFields.Add("RetailPrice");

            // Sale documents have no store, so store fields resolve to null in the sale half;
            // GetReportSql removes these three entries before generating the retail half.
            sqlContext.SpecialFields.Add("IDStore", "null");
            sqlContext.SpecialFields.Add("Store", "null");
            sqlContext.SpecialFields.Add("StoreCode", "null");

            //隐藏字段           
            sqlContext.NoShowFields.Add("SaleSource");
            // The fixed measure columns that GetReportSql writes itself are listed as not shown,
            // together with the Online* names and the lower-case Totalgross* spellings.
            sqlContext.NoShowFields.Add("SaleSourceTips");
            sqlContext.NoShowFields.Add("SaleSourceTitle");
            sqlContext.NoShowFields.Add("RetailSource");
            sqlContext.NoShowFields.Add("RetailSourceTitle");
            sqlContext.NoShowFields.Add("RetailSourceTips");
            sqlContext.NoShowFields.Add("AvgPrice");
            sqlContext.NoShowFields.Add("TotalCost");
            sqlContext.NoShowFields.Add("SaleQuantity");
            sqlContext.NoShowFields.Add("SaleAmount");
            sqlContext.NoShowFields.Add("SaleTaxAmount");
            sqlContext.NoShowFields.Add("SaleAmount_X");
            sqlContext.NoShowFields.Add("SaleAmount_Y");
            sqlContext.NoShowFields.Add("SaleGrossProfit");
            sqlContext.NoShowFields.Add("SaleGrossProfitRate");
            sqlContext.NoShowFields.Add("SaleGrossProfitRate_X");
            sqlContext.NoShowFields.Add("SaleGrossProfitRate_Y");
            sqlContext.NoShowFields.Add("RetailQuantity");
            sqlContext.NoShowFields.Add("RetailAmount");
            sqlContext.NoShowFields.Add("RetailTaxAmount");
            sqlContext.NoShowFields.Add("RetailAmount_X");
            sqlContext.NoShowFields.Add("RetailAmount_Y");
            sqlContext.NoShowFields.Add("RetailGrossProfit");
            sqlContext.NoShowFields.Add("RetailGrossProfitRate");
            sqlContext.NoShowFields.Add("RetailGrossProfitRate_X");
            sqlContext.NoShowFields.Add("RetailGrossProfitRate_Y");
            sqlContext.NoShowFields.Add("OnlineQuantity");
            sqlContext.NoShowFields.Add("OnlineAmount");
            sqlContext.NoShowFields.Add("OnlineTaxAmount");
            sqlContext.NoShowFields.Add("OnlineAmount_X");
            sqlContext.NoShowFields.Add("OnlineAmount_Y");
            sqlContext.NoShowFields.Add("OnlineGrossProfit");
            sqlContext.NoShowFields.Add("OnlineGrossProfitRate");
            sqlContext.NoShowFields.Add("OnlineGrossProfitRate_X");
            sqlContext.NoShowFields.Add("OnlineGrossProfitRate_Y");
            sqlContext.NoShowFields.Add("TotalQuantity");
            sqlContext.NoShowFields.Add("TotalAmount");
            sqlContext.NoShowFields.Add("TotalTaxAmount");
            sqlContext.NoShowFields.Add("TotalAmount_X");
            sqlContext.NoShowFields.Add("TotalAmount_Y");
            sqlContext.NoShowFields.Add("TotalGrossProfit");
            sqlContext.NoShowFields.Add("TotalGrossProfitRate");
            sqlContext.NoShowFields.Add("TotalGrossProfitRate_Y");
            sqlContext.NoShowFields.Add("TotalgrossProfit");
            sqlContext.NoShowFields.Add("TotalgrossProfitRate");
            sqlContext.NoShowFields.Add("TotalgrossProfitRate_Y");
            return sqlContext;
        }


        /// <summary>
        /// 数据权限与查询字段对照表
        /// </summary>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            //需要数据权限的表：字段名
            Dictionary<string, string> dataAuthFieldMapping = new Dictionary<string, string>();
            // Maps each permission entity to the column that holds its id. The retail half
            // rewrites the department and clerk columns in the resulting SQL.
            dataAuthFieldMapping["DepartmentDTO"] = "SaleDeliveryDTO.iddepartment";
            dataAuthFieldMapping["InventoryDTO"] = "SaleDeliveryDetailDTO.idinventory";
            dataAuthFieldMapping["PersonDTO"] = "SaleDeliveryDTO.idclerk";
            // Store.id needs the Store alias, which the retail half joins when it is missing.
            dataAuthFieldMapping["StoreDTO"] = "Store.id";

            return dataAuthFieldMapping;
        }


        /// <summary>
        /// Builds the detail-id query for drill-through from a ranking row. "FromField=Sale" in the
        /// URL sets isSale false and uses the sale source fields, while "FromField=Retail" sets
        /// isSale true and uses the retail ones. With neither, isSale stays true and the fields
        /// keep their current values. The framework's where clause is then rewritten for the chosen
        /// table and extra EXISTS conditions are appended. For example, a sale click with
        /// SaleDataSource "02" yields "select id from SA_SaleInvoice_b SaleDeliveryDetailDTO" plus
        /// that condition.
        /// </summary>
        public Ufida.T.BAP.Base.Report.ReportAssociateResult ExecuteAssociate(Ufida.T.BAP.Base.Report.ReportQueryContext queryContext)
        {
            // The base initialization runs first. The isAudit and IsLaborcost checks further down
            // read sqlContext, while the document conditions come from sqlContextTemp, built on
            // the next line.
            base.InitReportSqlContext(queryContext);

            ReportSqlContext sqlContextTemp = new ReportSqlContextBuilder<ReportSqlContext>(queryContext)
               .GenerateReportSqlContext();

            #region 确定联查单据
            // isSale is true for the retail branch and false for the sale branch, as set below;
            // every later choice follows this value.
            bool isSale = true;
            if (queryContext.UrlString.Contains("FromField=Sale"))
            {
                isSale = false;
                // The sale fields are reset and switched by SaleDataSource in the same way as
                // InitReportSqlContext, without the barcode special field.
                saleMainTable = "SA_SaleDelivery";
                saleReport = "SA_SaleDeliveryDetailRpt";
                saleReportTitle = "SA4002";
                saleReportTips = "销货单明细表";
                saleOnWhereSQL = "SaleDeliveryDetailDTO.idSaleDeliveryDTO=SaleDeliveryDTO.id";
                #region 销货单时销售发货单查询条件
                if (sqlContextTemp.SearchPlanItems["SaleDataSource"] != null)
                {
                    if (sqlContextTemp.SearchPlanItems["SaleDataSource"].BeginValue == "01")
                    {
                        saleMainTable = "ST_RDRecord";
                        saleReport = "ST_SaleDispatchDetailRpt";
                        saleReportTitle = "ST4005";
                        saleReportTips = "销售出库单明细表";
                        saleOnWhereSQL = "(SaleDeliveryDetailDTO.idRDRecordDTO=SaleDeliveryDTO.id and SaleDeliveryDTO.idVoucherType='BB007F33-C0F0-4A19-8588-1E0E314D1F56')";
                    }
                    else if (sqlContextTemp.SearchPlanItems["SaleDataSource"].BeginValue == "02")
                    {
                        saleMainTable = "SA_SaleInvoice";
                        saleReport = "SA_SaleInvoiceDetailRpt";
                        saleReportTitle = "SA4003";
                        saleReportTips = "销售发票明细表";
                        saleOnWhereSQL = "SaleDeliveryDetailDTO.idSaleInvoiceDTO=SaleDeliveryDTO.id";
                    }
                }
                #endregion

                //销售单查询字段列与左关联表的映射关系
                sqlContextTemp.FieldsAndLeftTablesMappingInfo = GetLeftJoinDictionary("Sale", saleMainTable, saleOnWhereSQL);
                //数据权限字段映射
                sqlContextTemp.DataAuthFieldMapping = GetDataAuthFieldMapping();
            }
            else if (queryContext.UrlString.Contains("FromField=Retail"))
            {
                isSale = true;
                // The retail fields are reset and switched by RetailDataSource; only the field
                // mapping is set for this side, not the data-permission mapping.
                retailMainTable = "RE_Retail";
                retailReport = "RE_RetailSumRpt";
                retailReportTitle = "RE4501";
                retailReportTips = "零售数据中心";
                retailOnWhereSQL = "SaleDeliveryDetailDTO.idRetailDTO=SaleDeliveryDTO.id";
                #region 零售单查询条件
                if (sqlContextTemp.SearchPlanItems["RetailDataSource"] != null)
                {
                    if (sqlContextTemp.SearchPlanItems["RetailDataSource"].BeginValue == "01")
                    {

                        retailMainTable = "ST_RDRecord";
                        retailReport = "ST_RetailDispatchDetailRpt";
                        retailReportTitle = "ST4010";
                        retailReportTips = "零售出库单明细表";
                        retailOnWhereSQL = "(SaleDeliveryDetailDTO.idRDRecordDTO=SaleDeliveryDTO.id and SaleDeliveryDTO.IDVoucherType='CE55890B-19DE-45B7-969D-99CAEB47A050')";
                    }
                }

                #endregion

                //零售单查询字段列与左关联表的映射关系
                sqlContextTemp.FieldsAndLeftTablesMappingInfo = GetLeftJoinDictionary("Retail", retailMainTable, retailOnWhereSQL);
            }
            #endregion

            // The framework turns the search plan into a where clause over the SaleDeliveryDTO and
            // SaleDeliveryDetailDTO aliases.
            string sqlCondition = ReportSqlBuilder.GetWhereSql(sqlContextTemp);
            bool isMultiMarketing = (MetaDataProcessor.GetProperty("APP", "IsMultiMarketing") == "1" || MetaDataProcessor.GetProperty("APP", "APP_Lanmeria_Franchise") == "1");
            // The child-organ filter receives the table and join condition of the drilled side.
            if (isMultiMarketing)
            {
                if (isSale)
                {
                    string sqlConditionReal = SASqlHelper.GetChildMarketingOrganSqlByLink("SaleDeliveryDTO.IDmarketingOrgan", sqlCondition, sqlContextTemp.SearchPlanInfo, retailMainTable, retailOnWhereSQL);
                    sqlCondition = sqlConditionReal;
                }
                else
                {
                    string sqlConditionReal = SASqlHelper.GetChildMarketingOrganSqlByLink("SaleDeliveryDTO.IDmarketingOrgan", sqlCondition, sqlContextTemp.SearchPlanInfo,saleMainTable,saleOnWhereSQL);
                    sqlCondition = sqlConditionReal;
                }
                    
            }
            if (isSale)
            {
                // For RE_Retail the sale-side names are translated: department filters become
                // store filters, the clerk becomes idPerson, the project column becomes the detail
                // id, and delivery table names in subqueries become retail ones.
                if (retailMainTable == "RE_Retail")
                {
                    if (sqlCondition.Contains("SaleDeliveryDTO.IDDepartment"))
                    {
                        // For example, "SaleDeliveryDTO.IDDepartment in (select IDSon from
                        // AA_ParentDepartment where IDParent=" becomes a store-id test over stores
                        // whose department has that parent. The "in" form and the equality form
                        // are handled on the next two lines.
                        sqlCondition = sqlCondition.Replace("SaleDeliveryDTO.IDDepartment in (select IDSon from AA_ParentDepartment where IDParent=", "SaleDeliveryDTO.idstore in (select Store.id from AA_DR_Store Store left join AA_ParentDepartment Department on Department.idSon = Store.iddepartment where Department.idParent=");//过滤上级部门的门店
                        sqlCondition = sqlCondition.Replace("SaleDeliveryDTO.IDDepartment in (select IDSon from AA_ParentDepartment where IDParent in ", "SaleDeliveryDTO.idstore in (select Store.id from AA_DR_Store Store left join AA_ParentDepartment Department on Department.idSon = Store.iddepartment where Department.idParent in ");//过滤上级部门的门店
                        sqlCondition = sqlCondition.Replace("(isNull(cast(SaleDeliveryDTO.IDDepartment as varchar(100)),'') = ", "SaleDeliveryDTO.idstore in (select Store.id from AA_DR_Store Store left join AA_ParentDepartment Department on Department.idSon = Store.iddepartment where Department.name=");//过滤上级部门的门店
                    }
                    if (sqlCondition.Contains("SaleDeliveryDTO.IDClerk"))
                    {
                        sqlCondition = sqlCondition.Replace("SaleDeliveryDTO.IDClerk", "SaleDeliveryDTO.idPerson");
                    }
                    // Both spellings of the project column are rewritten because the framework's
                    // text may use either case.
                    if (sqlCondition.Contains("SaleDeliveryDetailDTO.idproject"))
                    {
                        sqlCondition = sqlCondition.Replace("SaleDeliveryDetailDTO.idproject", "SaleDeliveryDetailDTO.id");
                    }

                    if (sqlCondition.Contains("SaleDeliveryDetailDTO.IDProject"))
                    {
                        sqlCondition = sqlCondition.Replace("SaleDeliveryDetailDTO.IDProject", "SaleDeliveryDetailDTO.id");
                    }
                    // After the project column is mapped to the detail id, an "is empty" test on
                    // it is replaced by 1=1, which drops that condition.
                    if (sqlCondition.Contains("isNull(cast(SaleDeliveryDetailDTO.id as varchar(100)),'') = ''"))
                    {
                        sqlCondition = sqlCondition.Replace("isNull(cast(SaleDeliveryDetailDTO.id as varchar(100)),'') = ''", "1=1");
                    }
                    // The surrounding spaces make SA_SaleDelivery match only as a whole name, not
                    // inside SA_SaleDelivery_b.
                    sqlCondition = sqlCondition.Replace(" SA_SaleDelivery_b ", " RE_Retail_b ").Replace(" SA_SaleDelivery ", " RE_Retail ").Replace(" SaleDeliveryDetailDTO.idSaleDeliveryDTO ", " SaleDeliveryDetailDTO.idRetailDTO ");
                }
                else if (retailMainTable == "ST_RDRecord")
                {
                    // For ST_RDRecord, empty tests on project and id are dropped and the barcode
                    // is renamed to invBarCode.
                    if (sqlCondition.Contains("isNull(cast(SaleDeliveryDetailDTO.idproject as varchar(100)),'') = ''"))
                    {
                        sqlCondition = sqlCondition.Replace("isNull(cast(SaleDeliveryDetailDTO.idproject as varchar(100)),'') = ''", "1=1");
                    }
                    if (sqlCondition.Contains("isNull(cast(SaleDeliveryDetailDTO.id as varchar(100)),'') = ''"))
                    {
                        sqlCondition = sqlCondition.Replace("isNull(cast(SaleDeliveryDetailDTO.id as varchar(100)),'') = ''", "1=1");
                    }
                    sqlCondition = sqlCondition.Replace("SaleDeliveryDetailDTO.inventoryBarCode", "SaleDeliveryDetailDTO.invBarCode");
                }
            }
            else
            {
                // On the sale side, an empty-department test is dropped, and ST_RDRecord gets the
                // same project, id and barcode handling as the retail branch.
                if (sqlCondition.Contains("isNull(cast(SaleDeliveryDTO.iddepartment as varchar(100)),'') = ''"))
                {
                    sqlCondition = sqlCondition.Replace("isNull(cast(SaleDeliveryDTO.iddepartment as varchar(100)),'') = ''", " 1=1 ");
                }

                if (saleMainTable == "ST_RDRecord")
                {
                    if (sqlCondition.Contains("isNull(cast(SaleDeliveryDetailDTO.idproject as varchar(100)),'') = ''"))
                    {
                        sqlCondition = sqlCondition.Replace("isNull(cast(SaleDeliveryDetailDTO.idproject as varchar(100)),'') = ''", "1=1");
                    }
                    if (sqlCondition.Contains("isNull(cast(SaleDeliveryDetailDTO.id as varchar(100)),'') = ''"))
                    {
                        sqlCondition = sqlCondition.Replace("isNull(cast(SaleDeliveryDetailDTO.id as varchar(100)),'') = ''", "1=1");
                    }
                    sqlCondition = sqlCondition.Replace("SaleDeliveryDetailDTO.inventoryBarCode", "SaleDeliveryDetailDTO.invBarCode");
                }
            }

            // When isAudit is absent or not "1", an EXISTS restricts rows to headers of the
            // drilled table in that voucher state, linked by the drilled side's join condition.
            if (sqlContext.SearchPlanItems["isAudit"] == null || (sqlContext.SearchPlanItems["isAudit"] != null && sqlContext.SearchPlanItems["isAudit"].BeginValue != "1"))
            {
                if (!isSale)
                {
                    sqlCondition = sqlCondition + " and exists (select id from " + saleMainTable + " SaleDeliveryDTO  where " + saleOnWhereSQL + " and SaleDeliveryDTO.voucherState ='CB61249F-8222-44E0-B177-61FBC108AB61' ) ";
                }
                if (isSale)
                {
                    sqlCondition = sqlCondition + " and exists (select id from " + retailMainTable + " SaleDeliveryDTO  where " + retailOnWhereSQL + " and SaleDeliveryDTO.voucherState ='CB61249F-8222-44E0-B177-61FBC108AB61' ) ";
                }

            }

            string strLaborcost;
            // The detail query has no Inventory join, so the labor-cost condition is written as an
            // EXISTS on AA_Inventory.
            if (sqlContext.SearchPlanItems["IsLaborcost"] != null)
            {
                strLaborcost = sqlContext.SearchPlanInfo.SearchPlanItems["IsLaborcost"].BeginValue;
                if (strLaborcost == "02")
                {
                    sqlCondition = sqlCondition + " and exists (select id from AA_Inventory Inventory where SaleDeliveryDetailDTO.idInventory=Inventory.id and Inventory.IsLaborcost=0) ";
                }
                else if (strLaborcost == "03")
                {
                    sqlCondition = sqlCondition + " and exists (select id from AA_Inventory Inventory where SaleDeliveryDetailDTO.idInventory=Inventory.id and Inventory.IsLaborcost=1) ";
                }
            }
            // The table is taken from the URL again: "FromField=Sale" uses saleMainTable and
            // anything else uses retailMainTable, with "_b" added for the detail table.
            string sqlExecute = " select id from " + (queryContext.UrlString.Contains("FromField=Sale") ? saleMainTable : retailMainTable) + "_b SaleDeliveryDetailDTO " + sqlCondition;

            Ufida.T.BAP.Base.Report.ReportAssociateResult result = new Ufida.T.BAP.Base.Report.ReportAssociateResult();
            // Only DetailIDSql is filled on the result.
            result.DetailIDSql = sqlExecute;

            return result;
        }







        /// <summary>
        /// Builds the alias-to-join mapping the framework uses to resolve selected and filtered
        /// fields. Each entry gives the table, the join keyword, the alias it depends on, the ON
        /// condition, and a flag that is "true" only for the detail table, which is written with
        /// "From ". unoinSection "Retail" picks store, clerk, department and project joins suited
        /// to retail headers, any other value picks the sale ones, and the remaining joins are
        /// shared by both.
        /// </summary>
        protected Dictionary<string, Dictionary<string, string>> GetLeftJoinDictionary(string unoinSection,string mainTable, string onWhereSQL)
        {
            //查询的字段关联表的信息
            Dictionary<string, Dictionary<string, string>> FieldsAndLeftTablesMappingInfo = new Dictionary<string, Dictionary<string, string>>();
            //主表
            FieldsAndLeftTablesMappingInfo["SaleDeliveryDetailDTO"] = Ufida.T.BAP.Util.ReportSqlBuilder.GetLeftTableMapping(mainTable + "_b", "From ", "", "", "true");

            // The header join uses the onWhereSQL passed in, so for ST_RDRecord the voucher-type
            // test is part of the join itself.
            FieldsAndLeftTablesMappingInfo["SaleDeliveryDTO"] = Ufida.T.BAP.Util.ReportSqlBuilder.GetLeftTableMapping(mainTable, "Inner join", "SaleDeliveryDetailDTO", onWhereSQL, "false");

            if (unoinSection == "Retail")
            {
                if (mainTable == "RE_Retail")
                {
                    // For RE_Retail the clerk is idPerson and the department is reached through
                    // the store. Project is joined on the detail id, matching the IDProject-to-ID
                    // rewrites in GetReportSql and ExecuteAssociate.
                    FieldsAndLeftTablesMappingInfo["Store"] = Ufida.T.BAP.Util.ReportSqlBuilder.GetLeftTableMapping("AA_DR_Store", "Left join", "SaleDeliveryDTO", "SaleDeliveryDTO.idstore=Store.id", "false");

                    FieldsAndLeftTablesMappingInfo["Clerk"] = Ufida.T.BAP.Util.ReportSqlBuilder.GetLeftTableMapping("AA_Person", "Left join", "SaleDeliveryDTO", "SaleDeliveryDTO.idPerson=Clerk.id", "false");
                    FieldsAndLeftTablesMappingInfo["Department"] = Ufida.T.BAP.Util.ReportSqlBuilder.GetLeftTableMapping("AA_Department", "Left join", "Store", "Store.iddepartment=Department.id", "false");
                    FieldsAndLeftTablesMappingInfo["Project"] = Ufida.T.BAP.Util.ReportSqlBuilder.GetLeftTableMapping("AA_Project", " Left join ", "SaleDeliveryDetailDTO", "SaleDeliveryDetailDTO.id=Project.id", "false");
                }
                else
                {
                    // For ST_RDRecord retail, the clerk and department come straight from the
                    // header columns.
                    FieldsAndLeftTablesMappingInfo["Store"] = Ufida.T.BAP.Util.ReportSqlBuilder.GetLeftTableMapping("AA_DR_Store", "Left join", "SaleDeliveryDTO", "SaleDeliveryDTO.idstore=Store.id", "false");
                    FieldsAndLeftTablesMappingInfo["Clerk"] = Ufida.T.BAP.Util.ReportSqlBuilder.GetLeftTableMapping("AA_Person", "Left join", "SaleDeliveryDTO", "SaleDeliveryDTO.idclerk=Clerk.id", "false");
                    FieldsAndLeftTablesMappingInfo["Department"] = Ufida.T.BAP.Util.ReportSqlBuilder.GetLeftTableMapping("AA_Department", "Left join", "SaleDeliveryDTO", "SaleDeliveryDTO.iddepartment=Department.id", "false");
                    FieldsAndLeftTablesMappingInfo["Project"] = Ufida.T.BAP.Util.ReportSqlBuilder.GetLeftTableMapping("AA_Project", " Left join ", "SaleDeliveryDetailDTO", "SaleDeliveryDetailDTO.id=Project.id", "false");
                }
            }
            else
            {
                // Sale documents have no store, so Store is the first store per department ordered
                // by Name (row_number with gid=1). This gives at most one store row per header.
                FieldsAndLeftTablesMappingInfo["Store"] = Ufida.T.BAP.Util.ReportSqlBuilder.GetLeftTableMapping("(select * from (select row_number() over(partition by iddepartment ORDER BY Name ) gid,* from AA_DR_Store) tmp where gid=1) ", "Left join", "SaleDeliveryDTO", "SaleDeliveryDTO.iddepartment=Store.iddepartment", "false");
                FieldsAndLeftTablesMappingInfo["Department"] = Ufida.T.BAP.Util.ReportSqlBuilder.GetLeftTableMapping("AA_Department", "Left join", "SaleDeliveryDTO", "SaleDeliveryDTO.iddepartment=Department.id", "false");
                FieldsAndLeftTablesMappingInfo["Project"] = Ufida.T.BAP.Util.ReportSqlBuilder.GetLeftTableMapping("AA_Project", " Left join ", "SaleDeliveryDetailDTO", "SaleDeliveryDetailDTO.idproject=Project.id", "false");
                FieldsAndLeftTablesMappingInfo["Clerk"] = Ufida.T.BAP.Util.ReportSqlBuilder.GetLeftTableMapping("AA_Person", "Left join", "SaleDeliveryDTO", "SaleDeliveryDTO.idclerk=Clerk.id", "false");
            }
            // Inventory and Baseunit are inner joins, so detail lines without a matching inventory
            // or base unit are left out.
            FieldsAndLeftTablesMappingInfo["Inventory"] = Ufida.T.BAP.Util.ReportSqlBuilder.GetLeftTableMapping("AA_Inventory", "Inner join", "SaleDeliveryDetailDTO", "SaleDeliveryDetailDTO.idinventory=Inventory.id ", "false");
            FieldsAndLeftTablesMappingInfo["InventoryClass"] = Ufida.T.BAP.Util.ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass", "Left join", "Inventory", "Inventory.idinventoryclass=InventoryClass.id", "false");
            // InventoryPrice depends on two aliases and matches on both inventory and unit, the
            // same condition GetReportSql writes by hand.
            FieldsAndLeftTablesMappingInfo["InventoryPrice"] = Ufida.T.BAP.Util.ReportSqlBuilder.GetLeftTableMapping("AA_InventoryPrice", "Left join", "Inventory,SaleDeliveryDetailDTO", "(InventoryPrice.idinventory = SaleDeliveryDetailDTO.idinventory and Inventory.idunit=InventoryPrice.idunit)", "false");
            // The per-organ price row is matched by inventory and by the header's marketing organ.
            FieldsAndLeftTablesMappingInfo["MarketingOrganInvPrice"] = Ufida.T.BAP.Util.ReportSqlBuilder.GetLeftTableMapping("st_marketingorganinvprice", "Left join", "Inventory,SaleDeliveryDTO", "(MarketingOrganInvPrice.idinventory=Inventory.ID and SaleDeliveryDTO.idMarketingOrgan = MarketingOrganInvPrice.idMarketingOrgan)", "false");
            FieldsAndLeftTablesMappingInfo["Baseunit"] = Ufida.T.BAP.Util.ReportSqlBuilder.GetLeftTableMapping("AA_Unit", "Inner join", "SaleDeliveryDetailDTO", "SaleDeliveryDetailDTO.idbaseunit=Baseunit.id", "false");
            FieldsAndLeftTablesMappingInfo["Brand"] = Ufida.T.BAP.Util.ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem", " Left join ", "Inventory", "Inventory.productInfo=Brand.id", "false");
            // ProjectClass depends on the Project alias, so it resolves only through the project
            // join chosen above.
            FieldsAndLeftTablesMappingInfo["ProjectClass"] = Ufida.T.BAP.Util.ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass", " Left join ", "Project", "Project.idclass=ProjectClass.id", "false");
            FieldsAndLeftTablesMappingInfo["MarketingOrgan"] = Ufida.T.BAP.Util.ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan", "Left join", "SaleDeliveryDTO", "SaleDeliveryDTO.idmarketingOrgan=MarketingOrgan.id", "false");
            // Member is joined from the header's idMember; GetReportSql also adds this join by
            // hand for RE_Retail when needed.
            FieldsAndLeftTablesMappingInfo["Member"] = Ufida.T.BAP.Util.ReportSqlBuilder.GetLeftTableMapping("AA_DR_Member", "Left join", "SaleDeliveryDTO", "SaleDeliveryDTO.idMember=Member.id", "false");

            return FieldsAndLeftTablesMappingInfo;
        }
    }
}
