/*
 * Builds the SQL for a sales-invoice summary report and for its drill-down to invoice detail rows.
 * It also registers the table joins, unit fields and data-permission columns that the report
 * framework uses to assemble the select, join and where parts. GetReportSql takes those parts,
 * adds joins and filters that depend on the search plan and query string, and returns the grouped
 * statement. In the management-view case it also stores an id-selecting query in the user session.
 * ExecuteAssociate later reads that query back by the source report name, so the two methods share
 * that session state and run in that order.
 */
using System.Collections.Generic;
using System.Text;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Sum;
using Ufida.T.BAP.Util;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.EAP.DTO;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.ReportModel;
using Ufida.T.EAP.ReportModel.DataAuthority;
using Ufida.T.SA.DTO;

namespace Ufida.T.SA.Report.Service
{   
    public class SaleInvoiceSumRpt : SumReportTemplateBase,Ufida.T.BAP.Base.Report.IReportAssociate
    {
        /// <summary>
        /// Assembles the final statement in a fixed order: select and joins, extra joins,
        /// placeholder substitution, session bookkeeping, where and data-permission text, extra
        /// filters, then group by and order by. Joins are all appended before any where text
        /// because SQL needs every join ahead of the where clause.
        /// </summary>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            // The framework supplies SelectSql without the leading keyword, so "select " starts
            // the builder.
            StringBuilder sql = new StringBuilder("select ");
            sql.Append(sqlResult.SelectSql);
            sql.Append(sqlResult.JoinSql);
            #region 处理人工成本的问题
            // The labour-cost filter added near the end refers to the Inventory alias, so for the
            // values "02" and "03" the inventory table must be joined here. This runs before any
            // where text is appended.
            if (sqlContext.SearchPlanInfo.SearchPlanItems["isLaborCost"] != null)
            {
                if (sqlContext.SearchPlanInfo.SearchPlanItems["isLaborCost"].BeginValue == "02" ||
                    sqlContext.SearchPlanInfo.SearchPlanItems["isLaborCost"].BeginValue == "03")
                {
                    // JoinSql already holds an AA_Inventory join when the Inventory entry of
                    // GetLeftJoinDictionary was used. The lower-case check stops a second join
                    // under the same alias.
                    if (!sqlResult.JoinSql.ToLower().Contains("aa_inventory"))
                    {
                        sql.Append(@"inner join aa_inventory  as inventory on SaleInvoice_b.idinventory=inventory.id");
                    }
            
                }
            }
            #endregion
            // When an expiry item is in the search plan, the inventory join is needed for the
            // expiry where text added later. Checking the whole built text, not just JoinSql, also
            // catches the join appended a few lines above.
            if (sqlContext.SearchPlanItems["Inventory.expired"] != null &&
                !sql.ToString().ToLower().Contains("SaleInvoice_b.idinventory=inventory.id".ToLower()))
            {
                sql.Append(
                    " inner join aa_inventory  as inventory on SaleInvoice_b.idinventory=inventory.id ");
            }

            // Every header reference (SaleInvoice.*) below needs the header table. The SaleInvoice
            // mapping's condition contains "=SaleInvoice.id", so its presence in JoinSql means the
            // header is already joined.
            if (!sqlResult.JoinSql.ToLower().Contains("=saleinvoice.id"))
            {
                sql.Append(" Inner join SA_SaleInvoice as SaleInvoice on SaleInvoice_b.idSaleInvoiceDTO=SaleInvoice.id");
            }
            //管理视图的权限补充
            if (SASqlHelper.GetManageFullViewArgu(sqlContext) && !sqlResult.JoinSql.ToLower().Contains("aa_inventory") &&
                !string.IsNullOrEmpty(sqlContext.QueryString["IsLaborCost"]))
            {
                // In management view with an IsLaborCost query value, the filter text built later
                // uses Inventory.IsLaborCost, so the inventory join is added here when JoinSql
                // lacks it.
                sql.Append(@"inner join aa_inventory  as inventory on SaleInvoice_b.idinventory=inventory.id");
            }

            //营销机构的交易方式
            if (sqlContext.SearchPlanInfo.SearchPlanItems["SaleInvoice_Relativities.id"] != null)
            {
                // The SaleInvoice join condition in GetLeftJoinDictionary ends with the
                // {CustomerRelativities} placeholder. One fixed id (compared case-insensitively)
                // requires customer equal to settle customer, another requires them to differ, and
                // anything else blanks the placeholder.
                if (string.Compare(sqlContext.SearchPlanInfo.SearchPlanItems["SaleInvoice_Relativities.id"].BeginValue, "B961675C-348B-4BF8-A265-621A58060685", true) == 0)
                {
                    sql.Replace("{CustomerRelativities}", " and SaleInvoice.idcustomer = SaleInvoice.idsettleCustomer");
                }
                else if (string.Compare(sqlContext.SearchPlanInfo.SearchPlanItems["SaleInvoice_Relativities.id"].BeginValue, "20F49536-D0FF-4FB8-9C7A-CD2C7101054B", true) == 0)
                {
                    sql.Replace("{CustomerRelativities}", " and SaleInvoice.idcustomer <> SaleInvoice.idsettleCustomer");
                }
                else
                {
                    sql.Replace("{CustomerRelativities}", " ");
                }
            }
            else
            {
                // Without the search item the placeholder must still be removed, or the braces
                // would stay in the SQL text.
                sql.Replace("{CustomerRelativities}", " ");
            }

            // Lets the helper adjust the join text relative to the SaleInvoice_b root alias; the
            // returned builder replaces the current one.
            sql = SASqlHelper.SetJoin(sqlResult, sql, "SaleInvoice_b");

            #region 单据追溯排序问题
            // The session slot is cleared on every run, so a drill-down started after a
            // non-management-view query finds nothing there and uses its own detail query.
            UserSession currentSession = SessionManager.getSession();
            currentSession[@"SA_SaleInvoiceSumRpt"] = null;
            // Set only when the management-view filter text mentions the Customer alias, which
            // then has to be joined.
            bool AddCustomer = false;
            if(SASqlHelper.GetManageFullViewArgu(sqlContext))
            {
                //调整新老版的客户权限方式
                string manageFullViewSql = string.Empty;
                // The returned condition text covers voucher date, marketing organ and customer
                // type under the management view. Everything appended to it below extends the same
                // condition string.
                manageFullViewSql = SASqlHelper.AnalyManageFullViewArgu(@"SaleInvoice.VoucherDate", "SaleInvoice.IdMarketingOrgan", "Customer.CustomerType",true);
                AddCustomer = manageFullViewSql.Contains("Customer.");
                if (!string.IsNullOrEmpty(sqlContext.QueryString["partnerID"]))
                {
                    // Single quotes are doubled before the partner id is put inside a SQL string
                    // literal.
                    manageFullViewSql += @" and SaleInvoice.idsettleCustomer='" + sqlContext.QueryString["partnerID"].Replace("'", "''") + @"'";
                }
                // Same mapping as the search-plan labour-cost filter: "02" keeps rows with
                // IsLaborCost 0, "03" keeps rows with IsLaborCost 1.
                if (sqlContext.QueryString["IsLaborCost"] == "02")
                {
                    manageFullViewSql += @" and Inventory.IsLaborCost=0 ";
                }
                else if (sqlContext.QueryString["IsLaborCost"] == "03")
                {
                    manageFullViewSql += @" and Inventory.IsLaborCost=1 ";
                }
                // Limits management-view rows to one fixed voucher state id.
                manageFullViewSql += " and voucherState='CB61249F-8222-44E0-B177-61FBC108AB61' ";
                // The Customer join is added only when the condition needs it and JoinSql has no
                // "=customer.id" join already, so the alias is never joined twice.
                if (AddCustomer && !sqlResult.JoinSql.ToLower().Contains("=customer.id"))
                {
                    sql.Append(@" left join AA_Partner as Customer on SaleInvoice.idcustomer=Customer.id ");
                }
                // The management-view condition goes right after the joins and ahead of
                // sqlResult.WhereSql, which is appended further down.
                sql.Append(manageFullViewSql);
                // Stores a standalone query that selects detail ids under the same management-view
                // condition. Its WHERE 1=1 lets ExecuteAssociate append "and ..." text directly.
                // It always joins inventory and joins Customer only when AddCustomer is true,
                // matching the report's joins.
                currentSession[@"SA_SaleInvoiceSumRpt"] = @"  SELECT SaleInvoice_b.id
                                FROM   SA_SaleInvoice_b SaleInvoice_b 
                                        LEFT JOIN SA_SaleInvoice as SaleInvoice
                                            ON SaleInvoice_b.idSaleInvoiceDTO = SaleInvoice.id
                                        inner join aa_inventory  as inventory on SaleInvoice_b.idinventory=inventory.id
                                " + (AddCustomer ? @" left join AA_Partner as Customer on SaleInvoice.idcustomer=Customer.id " : "") + @"
                                WHERE  1=1 " + manageFullViewSql;
            }
            else if (SASqlHelper.GetInventoryCentreArgu(sqlContext))
            {
                // Under the inventory-centre argument, the partnerID query value is used as an
                // inventory id. A missing value becomes an empty string, and quotes are doubled
                // before it is embedded.
                sqlResult.WhereSql = sqlResult.WhereSql+ @" and SaleInvoice_b.idinventory='" + (sqlContext.QueryString["partnerID"] ?? string.Empty).Replace("'", "''") + @"'";
            }
            else
            {
                // Outside the two special views, the marketing-organ condition is rewritten by the
                // helper to include child organs.
                sqlResult.WhereSql = ReplaceMarketingOrganWhere(sqlResult.WhereSql, sqlContext.SearchPlanInfo);
                // Retail customers are excluded unless the item's value is exactly "1". Without
                // the item, no retail filter is added at all.
                if (sqlContext.SearchPlanItems["ContainRetailCustomer"] != null)
            {
                    var containRetailCustomer =
                        sqlContext.SearchPlanItems["ContainRetailCustomer"].BeginValue;
                    var retailCustomorWhere = string.Empty;
                    if (!"1".Equals(containRetailCustomer))
                    {
                        // Drops invoices whose customer is a partner flagged SellCustomer=1.
                        retailCustomorWhere = " AND ( not exists  (select id from aa_partner where SellCustomer=1 and SaleInvoice.idcustomer = aa_partner.id) )";
                        sqlResult.WhereSql += retailCustomorWhere;
                    }
            }

                //过期处理逻辑
                var expiredWhereSql = SCM.Base.SCMHelper.GetExpiryWhereSql(this.sqlContext);
                // The expiry condition is appended for this branch only.
                sqlResult.WhereSql += expiredWhereSql;
            }
           
            #endregion

            // WhereSql may have been extended by one of the branches above, so it is appended only
            // after them.
            sql.Append(sqlResult.WhereSql);
            // Data-permission text is built from the columns listed in GetDataAuthFieldMapping.
            sql.Append(sqlResult.DataAuthSql);
            #region 处理销售发票为空界面的表头的取消状态
            // Compares the line's settled amount with its tax amount, with NULL counted as 0. For
            // example, settled NULL and tax 0 are equal, so the line passes the first branch. Any
            // other value adds no filter.
            if (sqlContext.SearchPlanItems["SaleInvoice.IsCancel"] != null)
            {
                if (sqlContext.SearchPlanItems["SaleInvoice.IsCancel"].BeginValue.ToLower() == "b482af0b-60ac-4b52-82b5-5cca7f9717d5")// "未取消"
                {
                    sql.Append(
                        " and ISNULL(SaleInvoice_b.origSettleAmount,0)=ISNULL(SaleInvoice_b.origTaxAmount,0) ");
                }
                else if (
                    sqlContext.SearchPlanItems["SaleInvoice.IsCancel"].BeginValue.ToLower() ==
                    "03f167c8-4494-44ea-b6eb-ecb2539a85a0") //"已取消"
                {
                    sql.Append(
                        " and ISNULL(SaleInvoice_b.origSettleAmount,0)<>ISNULL(SaleInvoice_b.origTaxAmount,0) ");
                }
            }
            #endregion
            #region 处理成本计算方式问题
            // Uses the Inventory alias, which the joins earlier in this method guarantee for "02"
            // and "03". Other values add nothing.
            if (sqlContext.SearchPlanInfo.SearchPlanItems["isLaborCost"] != null)
            {
                var laborCost = sqlContext.SearchPlanInfo.SearchPlanItems["isLaborCost"].BeginValue;

                switch (laborCost)
                {
                    case "02":
                        sql.Append(" and Inventory.isLaborCost=0 ");
                        break;
                    case "03":
                        sql.Append(" and Inventory.isLaborCost=1 ");
                        break;
                }
            }
            #endregion
            // The helper's returned builder replaces the current one before grouping.
            sql = SASqlHelper.SetWhereSum(sqlContext, sql);
            // GroupBySql comes from the framework and is appended last, before the order-by text.
            sql.Append(" group by " + sqlResult.GroupBySql);
            sql.Append(sqlResult.OrderBySql);
            return sql.ToString();
        }

        /// <summary>
        /// Runs the base setup first, then adds the sub-unit name, the sub-unit price and the
        /// sub-quantity expressions, plus the data-permission mapping that GetReportSql relies on.
        /// </summary>
        protected override SumReportSqlContext InitReportSqlContext(Ufida.T.BAP.Base.Report.ReportQueryContext c)
        {

            base.InitReportSqlContext(c);
            sqlContext = sqlContext as SumReportSqlContext;

            // Joins the unit named by the inventory column that SCMHelper picks from DefaultUnit.
            // Units with isSingleUnit=1 are excluded, so single-unit items get no sub-unit name.
            this.sqlContext.FieldsAndLeftTablesMappingInfo.Add("ReportSubunitName", ReportSqlBuilder.GetLeftTableMapping("AA_Unit ",
                "Left join", "SaleInvoice_b,Inventory,BaseUnit", @"inventory." + SCM.Base.SCMHelper.GetSubUnit(this.sqlContext,DefaultUnit) + "=ReportSubunitName.id and ReportSubunitName.isSingleUnit!=1", "False"));
            // Looks up the inventory's price row for that same chosen sub-unit column, matched on
            // both unit and inventory.
            this.sqlContext.FieldsAndLeftTablesMappingInfo.Add("ReportSubunitPrice", ReportSqlBuilder.GetLeftTableMapping("AA_InventoryUnitPrice",
                "left join", "SaleInvoice_b,Inventory,BaseUnit", "ReportSubunitPrice.idunit=inventory."+SCM.Base.SCMHelper.GetSubUnit(this.sqlContext,DefaultUnit)+" " +
                                                                      ""
                                                                      + " and inventory.id=ReportSubunitPrice.Idinventory", "false"));

            // Lets the subunitname field resolve to the alias joined above.
            this.sqlContext.SpecialFields.Add("subunitname", "ReportSubunitName.name");
            // The sub-quantity expression is built from base unit, base quantity and sub-quantity
            // at the account's quantity precision. ISNULL turns a missing result into 0.
            this.sqlContext.SpecialFields.Add("subQuantity",
                "isnull(" + SCM.Base.SCMHelper.GetReportSubQuantity(this.QuantityPrecision, "BaseUnit",
                    "SaleInvoice_b.idbaseunit", "SaleInvoice_b.basequantity", "SaleInvoice_b.subquantity") + ",0)");

            // Assigned here so the data-permission SQL used by GetReportSql refers to invoice
            // header and detail columns.
            this.sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();

            return this.sqlContext;
        }

        /// <summary>
        /// 根据当前查询条件工作簿获取所在的营销机构替换generaltable相关的营销机构包括所属营销机构
        /// </summary>
        /// <param name="where"></param>
        /// <param name="searchPlanInfo"></param>
        /// <returns></returns>
        private string ReplaceMarketingOrganWhere(string where, SearchPlanInfo searchPlanInfo)
        {
            // Passes the header's marketing-organ column so the helper can widen the organ
            // condition in the where text.
            return SASqlHelper.GetChildMarketingOrganSql("SaleInvoice.IdMarketingOrgan", where, searchPlanInfo);
        }



        #region 新实现IReportAssociate接口取数方式
        /// <summary>
        /// 销售发票统计表提供的穿透数据查询接口实现
        /// </summary>
        /// <param name="c"></param>
        /// <returns></returns>
        public Ufida.T.BAP.Base.Report.ReportAssociateResult ExecuteAssociate(Ufida.T.BAP.Base.Report.ReportQueryContext c)
        {         
            // Uses the base setup only, so the sub-unit fields from this class's
            // InitReportSqlContext are not registered for the drill-down.
            base.InitReportSqlContext(c);
            this.sqlContext = sqlContext as SumReportSqlContext;

            // The where text comes from the same search plan as the summary, so drill-down rows
            // match the summary's filters.
            string where = Ufida.T.BAP.BusinessApplication.Report.Util.ReportSqlBuilder.GetWhereSql(this.sqlContext);
            //获取所在的营销机构替换generaltable相关的营销机构包括所属营销机构
            where = SASqlHelper.GetChildMarketingOrganSqlByLink("SaleInvoice.IdMarketingOrgan", @where, sqlContext.SearchPlanInfo, "SA_SaleInvoice", "SaleInvoice_b.idSaleInvoiceDTO = SaleDeliveryDTO.id");

            // The drill-down starts from detail rows joined to their header and item. Its where text may
            // still hold {CustomerRelativities}, which is resolved below the same way as in
            // GetReportSql.
            string strRelateOrderBusinessIDSql = @" select SaleInvoice_b.id from SA_SaleInvoice_b SaleInvoice_b left join SA_SaleInvoice SaleInvoice on SaleInvoice_b.idSaleInvoiceDTO=SaleInvoice.id left join AA_Inventory Inventory on SaleInvoice_b.idinventory=Inventory.id " + where;

            // Same three-way placeholder resolution as in GetReportSql, but applied to the
            // drill-down query string.
            if (this.sqlContext.SearchPlanInfo.SearchPlanItems["SaleInvoice_Relativities.id"] != null)
            {
                if (string.Compare(this.sqlContext.SearchPlanInfo.SearchPlanItems["SaleInvoice_Relativities.id"].BeginValue, "B961675C-348B-4BF8-A265-621A58060685", true) == 0)
                {
                    strRelateOrderBusinessIDSql = strRelateOrderBusinessIDSql.Replace("{CustomerRelativities}", " and SaleInvoice.idcustomer = SaleInvoice.idsettleCustomer");
                }
                else if (string.Compare(this.sqlContext.SearchPlanInfo.SearchPlanItems["SaleInvoice_Relativities.id"].BeginValue, "20F49536-D0FF-4FB8-9C7A-CD2C7101054B", true) == 0)
                {
                    strRelateOrderBusinessIDSql = strRelateOrderBusinessIDSql.Replace("{CustomerRelativities}", " and SaleInvoice.idcustomer <> SaleInvoice.idsettleCustomer");
                }
                else
                {
                    strRelateOrderBusinessIDSql = strRelateOrderBusinessIDSql.Replace("{CustomerRelativities}", " ");
                }
            }
            else
            {
                strRelateOrderBusinessIDSql = strRelateOrderBusinessIDSql.Replace("{CustomerRelativities}", " ");
            }

            #region 处理销售发票为空界面的表头的取消状态
            // Applies the same settled-versus-tax comparison as the summary so the drill-down
            // returns the same lines.
            if (this.sqlContext.SearchPlanItems["SaleInvoice.IsCancel"] != null)
            {
                if (this.sqlContext.SearchPlanItems["SaleInvoice.IsCancel"].BeginValue.ToLower() == "b482af0b-60ac-4b52-82b5-5cca7f9717d5")// "未取消"
                {
                    strRelateOrderBusinessIDSql +=
                        " and ISNULL(SaleInvoice_b.origSettleAmount,0)=ISNULL(SaleInvoice_b.origTaxAmount,0) ";
                }
                else if (
                    this.sqlContext.SearchPlanItems["SaleInvoice.IsCancel"].BeginValue.ToLower() ==
                    "03f167c8-4494-44ea-b6eb-ecb2539a85a0")//"已取消"
                {
                    strRelateOrderBusinessIDSql +=
                        " and ISNULL(SaleInvoice_b.origSettleAmount,0)<>ISNULL(SaleInvoice_b.origTaxAmount,0) ";
                }
            }
            #endregion

            // The drill-down applies the labour-cost values "02" and "03" the same way as the
            // summary.
            if (this.sqlContext.SearchPlanInfo.SearchPlanItems["isLaborCost"] != null &&
                (this.sqlContext.SearchPlanInfo.SearchPlanItems["isLaborCost"].BeginValue == "02" ||
                 this.sqlContext.SearchPlanInfo.SearchPlanItems["isLaborCost"].BeginValue == "03"))
            {

                // Maps "03" to 1 and "02" to 0; the outer condition makes sure only these two
                // values reach this line.
                strRelateOrderBusinessIDSql += " and Inventory.isLaborCost=" + (this.sqlContext.SearchPlanInfo.SearchPlanItems["isLaborCost"].BeginValue == "03" ? "1" : "0") + " ";

            }

            // Reads the query that GetReportSql stored during the same user session.
            UserSession currentSession = SessionManager.getSession();
            #region 单据追溯排序问题
            // The source report name from the query string is the session key. When it names the
            // slot GetReportSql filled, the stored management-view query is used.
            if (currentSession[this.sqlContext.QueryString["SourceReportName"]] != null)
            {
                var sourceSql = currentSession[this.sqlContext.QueryString["SourceReportName"]].ToString();
                // The stored query ends in "WHERE 1=1 ...", so the current where text is appended
                // with its own "where 1=1" removed and the placeholder blanked. This replaces the
                // query built above, including the filters appended to it.
                strRelateOrderBusinessIDSql = sourceSql + where.Replace("{CustomerRelativities}", " ").Replace("where 1=1", ""); ;
            }
            #endregion
            Ufida.T.BAP.Base.Report.ReportAssociateResult result = new Ufida.T.BAP.Base.Report.ReportAssociateResult();
            // The caller receives only the SQL that selects detail ids.
            result.DetailIDSql = strRelateOrderBusinessIDSql;
            return result;
        }

        #endregion


        #region 这部分是将 regJoin 和 baseQueryResult 的里的相关代码封装到  leftJoin  所对应的字典中。
        /// <summary>
        /// Each entry maps an alias to its table, join keyword, the aliases its condition refers
        /// to, the condition, and a flag. SaleInvoice_b is the only entry given " from" and "True".
        /// The SaleInvoice condition carries the {CustomerRelativities} placeholder that both query
        /// builders resolve.
        /// </summary>
        protected override Dictionary<string, Dictionary<string, string>> GetLeftJoinDictionary()
        {
            var joinInfo = new Dictionary<string, Dictionary<string, string>>();
            // Uses a derived table of settled amounts per detail line. The left join keeps lines
            // that have no settlement, with their amounts left NULL.
            joinInfo["OrigSettleAmounts"] = ReportSqlBuilder.GetLeftTableMapping(this.GetSpecialTableExpression("OrigSettleAmounts",this.sqlContext), "left join", " SaleInvoiceDetailDTO ", " OrigSettleAmounts.voucherDetailID=SaleInvoice_b.Id ", "False");
            joinInfo["SaleInvoice_b"] = ReportSqlBuilder.GetLeftTableMapping("SA_SaleInvoice_b", " from","", "","True");
            joinInfo["SaleInvoice"] = ReportSqlBuilder.GetLeftTableMapping("SA_SaleInvoice ", "Inner join", "SaleInvoice_b", @"SaleInvoice_b.idSaleInvoiceDTO=SaleInvoice.id  {CustomerRelativities}", "False");
            // Two entries share this line: Brand hangs off Inventory, Clerk off the invoice
            // header.
            joinInfo["Brand"] = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join ", "Inventory", "Inventory.productInfo=Brand.id", "false"); joinInfo["Clerk"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person ", "left join", "SaleInvoice", "SaleInvoice.idclerk=Clerk.id", "False");
            joinInfo["Currency"] = ReportSqlBuilder.GetLeftTableMapping("AA_Currency ", " left join ", "SaleInvoice", "SaleInvoice.idcurrency=Currency.id", "false");
            // The Customer join is inner, so when this alias is used, rows with no matching
            // partner are dropped.
            joinInfo["Customer"] = ReportSqlBuilder.GetLeftTableMapping("AA_Partner ", "Inner join", "SaleInvoice", "SaleInvoice.idcustomer=Customer.id", "False");
            joinInfo["CustomerClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", "left join", "Customer", "Customer.idpartnerclass=CustomerClass.id", "False");
            joinInfo["Department"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department ", "left join", "SaleInvoice", "SaleInvoice.iddepartment=Department.id", "False");
            joinInfo["District"] = ReportSqlBuilder.GetLeftTableMapping("AA_District ", "left join", "Customer", "Customer.iddistrict=District.id", "False");
            joinInfo["InvoiceCustomer"] = ReportSqlBuilder.GetLeftTableMapping("AA_Partner ", "left join", "SaleInvoice", "SaleInvoice.IDInvoiceCustomer=InvoiceCustomer.id", "False");
            joinInfo["InvoiceCustomerClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", "left join", "InvoiceCustomer", "InvoiceCustomer.idpartnerclass=InvoiceCustomerClass.id", "False");
            // These are inner joins, so lines without a matching inventory or base unit drop out
            // whenever these aliases are used.
            joinInfo["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory ", "Inner join", "SaleInvoice_b", "SaleInvoice_b.idInventory=Inventory.id", "False");
            joinInfo["InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass ", "left join", "Inventory", "Inventory.idinventoryclass=InventoryClass.id", "False");
            joinInfo["InvoiceType"] = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join ", "SaleInvoice", "InvoiceType.id=SaleInvoice.invoiceType", "false");
            joinInfo["IsCancel"] = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join ", "SaleInvoice", "IsCancel.id=SaleInvoice.isCancel", "false");
            joinInfo["SettleCustomer"] = ReportSqlBuilder.GetLeftTableMapping("AA_Partner ", "left join", "SaleInvoice", "SaleInvoice.idsettleCustomer=SettleCustomer.id", "False");
            joinInfo["SettleCustomerClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", "left join", "SettleCustomer", "SettleCustomer.idpartnerclass=SettleCustomerClass.id", "False");
            joinInfo["SubUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", " left join ", "SaleInvoice_b", "SaleInvoice_b.idSubunit=SubUnit.id", "false");
            joinInfo["BaseUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", " Inner join ", "SaleInvoice_b", "SaleInvoice_b.idBaseunit=BaseUnit.id", "false");
            joinInfo["VoucherState"] = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", "left join", "SaleInvoice", "SaleInvoice.voucherState=VoucherState.id", "False");
            joinInfo["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse ", " left join ", "SaleInvoice_b", "SaleInvoice_b.idwarehouse=Warehouse.id", "false");
            joinInfo["SaleDepartment"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department ", " left join ", "Customer", "Customer.idsaledepartment=SaleDepartment.id", "false");
            joinInfo["SaleMan"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person ", " left join ", "Customer", "Customer.idsaleman=SaleMan.id", "false");
            joinInfo["SettleSaleDepartment"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department ", " left join ", "SettleCustomer", "SettleCustomer.idsaledepartment=SettleSaleDepartment.id", "false");
            joinInfo["SettleSaleMan"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person ", " left join ", "SettleCustomer", "SettleCustomer.idsaleman=SettleSaleMan.id", "false");

            joinInfo["Project_ProjectClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass ", " left join ", "Project", "Project.idClass=Project_ProjectClass.id", "false");
            joinInfo["Project"] = ReportSqlBuilder.GetLeftTableMapping("AA_Project ", " left join ", "SaleInvoice_b", "SaleInvoice_b.idproject=Project.id", "false");
            joinInfo["ReciveType"] = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem", " left join ", " SaleInvoice ", " ReciveType.id=SaleInvoice.reciveType ", "false");
            joinInfo["BusinessType"] = ReportSqlBuilder.GetLeftTableMapping("AA_BusiType", "left join", "SaleInvoice", "SaleInvoice.idbusinesstype=BusinessType.id", "False");
            // Joined through the header's marketing-organ column, the same column the organ
            // where-text helpers rewrite.
            joinInfo["SaleInvoice_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan ", " Inner join ", "SaleInvoice", "SaleInvoice.IdmarketingOrgan=SaleInvoice_MarketingOrgan.id", "false");
            joinInfo["CustomerType"] = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join ", "Customer", "Customer.CustomerType=CustomerType.id", "false");
            joinInfo["DataSource"] = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join ", "SaleInvoice", "SaleInvoice.DataSource=DataSource.id", "false");

            return joinInfo;
        }

        /// <summary>
        /// Returns a SQL table expression for an alias that needs more than a plain table name.
        /// Only "OrigSettleAmounts" has one, and any other alias gets an empty string.
        /// </summary>
        private string GetSpecialTableExpression(string tableAliasName,ReportSqlContext sqlContext)
        {
            var tableExp = string.Empty;
            var str=tableAliasName;
            switch (str)
            {
                case "OrigSettleAmounts":
                    // Each detail id's amounts are first summed in each of three sources:
                    // receive/payment lines, strike-balance second details, and strike-balance
                    // first details. First details count unless their business type is one fixed
                    // id with different first and second partners. The parts are combined with
                    // union all and summed again per detail, so 100 received plus 30 struck gives
                    // settleamount 130.
                    tableExp = @"(
                                    select 
                                    SUM(xxx.origCurrentAmount) origsettleamount,
                                    SUM(xxx.currentAmount) settleamount,
                                    xxx.voucherDetailID voucherDetailID
                                from (
                                select  SUM(Isnull(arap_b.origCurrentAmount,0)) origCurrentAmount,
                                        SUM(Isnull(arap_b.currentAmount,0)) currentAmount,
                                        arap_b.voucherDetailID
                                from ARAP_ReceivePayment_b arap_b
                                group by arap_b.voucherDetailID
                                union all
                                select  SUM(Isnull(arsb_b.origCurrentAmount,0)) origCurrentAmount,
                                        SUM(Isnull(arsb_b.currentAmount,0)) currentAmount,
                                        arsb_b.voucherDetailID
                                from ARAP_StrikeBalance_SecondDetail arsb_b
                                group by arsb_b.voucherDetailID
                                union all
                                --应收冲应收 
                                select SUM(ISNULL(firstdetail.origCurrentAmount,0)) origcurrentamount,
								SUM(ISNULL(firstdetail.currentAmount,0)) currentamount,
								firstdetail.voucherDetailID
                                from arap_strikebalance_firstdetail firstdetail
                                left join ARAP_StrikeBalance arsb
								on	firstdetail.idArapStrikeBalanceDTO=arsb.id
								where (arsb.idbusitype <> '2CF3FBDE-DD73-41B8-A0F9-58E144200476' or (arsb.idbusitype = '2CF3FBDE-DD73-41B8-A0F9-58E144200476' and arsb.idfirstpartner =arsb.idsecondpartner )) 
								group by firstdetail.voucherDetailID
                        ) xxx
                        group by xxx.voucherDetailID)";
                break;
            }
            return tableExp;
        }

        /// <summary>
        /// Names the inventory unit column that SCMHelper uses as the default sub-unit for the unit
        /// joins in InitReportSqlContext.
        /// </summary>
        private string DefaultUnit = "idUnitBySale";
        /// <summary>
        /// Read once when the report object is created, from the current account, and used for the
        /// sub-quantity expression.
        /// </summary>
        private int QuantityPrecision = Ufida.T.BAP.Base.BusinessContext.Current.AccountInfo.QuantityPrecision;
        /// <summary>
        /// 获取数据权限字段映射关系
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            // Keys are DTO type names and values are the SQL columns that data permissions apply
            // to. PartnerDTO lists three header columns, comma-separated, so all three customer
            // roles are covered.
            Dictionary<string, string> mapping = new Dictionary<string, string>();
            mapping["PersonDTO"] = "SaleInvoice.idclerk";
            mapping["DepartmentDTO"] = "SaleInvoice.iddepartment";
            mapping["PartnerDTO"] = "SaleInvoice.idcustomer,SaleInvoice.idsettleCustomer,SaleInvoice.idinvoiceCustomer";
            mapping["InventoryDTO"] = "SaleInvoice_b.idinventory";
            mapping["ProjectDTO"] = "SaleInvoice_b.idproject";
            mapping["WarehouseDTO"] = "SaleInvoice_b.idWarehouse";
            return mapping;
        }
        #endregion
    }
}
