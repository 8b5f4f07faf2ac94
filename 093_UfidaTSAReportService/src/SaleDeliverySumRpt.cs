/*
 * Builds the SQL for a sales-delivery summary report and the SQL that returns matching detail ids
 * when another report links into it. InitReportSqlContext fills the shared sqlContext with
 * joinable tables, derived quantity subqueries and computed column expressions. GetReportSql then
 * assembles select, joins, filters, option conditions, data-authority SQL, group by and order by,
 * and resolves the {CustomerRelativities}, {origSettleAmount}, {flag} and {SaleDeliveryInvoice}
 * tokens those fragments carry. ExecuteAssociate re-runs the context setup and picks an id query
 * by target report name. InitReportSqlContext must run first, because IsDeliveryInvoice and the
 * context it fills are read later; the backVoucherState field is written by GetReportSql and
 * GetOptionSql before it drives the {flag} replacement.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.BAP.BusinessApplication.Report.Sum;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.SA.Report.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.Base.Report;
using Ufida.T.EAP.Privilege.Interface;
using System.Web;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Aop.Session;
using Ufida.T.BAP.Util;
using Ufida.T.BAP.Base;
using Ufida.T.SCM.Base;

namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// Summary-report service built on SumReportTemplateBase. Through ExecuteAssociate it also acts
    /// as an IReportAssociate, returning detail-id SQL for linked reports.
    /// </summary>
    public class SaleDeliverySumRpt : SumReportTemplateBase, IReportAssociate
    {
        /// <summary>
        /// Passed as the unit argument to SCMHelper.GetSubUnit and
        /// SCMHelper.GetSourceRelationBySubUnitJoinSql. GetSubUnit's result is appended to
        /// "inventory." to build the sub-unit join conditions.
        /// </summary>
        private String DefaultUnit = "idUnitBySale";
        /// <summary>
        /// Set in InitReportSqlContext from SASqlHelper.IsInvoiceAccount. leftJoinBySpecialFields
        /// reads it to decide which column replaces {SaleDeliveryInvoice}. It stays false until
        /// InitReportSqlContext has run.
        /// </summary>
        private Boolean IsDeliveryInvoice;
        /// <summary>
        /// Read from the current account once, when the object is built. It is passed to every
        /// SCMHelper.GetReportSubQuantity call, so all sub-quantity expressions in this report use
        /// the same precision value.
        /// </summary>
        private int QuantityPrecision = (int)BusinessContext.Current.AccountInfo.QuantityPrecision;
         
        /// <summary>
        /// Re-fetches the session only when the backing field is null. ReplaceMarketingOrganWhere
        /// reads linked detail-id SQL through it.
        /// </summary>
        private UserSession Session
        {
            get
            {
                if (session == null)
                {
                    session = SessionManager.getSession();
                }
                return session;
            }
        }
        /// <summary>
        /// Filled when the object is constructed, so the lazy check in Session only matters if the
        /// field is later null.
        /// </summary>
        private UserSession session = SessionManager.getSession();

        /// <summary>
        /// Holds the settlement-state switch as text. GetReportSql normalizes it to "0" or "1",
        /// GetOptionSql may overwrite it with the raw search value, and just before {flag} is
        /// replaced "False"/"True" are mapped to "0"/"1". It starts empty.
        /// </summary>
        private String backVoucherState = String.Empty;

        /// <summary>
        /// Assembles the full report statement in a fixed order: select, joins, the settle-amount
        /// join, helper joins, mode-specific filters, SetWhereSum, option conditions,
        /// data-authority SQL, group by, token replacement and order by. Tokens such as
        /// {CustomerRelativities}, {origSettleAmount} and {flag} arrive inside the join and select
        /// fragments, and every one is replaced here. The code replaces them with
        /// StringBuilder.Replace over the whole text, so each token is resolved wherever it
        /// appears.
        /// </summary>
        protected override string GetReportSql(ReportSqlResult sqlResult)
        {

            StringBuilder sb = new StringBuilder("select ");

            String whereSql = string.Empty;

            // Cleared only in the associate/link branch. When false, sqlResult.DataAuthSql is left
            // out of the statement.
            bool isNeedJudgeManageFull = true;

            sb.Append(sqlResult.SelectSql);

            // When the left-table collection has no SaleDelivery entry, the header join is added
            // to sqlResult.JoinSql itself rather than to sb. The next check then finds
            // "saledelivery." in JoinSql, so the join is not appended a second time.
            if (!sqlContext.CurrentLeftTablesCollection.ContainsKey("SaleDelivery"))
            {
                //当关联单据使用取数据源时，没有saledelivery
                sqlResult.JoinSql = sqlResult.JoinSql + " left join SA_SaleDelivery as SaleDelivery on SaleDeliveryDetailDTO.idSaleDeliveryDTO=SaleDelivery.id ";
            }
            sb.Append(sqlResult.JoinSql);
            // Fallback for join text that never refers to a SaleDelivery column. The where clause
            // and the {CustomerRelativities} condition reference the SaleDelivery alias, so the
            // header table must be present.
            if (!sqlResult.JoinSql.ToLower().Contains("saledelivery."))
            {
                sb.Append(" left join SA_SaleDelivery as SaleDelivery on SaleDeliveryDetailDTO.idSaleDeliveryDTO=SaleDelivery.id ");
            }
            // The inventory join is added when JoinSql lacks the aa_inventory table or the exact
            // join condition, compared in lower case. It is an inner join, so detail rows whose
            // idinventory has no AA_Inventory row drop out. isInvMainGrid records whether the
            // incoming joins already carried it.
            bool isInvMainGrid = true;
            if (!sqlResult.JoinSql.ToLower().Contains("aa_inventory") || !sqlResult.JoinSql.ToLower().Contains("SaleDeliveryDetailDTO.idinventory=Inventory.id".ToLower()))
            {
                sb.AppendLine("inner join aa_inventory  as inventory on SaleDeliveryDetailDTO.idinventory=inventory.id");
                isInvMainGrid = false;
            }
            // Extra inventory join tied to the Inventory.expired search item. It needs the join
            // condition to be missing from JoinSql while isInvMainGrid is still true.
            if (sqlContext.SearchPlanItems["Inventory.expired"] != null && !sqlResult.JoinSql.ToLower().Contains("SaleDeliveryDetailDTO.idinventory=Inventory.id".ToLower()))
            {
                if (isInvMainGrid == true)
                {
                    sb.AppendLine(" inner join aa_inventory  as inventory on SaleDeliveryDetailDTO.idinventory=inventory.id ");
                }
            }
            //关系人视角
            if (sqlContext.SearchPlanInfo.SearchPlanItems["SaleDelivery_Relativities.id"] != null)
            {
                // The SaleDelivery join template carries a {CustomerRelativities} token. It
                // becomes an equality or an inequality between idcustomer and idsettleCustomer,
                // depending on which of two fixed ids the search item holds (compared
                // case-insensitively). Otherwise it becomes a blank, and that includes the case
                // where the item is absent. The token is always replaced so it never reaches the
                // database.
                if (string.Compare(sqlContext.SearchPlanInfo.SearchPlanItems["SaleDelivery_Relativities.id"].BeginValue, "B961675C-348B-4BF8-A265-621A58060685", true) == 0)
                {//关系人视角为相同
                    sb.Replace("{CustomerRelativities}", " and SaleDelivery.idcustomer = SaleDelivery.idsettleCustomer");
                }
                else if (string.Compare(sqlContext.SearchPlanInfo.SearchPlanItems["SaleDelivery_Relativities.id"].BeginValue, "20F49536-D0FF-4FB8-9C7A-CD2C7101054B", true) == 0)
                {//关系人视角为不同
                    sb.Replace("{CustomerRelativities}", " and SaleDelivery.idcustomer <> SaleDelivery.idsettleCustomer");
                }
                else {
                    sb.Replace("{CustomerRelativities}", " ");
                }
            }
            else
            {
                sb.Replace("{CustomerRelativities}", " ");
            }
            //记账与预估价的公式里传了参数backVoucherState 来判断回传,或是起单子状态
            if (sqlContext.SearchPlanInfo.SearchPlanItems["backVoucherState"] != null && sqlContext.SearchPlanInfo.SearchPlanItems["backVoucherState"].BeginValue != null)
            {
                // The search item's BeginValue is copied only when both the item and its value
                // exist. Otherwise the field keeps whatever it held from an earlier call on this
                // object.
                if (sqlContext.SearchPlanInfo.SearchPlanItems["backVoucherState"] != null)
                {
                    this.backVoucherState = sqlContext.SearchPlanInfo.SearchPlanItems["backVoucherState"].BeginValue;
                }
            }



            string origSettleAmountStr = string.Empty;
            // Normalizes the switch: empty becomes "0", and any value other than "0" becomes "1"
            // (for example "True" becomes "1"). Both branches map {origSettleAmount} to
            // ArapSettleAmount.origSettleAmount, so this step only affects backVoucherState.
            if (string.IsNullOrEmpty(backVoucherState))
            {
                this.backVoucherState = "0";
            }
            if (backVoucherState == "0")
            {
                origSettleAmountStr = "ArapSettleAmount.origSettleAmount";
            }
            else
            {
                this.backVoucherState = "1";
                origSettleAmountStr = "ArapSettleAmount.origSettleAmount";
            }

            // The settle-amount join goes after the base joins. SelectSql is passed in so
            // leftJoinBySpecialFields can see whether settled-amount columns are selected.
            // IsDeliveryInvoice must already be set by InitReportSqlContext.
            sb.Append(leftJoinBySpecialFields(sqlContext.SearchPlanItems, sqlResult.SelectSql));

            // SASqlHelper.SetJoin returns the builder used from here on, so the reassignment
            // matters.
            sb = SASqlHelper.SetJoin(sqlResult, sb, "SaleDeliveryDetailDTO");

            whereSql = sqlResult.WhereSql;

            bool isMainGrid = false;

            // The session key for this report is cleared on every run, and only the
            // manage-full-view branch below writes it again. A detail-id query from an earlier
            // manage-full-view run therefore does not carry over into other modes.
            UserSession userSession = SessionManager.getSession();
            userSession["SA_SaleDeliverySumRpt"] = null;

            // Five modes are checked in order: manage full view, customer centre, inventory
            // centre, associate/link, and the normal search. The first match wins.
            if (SASqlHelper.GetManageFullViewArgu(this.sqlContext))
            {
                string subWhere = string.Empty;
                // isMainGrid becomes true when the filter mentions SaleDelivery_Customer columns,
                // so the customer join is appended further down when JoinSql lacks it.
                subWhere = SASqlHelper.AnalyManageFullViewArgu("SaleDelivery.VoucherDate", "SaleDelivery.IdMarketingOrgan", "SaleDelivery_Customer.CustomerType", true);

                isMainGrid = subWhere.Contains("SaleDelivery_Customer.");
                if (!String.IsNullOrEmpty(sqlContext.QueryString["partnerID"]))
                {
                    // Single quotes in partnerID are doubled before the value is placed inside the
                    // SQL literal, so a value like ab'c is written as 'ab''c'.
                    subWhere = subWhere + " and SaleDelivery.idsettleCustomer='" + sqlContext.QueryString["partnerID"].Replace("'", "''") + "'";
                }

                // The query-string IsLaborCost value "02" adds IsLaborCost=0 and "03" adds
                // IsLaborCost=1. Any other value adds no filter. The column is written
                // unqualified.
                if (sqlContext.QueryString["IsLaborCost"] == "02")
                {//商品
                    subWhere += " and IsLaborCost=0 ";
                }
                else if (sqlContext.QueryString["IsLaborCost"] == "03")
                {//服务
                    subWhere += " and IsLaborCost=1 ";
                }
                subWhere += " and voucherState='CB61249F-8222-44E0-B177-61FBC108AB61' "; //销货单状态只应该审核后，客户全景才显示。
                // The same subWhere feeds both the report filter and the stored detail-id query,
                // so the two select the same delivery lines.
                whereSql += subWhere;
                // A standalone detail-id query is stored in the session under
                // SA_SaleDeliverySumRpt and also copied to AssociateDetailIDSQL. It joins header
                // and inventory itself because subWhere references both.
                userSession["SA_SaleDeliverySumRpt"] = @"  SELECT saledeliverydetaildto.id
                                FROM   sa_saledelivery_b saledeliverydetaildto
                                        LEFT JOIN sa_saledelivery saledelivery ON saledeliverydetaildto.idsaledeliverydto = saledelivery.id
                                        left join AA_Inventory as Inventory on Inventory.id= SaleDeliveryDetailDTO.idinventory
                                WHERE  1=1 " + subWhere;
                AssociateDetailIDSQL = userSession["SA_SaleDeliverySumRpt"].ToString();
            }
            else if (SASqlHelper.GetCustomerCentreArgu(this.sqlContext))
            {
                // The customer centre replaces the whole where clause, which discards
                // sqlResult.WhereSql.
                whereSql = SASqlHelper.GetCustomerCentreWhere("SaleDelivery.voucherdate", "SaleDelivery.idcustomer", sqlContext.QueryString["partnerID"]);
            }
            else if (SASqlHelper.GetInventoryCentreArgu(this.sqlContext))
            {
                // A missing partnerID becomes an empty string, so the filter compares idinventory
                // with ''. Quotes are doubled as in the manage-full-view branch.
                whereSql = whereSql + " and SaleDeliveryDetailDTO.idinventory='" + (sqlContext.QueryString["partnerID"] ?? string.Empty).Replace("'", "''") + "'";
            }
            else if (this.sqlContext.ReportSearchType == ReportSearchType.FromAssociate || this.sqlContext.ReportSearchType == ReportSearchType.FromLink)
            {
                // Linked or associated opening: the registered IReportAssociate service runs
                // ExecuteAssociate with queryContext.ReportName overwritten by SourceReportName.
                // Its detail-id SQL is kept in AssociateDetailIDSQL.
                isNeedJudgeManageFull = false;
                IReportAssociate reportAssociateSrv = ServiceFactory.getService(typeof(IReportAssociate)) as IReportAssociate;
                queryContext.ReportName = sqlContext.QueryString["SourceReportName"];
                ReportAssociateResult result = reportAssociateSrv.ExecuteAssociate(queryContext);
                AssociateDetailIDSQL = result.DetailIDSql;
                // Only for DI_TerminalSaleAnalysisRpt is the where clause replaced by an IN over
                // the returned id query. For other source reports, sqlResult.WhereSql stays as the
                // filter.
                if (sqlContext.QueryString["SourceReportName"] == "DI_TerminalSaleAnalysisRpt")
                {//终端销售分析表传回条件			              
                    whereSql = " where SaleDeliveryDetailDTO.id in (" + result.DetailIDSql + ") ";
                }
                AssociateDetailIDSQL = result.DetailIDSql;
            }
            else
            {
                // Normal search: linked detail ids from the session, or the marketing-organ child
                // scope, reshape the where clause.
                whereSql = ReplaceMarketingOrganWhere(whereSql, this.sqlContext, false);
                // Retail customers are excluded unless ContainRetailCustomer is exactly "1". A
                // customer counts as retail when it is an aa_partner row with SellCustomer=1. If
                // the item is absent, no filter is added.
                if (this.sqlContext.SearchPlanItems["ContainRetailCustomer"] != null)
                {
                    string ContainRetailCustomer = this.sqlContext.SearchPlanItems["ContainRetailCustomer"].BeginValue;
                    if (!"1".Equals(ContainRetailCustomer))
                    {
                        whereSql += " AND ( not exists  (select id from aa_partner where SellCustomer=1 and SaleDelivery.idcustomer = aa_partner.id) )";
                    }
                }
                // The expiry condition from SCMHelper is appended as returned.
                string second = SCMHelper.GetExpiryWhereSql(this.sqlContext);
                whereSql += second;
            }

            // Adds the customer join needed by a manage-full-view filter that references
            // SaleDelivery_Customer columns.
            if (isMainGrid && !sqlResult.JoinSql.ToLower().Contains("saledelivery_customer."))
            {
                sb.Append(" left join AA_Partner as SaleDelivery_Customer on SaleDelivery.idcustomer=SaleDelivery_Customer.id ");
            }
            // The filter is appended first, then SetWhereSum. Option conditions start with " and
            // ", so they must follow a where clause.
            sb.Append(whereSql);
            sb = SASqlHelper.SetWhereSum((SumReportSqlContext)sqlContext, sb);
            // GetOptionSql can rewrite backVoucherState when the IsSaleOut search item exists, so
            // it has to run before the {flag} replacement below.
            string optionSql = GetOptionSql(sqlContext.SearchPlanItems);
            if (!(string.IsNullOrEmpty(optionSql)))
            {
                sb.Append(optionSql);
            }

            if (isNeedJudgeManageFull)
            {
                sb.Append(sqlResult.DataAuthSql);
            }
            // Data-authority SQL and group by come after all filters.
            sb.Append(" group by " + sqlResult.GroupBySql);
            // Resolves the detailOrigSettleAmount special field set up in InitReportSqlContext.
            sb.Replace("{origSettleAmount}", origSettleAmountStr);
            if (!String.IsNullOrEmpty(backVoucherState))
            {
                // Maps "False"/"True" values that arrived through GetOptionSql to "0"/"1".
                backVoucherState = backVoucherState.Replace("False", "0").Replace("True", "1");
            }
            // {flag} becomes 0 only when the value is exactly "0". In the derived quantity
            // subqueries, 0 excludes source vouchers in one fixed voucherState, and 1 counts all
            // of them.
            sb.Replace("{flag}", backVoucherState == "0" ? "0" : "1");
            // Order by is appended last, after every token has been resolved.
            sb.Append(sqlResult.OrderBySql);
            // The CollaborateInfo pseudo-column is rewritten by plain text match. '00' means no
            // collaborate code and a null CollaborateState; '01' means the opposite. The match
            // needs that exact spelling, with no spaces around the equals sign.
            sb.Replace("SaleDelivery.CollaborateInfo='00'", "(isnull(SaleDelivery.collaboratevouchercode, '') = '' and SaleDelivery.CollaborateState is null) ")
                .Replace("SaleDelivery.CollaborateInfo='01'", "(isnull(SaleDelivery.collaboratevouchercode, '') <> '' or SaleDelivery.CollaborateState is not null)");
            return sb.ToString();
        }

        /// <summary>
        /// Runs the base setup, then registers this report's derived tables, the sub-unit mappings,
        /// the invoice-account switch and the computed column expressions on sqlContext.
        /// GetReportSql and ExecuteAssociate both depend on what is registered here. Each mapping
        /// call passes the table or subquery, the join keyword, the comma-separated aliases it
        /// depends on, the join condition, and a flag.
        /// </summary>
        protected override SumReportSqlContext InitReportSqlContext(ReportQueryContext c)
        {

            base.InitReportSqlContext(c);

            SumReportSqlContext sqlContext = this.sqlContext;

            // The entries written here use the same keys as some of those in
            // GetLeftJoinDictionary. Their subqueries add a link from each relation row to its own
            // detail line, and RDRecordQuantity also gains amount columns.
            this.AddLeftJoinDictionary(sqlContext);

            //库存主单位分集
            sqlContext.FieldsAndLeftTablesMappingInfo.Add("ReportSubunitName", ReportSqlBuilder.GetLeftTableMapping(
                "AA_Unit ",
                "Left join",
                string.Concat("SaleDeliveryDetailDTO", ",", "Inventory", ",", "BaseUnit"),
                "inventory." + SCMHelper.GetSubUnit(this.sqlContext, DefaultUnit) + "=ReportSubunitName.id and ReportSubunitName.isSingleUnit!=1",
                "False"));
            //库存主单位分集单价
            sqlContext.FieldsAndLeftTablesMappingInfo.Add("ReportSubunitPrice", ReportSqlBuilder.GetLeftTableMapping(
                "AA_InventoryUnitPrice",
                "left join",
                string.Concat("SaleDeliveryDetailDTO", ",", "Inventory", ",", "BaseUnit"),
                "ReportSubunitPrice.idunit=" + string.Concat("inventory.", SCMHelper.GetSubUnit(this.sqlContext, DefaultUnit)) + "  and inventory.id=ReportSubunitPrice.Idinventory",
                "false"));

            //是否按计价方式重新生成发票
            IsDeliveryInvoice = SASqlHelper.IsInvoiceAccount();

            //单据类型
            string strToolTip_Common_SaleDelivery = HttpContext.GetGlobalResourceObject("SA", "ClientTip_Common_SaleDelivery").ToString();
            //原单据单据类型
            string strToolTip_Common_OrigSaleDeliveryEdit = HttpContext.GetGlobalResourceObject("SA", "ClientTip_Common_OrigSaleDeliveryEdit").ToString();
            // Vouchers dated before the system begin date are labelled with the SA resource
            // ClientTip_Common_OrigSaleDeliveryEdit, and all others with
            // ClientTip_Common_SaleDelivery. The begin date is inserted as a quoted string
            // literal.
            sqlContext.SpecialFields.Add("VoucherType", "(case when SaleDelivery.voucherdate <'"
                                                                 + SASqlHelper.GetSysBeginDate() + "' then '"
                                                                 + strToolTip_Common_OrigSaleDeliveryEdit + "' \r\n"
                                                                 + " else '" + strToolTip_Common_SaleDelivery + "' end)");

            //退单/建账入库单 明细中本次出库数量
            sqlContext.SpecialFields.Add("RDRecordSubQuantity",
                                  "isNULL((\r\n" +
                                  "                    case\r\n" +
                                  "        	            when SaleDeliveryDetailDTO.idsourceVoucherType='BB007F33-C0F0-4A19-8588-1E0E314D1F56' or SaleDeliveryDetailDTO.idsourceVoucherType='EB475F0D-3379-4568-BB37-77877E830594' then\r\n" +
                                  "        		            --先出库后销货\r\n" +
                                  "        		            " + SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "SaleDeliveryDetailDTO.idbaseunit", "SaleDeliveryDetailDTO.basequantity", "SaleDeliveryDetailDTO.subquantity") + "\r\n" +
                                  "        	            else\r\n" +
                                  "        		            --先销货后出库\r\n" +
                                  "        		            RDRecordQuantity.subquantity\r\n" +
                                  "                    end\r\n" +
                                  "                    ),0)");

            // Like RDRecordSubQuantity above, this picks by the detail's source voucher type. For
            // either of two fixed ids it uses the delivery line's own baseQuantity; otherwise it
            // uses the summed RDRecordQuantity value, so that derived table must be joined. A null
            // result becomes 0.
            sqlContext.SpecialFields.Add("RDRecordBaseQuantity",
                                  "isNULL((\r\n" +
                                  "                    case SaleDeliveryDetailDTO.idsourceVoucherType\r\n" +
                                  "        	            when 'BB007F33-C0F0-4A19-8588-1E0E314D1F56' then\r\n" +
                                  "        		            --先出库后销货\r\n" +
                                  "        		            SaleDeliveryDetailDTO.baseQuantity\r\n" +
                                  "                        when  'EB475F0D-3379-4568-BB37-77877E830594' then\r\n" +
                                  "                            --先出库后销货\r\n" +
                                  "        		            SaleDeliveryDetailDTO.baseQuantity\r\n" +
                                  "        	            else\r\n" +
                                  "        		            --先销货后出库\r\n" +
                                  "        		            RDRecordQuantity.baseQuantity\r\n" +
                                  "                    end\r\n" +
                                  "                    ),0)");

            // For the two source types, the outbound tax-inclusive amount is shared in proportion
            // to quantity. For example, a delivery of 30 against outbound base quantity 100 with
            // rdTaxSaleAmount 500 gives 30/100*500 = 150. The test uses the header
            // idsourcevouchertype, while the quantity fields test the detail's.
            sqlContext.SpecialFields["saleOutAmount"] = @"(case 
                       --先出库后销货，取(按销货单数量/出库单数量) * 出库单含税销售金额
                       when SaleDelivery.idsourcevouchertype = 'bb007f33-c0f0-4a19-8588-1e0e314d1f56' or SaleDelivery.idsourcevouchertype = 'EB475F0D-3379-4568-BB37-77877E830594'
                           then (SaleDeliveryDetailDTO.baseQuantity / SaleDispatchStatus.rdBaseQuantity) * SaleDispatchStatus.rdTaxSaleAmount
                       --先销货后出库，取出库单含税销售金额合计
                       else RDRecordQuantity.taxSaleAmount
                   end)";
            // Same proportion, applied to cost plus adjustment. For example, 30/100 * (400 + 20) =
            // 126. The else branch adds RDRecordQuantity.costAmount and adjustAmount, which exist
            // only in the AddLeftJoinDictionary version of that derived table.
            sqlContext.SpecialFields["saleOutCost"] = @"(case 
                       --先出库后销货，(按销货单数量/出库单数量) * (出库单成本金额 + 出库调整金额)
                       when SaleDelivery.idsourcevouchertype = 'bb007f33-c0f0-4a19-8588-1e0e314d1f56' or SaleDelivery.idsourcevouchertype = 'EB475F0D-3379-4568-BB37-77877E830594'
                           then (SaleDeliveryDetailDTO.baseQuantity / SaleDispatchStatus.rdBaseQuantity) * (SaleDispatchStatus.rdCostAmount + SaleDispatchStatus.rdAdjustAmount)
                       --先销货后出库，取(出库单成本金额 + 出库调整金额)
                       else RDRecordQuantity.costAmount + RDRecordQuantity.adjustAmount
                   end)";

            // Left as a token so GetReportSql can swap in the settled-amount column after the
            // settle-amount join is known.
            sqlContext.SpecialFields.Add("detailOrigSettleAmount", "{origSettleAmount}");

            //结算方式
            sqlContext.SpecialFields.Add("isReceipt",
                              "(\r\n" +
                              "                    case SaleDelivery.invoiceType\r\n" +
                              "                        when '4676AEF7-980B-446C-8A86-6A4201E8FC40' then\r\n" +
                              "                            1\r\n" +
                              "                        else\r\n" +
                              "                            0\r\n" +
                              "                    end \r\n" +
                              "                    )");
            // Reads the unit name through the ReportSubunitName mapping registered above. That
            // mapping excludes units whose isSingleUnit is 1, so such lines show null.
            sqlContext.SpecialFields.Add("subunitname", "ReportSubunitName.name");
            // Sub-quantity is recomputed from base quantity through SCMHelper, and 0 replaces
            // null.
            sqlContext.SpecialFields.Add("subQuantity", "isnull(" + SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "SaleDeliveryDetailDTO.idbaseunit", "SaleDeliveryDetailDTO.basequantity", "SaleDeliveryDetailDTO.subquantity") + ",0)");
            // Each call builds a fresh mapping from data-authority object names to the columns
            // they restrict.
            sqlContext.DataAuthFieldMapping = GetDataAuthFieldMapping();

            return sqlContext;
        }

        /// <summary>
        /// 按联查结果或营销机构范围生成过滤条件
        /// </summary>
        /// <param name="where"></param>
        /// <param name="sqlContext"></param>
        /// <returns></returns>
        private string ReplaceMarketingOrganWhere(string where, SumReportSqlContext sqlContext, Boolean isFromManageFullView)
        {
            // The session key joins SourceReportName, "_", SourceSolutionID and
            // "_AssociateDetailIDSQL". Null values concatenate as empty, so with both missing the
            // key is "__AssociateDetailIDSQL".
            string key = sqlContext.QueryString["SourceReportName"] + "_" + sqlContext.QueryString["SourceSolutionID"] + "_AssociateDetailIDSQL";
            // When linked SQL is stored, the incoming where is discarded and rebuilt from the
            // link. The result is wrapped in an IN over the stored ids. The returned text begins
            // with " where 1=1", so it is a complete clause.
            if (Session[key] != null)
            {
                where = Ufida.T.BAP.BusinessApplication.Report.Util.ReportSqlBuilder.GetWhereSqlFromLink(sqlContext);
                string AssociateDetailIDSQL = " where 1=1 " + where + " and SaleDeliveryDetailDTO.id in (" + Session[key].ToString() + ")";
                return AssociateDetailIDSQL;
            }
            //管理范围
            string subWhere = string.Empty;
            // The manage-full-view path appends that view's conditions to the given where.
            // Otherwise SASqlHelper restricts the rows to the selected marketing organ and its
            // children.
            if (isFromManageFullView)
            {
                //管理全景
                subWhere = SASqlHelper.AnalyManageFullViewArgu("SaleDelivery.VoucherDate", "SaleDelivery.IdMarketingOrgan", "SaleDelivery_Customer.CustomerType", true);
                return where + subWhere;
            }
            else
            {
                return SASqlHelper.GetChildMarketingOrganSql("SaleDelivery.IdMarketingOrgan", where, sqlContext.SearchPlanInfo);
            }

        }

        #region 报表关联

        /// <summary>
        /// base.Dispose is skipped while the manage-full-view argument is set.
        /// </summary>
        public override void Dispose()
        {
            if (!SASqlHelper.GetManageFullViewArgu(this.sqlContext))
                base.Dispose();
        }

        /// <summary>
        /// Rebuilds the context, then derives a where clause and a settle-amount join from the
        /// search plan. It returns SQL that selects ids for the report named in the query string:
        /// outbound lines, distribution lines, or delivery lines. GetOptionSql runs inside the
        /// joinSql call and again in each branch, and each call can reassign backVoucherState.
        /// </summary>
        public ReportAssociateResult ExecuteAssociate(ReportQueryContext c)
        {
            InitReportSqlContext(c);
            String whereSql = Ufida.T.BAP.BusinessApplication.Report.Util.ReportSqlBuilder.GetWhereSql(sqlContext);
            // Option SQL is passed as the text to scan, so the settle-amount join is added when
            // the option filters or the settled search value need it.
            String joinSql = leftJoinBySpecialFields(sqlContext.SearchPlanItems, GetOptionSql(sqlContext.SearchPlanItems));


            string origSettleAmountStr = string.Empty;
            // Here the raw backVoucherState value is used unnormalized, with empty defaulting to
            // "0". Only the exact text "0" takes the stricter voucher-state filters below.
            if (sqlContext.SearchPlanInfo.SearchPlanItems["backVoucherState"] != null && sqlContext.SearchPlanInfo.SearchPlanItems["backVoucherState"].BeginValue != null)
            {
                if (sqlContext.SearchPlanInfo.SearchPlanItems["backVoucherState"] != null)
                {
                    origSettleAmountStr = sqlContext.SearchPlanInfo.SearchPlanItems["backVoucherState"].BeginValue;
                }
            }
            if (string.IsNullOrEmpty(origSettleAmountStr))
            {
                origSettleAmountStr = "0";
            }
            String sql;

            // Marketing-organ scoping for linked queries is given the header table and the join
            // condition so the helper can build its condition.
            whereSql = SASqlHelper.GetChildMarketingOrganSqlByLink("SaleDelivery.IdMarketingOrgan", whereSql, sqlContext.SearchPlanInfo, "SA_SaleDelivery", "SaleDeliveryDetailDTO.idSaleDeliveryDTO=SaleDeliveryDTO.id");

            //关系人视角
            if (sqlContext.SearchPlanInfo.SearchPlanItems["SaleDelivery_Relativities.id"] != null)
            {
                // Same {CustomerRelativities} resolution as GetReportSql, applied to the where
                // text instead of the builder.
                if (string.Compare(sqlContext.SearchPlanInfo.SearchPlanItems["SaleDelivery_Relativities.id"].BeginValue, "B961675C-348B-4BF8-A265-621A58060685", true) == 0)
                {//关系人视角为相同
                    whereSql = whereSql.Replace("{CustomerRelativities}", " and SaleDelivery.idcustomer = SaleDelivery.idsettleCustomer");
                }
                else if (string.Compare(sqlContext.SearchPlanInfo.SearchPlanItems["SaleDelivery_Relativities.id"].BeginValue, "20F49536-D0FF-4FB8-9C7A-CD2C7101054B", true) == 0)
                {//关系人视角为不同
                    whereSql = whereSql.Replace("{CustomerRelativities}", " and SaleDelivery.idcustomer <> SaleDelivery.idsettleCustomer");
                }
                else {
                    whereSql = whereSql.Replace("{CustomerRelativities}", " ");
                }
            }
            else
            {
                whereSql = whereSql.Replace("{CustomerRelativities}", " ");
            }
            // The query string must carry the report name, because ToLower is called on it
            // directly. The branches read it as both "reportname" and "ReportName".
            if (sqlContext.QueryString["reportname"].ToLower() == "st_saledispatchdetailrpt")
            {
                string reverseWhereSql = string.Empty;
                // Text that closes a parenthesis and adds a voucherState condition on rdrecord,
                // appended only after the second select.
                if (origSettleAmountStr == "0")
                {
                    reverseWhereSql += " ) and (rdrecord.voucherState<>'D6C5E975-900D-40D3-AEF0-5D189D230FB1' ";
                }
                // A union of two id sets: the source detail ids of the matching delivery lines,
                // and the ST_RDRecord_b lines sourced either from the delivery line itself or from
                // a DI_Distribution_b line that is sourced from it.
                sql = " select SaleDeliveryDetailDTO.sourceVoucherDetailID from SA_SaleDelivery_b SaleDeliveryDetailDTO left join SA_SaleDelivery SaleDelivery on SaleDeliveryDetailDTO.idSaleDeliveryDTO=SaleDelivery.id "
                    + joinSql + whereSql + GetOptionSql(sqlContext.SearchPlanItems)
                     + " union all select ST_RDRecord_b.id from SA_SaleDelivery_b SaleDeliveryDetailDTO left join SA_SaleDelivery SaleDelivery on SaleDeliveryDetailDTO.idSaleDeliveryDTO=SaleDelivery.id"
                     + " inner join ST_RDRecord_b on ST_RDRecord_b.sourceVoucherDetailid in (SELECT id from DI_Distribution_b where sourceVoucherDetailid=SaleDeliveryDetailDTO.id UNION ALL SELECT SaleDeliveryDetailDTO.id) " + joinSql + whereSql + GetOptionSql(sqlContext.SearchPlanItems) + reverseWhereSql;
            }
            else if (sqlContext.QueryString["ReportName"].ToLower() == "di_distributiondetailrpt")
            {

                // Returns distribution line ids whose sourcevoucherdetailid is one of the matching
                // delivery detail ids. When the value is "0", distribution headers in one fixed
                // voucherState are left out.
                sql = " select DI_Distribution_b.id from DI_Distribution_b "+
                        "left join DI_Distribution DI_Distribution on  DI_Distribution.id = DI_Distribution_b.idDistributionDTO"+
                        " where sourcevoucherdetailid in (select SaleDeliveryDetailDTO.id from SA_SaleDelivery_b SaleDeliveryDetailDTO left join SA_SaleDelivery SaleDelivery on SaleDeliveryDetailDTO.idSaleDeliveryDTO=SaleDelivery.id "
                         + "left join AA_Inventory as Inventory on Inventory.id= SaleDeliveryDetailDTO.idinventory"
                    + joinSql + whereSql + GetOptionSql(sqlContext.SearchPlanItems) + ")";
                if (origSettleAmountStr == "0")
                {
                    sql = sql + "  and DI_Distribution.voucherState<>'D6C5E975-900D-40D3-AEF0-5D189D230FB1' ";
                }
            }
            else if (sqlContext.QueryString["reportname"].ToLower() == "arap_receivevoucherexecuterpt")
            {
                // Returns delivery detail ids. When the value is "0", text is appended that closes
                // a parenthesis and adds arap.auditbussinessflag=1.
                sql = " select SaleDeliveryDetailDTO.id from SA_SaleDelivery_b SaleDeliveryDetailDTO left join SA_SaleDelivery SaleDelivery on SaleDeliveryDetailDTO.idSaleDeliveryDTO=SaleDelivery.id "
                    + " left join AA_Inventory as Inventory on Inventory.id= SaleDeliveryDetailDTO.idinventory "
                    + joinSql + " " + whereSql + GetOptionSql(sqlContext.SearchPlanItems);
                if (origSettleAmountStr == "0")
                {
                    sql = sql + " ) and (arap.auditbussinessflag=1 ";
                }

            }
            else
            {
                // The delivery-state filter is added only when the query string carries neither
                // subQuantity nor baseQuantity and the value is "0".
                if (sqlContext.QueryString["subQuantity"] == null && sqlContext.QueryString["baseQuantity"] == null)
                {
                    if (origSettleAmountStr == "0")
                    {
                        whereSql = whereSql + " and (SaleDelivery.voucherState<>'D6C5E975-900D-40D3-AEF0-5D189D230FB1') ";
                    }
                }

                sql = " select SaleDeliveryDetailDTO.id from SA_SaleDelivery_b SaleDeliveryDetailDTO left join SA_SaleDelivery SaleDelivery on SaleDeliveryDetailDTO.idSaleDeliveryDTO=SaleDelivery.id "
                        + " left join AA_Inventory as Inventory on Inventory.id= SaleDeliveryDetailDTO.idinventory "
                          + joinSql + whereSql + GetOptionSql(sqlContext.SearchPlanItems);
            }

            // Only DetailIDSql is filled on the result.
            ReportAssociateResult result = new ReportAssociateResult();

            result.DetailIDSql = sql;
            return result;
        }

        #endregion

        /// <summary>
        /// Declares every joinable alias for this report. Each entry names its table or subquery,
        /// the join keyword, the alias it hangs from, and the join condition. SaleDeliveryDetailDTO
        /// is the root and is written with " from ". Aliases chain through their parents, for
        /// example SaleDelivery_Customer_SaleMan to SaleDelivery_Customer to SaleDelivery to
        /// SaleDeliveryDetailDTO.
        /// </summary>
        protected override Dictionary<String, Dictionary<String, String>> GetLeftJoinDictionary()
        {
            Dictionary<String, Dictionary<String, String>> leftTableMappingInfo = new Dictionary<String, Dictionary<String, String>>();

            // Root table with no parent alias or condition. It is the only entry whose flag is
            // "true".
            leftTableMappingInfo["SaleDeliveryDetailDTO"] = ReportSqlBuilder.GetLeftTableMapping(
                "SA_SaleDelivery_b",
                " from ",
                "",
                "",
                "true");
            // An inner join, so detail lines without a header row drop out. The
            // {CustomerRelativities} token in its condition is resolved by GetReportSql or
            // ExecuteAssociate.
            leftTableMappingInfo["SaleDelivery"] = ReportSqlBuilder.GetLeftTableMapping(
                "SA_SaleDelivery ",
                " Inner join  ",
                "SaleDeliveryDetailDTO",
                "SaleDeliveryDetailDTO.idSaleDeliveryDTO=SaleDelivery.id {CustomerRelativities}",
                "false");
            // Enum-item aliases, one per header enum column, each a left join so a missing enum
            // row leaves the delivery in place.
            leftTableMappingInfo["SaleDelivery_ReciveType"] = ReportSqlBuilder.GetLeftTableMapping(
                "EAP_EnumItem ",
                " left join  ",
                "SaleDelivery",
                "SaleDelivery.reciveType = SaleDelivery_ReciveType.id",
                "false");
            leftTableMappingInfo["SaleDelivery_DeliveryMode"] = ReportSqlBuilder.GetLeftTableMapping(
                "eap_EnumItem ",
                " left join  ",
                "SaleDelivery",
                "SaleDelivery.deliveryMode=SaleDelivery_DeliveryMode.id",
                "false");
            leftTableMappingInfo["SaleDelivery_InvoiceType"] = ReportSqlBuilder.GetLeftTableMapping(
                "eap_EnumItem ",
                " left join  ",
                "SaleDelivery",
                "SaleDelivery.invoiceType=SaleDelivery_InvoiceType.id",
                "false");
            leftTableMappingInfo["SaleDelivery_VoucherState"] = ReportSqlBuilder.GetLeftTableMapping(
               "eap_EnumItem ",
               " left join  ",
               "SaleDelivery",
               "SaleDelivery.voucherState=SaleDelivery_VoucherState.id",
               "false"
               );
            leftTableMappingInfo["SaleDelivery_IsSaleOut"] = ReportSqlBuilder.GetLeftTableMapping(
                "eap_EnumItem ",
                " left join  ",
                "SaleDelivery",
                "SaleDelivery.isSaleOut=SaleDelivery_IsSaleOut.id",
                "false"
                );
            leftTableMappingInfo["SaleDelivery_IsCancel"] = ReportSqlBuilder.GetLeftTableMapping(
                "eap_EnumItem ",
                " left join  ",
                "SaleDelivery",
                "SaleDelivery_IsCancel.id=SaleDelivery.isCancel",
                "false"
                );
            leftTableMappingInfo["SaleDelivery_Currency"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_Currency ",
                " left join  ",
                "SaleDelivery",
                "SaleDelivery.idcurrency=SaleDelivery_Currency.id",
                "false"
                );
            leftTableMappingInfo["SaleDelivery_RdStyle"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_RDStyle ",
                " left join  ",
                "SaleDelivery",
                "SaleDelivery.idrdstyle=SaleDelivery_RdStyle.id",
                "false"
                );
            leftTableMappingInfo["SaleDelivery_BusinessType"] = ReportSqlBuilder.GetLeftTableMapping(
               "AA_BusiType ",
               " left join  ",
               "SaleDelivery",
               "SaleDelivery.idbusinesstype=SaleDelivery_BusinessType.id",
               "false"
               );
            // Customer alias. The salesman, sale department, class, district and CustomerType
            // aliases hang from it, so choosing any of them also brings in this join.
            leftTableMappingInfo["SaleDelivery_Customer"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_Partner ",
                " left join  ",
                "SaleDelivery",
                "SaleDelivery.idcustomer=SaleDelivery_Customer.id",
                "false"
                );
            leftTableMappingInfo["SaleDelivery_Customer_SaleMan"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_Person ",
                " left join  ",
                "SaleDelivery_Customer",
                "SaleDelivery_Customer.idSaleMan=SaleDelivery_Customer_SaleMan.id",
                "false"
                );
            leftTableMappingInfo["SaleDelivery_Customer_SaleDepartment"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_Department ",
                " left join  ",
                "SaleDelivery_Customer",
                "SaleDelivery_Customer.idSaleDepartment=SaleDelivery_Customer_SaleDepartment.id",
                "false"
                );
            leftTableMappingInfo["SaleDelivery_Customer_PartnerClass"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_PartnerClass ",
                " left join  ",
                "SaleDelivery_Customer",
                "SaleDelivery_Customer.idpartnerclass=SaleDelivery_Customer_PartnerClass.id",
                "false"
                );
            leftTableMappingInfo["SaleDelivery_Customer_District"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_District ",
                " left join  ",
                "SaleDelivery_Customer",
                "SaleDelivery_Customer.iddistrict=SaleDelivery_Customer_District.id",
                "false"
                );
            // Header department and clerk, joined straight from SaleDelivery. These are separate
            // from the customer's own sales department and salesman.
            leftTableMappingInfo["SaleDelivery_Department"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_Department ",
                " left join  ",
                "SaleDelivery",
                "SaleDelivery.iddepartment=SaleDelivery_Department.id",
                "false"
                );
            leftTableMappingInfo["SaleDelivery_Clerk"] = ReportSqlBuilder.GetLeftTableMapping(
               "AA_Person ",
               " left join  ",
               "SaleDelivery",
               "SaleDelivery.idclerk=SaleDelivery_Clerk.id",
               "false"
               );
            // An inner join, as in GetReportSql, so detail lines whose inventory row is missing
            // are excluded.
            leftTableMappingInfo["Inventory"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_Inventory ",
                " Inner join  ",
                "SaleDeliveryDetailDTO",
                "SaleDeliveryDetailDTO.idinventory=Inventory.id",
                "false"
                );
            leftTableMappingInfo["Inventory_InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_InventoryClass ",
                " left join  ",
                "Inventory",
                "Inventory.idinventoryclass=Inventory_InventoryClass.id",
                "false"
                );

            // Warehouse, sub unit and base unit hang from the detail line. BaseUnit is also listed
            // as a dependency of the sub-unit mappings added in InitReportSqlContext.
            leftTableMappingInfo["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping(
               "AA_Warehouse ",
               " left join  ",
               "SaleDeliveryDetailDTO",
               "SaleDeliveryDetailDTO.idwarehouse=Warehouse.id",
               "false"
               );

            leftTableMappingInfo["SubUnit"] = ReportSqlBuilder.GetLeftTableMapping(
               "AA_Unit ",
               " left join  ",
               "SaleDeliveryDetailDTO",
               "SaleDeliveryDetailDTO.idsubunit=SubUnit.id",
               "false"
               );
            leftTableMappingInfo["BaseUnit"] = ReportSqlBuilder.GetLeftTableMapping(
               "AA_Unit ",
               " left join  ",
               "SaleDeliveryDetailDTO",
               "SaleDeliveryDetailDTO.idbaseunit=BaseUnit.id",
               "false"
               );
            // Settlement customer, joined through idsettleCustomer. Its class, sale department and
            // salesman aliases hang from it, separate from the delivery customer's chain.
            leftTableMappingInfo["SettleCustomer"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_Partner ",
                "left join",
                "SaleDelivery",
                "SaleDelivery.idsettleCustomer=SettleCustomer.id",
                "False");
            leftTableMappingInfo["SettleCustomerClass"] = ReportSqlBuilder.GetLeftTableMapping(
                "AA_PartnerClass ",
                "left join",
                "SettleCustomer",
                "SettleCustomer.idpartnerclass=SettleCustomerClass.id",
                "False");
            leftTableMappingInfo["SettleSaleDepartment"] = ReportSqlBuilder.GetLeftTableMapping(
               "AA_Department ",
               " left join ",
               "SettleCustomer",
               "SettleCustomer.idsaledepartment=SettleSaleDepartment.id",
               "false"
               );
            leftTableMappingInfo["SettleSaleMan"] = ReportSqlBuilder.GetLeftTableMapping(
               "AA_Person ",
               " left join ",
               "SettleCustomer",
               "SettleCustomer.idsaleman=SettleSaleMan.id",
               "false"
               );

            // Project class depends on the Project alias declared next. The dependency is by name.
            leftTableMappingInfo["Project_ProjectClass"] = ReportSqlBuilder.GetLeftTableMapping(
               "AA_ProjectClass ",
               " left join ",
               "Project",
               "Project.idClass=Project_ProjectClass.id",
               "false"
               );

            leftTableMappingInfo["Project"] = ReportSqlBuilder.GetLeftTableMapping(
            "AA_Project ",
            " left join ",
            "SaleDeliveryDetailDTO",
            "SaleDeliveryDetailDTO.idproject=Project.id",
            "false"
            );
            //品牌关联
            leftTableMappingInfo["Brand"] = ReportSqlBuilder.GetLeftTableMapping(
                "(select * from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37')",
                " left join ",
                "Inventory",
                "Brand.ID=Inventory.productInfo",
                "false"
            );

            // An inner join, so deliveries whose marketing organ row is missing are excluded.
            leftTableMappingInfo["SaleDelivery_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping(
              "AA_MarketingOrgan ",
              " Inner join ",
              "SaleDelivery",
              "SaleDelivery.IdmarketingOrgan=SaleDelivery_MarketingOrgan.id",
              "false"
              );

            //客户类别
            leftTableMappingInfo["CustomerType"] = ReportSqlBuilder.GetLeftTableMapping(
                "eap_EnumItem ",
                " left join ",
                "SaleDelivery_Customer",
                "SaleDelivery_Customer.CustomerType=CustomerType.id",
                "false"
             );

            //数据来源
            leftTableMappingInfo["DataSource"] = ReportSqlBuilder.GetLeftTableMapping(
                "eap_EnumItem ",
                " left join ",
                "SaleDelivery",
                "SaleDelivery.DataSource=DataSource.id",
                "false"
             );

            // Per source detail line, sums sub and base quantities of later delivery vouchers that
            // have one fixed business type and are not counteract deliveries. The {flag} gate
            // decides whether vouchers in one fixed state count. The text from
            // GetSourceRelationBySubUnitJoinSql sits between the from list and the where clause.
            leftTableMappingInfo["returnSaleDeliveryQuantity"] = ReportSqlBuilder.GetLeftTableMapping(
               @"
                        (select 
            		        sum(isNULL(" + SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "SaleDeliverySourceRelationDTO.idbaseunit", "SaleDeliverySourceRelationDTO.basequantity", "SaleDeliverySourceRelationDTO.subquantity") + @",0)) subQuantity, 
            		        sum(isNULL(SaleDeliverySourceRelationDTO.baseQuantity,0)) baseQuantity,
            		        SaleDeliverySourceRelationDTO.sourceVoucherDetailId
            	        from SA_SaleDeliverySourceRelation SaleDeliverySourceRelationDTO,
            		        SA_SaleDelivery SaleDelivery,SA_SaleDelivery_b SaleDeliveryDetail
                            " + SCMHelper.GetSourceRelationBySubUnitJoinSql(this.sqlContext, DefaultUnit, "SaleDeliveryDetail") + @"
            	        where voucherID=SaleDelivery.id 
            	        and SaleDelivery.idbusinesstype='23FBABAD-1697-41AB-9FAC-8BA86B38FF01' 
            	        and SaleDelivery.isCounteractDelivery=0 
            	        and (({flag}=0 and SaleDelivery.voucherState<>'D6C5E975-900D-40D3-AEF0-5D189D230FB1') or ({flag}=1))
            	        group by SaleDeliverySourceRelationDTO.sourceVoucherDetailId) "
              , " left join  ",
               "SaleDeliveryDetailDTO",
               "returnSaleDeliveryQuantity.sourceVoucherDetailId=SaleDeliveryDetailDTO.id",
               "false");

            // Same shape for counteract deliveries (isCounteractDelivery=1). Here isNULL wraps the
            // sums instead of each row, so a group whose values are all null yields 0.
            leftTableMappingInfo["counteractDeliveryQuantity"] = ReportSqlBuilder.GetLeftTableMapping(
               @"
                        (select 
            		        isNULL(sum(" + SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "SaleDeliverySourceRelationDTO.idbaseunit", "SaleDeliverySourceRelationDTO.basequantity", "SaleDeliverySourceRelationDTO.subquantity") + @"),0) subquantity,
            		        isNULL(sum(SaleDeliverySourceRelationDTO.baseQuantity),0) baseQuantity,
            		        SaleDeliverySourceRelationDTO.sourceVoucherDetailId
            	        from SA_SaleDeliverySourceRelation SaleDeliverySourceRelationDTO,
            	        SA_SaleDelivery SaleDelivery ,SA_SaleDelivery_b SaleDeliveryDetail
                        " + SCMHelper.GetSourceRelationBySubUnitJoinSql(this.sqlContext, DefaultUnit, "SaleDeliveryDetail") + @"
            	        where voucherID=SaleDelivery.id 
            	        and SaleDelivery.isCounteractDelivery=1 
            	        and (({flag}=0 and SaleDelivery.voucherState<>'D6C5E975-900D-40D3-AEF0-5D189D230FB1') or ({flag}=1))
            	        group by SaleDeliverySourceRelationDTO.sourceVoucherDetailId) "
              , " left join  ",
               "SaleDeliveryDetailDTO",
               "counteractDeliveryQuantity.sourceVoucherDetailId=SaleDeliveryDetailDTO.id",
               "false");

            // Invoice quantities per delivery detail id, taken from invoice source-relation rows
            // joined to their invoice lines and headers under the same {flag} gate.
            leftTableMappingInfo["SaleInvoiceQuantity"] = ReportSqlBuilder.GetLeftTableMapping(
               @"
                        (select 
            		        sum(isNULL(" + SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "SaleInvoiceSourceRelationDTO.idbaseunit", "SaleInvoiceSourceRelationDTO.basequantity", "SaleInvoiceSourceRelationDTO.subquantity") + @",0)) subQuantity, 
            		        sum(isNULL(SaleInvoiceSourceRelationDTO.baseQuantity,0)) baseQuantity,
            		        SaleInvoiceSourceRelationDTO.sourcevoucherdetailid
            	        from SA_SaleInvoiceSourceRelation SaleInvoiceSourceRelationDTO,
            	        SA_SaleInvoice,SA_SaleInvoice_b b 
                        " + SCMHelper.GetSourceRelationBySubUnitJoinSql(this.sqlContext, DefaultUnit, "b") + @"
            	        where SaleInvoiceSourceRelationDTO.voucherID=SA_SaleInvoice.id 
            	        and SaleInvoiceSourceRelationDTO.idSaleInvoiceDetailDTO=b.id  
            	        and (({flag}=0 and SA_SaleInvoice.voucherState<>'D6C5E975-900D-40D3-AEF0-5D189D230FB1') or ({flag}=1)) 
            	        group by SaleInvoiceSourceRelationDTO.sourcevoucherdetailid) "
              , " left join  ",
               "SaleDeliveryDetailDTO",
               "SaleInvoiceQuantity.sourcevoucherdetailid=SaleDeliveryDetailDTO.id",
               "false");

            // Outbound-record quantities per delivery detail id. A relation row counts only when
            // its record line points back to the same source detail.
            leftTableMappingInfo["RDRecordQuantity"] = ReportSqlBuilder.GetLeftTableMapping(
              @"
                        (select 
                                sum(" + SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "RDRecordSourceRelationDTO.idbaseunit", "RDRecordSourceRelationDTO.basequantity", "RDRecordSourceRelationDTO.subquantity") + @") subQuantity,
                                sum(RDRecordSourceRelationDTO.baseQuantity) baseQuantity,
                                RDRecordSourceRelationDTO.sourceVoucherDetailId
                        from ST_RDRecordSourceRelation RDRecordSourceRelationDTO,ST_RDRecord d,ST_RDRecord_b b 
                        " + SCMHelper.GetSourceRelationBySubUnitJoinSql(this.sqlContext, DefaultUnit, "b") + @"
                        where RDRecordSourceRelationDTO.idRDRecordDetailDTO=b.id 
                        and RDRecordSourceRelationDTO.voucherID=d.id 
                        and b.sourceVoucherDetailId=RDRecordSourceRelationDTO.sourceVoucherDetailId 
                        and (({flag}=0 and d.voucherState<>'D6C5E975-900D-40D3-AEF0-5D189D230FB1') or ({flag}=1))            
                        group by RDRecordSourceRelationDTO.sourceVoucherDetailId)"
             , " left join ",
              "SaleDeliveryDetailDTO",
              "SaleDeliveryDetailDTO.id=RDRecordQuantity.sourceVoucherDetailId ",
              "false");

            // Distribution quantities per delivery detail id. Unlike the other subqueries it sums
            // the stored subQuantity directly, with no sub-unit join text.
            leftTableMappingInfo["DistributionQuantity"] = ReportSqlBuilder.GetLeftTableMapping(
              @"
                        (select 
                                sum(DistributionSourceRelationDTO.subQuantity) subQuantity,
                                sum(DistributionSourceRelationDTO.baseQuantity) baseQuantity,
                                DistributionSourceRelationDTO.sourceVoucherDetailId
                        from DI_DistributionSourceRelation DistributionSourceRelationDTO,DI_Distribution d,DI_Distribution_b b 
                        where DistributionSourceRelationDTO.idDistributionDetailDTO=b.id 
                        and DistributionSourceRelationDTO.voucherID=d.id 
                        and b.sourceVoucherDetailId=DistributionSourceRelationDTO.sourceVoucherDetailId 
                        and (({flag}=0 and d.voucherState<>'D6C5E975-900D-40D3-AEF0-5D189D230FB1') or ({flag}=1))            
                        group by DistributionSourceRelationDTO.sourceVoucherDetailId)"
             , " left join ",
              "SaleDeliveryDetailDTO",
              "SaleDeliveryDetailDTO.id=DistributionQuantity.sourceVoucherDetailId ",
              "false");

            // Returns a new dictionary on every call.
            return leftTableMappingInfo;
        }

        /// <summary>
        /// Writes through the sqlContext field. Each subquery here adds a condition tying the
        /// relation row to its own detail line, which the GetLeftJoinDictionary versions of the
        /// same keys lack.
        /// </summary>
        protected void AddLeftJoinDictionary(ReportSqlContext sqlcontext)
        {
            // Same return-delivery sums as in GetLeftJoinDictionary, with idSaleDeliveryDetailDTO
            // matched to the joined delivery line. Each relation row therefore pairs only with its
            // own line instead of every line of the voucher.
            sqlContext.FieldsAndLeftTablesMappingInfo["returnSaleDeliveryQuantity"] = ReportSqlBuilder.GetLeftTableMapping(
               @"
                        (select 
            		        sum(isNULL(" + SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "SaleDeliverySourceRelationDTO.idbaseunit", "SaleDeliverySourceRelationDTO.basequantity", "SaleDeliverySourceRelationDTO.subquantity") + @",0)) subQuantity, 
            		        sum(isNULL(SaleDeliverySourceRelationDTO.baseQuantity,0)) baseQuantity,
            		        SaleDeliverySourceRelationDTO.sourceVoucherDetailId
            	        from SA_SaleDeliverySourceRelation SaleDeliverySourceRelationDTO,
            		        SA_SaleDelivery SaleDelivery,SA_SaleDelivery_b SaleDeliveryDetail
                            " + SCMHelper.GetSourceRelationBySubUnitJoinSql(this.sqlContext, DefaultUnit, "SaleDeliveryDetail") + @"
            	        where voucherID=SaleDelivery.id 
            	        and SaleDelivery.idbusinesstype='23FBABAD-1697-41AB-9FAC-8BA86B38FF01' 
            	        and SaleDelivery.isCounteractDelivery=0 
            	        and (({flag}=0 and SaleDelivery.voucherState<>'D6C5E975-900D-40D3-AEF0-5D189D230FB1') or ({flag}=1))
                        and SaleDeliverySourceRelationDTO.idSaleDeliveryDetailDTO=SaleDeliveryDetail.id
            	        group by SaleDeliverySourceRelationDTO.sourceVoucherDetailId) "
              , " left join  ",
               "SaleDeliveryDetailDTO",
               "returnSaleDeliveryQuantity.sourceVoucherDetailId=SaleDeliveryDetailDTO.id",
               "false");
            // Counteract-delivery sums, with the same per-line pairing added.
            sqlContext.FieldsAndLeftTablesMappingInfo["counteractDeliveryQuantity"] = ReportSqlBuilder.GetLeftTableMapping(
               @"
                        (select 
            		        isNULL(sum(" + SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "SaleDeliverySourceRelationDTO.idbaseunit", "SaleDeliverySourceRelationDTO.basequantity", "SaleDeliverySourceRelationDTO.subquantity") + @"),0) subquantity,
            		        isNULL(sum(SaleDeliverySourceRelationDTO.baseQuantity),0) baseQuantity,
            		        SaleDeliverySourceRelationDTO.sourceVoucherDetailId
            	        from SA_SaleDeliverySourceRelation SaleDeliverySourceRelationDTO,
            	        SA_SaleDelivery SaleDelivery ,SA_SaleDelivery_b SaleDeliveryDetail
                        " + SCMHelper.GetSourceRelationBySubUnitJoinSql(this.sqlContext, DefaultUnit, "SaleDeliveryDetail") + @"
            	        where voucherID=SaleDelivery.id 
            	        and SaleDelivery.isCounteractDelivery=1 
            	        and (({flag}=0 and SaleDelivery.voucherState<>'D6C5E975-900D-40D3-AEF0-5D189D230FB1') or ({flag}=1))
                        and SaleDeliverySourceRelationDTO.idSaleDeliveryDetailDTO=SaleDeliveryDetail.id
            	        group by SaleDeliverySourceRelationDTO.sourceVoucherDetailId) "
              , " left join  ",
               "SaleDeliveryDetailDTO",
               "counteractDeliveryQuantity.sourceVoucherDetailId=SaleDeliveryDetailDTO.id",
               "false");

            // Invoice sums, also requiring the invoice line's sourcevoucherdetailid to equal the
            // relation row's. Only relation rows whose own line names the same source are summed.
            sqlContext.FieldsAndLeftTablesMappingInfo["SaleInvoiceQuantity"] = ReportSqlBuilder.GetLeftTableMapping(
               @"
                        (select 
            		        sum(isNULL(" + SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "SaleInvoiceSourceRelationDTO.idbaseunit", "SaleInvoiceSourceRelationDTO.basequantity", "SaleInvoiceSourceRelationDTO.subquantity") + @",0)) subQuantity, 
            		        sum(isNULL(SaleInvoiceSourceRelationDTO.baseQuantity,0)) baseQuantity,
            		        SaleInvoiceSourceRelationDTO.sourcevoucherdetailid
            	        from SA_SaleInvoiceSourceRelation SaleInvoiceSourceRelationDTO,
            	        SA_SaleInvoice,SA_SaleInvoice_b b 
                        " + SCMHelper.GetSourceRelationBySubUnitJoinSql(this.sqlContext, DefaultUnit, "b") + @"
            	        where SaleInvoiceSourceRelationDTO.voucherID=SA_SaleInvoice.id 
            	        and SaleInvoiceSourceRelationDTO.idSaleInvoiceDetailDTO=b.id 
                        and b.sourcevoucherdetailid=SaleInvoiceSourceRelationDTO.sourceVoucherDetailId


            	        and (({flag}=0 and SA_SaleInvoice.voucherState<>'D6C5E975-900D-40D3-AEF0-5D189D230FB1') or ({flag}=1)) 
            	        group by SaleInvoiceSourceRelationDTO.sourcevoucherdetailid) "
              , " left join  ",
               "SaleDeliveryDetailDTO",
               "SaleInvoiceQuantity.sourcevoucherdetailid=SaleDeliveryDetailDTO.id",
               "false");

            // Adds taxSaleAmount, costAmount (from the line's amount) and adjustAmount (from
            // dispatchAdjust). These feed the else branches of saleOutAmount and saleOutCost. Null
            // sums become 0.
            sqlContext.FieldsAndLeftTablesMappingInfo["RDRecordQuantity"] = ReportSqlBuilder.GetLeftTableMapping(
              @"
                        (select sum(" + SCMHelper.GetReportSubQuantity(QuantityPrecision, "BaseUnit", "RDRecordSourceRelationDTO.idbaseunit", "RDRecordSourceRelationDTO.basequantity", "RDRecordSourceRelationDTO.subquantity") + @") subQuantity,
                                sum(RDRecordSourceRelationDTO.baseQuantity) baseQuantity,
                                RDRecordSourceRelationDTO.sourceVoucherDetailId,
                                isnull(sum(b.taxSaleAmount), 0) as taxSaleAmount,
                                isnull(sum(b.amount), 0) as costAmount,
                                isnull(sum(b.dispatchAdjust), 0) as adjustAmount
                        from ST_RDRecordSourceRelation RDRecordSourceRelationDTO,ST_RDRecord d,ST_RDRecord_b b 
                        " + SCMHelper.GetSourceRelationBySubUnitJoinSql(this.sqlContext, DefaultUnit, "b") + @"
                        where RDRecordSourceRelationDTO.idRDRecordDetailDTO=b.id 
                        and RDRecordSourceRelationDTO.voucherID=d.id 
                        and b.sourceVoucherDetailId=RDRecordSourceRelationDTO.sourceVoucherDetailId 
                        and (({flag}=0 and d.voucherState<>'D6C5E975-900D-40D3-AEF0-5D189D230FB1') or ({flag}=1))            
                        group by RDRecordSourceRelationDTO.sourceVoucherDetailId)"
             , " left join ",
              "SaleDeliveryDetailDTO",
              "SaleDeliveryDetailDTO.id=RDRecordQuantity.sourceVoucherDetailId ",
              "false");

            // Keyed by delivery detail id. The rd columns sum the RDRecord lines the relation rows
            // point to, and only RDRecords whose code equals the delivery line's sourceVoucherCode, or lines
            // with no source code, are counted.
            sqlContext.FieldsAndLeftTablesMappingInfo["SaleDispatchStatus"] =
                                                          ReportSqlBuilder.GetLeftTableMapping(
                                                              @"(select sum(isnull(RDRecordSR.baseQuantity,0)) basequantity,
                          RDRecordSR.idSaleDeliveryDetailDTO as idRDRecordDetailDTO,
                          isnull(sum(RDRecordDetail.baseQuantity), 0) as rdBaseQuantity,
                          isnull(sum(RDRecordDetail.taxSaleAmount), 0) as rdTaxSaleAmount,
                          isnull(sum(RDRecordDetail.amount), 0) as rdCostAmount,
                          isnull(sum(RDRecordDetail.dispatchAdjust), 0) as rdAdjustAmount
                  from ST_RDRecord RDRecord
                      inner join SA_SaleDeliverySourceRelation RDRecordSR on RDRecordSR.sourceVoucherId = RDRecord.id
                      inner join SA_SaleDelivery_b SD on SD.id = RDRecordSR.idSaleDeliveryDetailDTO
                      inner join ST_RDRecord_b RDRecordDetail on RDRecordDetail.idRDRecordDTO = RDRecord.id and RDRecordDetail.id = RDRecordSR.sourceVoucherDetailId
                  where (SD.sourceVoucherCode = RDRecord.code or  SD.sourceVoucherCode is null)
                  group by RDRecordSR.idSaleDeliveryDetailDTO)", "left join", "SaleDeliveryDetailDTO", "SaleDeliveryDetailDTO.id=SaleDispatchStatus.idRDRecordDetailDTO", "false"
                                                              );

        }

        /// <summary>
        /// Static, and builds a new dictionary per call. PartnerDTO lists two columns separated by
        /// a comma, so partner authority involves both the customer and the settlement customer.
        /// </summary>
        public static Dictionary<string, string> GetDataAuthFieldMapping()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic.Add("DepartmentDTO", "SaleDelivery.iddepartment");
            dic.Add("InventoryDTO", "SaleDeliveryDetailDTO.idinventory");
            dic.Add("PersonDTO", "SaleDelivery.idclerk");
            dic.Add("PartnerDTO", "SaleDelivery.idcustomer,SaleDelivery.idsettleCustomer");
            dic.Add("ProjectDTO", "SaleDeliveryDetailDTO.idproject");
            dic.Add("WarehouseDTO", "SaleDeliveryDetailDTO.idwarehouse");

            return dic;
        }

        /// <summary>
        /// Builds extra " and ..." conditions from three search items: sale-out state, settlement
        /// state and labor-cost kind. When the sale-out item exists, it also sets backVoucherState,
        /// with an empty or missing value becoming "0". That side effect decides {flag} when called
        /// from GetReportSql.
        /// </summary>
        private String GetOptionSql(SearchPlanItemCollection spic)
        {
            string optionSql = string.Empty;
            if (spic["SaleDelivery_IsSaleOut.id"] != null)
            {
                if (spic["backVoucherState"] == null || String.IsNullOrWhiteSpace(spic["backVoucherState"].BeginValue))
                {
                    this.backVoucherState = "0";
                }
                else
                {
                    this.backVoucherState = spic["backVoucherState"].BeginValue;
                }

                // Both branches produce conditions of the same meaning and differ only in which id
                // is tested first and in the grouping. Example: quantity 10, saleOutQuantity 4 and
                // counteractQuntity 0 give 6 > 0, which matches the 34B60E63 condition;
                // saleOutQuantity 10 gives 0 and matches the 46A912CB condition.
                if (this.backVoucherState == "0")
                {
                    string logic = spic["SaleDelivery_IsSaleOut.id"].BeginValue.ToString();
                    if (logic.ToUpper().Contains("34B60E63-7949-4209-B6D8-A2CADF00CFD7"))
                    {//已出库

                        optionSql = " and (((abs(isnull(SaleDeliveryDetailDTO.quantity,0)) - abs(isnull(SaleDeliveryDetailDTO.saleOutQuantity,0)) + isnull(SaleDeliveryDetailDTO.counteractQuntity,0))>0) and SaleDelivery.isCounteractDelivery = 0 and Inventory.IsLaborCost=0)";
                    }
                    else if (logic.ToUpper().Contains("46A912CB-2AF5-41E3-8508-04260AC6E773"))
                    {//未出库

                        optionSql = " and ((((abs(isnull(SaleDeliveryDetailDTO.quantity,0)) - abs(isnull(SaleDeliveryDetailDTO.saleOutQuantity,0)) + isnull(SaleDeliveryDetailDTO.counteractQuntity,0))<=0) or SaleDelivery.isCounteractDelivery = 1) or Inventory.IsLaborCost=1)";
                    }
                }
                else
                {
                    string logic = spic["SaleDelivery_IsSaleOut.id"].BeginValue.ToString();
                    if (logic.ToUpper().Contains("46A912CB-2AF5-41E3-8508-04260AC6E773"))
                    {//未出库
                        optionSql = " and ((((abs(isnull(SaleDeliveryDetailDTO.quantity,0)) - abs(isnull(SaleDeliveryDetailDTO.saleOutQuantity,0)) + isnull(SaleDeliveryDetailDTO.counteractQuntity,0))<=0) or SaleDelivery.isCounteractDelivery = 1 or Inventory.IsLaborCost=1)) ";
                    }
                    else if (logic.ToUpper().Contains("34B60E63-7949-4209-B6D8-A2CADF00CFD7"))
                    {

                        optionSql = " and (((abs(isnull(SaleDeliveryDetailDTO.quantity,0)) - abs(isnull(SaleDeliveryDetailDTO.saleOutQuantity,0)) + isnull(SaleDeliveryDetailDTO.counteractQuntity,0))>0) and SaleDelivery.isCounteractDelivery = 0 and Inventory.IsLaborCost=0)";
                    }
                }
            }

            // Compares the absolute tax-inclusive amount with the absolute settled amount.
            // Example: origTaxAmount 100 and settled 100 give 0, which matches the b482af0b
            // condition; settled 60 gives 40 > 0, which matches the 03f167c8 condition. When both
            // ids appear, the first test wins.
            if (spic["SaleDelivery_IsCancel.id"] != null)
            {
                string logic = spic["SaleDelivery_IsCancel.id"].BeginValue.ToString();
                if (logic.ToLower().Contains("b482af0b-60ac-4b52-82b5-5cca7f9717d5"))
                {//已结清
                    optionSql += " and (abs(isnull(SaleDeliveryDetailDTO.origTaxAmount,0)) - abs(isnull(ArapSettleAmount.origSettleAmount,0))<=0) ";
                }
                else if (logic.ToLower().Contains("03f167c8-4494-44ea-b6eb-ecb2539a85a0"))
                {//未结清
                    optionSql += " and (abs(isnull(SaleDeliveryDetailDTO.origTaxAmount,0)) - abs(isnull(ArapSettleAmount.origSettleAmount,0))>0) ";
                }
                // Whenever a settlement condition was added, ArapSettleAmount is rewritten to the
                // detail line's own origSettleAmount. The only case left unrewritten is a value of
                // "1" with empty logic, and then no settlement condition exists.
                if (spic["backVoucherState"] != null && spic["backVoucherState"].BeginValue == "1" && !String.IsNullOrEmpty(logic))
                {//回传
                    optionSql = optionSql.Replace("ArapSettleAmount", "SaleDeliveryDetailDTO");
                }
                else if (spic["backVoucherState"] == null || !(spic["backVoucherState"].BeginValue == "1"))
                {
                    optionSql = optionSql.Replace("ArapSettleAmount", "SaleDeliveryDetailDTO");
                }
            }
            // Search item isLaborCost: "01" adds nothing, "02" keeps goods lines (isLaborCost=0)
            // and "03" keeps service lines (isLaborCost=1).
            if (spic["isLaborCost"] != null)
            {
                string logic = spic["isLaborCost"].BeginValue;
                if (logic == "01")
                {//整个单据

                }
                else if (logic == "02")
                {//商品
                    optionSql += " and Inventory.isLaborCost=0 ";
                }
                else if (logic == "03")
                {//服务
                    optionSql += " and Inventory.isLaborCost=1 ";
                }

            }

            return optionSql;
        }


        /// <summary>
        /// Returns a LEFT JOIN to a per-detail settled-amount subquery aliased arapsettleamount, or
        /// an empty string. The join is added when the settlement search item holds the b482af0b
        /// id, or when querySql contains {origSettleAmount} or "ArapSettleAmount.". IndexOf here is
        /// case-sensitive.
        /// </summary>
        private String leftJoinBySpecialFields(SearchPlanItemCollection spic, String querySql)
        {

            StringBuilder sbLeftJoinSql = new StringBuilder();

            if ((spic["SaleDelivery_IsCancel.id"] != null && spic["SaleDelivery_IsCancel.id"].BeginValue.ToLower().Contains("b482af0b-60ac-4b52-82b5-5cca7f9717d5")) || (querySql.IndexOf("{origSettleAmount}") > -1 || querySql.IndexOf("ArapSettleAmount.") > -1))
            {
                // With the switch at "1", settled amounts come from receipt/payment lines,
                // strike-balance second details and qualifying first details, with no
                // voucher-state check. First details qualify when their business type differs from
                // one fixed id, or equals it with the same first and second partner. Per-source
                // sums are joined with union all and regrouped by voucherDetailID; for example,
                // receipts of 30 plus a strike of 20 give origsettleamount 50.
                if (spic["backVoucherState"] != null && spic["backVoucherState"].BeginValue == "1")
                {
                    sbLeftJoinSql.Append(@"LEFT JOIN (select 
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
                                                        group by xxx.voucherDetailID
			                                                    ) arapsettleamount ON arapsettleamount.voucherDetailID = {SaleDeliveryInvoice}  
                                             ");
                }
                else
                {
                    // Same three sources and regrouping, but each source only counts headers whose
                    // voucherState equals one fixed id.
                    sbLeftJoinSql.Append(@" LEFT JOIN ( select 
                                                                 SUM(xxx.origCurrentAmount) origsettleamount,
                                                                 SUM(xxx.currentAmount) settleamount,
                                                                 xxx.voucherDetailID
                                                              from(     select  SUM(Isnull(arap_b.origCurrentAmount,0)) origCurrentAmount,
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
                                                        group by xxx.voucherDetailID
			                                                ) arapsettleamount ON arapsettleamount.voucherDetailID = {SaleDeliveryInvoice}   
                                               ");
                }
            }
            // The join key becomes SaleInvoiceTmp.saleinvoiceDetailId when the invoice-account
            // switch is on. That alias has to come from joins already in the statement. Otherwise
            // the key is the delivery detail id. If no join was added, Replace finds no token and
            // the result is empty.
            if (this.IsDeliveryInvoice)
            {
                sbLeftJoinSql.Replace("{SaleDeliveryInvoice}", "SaleInvoiceTmp.saleinvoiceDetailId");
            }
            else
            {
                sbLeftJoinSql.Replace("{SaleDeliveryInvoice}", "SaleDeliveryDetailDTO.id");
            }
            return sbLeftJoinSql.ToString();
        }
    }
}
