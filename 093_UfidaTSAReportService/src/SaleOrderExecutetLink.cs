/*
 * Builds SQL SELECT text that returns the ids of document detail rows linked to sales order detail
 * rows, for drilling down from a sales order execution report. Each public builder parses
 * voucherID from the report URL, then takes one of two paths. With isDetail it filters on that
 * single order detail id. Otherwise it appends the report's search-plan WHERE text and the
 * labor-cost filter from AppendLaborCostInventoryWhere. The quantity builders then add a sign
 * filter chosen by the field name. Every path refreshes the per-thread whereSql field from
 * ReportSqlBuilder.GetWhereSql before reading it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.BAP.BusinessApplication.Report.Util;

using Ufida.T.SCM.Base;

using System.Collections.Specialized;
using System.Web;

namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// The public builders are static and need no instance; only GetLeftTablesMapping and the two
    /// name fields belong to an instance.
    /// </summary>
    public class SaleOrderExecutetLink
    {
        /// <summary>
        /// 取得某个销售订单源单关联的发票明细ids
        /// </summary>
        /// <param name="c">c</param>
        /// <param name="sqlContext">sqlContext</param>
        /// <param name="isDetail">isDetail</param>
        /// <returns>返回发票ids</returns>
        public static System.String GetAssociateReceiveDetailIds(ReportQueryContext c, ReportSqlContext sqlContext, bool isDetail)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            // ParseQueryString returns null for a missing voucherID key, and EscapeSqlLiteral
            // passes that null through, so the concatenation renders it as an empty literal:
            // id=''.
            System.Collections.Specialized.NameValueCollection u = System.Web.HttpUtility.ParseQueryString(c.UrlString);
            whereSql = ReportSqlBuilder.GetWhereSql(sqlContext);
            // isDetail narrows the query to the one order detail row named in the URL and ignores
            // the search plan. The other branch applies the search-plan WHERE text and the
            // labor-cost filter instead.
            if (isDetail)
            {
                builder.Append(
                @"
                select SA_SaleInvoiceSourceRelation.idSaleInvoiceDetailDTO 
                from 
                SA_SaleInvoiceSourceRelation
                left join SA_SaleOrder_b SaleOrderDetailDTO on   SA_SaleInvoiceSourceRelation.sourceVoucherDetailId=SaleOrderDetailDTO.Id
                where SaleOrderDetailDTO.id='" + EscapeSqlLiteral(u["voucherID"]) + "'");
            }
            else
            {
                // The aliases SaleOrderDetailDTO and SaleOrder match the keys in
                // GetLeftTablesMapping. AppendLaborCostInventoryWhere also references
                // SaleOrderDetailDTO, so that alias must stay in the FROM clause.
                builder.Append(
                @"
                select SA_SaleInvoiceSourceRelation.idSaleInvoiceDetailDTO 
                from 
                SA_SaleInvoiceSourceRelation
                left join SA_SaleOrder_b SaleOrderDetailDTO on SA_SaleInvoiceSourceRelation.sourceVoucherDetailId=SaleOrderDetailDTO.Id
                left join SA_SaleOrder SaleOrder on SaleOrderDetailDTO.idSaleOrderDTO=SaleOrder.id");
                // The appended filters that follow all begin with "and", so they depend on this
                // text already supplying the WHERE keyword.
                builder.Append(whereSql.ToString());
                builder.Append(AppendLaborCostInventoryWhere(sqlContext));
            }
            bool IsInvoiceAccount = false;
            IsInvoiceAccount = SASqlHelper.IsInvoiceAccount();
            if (!IsInvoiceAccount)
            {
                // The swap runs after both branches have appended their text, so it rewrites every
                // occurrence, including any inside the WHERE text. For example,
                // SA_SaleInvoiceSourceRelation.idSaleInvoiceDetailDTO becomes
                // SA_SaleDeliverySourceRelation.idSaleDeliveryDetailDTO.
                builder.Replace("SA_SaleInvoiceSourceRelation", "SA_SaleDeliverySourceRelation").Replace("idSaleInvoiceDetailDTO", "idSaleDeliveryDetailDTO");
            }
            return builder.ToString();
        }
        /// <summary>
        /// 取得某个销售订单源单关联的拣货单和退货拣货单明细ids
        /// </summary>
        /// <param name="c">c</param>
        /// <param name="sqlContext">sqlContext</param>
        /// <param name="isDetail">isDetail</param>
        /// <returns>返回拣货单或退货拣货单ids</returns>
        public static System.String GetAssociateSaleDispatchDetailIds(ReportQueryContext c, ReportSqlContext sqlContext, bool isDetail, string fromField)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            System.Collections.Specialized.NameValueCollection u = System.Web.HttpUtility.ParseQueryString(c.UrlString);
            whereSql = ReportSqlBuilder.GetWhereSql(sqlContext);
            if (isDetail)
            {
                // The detail query walks from the order detail row through the record source
                // relation to ST_RDRecord. It keeps only records whose voucher type is one of two
                // fixed ids.
                builder.Append(
                @"               
                select 
                ST_RDRecordSourceRelation.idRDRecordDetailDTO
                from SA_SaleOrder_b SaleOrderDetailDTO
                left join ST_RDRecordSourceRelation on ST_RDRecordSourceRelation.sourceVoucherDetailId=SaleOrderDetailDTO.id
                left join ST_RDRecord on ST_RDRecord.id=ST_RDRecordSourceRelation.voucherId 
                where (ST_RDRecord.idvouchertype='BB007F33-C0F0-4A19-8588-1E0E314D1F56' or ST_RDRecord.idvouchertype='EB475F0D-3379-4568-BB37-77877E830594') and SaleOrderDetailDTO.id='" + EscapeSqlLiteral(u["voucherID"]) + "'");
            }
            else
            {
                // Unlike the detail branch, this SELECT carries no WHERE of its own; the
                // voucher-type filter is added by editing the WHERE text below.
                builder.Append(
                @"
                select 
                ST_RDRecordSourceRelation.idRDRecordDetailDTO
                from SA_SaleOrder_b SaleOrderDetailDTO
                left join SA_SaleOrder SaleOrder on SaleOrderDetailDTO.idSaleOrderDTO=SaleOrder.id
                left join ST_RDRecordSourceRelation on ST_RDRecordSourceRelation.sourceVoucherDetailId=SaleOrderDetailDTO.id
                left join ST_RDRecord on ST_RDRecord.id=ST_RDRecordSourceRelation.voucherId 
               ");
                // The voucher-type condition is spliced in by replacing the first and every other
                // "1=1" in the generated WHERE text. If that text has no "1=1", the restriction is
                // not added.
                whereSql = whereSql.Replace("1=1", "1=1 and(ST_RDRecord.idvouchertype='BB007F33-C0F0-4A19-8588-1E0E314D1F56' or ST_RDRecord.idvouchertype='EB475F0D-3379-4568-BB37-77877E830594')");
                builder.Append(whereSql.ToString());
                builder.Append(AppendLaborCostInventoryWhere(sqlContext));
            }
            // The sign of the relation Quantity separates the two directions. A row with Quantity
            // 5 counts for rDRecordQuantity and one with -5 for rDRecordReturnQuantity. A row with
            // 0 matches neither and appears only when no filter is added.
            if (fromField == "rDRecordQuantity")
            {
                builder.Append(" and ST_RDRecordSourceRelation.Quantity>0");
            }
            else if (fromField == "rDRecordReturnQuantity")
            {
                builder.Append(" and ST_RDRecordSourceRelation.Quantity<0");
            }
            else if (fromField == "")//合计
            {
                // An empty field name means the total column and adds no filter, which has the
                // same effect as any unrecognized name.
                builder.Append("");
            }
            return builder.ToString();
        }
        /// <summary>
        /// 取得某个销售订单源单关联的出库单和退货出库单明细ids
        /// </summary>
        /// <param name="c">c</param>
        /// <param name="sqlContext">sqlContext</param>
        /// <param name="isDetail">isDetail</param>
        /// <returns>返回出库单或退货出库单ids</returns>
        public static System.String GetAssociateSaleDeliveryDetailIds(ReportQueryContext c, ReportSqlContext sqlContext, bool isDetail, string fromField)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            System.Collections.Specialized.NameValueCollection u = System.Web.HttpUtility.ParseQueryString(c.UrlString);
            whereSql = ReportSqlBuilder.GetWhereSql(sqlContext);
            // A missing BackVoucherState search item defaults to "0", which turns the
            // voucher-state exclusion on.
            string backVoucherState = sqlContext.SearchPlanItems["BackVoucherState"] == null ? "0" : sqlContext.SearchPlanItems["BackVoucherState"].BeginValue;
            // The template uses {flag} twice, so exactly one of the two OR branches can be true
            // for a given flag.
            const string strsql = " and (({flag}=0 and F1.voucherState<>'D6C5E975-900D-40D3-AEF0-5D189D230FB1') or ({flag}=1))";
            // With flag 0 the text becomes ((0=0 and F1.voucherState<>'…') or (0=1)), which drops
            // deliveries in that state. With flag 1 it becomes ((1=0 and …) or (1=1)), which keeps
            // every row.
            string replacedstrsql = strsql.Replace("{flag}", SanitizeFlag(backVoucherState));
            if (isDetail)
            {
                builder.Append(
                @"              
                select 
                SA_SaleDeliverySourceRelation.idSaleDeliveryDetailDTO
                from SA_SaleOrder_b SaleOrderDetailDTO
                left join SA_SaleDeliverySourceRelation on SA_SaleDeliverySourceRelation.sourceVoucherDetailId=SaleOrderDetailDTO.id
                left join Sa_SaleDelivery F1 on  F1.id = SA_SaleDeliverySourceRelation.voucherid
                where SaleOrderDetailDTO.id='" + EscapeSqlLiteral(u["voucherID"]) + "'");
                // In the detail branch the state condition directly follows the explicit WHERE on
                // the order detail id. AppendLine ends it with a newline before the sign filter.
                builder.AppendLine(replacedstrsql);             
            }
            else
            {
                builder.Append(
                @"
                select 
                SA_SaleDeliverySourceRelation.idSaleDeliveryDetailDTO
                from SA_SaleOrder_b SaleOrderDetailDTO
                left join SA_SaleOrder SaleOrder on SaleOrderDetailDTO.idSaleOrderDTO=SaleOrder.id
                left join SA_SaleDeliverySourceRelation on SA_SaleDeliverySourceRelation.sourceVoucherDetailId=SaleOrderDetailDTO.id
                left join Sa_SaleDelivery F1 on  F1.id = SA_SaleDeliverySourceRelation.voucherid");
                builder.Append(whereSql.ToString());
                // The order here is WHERE text, then the state condition, then the labor-cost
                // filter, then the sign filter; all are joined with "and".
                builder.AppendLine(replacedstrsql);             
                builder.Append(AppendLaborCostInventoryWhere(sqlContext));
            }
            // Same sign rule as the record builder, but the field names are SaleQuantity and
            // SaleReturnQuantity and the filter applies to the delivery relation Quantity.
            if (fromField == "SaleQuantity")
            {
                builder.Append(" and SA_SaleDeliverySourceRelation.Quantity>0");
            }
            else if (fromField == "SaleReturnQuantity")
            {
                builder.Append(" and SA_SaleDeliverySourceRelation.Quantity<0");
            }
            else if (fromField == "")//合计
            {
                builder.Append("");
            }
            return builder.ToString();
        }
        /// <summary>
        /// 取得某个销售订单源单关联的发货单明细ids
        /// </summary>
        /// <param name="c">c</param>
        /// <param name="sqlContext">sqlContext</param>
        /// <param name="isDetail">isDetail</param>
        /// <returns>返回发货单ids</returns>
        public static System.String GetAssociateDistributionDetailIds(ReportQueryContext c, ReportSqlContext sqlContext, bool isDetail, string fromField)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            System.Collections.Specialized.NameValueCollection u = System.Web.HttpUtility.ParseQueryString(c.UrlString);
            whereSql = ReportSqlBuilder.GetWhereSql(sqlContext);
            // Same state filter as the delivery builder, except that the alias F1 now refers to
            // DI_Distribution, so the exclusion applies to the distribution header's voucherState.
            string backVoucherState = sqlContext.SearchPlanItems["BackVoucherState"] == null ? "0" : sqlContext.SearchPlanItems["BackVoucherState"].BeginValue;
            const string strsql = " and (({flag}=0 and F1.voucherState<>'D6C5E975-900D-40D3-AEF0-5D189D230FB1') or ({flag}=1))";
            string replacedstrsql = strsql.Replace("{flag}", SanitizeFlag(backVoucherState));
            if (isDetail)
            {
                builder.Append(
                @"              
                select 
                DI_DistributionSourceRelation.idDistributionDetailDTO
                from SA_SaleOrder_b SaleOrderDetailDTO
                left join DI_DistributionSourceRelation on DI_DistributionSourceRelation.sourceVoucherDetailId=SaleOrderDetailDTO.id
                left join DI_Distribution F1 on  F1.id = DI_DistributionSourceRelation.voucherid
                where SaleOrderDetailDTO.id='" + EscapeSqlLiteral(u["voucherID"]) + "'");
                builder.AppendLine(replacedstrsql);
            }
            else
            {
                builder.Append(
                @"
                select 
                DI_DistributionSourceRelation.idDistributionDetailDTO
                from SA_SaleOrder_b SaleOrderDetailDTO
                left join SA_SaleOrder SaleOrder on SaleOrderDetailDTO.idSaleOrderDTO=SaleOrder.id
                left join DI_DistributionSourceRelation on DI_DistributionSourceRelation.sourceVoucherDetailId=SaleOrderDetailDTO.id
                left join DI_Distribution F1 on  F1.id = DI_DistributionSourceRelation.voucherid");

                builder.Append(whereSql.ToString());
                builder.AppendLine(replacedstrsql);                
                builder.Append(AppendLaborCostInventoryWhere(sqlContext));
            }
            // fromField is accepted but never read, so every caller gets the unsigned set of
            // distribution detail ids.
            return builder.ToString();
        }
        /// <summary>
        /// 取得销售订单明细ids
        /// </summary>
        /// <param name="c">c</param>
        /// <param name="sqlContext">sqlContext</param>
        /// <param name="isDetail">isDetail</param>
        /// <returns>返回销售订单明细ids</returns>
        public static System.String GetAssociateSaleOrderDetailIds(ReportQueryContext c, ReportSqlContext sqlContext, bool isDetail)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            System.Collections.Specialized.NameValueCollection u = System.Web.HttpUtility.ParseQueryString(c.UrlString);
            whereSql = ReportSqlBuilder.GetWhereSql(sqlContext);
            if (isDetail)
            {
                // The detail result is a single SQL literal rather than a subquery. For example,
                // voucherID 42 yields " '42'", and an empty or missing voucherID yields " null ".
                if (string.IsNullOrEmpty(u["voucherID"]))
                {
                    builder.Append(" null ");
                }
                else
                {
                    builder.Append(" '" + EscapeSqlLiteral(u["voucherID"]) + "'");
                }
            }
            else
            {
                // The non-detail result lists the order detail ids that pass the search plan and
                // the labor-cost filter; no relation table is joined.
                builder.Append(
                @"
                select 
                SaleOrderDetailDTO.id
                from SA_SaleOrder_b SaleOrderDetailDTO
                left join SA_SaleOrder SaleOrder on SaleOrderDetailDTO.idSaleOrderDTO=SaleOrder.id ");
                builder.Append(whereSql.ToString());
                builder.Append(AppendLaborCostInventoryWhere(sqlContext));
            }
            return builder.ToString();
        }
        /// <summary>
        /// 取得源单销售订单某个字段关联的发票明细ids
        /// </summary>
        /// <param name="c">c</param>
        /// <param name="sqlContext">sqlContext</param>
        /// <param name="isDetail">isDetail</param>
        /// <returns>返回发票ids</returns>
        public static System.String GetAssociateSaleInvoiceDetailIds(ReportQueryContext c, ReportSqlContext sqlContext, bool isDetail, string fromField)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            System.Collections.Specialized.NameValueCollection u = System.Web.HttpUtility.ParseQueryString(c.UrlString);
            whereSql = ReportSqlBuilder.GetWhereSql(sqlContext);
            if (isDetail)
            {
                builder.Append(
                @"              
                select 
                SA_SaleInvoiceSourceRelation.idSaleInvoiceDetailDTO
                from SA_SaleOrder_b SaleOrderDetailDTO
                left join SA_SaleInvoiceSourceRelation on SA_SaleInvoiceSourceRelation.sourceVoucherDetailId=SaleOrderDetailDTO.id
                where SaleOrderDetailDTO.id='" + EscapeSqlLiteral(u["voucherID"]) + "'");
            }
            else
            {
                builder.Append(
                @"
                select 
                SA_SaleInvoiceSourceRelation.idSaleInvoiceDetailDTO
                from SA_SaleOrder_b SaleOrderDetailDTO
                left join SA_SaleOrder SaleOrder on SaleOrderDetailDTO.idSaleOrderDTO=SaleOrder.id
                left join SA_SaleInvoiceSourceRelation on SA_SaleInvoiceSourceRelation.sourceVoucherDetailId=SaleOrderDetailDTO.id
                 ");
                builder.Append(whereSql.ToString());
                builder.Append(AppendLaborCostInventoryWhere(sqlContext));
            }
            // Here saleInvoiceBaseQuantity and the empty total name both add nothing. Only
            // SaleReturnQuantity narrows the result, to rows with negative invoice relation
            // Quantity. No positive-only case exists.
            if (fromField == "saleInvoiceBaseQuantity")
            {
                builder.Append("");
            }
            else if (fromField == "SaleReturnQuantity")
            {
                builder.Append(" and SA_SaleInvoiceSourceRelation.Quantity<0");
            }
            else if (fromField == "")//合计
            {
                builder.Append("");
            }
            return builder.ToString();
        }
        /// <summary>
        /// 取得某个销售订单源单关联的工单明细ids
        /// </summary>
        /// <param name="c">c</param>
        /// <param name="sqlContext">sqlContext</param>
        /// <param name="isDetail">isDetail</param>
        /// <returns>返回工单ids</returns>
        public static System.String GetAssociateManufactureOrderDetailIds(ReportQueryContext c, ReportSqlContext sqlContext, bool isDetail, string strFromField)
        {
            System.Text.StringBuilder builder = new System.Text.StringBuilder();
            System.Collections.Specialized.NameValueCollection u = System.Web.HttpUtility.ParseQueryString(c.UrlString);
            whereSql = ReportSqlBuilder.GetWhereSql(sqlContext);
            if (isDetail)
            {
                builder.Append(
                @"              
                select 
                MP_ManufactureOrder_SourceRelation.idManufactureOrderDetailDTO
                from SA_SaleOrder_b SaleOrderDetailDTO
                left join MP_ManufactureOrder_SourceRelation on MP_ManufactureOrder_SourceRelation.sourceVoucherDetailId=SaleOrderDetailDTO.id
                where SaleOrderDetailDTO.id='" + EscapeSqlLiteral(u["voucherID"]) + "'");
            }
            else
            {
                builder.Append(
                @"
                select 
                MP_ManufactureOrder_SourceRelation.idManufactureOrderDetailDTO
                from SA_SaleOrder_b SaleOrderDetailDTO
                left join SA_SaleOrder SaleOrder on SaleOrderDetailDTO.idSaleOrderDTO=SaleOrder.id
                left join MP_ManufactureOrder_SourceRelation on MP_ManufactureOrder_SourceRelation.sourceVoucherDetailId=SaleOrderDetailDTO.id ");
                builder.Append(whereSql.ToString());
                builder.Append(AppendLaborCostInventoryWhere(sqlContext));
            }
            // strFromField is accepted but never read, so the manufacture-order ids carry no sign
            // filter.
            return builder.ToString();
        }

        /// <summary>
        /// Maps each table alias to a join definition: the physical table, the join keyword, the
        /// alias it hangs off and the ON condition. Only the SA_SaleOrder_b root uses "from", has
        /// no parent and passes "True". Every other entry is a left join whose condition names both
        /// its own alias and its parent's.
        /// </summary>
        protected Dictionary<string, Dictionary<string, string>> GetLeftTablesMapping()
        {
            Dictionary<string, Dictionary<string, string>> dic = new Dictionary<string, Dictionary<string, string>>();

            #region 处理左连表
            dic["SaleOrderDetailDTO"] = ReportSqlBuilder.GetLeftTableMapping("SA_SaleOrder_b", "from", "", "", "True");
            dic["SaleOrder"] = ReportSqlBuilder.GetLeftTableMapping("SA_SaleOrder ", "left join", "SaleOrderDetailDTO", "SaleOrderDetailDTO.idSaleOrderDTO=SaleOrder.id", "False");
            dic["SaleOrder_VoucherState"] = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", "left join", "SaleOrder", "SaleOrder.voucherState=SaleOrder_VoucherState.id", "False");
            dic["SaleOrder_Customer"] = ReportSqlBuilder.GetLeftTableMapping("AA_Partner ", "left join", "SaleOrder", "SaleOrder.idcustomer=SaleOrder_Customer.id", "False");
            dic["SaleOrder_Customer_PartnerClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", "left join", "SaleOrder_Customer", "SaleOrder_Customer.idpartnerclass=SaleOrder_Customer_PartnerClass.id", "False");
            dic["SaleOrder_Customer_District"] = ReportSqlBuilder.GetLeftTableMapping("AA_District ", "left join", "SaleOrder_Customer", "SaleOrder_Customer.iddistrict=SaleOrder_Customer_District.id", "False");
            dic["SaleOrder_Department"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department ", "left join", "SaleOrder", "SaleOrder.iddepartment=SaleOrder_Department.id", "False");
            dic["SaleOrder_Clerk"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person ", "left join", "SaleOrder", "SaleOrder.idclerk=SaleOrder_Clerk.id", "False");
            // AA_Person and AA_Department each appear twice under different aliases, once through
            // the order and once through the customer. Keys must therefore stay unique even when
            // the table repeats.
            dic["SaleOrder_Customer_SaleMan"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person ", "left join", "SaleOrder_Customer", "SaleOrder_Customer.idsaleman=SaleOrder_Customer_SaleMan.id", "False");
            dic["SaleOrder_Customer_SaleDepartment"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department ", "left join", "SaleOrder_Customer", "SaleOrder_Customer.idsaledepartment=SaleOrder_Customer_SaleDepartment.id", "False");
            dic["SaleOrder_Currency"] = ReportSqlBuilder.GetLeftTableMapping("AA_Currency ", "left join", "SaleOrder", "SaleOrder.idcurrency=SaleOrder_Currency.id", "False");
            dic["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory ", "left join", "SaleOrderDetailDTO", "SaleOrderDetailDTO.idinventory=Inventory.id", "False");
            dic["Inventory_InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass ", "left join", "Inventory", "Inventory.idinventoryclass=Inventory_InventoryClass.id", "False");
            // Unit, SubUnit and BaseUnit all map to AA_Unit, each joined on a different unit
            // column of the order detail.
            dic["Unit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", "left join", "SaleOrderDetailDTO", "SaleOrderDetailDTO.idunit=Unit.id", "False");
            dic["SubUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", "left join", "SaleOrderDetailDTO", "SaleOrderDetailDTO.idsubunit=SubUnit.id", "False");
            dic["BaseUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", "left join", "SaleOrderDetailDTO", "SaleOrderDetailDTO.idbaseunit=BaseUnit.id", "False");
            #endregion
            return dic;
        }
        /// <summary>
        /// Returns an extra condition that limits order detail rows by their inventory's
        /// IsLaborCost flag. It always starts with "and" or is blank, so callers append it after
        /// existing WHERE text.
        /// </summary>
        public static string AppendLaborCostInventoryWhere(ReportSqlContext sqlContext)
        {
            string strLaborCostInventory = " ";
            // A missing IsLaborCost item is treated as "01", meaning no filter. Any value other
            // than "01", "02" or "03" also returns the single space.
            string isLaborCostFilterData = sqlContext.SearchPlanItems["IsLaborCost"] == null ? "01" : sqlContext.SearchPlanItems["IsLaborCost"].BeginValue;
            if (isLaborCostFilterData == "01")
            {
                return strLaborCostInventory;
            }
            else if (isLaborCostFilterData == "02")//实体存货
            {
                // A correlated EXISTS against AA_Inventory keeps only rows whose inventory has
                // IsLaborCost=0. It relies on the outer query exposing the alias
                // SaleOrderDetailDTO.
                strLaborCostInventory = " and exists(select id from AA_Inventory  temInventory where SaleOrderDetailDTO.idinventory=temInventory.id \r\nand temInventory.IsLaborCost=0) ";
            }
            else if (isLaborCostFilterData == "03")//劳务费用
            {
                // The same EXISTS check with IsLaborCost=1 keeps only rows whose inventory has
                // IsLaborCost=1.
                strLaborCostInventory = " and exists(select id from AA_Inventory  temInventory where SaleOrderDetailDTO.idinventory=temInventory.id \r\nand temInventory.IsLaborCost=1) ";
            }
            return strLaborCostInventory;
        }

        private static string EscapeSqlLiteral(string value)
        {
            // Doubles each single quote so the value stays inside its quoted SQL literal; for
            // example, a'b becomes a''b. Null is returned unchanged.
            return value == null ? null : value.Replace("'", "''");
        }

        private static string SanitizeFlag(string flag)
        {
            // Only the exact string "1" passes through. Null, empty or any other text becomes "0",
            // so the {flag} placeholder always receives a bare digit.
            return flag == "1" ? "1" : "0";
        }

        public string currentReportName = "SA_SaleOrderExecuteRpt";
        public string currentSearchName = "SA_SaleOrderExecuteRpt";

        /// <summary>
        /// This is a static field with a separate copy per thread. Each public method reassigns it from
        /// GetWhereSql before reading it, and that reassignment is what keeps a previous call's
        /// text out of the current one.
        /// </summary>
        [ThreadStatic]
        public static string whereSql = string.Empty;
    }
}
