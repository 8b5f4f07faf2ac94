-- The platform's metadata that list pages and references read, in the fields their code names: the searches of the AR/AP
-- write-off (005, the two dates its code reads and the partner its filter takes), of order tracking (034, the items its code
-- looks up), of the store and member lists (082) and of the designer's lists (089) (the fields their code names beside the code
-- and name), the column sets of order tracking (034), the history prices (036) and the shortage grid (039), and the references
-- the pages open CommonPage/RefPage.aspx with (040, 041): the inventory (030's and 038's box, by class) and the partner that the
-- searches name.
-- Loaded by scripts/db.sh after db/schema.sql at every start: fixed ids; a search, column set or reference that exists under its
-- name is kept, and rows already there stay as a user changed them.

-- searches: name, title; their items: order, field, title, control type, range, status1 (16: the item goes into the filter), reference
drop table if exists pg_temp.list_search;
create temporary table list_search (id varchar(36), name varchar(100), title varchar(100));
insert into list_search values ('search-arap-advreceive', 'ARAP_StrikeBalanceAdvReceiveList01', '预收冲应收'),
  ('search-arap-advpayment', 'ARAP_StrikeBalanceAdvPaymentList01', '预付冲应付'), ('search-pu-ordertracking', 'PU_PurchaseOrderTracking', '采购订单跟踪'),
  ('search-aadr-store', 'StoreList', '门店'), ('search-aadr-member', 'AADR_MemberSearch', '会员'),
  ('search-ide-menu', 'MenuList', '菜单'), ('search-ide-viewmodule', 'ViewModuleList', '视图模块'), ('search-ide-reporttemplate', 'ReportTemplate', '报表模板'),
  ('search-ide-privilege', 'PrivilegeList', '功能权限'), ('search-ide-voucher', 'IDE_VoucherSearchCondition', '单据'), ('search-ide-searchinfo', 'SearchInfo', '查询方案');
drop table if exists pg_temp.list_searchitem;
create temporary table list_searchitem (searchid varchar(36), i int, field varchar(200), title varchar(100), controltype varchar(50), isbetween int,
  status1 int, refdatasource varchar(200));
insert into list_searchitem values
  ('search-arap-advreceive', 1, 'ArapDetailDTO.VoucherDateAdv', '预收款截止日期', 'DatePicker', 0, 0, null),
  ('search-arap-advreceive', 2, 'ArapDetailDTO.VoucherDate', '应收款截止日期', 'DatePicker', 0, 0, null),
  ('search-arap-advreceive', 3, 'ArapDetailDTO.IdPartner', '客户', 'Reference', 0, 16, 'RefPartnerDTO'),
  ('search-arap-advpayment', 1, 'ArapDetailDTO.VoucherDateAdv', '预付款截止日期', 'DatePicker', 0, 0, null),
  ('search-arap-advpayment', 2, 'ArapDetailDTO.VoucherDate', '应付款截止日期', 'DatePicker', 0, 0, null),
  ('search-arap-advpayment', 3, 'ArapDetailDTO.IdPartner', '供应商', 'Reference', 0, 16, 'RefPartnerDTO'),
  ('search-pu-ordertracking', 1, 'PurchaseOrder.VoucherDate', '单据日期', 'DateRangeDropDown', 1, 16, null),
  ('search-pu-ordertracking', 2, 'PurchaseOrder.Code', '单据编号', 'TextBox', 0, 16, null),
  ('search-pu-ordertracking', 3, 'PurchaseOrder.Partner.Code', '供应商', 'Reference', 0, 16, 'RefPartnerDTO'),
  ('search-pu-ordertracking', 4, 'PurchaseOrderDetailDTO.Inventory.Code', '存货', 'Reference', 0, 16, 'RefInventoryDTO'),
  ('search-pu-ordertracking', 5, 'bExecuted', '已执行未关闭', 'CheckBox', 0, 0, null),
  ('search-aadr-store', 1, 'StoreDTO.Code', '门店编码', 'TextBox', 0, 16, null),
  ('search-aadr-store', 2, 'StoreDTO.Name', '门店名称', 'TextBox', 0, 16, null),
  ('search-aadr-store', 3, 'StoreDTO.BranchDistributionWay.ID', '分店配送方式', 'Reference', 0, 16, null),
  ('search-aadr-store', 4, 'StoreDTO.Disabled', '含停用门店', 'CheckBox', 0, 16, null),
  ('search-aadr-member', 1, 'MemberDTO.Code', '会员编码', 'TextBox', 0, 16, null),
  ('search-aadr-member', 2, 'MemberDTO.Name', '会员名称', 'TextBox', 0, 16, null),
  ('search-aadr-member', 3, 'MemberDTO.BirthDate', '年龄', 'NumberEdit', 1, 0, null),
  ('search-aadr-member', 4, 'MemberDTO.BalanceStorage', '储值余额', 'NumberEdit', 1, 16, null),
  ('search-aadr-member', 5, 'MemberDTO.iswritedcard', '是否写卡', 'EnumComboBox', 0, 16, null),
  ('search-aadr-member', 6, 'MemberDTO.birthdate', '生日', 'DateRangeDropDown', 1, 0, null),
  ('search-ide-menu', 1, 'MenuInfoDTO.Code', '编码', 'TextBox', 0, 16, null), ('search-ide-menu', 2, 'MenuInfoDTO.Name', '名称', 'TextBox', 0, 16, null),
  ('search-ide-menu', 3, 'MenuInfoDTO.SupMenuID', '上级菜单', 'TextBox', 0, 16, null),
  ('search-ide-viewmodule', 1, 'ViewModuleDTO.Code', '编码', 'TextBox', 0, 16, null), ('search-ide-viewmodule', 2, 'ViewModuleDTO.Name', '名称', 'TextBox', 0, 16, null),
  ('search-ide-viewmodule', 3, 'ViewModuleDTO.iDPackage', '实体包', 'TextBox', 0, 16, null),
  ('search-ide-reporttemplate', 1, 'ReportTemplate.Code', '编码', 'TextBox', 0, 16, null), ('search-ide-reporttemplate', 2, 'ReportTemplate.Name', '名称', 'TextBox', 0, 16, null),
  ('search-ide-reporttemplate', 3, 'ReportTemplate.MainEntity', '主实体', 'TextBox', 0, 16, null), ('search-ide-reporttemplate', 4, 'ReportTemplate.idMenu', '菜单', 'TextBox', 0, 16, null),
  ('search-ide-privilege', 1, 'MenuTreeRelationDTO.Code', '编码', 'TextBox', 0, 16, null), ('search-ide-privilege', 2, 'MenuTreeRelationDTO.Name', '名称', 'TextBox', 0, 16, null),
  ('search-ide-privilege', 3, 'MenuTreeRelationDTO.TreeID', '权限节点', 'TextBox', 0, 16, null),
  ('search-ide-voucher', 1, 'VoucherInfo.Code', '编码', 'TextBox', 0, 16, null), ('search-ide-voucher', 2, 'VoucherInfo.Name', '名称', 'TextBox', 0, 16, null),
  ('search-ide-voucher', 3, 'VoucherInfo.DtoName', '实体', 'TextBox', 0, 16, null),
  ('search-ide-searchinfo', 1, 'SearchInfoAA.Code', '编码', 'TextBox', 0, 16, null), ('search-ide-searchinfo', 2, 'SearchInfoAA.Name', '名称', 'TextBox', 0, 16, null),
  ('search-ide-searchinfo', 3, 'SearchInfoAA.SearchType', '查询类型', 'TextBox', 0, 16, null);
insert into eap_searchinfo_ext (id, name, code, title) select id, name, name, title from list_search s
  where not exists (select 1 from eap_searchinfo_ext e where lower(e.name) = lower(s.name)) on conflict (id) do nothing;
insert into eap_searchitem_ext (id, searchid, fieldname, fieldtitle, ordernum, controltype, isbetween, status1)
  select i.searchid || '-' || i.i, i.searchid, i.field, i.title, i.i, i.controltype, i.isbetween, i.status1 from list_searchitem i
  where exists (select 1 from eap_searchinfo_ext e where e.id = i.searchid) on conflict (id) do nothing;
insert into eap_searchitemctrlinfo_ext (id, itemid, idsearchinfo, controltype, refdatasource)
  select i.searchid || '-' || i.i || 'c', i.searchid || '-' || i.i, i.searchid, i.controltype, i.refdatasource from list_searchitem i
  where i.refdatasource is not null and exists (select 1 from eap_searchitem_ext e where e.id = i.searchid || '-' || i.i) on conflict (id) do nothing;
-- the member list's card-written box: the items whose ids its code turns into the column's 1 and 0
insert into eap_enum (id, name, title) values ('IsWritedCard', 'IsWritedCard', '是否写卡') on conflict do nothing;
insert into eap_enumitem (id, idenum, code, name) values ('f3d0f17e-6275-4f6e-810b-4bed9e45f383', 'IsWritedCard', '1', '是'),
  ('b253fbed-e2f0-4672-b095-845227a29cd7', 'IsWritedCard', '0', '否') on conflict do nothing;
insert into eap_searchitemctrlinfo_ext (id, itemid, idsearchinfo, controltype, enumname) select 'search-aadr-member-5c', 'search-aadr-member-5',
  'search-aadr-member', 'EnumComboBox', 'IsWritedCard' where exists (select 1 from eap_searchitem_ext e where e.id = 'search-aadr-member-5') on conflict (id) do nothing;
-- each search's public default plan, with its items left empty
insert into eap_searchplaninfo_ext (id, searchid, searchname, planname, isdefault, ispublicplan, searchstyle)
  select s.id || '-plan', s.id, s.name, s.title, 1, 1, 0 from list_search s where exists (select 1 from eap_searchinfo_ext e where e.id = s.id)
  on conflict (id) do nothing;
insert into eap_searchplanitem_ext (id, planid, searchitemid, fieldname, ordernum, beginvalue, endvalue, selected)
  select i.searchid || '-plan-' || i.i, i.searchid || '-plan', i.searchid || '-' || i.i, i.field, i.i, '', '', 1 from list_searchitem i
  where exists (select 1 from eap_searchplaninfo_ext p where p.id = i.searchid || '-plan') on conflict (id) do nothing;

-- column sets: name, the DTO of their rows; their columns: position, field (Entity.Field or Entity.Reference.Field as the page's
-- SQL names it, else the column of the table the page is handed), caption, sort order
drop table if exists pg_temp.list_columnset;
create temporary table list_columnset (id varchar(36), name varchar(100), title varchar(100), dtoname varchar(100));
insert into list_columnset values ('columnset-pu-ordertrack', 'PurchaseOrderTrack', '采购订单跟踪', 'PurchaseOrderDetailDTO'),
  ('columnset-sa-historyprice', 'SaleDeliveryHistoryPrice', '历史价格', 'SaleDeliveryDetailDTO'),
  ('columnset-sa-historyprice-1', 'SaleDeliveryHistoryPrice_1', '价格表', 'InventoryPriceDTO'),
  ('columnset-st-availablecontrol', 'AvailableCurrentStockDtoControl', '可用量不足', null),
  ('columnset-ref-inventory', 'RefInventoryDTO', '存货', 'InventoryDTO'), ('columnset-ref-partner', 'RefPartnerDTO', '往来单位', 'PartnerDTO');
drop table if exists pg_temp.list_column;
create temporary table list_column (solutionid varchar(36), i int, field varchar(200), caption varchar(100), ordermode varchar(10));
insert into list_column values
  ('columnset-pu-ordertrack', 1, 'PurchaseOrder.VoucherDate', '单据日期', 'desc'), ('columnset-pu-ordertrack', 2, 'PurchaseOrder.Code', '单据编号', 'desc'),
  ('columnset-pu-ordertrack', 3, 'PurchaseOrder.Partner.Name', '供应商', null), ('columnset-pu-ordertrack', 4, 'Inventory.Code', '存货编码', null),
  ('columnset-pu-ordertrack', 5, 'Inventory.Name', '存货名称', null), ('columnset-pu-ordertrack', 6, 'PurchaseOrderDetailDTO.Quantity', '数量', null),
  ('columnset-pu-ordertrack', 7, 'PurchaseOrderDetailDTO.ExecutedQuantity', '已执行数量', null),
  ('columnset-sa-historyprice', 1, 'SaleDelivery.VoucherDate', '单据日期', null), ('columnset-sa-historyprice', 2, 'SaleDelivery.Code', '单据编号', null),
  ('columnset-sa-historyprice', 3, 'SaleDelivery.Customer.Name', '客户', null), ('columnset-sa-historyprice', 4, 'SaleDelivery.Currency.Name', '币种', null),
  ('columnset-sa-historyprice', 5, 'SaleDeliveryDetailDTO.Quantity', '数量', null), ('columnset-sa-historyprice', 6, 'SaleDeliveryDetailDTO.OrigPrice', '单价', null),
  ('columnset-sa-historyprice', 7, 'SaleDeliveryDetailDTO.OrigTaxPrice', '含税单价', null),
  ('columnset-sa-historyprice-1', 1, 'InventoryPriceDTO.RetailPriceNew', '零售价', null),
  ('columnset-st-availablecontrol', 1, 'code', '行号', null), ('columnset-st-availablecontrol', 2, 'Batch', '批号', null),
  ('columnset-st-availablecontrol', 3, 'ProductionDate', '生产日期', null), ('columnset-st-availablecontrol', 4, 'ExpiryDate', '失效日期', null),
  ('columnset-st-availablecontrol', 5, 'UnitName', '单位', null), ('columnset-st-availablecontrol', 6, 'quantity', '数量', null),
  ('columnset-st-availablecontrol', 7, 'ExecutableQuantity', '可用量', null), ('columnset-st-availablecontrol', 8, 'DeficientQuantity', '缺少数量', null),
  ('columnset-st-availablecontrol', 9, 'UnitName2', '辅计量单位', null), ('columnset-st-availablecontrol', 10, 'quantity2', '辅数量', null),
  ('columnset-st-availablecontrol', 11, 'ExecutableQuantity2', '辅可用量', null), ('columnset-st-availablecontrol', 12, 'DeficientQuantity2', '辅缺少数量', null),
  ('columnset-ref-inventory', 1, 'Code', '存货编码', null), ('columnset-ref-inventory', 2, 'Name', '存货名称', null),
  ('columnset-ref-inventory', 3, 'Specification', '规格型号', null),
  ('columnset-ref-partner', 1, 'Code', '编码', null), ('columnset-ref-partner', 2, 'Name', '名称', null);
-- the shortage grid's free items (freeItem0-9), shown when the table handed to it has them
insert into list_column select 'columnset-st-availablecontrol', 13 + k, 'freeItem' || k, '自由项' || (k + 1), null from generate_series(0, 9) k;
insert into eap_columnsetsolution (id, name, title, dtoname) select id, name, title, dtoname from list_columnset c
  where not exists (select 1 from eap_columnsetsolution s where lower(s.name) = lower(c.name)) on conflict (id) do nothing;
insert into eap_columnset (id, solutionid, colpos, field, caption, display, issystem, ordermode)
  select c.solutionid || '-' || c.i, c.solutionid, c.i, c.field, c.caption, 1, 0, c.ordermode from list_column c
  where exists (select 1 from eap_columnsetsolution s where s.id = c.solutionid) on conflict (id) do nothing;

-- references: the inventory, of the entity InventoryDTO (040 and 041 read it so) by the class tree, whose add button opens the
-- inventory card (030's add page); the partner, a plain list. The class tree's entity, and the columns of the inventory box's
-- drop-down grid (field:caption) that 030 and 038 read by the box's object
insert into eap_dto (id, name, title, tablename) select 'dto-aa-inventoryclass', 'InventoryClassDTO', '存货分类', 'aa_inventoryclass'
  where not exists (select 1 from eap_dto where name = 'InventoryClassDTO') on conflict (id) do nothing;
insert into eap_refset (id, datasourcekey, datasourcename, solutionid, categorydata, categorytree, displaytype, basearchiveurl, treelevelgradefield)
  select r.* from (values ('refset-inventory', 'RefInventoryDTO', '存货', 'columnset-ref-inventory', 'InventoryDTO', 'InventoryClassDTO', 1,
    'BAPView/BaseInfoCard.aspx?sysId=aa&mId=aa1003&pId=baseInfoCardView', 'depth'),
    ('refset-partner', 'RefPartnerDTO', '往来单位', 'columnset-ref-partner', null, null, 0, null, null)) r (id, key, name, solution, data, tree, display, url, grade)
  where not exists (select 1 from eap_refset e where e.datasourcekey = r.key) on conflict (id) do nothing;
insert into eap_dropdowncolumnset (refkey, columns) values ('dropdowngrid_inventorydto', 'Code:存货编码,Name:存货名称,Specification:规格型号')
  on conflict do nothing;
