/*
 * Builds the SQL for a sale-invoice line report and a detail-id query for the associate request.
 * InitReportSqlContext creates the shared sqlContext with the alias-to-join map from
 * GetLeftJoinDictionary, computed columns and data-permission columns. GetReportSql then assembles
 * select, joins, where, permission, grouping and ordering text, and last fills the {flag},
 * {IsLaborCost} and {CustomerRalation} placeholders that the join templates leave behind.
 * GetSpecialTableExpression supplies the receipt and settlement subqueries and, as a side effect,
 * stores the BackVoucherState search value in a field that GetReportSql later reads to choose the
 * flag. ExecuteAssociate builds its own context but reuses the same join map and the static filter
 * helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.QueryExt.Util;
using Ufida.T.EAP.DBLayer;
using Ufida.T.SA.DTO;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Execution;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication.Report.Sche;
using Ufida.T.SCM.Base;
using Ufida.T.BAP.Util;
using Ufida.T.EAP.Query.Interface;
using Ufida.T.EAP.QueryExt;
using Ufida.T.EAP.Query.UI;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.ReportModel;
using ReportSolution = Ufida.T.EAP.ReportModel.ReportSolution;
namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// Instance state is the inherited sqlContext plus backVoucherState, so calls on one instance
    /// depend on the order in which they run.
    /// </summary>
    public class SaleInvoiceExecuteRpt : ExecutionReportTemplateBase, IReportAssociate
    {

        /// <summary>
        /// Collects report options as string pairs: whether the current report solution has no
        /// grouping columns, one flag per multi-level grouping column, the BackVoucherState value
        /// when set, and the where, permission and order-by SQL. Report name and user come from the
        /// inherited sqlContext cast to ReportSqlContext, so that context must be initialised
        /// before the call.
        /// </summary>
        public Dictionary<string, string> getSearchAndGroupOptions(object userId, string whereSql, ReportSearchType reportSearchType)
        {
            Dictionary<string, string> result = new Dictionary<string, string>();
            ReportSolution reportSolution = TReportControler.GetReportSolutionFromName(((ReportSqlContext)sqlContext).ReportName, ((ReportSqlContext)sqlContext).UserID);
            GroupColumnInfoCollection groupColumnInfoCollection = TReportControler.GetGroupColumnInfoCollectionFromReportSolution(reportSolution);
            // A solution with no grouping columns is a detail listing, and one or more grouping
            // columns turn isDetail to False. Values go through bool.ToString, so they read "True"
            // or "False".
            bool isDetail = true;
            if (groupColumnInfoCollection.GroupColumnInfos.Count > 0)
            {
                isDetail = false;
            }
            result["isDetail"] = isDetail.ToString();
            // Each flag tells whether the named id column is grouped on multiple levels in the
            // solution's grouping set.
            result["isDistrict"] = groupColumnInfoCollection.IsExistMutiLevelGroup("districtID").ToString();
            result["isPartnerClass"] = groupColumnInfoCollection.IsExistMutiLevelGroup("partnerClassID").ToString();
            result["isDepartment"] = groupColumnInfoCollection.IsExistMutiLevelGroup("departmentID").ToString();
            result["isInventoryClass"] = groupColumnInfoCollection.IsExistMutiLevelGroup("inventoryClassID").ToString();
            result["isSaleDepartment"] = groupColumnInfoCollection.IsExistMutiLevelGroup("saleDepartmentID").ToString();
            result["isSettlePartnerClass"] = groupColumnInfoCollection.IsExistMutiLevelGroup("settlePartnerClassID").ToString();
            result["isInvoicePartnerClass"] = groupColumnInfoCollection.IsExistMutiLevelGroup("invoicePartnerClassID").ToString();
            // Only the Simple search type selects the simple search plan; every other type falls
            // back to Normal.
            SearchStyle searchStyle = SearchStyle.Normal;
            if (reportSearchType == ReportSearchType.Simple)
            {
                searchStyle = SearchStyle.Simple;
            }
            ISearchService searchService = ServiceFactory.getService(typeof(ISearchService)) as ISearchService;
            SearchPlanInfo searchPlanInfo = searchService.GetCurrentSearchPlan(((ReportSqlContext)sqlContext).ReportName, searchStyle, ((ReportSqlContext)sqlContext).UserID);
            // The backVoucherState key is added only when the current plan exists and holds a
            // BackVoucherState value, so readers of the result must allow it to be absent.
            if (searchPlanInfo != null
                && searchPlanInfo.SearchPlanItems["BackVoucherState"] != null
                && searchPlanInfo.SearchPlanItems["BackVoucherState"].BeginValue != null)
            {
                result["backVoucherState"] = searchPlanInfo.SearchPlanItems["BackVoucherState"].BeginValue;
            }
            result["whereSql"] = BAP.BusinessApplication.Report.Util.ReportSqlBuilder.GetWhereSql(sqlContext);
            //增加权限和排序
            result["authSql"] = SaleReportAuthHelper.GetSaleInvoiceExecuteAuth();
            result["orderSql"] = TReportControler.GetReportColumnOrderBySQL(reportSolution);
            return result;
        }
        /// <summary>
        /// Assembles the report statement as text in a fixed order: select list and generated
        /// joins, extra joins, where conditions, retail and permission filters, group by or order
        /// by, then placeholder substitution. Substitution must come last because the join
        /// templates from GetLeftJoinDictionary, the injected ArapTmpInfo join and the Inventory
        /// join all carry placeholders.
        /// </summary>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {

            getSearchAndGroupOptions(((ReportSqlContext)sqlContext).UserID, sqlResult.WhereSql, ((ReportSqlContext)sqlContext).ReportSearchType);

            string IsLaborCost = string.Empty;
            string customerRalation = string.Empty;
            // When the IsLaborCost item or its value is missing, the empty string stays and is
            // replaced just below.
            if (((ReportSqlContext)sqlContext).SearchPlanInfo.SearchPlanItems["IsLaborCost"] != null
                && ((ReportSqlContext)sqlContext).SearchPlanInfo.SearchPlanItems["IsLaborCost"].BeginValue != null)
                IsLaborCost = ((ReportSqlContext)sqlContext).SearchPlanInfo.SearchPlanItems["IsLaborCost"].BeginValue;
            // The value is later pasted unquoted into comparisons such as {IsLaborCost}=02, so an
            // empty value or one containing a non-digit becomes "01", which lets all inventory
            // through. For example "02" is kept, while "x2" or "" become "01".
            if (string.IsNullOrEmpty(IsLaborCost) || !IsLaborCost.All(char.IsDigit))
                IsLaborCost = "01";

            if (((ReportSqlContext)sqlContext).SearchPlanInfo.SearchPlanItems["CustomerRalation"] != null
                && ((ReportSqlContext)sqlContext).SearchPlanInfo.SearchPlanItems["CustomerRalation"].BeginValue != null)
                customerRalation = ((ReportSqlContext)sqlContext).SearchPlanInfo.SearchPlanItems["CustomerRalation"].BeginValue;
            // An unset customer relation means All, which makes the SaleInvoice join condition
            // accept every invoice.
            if (string.IsNullOrEmpty(customerRalation))
                customerRalation = "All";

            // Select and join text come from the generated SqlResult; the where clause is appended
            // only after any extra joins added below.
            StringBuilder sBuilder = new StringBuilder("select ");
            sBuilder.Append(sqlResult.SelectSql);
            sBuilder.Append(" " + sqlResult.JoinSql);

            // When the generated joins lack ArapTmpInfo, its subquery is spliced in right after
            // the detail table's from clause by text replacement; if that exact from text is
            // absent the replacement does nothing. The ArapView join condition refers to
            // ArapTmpInfo.ArapCode, so this keeps that alias available.
            if (!((ReportSqlContext)sqlContext).CurrentLeftTablesCollection.ContainsKey("ArapTmpInfo"))
            {

                sBuilder.Replace("from Sa_SaleInvoice_b as SaleInvoiceDetailDTO", @" 
                    from Sa_SaleInvoice_b as SaleInvoiceDetailDTO 
                    left join  (select min(F1.code) as ArapCode ,F2.voucherDetailId 
                    from  ARAP_ReceivePayment F1,Arap_ReceivePayment_b F2
                    where F1.Id=F2.idArapReceivePaymentDTO and
                    (({flag}=0 and F1.voucherState<>'D6C5E975-900D-40D3-AEF0-5D189D230FB1') or ({flag}=1))
                    group by F2.voucherDetailId) as ArapTmpInfo on ArapTmpInfo.voucherDetailId=SaleInvoiceDetailDTO.Id 
                ");
            }

            // Inventory is joined here for labor-cost filtering only when no selected field has
            // already caused the Inventory join, and with "01" no filter is needed. When Inventory
            // is already joined, its mapped condition carries the same {IsLaborCost} test.
            if (IsLaborCost != "01" && !((ReportSqlContext)sqlContext).CurrentLeftTablesCollection.ContainsKey("Inventory"))
            {
                // After substitution, "02" yields (02=02 and Inventory.IsLaborCost=0) or (02=03
                // and ...), which keeps only items with IsLaborCost 0, and "03" keeps items with
                // 1. Other digits, such as "04", match neither branch, so the inner join drops
                // every row.
                sBuilder.AppendLine("inner join AA_Inventory Inventory on SaleInvoiceDetailDTO.idInventory=Inventory.id and (({IsLaborCost}=02 and Inventory.IsLaborCost=0) or ({IsLaborCost}=03 and Inventory.IsLaborCost=1))");
            }

            string reportSqlWhere = sqlResult.WhereSql;

            // Rewrites the where text for the marketing-organisation condition on
            // SaleInvoice.IdmarketingOrgan using the search plan; all later conditions are
            // appended to its result.
            reportSqlWhere = SASqlHelper.GetChildMarketingOrganSql("SaleInvoice.IdmarketingOrgan",
                                reportSqlWhere,
                                ((ReportSqlContext)sqlContext).SearchPlanInfo);

            //处理红单取消与未全额取消
            if (((ReportSqlContext)sqlContext).SearchPlanInfo.SearchPlanItems["SaleInvoice.IsCancel"] != null)
            {
                // The plan value is compared case-sensitively with a lowercase id. For that value
                // a row passes when the invoice carries that id, or when its settled original
                // amount equals the line's original tax amount with nulls counted as 0. For
                // example, tax 100 with settled 100 passes, while settled 60 passes only through
                // the invoice flag.
                if (((ReportSqlContext)sqlContext).SearchPlanInfo.SearchPlanItems["SaleInvoice.IsCancel"].BeginValue == "b482af0b-60ac-4b52-82b5-5cca7f9717d5")
                {
                    reportSqlWhere += " and ( SaleInvoice.isCancel = 'B482AF0B-60AC-4B52-82B5-5CCA7F9717D5'  or (ISNULL(OrigSettleAmounts.origSettleAmount,0)=ISNULL(SaleInvoiceDetailDTO.origTaxAmount,0)))";
                }
                else if (((ReportSqlContext)sqlContext).SearchPlanInfo.SearchPlanItems["SaleInvoice.IsCancel"].BeginValue == "03f167c8-4494-44ea-b6eb-ecb2539a85a0")
                {
                    // For the second value both parts must hold: the invoice carries that id and
                    // the settled original amount differs from the tax amount, for example 60
                    // against 100. A plan value matching neither id adds no condition.
                    reportSqlWhere += " and (SaleInvoice.isCancel = '03f167c8-4494-44ea-b6eb-ecb2539a85a0' and  ISNULL(OrigSettleAmounts.origSettleAmount,0)<>ISNULL(SaleInvoiceDetailDTO.origTaxAmount,0))";
                }
            }

            // Both cancel conditions reference OrigSettleAmounts, so its subquery is left-joined
            // when the where text mentions it and the generated joins lack it. The join goes
            // before the where text so it stays inside the from part, and the
            // GetSpecialTableExpression call refreshes backVoucherState again.
            if (!((ReportSqlContext)sqlContext).CurrentLeftTablesCollection.ContainsKey("OrigSettleAmounts") && reportSqlWhere.IndexOf("OrigSettleAmounts.origSettleAmount") > -1)
            {
                sBuilder.Append(" left join " + GetSpecialTableExpression("OrigSettleAmounts", ((ReportSqlContext)sqlContext)) + " OrigSettleAmounts on OrigSettleAmounts.voucherDetailID=SaleInvoiceDetailDTO.Id ");
            }

            sBuilder.Append(reportSqlWhere);

            // When the ContainRetailCustomer item is absent, no retail filter is added at all.
            if (((ReportSqlContext)sqlContext).SearchPlanItems["ContainRetailCustomer"] != null)
            {
                string containRetailCustomer = ((ReportSqlContext)sqlContext).SearchPlanItems["ContainRetailCustomer"].BeginValue;
                // Any value other than exactly "1", null included, excludes invoices whose
                // customer is a partner marked SellCustomer=1.
                if (!"1".Equals(containRetailCustomer))
                {

                    string retailSql = @" AND ( not exists  (select id from aa_partner where SellCustomer=1 and SaleInvoice.idcustomer = aa_partner.id) )";
                    sBuilder.Append(retailSql);
                }
            }

            // Data-permission conditions follow the business filters, inside the same where
            // clause.
            sBuilder.Append(sqlResult.DataAuthSql);

            // Grouping is added only for group reports that produced group-by columns. Original
            // reports get the generated order by instead, and other report types get neither.
            if (((ReportSqlContext)sqlContext).ReportType == ReportType.GroupReport && !string.IsNullOrEmpty(sqlResult.GroupBySql))
            {
                sBuilder.Append(" group by " + sqlResult.GroupBySql);
            }

            if (((ReportSqlContext)sqlContext).ReportType == ReportType.OriginalReport)
            {
                sBuilder.Append(sqlResult.OrderBySql);
            }

            // backVoucherState is filled by GetSpecialTableExpression, which runs during
            // GetLeftJoinDictionary in InitReportSqlContext and again for the OrigSettleAmounts
            // join above. "0" sets flag 0, which excludes receipts in the listed voucherState. Any
            // other value sets 1 and keeps them all, and an empty string also compares unequal to
            // "0", so it gives 1.
            if (backVoucherState.CompareTo("0") == 0)
            {
                sBuilder = sBuilder.Replace("{flag}", "0");
            }
            else
            {
                sBuilder = sBuilder.Replace("{flag}", "1");
            }
            // Only the customer relation is quote-escaped, because its placeholder sits inside
            // quotes in the SaleInvoice join; for example a'b becomes a''b. IsLaborCost is
            // inserted bare and holds only digits after the check above.
            sBuilder = sBuilder.Replace("{IsLaborCost}", IsLaborCost).Replace("{CustomerRalation}", customerRalation.Replace("'", "''"));
            return sBuilder.ToString();
        }

        /// <summary>
        /// Creates the shared sqlContext and registers what GetReportSql relies on: the alias join
        /// map, computed columns by name, hidden fields and the data-permission column map.
        /// Building the join map calls GetSpecialTableExpression, which sets backVoucherState as a
        /// side effect.
        /// </summary>
        protected override ExecutionReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {
            sqlContext = new ExecutionReportSqlContextBuilder(c).GenerateReportSqlContext();
            ((ReportSqlContext)sqlContext).FieldsAndLeftTablesMappingInfo = GetLeftJoinDictionary(sqlContext);
            ((ReportSqlContext)sqlContext).SpecialFields.Add("UnOrigCashAmount", @"(case when SaleInvoice.isCancel = 'B482AF0B-60AC-4B52-82B5-5CCA7F9717D5' then 0
                                                                else 
                                                                   (isnull(SaleInvoiceDetailDTO.OrigTaxAmount,0) - isnull(OrigSettleAmounts.origSettleAmount,0))
                                                                end)
                                                                ");
            ((ReportSqlContext)sqlContext).SpecialFields.Add("UnSettleAmount", @"(case when SaleInvoice.isCancel = 'B482AF0B-60AC-4B52-82B5-5CCA7F9717D5' then 0
                                                                else 
                                                    (isnull(SaleInvoiceDetailDTO.TaxAmount,0) - isnull(OrigSettleAmounts.settleAmount,0))
                                    end)");
            ((ReportSqlContext)sqlContext).SpecialFields.Add("subunitname","ReportSubunitName.name");
            ((ReportSqlContext)sqlContext).SpecialFields.Add("subQuantity", "(" + SCM.Base.SCMHelper.GetReportSubQuantity(QuantityPrecision, "UnitBase", "SaleInvoiceDetailDTO.idbaseunit", "SaleInvoiceDetailDTO.basequantity", "SaleInvoiceDetailDTO.subQuantity") + ")");

            ((ReportSqlContext)sqlContext).NoShowFields.Add("CustomerInventoryCode");
            ((ReportSqlContext)sqlContext).NoShowFields.Add("saleDeliveryID");

            ((ReportSqlContext)sqlContext).DataAuthFieldMapping = GetDataAuthFieldMapping();
            return sqlContext;
        }

        /// <summary>
        /// Holds the BackVoucherState search value. GetSpecialTableExpression writes it, defaulting
        /// to "0", and GetReportSql reads it to choose the {flag} value, so it carries state
        /// between calls on the same instance.
        /// </summary>
        private string backVoucherState = string.Empty;
        /// <summary>
        /// Returns in DetailIDSql an SQL fragment that selects the sale-invoice line ids matching
        /// the current search, or, for two original-report sources, a single quoted voucher id. It
        /// builds its own ReportSqlContext rather than using the shared sqlContext.
        /// </summary>
        public ReportAssociateResult ExecuteAssociate(ReportQueryContext c)
        {
            ReportSqlContext context = new ReportSqlContextBuilder<ReportSqlContext>(c).GenerateReportSqlContext();

            context.FieldsAndLeftTablesMappingInfo = GetLeftJoinDictionary(context);
            // In this path Inventory is a plain inner join without the {IsLaborCost} test. The
            // labor-cost filter is added as an exists condition by AppendLaborCostInventoryWhere
            // instead, and no {IsLaborCost} substitution takes place here.
            context.FieldsAndLeftTablesMappingInfo["Inventory"] =
                ReportSqlBuilder.GetLeftTableMapping("AA_Inventory ", "Inner join", "SaleInvoiceDetailDTO", "SaleInvoiceDetailDTO.idInventory=Inventory.id ", "False");
            string whereSql = BAP.BusinessApplication.Report.Util.ReportSqlBuilder.GetWhereSql(context);
            // {leftTable} marks where an optional OrigSettleAmounts join goes, and every path
            // below replaces it, either with that join or with nothing.
            string detailId = @" select id from Sa_SaleInvoice_b SaleInvoiceDetailDTO 
                           {leftTable} " + whereSql;

            // Only OriginalReport counts as original; group and other report types take the
            // filtered id-select path.
            bool isOriginal = false;
            if (context.ReportType == ReportType.OriginalReport)
            {
                isOriginal = true;
            }
            else
            {
                isOriginal = false;
            }

            if (isOriginal)
            {
                string keyValue = string.Empty;
                // For original reports the voucherID query value must be present, because it is
                // lowercased before the report name is checked. Quotes are doubled and the id is
                // wrapped as a literal, so ABC becomes 'abc'.
                keyValue = context.QueryString["voucherID"].ToLower().Replace("'", "''");
                // Only these two report names switch the result to the literal id; for any other
                // name the select built above is kept.
                if (context.QueryString["ReportName"] == "SA_SaleInvoiceDetailRpt")
                {
                    detailId = "'" + keyValue + "'";
                }
                if (context.QueryString["ReportName"] == "ARAP_ReceiveVoucherExecuteRpt")
                {
                    detailId = "'" + keyValue + "'";
                }
            }
            else
            {
                // For non-original reports the labor-cost exists filter is appended, and any
                // {CustomerRalation} placeholder in the text is filled.
                detailId = detailId + AppendLaborCostInventoryWhere(context);
                detailId = AppendCustomerRalation(detailId, context);
            }

            ReportAssociateResult result = new ReportAssociateResult();
            if (!isOriginal)
            {
                // The cancel filters follow the settled-amount parts of those in GetReportSql,
                // without the invoice-flag alternative. Whenever the IsCancel item exists the
                // OrigSettleAmounts join is inserted, even if its value matches neither id.
                if (context.SearchPlanInfo.SearchPlanItems["SaleInvoice.IsCancel"] != null)
                {
                    if (context.SearchPlanInfo.SearchPlanItems["SaleInvoice.IsCancel"].BeginValue == "b482af0b-60ac-4b52-82b5-5cca7f9717d5")
                    {
                        detailId += " and ISNULL(OrigSettleAmounts.origSettleAmount,0)=ISNULL(SaleInvoiceDetailDTO.origTaxAmount,0)";
                    }
                    else if (context.SearchPlanInfo.SearchPlanItems["SaleInvoice.IsCancel"].BeginValue == "03f167c8-4494-44ea-b6eb-ecb2539a85a0")
                    {
                        detailId += " and ISNULL(OrigSettleAmounts.origSettleAmount,0)<>ISNULL(SaleInvoiceDetailDTO.origTaxAmount,0)";
                    }
                    detailId = detailId.Replace("{leftTable}", " left join " + GetSpecialTableExpression("OrigSettleAmounts", context) + @" OrigSettleAmounts on OrigSettleAmounts.voucherDetailID=SaleInvoiceDetailDTO.Id ");
                }
                else detailId = detailId.Replace("{leftTable}", "");
            }
            else
            {
                detailId = detailId.Replace("{leftTable}", "");
            }
            result.DetailIDSql = detailId;

            // The joined column holds enum ids (ReciveType.id=SaleInvoice.reciveType), so the five
            // known text literals are rewritten to their ids. Only the exact form reciveType='...'
            // without spaces is matched, and reciveType = '...' stays unchanged.
            if (result.DetailIDSql.Contains("reciveType="))
            {
                StringBuilder builder = new StringBuilder(result.DetailIDSql.ToString());
                builder.Replace("reciveType='其它'", "reciveType='EF370928-98F5-4312-A1C6-021587D17AF1'")
                       .Replace("reciveType='限期收款'", "reciveType='BBC536FC-66AB-4472-90E9-217EA5A89905'")
                       .Replace("reciveType='月结'", "reciveType='8C49D61C-5FD9-4D49-96E3-4A0A7E16F28B'")
                       .Replace("reciveType='全额订金'", "reciveType='8F14232A-D89F-491E-B35E-A5AE6FFFD3A1'")
                       .Replace("reciveType='全额现结'", "reciveType='E5FF6640-401B-4A3F-BB34-C7A52F7874C0'");
                result.DetailIDSql = builder.ToString();
            }
            return result;
        }

        

        /// <summary>
        /// Maps each report table alias to a join spec from ReportSqlBuilder.GetLeftTableMapping.
        /// The arguments are the table or subquery text, the join kind, the alias or aliases the ON
        /// condition refers to, the ON condition, and a flag passed as text. Placeholders left in
        /// these strings are filled later by GetReportSql or AppendCustomerRalation.
        /// </summary>
        protected Dictionary<string, Dictionary<string, string>> GetLeftJoinDictionary(ReportSqlContext sqlContext)
        {
            Dictionary<string, Dictionary<string, string>> dictionary = new Dictionary<string, Dictionary<string, string>>();
            // The detail table is the root of the from clause and refers to no other alias.
            dictionary["SaleInvoiceDetailDTO"] = ReportSqlBuilder.GetLeftTableMapping("Sa_SaleInvoice_b", " from", "", "", "true");
            // The header join also applies the customer relation. All passes every invoice,
            // TheSame keeps invoices whose customer equals the settle customer, and InDifferent
            // keeps those where the two differ. Because this is an inner join, any other value
            // matches no branch and removes every row.
            dictionary["SaleInvoice"] =
                ReportSqlBuilder.GetLeftTableMapping("SA_SaleInvoice ", " Inner join ", "SaleInvoiceDetailDTO", "SaleInvoiceDetailDTO.idSaleInvoiceDTO=SaleInvoice.id " +
                @"and ('{CustomerRalation}'='All' or ('{CustomerRalation}'='TheSame' and SaleInvoice.idcustomer = SaleInvoice.idsettleCustomer) " +
                @"or ('{CustomerRalation}'='InDifferent' and SaleInvoice.idcustomer <> SaleInvoice.idsettleCustomer))", "false");
            // Inventory is an inner join filtered by labor cost: 01 keeps all items, 02 only
            // IsLaborCost=0, and 03 only IsLaborCost=1.
            dictionary["Inventory"] =
                ReportSqlBuilder.GetLeftTableMapping("AA_Inventory ", "Inner join", "SaleInvoiceDetailDTO",
                "SaleInvoiceDetailDTO.idInventory=Inventory.id and (({IsLaborCost}=01) or ({IsLaborCost}=02 and Inventory.IsLaborCost=0) or ({IsLaborCost}=03 and Inventory.IsLaborCost=1))", "False");
            dictionary["InventoryClass"] =
                ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass ", "left join", "Inventory", "Inventory.idinventoryclass=InventoryClass.id", "False");
            dictionary["Brand"] =
                ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join ", "Inventory", "Inventory.productInfo=Brand.id", "false");
            dictionary["Clerk"] =
                ReportSqlBuilder.GetLeftTableMapping("AA_Person ", "left join", "SaleInvoice", "SaleInvoice.idclerk=Clerk.id", "False");
            dictionary["Currency"] =
                ReportSqlBuilder.GetLeftTableMapping("AA_Currency ", " left join ", "SaleInvoice", "SaleInvoice.idcurrency=Currency.id", "false");
            dictionary["Customer"] =
                ReportSqlBuilder.GetLeftTableMapping("AA_Partner ", "left join", "SaleInvoice", "SaleInvoice.idcustomer=Customer.id", "False");
            dictionary["CustomerClass"] =
                ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", "left join", "Customer", "Customer.idpartnerclass=CustomerClass.id", "False");
            dictionary["Department"] =
                ReportSqlBuilder.GetLeftTableMapping("AA_Department ", "left join", "SaleInvoice", "SaleInvoice.iddepartment=Department.id", "False");
            dictionary["District"] =
                ReportSqlBuilder.GetLeftTableMapping("AA_District ", "left join", "Customer", "Customer.iddistrict=District.id", "False");
            dictionary["InvoiceCustomer"] =
                ReportSqlBuilder.GetLeftTableMapping("AA_Partner ", "left join", "SaleInvoice", "SaleInvoice.IDInvoiceCustomer=InvoiceCustomer.id", "False");
            dictionary["InvoiceCustomerClass"] =
                ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", "left join", "InvoiceCustomer", "InvoiceCustomer.idpartnerclass=InvoiceCustomerClass.id", "False");
            dictionary["IsCancel"] =
                ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join ", "SaleInvoice", "IsCancel.id=SaleInvoice.isCancel", "false");
            dictionary["BusinessType"] =
                ReportSqlBuilder.GetLeftTableMapping("AA_BusiType ", " left join  ", "SaleInvoice", "SaleInvoice.idbusinesstype=BusinessType.id", "false");
            dictionary["SaleInvoice_MarketingOrgan"] =
                ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan", "left join", "SaleInvoice", "SaleInvoice.idmarketingOrgan=SaleInvoice_MarketingOrgan.id", "false");
            dictionary["CustomerType"] =
                ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join ", "Customer", "Customer.CustomerType=CustomerType.id", "false");
            dictionary["ReciveType"] =
                ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join ", "SaleInvoice", "ReciveType.id=SaleInvoice.reciveType", "false");
            dictionary["SettleCustomer"] =
                ReportSqlBuilder.GetLeftTableMapping("AA_Partner ", "left join", "SaleInvoice", "SaleInvoice.idsettleCustomer=SettleCustomer.id", "False");
            dictionary["SettleCustomerClass"] =
                ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", "left join", "SettleCustomer", "SettleCustomer.idpartnerclass=SettleCustomerClass.id", "False");
            dictionary["Unit"] =
                ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", " Inner join ", "SaleInvoiceDetailDTO", "SaleInvoiceDetailDTO.idunit=Unit.id", "false");
            dictionary["Unit2"] =
                ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", " left join ", "SaleInvoiceDetailDTO", "SaleInvoiceDetailDTO.idunit2=Unit2.id", "false");
            dictionary["UnitSub"] =
                ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", " left join ", "SaleInvoiceDetailDTO", "SaleInvoiceDetailDTO.idsubunit=UnitSub.id", "false");
            dictionary["UnitBase"] =
                ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", " Inner join ", "SaleInvoiceDetailDTO", "SaleInvoiceDetailDTO.idbaseunit=UnitBase.id", "false");
            dictionary["Warehouse"] =
                ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse ", " left join ", "SaleInvoiceDetailDTO", "SaleInvoiceDetailDTO.idwarehouse=Warehouse.id", "false");
            dictionary["SaleDepartment"] =
                ReportSqlBuilder.GetLeftTableMapping("AA_Department ", " left join ", "Customer", "Customer.idsaledepartment=SaleDepartment.id", "false");
            dictionary["SaleMan"] =
                ReportSqlBuilder.GetLeftTableMapping("AA_Person ", " left join ", "Customer", "Customer.idsaleman=SaleMan.id", "false");
            dictionary["SettleSaleDepartment"] =
                ReportSqlBuilder.GetLeftTableMapping("AA_Department ", " left join ", "SettleCustomer", "SettleCustomer.idsaledepartment=SettleSaleDepartment.id", "false");
            dictionary["SettleSaleMan"] =
                ReportSqlBuilder.GetLeftTableMapping("AA_Person ", " left join ", "SettleCustomer", "SettleCustomer.idsaleman=SettleSaleMan.id", "false");
            // UnitBase and UnitSub are also set earlier. Indexer assignment replaces those
            // entries, so the returned map holds these left-join versions.
            dictionary["UnitBase"] =
                ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", " left join ", "SaleInvoiceDetailDTO", "SaleInvoiceDetailDTO.idbaseunit=UnitBase.id", "false");
            dictionary["UnitSub"] =
                ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", " left join ", "SaleInvoiceDetailDTO", "SaleInvoiceDetailDTO.idsubunit=UnitSub.id", "false");
            // Enum-backed aliases such as InvoiceType and VoucherState join a subselect of
            // eap_EnumItem restricted to one idEnum, so the same table can appear under several
            // aliases.
            dictionary["InvoiceType"] =
                ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='7864EAB3-C36C-4FF3-8CD3-144421143864' )  "," left join ", "SaleInvoice", "SaleInvoice.invoiceType=InvoiceType.id", "false");
            // The ArapView ON condition depends on ArapTmpInfo, matching the receipt code chosen
            // there. Each line therefore joins only the rows of the receipt with the lowest code
            // among its receipts.
            dictionary["ArapView"] =
                ReportSqlBuilder.GetLeftTableMapping(GetSpecialTableExpression("ArapView", sqlContext), " left join ", @" SaleInvoiceDetailDTO ", @" SaleInvoiceDetailDTO.id = ArapView.voucherDetailId  and  ArapView.ArapCode=ArapTmpInfo.ArapCode    ", "false");
            dictionary["VoucherState"] =
                ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846' )  ", " left join ", "SaleInvoice", "SaleInvoice.VoucherState=VoucherState.id", "false");
            dictionary["Project"] =
                ReportSqlBuilder.GetLeftTableMapping("AA_Project ", " left join ", "SaleInvoiceDetailDTO", "SaleInvoiceDetailDTO.idproject=Project.id", "false");
            dictionary["Project_ProjectClass"] =
                ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass ", " left join ", "Project", "Project.idclass=Project_ProjectClass.id", "false");
            // Subquery aliases take their text from GetSpecialTableExpression, and each of those
            // calls also refreshes backVoucherState from the search plan.
            dictionary["OrigSettleAmounts"] =
                ReportSqlBuilder.GetLeftTableMapping(GetSpecialTableExpression("OrigSettleAmounts", sqlContext), "left join", " SaleInvoiceDetailDTO ", " OrigSettleAmounts.voucherDetailID=SaleInvoiceDetailDTO.Id ", "False");
            dictionary["ArapTmpInfo"] =
                ReportSqlBuilder.GetLeftTableMapping(GetSpecialTableExpression("ArapTmpInfo", sqlContext), "left join", @" SaleInvoiceDetailDTO ", @" ArapTmpInfo.voucherDetailId=SaleInvoiceDetailDTO.Id  ", "False");
            dictionary["Member"] =
                ReportSqlBuilder.GetLeftTableMapping("AA_DR_Member", "Left join", "SaleInvoice", "SaleInvoice.idMember=Member.id", "false");
            //  辅助计量单位名称和换算后数量或被计量换算后价格关系表
            dictionary["ReportSubunitName"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", "Left join", "SaleInvoiceDetailDTO,Inventory,UnitBase", "inventory."+SCM.Base.SCMHelper.GetSubUnit(sqlContext,DefaultUnit)+"=ReportSubunitName.id and ReportSubunitName.isSingleUnit!=1", "False");
            // Both sub-unit joins pick the inventory column named by SCMHelper.GetSubUnit with
            // DefaultUnit, and ReportSubunitPrice also matches the inventory id to select its
            // price row.
            dictionary["ReportSubunitPrice"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryUnitPrice", "left join", "SaleInvoiceDetailDTO,Inventory,UnitBase", "ReportSubunitPrice.idunit=inventory." + SCM.Base.SCMHelper.GetSubUnit(sqlContext, DefaultUnit)+"  and inventory.id=ReportSubunitPrice.Idinventory", "false");

            return dictionary;
        }

        /// <summary>
        /// Returns the subquery text for ArapView, ArapTmpInfo or OrigSettleAmounts, and an empty
        /// string for any other alias. Before choosing, it copies the BackVoucherState search value
        /// into backVoucherState, defaulting to "0". If the plan has no such item, the field keeps
        /// its previous value and is reset only when empty.
        /// </summary>
        private string GetSpecialTableExpression(string tableAliasName, ReportSqlContext sqlContext)
        {
            string expression = string.Empty;

            if (sqlContext.SearchPlanInfo.SearchPlanItems["BackVoucherState"] != null
                && sqlContext.SearchPlanInfo.SearchPlanItems["BackVoucherState"].BeginValue != null)
            {
                backVoucherState = sqlContext.SearchPlanInfo.SearchPlanItems["BackVoucherState"].BeginValue;
            }
            if (string.IsNullOrEmpty(backVoucherState))
                backVoucherState = "0";

            switch (tableAliasName)
            {
                case "ArapView":
                    // Returns distinct receipt header and line pairs together with the receipt
                    // code. {flag}=0 drops receipts whose voucherState equals the listed id, and
                    // {flag}=1 keeps all.
                    expression = @"
                            (select distinct F1.Id as ID,F1.code as ArapCode,F2.voucherDetailId 
                            from  ARAP_ReceivePayment F1,ARAP_ReceivePayment_b F2
                            where F1.Id=F2.idArapReceivePaymentDTO 
                            and  (({flag}=0 and F1.voucherState<>'D6C5E975-900D-40D3-AEF0-5D189D230FB1') or ({flag}=1)))             
                        ";
                    break;
                case "ArapTmpInfo":
                    // Gives one row per source line id, carrying the smallest receipt code among
                    // its receipts under the same {flag} rule.
                    expression = @"
                        (select min(F1.code) as ArapCode ,F2.voucherDetailId 
                            from  ARAP_ReceivePayment F1,Arap_ReceivePayment_b F2
                            where F1.Id=F2.idArapReceivePaymentDTO and
                            (({flag}=0 and F1.voucherState<>'D6C5E975-900D-40D3-AEF0-5D189D230FB1') or ({flag}=1))
                            group by F2.voucherDetailId) ";
                    break;
                case "OrigSettleAmounts":
                    // With "0", only settlement documents in the listed voucherState count, and
                    // the break leaves the switch. Any other value skips that branch and falls
                    // through to the unfiltered version below.
                    if (backVoucherState.CompareTo("0") == 0)
                    {
                        // Adds up, per source line, the amounts from receipt lines, strike-balance
                        // second details and strike-balance first details, through union all and
                        // an outer sum. For example, 30 on a receipt and 20 from a strike balance
                        // for the same line give origsettleamount 50. First details are excluded
                        // for the listed business type unless the first and second partner are
                        // equal.
                        expression = @"( select 
                                        SUM(xxx.origCurrentAmount) origsettleamount,
                                        SUM(xxx.currentAmount) settleamount,
                                        xxx.voucherDetailID
                                    from (
                                    select  SUM(Isnull(arap_b.origCurrentAmount,0)) origCurrentAmount,
                                            SUM(Isnull(arap_b.currentAmount,0)) currentAmount,
                                            arap_b.voucherDetailID
                                    from ARAP_ReceivePayment_b arap_b
                                    left join ARAP_ReceivePayment arap on arap_b.idArapReceivePaymentDTO=arap.id
                                    where arap.voucherState='CB61249F-8222-44E0-B177-61FBC108AB61'
                                    group by arap_b.voucherDetailID
                                    union all
                                    select  SUM(Isnull(arsb_b.origCurrentAmount,0)) origCurrentAmount,
                                            SUM(Isnull(arsb_b.currentAmount,0)) currentAmount,
                                            arsb_b.voucherDetailID
                                    from ARAP_StrikeBalance_SecondDetail arsb_b
                                    left join ARAP_StrikeBalance arsb on arsb_b.idArapStrikeBalanceDTO=arsb.id
                                    where arsb.voucherState='CB61249F-8222-44E0-B177-61FBC108AB61'
                                    group by arsb_b.voucherDetailID
                                    union all
                                    --应收冲应收 
                                    select SUM(ISNULL(firstdetail.origCurrentAmount,0)) origcurrentamount,
									SUM(ISNULL(firstdetail.currentAmount,0)) currentamount,
									firstdetail.voucherDetailID
                                    from arap_strikebalance_firstdetail firstdetail
									left join ARAP_StrikeBalance arsb
									on	firstdetail.idArapStrikeBalanceDTO=arsb.id
									where arsb.voucherState='CB61249F-8222-44E0-B177-61FBC108AB61'
                                    and  (arsb.idbusitype <> '2CF3FBDE-DD73-41B8-A0F9-58E144200476' or (arsb.idbusitype = '2CF3FBDE-DD73-41B8-A0F9-58E144200476' and arsb.idfirstpartner =arsb.idsecondpartner ))
								    group by firstdetail.voucherDetailID
                            ) xxx
                            group by xxx.voucherDetailID) ";
                        break;
                    }
                    // Uses the same three sources and sums without any voucherState condition.
                    // Receipt lines and second details are not joined to their headers here, while
                    // the business-type rule still applies to first details.
                    expression = @"(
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
            return expression;
        }

        /// <summary>
        /// Maps data-permission entity names to the columns they restrict; PartnerDTO lists three
        /// comma-separated columns covering customer, settle customer and invoice customer.
        /// </summary>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            Dictionary<string, string> mapping = new Dictionary<string, string>();

            mapping["DepartmentDTO"] = "SaleInvoice.iddepartment";
            mapping["InventoryDTO"] = "SaleInvoiceDetailDTO.idinventory";
            mapping["PersonDTO"] = "SaleInvoice.idclerk";
            mapping["PartnerDTO"] = "SaleInvoice.idcustomer,SaleInvoice.idsettleCustomer,SaleInvoice.IDInvoiceCustomer";
            mapping["ProjectDTO"] = "SaleInvoiceDetailDTO.idproject";
            mapping["WarehouseDTO"] = "SaleInvoiceDetailDTO.idWarehouse";

            return mapping;
        }
        /// <summary>
        /// Returns a condition to append to the detail-id query: an exists test on AA_Inventory for
        /// 02 or 03, otherwise a single space. A missing item counts as 01, and a present item with
        /// a null or any other value also yields the space, so nothing is filtered.
        /// </summary>
        public static string AppendLaborCostInventoryWhere(ReportSqlContext sqlContext)
        {
            string laborCost = " ";

            string isLaborCost = sqlContext.SearchPlanItems["IsLaborCost"] == null ? "01" : sqlContext.SearchPlanItems["IsLaborCost"].BeginValue;
            if (isLaborCost == "01")
                return laborCost;
            if (isLaborCost == "02")
                laborCost = " and exists(select id from AA_Inventory  temInventory where SaleInvoiceDetailDTO.idinventory=temInventory.id \r\nand temInventory.IsLaborCost=0) ";
            else if (isLaborCost == "03")
                laborCost = " and exists(select id from AA_Inventory  temInventory where SaleInvoiceDetailDTO.idinventory=temInventory.id \r\nand temInventory.IsLaborCost=1) ";

            return laborCost;
        }

        /// <summary>
        /// Fills {CustomerRalation} in the given SQL with the search value, or with All when it is
        /// missing or empty. Single quotes are doubled because the placeholder sits inside quotes,
        /// and text without the placeholder is returned unchanged.
        /// </summary>
        public static string AppendCustomerRalation(string whereSql, ReportSqlContext sqlContext)
        {
            string customerRalation = string.Empty;
            if (sqlContext.SearchPlanInfo.SearchPlanItems["CustomerRalation"] != null
               && sqlContext.SearchPlanInfo.SearchPlanItems["CustomerRalation"].BeginValue != null)
                customerRalation = sqlContext.SearchPlanInfo.SearchPlanItems["CustomerRalation"].BeginValue;
            if (string.IsNullOrEmpty(customerRalation))
                customerRalation = "All";

            return whereSql.Replace("{CustomerRalation}", customerRalation.Replace("'", "''"));
        }

        /// <summary>
        /// Passed to SCMHelper.GetSubUnit to choose which inventory unit column the sub-unit joins
        /// use.
        /// </summary>
        private string DefaultUnit = "idUnitBySale";
        /// <summary>
        /// Read from the current business context when the instance is created, and used for the
        /// subQuantity expression.
        /// </summary>
        private int QuantityPrecision = BusinessContext.Current.AccountInfo.QuantityPrecision;
    }

}
