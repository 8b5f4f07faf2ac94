-- The platform's metadata that system pages read by name: the user card's template (053), the system items a print template
-- can print (049) and the buttons of the form-report design menus (047). Loaded by scripts/db.sh after db/schema.sql; rows
-- already there stay.

-- 053 SM/Privilege/UserCard.aspx lays out the template "User" (VoucherHelper) on one tab: the fields it finds by name (Code, the
-- user's person, GroupDTOs, IdMarketingOrgan), those SaveCard reads back (Name, Password, EsnAccount, Memo, IsStoped; a reference
-- posts "Id" + its name) with the lengths SaveCard allows; a reference shows its DTO's Name ("A_B" is the field B of A).
insert into eap_voucher (id, code, name, title, dtoname) values ('SM-User', 'User', 'User', '用户', 'UserDTO') on conflict do nothing;
insert into eap_vouchertab (id, voucherid, code, name, title) values ('SM-User-Tab', 'SM-User', 'TabHead', 'TabHead', '用户') on conflict do nothing;
insert into eap_vouchercontrols (id, voucherid, tabid, name, fieldname, controlid, title, controltype, fieldtype, refdtoname, maxlength, ctlindex) values
('SM-User-Code', 'SM-User', 'SM-User-Tab', 'Code', 'Code', 'Code', '用户名', 'RefComboBox', 'String', 'PersonDTO', 50, 1),
('SM-User-Name', 'SM-User', 'SM-User-Tab', 'Name', 'Name', 'Name', '姓名', 'TextBox', 'String', null, 50, 2),
('SM-User-Password', 'SM-User', 'SM-User-Tab', 'Password', 'Password', 'Password', '密码', 'TextBox', 'String', null, 50, 3),
('SM-User-GroupDTOs', 'SM-User', 'SM-User-Tab', 'GroupDTOs', 'GroupDTOs_Name', 'GroupDTOs', '角色', 'RefComboBox', 'DTO', 'GroupDTO', null, 4),
('SM-User-IdMarketingOrgan', 'SM-User', 'SM-User-Tab', 'IdMarketingOrgan', 'IdMarketingOrgan_Name', 'IdMarketingOrgan', '营销机构', 'RefComboBox', 'DTO', 'MarketingOrganDTO', null, 5),
('SM-User-EsnAccount', 'SM-User', 'SM-User-Tab', 'EsnAccount', 'EsnAccount', 'EsnAccount', '账号', 'TextBox', 'String', null, 100, 6),
('SM-User-Memo', 'SM-User', 'SM-User-Tab', 'Memo', 'Memo', 'Memo', '备注', 'TextBox', 'String', null, 50, 7),
('SM-User-IsStoped', 'SM-User', 'SM-User-Tab', 'IsStoped', 'IsStoped', 'IsStoped', '停用', 'CheckBox', 'Boolean', null, null, 8)
on conflict do nothing;
-- the card's roles that the code names by id: the independent users' (every user may be put in it) and the account managers'
-- (a head-office role: the card keeps them in the head office)
insert into eap_group (id, name, isheadquarters) values ('A3CEC8DC-257F-4DE9-80B1-D09E2D73135F', '独立用户', 0),
  ('F4CD8148-6B07-4E49-97DA-BC3C97049CA2', '账套主管', 1)
on conflict do nothing;
-- its toolbar (menu SYS0501, position 1): save, and save and add another
insert into eap_menuoperation (menucode, position, id, parentid, operationname, title, visibility, sortno) values
('SYS0501', 1, 'SYS0501-Save', null, 'Save', '保存', 1, 1), ('SYS0501', 1, 'SYS0501-SaveNew', null, 'SaveNew', '保存并新增', 1, 2)
on conflict do nothing;

-- 049 CommonPage/printservices/SetDataSource.aspx: the system items every template can print (PrintHelper.SysParameters, kind
-- 'voucher'), the signed-in user first (a report's template calls it the maker) and the voucher's print count sixth (a report's
-- has none: the page drops it); a report's template prints besides its name and search conditions with no title (kind 'report').
insert into eap_printsysparameter (kind, sortno, name, title)
select v.kind, v.sortno, v.name, v.title from (values ('voucher', 1, 'PrintUser', '打印人'), ('voucher', 2, 'AccountName', '账套名称'),
  ('voucher', 3, 'LoginDate', '登录日期'), ('voucher', 4, 'PrintDate', '打印日期'), ('voucher', 5, 'PrintTime', '打印时间'),
  ('voucher', 6, 'PrintCount', '打印次数'), ('report', 1, 'ReportName', '报表名称'), ('report', 2, 'SearchCondition', '查询条件')) v (kind, sortno, name, title)
where not exists (select 1 from eap_printsysparameter p where p.kind = v.kind and p.name = v.name);

-- 047 FormReport/SearchCreate_Step2_Hander.aspx HasExitRight (and 018/043's template toolbars): the toolbar (position 1) of the
-- template design menus, FIR01 and <subsystem>FIR01 (SYSTEMFIR01); a user may edit when his buttons include "Edit".
insert into eap_menuoperation (menucode, position, id, parentid, operationname, title, visibility, sortno)
select m.code, 1, m.code || '-' || o.name, null, o.name, o.title, 1, o.sortno
from (values ('FIR01'), ('SYSTEMFIR01')) m (code), (values ('Add', '新增', 1), ('Edit', '修改', 2), ('Delete', '删除', 3), ('Import', '导入', 4),
  ('Export', '导出', 5), ('Print', '打印', 6)) o (name, title, sortno)
on conflict do nothing;
