/*
 * Lists the payment vouchers reached from the purchase invoices of the chosen sale order lines,
 * with partner, amount, written-off amount and remaining amount. The columns, conditions and joins
 * are built as strings and sent as one SELECT DISTINCT through a DBSession.
 */
using System.Collections.Generic;
using System.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.SA.DTO;

namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// 销售订单跟踪[付款单]: payments reached through the purchase invoices of the order lines.
    /// Payments are header-level documents, so the item columns are NULL.
    /// </summary>
    public class SaleOrderTraceArapPaymentQuery : AbstractSaleOrderTraceQuery
    {
        public override DataTable Query(Dictionary<string, object> queryParameters)
        {
            // Entries such as MenuCode='ARAP02' use the T-SQL alias = expression form, so every
            // row carries the same constant menu code and voucher type name. The remaining amount
            // is origAmount minus CancelOrigAmount with nulls as 0; for example, 500 with 200
            // written off gives 300.
            string[] columns = new string[] {
                "NULL as VoucherDetailID",
                "ArapReceivePayment.ID as VoucherID",
                "MenuCode='ARAP02'",
                "VoucherType='" + VoucherType.ArapPayment.Name + "'",
                "CAST(ArapReceivePayment.VoucherDate as nvarchar(10)) as VoucherDate",
                "ArapReceivePayment.Code as Code",
                "[ArapReceivePayment.Partner].Code as PartnerCode",
                "[ArapReceivePayment.Partner].Name as PartnerName",
                "null as InventoryCode",
                "null as InventoryName",
                "null as UnitName",
                "null as Quantity",
                "ArapReceivePayment.origAmount as Amount",
                "isnull(ArapReceivePayment.CancelOrigAmount,0) as CancelOrigAmount",
                "(isnull(ArapReceivePayment.origAmount,0) - isnull(ArapReceivePayment.CancelOrigAmount,0)) as NotCancelOrigAmount"
            };

            List<string> whereOqlList = new List<string>();
            // The sale-order condition, the IsReceiveFlag=0 filter and the optional unaudited
            // condition are combined with AND.
            whereOqlList.Add(this.GetSaleOrderInWhereStringForPayment(queryParameters, ""));
            //付款单
            whereOqlList.Add("ArapReceivePayment.IsReceiveFlag=0");
            string strUnAuditWhereString = this.GetUnAuditWhereString(VoucherType.ArapPayment, "ArapReceivePayment", queryParameters);
            if (!string.IsNullOrEmpty(strUnAuditWhereString))
                whereOqlList.Add(strUnAuditWhereString);

            // A payment is joined when its code equals the business code of an ARAP detail on the
            // invoice, or when its source voucher is the invoice itself. Several invoice lines can
            // reach the same payment, and DISTINCT collapses the repeated rows.
            string fromOql = @" PU_PurchaseInvoice_b PurchaseInvoiceDetailDTO
                             inner join PU_PurchaseInvoice PurchaseInvoice on PurchaseInvoice.id=PurchaseInvoiceDetailDTO.idPurchaseInvoiceDTO
                             LEFT OUTER JOIN [ARAP_Detail] [ArapDetailDTO] on [ArapDetailDTO].voucherID =PurchaseInvoice.id
                             INNER JOIN [ARAP_ReceivePayment] [ArapReceivePayment] on ([ArapReceivePayment].code=[ArapDetailDTO].businessCode or [ArapReceivePayment].sourceVoucherID=PurchaseInvoice.id)
                             LEFT OUTER JOIN [AA_Partner] [ArapReceivePayment.Partner] on [ArapReceivePayment].idpartner=[ArapReceivePayment.Partner].id ";
            string sql = "select distinct " + string.Join(",", columns) + " from " + fromOql + " where " + string.Join(" AND ", whereOqlList.ToArray());
            DBSession dbSession = DBSessionFactory.getDBSession();
            return dbSession.findDataTable(sql);
        }
    }
}
