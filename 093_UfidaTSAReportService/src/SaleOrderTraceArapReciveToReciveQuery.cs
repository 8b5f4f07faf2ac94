/*
 * Builds and runs one SQL query that links sale orders to strike-balance detail rows of the
 * ArapReciveToRecive business type, and returns the rows as a DataTable. Query fixes the column
 * list and a filter joined with AND. FindSecondDetailTable adds a join chain that starts from sale
 * delivery lines, or from sale invoice lines when the inherited isAmountBySaleDelivery is false,
 * and executes the statement through a DB session. Detail rows come from
 * ARAP_StrikeBalance_FirstDetail, and only strike balances whose first and second partner ids
 * match are kept.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// The inherited isAmountBySaleDelivery field is read each time a query runs, so its current
    /// value decides which line table the trace starts from.
    /// </summary>
    public class SaleOrderTraceArapReciveToReciveQuery : AbstractSaleOrderTraceQuery
    {
        /// <summary>
        /// The select list combines strike-balance, partner, marketing-organ and inventory columns
        /// with constant or NULL columns such as the FreeItem set, UnitName and Quantity.
        /// MenuCode='ARAP0303' is the T-SQL alias = expression form, giving a MenuCode column with
        /// that literal on every row. VoucherDate is returned in its stored type, not cast to text.
        /// </summary>
        public override DataTable Query(Dictionary<String, object> queryParameters)
        {
           
                    // 定义查询列.每一项的格式为：表名.列名 as 别名
                     String[] selectFields = new String[]{  "ArapStrikeBalanceFirstDetailDTO.ID as VoucherDetailID",        
                                                            "ArapStrikeBalance.ID as VoucherID",						                                                                                                                                                        
                                                            "MenuCode='ARAP0303'",
                                                        "VoucherType='" + Ufida.T.SA.DTO.VoucherType.ArapReciveToRecive.Name + "'",
                                                        "ArapStrikeBalance.VoucherDate as VoucherDate",
                                                        "ArapStrikeBalance.Code as Code",
                                                        "[ArapStrikeBalance.FirstPartner].Code as CustomerCode",                                                        
                                                        "[ArapStrikeBalance.FirstPartner].Name as CustomerName",
                                                        "[ArapStrikeBalance.FirstPartner].priuserdefnvc1 as CustomerPriuserdefnvc1",
				                                        "[ArapStrikeBalance.FirstPartner].priuserdefdecm1 as CustomerPriuserdefdecm1",
				                                        "[ArapStrikeBalance.FirstPartner].priuserdefnvc2 as CustomerPriuserdefnvc2",
				                                        "[ArapStrikeBalance.FirstPartner].priuserdefdecm2 as CustomerPriuserdefdecm2",
				                                        "[ArapStrikeBalance.FirstPartner].priuserdefnvc3 as CustomerPriuserdefnvc3",
				                                        "[ArapStrikeBalance.FirstPartner].priuserdefdecm3 as CustomerPriuserdefdecm3",
				                                        "[ArapStrikeBalance.FirstPartner].priuserdefnvc4 as CustomerPriuserdefnvc4",
				                                        "[ArapStrikeBalance.FirstPartner].priuserdefdecm4 as CustomerPriuserdefdecm4",
				                                        "[ArapStrikeBalance.FirstPartner].priuserdefnvc5 as CustomerPriuserdefnvc5",
				                                        "[ArapStrikeBalance.FirstPartner].priuserdefdecm5 as CustomerPriuserdefdecm5",
                                                        "[ArapStrikeBalance.MarketingOrgan].Code as marketingOrganCode",						
                                                        "[ArapStrikeBalance.MarketingOrgan].Name as marketingOrganName",						            	                                                            
                                                        "[ArapStrikeBalance.FirstPartner.CustomerType].Name as CustomerType",
                                                        "ArapStrikeBalanceFirstDetailDTO.DetailCode as InventoryCode",
				                                        "ArapStrikeBalanceFirstDetailDTO.DetailName as InventoryName",
                                                        "Inventory.specification as InventorySpecification",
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
				                                        "Inventory.priuserdefnvc1 as InventoryPriuserdefnvc1",
				                                        "Inventory.priuserdefdecm1 as InventoryPriuserdefdecm1",
				                                        "Inventory.priuserdefnvc2 as InventoryPriuserdefnvc2",
				                                        "Inventory.priuserdefdecm2 as InventoryPriuserdefdecm2",
				                                        "Inventory.priuserdefnvc3 as InventoryPriuserdefnvc3",
				                                        "Inventory.priuserdefdecm3 as InventoryPriuserdefdecm3",
				                                        "Inventory.priuserdefnvc4 as InventoryPriuserdefnvc4",
				                                        "Inventory.priuserdefdecm4 as InventoryPriuserdefdecm4",
				                                        "Inventory.priuserdefnvc5 as InventoryPriuserdefnvc5",
				                                        "Inventory.priuserdefdecm5 as InventoryPriuserdefdecm5",	
                                                        "null as UnitName",						
                                                        "null as Quantity",						
                                                        "ArapStrikeBalanceFirstDetailDTO.origCurrentAmount as Amount",						
                                                        "0 as OrigAllowances",						
                                                        "isnull([ArapStrikeBalanceFirstDetailDTO].origCurrentAmount,0) as CancelOrigAmount",						
                                                         "isnull(ArapStrikeBalanceFirstDetailDTO.origCurrentAmount,0) - ISNULL([ArapStrikeBalanceFirstDetailDTO].origCurrentAmount,0) as NotCancelOrigAmount",						
                                                        "null as IdCustomer",						
                                                        "Inventory.id as IdInventory",				
                                                   };
               	        
                        
             // where条件
             List<String> conditions = new List<String>();          
            

            // 销售订单条件
            String saleOrderInWhereString = GetSaleOrderInWhereString(queryParameters);
            // The sale-order condition uses the SaleDeliveryDetailDTO alias. FindSecondDetailTable
            // keeps that alias for both the delivery and invoice tables, so this condition fits
            // either branch.
            conditions.Add(saleOrderInWhereString);         		
            //业务类型
            String conditionBusinesstype="ArapStrikeBalance.idBusiType='" + Ufida.T.SA.DTO.BusinessType.ArapReciveToRecive.ID + "'";
            // The business-type ID is inserted as quoted text. A line without a matching strike
            // balance has a NULL idBusiType under the left join and fails this test, so only lines
            // tied to such strike balances survive.
            conditions.Add(conditionBusinesstype);	
            //客户
            String condition1="ArapStrikeBalance.idfirstpartner=ArapStrikeBalance.idsecondpartner";
            // Customer columns come from the first partner, and this condition ensures they also
            // describe the second partner. A strike balance with either partner id NULL fails the
            // comparison in SQL and is excluded.
            conditions.Add(condition1);			
            //条件
            String conditionUnAuditRed = GetUnAuditWhereString(Ufida.T.SA.DTO.VoucherType.ArapReciveToRecive, 
                                                              "ArapStrikeBalance", 
                                                              queryParameters);
            // Only a non-empty result is added, because String.Join would otherwise end the filter
            // with a bare " AND ".
            if (!string.IsNullOrEmpty(conditionUnAuditRed))
            {
                conditions.Add(conditionUnAuditRed);
            }                                   		            
                   		
			
            // 查询
            string oql = String.Join(" AND ", conditions.ToArray());
            // With three conditions always present, the joined filter is never empty here. A
            // typical result reads "X IN (...) AND ArapStrikeBalance.idBusiType='...' AND
            // ArapStrikeBalance.idfirstpartner=ArapStrikeBalance.idsecondpartner".
            return this.FindSecondDetailTable(String.Join(",", selectFields), oql);
        }
        /// <summary>
        /// Builds a SELECT DISTINCT statement from the given columns and filter and runs it. The
        /// chain maps the alias ArapStrikeBalanceFirstDetailDTO to ARAP_StrikeBalance_FirstDetail,
        /// linked to the starting line by VoucherDetailID and to its header by
        /// idArapStrikeBalanceDTO. Any alias a caller uses must appear in this chain.
        /// </summary>
        public DataTable FindSecondDetailTable(string selectFields, string whereOql)
        {
            //到销售出库单
            string fromOql = @" SA_SaleDelivery_b SaleDeliveryDetailDTO                               
    LEFT OUTER JOIN [ARAP_StrikeBalance_FirstDetail] [ArapStrikeBalanceFirstDetailDTO] ON SaleDeliveryDetailDTO.id=ArapStrikeBalanceFirstDetailDTO.VoucherDetailID
    LEFT OUTER JOIN [ARAP_StrikeBalance] [ArapStrikeBalance] on [ArapStrikeBalanceFirstDetailDTO].idArapStrikeBalanceDTO=[ArapStrikeBalance].id
    LEFT OUTER JOIN [AA_Inventory] [Inventory] ON [Inventory].id=[SaleDeliveryDetailDTO].idInventory
    LEFT OUTER JOIN [AA_Unit] [BaseUnit] ON [BaseUnit].id=SaleDeliveryDetailDTO.idBaseUnit
    LEFT OUTER JOIN [AA_Partner] [ArapStrikeBalance.FirstPartner] on [ArapStrikeBalance].idfirstpartner=[ArapStrikeBalance.FirstPartner].id
    LEFT OUTER JOIN  [AA_MarketingOrgan] [ArapStrikeBalance.MarketingOrgan] on [ArapStrikeBalance.MarketingOrgan].id =[ArapStrikeBalance].idmarketingOrgan
     LEFT OUTER JOIN  [eap_EnumItem] [ArapStrikeBalance.FirstPartner.CustomerType] on [ArapStrikeBalance.FirstPartner.CustomerType].id =[ArapStrikeBalance.FirstPartner].CustomerType";
            // The delivery-based statement is built first and kept unless the invoice branch below
            // replaces it.
            string sqlStr = "select distinct " + selectFields + " from " + fromOql;
            //到销售发票
            if (!isAmountBySaleDelivery)
            {

                // When isAmountBySaleDelivery is false, SA_SaleInvoice_b becomes the starting
                // table under the same SaleDeliveryDetailDTO alias. The same join columns are
                // used, so nothing else in the statement has to change.
                fromOql = @" SA_SaleInvoice_b SaleDeliveryDetailDTO                               
    LEFT OUTER JOIN [ARAP_StrikeBalance_FirstDetail] [ArapStrikeBalanceFirstDetailDTO] ON SaleDeliveryDetailDTO.id=ArapStrikeBalanceFirstDetailDTO.VoucherDetailID
    LEFT OUTER JOIN [ARAP_StrikeBalance] [ArapStrikeBalance] on [ArapStrikeBalanceFirstDetailDTO].idArapStrikeBalanceDTO=[ArapStrikeBalance].id
    LEFT OUTER JOIN [AA_Inventory] [Inventory] ON [Inventory].id=[SaleDeliveryDetailDTO].idInventory
    LEFT OUTER JOIN [AA_Unit] [BaseUnit] ON [BaseUnit].id=SaleDeliveryDetailDTO.idBaseUnit
    LEFT OUTER JOIN [AA_Partner] [ArapStrikeBalance.FirstPartner] on [ArapStrikeBalance].idfirstpartner=[ArapStrikeBalance.FirstPartner].id
    LEFT OUTER JOIN  [AA_MarketingOrgan] [ArapStrikeBalance.MarketingOrgan] on [ArapStrikeBalance.MarketingOrgan].id =[ArapStrikeBalance].idmarketingOrgan
    LEFT OUTER JOIN  [eap_EnumItem] [ArapStrikeBalance.FirstPartner.CustomerType] on [ArapStrikeBalance.FirstPartner.CustomerType].id =[ArapStrikeBalance.FirstPartner].CustomerType";
                // This overwrites the earlier statement entirely.
                sqlStr = "select distinct " + selectFields + " from " + fromOql;
            }
            // An empty filter leaves the statement without a WHERE clause, which returns every
            // joined row.
            if (whereOql != String.Empty)
                sqlStr += " where " + whereOql;

            // The text is executed as built through a session from DBSessionFactory, and the
            // resulting table goes straight back to Query.
            Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            return session.findDataTable(sqlStr);

        }
        /// <summary>
        /// The IN subquery comes from GetSaleOrderDetailIdSql and must be valid inside IN (...),
        /// such as a one-column select of detail ids. Each starting line is matched through its
        /// saleOrderDetailId.
        /// </summary>
        protected override String GetSaleOrderInWhereString(Dictionary<String, object> queryParameters)
        {
            String detailIdSql = base.GetSaleOrderDetailIdSql(queryParameters, "");
            return "SaleDeliveryDetailDTO.saleOrderDetailId IN (" + detailIdSql + ")";
        }


    }
}
