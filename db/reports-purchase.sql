-- 092 purchase reports (NewPurchaseReportFactory): each report's public default solution with its columns, the public
-- default plan of its search (named after the report, as PurchaseInvoiceExecuteRPT.currentSearchName is: the voucher date
-- range, and the items the report's code reads by key) and, for the reports whose class gives no join map of its own, their
-- tables (main entity and relation entities). Fixed ids; a solution, plan or search that exists under the name is kept.

-- the quantities executed from a purchase arrival line (the stock receipts made from it) and from a requisition line (the
-- purchase orders made from it), and the order, arrival and invoice lines side by side (the integrated sum)
create or replace view pu_purchasearrival_receive as
  select sourcevoucherdetailid, sum(quantity) as quantity from st_rdrecord_b group by sourcevoucherdetailid;
create or replace view pu_purchaserequisition_order as
  select s.sourcevoucherdetailid, sum(o.quantity) as quantity from pu_purchaseorder_sourcerelation s
  join pu_purchaseorder_b o on o.id = s.idpurchaseorderdetaildto group by s.sourcevoucherdetailid;
create or replace view pu_purchaseintegrated as
  select h.voucherdate, h.idpartner, b.idinventory, b.quantity as orderquantity, b.taxamount as ordertaxamount, 0 as arrivalquantity,
    0 as arrivaltaxamount, 0 as invoicequantity, 0 as invoicetaxamount from pu_purchaseorder_b b join pu_purchaseorder h on h.id = b.idpurchaseorderdto
  union all select h.voucherdate, h.idpartner, b.idinventory, 0, 0, b.quantity, b.taxamount, 0, 0
    from pu_purchasearrival_b b join pu_purchasearrival h on h.id = b.idpurchasearrivaldto
  union all select h.voucherdate, h.idpartner, b.idinventory, 0, 0, 0, 0, b.quantity, b.taxamount
    from pu_purchaseinvoice_b b join pu_purchaseinvoice h on h.id = b.idpurchaseinvoicedto;

-- the reports: name, the voucher ({V}: its header alias, {V}_b its lines) and the kind of columns
drop table if exists pg_temp.pu_report;
create temporary table pu_report (report varchar(100), v varchar(50), kind varchar(20));
insert into pu_report values ('PU_PurchaseOrderDetailRpt', 'PurchaseOrder', 'detail'), ('PU_PurchaseArrivalDetailRpt', 'PurchaseArrival', 'detail'),
  ('PU_PurchaseInvoiceDetailRPT', 'PurchaseInvoice', 'detail'), ('PU_PuchaseRequisitionDetailRPT', 'PurchaseRequisition', 'requisition'),
  ('AA_PurchasePriceFluctuationRpt', 'PurchaseInvoice', 'price'), ('PU_PurchaseOrderSumRpt', 'PurchaseOrder', 'sum'),
  ('PU_PurchaseArrivalSumRpt', 'PurchaseArrival', 'sum'), ('PU_PurchaseIntegratedSumRpt', 'PurchaseIntegrated', 'integrated'),
  ('PU_PurchaseInvoiceSumRPT', 'PurchaseInvoice', 'sum'), ('PU_PuchaseRequisitionSumRPT', 'PurchaseRequisition', 'requisitionsum'),
  ('PU_PurchaseOrderExecuteRpt', 'PurchaseOrder', 'orderexecute'), ('PU_PurchaseArrivalExecuteRpt', 'PurchaseArrival', 'arrivalexecute'),
  ('PU_PuchaseRequisitionExecuteRPT', 'PurchaseRequisition', 'requisitionexecute'), ('PU_PurchaseInvoiceExecuteRPT', 'PurchaseInvoice', 'invoiceexecute');

insert into eap_reportsolution (id, code, name, searchname, ispublic, isdefault)
  select md5(report || '|solution'), report, report, report, 1, 1 from pu_report r
  where not exists (select 1 from eap_reportsolution s where lower(s.name) = lower(r.report)) on conflict (id) do nothing;

-- the columns of each kind: field, its expression where it is not the field, title, summed
-- (a sum's item links to the detail report of its voucher, over the row's item and vendor)
insert into eap_reporttablecol (id, ideap_reportsolution, fieldname, selectfieldname, title, display, cansum, totalsum, showindex, linkurl)
  select md5(r.report || '|' || replace(c.field, '{V}', r.v)), md5(r.report || '|solution'), replace(c.field, '{V}', r.v),
    replace(c.sel, '{V}', r.v), c.title, 1, c.summed, c.summed, c.i,
    case when c.i = 4 and r.kind in ('sum', 'requisitionsum') then '="BAPView/ReportBasic.aspx?ReportName=' || replace(r.report, 'Sum', 'Detail')
      || '&SourceReportName=' || r.report || '&Inventory.Code=" & Fields!Code.Value' || case when r.kind = 'sum' then ' & "&Vendor.Name=" & Fields!Name.Value' else '' end end
  from pu_report r join (values
    ('detail,requisition,orderexecute,arrivalexecute,requisitionexecute,invoiceexecute,price', 1, '{V}.VoucherDate', null, 'VoucherDate', 0),
    ('detail,requisition,orderexecute,arrivalexecute,requisitionexecute,invoiceexecute', 2, '{V}.Code', null, 'Code', 0),
    ('detail,sum,integrated,orderexecute,arrivalexecute,invoiceexecute,price', 3, 'Vendor.Name', null, '供应商', 0),
    ('*', 4, 'Inventory.Code', null, 'Inventory.Code', 0),
    ('*', 5, 'Inventory.Name', null, 'Inventory.Name', 0),
    ('detail,requisition', 6, 'Unit.Name', null, '计量单位', 0),
    ('detail,requisition,sum,requisitionsum,orderexecute,arrivalexecute,requisitionexecute,price', 7, '{V}_b.Quantity', null, 'Quantity', 1),
    ('price', 8, '{V}_b.TaxPrice', '{V}_b.TaxAmount / nullif({V}_b.Quantity, 0)', 'TaxPrice', 0),
    ('detail,requisition,sum,requisitionsum,invoiceexecute,price', 9, '{V}_b.TaxAmount', null, 'TaxAmount', 1),
    ('orderexecute', 10, '{V}_b.ExecutedQuantity', null, 'ExecutedQuantity', 1),
    ('orderexecute', 11, 'UnExecutedQuantity', 'coalesce({V}_b.Quantity, 0) - coalesce({V}_b.ExecutedQuantity, 0)', 'UnExecutedQuantity', 1),
    ('arrivalexecute', 10, 'Receive.Quantity', null, 'ReceiveQuantity', 1),
    ('arrivalexecute', 11, 'UnReceiveQuantity', 'coalesce({V}_b.Quantity, 0) - coalesce(Receive.Quantity, 0)', 'UnReceiveQuantity', 1),
    ('requisitionexecute', 10, 'Ordered.Quantity', null, 'OrderQuantity', 1),
    ('requisitionexecute', 11, 'UnOrderedQuantity', 'coalesce({V}_b.Quantity, 0) - coalesce(Ordered.Quantity, 0)', 'UnOrderedQuantity', 1),
    ('integrated', 6, '{V}.OrderQuantity', null, 'OrderQuantity', 1), ('integrated', 7, '{V}.OrderTaxAmount', null, 'OrderTaxAmount', 1),
    ('integrated', 8, '{V}.ArrivalQuantity', null, 'ArrivalQuantity', 1), ('integrated', 9, '{V}.ArrivalTaxAmount', null, 'ArrivalTaxAmount', 1),
    ('integrated', 10, '{V}.InvoiceQuantity', null, 'InvoiceQuantity', 1), ('integrated', 11, '{V}.InvoiceTaxAmount', null, 'InvoiceTaxAmount', 1),
    ('invoiceexecute', 10, 'UnSettleAmount', null, 'UnSettleAmount', 1)
  ) c(kinds, i, field, sel, title, summed) on c.kinds = '*' or (',' || c.kinds || ',') like ('%,' || r.kind || ',%')
  where exists (select 1 from eap_reportsolution s where s.id = md5(r.report || '|solution'))
    and not exists (select 1 from eap_reporttablecol t where t.ideap_reportsolution = md5(r.report || '|solution'))
  on conflict (id) do nothing;

-- the search of each report with its public default plan: the voucher date range (used in the SQL: status1 16), and the
-- labour-cost filter (IsLaborCost), audit and settle-state items the requisition detail and invoice execution reports read
drop table if exists pg_temp.pu_searchitem;
create temporary table pu_searchitem (report varchar(100), i int, field varchar(200), controltype varchar(50), isbetween int, status1 int);
insert into pu_searchitem select report, 1, v || '.VoucherDate', 'DateTime', 1, 16 from pu_report;
insert into pu_searchitem values ('PU_PuchaseRequisitionDetailRPT', 2, 'IsLaborCost', 'EnumComboBox', 0, 0),
  ('PU_PurchaseInvoiceExecuteRPT', 2, 'IsLaborCost', 'EnumComboBox', 0, 0), ('PU_PurchaseInvoiceExecuteRPT', 3, 'hasAudit', 'CheckBox', 0, 0),
  ('PU_PurchaseInvoiceExecuteRPT', 4, 'PurchaseInvoice.SettleState', 'TextBox', 0, 0);
insert into eap_searchinfo_ext (id, name, title) select md5(report || '|search'), report, report from pu_report r
  where not exists (select 1 from eap_searchinfo_ext s where lower(s.name) = lower(r.report)) on conflict (id) do nothing;
insert into eap_searchplaninfo_ext (id, searchid, searchname, planname, isdefault, ispublicplan)
  select md5(report || '|plan'), md5(report || '|search'), report, report, 1, 1 from pu_report r
  where exists (select 1 from eap_searchinfo_ext s where s.id = md5(r.report || '|search'))
    and not exists (select 1 from eap_searchplaninfo_ext p where p.searchid = md5(r.report || '|search')) on conflict (id) do nothing;
insert into eap_searchitem_ext (id, searchid, fieldname, fieldtitle, ordernum, controltype, isbetween, status1)
  select md5(i.report || '|' || i.field), md5(i.report || '|search'), i.field, i.field, i.i, i.controltype, i.isbetween, i.status1 from pu_searchitem i
  where exists (select 1 from eap_searchplaninfo_ext p where p.id = md5(i.report || '|plan'))
    and not exists (select 1 from eap_searchplanitem_ext p where p.planid = md5(i.report || '|plan')) on conflict (id) do nothing;
insert into eap_searchitemctrlinfo_ext (id, itemid, idsearchinfo, controltype, enumname)
  select md5(i.report || '|' || i.field || '|ctrl'), md5(i.report || '|' || i.field), md5(i.report || '|search'), i.controltype, 'SearchLaborCostInventory'
  from pu_searchitem i where i.field = 'IsLaborCost' and exists (select 1 from eap_searchitem_ext s where s.id = md5(i.report || '|' || i.field))
  on conflict (id) do nothing;
insert into eap_searchplanitem_ext (id, planid, searchitemid, fieldname, ordernum)
  select md5(i.report || '|' || i.field), md5(i.report || '|plan'), md5(i.report || '|' || i.field), i.field, i.i from pu_searchitem i
  where exists (select 1 from eap_searchplaninfo_ext p where p.id = md5(i.report || '|plan'))
    and not exists (select 1 from eap_searchplanitem_ext p where p.planid = md5(i.report || '|plan') and p.id <> md5(i.report || '|' || i.field))
  on conflict (id) do nothing;

-- the tables of the reports whose class marks no root (all but the requisition detail and the invoice execution, which map
-- their own): the lines ({V}_b) are the main entity, joined by the voucher, its item, vendor, unit and the executed quantities;
-- an entity the report already relates under that name is kept
insert into eap_reportrelationentity (id, reportname, entityname, dtoname, ismainentity, jointype, joinwhere, relationentity)
  select md5(r.report || '|' || replace(e.entity, '{V}', r.v)), r.report, replace(e.entity, '{V}', r.v), replace(e.dto, '{V}', r.v), e.main,
    e.jointype, replace(e.joinwhere, '{V}', r.v), replace(e.relation, '{V}', r.v)
  from pu_report r join (values
    ('detail,sum,requisitionsum,orderexecute,arrivalexecute,requisitionexecute,price', '{V}_b', 'PU_{V}_b', 1, 'from', '', ''),
    ('detail,sum,requisitionsum,orderexecute,arrivalexecute,requisitionexecute,price', '{V}', 'PU_{V}', 0, 'inner join', '{V}_b.id{V}DTO={V}.id', '{V}_b'),
    ('detail,sum,requisitionsum,orderexecute,arrivalexecute,requisitionexecute,price', 'Inventory', 'AA_Inventory', 0, 'inner join', '{V}_b.idinventory=Inventory.id', '{V}_b'),
    ('detail,sum,orderexecute,arrivalexecute,price', 'Vendor', 'AA_Partner', 0, 'left join', '{V}.idpartner=Vendor.id', '{V}'),
    ('detail', 'Unit', 'AA_Unit', 0, 'left join', '{V}_b.idunit=Unit.id', '{V}_b'),
    ('arrivalexecute', 'Receive', 'PU_PurchaseArrival_Receive', 0, 'left join', '{V}_b.id=Receive.sourcevoucherdetailid', '{V}_b'),
    ('requisitionexecute', 'Ordered', 'PU_PurchaseRequisition_Order', 0, 'left join', '{V}_b.id=Ordered.sourcevoucherdetailid', '{V}_b'),
    ('integrated', '{V}', 'PU_PurchaseIntegrated', 1, 'from', '', ''),
    ('integrated', 'Inventory', 'AA_Inventory', 0, 'inner join', '{V}.idinventory=Inventory.id', '{V}'),
    ('integrated', 'Vendor', 'AA_Partner', 0, 'left join', '{V}.idpartner=Vendor.id', '{V}')
  ) e(kinds, entity, dto, main, jointype, joinwhere, relation) on (',' || e.kinds || ',') like ('%,' || r.kind || ',%')
  where not exists (select 1 from eap_reportrelationentity x where x.reportname = r.report and lower(x.entityname) = lower(replace(e.entity, '{V}', r.v)))
  on conflict (id) do nothing;

drop table pu_report;
drop table pu_searchitem;
