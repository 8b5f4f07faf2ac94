-- The metadata of the sales voucher reports of 093 (NewSaleReportFactory): quotation, order, delivery and invoice detail and
-- summary reports and the execution reports. For each report: its public default solution (named after the report, its search
-- named after it too) with the columns its code, SQL and page controller name, its public default search plan with the items
-- its code reads (the voucher date range first), and, for a report whose class gives no join map of its own, its tables as
-- relation entities. Fixed ids (md5 of the report and the field), so a run again adds only what is missing and keeps what a
-- user changed.

-- what followed each source line (an order or delivery line) in the execution reports, as the reports' drill-down links tie them
-- (093 *Link.cs): the deliveries, sale dispatches, invoices, purchase orders and purchase receipts made from it (their first code,
-- base quantity, quantity and amounts), the quotation an order line came from, and what audited receipts settled of the line, of
-- the deliveries and of the invoices made from it
create or replace view sa_sale_delivered as
  select r.sourcevoucherdetailid, min(d.code) as code, sum(r.basequantity) as basequantity, sum(r.quantity) as quantity,
    sum(l.origtaxamount) as origtaxamount from sa_saledeliverysourcerelation r join sa_saledelivery d on d.id = r.voucherid
  left join sa_saledelivery_b l on l.id = r.idsaledeliverydetaildto group by r.sourcevoucherdetailid;
create or replace view sa_sale_dispatched as
  select r.sourcevoucherdetailid, min(d.code) as code, sum(r.basequantity) as basequantity, sum(r.quantity) as quantity
  from st_rdrecordsourcerelation r join st_rdrecord d on d.id = r.voucherid
  where d.idvouchertype in ('BB007F33-C0F0-4A19-8588-1E0E314D1F56', 'EB475F0D-3379-4568-BB37-77877E830594') group by r.sourcevoucherdetailid;
create or replace view sa_sale_purchasereceived as
  select r.sourcevoucherdetailid, min(d.code) as code, sum(r.basequantity) as basequantity
  from st_rdrecordsourcerelation r join st_rdrecord d on d.id = r.voucherid where d.rddirectionflag = 1 group by r.sourcevoucherdetailid;
create or replace view sa_sale_invoiced as
  select r.sourcevoucherdetailid, min(h.code) as code, sum(l.basequantity) as basequantity, sum(r.quantity) as quantity,
    sum(l.origtaxamount) as origtaxamount from sa_saleinvoicesourcerelation r join sa_saleinvoice_b l on l.id = r.idsaleinvoicedetaildto
  join sa_saleinvoice h on h.id = l.idsaleinvoicedto group by r.sourcevoucherdetailid;
create or replace view sa_sale_purchased as
  select r.sourcevoucherdetailid, min(h.code) as code, sum(l.basequantity) as basequantity from pu_purchaseorder_sourcerelation r
  join pu_purchaseorder_b l on l.id = r.idpurchaseorderdetaildto join pu_purchaseorder h on h.id = l.idpurchaseorderdto group by r.sourcevoucherdetailid;
create or replace view sa_saleorder_quotation as
  select r.idsaleorderdetaildto, min(h.code) as code, sum(r.basequantity) as basequantity from sa_saleorder_sourcerelation r
  join sa_salequotation_b l on l.id = r.sourcevoucherdetailid join sa_salequotation h on h.id = l.idsalequotationdto group by r.idsaleorderdetaildto;
create or replace view sa_sale_settled as
  select s.sourcevoucherdetailid, min(h.code) as code, sum(b.origcurrentamount) as origsettleamount
  from (select voucherdetailid as sourcevoucherdetailid, voucherdetailid from arap_receivepayment_b
    union select sourcevoucherdetailid, idsaledeliverydetaildto from sa_saledeliverysourcerelation
    union select sourcevoucherdetailid, idsaleinvoicedetaildto from sa_saleinvoicesourcerelation) s
  join arap_receivepayment_b b on b.voucherdetailid = s.voucherdetailid join arap_receivepayment h on h.id = b.idarapreceivepaymentdto
  where h.voucherstate = 'CB61249F-8222-44E0-B177-61FBC108AB61' group by s.sourcevoucherdetailid;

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

-- the execution columns the report pages name (094 GetControlCols, and the fields their column formulas read): what followed each line and what of it is left, as
-- (report, order, field, expression, title, summed)
insert into eap_reporttablecol (id, ideap_reportsolution, fieldname, selectfieldname, title, candisplay, display, cansum, totalsum, showindex)
select md5(r || '|' || f), md5(r), f, e, t, 1, 1, s, s, i from (select * from (values
  ('SA_SaleOrderExecuteRpt', 7, 'saleDeliveryCode', 'Delivered.code', '发货单号', 0), ('SA_SaleOrderExecuteRpt', 8, 'SaleBaseQuantity', 'Delivered.basequantity', '发货数量', 1),
  ('SA_SaleOrderExecuteRpt', 9, 'noSaleDeliverybaseQuantity', 'coalesce(SaleOrder_b.basequantity, 0) - coalesce(Delivered.basequantity, 0)', '未发货数量', 1),
  ('SA_SaleOrderOverViewExecuteRpt', 7, 'SaleQuantity', 'Delivered.quantity', '发货数量', 1), ('SA_SaleOrderOverViewExecuteRpt', 8, 'saleDeliveryOrigTaxAmount', 'Delivered.origtaxamount', '发货金额', 1),
  ('SA_SaleOrderOverViewExecuteRpt', 9, 'rDRecordQuantity', 'Dispatched.quantity', '出库数量', 1), ('SA_SaleOrderOverViewExecuteRpt', 10, 'SaleInvoiceQuantity', 'Invoiced.quantity', '开票数量', 1),
  ('SA_SaleOrderOverViewExecuteRpt', 11, 'saleInvoiceOrigTaxAmount', 'Invoiced.origtaxamount', '开票金额', 1), ('SA_SaleOrderOverViewExecuteRpt', 12, 'origSettleAmount', 'Settled.origsettleamount', '收款金额', 1),
  ('SA_SaleOrderOverViewExecuteRpt', 13, 'saleOrderNoSettleOrigAmount', 'coalesce(SaleOrder_b.origtaxamount, 0) - coalesce(Settled.origsettleamount, 0)', '未收款金额', 1),
  ('SA_SaleOrderOverViewExecuteRpt', 14, 'noSaleInvoiceOrigTaxAmount', 'coalesce(SaleOrder_b.origtaxamount, 0) - coalesce(Invoiced.origtaxamount, 0)', '未开票金额', 1),
  ('SA_SaleOrderOverViewExecuteRpt', 15, 'noSaleDeliveryQuantity', 'coalesce(SaleOrder_b.quantity, 0) - coalesce(Delivered.quantity, 0)', '未发货数量', 1),
  ('SA_SaleOrderOverViewExecuteRpt', 16, 'origTaxPrice', 'SaleOrder_b.origtaxamount / nullif(SaleOrder_b.quantity, 0)', '含税单价', 0),
  ('SA_SaleOrderExecuteRpt', 21, 'saleDeliveryOrigTaxAmount', 'Delivered.origtaxamount', '发货金额', 1),
  ('SA_SaleOrderExecuteRpt', 22, 'noSaleDeliveryQuantity', 'coalesce(SaleOrder_b.quantity, 0) - coalesce(Delivered.quantity, 0)', '未发货数量(单位)', 1),
  ('SA_SaleOrderExecuteRpt', 23, 'origTaxPrice', 'SaleOrder_b.origtaxamount / nullif(SaleOrder_b.quantity, 0)', '含税单价', 0)
) v(r, i, f, e, t, s)
-- the order execution report and the delivery execution report follow their lines ({L}) alike, each under its page's names
union all select r, i + o, f, replace(e, '{L}', l), t, s from (values
  (7, 'rDRecordCode', 'rDRecordCode', 'Dispatched.code', '出库单号', 0), (8, 'rDRecordBaseQuantity', 'rDRecordBaseQuantity', 'Dispatched.basequantity', '出库数量', 1),
  (9, 'noRDRecordBaseQuantity', 'noRDRecordBaseQuantity', 'coalesce({L}.basequantity, 0) - coalesce(Dispatched.basequantity, 0)', '未出库数量', 1),
  (10, 'saleInvoiceCode', 'saleInvoiceCode', 'Invoiced.code', '发票号', 0), (11, 'saleInvoiceBaseQuantity', 'saleInvoiceBaseQuantity', 'Invoiced.basequantity', '开票数量', 1),
  (12, 'noSaleInvoiceBaseQuantity', 'noSaleInvoiceBaseQuantity', 'coalesce({L}.basequantity, 0) - coalesce(Invoiced.basequantity, 0)', '未开票数量', 1),
  (13, 'saleInvoiceOrigTaxAmount', 'saleInvoiceOrigTaxAmount', 'Invoiced.origtaxamount', '开票金额', 1),
  (14, 'noSaleInvoiceOrigTaxAmount', 'noSaleInvoiceOrigTaxAmount', 'coalesce({L}.origtaxamount, 0) - coalesce(Invoiced.origtaxamount, 0)', '未开票金额', 1),
  (15, 'ReceivePaymentCode', 'receivePaymentCode', 'Settled.code', '收款单号', 0), (16, 'origSettleAmount', 'detailOrigSettleAmount', 'Settled.origsettleamount', '收款金额', 1),
  (17, 'saleOrderNoSettleOrigAmount', 'noOrigSettleAmount', 'coalesce({L}.origtaxamount, 0) - coalesce(Settled.origsettleamount, 0)', '未收款金额', 1)
) c(i, ordered, delivered, e, t, s)
cross join lateral (values ('SA_SaleOrderExecuteRpt', ordered, 'SaleOrder_b', 3), ('SA_SaleDeliveryExecuteRpt', delivered, 'SaleDelivery_b', 0)) n(r, f, l, o)
-- the order purchase/manufacture report and the order purchase summary show the same, each under its page's names
union all select r, i, f, e, t, s from (values
  (7, 'SaleQuotationCode', 'SaleQuotationCode', 'Quotation.code', '报价单号', 0), (8, 'QuotationBaseQuantity', 'QuotationBaseQuantity', 'Quotation.basequantity', '报价数量', 1),
  (9, 'PurchaseOrderCode', 'pu_purcahseorder_relationforcode_code', 'Purchased.code', '采购订单号', 0),
  (10, 'PurchaseOrderBaseQuantity', 'pu_purcahseorder_relation_basequantity', 'Purchased.basequantity', '采购数量', 1),
  (11, 'PurchaseReceiveCode', 'st_rdrecord_relationforcode_code1', 'PurchaseReceived.code', '采购入库单号', 0),
  (12, 'PurchaseReceiveBaseQuantity', 'st_rdrecord_relation_basequantity1', 'PurchaseReceived.basequantity', '入库数量', 1),
  (13, 'SaleDeliveryCode', 'sa_saledelivery_relationforcode_code', 'Delivered.code', '发货单号', 0),
  (14, 'SaleDeliveryBaseQuantity', 'sa_saledelivery_relation_basequantity', 'Delivered.basequantity', '发货数量', 1),
  (15, 'SaleDispatchCode', 'st_rdrecord_relationforcode_code', 'Dispatched.code', '销货单号', 0),
  (16, 'SaleDispatchBaseQuantity', 'st_rdrecord_relation_basequantity', 'Dispatched.basequantity', '销货数量', 1)
) c(i, manu, purchase, e, t, s) cross join lateral (values ('SA_SaleOrderPurManuExecuteRPT', manu), ('SA_SaleOrderPurchaseExecuteSumRpt', purchase)) n(r, f)
) x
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

-- and what followed their lines (the views above) that their columns read, each left-joined to the line it came from: (report,
-- lines; entity, view, key)
insert into eap_reportrelationentity (id, reportname, entityname, dtoname, ismainentity, jointype, joinwhere, relationentity)
select md5(r || '|' || e), r, e, d, 0, 'left join', l || '.id=' || e || '.' || k, l from (values
  ('SA_SaleOrderExecuteRpt', 'SaleOrder_b'), ('SA_SaleOrderOverViewExecuteRpt', 'SaleOrder_b'), ('SA_SaleDeliveryExecuteRpt', 'SaleDelivery_b'),
  ('SA_SaleOrderPurManuExecuteRPT', 'SaleOrder_b'), ('SA_SaleOrderPurchaseExecuteSumRpt', 'SaleOrder_b')) v(r, l)
cross join (values ('Delivered', 'sa_sale_delivered', 'sourcevoucherdetailid'), ('Dispatched', 'sa_sale_dispatched', 'sourcevoucherdetailid'),
  ('Invoiced', 'sa_sale_invoiced', 'sourcevoucherdetailid'), ('Settled', 'sa_sale_settled', 'sourcevoucherdetailid'),
  ('Purchased', 'sa_sale_purchased', 'sourcevoucherdetailid'), ('PurchaseReceived', 'sa_sale_purchasereceived', 'sourcevoucherdetailid'),
  ('Quotation', 'sa_saleorder_quotation', 'idsaleorderdetaildto')) x(e, d, k)
where exists (select 1 from eap_reporttablecol c where c.ideap_reportsolution = md5(r) and c.selectfieldname like '%' || e || '.%')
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

-- the field rights of the businesses (menus) that the report helpers ask (094 SAAuthHelper, 097 ReprotHelper): the cost prices of
-- AA1022, the member view of the delivery and invoice reports and the amount and price views of the expired stock report (ST3014),
-- each business a menu relation keeping its field rights as the designer does (eap_fieldauth: menucode, name = the field code, title)
with v(m, f, t) as (values
  ('AA1022', 'LatestCost', '最新成本'), ('AA1022', 'InvSCost', '存货核算成本'), ('SA4002', 'Member.BalanceIntegral', '会员查看'),
  ('SA4010', 'Member.BalanceIntegral', '会员查看'), ('SA6002', 'Member.BalanceIntegral', '会员查看'), ('SA6010', 'Member.BalanceIntegral', '会员查看'),
  ('SA6031', 'Member.BalanceIntegral', '会员查看'), ('SA8007', 'Member.BalanceIntegral', '会员查看'), ('SA8009', 'Member.BalanceIntegral', '会员查看'),
  ('ST3014', 'Amount', '查看金额'), ('ST3014', 'Price', '查看单价')
), relations as (
  insert into eap_menutreerelation (id, code, name, menucode) select distinct md5(m || '|relation'), m, m, m from v on conflict (id) do nothing
)
insert into eap_fieldauth (id, name, title, menucode, ideap_menutreerelation)
select md5(m || '|field|' || f), f, t, m, md5(m || '|relation') from v
where not exists (select 1 from eap_fieldauth a where a.id = md5(m || '|field|' || f));
