-- The retail archives' own metadata (082), which their code names by id or name: the member-state enumeration whose items the
-- member card's actions set and its card and list show, the promotion kinds of a member level's discounts and points, and the
-- voucher templates of the member, member level, member batch and store cards, with the fields and grids that the cards' steps
-- find by name (and some grids by position). Loaded by scripts/db.sh after db/schema.sql; rows already there stay.
insert into eap_enum (id, name, title) values ('MemberState', 'MemberState', '会员状态') on conflict do nothing;
insert into eap_enumitem (id, idenum, code, name, position) values
('4A9D4144-3986-4F26-A99E-BC30402BB06C', 'MemberState', '01', '正常，未启用', 1),
('C6CBFF38-386C-475C-ACAB-B60764F550DB', 'MemberState', '02', '正常，已启用', 2),
('3A0F52C4-CBD1-49BB-9B3E-8D71B0FD374B', 'MemberState', '03', '挂失', 3),
('1E9E9EC5-793B-476F-A685-B9BE37B922FD', 'MemberState', '04', '注销', 4)
on conflict do nothing;
insert into eap_enum (id, name, title) values ('PromotionMemberType', 'PromotionMemberType', '促销类型') on conflict do nothing;
insert into eap_enumitem (id, idenum, code, name, position) values
('InventoryAndClass', 'PromotionMemberType', '01', '存货+存货分类', 1), ('InventoryAndBrand', 'PromotionMemberType', '02', '存货+品牌', 2)
on conflict do nothing;
insert into eap_voucher (id, code, name, title, dtoname) values ('AADR-StoreEdit', 'StoreEdit', 'StoreEdit', '门店', 'StoreDTO'),
('AADR-MemberEdit', 'MemberEdit', 'MemberEdit', '会员', 'MemberDTO'), ('AADR-MemberTypeEdit', 'MemberTypeEdit', 'MemberTypeEdit', '会员级别', 'MemberTypeDTO'),
('AADR-MemberBatchAdd', 'MemberBatchAdd', 'MemberBatchAdd', '会员批量新增', 'MemberBatchAddDTO')
on conflict do nothing;
insert into eap_vouchercontrols (id, voucherid, name, fieldname, controlid, title, ctlindex) values
('AADR-StoreEdit-Code', 'AADR-StoreEdit', 'Code', 'Code', 'Code', '编码', 1),
('AADR-StoreEdit-Name', 'AADR-StoreEdit', 'Name', 'Name', 'Name', '名称', 2),
('AADR-StoreEdit-StoreType', 'AADR-StoreEdit', 'StoreType', 'StoreType', 'StoreType', '门店类型', 3),
('AADR-StoreEdit-Customer', 'AADR-StoreEdit', 'Customer', 'Customer', 'Customer', '客户', 4),
('AADR-StoreEdit-SettlementCustomer', 'AADR-StoreEdit', 'SettlementCustomer', 'SettlementCustomer', 'SettlementCustomer', '结算客户', 5),
('AADR-StoreEdit-Warehouse', 'AADR-StoreEdit', 'Warehouse', 'Warehouse', 'Warehouse', '仓库', 6),
('AADR-StoreEdit-IsDeductionForePost', 'AADR-StoreEdit', 'IsDeductionForePost', 'IsDeductionForePost', 'IsDeductionForePost', '预扣', 7)
on conflict do nothing;
insert into eap_vouchertable (id, voucherid, name, tabindex) values
('AADR-StoreEdit-SettleStyleDetails', 'AADR-StoreEdit', 'SettleStyleDetails', 0),
('AADR-StoreEdit-POSDetails', 'AADR-StoreEdit', 'POSDetails', 1),
('AADR-StoreEdit-CashShieldDetails', 'AADR-StoreEdit', 'CashShieldDetails', 2),
('AADR-StoreEdit-ShiftDetails', 'AADR-StoreEdit', 'ShiftDetails', 3),
('AADR-StoreEdit-RoundStoreDetails', 'AADR-StoreEdit', 'RoundStoreDetails', 4)
on conflict do nothing;
insert into eap_vouchertablecolumn (id, tableid, voucherid, name, fieldname, colindex) values
('AADR-StoreEdit-RoundStore_Code', 'AADR-StoreEdit-RoundStoreDetails', 'AADR-StoreEdit', 'RoundStore_Code', 'RoundStore_Code', 1),
('AADR-StoreEdit-RoundStore', 'AADR-StoreEdit-RoundStoreDetails', 'AADR-StoreEdit', 'RoundStore', 'RoundStore', 2)
on conflict do nothing;
insert into eap_vouchercontrols (id, voucherid, name, fieldname, controlid, title, ctlindex) values
('AADR-MemberEdit-Code', 'AADR-MemberEdit', 'Code', 'Code', 'Code', '编码', 1),
('AADR-MemberEdit-Name', 'AADR-MemberEdit', 'Name', 'Name', 'Name', '名称', 2),
('AADR-MemberEdit-MemberType', 'AADR-MemberEdit', 'MemberType', 'MemberType', 'MemberType', '会员级别', 3),
('AADR-MemberEdit-Password', 'AADR-MemberEdit', 'Password', 'Password', 'Password', '密码', 4),
('AADR-MemberEdit-Partner', 'AADR-MemberEdit', 'Partner', 'Partner', 'Partner', '往来单位', 5),
('AADR-MemberEdit-Person', 'AADR-MemberEdit', 'Person', 'Person', 'Person', '业务员', 6),
('AADR-MemberEdit-PartnerClass', 'AADR-MemberEdit', 'PartnerClass', 'PartnerClass', 'PartnerClass', '往来单位分类', 7),
('AADR-MemberEdit-OpenIntegral', 'AADR-MemberEdit', 'OpenIntegral', 'OpenIntegral', 'OpenIntegral', '期初积分', 8),
('AADR-MemberEdit-TotalIntegral', 'AADR-MemberEdit', 'TotalIntegral', 'TotalIntegral', 'TotalIntegral', '累计积分', 9),
('AADR-MemberEdit-BalanceIntegral', 'AADR-MemberEdit', 'BalanceIntegral', 'BalanceIntegral', 'BalanceIntegral', '积分余额', 10),
('AADR-MemberEdit-OpenAmount', 'AADR-MemberEdit', 'OpenAmount', 'OpenAmount', 'OpenAmount', '期初消费金额', 11),
('AADR-MemberEdit-TotalAmount', 'AADR-MemberEdit', 'TotalAmount', 'TotalAmount', 'TotalAmount', '累计消费金额', 12),
('AADR-MemberEdit-OpenConsumTimes', 'AADR-MemberEdit', 'OpenConsumTimes', 'OpenConsumTimes', 'OpenConsumTimes', '期初消费次数', 13),
('AADR-MemberEdit-TotalConsumTimes', 'AADR-MemberEdit', 'TotalConsumTimes', 'TotalConsumTimes', 'TotalConsumTimes', '累计消费次数', 14),
('AADR-MemberEdit-LastConsumDate', 'AADR-MemberEdit', 'LastConsumDate', 'LastConsumDate', 'LastConsumDate', '最后消费日期', 15),
('AADR-MemberEdit-BirthDate', 'AADR-MemberEdit', 'BirthDate', 'BirthDate', 'BirthDate', '生日', 16),
('AADR-MemberTypeEdit-Code', 'AADR-MemberTypeEdit', 'Code', 'Code', 'Code', '编码', 1),
('AADR-MemberTypeEdit-Name', 'AADR-MemberTypeEdit', 'Name', 'Name', 'Name', '名称', 2),
('AADR-MemberTypeEdit-InitPassword', 'AADR-MemberTypeEdit', 'InitPassword', 'InitPassword', 'InitPassword', '初始密码', 3),
('AADR-MemberTypeEdit-BottomAmount', 'AADR-MemberTypeEdit', 'BottomAmount', 'BottomAmount', 'BottomAmount', '会员底额', 4),
('AADR-MemberTypeEdit-CanOverAmount', 'AADR-MemberTypeEdit', 'CanOverAmount', 'CanOverAmount', 'CanOverAmount', '可超额消费金额', 5),
('AADR-MemberTypeEdit-DiscountType', 'AADR-MemberTypeEdit', 'DiscountType', 'DiscountType', 'DiscountType', '折扣方式', 6),
('AADR-MemberTypeEdit-IntegralType', 'AADR-MemberTypeEdit', 'IntegralType', 'IntegralType', 'IntegralType', '积分方式', 7),
('AADR-MemberTypeEdit-WeekDayDesc', 'AADR-MemberTypeEdit', 'WeekDayDesc', 'WeekDayDesc', 'WeekDayDesc', '会员日', 8),
('AADR-MemberBatchAdd-MemberType', 'AADR-MemberBatchAdd', 'MemberType', 'MemberType', 'MemberType', '会员级别', 1),
('AADR-MemberBatchAdd-Quantity', 'AADR-MemberBatchAdd', 'Quantity', 'Quantity', 'Quantity', '数量', 2),
('AADR-MemberBatchAdd-Password', 'AADR-MemberBatchAdd', 'Password', 'Password', 'Password', '密码', 3),
('AADR-MemberBatchAdd-Person', 'AADR-MemberBatchAdd', 'Person', 'Person', 'Person', '业务员', 4)
on conflict do nothing;
insert into eap_vouchertable (id, voucherid, name, tabindex) values
('AADR-MemberEdit-IntegralDetails', 'AADR-MemberEdit', 'IntegralDetails', 0),
('AADR-MT-IntegralDetails', 'AADR-MemberTypeEdit', 'IntegralDetails', 0),
('AADR-MT-IntegralDoubleDetails', 'AADR-MemberTypeEdit', 'IntegralDoubleDetails', 1),
('AADR-MT-DiscountDetails', 'AADR-MemberTypeEdit', 'DiscountDetails', 2),
('AADR-MT-StorageRuleDetails', 'AADR-MemberTypeEdit', 'StorageRuleDetails', 3)
on conflict do nothing;
insert into eap_vouchertablecolumn (id, tableid, voucherid, name, fieldname, colindex) values
('AADR-MT-Integral-Inventory', 'AADR-MT-IntegralDetails', 'AADR-MemberTypeEdit', 'Inventory', 'Inventory', 1),
('AADR-MT-Integral-Inventory_Code', 'AADR-MT-IntegralDetails', 'AADR-MemberTypeEdit', 'Inventory_Code', 'Inventory_Code', 2),
('AADR-MT-Integral-InventoryClass', 'AADR-MT-IntegralDetails', 'AADR-MemberTypeEdit', 'InventoryClass', 'InventoryClass', 3),
('AADR-MT-Integral-Brand', 'AADR-MT-IntegralDetails', 'AADR-MemberTypeEdit', 'Brand', 'Brand', 4),
('AADR-MT-Discount-Inventory', 'AADR-MT-DiscountDetails', 'AADR-MemberTypeEdit', 'Inventory', 'Inventory', 1),
('AADR-MT-Discount-Inventory_Code', 'AADR-MT-DiscountDetails', 'AADR-MemberTypeEdit', 'Inventory_Code', 'Inventory_Code', 2),
('AADR-MT-Discount-InventoryClass', 'AADR-MT-DiscountDetails', 'AADR-MemberTypeEdit', 'InventoryClass', 'InventoryClass', 3),
('AADR-MT-Discount-Brand', 'AADR-MT-DiscountDetails', 'AADR-MemberTypeEdit', 'Brand', 'Brand', 4)
on conflict do nothing;
-- the head office, the marketing organisation that the code names by id (a user the user card saves with no organisation gets it)
insert into aa_marketingorgan (id, code, name, isheaderquaters) values ('4AD74463-E871-4DC1-BEB0-6E6EAA0A6386', '00', '总部', 1) on conflict do nothing;
-- the retail archives' menus, whose view sets name the list, card and search controllers the BAPView pages run (a list opens
-- its card at the same menu): stores (AA1000, the store list's function code), members (AA1060, the member card's rights and code
-- rule), member levels (AA1070, the level list's and the member tree's code), the member batch add (AA1061: the code names none),
-- and the marketing organisations (sys0820c, the card the store list's organisation tree adds its nodes with, over MarketingOrganDTO)
insert into eap_menu (id, code, name, requesturl, supmenuid, inid, grade, endgrade) values
('AADR', 'AADR', '零售档案', null, null, '_AADR', 0, 0),
('AA1000', 'AA1000', '门店', 'BAPView/BaseInfoList.aspx?sysId=AADR&mId=AA1000&pId=baseInfoListView', 'AADR', '_AADR_AA1000', 1, 1),
('AA1060', 'AA1060', '会员', 'BAPView/BaseInfoList.aspx?sysId=AADR&mId=AA1060&pId=baseInfoListView', 'AADR', '_AADR_AA1060', 1, 1),
('AA1070', 'AA1070', '会员级别', 'BAPView/BaseInfoList.aspx?sysId=AADR&mId=AA1070&pId=baseInfoListView', 'AADR', '_AADR_AA1070', 1, 1),
('AA1061', 'AA1061', '会员批量新增', 'BAPView/BaseInfoCard.aspx?sysId=AADR&mId=AA1061&pId=baseInfoCardView', 'AADR', '_AADR_AA1061', 1, 1),
('sys0820c', 'sys0820c', '营销机构', 'BAPView/BaseInfoCard.aspx?sysId=AADR&mId=sys0820c&pId=baseInfoCardView&DTOName=MarketingOrganDTO', 'AADR', '_AADR_sys0820c', 1, 1)
on conflict do nothing;
insert into eap_viewset (id, idmenu, viewcontroller, title) values
('AA1000_list', 'AA1000', 'Ufida.T.AA.DR.LANVAVIA.StoreList', '门店'),
('AA1000_card', 'AA1000', 'Ufida.T.AA.DR.LANVAVIA.StoreEdit', '门店'),
('AA1000_search', 'AA1000', 'Ufida.T.AA.DR.LANVAVIA.StoreSearch', '门店'),
('AA1060_list', 'AA1060', 'Ufida.T.AA.DR.LANVAVIA.MemberListController', '会员'),
('AA1060_card', 'AA1060', 'Ufida.T.AA.DR.LANVAVIA.MemberEditController', '会员'),
('AA1060_search', 'AA1060', 'Ufida.T.AA.DR.LANVAVIA.MemberSearch', '会员'),
('AA1070_list', 'AA1070', 'Ufida.T.AA.DR.LANVAVIA.MemberTypeList', '会员级别'),
('AA1070_card', 'AA1070', 'Ufida.T.AA.DR.LANVAVIA.MemberTypeEdit', '会员级别'),
('AA1061_card', 'AA1061', 'Ufida.T.AA.DR.LANVAVIA.MemberBatchAddController', '会员批量新增'),
('sys0820c_card', 'sys0820c', 'Ufida.T.AA.DR.LANVAVIA.MarketingOrganEdit', '营销机构')
on conflict do nothing;
-- the member list's search (its searchName parameter): the one its age and birthday conditions are read from
insert into eap_viewsetitem (id, idviewset, name, parametercode, parametervalue) values
('AA1060_list-search', 'AA1060_list', 'searchName', '5A1D58AD-3462-49B8-897D-E335F9BBB1AD', 'AADR_MemberSearch') on conflict do nothing;
-- the member voucher type (AA1060), whose code rule the member card (IsAutoEncoding, IsEditable) and the member batch add
-- (GetCodeRule; it makes no member without the rule) read: codes made by the rule, editable, the prefixes the cards give (level,
-- store, district) and a serial number of 4 digits
insert into sm_vouchertype (id, code, name, menucode, isautoencoding, iseditable, serialnolength, displayorder)
select '13E88255-5F8D-4715-AA2E-4C27722C72B7', 'AA1060', '会员', 'AA1060', 1, 1, 4, 0 where not exists (select 1 from sm_vouchertype where menucode = 'AA1060');
