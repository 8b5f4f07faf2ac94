/*
 * Builds SQL text that selects detail-row ids of documents linked to sales order lines: purchase
 * orders, purchase arrivals, sale deliveries, inbound and outbound stock records, purchase
 * requisitions and manufacture orders. Each GetAssociate* method works in one of two modes: with
 * isDetail set it reads voucherDetailID from the request URL and targets that one sales order
 * line; otherwise it joins the relation table to sa_saleorder_b and sa_saleorder under the
 * report's where text and the labor-cost filter, optionally narrowed by voucherID. All but the
 * sale-order method first load the include-unaudited setting from the saved search plan and store
 * it in the thread-static fields. A method may then add a filter on header voucher state, and it
 * resets the flag once that filter is built. GetLeftTablesMapping separately supplies the
 * alias-to-join map for the report's main query, and AppendLaborCostInventoryWhere and
 * EscapeSqlLiteral are the shared helpers used while assembling the text.
 */
using Ufida.T.BAP.BusinessApplication.Report.Util;
using Ufida.T.BAP.Util;
using ReportSearchType = Ufida.T.BAP.Base.ReportSearchType;
using ReportSqlBuilder = Ufida.T.BAP.BusinessApplication.Report.Util.ReportSqlBuilder;
using Ufida.T.Business.ReportAop;
using Ufida.T.EAP.DataStruct.Common;
using Ufida.T.EAP.DBLayer;
using Ufida.T.EAP.Query;
using Ufida.T.EAP.Query.BE;
using Ufida.T.EAP.QueryMetadata;
using Ufida.T.EAP.Report.BE;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.EAP.Report.Util;
using Ufida.T.EAP.ReportModel;
using Ufida.T.SA.BE;
using Ufida.T.SA.BE.Util;
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.SA.Interface;
using System.Collections.Specialized;
using System.Web;
using Ufida.T.BAP.BusinessApplication.Report.Services.ReportServices;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.EntityMetadata.BE;
using Ufida.T.SA.Report.Service;



namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// 销售订单采购执行情况统计表 关联处理类
    /// </summary>
    public class SaleOrderPurchaseExecuteSumLink
    {
        /// <summary>
        /// Per-thread static state: every Get* method below overwrites whereSql, backVoucherState and
        /// IsCludeAudit, so a value read after a call reflects only the most recent call.
        /// </summary>
        public static string currentReportName = "SA_SaleOrderPurchaseExecuteSumRpt";
        public static string currentSearchName = "SA_SaleOrderPurchaseExecuteSumRpt";
        /// <summary>
        /// Holds the where text from ReportSqlBuilder.GetWhereSql for the most recent call on this
        /// thread. A ThreadStatic field initializer runs only on the thread that initializes the
        /// class, so on other threads these fields start as null or false; each Get* method assigns
        /// whereSql before reading it.
        /// </summary>
        [ThreadStatic]
        public static string whereSql = string.Empty;
        /// <summary>
        /// Raw value of the "bincludeunaudit" search item, or "0" when the item is absent. When it
        /// is substituted into {flag}, an empty value is treated as "1".
        /// </summary>
        [ThreadStatic]
        public static string backVoucherState = "0";
        /// <summary>
        /// Set to true when backVoucherState is non-empty and not "1", for example "0". The method
        /// that builds the audit filter sets it back to false, so the flag never carries over into
        /// the next call on the same thread.
        /// </summary>
        [ThreadStatic]
        public static bool IsCludeAudit = false;

        /// <summary>
        /// 关联销售订单单据
        /// </summary>
        /// <param name="c">报表查询上下文</param>
        /// <param name="sqlContext">报表sql上下文</param>
        /// <returns></returns>
        public static string GetAssociateSaleOrderDetailIds(ReportQueryContext c, ReportSqlContext sqlContext, bool isDetail)
        {
            // In detail mode this method returns only a quoted literal, for example 'abc' for
            // voucherDetailID=abc, rather than a select statement. In list mode it returns a
            // select of sa_saleorder_b ids.
            StringBuilder sql = new StringBuilder();
            // ParseQueryString URL-decodes the values, and an absent key reads as null, which the
            // IsNullOrEmpty checks below handle.
            NameValueCollection parameters = HttpUtility.ParseQueryString(c.UrlString);
            // Assigned even in detail mode, where the returned text does not use it; only the list
            // branch appends it.
            whereSql = ReportSqlBuilder.GetWhereSql(sqlContext);
            if (isDetail)
            {
                string voucherDetailId = parameters["voucherDetailID"];
                if (string.IsNullOrEmpty(voucherDetailId))
                {
                    // With no voucherDetailID in the URL, the fixed all-zero id is used so the
                    // quoted literal is still well formed.
                    voucherDetailId = "00000000-0000-0000-0000-000000000000";
                }
                // The value is wrapped in single quotes after its own quotes are doubled, so
                // O'Brien becomes 'O''Brien'.
                sql.Append("'" + EscapeSqlLiteral(voucherDetailId) + "'");
            }
            else
            {
                StringBuilder fromSql = new StringBuilder();
                fromSql.Append(@"
                select 
                sa_saleorder_b.id
                from sa_saleorder_b
                left join sa_saleorder  on sa_saleorder_b.idSaleorderDTO=sa_saleorder.id 
                ");
                // The where text is appended right after the join block. The left join to
                // sa_saleorder lets that text refer to header columns as well as line columns.
                sql.Append(fromSql.ToString() + whereSql.ToString());
                // The labor-cost fragment begins with "and" and refers to sa_saleorder_b, so it
                // attaches to the condition chain that whereSql ends with.
                sql.AppendLine(AppendLaborCostInventoryWhere(sqlContext));
                
            }

            return sql.ToString();
        }


        /// <summary>
        /// 关联采购订单单据
        /// </summary>
        /// <param name="c">报表查询上下文</param>
        /// <param name="sqlContext">报表sql上下文</param>
        /// <returns></returns>
        public static string GetAssociatePurchaseOrderDetailIds(ReportQueryContext c, ReportSqlContext sqlContext, bool isDetail)
        {
            StringBuilder sql = new StringBuilder();
            NameValueCollection parameters = HttpUtility.ParseQueryString(c.UrlString);
            whereSql = ReportSqlBuilder.GetWhereSql(sqlContext);
            
            // The include-unaudited choice comes from the user's saved advanced or simple search
            // plan for currentReportName, not from sqlContext.SearchPlanItems. A missing item
            // falls back to "0".
            if (sqlContext.ReportSearchType == ReportSearchType.AdvanceSearch)
            {
                SearchPlanInfo tmpPlan1 = TReportControler.GetSearchSolutionFromName(currentReportName, sqlContext.UserID);
                backVoucherState = tmpPlan1.SearchPlanItems["bincludeunaudit"] == null ? "0" : tmpPlan1.SearchPlanItems["bincludeunaudit"].BeginValue;
            }
            else
            {
                SearchPlanInfo tmpPlan2 = TReportControler.GetSimpleSearchSolutionFromName(currentReportName, sqlContext.UserID);
                backVoucherState = tmpPlan2.SearchPlanItems["bincludeunaudit"] == null ? "0" : tmpPlan2.SearchPlanItems["bincludeunaudit"].BeginValue;
            }

            // Mapping: empty or "1" sets IsCludeAudit to false, and any other value sets it to
            // true. In this method the flag affects only the list branch, because the detail
            // branch returns before the flag is read.
            if (String.IsNullOrEmpty(backVoucherState) || backVoucherState == "1")
            {
                 IsCludeAudit = false;
            }
            else
            {
                 IsCludeAudit = true;
            }

            // The detail branch selects purchase order detail ids whose relation row points at the
            // one sales order line, filtered on the purchase order header through the exists
            // clause.
            if (isDetail)
            {
                string voucherDetailId = parameters["voucherDetailID"];
                if (string.IsNullOrEmpty(voucherDetailId))
                {
                    voucherDetailId = "00000000-0000-0000-0000-000000000000";
                }
                sql.Append("select idPurchaseOrderDetailDTO   from PU_PurchaseOrder_SourceRelation  where sourceVoucherDetailId in ('" + EscapeSqlLiteral(voucherDetailId) + "') ");
                sql.Append(@" and exists (
                select id from  pu_purchaseorder
                where 
                 pu_purchaseorder.id=PU_PurchaseOrder_SourceRelation.voucherid and ( ({flag}=0 and pu_purchaseorder.voucherState<>'d6c5e975-900d-40d3-aef0-5d189d230fb1') or ({flag}=1)))");
                // Trace: with backVoucherState "0" the text becomes (0=0 and voucherState<>'…') or
                // (0=1), which keeps only orders not in that one state. With "1" or empty, flag
                // becomes 1, the second disjunct is true, and state is not restricted.
                sql.Replace("{flag}", String.IsNullOrEmpty(backVoucherState) ? "1" : backVoucherState);

                return sql.ToString();
            }

            string tmpvoucherID = "";
            StringBuilder orderCondition = new StringBuilder();
            // voucherID is optional. When it is present, the list is narrowed to relation rows
            // that share a source sales order with that purchase order.
            tmpvoucherID = parameters["voucherID"];
            if (!string.IsNullOrEmpty(tmpvoucherID))
            {
                // Trace: if purchase order P was drawn from sales orders S1 and S2, this keeps
                // every relation row whose sourceVoucherId is S1 or S2, including rows that belong
                // to other purchase orders built from those same sales orders.
                orderCondition.Append(@" PU_PurchaseOrder_SourceRelation.sourceVoucherId in(
                select sourceVoucherId  from PU_PurchaseOrder_SourceRelation  F  where F.voucherid='" + EscapeSqlLiteral(tmpvoucherID) + "')");
            }


            StringBuilder fromSql = new StringBuilder();
            // The inner join keeps only relation rows whose source detail exists in
            // sa_saleorder_b. The left join then brings in header columns for the where text.
            fromSql.Append(@"
                select  PU_PurchaseOrder_SourceRelation.idpurchaseorderdetaildto
                from PU_PurchaseOrder_SourceRelation
                inner join  sa_saleorder_b on PU_PurchaseOrder_SourceRelation.sourcevoucherdetailid=sa_saleorder_b.id
                left join sa_saleorder  on sa_saleorder_b.idSaleorderDTO=sa_saleorder.id 
                ");

            sql.Append(fromSql.ToString() + whereSql.ToString());
            sql.AppendLine(AppendLaborCostInventoryWhere(sqlContext));
            if (!string.IsNullOrEmpty(tmpvoucherID))
            {
                if (!isDetail)
                {
                    // isDetail is false at this point because the detail branch has already
                    // returned. The condition follows the newline added by AppendLine and joins
                    // the same where chain.
                    sql.Append(" and " + orderCondition.ToString());
                }
            }
            string auditFliter = " ";
            // When unaudited documents are not included, the whole query built so far is nested as
            // the inner id set. Only ids whose purchase order header has one fixed voucherstate
            // are kept.
            if (IsCludeAudit)
            {
                IsCludeAudit = false;
                // The sql builder is converted to text at this point, so the returned string holds
                // the list query twice: once as the outer select and once inside this filter.
                auditFliter = @" and  PU_PurchaseOrder_SourceRelation.idpurchaseorderdetaildto in (select  Detail.id  from pu_purchaseorder_b  Detail ,pu_purchaseorder  A  where Detail.idPurchaseOrderDTO=A.id 
                        and A.voucherstate ='CB61249F-8222-44E0-B177-61FBC108AB61' and Detail.id in
                        (" + sql + "))";
            }
            // With no audit filter, the suffix is a single space and the query is returned
            // unchanged.
            return sql.ToString() + auditFliter;
        }

        /// <summary>
        /// 关联采购到货单单据
        /// </summary>
        /// <param name="c">报表查询上下文</param>
        /// <param name="sqlContext">报表sql上下文</param>
        /// <returns></returns>
        public static string GetAssociatePurchaseArrivalDetailIds(ReportQueryContext c, ReportSqlContext sqlContext, bool isDetail)
        {
            StringBuilder sql = new StringBuilder();
            NameValueCollection parameters = HttpUtility.ParseQueryString(c.UrlString);
            // The arrival method follows the same order as the purchase order method: store
            // whereSql, load the include-unaudited setting, set the flag, then branch on isDetail.
            whereSql = ReportSqlBuilder.GetWhereSql(sqlContext);

            if (sqlContext.ReportSearchType == ReportSearchType.AdvanceSearch)
            {
                SearchPlanInfo tmpPlan1 = TReportControler.GetSearchSolutionFromName(currentReportName, sqlContext.UserID);
                backVoucherState = tmpPlan1.SearchPlanItems["bincludeunaudit"] == null ? "0" : tmpPlan1.SearchPlanItems["bincludeunaudit"].BeginValue;
            }
            else
            {
                SearchPlanInfo tmpPlan2 = TReportControler.GetSimpleSearchSolutionFromName(currentReportName, sqlContext.UserID);
                backVoucherState = tmpPlan2.SearchPlanItems["bincludeunaudit"] == null ? "0" : tmpPlan2.SearchPlanItems["bincludeunaudit"].BeginValue;
            }

            if (String.IsNullOrEmpty(backVoucherState) || backVoucherState == "1")
            {
                IsCludeAudit = false;
            }
            else
            {
                IsCludeAudit = true;
            }

            // In detail mode this returns arrival detail ids linked to one sales order line, and
            // the header-state condition depends on {flag}.
            if (isDetail)
            {
                string voucherDetailId = parameters["voucherDetailID"];
                if (string.IsNullOrEmpty(voucherDetailId))
                {
                    voucherDetailId = "00000000-0000-0000-0000-000000000000";
                }
                // The arrival relation table is matched on sourceVoucherDetailId, and the exists
                // clause ties each relation row to its pu_purchasearrival header.
                sql.Append("select  idPurchaseArrivalDetailDTO  from   PU_PurchaseArrival_SourceRelation where sourceVoucherDetailId in ('" + EscapeSqlLiteral(voucherDetailId) + "') ");
                sql.Append(@" and exists (
                select id from  pu_purchasearrival
                where 
                 pu_purchasearrival.id=PU_PurchaseArrival_SourceRelation.voucherid and ( ({flag}=0 and pu_purchasearrival.voucherState<>'d6c5e975-900d-40d3-aef0-5d189d230fb1') or ({flag}=1)))");
                // An empty backVoucherState becomes flag 1, which drops the state condition. The
                // value "0" excludes arrivals in the single fixed state.
                sql.Replace("{flag}", String.IsNullOrEmpty(backVoucherState) ? "1" : backVoucherState);

                return sql.ToString();
            }

            string tmpvoucherID = "";
            StringBuilder orderCondition = new StringBuilder();
            // A non-empty voucherID narrows the list to relation rows that share a source voucher
            // with the given arrival.
            tmpvoucherID = parameters["voucherID"];
            if (!string.IsNullOrEmpty(tmpvoucherID))
            {
                orderCondition.Append(@" PU_PurchaseArrival_SourceRelation.sourceVoucherId in(
                select sourceVoucherId  from PU_PurchaseArrival_SourceRelation  F  where F.voucherid='" + EscapeSqlLiteral(tmpvoucherID) + "')");
            }


            StringBuilder fromSql = new StringBuilder();
            // The list query starts from the arrival relation table and uses the same sale order
            // joins, so the shared where text and the labor-cost fragment can name sa_saleorder_b
            // and sa_saleorder.
            fromSql.Append(@"
                select  PU_PurchaseArrival_SourceRelation.idpurchasearrivaldetaildto
                from PU_PurchaseArrival_SourceRelation
                inner join  sa_saleorder_b on PU_PurchaseArrival_SourceRelation.sourcevoucherdetailid=sa_saleorder_b.id
                left join sa_saleorder  on sa_saleorder_b.idSaleorderDTO=sa_saleorder.id 
                ");

            sql.Append(fromSql.ToString() + whereSql.ToString());
            sql.AppendLine(AppendLaborCostInventoryWhere(sqlContext));
            if (!string.IsNullOrEmpty(tmpvoucherID))
            {
                if (!isDetail)
                {
                    sql.Append(" and " + orderCondition.ToString());
                }
            }
            string auditFliter = " ";
            // Nests the list query and keeps arrival detail ids whose pu_purchasearrival header
            // has the fixed voucherstate. The flag is reset before the text is built.
            if (IsCludeAudit)
            {
                IsCludeAudit = false;
                auditFliter = @" and  PU_PurchaseArrival_SourceRelation.idpurchasearrivaldetaildto in (select  Detail.id  from  pu_purchasearrival_b  Detail , pu_purchasearrival  A  where Detail.idpurchasearrivaldto=A.id 
                        and A.voucherstate ='CB61249F-8222-44E0-B177-61FBC108AB61' and Detail.id in
                        (" + sql + "))";
            }
            // Either the bare query plus a space, or the query followed by its self-nesting audit
            // filter.
            return sql.ToString() + auditFliter;
        }

        /// <summary>
        /// 关联销售发运单单据
        /// </summary>
        /// <param name="c">报表查询上下文</param>
        /// <param name="sqlContext">报表sql上下文</param>
        /// <returns></returns>
        public static string GetAssociateSaleDeliveryDetailIds(ReportQueryContext c, ReportSqlContext sqlContext, bool isDetail)
        {
            StringBuilder sql = new StringBuilder();
            NameValueCollection parameters = HttpUtility.ParseQueryString(c.UrlString);
            // whereSql is refreshed before the branch, so it reflects this call's context even
            // though the detail branch ignores it.
            whereSql = ReportSqlBuilder.GetWhereSql(sqlContext);

            if (sqlContext.ReportSearchType == ReportSearchType.AdvanceSearch)
            {
                SearchPlanInfo tmpPlan1 = TReportControler.GetSearchSolutionFromName(currentReportName, sqlContext.UserID);
                backVoucherState = tmpPlan1.SearchPlanItems["bincludeunaudit"] == null ? "0" : tmpPlan1.SearchPlanItems["bincludeunaudit"].BeginValue;
            }
            else
            {
                SearchPlanInfo tmpPlan2 = TReportControler.GetSimpleSearchSolutionFromName(currentReportName, sqlContext.UserID);
                backVoucherState = tmpPlan2.SearchPlanItems["bincludeunaudit"] == null ? "0" : tmpPlan2.SearchPlanItems["bincludeunaudit"].BeginValue;
            }

            if (String.IsNullOrEmpty(backVoucherState) || backVoucherState == "1")
            {
                IsCludeAudit = false;
            }
            else
            {
                IsCludeAudit = true;
            }

            // Unlike the other methods, the detail branch reads sa_saledelivery_b directly through
            // its saleorderdetailid column instead of going through a relation table.
            if (isDetail)
            {
                string voucherDetailId = parameters["voucherDetailID"];
                if (string.IsNullOrEmpty(voucherDetailId))
                {
                    voucherDetailId = "00000000-0000-0000-0000-000000000000";
                }
                // This returns sa_saledelivery_b ids. The list branch below returns
                // idSaleDeliverydetaildto from SA_SaleDeliverySourceRelation instead.
                sql.Append(" select  id  from   sa_saledelivery_b  where saleorderdetailid in ('" + EscapeSqlLiteral(voucherDetailId) + "') ");
                sql.Append(@" and exists (
                select id from  sa_saledelivery
                where 
                sa_saledelivery.id=sa_saledelivery_b.idSaleDeliveryDTO and ( ({flag}=0 and sa_saledelivery.voucherState<>'d6c5e975-900d-40d3-aef0-5d189d230fb1') or ({flag}=1)))");
                // The same {flag} rule applies here: "0" adds the exclusion on
                // sa_saledelivery.voucherState, and "1" or empty leaves state unrestricted.
                sql.Replace("{flag}", String.IsNullOrEmpty(backVoucherState) ? "1" : backVoucherState);
                return sql.ToString();
            }

            string tmpvoucherID = "";
            StringBuilder orderCondition = new StringBuilder();
            tmpvoucherID = parameters["voucherID"];
            if (!string.IsNullOrEmpty(tmpvoucherID))
            {
                // Only one sales order is kept: among the source vouchers of the given delivery,
                // the one with the lowest code. Trace: sources with codes SO-002 and SO-001 give
                // just SO-001's id, so rows from SO-002 drop out.
                orderCondition.Append(@"SA_SaleDeliverySourceRelation.sourceVoucherId in(
                                            select top 1 id
                                            from sa_saleorder
                                            where id
                                                    in(
                                                        select sourceVoucherId  
		                                                 from SA_SaleDeliverySourceRelation  F  
		                                                    where F.voucherid='" + EscapeSqlLiteral(tmpvoucherID) + @"'
 	                                                                ) order by code asc ) ");
            }

            StringBuilder fromSql = new StringBuilder();
            // The list query is keyed by SA_SaleDeliverySourceRelation and inner joined to sales
            // order lines, so delivery rows with no matching sales order line are not returned.
            fromSql.Append(@"
                select  SA_SaleDeliverySourceRelation.idSaleDeliverydetaildto
                from SA_SaleDeliverySourceRelation
                inner join  sa_saleorder_b on SA_SaleDeliverySourceRelation.sourcevoucherdetailid=sa_saleorder_b.id
                left join sa_saleorder  on sa_saleorder_b.idSaleorderDTO=sa_saleorder.id 
               
                ");

            sql.Append(fromSql.ToString() + whereSql.ToString());
            sql.AppendLine(AppendLaborCostInventoryWhere(sqlContext));
            if (!string.IsNullOrEmpty(tmpvoucherID))
            {
                if (!isDetail)
                {
                    sql.Append(" and " + orderCondition.ToString());
                }
            }
            string auditFliter = " ";
            // When the flag is set, only delivery detail ids whose sa_saledelivery header has the
            // fixed voucherstate are kept, checked against the full nested query.
            if (IsCludeAudit)
            {
                IsCludeAudit = false;
                auditFliter = @" and  SA_SaleDeliverySourceRelation.idSaleDeliverydetaildto in (select  Detail.id  from sa_saledelivery_b  Detail ,sa_saledelivery  A  where Detail.idsaledeliverydto=A.id 
                        and A.voucherstate ='CB61249F-8222-44E0-B177-61FBC108AB61' and Detail.id in
                        (" + sql + "))";
            }
            return sql.ToString() + auditFliter;
        }

        /// <summary>
        /// 关联采购入库单
        /// </summary>
        /// <param name="c">报表查询上下文</param>
        /// <param name="sqlContext">报表sql上下文</param>
        /// <returns></returns>
        public static string GetAssociatePurchaseReceiveDetailIds(ReportQueryContext c, ReportSqlContext sqlContext, bool isDetail)
        {
            StringBuilder sql = new StringBuilder();
            NameValueCollection parameters = HttpUtility.ParseQueryString(c.UrlString);
            // The receive method uses the same setup steps; the kinds of stock record it selects
            // depend on the business type and the direction flag.
            whereSql = ReportSqlBuilder.GetWhereSql(sqlContext);

            if (sqlContext.ReportSearchType == ReportSearchType.AdvanceSearch)
            {
                SearchPlanInfo tmpPlan1 = TReportControler.GetSearchSolutionFromName(currentReportName, sqlContext.UserID);
                backVoucherState = tmpPlan1.SearchPlanItems["bincludeunaudit"] == null ? "0" : tmpPlan1.SearchPlanItems["bincludeunaudit"].BeginValue;
            }
            else
            {
                SearchPlanInfo tmpPlan2 = TReportControler.GetSimpleSearchSolutionFromName(currentReportName, sqlContext.UserID);
                backVoucherState = tmpPlan2.SearchPlanItems["bincludeunaudit"] == null ? "0" : tmpPlan2.SearchPlanItems["bincludeunaudit"].BeginValue;
            }

            if (String.IsNullOrEmpty(backVoucherState) || backVoucherState == "1")
            {
                IsCludeAudit = false;
            }
            else
            {
                IsCludeAudit = true;
            }

            if (isDetail)
            {
                string voucherDetailId = parameters["voucherDetailID"];
                if (string.IsNullOrEmpty(voucherDetailId))
                {
                    voucherDetailId = "00000000-0000-0000-0000-000000000000";
                }
                // The detail branch reads the stock relation table, and the exists clause limits
                // it to st_rdrecord headers whose idbusitype is one of two fixed ids.
                sql.Append("select idRDRecordDetailDTO  from ST_RDRecordSourceRelation  where sourceVoucherDetailId in ('" + EscapeSqlLiteral(voucherDetailId) + "')");
                sql.Append(@" and exists (
                select id from  st_rdrecord
                where (st_rdrecord.idbusitype='0F086323-DC1F-40C4-8084-799E062AB8B2' or st_rdrecord.idbusitype='D6B6DEEB-88FB-4E28-BACC-A8F2BB3B449C')
                and  st_rdrecord.id=ST_RDRecordSourceRelation.voucherid and ( ({flag}=0 and st_rdrecord.voucherState<>'d6c5e975-900d-40d3-aef0-5d189d230fb1') or ({flag}=1)))");
                // The {flag} substitution acts on st_rdrecord.voucherState in the same way as in
                // the order methods.
                sql.Replace("{flag}", String.IsNullOrEmpty(backVoucherState) ? "1" : backVoucherState);
                return sql.ToString();
            }

            // voucherci holds the voucherID query value. When it is non-empty, it narrows the list
            // by shared source voucher in the stock relation table.
            string voucherci = "";
            StringBuilder orderCondition = new StringBuilder();
            voucherci = parameters["voucherID"];
            if (!string.IsNullOrEmpty(voucherci))
            {
                orderCondition.Append(@" ST_RDRecordSourceRelation.sourceVoucherId in(
                select sourceVoucherId  from ST_RDRecordSourceRelation  F  where F.voucherid='" + EscapeSqlLiteral(voucherci) + "')");
            }


            StringBuilder fromSql = new StringBuilder();
            // In the list branch the inner join to ST_RDRecord with rddirectionflag=1 keeps only
            // records with that direction. The idbusitype test from the detail branch is not used
            // here.
            fromSql.Append(@"
                select  ST_RDRecordSourceRelation.idRDRecorddetaildto
                from ST_RDRecordSourceRelation
                inner join  sa_saleorder_b on ST_RDRecordSourceRelation.sourcevoucherdetailid=sa_saleorder_b.id
                inner join  ST_RDRecord on ST_RDRecord.id=ST_RDRecordSourceRelation.voucherid and rddirectionflag=1
                left join sa_saleorder  on sa_saleorder_b.idSaleorderDTO=sa_saleorder.id 
                ");

            sql.Append(fromSql.ToString() + whereSql.ToString());
            sql.AppendLine(AppendLaborCostInventoryWhere(sqlContext));
            if (!string.IsNullOrEmpty(voucherci))
            {
                if (!isDetail)
                {
                    sql.Append(" and " + orderCondition.ToString());
                }
            }
            string auditFliter = " ";
            // The audit filter joins ST_RDRecord_b to ST_RDRecord and matches ids against the
            // nested query. The dispatch method below builds identical text.
            if (IsCludeAudit)
            {
                IsCludeAudit = false;
                auditFliter = @" and  ST_RDRecordSourceRelation.idRDRecorddetaildto in (select  Detail.id  from  ST_RDRecord_b  Detail , ST_RDRecord  A  where Detail.idrdrecorddto=A.id 
                        and A.voucherstate ='CB61249F-8222-44E0-B177-61FBC108AB61' and Detail.id in
                        (" + sql + "))";
            }
            return sql.ToString() + auditFliter;
        }

        /// <summary>
        /// 关联销售出库单
        /// </summary>
        /// <param name="c">报表查询上下文</param>
        /// <param name="sqlContext">报表sql上下文</param>
        /// <returns></returns>
        public static string GetAssociateSaleDispatchIds(ReportQueryContext c, ReportSqlContext sqlContext, bool isDetail)
        {
            StringBuilder sql = new StringBuilder();
            NameValueCollection parameters = HttpUtility.ParseQueryString(c.UrlString);
            // Same setup as the receive method. The two differ only in their business type ids and
            // their direction flag.
            whereSql = ReportSqlBuilder.GetWhereSql(sqlContext);

            if (sqlContext.ReportSearchType == ReportSearchType.AdvanceSearch)
            {
                SearchPlanInfo tmpPlan1 = TReportControler.GetSearchSolutionFromName(currentReportName, sqlContext.UserID);
                backVoucherState = tmpPlan1.SearchPlanItems["bincludeunaudit"] == null ? "0" : tmpPlan1.SearchPlanItems["bincludeunaudit"].BeginValue;
            }
            else
            {
                SearchPlanInfo tmpPlan2 = TReportControler.GetSimpleSearchSolutionFromName(currentReportName, sqlContext.UserID);
                backVoucherState = tmpPlan2.SearchPlanItems["bincludeunaudit"] == null ? "0" : tmpPlan2.SearchPlanItems["bincludeunaudit"].BeginValue;
            }

            if (String.IsNullOrEmpty(backVoucherState) || backVoucherState == "1")
            {
                IsCludeAudit = false;
            }
            else
            {
                IsCludeAudit = true;
            }

            if (isDetail)
            {
                string voucherDetailId = parameters["voucherDetailID"];
                if (string.IsNullOrEmpty(voucherDetailId))
                {
                    voucherDetailId = "00000000-0000-0000-0000-000000000000";
                }
                sql.Append("select idRDRecordDetailDTO  from ST_RDRecordSourceRelation  where sourceVoucherDetailId in ('" + EscapeSqlLiteral(voucherDetailId) + "')");
                // The detail filter uses a different pair of idbusitype ids than the receive
                // method, which keeps the two sets of stock records apart.
                sql.Append(@" and exists (
                select id from  st_rdrecord
                where (st_rdrecord.idbusitype='DB58A9E1-D6AD-4C7A-8D07-23FDDDC51D98' or st_rdrecord.idbusitype='23FBABAD-1697-41AB-9FAC-8BA86B38FF01')
                and  st_rdrecord.id=ST_RDRecordSourceRelation.voucherid and ( ({flag}=0 and st_rdrecord.voucherState<>'d6c5e975-900d-40d3-aef0-5d189d230fb1') or ({flag}=1)))");
                // Missing or empty backVoucherState becomes flag 1, so no state exclusion applies
                // to the stock header.
                sql.Replace("{flag}", String.IsNullOrEmpty(backVoucherState) ? "1" : backVoucherState);
                return sql.ToString();
            }

            string voucherci = "";
            StringBuilder orderCondition = new StringBuilder();
            voucherci = parameters["voucherID"];
            if (!string.IsNullOrEmpty(voucherci))
            {
                orderCondition.Append(@" ST_RDRecordSourceRelation.sourceVoucherId in(
                select sourceVoucherId  from ST_RDRecordSourceRelation  F  where F.voucherid='" + EscapeSqlLiteral(voucherci) + "')");
            }

            StringBuilder fromSql = new StringBuilder();
            // rddirectionflag=0 here, the opposite of the receive method's list query, so the same
            // relation table returns a disjoint set of records.
            fromSql.Append(@"
                select  ST_RDRecordSourceRelation.idRDRecorddetaildto
                from ST_RDRecordSourceRelation
                inner join   sa_saleorder_b on ST_RDRecordSourceRelation.sourcevoucherdetailid=sa_saleorder_b.id
                inner join  ST_RDRecord on ST_RDRecord.id=ST_RDRecordSourceRelation.voucherid and rddirectionflag=0
                left join sa_saleorder  on sa_saleorder_b.idSaleorderDTO=sa_saleorder.id 
                ");

            sql.Append(fromSql.ToString() + whereSql.ToString());
            sql.AppendLine(AppendLaborCostInventoryWhere(sqlContext));
            if (!string.IsNullOrEmpty(voucherci))
            {
                if (!isDetail)
                {
                    sql.Append(" and " + orderCondition.ToString());
                }
            }
            string auditFliter = " ";
            // The flag is consumed and reset, and the query is nested inside a voucherstate check
            // on the ST_RDRecord header.
            if (IsCludeAudit)
            {
                IsCludeAudit = false;
                auditFliter = @" and  ST_RDRecordSourceRelation.idRDRecorddetaildto in (select  Detail.id  from  ST_RDRecord_b  Detail , ST_RDRecord  A  where Detail.idrdrecorddto=A.id 
                        and A.voucherstate ='CB61249F-8222-44E0-B177-61FBC108AB61' and Detail.id in
                        (" + sql + "))";
            }
            return sql.ToString() + auditFliter;
        }
        /// <summary>
        /// 关联采购请购单
        /// </summary>
        /// <param name="c">报表查询上下文</param>
        /// <param name="sqlContext">报表sql上下文</param>
        /// <returns></returns>
        public static string GetAssociatePuchaseRequisitionDetailIds(ReportQueryContext c, ReportSqlContext sqlContext, bool isDetail)
        {
            StringBuilder sql = new StringBuilder();
            NameValueCollection parameters = HttpUtility.ParseQueryString(c.UrlString);
            // The requisition method shares the setup, but it handles voucher state differently in
            // detail mode.
            whereSql = ReportSqlBuilder.GetWhereSql(sqlContext);

            if (sqlContext.ReportSearchType == ReportSearchType.AdvanceSearch)
            {
                SearchPlanInfo tmpPlan1 = TReportControler.GetSearchSolutionFromName(currentReportName, sqlContext.UserID);
                backVoucherState = tmpPlan1.SearchPlanItems["bincludeunaudit"] == null ? "0" : tmpPlan1.SearchPlanItems["bincludeunaudit"].BeginValue;
            }
            else
            {
                SearchPlanInfo tmpPlan2 = TReportControler.GetSimpleSearchSolutionFromName(currentReportName, sqlContext.UserID);
                backVoucherState = tmpPlan2.SearchPlanItems["bincludeunaudit"] == null ? "0" : tmpPlan2.SearchPlanItems["bincludeunaudit"].BeginValue;
            }

            if (String.IsNullOrEmpty(backVoucherState) || backVoucherState == "1")
            {
                IsCludeAudit = false;
            }
            else
            {
                IsCludeAudit = true;
            }

            if (isDetail)
            {
                string voucherDetailId = parameters["voucherDetailID"];
                if (string.IsNullOrEmpty(voucherDetailId))
                {
                    voucherDetailId = "00000000-0000-0000-0000-000000000000";
                }
                // Detail mode has no {flag} exists clause here. Voucher state is handled only
                // through the audit filter that follows.
                sql.Append("select idPurchaseRequisitionDetailDTO  from Pu_PurchaseRequisition_SourceRelation  where sourceVoucherDetailId in ('" + EscapeSqlLiteral(voucherDetailId) + "')");
                string detailAuditFliter = " ";
                // The audit filter is applied in detail mode as well, and the nested query is just
                // the single-line select above. Trace: flag "0" keeps requisition details whose
                // header has the fixed state, while "1" returns every linked detail.
                if (IsCludeAudit)
                {
                    IsCludeAudit = false;
                    detailAuditFliter = @" and  Pu_PurchaseRequisition_SourceRelation.idPurchaseRequisitiondetaildto in (select  Detail.id  from  PU_PurchaseRequisition_b  Detail , PU_PurchaseRequisition  A  where Detail.idPurchaseRequisitiondto=A.id 
                        and A.voucherstate ='CB61249F-8222-44E0-B177-61FBC108AB61' and Detail.id in
                        (" + sql + "))";
                }
                
                return sql.ToString() + detailAuditFliter;
            }

            string voucherci = "";
            StringBuilder orderCondition = new StringBuilder();
            voucherci = parameters["voucherID"];
            if (!string.IsNullOrEmpty(voucherci))
            {
                orderCondition.Append(@" Pu_PurchaseRequisition_SourceRelation.sourceVoucherId in(
                select sourceVoucherId  from Pu_PurchaseRequisition_SourceRelation  F  where F.voucherid='" + EscapeSqlLiteral(voucherci) + "')");
            }

            StringBuilder fromSql = new StringBuilder();
            // The inner join to Pu_PurchaseRequisition drops relation rows whose header no longer
            // exists, before the where text is applied.
            fromSql.Append(@"
                select  Pu_PurchaseRequisition_SourceRelation.idPurchaseRequisitiondetaildto
                from Pu_PurchaseRequisition_SourceRelation
                inner join   sa_saleorder_b on Pu_PurchaseRequisition_SourceRelation.sourcevoucherdetailid=sa_saleorder_b.id
                inner join  Pu_PurchaseRequisition on Pu_PurchaseRequisition.id=Pu_PurchaseRequisition_SourceRelation.voucherid    
                left join sa_saleorder  on sa_saleorder_b.idSaleorderDTO=sa_saleorder.id 
                ");

            sql.Append(fromSql.ToString() + whereSql.ToString());
            sql.AppendLine(AppendLaborCostInventoryWhere(sqlContext));
            if (!string.IsNullOrEmpty(voucherci))
            {
                if (!isDetail)
                {
                    sql.Append(" and " + orderCondition.ToString());
                }
            }
            string auditFliter = " ";
            // Only the list query reaches this point; the detail branch has already returned with
            // its own filter.
            if (IsCludeAudit)
            {
                IsCludeAudit = false;
                auditFliter = @" and  Pu_PurchaseRequisition_SourceRelation.idPurchaseRequisitiondetaildto in (select  Detail.id  from  PU_PurchaseRequisition_b  Detail , PU_PurchaseRequisition  A  where Detail.idPurchaseRequisitiondto=A.id 
                        and A.voucherstate ='CB61249F-8222-44E0-B177-61FBC108AB61' and Detail.id in
                        (" + sql + "))";
            }
            return sql.ToString() + auditFliter;
        }

        /// <summary>
        /// 关联生产订单
        /// </summary>
        /// <param name="c">报表查询上下文</param>
        /// <param name="sqlContext">报表sql上下文</param>
        /// <returns></returns>
        public static string GetAssociateManufactureOrderDetailIds(ReportQueryContext c, ReportSqlContext sqlContext, bool isDetail, string strFromField)
        {
            StringBuilder sql = new StringBuilder();
            NameValueCollection parameters = HttpUtility.ParseQueryString(c.UrlString);
            // The manufacture method follows the requisition pattern: detail mode uses the audit
            // filter instead of a {flag} clause.
            whereSql = ReportSqlBuilder.GetWhereSql(sqlContext);

            if (sqlContext.ReportSearchType == ReportSearchType.AdvanceSearch)
            {
                SearchPlanInfo tmpPlan1 = TReportControler.GetSearchSolutionFromName(currentReportName, sqlContext.UserID);
                backVoucherState = tmpPlan1.SearchPlanItems["bincludeunaudit"] == null ? "0" : tmpPlan1.SearchPlanItems["bincludeunaudit"].BeginValue;
            }
            else
            {
                SearchPlanInfo tmpPlan2 = TReportControler.GetSimpleSearchSolutionFromName(currentReportName, sqlContext.UserID);
                backVoucherState = tmpPlan2.SearchPlanItems["bincludeunaudit"] == null ? "0" : tmpPlan2.SearchPlanItems["bincludeunaudit"].BeginValue;
            }

            if (String.IsNullOrEmpty(backVoucherState) || backVoucherState == "1")
            {
                IsCludeAudit = false;
            }
            else
            {
                IsCludeAudit = true;
            }

            if (isDetail)
            {
                string voucherDetailId = parameters["voucherDetailID"];
                if (string.IsNullOrEmpty(voucherDetailId))
                {
                    voucherDetailId = "00000000-0000-0000-0000-000000000000";
                }
                // Selects manufacture order detail ids linked through the relation table to the
                // one sales order line.
                sql.Append("select idManufactureOrderDetailDTO  from MP_ManufactureOrder_SourceRelation  where sourceVoucherDetailId in ('" + EscapeSqlLiteral(voucherDetailId) + "')");
                string detailAuditFliter = " ";
                // If the flag is true, the detail id list is limited to those whose
                // MP_ManufactureOrder header has the fixed voucherstate, and the flag is reset.
                if (IsCludeAudit)
                {
                    IsCludeAudit = false;
                    detailAuditFliter = @" and  MP_ManufactureOrder_SourceRelation.idManufactureOrderDetailDTO in (select  Detail.id  from  MP_ManufactureOrder_b  Detail , MP_ManufactureOrder  A  where Detail.idManufactureOrderDTO=A.id 
                        and A.voucherstate ='CB61249F-8222-44E0-B177-61FBC108AB61' and Detail.id in
                        (" + sql + "))";
                }
                
                return sql.ToString() + detailAuditFliter;
            }

            string voucherci = "";
            StringBuilder orderCondition = new StringBuilder();
            voucherci = parameters["voucherID"];
            if (!string.IsNullOrEmpty(voucherci))
            {
                orderCondition.Append(@" MP_ManufactureOrder_SourceRelation.sourceVoucherId in(
                select sourceVoucherId  from MP_ManufactureOrder_SourceRelation  F  where F.voucherid='" + EscapeSqlLiteral(voucherci) + "')");
            }

            StringBuilder fromSql = new StringBuilder();
            // The inner joins to sa_saleorder_b and MP_ManufactureOrder require both the source
            // line and the header to exist.
            fromSql.Append(@"
                select  MP_ManufactureOrder_SourceRelation.idManufactureOrderDetailDTO
                from MP_ManufactureOrder_SourceRelation
                inner join   sa_saleorder_b on MP_ManufactureOrder_SourceRelation.sourcevoucherdetailid=sa_saleorder_b.id
                inner join  MP_ManufactureOrder on MP_ManufactureOrder.id=MP_ManufactureOrder_SourceRelation.voucherid    
                left join sa_saleorder  on sa_saleorder_b.idSaleorderDTO=sa_saleorder.id 
                ");

            sql.Append(fromSql.ToString() + whereSql.ToString());
            sql.AppendLine(AppendLaborCostInventoryWhere(sqlContext));
            if (!string.IsNullOrEmpty(voucherci))
            {
                if (!isDetail)
                {
                    sql.Append(" and " + orderCondition.ToString());
                }
            }
            string auditFliter = " ";
            // The same state filter is applied to the list query, nesting it in full.
            if (IsCludeAudit)
            {
                IsCludeAudit = false;
                auditFliter = @" and  MP_ManufactureOrder_SourceRelation.idManufactureOrderDetailDTO in (select  Detail.id  from  MP_ManufactureOrder_b  Detail , MP_ManufactureOrder  A  where Detail.idManufactureOrderDTO=A.id 
                        and A.voucherstate ='CB61249F-8222-44E0-B177-61FBC108AB61' and Detail.id in
                        (" + sql + "))";
            }
            return sql.ToString() + auditFliter;
        }

        /// <summary>
        /// 左连接表关联
        /// </summary>
        /// <returns></returns>
        protected Dictionary<string, Dictionary<string, string>> GetLeftTablesMapping()
        {
            // Keys are the aliases used in the report query. Each value comes from
            // ReportSqlBuilder.GetLeftTableMapping with the table text, the join keyword, the
            // parent alias, the on condition, and a "true" or "false" string.
            Dictionary<string, Dictionary<string, string>> leftTablesMapping = new Dictionary<string, Dictionary<string, string>>();

            // sa_saleorder_b is the only entry with the " from " keyword, an empty parent and
            // "true". Every other entry chains back to it through its parent alias.
            leftTablesMapping["sa_saleorder_b"] = ReportSqlBuilder.GetLeftTableMapping("sa_saleorder_b", " from ", "", "", "true");

            leftTablesMapping["sa_saleorder"] = ReportSqlBuilder.GetLeftTableMapping("sa_saleorder", " left join  ", "sa_saleorder_b", "sa_saleorder_b.idsaleorderdto=sa_saleorder.id", "false");
            // Parent chains run through other entries. For example, sa_saleorder_partner_district
            // depends on sa_saleorder_partner, which depends on sa_saleorder, which depends on
            // sa_saleorder_b.
            leftTablesMapping["sa_saleorder_voucherState"] = ReportSqlBuilder.GetLeftTableMapping("eap_enumitem ", " left join  ", "sa_saleorder", "sa_saleorder_voucherState.id=sa_saleorder.voucherState", "false");
            leftTablesMapping["sa_saleorder_currency"] = ReportSqlBuilder.GetLeftTableMapping("AA_Currency ", " left join  ", "sa_saleorder", "sa_saleorder_currency.id=sa_saleorder.idcurrency", "false");
            leftTablesMapping["sa_saleorder_partner"] = ReportSqlBuilder.GetLeftTableMapping("aa_partner ", " left join  ", "sa_saleorder", "sa_saleorder.idcustomer=sa_saleorder_partner.id", "false");
            leftTablesMapping["sa_saleorder_partner_district"] = ReportSqlBuilder.GetLeftTableMapping("aa_district ", " left join  ", "sa_saleorder_partner", "sa_saleorder_partner.iddistrict=sa_saleorder_partner_district.id", "false");
            leftTablesMapping["sa_saleorder_partnerclass"] = ReportSqlBuilder.GetLeftTableMapping("aa_partnerclass ", " left join  ", "sa_saleorder_partner", "sa_saleorder_partner.idpartnerclass=sa_saleorder_partnerclass.id", "false");
            leftTablesMapping["sa_saleorder_department"] = ReportSqlBuilder.GetLeftTableMapping("aa_department ", " left join  ", "sa_saleorder", "sa_saleorder.iddepartment=sa_saleorder_department.id", "false");
            leftTablesMapping["sa_saleorder_person"] = ReportSqlBuilder.GetLeftTableMapping("aa_person  ", " left join  ", "sa_saleorder", "sa_saleorder.idclerk=sa_saleorder_person.id", "false");
            leftTablesMapping["sa_saleorder_partner_person"] = ReportSqlBuilder.GetLeftTableMapping("aa_person  ", " left join  ", "sa_saleorder_partner", "sa_saleorder_partner.idsaleman=sa_saleorder_partner_person.id", "false");
            leftTablesMapping["sa_saleorder_partner_department"] = ReportSqlBuilder.GetLeftTableMapping("aa_department  ", " left join  ", "sa_saleorder_partner", "sa_saleorder_partner.idsaledepartment=sa_saleorder_partner_department.id", "false");

            leftTablesMapping["aa_inventory"] = ReportSqlBuilder.GetLeftTableMapping("aa_inventory", " left join  ", "sa_saleorder_b", "sa_saleorder_b.idinventory=aa_inventory.id", "false");
            leftTablesMapping["aa_inventoryclass"] = ReportSqlBuilder.GetLeftTableMapping("aa_inventoryclass", " left join  ", "aa_inventory", "aa_inventory.idinventoryclass=aa_inventoryclass.id", "false");

            // aa_unit appears under six different aliases and aa_person and aa_department under
            // two each. Keys must therefore be unique aliases, because the on conditions name the
            // alias and not the table.
            leftTablesMapping["sa_saleorder_b_unit"] = ReportSqlBuilder.GetLeftTableMapping("aa_unit ", " left join  ", "sa_saleorder_b", "sa_saleorder_b.idunit=sa_saleorder_b_unit.id", "false");
            leftTablesMapping["sa_saleorder_b_subunit"] = ReportSqlBuilder.GetLeftTableMapping("aa_unit ", " left join  ", "sa_saleorder_b", "sa_saleorder_b.idsubunit=sa_saleorder_b_subunit.id", "false");
            leftTablesMapping["sa_saleorder_b_baseunit"] = ReportSqlBuilder.GetLeftTableMapping("aa_unit ", " left join  ", "sa_saleorder_b", "sa_saleorder_b.idbaseunit=sa_saleorder_b_baseunit.id", "false");

            leftTablesMapping["saleunit"] = ReportSqlBuilder.GetLeftTableMapping("aa_unit ", " left join  ", "aa_inventory", "aa_inventory.idunitbysale = saleunit.id", "false");
            leftTablesMapping["purchaseunit"] = ReportSqlBuilder.GetLeftTableMapping("aa_unit ", " left join  ", "aa_inventory", "aa_inventory.idunitbypurchase = purchaseunit.id", "false");
            leftTablesMapping["stockunit"] = ReportSqlBuilder.GetLeftTableMapping("aa_unit ", " left join  ", "aa_inventory", "aa_inventory.idunitbystock = stockunit.id", "false");

            //采购订单
            leftTablesMapping["pu_purcahseorder_relation"] = ReportSqlBuilder.GetLeftTableMapping("(select  sum(isnull(quantity,0)) quantity,sum(isnull(subquantity,0)) subquantity,sum(isnull(basequantity,0)) basequantity,sum(isnull(quantity2,0)) quantity2,sourcevoucherdetailid ,min(cast(idPurchaseOrderDetailDTO as varchar(50))) idPurchaseOrderDetailDTO  from pu_purchaseorder_sourcerelation  where idsourcevouchertype='DD4F2C12-2BA7-4A04-9E4D-4F5D42A0C193'  and voucherid in (select id from pu_purchaseorder where 1=1 {bincludeunaudited})  group by sourcevoucherdetailid) ", " left join  ", "sa_saleorder_b", "pu_purcahseorder_relation.sourcevoucherdetailid=sa_saleorder_b.id", "false");
            //采购到货单
            leftTablesMapping["pu_purcahsearrival_relation"] = ReportSqlBuilder.GetLeftTableMapping("(select  sum(isnull(quantity,0)) quantity,sum(isnull(subquantity,0)) subquantity,sum(isnull(basequantity,0)) basequantity,sourcevoucherdetailid, min(cast(idPurchaseArrivalDetailDTO as varchar(50))) idPurchaseArrivalDetailDTO  from pu_purchaseArrival_sourcerelation  where idsourcevouchertype='DD4F2C12-2BA7-4A04-9E4D-4F5D42A0C193'  and voucherid in (select id from pu_purchaseArrival where 1=1 {bincludeunaudited})   group by sourcevoucherdetailid) ", " left join  ", "sa_saleorder_b", "pu_purcahsearrival_relation.sourcevoucherdetailid=sa_saleorder_b.id", "false");

            //销售发运单
            leftTablesMapping["sa_saledelivery_relation"] = ReportSqlBuilder.GetLeftTableMapping("(select  sum(isnull(quantity,0)) quantity,sum(isnull(subquantity,0)) subquantity,sum(isnull(basequantity,0)) basequantity,sourcevoucherdetailid,min(cast(idSaleDeliveryDetailDTO as varchar(50))) idSaleDeliveryDetailDTO  from sa_saledeliverysourcerelation  where idsourcevouchertype='DD4F2C12-2BA7-4A04-9E4D-4F5D42A0C193'  and voucherid in (select id from sa_saledelivery where 1=1 {bincludeunaudited})   group by sourcevoucherdetailid) ", " left join  ", "sa_saleorder_b", "sa_saledelivery_relation.sourcevoucherdetailid=sa_saleorder_b.id", "false");
            //采购入库单
            leftTablesMapping["st_rdrecord_relation"] = ReportSqlBuilder.GetLeftTableMapping("(select  sum(isnull(quantity,0)) quantity,sum(isnull(subquantity,0)) subquantity,sum(isnull(basequantity,0)) basequantity,sourcevoucherdetailid,min(cast(idRDRecordDetailDTO as varchar(50))) as idRDRecordDetailDTO_0  from st_rdrecordsourcerelation  where idsourcevouchertype='DD4F2C12-2BA7-4A04-9E4D-4F5D42A0C193'  and voucherid in  (select id from st_rdrecord where ( IDVoucherType='BB007F33-C0F0-4A19-8588-1E0E314D1F56' or IDVoucherType='EB475F0D-3379-4568-BB37-77877E830594')  and rddirectionflag=0 {bincludeunaudited}) group by sourcevoucherdetailid) ", " left join  ", "sa_saleorder_b", "st_rdrecord_relation.sourcevoucherdetailid=sa_saleorder_b.id", "false");
            //销售出库单
            leftTablesMapping["st_rdrecord_relation1"] = ReportSqlBuilder.GetLeftTableMapping("(select  sum(isnull(quantity,0)) quantity,sum(isnull(subquantity,0)) subquantity,sum(isnull(basequantity,0)) basequantity,sourcevoucherdetailid ,min(cast(idRDRecordDetailDTO as varchar(50)))  idRDRecordDetailDTO from st_rdrecordsourcerelation  where idsourcevouchertype='DD4F2C12-2BA7-4A04-9E4D-4F5D42A0C193'  and voucherid in  (select id from st_rdrecord where ( IDVoucherType='9A2C7C5A-A428-4669-AA40-0AA07758241B' or IDVoucherType='0CD1BD25-C2E3-4015-8044-6891F33A75CD' ) and rddirectionflag=1  {bincludeunaudited} ) group by sourcevoucherdetailid) ", " left join  ", "sa_saleorder_b", "st_rdrecord_relation1.sourcevoucherdetailid=sa_saleorder_b.id", "false");
            // A new dictionary is built on every call, so callers can change it without affecting
            // later calls.
            return leftTablesMapping;
        }


        /// <summary>
        /// 按是否属于劳务成本类存货查询
        /// </summary>
        /// <param name="sqlContext"></param>
        /// <returns></returns>
        public static string AppendLaborCostInventoryWhere(ReportSqlContext sqlContext)
        {
            string strSql = " ";
            // The labor-cost choice is read from sqlContext.SearchPlanItems, not from the saved
            // plan. A missing item counts as "01".
            string sIsCludeLaborCostInventory = (sqlContext.SearchPlanItems["IsLaborCost"] == null ? "01" : sqlContext.SearchPlanItems["IsLaborCost"].BeginValue);
            // "01" adds no filter. "02" keeps lines whose inventory has IsLaborCost=0, and "03"
            // keeps those with IsLaborCost=1.
            if (sIsCludeLaborCostInventory == "01")
            {
                return strSql ;
            }
            else if (sIsCludeLaborCostInventory == "02")
            {
                // The exists test refers to sa_saleorder_b from the outer query, so this fragment
                // only works where that alias is in scope, as it is in every list query above.
                strSql = @" and exists(select id from AA_Inventory  temInventory where sa_saleorder_b.idinventory=temInventory.id 
and temInventory.IsLaborCost=0) ";
            }
            else if (sIsCludeLaborCostInventory == "03")
            {
                strSql = @" and exists(select id from AA_Inventory  temInventory where sa_saleorder_b.idinventory=temInventory.id 
and temInventory.IsLaborCost=1) ";
            }
            // Any value other than "01", "02" or "03" also returns a single space.
            return strSql;
        }

        private static string EscapeSqlLiteral(string value)
        {
            // Only single quotes are doubled, for example it's becomes it''s. A null value comes
            // back as null.
            return value == null ? null : value.Replace("'", "''");
        }
       
    }
}
