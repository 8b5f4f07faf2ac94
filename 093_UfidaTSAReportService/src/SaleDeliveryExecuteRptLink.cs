/*
 * Builds SQL text fragments that let a sales-delivery execution report drill from delivery lines
 * to related records: return or counteract delivery lines, sale invoice or delivery lines,
 * warehouse records, invoice lines and distribution lines. Each public Get method parses the
 * request URL and rebuilds the thread-static whereSql from the report context. In detail mode it
 * then works from the single voucherID in the URL; in list mode it builds a subquery over
 * SA_SaleDelivery_b filtered by the report's conditions. Shared helpers fill the
 * {CustomerRalation} placeholder, add a labour-cost inventory filter, and pick settlement-state
 * conditions by invoice accounting, the audit setting for "ARAP01" and the backVoucherState search
 * value. URL and search values pass through EscapeSqlValue before being placed inside quoted
 * literals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication.Report.Util;
using System.Collections.Specialized;
using System.Web;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.ReportModel;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.Base;
using Ufida.T.SCM.Base;

namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// Every member is static, so callers use the methods without an instance; the only per-call
    /// state is the thread-static whereSql.
    /// </summary>
    public class SaleDeliveryExecuteRptLink
    {
        /// <summary>
        /// Passed to TReportControler with the caller's user id to load this report's stored search
        /// plan, from which strState is read in the dispatch, invoice and distribution methods.
        /// </summary>
        public static string currentReportName = "SA_SaleDeliveryExecuteRpt";
        public static string currentSearchName = "SA_SaleDeliveryExecuteRpt";
        /// <summary>
        /// ThreadStatic gives each thread its own copy, so concurrent report requests do not
        /// overwrite each other's condition text; a field initializer runs only for the first
        /// thread that touches the class, and each Get method assigns the field before reading it.
        /// </summary>
        [ThreadStatic]
        public static string whereSql = string.Empty;

        /// <summary>
        /// 查看销售发票记录联查详细信息id
        /// </summary>
        /// <param name="c"></param>
        /// <param name="sqlContext"></param>
        /// <returns></returns>
        public static string GetAssociateSaleDeliveryDetailRptIds(ReportQueryContext c, ReportSqlContext sqlContext,bool isDetail)
        {
            //蓝字baseQuantity，subQuantity，quantity红字
            //红字 list1
            List<string> lstField1 = new List<string>();

            // Returns either the word null, a quoted delivery line id, or a select of delivery
            // line ids. lstField1 lists FromField names that make the reverse query match headers
            // with isCounteractDelivery = 0; realSaleDeliveryBaseQuantity also adds the clicked
            // line itself through a union further down.
            lstField1.Add("returnBaseQuantity");
            lstField1.Add("returnSubQuantity");
            lstField1.Add("returnQuantity");
            lstField1.Add("realSaleDeliveryBaseQuantity");

            //蓝字 list2
            List<string> lstField2 = new List<string>();
            // FromField names in lstField2 make the reverse query match headers with
            // isCounteractDelivery = 1 instead.
            lstField2.Add("counteractDeliveryBaseQuantity");
            lstField2.Add("counteractDeliverySubQuantity");
            lstField2.Add("counteractDeliveryQuantity");
            // Everything returned is accumulated here; Replace calls later act on the whole text
            // built so far.
            StringBuilder asspciateIds = new StringBuilder();

            // ParseQueryString splits the URL's key/value pairs; reading a key that is absent
            // gives null, which the voucherID and FromField checks rely on.
            NameValueCollection nvc = HttpUtility.ParseQueryString(c.UrlString);
            // The per-thread whereSql is rebuilt from the current context at the start of every call,
            // before any customer-relation substitution uses it.
            whereSql = ReportSqlBuilder.GetWhereSql(sqlContext);
            string strState = "";
            // When the plan has no backVoucherState item the state defaults to "0"; only the value
            // "1" enables the ARAP settlement join and its conditions. This method reads the item
            // from the current context, while the dispatch, invoice and distribution methods load
            // it from the stored plan.
            strState = (sqlContext.SearchPlanInfo.SearchPlanItems["backVoucherState"] == null) ? "0" : sqlContext.SearchPlanInfo.SearchPlanItems["backVoucherState"].BeginValue;

            //判断是否是发票核算
            bool isInvoiceAccount = SASqlHelper.IsInvoiceAccount();
            //单据审核已启用
            bool isVoucherAudit = HasVoucherAudit("ARAP01");

            // Detail mode works from one clicked line id in the URL; list mode produces a subquery
            // over every delivery line matching the report filters.
            if (isDetail)
            {            
                    // An absent or empty voucherID yields the SQL keyword null instead of a quoted
                    // id.
                    if (string.IsNullOrEmpty(nvc["voucherID"]))
                    {
                        asspciateIds.Append(" null ");
                    }
                    else
                    {
                        // FromField names the quantity column the user drilled from; when present,
                        // the result becomes a select of negative-quantity delivery lines whose
                        // source relation points back at the clicked line.
                        object field = nvc["FromField"];
                        if (field != null)
                        {
                            // The template ends with "= " so the quoted id appended next completes
                            // the comparison; {isCounteractDelivery} stays in place until the
                            // field name is classified below.
                            asspciateIds.Append(
                                @"select DISTINCT F2.Id 
                                     from Sa_SaleDelivery F1,Sa_SaleDelivery_b F2, dbo.SA_SaleDeliverySourceRelation F3 
                                     where   F1.isCounteractDelivery = {isCounteractDelivery} and F1.id=F2.idSaleDeliveryDTO and F2.id=F3.idSaleDeliveryDetailDTO and  
                                     F2.quantity<0  and convert(varchar(36),F3.sourceVoucherDetailId) = ");
                            //判断取字段
                            if (lstField1.Contains(field.ToString().Trim()))
                            {
                                // At this point the builder holds only the template, so this
                                // Replace touches just the placeholder in it.
                                asspciateIds.Replace("{isCounteractDelivery}", "0");
                            }
                            else if (lstField2.Contains(field.ToString().Trim()))
                            {
                                asspciateIds.Replace("{isCounteractDelivery}", "1");
                            }
                            // EscapeSqlValue doubles quotes, so a voucherID of ab'c is appended as
                            // 'ab''c' and stays one literal.
                            asspciateIds.Append(" '" + EscapeSqlValue(nvc["voucherID"]) + "'");

                            // For realSaleDeliveryBaseQuantity the clicked line's own id is
                            // unioned in, so the drill shows the original line together with its
                            // return lines.
                            if (field.ToString().Trim().Equals("realSaleDeliveryBaseQuantity"))
                            {
                                asspciateIds.Append(" union select id from Sa_SaleDelivery_b q where convert(varchar(36),q.id) = ");
                                asspciateIds.Append(" '" + EscapeSqlValue(nvc["voucherID"]) + "'");

                            }
                        }
                        else
                        {
                            // Without FromField the result is just the clicked line id as a quoted
                            // literal.
                            asspciateIds.Append(" '" + EscapeSqlValue(nvc["voucherID"]) + "'");
                        }
                    }
                }
            else
            {
                // List mode joins the header as SaleDelivery so the conditions appended below can
                // refer to both the line alias and the header alias.
                asspciateIds.Append(@" select 
                SaleDeliveryDetailDTO.id
                from SA_SaleDelivery_b SaleDeliveryDetailDTO
                left join SA_SaleDelivery SaleDelivery on SaleDeliveryDetailDTO.idSaleDeliveryDTO=SaleDelivery.id 
                ");

                //如果不是发票核算
                if (sqlContext.SearchPlanInfo.SearchPlanItems["SaleDelivery_IsCancel.id"] != null && isInvoiceAccount == false)
                {
                    // The settlement join is added only when an execution-state filter exists,
                    // invoice accounting is off, audit is required and strState is "1". The later
                    // conditions that read ArapSettleAmount.origSettleAmount are appended under
                    // those same conditions.
                    if (isVoucherAudit && strState == "1")
                    {
                        // Settled amounts are summed per voucherDetailID from receive-payment
                        // lines, second-side strike detail and first-side strike detail, then
                        // summed again across the three. First-side rows count only when the
                        // strike business type differs from one fixed id, or equals it with
                        // matching first and second partner.
                        asspciateIds.Append(@"LEFT JOIN (select 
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
			                                 ) arapsettleamount ON arapsettleamount.voucherDetailID = SaleDeliveryDetailDTO.id  
                                             ");
                    }
                }
                
                // The report where text follows the joins with its {CustomerRalation} placeholder
                // filled; AppendLine ends it with a line break, and every clause appended after it
                // starts with "and" so it extends that condition.
                asspciateIds.AppendLine(AppendCustomerRalation(whereSql, sqlContext));
                // The labour-cost clause refers to the SaleDeliveryDetailDTO alias, which the
                // select above defines.
                asspciateIds.Append(AppendLaborCostInventoryWhere(sqlContext));
                //发货属性
                if (sqlContext.SearchPlanInfo.SearchPlanItems["SaleDelivery_IsSaleOut.id"] != null)
                {
                    string strRDState = sqlContext.SearchPlanInfo.SearchPlanItems["SaleDelivery_IsSaleOut.id"].BeginValue.ToString();
                    if (string.IsNullOrEmpty(strRDState))
                    {
                        // An empty delivery-attribute value adds no condition.
                        asspciateIds.Append("");
                    }
                    else
                        //未完全发货
                        if (strRDState.ToUpper().Contains("46A912CB-2AF5-41E3-8508-04260AC6E773"))
                        {//未发货or部分发货 or是负单
                            // When the value contains this fixed id (compared upper-case), rows
                            // are kept if absolute base quantity minus absolute sale-out quantity
                            // is at most zero, or the header is a counteract delivery; for example
                            // base 10 and sale-out 10 gives 0 and the row is kept.
                            asspciateIds.Append("and (((abs(isnull(SaleDeliveryDetailDTO.baseQuantity,0))-abs(isnull(SaleDeliveryDetailDTO.saleOutQuantity,0))))<=0 or (SaleDelivery.isCounteractDelivery=1 )) ");
                        }
                        else
                            //完全发货
                            {//不等于0或者负单
                                // Any other non-empty value keeps non-counteract lines with
                                // quantity still left; base 10 and sale-out 4 gives 6 > 0, so the
                                // row is kept.
                                asspciateIds.Append(" and ((abs(isnull(SaleDeliveryDetailDTO.baseQuantity,0))-abs(isnull(SaleDeliveryDetailDTO.saleOutQuantity,0))))>0 and  (SaleDelivery.isCounteractDelivery= 0) ");
                            }
                }

                //执行状态
                if (sqlContext.SearchPlanInfo.SearchPlanItems["SaleDelivery_IsCancel.id"] != null)
                {
                    // The execution-state value is compared lower-case against one fixed id:
                    // containing it selects the closed conditions, any other non-empty value
                    // selects the open ones.
                    string strRDState = sqlContext.SearchPlanInfo.SearchPlanItems["SaleDelivery_IsCancel.id"].BeginValue.ToString();
                    if (string.IsNullOrEmpty(strRDState))
                    {
                        asspciateIds.Append(" ");
                    }
                    else
                        //结案
                        if (strRDState.ToLower().Contains("b482af0b-60ac-4b52-82b5-5cca7f9717d5"))
                        {                           
                            // Under invoice accounting a line counts as closed if it is a
                            // counteract delivery, or zero-priced and not invoiced with its
                            // quantity fully counteracted, or zero-priced and invoiced with
                            // invoice tax amount fully settled, or positive-priced with zero value
                            // left. Price 5, quantity 10, invoiced 10, counteracted 0, invoice tax
                            // 50 settled 50 gives 0*5 + 0 = 0, so closed.
                            if (isInvoiceAccount)//发票核算模式下的语句
                            {
                                asspciateIds.Append(@" 
                                        and 
                                        (
                                            SaleDelivery.isCounteractDelivery=1
                                            or
                                            ((SaleDeliveryDetailDTO.origTaxPrice =0 and isnull(SaleInvoiceQuantity.quantity,0)=0) and (isnull(SaleDeliveryDetailDTO.quantity,0)-abs(isnull(CounteractDeliveryQuantity.quantity,0)))=0)
                                            or 
                                            ((SaleDeliveryDetailDTO.origTaxPrice =0 and isnull(SaleInvoiceQuantity.quantity,0)>0) and abs(isnull(SaleInvoiceTaxAmount.origTaxAmount,0)-isnull(SaleInvoiceTaxAmount.origSettleAmount,0))=0)
                                            or 
                                            (SaleDeliveryDetailDTO.origTaxPrice >0 and (abs(isnull(SaleDeliveryDetailDTO.quantity,0)-isnull(SaleInvoiceQuantity.quantity,0)-abs(isnull(CounteractDeliveryQuantity.quantity,0)))*SaleDeliveryDetailDTO.origTaxPrice +abs(isnull(SaleInvoiceTaxAmount.origTaxAmount,0)-isnull(SaleInvoiceTaxAmount.origSettleAmount,0)))=0)
                                        )");
                            }
                            else
                                if (isVoucherAudit)
                                {
                                    // With audit and strState "1" the settled amount comes from
                                    // the joined ARAP totals, otherwise from the line's own
                                    // origSettleAmount. Tax amount 100 with 100 settled gives 0 <=
                                    // 0, so the line is closed.
                                    if (strState == "1")
                                    {
                                        asspciateIds.Append(" and ((abs(SaleDeliveryDetailDTO.origTaxAmount)-abs(isnull(ArapSettleAmount.origSettleAmount,0))<=0)) ");
                                    }
                                    else
                                    {
                                        asspciateIds.Append(" and ((abs(SaleDeliveryDetailDTO.origTaxAmount)-abs(isnull(SaleDeliveryDetailDTO.origSettleAmount,0))<=0)) ");
                                    }
                                }
                                else
                                {
                                    // Without audit the line's own settled amount decides, with
                                    // the same at-most-zero test as the audited default.
                                    asspciateIds.Append(" and ((abs(SaleDeliveryDetailDTO.origTaxAmount)-abs(isnull(SaleDeliveryDetailDTO.origSettleAmount,0))<=0)) ");
                                }
                        }
                        else //待关闭和积压执行中
                        {
                            // Open lines use the same three zero-price and positive-price terms
                            // compared with > 0 and exclude counteract deliveries; price 5,
                            // quantity 10, invoiced 6 gives 4*5 = 20 > 0, so the line is open.
                            if (isInvoiceAccount)//发票核算
                            {
                                asspciateIds.Append(@" 
                        and 
                        (
                            ((SaleDeliveryDetailDTO.origTaxPrice =0 and isnull(SaleInvoiceQuantity.quantity,0)=0) and (isnull(SaleDeliveryDetailDTO.quantity,0)-abs(isnull(CounteractDeliveryQuantity.quantity,0)))>0)
                            or 
                            ((SaleDeliveryDetailDTO.origTaxPrice =0 and isnull(SaleInvoiceQuantity.quantity,0)>0) and abs(isnull(SaleInvoiceTaxAmount.origTaxAmount,0)-isnull(SaleInvoiceTaxAmount.origSettleAmount,0))>0)
                            or 
                            (SaleDeliveryDetailDTO.origTaxPrice >0 and (abs(isnull(SaleDeliveryDetailDTO.quantity,0)-isnull(SaleInvoiceQuantity.quantity,0)-abs(isnull(CounteractDeliveryQuantity.quantity,0)))*SaleDeliveryDetailDTO.origTaxPrice +abs(isnull(SaleInvoiceTaxAmount.origTaxAmount,0)-isnull(SaleInvoiceTaxAmount.origSettleAmount,0)))>0)
                        )  and SaleDelivery.isCounteractDelivery=0");
                            }
                            else
                                if (isVoucherAudit)
                                {
                                    if (strState == "1")
                                    {
                                        // This is the opposite of the closed test: tax amount 100
                                        // with 60 settled through ARAP leaves 40 > 0, so the line
                                        // is open.
                                        asspciateIds.Append(" and ((abs(SaleDeliveryDetailDTO.origTaxAmount)-abs(isnull(ArapSettleAmount.origSettleAmount,0))>0)) ");
                                    }
                                    else
                                    {
                                        asspciateIds.Append(" and ((abs(SaleDeliveryDetailDTO.origTaxAmount)-abs(isnull(SaleDeliveryDetailDTO.origSettleAmount,0))>0)) ");
                                    }
                                }
                                else
                                {
                                    asspciateIds.Append(" and ((abs(SaleDeliveryDetailDTO.origTaxAmount)-abs(isnull(SaleDeliveryDetailDTO.origSettleAmount,0))>0)) ");
                                }
                        }
                }
            }

            // The caller receives raw SQL text; any placeholder still present in it is returned
            // unchanged.
            return asspciateIds.ToString();
        }


        /// <summary>
        /// 查看销售出库单
        /// </summary>
        /// <param name="c"></param>
        /// <param name="sqlContext"></param>
        /// <returns></returns>
        public static string GetAssociateReceiveDetailIds(ReportQueryContext c, ReportSqlContext sqlContext,bool isDetail)
        {
            // Returns invoice line ids when invoice accounting is on and delivery line ids
            // otherwise, so callers get whichever record type that accounting mode drills to.
            StringBuilder asspciateIds = new StringBuilder();
            NameValueCollection nvc = HttpUtility.ParseQueryString(c.UrlString);
            whereSql = ReportSqlBuilder.GetWhereSql(sqlContext);

            bool isInvoiceAccount = false;
            isInvoiceAccount = SASqlHelper.IsInvoiceAccount();


            if (isDetail)
            {
                if (string.IsNullOrEmpty(nvc["voucherID"]))
                {
                    // An absent or empty voucherID yields the SQL keyword null instead of an id.
                    asspciateIds.Append(" null");
                }
                else
                {
                    //发票核算
                    if (isInvoiceAccount)
                    {
                        // Under invoice accounting the clicked delivery line is mapped to the
                        // invoice lines that name it as their source detail.
                        asspciateIds.Append(" select id from SA_SaleInvoice_b where sourceVoucherDetailId in ('" + EscapeSqlValue(nvc["voucherID"]) + "')");
                    }
                    else
                    {
                        // Without invoice accounting the clicked delivery line id is returned as a
                        // quoted literal, with no leading space.
                        asspciateIds.Append("'" + EscapeSqlValue(nvc["voucherID"]) + "'");
                    }
                }
            }
            else
            {//发票核算按发票联查
                if (isInvoiceAccount)
                {
                    // The inner select over delivery lines is opened here and closed by the ") "
                    // appended next, after the where text and labour-cost clause, so both filter
                    // the inner select.
                    asspciateIds.Append(@" select idSaleInvoiceDetailDTO from SA_SaleInvoiceSourceRelation where sourceVoucherDetailId in 
                                        (select id from SA_SaleDelivery_b SaleDeliveryDetailDTO
                        ");
                    // Placing the closing parenthesis after the labour-cost clause keeps that
                    // clause inside the subquery where SaleDeliveryDetailDTO is defined.
                    asspciateIds.Append(AppendCustomerRalation(whereSql, sqlContext) + AppendLaborCostInventoryWhere(sqlContext) + ") ");
                }
                else
                {//应收核算按发货单联查
                    // Receivable accounting returns filtered delivery line ids directly, without
                    // the header join used in the first method.
                    asspciateIds.Append(@" select 
                SaleDeliveryDetailDTO.id
                from SA_SaleDelivery_b SaleDeliveryDetailDTO
                ");
                    asspciateIds.AppendLine(AppendCustomerRalation(whereSql, sqlContext));
                    // The labour-cost condition refers to SaleDeliveryDetailDTO, the delivery line
                    // alias, so each branch appends it where that alias is in scope.
                    asspciateIds.Append(AppendLaborCostInventoryWhere(sqlContext));
                }
            }

            // Both modes return plain SQL text.
            return asspciateIds.ToString();
        }


        /// <summary>
        /// 查看发货通知单列表
        /// </summary>
        /// <param name="c"></param>
        /// <param name="sqlContext"></param>
        /// <returns></returns>
        public static string GetAssociateSaleDispatchDetailIds(ReportQueryContext c, ReportSqlContext sqlContext,bool isDetail)
        {
            //发货通知单过来联查的时候，同时带回发货单和出库单
            StringBuilder asspciateIds = new StringBuilder();
            // Returns warehouse record ids as RDRecordID by unioning two sources: the
            // sourceVoucherDetailId of delivery lines whose source voucher type is one of two
            // fixed types, and record details linked through ST_RDRecordSourceRelation.
            NameValueCollection nvc = HttpUtility.ParseQueryString(c.UrlString);
            whereSql = ReportSqlBuilder.GetWhereSql(sqlContext);

            string strState = "";
            if (sqlContext.ReportSearchType == ReportSearchType.SavedSearch)
            {
                SearchPlanInfo savedSearch = TReportControler.GetSearchSolutionFromName(currentReportName, sqlContext.UserID);
                // Here strState comes from the stored plan: the saved plan for a SavedSearch,
                // otherwise the simple plan, both looked up by report name and user, with "0" when
                // backVoucherState is missing.
                strState = (savedSearch.SearchPlanItems["backVoucherState"] == null) ? "0" : savedSearch.SearchPlanItems["backVoucherState"].BeginValue;
            }
            else
            {
                SearchPlanInfo savedSearch = TReportControler.GetSimpleSearchSolutionFromName(currentReportName, sqlContext.UserID);
                strState = (savedSearch.SearchPlanItems["backVoucherState"] == null) ? "0" : savedSearch.SearchPlanItems["backVoucherState"].BeginValue;
            }

            //判断是否是发票核算
            bool isInvoiceAccount = SASqlHelper.IsInvoiceAccount();
            //单据审核已启用
            bool isVoucherAudit = HasVoucherAudit("ARAP01");

            // The detail branch filters both union parts to the clicked line via voucherID.
            if (isDetail)
            {
                //合并发外发部分,关联发货单和出库单
                asspciateIds.Append(@"            
                select 
                    SaleDeliveryDetailDTO.sourceVoucherDetailId RDRecordID
                from SA_SaleDelivery_b SaleDeliveryDetailDTO
                left join SA_SaleDelivery SaleDelivery on SaleDelivery.id=SaleDeliveryDetailDTO.idSaleDeliveryDTO 
                where SaleDeliveryDetailDTO.id='" + EscapeSqlValue(nvc["voucherID"]) + "' and (SaleDeliveryDetailDTO.idsourcevouchertype='BB007F33-C0F0-4A19-8588-1E0E314D1F56' or SaleDeliveryDetailDTO.idsourcevouchertype='EB475F0D-3379-4568-BB37-77877E830594') ");

                //出库单时间
                if (sqlContext != null && sqlContext.SearchPlanInfo.SearchPlanItems["RDRecordDate"] != null)
                {
                    // Both range ends are optional, so the clause is assembled piece by piece
                    // inside one parenthesis.
                    string strValue1 = sqlContext.SearchPlanInfo.SearchPlanItems["RDRecordDate"].BeginValue;
                    string strValue2 = sqlContext.SearchPlanInfo.SearchPlanItems["RDRecordDate"].EndValue;     
                    // strDate starts as 1=1 so that with both ends empty the clause becomes And
                    // (1=1) and stays valid.
                    string strDate = "1=1";

                    //日期
                    asspciateIds.Append(" And (");
                    if (!string.IsNullOrEmpty(strValue1))
                    {
                        // Writing the begin bound clears strDate so the closing append adds only
                        // the parenthesis.
                        asspciateIds.Append("SaleDelivery.SourceVoucherDate>='" + EscapeSqlValue(sqlContext.SearchPlanInfo.SearchPlanItems["RDRecordDate"].BeginValue) + "' ");
                        strDate = "";
                    }
                    if (!string.IsNullOrEmpty(strValue2))
                    {
                        // The joining And is needed only when a begin bound was already written.
                        if (string.IsNullOrEmpty(strDate))
                        {
                            asspciateIds.Append(" And ");
                        }
                        strDate = "";
                        // Appending 23:59:59 makes the end bound cover the whole last day; with
                        // only an end value E the clause reads And (
                        // SaleDelivery.SourceVoucherDate<='E 23:59:59').
                        asspciateIds.Append(" SaleDelivery.SourceVoucherDate<='" + EscapeSqlValue(sqlContext.SearchPlanInfo.SearchPlanItems["RDRecordDate"].EndValue) + " 23:59:59'");
                    }
                    asspciateIds.Append(strDate + ")");
                }
                // union all keeps duplicates; the second part's date filter comes from
                // SCMHelper.GetVoucherDate applied to RDRecordDate against RDRecord.voucherdate.
                asspciateIds.Append(" union all" +
@"
                select 
                    RDRecordSourceRelation.idRDRecordDetailDTO RDRecordID
                from ST_RDRecordSourceRelation RDRecordSourceRelation 
                left join ST_RDRecord RDRecord on RDRecordSourceRelation.voucherId=RDRecord.id where 
                RDRecordSourceRelation.sourceVoucherDetailid in ('" + EscapeSqlValue(nvc["voucherID"]) + "') " + SCM.Base.SCMHelper.GetVoucherDate(sqlContext, "RDRecordDate", "RDRecord.voucherdate")
);
            }
            else
            {
                //合并发外发部分,关联发货单和出库单
                asspciateIds.Append(@" select 
                    SaleDeliveryDetailDTO.sourceVoucherDetailId RDRecordID
                from SA_SaleDelivery_b SaleDeliveryDetailDTO ");

                // The first list part takes the source ids of filtered delivery lines whose source
                // voucher type is one of the two fixed types.
                asspciateIds.Append(AppendCustomerRalation(whereSql, sqlContext)
                + " and (SaleDeliveryDetailDTO.idsourcevouchertype='BB007F33-C0F0-4A19-8588-1E0E314D1F56' or SaleDeliveryDetailDTO.idsourcevouchertype='EB475F0D-3379-4568-BB37-77877E830594')");

                // The second list part follows each delivery line to its warehouse records; the
                // inner join on st_rdrecord drops relation rows without a matching record header.
                asspciateIds.Append(
    @" union all
                select 
                RDRecordSourceRelation.idRDRecordDetailDTO RDRecordID
                from SA_SaleDelivery_b SaleDeliveryDetailDTO
                left join ST_RDRecordSourceRelation RDRecordSourceRelation  on RDRecordSourceRelation.sourceVoucherDetailid=SaleDeliveryDetailDTO.id
                --inner join st_RDrecord_b on st_RDrecord_b.id=RDRecordSourceRelation.idRDRecordDetailDTO
                inner join st_rdrecord on RDRecordSourceRelation.voucherid=st_RDrecord.id 
                ");

                //如果不是发票核算
                if (sqlContext.SearchPlanInfo.SearchPlanItems["SaleDelivery_IsCancel.id"] != null && isInvoiceAccount == false)
                {
                    // Same settlement join and enabling conditions as in the first method,
                    // attached to the second union part.
                    if (isVoucherAudit && strState == "1")
                    {
                        asspciateIds.Append(@"LEFT JOIN (select 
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
			                                 ) arapsettleamount ON arapsettleamount.voucherDetailID = SaleDeliveryDetailDTO.id  
                                             ");
                    }
                }

                // The type test here is the exact complement of the first part's, null included,
                // so each delivery line feeds only one branch of the union.
                asspciateIds.Append(AppendCustomerRalation(whereSql, sqlContext)
                + " and (SaleDeliveryDetailDTO.idsourcevouchertype is null or (SaleDeliveryDetailDTO.idsourcevouchertype<>'BB007F33-C0F0-4A19-8588-1E0E314D1F56' and SaleDeliveryDetailDTO.idsourcevouchertype<>'EB475F0D-3379-4568-BB37-77877E830594')) ");
                if (strState == "0")
                {
                    // With strState "0" only warehouse records whose voucherState equals this
                    // fixed id are kept.
                    asspciateIds.Append(" and st_RDrecord.voucherState='CB61249F-8222-44E0-B177-61FBC108AB61' ");
                }
                // The labour-cost and execution-state clauses follow the second union part only,
                // so they filter just that branch.
                asspciateIds.Append(AppendLaborCostInventoryWhere(sqlContext));
                //执行状态
                if (sqlContext.SearchPlanInfo.SearchPlanItems["SaleDelivery_IsCancel.id"] != null)
                {
                    string strRDState = sqlContext.SearchPlanInfo.SearchPlanItems["SaleDelivery_IsCancel.id"].BeginValue.ToString();
                    if (string.IsNullOrEmpty(strRDState))
                    {
                        asspciateIds.Append(" ");
                    }
                    else
                        //结案
                        if (strRDState.ToLower().Contains("b482af0b-60ac-4b52-82b5-5cca7f9717d5"))
                        {
                            // Under invoice accounting the closed test is the same four-way
                            // condition as in the first method.
                            if (isInvoiceAccount)//发票核算模式下的语句
                            {
                                asspciateIds.Append(@" 
                                        and 
                                        (
                                            SaleDelivery.isCounteractDelivery=1
                                            or
                                            ((SaleDeliveryDetailDTO.origTaxPrice =0 and isnull(SaleInvoiceQuantity.quantity,0)=0) and (isnull(SaleDeliveryDetailDTO.quantity,0)-abs(isnull(CounteractDeliveryQuantity.quantity,0)))=0)
                                            or 
                                            ((SaleDeliveryDetailDTO.origTaxPrice =0 and isnull(SaleInvoiceQuantity.quantity,0)>0) and abs(isnull(SaleInvoiceTaxAmount.origTaxAmount,0)-isnull(SaleInvoiceTaxAmount.origSettleAmount,0))=0)
                                            or 
                                            (SaleDeliveryDetailDTO.origTaxPrice >0 and (abs(isnull(SaleDeliveryDetailDTO.quantity,0)-isnull(SaleInvoiceQuantity.quantity,0)-abs(isnull(CounteractDeliveryQuantity.quantity,0)))*SaleDeliveryDetailDTO.origTaxPrice +abs(isnull(SaleInvoiceTaxAmount.origTaxAmount,0)-isnull(SaleInvoiceTaxAmount.origSettleAmount,0)))=0)
                                        )");
                            }
                            else
                                if (isVoucherAudit)
                                {
                                    // With audit and strState "1" the ARAP settled total decides
                                    // closure, otherwise the line's own settled amount, both with
                                    // the at-most-zero test.
                                    if (strState == "1")
                                    {
                                        asspciateIds.Append(" and ((abs(SaleDeliveryDetailDTO.origTaxAmount)-abs(isnull(ArapSettleAmount.origSettleAmount,0))<=0)) ");
                                    }
                                    else
                                    {
                                        asspciateIds.Append(" and ((abs(SaleDeliveryDetailDTO.origTaxAmount)-abs(isnull(SaleDeliveryDetailDTO.origSettleAmount,0))<=0)) ");
                                    }
                                }
                                else
                                {
                                    // Without audit the line's own settled amount decides, with
                                    // the at-most-zero test.
                                    asspciateIds.Append(" and ((abs(SaleDeliveryDetailDTO.origTaxAmount)-abs(isnull(SaleDeliveryDetailDTO.origSettleAmount,0))<=0)) ");
                                }
                        }
                        else //待关闭和积压执行中
                        {
                            // Under invoice accounting the open test is the same three-way
                            // condition as in the first method and excludes counteract deliveries.
                            if (isInvoiceAccount)//发票核算
                            {
                                asspciateIds.Append(@" 
                        and 
                        (
                            ((SaleDeliveryDetailDTO.origTaxPrice =0 and isnull(SaleInvoiceQuantity.quantity,0)=0) and (isnull(SaleDeliveryDetailDTO.quantity,0)-abs(isnull(CounteractDeliveryQuantity.quantity,0)))>0)
                            or 
                            ((SaleDeliveryDetailDTO.origTaxPrice =0 and isnull(SaleInvoiceQuantity.quantity,0)>0) and abs(isnull(SaleInvoiceTaxAmount.origTaxAmount,0)-isnull(SaleInvoiceTaxAmount.origSettleAmount,0))>0)
                            or 
                            (SaleDeliveryDetailDTO.origTaxPrice >0 and (abs(isnull(SaleDeliveryDetailDTO.quantity,0)-isnull(SaleInvoiceQuantity.quantity,0)-abs(isnull(CounteractDeliveryQuantity.quantity,0)))*SaleDeliveryDetailDTO.origTaxPrice +abs(isnull(SaleInvoiceTaxAmount.origTaxAmount,0)-isnull(SaleInvoiceTaxAmount.origSettleAmount,0)))>0)
                        )  and SaleDelivery.isCounteractDelivery=0");
                            }
                            else
                                if (isVoucherAudit)
                                {
                                    // With audit and strState "1" the ARAP settled total decides,
                                    // otherwise the line's own settled amount, each with the
                                    // greater-than-zero test for open lines.
                                    if (strState == "1")
                                    {
                                        asspciateIds.Append(" and ((abs(SaleDeliveryDetailDTO.origTaxAmount)-abs(isnull(ArapSettleAmount.origSettleAmount,0))>0)) ");
                                    }
                                    else
                                    {
                                        asspciateIds.Append(" and ((abs(SaleDeliveryDetailDTO.origTaxAmount)-abs(isnull(SaleDeliveryDetailDTO.origSettleAmount,0))>0)) ");
                                    }
                                }
                                else
                                {
                                    // Without audit the line's own settled amount decides, with
                                    // the greater-than-zero test.
                                    asspciateIds.Append(" and ((abs(SaleDeliveryDetailDTO.origTaxAmount)-abs(isnull(SaleDeliveryDetailDTO.origSettleAmount,0))>0)) ");
                                }
                        }
                }
                  
            }    

            // The same text serves both modes; only the filters differ.
            return asspciateIds.ToString();
        }
        

        /// <summary>
        /// 查看销售开票列表
        /// </summary>
        /// <param name="c"></param>
        /// <param name="sqlContext"></param>
        /// <returns></returns>
        public static string GetAssociateSaleInvoiceDetailIds(ReportQueryContext c, ReportSqlContext sqlContext, bool isDetail)
        {
            // Returns invoice line ids linked to delivery lines through
            // SA_SaleInvoiceSourceRelation; strState is loaded only to fill a {flag} placeholder.
            StringBuilder asspciateIds = new StringBuilder();
            NameValueCollection nvc = HttpUtility.ParseQueryString(c.UrlString);
            whereSql = ReportSqlBuilder.GetWhereSql(sqlContext);
            
            string strState = "";
            if (sqlContext.ReportSearchType == ReportSearchType.SavedSearch)
            {
                SearchPlanInfo savedSearch = TReportControler.GetSearchSolutionFromName(currentReportName, sqlContext.UserID);
                // strState is read from the stored saved or simple plan, defaulting to "0" when
                // backVoucherState is missing.
                strState = (savedSearch.SearchPlanItems["backVoucherState"] == null) ? "0" : savedSearch.SearchPlanItems["backVoucherState"].BeginValue;
            }
            else
            {
                SearchPlanInfo savedSearch = TReportControler.GetSimpleSearchSolutionFromName(currentReportName, sqlContext.UserID);
                strState = (savedSearch.SearchPlanItems["backVoucherState"] == null) ? "0" : savedSearch.SearchPlanItems["backVoucherState"].BeginValue;
            }

            if (isDetail)
            {
                // Detail mode joins the invoice header so SCMHelper.GetVoucherDate can filter
                // SaleInvoiceDate on its voucherdate; with left joins, a line without invoices
                // still yields one row whose id is null.
                asspciateIds.Append(@"              
                select 
                SA_SaleInvoiceSourceRelation.idSaleInvoiceDetailDTO
                from Sa_SaleDelivery_b SaleDeliveryDetailDTO
                left join SA_SaleInvoiceSourceRelation on SA_SaleInvoiceSourceRelation.sourceVoucherDetailId=SaleDeliveryDetailDTO.id
                left join SA_SaleInvoice on SA_SaleInvoiceSourceRelation.voucherId=SA_SaleInvoice.id
                where SaleDeliveryDetailDTO.id='" + EscapeSqlValue(nvc["voucherID"]) + "'" + SCM.Base.SCMHelper.GetVoucherDate(sqlContext, "SaleInvoiceDate", "SA_SaleInvoice.voucherdate"));
            }
            else
            {
                // List mode applies the report filters to delivery lines and returns every linked
                // invoice line id, with a null id for lines that have none.
                asspciateIds.Append(@"
                select 
                SA_SaleInvoiceSourceRelation.idSaleInvoiceDetailDTO
                from Sa_SaleDelivery_b SaleDeliveryDetailDTO
                left join SA_SaleDelivery SaleDelivery on SaleDeliveryDetailDTO.idSaleDeliveryDTO=SaleDelivery.id
                left join SA_SaleInvoiceSourceRelation on SA_SaleInvoiceSourceRelation.sourceVoucherDetailId=SaleDeliveryDetailDTO.id
                "
                );
                asspciateIds.AppendLine(AppendCustomerRalation(whereSql, sqlContext));
                asspciateIds.Append(AppendLaborCostInventoryWhere(sqlContext));
            }
            // The fixed SQL here has no {flag}, so Replace acts only on a placeholder arriving
            // through the where text and inserts strState, "0" by default.
            return asspciateIds.Replace("{flag}", strState).ToString();
        }

        /// <summary>
        /// 接口是否分发(此处判断的会根据传进来的语句转换出的siql)
        /// </summary>
        /// <param name="c"></param>
        /// <param name="sqlContext"></param>
        /// <returns></returns>
        public static string GetAssociateDistributionDetailIds(ReportQueryContext c, ReportSqlContext sqlContext, bool isDetail)
        {
            // Maps delivery lines to distribution line ids through DI_DistributionSourceRelation,
            // following the same detail and list pattern as the invoice method.
            StringBuilder asspciateIds = new StringBuilder();
            NameValueCollection nvc = HttpUtility.ParseQueryString(c.UrlString);
            whereSql = ReportSqlBuilder.GetWhereSql(sqlContext);
            string strState = "";
            if (sqlContext.ReportSearchType == ReportSearchType.SavedSearch)
            {
                SearchPlanInfo savedSearch = TReportControler.GetSearchSolutionFromName(currentReportName, sqlContext.UserID);
                // strState is read from the stored saved or simple plan, defaulting to "0" when
                // backVoucherState is missing.
                strState = (savedSearch.SearchPlanItems["backVoucherState"] == null) ? "0" : savedSearch.SearchPlanItems["backVoucherState"].BeginValue;
            }
            else
            {
                SearchPlanInfo savedSearch = TReportControler.GetSimpleSearchSolutionFromName(currentReportName, sqlContext.UserID);
                strState = (savedSearch.SearchPlanItems["backVoucherState"] == null) ? "0" : savedSearch.SearchPlanItems["backVoucherState"].BeginValue;
            }

            if (isDetail)
            {
                // Detail mode uses the clicked line only; the left join yields a null id when no
                // distribution line points at it.
                asspciateIds.Append(@"              
                select 
                DI_DistributionSourceRelation.idDistributionDetailDTO
                from Sa_SaleDelivery_b SaleDeliveryDetailDTO
                left join DI_DistributionSourceRelation on DI_DistributionSourceRelation.sourceVoucherDetailId=SaleDeliveryDetailDTO.id
                where SaleDeliveryDetailDTO.id='" + EscapeSqlValue(nvc["voucherID"]) + "'"
                );
            }
            else
            {
                // List mode applies the report filters and returns every linked distribution line
                // id.
                asspciateIds.Append(@"
                select 
                DI_DistributionSourceRelation.idDistributionDetailDTO
                from Sa_SaleDelivery_b SaleDeliveryDetailDTO
                left join SA_SaleDelivery SaleDelivery on SaleDeliveryDetailDTO.idSaleDeliveryDTO=SaleDelivery.id
                left join DI_DistributionSourceRelation on DI_DistributionSourceRelation.sourceVoucherDetailId=SaleDeliveryDetailDTO.id
                "
      );
                asspciateIds.AppendLine(AppendCustomerRalation(whereSql, sqlContext));
                asspciateIds.Append(AppendLaborCostInventoryWhere(sqlContext));
            }
            // As in the invoice method, {flag} can arrive only through the where text and is
            // replaced with strState.
            return asspciateIds.Replace("{flag}", strState).ToString();
        }

        /// <summary>
        /// Reads IsLaborCost from sqlContext.SearchPlanItems: a missing item or "01" gives a single
        /// space, "02" keeps inventories with IsLaborCost=0, "03" keeps those with IsLaborCost=1,
        /// and any other value gives a single space. The clause needs the SaleDeliveryDetailDTO
        /// alias in scope.
        /// </summary>
        public static string AppendLaborCostInventoryWhere(ReportSqlContext sqlContext)
        {
            string strLaborCost = " ";
            string labortCostCondition = (sqlContext.SearchPlanItems["IsLaborCost"] == null) ? "01" : sqlContext.SearchPlanItems["IsLaborCost"].BeginValue;
            if (labortCostCondition == "01")
            {
                return strLaborCost;
            }
            else
            {
                if (labortCostCondition == "02")
                {
                    // The clause starts with " and", so it only extends a condition already
                    // written; the embedded line break does not change the SQL.
                    strLaborCost = " and exists(select id from AA_Inventory  temInventory where SaleDeliveryDetailDTO.idinventory=temInventory.id \r\nand temInventory.IsLaborCost=0) ";
                }
                else if (labortCostCondition == "03")
                {
                    strLaborCost = " and exists(select id from AA_Inventory  temInventory where SaleDeliveryDetailDTO.idinventory=temInventory.id \r\nand temInventory.IsLaborCost=1) ";
                }
            }
            return strLaborCost;
        }


        /// <summary>
        /// 给whereSql中添加一个customerRalation变量值
        /// </summary>
        /// <param name="whereSql"></param>
        /// <param name="sqlContext"></param>
        /// <returns></returns>
        public static string AppendCustomerRalation(String whereSql, ReportSqlContext sqlContext)
        {
            // The whereSql parameter hides the static field of the same name; every caller in this
            // class passes that field.
            String customerRalation = String.Empty;
            if (sqlContext.SearchPlanInfo.SearchPlanItems["CustomerRalation"] != null && sqlContext.SearchPlanInfo.SearchPlanItems["CustomerRalation"].BeginValue != null)
            {
                // A missing item or null BeginValue leaves the value empty, which the next check
                // turns into "All".
                customerRalation = sqlContext.SearchPlanInfo.SearchPlanItems["CustomerRalation"].BeginValue;
            }
            if (String.IsNullOrEmpty(customerRalation))
            {
                customerRalation = "All";
            }
            // Every {CustomerRalation} occurrence gets the escaped value, e.g. an empty choice
            // becomes All; text without the placeholder comes back unchanged.
            return whereSql.Replace("{CustomerRalation}", EscapeSqlValue(customerRalation));
        }

        /// <summary>
        /// 单据审核是否启用
        /// </summary>
        /// <param name="menuCode"></param>
        /// <returns></returns>
        private static Boolean HasVoucherAudit(string menuCode)
        {
            // Callers pass "ARAP01"; the answer comes from the voucher type service's IsNeedAudit
            // and decides whether settlement conditions depend on strState.
            IVoucherTypeService voucherTypeService = ServiceFactory.getService(typeof(IVoucherTypeService)) as IVoucherTypeService;
            bool hasAudit = false;
            hasAudit = voucherTypeService.IsNeedAudit(menuCode);
            return hasAudit;
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlValue(string value)
        {
            // Doubling quotes keeps a value inside one SQL literal; null passes through, and
            // concatenating it with quotes produces '' in the SQL.
            return value == null ? null : value.Replace("'", "''");
        }
    }
}
