-- The metadata of the sales voucher reports of 093 (NewSaleReportFactory): quotation, order, delivery and invoice detail and
-- summary reports and the execution reports. For each report: its public default solution (named after the report, its search
-- named after it too) with the columns its code, SQL and page controller name, its public default search plan with the items
-- its code reads (the voucher date range first), and, for a report whose class gives no join map of its own, its tables as
-- relation entities. Fixed ids (md5 of the report and the field), so a run again adds only what is missing and keeps what a
-- user changed.

-- solutions: (report)
insert into eap_reportsolution (id, code, name, searchname, ispublic, isdefault)
select md5(r), r, r, r, 1, 1 from (values ('SA_SaleQuotationDetailRPT'), ('SA_SaleQuotationSumRPT'), ('SA_SaleOrderDetailRpt'), ('SA_SaleOrderSumRpt'),
  ('SA_SaleDeliveryDetailRpt'), ('SA_SaleDeliverySumRpt'), ('SA_SaleInvoiceDetailRpt'), ('SA_SaleInvoiceSumRpt'),
  ('SA_SaleInvoiceExecuteRPT'), ('SA_SaleDeliveryExecuteRpt'), ('SA_SaleOrderExecuteRpt'), ('SA_SaleOrderOverViewExecuteRpt'), ('SA_SaleOrderPurManuExecuteRPT'), ('SA_SaleOrderPurchaseExecuteSumRpt')) v(r)
on conflict (id) do nothing;

-- columns: (report, order, field, title, summed); a summary's item links to the detail report of the same vouchers, which takes
-- the summary's search and the item (the report page's link form)
insert into eap_reporttablecol (id, ideap_reportsolution, fieldname, title, candisplay, display, cansum, totalsum, showindex, linkurl)
select md5(r || '|' || f), md5(r), f, t, 1, 1, s, s, i, case when f = 'Inventory.code' and r ~ 'Sum(RPT|Rpt)$' and r !~ 'Execute' then '="BAPView/ReportBasic.aspx?ReportName='
  || regexp_replace(r, 'Sum(RPT|Rpt)$', 'Detail\1') || '&SourceReportName=' || r || '&Inventory.code=" & Fields!code.Value' end from (values
  ('SA_SaleQuotationDetailRPT', 1, 'SaleQuotation.code', '单据编号', 0), ('SA_SaleQuotationDetailRPT', 2, 'SaleQuotation.voucherdate', '单据日期', 0),
  ('SA_SaleQuotationDetailRPT', 3, 'Inventory.code', '存货编码', 0), ('SA_SaleQuotationDetailRPT', 4, 'Inventory.name', '存货名称', 0),
  ('SA_SaleQuotationDetailRPT', 5, 'SaleQuotationDetailDTO.baseQuantity', '数量', 1), ('SA_SaleQuotationDetailRPT', 6, 'SaleQuotationDetailDTO.taxAmount', '含税金额', 1),
  ('SA_SaleQuotationSumRPT', 1, 'Inventory.code', '存货编码', 0), ('SA_SaleQuotationSumRPT', 2, 'Inventory.name', '存货名称', 0),
  ('SA_SaleQuotationSumRPT', 3, 'SaleQuotationDetailDTO.baseQuantity', '数量', 1), ('SA_SaleQuotationSumRPT', 4, 'TaxAmount', '含税金额', 1),
  ('SA_SaleQuotationSumRPT', 5, 'SaleOrderIssueQuantity', '销售订单数量', 1),
  ('SA_SaleOrderDetailRpt', 1, 'SaleOrder.code', '单据编号', 0), ('SA_SaleOrderDetailRpt', 2, 'SaleOrder.voucherdate', '单据日期', 0),
  ('SA_SaleOrderDetailRpt', 3, 'Inventory.code', '存货编码', 0), ('SA_SaleOrderDetailRpt', 4, 'Inventory.name', '存货名称', 0),
  ('SA_SaleOrderDetailRpt', 5, 'SaleOrderDetailDTO.baseQuantity', '数量', 1), ('SA_SaleOrderDetailRpt', 6, 'SaleOrderDetailDTO.taxAmount', '含税金额', 1),
  ('SA_SaleOrderSumRpt', 1, 'Inventory.code', '存货编码', 0), ('SA_SaleOrderSumRpt', 2, 'Inventory.name', '存货名称', 0),
  ('SA_SaleOrderSumRpt', 3, 'baseQuantity', '数量', 1), ('SA_SaleOrderSumRpt', 4, 'taxAmount', '含税金额', 1),
  ('SA_SaleDeliveryDetailRpt', 1, 'SaleDelivery.code', '单据编号', 0), ('SA_SaleDeliveryDetailRpt', 2, 'SaleDelivery.voucherdate', '单据日期', 0),
  ('SA_SaleDeliveryDetailRpt', 3, 'Inventory.code', '存货编码', 0), ('SA_SaleDeliveryDetailRpt', 4, 'Inventory.name', '存货名称', 0),
  ('SA_SaleDeliveryDetailRpt', 5, 'SaleDeliveryDetailDTO.baseQuantity', '数量', 1), ('SA_SaleDeliveryDetailRpt', 6, 'SaleDeliveryDetailDTO.taxAmount', '含税金额', 1),
  ('SA_SaleDeliverySumRpt', 1, 'Inventory.code', '存货编码', 0), ('SA_SaleDeliverySumRpt', 2, 'Inventory.name', '存货名称', 0),
  ('SA_SaleDeliverySumRpt', 3, 'SaleDeliveryDetailDTO.baseQuantity', '数量', 1), ('SA_SaleDeliverySumRpt', 4, 'SaleDeliveryDetailDTO.taxAmount', '含税金额', 1),
  ('SA_SaleInvoiceDetailRpt', 1, 'SaleInvoice.code', '单据编号', 0), ('SA_SaleInvoiceDetailRpt', 2, 'SaleInvoice.voucherdate', '单据日期', 0),
  ('SA_SaleInvoiceDetailRpt', 3, 'Inventory.code', '存货编码', 0), ('SA_SaleInvoiceDetailRpt', 4, 'Inventory.name', '存货名称', 0),
  ('SA_SaleInvoiceDetailRpt', 5, 'SaleInvoice_b.baseQuantity', '数量', 1), ('SA_SaleInvoiceDetailRpt', 6, 'SaleInvoice_b.taxAmount', '含税金额', 1),
  ('SA_SaleInvoiceSumRpt', 1, 'Inventory.code', '存货编码', 0), ('SA_SaleInvoiceSumRpt', 2, 'Inventory.name', '存货名称', 0),
  ('SA_SaleInvoiceSumRpt', 3, 'SaleInvoice_b.baseQuantity', '数量', 1), ('SA_SaleInvoiceSumRpt', 4, 'SaleInvoice_b.taxAmount', '含税金额', 1),
  ('SA_SaleInvoiceExecuteRPT', 1, 'SaleInvoice.code', '单据编号', 0), ('SA_SaleInvoiceExecuteRPT', 2, 'SaleInvoice.voucherdate', '单据日期', 0),
  ('SA_SaleInvoiceExecuteRPT', 3, 'Inventory.code', '存货编码', 0), ('SA_SaleInvoiceExecuteRPT', 4, 'Inventory.name', '存货名称', 0),
  ('SA_SaleInvoiceExecuteRPT', 5, 'SaleInvoiceDetailDTO.baseQuantity', '数量', 1), ('SA_SaleInvoiceExecuteRPT', 6, 'SaleInvoiceDetailDTO.taxAmount', '含税金额', 1), ('SA_SaleInvoiceExecuteRPT', 7, 'UnSettleAmount', '未结算金额', 1),
  ('SA_SaleDeliveryExecuteRpt', 1, 'SaleDelivery.code', '单据编号', 0), ('SA_SaleDeliveryExecuteRpt', 2, 'SaleDelivery.voucherdate', '单据日期', 0),
  ('SA_SaleDeliveryExecuteRpt', 3, 'Inventory.code', '存货编码', 0), ('SA_SaleDeliveryExecuteRpt', 4, 'Inventory.name', '存货名称', 0),
  ('SA_SaleDeliveryExecuteRpt', 5, 'SaleDelivery_b.baseQuantity', '数量', 1), ('SA_SaleDeliveryExecuteRpt', 6, 'SaleDelivery_b.taxAmount', '含税金额', 1),
  ('SA_SaleOrderExecuteRpt', 1, 'SaleOrder.code', '单据编号', 0), ('SA_SaleOrderExecuteRpt', 2, 'SaleOrder.voucherdate', '单据日期', 0),
  ('SA_SaleOrderExecuteRpt', 3, 'Inventory.code', '存货编码', 0), ('SA_SaleOrderExecuteRpt', 4, 'Inventory.name', '存货名称', 0),
  ('SA_SaleOrderExecuteRpt', 5, 'SaleOrder_b.baseQuantity', '数量', 1), ('SA_SaleOrderExecuteRpt', 6, 'SaleOrder_b.taxAmount', '含税金额', 1),
  ('SA_SaleOrderOverViewExecuteRpt', 1, 'SaleOrder.code', '单据编号', 0), ('SA_SaleOrderOverViewExecuteRpt', 2, 'SaleOrder.voucherdate', '单据日期', 0),
  ('SA_SaleOrderOverViewExecuteRpt', 3, 'Inventory.code', '存货编码', 0), ('SA_SaleOrderOverViewExecuteRpt', 4, 'Inventory.name', '存货名称', 0),
  ('SA_SaleOrderOverViewExecuteRpt', 5, 'SaleOrder_b.baseQuantity', '数量', 1), ('SA_SaleOrderOverViewExecuteRpt', 6, 'SaleOrder_b.taxAmount', '含税金额', 1),
  ('SA_SaleOrderPurManuExecuteRPT', 1, 'SaleOrder.code', '单据编号', 0), ('SA_SaleOrderPurManuExecuteRPT', 2, 'SaleOrder.voucherdate', '单据日期', 0),
  ('SA_SaleOrderPurManuExecuteRPT', 3, 'Inventory.code', '存货编码', 0), ('SA_SaleOrderPurManuExecuteRPT', 4, 'Inventory.name', '存货名称', 0),
  ('SA_SaleOrderPurManuExecuteRPT', 5, 'SaleOrder_b.baseQuantity', '数量', 1), ('SA_SaleOrderPurManuExecuteRPT', 6, 'SaleOrder_b.taxAmount', '含税金额', 1),
  ('SA_SaleOrderPurchaseExecuteSumRpt', 1, 'SaleOrder.code', '单据编号', 0), ('SA_SaleOrderPurchaseExecuteSumRpt', 2, 'SaleOrder.voucherdate', '单据日期', 0),
  ('SA_SaleOrderPurchaseExecuteSumRpt', 3, 'Inventory.code', '存货编码', 0), ('SA_SaleOrderPurchaseExecuteSumRpt', 4, 'Inventory.name', '存货名称', 0),
  ('SA_SaleOrderPurchaseExecuteSumRpt', 5, 'SaleOrder_b.baseQuantity', '数量', 1), ('SA_SaleOrderPurchaseExecuteSumRpt', 6, 'SaleOrder_b.taxAmount', '含税金额', 1)
) v(r, i, f, t, s)
on conflict (id) do nothing;

-- the tables of the execution reports whose classes give no join map (ExecutionReportTemplateBase's own query): their lines, the
-- voucher and the item: (report, entity, table, main, join, condition, joined to)
insert into eap_reportrelationentity (id, reportname, entityname, dtoname, ismainentity, jointype, joinwhere, relationentity)
select md5(r || '|' || e), r, e, d, m, j, w, p from (values
  ('SA_SaleDeliveryExecuteRpt', 'SaleDelivery_b', 'SA_SaleDelivery_b', 1, 'from', '', ''), ('SA_SaleDeliveryExecuteRpt', 'SaleDelivery', 'SA_SaleDelivery', 0, 'inner join', 'SaleDelivery_b.idSaleDeliveryDTO=SaleDelivery.id', 'SaleDelivery_b'),
  ('SA_SaleDeliveryExecuteRpt', 'Inventory', 'AA_Inventory', 0, 'inner join', 'SaleDelivery_b.idinventory=Inventory.id', 'SaleDelivery_b'),
  ('SA_SaleOrderExecuteRpt', 'SaleOrder_b', 'SA_SaleOrder_b', 1, 'from', '', ''), ('SA_SaleOrderExecuteRpt', 'SaleOrder', 'SA_SaleOrder', 0, 'inner join', 'SaleOrder_b.idSaleOrderDTO=SaleOrder.id', 'SaleOrder_b'),
  ('SA_SaleOrderExecuteRpt', 'Inventory', 'AA_Inventory', 0, 'inner join', 'SaleOrder_b.idinventory=Inventory.id', 'SaleOrder_b'),
  ('SA_SaleOrderOverViewExecuteRpt', 'SaleOrder_b', 'SA_SaleOrder_b', 1, 'from', '', ''), ('SA_SaleOrderOverViewExecuteRpt', 'SaleOrder', 'SA_SaleOrder', 0, 'inner join', 'SaleOrder_b.idSaleOrderDTO=SaleOrder.id', 'SaleOrder_b'),
  ('SA_SaleOrderOverViewExecuteRpt', 'Inventory', 'AA_Inventory', 0, 'inner join', 'SaleOrder_b.idinventory=Inventory.id', 'SaleOrder_b'),
  ('SA_SaleOrderPurManuExecuteRPT', 'SaleOrder_b', 'SA_SaleOrder_b', 1, 'from', '', ''), ('SA_SaleOrderPurManuExecuteRPT', 'SaleOrder', 'SA_SaleOrder', 0, 'inner join', 'SaleOrder_b.idSaleOrderDTO=SaleOrder.id', 'SaleOrder_b'),
  ('SA_SaleOrderPurManuExecuteRPT', 'Inventory', 'AA_Inventory', 0, 'inner join', 'SaleOrder_b.idinventory=Inventory.id', 'SaleOrder_b'),
  ('SA_SaleOrderPurchaseExecuteSumRpt', 'SaleOrder_b', 'SA_SaleOrder_b', 1, 'from', '', ''), ('SA_SaleOrderPurchaseExecuteSumRpt', 'SaleOrder', 'SA_SaleOrder', 0, 'inner join', 'SaleOrder_b.idSaleOrderDTO=SaleOrder.id', 'SaleOrder_b'),
  ('SA_SaleOrderPurchaseExecuteSumRpt', 'Inventory', 'AA_Inventory', 0, 'inner join', 'SaleOrder_b.idinventory=Inventory.id', 'SaleOrder_b')
) v(r, e, d, m, j, w, p)
on conflict (id) do nothing;

-- searches and their public default plans: (report, order, field, control, range, status1); status1's 16 puts the item in the SQL
with v(r, i, f, c, b, q) as (values
  ('SA_SaleQuotationDetailRPT', 1, 'SaleQuotation.VoucherDate', 'DateTime', 1, 16), ('SA_SaleQuotationDetailRPT', 2, 'isLaborCost', 'Enum', 0, 0),
  ('SA_SaleQuotationSumRPT', 1, 'SaleQuotation.VoucherDate', 'DateTime', 1, 16), ('SA_SaleQuotationSumRPT', 2, 'isLaborCost', 'Enum', 0, 0),
  ('SA_SaleOrderDetailRpt', 1, 'SaleOrder.VoucherDate', 'DateTime', 1, 16), ('SA_SaleOrderDetailRpt', 2, 'isLaborCost', 'Enum', 0, 0),
  ('SA_SaleOrderSumRpt', 1, 'SaleOrder.VoucherDate', 'DateTime', 1, 16), ('SA_SaleOrderSumRpt', 2, 'isLaborCost', 'Enum', 0, 0),
  ('SA_SaleDeliveryDetailRpt', 1, 'SaleDelivery.VoucherDate', 'DateTime', 1, 16), ('SA_SaleDeliveryDetailRpt', 2, 'isLaborCost', 'Enum', 0, 0),
  ('SA_SaleDeliverySumRpt', 1, 'SaleDelivery.VoucherDate', 'DateTime', 1, 16),
  ('SA_SaleInvoiceDetailRpt', 1, 'SaleInvoice.VoucherDate', 'DateTime', 1, 16), ('SA_SaleInvoiceDetailRpt', 2, 'isLaborCost', 'Enum', 0, 0),
  ('SA_SaleInvoiceSumRpt', 1, 'SaleInvoice.VoucherDate', 'DateTime', 1, 16), ('SA_SaleInvoiceSumRpt', 2, 'isLaborCost', 'Enum', 0, 0),
  ('SA_SaleInvoiceExecuteRPT', 1, 'SaleInvoice.VoucherDate', 'DateTime', 1, 16), ('SA_SaleInvoiceExecuteRPT', 2, 'IsLaborCost', 'Enum', 0, 0),
  ('SA_SaleInvoiceExecuteRPT', 3, 'CustomerRalation', 'Enum', 0, 0), ('SA_SaleInvoiceExecuteRPT', 4, 'BackVoucherState', 'Enum', 0, 0),
  ('SA_SaleDeliveryExecuteRpt', 1, 'SaleDelivery.VoucherDate', 'DateTime', 1, 16),
  ('SA_SaleOrderExecuteRpt', 1, 'SaleOrder.VoucherDate', 'DateTime', 1, 16),
  ('SA_SaleOrderOverViewExecuteRpt', 1, 'SaleOrder.VoucherDate', 'DateTime', 1, 16),
  ('SA_SaleOrderPurManuExecuteRPT', 1, 'SaleOrder.VoucherDate', 'DateTime', 1, 16),
  ('SA_SaleOrderPurchaseExecuteSumRpt', 1, 'SaleOrder.VoucherDate', 'DateTime', 1, 16)
), searches as (
  insert into eap_searchinfo_ext (id, name, code, title) select distinct md5(r || '|search'), r, r, r from v on conflict (id) do nothing
), plans as (
  insert into eap_searchplaninfo_ext (id, searchid, searchname, planname, isdefault, ispublicplan)
  select distinct md5(r || '|plan'), md5(r || '|search'), r, r, 1, 1 from v on conflict (id) do nothing
), items as (
  insert into eap_searchitem_ext (id, searchid, fieldname, fieldtitle, ordernum, controltype, isbetween, status1)
  select md5(r || '|search|' || f), md5(r || '|search'), f, f, i, c, b, q from v on conflict (id) do nothing
)
insert into eap_searchplanitem_ext (id, planid, searchitemid, fieldname, ordernum)
select md5(r || '|plan|' || f), md5(r || '|plan'), md5(r || '|search|' || f), f, i from v on conflict (id) do nothing;
