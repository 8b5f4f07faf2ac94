/*
 * Builds SQL text that selects the ids of detail lines in related vouchers: purchase orders,
 * purchase arrivals, sale deliveries, stock in/out records, purchase requisitions and manufacture
 * orders. These lines are linked through source-relation tables to sale order lines. Each public
 * method parses the query string in ReportQueryContext.UrlString and takes the report's where
 * clause from ReportSqlBuilder.GetWhereSql. All of them except the sale order method also read the
 * BackVoucherState item of the user's saved search plan. With isDetail true a method works from
 * one sale order line id (Iddetail). Otherwise it joins a relation table to sa_saleorder_b and
 * appends the report's where clause, the labor-cost filter from AppendLaborCostInventoryWhere and
 * an optional voucherID restriction. The strings are only built and returned, never executed here,
 * and per-call values pass through the ThreadStatic fields, which each method sets before the
 * branches that read them.
 */
namespace Ufida.T.SA.Report.Service
{
    using System;
    using Ufida.T.BAP.Base.Report;
    using Ufida.T.BAP.BusinessApplication.Report;
    using Ufida.T.BAP.BusinessApplication.Report.Util;
    using Ufida.T.EAP.DataStruct;
    using Ufida.T.EAP.QueryExt.DTO;
    using Ufida.T.EAP.ReportModel;
    using System.Collections.Specialized;
    using System.Globalization;
    using System.Text;
    using System.Web;
    using Ufida.T.BAP.Base;
    

    /// <summary>
    /// Every method here writes the static fields whereSql, backVoucherState and
    /// IsCludeAudit. The values left by one call on a thread are what the next call on that
    /// thread starts from, and each thread keeps its own copy.
    /// </summary>
    public class SaleOrderPurManuExecuteRPTLink
    {
        /// <summary>
        /// Name under which the saved search plan is looked up by every method that reads
        /// BackVoucherState. It is not ThreadStatic, so assigning it changes the lookup for all
        /// threads.
        /// </summary>
        public static string currentReportName = "SA_SaleOrderPurManuExecuteRPT";
        public static string currentSearchName = "SA_SaleOrderPurManuExecuteRPT";
        /// <summary>
        /// Each method that uses this field overwrites it from ReportSqlBuilder.GetWhereSql before
        /// building any SQL, so a value left by an earlier call never reaches the output.
        /// </summary>
        [ThreadStatic]
        public static string whereSql = string.Empty;
        /// <summary>
        /// Raw BeginValue of the BackVoucherState plan item, or "0" when the plan has no such item;
        /// it can be null or empty when the item exists without a value. It decides both
        /// IsCludeAudit and the {flag} text.
        /// </summary>
        [ThreadStatic]
        public static string backVoucherState = "0";
        /// <summary>
        /// True when backVoucherState is neither empty nor "1". The aggregate branches, and the
        /// detail branches of the requisition and manufacture methods, reset it to false when they
        /// use it; the other detail branches leave it as set.
        /// </summary>
        [ThreadStatic]
        public static bool IsCludeAudit = false;
        /// <summary>
        /// Never reads the search plan, so backVoucherState and IsCludeAudit keep whatever an
        /// earlier call on this thread left. With isDetail it returns only a quoted literal, for
        /// example Iddetail=ab'c gives 'ab''c'. Otherwise it returns a select of SaleOrder_b.id
        /// narrowed by the report's where clause and the labor-cost filter.
        /// </summary>
        public static string GetAssociateSaleOrderDetailIds(ReportQueryContext c, ReportSqlContext sqlContext, bool isDetail)
        {
            StringBuilder strSql = new StringBuilder();
            // ParseQueryString URL-decodes the values and returns null for absent keys, which the
            // IsNullOrEmpty checks below handle.
            NameValueCollection queryParam = HttpUtility.ParseQueryString(c.UrlString);
            whereSql = ReportSqlBuilder.GetWhereSql(sqlContext);

            if (isDetail)
            {
                string id = queryParam["Iddetail"];
                // A missing or empty Iddetail is replaced by the all-zero GUID string before
                // quoting.
                if (string.IsNullOrEmpty(id)) { id = @"00000000-0000-0000-0000-000000000000"; }
                // Single quotes in the value are doubled so that it stays one SQL string literal.
                strSql.Append(@"'" + id.Replace("'", "''") + @"'");
            }
            else
            {
                // Unlike the other aggregate queries there is no relation table here; the sale
                // order lines themselves are selected.
                StringBuilder str1 = new StringBuilder();
                str1.Append(@"
                select 
                SaleOrder_b.id
                from sa_saleorder_b as SaleOrder_b
                left join sa_saleorder  on SaleOrder_b.idSaleorderDTO=sa_saleorder.id 
                ");

                // The where clause follows the joins directly, and the labor-cost fragment begins
                // with "and", so this text needs GetWhereSql to return a clause that opens with
                // WHERE.
                strSql.Append(str1.ToString() + whereSql.ToString());
                // AppendLaborCostInventoryWhere refers to the alias SaleOrder_b, which is why
                // every query in this class aliases sa_saleorder_b that way.
                strSql.AppendLine(AppendLaborCostInventoryWhere(sqlContext));


            }
            // No voucher-state wrapper is added on either path of this method.
            return strSql.ToString();
        }
        /// <summary>
        /// Returns purchase-order detail ids whose source is a sale order line. It reads the plan
        /// and sets backVoucherState and IsCludeAudit first, because both branches below read those
        /// fields.
        /// </summary>
        public static string GetAssociatePurchaseOrderDetailIds(ReportQueryContext c, ReportSqlContext sqlContext, bool isDetail)
        {
            StringBuilder strSql = new StringBuilder();
            NameValueCollection queryParam = HttpUtility.ParseQueryString(c.UrlString);
            whereSql = ReportSqlBuilder.GetWhereSql(sqlContext);
           
            //是否包含审核关闭

            if (sqlContext.ReportSearchType == ReportSearchType.Senior)//高级查询
            {
                SearchPlanInfo sp = TReportControler.GetSearchSolutionFromName(currentReportName, sqlContext.UserID);
                // A plan without a BackVoucherState item counts as "0". An item that is present
                // keeps its BeginValue unchanged, even when that value is null or empty.
                backVoucherState = sp.SearchPlanItems["BackVoucherState"] == null ? "0" : sp.SearchPlanItems["BackVoucherState"].BeginValue;

            }
            else
            {
                SearchPlanInfo sp = TReportControler.GetSimpleSearchSolutionFromName(currentReportName, sqlContext.UserID);
                backVoucherState = sp.SearchPlanItems["BackVoucherState"] == null ? "0" : sp.SearchPlanItems["BackVoucherState"].BeginValue;
            }

            // Trace: a missing item gives "0" and IsCludeAudit true, and "1" gives false. An empty
            // value also gives false, while GetVoucherStateFlag later turns that same empty value
            // into flag 0.
            if (string.IsNullOrEmpty(backVoucherState) || backVoucherState == @"1")
            {
                @SaleOrderPurManuExecuteRPTLink.IsCludeAudit = false;
            }
            else
            {
                @SaleOrderPurManuExecuteRPTLink.IsCludeAudit = true;
            }

            if (isDetail)
            {
                string id = queryParam["Iddetail"];
                if (string.IsNullOrEmpty(id)) { id = @"00000000-0000-0000-0000-000000000000"; }
                // Lists purchase-order lines whose source line is the single sale order line given
                // by Iddetail.
                strSql.Append(@"select idPurchaseOrderDetailDTO   from PU_PurchaseOrder_SourceRelation  where sourceVoucherDetailId in ('" + id.Replace("'", "''") + "') ");
                // With {flag}=0 only orders whose voucherState differs from one fixed state id
                // pass; with {flag}=1 no state test applies.
                strSql.Append(@" and exists (
                select id from  pu_purchaseorder
                where 
                 pu_purchaseorder.id=PU_PurchaseOrder_SourceRelation.voucherid and ( ({flag}=0 and pu_purchaseorder.voucherState<>'d6c5e975-900d-40d3-aef0-5d189d230fb1') or ({flag}=1)))");
                // The replacement runs after both appends, so it covers both placeholders. For
                // example, backVoucherState "1" makes the test read (1=0 and ...) or (1=1), and
                // every linked order passes.
                strSql.Replace(@"{flag}", GetVoucherStateFlag(backVoucherState));
                // IsCludeAudit is neither read nor reset on this path, so it keeps the value set
                // above for the next call on this thread.
                return strSql.ToString();

            }
            else
            {

                string voucherId = @"";
                StringBuilder str = new StringBuilder();
                // When voucherID is present, results are narrowed to relation rows that share a
                // source voucher with that purchase order.
                voucherId = queryParam["voucherID"];
                if (!string.IsNullOrEmpty(voucherId))
                {
                    str.Append(@" PU_PurchaseOrder_SourceRelation.sourceVoucherId in(
                select sourceVoucherId  from PU_PurchaseOrder_SourceRelation  F  where F.voucherid='" + voucherId.Replace("'", "''") + @"')");
                }

                StringBuilder str1 = new StringBuilder();
                str1.Append(@"
                select  PU_PurchaseOrder_SourceRelation.idpurchaseorderdetaildto
                from PU_PurchaseOrder_SourceRelation
                inner join  sa_saleorder_b  SaleOrder_b on PU_PurchaseOrder_SourceRelation.sourcevoucherdetailid=SaleOrder_b.id
                left join sa_saleorder  on SaleOrder_b.idSaleorderDTO=sa_saleorder.id 
                ");

                strSql.Append(str1.ToString() + whereSql.ToString());
                strSql.AppendLine(AppendLaborCostInventoryWhere(sqlContext));
                // The voucherID condition comes after the labor-cost fragment, so both are ANDed
                // onto the report's where clause.
                if (!string.IsNullOrEmpty(voucherId))
                {
                    if (!isDetail)
                    {
                        strSql.Append(@" and " + str.ToString());
                    }
                }
                
                string strSql2 = @" ";
                if (@SaleOrderPurManuExecuteRPTLink.IsCludeAudit)
                {
                    @SaleOrderPurManuExecuteRPTLink.IsCludeAudit = false;
                    // The wrapper embeds the whole query built so far as its innermost subquery.
                    // It keeps only ids whose purchase order carries one fixed voucherState id,
                    // and it is appended to the base query, so the base query text appears twice
                    // in the result.
                    strSql2 = @" and  PU_PurchaseOrder_SourceRelation.idpurchaseorderdetaildto in (select  Detail.id  from pu_purchaseorder_b  Detail ,pu_purchaseorder  A  where Detail.idPurchaseOrderDTO=A.id 
                        and A.voucherstate ='CB61249F-8222-44E0-B177-61FBC108AB61' and Detail.id in
                        (" + strSql + @"))";
                }
                // When IsCludeAudit is false, strSql2 is a single space and the result is just the
                // base query plus that space.
                return strSql.ToString() + strSql2;
            }
        }
        /// <summary>
        /// Same steps as the purchase-order method, applied to PU_PurchaseArrival_SourceRelation
        /// and pu_purchasearrival.
        /// </summary>
        public static string GetAssociatePurchaseArrivalDetailIds(ReportQueryContext c, ReportSqlContext sqlContext, bool isDetail)
        {
            StringBuilder strSql = new StringBuilder();
            NameValueCollection queryParam = HttpUtility.ParseQueryString(c.UrlString);
            whereSql = ReportSqlBuilder.GetWhereSql(sqlContext);
            //是否包含审核关闭
            if (sqlContext.ReportSearchType == ReportSearchType.Senior)//高级查询
            {
                SearchPlanInfo sp = TReportControler.GetSearchSolutionFromName(currentReportName, sqlContext.UserID);
                backVoucherState = sp.SearchPlanItems["BackVoucherState"] == null ? "0" : sp.SearchPlanItems["BackVoucherState"].BeginValue;

            }
            else
            {
                SearchPlanInfo sp = TReportControler.GetSimpleSearchSolutionFromName(currentReportName, sqlContext.UserID);
                backVoucherState = sp.SearchPlanItems["BackVoucherState"] == null ? "0" : sp.SearchPlanItems["BackVoucherState"].BeginValue;
            }

            if (string.IsNullOrEmpty(backVoucherState) || backVoucherState == @"1")
            {
                @SaleOrderPurManuExecuteRPTLink.IsCludeAudit = false;
            }
            else
            {
                @SaleOrderPurManuExecuteRPTLink.IsCludeAudit = true;
            }

            if (isDetail)
            {
                string id = queryParam["Iddetail"];
                if (string.IsNullOrEmpty(id)) { id = @"00000000-0000-0000-0000-000000000000"; }
                // Selects arrival detail ids sourced from the given sale order line; the exists
                // test against pu_purchasearrival carries the state filter.
                strSql.Append(@"select  idPurchaseArrivalDetailDTO  from   PU_PurchaseArrival_SourceRelation where sourceVoucherDetailId in ('" + id.Replace("'", "''") + "') ");
                strSql.Append(@" and exists (
                select id from  pu_purchasearrival
                where 
                 pu_purchasearrival.id=PU_PurchaseArrival_SourceRelation.voucherid and ( ({flag}=0 and pu_purchasearrival.voucherState<>'d6c5e975-900d-40d3-aef0-5d189d230fb1') or ({flag}=1)))");
                // Example: backVoucherState "2" yields flag 2. Then neither (2=0 ...) nor (2=1)
                // holds, and the exists test rejects every row.
                strSql.Replace(@"{flag}", GetVoucherStateFlag(backVoucherState));
                return strSql.ToString();

            }
            else
            {

                string voucherId = @"";
                StringBuilder str = new StringBuilder();
                voucherId = queryParam["voucherID"];
                if (!string.IsNullOrEmpty(voucherId))
                {
                    str.Append(@" PU_PurchaseArrival_SourceRelation.sourceVoucherId in(
                select sourceVoucherId  from PU_PurchaseArrival_SourceRelation  F  where F.voucherid='" + voucherId.Replace("'", "''") + @"')");
                }

                StringBuilder str1 = new StringBuilder();
                str1.Append(@"
                select  PU_PurchaseArrival_SourceRelation.idpurchasearrivaldetaildto
                from PU_PurchaseArrival_SourceRelation
                inner join  sa_saleorder_b  SaleOrder_b on PU_PurchaseArrival_SourceRelation.sourcevoucherdetailid=SaleOrder_b.id
                left join sa_saleorder  on SaleOrder_b.idSaleorderDTO=sa_saleorder.id 
                ");


                strSql.Append(str1.ToString() + whereSql.ToString());
                strSql.AppendLine(AppendLaborCostInventoryWhere(sqlContext));
                if (!string.IsNullOrEmpty(voucherId))
                {
                    if (!isDetail)
                    {
                        strSql.Append(@" and " + str.ToString());
                    }
                }
                string strSql2 = @" ";
                if (@SaleOrderPurManuExecuteRPTLink.IsCludeAudit)
                {
                    @SaleOrderPurManuExecuteRPTLink.IsCludeAudit = false;
                    // Detail rows join their header through idpurchasearrivaldto. Of the base
                    // query's ids, only lines whose header is in the fixed voucherState are kept.
                    strSql2 = @" and  PU_PurchaseArrival_SourceRelation.idpurchasearrivaldetaildto in (select  Detail.id  from  pu_purchasearrival_b  Detail , pu_purchasearrival  A  where Detail.idpurchasearrivaldto=A.id 
                        and A.voucherstate ='CB61249F-8222-44E0-B177-61FBC108AB61' and Detail.id in
                        (" + strSql + @"))";
                }

                return strSql.ToString() + strSql2;
            }
        }
        /// <summary>
        /// Works like the purchase-order method, with two differences: the detail branch reads
        /// sa_saledelivery_b directly, and voucherID matches only one sale order.
        /// </summary>
        public static string GetAssociateSaleDeliveryDetailIds(ReportQueryContext c, ReportSqlContext sqlContext, bool isDetail)
        {
            StringBuilder strSql = new StringBuilder();
            NameValueCollection queryParam = HttpUtility.ParseQueryString(c.UrlString);
            whereSql = ReportSqlBuilder.GetWhereSql(sqlContext);
            //是否包含审核关闭
            if (sqlContext.ReportSearchType == ReportSearchType.Senior)//高级查询
            {
                SearchPlanInfo sp = TReportControler.GetSearchSolutionFromName(currentReportName, sqlContext.UserID);
                backVoucherState = sp.SearchPlanItems["BackVoucherState"] == null ? "0" : sp.SearchPlanItems["BackVoucherState"].BeginValue;

            }
            else
            {
                SearchPlanInfo sp = TReportControler.GetSimpleSearchSolutionFromName(currentReportName, sqlContext.UserID);
                backVoucherState = sp.SearchPlanItems["BackVoucherState"] == null ? "0" : sp.SearchPlanItems["BackVoucherState"].BeginValue;
            }

            if (string.IsNullOrEmpty(backVoucherState) || backVoucherState == @"1")
            {
                @SaleOrderPurManuExecuteRPTLink.IsCludeAudit = false;
            }
            else
            {
                @SaleOrderPurManuExecuteRPTLink.IsCludeAudit = true;
            }
            
            if (isDetail)
            {
                string id = queryParam["Iddetail"];
                if (string.IsNullOrEmpty(id)) { id = @"00000000-0000-0000-0000-000000000000"; }
                // This detail branch reads sa_saledelivery_b.saleorderdetailid instead of a
                // relation table. It checks state on the header through idSaleDeliveryDTO.
                strSql.Append(@" select  id  from   sa_saledelivery_b  where saleorderdetailid in ('" + id.Replace("'", "''") + @"') ");
                strSql.Append(@" and exists (
                select id from  sa_saledelivery
                where 
                sa_saledelivery.id=sa_saledelivery_b.idSaleDeliveryDTO and ( ({flag}=0 and sa_saledelivery.voucherState<>'d6c5e975-900d-40d3-aef0-5d189d230fb1') or ({flag}=1)))");
                // As in the other detail branches, the flag text comes from GetVoucherStateFlag
                // and never straight from the plan value.
                strSql.Replace(@"{flag}", GetVoucherStateFlag(backVoucherState));
                return strSql.ToString();

            }
            else
            {

                string voucherId = @"";
                StringBuilder str = new StringBuilder();
                voucherId = queryParam["voucherID"];
                if (!string.IsNullOrEmpty(voucherId))
                {
                    // Here only one source sale order qualifies: among the orders the given
                    // delivery was drawn from, the one with the lowest code (top 1, ordered by
                    // code ascending).
                    str.Append(@"SA_SaleDeliverySourceRelation.sourceVoucherId in(
                                            select top 1 id
                                            from sa_saleorder
                                            where id
                                                    in(
                                                        select sourceVoucherId  
		                                                 from SA_SaleDeliverySourceRelation  F  
		                                                    where F.voucherid='" + voucherId.Replace("'", "''") + @"'
 	                                                                ) order by code asc ) ");
                }

                StringBuilder str1 = new StringBuilder();
                str1.Append(@"
                select  SA_SaleDeliverySourceRelation.idSaleDeliverydetaildto
                from SA_SaleDeliverySourceRelation
                inner join  sa_saleorder_b SaleOrder_b  on SA_SaleDeliverySourceRelation.sourcevoucherdetailid=SaleOrder_b.id
                left join sa_saleorder  on SaleOrder_b.idSaleorderDTO=sa_saleorder.id 
               
                ");

                strSql.Append(str1.ToString() + whereSql.ToString());
                strSql.AppendLine(AppendLaborCostInventoryWhere(sqlContext));
                if (!string.IsNullOrEmpty(voucherId))
                {
                    if (!isDetail)
                    {
                        strSql.Append(@" and " + str.ToString());
                    }
                }
                string strSql2 = @" ";
                if (@SaleOrderPurManuExecuteRPTLink.IsCludeAudit)
                {
                    @SaleOrderPurManuExecuteRPTLink.IsCludeAudit = false;
                    // The fixed voucherState id is the same one used by every wrapper in this
                    // class; here it is tested on the delivery header.
                    strSql2 = @" and  SA_SaleDeliverySourceRelation.idSaleDeliverydetaildto in (select  Detail.id  from sa_saledelivery_b  Detail ,sa_saledelivery  A  where Detail.idsaledeliverydto=A.id 
                        and A.voucherstate ='CB61249F-8222-44E0-B177-61FBC108AB61' and Detail.id in
                        (" + strSql + @"))";
                }
                return strSql.ToString() + strSql2;
            }
        }
        /// <summary>
        /// Returns stock record detail ids linked to sale order lines. The detail branch limits
        /// records by two fixed idbusitype ids, and the aggregate branch by rddirectionflag=1.
        /// </summary>
        public static string GetAssociatePurchaseReceiveDetailIds(ReportQueryContext c, ReportSqlContext sqlContext, bool isDetail)
        {
            StringBuilder strSql = new StringBuilder();
            NameValueCollection queryParam = HttpUtility.ParseQueryString(c.UrlString);
            whereSql = ReportSqlBuilder.GetWhereSql(sqlContext);
            //是否包含审核关闭
            if (sqlContext.ReportSearchType == ReportSearchType.Senior)//高级查询
            {
                SearchPlanInfo sp = TReportControler.GetSearchSolutionFromName(currentReportName, sqlContext.UserID);
                backVoucherState = sp.SearchPlanItems["BackVoucherState"] == null ? "0" : sp.SearchPlanItems["BackVoucherState"].BeginValue;

            }
            else
            {
                SearchPlanInfo sp = TReportControler.GetSimpleSearchSolutionFromName(currentReportName, sqlContext.UserID);
                backVoucherState = sp.SearchPlanItems["BackVoucherState"] == null ? "0" : sp.SearchPlanItems["BackVoucherState"].BeginValue;
            }

            if (string.IsNullOrEmpty(backVoucherState) || backVoucherState == @"1")
            {
                @SaleOrderPurManuExecuteRPTLink.IsCludeAudit = false;
            }
            else
            {
                @SaleOrderPurManuExecuteRPTLink.IsCludeAudit = true;
            }

            if (isDetail)
            {
                string id = queryParam["Iddetail"];
                string voucherId = queryParam["voucherID"];
                if (string.IsNullOrEmpty(id)) { id = @"00000000-0000-0000-0000-000000000000"; }
                // Matches stock record lines whose source detail is the given sale order line.
                strSql.Append(@"select idRDRecordDetailDTO  from ST_RDRecordSourceRelation  where sourceVoucherDetailId in ('" + id.Replace("'", "''") + @"')");
                // The business-type test and the state test sit inside a single exists subquery on
                // st_rdrecord.
                strSql.Append(@" and exists (
                select id from  st_rdrecord
                where (st_rdrecord.idbusitype='0F086323-DC1F-40C4-8084-799E062AB8B2' or st_rdrecord.idbusitype='D6B6DEEB-88FB-4E28-BACC-A8F2BB3B449C')
                and  st_rdrecord.id=ST_RDRecordSourceRelation.voucherid and ( ({flag}=0 and st_rdrecord.voucherState<>'d6c5e975-900d-40d3-aef0-5d189d230fb1') or ({flag}=1)))");
                strSql.Replace(@"{flag}", GetVoucherStateFlag(backVoucherState));
                return strSql.ToString();

            }
            else
            {

                string voucherId = @"";
                StringBuilder str = new StringBuilder();
                voucherId = queryParam["voucherID"];
                if (!string.IsNullOrEmpty(voucherId))
                {
                    str.Append(@" ST_RDRecordSourceRelation.sourceVoucherId in(
                select sourceVoucherId  from ST_RDRecordSourceRelation  F  where F.voucherid='" + voucherId.Replace("'", "''") + @"')");
                }

                StringBuilder str1 = new StringBuilder();
                str1.Append(@"
                select  ST_RDRecordSourceRelation.idRDRecorddetaildto
                from ST_RDRecordSourceRelation
                inner join  sa_saleorder_b  SaleOrder_b on ST_RDRecordSourceRelation.sourcevoucherdetailid=SaleOrder_b.id
                inner join  ST_RDRecord on ST_RDRecord.id=ST_RDRecordSourceRelation.voucherid and rddirectionflag=1
                left join sa_saleorder  on SaleOrder_b.idSaleorderDTO=sa_saleorder.id 
                ");

                strSql.Append(str1.ToString() + whereSql.ToString());
                strSql.AppendLine(AppendLaborCostInventoryWhere(sqlContext));
                if (!string.IsNullOrEmpty(voucherId))
                {
                    if (!isDetail)
                    {
                        strSql.Append(@" and " + str.ToString());
                    }
                }
                string strSql2 = @" ";
                if (@SaleOrderPurManuExecuteRPTLink.IsCludeAudit)
                {
                    @SaleOrderPurManuExecuteRPTLink.IsCludeAudit = false;
                    // Detail lines join ST_RDRecord through idrdrecorddto for the fixed-state
                    // test.
                    strSql2 = @" and  ST_RDRecordSourceRelation.idRDRecorddetaildto in (select  Detail.id  from  ST_RDRecord_b  Detail , ST_RDRecord  A  where Detail.idrdrecorddto=A.id 
                        and A.voucherstate ='CB61249F-8222-44E0-B177-61FBC108AB61' and Detail.id in
                        (" + strSql + @"))";
                }

                return strSql.ToString() + strSql2;
            }
        }
        /// <summary>
        /// Mirrors GetAssociatePurchaseReceiveDetailIds over the same ST_RDRecord tables. It
        /// differs only in the two idbusitype ids of the detail branch and in rddirectionflag=0 in
        /// the aggregate branch.
        /// </summary>
        public static string GetAssociateSaleDispatchIds(ReportQueryContext c, ReportSqlContext sqlContext, bool isDetail)
        {
            StringBuilder strSql = new StringBuilder();
            NameValueCollection queryParam = HttpUtility.ParseQueryString(c.UrlString);
            whereSql = ReportSqlBuilder.GetWhereSql(sqlContext);
            //是否包含审核关闭
            if (sqlContext.ReportSearchType == ReportSearchType.Senior)//高级查询
            {
                SearchPlanInfo sp = TReportControler.GetSearchSolutionFromName(currentReportName, sqlContext.UserID);
                backVoucherState = sp.SearchPlanItems["BackVoucherState"] == null ? "0" : sp.SearchPlanItems["BackVoucherState"].BeginValue;

            }
            else
            {
                SearchPlanInfo sp = TReportControler.GetSimpleSearchSolutionFromName(currentReportName, sqlContext.UserID);
                backVoucherState = sp.SearchPlanItems["BackVoucherState"] == null ? "0" : sp.SearchPlanItems["BackVoucherState"].BeginValue;
            }

            if (string.IsNullOrEmpty(backVoucherState) || backVoucherState == @"1")
            {
                @SaleOrderPurManuExecuteRPTLink.IsCludeAudit = false;
            }
            else
            {
                @SaleOrderPurManuExecuteRPTLink.IsCludeAudit = true;
            }

            if (isDetail)
            {
                string id = queryParam["Iddetail"];
                string voucherId = queryParam["voucherID"];
                if (string.IsNullOrEmpty(id)) { id = @"00000000-0000-0000-0000-000000000000"; }
                strSql.Append(@"select idRDRecordDetailDTO  from ST_RDRecordSourceRelation  where sourceVoucherDetailId in ('" + id.Replace("'", "''") + @"')");
                strSql.Append(@" and exists (
                select id from  st_rdrecord
                where (st_rdrecord.idbusitype='DB58A9E1-D6AD-4C7A-8D07-23FDDDC51D98' or st_rdrecord.idbusitype='23FBABAD-1697-41AB-9FAC-8BA86B38FF01')
                and  st_rdrecord.id=ST_RDRecordSourceRelation.voucherid and ( ({flag}=0 and st_rdrecord.voucherState<>'d6c5e975-900d-40d3-aef0-5d189d230fb1') or ({flag}=1)))");
                strSql.Replace(@"{flag}", GetVoucherStateFlag(backVoucherState));
                return strSql.ToString();

            }
            else
            {

                string voucherId = @"";
                StringBuilder str = new StringBuilder();
                voucherId = queryParam["voucherID"];
                if (!string.IsNullOrEmpty(voucherId))
                {
                    str.Append(@" ST_RDRecordSourceRelation.sourceVoucherId in(
                select sourceVoucherId  from ST_RDRecordSourceRelation  F  where F.voucherid='" + voucherId.Replace("'", "''") + @"')");
                }

                StringBuilder str1 = new StringBuilder();
                str1.Append(@"
                select  ST_RDRecordSourceRelation.idRDRecorddetaildto
                from ST_RDRecordSourceRelation
                inner join   sa_saleorder_b  SaleOrder_b on ST_RDRecordSourceRelation.sourcevoucherdetailid=SaleOrder_b.id
                inner join  ST_RDRecord on ST_RDRecord.id=ST_RDRecordSourceRelation.voucherid and rddirectionflag=0
                left join sa_saleorder  on SaleOrder_b.idSaleorderDTO=sa_saleorder.id 
                ");

                strSql.Append(str1.ToString() + whereSql.ToString());
                strSql.AppendLine(AppendLaborCostInventoryWhere(sqlContext));
                if (!string.IsNullOrEmpty(voucherId))
                {
                    if (!isDetail)
                    {
                        strSql.Append(@" and " + str.ToString());
                    }
                }
                string strSql2 = @" ";
                if (@SaleOrderPurManuExecuteRPTLink.IsCludeAudit)
                {
                    @SaleOrderPurManuExecuteRPTLink.IsCludeAudit = false;
                    strSql2 = @" and  ST_RDRecordSourceRelation.idRDRecorddetaildto in (select  Detail.id  from  ST_RDRecord_b  Detail , ST_RDRecord  A  where Detail.idrdrecorddto=A.id 
                        and A.voucherstate ='CB61249F-8222-44E0-B177-61FBC108AB61' and Detail.id in
                        (" + strSql + @"))";
                }
                return strSql.ToString() + strSql2;
            }
        }
        /// <summary>
        /// 方法功能：根据查询条件获取与销售订单关联的采购申请明细Id
        /// 返回值：string
        /// </summary>
        public static string GetAssociatePuchaseRequisitionDetailIds(ReportQueryContext c, ReportSqlContext sqlContext, bool isDetail)
        {
            StringBuilder strSql = new StringBuilder();
            NameValueCollection queryParam = HttpUtility.ParseQueryString(c.UrlString);
            whereSql = ReportSqlBuilder.GetWhereSql(sqlContext);
            //是否包含审核关闭
            if (sqlContext.ReportSearchType == ReportSearchType.Senior)//高级查询
            {
                SearchPlanInfo sp = TReportControler.GetSearchSolutionFromName(currentReportName, sqlContext.UserID);
                backVoucherState = sp.SearchPlanItems["BackVoucherState"] == null ? "0" : sp.SearchPlanItems["BackVoucherState"].BeginValue;

            }
            else
            {
                SearchPlanInfo sp = TReportControler.GetSimpleSearchSolutionFromName(currentReportName, sqlContext.UserID);
                backVoucherState = sp.SearchPlanItems["BackVoucherState"] == null ? "0" : sp.SearchPlanItems["BackVoucherState"].BeginValue;
            }

            if (string.IsNullOrEmpty(backVoucherState) || backVoucherState == @"1")
            {
                @SaleOrderPurManuExecuteRPTLink.IsCludeAudit = false;
            }
            else
            {
                @SaleOrderPurManuExecuteRPTLink.IsCludeAudit = true;
            }

            if (isDetail)
            {
                string id = queryParam["Iddetail"];
                string voucherId = queryParam["voucherID"];
                if (string.IsNullOrEmpty(id)) { id = @"00000000-0000-0000-0000-000000000000"; }
                // This detail branch has no exists subquery and no {flag}. Voucher state is
                // filtered only by the wrapper below, which runs when IsCludeAudit is true.
                strSql.Append(@"select idPurchaseRequisitionDetailDTO  from Pu_PurchaseRequisition_SourceRelation  where sourceVoucherDetailId in ('" + id.Replace("'", "''") + @"')");

                string strSql2 = @" ";
                if (@SaleOrderPurManuExecuteRPTLink.IsCludeAudit)
                {
                    @SaleOrderPurManuExecuteRPTLink.IsCludeAudit = false;
                    // The wrapper's leading "and" extends the where clause opened by the select
                    // above. For example, a plan with no BackVoucherState item makes IsCludeAudit
                    // true, so this wrapper is added.
                    strSql2 = @" and  Pu_PurchaseRequisition_SourceRelation.idPurchaseRequisitiondetaildto in (select  Detail.id  from  PU_PurchaseRequisition_b  Detail , PU_PurchaseRequisition  A  where Detail.idPurchaseRequisitiondto=A.id 
                        and A.voucherstate ='CB61249F-8222-44E0-B177-61FBC108AB61' and Detail.id in
                        (" + strSql + @"))";
                }
                return strSql.ToString() + strSql2;

            }
            else
            {
                string voucherId = @"";
                StringBuilder str = new StringBuilder();
                voucherId = queryParam["voucherID"];
                if (!string.IsNullOrEmpty(voucherId))
                {
                    str.Append(@" Pu_PurchaseRequisition_SourceRelation.sourceVoucherId in(
                select sourceVoucherId  from Pu_PurchaseRequisition_SourceRelation  F  where F.voucherid='" + voucherId.Replace("'", "''") + @"')");
                }

                StringBuilder str1 = new StringBuilder();
                str1.Append(@"
                select  Pu_PurchaseRequisition_SourceRelation.idPurchaseRequisitiondetaildto
                from Pu_PurchaseRequisition_SourceRelation
                inner join   sa_saleorder_b SaleOrder_b on Pu_PurchaseRequisition_SourceRelation.sourcevoucherdetailid=SaleOrder_b.id
                inner join  Pu_PurchaseRequisition on Pu_PurchaseRequisition.id=Pu_PurchaseRequisition_SourceRelation.voucherid    
                left join sa_saleorder  on SaleOrder_b.idSaleorderDTO=sa_saleorder.id 
                ");
                strSql.Append(str1.ToString() + whereSql.ToString());
                strSql.AppendLine(AppendLaborCostInventoryWhere(sqlContext));
                if (!string.IsNullOrEmpty(voucherId))
                {
                    if (!isDetail)
                    {
                        strSql.Append(@" and " + str.ToString());
                    }
                }
                string strSql2 = @" ";
                if (@SaleOrderPurManuExecuteRPTLink.IsCludeAudit)
                {
                    @SaleOrderPurManuExecuteRPTLink.IsCludeAudit = false;
                    strSql2 = @" and  Pu_PurchaseRequisition_SourceRelation.idPurchaseRequisitiondetaildto in (select  Detail.id  from  PU_PurchaseRequisition_b  Detail , PU_PurchaseRequisition  A  where Detail.idPurchaseRequisitiondto=A.id 
                        and A.voucherstate ='CB61249F-8222-44E0-B177-61FBC108AB61' and Detail.id in
                        (" + strSql + @"))";
                }

                return strSql.ToString() + strSql2;
            }
        }
        /// <summary>
        /// 方法功能：销售与生产制造联查（生产加工单）
        /// 返回值：string
        /// </summary>
        public static string GetAssociateManufactureOrderDetailIds(ReportQueryContext c, ReportSqlContext sqlContext, bool isDetail, string strFromField)
        {
            StringBuilder strSql = new StringBuilder();
            NameValueCollection queryParam = HttpUtility.ParseQueryString(c.UrlString);
            whereSql = ReportSqlBuilder.GetWhereSql(sqlContext);
            //是否包含审核关闭
            if (sqlContext.ReportSearchType == ReportSearchType.Senior)//高级查询
            {
                SearchPlanInfo sp = TReportControler.GetSearchSolutionFromName(currentReportName, sqlContext.UserID);
                backVoucherState = sp.SearchPlanItems["BackVoucherState"] == null ? "0" : sp.SearchPlanItems["BackVoucherState"].BeginValue;

            }
            else
            {
                SearchPlanInfo sp = TReportControler.GetSimpleSearchSolutionFromName(currentReportName, sqlContext.UserID);
                backVoucherState = sp.SearchPlanItems["BackVoucherState"] == null ? "0" : sp.SearchPlanItems["BackVoucherState"].BeginValue;
            }

            if (string.IsNullOrEmpty(backVoucherState) || backVoucherState == @"1")
            {
                @SaleOrderPurManuExecuteRPTLink.IsCludeAudit = false;
            }
            else
            {
                @SaleOrderPurManuExecuteRPTLink.IsCludeAudit = true;
            }

            if (isDetail)
            {
                string id = queryParam["Iddetail"];
                string voucherId = queryParam["voucherID"];
                if (string.IsNullOrEmpty(id)) { id = @"00000000-0000-0000-0000-000000000000"; }
                // Same shape as the requisition detail branch, applied to
                // MP_ManufactureOrder_SourceRelation.
                strSql.Append(@"select idManufactureOrderDetailDTO  from MP_ManufactureOrder_SourceRelation  where sourceVoucherDetailId in ('" + id.Replace("'", "''") + @"')");

                string strSql2 = @" ";
                if (@SaleOrderPurManuExecuteRPTLink.IsCludeAudit)
                {
                    @SaleOrderPurManuExecuteRPTLink.IsCludeAudit = false;
                    // Example: BackVoucherState "1" leaves IsCludeAudit false, so strSql2 stays a
                    // single space and the result is the bare select.
                    strSql2 = @" and  MP_ManufactureOrder_SourceRelation.idManufactureOrderDetailDTO in (select  Detail.id  from  MP_ManufactureOrder_b  Detail , MP_ManufactureOrder  A  where Detail.idManufactureOrderDTO=A.id 
                        and A.voucherstate ='CB61249F-8222-44E0-B177-61FBC108AB61' and Detail.id in
                        (" + strSql + @"))";
                }
                return strSql.ToString() + strSql2;

            }
            else
            {

                string voucherId = @"";
                StringBuilder str = new StringBuilder();
                voucherId = queryParam["voucherID"];
                if (!string.IsNullOrEmpty(voucherId))
                {
                    str.Append(@" MP_ManufactureOrder_SourceRelation.sourceVoucherId in(
                select sourceVoucherId  from MP_ManufactureOrder_SourceRelation  F  where F.voucherid='" + voucherId.Replace("'", "''") + @"')");
                }

                StringBuilder str1 = new StringBuilder();
                str1.Append(@"
                select  MP_ManufactureOrder_SourceRelation.idManufactureOrderDetailDTO
                from MP_ManufactureOrder_SourceRelation
                inner join   sa_saleorder_b SaleOrder_b on MP_ManufactureOrder_SourceRelation.sourcevoucherdetailid=SaleOrder_b.id
                inner join  MP_ManufactureOrder on MP_ManufactureOrder.id=MP_ManufactureOrder_SourceRelation.voucherid    
                left join sa_saleorder  on SaleOrder_b.idSaleorderDTO=sa_saleorder.id 
                ");

                strSql.Append(str1.ToString() + whereSql.ToString());
                strSql.AppendLine(AppendLaborCostInventoryWhere(sqlContext));
                if (!string.IsNullOrEmpty(voucherId))
                {
                    if (!isDetail)
                    {
                        strSql.Append(@" and " + str.ToString());
                    }
                }
                string strSql2 = @" ";
                if (@SaleOrderPurManuExecuteRPTLink.IsCludeAudit)
                {
                    @SaleOrderPurManuExecuteRPTLink.IsCludeAudit = false;
                    strSql2 = @" and  MP_ManufactureOrder_SourceRelation.idManufactureOrderDetailDTO in (select  Detail.id  from  MP_ManufactureOrder_b  Detail , MP_ManufactureOrder  A  where Detail.idManufactureOrderDTO=A.id 
                        and A.voucherstate ='CB61249F-8222-44E0-B177-61FBC108AB61' and Detail.id in
                        (" + strSql + @"))";
                }

                return strSql.ToString() + strSql2;
            }
        }
        /// <summary>
        /// 方法功能：销售与生产制造联查（产成品入库单）
        /// 返回值：string
        /// </summary>
        public static string GetAssociateProductReceiveDetailIds(ReportQueryContext c, ReportSqlContext sqlContext, bool isDetail)
        {

            StringBuilder strSql = new StringBuilder();
            NameValueCollection queryParam = HttpUtility.ParseQueryString(c.UrlString);
            whereSql = ReportSqlBuilder.GetWhereSql(sqlContext);
            //是否包含审核关闭
            if (sqlContext.ReportSearchType == ReportSearchType.Senior)//高级查询
            {
                SearchPlanInfo sp = TReportControler.GetSearchSolutionFromName(currentReportName, sqlContext.UserID);
                backVoucherState = sp.SearchPlanItems["BackVoucherState"] == null ? "0" : sp.SearchPlanItems["BackVoucherState"].BeginValue;

            }
            else
            {
                SearchPlanInfo sp = TReportControler.GetSimpleSearchSolutionFromName(currentReportName, sqlContext.UserID);
                backVoucherState = sp.SearchPlanItems["BackVoucherState"] == null ? "0" : sp.SearchPlanItems["BackVoucherState"].BeginValue;
            }

            if (string.IsNullOrEmpty(backVoucherState) || backVoucherState == @"1")
            {
                @SaleOrderPurManuExecuteRPTLink.IsCludeAudit = false;
            }
            else
            {
                @SaleOrderPurManuExecuteRPTLink.IsCludeAudit = true;
            }


            if (isDetail)
            {
                string id = queryParam["Iddetail"];
                string voucherId = queryParam["voucherID"];
                if (string.IsNullOrEmpty(id)) { id = @"00000000-0000-0000-0000-000000000000"; }
                // Differs from the purchase-receive detail query only in its two idbusitype ids.
                strSql.Append(@"select idRDRecordDetailDTO  from ST_RDRecordSourceRelation  where sourceVoucherDetailId in ('" + id.Replace("'", "''") + @"')");
                strSql.Append(@" and exists (
                select id from  st_rdrecord
                where (st_rdrecord.idbusitype='7E95AF65-A08C-4EEF-858E-B797115D209F' or st_rdrecord.idbusitype='FEDC08FB-4366-4D06-A404-C53F073C7E85')
                and  st_rdrecord.id=ST_RDRecordSourceRelation.voucherid and ( ({flag}=0 and st_rdrecord.voucherState<>'d6c5e975-900d-40d3-aef0-5d189d230fb1') or ({flag}=1)))");
                strSql.Replace(@"{flag}", GetVoucherStateFlag(backVoucherState));
                return strSql.ToString();
            }
            else
            {

                string voucherId = @"";
                StringBuilder str = new StringBuilder();
                voucherId = queryParam["voucherID"];
                if (!string.IsNullOrEmpty(voucherId))
                {
                    str.Append(@" ST_RDRecordSourceRelation.sourceVoucherId in(
                select sourceVoucherId  from ST_RDRecordSourceRelation  F  where F.voucherid='" + voucherId.Replace("'", "''") + @"')");
                }

                StringBuilder str1 = new StringBuilder();
                // This aggregate query is the same text as the one in
                // GetAssociatePurchaseReceiveDetailIds, including rddirectionflag=1.
                str1.Append(@"
                select  ST_RDRecordSourceRelation.idRDRecorddetaildto
                from ST_RDRecordSourceRelation
                inner join  sa_saleorder_b  SaleOrder_b on ST_RDRecordSourceRelation.sourcevoucherdetailid=SaleOrder_b.id
                inner join  ST_RDRecord on ST_RDRecord.id=ST_RDRecordSourceRelation.voucherid and rddirectionflag=1
                left join sa_saleorder  on SaleOrder_b.idSaleorderDTO=sa_saleorder.id 
                ");

                strSql.Append(str1.ToString() + whereSql.ToString());
                strSql.AppendLine(AppendLaborCostInventoryWhere(sqlContext));
                if (!string.IsNullOrEmpty(voucherId))
                {
                    if (!isDetail)
                    {
                        strSql.Append(@" and " + str.ToString());
                    }
                }
                // The wrapper contains the full base query, so any change to the joins above shows
                // up in both places in the output.
                string strSql2 = @" ";
                if (@SaleOrderPurManuExecuteRPTLink.IsCludeAudit)
                {
                    @SaleOrderPurManuExecuteRPTLink.IsCludeAudit = false;
                    strSql2 = @" and  ST_RDRecordSourceRelation.idRDRecorddetaildto in (select  Detail.id  from  ST_RDRecord_b  Detail , ST_RDRecord  A  where Detail.idrdrecorddto=A.id 
                        and A.voucherstate ='CB61249F-8222-44E0-B177-61FBC108AB61' and Detail.id in
                        (" + strSql + @"))";
                }
                return strSql.ToString() + strSql2;
            }
        }

        /// <summary>
        /// Turns backVoucherState into the integer text that replaces {flag}. It parses with
        /// invariant culture and NumberStyles.Integer, which allows surrounding whitespace and a
        /// sign. So " 1 " gives "1" and "-3" gives "-3", while null, empty, "x" or a value beyond
        /// the int range gives "0".
        /// </summary>
        private static string GetVoucherStateFlag(string value)
        {
            int flag;
            if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out flag))
            {
                // Returning the re-formatted int instead of the input means only digits and an
                // optional leading minus reach the SQL.
                return flag.ToString(CultureInfo.InvariantCulture);
            }
            return "0";
        }

        /// <summary>
        /// Builds the labor-cost filter from the IsLaborCost item of sqlContext.SearchPlanItems,
        /// not from the saved plan read elsewhere. "01" or a missing item gives a single space;
        /// "02" keeps lines whose inventory has IsLaborCost=0 and "03" those with IsLaborCost=1.
        /// </summary>
        public static string AppendLaborCostInventoryWhere(ReportSqlContext sqlContext)
        {

            string str = @" ";
            string selectValue = sqlContext.SearchPlanItems["IsLaborCost"] == null ? "01" : sqlContext.SearchPlanItems["IsLaborCost"].BeginValue;
            if (selectValue == "01")
            {
                return str;
            }
            else if (selectValue == "02")
            {
                // A sale order line without a matching AA_Inventory row fails this exists test and
                // is dropped.
                str = @" and exists(select id from AA_Inventory  temInventory where SaleOrder_b.idinventory=temInventory.id 
and temInventory.IsLaborCost=0) ";
            }
            else if (selectValue == "03")
            {
                str = @" and exists(select id from AA_Inventory  temInventory where SaleOrder_b.idinventory=temInventory.id 
and temInventory.IsLaborCost=1) ";
            }
            // Reached for "02", "03" and unrecognised values; unrecognised values keep the initial
            // single space, so no filter is added.
            return str;
        }

    }
}
