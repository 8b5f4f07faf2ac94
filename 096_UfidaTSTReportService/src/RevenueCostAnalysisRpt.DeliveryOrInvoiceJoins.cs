/*
 * Builds the join layout for a report that starts from sales delivery lines and adds their
 * headers, master data, and per-line totals from stock dispatch records and sales invoices. Each
 * dictionary key is the alias that later ON conditions refer to. Each value comes from
 * ReportSqlBuilder.GetLeftTableMapping, which takes a table or derived table, a join keyword, the
 * alias it hangs from and the ON condition. The dispatch and invoice entries are grouped
 * subqueries that split quantities and amounts into sums before the period and sums inside it. Two
 * instance fields are also read from MetaDataProcessor, and the static method cannot use them.
 */
using System.Collections.Generic;
using Ufida.T.BAP.BusinessApplication.Report.Execution;
using Ufida.T.BAP.Util;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.Base.Report;
namespace Ufida.T.ST.Report.Service
{
    public partial class RevenueCostAnalysisRpt : ExecutionReportTemplateBase, IReportAssociate
    {
        /// <summary>
        /// Field initializer, so it runs on each instance construction. It calls
        /// MetaDataProcessor.GetProperty with the keys "SA" and "SAAccount".
        /// </summary>
        private string ComfirmBy = MetaDataProcessor.GetProperty("SA", "SAAccount");
        /// <summary>
        /// Read the same way with the keys "UA" and "QuantityPrecision". It is kept as a string
        /// exactly as GetProperty returns it.
        /// </summary>
        private string QuantityPrecision = MetaDataProcessor.GetProperty("UA", "QuantityPrecision");
        /// <summary>
        /// Static and stateless: each call builds a new set of mappings from the literal SQL below.
        /// Callers can therefore change the result without affecting later calls.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> SaleDelivery_Or_RDRecord_OR_Invoice_InvoiceAccount()
        {
            // The keys double as table aliases. Entries whose parent alias is defined further
            // down, such as RDDepartment hanging from RDRecord, depend on the key rather than on
            // where the entry sits in this method.
            Dictionary<string, Dictionary<string, string>> dictionary = new Dictionary<string, Dictionary<string, string>>();
            // The root of the join tree. It is the only entry that uses " from", has no parent
            // alias and no condition, and passes "true" as the last argument.
            dictionary["SaleDelivery_b"] = ReportSqlBuilder.GetLeftTableMapping("SA_SaleDelivery_b", " from", "", "", "true");
            // An inner join, so a delivery line survives only if its header has the fixed
            // voucherState id and passes the source-type test. The explicit "is null" branch is
            // required. Without it, NOT IN would evaluate to unknown for a NULL
            // idsourcevouchertype and drop deliveries that have no source voucher. Deliveries
            // sourced from either of the two listed voucher types are excluded.
            dictionary["SaleDelivery"] = ReportSqlBuilder.GetLeftTableMapping("SA_SaleDelivery", " inner join ", "SaleDelivery_b", "(SaleDelivery_b.idSaleDeliveryDTO=SaleDelivery.id  and SaleDelivery.voucherState='CB61249F-8222-44E0-B177-61FBC108AB61' and (SaleDelivery.idsourcevouchertype is null or SaleDelivery.idsourcevouchertype NOT IN ('BB007F33-C0F0-4A19-8588-1E0E314D1F56','EB475F0D-3379-4568-BB37-77877E830594')) )", "false");
            // Left joins like this one keep the delivery row even when the referenced id has no
            // match. In that case the joined columns come back NULL.
            dictionary["BusinessType"] = ReportSqlBuilder.GetLeftTableMapping("AA_BusiType", " left join ", "SaleDelivery", "SaleDelivery.IDBusinesstype=BusinessType.id", "false");
            dictionary["Customer"] = ReportSqlBuilder.GetLeftTableMapping("AA_Partner", " left join ", "SaleDelivery", "SaleDelivery.idcustomer=Customer.id", "false");
            // Chained from Customer rather than SaleDelivery. A NULL or unmatched customer
            // therefore also leaves the class empty.
            dictionary["CustomerClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass", " left join ", "Customer", "Customer.idpartnerClass=CustomerClass.id", "false");
            // The department here comes from the customer record, not from the delivery. Compare
            // RDDepartment and SADepartment, which come from the dispatch and invoice headers.
            dictionary["SaleDepartment"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "Customer", "Customer.IDSaledepartment=SaleDepartment.id", "false");
            dictionary["SaleMan"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person", " left join ", "Customer", "Customer.IDSaleman=SaleMan.id", "false");
            // An inner join, so a delivery line whose idinventory matches no inventory row is
            // dropped from the report entirely.
            dictionary["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory", " inner join ", "SaleDelivery_b", "SaleDelivery_b.idinventory=Inventory.id", "false");
            // Restricted to enum items of one fixed enum id before joining. Only those items can
            // match Inventory.productInfo.
            dictionary["Brand"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37' )  ", " left join ", "Inventory", "Brand.ID=Inventory.productInfo", "false");
            dictionary["InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass", " left join ", "Inventory", "InventoryClass.id=Inventory.idInventoryClass", "false");
            // Also an inner join. A line must have a matching unit to appear, in addition to the
            // Inventory requirement above.
            dictionary["Unit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit", " inner join ", "SaleDelivery_b", "SaleDelivery_b.idunit=Unit.id", "false");
            // Hangs from Inventory, so it needs that join to have succeeded. Being an inner join,
            // an inventory without a matching base unit also drops the line.
            dictionary["InventoryBaseUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " inner join ", "Inventory", "Inventory.idunit=InventoryBaseUnit.id", "false");
            dictionary["Currency"] = ReportSqlBuilder.GetLeftTableMapping("AA_Currency", " left join ", "SaleDelivery", "SaleDelivery.idcurrency=Currency.id", "false");
            // Picks one of two fixed VoucherType rows depending on IsBeforeSystemInuse. A value of
            // 0 selects the first id and 1 selects the second. Any other value, or NULL, matches
            // neither row, so the VoucherType columns stay NULL.
            dictionary["VoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType", " left join ", "SaleDelivery", "(VoucherType.ID='5794D3DD-7FE4-4B5C-AF53-D21DDC13BF16' AND 0=SaleDelivery.IsBeforeSystemInuse) OR (VoucherType.ID='201720E7-82F9-4C1F-AEA9-0892A121EACD' AND 1=SaleDelivery.IsBeforeSystemInuse)", "false");
            dictionary["RD_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan  ", " left join ", "SaleDelivery", "SaleDelivery.idmarketingOrgan=RD_MarketingOrgan.id", "false");
            // Refers to the RDRecord alias, defined further down in this method. When a delivery
            // line has no dispatch row, this department is NULL too.
            dictionary["RDDepartment"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department  ", " left join ", "RDRecord", "RDRecord.iddepartment=RDDepartment.id", "false");
            dictionary["RDClerk"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person  ", " left join ", "RDRecord", "RDRecord.idClerk=RDClerk.id", "false");
            dictionary["RDProject"] = ReportSqlBuilder.GetLeftTableMapping("AA_Project  ", " left join ", "RDRecord", "RDRecord.idProject=RDProject.id", "false");
            // Two levels deep: delivery line, then RDRecord, then RDProject, then this. A gap at
            // any level leaves the class NULL.
            dictionary["RDProjectClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass  ", " left join ", "RDProject", "RDProject.idClass=RDProjectClass.id", "false");
            dictionary["DispatchStyle"] = ReportSqlBuilder.GetLeftTableMapping("AA_RDStyle  ", " left join ", "RDRecord", "RDRecord.idRDStyle=DispatchStyle.id", "false");
            dictionary["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse  ", " left join ", "RDRecord", "RDRecord.idwarehouse=Warehouse.id", "false");
            // Enum items from two fixed enum ids, joined on the invoice's invoiceType. The invoice
            // subquery below repeats the same lookup inside itself.
            dictionary["SaleInvoiceType"] = ReportSqlBuilder.GetLeftTableMapping("(select id,name from eap_EnumItem where idEnum in('7864EAB3-C36C-4FF3-8CD3-144421143864','B79BCD7D-F20D-4F83-859B-72DBB068A027'))  ", " left join ", "SaleInvoice", " SaleInvoice.invoiceType=SaleInvoiceType.id", "false");
            dictionary["SADepartment"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "SaleInvoice", "SaleInvoice.iddepartment=SADepartment.id", "false");
            dictionary["SAClerk"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person", " left join ", "SaleInvoice", "SaleInvoice.idClerk=SAClerk.id", "false");
            dictionary["SAProject"] = ReportSqlBuilder.GetLeftTableMapping("AA_Project", " left join ", "SaleInvoice", "SaleInvoice.IDProject=SAProject.id", "false");
            // Parallel to RDProjectClass, but reached through the invoice's project instead of the
            // dispatch record's project.
            dictionary["SAProjectClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass  ", " left join ", "SAProject", "SAProject.idClass=SAProjectClass.id", "false");
            dictionary["RDRecord"] = ReportSqlBuilder.GetLeftTableMapping(@"( SELECT  * ,
                            ( CASE xx.BaseQuantity
                                WHEN 0 THEN 0
                                ELSE xx.Amount / xx.BaseQuantity
                              END ) AS BasePrice ,
                            ( CASE xx.PrevDispatchBaseQuantity
                                WHEN 0 THEN 0
                                ELSE xx.PrevDispatchOrigAmount
                                     / xx.PrevDispatchBaseQuantity
                              END ) AS PrevDispatchBasePrice ,
                            ( CASE xx.CurDispatchBaseQuantity
                                WHEN 0 THEN 0
                                ELSE xx.CurDispatchOrigAmount
                                     / xx.CurDispatchBaseQuantity
                              END ) AS CurDispatchBasePrice
                    FROM    ( SELECT --数量字段
                                        RDSR.sourceVoucherDetailId sourceVoucherDetailId,
                                        RDRecord_b.sourceVoucherDetailId rdsourceVoucherDetailId,
                                        MIN(CAST(RDRecordx.Code AS VARCHAR(36))) Code ,           
                                        MIN(CAST(RDRecordx.iddepartment AS VARCHAR(36))) iddepartment ,
                                        MIN(CAST(RDRecordx.IDRDStyle AS VARCHAR(36))) IDRDStyle ,
                                        MIN(CAST(RDRecord_b.IDProject AS VARCHAR(36))) IDProject ,
                                        MIN(CAST(idVoucherType AS VARCHAR(36))) idVoucherType ,   
                                        MIN(CAST(RDRecordx.idClerk AS VARCHAR(36))) idClerk ,
                                        MIN(CAST(RDRecord_b.IDWarehouse AS VARCHAR(36))) IDWarehouse ,
                                        MIN(CAST(RDRecord_b.FreeItem0 AS NVARCHAR(100))) FreeItem0 ,
                                        MIN(CAST(RDRecord_b.FreeItem1 AS NVARCHAR(100))) FreeItem1 ,
                                        MIN(CAST(RDRecord_b.FreeItem2 AS NVARCHAR(100))) FreeItem2 ,
                                        MIN(CAST(RDRecord_b.FreeItem3 AS NVARCHAR(100))) FreeItem3 ,
                                        MIN(CAST(RDRecord_b.FreeItem4 AS NVARCHAR(100))) FreeItem4 ,
                                        MIN(CAST(RDRecord_b.FreeItem5 AS NVARCHAR(100))) FreeItem5 ,
                                        MIN(CAST(RDRecord_b.FreeItem6 AS NVARCHAR(100))) FreeItem6 ,
                                        MIN(CAST(RDRecord_b.FreeItem7 AS NVARCHAR(100))) FreeItem7 ,
                                        MIN(CAST(RDRecord_b.FreeItem8 AS NVARCHAR(100))) FreeItem8 ,
                                        MIN(CAST(RDRecord_b.FreeItem9 AS NVARCHAR(100))) FreeItem9 ,
                                        SUM(CASE WHEN RDRecordx.voucherdate BETWEEN {$BeginDate}
                                                              AND
                                                              {$EndDate}
                                                 THEN ISNULL(RDRecord_b.BaseQuantity,0)
                                                 ELSE 0
                                            END) BaseQuantity ,
                                        SUM(CASE WHEN RDRecordx.voucherdate BETWEEN {$BeginDate}
                                                              AND
                                                              {$EndDate}
                                                 THEN RDRecord_b.Amount
                                                 ELSE 0
                                            END) Amount ,
                                        SUM(CASE WHEN RDRecordx.voucherdate < {$BeginDate}
                                                 THEN ISNULL(RDRecord_b.BaseQuantity,0)
                                                 ELSE 0
                                            END) PrevDispatchBaseQuantity ,
                                        SUM(CASE WHEN RDRecordx.voucherdate < {$BeginDate}
                                                 THEN RDRecord_b.Amount
                                                 ELSE 0
                                            END) PrevDispatchOrigAmount ,
                                        SUM(CASE WHEN RDRecordx.voucherdate BETWEEN {$BeginDate}
                                                              AND
                                                              {$EndDate}
                                                 THEN ISNULL(RDRecord_b.BaseQuantity,0)
                                                 ELSE 0
                                            END) CurDispatchBaseQuantity ,
                                        SUM(CASE WHEN RDRecordx.voucherdate BETWEEN {$BeginDate}
                                                              AND
                                                              {$EndDate}
                                                 THEN RDRecord_b.Amount
                                                 ELSE 0
                                            END) CurDispatchOrigAmount
                              FROM      ST_RDRecordSourceRelation RDSR
                                        INNER JOIN ST_RDRecord RDRecordx ON RDSR.VoucherId = RDRecordx.id
                                        INNER JOIN ST_RDRecord_b RDRecord_b ON RDSR.idRDRecordDetailDTO = RDRecord_b.id
                                        LEFT JOIN AA_Department AS RDDepartment ON RDRecordx.iddepartment = RDDepartment.id
                                        LEFT JOIN AA_Person AS RDClerk ON RDRecordx.idClerk = RDClerk.id
                                        LEFT JOIN AA_Project AS RDProject ON RDRecord_b.idProject = RDProject.id
                                        LEFT JOIN AA_ProjectClass AS RDProjectClass ON RDProject.idClass = RDProjectClass.id
                                        LEFT JOIN AA_Warehouse AS Warehouse ON RDRecord_b.idwarehouse = Warehouse.id
                                        LEFT JOIN AA_RDStyle AS DispatchStyle ON RDRecordx.idRDStyle = DispatchStyle.id
                              WHERE     RDSR.idsourcevouchertype in ('5794D3DD-7FE4-4B5C-AF53-D21DDC13BF16','201720E7-82F9-4C1F-AEA9-0892A121EACD')
                                        AND RDRecordx.voucherState = 'CB61249F-8222-44E0-B177-61FBC108AB61'
                              GROUP BY  RDRecord_b.sourceVoucherDetailId,RDSR.sourceVoucherDetailId
                            ) xx
                  )", " left join ", "SaleDelivery_b", "(RDRecord.sourceVoucherDetailId=SaleDelivery_b.id AND RDRecord.rdsourceVoucherDetailId=SaleDelivery_b.id)", "false");
            // Grouped by the relation's source-detail id alone, giving one row per delivery line,
            // which the ON condition matches against SaleDelivery_b.id. The extra WHERE test
            // xSaleInvoice_b.sourceVoucherDetailId = SISR.sourceVoucherDetailId keeps only invoice
            // lines that point at the same delivery line as their relation row. Prices here divide
            // the summed discountAmount by the summed base quantity. Example: 1170 over 10 gives
            // 117. Quantities are not wrapped in ISNULL. If every quantity in a group is NULL, the
            // sum is NULL, the CASE falls through to ELSE, and the price comes out NULL rather
            // than 0. The inner joins to SaleInvoiceType, SADepartment, SAClerk, SAProject and
            // SAProjectClass supply no columns to the grouped output. Those aliases are joined
            // again by their own entries above.
            dictionary["SaleInvoice"] = ReportSqlBuilder.GetLeftTableMapping(@"( SELECT  * ,
                            ( CASE xx.BaseQuantity
                                WHEN 0 THEN 0
                                ELSE xx.origDiscountAmount / xx.BaseQuantity
                              END ) AS BasePrice ,
                            ( CASE xx.PrevInvoiceBaseQuantity
                                WHEN 0 THEN 0
                                ELSE xx.PrevInvoiceOrigAmount
                                     / xx.PrevInvoiceBaseQuantity
                              END ) AS PrevInvoiceBasePrice ,
                            ( CASE xx.CurInvoiceBaseQuantity
                                WHEN 0 THEN 0
                                ELSE xx.CurInvoiceOrigAmount
                                     / xx.CurInvoiceBaseQuantity
                              END ) AS CurInvoiceBasePrice
                    FROM    ( SELECT --数量字段
                                        SISR.sourceVoucherDetailId ,
                                        MIN(CAST(xSaleInvoice.code AS VARCHAR(36))) code ,
                                        MIN(CAST(xSaleInvoice.invoiceType AS VARCHAR(36))) invoiceType ,
                                        MIN(CAST(xSaleInvoice_b.IDProject AS VARCHAR(36))) IDProject ,
                                        MIN(CAST(xSaleInvoice.IDDepartment AS VARCHAR(36))) IDDepartment ,
                                        MIN(CAST(xSaleInvoice.IDClerk AS VARCHAR(36))) IDClerk ,
                                        SUM(CASE WHEN xSaleInvoice.voucherdate BETWEEN {$BeginDate}
                                                              AND
                                                              {$EndDate}
                                                 THEN xSaleInvoice_b.BaseQuantity
                                                 ELSE 0
                                            END) BaseQuantity ,
                                        SUM(CASE WHEN xSaleInvoice.voucherdate BETWEEN {$BeginDate}
                                                              AND
                                                              {$EndDate}
                                                 THEN xSaleInvoice_b.discountAmount
                                                 ELSE 0
                                            END) origDiscountAmount ,
                                        SUM(CASE WHEN xSaleInvoice.voucherdate < {$BeginDate}
                                                 THEN xSaleInvoice_b.BaseQuantity
                                                 ELSE 0
                                            END) PrevInvoiceBaseQuantity ,
                                        SUM(CASE WHEN xSaleInvoice.voucherdate < {$BeginDate}
                                                 THEN xSaleInvoice_b.discountAmount
                                                 ELSE 0
                                            END) PrevInvoiceOrigAmount ,
                                        SUM(CASE WHEN xSaleInvoice.voucherdate BETWEEN {$BeginDate}
                                                              AND
                                                              {$EndDate}
                                                 THEN xSaleInvoice_b.BaseQuantity
                                                 ELSE 0
                                            END) CurInvoiceBaseQuantity ,
                                        SUM(CASE WHEN xSaleInvoice.voucherdate BETWEEN {$BeginDate}
                                                              AND
                                                              {$EndDate}
                                                 THEN xSaleInvoice_b.discountAmount
                                                 ELSE 0
                                            END) CurInvoiceOrigAmount
                              FROM      SA_SaleInvoiceSourceRelation SISR
                                        INNER JOIN SA_SaleInvoice xSaleInvoice ON SISR.VoucherId = xSaleInvoice.id
                                        INNER JOIN SA_SaleInvoice_b xSaleInvoice_b ON SISR.idSaleInvoiceDetailDTO = xSaleInvoice_b.id
                                        LEFT JOIN ( SELECT  id ,
                                                            name
                                                    FROM    eap_EnumItem
                                                    WHERE   idEnum IN (
                                                            '7864EAB3-C36C-4FF3-8CD3-144421143864',
                                                            'B79BCD7D-F20D-4F83-859B-72DBB068A027' )
                                                  ) AS SaleInvoiceType ON xSaleInvoice.invoiceType = SaleInvoiceType.id
                                        LEFT JOIN AA_Department AS SADepartment ON xSaleInvoice.iddepartment = SADepartment.id
                                        LEFT JOIN AA_Person AS SAClerk ON xSaleInvoice.idClerk = SAClerk.id
                                        LEFT JOIN AA_Project AS SAProject ON xSaleInvoice_b.IDProject = SAProject.id
                                        LEFT JOIN AA_ProjectClass AS SAProjectClass ON SAProject.idClass = SAProjectClass.id
                              WHERE     SISR.idsourcevouchertype in ('5794D3DD-7FE4-4B5C-AF53-D21DDC13BF16','201720E7-82F9-4C1F-AEA9-0892A121EACD')
                                        AND xSaleInvoice.voucherState = 'CB61249F-8222-44E0-B177-61FBC108AB61'
                                        AND xSaleInvoice_b.sourceVoucherDetailId = SISR.sourceVoucherDetailId
                              GROUP BY  SISR.sourceVoucherDetailId
                            ) xx
                  )", " left join ", "SaleDelivery_b", "(SaleInvoice.sourceVoucherDetailId=SaleDelivery_b.id)", "false");
            // The caller gets every alias defined above. This includes RDRecord and SaleInvoice,
            // which the dispatch and invoice detail entries reference as their parent.
            return dictionary;
        }
    }
}
