/*
 * Builds the sales ranking report as SQL Server text over sales delivery lines, or over sales
 * invoice lines when IsDeliveryInvoice is set; both modes are read through the aliases
 * SaleDelivery and SaleDeliveryDetailDTO. InitReportSqlContext must run first, because it fills
 * the shared sqlContext field with the join mapping, computed fields, hidden total columns and
 * data-permission mapping that the other methods read. GetReportSql first runs a query that totals
 * the top-N ranked rows. It then inlines those totals as constants into a second ranked query and
 * stores that query's rows in a work table. UPDATE statements fill the profit and share columns,
 * and the rows are copied with a row number into the context's temp table. The private helpers
 * walk the report's column tree and turn each column into select, join and group-by text, using
 * the alias dictionaries built here.
 */
using Ufida.T.AA.DTO;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Execution;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.Util;
using Ufida.T.EAP.BusinessApplication;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DTOPersister;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.ReportModel;
using Ufida.T.Enums;
using Ufida.T.SCM.Base;
using Ufida.T.SM.DTO;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// 销售订单排行报表服务
    /// </summary>
    public class SaleOrderRankRpt : ExecutionReportTemplateBase
    {
        /// <summary>
        /// 是否发货应收
        /// </summary>
        private bool IsDeliveryInvoice = SASqlHelper.IsInvoiceAccount();

        /// <summary>
        /// The report data is produced as a side effect, not as the returned text. Options are read
        /// from the search plan, and a totals query over the top-N ranked rows is run. Its sums are
        /// inlined into the row query, and the rows end up in the table named by DbTempTableName.
        /// Needs the sqlContext set by InitReportSqlContext; every cast to ReportSqlContext relies
        /// on that context's type.
        /// </summary>
        protected override string GetReportSql(Ufida.T.BAP.BusinessApplication.Report.ReportSqlResult sqlResult)
        {
            #region  替换客户in其它中心 条件

            // 由于启用客商资料参照其它中心，需动态替换客户条件
            string owhereSql = "";

            // 启用客户参照其它中心
            if (SASqlHelper.GetCustomerCentreArgu(sqlContext))
            {
                // With the customer-centre option on, the condition is built from the delivery
                // date, the customer column and the partnerID query value. It is later used as the
                // row filter instead of sqlResult.WhereSql.
                owhereSql = SASqlHelper.GetCustomerCentreWhere("SaleDelivery.voucherdate", "SaleDelivery.idcustomer", ((ReportSqlContext)sqlContext).QueryString["partnerID"]);
                if (IsDeliveryInvoice)
                {
                    // In invoice mode the prefix becomes SaleInvoice.; after assembly every
                    // SaleInvoice. prefix is rewritten back to SaleDelivery., which in that mode
                    // is the alias of SA_SaleInvoice.
                    owhereSql = owhereSql.Replace("SaleDelivery.", "SaleInvoice.");
                }
            }

            #endregion

            // Typed zero literals are the default totals. They stay in the second query unless the
            // totals query returns a non-null sum for that column.
            string allDiscountAmount = "CAST(0.00 as numeric(28,8))"; // 总金额
            string allTaxAmount = "CAST(0.00 as numeric(28,8))";      // 总销售收入
            string allCostAmount = "CAST(0.00 as numeric(28,8))";     // 总成本

            // 左连接语句
            StringBuilder allNeededLeftTables = new StringBuilder();
            // 查询语句
            StringBuilder allNeededFieldsLine = new StringBuilder();
            // 分组语句
            StringBuilder groupBySqlLine = new StringBuilder();

            // 是否多市场
            bool isMulti = MetaDataProcessor.GetProperty("APP", "IsMultiMarketing") == "1"
                           || MetaDataProcessor.GetProperty("APP", "APP_Lanmeria_Franchise") == "1";

            // Only Cost, Num, orderSql and IsLaborCost from this dictionary drive the SQL
            // assembled below.
            Dictionary<string, string> option = new Dictionary<string, string>();

            option["isGrather"] = ((ReportSqlContext)sqlContext).ReportType == ReportType.HierarchicalReport ? "1" : "0";

            string strCost = string.Empty;  // 立场
            string strXNum = string.Empty;  // 排行行数

            // A missing Cost item defaults to "01", which selects invSCost below. A missing XNum
            // defaults to "10", so the ranking keeps ten rows unless the plan gives another count.
            strCost = ((ReportSqlContext)sqlContext).SearchPlanItems["Cost"] == null ? "01" : ((ReportSqlContext)sqlContext).SearchPlanItems["Cost"].BeginValue;
            strXNum = ((ReportSqlContext)sqlContext).SearchPlanItems["XNum"] == null ? "10" : ((ReportSqlContext)sqlContext).SearchPlanItems["XNum"].BeginValue;

            // 客户销售额排行报表中的minLevelNum 等变量都为SearchAndGroupOptions 提供值
            if (((ReportSqlContext)sqlContext).GroupColInfoCollection.IsExistMutiLevelGroup("districtID"))
                option["isDistrictGroupLevelNum"] = ((ReportSqlContext)sqlContext).GroupColInfoCollection.GetMutiLevelGroupInfo("districtID").MutiGroupLevel.ToString();

            // Each multi-level grouping present records its level count as text; for example, a
            // partner-class grouping two levels deep stores "2".
            if (((ReportSqlContext)sqlContext).GroupColInfoCollection.IsExistMutiLevelGroup("partnerClassID"))
                option["isPartnerClassGroupLevelNum"] = ((ReportSqlContext)sqlContext).GroupColInfoCollection.GetMutiLevelGroupInfo("partnerClassID").MutiGroupLevel.ToString();

            if (((ReportSqlContext)sqlContext).GroupColInfoCollection.IsExistMutiLevelGroup("departmentID"))
                option["isDepartmentGroupLevelNum"] = ((ReportSqlContext)sqlContext).GroupColInfoCollection.GetMutiLevelGroupInfo("departmentID").MutiGroupLevel.ToString();

            if (((ReportSqlContext)sqlContext).GroupColInfoCollection.IsExistMutiLevelGroup("inventoryClassID"))
                option["isInventoryClassGroupLevelNum"] = ((ReportSqlContext)sqlContext).GroupColInfoCollection.GetMutiLevelGroupInfo("inventoryClassID").MutiGroupLevel.ToString();

            if (((ReportSqlContext)sqlContext).GroupColInfoCollection.IsExistMutiLevelGroup("saleDepartmentID"))
                option["isSaleDepartmentGroupLevelNum"] = ((ReportSqlContext)sqlContext).GroupColInfoCollection.GetMutiLevelGroupInfo("saleDepartmentID").MutiGroupLevel.ToString();

            // IsLaborCost defaults to "0". returnInventoryFilter answers that value with the
            // neutral " and 1=1 ".
            option["IsLaborCost"] = ((ReportSqlContext)sqlContext).SearchPlanItems["IsLaborCost"] == null ? "0" : ((ReportSqlContext)sqlContext).SearchPlanItems["IsLaborCost"].BeginValue;

            // 根据立场取Inventory表中相应字段
            if (strCost == "01")
                option["Cost"] = "invSCost";
            else if (strCost == "02")
                option["Cost"] = "latestCost";
            else if (strCost == "03")
                option["Cost"] = "avagCost";
            else
                option["Cost"] = "invSCost";

            // 排行行数
            option["Num"] = " ";
            int topNum;
            // Num starts as a single space rather than empty text. A missing, empty or non-numeric
            // XNum therefore adds no TOP clause, while the Length and IsNullOrEmpty tests on Num
            // below still pass. Example: XNum "20" gives " top 20"; XNum "abc" leaves " ".
            if (strXNum.Length != 0 && int.TryParse(strXNum, out topNum))
                option["Num"] = " top " + topNum;

            // orderSql holds the base ORDER BY text. In this method it only decides which source
            // supplies GROUP BY, not how the rows are sorted.
            option["orderSql"] = sqlResult.OrderBySql;

            // 重新构建排序
            string tempGroupBySql = "";
            // The sort applied to the ranked rows is rebuilt from the context's sort dictionary,
            // where each key is a column and each value its direction.
            DictionaryWithInsert<string, string> dictSortColumn = ((ReportSqlContext)sqlContext).SortColumnDict;
            List<string> sortItems = new List<string>();
            foreach (var item in dictSortColumn)
            {
                // Pairs failing IsSortItem are dropped. Example: {taxAmount: desc, Inventory.name:
                // ""} gives " order by taxAmount desc,Inventory.name ", where the empty direction
                // leaves a trailing space.
                if (IsSortItem(item.Key, item.Value))
                    sortItems.Add(item.Key + " " + item.Value);
            }
            if (sortItems.Count > 0)
                tempGroupBySql = " order by " + string.Join(",", sortItems.ToArray());

            // Keyed by join alias. The tests below look for SaleDelivery and SA_SaleInvoice in it
            // so that the header table is not joined a second time.
            Dictionary<string, string> leftTables = ((ReportSqlContext)sqlContext).CurrentLeftTablesCollection;

            // For tree-style reports the column tree is walked again to rebuild select, join and
            // group-by text. groupBySqlLine is the builder this method reads afterwards. When it
            // has text, the aggregate marker becomes sum, and when orderSql has a BY clause it
            // also decides whether GROUP BY is emitted.
            if (((ReportSqlContext)sqlContext).ReportType == ReportType.HierarchicalReport
                && option["Num"].Length != 0)
            {
                //层级树形展开时不需要这么多左连字段
                GetSaleOrderRankRptSelectSqlAndLeftJoinSql(((ReportSqlContext)sqlContext).SpecialFields, new List<string>(), new List<string>(), allNeededLeftTables, allNeededFieldsLine, groupBySqlLine);
            }

            StringBuilder sbSql = new StringBuilder();

            //非常重要的代码，不可以删
            string allTaxAmount1 = "null"; string allDiscountAmount1 = "null"; string allCostAmount1 = "null";

            // All three total columns must be in SelectSql, because the totals query sums them and
            // the row query renames them. Each one missing is appended as "name as name".
            if (!sqlResult.SelectSql.Contains("allDiscountAmount"))
            {
                sqlResult.SelectSql += ",allDiscountAmount as allDiscountAmount ";
            }
            if (!sqlResult.SelectSql.Contains("allTaxAmount"))
            {
                sqlResult.SelectSql += ",allTaxAmount as allTaxAmount ";
            }
            if (!sqlResult.SelectSql.Contains("allCostAmount"))
            {
                sqlResult.SelectSql += ",allCostAmount as allCostAmount ";
            }

            // After the appends above, each of these tests holds. The outer totals query therefore
            // sums all three columns.
            if (sqlResult.SelectSql.Contains("allDiscountAmount")) allDiscountAmount1 = "Sum(allDiscountAmount)";
            if (sqlResult.SelectSql.Contains("allTaxAmount")) allTaxAmount1 = "Sum(allTaxAmount)";
            if (sqlResult.SelectSql.Contains("allCostAmount")) allCostAmount1 = "Sum(allCostAmount)";

            // Opens the totals query: an outer SELECT summing the three totals over a derived
            // table. Its inner SELECT starts with the {Num} marker, which becomes " top N" once
            // the statement is complete.
            sbSql = sbSql.Append(@"
            select {0} as allDiscountAmount,
                   {1} as allTaxAmount,
                   {2} as allCostAmount 
            from
            (
                    select {Num}".Replace("{0}", allDiscountAmount1).Replace("{1}", allTaxAmount1).Replace("{2}", allCostAmount1));

            string fieds = "";
            // Turns the total columns into per-line expressions for the inner query. Tax and
            // discount amounts come from the detail line, and cost is the chosen Inventory cost
            // column ({flag}) times base quantity. With Cost "02", allCostAmount reads
            // {sum}(((Inventory.latestCost)*SaleDeliveryDetailDTO.baseQuantity)) once {flag} is
            // filled in.
            fieds = sqlResult.SelectSql.
                Replace("allTaxAmount as allTaxAmount", "{sum}(SaleDeliveryDetailDTO.taxAmount) allTaxAmount").
                Replace("allDiscountAmount as allDiscountAmount", "{sum}(SaleDeliveryDetailDTO.discountAmount) allDiscountAmount")
                .Replace("allCostAmount as allCostAmount", "{sum}(((Inventory.{flag})*SaleDeliveryDetailDTO.baseQuantity)) allCostAmount");
            // {sum} becomes sum when either this method's group builder or the base GroupBySql has
            // text, so the totals aggregate per group. Otherwise it is removed and each detail
            // line keeps its own amount, for example "(SaleDeliveryDetailDTO.taxAmount)
            // allTaxAmount".
            if (!String.IsNullOrEmpty(groupBySqlLine.ToString()) || !String.IsNullOrEmpty(sqlResult.GroupBySql))
                fieds = fieds.Replace("{sum}", "sum");
            else
                fieds = fieds.Replace("{sum}", "");

            sbSql.Append(fieds);
            // JoinSql supplies FROM and the base joins. The header and Inventory joins below are
            // added only when that text or the join collection lacks them.
            sbSql.Append(sqlResult.JoinSql);
            // In invoice mode the invoice header is joined under the SaleDelivery alias, so every
            // later SaleDelivery column reads SA_SaleInvoice.
            if (IsDeliveryInvoice && !leftTables.ContainsKey("SA_SaleInvoice") && !leftTables.ContainsKey("SaleDelivery"))
            {
                sbSql.Append(" left join SA_SaleInvoice as SaleDelivery on SaleDeliveryDetailDTO.idSaleInvoiceDTO=SaleDelivery.id ");
            }
            // In delivery mode the delivery header is inner-joined when the join collection has no
            // SaleDelivery entry. Detail lines without a header therefore drop out.
            if (!IsDeliveryInvoice && !leftTables.ContainsKey("SaleDelivery"))
            {
                sbSql.Append(" inner join   SA_SaleDelivery  as SaleDelivery on SaleDeliveryDetailDTO.idSaleDeliveryDTO=SaleDelivery.id ");
            }

            // 启用客户参照其它中心查看权限
            if (SASqlHelper.GetCustomerCentreArgu(sqlContext) && !IsDeliveryInvoice && leftTables.ContainsKey("SaleDelivery") && !sqlResult.JoinSql.ToLower().Contains("saledelivery.id"))
            {
                // With the customer-centre option, the customer condition reads SaleDelivery
                // columns. The header is joined here when the collection lists it but JoinSql has
                // no saledelivery.id text, compared without regard to case.
                sbSql.Append(" inner join   SA_SaleDelivery  as SaleDelivery on SaleDeliveryDetailDTO.idSaleDeliveryDTO=SaleDelivery.id ");
            }

            // 取成本金额
            if (!sqlResult.JoinSql.Contains("SaleDeliveryDetailDTO.idinventory=Inventory.id") &&
                sbSql.ToString().ToLower().Contains("costamount"))
            {
                // Inventory is joined for the cost expression unless JoinSql already holds this
                // exact join text. The statement already contains allCostAmount by now, so the
                // costamount test always holds and the JoinSql test alone decides.
                sbSql.Append(" left join AA_Inventory Inventory on SaleDeliveryDetailDTO.idinventory=Inventory.id ");
            }
            // 取多市场存货价
            if (isMulti)
            {
                // With multi-market pricing, per-organisation prices are joined on the header's
                // marketing organisation and the line's inventory. After assembly,
                // Inventory.latestCost and Inventory.avagCost are redirected to this table, while
                // invSCost stays on Inventory.
                sbSql.AppendLine("LEFT JOIN st_marketingorganinvprice on st_marketingorganinvprice.idMarketingOrgan=SaleDelivery.idMarketingOrgan and st_marketingorganinvprice.idinventory=SaleDeliveryDetailDTO.idinventory");
            }

            if (!SASqlHelper.GetCustomerCentreArgu(sqlContext))
            {
                owhereSql = sqlResult.WhereSql;
                // Without the customer-centre option, the base WHERE text is used after
                // GetChildMarketingOrganSql applies the header's marketing-organisation column and
                // the search plan. With the option on, the condition built at the start is used
                // instead.
                owhereSql = SASqlHelper.GetChildMarketingOrganSql("SaleDelivery.IdmarketingOrgan", owhereSql, ((ReportSqlContext)sqlContext).SearchPlanInfo);
            }
            //是否含零售客户
            if (((ReportSqlContext)sqlContext).SearchPlanItems["ContainRetailCustomer"] != null && !"1".Equals(((ReportSqlContext)sqlContext).SearchPlanItems["ContainRetailCustomer"]
                .BeginValue))
                owhereSql = owhereSql + @" AND ( not exists  (select id from aa_partner where SellCustomer=1 and SaleDelivery.idcustomer = aa_partner.id) )";

            // The WHERE text, the goods/service filter and the data-permission text are
            // concatenated as they are, so each later piece must begin with its own AND. If
            // ContainRetailCustomer is present with any value but "1", customers flagged
            // SellCustomer=1 have already been excluded above.
            sbSql.Append(
                    owhereSql + returnInventoryFilter(option["IsLaborCost"], "SaleDeliveryDetailDTO")
                    + sqlResult.DataAuthSql
                );
            // Num is never empty here, so grouping is always considered. If orderSql has text
            // after " by ", GROUP BY is emitted only when the tree walk produced group columns;
            // otherwise it is emitted whenever GroupBySql has text. Example: " order by taxAmount"
            // yields " taxAmount". Without " by ", IndexOf gives -1 and the text from position 2
            // is tested.
            if (option["Num"].Length != 0)
            {
                if (!string.IsNullOrEmpty(option["orderSql"]) && !string.IsNullOrEmpty(option["orderSql"].Substring(option["orderSql"].ToLower().IndexOf(" by ") + 3)))
                {
                    if (!String.IsNullOrEmpty(groupBySqlLine.ToString()))
                    {
                        //去掉自定义字段
                        var tempGroupBySql1 = sqlResult.GroupBySql.Replace(",allTaxAmount,allDiscountAmount,allCostAmount", "");
                        // The three total columns are removed from the group list, first as one
                        // block and then one by one, because in this query they are aggregates
                        // rather than group keys. Example: "a,b,allTaxAmount,allCostAmount"
                        // becomes "a,b".
                        tempGroupBySql1 = tempGroupBySql1.Replace(",allTaxAmount", "").Replace(",allDiscountAmount", "").Replace(",allCostAmount", "");
                        sbSql.Append(" group by " + tempGroupBySql1);
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(sqlResult.GroupBySql))
                    {
                        //去掉自定义字段
                        var tempGroupBySql1 = sqlResult.GroupBySql.Replace(",allTaxAmount,allDiscountAmount,allCostAmount", ""); ;
                        tempGroupBySql1 = tempGroupBySql1.Replace(",allTaxAmount", "").Replace(",allDiscountAmount", "").Replace(",allCostAmount", "");
                        // Same removal as in the branch above, applied when orderSql has no BY
                        // clause and the base GroupBySql has text.
                        sbSql.Append(" group by " + tempGroupBySql1);
                    }
                }
            }
            // The sort is lowercased, and each amount name is redirected to its all-prefixed
            // column, which in this inner query holds the per-group sum. Example: " order by
            // taxAmount desc" becomes " order by alltaxamount desc". TOP N then keeps the rows the
            // second query ranks by taxAmount, and the outer SUM totals only those rows.
            var temptempGroupBySql = tempGroupBySql.ToLower();
            temptempGroupBySql = temptempGroupBySql.Replace("taxamount", "alltaxamount")
                                                    .Replace("discountamount", "allDiscountAmount")
                                                    .Replace("costamount", "allCostAmount");
            sbSql.Append(" " + temptempGroupBySql + " ) t ");
            // Markers are filled only after the whole statement exists, so the ones arriving
            // through SelectSql, JoinSql and special-field expressions are all replaced. {flag}
            // takes the cost column chosen from Cost, and {Num} takes the TOP clause.
            sbSql.Replace("{flag}", option["Cost"]);
            sbSql.Replace("{Num}", option["Num"]);
            // 多市场存货价
            if (isMulti) sbSql.Replace("Inventory.latestCost", "st_marketingorganinvprice.latestCost").Replace("Inventory.avagCost", "st_marketingorganinvprice.avagCost");
            // Extension-view names for the header and customer aliases are put back to their base
            // tables in this totals query.
            sbSql.Replace("SA_SaleDelivery_ext as SaleDelivery", "SA_SaleDelivery as SaleDelivery").Replace("AA_Partner_Ext as SaleDelivery_Customer", "AA_Partner as SaleDelivery_Customer");
            if (IsDeliveryInvoice)
            {
                // In invoice mode every SaleInvoice. and SaleInvoice_b. prefix, including those
                // set on the customer-centre condition, is rewritten to the SaleDelivery and
                // SaleDeliveryDetailDTO aliases, which name the invoice tables here.
                sbSql.Replace("SaleInvoice.", "SaleDelivery.").Replace("SaleInvoice_b.", "SaleDeliveryDetailDTO.");
            }
            DBSession dbSession = DBSessionFactory.getUserCtrlTranSession();
            // Runs the totals query. It returns one row of three sums, with DBNull in any column
            // where no rows matched.
            DataTable dtAmount = dbSession.findDataTable(sbSql.ToString());
            if (dtAmount.Rows.Count > 0)
            {
                // Each non-null sum is read as decimal and written as a two-decimal literal; for
                // example, 12345.678 becomes "12345.68". A null sum keeps the typed zero literal.
                if (!(dtAmount.Rows[0].ItemArray[0] is DBNull))
                {
                    decimal dAllDiscountAmount = (decimal)dtAmount.Rows[0].ItemArray[0];
                    allDiscountAmount = dAllDiscountAmount.ToString("0.00");
                }
                if (!(dtAmount.Rows[0].ItemArray[1] is DBNull))
                {
                    decimal dAllTaxAmount = (decimal)dtAmount.Rows[0].ItemArray[1];
                    allTaxAmount = dAllTaxAmount.ToString("0.00");
                }
                if (!(dtAmount.Rows[0].ItemArray[2] is DBNull))
                {
                    decimal dAllCostAmount = (decimal)dtAmount.Rows[0].ItemArray[2];
                    allCostAmount = dAllCostAmount.ToString("0.00");
                }
            }
            // The second pass builds the ranked row query. The totals come first as constant
            // columns, so every stored row carries the same totals for the percentage updates
            // below.
            sbSql = new StringBuilder();
            sbSql.Append(" SELECT {Num} ");
            sbSql.Append(allDiscountAmount.ToString() + " as allDiscountAmount,");
            sbSql.Append(allTaxAmount.ToString() + " as allTaxAmount,");
            sbSql.Append(allCostAmount.ToString() + " as allCostAmount,");
            sbSql.Append(sqlResult.SelectSql);
            // Where SelectSql has costAmount as costAmount, it is read from the detail table's own
            // column. The total columns carried by SelectSql are renamed to constants #a, #b and
            // #c, so the names allDiscountAmount, allTaxAmount and allCostAmount come only from
            // the inlined totals.
            sbSql.Replace("costAmount as costAmount", "SaleDeliveryDetailDTO.costAmount as costAmount")
                .Replace("allDiscountAmount as allDiscountAmount", "1 as #a")
                .Replace("allTaxAmount as allTaxAmount", "1 as #b")
                .Replace("allCostAmount as allCostAmount", "1 as #c");
            // The header, customer-centre, Inventory and multi-market joins below repeat those of
            // the totals query under the same conditions, so both queries cover the same rows.
            sbSql.Append(sqlResult.JoinSql);
            if (IsDeliveryInvoice && !leftTables.ContainsKey("SA_SaleInvoice") && !leftTables.ContainsKey("SaleDelivery"))
            {
                sbSql.Append(" left join SA_SaleInvoice as SaleDelivery on SaleDeliveryDetailDTO.idSaleInvoiceDTO=SaleDelivery.id ");
            }
            if (!IsDeliveryInvoice && !leftTables.ContainsKey("SaleDelivery"))
            {
                sbSql.Append(" inner join   SA_SaleDelivery  as SaleDelivery on SaleDeliveryDetailDTO.idSaleDeliveryDTO=SaleDelivery.id ");
            }

            // 启用客户参照其它中心查看权限
            if (SASqlHelper.GetCustomerCentreArgu(sqlContext) && !IsDeliveryInvoice && leftTables.ContainsKey("SaleDelivery") && !sqlResult.JoinSql.ToLower().Contains("saledelivery.id"))
            {
                sbSql.Append(" inner join   SA_SaleDelivery  as SaleDelivery on SaleDeliveryDetailDTO.idSaleDeliveryDTO=SaleDelivery.id ");
            }

            // 取成本金额
            if (!sqlResult.JoinSql.Contains("SaleDeliveryDetailDTO.idinventory=Inventory.id") &&
                sbSql.ToString().ToLower().Contains("costamount"))
            {
                sbSql.Append(" left join AA_Inventory Inventory on SaleDeliveryDetailDTO.idinventory=Inventory.id ");
            }
            if (isMulti)
            {
                sbSql.AppendLine("LEFT JOIN st_marketingorganinvprice on st_marketingorganinvprice.idMarketingOrgan=SaleDelivery.idMarketingOrgan and st_marketingorganinvprice.idinventory=SaleDeliveryDetailDTO.idinventory");
            }

            // Reuses owhereSql with the same goods/service filter and data-permission text as the
            // totals query.
            sbSql.Append(owhereSql + returnInventoryFilter(option["IsLaborCost"], "SaleDeliveryDetailDTO") + sqlResult.DataAuthSql);

            // IsNullOrEmpty is false for the single-space default, so this repeats the GROUP BY
            // choice made for the totals query.
            if (!String.IsNullOrEmpty(option["Num"]))
            {
                if (!string.IsNullOrEmpty(option["orderSql"]) && !string.IsNullOrEmpty(option["orderSql"].Substring(option["orderSql"].ToLower().IndexOf(" by ") + 3)))
                {
                    if (!String.IsNullOrEmpty(groupBySqlLine.ToString()))
                    {
                        //去掉自定义字段
                        var tempGroupBySql1 = sqlResult.GroupBySql.Replace(",allTaxAmount,allDiscountAmount,allCostAmount", "");
                        tempGroupBySql1 = tempGroupBySql1.Replace(",allTaxAmount", "").Replace(",allDiscountAmount", "").Replace(",allCostAmount", "");
                        sbSql.Append(" group by " + tempGroupBySql1);
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(sqlResult.GroupBySql))
                    {
                        //去掉自定义字段
                        var tempGroupBySql1 = sqlResult.GroupBySql.Replace(",allTaxAmount,allDiscountAmount,allCostAmount", "");
                        tempGroupBySql1 = tempGroupBySql1.Replace(",allTaxAmount", "").Replace(",allDiscountAmount", "").Replace(",allCostAmount", "");
                        sbSql.Append(" group by " + tempGroupBySql1);
                    }
                }
            }

            // These rewrites mirror those applied to the totals query. Without them, the {flag}
            // and {Num} markers and the extension-view names would reach the server as literal
            // text.
            sbSql.Replace("{flag}", option["Cost"]);
            sbSql.Replace("{Num}", option["Num"]);
            // 多市场取存货价
            if (isMulti) sbSql.Replace("Inventory.latestCost", "st_marketingorganinvprice.latestCost").Replace("Inventory.avagCost", "st_marketingorganinvprice.avagCost");
            sbSql.Replace("SA_SaleDelivery_ext as SaleDelivery", "SA_SaleDelivery as SaleDelivery")
                .Replace("AA_Partner_Ext as SaleDelivery_Customer", "AA_Partner as SaleDelivery_Customer");
            if (IsDeliveryInvoice)
            {
                sbSql.Replace("SaleInvoice.", "SaleDelivery.").Replace("SaleInvoice_b.", "SaleDeliveryDetailDTO.");
            }
            // The work-table name is the context's temp table name prefixed with TEMP_0_SA_. Both
            // tables are dropped first if they exist as user tables, because SELECT INTO fails
            // when its target already exists.
            string sTempTableName = "TEMP_0_SA_" + ((ReportSqlContext)sqlContext).DbTempTableName;
            DBSession dbs = DBSessionFactory.getUserCtrlTranSession();
            dbs.execute(" if exists (select name from sysobjects"
                  + " where id = object_id(N'" + sTempTableName + "')"
                  + " and OBJECTPROPERTY(id, N'IsUserTable') = 1)"
                  + " drop table " + sTempTableName);
            // Every statement takes its own session from getUserCtrlTranSession. The two drops
            // must run before the SELECT INTO statements below.
            dbs = DBSessionFactory.getUserCtrlTranSession();
            dbs.execute(" if exists (select name from sysobjects"
                  + " where id = object_id(N'" + ((ReportSqlContext)sqlContext).DbTempTableName + "')"
                  + " and OBJECTPROPERTY(id, N'IsUserTable') = 1)"
                  + " drop table " + ((ReportSqlContext)sqlContext).DbTempTableName);
            DBSession dbSession1 = DBSessionFactory.getUserCtrlTranSession();
            // The sort from the sort dictionary is appended here as built, without the renaming
            // used in the totals query, so rows are ranked by the displayed columns. SELECT INTO
            // creates the work table from the derived table's result.
            dbSession1.execute(" select * into " + sTempTableName + " from (" + sbSql.ToString() + tempGroupBySql + ") temptable ");
            // The profit and share columns come from zero expressions registered in
            // InitReportSqlContext, so they are filled by UPDATE once the sums are stored. Each
            // update runs only when its column name followed by a comma, and costAmount followed
            // by a comma, both appear in SelectSql. Example: discountAmount 200 and CostAmount 150
            // give grossprofit 50.
            if (sqlResult.SelectSql.Contains("grossProfit,") && sqlResult.SelectSql.Contains("costAmount,"))
            {
                dbs = DBSessionFactory.getUserCtrlTranSession();
                dbs.execute(" Update " + sTempTableName + " set grossprofit= (ISNULL(discountAmount,0)-ISNULL(CostAmount,0))");
            }
            if (sqlResult.SelectSql.Contains("grossProfitRate,") && sqlResult.SelectSql.Contains("costAmount,"))
            {
                dbs = DBSessionFactory.getUserCtrlTranSession();
                // Gross profit rate is (discount - cost) / discount, and 0 when the discount
                // amount is within 0.0000001 of zero, which avoids dividing by zero. Example: 200
                // and 150 give 0.25.
                dbs.execute(" Update " + sTempTableName + " set grossprofitRate=(case when abs(ISNULL(discountAmount,0.00))<0.0000001 then 0.00 else (ISNULL(discountAmount,0)-ISNULL(CostAmount,0))/discountAmount end)");
            }
            if (sqlResult.SelectSql.Contains("grossProfitPercent,") && sqlResult.SelectSql.Contains("costAmount,"))
            {
                dbs = DBSessionFactory.getUserCtrlTranSession();
                // Profit share divides the row's profit by the total profit taken from the inlined
                // totals. Example: row 200 - 150 = 50 and totals 1000 - 600 = 400 give 0.125. A
                // total profit within 0.0000001 of zero gives 0.
                dbs.execute(" Update " + sTempTableName + " set grossprofitPercent=(case when abs(ISNULL(allDiscountAmount,0.00)-ISNULL(allCostAmount,0.00))<0.0000001 then 0.00 else ((ISNULL(discountAmount,0)-ISNULL(CostAmount,0)))/(ISNULL(allDiscountAmount,0.00)-ISNULL(allCostAmount,0.00)) end)");
            }
            if (sqlResult.SelectSql.Contains("saleIncomePercent"))
            {
                dbs = DBSessionFactory.getUserCtrlTranSession();
                // Sales-income share is taxAmount over allTaxAmount; for example, 300 of 1200
                // gives 0.25, and a near-zero total gives 0. Unlike the profit updates, this one
                // does not need costAmount in the select.
                dbs.execute(" Update " + sTempTableName + " set saleIncomePercent=(case when abs(ISNULL(allTaxAmount,0.00))<0.0000001 then 0.00 else taxAmount/allTaxAmount end)");
            }

            dbs = DBSessionFactory.getUserCtrlTranSession();
            // Copies the work table into the context's temp table with a rowIndex identity
            // starting at 1 and stepping by 1. The work table remains until the next call drops it
            // under the same name.
            dbs.execute(" select rowIndex=Identity(int,1,1),* into " + ((ReportSqlContext)sqlContext).DbTempTableName + " from " + sTempTableName + " ");

            // 用于查询时保存位置
            return " select 1 ";
        }



        /// <summary>
        /// 修改建表语句，添加需要返回的额外的数据库列
        /// </summary>
        /// <param name="reportSql">用于建表的Sql语句</param>
        protected override void CreateDataBaseTableByReportSql(string reportSql)
        {
        }

        /// <summary>
        /// Must run before GetReportSql and getSearchAndGroupOptions. It builds the context from
        /// the query context, stores it in the inherited sqlContext field and adds this report's
        /// join mapping, computed fields, hidden total columns and data-permission mapping.
        /// </summary>
        protected override BAP.BusinessApplication.Report.ExecutionReportSqlContext InitReportSqlContext(Ufida.T.BAP.Base.Report.ReportQueryContext c)
        {
            sqlContext = new BAP.BusinessApplication.Report.ExecutionReportSqlContextBuilder(c).GenerateReportSqlContext();

            // Invoice mode maps the same aliases to the invoice tables, so SQL written against
            // SaleDelivery and SaleDeliveryDetailDTO runs in both modes. VoucherCode is hidden
            // only in delivery mode.
            if (IsDeliveryInvoice)
            {
                ((ReportSqlContext)sqlContext).FieldsAndLeftTablesMappingInfo = GetSA_SaleInvoiceLeftJoinDictionary();
            }
            else
            {
                ((ReportSqlContext)sqlContext).FieldsAndLeftTablesMappingInfo = GetSaleDeliveryLeftJoinDictionary();
                ((ReportSqlContext)sqlContext).NoShowFields.Add("VoucherCode");
            }

            //特殊字段添加
            ((ReportSqlContext)sqlContext).SpecialFields.Add("costAmount", "(Inventory.{flag})*SaleDeliveryDetailDTO.baseQuantity"); //成本金额
            ((ReportSqlContext)sqlContext).SpecialFields.Add("saleIncomePercent", "CAST(0.00 as numeric(28,8))"); //销售收入占比 
            ((ReportSqlContext)sqlContext).SpecialFields.Add("grossProfitPercent", "CAST(0.00 as numeric(28,8))"); //毛利占比
            ((ReportSqlContext)sqlContext).SpecialFields.Add("grossProfitRate", "CAST(0.00 as numeric(28,8))"); //毛利率
            ((ReportSqlContext)sqlContext).SpecialFields.Add("grossProfit", "CAST(0.00 as numeric(28,8))"); //毛利
            ((ReportSqlContext)sqlContext).SpecialFields.Add("averagePrice", "null"); //平均售价

            //设置noshow字段,总数
            ((ReportSqlContext)sqlContext).NoShowFields.Add("allTaxAmount");
            ((ReportSqlContext)sqlContext).NoShowFields.Add("allDiscountAmount");
            ((ReportSqlContext)sqlContext).NoShowFields.Add("allCostAmount");

            //权限过滤字段设置
            ((ReportSqlContext)sqlContext).DataAuthFieldMapping = GetDataAuthFieldMapping();
            // The costAmount expression registered above still holds {flag} until GetReportSql
            // fills in the chosen cost column. The four profit and share fields start as zero
            // constants that GetReportSql's updates overwrite.
            return (BAP.BusinessApplication.Report.ExecutionReportSqlContext)sqlContext;
        }

        /// <summary>
        /// 取得查询及分组选项
        /// </summary>
        /// <returns>选项数据字典</returns>
        public Dictionary<string, string> getSearchAndGroupOptions(object userId, Ufida.T.BAP.Base.ReportSearchType reportSearchType)
        {
            // Derives the same option values as GetReportSql, but reads them from SearchPlanInfo.
            // Here Num defaults to empty text rather than a space, and IsLaborCost and orderSql
            // are not included.
            Dictionary<string, string> option = new Dictionary<string, string>();
            if (((ReportSqlContext)sqlContext).ReportType == ReportType.HierarchicalReport)
                option["isGrather"] = "1";
            else
                option["isGrather"] = "0";
            string strCost = string.Empty;  // 立场
            string strXNum = string.Empty;  // 排行行数

            SearchPlanInfo queryConfig = ((ReportSqlContext)sqlContext).SearchPlanInfo;
            // Cost values "01", "02" and "03" map to invSCost, latestCost and avagCost. Any other
            // value, and a missing item, fall back to invSCost.
            strCost = queryConfig.SearchPlanItems["Cost"] == null ? "01" : queryConfig.SearchPlanItems["Cost"].BeginValue;
            strXNum = queryConfig.SearchPlanItems["XNum"] == null ? "10" : queryConfig.SearchPlanItems["XNum"].BeginValue;

            // Level counts are stored as text under fixed keys; for example, a district grouping
            // three levels deep gives isDistrictGroupLevelNum = "3".
            GroupColumnInfoCollection groupInfoCollection = ((ReportSqlContext)sqlContext).GroupColInfoCollection;

            // 客户销售额排行报表中的minLevelNum 等变量都为SearchAndGroupOptions 提供值
            if (groupInfoCollection.IsExistMutiLevelGroup("districtID"))
                option["isDistrictGroupLevelNum"] = groupInfoCollection.GetMutiLevelGroupInfo("districtID").MutiGroupLevel.ToString();

            if (groupInfoCollection.IsExistMutiLevelGroup("partnerClassID"))
                option["isPartnerClassGroupLevelNum"] = groupInfoCollection.GetMutiLevelGroupInfo("partnerClassID").MutiGroupLevel.ToString();

            if (groupInfoCollection.IsExistMutiLevelGroup("departmentID"))
                option["isDepartmentGroupLevelNum"] = groupInfoCollection.GetMutiLevelGroupInfo("departmentID").MutiGroupLevel.ToString();

            if (groupInfoCollection.IsExistMutiLevelGroup("inventoryClassID"))
                option["isInventoryClassGroupLevelNum"] = groupInfoCollection.GetMutiLevelGroupInfo("inventoryClassID").MutiGroupLevel.ToString();

            if (groupInfoCollection.IsExistMutiLevelGroup("saleDepartmentID"))
                option["isSaleDepartmentGroupLevelNum"] = groupInfoCollection.GetMutiLevelGroupInfo("saleDepartmentID").MutiGroupLevel.ToString();


            // 根据立场取Inventory表中相应字段
            if (strCost == "01")
                option["Cost"] = "invSCost";
            else if (strCost == "02")
                option["Cost"] = "latestCost";
            else if (strCost == "03")
                option["Cost"] = "avagCost";
            else
                option["Cost"] = "invSCost";

            // 排行行数
            option["Num"] = "";
            int topNum;
            // XNum "5" gives " top 5". A non-numeric XNum leaves Num as "".
            if (strXNum.Length != 0 && int.TryParse(strXNum, out topNum))
                option["Num"] = " top " + topNum;

            return option;
        }

        /// <summary>
        /// 判断排序列名及排序方向是否合法
        /// </summary>
        private static bool IsSortItem(string column, string direction)
        {
            // A column passes only if it is non-empty and made solely of word characters and dots,
            // such as "Inventory.code". The direction must be empty, or asc or desc in any case
            // after trimming. A key of "taxAmount desc" or a direction of "down" is rejected.
            return !string.IsNullOrEmpty(column)
                && Regex.IsMatch(column, @"^[\w.]+$")
                && (string.IsNullOrEmpty(direction) || Regex.IsMatch(direction.Trim(), "^(asc|desc)$", RegexOptions.IgnoreCase));
        }

        /// <summary>
        /// 取得发货单左连接数据字典
        /// </summary>
        /// <returns>字段-》相关联的左连接表映射数据字典</returns>
        protected Dictionary<string, Dictionary<string, string>> GetSaleDeliveryLeftJoinDictionary()
        {
            // Maps each join alias used in the SQL to a description that is read back through the
            // keys RealTable, RelationShip, RelationTable, RelationCondition and IsMainTable. In
            // each non-main entry the third argument names another alias here, forming chains that
            // end at SaleDeliveryDetailDTO, the one entry flagged "true". Example:
            // SaleDelivery_Customer_District leads to SaleDelivery_Customer, then SaleDelivery,
            // then SaleDeliveryDetailDTO.
            Dictionary<string, Dictionary<string, string>> result = new Dictionary<string, Dictionary<string, string>>();
            //发货单明细表
            result["SaleDeliveryDetailDTO"] = ReportSqlBuilder.GetLeftTableMapping("Sa_SaleDelivery_b", " from ", "", "", "true");
            //发货单表
            result["SaleDelivery"] = ReportSqlBuilder.GetLeftTableMapping("SA_SaleDelivery ", " inner join  ", "SaleDeliveryDetailDTO", "SaleDeliveryDetailDTO.idSaleDeliveryDTO=SaleDelivery.id", "false");
            //单据状态
            result["SaleDelivery_VoucherState"] = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join  ", "SaleDelivery", "SaleDelivery.voucherState=SaleDelivery_VoucherState.id", "false");
            //客户
            result["SaleDelivery_Customer"] = ReportSqlBuilder.GetLeftTableMapping("AA_Partner ", " left join  ", "SaleDelivery", "SaleDelivery.idcustomer=SaleDelivery_Customer.id", "false");
            //客户分类
            result["SaleDelivery_Customer_PartnerClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", " left join  ", "SaleDelivery_Customer", "SaleDelivery_Customer.idpartnerclass=SaleDelivery_Customer_PartnerClass.id", "false");
            //地域分类
            result["SaleDelivery_Customer_District"] = ReportSqlBuilder.GetLeftTableMapping("AA_District ", " left join  ", "SaleDelivery_Customer", "SaleDelivery_Customer.iddistrict=SaleDelivery_Customer_District.id", "false");
            //仓库
            result["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse ", " left join  ", "SaleDeliveryDetailDTO", "SaleDeliveryDetailDTO.idwarehouse=Warehouse.id", "false");
            //业务员部门
            result["SaleDelivery_Department"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department ", " left join  ", "SaleDelivery", "SaleDelivery.iddepartment=SaleDelivery_Department.id", "false");
            //业务员
            result["SaleDelivery_Clerk"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person ", " left join  ", "SaleDelivery", "SaleDelivery.idclerk=SaleDelivery_Clerk.id", "false");
            //客户业务员
            result["SaleDelivery_Customer_SaleMan"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person ", " left join  ", "SaleDelivery_Customer", "SaleDelivery_Customer.idSaleMan=SaleDelivery_Customer_SaleMan.id", "false");
            //客户业务员部门
            result["SaleDelivery_Customer_SaleDepartment"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department ", " left join  ", "SaleDelivery_Customer", "SaleDelivery_Customer.idSaleDepartment=SaleDelivery_Customer_SaleDepartment.id", "false");
            //存货
            result["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory ", " left join  ", "SaleDeliveryDetailDTO", "SaleDeliveryDetailDTO.idinventory=Inventory.id", "false");
            //存货分类 
            result["Inventory_InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass ", " left join  ", "Inventory", "Inventory.idinventoryclass=Inventory_InventoryClass.id", "false");
            //基本单位
            result["BaseUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", " left join  ", "SaleDeliveryDetailDTO", "SaleDeliveryDetailDTO.idbaseunit=BaseUnit.id", "false");
            //销售发票来源关系表
            result["SaleInvoiceSourceRelation"] = ReportSqlBuilder.GetLeftTableMapping("SA_SaleInvoiceSourceRelation", " left join  ", "SaleDeliveryDetailDTO", "SaleDeliveryDetailDTO.id=SaleInvoiceSourceRelation.sourceVoucherDetailId", "false");
            //营销组织
            result["SaleDelivery_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan", "left join", "SaleDelivery", "SaleDelivery.idmarketingOrgan=SaleDelivery_MarketingOrgan.id", "false");
            //客户类型
            result["CustomerType"] = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join ", "SaleDelivery_Customer", "SaleDelivery_Customer.CustomerType=CustomerType.id", "false");
            //结算客户
            result["SettleCustomer"] = ReportSqlBuilder.GetLeftTableMapping("AA_Partner ", "left join", "SaleDelivery", "SaleDelivery.idsettleCustomer=SettleCustomer.id", "False");
            // The settlement-customer class, department and salesperson entries chain through
            // SettleCustomer, not through the header. Their flag "False" or "false" reads the same
            // under bool.Parse and the lowercased comparisons.
            result["SettleCustomerClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", "left join", "SettleCustomer", "SettleCustomer.idpartnerclass=SettleCustomerClass.id", "False");
            result["SettleSaleDepartment"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department ", " left join ", "SettleCustomer", "SettleCustomer.idsaledepartment=SettleSaleDepartment.id", "false");
            result["SettleSaleMan"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person ", " left join ", "SettleCustomer", "SettleCustomer.idsaleman=SettleSaleMan.id", "false");
            //品牌 
            result["Brand"] = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join ", "Inventory", "Inventory.productInfo=Brand.id", "false");

            // 项目
            result["Project"] = ReportSqlBuilder.GetLeftTableMapping("AA_Project ", " left join ", "SaleDeliveryDetailDTO", "SaleDeliveryDetailDTO.idproject=Project.id", "false");
            // 项目分类
            result["Project_ProjectClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass ", " left join ", "Project", "Project.idclass=Project_ProjectClass.id", "false");

            // 客户会员
            result["Member"] = ReportSqlBuilder.GetLeftTableMapping("AA_DR_Member", "Left join", "SaleDelivery", "SaleDelivery.idMember=Member.id", "false");

            // Lookups use the default case-sensitive comparer, so the prefix before the dot in a
            // select expression must match a key exactly to find its join.
            return result;
        }


        /// <summary>
        /// 取得发货单开票流程左连接数据字典
        /// </summary>
        /// <returns>字段-》相关联的左连接表映射数据字典</returns>
        protected Dictionary<string, Dictionary<string, string>> GetSA_SaleInvoiceLeftJoinDictionary()
        {
            // Uses the same aliases as the delivery dictionary, pointed at SA_SaleInvoice and
            // Sa_SaleInvoice_b and joined on idSaleInvoiceDTO. It has no SaleInvoiceSourceRelation
            // entry, so fields on that alias are not selected in invoice mode.
            Dictionary<string, Dictionary<string, string>> result = new Dictionary<string, Dictionary<string, string>>();
            //发货单明细表
            result["SaleDeliveryDetailDTO"] = ReportSqlBuilder.GetLeftTableMapping("Sa_SaleInvoice_b", " from ", "", "", "true");
            //发货单表
            result["SaleDelivery"] = ReportSqlBuilder.GetLeftTableMapping("SA_SaleInvoice ", " inner join  ", "SaleDeliveryDetailDTO", "SaleDeliveryDetailDTO.idSaleInvoiceDTO=SaleDelivery.id", "false");
            //单据状态
            result["SaleDelivery_VoucherState"] = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join  ", "SaleDelivery", "SaleDelivery.voucherState=SaleDelivery_VoucherState.id", "false");
            //客户
            result["SaleDelivery_Customer"] = ReportSqlBuilder.GetLeftTableMapping("AA_Partner ", " left join  ", "SaleDelivery", "SaleDelivery.idcustomer=SaleDelivery_Customer.id", "false");
            //客户分类
            result["SaleDelivery_Customer_PartnerClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", " left join  ", "SaleDelivery_Customer", "SaleDelivery_Customer.idpartnerclass=SaleDelivery_Customer_PartnerClass.id", "false");
            //地域分类
            result["SaleDelivery_Customer_District"] = ReportSqlBuilder.GetLeftTableMapping("AA_District ", " left join  ", "SaleDelivery_Customer", "SaleDelivery_Customer.iddistrict=SaleDelivery_Customer_District.id", "false");
            //仓库
            result["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse ", " left join  ", "SaleDeliveryDetailDTO", "SaleDeliveryDetailDTO.idwarehouse=Warehouse.id", "false");
            //业务员部门
            result["SaleDelivery_Department"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department ", " left join  ", "SaleDelivery", "SaleDelivery.iddepartment=SaleDelivery_Department.id", "false");
            //业务员
            result["SaleDelivery_Clerk"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person ", " left join  ", "SaleDelivery", "SaleDelivery.idclerk=SaleDelivery_Clerk.id", "false");
            //客户业务员
            result["SaleDelivery_Customer_SaleMan"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person ", " left join  ", "SaleDelivery_Customer", "SaleDelivery_Customer.idSaleMan=SaleDelivery_Customer_SaleMan.id", "false");
            //客户业务员部门
            result["SaleDelivery_Customer_SaleDepartment"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department ", " left join  ", "SaleDelivery_Customer", "SaleDelivery_Customer.idSaleDepartment=SaleDelivery_Customer_SaleDepartment.id", "false");
            //存货
            result["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory ", " left join  ", "SaleDeliveryDetailDTO", "SaleDeliveryDetailDTO.idinventory=Inventory.id", "false");
            //存货分类 
            result["Inventory_InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass ", " left join  ", "Inventory", "Inventory.idinventoryclass=Inventory_InventoryClass.id", "false");
            //基本单位
            result["BaseUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", " left join  ", "SaleDeliveryDetailDTO", "SaleDeliveryDetailDTO.idbaseunit=BaseUnit.id", "false");
            //营销组织
            result["SaleDelivery_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan", "left join", "SaleDelivery", "SaleDelivery.idmarketingOrgan=SaleDelivery_MarketingOrgan.id", "false");
            //客户类型
            result["CustomerType"] = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join ", "SaleDelivery_Customer", "SaleDelivery_Customer.CustomerType=CustomerType.id", "false");
            //结算客户
            result["SettleCustomer"] = ReportSqlBuilder.GetLeftTableMapping("AA_Partner ", "left join", "SaleDelivery", "SaleDelivery.idsettleCustomer=SettleCustomer.id", "False");
            // As in the delivery dictionary, these settlement entries chain through
            // SettleCustomer.
            result["SettleCustomerClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", "left join", "SettleCustomer", "SettleCustomer.idpartnerclass=SettleCustomerClass.id", "False");
            result["SettleSaleDepartment"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department ", " left join ", "SettleCustomer", "SettleCustomer.idsaledepartment=SettleSaleDepartment.id", "false");
            result["SettleSaleMan"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person ", " left join ", "SettleCustomer", "SettleCustomer.idsaleman=SettleSaleMan.id", "false");
            //品牌 
            result["Brand"] = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join ", "Inventory", "Inventory.productInfo=Brand.id", "false");

            // 项目
            result["Project"] = ReportSqlBuilder.GetLeftTableMapping("AA_Project ", " left join ", "SaleDeliveryDetailDTO", "SaleDeliveryDetailDTO.idproject=Project.id", "false");
            // 项目分类
            result["Project_ProjectClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass ", " left join ", "Project", "Project.idclass=Project_ProjectClass.id", "false");
            // 客户会员
            result["Member"] = ReportSqlBuilder.GetLeftTableMapping("AA_DR_Member", "Left join", "SaleDelivery", "SaleDelivery.idMember=Member.id", "false");

            return result;
        }

        /// <summary>
        /// 取得字段和需要过滤的参照字段映射关系
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            // Maps each reference type used for data permissions to the column or columns it
            // filters. PartnerDTO lists two columns separated by a comma: customer and settlement
            // customer. The aliases are those of the join dictionaries, so in invoice mode the
            // same names read the invoice tables.
            var mapping = new Dictionary<string, string>();
            mapping["DepartmentDTO"] = "SaleDelivery.iddepartment";
            mapping["InventoryDTO"] = "SaleDeliveryDetailDTO.idinventory";
            mapping["PersonDTO"] = "SaleDelivery.idclerk";
            mapping["PartnerDTO"] = "SaleDelivery.idcustomer,SaleDelivery.idsettleCustomer";
            mapping["ProjectDTO"] = "SaleDeliveryDetailDTO.idproject";
            return mapping;
        }

        /// <summary>
        /// 取得销售订单排行表查询语句和左关联语句
        /// </summary>
        /// <param name="specialFields">特殊字段</param>
        /// <param name="needShowFields">需要显示的字段，因为会有一些必要的字段也许在报表中没有显示，如果去掉将会导致其他查询的失败</param>
        /// <param name="noShowFields">不需要显示的字段</param>
        /// <param name="fieldsSql">查询字段SQL</param>
        /// <param name="leftTablesSql">左关联SQL</param>
        /// <param name="groupBySql">分组SQL</param>
        private void GetSaleOrderRankRptSelectSqlAndLeftJoinSql(Dictionary<string, string> specialFields, IList<string> needShowFields, IList<string> noShowFields, StringBuilder fieldsSql, StringBuilder leftTablesSql, StringBuilder groupBySql)
        {
            //获得连接的字段名与左连接表的对应关系
            Dictionary<string, string> leftTables = new Dictionary<string, string>();
            //获得字段名与查询语句的对应关系
            Dictionary<string, string> selectFields = new Dictionary<string, string>();
            // levelNum starts at -1 and is shared by ref across the whole walk. A multi-level
            // group field sets it to its level count, and later fields whose alias was switched to
            // an extension view use it to emit their _lev columns. Fields reached earlier see -1
            // and emit none, so column order matters.
            int levelNum = -1;
            foreach (ReportTableColumnInfo tableInfo in ((ReportSqlContext)sqlContext).VisibleColumnsInfoList)
            {
                // Parent columns are recursed into. A leaf is used if it has a select expression
                // and either references an id column other than idparent or is displayable and
                // displayed, so hidden key columns still feed joins and grouping.
                if (tableInfo.Childs.Count > 0)
                {
                    TraverseReportTableColumnInfoChilds(tableInfo, leftTables, selectFields, ((ReportSqlContext)sqlContext).FieldsAndLeftTablesMappingInfo, specialFields, needShowFields, noShowFields, ((ReportSqlContext)sqlContext).GroupColInfoCollection, ref levelNum, ((ReportSqlContext)sqlContext).AliasNameAndSelectFieldNameMapping, groupBySql);
                }
                else
                {
                    if ((!string.IsNullOrEmpty(tableInfo.SelectFieldName)) &&
                        ((tableInfo.SelectFieldName.ToLower().Contains(".id") && !tableInfo.SelectFieldName.ToLower().Contains(".idparent"))
                         || (tableInfo.CanDisplay && tableInfo.Display)))
                        GetFieldsAndLeftTablesCollection(tableInfo, leftTables, selectFields,
                                                            ((ReportSqlContext)sqlContext).FieldsAndLeftTablesMappingInfo, specialFields, needShowFields, noShowFields, ((ReportSqlContext)sqlContext).GroupColInfoCollection,
                                                            ref levelNum, ((ReportSqlContext)sqlContext).AliasNameAndSelectFieldNameMapping, groupBySql);
                }
            }

            //处理左连接字符串
            foreach (KeyValuePair<string, string> keyValuePair in leftTables)
            {
                // Join clauses are concatenated in the dictionary's enumeration order.
                // GetSqlOfUnionTable adds parent aliases before their children, so each ON
                // condition refers to an alias added earlier.
                leftTablesSql.Append(keyValuePair.Value);

            }
            ((ReportSqlContext)sqlContext).CurrentLeftTablesCollection = leftTables;
            //处理查询字段字符串
            foreach (KeyValuePair<string, string> keyValuePair in selectFields)
            {
                // Fields are joined with a comma and newline. If fieldsSql already holds text, the
                // first field also gets the separator.
                if (!string.IsNullOrEmpty(fieldsSql.ToString()))
                {
                    fieldsSql.Append(",\n" + keyValuePair.Value);
                }
                else
                {
                    fieldsSql.Append(keyValuePair.Value);
                }
            }
            selectFields.Clear();
        }

        /// <summary>
        /// 递归，取得字段查询语句和左关联查询语句集合
        /// </summary>
        /// <param name="df">报表字段</param>
        /// <param name="leftTables">左关联语句集合</param>
        /// <param name="selectFields">字段查询语句集合</param>
        /// <param name="fieldAndTableMapping">左关联字段对应表数据字典</param>
        /// <param name="specialFields">用goupby时的特殊字段</param>
        /// <param name="needShowFields">不能过滤的字段，改字段的选择数据集可能是不显示的</param>
        /// <param name="noShowFields">无需展现的字段(如add_Time)</param>
        /// <param name="groupInfoCollection"></param>
        /// <param name="levelNum">几层产品分类，几层地域，几层客户分类的定义</param>
        /// <param name="aliasNameAndSelectFieldNameMapping">用于合并的映射关系</param>
        /// <param name="groupBySql"></param>
        private void TraverseReportTableColumnInfoChilds(ReportTableColumnInfo df,
            Dictionary<string, string> leftTables,
            Dictionary<string, string> selectFields,
            Dictionary<string, Dictionary<string, string>> fieldAndTableMapping,
            Dictionary<string, string> specialFields,
             IList<string> needShowFields,
            IList<string> noShowFields,
            GroupColumnInfoCollection groupInfoCollection,
            ref int levelNum,
            Dictionary<string, string> aliasNameAndSelectFieldNameMapping, StringBuilder groupBySql)
        {
            // Depth-first walk. A leaf qualifies under the same test as at the top level, plus
            // IsMain, so main columns are selected even when hidden.
            foreach (ReportTableColumnInfo rtci in df.Childs)
            {
                if (rtci.Childs.Count > 0)
                {
                    TraverseReportTableColumnInfoChilds(rtci, leftTables, selectFields,
                        fieldAndTableMapping, specialFields, needShowFields, noShowFields, groupInfoCollection, ref levelNum, aliasNameAndSelectFieldNameMapping, groupBySql);
                }
                else
                {
                    if (!string.IsNullOrEmpty(rtci.SelectFieldName) &&
                        (rtci.IsMain || (rtci.SelectFieldName.ToLower().Contains(".id") && !rtci.SelectFieldName.ToLower().Contains(".idparent"))
                         || (rtci.CanDisplay && rtci.Display)))
                        GetFieldsAndLeftTablesCollection(rtci, leftTables, selectFields, fieldAndTableMapping, specialFields, needShowFields, noShowFields, groupInfoCollection, ref levelNum, aliasNameAndSelectFieldNameMapping, groupBySql);
                }
            }
        }

        /// <summary>
        /// 单个字段生成查询语句和左关联查询语句
        /// </summary>
        /// <param name="df">报表字段</param>
        /// <param name="leftTables">左关联语句集合</param>
        /// <param name="selectFields">单条字段查询语句</param>
        /// <param name="fieldAndTableMapping">左关联字段对应表数据字典</param>
        /// <param name="specialFields">用goupby时的特殊字段</param>
        /// <param name="noShowFields">无需展现的字段(如add_Time)</param>
        /// <param name="needShowFields">不能过滤的字段，改字段的选择数据集可能是不显示的</param>
        /// <param name="groupInfoCollection"></param>
        /// <param name="levelNum">几层产品分类，几层地域，几层客户分类的定义</param>
        /// <param name="aliasNameAndSelectFieldNameMapping">用于合并的字段映射</param>
        /// <param name="groupBySql"></param>
        private void GetFieldsAndLeftTablesCollection
            (
            ReportTableColumnInfo df,
            Dictionary<string, string> leftTables,
            Dictionary<string, string> selectFields,
            Dictionary<string, Dictionary<string, string>> fieldAndTableMapping,
            Dictionary<string, string> specialFields,
            IList<string> needShowFields,
            IList<string> noShowFields,
            GroupColumnInfoCollection groupInfoCollection,
            ref int levelNum,
            Dictionary<string, string> aliasNameAndSelectFieldNameMapping, StringBuilder groupBySql)
        {
            // A null specialFields becomes an empty dictionary, so the ContainsKey tests below can
            // run.
            if (specialFields == null)
            {
                specialFields = new Dictionary<string, string>();
            }
            else if (needShowFields == null)
            {
                needShowFields = new List<string>();
            }
            else if (noShowFields == null)
            {
                noShowFields = new List<string>();
            }

            // Each field is handled once. A field already in selectFields, or listed in
            // noShowFields, skips all SQL building and goes to needShowFields instead.
            if (!noShowFields.Contains(df.FieldName) && !selectFields.ContainsKey(df.FieldName))
            {
                // 自身分组的层级级别处理
                if (!string.IsNullOrEmpty(df.SelectFieldName) && df.SelectFieldName.ToLower().Contains(".id") && groupInfoCollection.IsExistMutiLevelGroup(df.FieldName))
                {
                    // A field that is itself a multi-level group key (an id column grouped under
                    // its own name) becomes one column per level, and levelNum takes that level
                    // count.
                    int mutiGroupLevelNum = groupInfoCollection.GetMutiLevelGroupInfo(df.FieldName).MutiGroupLevel;
                    // 对每个字段，其所属的的表替换为展开的那张表的名字
                    if (!string.IsNullOrEmpty(df.SelectFieldName) && df.SelectFieldName.Contains(".") && fieldAndTableMapping.ContainsKey(df.SelectFieldName.Substring(0, df.SelectFieldName.IndexOf("."))))
                    {
                        var realTableKey = df.SelectFieldName.Substring(0, df.SelectFieldName.IndexOf(".")).Trim();
                        string TableName = fieldAndTableMapping[realTableKey]["RealTable"].Trim();

                        // 处理层级级别
                        levelNum = mutiGroupLevelNum;
                        // 处理分组级别
                        string realTableAliasName = TableName.Substring(3).Trim();
                        // Level columns are named from the alias, the real table name minus its
                        // first three characters, and the field name. Example:
                        // "Inventory_InventoryClass.id" on AA_InventoryClass with two levels gives
                        // Inventory_InventoryClass.InventoryClassid_lev1 and _lev2, aliased
                        // FieldName_lev1 and FieldName_lev2 and added to groupBySql.
                        string fieldName = df.SelectFieldName.Substring(df.SelectFieldName.IndexOf(".") + 1).Trim();
                        for (int i = 1; i <= levelNum; i++)
                        {
                            if (!selectFields.ContainsKey(df.FieldName + "_lev" + i))
                            {
                                selectFields[df.FieldName + "_lev" + i] = realTableKey + "." + realTableAliasName + fieldName + "_lev" + i + " as " + df.FieldName + "_lev" + i;
                                //生成分组语句
                                if (!string.IsNullOrEmpty(groupBySql.ToString()))
                                    groupBySql.Append("," + realTableKey + "." + realTableAliasName + fieldName + "_lev" + i);
                                else
                                    groupBySql.Append(realTableKey + "." + realTableAliasName + fieldName + "_lev" + i);
                            }
                        }

                        //对数据字典fieldAndTableMapping处理，取得表字段的（表名和表关联条件）和构造左关联语句
                        if (!string.IsNullOrEmpty(df.SelectFieldName) &&
                            df.SelectFieldName.Contains(".") &&
                            fieldAndTableMapping.ContainsKey(df.SelectFieldName.Substring(0, df.SelectFieldName.IndexOf("."))))
                        {
                            var relationFieldName = df.SelectFieldName.Substring(0, df.SelectFieldName.IndexOf("."));
                            string fieldRelationTableKey = relationFieldName.Trim();
                            if (fieldAndTableMapping.ContainsKey(fieldRelationTableKey))
                            {
                                // An alias not yet joined gets its parent chain first, then a join
                                // to its extension view (real table plus _Ext). An alias already
                                // joined to its base table has the table name inside that clause
                                // rewritten to the _ext name, so the _lev columns resolve.
                                if (!leftTables.ContainsKey(fieldRelationTableKey))
                                {
                                    if (!string.IsNullOrEmpty(fieldAndTableMapping[fieldRelationTableKey]["RelationTable"]))
                                    {
                                        GetSqlOfUnionTable(fieldAndTableMapping, fieldAndTableMapping[fieldRelationTableKey]["RelationTable"], leftTables);
                                        if (!leftTables.ContainsKey(fieldRelationTableKey))
                                            leftTables[fieldRelationTableKey] = fieldAndTableMapping[fieldRelationTableKey]["RelationShip"] + " " + fieldAndTableMapping[fieldRelationTableKey]["RealTable"].Trim() + "_Ext as " + fieldRelationTableKey + " on " + fieldAndTableMapping[fieldRelationTableKey]["RelationCondition"] + "\n";
                                    }
                                    else if (!leftTables.ContainsKey(fieldRelationTableKey))
                                    {
                                        // bool.Parse accepts only true or false in any letter
                                        // case, and the join dictionaries here use only those
                                        // values.
                                        if (bool.Parse(fieldAndTableMapping[fieldRelationTableKey]["IsMainTable"]))
                                            leftTables[fieldRelationTableKey] = fieldAndTableMapping[fieldRelationTableKey]["RelationShip"] + " " + fieldAndTableMapping[fieldRelationTableKey]["RealTable"] + " as " + fieldRelationTableKey + "\n";
                                        else
                                            leftTables[fieldRelationTableKey] = fieldAndTableMapping[fieldRelationTableKey]["RelationShip"] + " " + fieldAndTableMapping[fieldRelationTableKey]["RealTable"].Trim() + "_Ext as " + fieldRelationTableKey + " on " + fieldAndTableMapping[fieldRelationTableKey]["RelationCondition"] + "\n";
                                    }
                                }
                                else
                                {
                                    if (!leftTables[fieldRelationTableKey].ToLower().Contains("_ext"))
                                    {
                                        leftTables[fieldRelationTableKey] = leftTables[fieldRelationTableKey].Replace(fieldAndTableMapping[fieldRelationTableKey]["RealTable"], fieldAndTableMapping[fieldRelationTableKey]["RealTable"].Trim() + "_ext");
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A field is built only if its alias has a join mapping or its name is a
                    // registered special field. Anything else is recorded in needShowFields and
                    // gets no SQL here.
                    if ((!string.IsNullOrEmpty(df.SelectFieldName) && df.SelectFieldName.Contains(".")
                        && fieldAndTableMapping.ContainsKey(df.SelectFieldName.Substring(0, df.SelectFieldName.IndexOf(".")).Trim()))
                        || specialFields.ContainsKey(df.FieldName))
                    {
                        // 特殊字节特殊处理
                        if (specialFields.ContainsKey(df.FieldName.Trim()))
                        {
                            if (!selectFields.ContainsKey(df.FieldName.Trim()))
                            {
                                if (!string.IsNullOrEmpty(specialFields[df.FieldName.Trim()]))
                                {
                                    //整数
                                    if (df.DataType == 1)
                                    {
                                        // Registered totals are selected unsummed, and any other
                                        // special field of data type 1 is summed. Example:
                                        // costAmount becomes
                                        // sum((Inventory.{flag})*SaleDeliveryDetailDTO.baseQuantity)
                                        // as costAmount.
                                        if (string.Compare(df.FieldName.Trim(), "alldiscountamount", StringComparison.OrdinalIgnoreCase) == 0
                                            || string.Compare(df.FieldName.Trim(), "alltaxamount", StringComparison.OrdinalIgnoreCase) == 0
                                            || string.Compare(df.FieldName.Trim(), "allcostamount", StringComparison.OrdinalIgnoreCase) == 0)
                                        {
                                            selectFields[df.FieldName.Trim()] = specialFields[df.FieldName.Trim()] + " as " + df.FieldName;
                                        }
                                        else
                                        {
                                            selectFields[df.FieldName.Trim()] = "sum(" + specialFields[df.FieldName.Trim()] + ") as " + df.FieldName;
                                        }
                                    }
                                    //主计量单位名称，取min，
                                    else if (df.FieldName.Trim().ToLower() == "baseunitname")
                                    {
                                        // The unit name is taken with min so it can be shown
                                        // without becoming a group key.
                                        selectFields[df.FieldName.Trim()] = " min(" + specialFields[df.FieldName.Trim()] + ") as " + df.FieldName;
                                    }
                                    else
                                    {
                                        // Other special fields are selected and appended to
                                        // groupBySql, with a leading comma when the builder
                                        // already has text.
                                        selectFields[df.FieldName.Trim()] = specialFields[df.FieldName.Trim()] + " as " + df.FieldName;
                                        //生成分组语句
                                        if (!string.IsNullOrEmpty(groupBySql.ToString()))
                                        {
                                            groupBySql.Append("," + specialFields[df.FieldName.Trim()]);
                                        }
                                        else
                                        {
                                            groupBySql.Append(specialFields[df.FieldName.Trim()]);
                                        }
                                    }
                                }
                                else
                                    selectFields[df.FieldName.Trim()] = "null as " + df.FieldName;
                            }
                        }
                        // 非特殊字节处理
                        else
                        {
                            if (!selectFields.ContainsKey(df.FieldName.Trim()))
                            {
                                // A plain field whose alias already points at an extension view
                                // emits only level columns, using the levelNum left by the group
                                // field handled earlier. With levelNum at -1 or 0, nothing is
                                // added.
                                if (!string.IsNullOrEmpty(df.SelectFieldName)
                               && leftTables.ContainsKey(df.SelectFieldName.Substring(0, df.SelectFieldName.IndexOf(".")).Trim())
                               && leftTables[df.SelectFieldName.Substring(0, df.SelectFieldName.IndexOf(".")).Trim()].ToLower().Contains("_ext"))
                                {
                                    var relationTableKey = df.SelectFieldName.Substring(0, df.SelectFieldName.IndexOf(".")).Trim();
                                    string realTableName = fieldAndTableMapping[relationTableKey]["RealTable"].Substring(3).Trim();
                                    string fieldName = df.SelectFieldName.Substring(df.SelectFieldName.IndexOf(".") + 1).Trim();

                                    for (int i = 1; i <= levelNum; i++)
                                    {
                                        if (!selectFields.ContainsKey(df.FieldName.Trim() + "_lev" + i))
                                        {
                                            selectFields[df.FieldName.Trim() + "_lev" + i] = relationTableKey + "." + realTableName + fieldName + "_lev" + i + " as " + df.FieldName + "_lev" + i;
                                            //生成分组语句
                                            if (!string.IsNullOrEmpty(groupBySql.ToString()))
                                                groupBySql.Append("," + relationTableKey + "." + realTableName + fieldName + "_lev" + i);
                                            else
                                                groupBySql.Append(relationTableKey + "." + realTableName + fieldName + "_lev" + i);
                                        }
                                    }
                                }
                                else
                                {
                                    //整数
                                    if (df.DataType == 1)
                                    {
                                        // Otherwise, data type 1 fields are summed, unit names are
                                        // taken with min, and anything else is selected and
                                        // grouped, as for special fields.
                                        selectFields[df.FieldName.Trim()] = "sum(" + df.SelectFieldName + ") as " + df.FieldName;
                                    }
                                    //主计量单位名称，取min，
                                    else if (df.FieldName.Trim().ToLower() == "baseunitname")
                                    {
                                        selectFields[df.FieldName.Trim()] = " min(" + df.SelectFieldName + ") as " + df.FieldName;
                                    }
                                    else
                                    {
                                        selectFields[df.FieldName.Trim()] = df.SelectFieldName + " as " + df.FieldName;
                                        //生成分组语句
                                        if (!string.IsNullOrEmpty(groupBySql.ToString()))
                                        {
                                            groupBySql.Append("," + df.SelectFieldName);
                                        }
                                        else
                                        {
                                            groupBySql.Append(df.SelectFieldName);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    //如果是不需要的字段
                    else
                    {
                        // Fields outside the join mapping and not special are only recorded, once
                        // each, in needShowFields.
                        if (!needShowFields.Contains(df.FieldName))
                        {
                            needShowFields.Add(df.FieldName);
                        }
                    }

                }

                // 处理计算公式字段
                if (df.DataType == 1 && !string.IsNullOrEmpty(df.OutputValue))
                {
                    // A data type 1 field with an OutputValue formula gets a null column here. The
                    // fields its formula references are added below, so their values are in the
                    // result.
                    if (!selectFields.ContainsKey(df.FieldName))
                    {
                        selectFields[df.FieldName] = "null as " + df.FieldName;
                    }
                    // 取得计算公式中用到的字段
                    IList<string> tempFields = GetRelationField(df.OutputValue, df.FieldName);
                    if (tempFields.Count > 0)
                    {
                        foreach (string field in tempFields)
                        {
                            string fieldName = field.Trim();
                            if (!noShowFields.Contains(fieldName))
                            {
                                string selectFieldName1 = string.Empty;
                                // Referenced names are resolved through
                                // aliasNameAndSelectFieldNameMapping. Example: a grossProfit
                                // formula "Fields!taxAmount.Value-Fields!costAmount.Value" yields
                                // taxAmount and costAmount, each added as a sum unless already
                                // selected.
                                if (aliasNameAndSelectFieldNameMapping.ContainsKey(fieldName))
                                {
                                    //去掉映射汇总记录的别名
                                    selectFieldName1 = aliasNameAndSelectFieldNameMapping[fieldName];
                                }
                                // 构建查询语句
                                if (!selectFields.ContainsKey(fieldName))
                                {
                                    if (specialFields.ContainsKey(fieldName))
                                    {
                                        if (!string.IsNullOrEmpty(specialFields[fieldName]))
                                        {
                                            if (fieldName.Trim().ToLower() == "alldiscountamount" || fieldName.Trim().ToLower() == "alltaxamount"
                                                || fieldName.Trim().ToLower() == "allcostamount")
                                            {
                                                // Totals referenced by a formula stay unsummed,
                                                // other special fields are summed, and an empty
                                                // expression gives a null column.
                                                selectFields[fieldName] = specialFields[fieldName] + " as " + fieldName;
                                            }
                                            else
                                            {
                                                selectFields[fieldName] = "sum(" + specialFields[fieldName] + ") as " + fieldName;
                                            }
                                        }
                                        else
                                            selectFields[fieldName] = "null as " + fieldName;
                                    }
                                    else if (selectFieldName1.Contains("."))
                                    {
                                        // A non-special reference is added only when its mapped
                                        // expression contains a dot, that is, when it names a
                                        // table column.
                                        selectFields[fieldName] = "sum(" + selectFieldName1 + ") as " + fieldName;
                                    }
                                }
                                // 构建左关联语句 
                                if (!string.IsNullOrEmpty(selectFieldName1) && selectFieldName1.Contains(".")
                                    && fieldAndTableMapping.ContainsKey(selectFieldName1.Substring(0, selectFieldName1.IndexOf(".")).Trim()))
                                {
                                    // The alias of a referenced column is joined like the field's
                                    // own alias, parent chain first, but under the base table name
                                    // rather than the extension view.
                                    string calFieldFieldRelationTableKey = selectFieldName1.Substring(0, selectFieldName1.IndexOf(".")).Trim();
                                    if (fieldAndTableMapping.ContainsKey(calFieldFieldRelationTableKey) && !leftTables.ContainsKey(calFieldFieldRelationTableKey))
                                    {
                                        if (!string.IsNullOrEmpty(fieldAndTableMapping[calFieldFieldRelationTableKey]["RelationTable"]))
                                        {
                                            GetSqlOfUnionTable(fieldAndTableMapping, fieldAndTableMapping[calFieldFieldRelationTableKey]["RelationTable"], leftTables);
                                            if (!leftTables.ContainsKey(calFieldFieldRelationTableKey))
                                                leftTables[calFieldFieldRelationTableKey] = fieldAndTableMapping[calFieldFieldRelationTableKey]["RelationShip"] + " " + fieldAndTableMapping[calFieldFieldRelationTableKey]["RealTable"] + " as " + calFieldFieldRelationTableKey + " on " + fieldAndTableMapping[calFieldFieldRelationTableKey]["RelationCondition"] + "\n";
                                        }
                                        else if (!leftTables.ContainsKey(calFieldFieldRelationTableKey))
                                        {
                                            // This test is exact, so only the lowercase "true"
                                            // marks the main table; the dictionaries here write it
                                            // that way.
                                            if (fieldAndTableMapping[calFieldFieldRelationTableKey]["IsMainTable"] == "true")
                                                leftTables[calFieldFieldRelationTableKey] = fieldAndTableMapping[calFieldFieldRelationTableKey]["RelationShip"] + " " + fieldAndTableMapping[calFieldFieldRelationTableKey]["RealTable"] + " as " + calFieldFieldRelationTableKey + "\n";
                                            else
                                                leftTables[calFieldFieldRelationTableKey] = fieldAndTableMapping[calFieldFieldRelationTableKey]["RelationShip"] + " " + fieldAndTableMapping[calFieldFieldRelationTableKey]["RealTable"] + " as " + calFieldFieldRelationTableKey + " on " + fieldAndTableMapping[calFieldFieldRelationTableKey]["RelationCondition"] + "\n";
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // 处理连接字段，这样才能过滤出自定义字段的值
                if (!string.IsNullOrEmpty(df.SelectFieldName) && df.SelectFieldName.Contains(".") && fieldAndTableMapping.ContainsKey(df.SelectFieldName.Substring(0, df.SelectFieldName.IndexOf(".")).Trim()))
                {
                    // Runs for every handled field, including level and special fields. Aliases
                    // already present are skipped, so an extension-view clause set earlier is
                    // kept.
                    string currentFieldRelationTableKey = df.SelectFieldName.Substring(0, df.SelectFieldName.IndexOf(".")).Trim();
                    if (fieldAndTableMapping.ContainsKey(currentFieldRelationTableKey) && !leftTables.ContainsKey(currentFieldRelationTableKey))
                    {
                        if (!string.IsNullOrEmpty(fieldAndTableMapping[currentFieldRelationTableKey]["RelationTable"]))
                        {
                            GetSqlOfUnionTable(fieldAndTableMapping, fieldAndTableMapping[currentFieldRelationTableKey]["RelationTable"], leftTables);
                            if (!leftTables.ContainsKey(currentFieldRelationTableKey))
                                leftTables[currentFieldRelationTableKey] = fieldAndTableMapping[currentFieldRelationTableKey]["RelationShip"] + " " + fieldAndTableMapping[currentFieldRelationTableKey]["RealTable"] + " as " + currentFieldRelationTableKey + " on " + fieldAndTableMapping[currentFieldRelationTableKey]["RelationCondition"] + "\n";
                        }
                        else if (!leftTables.ContainsKey(currentFieldRelationTableKey))
                        {
                            if (fieldAndTableMapping[currentFieldRelationTableKey]["IsMainTable"].ToLower() == "true")
                                leftTables[currentFieldRelationTableKey] = fieldAndTableMapping[currentFieldRelationTableKey]["RelationShip"] + " " + fieldAndTableMapping[currentFieldRelationTableKey]["RealTable"] + " as " + currentFieldRelationTableKey + "\n";
                            else
                                leftTables[currentFieldRelationTableKey] = fieldAndTableMapping[currentFieldRelationTableKey]["RelationShip"] + " " + fieldAndTableMapping[currentFieldRelationTableKey]["RealTable"] + " as " + currentFieldRelationTableKey + " on " + fieldAndTableMapping[currentFieldRelationTableKey]["RelationCondition"] + "\n";
                        }
                    }
                }
            }
            else
            {
                // Hidden or already-selected fields are appended to the caller's needShowFields
                // list.
                needShowFields.Add(df.FieldName);
            }
        }

        /// <summary>
        /// 处理对照表左关联语句
        /// </summary>
        /// <param name="fieldAndTableMapping">左关联字段对应表数据字典</param>
        /// <param name="unionKeys">在数据字典中的键</param>
        /// <param name="leftTables">左关联语句集合</param>
        private static void GetSqlOfUnionTable(Dictionary<string, Dictionary<string, string>> fieldAndTableMapping, string unionKeys, Dictionary<string, string> leftTables)
        {
            // unionKeys is a comma-separated list of aliases. Each alias's parent chain is joined
            // first by recursion, so every chain must end at an entry without RelationTable.
            // Example: "Inventory" adds " from Sa_SaleDelivery_b as SaleDeliveryDetailDTO" and
            // then the Inventory left join.
            string[] ukeys = unionKeys.Split(',');
            foreach (string k in ukeys)
            {
                if (fieldAndTableMapping.ContainsKey(k.Trim()))
                {
                    if (!string.IsNullOrEmpty(fieldAndTableMapping[k.Trim()]["RelationTable"]))
                    {
                        GetSqlOfUnionTable(fieldAndTableMapping, fieldAndTableMapping[k.Trim()]["RelationTable"], leftTables);
                        // Entries with a parent are added only when missing. Main and parentless
                        // entries are written on every call, replacing any clause already stored
                        // under that alias.
                        if (!leftTables.ContainsKey(k.Trim()))
                            leftTables[k.Trim()] = fieldAndTableMapping[k.Trim()]["RelationShip"] + " " + fieldAndTableMapping[k.Trim()]["RealTable"] + " as " + k.Trim() + " on " + fieldAndTableMapping[k.Trim()]["RelationCondition"] + "\n";
                    }
                    else if (fieldAndTableMapping[k.Trim()]["IsMainTable"].ToLower() == "true")
                        leftTables[k.Trim()] = fieldAndTableMapping[k.Trim()]["RelationShip"] + " " + fieldAndTableMapping[k.Trim()]["RealTable"] + " as " + k.Trim() + "\n";
                    else
                        leftTables[k.Trim()] = fieldAndTableMapping[k.Trim()]["RelationShip"] + " " + fieldAndTableMapping[k.Trim()]["RealTable"] + " as " + k.Trim() + " on " + fieldAndTableMapping[k.Trim()]["RelationCondition"] + "\n";
                }
            }
        }

        /// <summary>
        /// 取得公式中的字段
        /// </summary>
        /// <param name="input">公式</param>
        /// <param name="excludeAliasName">排除的字段别名</param>
        /// <returns>用到的字段集合</returns>
        private static IList<string> GetRelationField(string input, string excludeAliasName)
        {
            // Collects the names in Fields!name.Value references, skipping the formula's own
            // field. Example: "=Fields!taxAmount.Value/Fields!baseQuantity.Value" on averagePrice
            // gives taxAmount and baseQuantity. A name referenced twice is returned twice.
            IList<string> result = new List<string>();
            // 取得计算公式中用到的字段
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex(@"Fields!(\w*)\.Value");
            System.Text.RegularExpressions.MatchCollection matches = regex.Matches(input);
            foreach (System.Text.RegularExpressions.Match m in matches)
            {
                string aliasName = m.Groups[1].Value;
                if (aliasName != excludeAliasName)
                {
                    result.Add(aliasName);
                }
            }
            return result;
        }

        /// <summary>
        /// 取得主表存货的数据权限
        /// </summary>
        /// <param name="IsLaborCost">相当于“企业当期商品数量”菜单在报表中的IsLaborCost参数</param>
        /// <param name="mainTable">主表别名</param>
        /// <returns></returns>
        protected static string returnInventoryFilter(string IsLaborCost, string mainTable)
        {
            // Starts from the neutral " and 1=1 " so the result can always follow the WHERE text.
            // "02" keeps lines whose inventory has IsLaborCost=0, and "03" keeps those with
            // IsLaborCost=1. Any other value, such as the default "0", keeps the neutral text.
            // {mainTable} becomes the alias, for example SaleDeliveryDetailDTO.idinventory.
            string invFilter = " and 1=1 ";
            if (!String.IsNullOrEmpty(IsLaborCost))
            {
                if (IsLaborCost == "02")//存货
                {
                    invFilter = " and exists(select id from AA_Inventory  temInventory where {mainTable}.idinventory=temInventory.id \r\nand temInventory.IsLaborCost=0) ";
                }
                else if (IsLaborCost == "03")//服务
                {
                    invFilter = " and exists(select id from AA_Inventory  temInventory where {mainTable}.idinventory=temInventory.id \r\nand temInventory.IsLaborCost=1) ";
                }
                invFilter = invFilter.Replace("{mainTable}", mainTable);
            }
            return invFilter;
        }
    }
}
