/*
 * Three static methods each build a new map from SQL table alias to a join entry made by
 * ReportSqlBuilder.GetLeftTableMapping, describing the FROM clause of the report query for the
 * accounting mode named in the region title. Each map starts at ST_RDRecord_b, inner joins
 * ST_RDRecord under one shared state and voucher-type filter, and adds largely the same customer,
 * department, person, project, inventory, unit and currency lookups. The maps differ in how sales
 * documents are reached: through invoice relations, through delivery relations plus invoice
 * quantity totals, or not at all plus delivery quantity totals. Aliases a mode cannot reach are
 * joined on 1=2, so they exist but hold only NULLs.
 */
using System.Collections.Generic;


using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.Util;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.BusinessApplication.Report.Execution;
using Ufida.T.EAP.Report.Interface;
namespace Ufida.T.ST.Report.Service
{
    public partial class RevenueCostAnalysisRpt : ExecutionReportTemplateBase, IReportAssociate
    {
        #region 核算方式=销售出库确认收入并结转成本（+发票）

        /// <summary>
        /// Builds the join map for the invoiced mode. An outbound line is kept only when inner
        /// joins lead from it through an invoice source relation to an invoice header and line in
        /// the fixed voucherState, and from that invoice line back to a delivery note in the same
        /// state. Nothing here groups rows, so an outbound line with several matching relation rows
        /// appears once per row.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> RDRecord_With_SaleDelivery_With_Invoice_InvoiceAccount()
        {
            // Keys are the aliases that the join condition strings refer to, so renaming a key
            // means editing every condition that names it. Dictionary.Add throws ArgumentException
            // if the same alias is added twice.
            Dictionary<string, Dictionary<string, string>> dic = new Dictionary<string, Dictionary<string, string>>();
            // The root entry is the only one passed " from", an empty parent alias and "true" as
            // the last argument. Every other entry names another alias of this map as its parent
            // and passes "false".
            dic.Add("RDRecord_b", ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord_b", " from", "", "", "true"));
            // The IS NULL branch is required: NOT IN against a NULL source type evaluates to
            // unknown, so without it, headers with no source voucher type would be dropped. The
            // same two voucher-type ids reappear in the relation filter further down and must be
            // changed together.
            dic.Add("RDRecord", ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord  ", " inner join ", "RDRecord_b", "(RDRecord_b.idRDRecordDTO=RDRecord.id and RDRecord.voucherState='CB61249F-8222-44E0-B177-61FBC108AB61' and idvouchertype IN ('BB007F33-C0F0-4A19-8588-1E0E314D1F56','EB475F0D-3379-4568-BB37-77877E830594') and (RDRecord.idsourcevouchertype is null or RDRecord.idsourcevouchertype NOT in ('5794D3DD-7FE4-4B5C-AF53-D21DDC13BF16','201720E7-82F9-4C1F-AEA9-0892A121EACD')))", "false"));
            // Header lookups such as business type, dispatch style and customer are left joins, so
            // a header with a NULL or unmatched id still yields rows, with NULL names.
            dic.Add("BusinessType", ReportSqlBuilder.GetLeftTableMapping("AA_BusiType  ", " left join ", "RDRecord", "RDRecord.idBusiType=BusinessType.id", "false"));
            dic.Add("Warehouse", ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse  ", " inner join ", "RDRecord_b", "RDRecord_b.idwarehouse=Warehouse.id", "false"));
            dic.Add("DispatchStyle", ReportSqlBuilder.GetLeftTableMapping("AA_RDStyle  ", " left join ", "RDRecord", "RDRecord.idRDStyle=DispatchStyle.id", "false"));
            dic.Add("Customer", ReportSqlBuilder.GetLeftTableMapping("AA_Partner  ", " left join ", "RDRecord", "RDRecord.idpartner=Customer.id", "false"));
            // CustomerClass is chained through Customer. When the header has no customer, Customer
            // is NULL and this join cannot match, so CustomerClass is NULL as well.
            dic.Add("CustomerClass", ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", " left join ", "Customer", "Customer.idpartnerClass=CustomerClass.id", "false"));
            // RDDepartment and RDClerk come from the outbound header, while SaleDepartment and
            // SaleMan further down come from the customer record. The same AA_Department and
            // AA_Person tables are therefore joined under a separate alias for each role.
            dic.Add("RDDepartment", ReportSqlBuilder.GetLeftTableMapping("AA_Department  ", " left join ", "RDRecord", "RDRecord.iddepartment=RDDepartment.id", "false"));
            dic.Add("RDClerk", ReportSqlBuilder.GetLeftTableMapping("AA_Person  ", " left join ", "RDRecord", "RDRecord.idClerk=RDClerk.id", "false"));
            // RDProject is read from the outbound line, not the header, so lines of one document
            // can fall under different projects.
            dic.Add("RDProject", ReportSqlBuilder.GetLeftTableMapping("AA_Project  ", " left join ", "RDRecord_b", "RDRecord_b.idProject=RDProject.id", "false"));
            dic.Add("RDProjectClass", ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass  ", " left join ", "RDProject", "RDProject.idClass=RDProjectClass.id", "false"));
            dic.Add("SaleDepartment", ReportSqlBuilder.GetLeftTableMapping("AA_Department ", " left join ", "Customer", "Customer.IDSaledepartment=SaleDepartment.id", "false"));
            dic.Add("SaleMan", ReportSqlBuilder.GetLeftTableMapping("AA_Person ", " left join ", "Customer", "Customer.IDSaleman=SaleMan.id", "false"));
            dic.Add("Inventory", ReportSqlBuilder.GetLeftTableMapping("AA_Inventory  ", " inner join ", "RDRecord_b", "RDRecord_b.idinventory=Inventory.id", "false"));
            // Brand is a derived table of enum items limited to one idEnum value and matched on
            // Inventory.productInfo. Because it is a left join, an inventory with no matching
            // product info keeps its rows with a NULL brand.
            dic.Add("Brand", ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37' )  ", " left join ", "Inventory", "Brand.ID=Inventory.productInfo", "false"));
            dic.Add("InventoryClass", ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass  ", " left join ", "Inventory", "InventoryClass.id=Inventory.idInventoryClass", "false"));
            dic.Add("VoucherType", ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " left join ", "RDRecord", "RDRecord.idVoucherType=VoucherType.id", "false"));
            dic.Add("Unit", ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " inner join ", "RDRecord_b", "RDRecord_b.idunit=Unit.id", "false"));
            // Unit2 is a left join, so an outbound line with no second unit stays in the report.
            // Warehouse, Inventory, Unit and InventoryBaseUnit are inner joins, so a line missing
            // one of them is excluded.
            dic.Add("Unit2", ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " left join ", "RDRecord_b", "RDRecord_b.idUnit2=Unit2.id", "false"));
            dic.Add("InventoryBaseUnit", ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " inner join ", "Inventory", "Inventory.idunit=InventoryBaseUnit.id", "false"));
            // Currency and marketing organ are read from the outbound header, so every line of one
            // document shares them.
            dic.Add("Currency", ReportSqlBuilder.GetLeftTableMapping("AA_Currency  ", " left join ", "RDRecord", "RDRecord.idcurrency=Currency.id", "false"));
            dic.Add("RD_MarketingOrgan", ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan  ", " left join ", "RDRecord", "RDRecord.idmarketingOrgan=RD_MarketingOrgan.id", "false"));
            // SaleDelivery is reached backwards from the invoice line through its source ids, not
            // from the outbound line. Its entry names SaleInvoice_b as parent even though that
            // alias is added four entries later.
            dic.Add("SaleDelivery", ReportSqlBuilder.GetLeftTableMapping("SA_SaleDelivery", " inner join ", "SaleInvoice_b", "( SaleInvoice_b.sourceVoucherId=SaleDelivery.id AND SaleDelivery.voucherState='CB61249F-8222-44E0-B177-61FBC108AB61')", "false"));
            dic.Add("SaleDelivery_b", ReportSqlBuilder.GetLeftTableMapping("SA_SaleDelivery_b", " inner join ", "SaleInvoice_b", "SaleInvoice_b.sourceVoucherDetailId=SaleDelivery_b.id", "false"));
            // The relation row ties an invoice line to this outbound line, limited to the two
            // outbound voucher types of the header filter. Because this is an inner join, an
            // outbound line with no such relation drops out of the report here.
            dic.Add("SaleInvoiceSRelation", ReportSqlBuilder.GetLeftTableMapping("SA_SaleInvoiceSourceRelation ", " inner join ", "RDRecord_b", "(SaleInvoiceSRelation.sourceVoucherDetailId=RDRecord_b.id and SaleInvoiceSRelation.idsourcevouchertype IN ('BB007F33-C0F0-4A19-8588-1E0E314D1F56','EB475F0D-3379-4568-BB37-77877E830594') )", "false"));
            // Only invoices in the fixed voucherState survive. A relation pointing at an invoice
            // in any other state removes that row.
            dic.Add("SaleInvoice", ReportSqlBuilder.GetLeftTableMapping("SA_SaleInvoice", " inner join ", "SaleInvoiceSRelation", "(SaleInvoiceSRelation.voucherId=SaleInvoice.id  AND SaleInvoice.voucherState = 'CB61249F-8222-44E0-B177-61FBC108AB61' )", "false"));
            dic.Add("SaleInvoice_b", ReportSqlBuilder.GetLeftTableMapping("SA_SaleInvoice_b", " inner join ", "SaleInvoiceSRelation", "SaleInvoiceSRelation.idSaleInvoiceDetailDTO=SaleInvoice_b.id ", "false"));
            // Invoice type names come from enum items of two idEnum values. Because this is a left
            // join, an invoice whose type matches neither keeps its row with a NULL type name.
            dic.Add("SaleInvoiceType", ReportSqlBuilder.GetLeftTableMapping("(select id,name from eap_EnumItem where idEnum in('7864EAB3-C36C-4FF3-8CD3-144421143864','B79BCD7D-F20D-4F83-859B-72DBB068A027'))  ", " left join ", "SaleInvoice", " SaleInvoice.invoiceType=SaleInvoiceType.id", "false"));
            dic.Add("SADepartment", ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "SaleInvoice", "SaleInvoice.iddepartment=SADepartment.id", "false"));
            dic.Add("SAClerk", ReportSqlBuilder.GetLeftTableMapping("AA_Person", " left join ", "SaleInvoice", "SaleInvoice.idClerk=SAClerk.id", "false"));
            // In this mode SAProject follows the invoice line's project, unlike RDProject above,
            // so the two project aliases can differ on one row.
            dic.Add("SAProject", ReportSqlBuilder.GetLeftTableMapping("AA_Project", " left join ", "SaleInvoice_b", "SaleInvoice_b.IDProject=SAProject.id", "false"));
            dic.Add("SAProjectClass", ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass  ", " left join ", "SAProject", "SAProject.idClass=SAProjectClass.id", "false"));
            

            // A new dictionary is built on every call, so a caller may change the returned map
            // without affecting later calls.
            return dic;

        }
        #endregion

        #region 核算方式=销售出库确认收入并结转成本（无发票）
        /// <summary>
        /// Builds the join map for the delivery mode with no invoice rows. Invoice aliases are
        /// nulled out in the root expression, and an outbound line is kept only when a delivery
        /// source relation leads to a delivery header and line in the fixed voucherState. Two
        /// grouped subqueries then add invoiced quantity per delivery line, split at {$EndDate}.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> RDRecord_With_SaleDelivery_No_Invoice_InvoiceAccount()
        {
            Dictionary<string, Dictionary<string, string>> dic = new Dictionary<string, Dictionary<string, string>>();
            // The extra left joins on 1=2 never match, so SaleInvoiceSRelation, SaleInvoice,
            // SaleInvoice_b, SaleInvoiceType and SAClerk are in the FROM clause with every column
            // NULL, adding no rows. The two -- lines are SQL line comments that end at the
            // newlines of this verbatim string. SAProject and SAProjectClass are supplied as real
            // entries below instead.
            dic.Add("RDRecord_b", ReportSqlBuilder.GetLeftTableMapping(@"ST_RDRecord_b RDRecord_b
             left join SA_SaleInvoiceSourceRelation as SaleInvoiceSRelation on 1=2
             left join SA_SaleInvoice as SaleInvoice on 1=2
             left join SA_SaleInvoice_b as SaleInvoice_b on 1=2
             left join (select id,name from eap_EnumItem where idEnum in('7864EAB3-C36C-4FF3-8CD3-144421143864','B79BCD7D-F20D-4F83-859B-72DBB068A027')) as SaleInvoiceType on 1=2
             left join AA_Person as SAClerk on 1=2
             --left join AA_Project as SAProject on 1=2
             --left join AA_ProjectClass as SAProjectClass on 1=2 
             ", " from", "", "", "true"));
            // This header filter matches the invoiced mode but writes an explicit RDRecord prefix
            // on idvouchertype. The two must be kept in step when the state or voucher types
            // change.
            dic.Add("RDRecord", ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord  ", " inner join ", "RDRecord_b", "(RDRecord_b.idRDRecordDTO = RDRecord.id AND RDRecord.voucherState = 'CB61249F-8222-44E0-B177-61FBC108AB61' AND RDRecord.idvouchertype IN ('BB007F33-C0F0-4A19-8588-1E0E314D1F56','EB475F0D-3379-4568-BB37-77877E830594') AND ( RDRecord.idsourcevouchertype IS NULL OR RDRecord.idsourcevouchertype NOT in ('5794D3DD-7FE4-4B5C-AF53-D21DDC13BF16','201720E7-82F9-4C1F-AEA9-0892A121EACD')))", "false"));
            dic.Add("BusinessType", ReportSqlBuilder.GetLeftTableMapping("AA_BusiType  ", " left join ", "RDRecord", "RDRecord.idBusiType=BusinessType.id", "false"));
            dic.Add("Warehouse", ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse  ", " inner join ", "RDRecord_b", "RDRecord_b.idwarehouse=Warehouse.id", "false"));
            dic.Add("DispatchStyle", ReportSqlBuilder.GetLeftTableMapping("AA_RDStyle  ", " left join ", "RDRecord", "RDRecord.idRDStyle=DispatchStyle.id", "false"));
            dic.Add("Customer", ReportSqlBuilder.GetLeftTableMapping("AA_Partner  ", " left join ", "RDRecord", "RDRecord.idpartner=Customer.id", "false"));
            dic.Add("CustomerClass", ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", " left join ", "Customer", "Customer.idpartnerClass=CustomerClass.id", "false"));
            dic.Add("RDDepartment", ReportSqlBuilder.GetLeftTableMapping("AA_Department  ", " left join ", "RDRecord", "RDRecord.iddepartment=RDDepartment.id", "false"));
            dic.Add("RDClerk", ReportSqlBuilder.GetLeftTableMapping("AA_Person  ", " left join ", "RDRecord", "RDRecord.idClerk=RDClerk.id", "false"));
            // In this mode SAProject and RDProject both join AA_Project on RDRecord_b.idProject,
            // so they resolve the same project. SAProject is filled from the outbound line because
            // no invoice line is joined.
            dic.Add("SAProject", ReportSqlBuilder.GetLeftTableMapping("AA_Project  ", " left join ", "RDRecord_b", "RDRecord_b.idProject=SAProject.id", "false"));
            dic.Add("SAProjectClass", ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass  ", " left join ", "SAProject", "SAProject.idClass=SAProjectClass.id", "false"));
            dic.Add("RDProject", ReportSqlBuilder.GetLeftTableMapping("AA_Project  ", " left join ", "RDRecord_b", "RDRecord_b.idProject=RDProject.id", "false"));
            dic.Add("RDProjectClass", ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass  ", " left join ", "RDProject", "RDProject.idClass=RDProjectClass.id", "false"));
            dic.Add("SaleDepartment", ReportSqlBuilder.GetLeftTableMapping("AA_Department ", " left join ", "Customer", "Customer.IDSaledepartment=SaleDepartment.id", "false"));
            dic.Add("SaleMan", ReportSqlBuilder.GetLeftTableMapping("AA_Person ", " left join ", "Customer", "Customer.IDSaleman=SaleMan.id", "false"));
            dic.Add("Inventory", ReportSqlBuilder.GetLeftTableMapping("AA_Inventory  ", " inner join ", "RDRecord_b", "RDRecord_b.idinventory=Inventory.id", "false"));
            dic.Add("Brand", ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37' )  ", " left join ", "Inventory", "Brand.ID=Inventory.productInfo", "false"));
            dic.Add("InventoryClass", ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass  ", " left join ", "Inventory", "InventoryClass.id=Inventory.idInventoryClass", "false"));
            dic.Add("VoucherType", ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " left join ", "RDRecord", "RDRecord.idVoucherType=VoucherType.id", "false"));
            dic.Add("Unit", ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " inner join ", "RDRecord_b", "RDRecord_b.idunit=Unit.id", "false"));
            dic.Add("Unit2", ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " left join ", "RDRecord_b", "RDRecord_b.idUnit2=Unit2.id", "false"));
            dic.Add("InventoryBaseUnit", ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " inner join ", "Inventory", "Inventory.idunit=InventoryBaseUnit.id", "false"));
            dic.Add("Currency", ReportSqlBuilder.GetLeftTableMapping("AA_Currency  ", " left join ", "RDRecord", "RDRecord.idcurrency=Currency.id", "false"));
            dic.Add("RD_MarketingOrgan", ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan  ", " left join ", "RDRecord", "RDRecord.idmarketingOrgan=RD_MarketingOrgan.id", "false"));
            // A delivery source relation links a delivery line to this outbound line. As an inner
            // join, it drops outbound lines that have no relation of the two listed source types,
            // and it repeats a line once per matching relation row.
            dic.Add("SaleDeliverySRelation", ReportSqlBuilder.GetLeftTableMapping("SA_SaleDeliverySourceRelation", " inner join ", "RDRecord_b", " (SaleDeliverySRelation.sourceVoucherDetailId=RDRecord_b.id and SaleDeliverySRelation.idsourcevouchertype IN ('BB007F33-C0F0-4A19-8588-1E0E314D1F56','EB475F0D-3379-4568-BB37-77877E830594') )", "false"));
            // A delivery outside the fixed voucherState removes the row.
            dic.Add("SaleDelivery", ReportSqlBuilder.GetLeftTableMapping("SA_SaleDelivery", " inner join ", "SaleDeliverySRelation", "( SaleDeliverySRelation.VoucherId=SaleDelivery.id AND SaleDelivery.voucherState='CB61249F-8222-44E0-B177-61FBC108AB61')", "false"));
            // The two grouped subqueries below join on this alias's id, and each yields at most
            // one row per delivery line. Example: a delivery line with an unaccepted invoice of 3
            // dated before {$EndDate}, an accepted one of 4 dated before it, and one of 2 dated
            // after it gives noauitd.BaseQuantity 3 and SpreadSaleInvoice.BaseQuantity 2. The
            // accepted 4 is in neither total.
            dic.Add("SaleDelivery_b", ReportSqlBuilder.GetLeftTableMapping("SA_SaleDelivery_b", " inner join ", "SaleDeliverySRelation", "SaleDeliverySRelation.idSaleDeliveryDetailDTO=SaleDelivery_b.id", "false"));
            // For each delivery line, this totals the base quantity already invoiced on invoices
            // dated on or before {$EndDate} whose state is not the accepted one. Invoices in the
            // accepted state are left out. The left join keeps delivery lines that have no such
            // invoices, and for those BaseQuantity is NULL rather than 0.
            dic.Add("noauitd", ReportSqlBuilder.GetLeftTableMapping("( SELECT  SUM(BaseQuantity) AS BaseQuantity,sourceVoucherDetailId FROM dbo.SA_SaleInvoice_b INNER JOIN SA_SaleInvoice AS SaleInvoice ON  (SA_SaleInvoice_b.idSaleInvoiceDTO=SaleInvoice.id AND SaleInvoice.voucherState<>'CB61249F-8222-44E0-B177-61FBC108AB61' AND SaleInvoice.voucherdate <= {$EndDate}) GROUP BY sourceVoucherDetailId)", " left join ", "SaleDelivery_b", "noauitd.sourceVoucherDetailId = SaleDelivery_b.id", "false"));
            // This totals the base quantity invoiced after {$EndDate} in any state. The comparison
            // is strict, so an invoice dated exactly on {$EndDate} is not counted in this total; an
            // unaudited one is counted in noauitd's. A NULL BaseQuantity means no later invoice exists.
            dic.Add("SpreadSaleInvoice", ReportSqlBuilder.GetLeftTableMapping("( SELECT SUM(BaseQuantity) AS BaseQuantity ,sourceVoucherDetailId FROM dbo.SA_SaleInvoice_b INNER JOIN SA_SaleInvoice AS SaleInvoice ON ( SA_SaleInvoice_b.idSaleInvoiceDTO=SaleInvoice.id AND SaleInvoice.voucherdate > {$EndDate}) GROUP BY sourceVoucherDetailId)", " left join ", "SaleDelivery_b", "SpreadSaleInvoice.sourceVoucherDetailId = SaleDelivery_b.id ", "false"));
            // SADepartment joins on 1=2, so the alias stays available but its columns are always
            // NULL in this mode.
            dic.Add("SADepartment", ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "RDRecord_b", "1=2", "false"));
            return dic;
        }

        #endregion

        #region 核算方式=暂估出库成本（+发票）
        /// <summary>
        /// Builds the join map for the mode of the third region. Both delivery and invoice aliases
        /// are nulled out in the root, so an outbound line needs only to pass the header filter and
        /// the inner dimension joins, with or without a delivery note. Two grouped subqueries give
        /// delivery-note quantity per outbound line, split at {$EndDate}.
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> RDRecord_No_SaleDelivery_No_Invoice_InvoiceAccount()
        {
            Dictionary<string, Dictionary<string, string>> dic = new Dictionary<string, Dictionary<string, string>>();
            // Unlike the previous mode, the delivery aliases are also joined on 1=2, so no inner
            // join requires a delivery. The alias noauitd here totals delivery lines, not invoice
            // lines, so expressions reading it get a different quantity in each mode.
            dic.Add("RDRecord_b", ReportSqlBuilder.GetLeftTableMapping(@"ST_RDRecord_b RDRecord_b
             left join SA_SaleDeliverySourceRelation as SaleDeliverySRelation on 1=2
             left join SA_SaleDelivery as SaleDelivery on 1=2
             left join SA_SaleDelivery_b as SaleDelivery_b on 1=2
             left join SA_SaleInvoiceSourceRelation as SaleInvoiceSRelation on 1=2
             left join SA_SaleInvoice as SaleInvoice on 1=2
             left join SA_SaleInvoice_b as SaleInvoice_b on 1=2
             left join (select id,name from eap_EnumItem where idEnum in('7864EAB3-C36C-4FF3-8CD3-144421143864','B79BCD7D-F20D-4F83-859B-72DBB068A027')) as SaleInvoiceType on 1=2
             left join AA_Person as SAClerk on 1=2
             --left join AA_Project as SAProject on 1=2 
             --left join AA_ProjectClass as SAProjectClass on 1=2 
             ", " from", "", "", "true"));
            // This is the same pattern one step earlier in the chain: it totals delivery-note
            // quantity per outbound line, counting only notes not in the accepted state that are
            // dated on or before {$EndDate}. It is a left join, so outbound lines with no such note
            // still appear, with NULL totals.
            dic.Add("noauitd", ReportSqlBuilder.GetLeftTableMapping("( SELECT  SUM(BaseQuantity) AS BaseQuantity,sourceVoucherDetailId FROM dbo.SA_SaleDelivery_b INNER JOIN SA_SaleDelivery AS SaleDelivery ON  (SA_SaleDelivery_b.idSaleDeliveryDTO=SaleDelivery.id AND SaleDelivery.voucherState<>'CB61249F-8222-44E0-B177-61FBC108AB61' AND SaleDelivery.voucherdate <= {$EndDate}) GROUP BY sourceVoucherDetailId)  ", " left join ", "RDRecord_b", "noauitd.sourceVoucherDetailId = RDRecord_b.id", "false"));
            // This totals delivery-note quantity dated strictly after {$EndDate} for each outbound
            // line, whatever the note's state. A note dated exactly on {$EndDate} is not counted by
            // this subquery; an unaudited one is counted by noauitd.
            dic.Add("SpreadSaleDelivery", ReportSqlBuilder.GetLeftTableMapping("( SELECT SUM(BaseQuantity) AS BaseQuantity ,sourceVoucherDetailId FROM   dbo.SA_SaleDelivery_b INNER JOIN SA_SaleDelivery AS SaleDelivery ON ( SA_SaleDelivery_b.idSaleDeliveryDTO = SaleDelivery.id AND SaleDelivery.voucherdate > {$EndDate}) GROUP BY sourceVoucherDetailId)  ", " left join ", "RDRecord_b", "SpreadSaleDelivery.sourceVoucherDetailId = RDRecord_b.id ", "false"));
            // The header entry is added after the two quantity subqueries on RDRecord_b. Because
            // those subqueries are grouped by sourceVoucherDetailId, they never repeat an outbound
            // line. Example: notes of 5 unaccepted dated before {$EndDate} and 1 dated after give
            // noauitd 5 and SpreadSaleDelivery 1, and an outbound line with no notes gets NULL for
            // both.
            dic.Add("RDRecord", ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord  ", " inner join ", "RDRecord_b", "(RDRecord_b.idRDRecordDTO = RDRecord.id AND RDRecord.voucherState = 'CB61249F-8222-44E0-B177-61FBC108AB61' AND RDRecord.idvouchertype IN ('BB007F33-C0F0-4A19-8588-1E0E314D1F56','EB475F0D-3379-4568-BB37-77877E830594') AND ( RDRecord.idsourcevouchertype IS NULL OR RDRecord.idsourcevouchertype NOT in ('5794D3DD-7FE4-4B5C-AF53-D21DDC13BF16','201720E7-82F9-4C1F-AEA9-0892A121EACD')))", "false"));
            dic.Add("BusinessType", ReportSqlBuilder.GetLeftTableMapping("AA_BusiType  ", " left join ", "RDRecord", "RDRecord.idBusiType=BusinessType.id", "false"));
            dic.Add("Warehouse", ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse  ", " inner join ", "RDRecord_b", "RDRecord_b.idwarehouse=Warehouse.id", "false"));
            dic.Add("DispatchStyle", ReportSqlBuilder.GetLeftTableMapping("AA_RDStyle  ", " left join ", "RDRecord", "RDRecord.idRDStyle=DispatchStyle.id", "false"));
            dic.Add("Customer", ReportSqlBuilder.GetLeftTableMapping("AA_Partner  ", " left join ", "RDRecord", "RDRecord.idpartner=Customer.id", "false"));
            dic.Add("CustomerClass", ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", " left join ", "Customer", "Customer.idpartnerClass=CustomerClass.id", "false"));
            dic.Add("RDDepartment", ReportSqlBuilder.GetLeftTableMapping("AA_Department  ", " left join ", "RDRecord", "RDRecord.iddepartment=RDDepartment.id", "false"));
            dic.Add("RDClerk", ReportSqlBuilder.GetLeftTableMapping("AA_Person  ", " left join ", "RDRecord", "RDRecord.idClerk=RDClerk.id", "false"));
            // As in the delivery mode, SAProject mirrors RDProject from the outbound line's
            // project.
            dic.Add("SAProject", ReportSqlBuilder.GetLeftTableMapping("AA_Project  ", " left join ", "RDRecord_b", "RDRecord_b.idProject=SAProject.id", "false"));
            dic.Add("SAProjectClass", ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass  ", " left join ", "SAProject", "SAProject.idClass=SAProjectClass.id", "false"));
            dic.Add("RDProject", ReportSqlBuilder.GetLeftTableMapping("AA_Project  ", " left join ", "RDRecord_b", "RDRecord_b.idProject=RDProject.id", "false"));
            dic.Add("RDProjectClass", ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass  ", " left join ", "RDProject", "RDProject.idClass=RDProjectClass.id", "false"));
            dic.Add("SaleDepartment", ReportSqlBuilder.GetLeftTableMapping("AA_Department ", " left join ", "Customer", "Customer.IDSaledepartment=SaleDepartment.id", "false"));
            dic.Add("SaleMan", ReportSqlBuilder.GetLeftTableMapping("AA_Person ", " left join ", "Customer", "Customer.IDSaleman=SaleMan.id", "false"));
            dic.Add("Inventory", ReportSqlBuilder.GetLeftTableMapping("AA_Inventory  ", " inner join ", "RDRecord_b", "RDRecord_b.idinventory=Inventory.id", "false"));
            dic.Add("Brand", ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37' )  ", " left join ", "Inventory", "Brand.ID=Inventory.productInfo", "false"));
            dic.Add("InventoryClass", ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass  ", " left join ", "Inventory", "InventoryClass.id=Inventory.idInventoryClass", "false"));
            dic.Add("VoucherType", ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " left join ", "RDRecord", "RDRecord.idVoucherType=VoucherType.id", "false"));
            dic.Add("Unit", ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " inner join ", "RDRecord_b", "RDRecord_b.idunit=Unit.id", "false"));
            dic.Add("Unit2", ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " left join ", "RDRecord_b", "RDRecord_b.idUnit2=Unit2.id", "false"));
            dic.Add("InventoryBaseUnit", ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " inner join ", "Inventory", "Inventory.idunit=InventoryBaseUnit.id", "false"));
            dic.Add("Currency", ReportSqlBuilder.GetLeftTableMapping("AA_Currency  ", " left join ", "RDRecord", "RDRecord.idcurrency=Currency.id", "false"));
            dic.Add("RD_MarketingOrgan", ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan  ", " left join ", "RDRecord", "RDRecord.idmarketingOrgan=RD_MarketingOrgan.id", "false"));
            // SADepartment uses the same 1=2 condition as the delivery mode, so its columns are
            // NULL here too.
            dic.Add("SADepartment", ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "RDRecord_b", "1=2", "false"));
            // Each call returns a map of its own.
            return dic;
        }
        #endregion
    }
}
