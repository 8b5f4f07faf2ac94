/*
 * Lists ARAP strike balances of one business type whose first-detail rows point at purchase detail
 * lines of the selected sale orders. Query builds the column list and an AND-joined filter, then
 * hands both to FindFirstDetailTable. That method drives the query from purchase arrival or
 * purchase invoice lines, depending on the inherited isAmountByPurchaseArrival flag. It rewrites
 * one column reference in the filter and runs the statement through a DBSession.
 */
using System.Collections.Generic;
using System.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.SA.DTO;

namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// 销售订单执行统计表[付款申请单跟踪]
    /// </summary>
    public class SaleOrderTraceArapPaymentToPayment : AbstractSaleOrderTraceQuery
    {
        public override DataTable Query(Dictionary<string, object> queryParameters)
        {
            // Each entry is either "expression as alias" or the T-SQL form alias=constant.
            // MenuCode and VoucherType tag every row with its source voucher. Null placeholders
            // keep the free item, unit and quantity columns present even though a strike balance
            // supplies no value for them.
            string[] columns = new string[] {
                "ARAPStrikeBalanceSecondDetailDTO.ID as VoucherDetailID",
                "ArapStrikeBalance.ID as VoucherID",
                "MenuCode='ARAP0304'",
                "VoucherType='" + VoucherType.ArapPaymentToPayment.Name + "'",
                "ArapStrikeBalance.VoucherDate as VoucherDate",
                "ArapStrikeBalance.Code as Code",

                "[ArapStrikeBalance.SecondPartner].Code as PartnerCode",
                "[ArapStrikeBalance.SecondPartner].Name as PartnerName",
                "[ArapStrikeBalance.SecondPartner].priuserdefnvc1 as PartnerPriuserdefnvc1",
                "[ArapStrikeBalance.SecondPartner].priuserdefdecm1 as PartnerPriuserdefdecm1",
                "[ArapStrikeBalance.SecondPartner].priuserdefnvc2 as PartnerPriuserdefnvc2",
                "[ArapStrikeBalance.SecondPartner].priuserdefdecm2 as PartnerPriuserdefdecm2",
                "[ArapStrikeBalance.SecondPartner].priuserdefnvc3 as PartnerPriuserdefnvc3",
                "[ArapStrikeBalance.SecondPartner].priuserdefdecm3 as PartnerPriuserdefdecm3",
                "[ArapStrikeBalance.SecondPartner].priuserdefnvc4 as PartnerPriuserdefnvc4",
                "[ArapStrikeBalance.SecondPartner].priuserdefdecm4 as PartnerPriuserdefdecm4",
                "[ArapStrikeBalance.SecondPartner].priuserdefnvc5 as PartnerPriuserdefnvc5",
                "[ArapStrikeBalance.SecondPartner].priuserdefdecm5 as PartnerPriuserdefdecm5",

                "ARAPStrikeBalanceSecondDetailDTO.DetailCode as InventoryCode",
                "ARAPStrikeBalanceSecondDetailDTO.DetailName as InventoryName",
                "Inventory.Specification as InventorySpecification",
                "Inventory.id as IdInventory",
                "Null as FreeItem0",
                "Null as FreeItem1",
                "Null as FreeItem2",
                "Null as FreeItem3",
                "Null as FreeItem4",
                "Null as FreeItem5",
                "Null as FreeItem6",
                "Null as FreeItem7",
                "Null as FreeItem8",
                "Null as FreeItem9",
                "Inventory.Priuserdefnvc1 as InventoryPriuserdefnvc1",
                "Inventory.Priuserdefdecm1 as InventoryPriuserdefdecm1",
                "Inventory.Priuserdefnvc2 as InventoryPriuserdefnvc2",
                "Inventory.Priuserdefdecm2 as InventoryPriuserdefdecm2",
                "Inventory.Priuserdefnvc3 as InventoryPriuserdefnvc3",
                "Inventory.Priuserdefdecm3 as InventoryPriuserdefdecm3",
                "Inventory.Priuserdefnvc4 as InventoryPriuserdefnvc4",
                "Inventory.Priuserdefdecm4 as InventoryPriuserdefdecm4",
                "Inventory.Priuserdefnvc5 as InventoryPriuserdefnvc5",
                "Inventory.Priuserdefdecm5 as InventoryPriuserdefdecm5",

                "null as UnitName",
                "null as Quantity",
                 "arapstrikebalanceseconddetaildto.origCurrentAmount as Amount",
                "isnull([arapstrikebalanceseconddetaildto].origCurrentAmount,0) as CancelOrigAmount",
                "(isnull(arapstrikebalanceseconddetaildto.origCurrentAmount,0) - ISNULL([arapstrikebalanceseconddetaildto].origCurrentAmount,0)) as NotCancelOrigAmount",
            };

            List<string> whereOqlList = new List<string>();

            //销售订单查询条件
            string saleOrderWhereOql = this.GetSaleOrderInWhereStringForPu(queryParameters, "");
            whereOqlList.Add(saleOrderWhereOql);

            //业务类型
            string busitypeOql = "ArapStrikeBalance.idBusiType='" + Ufida.T.SA.DTO.BusinessType.ArapPaymentToPayment.ID + "'";
            // This test reads a column of ArapStrikeBalance, so purchase lines whose LEFT JOIN
            // found no strike balance have a null idBusiType and drop out. The outer join
            // therefore acts like an inner join for that table.
            whereOqlList.Add(busitypeOql);

            //客户等于供应商
            string tempQueryWhere1 = @"ArapStrikeBalance.idfirstpartner=ArapStrikeBalance.idsecondpartner";
            // Both partner ids must be equal, so the partner columns read from SecondPartner also
            // name the first-side partner.
            whereOqlList.Add(tempQueryWhere1);

            //未签字
            string strUnAuditWhereString = this.GetUnAuditWhereString(VoucherType.ArapPaymentToPayment, "ArapStrikeBalance", queryParameters);
            // An empty result is skipped so the AND join never produces an empty term between two
            // ANDs.
            if (!string.IsNullOrEmpty(strUnAuditWhereString))
            {
                whereOqlList.Add(strUnAuditWhereString);
            }

            string allWhereOql = string.Join(" AND ", whereOqlList.ToArray());

            // The select list is passed as one comma-joined string, which FindFirstDetailTable
            // places verbatim after select distinct.
            return this.FindFirstDetailTable(string.Join(",", columns), allWhereOql);
        }

        /// <summary>
        /// 付款清算单
        /// </summary>
        /// <param name="selectFields"> </param>
        /// <param name="whereOql"></param>
        /// <returns></returns>
        public DataTable FindFirstDetailTable(string selectFields, string whereOql)
        {
            string temporaryTableSql = "";

            // The driving table is aliased PurchaseArrivalDetailDTO and the first-detail table
            // ARAPStrikeBalanceSecondDetailDTO, because the column list and the rewritten filter
            // refer to those aliases. The partner alias matches the bracketed
            // [ArapStrikeBalance.SecondPartner] names in the select list.
            string temporaryFromOql = @" PU_PurchaseArrival_b PurchaseArrivalDetailDTO 
                             LEFT OUTER JOIN [ARAP_StrikeBalance_FirstDetail] ARAPStrikeBalanceSecondDetailDTO ON PurchaseArrivalDetailDTO.id=ARAPStrikeBalanceSecondDetailDTO.VoucherDetailId
                             LEFT OUTER JOIN [ARAP_StrikeBalance] [ArapStrikeBalance] on ARAPStrikeBalanceSecondDetailDTO.idArapStrikeBalanceDTO=[ArapStrikeBalance].id
                             LEFT OUTER JOIN [AA_Inventory] [Inventory] ON [Inventory].id=[PurchaseArrivalDetailDTO].idInventory
                             LEFT OUTER JOIN [AA_Unit] [BaseUnit] ON [BaseUnit].id=PurchaseArrivalDetailDTO.idBaseUnit
                             LEFT OUTER JOIN [AA_Partner] [ArapStrikeBalance.SecondPartner] on [ArapStrikeBalance].idsecondpartner=[ArapStrikeBalance.secondPartner].id   ";
            // DISTINCT collapses identical rows, for example when two purchase lines of the same
            // inventory point at one strike-balance detail row, since no purchase line column is
            // selected.
            temporaryTableSql = "select distinct " + selectFields + " from " + temporaryFromOql;
            string fromString = "";
            // When the flag is false, the statement is rebuilt over PU_PurchaseInvoice_b with
            // identical joins and the same alias, so the select list and filter need no change.
            // Otherwise the purchase arrival text built above stands.
            if (!this.isAmountByPurchaseArrival)
            {
                fromString = @" PU_PurchaseInvoice_b PurchaseArrivalDetailDTO 
                             LEFT OUTER JOIN [ARAP_StrikeBalance_FirstDetail] ARAPStrikeBalanceSecondDetailDTO ON PurchaseArrivalDetailDTO.id=ARAPStrikeBalanceSecondDetailDTO.VoucherDetailId
                             LEFT OUTER JOIN [ARAP_StrikeBalance] [ArapStrikeBalance] on ARAPStrikeBalanceSecondDetailDTO.idArapStrikeBalanceDTO=[ArapStrikeBalance].id
                             LEFT OUTER JOIN [AA_Inventory] [Inventory] ON [Inventory].id=[PurchaseArrivalDetailDTO].idInventory
                             LEFT OUTER JOIN [AA_Unit] [BaseUnit] ON [BaseUnit].id=PurchaseArrivalDetailDTO.idBaseUnit
                             LEFT OUTER JOIN [AA_Partner] [ArapStrikeBalance.SecondPartner] on [ArapStrikeBalance].idsecondpartner=[ArapStrikeBalance.secondPartner].id   ";
                temporaryTableSql = "select distinct " + selectFields + " from " + fromString;
            }
            // No [Trace] alias exists in this FROM clause, so any [Trace].SourceVoucherDetailId in
            // the filter is redirected to the driving row's saleorderdetailid. String.Replace
            // matches case-sensitively, so only that exact spelling is rewritten.
            whereOql = whereOql.Replace("[Trace].SourceVoucherDetailId", "PurchaseArrivalDetailDTO.saleorderdetailid");

            if (whereOql != string.Empty)
            { temporaryTableSql = temporaryTableSql + " where " + whereOql; }

            // The statement runs through a session from DBSessionFactory, and its DataTable is
            // returned to Query's caller as produced.
            DBSession dbSession = DBSessionFactory.getDBSession();
            return dbSession.findDataTable(temporaryTableSql);
        }
    }
}
