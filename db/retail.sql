-- The retail archives' own metadata (082), which their code names by id or name: the member-state enumeration whose items the
-- member card's actions set and its card and list show, and the voucher template of the store card (StoreEdit), whose fields
-- and five detail grids the card's steps find by name, and the round-store grid also as the fifth. Loaded by scripts/db.sh
-- after db/schema.sql; rows already there stay.
insert into eap_enum (id, name, title) values ('MemberState', 'MemberState', '会员状态') on conflict do nothing;
insert into eap_enumitem (id, idenum, code, name, position) values
('4A9D4144-3986-4F26-A99E-BC30402BB06C', 'MemberState', '01', '正常，未启用', 1),
('C6CBFF38-386C-475C-ACAB-B60764F550DB', 'MemberState', '02', '正常，已启用', 2),
('3A0F52C4-CBD1-49BB-9B3E-8D71B0FD374B', 'MemberState', '03', '挂失', 3),
('1E9E9EC5-793B-476F-A685-B9BE37B922FD', 'MemberState', '04', '注销', 4)
on conflict do nothing;
insert into eap_voucher (id, code, name, title, dtoname) values ('AADR-StoreEdit', 'StoreEdit', 'StoreEdit', '门店', 'StoreDTO') on conflict do nothing;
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
