/*
 * Builds the report table of purchase order lines traced back to sale orders. The constructor sets
 * only the voucher type and menu code and leaves the header and detail alias fields untouched.
 * Query takes the inherited field list, renames its amount column and adds three constant zero
 * amount columns. It passes that list, with the sale order and unaudit filters, to
 * FindDetailTable, which unions the trace table, the source-relation table and the order detail
 * table into one result.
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
using Ufida.T.EAP.Domains;


namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    ///    销售订单跟踪采购订单查询服务
    /// </summary>
    public class SaleOrderTracePurchaseOrderQuery : SaleOrderTracePurchaseQuery
    {
        public SaleOrderTracePurchaseOrderQuery()
        {
            voucherType = VoucherType.PurchaseOrder.Name;
            menuCode = "PU02";
        }

        /// <summary>
        /// 销售订单跟踪采购订单查询服务
        /// </summary>
        /// <param name="queryParameters"></param>
        /// <returns></returns>
        public override DataTable Query(Dictionary<string, object> queryParameters)
        {
            ServiceFactory.getService();
            StringBuilder selectFields = new StringBuilder();
            selectFields.Append(GetSelectFields());
            // Every "TaxAmount" anywhere in the list is renamed; for example,
            // PurchaseOrderDetailDTO.TaxAmount becomes PurchaseOrderDetailDTO.origTaxAmount.
            selectFields.Replace("TaxAmount", "origTaxAmount");
            // All three amount columns are fixed at zero, so this table has the same amount
            // columns as the arrival and invoice queries without reading any settle amounts.
            selectFields.Append(",0.00 as OrigAllowances");                                            //单据折让
            selectFields.Append(",0.00 as CancelOrigAmount");                           //取消原币金额
            selectFields.Append(",0.00 as NotCancelOrigAmount");                       //未取消原币金额
            List<string> whereList = new List<string>();
            string saleOrderWhere = GetSaleOrderInWhereStringForPu(queryParameters, "");
            whereList.Add(saleOrderWhere);

            // The header alias is passed as the literal "PurchaseOrder", which has to match the
            // alias that joinSQL and origPurchaseOrderJoinSQL declare.
            string unAuditWhere = GetUnAuditWhereString(VoucherType.PurchaseOrder, "PurchaseOrder", queryParameters);
            if (!string.IsNullOrEmpty(unAuditWhere))
                whereList.Add(unAuditWhere);

            string strwhere = string.Join(" AND ", whereList.ToArray());
            var dtResult = FindDetailTable(selectFields.ToString(), strwhere);
            return dtResult;
        }

        /// <summary>
        /// Builds three SELECT DISTINCT branches over one column list and merges them with UNION.
        /// The trace table and the source-relation table take the [Trace] alias from joinSQL's
        /// leading text and reach the order detail through it. The order detail table is read
        /// directly as [PurchaseOrderDetailDTO]. Left joins keep detail rows whose header, partner,
        /// inventory or unit is missing.
        /// </summary>
        private DataTable FindDetailTable(string selectFields, string whereOql)
        {
            string purchaseOrderTraceTableName = "[Pu_PurchaseOrder_Trace] ";
            string origPurchaseOrderTraceTableName = "[PU_PurchaseOrder_SourceRelation] ";//source relation for orig pur
            string origPurchaseOrderBTableName = "[PU_PurchaseOrder_b] ";//sourceDetailB for orig pur
            string joinSQL = "[Trace] \r\n "
                                 + "                             LEFT OUTER JOIN [PU_PurchaseOrder_b] [PurchaseOrderDetailDTO] on [PurchaseOrderDetailDTO].id = [Trace].idpurchaseOrderDetailDTO\r\n "
                                 + "                             LEFT OUTER JOIN [PU_PurchaseOrder] [PurchaseOrder] on [PurchaseOrder].id = [PurchaseOrderDetailDTO].idPurchaseOrderDTO\r\n "
                                 + "                             LEFT OUTER JOIN [AA_Inventory] [Inventory] on [Inventory].id = [PurchaseOrderDetailDTO].idinventory\r\n "
                                 + "                             LEFT OUTER JOIN [AA_Unit] [BaseUnit] on [BaseUnit].id = [PurchaseOrderDetailDTO].idbaseunit\r\n "
                                 + "                             LEFT OUTER JOIN [AA_Partner] [PurchaseOrder.Partner] on [PurchaseOrder.Partner].id = [PurchaseOrder].idpartner\r\n "
                                 + "                             LEFT OUTER JOIN  [AA_MarketingOrgan] [PurchaseOrder.MarketingOrgan] on [PurchaseOrder.MarketingOrgan].id =[PurchaseOrder].idmarketingOrgan\r\n "
                                 + "                             LEFT OUTER JOIN  [eap_EnumItem] [PurchaseOrder.Partner.CustomerType] on [PurchaseOrder.Partner.CustomerType].id =[PurchaseOrder.Partner].CustomerType ";
            string origPurchaseOrderJoinSQL = "[PurchaseOrderDetailDTO] \r\n "
                                + "                             LEFT OUTER JOIN [PU_PurchaseOrder] [PurchaseOrder] on [PurchaseOrder].id = [PurchaseOrderDetailDTO].idPurchaseOrderDTO\r\n "
                                + "                             LEFT OUTER JOIN [AA_Inventory] [Inventory] on [Inventory].id = [PurchaseOrderDetailDTO].idinventory\r\n "
                                + "                             LEFT OUTER JOIN [AA_Unit] [BaseUnit] on [BaseUnit].id = [PurchaseOrderDetailDTO].idbaseunit\r\n "
                                + "                             LEFT OUTER JOIN [AA_Partner] [PurchaseOrder.Partner] on [PurchaseOrder.Partner].id = [PurchaseOrder].idpartner\r\n "
                                + "                             LEFT OUTER JOIN  [AA_MarketingOrgan] [PurchaseOrder.MarketingOrgan] on [PurchaseOrder.MarketingOrgan].id =[PurchaseOrder].idmarketingOrgan\r\n "
                                + "                             LEFT OUTER JOIN  [eap_EnumItem] [PurchaseOrder.Partner.CustomerType] on [PurchaseOrder.Partner.CustomerType].id =[PurchaseOrder.Partner].CustomerType ";
            string strSelect = "select distinct " + selectFields + " from " + purchaseOrderTraceTableName + joinSQL;
            string strUnion1 = " union  select distinct " + selectFields + " from " + origPurchaseOrderTraceTableName + joinSQL;
            string strUnion2 = " union  select distinct " + selectFields + " from " + origPurchaseOrderBTableName + origPurchaseOrderJoinSQL;
            // With an empty filter only the first branch runs, without the UNION parts.
            if (whereOql != string.Empty)
            {
                strSelect = strSelect + " where " + whereOql;
                strUnion1 = strUnion1 + " where " + whereOql;
                // The detail branch has no [Trace] alias, so the sale order link is rewritten to
                // PurchaseOrderDetailDTO.SaleOrderDetailId, which resolves against the alias
                // declared in origPurchaseOrderJoinSQL.
                strUnion2 = strUnion2 + " where " + whereOql.Replace("[Trace].SourceVoucherDetailId", "PurchaseOrderDetailDTO.SaleOrderDetailId");
                strSelect += strUnion1;
                strSelect += strUnion2;
            }
            DBSession dbSession = DBSessionFactory.getDBSession();
            DataTable dt = dbSession.findDataTable(strSelect);
            return dt;
        }
    }
}
