-- The stock ledger reports' metadata (096 RDS*, TempValueBalance, RevenueCostAnalysis): each report's public default
-- solution (its columns: the fields its code, SpecialFields and page controller name; quantities and amounts summed) and
-- the public default plan of its search (the items its code reads). Fixed ids (md5 of report and field); a report that
-- already has a solution or a search keeps it. Loaded by scripts/db.sh after db/schema.sql.

create temporary table stock_ledger_col (report varchar(100), showindex int, fieldname varchar(100), selectfieldname varchar(500),
  title varchar(200), summed int, outputvalue varchar(1000), sqlsort int);
create temporary table stock_ledger_item (search varchar(100), ordernum int, fieldname varchar(200), title varchar(100),
  controltype varchar(50), isbetween int, status1 int);

-- columns: report, order, field, select expression (null: the field or the report's own SpecialFields), title, summed
insert into stock_ledger_col values
  -- 存货收发存汇总表
  ('ST_RDSInventoryTotalRpt', 0, 'InventoryCode', 'Inventory.Code', '存货编码', 0),
  ('ST_RDSInventoryTotalRpt', 1, 'Inventory', 'Inventory.Name', '存货名称', 0),
  ('ST_RDSInventoryTotalRpt', 2, 'BeginBaseQuantity', null, '期初数量', 1),
  ('ST_RDSInventoryTotalRpt', 3, 'BeginAmount', null, '期初金额', 1),
  ('ST_RDSInventoryTotalRpt', 4, 'ArrivalBaseQuantity', null, '收入数量', 1),
  ('ST_RDSInventoryTotalRpt', 5, 'ArrivalAmount', null, '收入金额', 1),
  ('ST_RDSInventoryTotalRpt', 6, 'DispatchBaseQuantity', null, '发出数量', 1),
  ('ST_RDSInventoryTotalRpt', 7, 'DispatchAmount', null, '发出金额', 1),
  -- 存货收发存明细表
  ('ST_RDSInventoryDetailRpt', 0, 'Period', null, '期间', 0),
  ('ST_RDSInventoryDetailRpt', 1, 'IDWarehouse', null, 'IDWarehouse', 0),
  ('ST_RDSInventoryDetailRpt', 1, 'Warehouse', 'Warehouse.Name', '仓库', 0),
  ('ST_RDSInventoryDetailRpt', 1, 'InventoryCode', 'Inventory.Code', '存货编码', 0),
  ('ST_RDSInventoryDetailRpt', 2, 'VoucherDate', null, '单据日期', 0),
  ('ST_RDSInventoryDetailRpt', 3, 'VoucherCode', null, '单据编号', 0),
  ('ST_RDSInventoryDetailRpt', 4, 'VoucherType', null, '单据类型', 0),
  ('ST_RDSInventoryDetailRpt', 5, 'ArrivalBaseQuantity', null, '收入数量', 1),
  ('ST_RDSInventoryDetailRpt', 6, 'ArrivalAmount', null, '收入金额', 1),
  ('ST_RDSInventoryDetailRpt', 7, 'DispatchBaseQuantity', null, '发出数量', 1),
  ('ST_RDSInventoryDetailRpt', 8, 'DispatchAmount', null, '发出金额', 1),
  ('ST_RDSInventoryDetailRpt', 9, 'BaseQuantity', null, '结存数量', 0),
  ('ST_RDSInventoryDetailRpt', 10, 'Amount', null, '结存金额', 0),
  -- 暂估余额表
  ('ST_TempValueBalanceRpt', 0, 'Warehouse', 'Warehouse.Name', '仓库', 0),
  ('ST_TempValueBalanceRpt', 1, 'InventoryCode', 'Inventory.Code', '存货编码', 0),
  ('ST_TempValueBalanceRpt', 2, 'Inventory', 'Inventory.Name', '存货名称', 0),
  ('ST_TempValueBalanceRpt', 3, 'BeginBalanceBaseQuantity', null, '期初余额数量', 1),
  ('ST_TempValueBalanceRpt', 4, 'BeginBalanceAmount', null, '期初余额金额', 1),
  ('ST_TempValueBalanceRpt', 5, 'CurrentReceiveBaseQuantity', null, '本期入库数量', 1),
  ('ST_TempValueBalanceRpt', 6, 'CurrentReceiveAmount', null, '本期入库金额', 1),
  ('ST_TempValueBalanceRpt', 7, 'CurrentAccountBaseQuantity', null, '本期结算数量', 1),
  ('ST_TempValueBalanceRpt', 8, 'CurrentAccountAmount', null, '本期结算金额', 1),
  ('ST_TempValueBalanceRpt', 9, 'EndBalanceBaseQuantity', null, '期末余额数量', 1),
  ('ST_TempValueBalanceRpt', 10, 'EndBalanceAmount', null, '期末余额金额', 1),
  -- 收发存汇总表 (over the stock lines, ST_RDDetail)
  ('ST_RDSSummaryRpt', 0, 'InventoryCode', 'Inventory.Code', '存货编码', 0),
  ('ST_RDSSummaryRpt', 1, 'InventoryName', 'Inventory.Name', '存货名称', 0),
  ('ST_RDSSummaryRpt', 2, 'ArrivalBaseQuantity', 'RDRecord.ArrivalBaseQuantity', '收入数量', 1),
  ('ST_RDSSummaryRpt', 3, 'ArrivalAmount', 'RDRecord.ArrivalAmount', '收入金额', 1),
  ('ST_RDSSummaryRpt', 4, 'DispatchBaseQuantity', 'RDRecord.DispatchBaseQuantity', '发出数量', 1),
  ('ST_RDSSummaryRpt', 5, 'DispatchAmount', 'RDRecord.DispatchAmount', '发出金额', 1),
  -- 暂估余额表（按单据）: the opening purchase receipts (its tables below)
  ('ST_RDSTempValueRpt', 0, 'VoucherCode', 'RDRecord.Code', '单据编号', 0),
  ('ST_RDSTempValueRpt', 1, 'VoucherDate', 'RDRecord.VoucherDate', '单据日期', 0),
  ('ST_RDSTempValueRpt', 2, 'InventoryCode', 'Inventory.Code', '存货编码', 0),
  ('ST_RDSTempValueRpt', 3, 'InventoryName', 'Inventory.Name', '存货名称', 0),
  ('ST_RDSTempValueRpt', 4, 'BaseQuantity', 'RDRecord_b.BaseQuantity', '数量', 1),
  ('ST_RDSTempValueRpt', 5, 'Amount', 'RDRecord_b.Amount', '金额', 1),
  -- 销售收入成本分析: the sale dispatches with their deliveries (its own join map), what went out, its revenue and its cost within the range
  ('ST_RevenueCostAnalysisRpt', 0, 'InventoryCode', 'Inventory.Code', '存货编码', 0),
  ('ST_RevenueCostAnalysisRpt', 1, 'InventoryName', 'Inventory.Name', '存货名称', 0),
  ('ST_RevenueCostAnalysisRpt', 2, 'CurDispatchBaseQuantity', null, '本期发出数量', 1),
  ('ST_RevenueCostAnalysisRpt', 3, 'CurDispatchCurRevenueAmount', null, '本期收入金额', 1),
  ('ST_RevenueCostAnalysisRpt', 4, 'CurDispatchCurCostedAmount', null, '本期成本金额', 1),
  -- 库位收发存汇总表
  ('ST_RDSPositionTotalRpt', 0, 'Warehouse', 'Warehouse.Name', '仓库', 0),
  ('ST_RDSPositionTotalRpt', 1, 'InventoryLocation', 'InventoryLocation.Name', '库位', 0),
  ('ST_RDSPositionTotalRpt', 2, 'InventoryCode', 'Inventory.Code', '存货编码', 0),
  ('ST_RDSPositionTotalRpt', 3, 'InventoryName', 'Inventory.Name', '存货名称', 0),
  ('ST_RDSPositionTotalRpt', 4, 'BeginBaseQuantity', null, '期初数量', 1),
  ('ST_RDSPositionTotalRpt', 5, 'ArrivalBaseQuantity', null, '收入数量', 1),
  ('ST_RDSPositionTotalRpt', 6, 'DispatchBaseQuantity', null, '发出数量', 1),
  -- 库位收发存明细表
  ('ST_RDSPositionDetailRpt', 0, 'Warehouse', 'Warehouse.Name', '仓库', 0),
  ('ST_RDSPositionDetailRpt', 1, 'InventoryLocation', 'InventoryLocation.Name', '库位', 0),
  ('ST_RDSPositionDetailRpt', 2, 'InventoryCode', 'Inventory.Code', '存货编码', 0),
  ('ST_RDSPositionDetailRpt', 3, 'VoucherCode', null, '单据编号', 0),
  ('ST_RDSPositionDetailRpt', 4, 'BeginBaseQuantity', null, '期初数量', 1),
  ('ST_RDSPositionDetailRpt', 5, 'ArrivalBaseQuantity', null, '收入数量', 1),
  ('ST_RDSPositionDetailRpt', 6, 'DispatchBaseQuantity', null, '发出数量', 1),
  ('ST_RDSPositionDetailRpt', 7, 'BaseQuantity', null, '结存数量', 0),
  -- 存货流水账 (the item's code and name: the line's, from its stock lines)
  ('ST_RDSRunningAccountRpt', 0, 'IDRDRecord', null, 'IDRDRecord', 0),
  ('ST_RDSRunningAccountRpt', 1, 'VoucherTypeCode', null, 'VoucherTypeCode', 0),
  ('ST_RDSRunningAccountRpt', 2, 'VoucherCode', null, '单据编号', 0),
  ('ST_RDSRunningAccountRpt', 3, 'VoucherDate', null, '单据日期', 0),
  ('ST_RDSRunningAccountRpt', 4, 'InventoryCode', null, '存货编码', 0),
  ('ST_RDSRunningAccountRpt', 5, 'Inventory', null, '存货名称', 0),
  ('ST_RDSRunningAccountRpt', 6, 'BeginBaseQuantity', null, '期初数量', 0),
  ('ST_RDSRunningAccountRpt', 7, 'ArrivalBaseQuantity', null, '收入数量', 0),
  ('ST_RDSRunningAccountRpt', 8, 'DispatchBaseQuantity', null, '发出数量', 0),
  ('ST_RDSRunningAccountRpt', 9, 'BaseQuantity', null, '结存数量', 0),
  -- 商品历史出入库记录
  ('ST_RDSTraceRpt', 0, 'IDInventory', 'Inventory.ID', 'IDInventory', 0),
  ('ST_RDSTraceRpt', 1, 'InventoryCode', 'Inventory.Code', '存货编码', 0),
  ('ST_RDSTraceRpt', 2, 'IDWarehouse', 'Warehouse.ID', 'IDWarehouse', 0),
  ('ST_RDSTraceRpt', 3, 'Warehouse', 'Warehouse.Name', '仓库', 0),
  ('ST_RDSTraceRpt', 4, 'RBusinessType', 'BusinessType.Name', '业务类型', 0),
  ('ST_RDSTraceRpt', 5, 'ReceiveQuantity', null, '入库数量', 0),
  ('ST_RDSTraceRpt', 6, 'DispatchQuantity', null, '出库数量', 1);

-- the balances, as the viewer works them out from the rows (the reports leave each voucher row's balance 0): the running sum of
-- the balance and what came in less what went out; in the inventory detail within the item's rows of the warehouse and period (each
-- period of an item opens with a row of its balance), in the running account down all its rows but its period totals (83), so that
-- a period's total shows the stock held at its end
update stock_ledger_col set outputvalue = '=RunningValue(CDec(Fields!' || fieldname || '.Value)+CDec(Fields!Arrival' || fieldname
  || '.Value)-CDec(Fields!Dispatch' || fieldname || '.Value),Sum,"IDWarehouse,IDInventory,Period")'
  where report = 'ST_RDSInventoryDetailRpt' and fieldname in ('BaseQuantity', 'Amount');
update stock_ledger_col set outputvalue = '=RunningValue(IIF(Fields!eap_reportrowtype.Value=83,0,CDec(Fields!BaseQuantity.Value)'
  || '+CDec(Fields!ArrivalBaseQuantity.Value)-CDec(Fields!DispatchBaseQuantity.Value)),Sum,Nothing)'
  where report = 'ST_RDSRunningAccountRpt' and fieldname = 'BaseQuantity';
-- the running account's vouchers by date within each period (its order then takes the date and the time made)
update stock_ledger_col set sqlsort = 1 where report = 'ST_RDSRunningAccountRpt' and fieldname = 'VoucherDate';

-- search items: search, order, field, title, control type, a range, status1 (16: the interpreter filters on it)
insert into stock_ledger_item values
  ('ST_RDSSummaryRpt', 0, 'RDRecord.VoucherDate', '单据日期', 'DateTime', 1, 16),
  ('ST_RDSSummaryRpt', 1, 'Warehouse.ID', '仓库', 'Reference', 0, 16),
  ('ST_RDSTempValueRpt', 0, 'RDRecord.VoucherDate', '单据日期', 'DateTime', 1, 16),
  ('ST_RDSTempValueRpt', 1, 'Warehouse.ID', '仓库', 'Reference', 0, 16),
  ('ST_RDSTempValueRpt', 2, 'IsArrival', '显示到达', 'CheckBox', 0, 0),
  ('ST_RDSTempValueRpt', 3, 'IsInvoice', '显示发票', 'CheckBox', 0, 0),
  ('ST_RDSTempValueRpt', 4, 'IsPayment', '显示付款', 'CheckBox', 0, 0),
  ('ST_RevenueCostAnalysisRpt', 0, 'VoucherDate', '单据日期', 'DateTime', 1, 0),
  ('ST_RevenueCostAnalysisRpt', 1, 'Warehouse.ID', '仓库', 'Reference', 0, 16),
  ('ST_TempValueBalanceRpt', 0, 'VoucherDate', '单据日期', 'DateTime', 1, 0),
  ('ST_TempValueBalanceRpt', 1, 'IsAudit', '仅统计已审核单据', 'CheckBox', 0, 0),
  ('ST_TempValueBalanceRpt', 2, 'Warehouse.ID', '仓库', 'Reference', 0, 16),
  ('ST_RDSInventoryTotalRpt', 0, 'VoucherDate', '单据日期', 'DateTime', 1, 0),
  ('ST_RDSInventoryTotalRpt', 1, 'Warehouse.ID', '仓库', 'Reference', 0, 16),
  ('ST_RDSInventoryDetailRpt', 0, 'VoucherDate', '单据日期', 'DateTime', 1, 0),
  ('ST_RDSInventoryDetailRpt', 1, 'Warehouse.ID', '仓库', 'Reference', 0, 16),
  ('ST_RDSPositionTotalRpt', 0, 'VoucherDate', '单据日期', 'DateTime', 1, 0),
  ('ST_RDSPositionTotalRpt', 1, 'Warehouse.ID', '仓库', 'Reference', 0, 16),
  ('ST_RDSPositionDetailRpt', 0, 'VoucherDate', '单据日期', 'DateTime', 1, 0),
  ('ST_RDSPositionDetailRpt', 1, 'Warehouse.ID', '仓库', 'Reference', 0, 16),
  ('ST_RDSRunningAccountRpt', 0, 'VoucherDate', '单据日期', 'DateTime', 1, 0),
  ('ST_RDSRunningAccountRpt', 1, 'Warehouse.ID', '仓库', 'Reference', 0, 16),
  ('ST_RDSTraceRpt', 0, 'RRecord.VoucherDate', '入库日期', 'DateTime', 1, 16),
  ('ST_RDSTraceRpt', 1, 'Warehouse.ID', '仓库', 'Reference', 0, 16);

insert into eap_reportsolution (id, code, name, searchname, ispublic, isdefault)
  select distinct md5(report), report, report, report, 1, 1 from stock_ledger_col c
  where not exists (select 1 from eap_reportsolution s where lower(s.name) = lower(c.report)) on conflict (id) do nothing;
insert into eap_reporttablecol (id, ideap_reportsolution, fieldname, selectfieldname, title, display, cansum, totalsum, showindex, outputvalue, sqlsort)
  select md5(report || '|' || fieldname), md5(report), fieldname, selectfieldname, title, 1, summed, summed, showindex, outputvalue, sqlsort
  from stock_ledger_col c
  where exists (select 1 from eap_reportsolution s where s.id = md5(c.report)) on conflict (id) do nothing;
-- groupings (summed): the inventory detail by warehouse, as it groups unless the account prices by item (ST PriceMode 1), and by item; the
-- estimate balance by item (its SQL groups by the columns shown and each receipt line); the revenue and cost by item
insert into eap_searchplanitemgroupinfo_ext (id, ideap_reportsolution, columnname, fieldname, grouptitle, isgroup, issum, begingrouplevel)
  select md5(report || '|group|' || fieldname), md5(report), fieldname, fieldname, title, 1, 1, 0
  from (values ('ST_RDSInventoryDetailRpt', 'IDWarehouse', '仓库'), ('ST_RDSInventoryDetailRpt', 'IDInventory', '存货'), ('ST_TempValueBalanceRpt', 'InventoryCode', '存货编码'),
    ('ST_RevenueCostAnalysisRpt', 'InventoryCode', '存货编码')) g(report, fieldname, title)
  where exists (select 1 from eap_reportsolution s where s.id = md5(g.report)) on conflict (id) do nothing;

-- the estimate receipts' tables (its code gives no join map): the lines of the opening purchase receipts, their voucher, item and warehouse
insert into eap_reportrelationentity (id, reportname, entityname, dtoname, ismainentity, jointype, joinwhere, relationentity)
  select md5('ST_RDSTempValueRpt|' || entity), 'ST_RDSTempValueRpt', entity, dto, main, jointype, joinwhere, relation from (values
    ('RDRecord_b', 'ST_RDRecord_b', 1, 'from', '', ''),
    ('RDRecord', 'ST_RDRecord', 0, 'inner join', 'RDRecord_b.idRDRecordDTO=RDRecord.id and RDRecord.idvouchertype=''0CD1BD25-C2E3-4015-8044-6891F33A75CD''', 'RDRecord_b'),
    ('Inventory', 'AA_Inventory', 0, 'inner join', 'RDRecord_b.idinventory=Inventory.id', 'RDRecord_b'),
    ('Warehouse', 'AA_Warehouse', 0, 'left join', 'RDRecord_b.idwarehouse=Warehouse.id', 'RDRecord_b')) e(entity, dto, main, jointype, joinwhere, relation)
  where not exists (select 1 from eap_reportrelationentity r where r.reportname = 'ST_RDSTempValueRpt' and r.id <> md5('ST_RDSTempValueRpt|' || e.entity))
  on conflict (id) do nothing;

insert into eap_searchinfo_ext (id, name, title)
  select distinct md5(search || '|search'), search, search from stock_ledger_item i
  where not exists (select 1 from eap_searchinfo_ext s where lower(s.name) = lower(i.search)) on conflict (id) do nothing;
insert into eap_searchplaninfo_ext (id, searchid, searchname, planname, isdefault, ispublicplan)
  select distinct md5(search || '|search'), md5(search || '|search'), search, search, 1, 1 from stock_ledger_item i
  where exists (select 1 from eap_searchinfo_ext s where s.id = md5(i.search || '|search')) on conflict (id) do nothing;
insert into eap_searchitem_ext (id, searchid, fieldname, fieldtitle, ordernum, controltype, isbetween, status1)
  select md5(search || '|' || fieldname), md5(search || '|search'), fieldname, title, ordernum, controltype, isbetween, status1 from stock_ledger_item i
  where exists (select 1 from eap_searchinfo_ext s where s.id = md5(i.search || '|search')) on conflict (id) do nothing;
insert into eap_searchplanitem_ext (id, planid, searchitemid, fieldname, ordernum, beginvalue, endvalue, begintext, endtext)
  select md5(search || '|' || fieldname), md5(search || '|search'), md5(search || '|' || fieldname), fieldname, ordernum, '', '', '', '' from stock_ledger_item i
  where exists (select 1 from eap_searchplaninfo_ext p where p.id = md5(i.search || '|search')) on conflict (id) do nothing;
drop table stock_ledger_col, stock_ledger_item;
