/*
 * Returns sale-out rows traced to the selected sale orders by running two queries and merging
 * them. One covers sale-outs dated on or after the system start-of-use date; the other covers
 * opening sale-outs dated before it. Each query sets the shared voucherType and menuCode fields,
 * builds its WHERE pieces and select list, and calls FindDetailTable. FindDetailTable unions three
 * lookups: the source-relation table, the trace table and the detail table's own sale-order-detail
 * link. The constructor sets the inherited role names, headerRoleName among them, which the WHERE
 * text here uses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.SA.DTO;
using System.Data;
using Ufida.T.EAP.Aop;
using Ufida.T.ST.Interface;
using Ufida.T.ST.DTO;
using Ufida.T.SA.Interface;
using Ufida.T.SA.Report.Interface;
using Ufida.T.EAP.Dal;
using System.Text;
using Ufida.T.BAP.Singles;
using Ufida.T.BAP.Singles.DefaultSingle;
using Ufida.T.EAP.Domains;
using System.Globalization;

namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// 销售订单追踪销售出库查询
    /// </summary>
    public class SaleOrderTraceSaleOutQuery : SaleOrderTraceSaleQuery
    {
        /// <summary>
        /// Formatted with the invariant culture as "yyyy-MM-dd HH:mm:ss", so the literal compared
        /// with VoucherDate has the same shape whatever the server's regional settings. The service
        /// is asked again on every read.
        /// </summary>
        private string SystemInuseDate
        {
            get
            {
                return saleOptionService.GetSystemInuseDate().ToString("yyyy-MM-dd HH:mm:ss", DateTimeFormatInfo.InvariantInfo);
            }
        }


        ISaleDispatch saleOutService = ServiceFactory.getService(typeof(ISaleDispatch)) as ISaleDispatch;
        /// <summary>
        /// Resolved once per instance; a failed lookup leaves null because of the as cast, and
        /// SystemInuseDate would then throw on first use.
        /// </summary>
        private ISaleOptionService saleOptionService = ServiceFactory.getService(typeof(ISaleOptionService)) as ISaleOptionService;

        public SaleOrderTraceSaleOutQuery()
        {
            headerRoleName = "RDRecord";
            detailDTOName = "RDRecordDetailDTO";
            customerRoleName = "Partner";
            origTaxAmountName = "Amount";
        }

        /// <summary>
        /// Opening rows come first and current sale-out rows are appended after them. ImportRow
        /// copies values by column name, so columns the opening table lacks are dropped from the
        /// appended rows.
        /// </summary>
        public override DataTable Query(Dictionary<string, object> queryParameters)
        {
            DataTable saleOut = QuerySaleOut(queryParameters);
            DataTable origSaleOut = QueryOrigSaleOut(queryParameters);
            // 合并datatable
            for (int i = 0; i < saleOut.Rows.Count; i++)
            {
                origSaleOut.ImportRow(saleOut.Rows[i]);
            }
            return origSaleOut;
        }

        private DataTable QuerySaleOut(Dictionary<string, object> queryParameters)
        {
            // voucherType and menuCode are shared instance fields: they are set before
            // GetSelectFields and the placeholder replacement run. Each of the two queries
            // overwrites the other's values.
            voucherType = VoucherType.SaleOut.Name;
            menuCode = "ST1021";
            List<string> whereClauses = new List<string>();
            // 销售订单相关条件过滤
            string saleOrderInWhereString = GetSaleOrderInWhereString(queryParameters);
            whereClauses.Add(saleOrderInWhereString);
            // 销售出库
            string specialWhere = headerRoleName + ".idVoucherType='" + VoucherType.SaleOut.ID + "' and " + headerRoleName + ".VoucherDate>='" + SystemInuseDate + "'";
            whereClauses.Add(specialWhere);
            // 获取未审核的单据条件（单据状态,日期范围）
            string unAuditWhereString = GetUnAuditWhereString(VoucherType.SaleOut, headerRoleName, queryParameters);
            if (!string.IsNullOrEmpty(unAuditWhereString))
            {
                whereClauses.Add(unAuditWhereString);
            }

            // 自定义查询字段列表
            string queryFields = GetSelectFields();
            // Sale-outs carry no allowance or settlement figures, so these columns are fixed at
            // zero. IdCustomer comes from the header partner and IdInventory from the detail line.
            queryFields += ",0.00 as OrigAllowances,0.00 as CancelOrigAmount,0.00 as NotCancelOrigAmount ";
            queryFields += ",RDRecord.idpartner as IdCustomer,RDRecordDetailDTO.IdInventory as IdInventory ";
            String whereOql = String.Join(" AND ", whereClauses.ToArray());
            // Swaps the quoted placeholder '{strRDRecord}' in the select list for the voucher type
            // name, so each query labels its rows with its own type.
            queryFields = queryFields.Replace("'{strRDRecord}'", "'" + voucherType + "'");
            return FindDetailTable(queryFields, whereOql);
        }

        private DataTable QueryOrigSaleOut(Dictionary<string, object> queryParameters)
        {
            voucherType = VoucherType.OrigSaleOut.Name;
            menuCode = "SYS0932";
            List<string> whereClauses = new List<string>();
            // 销售订单相关条件过滤
            string saleOrderInWhereString = GetSaleOrderInWhereString(queryParameters);
            whereClauses.Add(saleOrderInWhereString);
            // 期初发货
            string specialWhere = "idVoucherType='" + VoucherType.OrigSaleOut.ID + "' and VoucherDate<'" + SystemInuseDate + "'";
            whereClauses.Add(specialWhere);
            // 获取未审核的单据条件（单据状态,日期范围）
            string unAuditWhereString = GetUnAuditWhereString(VoucherType.OrigSaleOut, headerRoleName, queryParameters);
            if (!string.IsNullOrEmpty(unAuditWhereString))
            {
                whereClauses.Add(unAuditWhereString);
            }

            // 自定义查询字段列表
            StringBuilder queryFields = new StringBuilder();
            queryFields.Append(GetSelectFields());
            var whereOql = String.Join(" AND ", whereClauses.ToArray());
            queryFields = queryFields.Replace("'{strRDRecord}'", "'" + voucherType + "'");
            queryFields.Append(",0.00 as OrigAllowances,0 as CancelOrigAmount,0 as NotCancelOrigAmount ");
            queryFields.Append(",RDRecord.idpartner as IdCustomer,RDRecordDetailDTO.IdInventory as IdInventory ");
            return FindDetailTable(queryFields.ToString(), whereOql);
        }

        private DataTable FindDetailTable(string selectFields, string whereOql)
        {
            // The source-relation table and the trace table are both read under the alias
            // [RDRecordSourceRelations] that begins secondTablesFrom, so the same WHERE text fits
            // either branch.
            string tablesFrom = "[ST_RDRecordSourceRelation] ";
            string traceTablesFrom = "[ST_RDRecord_Trace] ";
            string secondTablesFrom = @"[RDRecordSourceRelations]
 LEFT OUTER JOIN [ST_RDRecord_b] [RDRecordDetailDTO] on [RDRecordDetailDTO].id=[RDRecordSourceRelations].idRDRecordDetailDTO
 LEFT OUTER JOIN [ST_RDRecord] [RDRecord] on [RDRecordDetailDTO].idRDRecordDTO=[RDRecord].id
 LEFT OUTER JOIN [AA_Partner] [RDRecord.Partner] on [RDRecord].idpartner=[RDRecord.Partner].id
 LEFT OUTER JOIN [AA_Inventory] [Inventory] on [RDRecordDetailDTO].idinventory=[Inventory].id
 LEFT OUTER JOIN [AA_Unit] [BaseUnit] on [RDRecordDetailDTO].idbaseunit=[BaseUnit].id
  LEFT OUTER JOIN  [AA_MarketingOrgan] [RDRecord.MarketingOrgan] on [RDRecord.MarketingOrgan].id =[RDRecord].idmarketingOrgan
  LEFT OUTER JOIN  [eap_EnumItem] [RDRecord.Partner.PartnerType] on [RDRecord.Partner.PartnerType].id =[RDRecord.Partner].CustomerType ";
            // This third branch starts from the detail table itself, with no relation or trace
            // table. It catches lines linked to a sale-order detail only through their own
            // SaleOrderDetailID.
            string traceTablesFrom1 = @"[ST_RDRecord_b] [RDRecordDetailDTO]
 LEFT OUTER JOIN [ST_RDRecord] [RDRecord] on [RDRecordDetailDTO].idRDRecordDTO=[RDRecord].id
 LEFT OUTER JOIN [AA_Partner] [RDRecord.Partner] on [RDRecord].idpartner=[RDRecord.Partner].id
 LEFT OUTER JOIN [AA_Inventory] [Inventory] on [RDRecordDetailDTO].idinventory=[Inventory].id
 LEFT OUTER JOIN [AA_Unit] [BaseUnit] on [RDRecordDetailDTO].idbaseunit=[BaseUnit].id
  LEFT OUTER JOIN  [AA_MarketingOrgan] [RDRecord.MarketingOrgan] on [RDRecord.MarketingOrgan].id =[RDRecord].idmarketingOrgan
 LEFT OUTER JOIN  [eap_EnumItem] [RDRecord.Partner.PartnerType] on [RDRecord.Partner.PartnerType].id =[RDRecord.Partner].CustomerType ";
           string queryStr = "select distinct " + selectFields + " from " + tablesFrom + secondTablesFrom;
            string traceQueryStr = "union select distinct " + selectFields + " from " + traceTablesFrom + secondTablesFrom;
            string traceNoQueryStr = "union select distinct " + selectFields + " from " + traceTablesFrom1;

            // The unions are appended only together with the WHERE clause; with an empty whereOql
            // only the first branch runs, unfiltered. UNION returns a row found by more than one
            // branch only once.
            if (whereOql != string.Empty)
            {
                queryStr += " where " + whereOql;
                traceQueryStr += " where " + whereOql;
                // The relation alias does not exist in the third branch, so its
                // SourceVoucherDetailId reference is rewritten to the detail line's
                // SaleOrderDetailID.
                traceNoQueryStr = traceNoQueryStr + " where " + whereOql.Replace("[RDRecordSourceRelations].SourceVoucherDetailId", "[RDRecordDetailDTO].SaleOrderDetailID");
                queryStr = queryStr + traceQueryStr;
                queryStr = queryStr + traceNoQueryStr;
            }

            DBSession bs = DBSessionFactory.getDBSession();
            return bs.findDataTable(queryStr);
        }

        /// <summary>
        /// This exact text must match the string FindDetailTable replaces for its third branch.
        /// Changing either one alone leaves that branch naming an alias it never joins.
        /// </summary>
        protected override string GetSaleOrderInWhereString(Dictionary<string, object> queryParameters)
        {
            var sql = GetSaleOrderDetailIdSql(queryParameters, "");
            return "[RDRecordSourceRelations].SourceVoucherDetailId IN (" + sql + ")";
        }
    }
}
