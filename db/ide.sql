-- The metadata designer's own metadata (059/068/088/089), which its code names by id or code: the designer's menu the
-- "new function" wizard starts from (IDE20), the enumerations its choices come from (menu, archive, voucher and report
-- types, report sources and display defaults, subsystems, view parameters, view types, the voucher columns' control and field
-- types, formats and drop-down styles), the view modules with their parameters, the toolbar and entity templates the wizard
-- copies, the entity card's layout and the control-type templates of query items. Loaded by scripts/db.sh after
-- db/schema.sql; rows already there stay.
insert into eap_menu (id, code, name, requesturl, inid, grade, supmenuid, endgrade) values
('IDE20', 'IDE20', '新建功能', 'BAPView/BaseInfoCard.aspx?sysId=IDE&mId=IDE20&pId=CreateNewEdit', '_IDE_IDE20', 1, 'IDE', 1)
on conflict do nothing;
insert into eap_enum (id, name, title) values
('MenuType', 'MenuType', '菜单类型'), ('5A9E26B0-A6B8-47BA-B7A4-5FF7C76D7F40', 'ArchType', '档案类型'), ('ReportType', 'ReportType', '报表类型'),
('RptCopyFromType', 'RptCopyFromType', '报表数据源类型'), ('DisplaysStyles', 'DisplaysStyles', '显示方式'),
('NegativeFormat', 'NegativeFormat', '负数格式'), ('078E6AF3-105B-476D-8E08-8B8114EF3524', 'SubSystem', '子系统'),
('ViewParameterCode', 'ParameterType', '视图参数'), ('VoucherType', 'VoucherType', '单据类型'), ('VoucherState', 'VoucherState', '单据状态')
on conflict do nothing;
insert into eap_enumitem (id, idenum, code, name) values
('01654e9d-e169-4172-96f6-d8516e245084', 'MenuType', '1', '档案'), ('MenuType2', 'MenuType', '2', '单据'),
('D4D0AEC8-0297-4C07-8DA4-6006071008DD', 'MenuType', '3', '报表'),
('ArchType1', '5A9E26B0-A6B8-47BA-B7A4-5FF7C76D7F40', '1', '单表档案'), ('ArchType2', '5A9E26B0-A6B8-47BA-B7A4-5FF7C76D7F40', '2', '树形档案'),
('7A2BA4E7-3A20-4224-9225-9172B113C47A', '5A9E26B0-A6B8-47BA-B7A4-5FF7C76D7F40', '3', '左树右表档案'),
('ArchType4', '5A9E26B0-A6B8-47BA-B7A4-5FF7C76D7F40', '4', '平铺档案'),
('ReportType1', 'ReportType', '1', '表格'), ('RptCopyFromType1', 'RptCopyFromType', '1', '单据'), ('RptCopyFromType2', 'RptCopyFromType', '2', 'SQL'),
('DisplaysStyles1', 'DisplaysStyles', '1', '表格式显示'), ('NegativeFormat4', 'NegativeFormat', '4', '红字 -加()'),
('VoucherType1', 'VoucherType', '1', '普通单据'), ('VoucherState0', 'VoucherState', '0', '未审'), ('VoucherState1', 'VoucherState', '1', '已审'), ('SubSystemIDE', '078E6AF3-105B-476D-8E08-8B8114EF3524', 'IDE', '开发平台'),
('9CB1E186-281E-4122-A215-C879A9A98D7C', 'ViewParameterCode', 'columnsetName', 'columnsetName'),
('5A1D58AD-3462-49B8-897D-E335F9BBB1AD', 'ViewParameterCode', 'searchName', 'searchName'),
('2459037C-69CC-40EA-8C36-91D3CCA74E78', 'ViewParameterCode', 'templateName', 'templateName'),
('188EA9AF-F1F1-4E41-8BFD-5EED2D978A98', 'ViewParameterCode', 'DTOName', 'DTOName'),
('3EFED776-EBCD-4AF9-BA94-680865E283A7', 'ViewParameterCode', 'VoucherDTOName', 'VoucherDTOName'),
('PT-ArchType', 'ViewParameterCode', 'ArchType', 'ArchType'), ('AB26152A-722B-4D52-B702-962708039356', 'ViewParameterCode', 'ListDTOName', 'ListDTOName'),
('3917472C-2E4B-4688-8B7C-ECC48743AF48', 'ViewParameterCode', 'TreeDTOName', 'TreeDTOName'), ('A117CDEC-2AC1-4123-BC29-BE61921B54B7', 'ViewParameterCode', 'TreeParentField', 'TreeParentField'),
('F6219D31-A315-4BE8-BFD7-052D50D19E52', 'ViewParameterCode', 'ListRelaField', 'ListRelaField'),
('1271846A-8136-4C93-B36F-82B67D3B35A2', 'ViewParameterCode', 'LeftClassMenuCode', 'LeftClassMenuCode'),
('CFA4C6C7-0378-4CCD-A0E1-180A92E33918', 'ViewParameterCode', 'LeftClassMenuCode2', 'LeftClassMenuCode2'),
('0924C123-21D7-40D5-9C3D-20BCFDB9BD5E', 'ViewParameterCode', 'LeftClassArchWithBtn', 'LeftClassArchWithBtn')
on conflict do nothing;
-- (the view parameters are named as the view sets' items: the copy of a view set finds them by name)
update eap_enum set name = 'ParameterType' where id = 'ViewParameterCode';
update eap_enumitem set name = code where idenum = 'ViewParameterCode';
insert into eap_viewmodule (id, code, name) values
('302A7FFC-E8C5-4FAC-81DF-D4F2B102D75D', 'baseInfoList', '档案列表'), ('F006534E-B234-4B03-9C4B-0200543C0A98', 'openListView', '平铺列表'),
('3A776A05-C253-4AFE-94D2-600F33D38FB9', 'baseInfoCard', '档案卡片'), ('1647DD4E-E4D2-4B19-874D-2E853619E9A0', 'search', '查询'),
('B6D7170F-03BA-4F94-8E2D-CA861B8D7673', 'voucherView', '单据'), ('2996A66C-92FB-42DE-96A6-0FCD3639FAA2', 'voucherListView', '单据列表')
on conflict do nothing;
insert into eap_viewparameter (id, parentid, code, name, parametercode) values
('VP-list-columnset', '302A7FFC-E8C5-4FAC-81DF-D4F2B102D75D', 'columnsetName', 'columnsetName', '9CB1E186-281E-4122-A215-C879A9A98D7C'),
('VP-list-search', '302A7FFC-E8C5-4FAC-81DF-D4F2B102D75D', 'searchName', 'searchName', '5A1D58AD-3462-49B8-897D-E335F9BBB1AD'),
('VP-list-template', '302A7FFC-E8C5-4FAC-81DF-D4F2B102D75D', 'templateName', 'templateName', '2459037C-69CC-40EA-8C36-91D3CCA74E78'),
('VP-open-columnset', 'F006534E-B234-4B03-9C4B-0200543C0A98', 'columnsetName', 'columnsetName', '9CB1E186-281E-4122-A215-C879A9A98D7C'),
('VP-open-search', 'F006534E-B234-4B03-9C4B-0200543C0A98', 'searchName', 'searchName', '5A1D58AD-3462-49B8-897D-E335F9BBB1AD'),
('VP-card-template', '3A776A05-C253-4AFE-94D2-600F33D38FB9', 'templateName', 'templateName', '2459037C-69CC-40EA-8C36-91D3CCA74E78'),
('VP-search-search', '1647DD4E-E4D2-4B19-874D-2E853619E9A0', 'searchName', 'searchName', '5A1D58AD-3462-49B8-897D-E335F9BBB1AD'),
('VP-voucher-template', 'B6D7170F-03BA-4F94-8E2D-CA861B8D7673', 'templateName', 'templateName', '2459037C-69CC-40EA-8C36-91D3CCA74E78'),
('VP-voucher-columnset', 'B6D7170F-03BA-4F94-8E2D-CA861B8D7673', 'columnsetName', 'columnsetName', '9CB1E186-281E-4122-A215-C879A9A98D7C'),
('VP-voucher-search', 'B6D7170F-03BA-4F94-8E2D-CA861B8D7673', 'searchName', 'searchName', '5A1D58AD-3462-49B8-897D-E335F9BBB1AD'),
('VP-voucher-dto', 'B6D7170F-03BA-4F94-8E2D-CA861B8D7673', 'dtoName', 'dtoName', '3EFED776-EBCD-4AF9-BA94-680865E283A7'),
('VP-vlist-columnset', '2996A66C-92FB-42DE-96A6-0FCD3639FAA2', 'columnsetName', 'columnsetName', '9CB1E186-281E-4122-A215-C879A9A98D7C'),
('VP-vlist-search', '2996A66C-92FB-42DE-96A6-0FCD3639FAA2', 'searchName', 'searchName', '5A1D58AD-3462-49B8-897D-E335F9BBB1AD')
on conflict do nothing;
-- the view types of the toolbars (068 BusOperationBE, 089 BusOperationDetailEdit, DeleteMetaData): a card's, a list's, a report's
insert into eap_enum (id, name, title) values ('ViewType', 'ViewType', '视图类型') on conflict do nothing;
insert into eap_enumitem (id, idenum, code, name) values
('10CBC494-559A-4C38-97E9-CC8523FB906A', 'ViewType', '1', '卡片'), ('E9E4A568-D220-4860-819F-A467337C0EF2', 'ViewType', '2', '列表'),
('35169287-A366-4362-A622-5DE00014AB5C', 'ViewType', '4', '报表')
on conflict do nothing;
insert into eap_busoperationmain (id, code, name, viewtype) values
('BOM-reportview', 'reportview', '报表', '35169287-A366-4362-A622-5DE00014AB5C'),
('BOM-baseInfoCardView', 'baseInfoCardView', '档案卡片', '10CBC494-559A-4C38-97E9-CC8523FB906A'),
('BOM-baseInfoListView', 'baseInfoListView', '档案列表', 'E9E4A568-D220-4860-819F-A467337C0EF2'),
('BOM-baseInfoEditList', 'baseInfoEditList', '平铺档案', 'E9E4A568-D220-4860-819F-A467337C0EF2'),
('BOM-voucherView', 'voucherView', '单据', '10CBC494-559A-4C38-97E9-CC8523FB906A'),
('BOM-voucherListView', 'voucherListView', '单据列表', 'E9E4A568-D220-4860-819F-A467337C0EF2')
on conflict do nothing;
insert into eap_busoperation (id, idbusoperationmain, code, name) values
('BO-report-query', 'BOM-reportview', 'Query', '查询'), ('BO-card-save', 'BOM-baseInfoCardView', 'Save', '保存'),
('BO-list-add', 'BOM-baseInfoListView', 'Add', '新增'), ('BO-edit-save', 'BOM-baseInfoEditList', 'Save', '保存'),
('BO-voucher-save', 'BOM-voucherView', 'Save', '保存'), ('BO-vlist-add', 'BOM-voucherListView', 'Add', '新增')
on conflict do nothing;
-- the blank templates the wizard copies: a plain archive (ID, code), a voucher (ID, code, its details, the date, state, maker
-- and auditor a voucher must have) and its detail (ID, code, the voucher it belongs to)
insert into eap_package (id, name, title, ns, isendnode) values ('IdeTemplates', 'IdeTemplates', '新建功能模板', 'Ufida.T.Ide.Templates', 1)
on conflict do nothing;
insert into eap_dto (id, name, title, tablename, classname, idpackage) values
('E11A4862-66FD-40B3-9554-DC60066E85CC', 'IDEArchTpt', '档案模板', 'ide_archtpt', 'Ufida.T.Ide.Templates.IDEArchTpt', 'IdeTemplates'),
('EE34A50F-ED36-4D1F-85FE-2C333D5CC5AC', 'IDESingleDetailVchTpt', '单据模板', 'ide_singledetailvchtpt', 'Ufida.T.Ide.Templates.IDESingleDetailVchTpt', 'IdeTemplates'),
('155F7EF6-7AB5-4164-B2BE-7702BEA87108', 'IDESingleDetailVchTpt_b', '单据明细模板', 'ide_singledetailvchtpt_b', 'Ufida.T.Ide.Templates.IDESingleDetailVchTpt_b', 'IdeTemplates')
on conflict do nothing;
insert into eap_dtoproperty (id, iddto, name, title, type, fieldname, fieldlength, definelevel, "notnull", sortno, idtodto, fromproperty, toproperty) values
('IDEArchTpt.ID', 'E11A4862-66FD-40B3-9554-DC60066E85CC', 'ID', 'ID', 'ID', 'id', 36, 0, 1, 0, null, null, null),
('IDEArchTpt.Code', 'E11A4862-66FD-40B3-9554-DC60066E85CC', 'Code', '编码', 'String', 'code', 50, 0, 0, 1, null, null, null),
('IDESingleDetailVchTpt.ID', 'EE34A50F-ED36-4D1F-85FE-2C333D5CC5AC', 'ID', 'ID', 'ID', 'id', 36, 0, 1, 0, null, null, null),
('IDESingleDetailVchTpt.Code', 'EE34A50F-ED36-4D1F-85FE-2C333D5CC5AC', 'Code', '单据编号', 'String', 'code', 50, 0, 0, 1, null, null, null),
('IDESingleDetailVchTpt.FirstDetails', 'EE34A50F-ED36-4D1F-85FE-2C333D5CC5AC', 'FirstDetails', '明细', 'DTOCollection', null, 0, 1, 0, 2,
  '155F7EF6-7AB5-4164-B2BE-7702BEA87108', 'ID', null),
('IDESingleDetailVchTpt_b.ID', '155F7EF6-7AB5-4164-B2BE-7702BEA87108', 'ID', 'ID', 'ID', 'id', 36, 0, 1, 0, null, null, null),
('IDESingleDetailVchTpt_b.Code', '155F7EF6-7AB5-4164-B2BE-7702BEA87108', 'Code', '编码', 'String', 'code', 50, 0, 0, 1, null, null, null),
('IDESingleDetailVchTpt_b.Master', '155F7EF6-7AB5-4164-B2BE-7702BEA87108', 'IDESingleDetailVchTpt', '单据', 'DTO', null, 0, 1, 0, 2,
  'EE34A50F-ED36-4D1F-85FE-2C333D5CC5AC', null, 'ID'),
('IDESingleDetailVchTpt_b.IdMaster', '155F7EF6-7AB5-4164-B2BE-7702BEA87108', 'idIDESingleDetailVchTpt', 'idIDESingleDetailVchTpt', 'ID',
  'idIDESingleDetailVchTpt', 36, 0, 0, 3, null, null, null),
('IDESingleDetailVchTpt.VoucherDate', 'EE34A50F-ED36-4D1F-85FE-2C333D5CC5AC', 'VoucherDate', '单据日期', 'DateTime', 'voucherdate', 0, 0, 0, 3, null, null, null),
('IDESingleDetailVchTpt.VoucherState', 'EE34A50F-ED36-4D1F-85FE-2C333D5CC5AC', 'VoucherState', '单据状态', 'Enum', 'voucherstate', 36, 0, 0, 4, null, null, null),
('IDESingleDetailVchTpt.Makerid', 'EE34A50F-ED36-4D1F-85FE-2C333D5CC5AC', 'Makerid', '制单人ID', 'ID', 'makerid', 36, 0, 0, 5, null, null, null),
('IDESingleDetailVchTpt.Maker', 'EE34A50F-ED36-4D1F-85FE-2C333D5CC5AC', 'Maker', '制单人', 'String', 'maker', 50, 0, 0, 6, null, null, null),
('IDESingleDetailVchTpt.Auditorid', 'EE34A50F-ED36-4D1F-85FE-2C333D5CC5AC', 'Auditorid', '审核人ID', 'ID', 'auditorid', 36, 0, 0, 7, null, null, null),
('IDESingleDetailVchTpt.Auditor', 'EE34A50F-ED36-4D1F-85FE-2C333D5CC5AC', 'Auditor', '审核人', 'String', 'auditor', 50, 0, 0, 8, null, null, null)
on conflict do nothing;
-- the templates of a tree archive (088 ArchCreateProcess: its parent points at its own entity) and of a left-tree archive (the class
-- tree, a tree of its own, and the archive pointing at it), with the properties the wizard points at the new entities
insert into eap_dto (id, name, title, tablename, classname, idpackage) values
('0550820A-2B16-4144-A22C-EE6BAC77CA46', 'IDELevelArchTpt', '树形档案模板', 'ide_levelarchtpt', 'Ufida.T.Ide.Templates.IDELevelArchTpt', 'IdeTemplates'),
('E3060205-7DE0-4596-9B6E-6C1A0105AF65', 'IDEClassTreeTpt', '分类模板', 'ide_classtreetpt', 'Ufida.T.Ide.Templates.IDEClassTreeTpt', 'IdeTemplates'),
('6201A46A-3C2E-48FA-8EBC-EE1103ADA87E', 'IDEClassArchTpt', '左树右表档案模板', 'ide_classarchtpt', 'Ufida.T.Ide.Templates.IDEClassArchTpt', 'IdeTemplates')
on conflict do nothing;
insert into eap_dtoproperty (id, iddto, name, title, type, fieldname, fieldlength, definelevel, "notnull", sortno, fromproperty, toproperty) values
('IDELevelArchTpt.ID', '0550820A-2B16-4144-A22C-EE6BAC77CA46', 'ID', 'ID', 'ID', 'id', 36, 0, 1, 0, null, null),
('IDELevelArchTpt.Code', '0550820A-2B16-4144-A22C-EE6BAC77CA46', 'Code', '编码', 'String', 'code', 50, 0, 0, 1, null, null),
('IDELevelArchTpt.Idparent', '0550820A-2B16-4144-A22C-EE6BAC77CA46', 'Idparent', '上级', 'ID', 'idparent', 36, 0, 0, 2, null, null),
('IDELevelArchTpt.Parent', '0550820A-2B16-4144-A22C-EE6BAC77CA46', 'Parent', '上级', 'DTO', null, 0, 1, 0, 3, 'Idparent', 'ID'),
('IDEClassTreeTpt.ID', 'E3060205-7DE0-4596-9B6E-6C1A0105AF65', 'ID', 'ID', 'ID', 'id', 36, 0, 1, 0, null, null),
('IDEClassTreeTpt.Code', 'E3060205-7DE0-4596-9B6E-6C1A0105AF65', 'Code', '编码', 'String', 'code', 50, 0, 0, 1, null, null),
('IDEClassTreeTpt.Idparent', 'E3060205-7DE0-4596-9B6E-6C1A0105AF65', 'Idparent', '上级', 'ID', 'idparent', 36, 0, 0, 2, null, null),
('IDEClassTreeTpt.Parent', 'E3060205-7DE0-4596-9B6E-6C1A0105AF65', 'Parent', '上级', 'DTO', null, 0, 1, 0, 3, 'Idparent', 'ID'),
('IDEClassArchTpt.ID', '6201A46A-3C2E-48FA-8EBC-EE1103ADA87E', 'ID', 'ID', 'ID', 'id', 36, 0, 1, 0, null, null),
('IDEClassArchTpt.Code', '6201A46A-3C2E-48FA-8EBC-EE1103ADA87E', 'Code', '编码', 'String', 'code', 50, 0, 0, 1, null, null),
('IDEClassArchTpt.IdClassArchClass', '6201A46A-3C2E-48FA-8EBC-EE1103ADA87E', 'idClassArchClass', '分类', 'ID', 'idclassarchclass', 36, 0, 0, 2, null, null),
('IDEClassArchTpt.ClassArchClass', '6201A46A-3C2E-48FA-8EBC-EE1103ADA87E', 'ClassArchClass', '分类', 'DTO', null, 0, 1, 0, 3, 'idClassArchClass', 'ID')
on conflict do nothing;
-- the platform's entities the designer relates new vouchers to (department, partner)
insert into eap_dto (id, name, title, tablename, classname) values
('DepartmentDTO', 'DepartmentDTO', '部门', 'aa_department', 'Ufida.T.AA.DTO.DepartmentDTO'),
('PartnerDTO', 'PartnerDTO', '往来单位', 'aa_partner', 'Ufida.T.AA.DTO.PartnerDTO')
on conflict do nothing;
insert into eap_dtoproperty (id, iddto, name, title, type, fieldname, fieldlength, definelevel, "notnull", sortno) values
('DepartmentDTO.ID', 'DepartmentDTO', 'ID', 'ID', 'ID', 'id', 36, 0, 1, 0), ('PartnerDTO.ID', 'PartnerDTO', 'ID', 'ID', 'ID', 'id', 36, 0, 1, 0)
on conflict do nothing;
update eap_dtoproperty set idenum = 'VoucherState' where id = 'IDESingleDetailVchTpt.VoucherState' and idenum is null;
-- the print-count settings that new vouchers are numbered after (the wizard orders a new voucher's setting after the last)
insert into eap_printcountset (id, voucherinfoid, iscontrol, issystem, description, orderindex, printoccasion) values
('PrintCountSet0', null, '0', '1', '打印控制', 0, 'FA661C3A-34C8-4596-978C-1E9F3678D2A9')
on conflict do nothing;
-- the designer's own functions: a menu each, whose view sets name the card and list controllers the BAPView pages run
insert into eap_menu (id, code, name, requesturl, supmenuid, inid, grade, endgrade) values
('IDE', 'IDE', '开发平台', null, null, '_IDE', 0, 0),
('IDE01', 'IDE01', '实体', 'BAPView/BaseInfoCard.aspx?sysId=IDE&mId=IDE01&pId=baseInfoCard', 'IDE', '_IDE_IDE01', 1, 1),
('IDE02', 'IDE02', '菜单', 'BAPView/BaseInfoList.aspx?sysId=IDE&mId=IDE02&pId=baseInfoList', 'IDE', '_IDE_IDE02', 1, 1),
('IDE03', 'IDE03', '单据', 'BAPView/BaseInfoList.aspx?sysId=IDE&mId=IDE03&pId=baseInfoList', 'IDE', '_IDE_IDE03', 1, 1),
('IDE04', 'IDE04', '栏目', 'BAPView/BaseInfoList.aspx?sysId=IDE&mId=IDE04&pId=baseInfoList', 'IDE', '_IDE_IDE04', 1, 1),
('IDE05', 'IDE05', '参照', 'BAPView/BaseInfoList.aspx?sysId=IDE&mId=IDE05&pId=baseInfoList', 'IDE', '_IDE_IDE05', 1, 1),
('IDE06', 'IDE06', '查询方案', 'BAPView/BaseInfoList.aspx?sysId=IDE&mId=IDE06&pId=baseInfoList', 'IDE', '_IDE_IDE06', 1, 1),
('IDE07', 'IDE07', '视图集', 'BAPView/BaseInfoList.aspx?sysId=IDE&mId=IDE07&pId=baseInfoList', 'IDE', '_IDE_IDE07', 1, 1),
('IDE08', 'IDE08', '视图模块', 'BAPView/BaseInfoList.aspx?sysId=IDE&mId=IDE08&pId=baseInfoList', 'IDE', '_IDE_IDE08', 1, 1),
('IDE09', 'IDE09', '工具栏', 'BAPView/BaseInfoList.aspx?sysId=IDE&mId=IDE09&pId=baseInfoList', 'IDE', '_IDE_IDE09', 1, 1),
('IDE10', 'IDE10', '功能权限', 'BAPView/BaseInfoList.aspx?sysId=IDE&mId=IDE10&pId=baseInfoList', 'IDE', '_IDE_IDE10', 1, 1),
('IDE11', 'IDE11', '报表模板', 'BAPView/BaseInfoList.aspx?sysId=IDE&mId=IDE11&pId=baseInfoList', 'IDE', '_IDE_IDE11', 1, 1),
('IDE12', 'IDE12', '报表方案', 'BAPView/BaseInfoList.aspx?sysId=IDE&mId=IDE12&pId=baseInfoList', 'IDE', '_IDE_IDE12', 1, 1),
('IDE13', 'IDE13', '注册方案', 'BAPView/BaseInfoList.aspx?sysId=IDE&mId=IDE13&pId=baseInfoList', 'IDE', '_IDE_IDE13', 1, 1),
('IDE14', 'IDE14', '导出元数据', 'BAPView/BaseInfoCard.aspx?sysId=IDE&mId=IDE14&pId=baseInfoCard', 'IDE', '_IDE_IDE14', 1, 1),
('IDE15', 'IDE15', '删除元数据', 'BAPView/BaseInfoCard.aspx?sysId=IDE&mId=IDE15&pId=baseInfoCard', 'IDE', '_IDE_IDE15', 1, 1),
('IDE16', 'IDE16', '建表日志', 'BAPView/BaseInfoList.aspx?sysId=IDE&mId=IDE16&pId=baseInfoList', 'IDE', '_IDE_IDE16', 1, 1),
('IDE17', 'IDE17', '标准库', 'IDE/StdDB.aspx', 'IDE', '_IDE_IDE17', 1, 1)
on conflict do nothing;
update eap_menu set supmenuid = 'IDE', inid = '_IDE_IDE20', grade = 1 where code = 'IDE20' and supmenuid is null;
insert into eap_viewset (id, idmenu, viewcontroller, title, subsystemcode) values
('IDE01_card', 'IDE01', 'Ufida.T.IDE.LANVAVIA.DTOObjEditController', '实体', 'SubSystemIDE'),
('IDE02_card', 'IDE02', 'Ufida.T.IDE.LANVAVIA.MenuEditController', '菜单', 'SubSystemIDE'),
('IDE02_list', 'IDE02', 'Ufida.T.IDE.LANVAVIA.MenuListController', '菜单', 'SubSystemIDE'),
('IDE03_card', 'IDE03', 'Ufida.T.IDE.LANVAVIA.VoucherEditController', '单据', 'SubSystemIDE'),
('IDE03_list', 'IDE03', 'Ufida.T.IDE.LANVAVIA.VoucherListController', '单据', 'SubSystemIDE'),
('IDE04_card', 'IDE04', 'Ufida.T.IDE.LANVAVIA.ColumnSetSolutionEditController', '栏目', 'SubSystemIDE'),
('IDE04_list', 'IDE04', 'Ufida.T.IDE.LANVAVIA.ColumnSetSolutionListController', '栏目', 'SubSystemIDE'),
('IDE05_card', 'IDE05', 'Ufida.T.IDE.LANVAVIA.ReferEditController', '参照', 'SubSystemIDE'),
('IDE05_list', 'IDE05', 'Ufida.T.IDE.LANVAVIA.ReferListController', '参照', 'SubSystemIDE'),
('IDE06_card', 'IDE06', 'Ufida.T.IDE.LANVAVIA.SearchInfoEditController', '查询方案', 'SubSystemIDE'),
('IDE06_list', 'IDE06', 'Ufida.T.IDE.LANVAVIA.SearchInfoListController', '查询方案', 'SubSystemIDE'),
('IDE07_card', 'IDE07', 'Ufida.T.IDE.LANVAVIA.ViewSetEditController', '视图集', 'SubSystemIDE'),
('IDE07_list', 'IDE07', 'Ufida.T.IDE.LANVAVIA.ViewSetListController', '视图集', 'SubSystemIDE'),
('IDE08_card', 'IDE08', 'Ufida.T.IDE.LANVAVIA.ViewModuleEditController', '视图模块', 'SubSystemIDE'),
('IDE08_list', 'IDE08', 'Ufida.T.IDE.LANVAVIA.ViewModuleListController', '视图模块', 'SubSystemIDE'),
('IDE09_card', 'IDE09', 'Ufida.T.IDE.LANVAVIA.BusOperationEditController', '工具栏', 'SubSystemIDE'),
('IDE09_list', 'IDE09', 'Ufida.T.IDE.LANVAVIA.BusOperationListController', '工具栏', 'SubSystemIDE'),
('IDE10_card', 'IDE10', 'Ufida.T.IDE.LANVAVIA.PrivilegeEditController', '功能权限', 'SubSystemIDE'),
('IDE10_list', 'IDE10', 'Ufida.T.IDE.LANVAVIA.PrivilegeListController', '功能权限', 'SubSystemIDE'),
('IDE11_card', 'IDE11', 'Ufida.T.IDE.LANVAVIA.ReportTemplateEditController', '报表模板', 'SubSystemIDE'),
('IDE11_list', 'IDE11', 'Ufida.T.IDE.LANVAVIA.ReportTemplateListController', '报表模板', 'SubSystemIDE'),
('IDE12_card', 'IDE12', 'Ufida.T.IDE.LANVAVIA.ReportSolutionEditController', '报表方案', 'SubSystemIDE'),
('IDE12_list', 'IDE12', 'Ufida.T.IDE.LANVAVIA.ReportSolutionListController', '报表方案', 'SubSystemIDE'),
('IDE13_card', 'IDE13', 'Ufida.T.IDE.LANVAVIA.ExportMDSolutionEditController', '注册方案', 'SubSystemIDE'),
('IDE13_list', 'IDE13', 'Ufida.T.IDE.LANVAVIA.ExportMDSolutionListController', '注册方案', 'SubSystemIDE'),
('IDE14_card', 'IDE14', 'Ufida.T.IDE.LANVAVIA.ExportMetaDataEditController', '导出元数据', 'SubSystemIDE'),
('IDE15_card', 'IDE15', 'Ufida.T.IDE.LANVAVIA.DeleteMetaDataEditController', '删除元数据', 'SubSystemIDE'),
('IDE16_list', 'IDE16', 'Ufida.T.IDE.LANVAVIA.DTOLogListController', '建表日志', 'SubSystemIDE'),
('IDE20_card', 'IDE20', 'Ufida.T.IDE.LANVAVIA.CreateNewEditController', '新建功能', 'SubSystemIDE')
on conflict do nothing;
-- the search dialogs (BAPView/Search.aspx) of the designer's lists that read their search's current plan: the platform's own dialog
insert into eap_viewset (id, idmenu, viewcontroller, title, subsystemcode)
select m || '_search', m, 'Ufida.T.BAP.Web.Voucher.VoucherSearch.VoucherSearchController', '查询', 'SubSystemIDE'
from unnest(array['IDE02', 'IDE03', 'IDE06', 'IDE08', 'IDE10', 'IDE11']) m
on conflict do nothing;
-- the entity card (IDE01, DTOObjEditController): the entity's head fields and the grid of its properties
insert into eap_voucher (id, code, name, title, dtoname) values ('IDE-DTOObjEdit', 'DTOObjEdit', 'DTOObjEdit', '实体', 'DTOObjDTO')
on conflict do nothing;
insert into eap_vouchercontrols (id, voucherid, name, fieldname, controlid, title, ctlindex) values
('IDE-DTOObjEdit-Package', 'IDE-DTOObjEdit', 'Package', 'Package', 'Package', '实体包', 1),
('IDE-DTOObjEdit-Name', 'IDE-DTOObjEdit', 'Name', 'Name', 'Name', '名称', 2),
('IDE-DTOObjEdit-Title', 'IDE-DTOObjEdit', 'Title', 'Title', 'Title', '标题', 3),
('IDE-DTOObjEdit-TableName', 'IDE-DTOObjEdit', 'TableName', 'TableName', 'TableName', '表名', 4),
('IDE-DTOObjEdit-ClassName', 'IDE-DTOObjEdit', 'ClassName', 'ClassName', 'ClassName', '类名', 5)
on conflict do nothing;
insert into eap_vouchertable (id, voucherid, name, title, dtoname, tabindex) values
('IDE-DTOObjEdit-Properties', 'IDE-DTOObjEdit', 'DTOPropertyDTOs', '属性', 'DTOPropertyDTO', 0)
on conflict do nothing;
insert into eap_vouchertablecolumn (id, tableid, voucherid, name, fieldname, title, colindex) values
('IDE-DTOObjEdit-P-Name', 'IDE-DTOObjEdit-Properties', 'IDE-DTOObjEdit', 'Name', 'Name', '名称', 1),
('IDE-DTOObjEdit-P-Title', 'IDE-DTOObjEdit-Properties', 'IDE-DTOObjEdit', 'Title', 'Title', '标题', 2),
('IDE-DTOObjEdit-P-Typeemu', 'IDE-DTOObjEdit-Properties', 'IDE-DTOObjEdit', 'Typeemu', 'Typeemu', '类型', 3),
('IDE-DTOObjEdit-P-FieldName', 'IDE-DTOObjEdit-Properties', 'IDE-DTOObjEdit', 'FieldName', 'FieldName', '字段', 4),
('IDE-DTOObjEdit-P-FieldLength', 'IDE-DTOObjEdit-Properties', 'IDE-DTOObjEdit', 'FieldLength', 'FieldLength', '长度', 5),
('IDE-DTOObjEdit-P-NotNull', 'IDE-DTOObjEdit-Properties', 'IDE-DTOObjEdit', 'NotNull', 'NotNull', '必填', 6),
('IDE-DTOObjEdit-P-DefineLevelEmu', 'IDE-DTOObjEdit-Properties', 'IDE-DTOObjEdit', 'DefineLevelEmu', 'DefineLevelEmu', '定义级别', 7)
on conflict do nothing;
-- the voucher card (IDE03, VoucherEditController, which sizes five grids): the voucher's head fields and a grid of each of its parts
insert into eap_voucher (id, code, name, title, dtoname) values ('IDE-VoucherEdit', 'VoucherEdit', 'VoucherEdit', '单据', 'VoucherInfo')
on conflict do nothing;
insert into eap_vouchercontrols (id, voucherid, name, fieldname, controlid, title, ctlindex) values
('IDE-VoucherEdit-Name', 'IDE-VoucherEdit', 'Name', 'Name', 'Name', '名称', 1),
('IDE-VoucherEdit-Title', 'IDE-VoucherEdit', 'Title', 'Title', 'Title', '标题', 2),
('IDE-VoucherEdit-DtoName', 'IDE-VoucherEdit', 'DtoName', 'DtoName', 'DtoName', '实体', 3)
on conflict do nothing;
insert into eap_vouchertable (id, voucherid, name, title, dtoname, tabindex) values
('IDE-VoucherEdit-Tabs', 'IDE-VoucherEdit', 'Tabs', '页签', 'TabInfo', 0),
('IDE-VoucherEdit-Tables', 'IDE-VoucherEdit', 'Tables', '表格', 'TableInfo', 1),
('IDE-VoucherEdit-LabelControls', 'IDE-VoucherEdit', 'LabelControls', '字段', 'LabelControlInfo', 2),
('IDE-VoucherEdit-WebControls', 'IDE-VoucherEdit', 'WebControls', '静态控件', 'WebControlInfo', 3),
('IDE-VoucherEdit-Columns', 'IDE-VoucherEdit', 'Columns', '表格栏目', 'TableColumnInfo', 4)
on conflict do nothing;
-- the control-type templates of a query item (ItemId all zeros, 068 SearchItemBE): the bits of its state, its drop-down style and
-- whether its title may change, as the designer gives them to the items it makes from an entity (088 SearchInfoBP)
insert into eap_searchitemctrlinfo_ext (id, itemid, controltype, status, status1, dropdownstyle, proptitlecanchange) values
('SearchCtrl-TextBox', '00000000-0000-0000-0000-000000000000', 'TextBox', 18, 18, 'DropDownList', 1),
('SearchCtrl-NumTextBox', '00000000-0000-0000-0000-000000000000', 'NumTextBox', 18, 18, 'DropDownList', 1),
('SearchCtrl-CheckBox', '00000000-0000-0000-0000-000000000000', 'CheckBox', 19, 19, 'DropDownList', 1),
('SearchCtrl-DateSelectDropDown', '00000000-0000-0000-0000-000000000000', 'DateSelectDropDown', 146, 146, 'DropDownList', 1),
('SearchCtrl-ComboBox', '00000000-0000-0000-0000-000000000000', 'ComboBox', 148, 148, 'DropDownList', 1),
('SearchCtrl-MultiRefTextBox', '00000000-0000-0000-0000-000000000000', 'MultiRefTextBox', 18, 18, 'DropDownGrid', 1)
on conflict do nothing;
-- the voucher columns' control types, field types, formats and drop-down styles that the voucher card and its field cards
-- choose from (089 VoucherEditController.GetTableColumns, VoucherFieldEditController, 088 VoucherBP)
insert into eap_enum (id, name, title) values ('VchColCtlType', 'VchColCtlType', '控件类型'), ('VoucherColFieldType', 'VoucherColFieldType', '字段类型'),
('VchColFormatEnum', 'VchColFormatEnum', '显示格式'), ('VchColDropDownStyleEnum', 'VchColDropDownStyleEnum', '下拉样式')
on conflict do nothing;
insert into eap_enumitem (id, idenum, code, name) values
('VchColCtlType-TextBox', 'VchColCtlType', 'TextBox', '文本框'), ('VchColCtlType-CheckBox', 'VchColCtlType', 'CheckBox', '复选框'),
('VchColCtlType-ComboBox', 'VchColCtlType', 'ComboBox', '下拉框'), ('VchColCtlType-DateDropDown', 'VchColCtlType', 'DateDropDown', '日期'),
('VchColCtlType-RefTextBox', 'VchColCtlType', 'RefTextBox', '参照'), ('VchColCtlType-RefComboBox', 'VchColCtlType', 'RefComboBox', '参照下拉'),
('VchColCtlType-GridComboBox', 'VchColCtlType', 'GridComboBox', '表格下拉'),
('VoucherColFieldType-ID', 'VoucherColFieldType', 'ID', 'ID'), ('VoucherColFieldType-String', 'VoucherColFieldType', 'String', 'String'),
('VoucherColFieldType-Int', 'VoucherColFieldType', 'Int', 'Int'), ('VoucherColFieldType-Long', 'VoucherColFieldType', 'Long', 'Long'),
('VoucherColFieldType-Decimal', 'VoucherColFieldType', 'Decimal', 'Decimal'), ('VoucherColFieldType-Double', 'VoucherColFieldType', 'Double', 'Double'),
('VoucherColFieldType-Bool', 'VoucherColFieldType', 'Bool', 'Bool'), ('VoucherColFieldType-Byte', 'VoucherColFieldType', 'Byte', 'Byte'),
('VoucherColFieldType-Bytes', 'VoucherColFieldType', 'Bytes', 'Bytes'), ('VoucherColFieldType-Date', 'VoucherColFieldType', 'Date', 'Date'),
('VoucherColFieldType-DateTime', 'VoucherColFieldType', 'DateTime', 'DateTime'), ('VoucherColFieldType-TimeStamp', 'VoucherColFieldType', 'TimeStamp', 'TimeStamp'),
('VoucherColFieldType-Enum', 'VoucherColFieldType', 'Enum', 'Enum'), ('VoucherColFieldType-DTO', 'VoucherColFieldType', 'DTO', 'DTO'),
('VoucherColFieldType-DTOCollection', 'VoucherColFieldType', 'DTOCollection', 'DTOCollection'),
('VchColFormatEnum-Int', 'VchColFormatEnum', 'Int', 'Int'), ('VchColFormatEnum-Percent', 'VchColFormatEnum', 'Percent', 'Percent'),
('VchColFormatEnum-Mobile', 'VchColFormatEnum', 'Mobile', 'Mobile'),
('VchColDropDownStyleEnum-DropDownList', 'VchColDropDownStyleEnum', 'DropDownList', 'DropDownList'),
('VchColDropDownStyleEnum-DropDownGrid', 'VchColDropDownStyleEnum', 'DropDownGrid', 'DropDownGrid')
on conflict do nothing;
-- the platform's own entities of the metadata that the diff export against the standard DB compares (088 StdDbBP: the table of each,
-- and the collections of its rows' children and grandchildren, each an ID-keyed DTOCollection with its relation to the child's key;
-- a property's id is the md5 of its entity and name)
insert into eap_dto (id, name, title, tablename, classname)
select n, n, t, tb, ns || '.' || n from (values
  ('MenuInfoDTO', '菜单', 'eap_menu', 'Ufida.T.EAP.MetaInfo'), ('BusOperationMainDTO', '工具栏', 'eap_busoperationmain', 'Ufida.T.EAP.MetaInfo'),
  ('BusOperationDTO', '工具栏按钮', 'eap_busoperation', 'Ufida.T.EAP.MetaInfo'), ('DTOObjDTO', '实体', 'eap_dto', 'Ufida.T.EAP.MetaInfo'),
  ('DTOPropertyDTO', '实体属性', 'eap_dtoproperty', 'Ufida.T.EAP.MetaInfo'), ('VoucherInfo', '单据', 'eap_voucher', 'Ufida.T.EAP.SystemObject'),
  ('TabInfo', '单据页签', 'eap_vouchertab', 'Ufida.T.EAP.SystemObject'), ('LabelControlInfo', '单据字段', 'eap_vouchercontrols', 'Ufida.T.EAP.SystemObject'),
  ('TableInfo', '单据表格', 'eap_vouchertable', 'Ufida.T.EAP.SystemObject'), ('TableColumnInfo', '表格栏目', 'eap_vouchertablecolumn', 'Ufida.T.EAP.SystemObject'),
  ('ViewSetDTO', '视图', 'eap_viewset', 'Ufida.T.EAP.MetaInfo'), ('ViewSetItemDTO', '视图参数', 'eap_viewsetitem', 'Ufida.T.EAP.MetaInfo'),
  ('SearchInfoAA', '查询方案', 'eap_searchinfo_ext', 'Ufida.T.EAP.MetaInfo'), ('SearchItemAA', '查询项', 'eap_searchitem_ext', 'Ufida.T.EAP.MetaInfo'),
  ('SearchItemCtrlInfoAA', '查询项控件', 'eap_searchitemctrlinfo_ext', 'Ufida.T.EAP.MetaInfo'),
  ('SearchPlanInfoAA', '查询计划', 'eap_searchplaninfo_ext', 'Ufida.T.EAP.MetaInfo'), ('SearchPlanItemAA', '查询计划项', 'eap_searchplanitem_ext', 'Ufida.T.EAP.MetaInfo'),
  ('ColumnSetSolutionDTO', '栏目方案', 'eap_columnsetsolution', 'Ufida.T.EAP.MetaInfo'), ('ColumnSetDTO', '栏目', 'eap_columnset', 'Ufida.T.EAP.MetaInfo'),
  ('RefSetDTO', '参照', 'eap_refset', 'Ufida.T.EAP.MetaInfo'), ('MenuTreeRelationDTO', '权限', 'eap_menutreerelation', 'Ufida.T.EAP.MetaInfo'),
  ('FunctionAuthDTO', '功能权限', 'eap_functionauth', 'Ufida.T.EAP.Privilege.DTO'), ('FieldAuthDTO', '字段权限', 'eap_fieldauth', 'Ufida.T.EAP.Privilege.DTO'),
  ('CodingRuleRelationWithPrefixionDTO', '编码方案', 'sm_codingrulerelationwithprefixion', 'Ufida.T.SM.VoucherSetting.DTO'),
  ('VoucherTypeDTO', '单据类型', 'sm_vouchertype', 'Ufida.T.SM.VoucherSetting.DTO')) v (n, t, tb, ns)
on conflict do nothing;
insert into eap_dtoproperty (id, iddto, name, title, type, fieldname, fieldlength, definelevel, "notnull", sortno, idtodto)
select md5(p), d, split_part(p, '.', 2), split_part(p, '.', 2), ty, f, case when f is null then 0 else 36 end, 0, 0, 0, td from (values
  ('BusOperationMainDTO.ID', 'BusOperationMainDTO', 'ID', 'id', null),
  ('BusOperationMainDTO.BusOperationDTOs', 'BusOperationMainDTO', 'DTOCollection', null, 'BusOperationDTO'),
  ('BusOperationDTO.Idbusoperationmain', 'BusOperationDTO', 'ID', 'idbusoperationmain', null), ('DTOObjDTO.ID', 'DTOObjDTO', 'ID', 'id', null),
  ('DTOObjDTO.DTOPropertyDTOs', 'DTOObjDTO', 'DTOCollection', null, 'DTOPropertyDTO'), ('DTOPropertyDTO.IdDTO', 'DTOPropertyDTO', 'ID', 'iddto', null),
  ('VoucherInfo.ID', 'VoucherInfo', 'ID', 'id', null), ('VoucherInfo.Tabs', 'VoucherInfo', 'DTOCollection', null, 'TabInfo'),
  ('VoucherInfo.LabelControls', 'VoucherInfo', 'DTOCollection', null, 'LabelControlInfo'), ('VoucherInfo.Tables', 'VoucherInfo', 'DTOCollection', null, 'TableInfo'),
  ('TabInfo.VoucherID', 'TabInfo', 'ID', 'voucherid', null), ('LabelControlInfo.VoucherID', 'LabelControlInfo', 'ID', 'voucherid', null),
  ('TableInfo.ID', 'TableInfo', 'ID', 'id', null), ('TableInfo.VoucherID', 'TableInfo', 'ID', 'voucherid', null),
  ('TableInfo.Columns', 'TableInfo', 'DTOCollection', null, 'TableColumnInfo'), ('TableColumnInfo.TableID', 'TableColumnInfo', 'ID', 'tableid', null),
  ('ViewSetDTO.ID', 'ViewSetDTO', 'ID', 'id', null), ('ViewSetDTO.ViewSetItemDTOs', 'ViewSetDTO', 'DTOCollection', null, 'ViewSetItemDTO'),
  ('ViewSetItemDTO.IDViewSet', 'ViewSetItemDTO', 'ID', 'idviewset', null), ('SearchInfoAA.ID', 'SearchInfoAA', 'ID', 'id', null),
  ('SearchInfoAA.SearchItemAAs', 'SearchInfoAA', 'DTOCollection', null, 'SearchItemAA'),
  ('SearchInfoAA.SearchItemCtrlInfoAAs', 'SearchInfoAA', 'DTOCollection', null, 'SearchItemCtrlInfoAA'),
  ('SearchInfoAA.SearchPlanInfoAAs', 'SearchInfoAA', 'DTOCollection', null, 'SearchPlanInfoAA'), ('SearchItemAA.SearchId', 'SearchItemAA', 'ID', 'searchid', null),
  ('SearchItemCtrlInfoAA.IdSearchInfo', 'SearchItemCtrlInfoAA', 'ID', 'idsearchinfo', null), ('SearchPlanInfoAA.ID', 'SearchPlanInfoAA', 'ID', 'id', null),
  ('SearchPlanInfoAA.SearchId', 'SearchPlanInfoAA', 'ID', 'searchid', null), ('SearchPlanInfoAA.PlanItemAAs', 'SearchPlanInfoAA', 'DTOCollection', null, 'SearchPlanItemAA'),
  ('SearchPlanItemAA.PlanId', 'SearchPlanItemAA', 'ID', 'planid', null), ('ColumnSetSolutionDTO.ID', 'ColumnSetSolutionDTO', 'ID', 'id', null),
  ('ColumnSetSolutionDTO.ColumnSetDTOs', 'ColumnSetSolutionDTO', 'DTOCollection', null, 'ColumnSetDTO'),
  ('ColumnSetDTO.SolutionID', 'ColumnSetDTO', 'ID', 'solutionid', null), ('MenuTreeRelationDTO.ID', 'MenuTreeRelationDTO', 'ID', 'id', null),
  ('MenuTreeRelationDTO.FunctionAuthDTOs', 'MenuTreeRelationDTO', 'DTOCollection', null, 'FunctionAuthDTO'),
  ('MenuTreeRelationDTO.FieldAuthDTOs', 'MenuTreeRelationDTO', 'DTOCollection', null, 'FieldAuthDTO'),
  ('FunctionAuthDTO.IdEap_MenuTreeRelation', 'FunctionAuthDTO', 'ID', 'ideap_menutreerelation', null),
  ('FieldAuthDTO.IdEap_MenuTreeRelation', 'FieldAuthDTO', 'ID', 'ideap_menutreerelation', null)) v (p, d, ty, f, td)
on conflict do nothing;
insert into eap_dtorelation (id, idfromdto, idtodto, relationtype, idproperty, idfromproperty, idtoproperty)
select md5(c), split_part(c, '.', 1), td, 1, md5(c), md5(split_part(c, '.', 1) || '.ID'), md5(k) from (values
  ('BusOperationMainDTO.BusOperationDTOs', 'BusOperationDTO', 'BusOperationDTO.Idbusoperationmain'),
  ('DTOObjDTO.DTOPropertyDTOs', 'DTOPropertyDTO', 'DTOPropertyDTO.IdDTO'), ('VoucherInfo.Tabs', 'TabInfo', 'TabInfo.VoucherID'),
  ('VoucherInfo.LabelControls', 'LabelControlInfo', 'LabelControlInfo.VoucherID'), ('VoucherInfo.Tables', 'TableInfo', 'TableInfo.VoucherID'),
  ('TableInfo.Columns', 'TableColumnInfo', 'TableColumnInfo.TableID'), ('ViewSetDTO.ViewSetItemDTOs', 'ViewSetItemDTO', 'ViewSetItemDTO.IDViewSet'),
  ('SearchInfoAA.SearchItemAAs', 'SearchItemAA', 'SearchItemAA.SearchId'), ('SearchInfoAA.SearchItemCtrlInfoAAs', 'SearchItemCtrlInfoAA', 'SearchItemCtrlInfoAA.IdSearchInfo'),
  ('SearchInfoAA.SearchPlanInfoAAs', 'SearchPlanInfoAA', 'SearchPlanInfoAA.SearchId'), ('SearchPlanInfoAA.PlanItemAAs', 'SearchPlanItemAA', 'SearchPlanItemAA.PlanId'),
  ('ColumnSetSolutionDTO.ColumnSetDTOs', 'ColumnSetDTO', 'ColumnSetDTO.SolutionID'),
  ('MenuTreeRelationDTO.FunctionAuthDTOs', 'FunctionAuthDTO', 'FunctionAuthDTO.IdEap_MenuTreeRelation'),
  ('MenuTreeRelationDTO.FieldAuthDTOs', 'FieldAuthDTO', 'FieldAuthDTO.IdEap_MenuTreeRelation')) v (c, td, k)
on conflict do nothing;
-- the display types of a reference (its list, its tree with the list, its tree), which 068 Refer keeps by the item's code in the
-- field DisplayType of RefSetDTO's property DisplayTypeEnum, and 089 ReferList filters by
insert into eap_enum (id, name, title) values ('RefDisplayType', 'RefDisplayType', '参照显示方式') on conflict do nothing;
insert into eap_enumitem (id, idenum, code, name) values ('99E8334A-D032-4F18-8D56-8EE640DA97AF', 'RefDisplayType', '0', '列表'),
('22F0330A-4931-4440-8208-0260C422EFA6', 'RefDisplayType', '1', '树形列表'), ('847C48ED-4BC0-4D40-BABB-F65C2F0C75B4', 'RefDisplayType', '2', '树形')
on conflict do nothing;
insert into eap_dtoproperty (id, iddto, name, title, type, fieldname, fieldlength, definelevel, "notnull", sortno, idenum)
values (md5('RefSetDTO.DisplayTypeEnum'), 'RefSetDTO', 'DisplayTypeEnum', '显示方式', 'Enum', 'displaytype', 0, 0, 0, 0, 'RefDisplayType')
on conflict do nothing;
