-- 096 stock document reports (NewStockReportFactory: the Sum/Detail pairs of the receipts, dispatches, assembly, shape and transfer
-- vouchers): each report's public default solution (its columns), its search plan (the date range and the items its code reads) and,
-- where its code marks no root of its own, its tables (the relation entities, as its own join dictionaries write them). A report's
-- rows are added only while it has none, so what a user changed stays. Ids are fixed: md5 of the report and the row.
create temporary table stockdocument_report (reportname varchar(100), family varchar(20), kind varchar(10), linktype varchar(30),
  subquantity varchar(30));
insert into stockdocument_report values
  ('ST_PurchaseReceiveSumRpt', 'RD', 'Sum', 'AssociateDetail', 'ReceiveSubQuantity'), ('ST_PurchaseReceiveDetailRpt', 'RD', 'Detail', null, null),
  ('ST_ProductReceiveSumRpt', 'RD', 'Sum', 'Associate', 'ReceiveSubQuantity'), ('ST_ProductReceiveDetailRpt', 'RD', 'Detail', null, null),
  ('ST_DelegateReceiveSumRpt', 'RD', 'Sum', 'DetailDrillDown', null), ('ST_DelegateReceiveDetailRpt', 'RD', 'Detail', null, null),
  ('ST_OtherReceiveSumRpt', 'RD', 'Sum', 'ForAssociateShow', 'SubQuantity'), ('ST_OtherReceiveDetailRpt', 'RD', 'Detail', null, null),
  ('ST_SaleDispatchSumRpt', 'RD', 'Sum', 'Associate', 'DispatchSubQuantity'), ('ST_SaleDispatchDetailRpt', 'RD', 'Detail', null, null),
  ('ST_RetailDispatchSumRpt', 'RD', 'Sum', 'Associate', 'SubQuantity'), ('ST_RetailDispatchDetailRpt', 'RD', 'Detail', null, null),
  ('ST_MaterialDispatchSumRpt', 'RD', 'Sum', 'DetailReport', 'SubQuantity'), ('ST_MaterialDispatchDetailRpt', 'RD', 'Detail', null, null),
  ('ST_DelegateDispatchSumRpt', 'RD', 'Sum', 'DetailDrillDown', null), ('ST_DelegateDispatchDetailRpt', 'RD', 'Detail', null, null),
  ('ST_OtherDispatchSumRpt', 'RD', 'Sum', 'ForAssociateShow', 'SubQuantity'), ('ST_OtherDispatchDetailRpt', 'RD', 'Detail', null, null),
  ('ST_DelegateReceiveExecuteRpt', 'RD', 'Execute', null, null),
  ('ST_AssemDetachSumRpt', 'AssemDetachVoucher', 'Sum', 'NextLink', 'SubQuantity'), ('ST_AssemDetachDetailRpt', 'AssemDetachVoucher', 'Detail', null, null),
  ('ST_ShapeVoucherSumRpt', 'ShapeVoucher', 'Sum', 'DetailDrillDown', 'SubQuantity'), ('ST_ShapeVoucherDetailRpt', 'ShapeVoucher', 'Detail', null, null),
  ('ST_TransVoucherSumRpt', 'TransVoucher', 'Sum', 'DetailDrillDown', 'SubQuantity'), ('ST_TransVoucherDetailRpt', 'TransVoucher', 'Detail', null, null);

-- the tables of the reports whose code gives none (the delegated ones give their own): the lines (the root), their voucher, item,
-- base unit and warehouse
insert into eap_reportrelationentity (id, reportname, entityname, dtoname, ismainentity, jointype, joinwhere, relationentity)
select md5(r.reportname || '|' || e.entityname), r.reportname, e.entityname, e.dtoname, e.ismain, e.jointype, e.joinwhere, e.relationentity
from stockdocument_report r join (values
  ('RD', 'RDRecord_b', 'ST_RDRecord_b', 1, 'from', '', ''),
  ('RD', 'RDRecord', 'ST_RDRecord', 0, 'inner join', 'RDRecord_b.idRDRecordDTO=RDRecord.id', 'RDRecord_b'),
  ('RD', 'Inventory', 'AA_Inventory', 0, 'inner join', 'RDRecord_b.idinventory=Inventory.id', 'RDRecord_b'),
  ('RD', 'BaseUnit', 'AA_Unit', 0, 'inner join', 'RDRecord_b.idBaseUnit=BaseUnit.id', 'RDRecord_b'),
  ('RD', 'Warehouse', 'AA_Warehouse', 0, 'inner join', 'RDRecord_b.idwarehouse=Warehouse.id', 'RDRecord_b'),
  ('AssemDetachVoucher', 'AssemDetachVoucher_b', 'ST_AssemDetachVoucher_b', 1, 'from', '', ''),
  ('AssemDetachVoucher', 'AssemDetachVoucher', 'ST_AssemDetachVoucher', 0, 'inner join', 'AssemDetachVoucher.id=AssemDetachVoucher_b.idAssemDetachVoucherDTO', 'AssemDetachVoucher_b'),
  ('AssemDetachVoucher', 'Inventory', 'AA_Inventory', 0, 'inner join', 'AssemDetachVoucher_b.idinventory=Inventory.id', 'AssemDetachVoucher_b'),
  ('AssemDetachVoucher', 'BaseUnit', 'AA_Unit', 0, 'inner join', 'AssemDetachVoucher_b.idBaseUnit=BaseUnit.id', 'AssemDetachVoucher_b'),
  ('AssemDetachVoucher', 'Warehouse', 'AA_Warehouse', 0, 'inner join', 'AssemDetachVoucher_b.idwarehouse=Warehouse.id', 'AssemDetachVoucher_b'),
  ('ShapeVoucher', 'ShapeVoucher_b', 'ST_ShapeVoucher_b', 1, 'from', '', ''),
  ('ShapeVoucher', 'ShapeVoucher', 'ST_ShapeVoucher', 0, 'inner join', '(ShapeVoucher.id=ShapeVoucher_b.idShapeVoucherDTO or ShapeVoucher.id=ShapeVoucher_b.idShapeVoucher)', 'ShapeVoucher_b'),
  ('ShapeVoucher', 'Inventory', 'AA_Inventory', 0, 'inner join', 'ShapeVoucher_b.idinventory=Inventory.id', 'ShapeVoucher_b'),
  ('ShapeVoucher', 'BaseUnit', 'AA_Unit', 0, 'inner join', 'ShapeVoucher_b.idBaseUnit=BaseUnit.id', 'ShapeVoucher_b'),
  ('ShapeVoucher', 'Warehouse', 'AA_Warehouse', 0, 'inner join', 'ShapeVoucher_b.idwarehouse=Warehouse.id', 'ShapeVoucher_b'),
  ('TransVoucher', 'TransVoucher_b', 'ST_TransVoucher_b', 1, 'from', '', ''),
  ('TransVoucher', 'TransVoucher', 'ST_TransVoucher', 0, 'inner join', 'TransVoucher.id=TransVoucher_b.idTransVoucherDTO', 'TransVoucher_b'),
  ('TransVoucher', 'Inventory', 'AA_Inventory', 0, 'inner join', 'TransVoucher_b.idinventory=Inventory.id', 'TransVoucher_b'),
  ('TransVoucher', 'BaseUnit', 'AA_Unit', 0, 'inner join', 'TransVoucher_b.idBaseUnit=BaseUnit.id', 'TransVoucher_b'),
  ('TransVoucher', 'OutWarehouse', 'AA_Warehouse', 0, 'inner join', 'TransVoucher.idOutwarehouse=OutWarehouse.id', 'TransVoucher'),
  ('TransVoucher', 'InWarehouse', 'AA_Warehouse', 0, 'inner join', 'TransVoucher.idInwarehouse=InWarehouse.id', 'TransVoucher')
) e (family, entityname, dtoname, ismain, jointype, joinwhere, relationentity) on e.family = r.family
where r.reportname not like 'ST\_Delegate%' and not exists (select 1 from eap_reportrelationentity x where x.reportname = r.reportname);

-- the solutions: a sum report sums the lines' quantities per item (each row drills to the detail report's lines of the item), and
-- in the report sub-unit where its code gives that quantity (SubUnit and its sub quantity among its SpecialFields); a detail
-- report lists the lines with their voucher; the delegated receipts' execution lists them with what their settlements settled
insert into eap_reportsolution (id, code, name, searchname, reporttitle, ispublic, isdefault)
select md5(r.reportname), r.reportname, r.reportname, r.reportname, r.reportname, 1, 1 from stockdocument_report r
where not exists (select 1 from eap_reportsolution x where x.name = r.reportname);
insert into eap_reporttablecol (id, ideap_reportsolution, fieldname, title, display, cansum, totalsum, showindex, linkurl)
select md5(r.reportname || '|' || c.field), md5(r.reportname), case c.field when 'SubQuantity' then r.subquantity
    else replace(c.field, 'X', case r.family when 'RD' then 'RDRecord' else r.family end) end,
  c.title, c.display, c.summed, c.summed, c.showindex,
  case when c.linked = 1 then '="BAPView/ReportBasic.aspx?ReportName=' || replace(r.reportname, 'Sum', 'Detail') || '&SourceReportName=' || r.reportname
    || '&ReportSearchType=' || r.linktype || '&' || case r.family when 'RD' then 'RDRecord' else r.family end || '_b.idinventory=" & Fields!idinventory.Value' end
from stockdocument_report r join (values
  ('Sum', 'Inventory.Code', '存货编码', 1, 0, 0, 1),
  ('Sum', 'Inventory.Name', '存货名称', 1, 0, 1, 0),
  ('Sum', 'X_b.idinventory', 'idinventory', 0, 0, 2, 0),
  ('Sum', 'X_b.BaseQuantity', '数量', 1, 1, 3, 0),
  ('Sum', 'SubUnit', '辅计量单位', 1, 0, 4, 0),
  ('Sum', 'SubQuantity', '辅计量单位数量', 1, 1, 5, 0),
  ('Detail', 'X.Code', '单据编号', 1, 0, 0, 0),
  ('Detail', 'X.VoucherDate', '单据日期', 1, 0, 1, 0),
  ('Detail', 'Inventory.Code', '存货编码', 1, 0, 2, 0),
  ('Detail', 'Inventory.Name', '存货名称', 1, 0, 3, 0),
  ('Detail', 'X_b.BaseQuantity', '数量', 1, 1, 4, 0),
  ('Execute', 'X.Code', '单据编号', 1, 0, 0, 0),
  ('Execute', 'X.VoucherDate', '单据日期', 1, 0, 1, 0),
  ('Execute', 'Inventory.Code', '存货编码', 1, 0, 2, 0),
  ('Execute', 'Inventory.Name', '存货名称', 1, 0, 3, 0),
  ('Execute', 'X_b.BaseQuantity', '数量', 1, 1, 4, 0),
  ('Execute', 'DelegateSettleView.DelegateSettleBaseQuantity', '结算数量', 1, 1, 5, 0)
) c (kind, field, title, display, summed, showindex, linked) on c.kind = r.kind and (c.field not like 'Sub%' or r.subquantity is not null)
where not exists (select 1 from eap_reporttablecol x where x.ideap_reportsolution = md5(r.reportname));

-- the search plans: the vouchers' date range, the item, and the items the reports' and pages' code reads (the reversed vouchers, the
-- warehouses, the source voucher type, which the code itself puts in the SQL); an item on a table's column goes into the report's SQL
-- (status1 16). A value not set is empty, as the search panel posts it. The delegated receipts' execution, whose code reads all the
-- stock vouchers' lines, searches those of the delegated receipts' voucher type.
insert into eap_searchinfo_ext (id, name) select md5(r.reportname || '|search'), r.reportname from stockdocument_report r
where not exists (select 1 from eap_searchinfo_ext x where x.name = r.reportname);
insert into eap_searchplaninfo_ext (id, searchid, searchname, planname, isdefault, ispublicplan)
select md5(r.reportname || '|plan'), md5(r.reportname || '|search'), r.reportname, r.reportname, 1, 1 from stockdocument_report r
where exists (select 1 from eap_searchinfo_ext x where x.id = md5(r.reportname || '|search'))
  and not exists (select 1 from eap_searchplaninfo_ext x where x.searchid = md5(r.reportname || '|search'));
insert into eap_searchitem_ext (id, searchid, fieldname, fieldtitle, ordernum, controltype, isbetween, status1)
select md5(r.reportname || '|item|' || i.field), md5(r.reportname || '|search'), replace(i.field, 'X', case r.family when 'RD' then 'RDRecord' else r.family end),
  i.title, i.ordernum, i.controltype, i.isbetween, i.status1
from stockdocument_report r join (values ('', 'X.VoucherDate', '单据日期', 0, 'DateTime', 1, 16), ('', 'Inventory.Code', '存货编码', 1, 'Reference', 1, 16),
  ('AssemDetachVoucher', 'IsReverse', 'IsReverse', 2, 'CheckBox', 0, 0), ('ShapeVoucher', 'IsReverse', 'IsReverse', 2, 'CheckBox', 0, 0),
  ('TransVoucher', 'OutWarehouse.ID', '调出仓库', 2, 'MultiRefTextBox', 0, 16), ('TransVoucher', 'InWarehouse.ID', '调入仓库', 3, 'MultiRefTextBox', 0, 16),
  ('Execute', 'X.IDVoucherType', '单据类型', 2, 'Text', 0, 16), ('Source', 'X_b.IDSourceVoucherType', '来源单据类型', 2, 'Text', 0, 0))
  i (family, field, title, ordernum, controltype, isbetween, status1) on i.family in ('', r.family, r.kind)
    or i.family = 'Source' and r.reportname similar to 'ST\_(PurchaseReceive|SaleDispatch|RetailDispatch)%'
where exists (select 1 from eap_searchinfo_ext x where x.id = md5(r.reportname || '|search'))
  and not exists (select 1 from eap_searchitem_ext x where x.searchid = md5(r.reportname || '|search'));
insert into eap_searchplanitem_ext (id, planid, searchitemid, fieldname, ordernum, beginvalue, begintext)
select i.id, md5(r.reportname || '|plan'), i.id, i.fieldname, i.ordernum, coalesce(v.value, ''), coalesce(v.value, '') from stockdocument_report r join eap_searchitem_ext i on i.searchid = md5(r.reportname || '|search')
  left join (values ('RDRecord.IDVoucherType', 'D4BCB761-85B3-4F2B-9F8A-1B2A28C78AC6')) v (field, value) on v.field = i.fieldname
where exists (select 1 from eap_searchplaninfo_ext x where x.id = md5(r.reportname || '|plan'))
  and not exists (select 1 from eap_searchplanitem_ext x where x.planid = md5(r.reportname || '|plan'));
drop table stockdocument_report;
