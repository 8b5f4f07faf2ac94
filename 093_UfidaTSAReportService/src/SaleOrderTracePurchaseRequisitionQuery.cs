/*
 * Builds sale-order trace rows for purchase requisitions with a single SQL statement. The
 * constructor fixes the aliases, voucher type and menu code. Query assembles the field list and
 * filters. FindDetailTable unions a select through the requisition trace table, one through the
 * source-relation table and one over requisition detail rows directly. Unlike the receipt query,
 * there is no split by system in-use date.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using Ufida.T.SA.DTO;
using System.Web;
using Ufida.T.SA.BE.Report.DA;

namespace Ufida.T.SA.Report.Service
{
    public class SaleOrderTracePurchaseRequisitionQuery:SaleOrderTracePurchaseQuery
    {
        public SaleOrderTracePurchaseRequisitionQuery()
        {
            // headerRoleName and detailDTOName match the [PurchaseRequisition] and
            // [PurchaseRequisitionDetailDTO] aliases in the join text, which filters built from
            // these names refer to.
            this.headerRoleName = "PurchaseRequisition";
            this.detailDTOName = "PurchaseRequisitionDetailDTO";
            this.voucherType = VoucherType.PurchaseRequisition.ToString();
            this.menuCode = "PU01";
        }

        public override DataTable Query(Dictionary<string, object> queryParameters)
        {
            // The allowance and cancellation columns are constant zeros, so every returned row
            // shows 0.00 in them.
            StringBuilder selectField = new StringBuilder();
            selectField.Append(this.GetSelectFields());
            selectField.Append(",0.00 as OrigAllowances");
            selectField.Append(",0.00 as CancelOrigAmount");
            selectField.Append(",0.00 as NotCancelOrigAmount");
            List<string> whereItems = new List<string>();
            string saleOrderInPUSql = base.GetSaleOrderInWhereStringForPu(queryParameters);
            whereItems.Add(saleOrderInPUSql);
            //查询条件加入已录入未审核状态过滤条件
            string unAuditStatus = base.GetUnAuditWhereString(VoucherType.PurchaseRequisition, headerRoleName, queryParameters);
            if (!string.IsNullOrEmpty(unAuditStatus)) {
                whereItems.Add(unAuditStatus);
            }
            // If the sale-order filter and the unaudit filter were both empty, the joined string
            // would be empty and FindDetailTable would run only its first select.
            return FindDetailTable(selectField.ToString(), string.Join(" AND ", whereItems.ToArray()));
        }

        /// <summary>
        /// The two trace-style selects alias their table as [Trace] and share one join chain. The
        /// detail select starts from the detail table itself. Partner data is joined through
        /// idsuggpartner on the requisition header. UNION removes rows repeated across the three
        /// sources.
        /// </summary>
        private DataTable FindDetailTable(string selectFields, string whereOql)
        {
            string unionTraceTable = "[Pu_PurchaseRequisition_Trace] ";
            string unionSourceTable = "[Pu_PurchaseRequisition_SourceRelation] ";
            string unionDetailTable = "[Pu_PurchaseRequisition_b] ";
            string tradeDetailJoinAndRelation =
            @"[Trace]
                             LEFT OUTER JOIN [PU_PurchaseRequisition_b] [PurchaseRequisitionDetailDTO] on [PurchaseRequisitionDetailDTO].id=[Trace].idPurchaseRequisitionDetailDTO                            
                             LEFT OUTER JOIN [PU_PurchaseRequisition] [PurchaseRequisition] on [PurchaseRequisition].id = [PurchaseRequisitionDetailDTO].idPurchaseRequisitionDTO
                             LEFT OUTER JOIN [AA_Partner] [PurchaseRequisition.Partner] on [PurchaseRequisition.Partner].id = [PurchaseRequisition].idsuggpartner
                             LEFT OUTER JOIN [AA_Inventory] [Inventory] on [Inventory].id = [PurchaseRequisitionDetailDTO].idinventory
                             LEFT OUTER JOIN [AA_Unit] [BaseUnit] on [BaseUnit].id = [PurchaseRequisitionDetailDTO].idbaseunit
                             LEFT OUTER JOIN  [AA_MarketingOrgan] [PurchaseRequisition.MarketingOrgan] on [PurchaseRequisition.MarketingOrgan].id =[PurchaseRequisition].idmarketingOrgan
                             LEFT OUTER JOIN  [eap_EnumItem] [PurchaseRequisition.Partner.CustomerType] on [PurchaseRequisition.Partner.CustomerType].id =[PurchaseRequisition.Partner].CustomerType ";

            string tradeDetailJoin =
             @"[PurchaseRequisitionDetailDTO]                       
                             LEFT OUTER JOIN [PU_PurchaseRequisition] [PurchaseRequisition] on [PurchaseRequisition].id = [PurchaseRequisitionDetailDTO].idPurchaseRequisitionDTO
                             LEFT OUTER JOIN [AA_Partner] [PurchaseRequisition.Partner] on [PurchaseRequisition.Partner].id = [PurchaseRequisition].idsuggpartner
                             LEFT OUTER JOIN [AA_Inventory] [Inventory] on [Inventory].id = [PurchaseRequisitionDetailDTO].idinventory
                             LEFT OUTER JOIN [AA_Unit] [BaseUnit] on [BaseUnit].id = [PurchaseRequisitionDetailDTO].idbaseunit
                             LEFT OUTER JOIN  [AA_MarketingOrgan] [PurchaseRequisition.MarketingOrgan] on [PurchaseRequisition.MarketingOrgan].id =[PurchaseRequisition].idmarketingOrgan
                             LEFT OUTER JOIN  [eap_EnumItem] [PurchaseRequisition.Partner.CustomerType] on [PurchaseRequisition.Partner.CustomerType].id =[PurchaseRequisition.Partner].CustomerType ";

            string firstSql = "select distinct " + selectFields + " from " + unionTraceTable + tradeDetailJoinAndRelation;
            string secondSql = " union  select distinct " + selectFields + " from " + unionSourceTable + tradeDetailJoinAndRelation;
            string thirditemSql = " union  select distinct " + selectFields + " from " + unionDetailTable + tradeDetailJoin;
            if (whereOql != string.Empty)
            {
                firstSql = firstSql + " where " + whereOql;
                secondSql = secondSql + " where " + whereOql;
                // The detail select has no [Trace] alias, so the sale-order link is rewritten to
                // the detail row's saleOrderDetailId; other conditions stay as given.
                thirditemSql = thirditemSql + " where " + whereOql.Replace("[Trace].SourceVoucherDetailId", "[PurchaseRequisitionDetailDTO].saleOrderDetailId");
                // The parts are appended in trace, source-relation, detail order; because UNION
                // forms a set, this order does not decide which rows come back.
                firstSql += secondSql;
                firstSql += thirditemSql;
            }
            var dbsession = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            return dbsession.findDataTable(firstSql);
        }
    }
}
