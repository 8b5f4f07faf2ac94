/*
 * Builds and runs the strike-balance query for the sale-order trace report. It lists
 * receivable-to-payment offset vouchers whose first-side detail lines point at delivery or invoice
 * lines of the selected sale orders. Query assembles the column list and an AND-joined filter.
 * GetSaleOrderInWhereString picks the column the order filter uses, and FindFirstDetailTable
 * builds the FROM, appends the filter and runs it through a DB session. IsAmountBySaleDelivery is
 * read in both of those methods and must not change between the two calls, because the invoice
 * FROM has no SaleDeliverySourceRelation alias for the delivery-mode filter to use.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ufida.T.SA.DTO;

namespace Ufida.T.SA.Report.Service
{
    public class SaleOrderTraceArapReciveToPaymentQuery : AbstractSaleOrderTraceQuery
    {
        /// <summary>
        /// Unlike the receipt query, the filter string carries no ';' part, so FindFirstDetailTable
        /// uses it whole.
        /// </summary>
        public override System.Data.DataTable Query(Dictionary<string, object> queryParameters)
        {
                        // Rows are at detail level: VoucherDetailID and the inventory code and
                        // name come from the first-side offset line, and the other inventory
                        // columns come from the joined Inventory row. OrigAllowances is fixed at
                        // 0, and CancelOrigAmount is the line's current amount with null read as
                        // 0. Aliases match the receipt trace query in name and order.
                        string[] rs = new string[]
                {
                    "ARAPStrikeBalanceFirstDetailDTO.ID as VoucherDetailID"
                    ,"ArapStrikeBalance.ID as VoucherID"
                    ,"MenuCode='ARAP0305'"
                    ,"VoucherType='" + VoucherType.ArapReciveToPayment.Name + "'"
                    ,"CAST(ArapStrikeBalance.VoucherDate as nvarchar(10)) as VoucherDate"
                    ,"ArapStrikeBalance.Code as Code"
                    ,"[ArapStrikeBalance.FirstPartner].Code as CustomerCode"
                    ,"[ArapStrikeBalance.FirstPartner].Name as CustomerName"
                    ,"[ArapStrikeBalance.FirstPartner].priuserdefnvc1 as CustomerPriuserdefnvc1"
                    ,"[ArapStrikeBalance.FirstPartner].priuserdefdecm1 as CustomerPriuserdefdecm1"
                    ,"[ArapStrikeBalance.FirstPartner].priuserdefnvc2 as CustomerPriuserdefnvc2"
                    ,"[ArapStrikeBalance.FirstPartner].priuserdefdecm2 as CustomerPriuserdefdecm2"
                    ,"[ArapStrikeBalance.FirstPartner].priuserdefnvc3 as CustomerPriuserdefnvc3"
                    ,"[ArapStrikeBalance.FirstPartner].priuserdefdecm3 as CustomerPriuserdefdecm3"
                    ,"[ArapStrikeBalance.FirstPartner].priuserdefnvc4 as CustomerPriuserdefnvc4"
                    ,"[ArapStrikeBalance.FirstPartner].priuserdefdecm4 as CustomerPriuserdefdecm4"
                    ,"[ArapStrikeBalance.FirstPartner].priuserdefnvc5 as CustomerPriuserdefnvc5"
                    ,"[ArapStrikeBalance.FirstPartner].priuserdefdecm5 as CustomerPriuserdefdecm5"
                    ,"[ArapStrikeBalance.MarketingOrgan].Code as marketingOrganCode"
                    ,"[ArapStrikeBalance.MarketingOrgan].Name as marketingOrganName"
                    ,"[ArapStrikeBalance.FirstPartner.CustomerType].Name as CustomerType"
                    ,"ARAPStrikeBalanceFirstDetailDTO.DetailCode as InventoryCode"
                    ,"ARAPStrikeBalanceFirstDetailDTO.DetailName as InventoryName"
                    ,"Inventory.specification as InventorySpecification"
                    ,"Null as FreeItem0"
                    ,"Null as FreeItem1"
                    ,"Null as FreeItem2"
                    ,"Null as FreeItem3"
                    ,"Null as FreeItem4"
                    ,"Null as FreeItem5"
                    ,"Null as FreeItem6"
                    ,"Null as FreeItem7"
                    ,"Null as FreeItem8"
                    ,"Null as FreeItem9"
                    ,"Inventory.priuserdefnvc1 as InventoryPriuserdefnvc1"
                    ,"Inventory.priuserdefdecm1 as InventoryPriuserdefdecm1"
                    ,"Inventory.priuserdefnvc2 as InventoryPriuserdefnvc2"
                    ,"Inventory.priuserdefdecm2 as InventoryPriuserdefdecm2"
                    ,"Inventory.priuserdefnvc3 as InventoryPriuserdefnvc3"
                    ,"Inventory.priuserdefdecm3 as InventoryPriuserdefdecm3"
                    ,"Inventory.priuserdefnvc4 as InventoryPriuserdefnvc4"
                    ,"Inventory.priuserdefdecm4 as InventoryPriuserdefdecm4"
                    ,"Inventory.priuserdefnvc5 as InventoryPriuserdefnvc5"
                    ,"Inventory.priuserdefdecm5 as InventoryPriuserdefdecm5"
                    ,"null as UnitName"
                    ,"null as Quantity"
                    ,"ARAPStrikeBalanceFirstDetailDTO.origCurrentAmount as Amount"
                    , "0  as OrigAllowances"
                    ,"isnull(ARAPStrikeBalanceFirstDetailDTO.origCurrentAmount,0) as CancelOrigAmount"
                    ,"isnull(ARAPStrikeBalanceFirstDetailDTO.OrigCurrentAmount,0) - ISNULL(ARAPStrikeBalanceFirstDetailDTO.origCurrentAmount,0) as NotCancelOrigAmount"
                    ,"null as IdCustomer"
                    ,"Inventory.id as IdInventory"
                };
            List<string> whereOqlList = new List<string>();

            string saleOrderQuery = GetSaleOrderInWhereString(queryParameters);
            whereOqlList.Add(saleOrderQuery);

            // Offset vouchers are picked by business type ID rather than by a flag column, and the
            // ID is embedded as a quoted literal.
            string normalReceiveQuery = "ArapStrikeBalance.idBusiType='" + BusinessType.ArapReciveToPayment.ID + "'";
            whereOqlList.Add(normalReceiveQuery);

            // The unaudited condition is built against the ArapStrikeBalance alias and is added
            // only when GetUnAuditWhereString returns text.
            string statueFlag = this.GetUnAuditWhereString(VoucherType.ArapReciveToPayment, "ArapStrikeBalance", queryParameters);
            if (!string.IsNullOrEmpty(statueFlag))
                whereOqlList.Add(statueFlag);

            return FindFirstDetailTable(string.Join(",", rs), string.Join(" AND ", whereOqlList.ToArray()));
        }

        /// <summary>
        /// whereOql is appended as-is, so every column it references must exist as an alias in
        /// whichever FROM is chosen below.
        /// </summary>
        public DataTable FindFirstDetailTable(string selectFields, string whereOql)
        {
            // Delivery mode starts from the delivery source relation rows and reaches the offset
            // lines through their VoucherDetailID. Relation rows with no offset line get NULL
            // offset columns, and the business-type condition from Query then drops them, because
            // NULL never equals the ID.
            string strFrom = @"[SA_SaleDeliverySourceRelation] [SaleDeliverySourceRelation]
                             LEFT OUTER JOIN [ARAP_StrikeBalance_FirstDetail] [ArapStrikeBalanceFirstDetailDTO] ON SaleDeliverySourceRelation.idSaleDeliveryDetailDTO=ArapStrikeBalanceFirstDetailDTO.VoucherDetailID
                             LEFT OUTER JOIN [ARAP_StrikeBalance] [ArapStrikeBalance] on [ArapStrikeBalanceFirstDetailDTO].idArapStrikeBalanceDTO=[ArapStrikeBalance].id
                             LEFT OUTER JOIN [SA_SaleDelivery_b] [SaleDeliveryDetailDTO] ON [SaleDeliveryDetailDTO].id=SaleDeliverySourceRelation.idSaleDeliveryDetailDTO
                             LEFT OUTER JOIN [AA_Inventory] [Inventory] ON [Inventory].id=[SaleDeliveryDetailDTO].idInventory
                             LEFT OUTER JOIN [AA_Unit] [BaseUnit] ON [BaseUnit].id=[SaleDeliveryDetailDTO].idBaseUnit
                             LEFT OUTER JOIN [AA_Partner] [ArapStrikeBalance.FirstPartner] on [ArapStrikeBalance].idfirstpartner=[ArapStrikeBalance.FirstPartner].id
                             LEFT OUTER JOIN  [AA_MarketingOrgan] [ArapStrikeBalance.MarketingOrgan] on [ArapStrikeBalance.MarketingOrgan].id =[ArapStrikeBalance].idmarketingOrgan
                             LEFT OUTER JOIN  [eap_EnumItem] [ArapStrikeBalance.FirstPartner.CustomerType] on [ArapStrikeBalance.FirstPartner.CustomerType].id =[ArapStrikeBalance.FirstPartner].CustomerType ";
            string strQuerySql = "";
            strQuerySql = @"select distinct " + selectFields + " from " + strFrom;

            if (!IsAmountBySaleDelivery)
            {
                // Invoice mode starts from invoice lines aliased SaleDeliveryDetailDTO. This lets
                // the SaleOrderDetailId filter column chosen in GetSaleOrderInWhereString resolve
                // against invoice lines.
                string strFrom1 = @" SA_SaleInvoice_b SaleDeliveryDetailDTO   
                LEFT OUTER JOIN [ARAP_StrikeBalance_FirstDetail] [ArapStrikeBalanceFirstDetailDTO] ON SaleDeliveryDetailDTO.id=ArapStrikeBalanceFirstDetailDTO.voucherdetailId
                             LEFT OUTER JOIN [ARAP_StrikeBalance] [ArapStrikeBalance] on [ArapStrikeBalanceFirstDetailDTO].idArapStrikeBalanceDTO=[ArapStrikeBalance].id
                              LEFT OUTER JOIN [AA_Inventory] [Inventory] ON [Inventory].id=[SaleDeliveryDetailDTO].idInventory
                             LEFT OUTER JOIN [AA_Unit] [BaseUnit] ON [BaseUnit].id=SaleDeliveryDetailDTO.idBaseUnit
                             LEFT OUTER JOIN [AA_Partner] [ArapStrikeBalance.FirstPartner] on [ArapStrikeBalance].idfirstpartner=[ArapStrikeBalance.FirstPartner].id 
                             LEFT OUTER JOIN  [AA_MarketingOrgan] [ArapStrikeBalance.MarketingOrgan] on [ArapStrikeBalance.MarketingOrgan].id =[ArapStrikeBalance].idmarketingOrgan
                             LEFT OUTER JOIN  [eap_EnumItem] [ArapStrikeBalance.FirstPartner.CustomerType] on [ArapStrikeBalance.FirstPartner.CustomerType].id =[ArapStrikeBalance.FirstPartner].CustomerType ";

                strQuerySql = @"select distinct " + selectFields + " from " + strFrom1;
            }

            // An empty filter leaves the query with no WHERE clause.
            if (whereOql != string.Empty)
            {
                strQuerySql = strQuerySql + " where " + whereOql;
            }

            Ufida.T.EAP.Dal.DBSession dbSession = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            return dbSession.findDataTable(strQuerySql);
        }

        /// <summary>
        /// Follows the same flag as FindFirstDetailTable. Invoice lines carry SaleOrderDetailId
        /// directly, while in delivery mode the order line is read from the source relation table.
        /// </summary>
        protected override string GetSaleOrderInWhereString(Dictionary<string, object> queryParameters)
        {
            string orderSql = GetSaleOrderDetailIdSql(queryParameters, "");
            if (!IsAmountBySaleDelivery)
            {
                return "SaleDeliveryDetailDTO.SaleOrderDetailId IN (" + orderSql + ")";
            }

            return "SaleDeliverySourceRelation.SourceVoucherDetailID IN (" + orderSql + ")";
        }

    }
}
