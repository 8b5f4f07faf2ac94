/*
 * Lists sale invoice detail lines traced from the selected sale order lines, as rows for the trace
 * report. Query fills the select list from the inherited GetSelectFields with the invoice type
 * name and adds the settlement columns chosen by the IsAmountBySaleDelivery option. It then builds
 * a where clause from the sale-order filter and the optional unaudited condition. FindDetailTable
 * unions three selects, over the invoice source-relation table, the invoice trace table and the
 * invoice detail table, and runs them on a DBSession.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Aop;
using Ufida.T.SA.DTO;
using Ufida.T.SA.Interface;

namespace Ufida.T.SA.Report.Service
{
    public class SaleOrderTraceSaleInvoiceQuery : SaleOrderTraceSaleQuery
    {
        /// <summary>
        /// voucherType and menuCode are set once here and never changed, so Query can rely on them
        /// without setting them itself.
        /// </summary>
        public SaleOrderTraceSaleInvoiceQuery()
        {
            headerRoleName = "SaleInvoice";
            detailDTOName = "SaleInvoiceDetailDTO";
            voucherType = VoucherType.SaleInvoice.Name;
            menuCode = "SA05";
        }
        public override DataTable Query(Dictionary<string, object> queryParameters)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(GetSelectFields());
            // Swaps the quoted placeholder for the invoice type name; if the placeholder is
            // absent, the text stays unchanged.
            sb = sb.Replace("'{strSaleInvoice}'", "'" + voucherType + "'");

            ISaleOptionService sos = ServiceFactory.getService(typeof(ISaleOptionService)) as ISaleOptionService;
            bool isAmountBySaleDelivery = sos.IsAmountBySaleDelivery();
            // This works the opposite way to the delivery query. When amounts are kept on
            // deliveries, the invoice settlement columns are 0.00. Otherwise they come from the
            // invoice detail: origTaxAmount 800 with 300 settled gives 300 cancelled and 500
            // outstanding.
            if (isAmountBySaleDelivery)
            {
                sb.Append(",0.00 as OrigAllowances");
                sb.Append(",0.00 as CancelOrigAmount");
                sb.Append(",0.00 as NotCancelOrigAmount");

            }
            else
            {
                sb.Append(",0.00 as OrigAllowances");
                sb.Append(",isnull(SaleInvoiceDetailDTO.OrigSettleAmount,0) as CancelOrigAmount");
                sb.Append(",isnull(SaleInvoiceDetailDTO.origTaxAmount,0) - ISNULL(SaleInvoiceDetailDTO.OrigSettleAmount,0) as NotCancelOrigAmount");
            }
            sb.Append(",SaleInvoice.IdCustomer as IdCustomer,SaleInvoiceDetailDTO.IdInventory as IdInventory ");

            List<string> whereOqlItems = new List<string>();
            string saleOrderWhereOql = GetSaleOrderInWhereString(queryParameters);
            whereOqlItems.Add(saleOrderWhereOql);
            // The header alias matches the [SaleInvoice] alias in the joins; an empty or null
            // condition is left out, so no dangling AND appears.
            string unAuditWhereOql = GetUnAuditWhereString(VoucherType.SaleInvoice, headerRoleName, queryParameters);
            if (!string.IsNullOrEmpty(unAuditWhereOql))
            {
                whereOqlItems.Add(unAuditWhereOql);
            }

            return FindDetailTable(sb.ToString(), string.Join(" AND ", whereOqlItems.ToArray()));
        }


        /// <summary>
        /// Each branch is SELECT DISTINCT, and the branches are joined by UNION, which also drops
        /// rows repeated across branches.
        /// </summary>
        private DataTable FindDetailTable(string selectFields, string whereOql)
        {
            //from
            string fromNameA = "[SA_SaleInvoiceSourceRelation] ";
            string fromNameT = "[SA_SaleInvoice_Trace] ";
            string fromName2 = "[SA_SaleInvoice_b] ";

            // Used by the first two branches, so the relation table and the trace table are each
            // aliased [SaleInvoiceSourceRelations]. The names fromNameA2 and fromName are swapped
            // compared with the delivery query.
            string fromNameA2 = @" [SaleInvoiceSourceRelations] 
                             LEFT OUTER JOIN [SA_SaleInvoice_b] [SaleInvoiceDetailDTO] on [SaleInvoiceDetailDTO].id=[SaleInvoiceSourceRelations].idSaleInvoiceDetailDTO
                             LEFT OUTER JOIN [SA_SaleInvoice] [SaleInvoice] on [SaleInvoiceDetailDTO].idSaleInvoiceDTO=[SaleInvoice].id
                             LEFT OUTER JOIN [AA_Partner] [SaleInvoice.Customer] on [SaleInvoice].idcustomer=[SaleInvoice.Customer].id
                             LEFT OUTER JOIN [AA_Inventory] [Inventory] on [SaleInvoiceDetailDTO].idinventory=[Inventory].id
                             LEFT OUTER JOIN [AA_Unit] [BaseUnit] on [SaleInvoiceDetailDTO].idbaseunit=[BaseUnit].id
                            LEFT OUTER JOIN  [AA_MarketingOrgan] [SaleInvoice.MarketingOrgan] on [SaleInvoice.MarketingOrgan].id =[SaleInvoice].idmarketingOrgan
                             LEFT OUTER JOIN  [eap_EnumItem] [SaleInvoice.Customer.CustomerType] on [SaleInvoice.Customer.CustomerType].id =[SaleInvoice.Customer].CustomerType ";

            // Used by the third branch, which reads the invoice detail table directly under the
            // alias [SaleInvoiceDetailDTO].
            string fromName = @" [SaleInvoiceDetailDTO] 
                             LEFT OUTER JOIN [SA_SaleInvoice] [SaleInvoice] on [SaleInvoiceDetailDTO].idSaleInvoiceDTO=[SaleInvoice].id
                             LEFT OUTER JOIN [AA_Partner] [SaleInvoice.Customer] on [SaleInvoice].idcustomer=[SaleInvoice.Customer].id
                             LEFT OUTER JOIN [AA_Inventory] [Inventory] on [SaleInvoiceDetailDTO].idinventory=[Inventory].id
                             LEFT OUTER JOIN [AA_Unit] [BaseUnit] on [SaleInvoiceDetailDTO].idbaseunit=[BaseUnit].id
                             LEFT OUTER JOIN  [AA_MarketingOrgan] [SaleInvoice.MarketingOrgan] on [SaleInvoice.MarketingOrgan].id =[SaleInvoice].idmarketingOrgan
                             LEFT OUTER JOIN  [eap_EnumItem] [SaleInvoice.Customer.CustomerType] on [SaleInvoice.Customer.CustomerType].id =[SaleInvoice.Customer].CustomerType ";

            string sql = "select distinct " + selectFields + " from " + fromNameA + fromNameA2;
            string sqlT = " union select distinct " + selectFields + " from " + fromNameT + fromNameA2;
            string sql2 = " union select distinct " + selectFields + " from " + fromName2 + fromName;
            // Always true when called from Query, which passes at least the sale-order IN clause.
            if (whereOql != string.Empty)
            {
                sql = sql + " where " + whereOql;
                sqlT = sqlT + " where " + whereOql;
                // The third branch has no relation alias, so the condition is rewritten to test
                // the detail's own SaleOrderDetailId.
                sql2 = sql2 + " where  "
                    + whereOql.Replace(@"[SaleInvoiceSourceRelations].SourceVoucherDetailID", "[SaleInvoiceDetailDTO].SaleOrderDetailId");
                //handle system;
                sql = sql + sqlT;
                sql = sql + sql2;
            }
            DBSession dbs = DBSessionFactory.getDBSession();

            return dbs.findDataTable(sql);
        }

        /// <summary>
        /// The text returned here must stay identical to the text FindDetailTable replaces;
        /// otherwise the third branch refers to a relation alias it lacks.
        /// </summary>
        protected override string GetSaleOrderInWhereString(Dictionary<string, object> queryParameters)
        {
            string saleOrderDetailIdSql = GetSaleOrderDetailIdSql(queryParameters, "");
            return "[SaleInvoiceSourceRelations].SourceVoucherDetailID IN (" + saleOrderDetailIdSql + ")";
        }
    }
}
