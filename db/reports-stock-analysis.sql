-- The stock analysis reports' metadata (096 NewStockReportFactory, pages in 097): each report's public default solution (its
-- columns: the fields its code, SQL and page name, quantities and amounts summed), the public default plan of its search (the
-- items its code reads by key, and filters on its tables), and, for the reports whose code gives no root table
-- (ST_CurrentStockRpt, ST_InvCostAnalysisRpt), their tables and joins. Loaded by scripts/db.sh after db/schema.sql on every
-- start; rows already there (a user's changes) stay: a solution is added when none has the report's name, a column when the
-- solution has none of that field, a plan when the search has none.
insert into eap_reportsolution (id, code, name, reporttitle, searchname, ispublic, isdefault)
select md5(v.name), v.name, v.name, v.title, v.name, 1, 1 from (values
  ('ST_ObsoleteMaterialRpt', '呆滞料呆废料表'), ('ST_CapitalOccupancyRpt', '资金占用排行表'), ('ST_MaterialTurnoverRpt', '物料周转率排行表'),
  ('ST_PeriodStartOfStockRpt', '期初结存表'), ('ST_CurrentStockMessageRpt', '现存量属性统计表'), ('ST_StockAgeRpt', '库龄分析表'),
  ('ST_CurrentStockRpt', '现存量查询'), ('ST_InvCostAnalysisRpt', '存货成本分析'), ('ST_ExpiredRpt', '即将过期库存清单')) v(name, title)
where not exists (select 1 from eap_reportsolution s where lower(s.name) = lower(v.name));

-- columns: report, place, field, title, summed (cansum 1 and totalsum), the select expression where the field is the report's own
-- column (ObsoleteMaterial's code drops the aggregates its interpreter gives LastBusinessDate and ObsoleteDays and selects them itself)
insert into eap_reporttablecol (id, ideap_reportsolution, code, fieldname, selectfieldname, title, originaltitle, candisplay, display,
  cansum, totalsum, showindex)
select md5(v.report || '|' || v.field), md5(v.report), v.field, v.field, v.selectfield, v.title, v.title, 1, 1, v.summed, v.summed, v.place
from (values
  ('ST_ObsoleteMaterialRpt', 1, 'Inventory.Code', '存货编码', 0, null), ('ST_ObsoleteMaterialRpt', 2, 'Inventory.Name', '存货名称', 0, null),
  ('ST_ObsoleteMaterialRpt', 3, 'BaseUnit.Name', '计量单位', 0, null),
  ('ST_ObsoleteMaterialRpt', 4, 'LastBusinessDate', '最后业务日期', 0, 'min( LastBusinessDate )'),
  ('ST_ObsoleteMaterialRpt', 5, 'ObsoleteDays', '呆滞天数', 0, 'max( ObsoleteDays )'),
  ('ST_ObsoleteMaterialRpt', 6, 'BaseQuantity', '数量', 1, null), ('ST_ObsoleteMaterialRpt', 7, 'Amount', '金额', 1, null),
  ('ST_ObsoleteMaterialRpt', 8, 'ObsoleteRate', '呆滞比例', 0, null), ('ST_ObsoleteMaterialRpt', 9, 'TopQuantity', '最高库存', 0, null),
  ('ST_ObsoleteMaterialRpt', 10, 'OverReserves', '超储数量', 0, null),
  ('ST_CapitalOccupancyRpt', 1, 'Inventory.Code', '存货编码', 0, null), ('ST_CapitalOccupancyRpt', 2, 'Inventory.Name', '存货名称', 0, null),
  ('ST_CapitalOccupancyRpt', 3, 'BaseQuantity', '数量', 1, null), ('ST_CapitalOccupancyRpt', 4, 'Amount', '库存金额', 1, null),
  ('ST_CapitalOccupancyRpt', 5, 'OccupancyRate', '占用比例%', 0, null),
  ('ST_MaterialTurnoverRpt', 1, 'Inventory.Code', '存货编码', 0, null), ('ST_MaterialTurnoverRpt', 2, 'Inventory.Name', '存货名称', 0, null),
  ('ST_MaterialTurnoverRpt', 3, 'BaseQuantity', '结存数量', 1, null), ('ST_MaterialTurnoverRpt', 4, 'Amount', '结存金额', 1, null),
  ('ST_MaterialTurnoverRpt', 5, 'OutBaseQuantity', '出库数量', 0, null), ('ST_MaterialTurnoverRpt', 6, 'OutAmount', '出库金额', 0, null),
  ('ST_MaterialTurnoverRpt', 7, 'TurnoverRate', '周转率', 0, null), ('ST_MaterialTurnoverRpt', 8, 'TurnoverDays', '周转天数', 0, null),
  ('ST_MaterialTurnoverRpt', 9, 'standardturnoverdays', '标准周转天数', 0, null), ('ST_MaterialTurnoverRpt', 10, 'TurnoverDiff', '周转差异天数', 0, null),
  ('ST_PeriodStartOfStockRpt', 1, 'Warehouse.Name', '仓库', 0, null), ('ST_PeriodStartOfStockRpt', 2, 'Inventory.Code', '存货编码', 0, null),
  ('ST_PeriodStartOfStockRpt', 3, 'Inventory.Name', '存货名称', 0, null), ('ST_PeriodStartOfStockRpt', 4, 'BaseUnit.Name', '计量单位', 0, null),
  ('ST_PeriodStartOfStockRpt', 5, 'RDRecord_b.BaseQuantity', '数量', 1, null), ('ST_PeriodStartOfStockRpt', 6, 'RDRecord_b.Amount', '金额', 1, null),
  ('ST_CurrentStockMessageRpt', 1, 'Warehouse.Name', '仓库', 0, null), ('ST_CurrentStockMessageRpt', 2, 'Inventory.Code', '存货编码', 0, null),
  ('ST_CurrentStockMessageRpt', 3, 'Inventory.Name', '存货名称', 0, null), ('ST_CurrentStockMessageRpt', 4, 'BaseUnit.Name', '计量单位', 0, null),
  ('ST_CurrentStockMessageRpt', 5, 'CurrentStock.BaseQuantity', '现存量', 1, null), ('ST_CurrentStockMessageRpt', 6, 'Price', '单价', 0, null),
  ('ST_CurrentStockMessageRpt', 7, 'Amount', '金额', 1, null),
  ('ST_CurrentStockRpt', 1, 'Warehouse.Name', '仓库', 0, null), ('ST_CurrentStockRpt', 2, 'Inventory.Code', '存货编码', 0, null),
  ('ST_CurrentStockRpt', 3, 'Inventory.Name', '存货名称', 0, null), ('ST_CurrentStockRpt', 4, 'BaseUnit.Name', '计量单位', 0, null),
  ('ST_CurrentStockRpt', 5, 'CurrentStock.BaseQuantity', '现存量', 1, null),
  ('ST_InvCostAnalysisRpt', 1, 'Inventory.Code', '存货编码', 0, null), ('ST_InvCostAnalysisRpt', 2, 'Inventory.Name', '存货名称', 0, null),
  ('ST_InvCostAnalysisRpt', 3, 'RDDetail.ArrivalBaseQuantity', '入库数量', 1, null), ('ST_InvCostAnalysisRpt', 4, 'RDDetail.ArrivalAmount', '入库金额', 1, null),
  ('ST_InvCostAnalysisRpt', 5, 'RDDetail.DispatchBaseQuantity', '出库数量', 1, null), ('ST_InvCostAnalysisRpt', 6, 'RDDetail.DispatchAmount', '出库金额', 1, null),
  ('ST_StockAgeRpt', 1, 'Inventory.Code', '存货编码', 0, null), ('ST_StockAgeRpt', 2, 'Inventory.Name', '存货名称', 0, null),
  ('ST_ExpiredRpt', 1, 'Warehouse.Name', '仓库', 0, null), ('ST_ExpiredRpt', 2, 'Inventory.Code', '存货编码', 0, null),
  ('ST_ExpiredRpt', 3, 'Inventory.Name', '存货名称', 0, null), ('ST_ExpiredRpt', 4, 'CurrentStock.ProductionDate', '生产日期', 0, null),
  ('ST_ExpiredRpt', 5, 'BaseUnit.Name', '计量单位', 0, null), ('ST_ExpiredRpt', 6, 'CurrentStock.BaseQuantity', '数量', 1, null),
  ('ST_ExpiredRpt', 7, 'Amount', '金额', 1, null)
  ) v(report, place, field, title, summed, selectfield)
where exists (select 1 from eap_reportsolution s where s.id = md5(v.report)) and not exists (select 1 from eap_reporttablecol c
  where c.ideap_reportsolution = md5(v.report) and lower(c.fieldname) = lower(v.field));

-- StockAge groups by the ids of the item and the warehouse, which join its work table to their last dispatch; not shown
insert into eap_reporttablecol (id, ideap_reportsolution, code, fieldname, title, originaltitle, candisplay, display, cansum, totalsum, showindex)
select md5('ST_StockAgeRpt|' || v.field), md5('ST_StockAgeRpt'), v.field, v.field, v.field, v.field, 0, 0, 0, 0, v.place
from (values (90, 'RDRecord_b.idinventory'), (91, 'RDRecord_b.idwarehouse')) v(place, field)
where exists (select 1 from eap_reportsolution s where s.id = md5('ST_StockAgeRpt')) and not exists (select 1 from eap_reporttablecol c
  where c.ideap_reportsolution = md5('ST_StockAgeRpt') and lower(c.fieldname) = lower(v.field));

-- ObsoleteMaterial's page shows the total amount of its rows in the header
insert into eap_reportcarrieditem (id, ideap_reportsolution, reportname, columnname, itemkey, showedname, display, position, showindex)
select md5('ST_ObsoleteMaterialRpt|TotalAmount'), md5('ST_ObsoleteMaterialRpt'), 'ST_ObsoleteMaterialRpt', 'TotalAmount', 'TotalAmount', '金额合计', 1, 0, 1
where exists (select 1 from eap_reportsolution s where s.id = md5('ST_ObsoleteMaterialRpt')) on conflict (id) do nothing;

-- the searches: report, place, field, title, control, a range, into the report SQL as a filter (status1 16), the value it starts with
-- (the codes read '' as "not set": the price source, the warning days and stage, the days idle, the kind of last business)
insert into eap_searchinfo_ext (id, name, title)
select md5('search|' || s.name), s.name, s.name from eap_reportsolution s where s.id = md5(s.name) and s.name in ('ST_ObsoleteMaterialRpt',
  'ST_CapitalOccupancyRpt', 'ST_MaterialTurnoverRpt', 'ST_PeriodStartOfStockRpt', 'ST_CurrentStockMessageRpt', 'ST_StockAgeRpt', 'ST_CurrentStockRpt',
  'ST_InvCostAnalysisRpt', 'ST_ExpiredRpt')
  and not exists (select 1 from eap_searchinfo_ext i where lower(i.name) = lower(s.name));
insert into eap_searchplaninfo_ext (id, searchid, searchname, planname, isdefault, ispublicplan)
select i.id, i.id, i.name, i.name, 1, 1 from eap_searchinfo_ext i where i.id = md5('search|' || i.name)
  and not exists (select 1 from eap_searchplaninfo_ext p where p.searchid = i.id);
insert into eap_searchitem_ext (id, searchid, fieldname, fieldtitle, ordernum, controltype, isbetween, status1)
select md5(v.report || '|search|' || v.field), md5('search|' || v.report), v.field, v.title, v.place, v.control, v.range, v.sql
from (values
  ('ST_ObsoleteMaterialRpt', 1, 'RDRecord_b.VoucherDate', '截止日期', 'DateTime', 0, 0), ('ST_ObsoleteMaterialRpt', 2, 'ObsoleteDays', '呆滞天数', 'NumberEdit', 0, 0),
  ('ST_ObsoleteMaterialRpt', 3, 'LastBusinessDate', '最后业务', 'Combo', 0, 0), ('ST_ObsoleteMaterialRpt', 4, 'Inventory.Code', '存货编码', 'TextBox', 0, 16),
  ('ST_ObsoleteMaterialRpt', 5, 'Warehouse.Name', '仓库', 'TextBox', 0, 16),
  ('ST_CapitalOccupancyRpt', 1, 'RDRecord.VoucherDate', '期间', 'TextBox', 1, 0), ('ST_CapitalOccupancyRpt', 2, 'Inventory.Code', '存货编码', 'TextBox', 0, 16),
  ('ST_CapitalOccupancyRpt', 3, 'Warehouse.Name', '仓库', 'TextBox', 0, 16),
  ('ST_MaterialTurnoverRpt', 1, 'RDRecord.VoucherDate', '期间', 'TextBox', 1, 0), ('ST_MaterialTurnoverRpt', 2, 'AnalysisMethod', '分析方式', 'Combo', 0, 0),
  ('ST_MaterialTurnoverRpt', 3, 'Inventory.Code', '存货编码', 'TextBox', 0, 16), ('ST_MaterialTurnoverRpt', 4, 'Warehouse.Name', '仓库', 'TextBox', 0, 16),
  ('ST_PeriodStartOfStockRpt', 1, 'Warehouse.Name', '仓库', 'TextBox', 0, 16), ('ST_PeriodStartOfStockRpt', 2, 'Inventory.Code', '存货编码', 'TextBox', 0, 16),
  ('ST_CurrentStockMessageRpt', 1, 'PriceSource', '价格来源', 'Combo', 0, 0), ('ST_CurrentStockMessageRpt', 2, 'Warehouse.Name', '仓库', 'TextBox', 0, 16),
  ('ST_CurrentStockMessageRpt', 3, 'Inventory.Code', '存货编码', 'TextBox', 0, 16),
  ('ST_CurrentStockRpt', 1, 'Warehouse.Name', '仓库', 'TextBox', 0, 16), ('ST_CurrentStockRpt', 2, 'Inventory.Code', '存货编码', 'TextBox', 0, 16),
  ('ST_InvCostAnalysisRpt', 1, 'RDDetail.VoucherDate', '日期', 'DateTime', 1, 16), ('ST_InvCostAnalysisRpt', 2, 'Inventory.Code', '存货编码', 'TextBox', 0, 16),
  ('ST_InvCostAnalysisRpt', 3, 'Warehouse.Name', '仓库', 'TextBox', 0, 16),
  ('ST_StockAgeRpt', 1, 'RDRecord.VoucherDate', '截止日期', 'DateTime', 0, 0), ('ST_StockAgeRpt', 2, 'StockAge', '库龄', 'NumberEdit', 1, 0),
  ('ST_StockAgeRpt', 3, 'IsIncludeRedVoucher', '包含红字出库', 'CheckBox', 0, 0), ('ST_StockAgeRpt', 4, 'Inventory.Code', '存货编码', 'TextBox', 1, 16),
  ('ST_ExpiredRpt', 1, 'PriceSource', '价格来源', 'Reference', 0, 0), ('ST_ExpiredRpt', 2, 'WarningAdvanceDays', '预警提前天数', 'NumberEdit', 0, 0),
  ('ST_ExpiredRpt', 3, 'WarningSatge', '预警阶段', 'NumberEdit', 0, 0), ('ST_ExpiredRpt', 4, 'Inventory.Code', '存货编码', 'Reference', 1, 16),
  ('ST_ExpiredRpt', 5, 'Warehouse.Name', '仓库', 'TextBox', 0, 16)
  ) v(report, place, field, title, control, range, sql)
where exists (select 1 from eap_searchinfo_ext i where i.id = md5('search|' || v.report)) on conflict (id) do nothing;
insert into eap_searchplanitem_ext (id, planid, searchitemid, fieldname, ordernum, beginvalue, endvalue, begintext, endtext)
select i.id, p.id, i.id, i.fieldname, i.ordernum, '', '', '', '' from eap_searchitem_ext i join eap_searchinfo_ext s on s.id = i.searchid
  join eap_searchplaninfo_ext p on p.id = s.id where i.id = md5(s.name || '|search|' || i.fieldname) on conflict (id) do nothing;

-- the price sources ST_ExpiredRpt's search offers (097 ExpiredRptController, ExpiredRptSearchController: the items its rights allow), ids
-- and meanings as 096 StockInventoryCost_expired names them
insert into eap_enum (id, name, title) values ('StockInventoryCostExpired', 'StockInventoryCostExpired', '价格来源') on conflict do nothing;
insert into eap_enumitem (id, idenum, code, name, position) values
('DEF394E4-6694-4DA4-B53D-BD1682CEDFC5', 'StockInventoryCostExpired', '01', '最近售价', 1),
('68D3B5B9-DEBD-40E2-BF58-4323CAC392EB', 'StockInventoryCostExpired', '02', '零售价', 2),
('72C5149E-604C-4287-95F3-54061D0E81C7', 'StockInventoryCostExpired', '03', '最近单价', 3),
('D258A1C3-D3C8-4358-BD15-610217A33074', 'StockInventoryCostExpired', '04', '移动平均平价', 4),
('E44735C6-59F2-4220-96B5-FC616C0FF7BD', 'StockInventoryCostExpired', '05', '移动平均实价', 5),
('610D5A65-179C-45A1-ABDE-B3DD92230396', 'StockInventoryCostExpired', '06', '全月平均实价', 6),
('C68C1C00-6255-48FB-8609-5BF795FAD608', 'StockInventoryCostExpired', '07', '全月平均平价', 7),
('C5007408-891F-48BF-998A-DF04CDF9ACCF', 'StockInventoryCostExpired', '08', '先进先出计价实价', 8),
('BB295104-95D5-4BFF-B551-48E90404B691', 'StockInventoryCostExpired', '09', '先进先出计价平价', 9),
('533E127F-B5B5-41A1-9566-35481BC95E5F', 'StockInventoryCostExpired', '10', '后进先出计价实价', 10),
('1F22F7A4-3A74-4DB8-8B09-C19A3545C13A', 'StockInventoryCostExpired', '11', '后进先出计价平价', 11),
('306610DD-DCEC-4522-9866-D8D4BE19ADA9', 'StockInventoryCostExpired', '12', '个别计价平均实价', 12),
('B12304AD-1C41-4277-89DA-2FE49F0E772B', 'StockInventoryCostExpired', '13', '先进先出个别计价实价', 13),
('8781B404-6F17-460D-AB5B-F094170F98B5', 'StockInventoryCostExpired', '14', '先进先出个别计价平价', 14)
on conflict do nothing;

-- the tables of the reports whose code names no root: the current stock and the stock lines (ST_RDDetail, each line's
-- receipt and dispatch) with their items, warehouses and units
insert into eap_reportrelationentity (id, reportname, entityname, dtoname, ismainentity, jointype, joinwhere, relationentity)
select md5(v.report || '|' || v.entity), v.report, v.entity, v.dto, v.main, v.jointype, v.joinwhere, v.relation from (values
  ('ST_CurrentStockRpt', 'CurrentStock', 'ST_CurrentStock', 1, 'from', '', ''),
  ('ST_CurrentStockRpt', 'Warehouse', 'AA_Warehouse', 0, 'left join', 'CurrentStock.idwarehouse=Warehouse.id', 'CurrentStock'),
  ('ST_CurrentStockRpt', 'Inventory', 'AA_Inventory', 0, 'left join', 'CurrentStock.idinventory=Inventory.id', 'CurrentStock'),
  ('ST_CurrentStockRpt', 'BaseUnit', 'AA_Unit', 0, 'left join', 'CurrentStock.idbaseunit=BaseUnit.id', 'CurrentStock'),
  ('ST_InvCostAnalysisRpt', 'RDDetail', 'ST_RDDetail', 1, 'from', '', ''),
  ('ST_InvCostAnalysisRpt', 'Inventory', 'AA_Inventory', 0, 'inner join', 'RDDetail.idinventory=Inventory.id', 'RDDetail'),
  ('ST_InvCostAnalysisRpt', 'Warehouse', 'AA_Warehouse', 0, 'left join', 'RDDetail.idwarehouse=Warehouse.id', 'RDDetail')
  ) v(report, entity, dto, main, jointype, joinwhere, relation)
where not exists (select 1 from eap_reportrelationentity r where r.reportname = v.report and r.id <> md5(v.report || '|' || v.entity))
on conflict (id) do nothing;
-- the chart views of 097 (the report page opens a report's chart view as its view set, named after the report, names it): capital
-- occupancy, current stock, obsolete material, and with them the purchase receipt summary's and the inventory total's
insert into eap_viewset (id, name, title, viewcontroller)
select md5(v.report || '|chartview'), v.report, v.title, 'Ufida.T.ST.Report.LANVAVIA.' || v.view from (values
  ('ST_CapitalOccupancyRpt', '资金占用排行图', 'CapitalOccupancyChartViewRpt'), ('ST_CurrentStockRpt', '现存量图', 'CurrentStockChartViewRPT'),
  ('ST_ObsoleteMaterialRpt', '呆滞料呆废料图', 'ObsoleteMaterialChartViewRPT'), ('ST_PurchaseReceiveSumRpt', '采购入库汇总图', 'PurchaseReceiveSumChartViewRPT'),
  ('ST_RDSInventoryTotalRpt', '存货收发存汇总图', 'RDSInventoryTotalChartViewRPT')) v(report, title, view)
on conflict (id) do nothing;
