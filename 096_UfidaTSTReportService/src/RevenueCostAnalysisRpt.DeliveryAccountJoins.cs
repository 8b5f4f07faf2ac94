/*
 * Builds three join maps for a revenue and cost analysis report, one per method. Each map is keyed
 * by table alias, and each value is a ReportSqlBuilder.GetLeftTableMapping entry holding a table
 * or subquery, a join keyword, a parent alias, an on-condition and a flag. The first method starts
 * from stock record lines. The second and third start from sale delivery lines: the second pairs
 * them with the stock lines linked to them, and the third leaves the stock columns empty. Each map
 * opens with one root entry passed " from", empty parent and condition, and "true"; every later
 * entry passes "false" and names a parent alias added earlier in the same map. No state is kept,
 * and each call returns a new dictionary.
 */
using System.Collections.Generic;
using System.Linq;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication.Report.Execution;
using Ufida.T.BAP.Util;
using Ufida.T.EAP.Query.Interface;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.EAP.Report.Model;
 

namespace Ufida.T.ST.Report.Service
{
    public partial class RevenueCostAnalysisRpt : ExecutionReportTemplateBase, IReportAssociate
    {
        
        /// <summary>
        /// 出库未结算
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> RDRecord_No_SaleDelivery_DeliveryAccount()
        {
            // Keys double as SQL aliases, since every on-condition below refers to a table by its
            // key. Renaming a key therefore means editing each condition and subquery that
            // mentions it.
            var leftTable = new Dictionary<string, Dictionary<string, string>>();
            
            // Root entry: stock lines plus placeholder joins on 1=2, which never match, so each of
            // those aliases exists with every column null. Delivery, delivery-source, invoice,
            // invoice-type and sale-clerk columns therefore come out empty in this branch. The
            // line breaks in this string matter, because the two lines starting with -- are SQL
            // comments that end at the newline. SAProject and SAProjectClass are absent here
            // because real entries below add them, and SQL rejects two tables under one alias.
            leftTable["RDRecord_b"] = ReportSqlBuilder.GetLeftTableMapping(@"ST_RDRecord_b  RDRecord_b
             left join SA_SaleDeliverySourceRelation SaleDeliverySRelation on 1=2 
             left join SA_SaleDelivery SaleDelivery on 1=2
             left join SA_SaleDelivery_b SaleDelivery_b on 1=2
             left join (select id,name from eap_EnumItem where idEnum='7864EAB3-C36C-4FF3-8CD3-144421143864') SaleInvoiceType on 1=2 
             left join AA_Person SAClerk on 1=2
             --left join AA_Project SAProject on 1=2 
             --left join AA_ProjectClass SAProjectClass on 1=2
             left join SA_SaleInvoiceSourceRelation SaleInvoiceSRelation on 1=2
             left join SA_SaleInvoice SaleInvoice on 1=2
             left join SA_SaleInvoice_b SaleInvoice_b on 1=2
             ", " from", "", "", "true");

            // For each stock line, sums the base quantity of delivery lines sourced from it whose
            // delivery is not in the listed voucher state and is dated on or before {$EndDate}. The
            // {$EndDate} token must stay spelled exactly as written. The left join gives null, not
            // zero, when no such delivery exists.
            leftTable["noauitd"] = ReportSqlBuilder.GetLeftTableMapping(@"( SELECT  SUM(BaseQuantity) AS BaseQuantity,sourceVoucherDetailId FROM dbo.SA_SaleDelivery_b INNER JOIN SA_SaleDelivery AS SaleDelivery ON  (SA_SaleDelivery_b.idSaleDeliveryDTO=SaleDelivery.id AND SaleDelivery.voucherState<>'CB61249F-8222-44E0-B177-61FBC108AB61' AND SaleDelivery.voucherdate <= {$EndDate} ) GROUP BY sourceVoucherDetailId)  ", " left join ", "RDRecord_b", "noauitd.sourceVoucherDetailId = RDRecord_b.id", "false");

            // Sums base quantity of delivery lines sourced from the stock line and dated after
            // {$EndDate}, with no voucher-state filter. Example for one stock line: deliveries in
            // another state, dated on or before the end date, with 3 and 2 give
            // noauitd.BaseQuantity 5. A third delivery dated after the end date with 4 gives
            // SpreadSaleDelivery.BaseQuantity 4 and adds nothing to noauitd. Both subqueries match
            // on sourceVoucherDetailId alone, not on source voucher type.
            leftTable["SpreadSaleDelivery"] = ReportSqlBuilder.GetLeftTableMapping(@"( SELECT SUM(BaseQuantity) AS BaseQuantity ,sourceVoucherDetailId FROM   dbo.SA_SaleDelivery_b INNER JOIN SA_SaleDelivery AS SaleDelivery ON ( SA_SaleDelivery_b.idSaleDeliveryDTO = SaleDelivery.id AND SaleDelivery.voucherdate > {$EndDate}) GROUP BY sourceVoucherDetailId)  ", " left join ", "RDRecord_b", "SpreadSaleDelivery.sourceVoucherDetailId = RDRecord_b.id ", "false");

            // Inner join, so only stock lines whose record meets three conditions survive. The
            // record must be in the listed state, have one of the two listed voucher types, and
            // have either no source type or one outside the two listed. The two delivery methods
            // below exclude these same two voucher types as a delivery source. They also accept
            // exactly the two excluded source types as the link or voucher type on the delivery
            // side.
            leftTable["RDRecord"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord  ", " inner join ", "RDRecord_b", "(RDRecord_b.idRDRecordDTO = RDRecord.id AND RDRecord.voucherState = 'CB61249F-8222-44E0-B177-61FBC108AB61' AND RDRecord.idvouchertype IN ('BB007F33-C0F0-4A19-8588-1E0E314D1F56','EB475F0D-3379-4568-BB37-77877E830594') AND ( RDRecord.idsourcevouchertype IS NULL OR RDRecord.idsourcevouchertype NOT in ('5794D3DD-7FE4-4B5C-AF53-D21DDC13BF16','201720E7-82F9-4C1F-AEA9-0892A121EACD')))", "false");

            leftTable["BusinessType"] = ReportSqlBuilder.GetLeftTableMapping("AA_BusiType  ", " left join ", "RDRecord", "RDRecord.idBusiType=BusinessType.id", "false");

            // An inner join here drops stock lines whose warehouse row is missing; the second
            // method joins Warehouse with a left join instead.
            leftTable["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse  ", " inner join ", "RDRecord_b", "RDRecord_b.idwarehouse=Warehouse.id", "false");

            leftTable["DispatchStyle"] = ReportSqlBuilder.GetLeftTableMapping("AA_RDStyle  ", " left join ", "RDRecord", "RDRecord.idRDStyle=DispatchStyle.id", "false");

            // The customer comes from the stock record's idpartner. SaleDepartment and SaleMan
            // below are read from the customer's own fields, not from the document.
            leftTable["Customer"] = ReportSqlBuilder.GetLeftTableMapping("AA_Partner  ", " left join ", "RDRecord", "RDRecord.idpartner=Customer.id", "false");
            leftTable["CustomerClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", " left join ", "Customer", "Customer.idpartnerClass=CustomerClass.id", "false");

            leftTable["RDDepartment"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department  ", " left join ", "RDRecord", "RDRecord.iddepartment=RDDepartment.id", "false");

            leftTable["RDClerk"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person  ", " left join ", "RDRecord", "RDRecord.idClerk=RDClerk.id", "false");

            // SAProject and RDProject both join the stock line's idProject. In this branch the
            // sale-side and stock-side project and project-class columns therefore always show the
            // same project.
            leftTable["SAProject"] = ReportSqlBuilder.GetLeftTableMapping("AA_Project  ", " left join ", "RDRecord_b", "RDRecord_b.idProject=SAProject.id", "false");
            leftTable["RDProject"] = ReportSqlBuilder.GetLeftTableMapping("AA_Project  ", " left join ", "RDRecord_b", "RDRecord_b.idProject=RDProject.id", "false");

            leftTable["SAProjectClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass  ", " left join ", "SAProject", "SAProject.idClass=SAProjectClass.id", "false");
            leftTable["RDProjectClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass  ", " left join ", "RDProject", "RDProject.idClass=RDProjectClass.id", "false");

            leftTable["SaleDepartment"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department ", " left join ", "Customer", "Customer.IDSaledepartment=SaleDepartment.id", "false");

            leftTable["SaleMan"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person ", " left join ", "Customer", "Customer.IDSaleman=SaleMan.id", "false");

            // Inventory and the unit and base-unit joins below are inner joins. A line missing its item,
            // unit or base unit is excluded rather than shown with blanks; a missing second unit (idUnit2) leaves blanks.
            leftTable["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory  ", " inner join ", "RDRecord_b", "RDRecord_b.idinventory=Inventory.id", "false");

            // Brand takes items of one listed enum and matches them to Inventory.productInfo. An
            // item with no match keeps null brand columns but is not dropped.
            leftTable["Brand"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37' )  ", " left join ", "Inventory", "Brand.ID=Inventory.productInfo", "false");

            leftTable["InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass  ", " left join ", "Inventory", "InventoryClass.id=Inventory.idInventoryClass", "false");

            // Here the voucher type is read directly from the stock record's idVoucherType. The
            // delivery methods instead choose it from IsBeforeSystemInuse.
            leftTable["VoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " left join ", "RDRecord", "RDRecord.idVoucherType=VoucherType.id", "false");

            leftTable["Unit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " inner join ", "RDRecord_b", "RDRecord_b.idunit=Unit.id", "false");
            leftTable["Unit2"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " left join ", "RDRecord_b", "RDRecord_b.idUnit2=Unit2.id", "false");
            leftTable["InventoryBaseUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " inner join ", "Inventory", "Inventory.idunit=InventoryBaseUnit.id", "false");

            // Currency, marketing organ, department, clerk and dispatch style all hang off the
            // stock record header, not the line.
            leftTable["Currency"] = ReportSqlBuilder.GetLeftTableMapping("AA_Currency  ", " left join ", "RDRecord", "RDRecord.idcurrency=Currency.id", "false");

            leftTable["RD_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan  ", " left join ", "RDRecord", "RDRecord.idmarketingOrgan=RD_MarketingOrgan.id", "false");

            // Joined on 1=2, so it never matches and the SADepartment columns stay null. The alias
            // still exists, as it does in the other two maps, where it is a real join.
            leftTable["SADepartment"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "RDRecord_b", " 1=2 ", "false");
            
            return leftTable;
        }

        /// <summary>
        /// 出库已结算
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> SaleDelivery_With_RDRecord_DeliveryAccount()
        {
            var leftTable = new Dictionary<string, Dictionary<string, string>>();

            // Root entry: delivery lines alone, with no placeholder joins. Unlike the other two
            // maps, this branch defines no noauitd or spread subquery.
            leftTable["SaleDelivery_b"] = ReportSqlBuilder.GetLeftTableMapping("SA_SaleDelivery_b", " from", "", "", "true");

            // Inner join keeps only delivery lines whose delivery is in the listed state and whose
            // source type is null or outside the two stock voucher types the first method
            // requires. The third method applies the identical filter.
            leftTable["SaleDelivery"] = ReportSqlBuilder.GetLeftTableMapping("SA_SaleDelivery", " inner join ", "SaleDelivery_b", "(SaleDelivery_b.idSaleDeliveryDTO = SaleDelivery.id AND ( SaleDelivery.idsourcevouchertype IS NULL OR SaleDelivery.idsourcevouchertype NOT IN ('BB007F33-C0F0-4A19-8588-1E0E314D1F56','EB475F0D-3379-4568-BB37-77877E830594')) AND SaleDelivery.voucherState = 'CB61249F-8222-44E0-B177-61FBC108AB61')", "false");

            leftTable["BusinessType"] = ReportSqlBuilder.GetLeftTableMapping("AA_BusiType", " left join ", "SaleDelivery", "SaleDelivery.IDBusinesstype=BusinessType.id", "false");

            // The customer comes from the delivery's idcustomer. Customer class, sale department
            // and salesman then hang off the customer.
            leftTable["Customer"] = ReportSqlBuilder.GetLeftTableMapping("AA_Partner", " left join ", "SaleDelivery", "SaleDelivery.idcustomer=Customer.id", "false");
            leftTable["CustomerClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass", " left join ", "Customer", "Customer.idpartnerClass=CustomerClass.id", "false");

            leftTable["SaleDepartment"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "Customer", "Customer.IDSaledepartment=SaleDepartment.id", "false");

            leftTable["SaleMan"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person", " left join ", "Customer", "Customer.IDSaleman=SaleMan.id", "false");

            leftTable["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory", " inner join ", "SaleDelivery_b", "SaleDelivery_b.idinventory=Inventory.id", "false");

            leftTable["Brand"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37' )  ", " left join ", "Inventory", "Brand.ID=Inventory.productInfo", "false");

            leftTable["InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass", " left join ", "Inventory", "InventoryClass.id=Inventory.idInventoryClass", "false");

            leftTable["Unit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit", " inner join ", "SaleDelivery_b", "SaleDelivery_b.idunit=Unit.id", "false");
            leftTable["InventoryBaseUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " inner join ", "Inventory", "Inventory.idunit=InventoryBaseUnit.id", "false");
            leftTable["Currency"] = ReportSqlBuilder.GetLeftTableMapping("AA_Currency", " left join ", "SaleDelivery", "SaleDelivery.idcurrency=Currency.id", "false");
            // The condition never reads a type column on the delivery. It picks one of two voucher
            // types by IsBeforeSystemInuse, with 0 giving the first and 1 the second. Any other
            // value, including null, matches neither row and leaves the voucher type columns null.
            leftTable["VoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType", " left join ", "SaleDelivery", "(VoucherType.ID='5794D3DD-7FE4-4B5C-AF53-D21DDC13BF16' AND 0=SaleDelivery.IsBeforeSystemInuse) OR (VoucherType.ID='201720E7-82F9-4C1F-AEA9-0892A121EACD' AND 1=SaleDelivery.IsBeforeSystemInuse)", "false");

            //销售发票类型
            leftTable["SaleInvoiceType"] = ReportSqlBuilder.GetLeftTableMapping("(select id,name from eap_EnumItem where idEnum in('7864EAB3-C36C-4FF3-8CD3-144421143864','B79BCD7D-F20D-4F83-859B-72DBB068A027'))  ", " left join ", "SaleDelivery", " SaleDelivery.invoiceType=SaleInvoiceType.id", "false");

            // Sale department, clerk and marketing organ come from the delivery header, and the
            // sale project comes from the delivery line.
            leftTable["SADepartment"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "SaleDelivery", "SaleDelivery.iddepartment=SADepartment.id", "false");

            leftTable["SAClerk"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person", " left join ", "SaleDelivery", "SaleDelivery.idClerk=SAClerk.id", "false");

            leftTable["SAProject"] = ReportSqlBuilder.GetLeftTableMapping("AA_Project", " left join ", "SaleDelivery_b", "SaleDelivery_b.idProject=SAProject.id", "false");
            leftTable["SAProjectClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass  ", " left join ", "SAProject", "SAProject.idClass=SAProjectClass.id", "false");

            leftTable["RD_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan  ", " left join ", "SaleDelivery", "SaleDelivery.idmarketingOrgan=RD_MarketingOrgan.id", "false");
            
            // Links delivery to stock through RDRSRelation rows whose source detail is this
            // delivery line and whose source type is one of the two listed. This inner join,
            // together with the RDRecord and RDRecord_b ones, drops any delivery line that has no
            // linked stock line in the listed state. A delivery line linked to two stock lines
            // yields two rows.
            leftTable["RDRSRelation"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecordSourceRelation", " inner join ", "SaleDelivery_b", " (RDRSRelation.sourceVoucherDetailId=SaleDelivery_b.id and RDRSRelation.idsourcevouchertype in ('5794D3DD-7FE4-4B5C-AF53-D21DDC13BF16','201720E7-82F9-4C1F-AEA9-0892A121EACD') )", "false");
            // The stock record is reached through the relation's VoucherId and must be in the
            // listed state. RDRecord_b is tied to it only through the same relation row, not by
            // idRDRecordDTO.
            leftTable["RDRecord"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord", " inner join ", "RDRSRelation", "( RDRSRelation.VoucherId = RDRecord.id AND RDRecord.voucherState = 'CB61249F-8222-44E0-B177-61FBC108AB61' )", "false");
            // A stock line must match the relation's detail id and also name this delivery line in
            // its own sourceVoucherDetailId. A relation row whose stock line points at a different
            // source is dropped.
            leftTable["RDRecord_b"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord_b", " inner join ", "RDRSRelation", "(RDRSRelation.idRDRecordDetailDTO = RDRecord_b.id AND RDRecord_b.sourceVoucherDetailId=SaleDelivery_b.id)", "false");

            leftTable["RDDepartment"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "RDRecord", "RDRecord.iddepartment=RDDepartment.id", "false");

            leftTable["RDClerk"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person", " left join ", "RDRecord", "RDRecord.idClerk=RDClerk.id", "false");
            // RDProject reads the stock line's project while SAProject reads the delivery line's,
            // so in this branch the two project column sets can differ.
            leftTable["RDProject"] = ReportSqlBuilder.GetLeftTableMapping("AA_Project", " left join ", "RDRecord_b", "RDRecord_b.IDProject=RDProject.id", "false");
            leftTable["RDProjectClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass  ", " left join ", "RDProject", "RDProject.idClass=RDProjectClass.id", "false");

            // A left join here, so a missing warehouse leaves blanks instead of dropping the row.
            leftTable["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse", " left join ", "RDRecord_b", "RDRecord_b.idwarehouse=Warehouse.id", "false");

            leftTable["DispatchStyle"] = ReportSqlBuilder.GetLeftTableMapping("AA_RDStyle  ", " left join ", "RDRecord", "RDRecord.idRDStyle=DispatchStyle.id", "false");


            // Invoice joins are left joins, so delivery lines without an invoice stay in the
            // result with null invoice columns. They multiply with the stock joins: a delivery
            // line linked to two stock lines and two invoice lines gives four rows.
            leftTable["SaleInvoiceSRelation"] = ReportSqlBuilder.GetLeftTableMapping("SA_SaleInvoiceSourceRelation", " left join ", "SaleDelivery_b", "(SaleInvoiceSRelation.sourceVoucherDetailId=SaleDelivery_b.id and SaleInvoiceSRelation.idsourcevouchertype in ('5794D3DD-7FE4-4B5C-AF53-D21DDC13BF16','201720E7-82F9-4C1F-AEA9-0892A121EACD') )", "false");
            leftTable["SaleInvoice"] = ReportSqlBuilder.GetLeftTableMapping("SA_SaleInvoice", " left join ", "SaleInvoiceSRelation", "(SaleInvoiceSRelation.voucherId=SaleInvoice.id  AND SaleInvoice.voucherState = 'CB61249F-8222-44E0-B177-61FBC108AB61')", "false");
            // SaleInvoice_b hangs off the relation, not off SaleInvoice. An invoice line therefore
            // still appears when its invoice is outside the listed state, and the SaleInvoice
            // columns are then null.
            leftTable["SaleInvoice_b"] = ReportSqlBuilder.GetLeftTableMapping("SA_SaleInvoice_b", " left join ", "SaleInvoiceSRelation", "SaleInvoiceSRelation.idSaleInvoiceDetailDTO=SaleInvoice_b.id ", "false");
            return leftTable;
        }

        /// <summary>
        /// 发货未出库
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> SaleDelivery_No_RDRecord_DeliveryAccount()
        {
            var leftTable = new Dictionary<string, Dictionary<string, string>>();

            // Root entry: delivery lines, with stock, stock clerk, warehouse and invoice aliases
            // joined on 1=2, which never match. Their columns are all null, so rows here carry no
            // stock or invoice data. The -- lines are SQL comments that end at the newline, so the
            // line breaks must stay. RDProject and RDProjectClass are absent because real entries
            // below define them.
            leftTable["SaleDelivery_b"] = ReportSqlBuilder.GetLeftTableMapping(@"SA_SaleDelivery_b SaleDelivery_b 
             left join ST_RDRecordSourceRelation RDRSRelation on 1=2
             left join ST_RDRecord RDRecord on 1=2
             left join ST_RDRecord_b RDRecord_b on 1=2
             left join AA_Person RDClerk on  1=2
             --left join AA_Project RDProject on  1=2
             --left join AA_ProjectClass RDProjectClass on  1=2
             left join AA_Warehouse Warehouse on  1=2 
             left join SA_SaleInvoiceSourceRelation SaleInvoiceSRelation on  1=2
             left join SA_SaleInvoice SaleInvoice on  1=2
             left join SA_SaleInvoice_b SaleInvoice_b on  1=2 ", " from", "", "", "true");

            // For each delivery line, sums the base quantity of stock lines sourced from it whose
            // stock record is not in the listed state and is dated on or before {$EndDate}. Null when
            // there are none.
            leftTable["noauitd"] = ReportSqlBuilder.GetLeftTableMapping("( SELECT  SUM(BaseQuantity) AS BaseQuantity,sourceVoucherDetailId FROM dbo.ST_RDRecord_b INNER JOIN ST_RDRecord AS RDRecord ON  (ST_RDRecord_b.idRDRecordDTO=RDRecord.id AND RDRecord.voucherState<>'CB61249F-8222-44E0-B177-61FBC108AB61' AND RDRecord.voucherdate <= {$EndDate}) GROUP BY sourceVoucherDetailId )", " left join ", "SaleDelivery_b", "noauitd.sourceVoucherDetailId = SaleDelivery_b.id", "false");

            // Sums base quantity of stock lines sourced from the delivery line and dated after
            // {$EndDate}, in any state. Example: stock lines of 4 and 1 dated after the end date
            // give SpreadRDRecord.BaseQuantity 5. A stock line of 2 dated on or before it counts
            // only in noauitd, and only if its record is not in the listed state.
            leftTable["SpreadRDRecord"] = ReportSqlBuilder.GetLeftTableMapping("( SELECT  SUM(BaseQuantity) AS BaseQuantity ,sourceVoucherDetailId FROM dbo.ST_RDRecord_b INNER JOIN ST_RDRecord AS RDRecord ON ( ST_RDRecord_b.idRDRecordDTO = RDRecord.id AND RDRecord.voucherdate > {$EndDate} ) GROUP BY sourceVoucherDetailId )", " left join ", "SaleDelivery_b", "SpreadRDRecord.sourceVoucherDetailId = SaleDelivery_b.id", "false");

            // Same state and source-type filter as the second method's SaleDelivery entry. The
            // inner join drops delivery lines whose delivery fails it.
            leftTable["SaleDelivery"] = ReportSqlBuilder.GetLeftTableMapping("SA_SaleDelivery", " inner join ", "SaleDelivery_b", "(SaleDelivery_b.idSaleDeliveryDTO = SaleDelivery.id  AND SaleDelivery.voucherState = 'CB61249F-8222-44E0-B177-61FBC108AB61' AND ( SaleDelivery.idsourcevouchertype IS NULL OR SaleDelivery.idsourcevouchertype NOT IN ('BB007F33-C0F0-4A19-8588-1E0E314D1F56','EB475F0D-3379-4568-BB37-77877E830594')))", "false");

            leftTable["BusinessType"] = ReportSqlBuilder.GetLeftTableMapping("AA_BusiType", " left join ", "SaleDelivery", "SaleDelivery.IDBusinesstype=BusinessType.id", "false");

            leftTable["Customer"] = ReportSqlBuilder.GetLeftTableMapping("AA_Partner", " left join ", "SaleDelivery", "SaleDelivery.idcustomer=Customer.id", "false");
            leftTable["CustomerClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass", " left join ", "Customer", "Customer.idpartnerClass=CustomerClass.id", "false");

            leftTable["SaleDepartment"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "Customer", "Customer.IDSaledepartment=SaleDepartment.id", "false");

            leftTable["SaleMan"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person", " left join ", "Customer", "Customer.IDSaleman=SaleMan.id", "false");

            // Inventory, Unit and InventoryBaseUnit are inner joins, so a delivery line missing
            // its item, unit or base unit is excluded. Neither delivery branch defines a Unit2
            // alias.
            leftTable["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory", " inner join ", "SaleDelivery_b", "SaleDelivery_b.idinventory=Inventory.id", "false");

            leftTable["Brand"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37' )  ", " left join ", "Inventory", "Brand.ID=Inventory.productInfo", "false");

            leftTable["InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass", " left join ", "Inventory", "InventoryClass.id=Inventory.idInventoryClass", "false");

            leftTable["Unit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit", " inner join ", "SaleDelivery_b", "SaleDelivery_b.idunit=Unit.id", "false");
            leftTable["InventoryBaseUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " inner join ", "Inventory", "Inventory.idunit=InventoryBaseUnit.id", "false");
            leftTable["Currency"] = ReportSqlBuilder.GetLeftTableMapping("AA_Currency", " left join ", "SaleDelivery", "SaleDelivery.idcurrency=Currency.id", "false");

            // As in the second method, the voucher type is chosen by IsBeforeSystemInuse being 0
            // or 1. Any other value leaves its columns null.
            leftTable["VoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType", " left join ", "SaleDelivery", "(VoucherType.ID='5794D3DD-7FE4-4B5C-AF53-D21DDC13BF16' AND 0=SaleDelivery.IsBeforeSystemInuse) OR (VoucherType.ID='201720E7-82F9-4C1F-AEA9-0892A121EACD' AND 1=SaleDelivery.IsBeforeSystemInuse)", "false");

            //销售发票类型
            leftTable["SaleInvoiceType"] = ReportSqlBuilder.GetLeftTableMapping("(select id,name from eap_EnumItem where idEnum in('7864EAB3-C36C-4FF3-8CD3-144421143864','B79BCD7D-F20D-4F83-859B-72DBB068A027')) ", " left join ", "SaleDelivery", " SaleDelivery.invoiceType=SaleInvoiceType.id", "false");

            leftTable["SADepartment"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "SaleDelivery", "SaleDelivery.iddepartment=SADepartment.id", "false");

            leftTable["SAClerk"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person", " left join ", "SaleDelivery", "SaleDelivery.idClerk=SAClerk.id", "false");

            leftTable["SAProject"] = ReportSqlBuilder.GetLeftTableMapping("AA_Project", " left join ", "SaleDelivery_b", "SaleDelivery_b.idProject=SAProject.id", "false");
            leftTable["SAProjectClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass", " left join ", "SAProject", "SAProject.idClass=SAProjectClass.id", "false");

            // RDProject reads the delivery line's own idProject, the same column as SAProject, so
            // both project column sets show the delivery line's project.
            leftTable["RDProject"] = ReportSqlBuilder.GetLeftTableMapping("AA_Project  ", " left join ", "SaleDelivery_b", "SaleDelivery_b.idProject=RDProject.id", "false");
            leftTable["RDProjectClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass  ", " left join ", "RDProject", "RDProject.idClass=RDProjectClass.id", "false");

            leftTable["RD_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan  ", " left join ", "SaleDelivery", "SaleDelivery.idmarketingOrgan=RD_MarketingOrgan.id", "false");

            // Both this condition and DispatchStyle's name RDRecord, which exists only through the
            // 1=2 placeholder join. Its columns are null, so these joins never match: department
            // and dispatch style columns stay null while the aliases still exist.
            leftTable["RDDepartment"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "SaleDelivery_b", "RDRecord.iddepartment=RDDepartment.id", "false");
            leftTable["DispatchStyle"] = ReportSqlBuilder.GetLeftTableMapping("AA_RDStyle  ", " left join ", "SaleDelivery_b", "RDRecord.idRDStyle=DispatchStyle.id", "false");
            return leftTable;
        }
    }
}
