/*
 * Builds the report table of purchase invoice lines traced back to sale orders. The constructor
 * fixes the inherited header, detail, voucher type and menu code fields once. Query assembles the
 * inherited field list, three amount columns, and the sale order and unaudit filters.
 * FindDetailTable runs these as a three-way UNION over the invoice trace table, the
 * source-relation table and the invoice detail table. Unlike the arrival report, invoices are not
 * split by start-of-use date.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Base;
using Ufida.T.SA.Interface;
using Ufida.T.SA.BE;
using Ufida.T.EAP.Aop;
using Ufida.T.SA.DTO;
using Ufida.T.PU.Interface;
using Ufida.T.EAP.Domains;

namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// 销售订单跟踪发票查询服务
    /// </summary>
    public class SaleOrderTracePurchaseInvoiceQuery : SaleOrderTracePurchaseQuery
    {
        /// <summary>
        /// The inherited field-list and filter builders read these values, so they are set here,
        /// once per instance, before Query can run.
        /// </summary>
        public SaleOrderTracePurchaseInvoiceQuery()
        {
            headerRoleName = "PurchaseInvoice";
            detailDTOName = "PurchaseInvoiceDetailDTO";
            voucherType = VoucherType.PurchaseInvoice.Name;
            menuCode = "PU04";
        }

        /// <summary>
        /// 查询采购发票(返回表类型)
        /// </summary>
        /// <returns></returns>
        public override DataTable Query(Dictionary<string, object> queryParameters)
        {
            IPurchaseInvoice purchaseInvoiceService = ServiceFactory.getService(typeof(IPurchaseInvoice)) as IPurchaseInvoice;
            StringBuilder selectFields = new StringBuilder();
            selectFields.Append(GetSelectFields());
            IPurchaseOption iPurchaseOption = ServiceFactory.getService(typeof(IPurchaseOption)) as IPurchaseOption;
            // Uses the same purchase option as the arrival report, with the branches the other way
            // round. When the option is on, all three columns are zero. When it is off, they come
            // from the invoice detail: origTaxAmount 200 and OrigSettleAmount 50 give
            // CancelOrigAmount 50 and NotCancelOrigAmount 150, with nulls read as 0.
            bool purchaseArrivalIsAmount = ((IPurchaseOption)iPurchaseOption).IsAmountByPurchaseArrival();

            if (purchaseArrivalIsAmount == true)
            {

                selectFields.Append(",0.00 as OrigAllowances");                                            //单据折让
                selectFields.Append(",0.00 as CancelOrigAmount");                           //取消原币金额
                selectFields.Append(",0.00 as NotCancelOrigAmount ");                       //未取消原币金额
            }
            else
            {
                selectFields.Append(",0.00 as OrigAllowances");                                            //单据折让
                selectFields.Append(",isnull(PurchaseInvoiceDetailDTO.OrigSettleAmount,0) as CancelOrigAmount");                           //取消原币金额
                selectFields.Append(",isnull(PurchaseInvoiceDetailDTO.origTaxAmount,0) - isnull(PurchaseInvoiceDetailDTO.origSettleAmount,0) as NotCancelOrigAmount ");                       //未取消原币金额
            }

            List<string> whereList = new List<string>();
            // The sale order filter always comes first; the unaudit filter is appended only when
            // non-empty, and both are joined with " AND ".
            string saleOrderWhere = GetSaleOrderInWhereStringForPu(queryParameters, "");
            whereList.Add(saleOrderWhere);
            string unAuditWhere = GetUnAuditWhereString(VoucherType.PurchaseInvoice, headerRoleName, queryParameters);
            if (!string.IsNullOrEmpty(unAuditWhere))
                whereList.Add(unAuditWhere);
            string strwhere = string.Join(" AND ", whereList.ToArray());
            DataTable dt = FindDetailTable(selectFields.ToString(), strwhere);
            return dt;
        }

        /// <summary>
        /// Builds three SELECT DISTINCT branches over one column list and merges them with UNION.
        /// The invoice trace table and the source-relation table are each given the [Trace] alias
        /// by joinSQL's leading text, and the invoice detail table is read directly as
        /// [PurchaseInvoiceDetailDTO]. All joins are left joins, so a detail row with no matching
        /// header, partner, inventory or unit still appears, with nulls.
        /// </summary>
        private DataTable FindDetailTable(string selectFields, string whereOql)
        {
            string purchaseInvoiceTraceTableName = "[Pu_PurchaseInvoice_Trace] ";
            string origPurchaseInvoiceTraceTableName = "[PU_PurchaseInvoice_SourceRelation] ";//source relation for orig purchase invoice
            string origPurchaseInvoiceBTableName = "[PU_PurchaseInvoice_b] ";//sourceDetailB for orig purchase invoice
            string origPurchaseInvoiceJoinSQL = "[PurchaseInvoiceDetailDTO]\r\n "
                    + "                             LEFT OUTER JOIN [PU_PurchaseInvoice] [PurchaseInvoice] on [PurchaseInvoice].id = [PurchaseInvoiceDetailDTO].idPurchaseInvoiceDTO\r\n "
                    + "                             LEFT OUTER JOIN [AA_Partner] [PurchaseInvoice.Partner] on [PurchaseInvoice.Partner].id = [PurchaseInvoice].idpartner\r\n "
                    + "                             LEFT OUTER JOIN [AA_Inventory] [Inventory] on [Inventory].id = [PurchaseInvoiceDetailDTO].idinventory\r\n "
                    + "                             LEFT OUTER JOIN [AA_Unit] [BaseUnit] on [BaseUnit].id = [PurchaseInvoiceDetailDTO].idbaseunit\r\n "
                    + "                             LEFT OUTER JOIN  [AA_MarketingOrgan] [PurchaseInvoice.MarketingOrgan] on [PurchaseInvoice.MarketingOrgan].id =[PurchaseInvoice].idmarketingOrgan\r\n "
                    + "                             LEFT OUTER JOIN  [eap_EnumItem] [PurchaseInvoice.Partner.CustomerType] on [PurchaseInvoice.Partner.CustomerType].id =[PurchaseInvoice.Partner].CustomerType ";
            string joinSQL = "[Trace]\r\n "
                             + "                             LEFT OUTER JOIN [PU_PurchaseInvoice_b] [PurchaseInvoiceDetailDTO] on [PurchaseInvoiceDetailDTO].id=[Trace].idpurchaseInvoiceDetailDTO"
                            + "                             \r\n "
                             + "                             LEFT OUTER JOIN [PU_PurchaseInvoice] [PurchaseInvoice] on [PurchaseInvoice].id = [PurchaseInvoiceDetailDTO].idPurchaseInvoiceDTO\r\n "
                             + "                             LEFT OUTER JOIN [AA_Partner] [PurchaseInvoice.Partner] on [PurchaseInvoice.Partner].id = [PurchaseInvoice].idpartner\r\n "
                             + "                             LEFT OUTER JOIN [AA_Inventory] [Inventory] on [Inventory].id = [PurchaseInvoiceDetailDTO].idinventory\r\n "
                             + "                             LEFT OUTER JOIN [AA_Unit] [BaseUnit] on [BaseUnit].id = [PurchaseInvoiceDetailDTO].idbaseunit\r\n "
                             + "                             LEFT OUTER JOIN  [AA_MarketingOrgan] [PurchaseInvoice.MarketingOrgan] on [PurchaseInvoice.MarketingOrgan].id =[PurchaseInvoice].idmarketingOrgan\r\n "
                             + "                             LEFT OUTER JOIN  [eap_EnumItem] [PurchaseInvoice.Partner.CustomerType] on [PurchaseInvoice.Partner.CustomerType].id =[PurchaseInvoice.Partner].CustomerType ";
            string strSelect = "select distinct " + selectFields + " from " + purchaseInvoiceTraceTableName + joinSQL;
            string strUnion1 = " union  select distinct " + selectFields + " from " + origPurchaseInvoiceTraceTableName + joinSQL;
            string strUnion2 = " union  select distinct " + selectFields + " from " + origPurchaseInvoiceBTableName + origPurchaseInvoiceJoinSQL;
            // With an empty filter only the first branch is run.
            if (whereOql != string.Empty)
            {
                strSelect = strSelect + " where " + whereOql;
                strUnion1 = strUnion1 + " where " + whereOql;
                // The detail branch has no [Trace] alias, so the sale order link is rewritten to
                // the detail row's saleOrderDetailId; only that exact text is rewritten.
                strUnion2 = strUnion2 + " where " + whereOql.Replace("[Trace].SourceVoucherDetailId", "[PurchaseInvoiceDetailDTO].saleOrderDetailId");
                strSelect += strUnion1;
                strSelect += strUnion2;
            }
            DBSession dbSession = DBSessionFactory.getDBSession();
            DataTable dt = dbSession.findDataTable(strSelect);
            return dt;
        }

    }
}
