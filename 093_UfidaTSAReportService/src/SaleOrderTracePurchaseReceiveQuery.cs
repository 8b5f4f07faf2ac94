/*
 * Builds sale-order trace rows for purchase receipts from two SQL queries whose results are
 * concatenated. One query reads receipt vouchers dated on or after the system in-use date. The
 * other reads OrigPurchaseReceive vouchers dated before it. Both use the same three-way UNION in
 * FindDetailTable. Each query method overwrites the shared menuCode and voucherType fields before
 * building its filter, so the two calls must run one after the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Ufida.T.SA.DTO;
using Ufida.T.SA.BE.Report.DA;
using Ufida.T.SA.Interface;
using Ufida.T.ST.Interface;

namespace Ufida.T.SA.Report.Service
{
    public class SaleOrderTracePurchaseReceiveQuery:SaleOrderTracePurchaseQuery
    {
        /// <summary>
        /// Formatted as a sortable text timestamp so it can be embedded as a quoted literal in the
        /// VoucherDate comparisons; every read calls the sale option service again.
        /// </summary>
        private string SystemInuseDate {
            get{
                return saleOptionService.GetSystemInuseDate().ToString("yyyy-MM-dd HH:mm:ss");
            }
        }
        IPurchaseReceive purchaseReceive = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IPurchaseReceive)) as IPurchaseReceive;
        ISaleOptionService saleOptionService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(ISaleOptionService)) as ISaleOptionService;
        /// <summary>
        /// The role names must match the [RDRecord] and [RDRecordDetailDTO] aliases in
        /// FindDetailTable's join text, because filters built from headerRoleName refer to those
        /// aliases.
        /// </summary>
        public SaleOrderTracePurchaseReceiveQuery()
        {
            this.headerRoleName = "RDRecord";
            this.detailDTOName = "RDRecordDetailDTO";
            this.customerRoleName = "Partner";
            this.origTaxAmountName = "Amount";
        }
        /// <summary>
        /// The earlier-voucher table is the target, so the result keeps its schema and its rows
        /// come first. The in-use-period rows are then copied in by column name.
        /// </summary>
        public override DataTable Query(Dictionary<string, object> queryParameters)
        {
            DataTable dt = QueryPurchaseReceive(queryParameters);
            DataTable orig = QueryOrigPurchaseReceive(queryParameters);
            for (int i = 0; i < dt.Rows.Count; i++)
            {
                orig.ImportRow(dt.Rows[i]);
            }
            return orig;
        }

        private DataTable QueryPurchaseReceive(Dictionary<string, object> queryParameters)
        {
            // These are instance fields shared with QueryOrigPurchaseReceive, which sets its own
            // values when Query calls it next.
            menuCode = "ST1001";
            voucherType = VoucherType.PurchaseReceive.Name;
            List<string> whereItems = new List<string>();
            string saleOrderInPUSql = base.GetSaleOrderInWhereStringForPu(queryParameters);
            whereItems.Add(saleOrderInPUSql);
            //这个是通过直接查套上传系统启用期后的迁移单
            string receiveInUF = headerRoleName + ".idVoucherType='" + VoucherType.PurchaseReceive.ID + "'" +
            " and " + headerRoleName + ".VoucherDate>='" + this.SystemInuseDate + "'";
            // The >= here and the < in QueryOrigPurchaseReceive split on the same timestamp. A
            // voucher dated exactly at that moment is returned only by this query, so no voucher
            // appears in both.
            whereItems.Add(receiveInUF);
            //查询条件加入已录入未审核状态过滤条件
            string unAuditStatus = base.GetUnAuditWhereString(VoucherType.PurchaseReceive, headerRoleName, queryParameters);
            if (!string.IsNullOrEmpty(unAuditStatus))
            {
                whereItems.Add(unAuditStatus);
            }
            // The voucher-type clause is always present, so whereOql is never empty here and
            // FindDetailTable always builds all three selects.
            string whereOql = string.Join(" AND ", whereItems.ToArray());
            StringBuilder selectField = new StringBuilder();
            selectField.Append(this.GetSelectFields());
            selectField.Append(",0.00 as CancelOrigAmount");
            selectField.Append(",0.00 as NotCancelOrigAmount");
            return FindDetailTable(selectField.ToString(), whereOql);
        }

        private DataTable QueryOrigPurchaseReceive(Dictionary<string, object> queryParameters)
        {
            menuCode = "SYS0931";
            voucherType = VoucherType.OrigPurchaseReceive.Name;
            List<string> whereItems = new List<string>();
            string saleOrderInPUSql = base.GetSaleOrderInWhereStringForPu(queryParameters);
            whereItems.Add(saleOrderInPUSql);
            //这个是通过直接查套上传系统启用期前的迁移单
            string receiveInUF = headerRoleName + ".idVoucherType='" + VoucherType.OrigPurchaseReceive.ID + "'" +
            " and " + headerRoleName + ".VoucherDate<'" + this.SystemInuseDate + "'";
            whereItems.Add(receiveInUF);

            //查询条件加入已录入未审核状态过滤条件
            string unAuditStatus = base.GetUnAuditWhereString(VoucherType.OrigPurchaseReceive, headerRoleName, queryParameters);
            if (!string.IsNullOrEmpty(unAuditStatus))
            {
                whereItems.Add(unAuditStatus);
            }
            string whereOql = string.Join(" AND ", whereItems.ToArray());
            StringBuilder selectField = new StringBuilder();
            selectField.Append(this.GetSelectFields());
            // This method supplies NULL where the in-use query supplies 0.00 for the same column
            // names; Query returns this table's schema.
            selectField.Append(",NULL as OrigAllowances");
            selectField.Append(",NULL as CancelOrigAmount");
            selectField.Append(",NULL as NotCancelOrigAmount");
            return FindDetailTable(selectField.ToString(), whereOql);
        }

        /// <summary>
        /// Unions three selects that share the caller's field list and filter. The first two go
        /// through the trace table and the source-relation table, both aliased [Trace]; the third
        /// reads receipt detail rows directly. UNION drops rows repeated across the three, so the
        /// append order does not change the set returned.
        /// </summary>
        private DataTable FindDetailTable(string selectFields, string whereOql)
        {
            string unionTraceTable = "[ST_RDRecord_Trace] ";
            string unionSourceTable = "[ST_RDRecordSourceRelation] ";
            string unionDetailTable = "[ST_RDRecord_B] ";
            string tradeDetailJoinAndRelation =
            @"[Trace]
                           LEFT OUTER JOIN [ST_RDRecord_b] [RDRecordDetailDTO] on [RDRecordDetailDTO].id=[Trace].idRDRecordDetailDTO
                           LEFT OUTER JOIN [ST_RDRecord] [RDRecord] on [RDRecord].id = [RDRecordDetailDTO].idRDRecordDTO
                           LEFT OUTER JOIN [AA_Partner] [RDRecord.Partner] on [RDRecord.Partner].id = [RDRecord].idpartner
                           LEFT OUTER JOIN [AA_Inventory] [Inventory] on [Inventory].id = [RDRecordDetailDTO].idinventory
                           LEFT OUTER JOIN [AA_Unit] [BaseUnit] on [BaseUnit].id = [RDRecordDetailDTO].idbaseunit
                           LEFT OUTER JOIN  [AA_MarketingOrgan] [RDRecord.MarketingOrgan] on [RDRecord.MarketingOrgan].id =[RDRecord].idmarketingOrgan
                           LEFT OUTER JOIN  [eap_EnumItem] [RDRecord.Partner.CustomerType] on [RDRecord.Partner.CustomerType].id =[RDRecord.Partner].CustomerType ";

            string tradeDetailJoin =
             @"[RDRecordDetailDTO]
                           LEFT OUTER JOIN [ST_RDRecord] [RDRecord] on [RDRecord].id = [RDRecordDetailDTO].idRDRecordDTO
                           LEFT OUTER JOIN [AA_Partner] [RDRecord.Partner] on [RDRecord.Partner].id = [RDRecord].idpartner
                           LEFT OUTER JOIN [AA_Inventory] [Inventory] on [Inventory].id = [RDRecordDetailDTO].idinventory
                           LEFT OUTER JOIN [AA_Unit] [BaseUnit] on [BaseUnit].id = [RDRecordDetailDTO].idbaseunit 
                           LEFT OUTER JOIN  [AA_MarketingOrgan] [RDRecord.MarketingOrgan] on [RDRecord.MarketingOrgan].id =[RDRecord].idmarketingOrgan
                           LEFT OUTER JOIN  [eap_EnumItem] [RDRecord.Partner.CustomerType] on [RDRecord.Partner.CustomerType].id =[RDRecord.Partner].CustomerType ";

            string firstSql = "select distinct " + selectFields + " from " + unionTraceTable + tradeDetailJoinAndRelation;
            string secondSql = " union select distinct " + selectFields + " from " + unionSourceTable + tradeDetailJoinAndRelation;
            string thirditemSql = " union   select distinct " + selectFields + " from " + unionDetailTable + tradeDetailJoin;
            // With an empty filter only the trace-table select would run, because the two union
            // parts are appended only inside this branch.
            if (whereOql != string.Empty)
            {
                firstSql = firstSql + " where " + whereOql;
                secondSql = secondSql + " where " + whereOql;
                // The direct detail select has no [Trace] alias, so the sale-order link is
                // redirected to the detail row's own SaleOrderDetailId; every other condition is
                // reused unchanged.
                thirditemSql = thirditemSql + " where " + whereOql.Replace("[Trace].SourceVoucherDetailId", "RDRecordDetailDTO.SaleOrderDetailId");
                firstSql += thirditemSql;
                firstSql += secondSql;
            }
            var dbsession = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            return dbsession.findDataTable(firstSql);
        }
    }
}
