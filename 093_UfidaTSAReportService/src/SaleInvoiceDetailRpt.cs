/*
 * Builds the SQL for a sales-invoice detail report on top of the detail-report template base.
 * GetReportSql takes the select, join, where, data-authority and order-by fragments that the base
 * prepares, then adds filters from the search plan: labor-cost items, whether the customer and the
 * settlement customer match, retail customers, marketing organisation, expiry and the IsCancel
 * settlement state. For business and associate queries, the usual where clause is replaced by a
 * detail-ID subquery from the report-associate service. GetLeftJoinDictionary defines the table
 * aliases and joins that the join fragment is built from. InitReportSqlContext hides the two ID
 * columns and installs the data-authority column mapping from GetDataAuthFieldMapping.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.SCM.Base;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.BusinessApplication.Report.Detail;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.Util;
using Ufida.T.EAP.Privilege.Interface;

namespace Ufida.T.SA.Report.Service
{
    
    /// <summary>
    /// Detail report whose rows are invoice lines (SaleInvoice_b) joined to their invoice header
    /// (SaleInvoice) and to related lookup tables.
    /// </summary>
    public class SaleInvoiceDetailRpt : DetailReportTemplateBase
    {
        /// <summary>
        /// Assembles the SQL as select, join, where, data-authority, then order-by. Join fragments
        /// are appended before the {CustomerRelativities} placeholder is resolved, and the where
        /// clause is completed before it is appended.
        /// </summary>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {
            // The base fragments are appended straight after "select", so SelectSql must hold only
            // the column list.
            StringBuilder result = new StringBuilder("select ");
            //今日处理冲销发票记录
            sqlResult.WhereSql = sqlResult.WhereSql.Replace("='5794d3dd-7fe4-4b5c-af53-d21ddc13bf16'", " in ('5794d3dd-7fe4-4b5c-af53-d21ddc13bf16','201720e7-82f9-4c1f-aea9-0892a121eacd')");
            // An equality filter against the first GUID is widened to an IN list that also matches
            // the second GUID. The associate-query branch below discards this where clause.
            result.Append(sqlResult.SelectSql);
            // Invoice line and header IDs are always selected so rows can be traced back.
            // InitReportSqlContext marks both as hidden.
            result.Append(",SaleInvoice_b.id detailID,SaleInvoice.id voucherID");
            result.Append(sqlResult.JoinSql);
            // SASqlHelper.SetJoin may rebuild the builder, so the returned instance is kept and
            // used from here on.
            result = SASqlHelper.SetJoin(sqlResult, result, "SaleInvoice_b");

            #region 处理是否取自费
            // The inventory join is needed because the labor-cost filters added later refer to
            // Inventory.isLaborCost. It is added in both query branches, even though only the
            // non-associate branch adds those filters.
            if (sqlContext.SearchPlanInfo.SearchPlanItems["isLaborCost"] != null)
            {
                // Only "02" and "03" filter on inventory; "01" takes both kinds, so it needs no
                // join.
                if (sqlContext.SearchPlanInfo.SearchPlanItems["isLaborCost"].BeginValue == "02" || sqlContext.SearchPlanInfo.SearchPlanItems["isLaborCost"].BeginValue == "03")//只取非自费和取自费  
                {
                    //如果没有存货表
                    if (!sqlResult.JoinSql.ToLower().Contains("aa_inventory"))
                    {
                        // The check is case-insensitive, because JoinSql is lowercased before the
                        // search. This keeps the inventory table from being joined twice.
                        result.Append("inner join aa_inventory  as inventory on SaleInvoice_b.idinventory=inventory.id");
                    }
                }
            }
            #endregion
            //区分关联客户且往来客户
            if (sqlContext.SearchPlanInfo.SearchPlanItems["SaleInvoice_Relativities.id"] != null)
            {
                // Case-insensitive GUID match. This choice keeps only invoices whose customer
                // equals the settlement customer, and the next choice keeps only invoices where
                // they differ.
                if (string.Compare(sqlContext.SearchPlanInfo.SearchPlanItems["SaleInvoice_Relativities.id"].BeginValue, "B961675C-348B-4BF8-A265-621A58060685", true) == 0)
                {
                    // The placeholder sits in the SaleInvoice join condition defined in
                    // GetLeftJoinDictionary, so the filter ends up in that join's ON clause.
                    result.Replace("{CustomerRelativities}", " and SaleInvoice.idcustomer = SaleInvoice.idsettleCustomer");
                }
                else if (string.Compare(sqlContext.SearchPlanInfo.SearchPlanItems["SaleInvoice_Relativities.id"].BeginValue, "20F49536-D0FF-4FB8-9C7A-CD2C7101054B", true) == 0)
                {
                    result.Replace("{CustomerRelativities}", " and SaleInvoice.idcustomer <> SaleInvoice.idsettleCustomer");
                }
                else
                {
                    // Every path replaces the placeholder, so the braces never reach the database;
                    // any other value leaves the join unfiltered.
                    result.Replace("{CustomerRelativities}", " ");
                }
            }
            else
            {
                result.Replace("{CustomerRelativities}", " ");
            }
            // Built separately from result so both branches can produce a complete where clause
            // before the IsCancel filters are added.
            string whereSql = string.Empty;
            if (this.sqlContext.ReportSearchType == ReportSearchType.BusinessQuery
                || this.sqlContext.ReportSearchType == ReportSearchType.AssociateQuery)
            {
                //联查处理
                var reportService = ServiceFactory.getService<IReportAssociate>();

                // The associate service needs the name of the report the user drilled from, taken
                // from the "SourceReportName" query-string value.
                this.queryContext.ReportName = this.sqlContext.QueryString["SourceReportName"];
                var sourceResult = reportService.ExecuteAssociate(this.queryContext);
                string sql = sourceResult.DetailIDSql;
                // Puts " and " in front of the project-ID cast fragment in the associated
                // detail-ID SQL, so that condition joins the preceding ones.
                if (sql.Contains("isNull(cast(SaleInvoice_b.IDProject as varchar(100))"))
                {
                    sql = sql.Replace("isNull(cast(SaleInvoice_b.IDProject as varchar(100))", " and isNull(cast(SaleInvoice_b.IDProject as varchar(100)) ");
                }
                //之外的whereSql清空
                whereSql = " where SaleInvoice_b.id in (" + sql + ")";
            }
            else
            {
                // Starts from the base where clause, which already includes the widened IN filter.
                whereSql = sqlResult.WhereSql;
                #region 处理是否取自费
                if (sqlContext.SearchPlanInfo.SearchPlanItems["isLaborCost"] != null)
                {
                    // Values other than "01", "02" and "03" fall through the switch and add no
                    // filter.
                    switch (sqlContext.SearchPlanInfo.SearchPlanItems["isLaborCost"].BeginValue)
                    {
                        case "01"://两者都取  
                            break;
                        case "02"://只取非自费 
                            // Relies on the Inventory alias from the base join or from the join
                            // added above; the case-sensitivity of the alias depends on the
                            // database collation.
                            whereSql = whereSql + " and Inventory.isLaborCost=0 ";
                            break;
                        case "03"://只取自费
                            whereSql = whereSql + " and Inventory.isLaborCost=1 ";
                            break;
                    }
                }
                #endregion
                #region 市场组织下面的
                // Lets SASqlHelper rewrite the where clause for the marketing organisation. Its
                // result replaces whereSql rather than being appended to it.
                whereSql = SASqlHelper.GetChildMarketingOrganSql("SaleInvoice.IdMarketingOrgan", whereSql, sqlContext.SearchPlanInfo);
                #endregion

                // 过期启用后条件过滤
                whereSql += SCMHelper.GetExpiryWhereSql(this.sqlContext);

                // 过滤零售客户
                if (this.sqlContext.SearchPlanItems["ContainRetailCustomer"] != null)
                {
                    // Any value other than "1", including null, excludes retail customers;
                    // "1".Equals(null) is false.
                    var isContainRetailCustomer = sqlContext.SearchPlanItems["ContainRetailCustomer"].BeginValue;
                    var sqlFilterRetailCustomer = string.Empty;
                    if (!"1".Equals(isContainRetailCustomer))
                    {
                        // Drops invoices whose customer is an aa_partner row with SellCustomer=1.
                        sqlFilterRetailCustomer = @" AND ( not exists  (select id from aa_partner where SellCustomer=1 and SaleInvoice.idcustomer = aa_partner.id) )";
                        whereSql += sqlFilterRetailCustomer;
                    }
                }

                // SetWhere gets the finished condition text and returns the final where string.
                whereSql = SASqlHelper.SetWhere(sqlContext, new System.Text.StringBuilder(whereSql)).ToString();
            }

            // Applied after both branches, so associate queries are also narrowed by the IsCancel
            // choice.
            if (sqlContext.SearchPlanInfo.SearchPlanItems["IsCancel.Name"] != null)
            {
                // Exact, case-sensitive GUID comparison, unlike the case-insensitive match above.
                // ISNULL treats missing amounts as 0, so a line with both amounts null counts as
                // equal, for example 0 = 0.
                if (sqlContext.SearchPlanInfo.SearchPlanItems["IsCancel.Name"].BeginValue == "b482af0b-60ac-4b52-82b5-5cca7f9717d5")
                {
                    whereSql += " and ISNULL(SaleInvoice_b.origSettleAmount,0)=ISNULL(SaleInvoice_b.origTaxAmount,0)";
                }
                else if (sqlContext.SearchPlanInfo.SearchPlanItems["IsCancel.Name"].BeginValue == "03f167c8-4494-44ea-b6eb-ecb2539a85a0")
                {
                    whereSql += " and ISNULL(SaleInvoice_b.origSettleAmount,0)<>ISNULL(SaleInvoice_b.origTaxAmount,0)";
                }
            }
            // The order-by fragment must come last. The data-authority fragment is appended right
            // after the where clause, so it continues that condition.
            result.Append(whereSql);
            result.Append(sqlResult.DataAuthSql);
            result.Append(sqlResult.OrderBySql);
            // Rewrites every column reference starting with "SaleInvoiceDetailDTO.p" to use the
            // SaleInvoice_b alias; for example, "SaleInvoiceDetailDTO.price" becomes
            // "SaleInvoice_b.price".
            return result.ToString().Replace("SaleInvoiceDetailDTO.p", "SaleInvoice_b.p");
        }


        /// <summary>
        /// The base call must run first because it fills sqlContext, which the following lines
        /// change and return.
        /// </summary>
        protected override  DetailReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {
            base.InitReportSqlContext(c);
            sqlContext = sqlContext;
            // Both IDs are selected in GetReportSql for tracing rows but are kept out of the
            // visible report columns.
            sqlContext.NoShowFields.Add("voucherID");
            sqlContext.NoShowFields.Add("detailID");
            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();
            return sqlContext;
        }

        /// <summary>
        /// Maps each alias to a table, join keyword, parent alias, ON condition and a flag. The
        /// flag is "true" only for SaleInvoice_b, the base table of the FROM clause.
        /// </summary>
        protected override Dictionary<string, Dictionary<string, string>> GetLeftJoinDictionary()
        {
            Dictionary<string, Dictionary<string, string>> LeftJoinLookTables = new Dictionary<string, Dictionary<string, string>>();
            LeftJoinLookTables["SaleInvoice_b"] = ReportSqlBuilder.GetLeftTableMapping("Sa_SaleInvoice_b", " from", "", "", "true");  //始终要作为主表
            // The {CustomerRelativities} placeholder in this condition must be replaced by
            // GetReportSql before the SQL runs.
            LeftJoinLookTables["SaleInvoice"] = ReportSqlBuilder.GetLeftTableMapping("SA_SaleInvoice ", " Inner join ", "SaleInvoice_b", "SaleInvoice_b.idSaleInvoiceDTO=SaleInvoice.id {CustomerRelativities}", "false");

            LeftJoinLookTables["SourceVoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType ", "left join", "SaleInvoice_b", "SaleInvoice_b.idSourceVoucherType=SourceVoucherType.id", "false");
            // An inner join, so invoice lines without a matching inventory row are dropped
            // whenever this alias is used.
            LeftJoinLookTables["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory ", " Inner join", "SaleInvoice_b", "SaleInvoice_b.idInventory=Inventory.id", "False");
            LeftJoinLookTables["InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass ", "left join", "Inventory", "Inventory.idinventoryclass=InventoryClass.id", "False");
            LeftJoinLookTables["Brand"] = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join ", "Inventory", "Inventory.productInfo=Brand.id", "false");

            LeftJoinLookTables["Clerk"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person ", "left join", "SaleInvoice", "SaleInvoice.idclerk=Clerk.id", "False");
            LeftJoinLookTables["Currency"] = ReportSqlBuilder.GetLeftTableMapping("AA_Currency ", " left join ", "SaleInvoice", "SaleInvoice.idcurrency=Currency.id", "false");

            // Customer is also an inner join. The customer-type and sales-department or salesman
            // aliases below hang off it, so the join becomes a prerequisite when they are used.
            LeftJoinLookTables["Customer"] = ReportSqlBuilder.GetLeftTableMapping("AA_Partner ", "Inner join", "SaleInvoice", "SaleInvoice.idcustomer=Customer.id", "False");
            LeftJoinLookTables["CustomerClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", "left join", "Customer", "Customer.idpartnerclass=CustomerClass.id", "False");

            LeftJoinLookTables["Department"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department ", "left join", "SaleInvoice", "SaleInvoice.iddepartment=Department.id", "False");
            LeftJoinLookTables["District"] = ReportSqlBuilder.GetLeftTableMapping("AA_District ", "left join", "Customer", "Customer.iddistrict=District.id", "False");

            LeftJoinLookTables["InvoiceCustomer"] = ReportSqlBuilder.GetLeftTableMapping("AA_Partner ", "left join", "SaleInvoice", "SaleInvoice.IDInvoiceCustomer=InvoiceCustomer.id", "False");
            LeftJoinLookTables["InvoiceCustomerClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", "left join", "InvoiceCustomer", "InvoiceCustomer.idpartnerclass=InvoiceCustomerClass.id", "False");

            LeftJoinLookTables["InvoiceType"] = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join ", "SaleInvoice", "InvoiceType.id=SaleInvoice.invoiceType", "false");
            LeftJoinLookTables["IsCancel"] = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join ", "SaleInvoice", "IsCancel.id=SaleInvoice.isCancel", "false");
            LeftJoinLookTables["ReciveType"] = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join ", "SaleInvoice", "ReciveType.id=SaleInvoice.reciveType", "false");

            LeftJoinLookTables["SettleCustomer"] = ReportSqlBuilder.GetLeftTableMapping("AA_Partner ", "left join", "SaleInvoice", "SaleInvoice.idsettleCustomer=SettleCustomer.id", "False");
            LeftJoinLookTables["SettleCustomerClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", "left join", "SettleCustomer", "SettleCustomer.idpartnerclass=SettleCustomerClass.id", "False");

            LeftJoinLookTables["Unit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", " left join ", "SaleInvoice_b", "SaleInvoice_b.idunit=Unit.id", "false");
            LeftJoinLookTables["Unit2"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", " left join ", "SaleInvoice_b", "SaleInvoice_b.idunit2=Unit2.id", "false");

            LeftJoinLookTables["VoucherState"] = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", "left join", "SaleInvoice", "SaleInvoice.voucherState=VoucherState.id", "False");
            LeftJoinLookTables["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse ", " left join ", "SaleInvoice_b", "SaleInvoice_b.idwarehouse=Warehouse.id", "false");

            LeftJoinLookTables["SaleDepartment"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department ", " left join ", "Customer", "Customer.idsaledepartment=SaleDepartment.id", "false");
            LeftJoinLookTables["SaleMan"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person ", " left join ", "Customer", "Customer.idsaleman=SaleMan.id", "false");

            LeftJoinLookTables["SettleSaleDepartment"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department ", " left join ", "SettleCustomer", "SettleCustomer.idsaledepartment=SettleSaleDepartment.id", "false");
            LeftJoinLookTables["SettleSaleMan"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person ", " left join ", "SettleCustomer", "SettleCustomer.idsaleman=SettleSaleMan.id", "false");

            // The parent alias is Project, which is defined on the next entry and joins from
            // SaleInvoice_b.idproject.
            LeftJoinLookTables["Project_ProjectClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass ", " left join ", "Project", "Project.idClass=Project_ProjectClass.id", "false");
            LeftJoinLookTables["Project"] = ReportSqlBuilder.GetLeftTableMapping("AA_Project ", " left join ", "SaleInvoice_b", "SaleInvoice_b.idproject=Project.id", "false");

            //业务类型
            LeftJoinLookTables["BusinessType"] = ReportSqlBuilder.GetLeftTableMapping("AA_BusiType ", " left join ", "SaleInvoice", "SaleInvoice.idbusinesstype=BusinessType.id", "false");
            //市场组织
            LeftJoinLookTables["SaleInvoice_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan ", " Inner join ", "SaleInvoice", "SaleInvoice.IdmarketingOrgan=SaleInvoice_MarketingOrgan.id", "false");

            //客户类型
            LeftJoinLookTables["CustomerType"] = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join ", "Customer", "Customer.CustomerType=CustomerType.id", "false");

            //单据来源
            LeftJoinLookTables["DataSource"] = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join ", "SaleInvoice", "SaleInvoice.DataSource=DataSource.id", "false");
            return LeftJoinLookTables;
        }

        /// <summary>
        /// Maps data-authority object types to the invoice columns they restrict; the base appends
        /// the resulting filter as DataAuthSql.
        /// </summary>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            Dictionary<string, string> dicDataAuthFieldMapping = new Dictionary<string, string>();
            dicDataAuthFieldMapping["DepartmentDTO"] = "SaleInvoice.IDDepartment";
            dicDataAuthFieldMapping["InventoryDTO"] = "SaleInvoice_b.IDInventory";
            dicDataAuthFieldMapping["PersonDTO"] = "SaleInvoice.IDClerk";
            // One partner permission covers three columns, given as a comma-separated list:
            // customer, invoice customer and settlement customer.
            dicDataAuthFieldMapping["PartnerDTO"] = "SaleInvoice.IDCustomer,SaleInvoice.idinvoiceCustomer,SaleInvoice.idsettleCustomer";
            dicDataAuthFieldMapping["UserDTO"] = "SaleInvoice.MakerId";
            dicDataAuthFieldMapping["ProjectDTO"] = "SaleInvoice_b.idproject";
            dicDataAuthFieldMapping["WarehouseDTO"] = "SaleInvoice_b.idwarehouse";
            return dicDataAuthFieldMapping;
        }
    }
}
