/*
 * Builds and runs a sale-order tracing report that totals base quantities per inventory item,
 * unit, free item values, inventory user-defined fields, brand and delivery date. The quantities
 * are ordered, delivered, sold-out, invoiced and not-yet-sold-out, and the report also totals
 * received and strike-balance amounts. GetTable produces an inner SQL statement with one row per
 * sale order detail. It computes each follow-on quantity with correlated subqueries over
 * source-relation tables, then fills its placeholder tokens from the workflow setting, voucher
 * states and the query parameters. Query wraps that statement as a derived table, joins the
 * inventory again to read its labor-cost flag, and groups the detail rows up to item level.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Depend.Dependency;
using Ufida.T.SA.DTO;
using Ufida.T.EAP.DBLayer.HelperDao;
using Ufida.T.SM.VoucherSetting.DTO;
using Ufida.T.EAP.DBLayer;
using System.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.SA.BusinessEntity;
using Ufida.T.EAP.AopBase;

namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// Uses the base trace query's helpers IsAmountBySaleDelivery, FormatForSalePay, ForSaleSetter
    /// and GetSaleOrderDetailIdSql, and overrides two of its filter hooks, both of which GetTable
    /// calls directly.
    /// </summary>
    public class SaleInforQuery : AbstractSaleOrderTraceQuery
    {
        /// <summary>
        /// Expects queryParameters to hold TreeNodeType, and also ID when the node type is
        /// Customer, SaleOrder or SaleOrderDetailDTO, because GetTable reads both through the
        /// indexer; a missing key raises KeyNotFoundException.
        /// </summary>
        public override DataTable Query(Dictionary<string, object> queryParameters)
        {
            // Column names here are the aliases produced by GetTable, except IsLaborCost, which is
            // read from the re-joined AA_Inventory. Labor-cost items report 0 sold-out and 0
            // unsold quantity whatever their detail rows hold: two detail rows with sold-out 3 and
            // 5 give 8 for a normal item but 0 for a labor-cost one. ReceiveAmount and
            // ARAPStrikeBalanceAmount are not among the literal inner columns, so they have to
            // come from the FormatForSalePay and ForSaleSetter fragments.
            string[] selects = new string[]
            {
                "InventoryID as idInventory",
                "InventoryCode",
                "InventoryName",
                "InventorySpecification",
                "UnitName",
                "FreeItem0",
                "FreeItem1",
                "FreeItem2",
                "FreeItem3",
                "FreeItem4",
                "FreeItem5",
                "FreeItem6",
                "FreeItem7",
                "FreeItem8",
                "FreeItem9",
                "InventoryPriuserdefnvc1",
                "InventoryPriuserdefdecm1",
                "InventoryPriuserdefnvc2",
                "InventoryPriuserdefdecm2",
                "InventoryPriuserdefnvc3",
                "InventoryPriuserdefdecm3",
                "InventoryPriuserdefnvc4",
                "InventoryPriuserdefdecm4",
                "InventoryPriuserdefnvc5",
                "InventoryPriuserdefdecm5",
                "InventoryProductInfo",
                "SUM(BaseQuantity) as BaseQuantity",
                "SUM(DeliveryQuantity) as DeliveryQuantity",
                "(case when inventory.IsLaborCost=1 then 0 else Sum(saleoutquantity) end ) AS saleoutquantity",
                "SUM(InvoiceQuantity) as InvoiceQuantity",
                "(case when inventory.IsLaborCost=1 then 0 else Sum(unsaleoutquantity) end ) AS unsaleoutquantity",
                "SUM(ReceiveAmount) as ReceiveAmount",
                "SUM(ARAPStrikeBalanceAmount) as ARAPStrikeBalanceAmount",
                " DeliveryDate ",
                };

            string strSelect = string.Join(",", selects);
            string strSql = "SELECT " + strSelect + " FROM " + GetTable(queryParameters);
            // Every non-aggregated select column appears here, plus UnitID and
            // Inventory.IsLaborCost; the IsLaborCost entry is what lets the CASE expressions
            // reference it outside an aggregate. A plain column added to selects must be added
            // here too, or the database rejects the statement. Grouping by UnitID as well as
            // UnitName keeps two units with the same name in separate rows.
            strSql += @" GROUP BY InventoryID,InventoryCode,InventoryName,InventorySpecification,UnitID,UnitName,
FreeItem0,FreeItem1,FreeItem2,FreeItem3,FreeItem4,FreeItem5,FreeItem6,FreeItem7,FreeItem8,FreeItem9,
InventoryPriuserdefnvc1,InventoryPriuserdefdecm1,InventoryPriuserdefnvc2,InventoryPriuserdefdecm2,InventoryPriuserdefnvc3,InventoryPriuserdefdecm3,InventoryPriuserdefnvc4,InventoryPriuserdefdecm4,InventoryPriuserdefdecm4,InventoryPriuserdefnvc5,InventoryPriuserdefdecm5,InventoryProductInfo,Inventory.IsLaborCost,
deliveryDate
";

            // No parameters are bound, so every value the statement needs was already embedded as
            // text by GetTable.
            DBSession session = DBSessionFactory.getUserCtrlTranSession();
            return session.findDataTable(strSql);
        }

        /// <summary>
        /// When the base result is non-empty it gets a leading ' and ', so it can be pasted
        /// straight after the existing condition in each correlated subquery, as in
        /// "SourceVoucherDetailId=SaleOrderDetailDTO.ID and &lt;condition&gt;". An empty result
        /// stays empty, which leaves that subquery without a voucher-state filter.
        /// </summary>
        protected override string GetUnAuditWhereString(VoucherTypeDTO voucherType, string voucherHeader, Dictionary<string, object> queryParameters)
        {
            string whereString = base.GetUnAuditWhereString(voucherType, voucherHeader, queryParameters);
            if(whereString != string.Empty)
            {
                return " and " + whereString;
            }
            return whereString;
        }

        /// <summary>
        /// The text from GetSaleOrderDetailIdSql sits inside IN (...), so it has to be a SELECT of
        /// detail IDs or a list of quoted IDs. It is the only condition in the inner WHERE, so it
        /// alone decides which sale order detail rows the report covers.
        /// </summary>
        protected override string GetSaleOrderInWhereString(Dictionary<string, object> queryParameters)
        {
            string strId = GetSaleOrderDetailIdSql(queryParameters, "");
            return "SaleOrderDetailDTO.ID IN (" + strId + ")";
        }


        /// <summary>
        /// Returns a FROM source for Query: the inner SELECT in parentheses, aliased a and
        /// left-joined to AA_Inventory as inventory. Grouping by SaleOrderDetailDTO.id gives one
        /// row per detail line, so SUM(BaseQuantity) is that line's base quantity with NULL read as
        /// 0.
        /// </summary>
        private string GetTable(Dictionary<string, object> queryParameters)
        {
            // DeliveryQuantity sums the delivery source-relation quantities that point at this
            // detail row, filtered by the delivery voucher-state fragment. When the workflow flag
            // is 'true', SaleOutQuantity equals that same delivery sum. Otherwise it sums
            // stock-record relations whose record is outbound (rddirectionflag=0) and of one of
            // the two listed voucher types; the 'idVoucherType is not null' test drops relations
            // whose record failed that join. InvoiceQuantity sums invoice source relations the
            // same way. Each subquery is wrapped in isnull, so a line with no follow-on vouchers
            // yields 0.
            string[] selects = new string[]
                    {
                        "Inventory.Id as InventoryID",
                        "Inventory.Code as InventoryCode",
                        "Inventory.Name as InventoryName",
                        "Inventory.Specification as InventorySpecification",
                        "BaseUnit.Name as UnitName",
                        "BaseUnit.ID as UnitID",
                        "SaleOrderDetailDTO.freeItem0 as FreeItem0",
                        "SaleOrderDetailDTO.freeItem1 as FreeItem1",
                        "SaleOrderDetailDTO.freeItem2 as FreeItem2",
                        "SaleOrderDetailDTO.freeItem3 as FreeItem3",
                        "SaleOrderDetailDTO.freeItem4 as FreeItem4",
                        "SaleOrderDetailDTO.freeItem5 as FreeItem5",
                        "SaleOrderDetailDTO.freeItem6 as FreeItem6",
                        "SaleOrderDetailDTO.freeItem7 as FreeItem7",
                        "SaleOrderDetailDTO.freeItem8 as FreeItem8",
                        "SaleOrderDetailDTO.freeItem9 as FreeItem9",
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
                        "Brand.Name as InventoryProductInfo",
                        "SaleOrderDetailDTO.deliveryDate as  deliveryDate ",
                        "SUM(isnull(SaleOrderDetailDTO.BaseQuantity,0)) as BaseQuantity",
                        @"isnull(
                (
                SELECT SUM(isnull(SaleDeliverySourceRelation.BaseQuantity,0)) FROM SA_SaleDeliverySourceRelation SaleDeliverySourceRelation 
                LEFT JOIN SA_SaleDelivery SaleDelivery ON SaleDelivery.id=SaleDeliverySourceRelation.voucherId
                WHERE SaleDeliverySourceRelation.SourceVoucherDetailId=SaleOrderDetailDTO.ID {SaleDelivery.VoucherState}
                )
                ,0)
                as DeliveryQuantity",
                @"
                    case
                        when '{SAWorkflow}'='true' then
                            isnull((SELECT SUM(isnull(SaleDeliverySourceRelation.BaseQuantity,0)) FROM SA_SaleDeliverySourceRelation SaleDeliverySourceRelation 
                            LEFT JOIN SA_SaleDelivery SaleDelivery ON SaleDelivery.id=SaleDeliverySourceRelation.voucherId
                            WHERE SaleDeliverySourceRelation.SourceVoucherDetailId=SaleOrderDetailDTO.ID {SaleDelivery.VoucherState}
                            ),0)
                        else
                            isnull((SELECT SUM(isnull(RDRecordSourceRelation.BaseQuantity,0)) FROM ST_RDRecordSourceRelation RDRecordSourceRelation 
                            LEFT JOIN ST_RDRecord_b RDRecordDetailDTO on RDRecordDetailDTO.id=RDRecordSourceRelation.idRDRecordDetailDTO
                            LEFT JOIN ST_RDRecord RDRecord ON RDRecordDetailDTO.idRDRecordDTO= RDRecord.id and RDRecord.rddirectionflag=0 and RDRecord.idVoucherType in ('BB007F33-C0F0-4A19-8588-1E0E314D1F56','EB475F0D-3379-4568-BB37-77877E830594')
                            WHERE RDRecordSourceRelation.SourceVoucherDetailId=SaleOrderDetailDTO.ID and RDRecord.idVoucherType is not null {RDRecord.VoucherState}),0)
                    end           
                 as SaleOutQuantity",
                        @"isnull((SELECT SUM(isnull(SaleInvoiceSourceRelation.BaseQuantity,0)) FROM [SA_SaleInvoiceSourceRelation] SaleInvoiceSourceRelation
                  LEFT JOIN SA_SaleInvoice SaleInvoice on SaleInvoiceSourceRelation.voucherId =SaleInvoice.id
                  WHERE SaleInvoiceSourceRelation.SourceVoucherDetailId=SaleOrderDetailDTO.ID {SaleInvoice.VoucherState}),0) as InvoiceQuantity",
                        @"(CASE SaleOrder.VoucherState
        WHEN  '{Effictive}' THEN 
                                 case
                                         when
                                            (
                                                isnull(SUM(isnull(SaleOrderDetailDTO.BaseQuantity,0)),0)
                                                - 
                                                (
                                                    case
                                                    when '{SAWorkflow}'='true' then
                                                        isnull((SELECT SUM(isnull(SaleDeliverySourceRelation.BaseQuantity,0)) FROM SA_SaleDeliverySourceRelation SaleDeliverySourceRelation 
                                                        LEFT JOIN SA_SaleDelivery SaleDelivery ON SaleDelivery.id=SaleDeliverySourceRelation.voucherId
                                                        WHERE SaleDeliverySourceRelation.SourceVoucherDetailId=SaleOrderDetailDTO.ID {SaleDelivery.VoucherState}
                                                        ),0)
                                                    else
                                                        isnull((SELECT SUM(isnull(RDRecordSourceRelation.BaseQuantity,0)) FROM ST_RDRecordSourceRelation RDRecordSourceRelation 
                                                        LEFT JOIN ST_RDRecord_b RDRecordDetailDTO on RDRecordDetailDTO.id=RDRecordSourceRelation.idRDRecordDetailDTO
                                                        LEFT JOIN ST_RDRecord RDRecord ON RDRecordDetailDTO.idRDRecordDTO= RDRecord.id and RDRecord.rddirectionflag=0 and RDRecord.idVoucherType in ('BB007F33-C0F0-4A19-8588-1E0E314D1F56','EB475F0D-3379-4568-BB37-77877E830594')
                                                        WHERE RDRecordSourceRelation.SourceVoucherDetailId=SaleOrderDetailDTO.ID and RDRecord.idVoucherType is not null {RDRecord.VoucherState}),0)
                                                    end           
                                                )
                                            )<0   then 0
                                         else
                                                isnull(SUM(isnull(SaleOrderDetailDTO.BaseQuantity,0)),0)
                                                - 
                                                (
                                                    case
                                                    when '{SAWorkflow}'='true' then
                                                        isnull((SELECT SUM(isnull(SaleDeliverySourceRelation.BaseQuantity,0)) FROM SA_SaleDeliverySourceRelation SaleDeliverySourceRelation 
                                                        LEFT JOIN SA_SaleDelivery SaleDelivery ON SaleDelivery.id=SaleDeliverySourceRelation.voucherId
                                                        WHERE SaleDeliverySourceRelation.SourceVoucherDetailId=SaleOrderDetailDTO.ID {SaleDelivery.VoucherState}
                                                        ),0)
                                                    else
                                                        isnull((SELECT SUM(isnull(RDRecordSourceRelation.BaseQuantity,0)) FROM ST_RDRecordSourceRelation RDRecordSourceRelation 
                                                        LEFT JOIN ST_RDRecord_b RDRecordDetailDTO on RDRecordDetailDTO.id=RDRecordSourceRelation.idRDRecordDetailDTO
                                                        LEFT JOIN ST_RDRecord RDRecord ON RDRecordDetailDTO.idRDRecordDTO= RDRecord.id and RDRecord.rddirectionflag=0 and RDRecord.idVoucherType in ('BB007F33-C0F0-4A19-8588-1E0E314D1F56','EB475F0D-3379-4568-BB37-77877E830594')
                                                        WHERE RDRecordSourceRelation.SourceVoucherDetailId=SaleOrderDetailDTO.ID and RDRecord.idVoucherType is not null {RDRecord.VoucherState}),0)
                                                    end           
                                                )
                                   end


        WHEN  '{Close}' THEN  
                              case 
                                    when
                                          (
                                             ( isnull((SELECT SUM(isnull(SaleDeliverySourceRelation.BaseQuantity,0)) FROM SA_SaleDeliverySourceRelation SaleDeliverySourceRelation 
                                                LEFT JOIN SA_SaleDelivery SaleDelivery ON SaleDelivery.id=SaleDeliverySourceRelation.voucherId
                                                WHERE SaleDeliverySourceRelation.SourceVoucherDetailId=SaleOrderDetailDTO.ID {SaleDelivery.VoucherState}),0)
                                              )
                                             -
                                                (
                                                    case
                                                    when '{SAWorkflow}'='true' then
                                                        isnull((SELECT SUM(isnull(SaleDeliverySourceRelation.BaseQuantity,0)) FROM SA_SaleDeliverySourceRelation SaleDeliverySourceRelation 
                                                        LEFT JOIN SA_SaleDelivery SaleDelivery ON SaleDelivery.id=SaleDeliverySourceRelation.voucherId
                                                        WHERE SaleDeliverySourceRelation.SourceVoucherDetailId=SaleOrderDetailDTO.ID {SaleDelivery.VoucherState}
                                                        ),0)
                                                    else
                                                        isnull((SELECT SUM(isnull(RDRecordSourceRelation.BaseQuantity,0)) FROM ST_RDRecordSourceRelation RDRecordSourceRelation 
                                                        LEFT JOIN ST_RDRecord_b RDRecordDetailDTO on RDRecordDetailDTO.id=RDRecordSourceRelation.idRDRecordDetailDTO
                                                        LEFT JOIN ST_RDRecord RDRecord ON RDRecordDetailDTO.idRDRecordDTO= RDRecord.id and RDRecord.rddirectionflag=0 and RDRecord.idVoucherType in ('BB007F33-C0F0-4A19-8588-1E0E314D1F56','EB475F0D-3379-4568-BB37-77877E830594')
                                                        WHERE RDRecordSourceRelation.SourceVoucherDetailId=SaleOrderDetailDTO.ID and RDRecord.idVoucherType is not null {RDRecord.VoucherState}),0)
                                                    end           
                                                )
                                           ) <0 then 0
                                     else
                                             ( isnull((SELECT SUM(isnull(SaleDeliverySourceRelation.BaseQuantity,0)) FROM SA_SaleDeliverySourceRelation SaleDeliverySourceRelation 
                                                LEFT JOIN SA_SaleDelivery SaleDelivery ON SaleDelivery.id=SaleDeliverySourceRelation.voucherId
                                                WHERE SaleDeliverySourceRelation.SourceVoucherDetailId=SaleOrderDetailDTO.ID {SaleDelivery.VoucherState}),0)
                                              )
                                             -
                                                (
                                                    case
                                                    when '{SAWorkflow}'='true' then
                                                        isnull((SELECT SUM(isnull(SaleDeliverySourceRelation.BaseQuantity,0)) FROM SA_SaleDeliverySourceRelation SaleDeliverySourceRelation 
                                                        LEFT JOIN SA_SaleDelivery SaleDelivery ON SaleDelivery.id=SaleDeliverySourceRelation.voucherId
                                                        WHERE SaleDeliverySourceRelation.SourceVoucherDetailId=SaleOrderDetailDTO.ID {SaleDelivery.VoucherState}
                                                        ),0)
                                                    else
                                                        isnull((SELECT SUM(isnull(RDRecordSourceRelation.BaseQuantity,0)) FROM ST_RDRecordSourceRelation RDRecordSourceRelation 
                                                        LEFT JOIN ST_RDRecord_b RDRecordDetailDTO on RDRecordDetailDTO.id=RDRecordSourceRelation.idRDRecordDetailDTO
                                                        LEFT JOIN ST_RDRecord RDRecord ON RDRecordDetailDTO.idRDRecordDTO= RDRecord.id and RDRecord.rddirectionflag=0 and RDRecord.idVoucherType in ('BB007F33-C0F0-4A19-8588-1E0E314D1F56','EB475F0D-3379-4568-BB37-77877E830594')
                                                        WHERE RDRecordSourceRelation.SourceVoucherDetailId=SaleOrderDetailDTO.ID and RDRecord.idVoucherType is not null {RDRecord.VoucherState}),0)
                                                    end           
                                                )
                                 end
    END
)
as UnSaleOutQuantity",
                        FormatForSalePay(),
                        ForSaleSetter(),
                    };


            // UnSaleOutQuantity depends on the order state, floored at 0. For an effective order
            // it is ordered minus sold-out: ordered 10 with sold-out 4 gives 6, and sold-out 12
            // gives 0. For a closed order it is delivered minus sold-out, so 7 delivered and 4
            // sold-out give 3. With the workflow flag on, sold-out equals delivered, so a closed
            // order shows 0. Any other state falls through a CASE with no ELSE and yields NULL,
            // which the outer SUM skips.
            string strSelect = string.Join(",", selects);
            // The left outer joins keep detail rows whose inventory, unit or brand is missing,
            // leaving those columns NULL. Brand is read from the enumeration items of one fixed
            // enum id, matched on the inventory's productInfo.
            string strSql = @"SELECT  " + strSelect + @"
                                FROM [SA_SaleOrder_b] [SaleOrderDetailDTO]
                                LEFT OUTER JOIN [SA_SaleOrder] [SaleOrder] on [SaleOrderDetailDTO].idSaleOrderDTO=[SaleOrder].id
                                LEFT OUTER JOIN [AA_Partner] [SaleOrder.Customer] on [SaleOrder].idcustomer=[SaleOrder.Customer].id
                                LEFT OUTER JOIN [AA_Person] [SaleOrder.Clerk] on [SaleOrder].idClerk=[SaleOrder.Clerk].id
                                LEFT OUTER JOIN [AA_Currency] [SaleOrder.Currency] on [SaleOrder].idcurrency=[SaleOrder.Currency].id
                                LEFT OUTER JOIN [AA_Inventory] [Inventory] on [SaleOrderDetailDTO].idinventory=[Inventory].id
                                LEFT OUTER JOIN (select * from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37') [Brand] on [Inventory].productInfo=[Brand].id
                                LEFT OUTER JOIN [AA_Unit] [BaseUnit] on [Inventory].idUnit=[BaseUnit].id
                                ";
            // Placeholders are filled by plain text substitution over the whole statement, so each
            // occurrence is replaced, in the literal columns and in the appended fragments alike.
            // bool.ToString yields 'True' or 'False', and ToLower makes it match the lower-case
            // literal it is compared with.
            strSql = strSql.Replace("{SAWorkflow}", SASqlHelper.IsSAWorkFlow().ToString().ToLower());
            // The state ids are inserted inside quotes, so the UnSaleOutQuantity CASE compares
            // SaleOrder.VoucherState against their text form.
            strSql = strSql.Replace("{Effictive}", VoucherState.Effective.Id.ToString());
            strSql = strSql.Replace("{Close}", VoucherState.Closed.Id.ToString());
            // These two placeholders, and the flag placeholders below, do not occur in the literal
            // columns. They change the statement only if the FormatForSalePay or ForSaleSetter
            // fragments contain them; otherwise Replace leaves the text as it is.
            strSql = strSql.Replace("{ArapPreReciveToRecive}", BusinessType.ArapPreReciveToRecive.ID.ToString());
            strSql = strSql.Replace("{ArapReciveToPayment}", BusinessType.ArapReciveToPayment.ID.ToString());
            // Computed once and reused by each flag placeholder below. It always starts with ' and
            // ', so it is appended after a leading condition and never used alone.
            string detailWhereSql = getDetailWhereSql(queryParameters);
            // Only the presence of the ContainsUnAudit key matters, not its value. When the key is
            // present, the flag placeholders get the neutral ' 1=1 ' lead condition instead of the
            // fixed voucher-state id required otherwise.
            if (queryParameters.ContainsKey("ContainsUnAudit"))
            {
                // For {flagBySourceR} the detail filter is rewritten to SaleDeliverySourceRelation
                // columns, so it matches on the relation's source order or source detail id. The
                // default ' and 1 = 1 ' passes through unchanged.
                strSql = strSql.Replace("{flagBySourceR}", " 1=1 " + detailWhereSql.Replace(" and SaleDeliveryDetailDTO.saleOrderId = ", " and SaleDeliverySourceRelation.sourceVoucherId = ")
                    .Replace(" and SaleDeliveryDetailDTO.saleOrderDetailId = ", " and SaleDeliverySourceRelation.sourceVoucherDetailId = "));
                strSql = strSql.Replace("{flaga}", " 1=1 " + detailWhereSql);
                strSql = strSql.Replace("{flagb}", " 1=1 " + detailWhereSql);
            }
            else
            {
                // Without ContainsUnAudit, receive-payment and strike-balance rows are restricted
                // to one fixed voucher-state id, with the same detail filter appended.
                strSql = strSql.Replace("{flagBySourceR}", "  ArapReceivePayment.voucherstate='CB61249F-8222-44E0-B177-61FBC108AB61' " + detailWhereSql.Replace(" and SaleDeliveryDetailDTO.saleOrderId = ", " and SaleDeliverySourceRelation.sourceVoucherId = ")
                    .Replace(" and SaleDeliveryDetailDTO.saleOrderDetailId = ", " and SaleDeliverySourceRelation.sourceVoucherDetailId = "));
                strSql = strSql.Replace("{flaga}", "  ArapReceivePayment.voucherstate='CB61249F-8222-44E0-B177-61FBC108AB61' " + detailWhereSql);
                strSql = strSql.Replace("{flagb}", "  ArapStrikeBalance.voucherstate='CB61249F-8222-44E0-B177-61FBC108AB61' " + detailWhereSql);
            }
            
            // The Customer match is exact and case-sensitive, unlike the lower-cased tests in
            // getDetailWhereSql. For a customer node, the strike-balance placeholder filters on
            // the customer ID from the parameters, embedded as a quoted literal. For any other
            // node, it ties the strike balance's first partner to the order's customer.
            if (queryParameters["TreeNodeType"].ToString().Equals("Customer"))
            {
                // Decides whether the customer is read from the delivery header alias or the
                // invoice header alias.
                if (IsAmountBySaleDelivery)
                {
                    strSql = strSql.Replace("{flagCustomerArapStrikeBalance}", " [SA_SaleDeliveryDTO].idcustomer = '" + EscapeSqlValue(queryParameters["ID"]) + "' " + detailWhereSql);
                }
                else
                {
                    strSql = strSql.Replace("{flagCustomerArapStrikeBalance}", " [SA_SaleInvoiceDTO].idcustomer = '" + EscapeSqlValue(queryParameters["ID"]) + "' " + detailWhereSql);
                }
                
            }
            else
            {
                strSql = strSql.Replace("{flagCustomerArapStrikeBalance}", "  saleorder.idcustomer = [ArapStrikeBalance].idfirstpartner  " + detailWhereSql);
            }
            // Each voucher-state placeholder gets the override's output: either empty or ' and
            // <condition>' on the given header alias. The two strike-balance kinds share the
            // ArapStrikeBalance alias but pass different voucher types.
            strSql = strSql.Replace("{SaleDelivery.VoucherState}", GetUnAuditWhereString(VoucherType.SaleDelivery, "SaleDelivery", queryParameters));
            strSql = strSql.Replace("{RDRecord.VoucherState}", GetUnAuditWhereString(VoucherType.SaleOut, "RDRecord", queryParameters));
            strSql = strSql.Replace("{ArapReceivePayment.VoucherState}", GetUnAuditWhereString(VoucherType.ArapReceive, "ArapReceivePayment", queryParameters));
            strSql = strSql.Replace("{SaleInvoice.VoucherState}", GetUnAuditWhereString(VoucherType.SaleInvoice, "SaleInvoice", queryParameters));
            strSql = strSql.Replace("{ArapPreReciveToRecive.VoucherState}", GetUnAuditWhereString(VoucherType.ArapPreReciveToRecive, "ArapStrikeBalance", queryParameters));
            strSql = strSql.Replace("{ArapReciveToPayment.VoucherState}", GetUnAuditWhereString(VoucherType.ArapReciveToPayment, "ArapStrikeBalance", queryParameters));

            // The list always holds this single entry, so the Count check below always passes and
            // the inner statement always gets a WHERE clause.
            List<string> whereList = new List<string>();
            whereList.Add(GetSaleOrderInWhereString(queryParameters));

            if (whereList.Count > 0)
            {
                strSql = strSql + " WHERE " + string.Join(" AND ", whereList.ToArray());
            }

            // Grouping by detail id keeps one row per sale order detail. SaleOrder.VoucherState is
            // included because the UnSaleOutQuantity CASE reads it outside an aggregate.
            // saleorder.idcustomer is included because the non-customer strike-balance condition
            // references it.
            strSql += @" GROUP BY SaleOrderDetailDTO.id,[SaleOrderDetailDTO].idSaleorderdto ,SaleOrder.VoucherState,saleorder.idcustomer,Inventory.id,Inventory.Code,Inventory.Name,Inventory.Specification,SaleOrderDetailDTO.idBaseUnit,BaseUnit.Name,BaseUnit.ID,
SaleOrderDetailDTO.freeItem0,SaleOrderDetailDTO.freeItem1,SaleOrderDetailDTO.freeItem2,SaleOrderDetailDTO.freeItem3,SaleOrderDetailDTO.freeItem4,SaleOrderDetailDTO.freeItem5,SaleOrderDetailDTO.freeItem6,SaleOrderDetailDTO.freeItem7,SaleOrderDetailDTO.freeItem8,SaleOrderDetailDTO.freeItem9,
Inventory.priuserdefnvc1,Inventory.priuserdefdecm1,Inventory.priuserdefnvc2,Inventory.priuserdefdecm2,Inventory.priuserdefnvc3,Inventory.priuserdefdecm3,Inventory.priuserdefnvc4,Inventory.priuserdefdecm4,Inventory.Priuserdefdecm4,Inventory.priuserdefnvc5,Inventory.priuserdefdecm5,Brand.Name,
SaleOrderDetailDTO.deliveryDate
";
            // The outer query reads IsLaborCost through the alias inventory, which is why the
            // inner result is joined to AA_Inventory again on its InventoryID column.
            return "(" + strSql + ") as a left join AA_Inventory inventory on inventory.id=a.inventoryid ";
        }
        /// <summary>
        /// Returns a fragment that always begins with ' and '. For TreeNodeType 'SaleOrder' and ID
        /// 'A1' it is " and SaleDeliveryDetailDTO.saleOrderId = 'A1' "; for 'SaleOrderDetailDTO'
        /// the column is saleOrderDetailId. Any other type gives the no-op ' and 1 = 1 '. The type
        /// test ignores case, and ID is read only for those two types.
        /// </summary>
        private string getDetailWhereSql(Dictionary<string, object> queryParameters)
        {
            string strDetailWhere = " and 1 = 1 ";
            if (queryParameters["TreeNodeType"].ToString().ToLower().Equals("saleorderdetaildto"))
            {
                strDetailWhere = " and SaleDeliveryDetailDTO.saleOrderDetailId = '" + EscapeSqlValue(queryParameters["ID"]) + "' ";
            }
            if (queryParameters["TreeNodeType"].ToString().ToLower().Equals("saleorder"))
            {
                strDetailWhere = " and SaleDeliveryDetailDTO.saleOrderId = '" + EscapeSqlValue(queryParameters["ID"]) + "' ";
            }
            return strDetailWhere;
        }

        /// <summary>
        /// Doubles each single quote so the value stays one SQL string literal: it's becomes it''s.
        /// A null value becomes an empty string through Convert.ToString.
        /// </summary>
        private static string EscapeSqlValue(object value)
        {
            return Convert.ToString(value).Replace("'", "''");
        }
    }
}
