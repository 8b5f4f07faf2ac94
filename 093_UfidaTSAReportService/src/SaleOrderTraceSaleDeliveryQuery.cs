/*
 * Lists sale delivery detail lines traced from the selected sale order lines, merging ordinary
 * deliveries with those flagged isBeforeSystemInuse. Each half builds its select list from the
 * inherited GetSelectFields and sets the shared voucherType and menuCode fields. Each then passes
 * a where clause to FindDetailTable, which unions three selects over the source-relation table,
 * the trace table and the delivery detail table. Query copies the ordinary-delivery rows into the
 * table of flagged deliveries and returns it. The sale option IsAmountBySaleDelivery decides
 * whether settled and outstanding amounts are reported here.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Ufida.T.SA.DTO;
using Ufida.T.EAP.Aop;
using Ufida.T.SA.Interface;
using Ufida.T.EAP.Dal;
using Ufida.T.SA.BE;

namespace Ufida.T.SA.Report.Service
{
    public class SaleOrderTraceSaleDeliveryQuery : SaleOrderTraceSaleQuery
    {
        private ISaleDeliveryService saleDeliveryService = ServiceFactory.getService(typeof(ISaleDeliveryService)) as ISaleDeliveryService;

        /// <summary>
        /// headerRoleName is the alias handed to GetUnAuditWhereString, and it matches the
        /// [SaleDelivery] alias in FindDetailTable's joins.
        /// </summary>
        public SaleOrderTraceSaleDeliveryQuery()
        {
            headerRoleName = "SaleDelivery";
            detailDTOName = "SaleDeliveryDetailDTO";
        }

        public override DataTable Query(Dictionary<string, object> queryParameters)
        {
            // The result keeps the columns of the flagged-delivery table, and ImportRow fills the
            // target's columns by name, so both select lists need matching column names.
            DataTable saleDelivery = QuerySaleDelivery(queryParameters);
            DataTable origSaleDelivery = QueryOrigSaleDelivery(queryParameters);

            // Flagged deliveries come first, followed by the ordinary deliveries in their own
            // order.
            for (int i = 0; i < saleDelivery.Rows.Count; i++)
            {
                origSaleDelivery.ImportRow(saleDelivery.Rows[i]);
            }

            return origSaleDelivery;
        }

        private DataTable QuerySaleDelivery(Dictionary<string, object> queryParameters)
        {
            List<string> whereOqlItems = new List<string>();

            string saleOrderWhereOql = GetSaleOrderInWhereString(queryParameters);
            whereOqlItems.Add(saleOrderWhereOql);

            // Uses VoucherType.SaleDelivery here and OrigSaleDelivery in QueryOrigSaleDelivery,
            // both with the same header alias.
            string unAuditWhereOql = GetUnAuditWhereString(VoucherType.SaleDelivery, headerRoleName, queryParameters);
            if (!string.IsNullOrEmpty(unAuditWhereOql))
            {
                whereOqlItems.Add(unAuditWhereOql);
            }
            // This half takes isBeforeSystemInuse=0 and QueryOrigSaleDelivery takes 1, so the two
            // results never share a row with the same flag value.
            whereOqlItems.Add("isBeforeSystemInuse=0");

            // voucherType and menuCode are instance fields that QueryOrigSaleDelivery overwrites,
            // so they are set here, before the select list is built and the placeholder is
            // replaced.
            voucherType = VoucherType.SaleDelivery.Name;
            menuCode = "SA04";

            StringBuilder sb = new StringBuilder();
            sb.Append(GetSelectFields());
            // Swaps the quoted placeholder for the voucher type name; if the select list holds no
            // such placeholder, the text stays unchanged.
            sb = sb.Replace("'{strSaleDelivery}'", "'" + voucherType + "'");

            ISaleOptionService sos = ServiceFactory.getService(typeof(ISaleOptionService)) as ISaleOptionService;
            // The delivery and invoice trace queries branch on this option in opposite ways.
            // Settled and outstanding amounts come from deliveries when it is true and from
            // invoices when it is false.
            bool isAmountBySaleDelivery = sos.IsAmountBySaleDelivery();
            if (!isAmountBySaleDelivery)
            {
                // When amounts are not kept on deliveries, the settlement columns are fixed at
                // 0.00.
                sb.Append(",0.00 as OrigAllowances");
                sb.Append(",0.00 as CancelOrigAmount");
                sb.Append(",0.00 as NotCancelOrigAmount");

            }
            else
            {
                sb.Append(",0.00 as OrigAllowances");
                // This column is not wrapped in isnull, so it stays null when the detail has no
                // settled amount.
                sb.Append(",SaleDeliveryDetailDTO.OrigSettleAmount as CancelOrigAmount");
                // Example: OrigTaxAmount 1000 with origsettleAmount 400 gives 600 outstanding;
                // null values count as 0.
                sb.Append(",isnull(SaleDeliveryDetailDTO.OrigTaxAmount,0)-isnull(SaleDeliveryDetailDTO.origsettleAmount,0) as NotCancelOrigAmount");
            }
            sb.Append(",SaleDelivery.IdCustomer as IdCustomer,SaleDeliveryDetailDTO.IdInventory as IdInventory ");
            return FindDetailTable(sb.ToString(), string.Join(" AND ", whereOqlItems.ToArray()));
        }
        private DataTable QueryOrigSaleDelivery(Dictionary<string, object> queryParameters)
        {
            List<string> whereOqlItems = new List<string>();

            string saleOrderWhereOql = GetSaleOrderInWhereString(queryParameters);
            whereOqlItems.Add(saleOrderWhereOql);

            string unAuditWhereOql = GetUnAuditWhereString(VoucherType.OrigSaleDelivery, headerRoleName, queryParameters);
            if (!string.IsNullOrEmpty(unAuditWhereOql))
            {
                whereOqlItems.Add(unAuditWhereOql);
            }
            // Only deliveries flagged as entered before system use are taken here.
            whereOqlItems.Add("isBeforeSystemInuse=1");



            voucherType = VoucherType.OrigSaleDelivery.Name;
            // Flagged deliveries get their own menu code and voucher type name, so their rows are
            // told apart from ordinary ones.
            menuCode = "SYS0921";

            StringBuilder sb = new StringBuilder();
            sb.Append(GetSelectFields());
            sb = sb.Replace("'{strSaleDelivery}'", "'" + voucherType + "'");
            // Flagged deliveries always report settlement amounts, whatever IsAmountBySaleDelivery
            // says, and a missing settled amount is shown as 0.
            sb.Append(",0.00 as OrigAllowances,isnull(SaleDeliveryDetailDTO.OrigSettleAmount,0) as CancelOrigAmount,(isnull(SaleDeliveryDetailDTO.OrigTaxAmount,0)-isnull(SaleDeliveryDetailDTO.origsettleAmount,0)) as NotCancelOrigAmount");
            sb.Append(",SaleDelivery.IdCustomer as IdCustomer,SaleDeliveryDetailDTO.IdInventory as IdInventory ");
            return FindDetailTable(sb.ToString(), string.Join(" AND ", whereOqlItems.ToArray()));
        }
        /// <summary>
        /// Runs one statement of three SELECT DISTINCT branches joined by UNION, which also drops
        /// rows repeated across branches.
        /// </summary>
        private DataTable FindDetailTable(string selectFields, string whereOql)
        {
            //from
            string fromNameA = "[SA_SaleDeliverySourceRelation] "; ;
            string fromNameT = "[SA_SaleDelivery_Trace] ";
            string fromName2 = "[SA_SaleDelivery_b] ";

            // The first two branches put a table name before this text, so the relation table and
            // the trace table are each aliased [SaleDeliverySourceRelations] and reach the
            // delivery detail through idSaleDeliveryDetailDTO.
            string fromName = @" [SaleDeliverySourceRelations] 
                             LEFT OUTER JOIN [SA_SaleDelivery_b] [SaleDeliveryDetailDTO] on [SaleDeliveryDetailDTO].id=[SaleDeliverySourceRelations].idSaleDeliveryDetailDTO
                             LEFT OUTER JOIN [SA_SaleDelivery] [SaleDelivery] on [SaleDeliveryDetailDTO].idSaleDeliveryDTO=[SaleDelivery].id
                             LEFT OUTER JOIN [AA_Partner] [SaleDelivery.Customer] on [SaleDelivery].idcustomer=[SaleDelivery.Customer].id
                             LEFT OUTER JOIN [AA_Unit] [BaseUnit] on [SaleDeliveryDetailDTO].idbaseunit=[BaseUnit].id
                             LEFT OUTER JOIN [AA_Inventory] [Inventory] on [SaleDeliveryDetailDTO].idinventory=[Inventory].id
                            LEFT OUTER JOIN  [AA_MarketingOrgan] [SaleDelivery.MarketingOrgan] on [SaleDelivery.MarketingOrgan].id =[SaleDelivery].idmarketingOrgan
                             LEFT OUTER JOIN  [eap_EnumItem] [SaleDelivery.Customer.CustomerType] on [SaleDelivery.Customer.CustomerType].id =[SaleDelivery.Customer].CustomerType ";

            // The third branch puts the delivery detail table before this text and aliases it
            // directly as [SaleDeliveryDetailDTO]; no relation alias exists in this branch.
            string fromNameA2 = @" [SaleDeliveryDetailDTO] 
                             LEFT OUTER JOIN [SA_SaleDelivery] [SaleDelivery] on [SaleDeliveryDetailDTO].idSaleDeliveryDTO=[SaleDelivery].id
                             LEFT OUTER JOIN [AA_Partner] [SaleDelivery.Customer] on [SaleDelivery].idcustomer=[SaleDelivery.Customer].id
                             LEFT OUTER JOIN [AA_Unit] [BaseUnit] on [SaleDeliveryDetailDTO].idbaseunit=[BaseUnit].id
                             LEFT OUTER JOIN [AA_Inventory] [Inventory] on [SaleDeliveryDetailDTO].idinventory=[Inventory].id
                            LEFT OUTER JOIN  [AA_MarketingOrgan] [SaleDelivery.MarketingOrgan] on [SaleDelivery.MarketingOrgan].id =[SaleDelivery].idmarketingOrgan
                             LEFT OUTER JOIN  [eap_EnumItem] [SaleDelivery.Customer.CustomerType] on [SaleDelivery.Customer.CustomerType].id =[SaleDelivery.Customer].CustomerType ";

            string sql = "select distinct " + selectFields + " from " + fromNameA + fromName;
            string sqlT = " union select distinct " + selectFields + " from " + fromNameT + fromName;
            string sql2 = " union select distinct " + selectFields + " from " + fromName2 + fromNameA2;
            // Both callers always pass at least the sale-order IN clause, so this branch runs and
            // all three selects are combined.
            if (whereOql != string.Empty)
            {
                sql = sql + " where " + whereOql;
                sqlT = sqlT + " where " + whereOql;
                // The third branch has no relation alias, so the sale-order condition is rewritten
                // to test the detail's own SaleOrderDetailId. This needs the exact text produced
                // by GetSaleOrderInWhereString.
                sql2 = sql2 + " where " + whereOql.Replace(@"[SaleDeliverySourceRelations].SourceVoucherDetailID",
                    "[SaleDeliveryDetailDTO].SaleOrderDetailId");
                //handle system;
                sql = sql + sqlT;
                sql = sql + sql2;
            }
            DBSession dbs = DBSessionFactory.getDBSession();
            return dbs.findDataTable(sql);
        }

        /// <summary>
        /// Matches relation rows against sale order detail ids from the inherited
        /// GetSaleOrderDetailIdSql. Changing this column text would stop the Replace in
        /// FindDetailTable from matching.
        /// </summary>
        protected override string GetSaleOrderInWhereString(Dictionary<string, object> queryParameters)
        {
            string saleOrderDetailIdSql = GetSaleOrderDetailIdSql(queryParameters, "");
            return "[SaleDeliverySourceRelations].SourceVoucherDetailID IN (" + saleOrderDetailIdSql + ")";
        }

    }
}
