/*
 * Lists prepayment strike balances of one business type whose second-detail rows point at purchase
 * detail lines of the selected sale orders. Query takes the sale order condition from its own
 * GetSaleOrderInWhereString override, ANDs it with the business type and optional unaudited terms,
 * and passes the columns and filter to FindSecondDetailTable. That method selects over purchase
 * arrival or purchase invoice lines, depending on the inherited isAmountByPurchaseArrival flag,
 * and executes through a DBSession. Partner, marketing organ and customer type all come from the
 * balance's first partner side.
 */
using System.Collections.Generic;
using System.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.SA.DTO;

namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// 销售订单执行跟踪明细表[预付款冲销单跟踪]
    /// </summary>
    public class SaleOrderTraceArapPrePaymentToPayment : AbstractSaleOrderTraceQuery
    {
        public override DataTable Query(Dictionary<string, object> queryParameters)
        {
            // VoucherDate is cast to nvarchar(10), so this column comes back as text of at most
            // ten characters rather than as a date value. Inventory code and name come from the
            // strike-balance detail row. Id, specification and user-defined fields come from the
            // purchase line's AA_Inventory row, so they are null when that line has no inventory.
            string[] columns = new string[] {
                "ArapStrikeBalanceSecondDetailDTO.ID as VoucherDetailID",
                "ArapStrikeBalance.ID as VoucherID",
                "MenuCode='ARAP0302'",
                "VoucherType='" + VoucherType.ArapPrePaymentToPayment.Name + "'",
                "CAST(ArapStrikeBalance.VoucherDate as nvarchar(10)) as VoucherDate",
                "ArapStrikeBalance.Code as Code",

                "[ArapStrikeBalance.FirstPartner].Code as PartnerCode",
                "[ArapStrikeBalance.FirstPartner].Name as PartnerName",
                "[ArapStrikeBalance.FirstPartner].priuserdefnvc1 as PartnerPriuserdefnvc1",
                "[ArapStrikeBalance.FirstPartner].priuserdefdecm1 as PartnerPriuserdefdecm1",
                "[ArapStrikeBalance.FirstPartner].priuserdefnvc2 as PartnerPriuserdefnvc2",
                "[ArapStrikeBalance.FirstPartner].priuserdefdecm2 as PartnerPriuserdefdecm2",
                "[ArapStrikeBalance.FirstPartner].priuserdefnvc3 as PartnerPriuserdefnvc3",
                "[ArapStrikeBalance.FirstPartner].priuserdefdecm3 as PartnerPriuserdefdecm3",
                "[ArapStrikeBalance.FirstPartner].priuserdefnvc4 as PartnerPriuserdefnvc4",
                "[ArapStrikeBalance.FirstPartner].priuserdefdecm4 as PartnerPriuserdefdecm4",
                "[ArapStrikeBalance.FirstPartner].priuserdefnvc5 as PartnerPriuserdefnvc5",
                "[ArapStrikeBalance.FirstPartner].priuserdefdecm5 as PartnerPriuserdefdecm5",

                "[ArapStrikeBalance.MarketingOrgan].Code as marketingOrganCode",
                "[ArapStrikeBalance.MarketingOrgan].Name as marketingOrganName",
                "[ArapStrikeBalance.FirstPartner.CustomerType].Name as CustomerType",

                "Inventory.id as IdInventory",
                "ArapStrikeBalanceSecondDetailDTO.DetailCode as InventoryCode",
                "ArapStrikeBalanceSecondDetailDTO.DetailName as InventoryName",
                "Inventory.Specification as InventorySpecification",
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
                "ArapStrikeBalanceSecondDetailDTO.origCurrentAmount as Amount",
                "0 as OrigAllowances",
                "isnull([ArapStrikeBalanceSecondDetailDTO].origCurrentAmount,0) as CancelOrigAmount",
                "isnull(ArapStrikeBalanceSecondDetailDTO.origCurrentAmount,0) - ISNULL([ArapStrikeBalanceSecondDetailDTO].origCurrentAmount,0) as NotCancelOrigAmount"
            };

            List<string> whereOqlList = new List<string>();

            //销售订单查询条件
            string linkSaleOrderWhereOql = this.GetSaleOrderInWhereString(queryParameters);
            // The override below binds this condition directly to
            // PurchaseArrivalDetailDTO.SaleOrderDetailId. Unlike FindFirstDetailTable, no column
            // rewrite is needed before execution.
            whereOqlList.Add(linkSaleOrderWhereOql);

            //业务类型
            string busitypeOql = "ArapStrikeBalance.idBusiType='" + Ufida.T.SA.DTO.BusinessType.ArapPrePaymentToPayment.ID + "'";
            // Because this tests a column of ArapStrikeBalance, purchase lines with no matching
            // strike balance have a null idBusiType and fall out. The LEFT JOIN to that table thus
            // behaves like an inner join.
            whereOqlList.Add(busitypeOql);

            //未签字
            string strUnAuditWhereString = this.GetUnAuditWhereString(VoucherType.ArapPrePaymentToPayment, "ArapStrikeBalance", queryParameters);
            // Only a non-empty unaudited condition is added, which keeps the AND-joined text free
            // of empty terms.
            if (!string.IsNullOrEmpty(strUnAuditWhereString))
            {
                whereOqlList.Add(strUnAuditWhereString);
            }

            string allWhereOql = string.Join(" AND ", whereOqlList.ToArray());

            // The columns go over as one comma-joined string that FindSecondDetailTable places
            // verbatim after select distinct.
            return this.FindSecondDetailTable(string.Join(",", columns), allWhereOql);
        }

        /// <summary>
        /// 获取预付款冲销单第二部分临时表
        /// </summary>
        /// <param name="selectFields"></param>
        /// <param name="whereOql"></param>
        /// <returns></returns>
        public DataTable FindSecondDetailTable(string selectFields, string whereOql)
        {
            // The customer type name is found by joining eap_EnumItem on the first partner's
            // CustomerType id, so a partner without a type yields a null CustomerType column. The
            // dotted bracketed aliases match the names used in the select list.
            string fromString = @"[PU_PurchaseArrival_b] [PurchaseArrivalDetailDTO]
                             LEFT OUTER JOIN [ARAP_StrikeBalance_SecondDetail] [ArapStrikeBalanceSecondDetailDTO] ON PurchaseArrivalDetailDTO.id=ArapStrikeBalanceSecondDetailDTO.VoucherDetailID
                             LEFT OUTER JOIN [ARAP_StrikeBalance] [ArapStrikeBalance] on [ArapStrikeBalanceSecondDetailDTO].idArapStrikeBalanceDTO=[ArapStrikeBalance].id                         
                             LEFT OUTER JOIN [AA_Inventory] [Inventory] ON [Inventory].id=[PurchaseArrivalDetailDTO].idInventory
                             LEFT OUTER JOIN [AA_Unit] [BaseUnit] ON [BaseUnit].id=[PurchaseArrivalDetailDTO].idBaseUnit
                             LEFT OUTER JOIN [AA_Partner] [ArapStrikeBalance.firstPartner] on [ArapStrikeBalance].idfirstpartner=[ArapStrikeBalance.firstPartner].id
                             LEFT OUTER JOIN  [AA_MarketingOrgan] [ArapStrikeBalance.MarketingOrgan] on [ArapStrikeBalance.MarketingOrgan].id =[ArapStrikeBalance].idmarketingOrgan
                             LEFT OUTER JOIN  [eap_EnumItem] [ArapStrikeBalance.firstPartner.CustomerType] on [ArapStrikeBalance.firstPartner.CustomerType].id =[ArapStrikeBalance.firstPartner].CustomerType ";
            // DISTINCT merges rows that repeat when several purchase lines with the same inventory
            // point at one strike-balance detail row.
            string temporaryTableSql = "select distinct " + selectFields + " from " + fromString;
            // When the flag is false, the statement is rebuilt over PU_PurchaseInvoice_b under the
            // same alias, so the column list, joins and filter apply unchanged.
            if (!this.isAmountByPurchaseArrival)
            {
                fromString = @" [PU_PurchaseInvoice_b] [PurchaseArrivalDetailDTO]
                             LEFT OUTER JOIN [ARAP_StrikeBalance_SecondDetail] [ArapStrikeBalanceSecondDetailDTO] ON PurchaseArrivalDetailDTO.id=ArapStrikeBalanceSecondDetailDTO.VoucherDetailID
                             LEFT OUTER JOIN [ARAP_StrikeBalance] [ArapStrikeBalance] on [ArapStrikeBalanceSecondDetailDTO].idArapStrikeBalanceDTO=[ArapStrikeBalance].id                         
                             LEFT OUTER JOIN [AA_Inventory] [Inventory] ON [Inventory].id=[PurchaseArrivalDetailDTO].idInventory
                             LEFT OUTER JOIN [AA_Unit] [BaseUnit] ON [BaseUnit].id=[PurchaseArrivalDetailDTO].idBaseUnit
                             LEFT OUTER JOIN [AA_Partner] [ArapStrikeBalance.firstPartner] on [ArapStrikeBalance].idfirstpartner=[ArapStrikeBalance.firstPartner].id
                             LEFT OUTER JOIN  [AA_MarketingOrgan] [ArapStrikeBalance.MarketingOrgan] on [ArapStrikeBalance.MarketingOrgan].id =[ArapStrikeBalance].idmarketingOrgan
                             LEFT OUTER JOIN  [eap_EnumItem] [ArapStrikeBalance.firstPartner.CustomerType] on [ArapStrikeBalance.firstPartner.CustomerType].id =[ArapStrikeBalance.firstPartner].CustomerType ";
                temporaryTableSql = "select distinct " + selectFields + " from " + fromString;
            }
            // Query always supplies the business type term, so the WHERE branch is taken on that
            // path. An empty whereOql from another caller would return every joined purchase line.
            if (whereOql != string.Empty)
            {
                temporaryTableSql = temporaryTableSql + " where " + whereOql;
            }
            // The statement runs through a session from DBSessionFactory, and the DataTable comes
            // back as produced.
            DBSession dbSession = DBSessionFactory.getDBSession();
            return dbSession.findDataTable(temporaryTableSql);
        }

        /// <summary>
        /// Replaces the inherited sale order condition for this query. Query reaches this version
        /// through its this.GetSaleOrderInWhereString call.
        /// </summary>
        protected override string GetSaleOrderInWhereString(Dictionary<string, object> queryParameters)
        {
            string saleOrderDetailIdSql = GetSaleOrderDetailIdSql(queryParameters, "");
            // The text from GetSaleOrderDetailIdSql, called with an empty table name, is embedded
            // as is. It must select a single column of sale order detail ids for the IN test to be
            // valid SQL.
            return "PurchaseArrivalDetailDTO.SaleOrderDetailId IN (" + saleOrderDetailIdSql + ")";
        }
    }
}
