-- The tables that the program's jobs read and write, on the data stand-in (PostgreSQL; see scripts/db.sh).
-- Names are lower case, as PostgreSQL folds the unquoted names of the given SQL; the stand-in turns [Name]
-- into "name". Each table is created if missing, so the file loads again and again: add new tables at the end.

-- The enterprises of the cloud and their servers (084 MelrilinServerBE; the host registry of 086)
create table if not exists aa_project (
  code varchar(50) primary key,
  name varchar(200),
  melrilinversion varchar(50),
  melrilinversionno varchar(50),
  host varchar(200),
  port varchar(10),
  loginurl varchar(200),
  productversion varchar(50)
);

-- Product versions (B) and their light-app packages (A) (084 PackageBE)
create table if not exists eap_userdefinearticledto_0001 (
  id varchar(36) primary key,
  code varchar(50),
  name varchar(200)
);
create table if not exists eap_userdefinearticledto_0002 (
  id varchar(36) primary key,
  idclass varchar(36),
  code varchar(50),
  name varchar(200),
  clientno int,
  accpath varchar(1000),
  applicationtype varchar(36),
  publishstate varchar(36)
);

-- App-store applications and the certificates a beta issue goes to (084 PackageCache)
create table if not exists eap_application (
  id varchar(36) primary key,
  publishstatus varchar(36)
);
create table if not exists eap_issue (
  issueid varchar(36) primary key,
  certificateid varchar(200),
  idapp varchar(36)
);

-- Sign-in, portal, message centre and function locks of the web program (002, 017 through the stand-ins of stubs/: LoginManager,
-- UserOnlineStatusHelp, IUserService, ISkin, IPortalSet, IOftenUsingFunc, IMessageCenterService, IMutex, IOperationLogService,
-- ResourceHelper). A password is kept as the hex MD5 of its UTF-8 text.
create table if not exists eap_account (
  id varchar(36) primary key,
  code varchar(50) unique,
  name varchar(200),
  datasource varchar(100),
  versiontype varchar(50)
);
create table if not exists eap_user (
  id varchar(36) primary key,
  name varchar(50) unique,
  personname varchar(100),
  password varchar(32),
  isadmin int default 0,
  shownewfuncintro int default 0,
  skin varchar(50)
);
create table if not exists eap_useronline (
  sessionid varchar(100) primary key,
  userid varchar(36),
  accountid varchar(36),
  logintime timestamp
);
create table if not exists eap_accinformation (
  name varchar(100) primary key,
  value varchar(200)
);
create table if not exists eap_menu (
  code varchar(50) primary key,
  supmenuid varchar(50),
  sortno int,
  isitemgroup int default 0,
  endgrade int default 1,
  name varchar(100),
  requesturl varchar(500),
  shortcut varchar(10)
);
create table if not exists eap_oftenusingfunc (
  userid varchar(36),
  code varchar(50),
  sortno int
);
create table if not exists eap_history (
  userid varchar(36),
  code varchar(50),
  name varchar(100),
  url varchar(500),
  visittime timestamp
);
create table if not exists eap_messagebox (
  id varchar(36) primary key,
  userid varchar(36),
  isunread int,
  direction int,
  title varchar(200)
);
create table if not exists eap_functionlist (
  functiontag varchar(50),
  menucode varchar(50),
  functionname varchar(100)
);
create table if not exists eap_mutexcontent (
  functiontag varchar(50),
  mutexfunction varchar(50)
);
create table if not exists eap_usefunctionlog (
  uselogid varchar(36) primary key,
  acaa_num varchar(36),
  userid varchar(36),
  username varchar(50),
  sessionid varchar(100),
  url varchar(500),
  functiontag varchar(50),
  taskid varchar(100),
  begintime timestamp
);
create table if not exists eap_operationlog (
  userid varchar(36),
  bringtype varchar(50),
  modulename varchar(50),
  menucode varchar(50),
  optname varchar(200),
  status varchar(50),
  objectname varchar(200),
  description varchar(500),
  logtime timestamp
);
create table if not exists eap_resource (
  module varchar(50),
  key varchar(100),
  value varchar(500),
  primary key (module, key)
);

-- Members (loyalty cards) and their passwords (001 ChangePassword, IMember)
create table if not exists aa_member (
  id varchar(36) primary key,
  code varchar(50),
  name varchar(200),
  password varchar(100),
  ts varchar(30)
);

-- POS terminal keys registered for a store of an account (001 POSSyncService.CheckKey)
create table if not exists re_poskey (
  poskey varchar(100),
  accnum int,
  idstore varchar(36),
  posnum varchar(50)
);

-- Voucher templates and their parts (the voucher DTOs VoucherInfo, TabInfo, LabelControlInfo, WebControlInfo, TableInfo,
-- TableColumnInfo of the voucher service and the IDE's VoucherBP; VoucherHelper reads them, 087's ExportTableDataToSQL scripts them).
-- Tables of the first, int-keyed shape are replaced.
do $$ begin
  if exists (select 1 from information_schema.columns where table_schema = current_schema() and table_name = 'eap_voucher' and column_name = 'id' and data_type = 'integer') then
    drop table eap_voucher, eap_vouchertab, eap_vouchercontrols, eap_voucherwebcontrols, eap_vouchertable, eap_vouchertablecolumn, eap_vouchertablecolumngroup;
  end if;
end $$;
create table if not exists eap_voucher (id varchar(36) primary key, code varchar(100), name varchar(100), title varchar(200), dtoname varchar(100),
  voucherstyle int, colcount int, tflag int, isallowudi smallint, isallowudiformultitabs smallint, showfoot smallint, onrefchanged varchar(500),
  onrefclick varchar(500), onrefclicked varchar(500), onvaluechange varchar(500), dynpropertystring text);
-- the template's name under the column that 087's ExportReportSQL selects by, whoever writes the row
alter table eap_voucher add column if not exists vouchername varchar(100) generated always as (name) stored;
create table if not exists eap_vouchertab (id varchar(36) primary key, voucherid varchar(36), code varchar(100), name varchar(100), title varchar(200),
  originaltitle varchar(200), visible smallint default 1, enable smallint default 1, foottab smallint default 0, autoredeploy smallint, isallowudi smallint);
create table if not exists eap_vouchercontrols (id varchar(36) primary key, voucherid varchar(36), tabid varchar(36), labelid varchar(36),
  code varchar(100), name varchar(100), title varchar(200), originaltitle varchar(200), tabpagename varchar(100), dtoprop varchar(200),
  fieldname varchar(100), fieldtype varchar(50), controlid varchar(100), controltype varchar(50), ctlindex int, tabindex int, "top" int,
  "left" int, width int, height int, visible smallint default 1, enable smallint default 1, allownone smallint default 1, allowzero smallint default 1,
  addreadonly smallint default 0, editreadonly smallint default 0, allowuserdef smallint, recordvalue smallint, showsysfield smallint,
  maxlength int, precision int, format varchar(100), defaultvalue varchar(200), expression varchar(500), enumname varchar(100),
  refdtoname varchar(100), refdatasource varchar(200), reflinkfield varchar(100), refpage varchar(200), refshowfield varchar(100),
  refwhere varchar(500), dropdownwhere varchar(500), dropdownpanelid varchar(100), syspropvalue varchar(200), usercheck varchar(500));
create table if not exists eap_voucherwebcontrols (id varchar(36) primary key, voucherid varchar(36), tabid varchar(36), code varchar(100),
  name varchar(100), parent varchar(100));
create table if not exists eap_vouchertable (id varchar(36) primary key, voucherid varchar(36), code varchar(100), name varchar(100),
  title varchar(200), originaltitle varchar(200), dtoname varchar(100), tabletype varchar(50), parentfieldname varchar(100),
  childfieldname varchar(100), parenttable varchar(100), tabindex int, visible smallint default 1, readonly smallint default 0,
  enable smallint default 1, allowadd smallint, allowdelete smallint, allowsorting smallint, allowcopynew smallint, columnmoveable smallint,
  columnsizeable smallint, rowheadervisible smallint, statusbarvisible smallint, totalrowvisible smallint, issumdetail smallint,
  sumfrom varchar(100), emptyrowcount int, tablefixedheight varchar(50), providertype int, onrowadded varchar(500), onenterrow varchar(500),
  dynpropertystring text);
create table if not exists eap_vouchertablecolumn (id varchar(36) primary key, tableid varchar(36), voucherid varchar(36), code varchar(100),
  name varchar(100), title varchar(200), originaltitle varchar(200), dtoprop varchar(200), fieldname varchar(100), fieldtype varchar(50),
  columntype varchar(50), colindex int, width int, visible smallint default 1, readonly smallint default 0, allownull smallint default 1,
  allowzero smallint default 1, allowtotal smallint, allowsorting smallint, sortdirection int, sizeable smallint, addcopydata smallint,
  allowuserdef smallint, allowuserdelete smallint, isuserdef smallint, definelevel int, isi18nfield smallint, monetaryamountinwords smallint,
  mustshow int default 0, mustrender smallint, maxlength int, precision int, format varchar(100), expression varchar(500),
  defaultvalue varchar(200), fixedvalue varchar(200), enumname varchar(100), refpage varchar(200), refdtoname varchar(100),
  refshowfield varchar(100), reflinkfield varchar(100), refdatasource varchar(200), refwhere varchar(500), dropdownwhere varchar(500),
  dropdownstyle varchar(50), dropdownpanelid varchar(100), syspropvalue varchar(200), showsysfield smallint, usercheck varchar(500),
  userprompt varchar(500), allowcolumnpaste smallint, islinkfield smallint, sumorder varchar(50), dynpropertystring text);
create table if not exists eap_vouchertablecolumngroup (id varchar(36) primary key, tableid varchar(36), code varchar(100), name varchar(100),
  title varchar(200));

-- Print settings, e.g. the resource server (087 RSServer.GetRSURL through IBack)
create table if not exists eap_printadditionalinfo (
  code varchar(50) primary key,
  value varchar(200),
  state int default 0
);

-- Items of the user enumerations (IEnumService.GetEnumItems: 001/017 GetSysIds)
create table if not exists eap_enumitem (
  id varchar(36) primary key,
  idenum varchar(36),
  code varchar(50),
  name varchar(100)
);

-- 098 TUFO formulas (QC, QM, FS ... over the ledger): accounts, their parents (each account is its own parent too),
-- the journal, the periods, the ledger keywords, currencies, enable dates (IFunctionEnable)
create table if not exists aa_account (
  id int primary key,
  code varchar(50),
  name varchar(200),
  dcdirection varchar(36),
  isendnode smallint default 1
);
create table if not exists aa_parentaccount (
  idparent int,
  idson int
);
create table if not exists gl_journal (
  id serial primary key, code varchar(50), name varchar(200), docid int, entryid int, auxiliaryinfoid int, docno varchar(50),
  docbusinesstype int, rowno int, summary varchar(200), maker varchar(50), madedate timestamp, auditorname varchar(50),
  auditdate timestamp, supervisorname varchar(50), supervisorauditdate timestamp, cashiername varchar(50),
  cashierauditdate timestamp, bookkeepername varchar(50), postdate timestamp, istaxed smallint, seqno int,
  direction varchar(36), exchangerate numeric, price numeric, createdtime timestamp, sequencenumber int,
  ispost smallint default 0, year int, currentperiod int, ts varchar(50), updated timestamp, updatedby varchar(50),
  idclerk int, idcurrency int, idaccount int, idsettlestyle int, quantitydr numeric, idaccountingperiod int,
  quantitycr numeric, amountdr numeric, amountcr numeric, origamountdr numeric, iddoctype int, origamountcr numeric,
  periodbeginorigamountdr numeric, periodbeginorigamountcr numeric, periodbeginamountdr numeric,
  periodbeginamountcr numeric, periodbeginquantitydr numeric, periodbeginquantitycr numeric,
  isperiodbegin smallint default 0, bizno varchar(50), bizdate timestamp, billno varchar(50), billdate timestamp,
  duedate timestamp
);
-- the auxiliary-accounting columns that the cash balance functions' SQL selects (098 XJQM, XJQC)
alter table gl_journal add column if not exists idauxaccperson int, add column if not exists idauxaccinventory int,
  add column if not exists idauxaccdepartment int, add column if not exists idauxaccproject int, add column if not exists idauxacccustomer int,
  add column if not exists idauxaccsupplier int, add column if not exists idexauxacc1 int, add column if not exists idexauxacc2 int,
  add column if not exists idexauxacc3 int, add column if not exists idexauxacc4 int, add column if not exists idexauxacc5 int,
  add column if not exists idexauxacc6 int, add column if not exists idexauxacc7 int, add column if not exists idexauxacc8 int,
  add column if not exists idexauxacc9 int, add column if not exists idexauxacc10 int;
create table if not exists sm_period (
  id serial primary key,
  code varchar(20),
  currentyear int,
  currentperiod int,
  begindate timestamp,
  enddate timestamp
);
create table if not exists gl_keyword (
  id serial primary key,
  code varchar(50),
  word varchar(50),
  isused smallint default 1,
  isauxacc smallint default 0
);
create table if not exists aa_currency (
  id serial primary key,
  code varchar(20),
  name varchar(50)
);
create table if not exists sm_accinformation (
  sysid varchar(50),
  name varchar(100),
  value varchar(200)
);
-- the cash flow items of vouchers (XJLL, LXJLL)
create table if not exists gl_doc (
  id int primary key,
  idperiod int,
  voucherdate timestamp,
  ispost smallint default 0,
  isinvalidate smallint default 0
);
create table if not exists gl_cashflowinfo (
  iddocdto int,
  idcashflowitem int,
  amount numeric
);
create table if not exists aa_cashflowitem (
  id int primary key,
  code varchar(50),
  name varchar(200)
);
create table if not exists gl_cashflowperiodbegin (
  idcashflowitem int,
  periodbeginamount numeric
);

-- Pages and controls 021-045 (G2): members' card and mobile (032 MemberAccuracyQuery), users' function rights (IHoldFunctionAuthService.IsHasAuth)
alter table aa_member add column if not exists cardcode varchar(50);
alter table aa_member add column if not exists mobilephone varchar(50);
create table if not exists eap_functionauth (
  userid varchar(36),
  menucode varchar(50),
  operation varchar(50)
);
-- (021-045) vouchers made after fixed-asset vouchers (026 frm_DeleteAlert); AR/AP opening balances and partners (033 OAResult)
create table if not exists am_voucherafter (idvoucher varchar(36), vouchertype varchar(50), aftertype varchar(100), aftercode varchar(50));
create table if not exists aa_partner (id varchar(36) primary key, code varchar(50), name varchar(200));
create table if not exists arap_originalamount (id varchar(36) primary key);
create table if not exists arap_originalamount_ardetail (id varchar(36), code varchar(50), idaraporiginalamountdto varchar(36), idpartner varchar(36));
create table if not exists arap_originalamount_apdetail (id varchar(36), code varchar(50), idaraporiginalamountdto varchar(36), idpartner varchar(36));

-- 052 formula guide: the report function catalog (IReportFormula, IReportFormulaType, IReportFormulaExtend) and the reference
-- drop-down column settings (VoucherHelper.InitDropDownGridColumns); 028 report import: the template keywords (SetKeyList)
create table if not exists eap_reportformulatype (
  typeid varchar(100) primary key,
  idparent varchar(100),
  typename varchar(200),
  isendnode int default 0,
  typelevel int default 1,
  subsysid int
);
create table if not exists eap_reportformula (
  formulaid varchar(36) primary key,
  typeid varchar(100),
  formulacode varchar(50),
  formulaname varchar(50),
  formulatitle varchar(200),
  formulaformat varchar(1000),
  formuladescription varchar(1000),
  formulahelp varchar(1000),
  example varchar(1000),
  ishasreference smallint default 0,
  referenceurl varchar(500),
  showindex int default 0
);
create table if not exists eap_reportformulaextend (
  subsysid int,
  extendtype int,
  pointid varchar(100)
);
create table if not exists eap_dropdowncolumnset (
  refkey varchar(100) primary key,
  columns varchar(1000),
  matchmode varchar(10),
  sortfield varchar(100)
);
create table if not exists eap_reportkeywords (
  templateid varchar(36),
  keyname varchar(50),
  keyvalue varchar(200)
);
-- (021-045) enumeration items chosen for an inventory's free item (025 FreeitemsEnum, IInventoryService)
create table if not exists aa_freeitemsavailable (idinventory varchar(36), enumname varchar(100), idenumitem varchar(36));

-- Metadata IDE 059/068/088 (G5): entity definitions and their tables, menus, column-set solutions, enumerations
create table if not exists eap_dto (
  id varchar(36) primary key,
  name varchar(100),
  title varchar(100),
  tablename varchar(100),
  classname varchar(200),
  idpackage varchar(36),
  tflag int
);
create table if not exists eap_dtoproperty (
  id varchar(36) primary key,
  iddto varchar(36),
  name varchar(100),
  title varchar(100),
  type varchar(50),
  fieldname varchar(100),
  fieldlength int,
  definelevel int,
  "notnull" smallint,
  sortno int,
  idtodto varchar(36)
);
create table if not exists eap_designtable (id varchar(36) primary key, tablename varchar(100), flag int);
create table if not exists eap_designdtolog (
  id varchar(36) primary key,
  iddto varchar(36),
  dtoname varchar(100),
  tablename varchar(100),
  sqltext text,
  createtime timestamp
);
create table if not exists eap_enum (id varchar(36) primary key, name varchar(100));
alter table eap_menu add column if not exists id varchar(36);
alter table eap_menu add column if not exists grade int;
alter table eap_menu add column if not exists inid varchar(500);
alter table eap_menu add column if not exists "order" int;
create table if not exists eap_columnsetsolution (
  id varchar(36) primary key,
  name varchar(100),
  title varchar(100),
  dtoname varchar(100),
  tflag int
);
create table if not exists eap_columnset (
  id varchar(36) primary key,
  solutionid varchar(36),
  colpos int,
  field varchar(200),
  caption varchar(100),
  fieldtype varchar(50),
  display smallint,
  issystem smallint,
  width int
);

-- Pages 046-082 (G3): user-enumeration items added on 078 RefFreeEnumItemEdit, free items' name lengths, users' mobile numbers (048)
alter table eap_enumitem add column if not exists position int default 0;
alter table eap_enumitem add column if not exists isextend int default 0;
alter table eap_enumitem add column if not exists isdelete int default 0;
alter table eap_enum add column if not exists title varchar(100);
alter table eap_enum add column if not exists isfreevalue int default 0;
create table if not exists eap_freeitem (name varchar(100) primary key, maxlength int);
alter table eap_user add column if not exists mobile varchar(20);
-- 093/094 sales reports: the tables and columns the jobs' SQL reads (input/output VAT report, sales-order trace).
create table if not exists aa_inventory (id varchar(36) primary key);
alter table aa_inventory add column if not exists code varchar(50);
alter table aa_inventory add column if not exists name varchar(200);
alter table aa_inventory add column if not exists specification varchar(200);
alter table aa_inventory add column if not exists idunit varchar(36);
alter table aa_inventory add column if not exists idunitbysale varchar(36);
alter table aa_inventory add column if not exists islaborcost int default 0;
create table if not exists aa_inventoryunitprice (idinventory varchar(36), idunit varchar(36), rateofexchange numeric(28,8), changerate numeric(28,8));
create table if not exists aa_unit (id varchar(36) primary key, name varchar(100));
create table if not exists aa_marketingorgan (id varchar(36) primary key, code varchar(50), name varchar(200), idparent varchar(36));
alter table aa_partner add column if not exists customertype varchar(36);
create table if not exists sm_vouchertype (id varchar(36) primary key, name varchar(100), menucode varchar(20), isneedaudit int);
create table if not exists eap_fieldauth (userid varchar(36), businesscode varchar(50), fieldcode varchar(100));
create table if not exists sa_saleinvoice (id varchar(36) primary key, code varchar(50), voucherdate timestamp, idcustomer varchar(36), idmarketingorgan varchar(36), voucherstate varchar(36));
create table if not exists sa_saleinvoice_b (id varchar(36) primary key, idsaleinvoicedto varchar(36), idinventory varchar(36), basequantity numeric(28,8), taxamount numeric(28,8), batch varchar(50),
  freeitem0 varchar(100), freeitem1 varchar(100), freeitem2 varchar(100), freeitem3 varchar(100), freeitem4 varchar(100), freeitem5 varchar(100), freeitem6 varchar(100), freeitem7 varchar(100), freeitem8 varchar(100), freeitem9 varchar(100));
create table if not exists pu_purchaseinvoice (id varchar(36) primary key, code varchar(50), voucherdate timestamp, idpartner varchar(36), idmarketingorgan varchar(36), voucherstate varchar(36));
create table if not exists pu_purchaseinvoice_b (id varchar(36) primary key, idpurchaseinvoicedto varchar(36), idinventory varchar(36), basequantity numeric(28,8), taxamount numeric(28,8), batch varchar(50),
  freeitem0 varchar(100), freeitem1 varchar(100), freeitem2 varchar(100), freeitem3 varchar(100), freeitem4 varchar(100), freeitem5 varchar(100), freeitem6 varchar(100), freeitem7 varchar(100), freeitem8 varchar(100), freeitem9 varchar(100));
create table if not exists sa_saleorder (id varchar(36) primary key, code varchar(50), voucherdate timestamp, idcustomer varchar(36), idmarketingorgan varchar(36), voucherstate varchar(36));
create table if not exists sa_saleorder_b (id varchar(36) primary key, idsaleorderdto varchar(36), idinventory varchar(36));
create table if not exists pu_purchaseorder (id varchar(36) primary key, code varchar(50), voucherdate timestamp, idpartner varchar(36), idmarketingorgan varchar(36), voucherstate varchar(36));
create table if not exists pu_purchaseorder_b (id varchar(36) primary key, idpurchaseorderdto varchar(36), idinventory varchar(36), idbaseunit varchar(36), basequantity numeric(28,8), origtaxamount numeric(28,8), saleorderdetailid varchar(36));
create table if not exists pu_purchaseorder_trace (idpurchaseorderdetaildto varchar(36), sourcevoucherdetailid varchar(36));
create table if not exists pu_purchaseorder_sourcerelation (idpurchaseorderdetaildto varchar(36), sourcevoucherdetailid varchar(36));
create table if not exists eap_searchinfo_ext (
  id varchar(36) primary key,
  name varchar(100),
  code varchar(100),
  title varchar(100),
  searchtype int,
  tflag int
);
create table if not exists eap_searchitem_ext (
  id varchar(36) primary key,
  searchid varchar(36),
  fieldname varchar(200),
  fieldtitle varchar(100),
  ordernum int
);
create table if not exists eap_searchitemctrlinfo_ext (id varchar(36) primary key, itemid varchar(36), idsearchinfo varchar(36), status1 int);
create table if not exists eap_searchplaninfo_ext (id varchar(36) primary key, searchid varchar(36), planname varchar(100), searchstyle int);
create table if not exists eap_searchplanitem_ext (id varchar(36) primary key, planid varchar(36), searchitemid varchar(36), ordernum int);

-- Pages 003-020 (Pages1): the member's card (011 ChangeCard)
alter table aa_member add column if not exists cardcode varchar(50);
-- 092/096/097 stock and purchase reports: the tables and columns the reports' SQL reads (purchase-invoice execution with
-- its payments, opening stock).
alter table pu_purchaseinvoice_b add column if not exists origtaxamount numeric(28,8);
create table if not exists aa_marketingorgan_ext (id varchar(36) primary key);
create table if not exists arap_receivepayment (id varchar(36) primary key, code varchar(50), voucherstate varchar(36));
create table if not exists arap_receivepayment_b (id varchar(36) primary key, idarapreceivepaymentdto varchar(36), voucherdetailid varchar(36));
create table if not exists arap_detail (id varchar(36) primary key, voucherdetailid varchar(36), origcashamount numeric(28,8),
  origsettleamount numeric(28,8), cashamount numeric(28,8), settleamount numeric(28,8), auditflag int);
create table if not exists st_rdrecord (id varchar(36) primary key, code varchar(50), idvouchertype varchar(36), voucherstate varchar(36));
create table if not exists st_rdrecord_b (id varchar(36) primary key, idrdrecorddto varchar(36), idinventory varchar(36),
  idbaseunit varchar(36), idsubunit varchar(36), basequantity numeric(28,8));
create table if not exists eap_package (
  id varchar(36) primary key,
  name varchar(100),
  title varchar(100),
  ns varchar(100),
  idparent varchar(36),
  inid varchar(500),
  isendnode smallint,
  tflag int
);
create table if not exists eap_viewset (
  id varchar(36) primary key,
  idmenu varchar(36),
  subsystemcode varchar(36),
  title varchar(100),
  tflag int
);
create table if not exists eap_refset (
  id varchar(36) primary key,
  datasourcekey varchar(200),
  datasourcename varchar(200),
  datasourcecode varchar(100),
  solutionid varchar(36),
  categorydataid varchar(36),
  returnfieldnames varchar(200),
  displaytype int,
  basearchiveurl varchar(500),
  tflag int
);
create table if not exists eap_busoperationmain (
  id varchar(36) primary key,
  code varchar(100),
  name varchar(100),
  idmenu varchar(36),
  viewtype varchar(36),
  tflag int
);
create table if not exists eap_busoperation (
  id varchar(36) primary key,
  idbusoperationmain varchar(36),
  code varchar(100),
  name varchar(100),
  parentid varchar(36),
  sourcekey varchar(100),
  tflag int
);
-- (021-045) print template directories and templates (031 LeftDesign, 037 PrintDesign: IPrintService)
create table if not exists eap_printdir (id varchar(36) primary key, name varchar(100), title varchar(100), menucode varchar(50), modulename varchar(50));
create table if not exists eap_printtemplate (id varchar(36) primary key, vouchername varchar(100), title varchar(200), isdefault int default 0, isbackup int default 0,
  isselect int default 1, templatetype int default 0, ts varchar(30));
create table if not exists eap_printdesignfield (vouchername varchar(100), fieldname varchar(100), mustshow int);
-- (021-045) roles and their users (022 First: IGroupService, IUserService.ConstructUserMenu), users stopped, account masters, workflow tasks
create table if not exists eap_group (id varchar(36) primary key, name varchar(100));
-- (053) a role of the head office: its users belong to the head office, the other roles' users to a branch
alter table eap_group add column if not exists isheadquarters int default 0;
create table if not exists eap_usergroup (userid varchar(36), groupid varchar(36));
alter table eap_user add column if not exists isstop int default 0;
alter table eap_user add column if not exists memo varchar(50), add column if not exists esnaccount varchar(100);
alter table eap_account add column if not exists masterid varchar(36);
create table if not exists eap_wftask (id varchar(36) primary key, userid varchar(36), handled int default 0);
-- (021-045) account sets' state and version (035 CarryForward), backup settings and backups (035, 045: IBack), closed periods
alter table eap_account add column if not exists state varchar(10);
alter table eap_account add column if not exists versionno varchar(50);
-- (035 CarryForward) the account set a carry-forward made an account set from (IPeroidCarryForward; cancelling drops it)
alter table eap_account add column if not exists carryfrom varchar(36);
create table if not exists eap_backupconfig (islocal boolean, databaseserver varchar(100));
create table if not exists eap_backup (dsname varchar(100), backdate timestamp, accname varchar(200), backname varchar(200), backpath varchar(500), remark varchar(200));
alter table sm_period add column if not exists bizclosed int default 0;
alter table sm_period add column if not exists finclosed int default 0;
-- (G3) approval-workflow schemes and tasks of a document type (056 wfmanage)
create table if not exists eap_wfsolution (bizcode varchar(50) primary key, xml text);
alter table eap_wftask add column if not exists bizcode varchar(50);
-- (Pages1) inventory barcodes and partners' inventory codes (015 ConfirmPromotionPresent)
create table if not exists aa_invbarcode (id varchar(36) primary key, barcode varchar(100), idinventorydto varchar(36), idunit varchar(36));
create table if not exists aa_inventorymuticode (id varchar(36) primary key, idpartner varchar(36), idinventory varchar(36), idunit varchar(36), code varchar(50), name varchar(200));
-- (G3) the keywords form reports are looked up by (079 SearchCreate_Step2, 046 search: IKeyWords.GetAllKeyWords)
create table if not exists eap_keyworddef (id int primary key, keyname varchar(50), keytext varchar(100));
-- (021-045) formula categories shown in the formula wizard (023 FormulaGuide)
alter table eap_reportformulatype add column if not exists isvisible int default 1;
-- (Pages1) the report-type tree of the form reports (IReportType stand-in; 018, 043, 046)
create table if not exists eap_reporttype (id varchar(36) primary key, idparent varchar(36), name varchar(200), issystem int default 0, subsysid int default 0);
-- (G3) the voucher a voucher type belongs to (064 SMSTemplate: IVoucherTypeService.FindById)
alter table sm_vouchertype add column if not exists vouchername varchar(100);
-- (G3) the system print parameters of voucher (kind 'voucher') and report (kind 'report') templates (049 SetDataSource:
-- PrintHelper.SysParameters / ReportSysParameters); fields of other vouchers a voucher's template can print (GetPrintOtherVouchers)
create table if not exists eap_printsysparameter (kind varchar(10), sortno int, name varchar(100), title varchar(100));
create table if not exists eap_printotherfield (vouchername varchar(100), name varchar(100), visible int default 1, detailname varchar(100),
  isdetailfield int default 0, sourcefieldattr varchar(100), sourcefieldname varchar(100), sourcefieldtitle varchar(100));
-- (G3 047/053/054/055) message channel settings of the account (055 vouchermanualsendrule: IMessageCenterService.GetSettings/
-- CheckSettings: kind is SMSettings or EmailSettings); the voucher type's code (IVoucherTypeService.FindList " code='...'")
create table if not exists eap_messagesettings (kind varchar(50) primary key, servicetype int);
alter table sm_vouchertype add column if not exists code varchar(50);
-- (G1 018 / G2 043 form reports) the keyword values of each report (id: the report's id; IKeyWords.GetAllReportKeyValue), and the
-- client scripts subsystems hook into the form-report pages (FormReportControlerBase.GetExtendScript)
create table if not exists eap_reportkeywordsdata (id varchar(36), keyname varchar(50), keyvalue varchar(200));
create table if not exists eap_reportclientextend (subsysid int, pageid varchar(100), extendtype int, scripturl varchar(200));
create table if not exists eap_reportserviceextend (extendtype int, filename varchar(200));
-- (054 VersionUpgrade) the default backup folder of the backup settings (IAccount.GetDefaultBackUpPath)
alter table eap_backupconfig add column if not exists backuppath varchar(500);
-- (082 retail member and store archives) the documents a member's card links to, found by their code (GetVoucherID)
create table if not exists re_retail (id varchar(36) primary key, code varchar(50));
create table if not exists sa_saledelivery (id varchar(36) primary key, code varchar(50));
create table if not exists me_memberstorage (id varchar(36) primary key, code varchar(50));
create table if not exists me_integralforstorage (id varchar(36) primary key, code varchar(50));
create table if not exists me_integralforgift (id varchar(36) primary key, code varchar(50));
-- (053 UserCard) the head-office flag of a marketing organisation (IMarketingOrganService.FindList "IsHeaderQuaters = 1")
alter table aa_marketingorgan add column if not exists isheaderquaters int default 0;
-- (082) member levels and their stored-value and points-to-stored-value rules (MemberTypeEdit.StorageCheck, CheckMemberTypeHasMember)
create table if not exists aa_dr_membertype (id varchar(36) primary key, code varchar(50), name varchar(200), issystem int default 0);
alter table aa_member add column if not exists idmembertype varchar(36);
create table if not exists aa_dr_membertype_storagerule (id varchar(36) primary key, idmembertypedto varchar(36), fullamount numeric(28,8),
  effectivedate timestamp, expirationdate timestamp, storagetype varchar(36));
create table if not exists aa_dr_membertype_integralforstoragerule (id varchar(36) primary key, idmembertypedto varchar(36), fullintegral numeric(28,8),
  effectivedate timestamp, expirationdate timestamp);
-- (053 UserCard) the buttons of a menu at a position (IOperationService.GetButtons / GetOperation)
create table if not exists eap_menuoperation (menucode varchar(50), position int, id varchar(36) primary key, parentid varchar(36),
  operationname varchar(50), title varchar(100), visibility int default 1, sortno int);
-- search plans by name and id as the IDE's query-scheme and plan cards write them (the runtime search service):
-- the items' fields and editors, the plans' owners and values, a plan kept under a search that has no scheme, and each
-- user's current plan of a search
alter table eap_searchitem_ext add column if not exists controltype varchar(50);
alter table eap_searchitem_ext add column if not exists isbetween smallint default 0;
alter table eap_searchitem_ext add column if not exists issystem smallint default 0;
alter table eap_searchitem_ext add column if not exists canfiltersearch smallint default 1;
alter table eap_searchitem_ext add column if not exists columnname varchar(200);
alter table eap_searchitem_ext add column if not exists status1 int default 0;
alter table eap_searchitemctrlinfo_ext add column if not exists controltype varchar(50);
alter table eap_searchitemctrlinfo_ext add column if not exists enumname varchar(100);
alter table eap_searchitemctrlinfo_ext add column if not exists refdatasource varchar(200);
alter table eap_searchitemctrlinfo_ext add column if not exists refwhere varchar(1000);
alter table eap_searchitemctrlinfo_ext add column if not exists valuetype varchar(50);
alter table eap_searchitemctrlinfo_ext add column if not exists dtoname varchar(100);
alter table eap_searchplaninfo_ext add column if not exists searchname varchar(100);
alter table eap_searchplaninfo_ext add column if not exists userid varchar(36);
alter table eap_searchplaninfo_ext add column if not exists isdefault smallint default 0;
alter table eap_searchplaninfo_ext add column if not exists issystem smallint default 0;
alter table eap_searchplaninfo_ext add column if not exists ispublicplan smallint default 0;
alter table eap_searchplanitem_ext add column if not exists fieldname varchar(200);
alter table eap_searchplanitem_ext add column if not exists beginvalue varchar(500);
alter table eap_searchplanitem_ext add column if not exists endvalue varchar(500);
alter table eap_searchplanitem_ext add column if not exists begintext varchar(500);
alter table eap_searchplanitem_ext add column if not exists endtext varchar(500);
alter table eap_searchplanitem_ext add column if not exists selected smallint default 0;
create table if not exists eap_searchcurrentplan (searchname varchar(100), userid varchar(36), planid varchar(36));
-- (005 advance write-off) the AR/AP ledger rows the write-off reads: partner, date, organisation, side, advance or not, amount
alter table arap_detail add column if not exists idpartner varchar(36);
alter table arap_detail add column if not exists voucherdate timestamp;
alter table arap_detail add column if not exists idmarketingorgan varchar(36);
alter table arap_detail add column if not exists isarflag int;
alter table arap_detail add column if not exists isadvance int default 0;
alter table arap_detail add column if not exists origamount numeric(28,8);
-- (059/068/088/089 metadata IDE) entity relations, privilege trees and their rights, view modules with their parameters,
-- view-set items, the package's project path, report metadata (templates and their fields, solutions, columns, carried
-- items, users' carried items, related entities), metadata registration solutions and report group items: the columns of
-- their DTOs and of the SQL that reads them
create table if not exists eap_dtorelation (id varchar(36) primary key, idfromdto varchar(36), idtodto varchar(36), relationtype int,
  idproperty varchar(36), idfromproperty varchar(36), idtoproperty varchar(36), dependency smallint);
create table if not exists eap_menutree (id varchar(36) primary key, code varchar(100), name varchar(100), title varchar(100),
  parentid varchar(36), showindex int, tflag int);
create table if not exists eap_menutreerelation (id varchar(36) primary key, code varchar(100), name varchar(100), ideap_menutree varchar(36),
  treeid varchar(36), menucode varchar(50), tflag int);
alter table eap_functionauth add column if not exists id varchar(36);
alter table eap_functionauth add column if not exists name varchar(100);
alter table eap_functionauth add column if not exists title varchar(100);
alter table eap_functionauth add column if not exists functionauthtype varchar(36);
alter table eap_functionauth add column if not exists ideap_menutreerelation varchar(36);
alter table eap_fieldauth add column if not exists id varchar(36);
alter table eap_fieldauth add column if not exists name varchar(100);
alter table eap_fieldauth add column if not exists title varchar(100);
alter table eap_fieldauth add column if not exists menucode varchar(50);
alter table eap_fieldauth add column if not exists fieldauthtype varchar(36);
alter table eap_fieldauth add column if not exists ideap_menutreerelation varchar(36);
create table if not exists eap_viewmodule (id varchar(36) primary key, code varchar(100), name varchar(100), idpackage varchar(36), tflag int);
create table if not exists eap_viewparameter (id varchar(36) primary key, parentid varchar(36), code varchar(100), name varchar(100),
  parametercode varchar(36));
create table if not exists eap_viewsetitem (id varchar(36) primary key, idviewset varchar(36), code varchar(100), name varchar(100),
  parametercode varchar(36), parametervalue varchar(500), memo varchar(500));
alter table eap_viewset add column if not exists idviewmodule varchar(36);
alter table eap_viewset add column if not exists iddtopackage varchar(36);
alter table eap_viewset add column if not exists name varchar(100);
alter table eap_viewset add column if not exists code varchar(100);
alter table eap_viewset add column if not exists viewcontroller varchar(500);
alter table eap_viewset add column if not exists viewurl varchar(500);
alter table eap_package add column if not exists vsproj varchar(500);
create table if not exists eap_reporttemplate (id varchar(36) primary key, code varchar(100), name varchar(100), title varchar(200),
  reporttype smallint, idmenu varchar(36), menucode varchar(50), mainentity varchar(100), tflag int);
create table if not exists eap_reportfield (id varchar(36) primary key, ideap_reporttemplate varchar(36), code varchar(100), name varchar(100),
  aliasname varchar(100), selectfieldname varchar(500), wherefieldname varchar(500), iscolumn smallint, isbundlefield smallint,
  staticgroup smallint, dtoprop varchar(200), refdtoprop varchar(200));
create table if not exists eap_reportsolution (id varchar(36) primary key, code varchar(100), name varchar(100), ideap_reporttemplate varchar(36),
  reporttitle varchar(200), originalreporttitle varchar(200), searchname varchar(100), ideap_search varchar(36), ispublic smallint default 1,
  isdefault smallint default 1, tflag int);
create table if not exists eap_reporttablecol (id varchar(36) primary key, ideap_reportsolution varchar(36), code varchar(100), name varchar(100),
  fieldname varchar(100), selectfieldname varchar(500), bundlefield varchar(100), isbundle smallint, title varchar(200),
  originaltitle varchar(200), candisplay smallint default 1, display smallint default 1, mustdisplay smallint, fixedheader smallint,
  isheader smallint, format varchar(100), outputvalue varchar(500), groupoutputvalue varchar(500), footoutputvalue varchar(500),
  style varchar(200), datatype int, cansum int, totalsum smallint, usersort smallint, sqlsort int, width int, showindex int,
  idparent varchar(36), hidezerovalue smallint, isshowchart smallint, dtoprop varchar(200), refdtoprop varchar(200), tflag int);
create table if not exists eap_reportfilteritem (id varchar(36) primary key, ideap_reportsolution varchar(36), code varchar(100), name varchar(100),
  fieldname varchar(100), displayname varchar(200), display smallint, mustdisplay smallint, issystem smallint, itemtype int,
  searchname varchar(100));
create table if not exists eap_reportmatrixitem (id varchar(36) primary key, ideap_reportsolution varchar(36), code varchar(100), name varchar(100),
  fieldname varchar(100), displayname varchar(200), display smallint, mustdisplay smallint, issystem smallint, itemtype int,
  searchname varchar(100), showindex int);
create table if not exists eap_reportcarrieditem (id varchar(36) primary key, ideap_reportsolution varchar(36), code varchar(100), name varchar(100),
  reportname varchar(100), columnname varchar(100), itemkey varchar(100), itemtype int, displayname varchar(200), displayvalue varchar(500),
  showedname varchar(200), showedvalue varchar(500), display smallint, mustdisplay smallint, issystem smallint, position int, showindex int,
  filteritemid varchar(36));
create table if not exists eap_reportusercarrieditem (id varchar(36) primary key, carrieditemid varchar(36), solutionid varchar(36),
  code varchar(100), name varchar(100), displayname varchar(200), displayvalue varchar(500), display smallint, namealign int, showindex int);
create table if not exists eap_reportrelationentity (id varchar(36) primary key, ideap_reporttemplate varchar(36), code varchar(100),
  name varchar(100), reportname varchar(100), dtoname varchar(100), entityname varchar(100), entitytype varchar(36), ismainentity smallint,
  relationentity varchar(100), jointype varchar(50), joinwhere varchar(1000), unionsection int);
create table if not exists eap_exportmdsolution (id varchar(36) primary key, code varchar(100), name varchar(100), tflag int);
create table if not exists eap_exportmdsolutionitem (id varchar(36) primary key, idexportmdsolutiondto varchar(36), code varchar(100),
  name varchar(100), itemname varchar(100));
create table if not exists eap_searchplanitemgroupinfo_ext (id varchar(36) primary key, planid varchar(36), ideap_reportsolution varchar(36),
  code varchar(100), name varchar(100), columnname varchar(100), fieldname varchar(100), grouptitle varchar(200), dtoprop varchar(200),
  refdtoprop varchar(200), cancolumngroup smallint, canrowgroup smallint, columngroup smallint, rowgroup smallint, isfixed smallint,
  begingrouplevel int, endgrouplevel int, datefieldgrpstyle int, datefieldgrpstyletext varchar(100), grpfieldtype int, isgroup smallint,
  ishorizontal smallint, ishorizontallayout smallint, ismutilevelgroup smallint, isstaticgroup smallint, issum smallint, issystem smallint);
alter table eap_reporttemplate add column if not exists reportsql text;
-- (088 the wizard's new archives and vouchers) the voucher type of a new function with its numbering rule, the voucher's place in
-- the voucher design tree and the voucher tree, its print-count setting and its reference to user-defined items
alter table sm_vouchertype add column if not exists modulename varchar(50);
alter table sm_vouchertype add column if not exists auditmodule varchar(50);
alter table sm_vouchertype add column if not exists isautofillbreakpoint smallint;
alter table sm_vouchertype add column if not exists iseditable smallint;
alter table sm_vouchertype add column if not exists prefixion1 varchar(20);
alter table sm_vouchertype add column if not exists prefixion1length int;
alter table sm_vouchertype add column if not exists prefixion1content varchar(100);
alter table sm_vouchertype add column if not exists iscreatorderbyprefixion1 smallint;
alter table sm_vouchertype add column if not exists prefixion2 varchar(20);
alter table sm_vouchertype add column if not exists prefixion2content varchar(100);
alter table sm_vouchertype add column if not exists prefixion2length int;
alter table sm_vouchertype add column if not exists iscreatorderbyprefixion2 smallint;
alter table sm_vouchertype add column if not exists prefixion3 varchar(20);
alter table sm_vouchertype add column if not exists prefixion3content varchar(100);
alter table sm_vouchertype add column if not exists prefixion3length int;
alter table sm_vouchertype add column if not exists iscreatorderbyprefixion3 smallint;
alter table sm_vouchertype add column if not exists separator varchar(10);
alter table sm_vouchertype add column if not exists serialnolength int;
alter table sm_vouchertype add column if not exists startordenalnumber decimal(28,0);
alter table sm_vouchertype add column if not exists disabled smallint;
alter table sm_vouchertype add column if not exists issystem smallint;
alter table sm_vouchertype add column if not exists iscodingvisible smallint;
alter table sm_vouchertype add column if not exists isaudingvisible smallint;
alter table sm_vouchertype add column if not exists vouchertypealias varchar(100);
alter table sm_vouchertype add column if not exists isautocreate smallint;
alter table sm_vouchertype add column if not exists displayorder int;
alter table sm_vouchertype add column if not exists dtoname varchar(100);
alter table sm_vouchertype add column if not exists datatype varchar(50);
alter table sm_vouchertype add column if not exists ismessagecentervisible smallint;
alter table sm_vouchertype add column if not exists isvouchersearchvisible smallint;
alter table sm_vouchertype add column if not exists prefixion1intercepttype int;
alter table sm_vouchertype add column if not exists prefixion2intercepttype int;
alter table sm_vouchertype add column if not exists prefixion3intercepttype int;
alter table sm_vouchertype add column if not exists isneedworkflow smallint;
alter table sm_vouchertype add column if not exists codemanner int;
alter table sm_vouchertype add column if not exists isprefix1readonly int;
alter table sm_vouchertype add column if not exists syspropfields varchar(500);
alter table sm_vouchertype add column if not exists isauditprint smallint;
create table if not exists sm_codingrulerelationwithprefixion (id varchar(36) primary key, code varchar(100), name varchar(200), idvouchertype varchar(36),
  idcodingprefixion varchar(36), ddlorder varchar(10), issystem varchar(10), updatedby varchar(50));
create table if not exists eap_voucherdesigntree (id varchar(36) primary key, voucherinfoid varchar(36), moduleid varchar(36), indexorder int, issystem smallint);
create table if not exists eap_vouchermodule (id varchar(36) primary key, code varchar(50), name varchar(100));
create table if not exists eap_vouchertree (id varchar(36) primary key, parentid varchar(36), name varchar(100), title varchar(200), voucherid varchar(36),
  tableid varchar(36));
create table if not exists eap_printcountset (id varchar(36) primary key, voucherinfoid varchar(36), iscontrol varchar(10), issystem varchar(10),
  description varchar(200), orderindex int, printoccasion varchar(36));
create table if not exists eap_userdefineitemrefset (id varchar(36) primary key, title varchar(200), aadtoname varchar(100), voucherid varchar(36),
  edittableid varchar(36), visible int, orderindex int, expressionname varchar(100));
-- (088) the properties that join an entity to another (DTO, DTOCollection): the keys on either side and the kind of relation
alter table eap_dtoproperty add column if not exists fromproperty varchar(100);
alter table eap_dtoproperty add column if not exists toproperty varchar(100);
alter table eap_dtoproperty add column if not exists relationtype varchar(50);
alter table eap_dtoproperty add column if not exists uniquely smallint;
alter table eap_dtoproperty add column if not exists supportmutilanguage smallint;
alter table eap_dtoproperty add column if not exists typeemu varchar(36);
alter table eap_dtoproperty add column if not exists definelevelemu varchar(36);
-- (088 DTODictService) the kind of a relation and its dependency flag are SQL Server tinyints, read as bytes: a domain that the
-- data stand-in reads so
do $$ begin create domain tinyint as smallint; exception when duplicate_object then null; end $$;
alter table eap_dtorelation alter column relationtype type tinyint;
alter table eap_dtorelation alter column dependency type tinyint;
alter table eap_dtoproperty add column if not exists idenum varchar(36);
-- the form-report store (ITemplateInterface, IReportInterface, IReportFormulaValue stand-ins): templates (basic, sheets,
-- Cell file, cell formulas, check formulas; isdeleted: deleted and restorable), reports made from them (basic, sheets' data, Cell
-- file, computed formula values). Keyword names compare as SQL Server's collation does (018 GetQuery: KeyName='keyyear').
create table if not exists eap_reporttemplatebasic (templateid varchar(36) primary key, subsysid varchar(20), templatename varchar(200),
  typeid varchar(36), templateflag int default 0, insubsys int default 0, copyfrom varchar(36), createtime timestamp, creator varchar(50),
  updatedate timestamp, updater varchar(50), updateid varchar(36), code varchar(50), menucode varchar(50) default '', isdeleted int default 0);
create table if not exists eap_reporttemplatemodel (templateid varchar(36), sheet int, sheetname varchar(100), rows int, cols int,
  templatestyle text, updateid varchar(36));
create table if not exists eap_reporttemplateformat (templateid varchar(36), templatedata bytea, updateid varchar(36));
create table if not exists eap_reporttemplateformulas (templateid varchar(36), sheet int, sheetname varchar(100), formulatext text,
  updateid varchar(36), updateflag int default 0);
create table if not exists eap_reportformulacheck (templateid varchar(36), formulas varchar(1000), errdescript varchar(500));
create table if not exists eap_reportbasic (reportid varchar(36) primary key, reportname varchar(200), templateid varchar(36),
  typeid varchar(36), subsysid varchar(20), reportflag int default 0, createdate timestamp, createor varchar(50), updatedate timestamp,
  updater varchar(50), updateid varchar(36), memo varchar(500), reportcode varchar(50));
create table if not exists eap_reportdata (reportid varchar(36), templateid varchar(36), reportdata text, templatechanged int default 0,
  rows int, cols int, updateid varchar(36), sheet int default 0, sheetname varchar(100));
create table if not exists eap_reportformat (reportid varchar(36), formatdata bytea, updateid varchar(36));
create table if not exists eap_reportformulavalue (reportid varchar(36), templateid varchar(36), sheet int, formulavaluexml text);
create collation if not exists ufidat_ci (provider = icu, locale = 'und-u-ks-level2', deterministic = false);
alter table eap_reportkeywordsdata alter column keyname type varchar(50) collate ufidat_ci;
-- (082 / 001 retail: IMember, IStore, IMemberBatchAdd, POS sync) a member card's state, balances and written-card flag, its birth
-- date (text yyyy-MM-dd, as the member list's age and birthday search reads it), its store and the voucher it was made from; the card-state log; the member voucher type's code rule; the database's balance encryption function
-- (balances are kept as text here)
alter table aa_member add column if not exists memberstate varchar(36);
alter table aa_member add column if not exists balancestorage varchar(100);
alter table aa_member add column if not exists balanceinteforstorage numeric(28,8);
alter table aa_member add column if not exists iswritedcard int default 0;
alter table aa_member add column if not exists effectivedate timestamp;
alter table aa_member add column if not exists expirationdate timestamp;
alter table aa_member add column if not exists birthdate varchar(30);
alter table aa_member add column if not exists idstore varchar(36);
alter table aa_member add column if not exists sourcevoucherid varchar(36);
alter table aa_member add column if not exists sourcevouchertype varchar(36);
alter table aa_member add column if not exists isfromes int default 0;
create table if not exists aa_dr_membercardlog (id varchar(36) primary key, idmember varchar(36), action varchar(50), memberstate varchar(36),
  incomeitem varchar(36), balancestorage varchar(100), logtime timestamp);
alter table sm_vouchertype add column if not exists isautoencoding int default 0;
alter table sm_vouchertype add column if not exists iseditable int default 1;
alter table sm_vouchertype add column if not exists serialnolength int default 4;
create or replace function dr_fn_storageencrypt(value varchar, decrypt int) returns varchar as $$ select value $$ language sql immutable;
-- (053 UserCard, 082) the user's marketing organisation (a user made with none is of the head office, where the user card puts him),
-- the persons a user is made for (IPersonService), and the organisations above each organisation, itself included
-- (AA_ParentMarketingOrgan: StoreList's tree filter)
alter table eap_user add column if not exists idmarketingorgan varchar(36), alter column idmarketingorgan set default '4AD74463-E871-4DC1-BEB0-6E6EAA0A6386';
create table if not exists aa_person (id varchar(36) primary key, code varchar(50), name varchar(200));
alter table aa_marketingorgan add column if not exists disabled int default 0;
alter table aa_marketingorgan add column if not exists isendnode int default 1;
create or replace view aa_parentmarketingorgan as with recursive up(idson, idparent) as
  (select id, id from aa_marketingorgan union all select up.idson, m.idparent from up join aa_marketingorgan m on m.id = up.idparent where m.idparent is not null)
  select idparent, idson from up;
-- (082 stores, bank accounts and member batches; 009 barcode schemes) stores and the rows of their details that the store list joins,
-- settle styles, warehouses and bank accounts of a store's card, a marketing organisation's partner, batches of new members, and
-- barcode schemes with their fields and the scheme of an inventory
create table if not exists aa_dr_store (id varchar(36) primary key, code varchar(50), name varchar(200), storetype varchar(36), idcustomer varchar(36),
  idmarketingorgan varchar(36), disabled int default 0, ts varchar(30));
-- the store's distribution way (an enumeration item's id, as its type), which the store list's search names
alter table aa_dr_store add column if not exists branchdistributionway varchar(36);
create table if not exists aa_dr_store_pos (id varchar(36) primary key, idstoredto varchar(36), code varchar(50), name varchar(200));
create table if not exists aa_dr_store_settlestyle (id varchar(36) primary key, idstoredto varchar(36), idsettlestyle varchar(36), idbankaccount varchar(36));
create table if not exists aa_dr_store_cashshield (id varchar(36) primary key, idstoredto varchar(36));
create table if not exists aa_dr_store_shift (id varchar(36) primary key, idstoredto varchar(36), shiftname varchar(36));
create table if not exists aa_settlestyle (id varchar(36) primary key, code varchar(50), name varchar(200));
create table if not exists aa_warehouse (id varchar(36) primary key, code varchar(50), name varchar(200), hasposition int default 0);
create table if not exists aa_bankaccount (id varchar(36) primary key, code varchar(50), name varchar(200), idcurrency int, idmarketingorgan varchar(36),
  disabled int default 0, virtualpay int default 0);
alter table aa_marketingorgan add column if not exists idpartner varchar(36);
create table if not exists aa_dr_memberbatchadd (id varchar(36) primary key, idmembertype varchar(36), idstore varchar(36), quantity int,
  password varchar(100), effectivedate timestamp, expirationdate timestamp);
create table if not exists aa_invbarcodesolution (id varchar(36) primary key, code varchar(50), name varchar(200), barcodetype varchar(36));
create table if not exists aa_invbarcodesolutionitem (id varchar(36) primary key, idsolution varchar(36), name varchar(100), title varchar(100),
  length int, sequence int);
alter table aa_inventory add column if not exists idinvbarcodesolution varchar(36);
-- (001 POSSyncService) what the terminals keep and send: retail document lines, templates, on-hand quantities, members' points, what
-- a sale's check takes until the sale is saved (stored value paid, promotion quantities), promotions' limits per member, a person's
-- department
create table if not exists re_retail_b (id varchar(36) primary key, idretaildto varchar(36), idinventory varchar(36), quantity numeric(28,8), amount numeric(28,8));
create table if not exists re_postemplate (id varchar(36) primary key, accnum int, idstore varchar(36), posnum varchar(50), data text, ts varchar(30));
create table if not exists st_currentstock (idinventory varchar(36), idwarehouse varchar(36), basequantity numeric(28,8));
alter table aa_member add column if not exists balanceintegral numeric(28,8);
alter table aa_member add column if not exists totalintegral numeric(28,8);
create table if not exists re_memberintegral (id varchar(36) primary key, idmember varchar(36), integral numeric(28,8), createdate varchar(30),
  vouchercode varchar(50), type int, idstore varchar(36));
create table if not exists re_possave (id varchar(36) primary key, storagekey varchar(36), idmember varchar(36), idpromotion varchar(36),
  amount numeric(28,8), idvoucher varchar(36), created timestamp, done int default 0);
create table if not exists re_promotionlimit (idsalespromotion_b varchar(36) primary key, limitquantity numeric(28,8));
alter table aa_person add column if not exists iddepartment varchar(36);
-- column sets: what a column shows and how (the IDE's column-set card, ColumnSetDTO), and each user's own widths
-- and order of a column set's columns
alter table eap_columnset add column if not exists align smallint;
alter table eap_columnset add column if not exists fixed1 smallint default 0;
alter table eap_columnset add column if not exists precision int;
alter table eap_columnset add column if not exists columnformatstring varchar(100);
alter table eap_columnset add column if not exists mustselect smallint default 0;
alter table eap_columnset add column if not exists needsum smallint default 0;
alter table eap_columnset add column if not exists needresetbooleantxt smallint default 0;
alter table eap_columnset add column if not exists booleantxt varchar(100);
alter table eap_columnset add column if not exists idparent varchar(36);
alter table eap_columnset add column if not exists ismergecolumn smallint default 0;
alter table eap_columnset add column if not exists ordermode varchar(10);
create table if not exists eap_usercolumnset (userid varchar(100), solutionid varchar(36), field varchar(200), width int, colpos int);
-- (036 price query and 034 order tracking) the vouchers' lines that history prices and order tracking read, the
-- inventory price list, and the archives' disabled flags the tracking filter names
alter table sa_saledelivery add column if not exists voucherdate timestamp;
alter table sa_saledelivery add column if not exists idcustomer varchar(36);
alter table sa_saledelivery add column if not exists idcurrency varchar(36);
alter table sa_saledelivery add column if not exists idmarketingorgan varchar(36);
alter table sa_saledelivery add column if not exists ispricetrace int default 0;
create table if not exists sa_saledelivery_b (id varchar(36) primary key, idsaledeliverydto varchar(36), idinventory varchar(36), idunit varchar(36),
  quantity numeric(28,8), origprice numeric(28,8), origtaxprice numeric(28,8));
alter table sa_saleinvoice add column if not exists idcurrency varchar(36);
alter table sa_saleinvoice add column if not exists ispricetrace int default 0;
alter table sa_saleinvoice_b add column if not exists idunit varchar(36);
alter table sa_saleinvoice_b add column if not exists quantity numeric(28,8);
alter table sa_saleinvoice_b add column if not exists origprice numeric(28,8);
alter table sa_saleinvoice_b add column if not exists origtaxprice numeric(28,8);
create table if not exists aa_inventoryprice (id varchar(36) primary key, idinventory varchar(36), idunit varchar(36), retailpricenew numeric(28,8));
alter table pu_purchaseorder_b add column if not exists quantity numeric(28,8);
alter table pu_purchaseorder_b add column if not exists executedquantity numeric(28,8) default 0;
alter table aa_inventory add column if not exists disabled smallint default 0;
alter table aa_partner add column if not exists disabled smallint default 0;

-- the business data the sales, purchase and stock reports read (092, 093, 096): vouchers, their lines and the archives
-- they name, with the columns of the reports' SQL
create table if not exists aa_busitype (id varchar(36) primary key);
create table if not exists aa_department (id varchar(36) primary key);
alter table aa_inventory add column if not exists invscost numeric(28,8), add column if not exists issale smallint,
  add column if not exists idinventoryclass varchar(36), add column if not exists idunitbystock varchar(36),
  add column if not exists shorthand varchar(200), add column if not exists topquantity numeric(28,8),
  add column if not exists productinfo varchar(200), add column if not exists priuserdefnvc1 varchar(200),
  add column if not exists priuserdefnvc2 varchar(200), add column if not exists priuserdefnvc3 varchar(200),
  add column if not exists priuserdefnvc4 varchar(200), add column if not exists priuserdefnvc5 varchar(200),
  add column if not exists priuserdefdecm1 numeric(28,8), add column if not exists priuserdefdecm2 numeric(28,8),
  add column if not exists priuserdefdecm3 numeric(28,8), add column if not exists priuserdefdecm4 numeric(28,8),
  add column if not exists priuserdefdecm5 numeric(28,8), add column if not exists standardturnoverdays numeric(28,8),
  add column if not exists idsubunitbyreport varchar(36), add column if not exists isqualityperiod smallint,
  add column if not exists expiredunit varchar(200), add column if not exists expired numeric(28,8),
  add column if not exists ismaterial smallint, add column if not exists issingleunit smallint,
  add column if not exists taxrate varchar(36);
create table if not exists aa_inventory_multiunit (id varchar(36) primary key);
alter table aa_inventory_multiunit add column if not exists idinventory varchar(36);
create table if not exists aa_inventoryclass (id varchar(36) primary key);
alter table aa_inventoryclass add column if not exists code varchar(200), add column if not exists name varchar(200);
create table if not exists aa_inventorylocation (id varchar(36) primary key);
alter table aa_inventorylocation add column if not exists name varchar(200),
  add column if not exists code varchar(200);
create table if not exists aa_inventoryprice (id varchar(36) primary key);
alter table aa_inventoryprice add column if not exists idinventory varchar(36),
  add column if not exists idunit varchar(36), add column if not exists retailpricenew numeric(28,8);
create table if not exists aa_parentdepartment (id varchar(36) primary key);
alter table aa_parentdepartment add column if not exists idson varchar(36),
  add column if not exists idparent varchar(36);
alter table aa_partner add column if not exists idpartnerclass varchar(36);
create table if not exists aa_partnerclass (id varchar(36) primary key);
alter table aa_project add column if not exists id varchar(36), add column if not exists idclass varchar(36);
create table if not exists aa_projectclass (id varchar(36) primary key);
alter table aa_projectclass add column if not exists name varchar(200);
alter table aa_unit add column if not exists code varchar(200), add column if not exists changetype1 varchar(200),
  add column if not exists changerate numeric(28,8);
create table if not exists aa_warehouse (id varchar(36) primary key);
alter table aa_warehouse add column if not exists idmarketingorgan varchar(36),
  add column if not exists name varchar(200), add column if not exists code varchar(200);
create table if not exists pu_purchasearrival (id varchar(36) primary key);
alter table pu_purchasearrival add column if not exists code varchar(50),
  add column if not exists voucherdate timestamp, add column if not exists voucherstate varchar(36),
  add column if not exists idpartner varchar(36), add column if not exists idcustomer varchar(36),
  add column if not exists idcurrency varchar(36);
create table if not exists pu_purchasearrival_b (id varchar(36) primary key);
alter table pu_purchasearrival_b add column if not exists idpurchasearrivaldto varchar(36),
  add column if not exists idinventory varchar(36), add column if not exists idunit varchar(36),
  add column if not exists idbaseunit varchar(36), add column if not exists idwarehouse varchar(36),
  add column if not exists quantity numeric(28,8), add column if not exists basequantity numeric(28,8),
  add column if not exists origtaxamount numeric(28,8), add column if not exists taxamount numeric(28,8),
  add column if not exists origamount numeric(28,8), add column if not exists amount numeric(28,8);
alter table pu_purchaseinvoice add column if not exists idcustomer varchar(36),
  add column if not exists idcurrency varchar(36), add column if not exists iddepartment varchar(36);
alter table pu_purchaseinvoice_b add column if not exists idbaseunit varchar(36),
  add column if not exists idsubunit varchar(36), add column if not exists inventorybarcode varchar(200),
  add column if not exists idunit varchar(36), add column if not exists idwarehouse varchar(36),
  add column if not exists quantity numeric(28,8), add column if not exists origamount numeric(28,8),
  add column if not exists amount numeric(28,8), add column if not exists subquantity numeric(28,8),
  add column if not exists ispresent smallint default 0;
alter table pu_purchaseorder add column if not exists idcustomer varchar(36),
  add column if not exists idcurrency varchar(36);
alter table pu_purchaseorder_b add column if not exists idunit varchar(36),
  add column if not exists idwarehouse varchar(36), add column if not exists quantity numeric(28,8),
  add column if not exists taxamount numeric(28,8), add column if not exists origamount numeric(28,8),
  add column if not exists amount numeric(28,8);
create table if not exists pu_purchaserequisition (id varchar(36) primary key);
alter table pu_purchaserequisition add column if not exists code varchar(50),
  add column if not exists voucherdate timestamp, add column if not exists voucherstate varchar(36),
  add column if not exists idpartner varchar(36), add column if not exists idcustomer varchar(36),
  add column if not exists idcurrency varchar(36), add column if not exists idmarketingorgan varchar(36);
create table if not exists pu_purchaserequisition_b (id varchar(36) primary key);
alter table pu_purchaserequisition_b add column if not exists idinventory varchar(36),
  add column if not exists idpurchaserequisitiondto varchar(36), add column if not exists idunit varchar(36),
  add column if not exists idbaseunit varchar(36), add column if not exists idwarehouse varchar(36),
  add column if not exists quantity numeric(28,8), add column if not exists basequantity numeric(28,8),
  add column if not exists origtaxamount numeric(28,8), add column if not exists taxamount numeric(28,8),
  add column if not exists origamount numeric(28,8), add column if not exists amount numeric(28,8);
alter table re_retail add column if not exists idstore varchar(36), add column if not exists voucherstate varchar(200),
  add column if not exists voucherdate timestamp;
create table if not exists re_retail_b (id varchar(36) primary key);
alter table re_retail_b add column if not exists idinventory varchar(36),
  add column if not exists idretaildto varchar(36), add column if not exists basequantity numeric(28,8),
  add column if not exists amount numeric(28,8), add column if not exists taxamount numeric(28,8),
  add column if not exists idbaseunit varchar(36), add column if not exists idsubunit varchar(36),
  add column if not exists inventorybarcode varchar(200), add column if not exists quantity numeric(28,8),
  add column if not exists idunit varchar(36), add column if not exists subquantity numeric(28,8),
  add column if not exists ispresent smallint default 0;
alter table sa_saledelivery add column if not exists voucherstate varchar(200),
  add column if not exists voucherdate timestamp, add column if not exists idpartner varchar(36),
  add column if not exists idcustomer varchar(36), add column if not exists idcurrency varchar(36),
  add column if not exists idbusinesstype varchar(36);
create table if not exists sa_saledelivery_b (id varchar(36) primary key);
alter table sa_saledelivery_b add column if not exists code varchar(50);
alter table sa_saledelivery_b add column if not exists idinventory varchar(36),
  add column if not exists idsaledeliverydto varchar(36), add column if not exists basequantity numeric(28,8),
  add column if not exists discountamount numeric(28,8), add column if not exists taxamount numeric(28,8),
  add column if not exists idunit varchar(36), add column if not exists idbaseunit varchar(36),
  add column if not exists idwarehouse varchar(36), add column if not exists quantity numeric(28,8),
  add column if not exists origtaxamount numeric(28,8), add column if not exists origamount numeric(28,8),
  add column if not exists amount numeric(28,8), add column if not exists ispresent smallint default 0,
  add column if not exists idsubunit varchar(36), add column if not exists subquantity numeric(28,8),
  add column if not exists origdiscountamount numeric(28,8), add column if not exists origtax numeric(28,8),
  add column if not exists origsettleamount numeric(28,8), add column if not exists tax numeric(28,8),
  add column if not exists settleamount numeric(28,8), add column if not exists origtaxprice numeric(28,8),
  add column if not exists updated timestamp;
create table if not exists sa_saledeliverysourcerelation (id varchar(36) primary key);
alter table sa_saledeliverysourcerelation add column if not exists sourcevoucherdetailid varchar(200),
  add column if not exists idsourcevouchertype varchar(36), add column if not exists voucherid varchar(200),
  add column if not exists idsaledeliverydetaildto varchar(36), add column if not exists sourcevoucherid varchar(200),
  add column if not exists quantity numeric(28,8), add column if not exists invoicetype varchar(200);
alter table sa_saleinvoice add column if not exists idsettlecustomer varchar(36),
  add column if not exists idpartner varchar(36), add column if not exists idcurrency varchar(36),
  add column if not exists iddepartment varchar(36);
alter table sa_saleinvoice_b add column if not exists idunit varchar(36),
  add column if not exists idbaseunit varchar(36), add column if not exists idwarehouse varchar(36),
  add column if not exists origtaxamount numeric(28,8), add column if not exists origamount numeric(28,8),
  add column if not exists amount numeric(28,8), add column if not exists idsubunit varchar(36),
  add column if not exists subquantity numeric(28,8), add column if not exists ispresent smallint default 0,
  add column if not exists origdiscountamount numeric(28,8), add column if not exists origtax numeric(28,8),
  add column if not exists origsettleamount numeric(28,8), add column if not exists discountamount numeric(28,8),
  add column if not exists tax numeric(28,8), add column if not exists settleamount numeric(28,8),
  add column if not exists inventorybarcode varchar(200), add column if not exists quantity numeric(28,8);
create table if not exists sa_saleinvoicesourcerelation (id varchar(36) primary key);
alter table sa_saleinvoicesourcerelation add column if not exists idsaleinvoicedetaildto varchar(36),
  add column if not exists sourcevoucherdetailid varchar(200), add column if not exists sourcevoucherid varchar(200),
  add column if not exists quantity numeric(28,8);
alter table sa_saleorder add column if not exists idpartner varchar(36),
  add column if not exists idcurrency varchar(36);
alter table sa_saleorder_b add column if not exists idwarehouse varchar(36),
  add column if not exists idunit varchar(36), add column if not exists idbaseunit varchar(36),
  add column if not exists quantity numeric(28,8), add column if not exists basequantity numeric(28,8),
  add column if not exists origtaxamount numeric(28,8), add column if not exists taxamount numeric(28,8),
  add column if not exists origamount numeric(28,8), add column if not exists amount numeric(28,8),
  add column if not exists ispresent smallint default 0;
create table if not exists sa_saleorder_sourcerelation (id varchar(36) primary key);
alter table sa_saleorder_sourcerelation add column if not exists idsaleorderdetaildto varchar(36),
  add column if not exists sourcevoucherdetailid varchar(200), add column if not exists basequantity numeric(28,8),
  add column if not exists subquantity numeric(28,8);
create table if not exists sa_salequotation (id varchar(36) primary key);
alter table sa_salequotation add column if not exists code varchar(50), add column if not exists voucherdate timestamp,
  add column if not exists voucherstate varchar(36), add column if not exists idpartner varchar(36),
  add column if not exists idcustomer varchar(36), add column if not exists idcurrency varchar(36);
create table if not exists sa_salequotation_b (id varchar(36) primary key);
alter table sa_salequotation_b add column if not exists idinventory varchar(36),
  add column if not exists idsalequotationdto varchar(36), add column if not exists idunit varchar(36),
  add column if not exists idbaseunit varchar(36), add column if not exists idwarehouse varchar(36),
  add column if not exists quantity numeric(28,8), add column if not exists basequantity numeric(28,8),
  add column if not exists origtaxamount numeric(28,8), add column if not exists taxamount numeric(28,8),
  add column if not exists origamount numeric(28,8), add column if not exists amount numeric(28,8);
create table if not exists st_adjustcostvoucher (id varchar(36) primary key);
alter table st_adjustcostvoucher add column if not exists voucherdate timestamp,
  add column if not exists voucherstate varchar(200), add column if not exists idmarketingorgan varchar(36),
  add column if not exists idvouchertype varchar(36);
create table if not exists st_adjustcostvoucher_b (id varchar(36) primary key);
alter table st_adjustcostvoucher_b add column if not exists idinventory varchar(36),
  add column if not exists idproject varchar(36), add column if not exists batch varchar(200),
  add column if not exists idwarehouse varchar(36), add column if not exists amount numeric(28,8),
  add column if not exists idadjustcostvoucherdto varchar(36);
create table if not exists st_assemdetachvoucher (id varchar(36) primary key);
alter table st_assemdetachvoucher add column if not exists code varchar(200),
  add column if not exists voucherdate timestamp, add column if not exists idvouchertype varchar(36),
  add column if not exists voucherstate varchar(36);
create table if not exists st_assemdetachvoucher_b (id varchar(36) primary key);
alter table st_assemdetachvoucher_b add column if not exists idassemdetachvoucherdto varchar(36),
  add column if not exists idinventory varchar(36), add column if not exists idbaseunit varchar(36),
  add column if not exists idwarehouse varchar(36), add column if not exists basequantity numeric(28,8);
create table if not exists st_assistantdatabook (id varchar(36) primary key);
alter table st_assistantdatabook add column if not exists idinventory varchar(36),
  add column if not exists idwarehouse varchar(36), add column if not exists idvouchertypeflowunite varchar(36),
  add column if not exists orderno bigint, add column if not exists invoucherid varchar(200),
  add column if not exists invoucherdetailid varchar(200), add column if not exists vouchercodeflowunite varchar(200),
  add column if not exists voucherdate timestamp, add column if not exists inquantity numeric(28,8),
  add column if not exists batch varchar(200), add column if not exists expirydate timestamp,
  add column if not exists freeitem0 varchar(200), add column if not exists freeitem1 varchar(200),
  add column if not exists freeitem2 varchar(200), add column if not exists freeitem3 varchar(200),
  add column if not exists freeitem4 varchar(200), add column if not exists freeitem5 varchar(200),
  add column if not exists freeitem6 varchar(200), add column if not exists freeitem7 varchar(200),
  add column if not exists freeitem8 varchar(200), add column if not exists freeitem9 varchar(200),
  add column if not exists iscarriedforwardin smallint default 0, add column if not exists vouchercode varchar(200),
  add column if not exists purchasesettledetailid varchar(200), add column if not exists inprice numeric(28,8),
  add column if not exists price numeric(28,8), add column if not exists accountdate timestamp,
  add column if not exists outquantity numeric(28,8), add column if not exists inamount numeric(28,8),
  add column if not exists outamount numeric(28,8);
create table if not exists st_assistantdatarelation (id varchar(36) primary key);
alter table st_assistantdatarelation add column if not exists assistantdatabookid varchar(200),
  add column if not exists subsidiarybookid varchar(200), add column if not exists accountdate timestamp,
  add column if not exists voucherid varchar(200), add column if not exists voucherdetailid varchar(200),
  add column if not exists idvouchertype varchar(36), add column if not exists quantity numeric(28,8),
  add column if not exists amount numeric(28,8);
create table if not exists st_currentstock (id varchar(36) primary key);
alter table st_currentstock add column if not exists idinventory varchar(36),
  add column if not exists idbaseunit varchar(36), add column if not exists basequantity numeric(28,8),
  add column if not exists productiondate timestamp, add column if not exists idwarehouse varchar(36),
  add column if not exists subquantity numeric(28,8);
create table if not exists st_locationdetail (id varchar(36) primary key);
alter table st_locationdetail add column if not exists idrdrecorddetaildto varchar(36),
  add column if not exists idinvlocation varchar(36), add column if not exists basequantity numeric(28,8),
  add column if not exists subquantity numeric(28,8);
create table if not exists st_multilocationdetail (id varchar(36) primary key);
alter table st_multilocationdetail add column if not exists idpositioninitdetaildto varchar(36),
  add column if not exists idinvlocation varchar(36), add column if not exists basequantity numeric(28,8),
  add column if not exists subquantity numeric(28,8);
create table if not exists st_positionadjustvoucher (id varchar(36) primary key);
alter table st_positionadjustvoucher add column if not exists idwarehouse varchar(36),
  add column if not exists idvouchertype varchar(36), add column if not exists idmarketingorgan varchar(36),
  add column if not exists voucherstate varchar(200);
create table if not exists st_positionadjustvoucher_b (id varchar(36) primary key);
alter table st_positionadjustvoucher_b add column if not exists idpositionadjustvoucherdto varchar(36),
  add column if not exists idinventory varchar(36), add column if not exists idbaseunit varchar(36),
  add column if not exists idadjusttolocation varchar(36), add column if not exists freeitem0 varchar(200),
  add column if not exists freeitem1 varchar(200), add column if not exists freeitem2 varchar(200),
  add column if not exists freeitem3 varchar(200), add column if not exists freeitem4 varchar(200),
  add column if not exists freeitem5 varchar(200), add column if not exists freeitem6 varchar(200),
  add column if not exists freeitem7 varchar(200), add column if not exists freeitem8 varchar(200),
  add column if not exists freeitem9 varchar(200), add column if not exists batch varchar(200),
  add column if not exists productiondate timestamp, add column if not exists expirydate timestamp,
  add column if not exists basequantity numeric(28,8), add column if not exists subquantity numeric(28,8),
  add column if not exists idunit varchar(36), add column if not exists idunit2 varchar(36),
  add column if not exists voucherdate timestamp, add column if not exists idadjustfromlocation varchar(36);
create table if not exists st_positioninit (id varchar(36) primary key);
create table if not exists st_positioninitdetail (id varchar(36) primary key);
alter table st_positioninitdetail add column if not exists idpositioninitdto varchar(36),
  add column if not exists idinventory varchar(36), add column if not exists idbaseunit varchar(36),
  add column if not exists idwarehouse varchar(36), add column if not exists freeitem0 varchar(200),
  add column if not exists freeitem1 varchar(200), add column if not exists freeitem2 varchar(200),
  add column if not exists freeitem3 varchar(200), add column if not exists freeitem4 varchar(200),
  add column if not exists freeitem5 varchar(200), add column if not exists freeitem6 varchar(200),
  add column if not exists freeitem7 varchar(200), add column if not exists freeitem8 varchar(200),
  add column if not exists freeitem9 varchar(200), add column if not exists batch varchar(200),
  add column if not exists productiondate timestamp, add column if not exists expirydate timestamp,
  add column if not exists voucherdate timestamp, add column if not exists idunit varchar(36),
  add column if not exists idunit2 varchar(36), add column if not exists voucherstate varchar(200);
alter table st_rdrecord add column if not exists voucherdate timestamp,
  add column if not exists idsourcevouchertype varchar(36), add column if not exists idbusitype varchar(36),
  add column if not exists idmarketingorgan varchar(36), add column if not exists idwarehouse varchar(36),
  add column if not exists idpartner varchar(36), add column if not exists rddirectionflag smallint,
  add column if not exists priuserdefnvc1 varchar(200), add column if not exists priuserdefnvc2 varchar(200),
  add column if not exists priuserdefnvc3 varchar(200), add column if not exists priuserdefnvc4 varchar(200),
  add column if not exists priuserdefnvc5 varchar(200), add column if not exists priuserdefnvc6 varchar(200),
  add column if not exists priuserdefdecm1 numeric(28,8), add column if not exists priuserdefdecm2 numeric(28,8),
  add column if not exists priuserdefdecm3 numeric(28,8), add column if not exists priuserdefdecm4 numeric(28,8),
  add column if not exists priuserdefdecm5 numeric(28,8), add column if not exists priuserdefdecm6 numeric(28,8),
  add column if not exists pubuserdefnvc1 varchar(200), add column if not exists pubuserdefnvc2 varchar(200),
  add column if not exists pubuserdefnvc3 varchar(200), add column if not exists pubuserdefnvc4 varchar(200),
  add column if not exists pubuserdefnvc5 varchar(200), add column if not exists pubuserdefnvc6 varchar(200),
  add column if not exists pubuserdefdecm1 numeric(28,8), add column if not exists pubuserdefdecm2 numeric(28,8),
  add column if not exists pubuserdefdecm3 numeric(28,8), add column if not exists pubuserdefdecm4 numeric(28,8),
  add column if not exists pubuserdefdecm5 numeric(28,8), add column if not exists pubuserdefdecm6 numeric(28,8),
  add column if not exists beforeupgrade varchar(200), add column if not exists iscarriedforwardin smallint default 0,
  add column if not exists iddepartment varchar(36), add column if not exists idclerk varchar(36),
  add column if not exists idrdstyle varchar(36);
alter table st_rdrecord_b add column if not exists idsourcevouchertype varchar(36),
  add column if not exists idwarehouse varchar(36), add column if not exists freeitem0 varchar(200),
  add column if not exists freeitem1 varchar(200), add column if not exists freeitem2 varchar(200),
  add column if not exists freeitem3 varchar(200), add column if not exists freeitem4 varchar(200),
  add column if not exists freeitem5 varchar(200), add column if not exists freeitem6 varchar(200),
  add column if not exists freeitem7 varchar(200), add column if not exists freeitem8 varchar(200),
  add column if not exists freeitem9 varchar(200), add column if not exists batch varchar(200),
  add column if not exists productiondate timestamp, add column if not exists expirydate timestamp,
  add column if not exists idunit varchar(36), add column if not exists quantity numeric(28,8),
  add column if not exists amount numeric(28,8), add column if not exists origamount numeric(28,8),
  add column if not exists price numeric(28,8), add column if not exists idunit2 varchar(36),
  add column if not exists invbarcode varchar(200), add column if not exists priuserdefnvc1 varchar(200),
  add column if not exists priuserdefnvc2 varchar(200), add column if not exists priuserdefnvc3 varchar(200),
  add column if not exists priuserdefnvc4 varchar(200), add column if not exists priuserdefdecm1 varchar(200),
  add column if not exists priuserdefdecm2 varchar(200), add column if not exists priuserdefdecm3 varchar(200),
  add column if not exists priuserdefdecm4 varchar(200), add column if not exists pubuserdefnvc1 varchar(200),
  add column if not exists pubuserdefnvc2 varchar(200), add column if not exists pubuserdefnvc3 varchar(200),
  add column if not exists pubuserdefnvc4 varchar(200), add column if not exists pubuserdefdecm1 varchar(200),
  add column if not exists pubuserdefdecm2 varchar(200), add column if not exists pubuserdefdecm3 varchar(200),
  add column if not exists pubuserdefdecm4 varchar(200), add column if not exists subquantity numeric(28,8),
  add column if not exists createdtime timestamp, add column if not exists origtaxamount numeric(28,8),
  add column if not exists sourcevoucherdetailid varchar(200), add column if not exists baseprice numeric(28,8),
  add column if not exists origsaleprice numeric(28,8), add column if not exists origtaxsaleprice numeric(28,8),
  add column if not exists saleprice numeric(28,8), add column if not exists taxsaleprice numeric(28,8),
  add column if not exists origsaleamount numeric(28,8), add column if not exists origtaxsaleamount numeric(28,8),
  add column if not exists saleamount numeric(28,8), add column if not exists taxsaleamount numeric(28,8),
  add column if not exists idproject varchar(36), add column if not exists saleordercode varchar(200);
create table if not exists st_rdrecordsourcerelation (id varchar(36) primary key);
alter table st_rdrecordsourcerelation add column if not exists sourcevoucherdetailid varchar(200),
  add column if not exists idsourcevouchertype varchar(36);
create table if not exists st_shapevoucher (id varchar(36) primary key);
alter table st_shapevoucher add column if not exists code varchar(200), add column if not exists voucherdate timestamp,
  add column if not exists idvouchertype varchar(36), add column if not exists voucherstate varchar(36);
create table if not exists st_shapevoucher_b (id varchar(36) primary key);
alter table st_shapevoucher_b add column if not exists idshapevoucherdto varchar(36),
  add column if not exists idinventory varchar(36), add column if not exists idbaseunit varchar(36),
  add column if not exists idwarehouse varchar(36), add column if not exists basequantity numeric(28,8),
  add column if not exists idshapevoucher varchar(36);
create table if not exists st_subsidiarybook (id varchar(36) primary key);
alter table st_subsidiarybook add column if not exists idinventory varchar(36),
  add column if not exists idproject varchar(36), add column if not exists idwarehouse varchar(36),
  add column if not exists idbaseunit varchar(36), add column if not exists idsubunit varchar(36),
  add column if not exists voucherid varchar(200), add column if not exists voucherdetailid varchar(200),
  add column if not exists idpartner varchar(36), add column if not exists iddepartment varchar(36),
  add column if not exists individualid varchar(200), add column if not exists batch varchar(200),
  add column if not exists expirydate timestamp, add column if not exists idclerk varchar(36),
  add column if not exists docid int, add column if not exists docno varchar(200),
  add column if not exists voucherdate timestamp, add column if not exists accountperiod int,
  add column if not exists accountyear int, add column if not exists inquantity numeric(28,8),
  add column if not exists outquantity numeric(28,8), add column if not exists insubquantity numeric(28,8),
  add column if not exists outsubquantity numeric(28,8), add column if not exists inamount numeric(28,8),
  add column if not exists outamount numeric(28,8), add column if not exists orderno bigint,
  add column if not exists idvouchertype varchar(36), add column if not exists accountdate timestamp;
create table if not exists st_transvoucher (id varchar(36) primary key);
alter table st_transvoucher add column if not exists code varchar(200), add column if not exists voucherdate timestamp,
  add column if not exists idvouchertype varchar(36), add column if not exists voucherstate varchar(36),
  add column if not exists idinwarehouse varchar(36), add column if not exists idoutwarehouse varchar(36);
create table if not exists st_transvoucher_b (id varchar(36) primary key);
alter table st_transvoucher_b add column if not exists idtransvoucherdto varchar(36),
  add column if not exists idinventory varchar(36), add column if not exists idbaseunit varchar(36),
  add column if not exists basequantity numeric(28,8);
-- the vouchers' state ids compare as SQL Server's collation compares them: 093's business centres name the audited
-- state in lower case, the reports in upper case (the stock lines' views read st_rdrecord's, so they are made again below)
do $$ declare t text; begin
  foreach t in array array['sa_saleorder', 'sa_saleinvoice', 'sa_saledelivery', 'st_rdrecord'] loop
    if (select collation_name from information_schema.columns where table_name = t and column_name = 'voucherstate') is distinct from 'ufidat_ci' then
      drop view if exists st_rddetail, st_rdadjust;
      execute format('alter table %I alter column voucherstate type varchar(200) collate ufidat_ci', t);
    end if;
  end loop; end $$;
-- the receipt and dispatch lines of the stock vouchers, one row a line, in (rddirectionflag 1) or out
create or replace view st_rddetail as
  select b.id, r.id as idrdrecord, r.code, r.voucherdate, r.idvouchertype, r.voucherstate, r.idpartner, r.iddepartment, r.idclerk,
    r.idrdstyle, r.idbusitype, r.idmarketingorgan, r.idsourcevouchertype, b.idinventory, b.idwarehouse, b.idbaseunit, b.idsubunit,
    b.idproject, b.batch, b.productiondate, b.expirydate, b.saleordercode,
    case when r.rddirectionflag = 1 then b.basequantity else 0 end as arrivalbasequantity,
    case when r.rddirectionflag = 1 then b.subquantity else 0 end as arrivalsubquantity,
    case when r.rddirectionflag = 1 then b.amount else 0 end as arrivalamount,
    case when r.rddirectionflag = 1 then 0 else b.basequantity end as dispatchbasequantity,
    case when r.rddirectionflag = 1 then 0 else b.subquantity end as dispatchsubquantity,
    case when r.rddirectionflag = 1 then 0 else b.amount end as dispatchamount
  from st_rdrecord_b b join st_rdrecord r on r.id = b.idrdrecorddto;
-- the report page: a report column's drill-down link (the report model's link expression) and the settings a report
-- page keeps in its solution
alter table eap_reporttablecol add column if not exists linkurl varchar(1000);
alter table eap_reportsolution add column if not exists userdefined varchar(1000);
-- the labour-cost filter the sales report pages preset (SAReportWithSimpleSearchBase): all items, items that are not labour
-- costs, labour costs only
insert into eap_enum (id, name) values ('SearchLaborCostInventory', 'SearchLaborCostInventory') on conflict do nothing;
insert into eap_enumitem (id, idenum, code, name) values ('SearchLaborCostInventory01', 'SearchLaborCostInventory', '01', '全部'),
  ('SearchLaborCostInventory02', 'SearchLaborCostInventory', '02', '非劳务'), ('SearchLaborCostInventory03', 'SearchLaborCostInventory', '03', '劳务')
  on conflict do nothing;
-- the view sets of the BAP view pages (TongPage): the controller of each view and its parameters (search, voucher template)
insert into eap_viewset (id, name, title, viewurl, viewcontroller) values
  ('viewset-sa-customercentre', 'queryCustomerListView', '客户业务中心', 'SA/CharacterCentre/CustomerBusinessCentre.aspx',
   'Ufida.T.SA.Report.LANVAVIA.CustomerListController, Ufida.T.SA.Report.LANVAVIA'),
  ('viewset-aa-inventorycentre', 'voucherTreeView', '存货中心', 'BaseInfo/InventoryCentre.aspx',
   'Ufida.T.ST.Report.LANVAVIA.InventoryCentreController, Ufida.T.ST.Report.LANVAVIA'),
  ('viewset-sa-inventorycentre', 'queryInventoryListView', '存货业务中心', 'SA/CharacterCentre/InventoryBusinessCentre.aspx',
   'Ufida.T.SA.Report.LANVAVIA.InventoryListController, Ufida.T.SA.Report.LANVAVIA'),
  ('viewset-sa-salepricedetail', 'salePriceDetailView', '销售价格明细', 'SA/SalePriceQuery/SalePriceDetailRpt.aspx',
   'Ufida.T.SA.Report.LANVAVIA.SalePriceListController, Ufida.T.SA.Report.LANVAVIA')
  on conflict do nothing;
insert into eap_viewsetitem (id, idviewset, name, parametercode, parametervalue) values
  ('viewset-sa-customercentre-search', 'viewset-sa-customercentre', 'SearchName', '5A1D58AD-3462-49B8-897D-E335F9BBB1AD', 'SA_CustomerBusinessCentre'),
  ('viewset-aa-inventorycentre-voucher', 'viewset-aa-inventorycentre', 'VoucherName', '2459037C-69CC-40EA-8C36-91D3CCA74E78', 'InventoryCentre'),
  ('viewset-sa-inventorycentre-search', 'viewset-sa-inventorycentre', 'SearchName', '5A1D58AD-3462-49B8-897D-E335F9BBB1AD', 'SA_InventoryBusinessCentre')
  on conflict do nothing;
-- the inventory centre's card (030, InventoryCentreController): the read-only item card
insert into eap_voucher (id, code, name, title, dtoname, voucherstyle) values
  ('voucher-aa-inventorycentre', 'InventoryCentre', 'InventoryCentre', '存货中心', 'InventoryDTO', 6) on conflict do nothing;
insert into eap_voucherwebcontrols (id, voucherid, code, name) values
  ('voucher-aa-inventorycentre-card', 'voucher-aa-inventorycentre', 'InventoryCard', 'InventoryCard') on conflict do nothing;
-- the item classes of the inventory centre's tree (030, InventoryCentreController: depth, code, the path of ids inId) and an item's class
create table if not exists aa_inventoryclass (id varchar(36) primary key);
alter table aa_inventoryclass add column if not exists code varchar(200), add column if not exists name varchar(200),
  add column if not exists idparent varchar(36), add column if not exists depth int, add column if not exists inid varchar(500);
alter table aa_inventory add column if not exists idinventoryclass varchar(36);
-- the searches of the sales business centres (069 customer centre, 093 InventoryBusinessCentreService): the filters their list
-- controllers hand events to, and a public plan of each
insert into eap_searchinfo_ext (id, name, title) values ('search-sa-customercentre', 'SA_CustomerBusinessCentre', '客户业务中心'),
  ('search-sa-inventorycentre', 'SA_InventoryBusinessCentre', '存货业务中心') on conflict do nothing;
insert into eap_searchitem_ext (id, searchid, fieldname, fieldtitle, ordernum, controltype, isbetween) values
  ('search-sa-cc-1', 'search-sa-customercentre', 'Numberdays', '近期天数', 1, 'Combo', 0),
  ('search-sa-cc-2', 'search-sa-customercentre', 'BusiType.Code', '业务', 2, 'Reference', 0),
  ('search-sa-cc-3', 'search-sa-customercentre', 'Inventory.ID', '存货', 3, 'MultiRefTextBox', 0),
  ('search-sa-cc-4', 'search-sa-customercentre', 'Person.ID', '业务员', 4, 'MultiRefTextBox', 0),
  ('search-sa-cc-5', 'search-sa-customercentre', 'Condition', '条件', 5, 'Reference', 0),
  ('search-sa-cc-6', 'search-sa-customercentre', 'Amount', '金额', 6, 'NumberEdit', 0),
  ('search-sa-ic-1', 'search-sa-inventorycentre', 'Numberdays', '近期天数', 1, 'Combo', 0),
  ('search-sa-ic-2', 'search-sa-inventorycentre', 'BusiType.Code', '业务', 2, 'Reference', 0),
  ('search-sa-ic-3', 'search-sa-inventorycentre', 'Condition', '条件', 3, 'Reference', 0),
  ('search-sa-ic-4', 'search-sa-inventorycentre', 'Amount', '金额', 4, 'NumberEdit', 0) on conflict do nothing;
insert into eap_searchplaninfo_ext (id, searchid, searchname, planname, isdefault, ispublicplan) values
  ('search-sa-customercentre', 'search-sa-customercentre', 'SA_CustomerBusinessCentre', '客户业务中心', 1, 1),
  ('search-sa-inventorycentre', 'search-sa-inventorycentre', 'SA_InventoryBusinessCentre', '存货业务中心', 1, 1) on conflict do nothing;
insert into eap_searchplanitem_ext (id, planid, searchitemid, fieldname, ordernum, beginvalue, endvalue)
  select 'plan-' || i.id, i.searchid, i.id, i.fieldname, i.ordernum, '', '' from eap_searchitem_ext i
  where i.searchid in ('search-sa-customercentre', 'search-sa-inventorycentre') on conflict do nothing;
-- what the customer centre lists (069, CustomerBusinessCentreService.FindPage): customers' default addresses and sales men, and
-- the orders' customers, clerks and amounts
create table if not exists aa_partneraddress (id varchar(36) primary key);
alter table aa_partneraddress add column if not exists idpartner varchar(36), add column if not exists isdefaultaddress smallint,
  add column if not exists contact varchar(100), add column if not exists mobilephone varchar(50), add column if not exists telephoneno varchar(50),
  add column if not exists emailaddr varchar(100);
alter table aa_partner add column if not exists idsaleman varchar(36), add column if not exists partnertype varchar(36);
alter table aa_person add column if not exists issalesman smallint;
alter table sa_saleorder add column if not exists idclerk varchar(36), add column if not exists iddepartment varchar(36),
  add column if not exists idsettlecustomer varchar(36);
alter table sa_saleorder_b add column if not exists basequantity numeric(28,8), add column if not exists discountamount numeric(28,8),
  add column if not exists idproject varchar(36);
-- what the inventory centre lists (093 InventoryBusinessCentreService.FindPage): the items' stock limits and cost, the orders'
-- units, and the quantities the current stock holds for orders, deliveries and dispatches
alter table aa_inventory add column if not exists lowquantity numeric(28,8), add column if not exists topquantity numeric(28,8),
  add column if not exists safequantity numeric(28,8), add column if not exists avagcost numeric(28,8);
alter table sa_saleorder_b add column if not exists idbaseunit varchar(36), add column if not exists idwarehouse varchar(36);
alter table st_currentstock add column if not exists onwaybasequantity numeric(28,8), add column if not exists forsaleorderbasequantity numeric(28,8),
  add column if not exists saledeliverybasequantity numeric(28,8), add column if not exists forsaledispatchbasequantity numeric(28,8),
  add column if not exists materialforsendbasequantity numeric(28,8), add column if not exists transfordispatchbasequantity numeric(28,8),
  add column if not exists otherfordispatchbasequantity numeric(28,8), add column if not exists producefordispatchbasequantity numeric(28,8);
-- (088 MenuBP.FindListWithAll, ConvertData) the menus shown in the designer's menu trees, with their account type, number,
-- subsystem and rights control flag
alter table eap_menu add column if not exists visibility int default 1;
alter table eap_menu add column if not exists accounttype int;
alter table eap_menu add column if not exists autoid int;
alter table eap_menu add column if not exists subid varchar(50);
alter table eap_menu add column if not exists iscontrol boolean;
-- (040/041 reference pages) a reference's names as the IDE's reference card keeps them (RefSetDTO) and its tree
-- entity's id (089 ReferList), and the parent of an inventory class (the class tree of the inventory reference)
alter table eap_refset add column if not exists categorydata varchar(100);
alter table eap_refset add column if not exists categorytree varchar(200);
alter table eap_refset add column if not exists categorytreeid varchar(36);
alter table eap_refset add column if not exists solutionname varchar(100);
alter table eap_refset add column if not exists treelevelgradefield varchar(100);
alter table eap_refset add column if not exists treetitle varchar(100);
alter table aa_inventoryclass add column if not exists idparent varchar(36);
-- (044 restart costing) the warehouses and production receipts chosen for the next cost recalculation, and the production
-- order a receipt comes from
create table if not exists st_costingchoice (position int, id varchar(36));
alter table st_rdrecord add column if not exists idproductionorder varchar(36);
-- (092, 093, 096 reports) the ledger, retail and stock-age columns and tables the reports read: a user's age brackets
-- (st_ageanalysisrptset), the receipt and dispatch styles (aa_rdstyle)
alter table st_subsidiarybook add column if not exists saleordercode varchar(200), add column if not exists vouchercodeflowunite varchar(200);
create table if not exists aa_dr_member (id varchar(36) primary key);
alter table re_retail add column if not exists idmember varchar(36);
create table if not exists st_ageanalysisrptset (id varchar(36) primary key, userid varchar(36), reportname varchar(100), days int);
alter table aa_inventory add column if not exists latestcost numeric(28,8);
alter table aa_inventory add column if not exists valuetype varchar(36);
alter table st_rdrecord add column if not exists ismergedflow smallint default 0;
alter table st_subsidiarybook add column if not exists backvoucher smallint default 0, add column if not exists code varchar(50);
alter table st_rdrecord_b add column if not exists idsourcevouchertypebymergedflow varchar(36), add column if not exists idbusitypebymergedflow varchar(36);
alter table st_rdrecord add column if not exists createdtime timestamp;
create table if not exists aa_rdstyle (id varchar(36) primary key);
alter table aa_rdstyle add column if not exists code varchar(50), add column if not exists name varchar(200);
alter table aa_busitype add column if not exists name varchar(200);
alter table st_rdrecord_b add column if not exists sourcevoucherid varchar(36), add column if not exists sourcevouchercode varchar(50);
-- (096 location reports) the location adjustment voucher's code
alter table st_positionadjustvoucher add column if not exists code varchar(50), add column if not exists createdtime timestamp;
-- (096 RDSRunningAccountRpt) the stock vouchers' lines as the running account reads them, one row a line, in (rddirectionflag 1) or out,
-- with their item's and warehouse's code and name
do $$ begin if exists (select 1 from pg_tables where tablename = 'st_rdadjust') then drop table st_rdadjust; end if; end $$;
alter table st_rdrecord add column if not exists memo varchar(500);
alter table st_rdrecord_b add column if not exists saleorderid varchar(36), add column if not exists sourcevouchercodebymergedflow varchar(50);
create or replace view st_rdadjust as
  select b.id, r.id as idrdrecord, r.code as rdrecordcode, r.code, r.voucherdate, r.idvouchertype, r.voucherstate, r.idpartner, r.iddepartment,
    r.idclerk, r.idrdstyle, r.idbusitype, r.idmarketingorgan, coalesce(b.idsourcevouchertype, r.idsourcevouchertype) as idsourcevouchertype,
    r.ismergedflow, r.createdtime, r.memo, b.idinventory, b.idwarehouse, b.idbaseunit, b.idsubunit, b.idproject, b.batch, b.productiondate,
    b.expirydate, b.invbarcode as inventorybarcode, b.saleordercode, b.saleorderid, b.sourcevoucherid, b.sourcevouchercode,
    b.sourcevoucherdetailid, b.sourcevouchercodebymergedflow, b.freeitem0, b.freeitem1, b.freeitem2, b.freeitem3, b.freeitem4, b.freeitem5,
    b.freeitem6, b.freeitem7, b.freeitem8, b.freeitem9,
    case when r.rddirectionflag = 1 then b.basequantity else 0 end as arrivalbasequantity,
    case when r.rddirectionflag = 1 then b.subquantity else 0 end as arrivalsubquantity,
    case when r.rddirectionflag = 1 then b.amount else 0 end as arrivalamount,
    case when r.rddirectionflag = 1 then b.price else 0 end as arrivalprice,
    case when r.rddirectionflag = 1 then 0 else b.basequantity end as dispatchbasequantity,
    case when r.rddirectionflag = 1 then 0 else b.subquantity end as dispatchsubquantity,
    case when r.rddirectionflag = 1 then 0 else b.amount end as dispatchamount,
    case when r.rddirectionflag = 1 then 0 else b.price end as dispatchprice,
    i.code as inventorycode, i.name as inventory, w.code as warehousecode, w.name as warehouse
  from st_rdrecord_b b join st_rdrecord r on r.id = b.idrdrecorddto left join aa_inventory i on i.id = b.idinventory
    left join aa_warehouse w on w.id = b.idwarehouse;
-- (092, 093, 096 reports) columns and tables the reports' own expressions read: a purchase unit, a single-unit flag, the
-- receipts' and strike balances' settled amounts
alter table aa_inventory add column if not exists idunitbypurchase varchar(36);
alter table sa_saleinvoicesourcerelation add column if not exists idsourcevouchertype varchar(36), add column if not exists voucherid varchar(36);
alter table aa_unit add column if not exists issingleunit smallint;
alter table arap_receivepayment_b add column if not exists origcurrentamount numeric(28,8), add column if not exists currentamount numeric(28,8);
create table if not exists arap_strikebalance (id varchar(36) primary key, voucherstate varchar(36), idbusitype varchar(36),
  idfirstpartner varchar(36), idsecondpartner varchar(36));
create table if not exists arap_strikebalance_firstdetail (id varchar(36) primary key, idarapstrikebalancedto varchar(36),
  voucherdetailid varchar(36), origcurrentamount numeric(28,8), currentamount numeric(28,8));
create table if not exists arap_strikebalance_seconddetail (id varchar(36) primary key, idarapstrikebalancedto varchar(36),
  voucherdetailid varchar(36), origcurrentamount numeric(28,8), currentamount numeric(28,8));
alter table st_subsidiarybook add column if not exists idvouchertypeflowunite varchar(36);
-- (i12: 064 SMSTemplate, 055 vouchermanualsendrule) message templates of a message object (ISMSTemplate), the fields development set
-- up for the messages of a DTO (getDTODevelopFields), and the associations of a voucher type's messages (IMessageAssociateInfo)
create table if not exists sm_smstemplate (id varchar(36) primary key, code varchar(100), name varchar(100), messageobject varchar(100),
  selectfields text, subjecttitle varchar(1000), subjectvalue varchar(1000), bodytitle varchar(1000), sendnum int default -1, messagetype varchar(36));
create table if not exists sm_dtodevelopfield (dtoname varchar(100), fieldname varchar(100));
create table if not exists sm_messageassociateinfo (id varchar(36) primary key, code varchar(100), name varchar(100), messageobject varchar(100),
  associatetype varchar(36), associatefield varchar(200), associateselectfield varchar(200));
-- (i12: 062 UserDefineItems) the definitions of the user-defined fields: a DTO's own (dtoname), or public ones (ispublic, by head
-- or body type); the columns of UserDefineItemInfo
create table if not exists eap_userdefineitem (id varchar(36) primary key, dtoname varchar(100), fieldname varchar(100), type int,
  ispublic smallint default 0, title varchar(200), originaltitle varchar(200), fieldtype varchar(50), isdecimal smallint, precision int,
  defaultvalue varchar(200), valuefrom varchar(50), expression varchar(500), expressiontips varchar(500), userprompt varchar(500),
  maxlength int, enumname varchar(100), refdtoname varchar(100), reflinkfield varchar(100), refshowfield varchar(100),
  tabpagename varchar(100), voucherids varchar(1000), vouchernames varchar(1000), visible smallint default 1, allownone smallint default 1,
  editreadonly smallint default 0, recordvalue smallint default 0);
-- (i12: 055 vouchermanualsendrule GetSendTime) the enumeration items the code names by id: when a voucher's message is sent (on
-- save, on audit, in the approval workflow)
insert into eap_enumitem (id, code, name) values ('94F00FC8-BCB7-438F-8EA9-39C0B43C757F', 'Save', '保存时'),
  ('0BAD080E-7013-4933-9B21-02A27E7EB6A2', 'Audit', '审核时'), ('A2CF2332-FD60-4F9B-ACB8-E0CE3CB4145C', 'WF', '审批流')
  on conflict (id) do nothing;
-- (i12: 055 vouchermanualsendrule) the voucher message rules (IVoucherMessageRule): a rule, its send times and its other receivers,
-- the columns of their DTOs
create table if not exists sm_vouchermessagerule (id varchar(36) primary key, code varchar(100), name varchar(200), associatereceiver varchar(1000),
  sms smallint, mail smallint, internalmessage smallint, sns smallint, searchwhere text, messagetype varchar(36), idmessageobject varchar(100),
  template varchar(100), category varchar(36), iduser varchar(36), priority varchar(36), sendtime varchar(36), idsmstemplatedto varchar(36));
create table if not exists sm_vouchermessagesendtime (id varchar(36) primary key, idsm_vouchermessagerule varchar(36), sendtime varchar(36));
create table if not exists sm_messagereceivers (id varchar(36) primary key, idmessagerule varchar(36), email varchar(200), phone varchar(50),
  department varchar(100), idpersondto varchar(36), personcode varchar(50), personname varchar(100), iduserdto varchar(36),
  useraccount varchar(50), username varchar(100), messagetype varchar(36), idmember varchar(36));
-- the entity property of a search item (094 SaleOrderRankRpt marks the user-defined items of its search as the system's)
alter table eap_searchitem_ext add column if not exists dtoprop varchar(200);
-- (093 SaleOrderSumRpt, SaleOrderDetailRpt) the execution state of each sale order line, which the reports read after running
-- Pro_SA_SaleOrderUpdateVoucherState: an order not unaudited is in force, its line not executed, under way or executed by the
-- base quantity its sale deliveries and sale dispatches (not unaudited) took from it. The ids are those VoucherType and
-- VoucherState make from their names (the sale order and the unaudited state).
alter table sa_saleorder_b add column if not exists detailvoucherstate varchar(50);
alter table sa_saledeliverysourcerelation add column if not exists basequantity numeric(28,8), add column if not exists subquantity numeric(28,8),
  add column if not exists idbaseunit varchar(36);
alter table st_rdrecordsourcerelation add column if not exists voucherid varchar(36), add column if not exists idrdrecorddetaildto varchar(36),
  add column if not exists basequantity numeric(28,8), add column if not exists subquantity numeric(28,8), add column if not exists idbaseunit varchar(36);
create or replace procedure pro_sa_saleorderupdatevoucherstate() language sql as $$
  update sa_saleorder_b b set detailvoucherstate = s.state from (select l.id, case when o.voucherstate = 'F9382FC4-667E-03BF-4D73-0DFC5E29279B'
      then null when x.executed = 0 then '生效未执行' when x.executed < l.basequantity then '执行中' else '执行完' end as state
    from sa_saleorder_b l join sa_saleorder o on o.id = l.idsaleorderdto cross join lateral (select
      coalesce((select sum(r.basequantity) from sa_saledeliverysourcerelation r join sa_saledelivery d on d.id = r.voucherid
        where r.sourcevoucherdetailid = l.id and r.idsourcevouchertype = '6CD59336-6142-EDFD-82F2-8B774BF8575C'
        and d.voucherstate <> 'F9382FC4-667E-03BF-4D73-0DFC5E29279B'), 0)
      + coalesce((select sum(r.basequantity) from st_rdrecordsourcerelation r join st_rdrecord d on d.id = r.voucherid
        where r.sourcevoucherdetailid = l.id and r.idsourcevouchertype = '6CD59336-6142-EDFD-82F2-8B774BF8575C'
        and d.idvouchertype in ('BB007F33-C0F0-4A19-8588-1E0E314D1F56', 'EB475F0D-3379-4568-BB37-77877E830594')
        and d.voucherstate <> 'F9382FC4-667E-03BF-4D73-0DFC5E29279B'), 0) as executed) x) s
  where s.id = b.id;
$$;
-- (093 sales voucher reports, db/reports-sales.sql) the columns their SQL reads: a stock line's dispatch cost adjustment, a delivery
-- line's source voucher code, the quantity of a stock line's source relation
alter table st_rdrecord_b add column if not exists dispatchadjust numeric(28,8);
alter table sa_saledelivery_b add column if not exists sourcevouchercode varchar(100);
alter table st_rdrecordsourcerelation add column if not exists quantity numeric(28,8);
alter table sa_saleinvoice add column if not exists iscancel varchar(36);
-- the report page's views: the sale price list (094 SalePriceListController at SA/SalePriceQuery/SalePriceDetailRpt.aspx):
-- the columns of the delivery lines it lists (the column set SalePriceDetail; the line's id is the one its price detail takes) and
-- the search dialog (094 SalePriceSearch) of the menu AA5020 that the list opens (BAPView/Search.aspx?sysId=SA&mId=AA5020)
insert into eap_columnsetsolution (id, name, title, dtoname) values ('columnset-sa-pricedetail', 'SalePriceDetail', '销售价格明细',
  'SaleDeliveryDetailDTO') on conflict do nothing;
insert into eap_columnset (id, solutionid, colpos, field, caption, display, issystem) values
  ('columnset-sa-pricedetail-0', 'columnset-sa-pricedetail', 0, 'SaleDeliveryDetailDTO.ID', 'ID', 0, 1),
  ('columnset-sa-pricedetail-1', 'columnset-sa-pricedetail', 1, 'SaleDelivery.Code', '单据编号', 1, 0),
  ('columnset-sa-pricedetail-2', 'columnset-sa-pricedetail', 2, 'SaleDelivery.VoucherDate', '单据日期', 1, 0),
  ('columnset-sa-pricedetail-3', 'columnset-sa-pricedetail', 3, 'Inventory.Code', '存货编码', 1, 0),
  ('columnset-sa-pricedetail-4', 'columnset-sa-pricedetail', 4, 'Inventory.Name', '存货名称', 1, 0),
  ('columnset-sa-pricedetail-5', 'columnset-sa-pricedetail', 5, 'SaleDeliveryDetailDTO.OrigTaxPrice', '含税单价', 1, 0)
  on conflict do nothing;
insert into eap_menu (id, code, name, requesturl) values ('AA5020', 'AA5020', '销售价格明细', 'SA/SalePriceQuery/SalePriceDetailRpt.aspx')
  on conflict do nothing;
insert into eap_viewset (id, idmenu, name, title, viewcontroller) values ('viewset-sa-salepricesearch', 'AA5020', 'voucherSearchView',
  '销售价格明细查询', 'Ufida.T.SA.Report.LANVAVIA.SalePriceSearch') on conflict do nothing;
-- the report search dialogs not named after their report (the report page opens the one the view set named after the report's
-- search names): 094 SaleExcuteRptAdvanceSearch, which names the searches of the sale invoice detail and sum reports as its own;
-- CustomerCreditQuerySeach, the customer credit report's (its analysis direction filter and client handler are the report page's);
-- SalePriceFluctuationSearch, the sale price fluctuation report's
insert into eap_viewset (id, name, title, viewcontroller) values
  ('viewset-sa-invoicedetail-search', 'SA_SaleInvoiceDetailRpt', '销售发票明细表查询', 'Ufida.T.SA.Report.LANVAVIA.SaleExcuteRptAdvanceSearch'),
  ('viewset-sa-invoicesum-search', 'SA_SaleInvoiceSumRpt', '销售发票汇总表查询', 'Ufida.T.SA.Report.LANVAVIA.SaleExcuteRptAdvanceSearch'),
  ('viewset-sa-customercredit-search', 'SA_CustomerCreditQueryRpt', '客户信用查询', 'Ufida.T.SA.Report.LANVAVIA.CustomerCreditQuerySeach'),
  ('viewset-sa-pricefluct-search', 'SA_PriceFluctuationRpt', '销售价格波动分析查询', 'Ufida.T.SA.Report.LANVAVIA.SalePriceFluctuationSearch')
  on conflict do nothing;
-- (096 stock document reports) the items' barcodes as the delegated dispatch detail report joins them (AA_InventoryBarCode):
-- the barcodes of aa_invbarcode
create or replace view aa_inventorybarcode as select id, barcode, idinventorydto, idunit from aa_invbarcode;
-- the lines' quantities in their sub unit, which the assembly, shape and transfer sum reports show in the report sub-unit
alter table st_assemdetachvoucher_b add column if not exists subquantity numeric(28,8);
alter table st_shapevoucher_b add column if not exists subquantity numeric(28,8);
alter table st_transvoucher_b add column if not exists subquantity numeric(28,8);
-- the side of an assembly line (assembled or consumed) and of a shape line (in or out), by which the reports show a line's counterparts
alter table st_assemdetachvoucher_b add column if not exists type varchar(36);
alter table st_shapevoucher_b add column if not exists transformtype varchar(36);
-- the consigned processing settlements whose lines settle the delegated receipts' lines (096 DelegateReceiveExecuteRpt's DelegateSettleView)
create table if not exists mp_consignmanufacturesettlevoucher (id varchar(36) primary key);
alter table mp_consignmanufacturesettlevoucher add column if not exists code varchar(50);
create table if not exists mp_consignmanufacturesettlevoucher_b (id varchar(36) primary key);
alter table mp_consignmanufacturesettlevoucher_b add column if not exists idconsignmanufacturesettlevoucherdto varchar(36),
  add column if not exists sourcevoucherdetailid varchar(36), add column if not exists idsourcevouchertype varchar(36),
  add column if not exists quantity numeric(28,8), add column if not exists subquantity numeric(28,8),
  add column if not exists basequantity numeric(28,8), add column if not exists origtaxamount numeric(28,8),
  add column if not exists taxamount numeric(28,8);

-- stock ledger reports (096 RDS*): the ledger line's voucher and business type across merged flows (RDSInventoryDetailRpt)
alter table st_subsidiarybook add column if not exists voucheridflowunite varchar(36), add column if not exists idbusitypeflowunite varchar(36);
-- purchase settlements of stock receipts (the estimate balance report, TempValueBalanceRpt: what of each receipt line is settled)
create table if not exists st_purchasesettlevoucher (id varchar(36) primary key, code varchar(200), voucherdate timestamp, voucherstate varchar(36));
create table if not exists st_purchasesettlevoucher_b (id varchar(36) primary key, idpurchasesettlevoucherdto varchar(36),
  idrdrecorddetail varchar(36), idunit varchar(36), settleamount numeric(28,8), rdsettlequantity numeric(28,8));
alter table st_rdrecord_b add column if not exists feeamount numeric(28,8), add column if not exists feeadjust numeric(28,8),
  add column if not exists baseestimatedprice numeric(28,8), add column if not exists changerate numeric(28,8);
-- a report column's select expression longer than 500 characters (the expressions of the reports' columns)
alter table eap_reporttablecol alter column selectfieldname type varchar(4000);
-- (093 sales analysis reports) the store's warehouse that the purchase-sale-stock summary reads, the reference property of a
-- search item that the gross profit analysis page updates
alter table aa_dr_store add column if not exists idwarehouse varchar(36);
alter table eap_searchitem_ext add column if not exists refdtoprop varchar(200);
-- the items of the voucher state enum that the stock reports join (State.Code = '01' for audited vouchers) and whose ids the
-- reports and 038's audit filter name
insert into eap_enumitem (id, idenum, code, name) values ('CB61249F-8222-44E0-B177-61FBC108AB61', '5FAFB816-D4EC-4A04-883B-C45F7B8AB846', '01', '已审'),
  ('D6C5E975-900D-40D3-AEF0-5D189D230FB1', '5FAFB816-D4EC-4A04-883B-C45F7B8AB846', null, '未审') on conflict do nothing;
-- the account's quantity precision as a module option (094's order overview parses it), the same two places that the
-- account-info stand-in reads when the account sets none
insert into sm_accinformation (sysid, name, value) select 'UA', 'QuantityPrecision', '2'
  where not exists (select 1 from sm_accinformation where sysid = 'UA' and name = 'QuantityPrecision');
-- a report column's output expressions as a report's run writes them (096 StockAgeRpt's age columns)
alter table eap_reporttablecol alter column outputvalue type varchar(4000), alter column groupoutputvalue type varchar(4000),
  alter column footoutputvalue type varchar(4000);
-- the metadata designer: whether a node of a rights tree is a leaf (089 PrivilegeListController), and the state, drop-down style
-- and title rule of the control-type templates of query items (068 SearchItemBE reads them from the rows whose ItemId is all zeros)
alter table eap_menutree add column if not exists isendnode smallint;
alter table eap_searchitemctrlinfo_ext add column if not exists status int;
alter table eap_searchitemctrlinfo_ext add column if not exists dropdownstyle varchar(50);
alter table eap_searchitemctrlinfo_ext add column if not exists proptitlecanchange smallint;
-- (030/097 InventoryCentreController, 093/096 reports) an item's latest and average cost in each marketing organisation, which the
-- inventory centre's card shows when the account keeps stock by organisation
create table if not exists st_marketingorganinvprice (idinventory varchar(36), idmarketingorgan varchar(36), latestcost numeric(28,8),
  avagcost numeric(28,8));
-- (088 StdDbBP, the diff export) the metadata's ids compare as SQL Server's collation compares them: the export lower-cases the ids it
-- reads and asks each database for them again (id in ('ide02')), the shipped ids are upper case
do $$ declare t text; begin
  foreach t in array array['eap_menu', 'eap_busoperationmain', 'eap_busoperation', 'eap_dto', 'eap_dtoproperty', 'eap_voucher', 'eap_vouchertab',
      'eap_vouchercontrols', 'eap_vouchertable', 'eap_vouchertablecolumn', 'eap_viewset', 'eap_viewsetitem', 'eap_searchinfo_ext',
      'eap_searchitem_ext', 'eap_searchitemctrlinfo_ext', 'eap_searchplaninfo_ext', 'eap_searchplanitem_ext', 'eap_columnsetsolution',
      'eap_columnset', 'eap_refset', 'eap_menutreerelation', 'eap_functionauth', 'eap_fieldauth', 'sm_codingrulerelationwithprefixion',
      'sm_vouchertype'] loop
    if (select collation_name from information_schema.columns where table_name = t and column_name = 'id') is distinct from 'ufidat_ci' then
      execute format('alter table %I alter column id type varchar(36) collate ufidat_ci', t);
    end if;
  end loop; end $$;
-- (096 ExpiredRpt) the prices its price sources read: an item's price of each costing method (InvSCost1..10, which its SQL compares
-- with '': text), the main unit among an item's units, the latest sale price per unit that the price trace keeps, and
-- the time a sale voucher was made (the newest voucher of the organisation gives its latest sale price of an item elsewhere)
alter table aa_inventoryprice add column if not exists invscost1 varchar(50), add column if not exists invscost2 varchar(50),
  add column if not exists invscost3 varchar(50), add column if not exists invscost4 varchar(50), add column if not exists invscost5 varchar(50),
  add column if not exists invscost6 varchar(50), add column if not exists invscost7 varchar(50), add column if not exists invscost8 varchar(50),
  add column if not exists invscost9 varchar(50), add column if not exists invscost10 varchar(50);
alter table aa_unit add column if not exists ismainunit smallint;
create table if not exists aa_inventorypricetrace (idinventory varchar(36), idunit varchar(36), latestsaleprice numeric(28,8));
alter table sa_saledelivery add column if not exists createdtime timestamp;
alter table sa_saleinvoice add column if not exists createdtime timestamp;
alter table sa_saleinvoice_b add column if not exists code varchar(50);
-- (093 sales order trace) the receivable-to-payable offsets that the trace lists: their code, date, organisation and total, the lines'
-- item code and name, and the partners' own fields
alter table arap_strikebalance add column if not exists code varchar(50), add column if not exists voucherdate timestamp,
  add column if not exists idmarketingorgan varchar(36), add column if not exists origcurrenttotalamount numeric(28,8);
alter table arap_strikebalance_firstdetail add column if not exists detailcode varchar(200), add column if not exists detailname varchar(200);
alter table aa_partner add column if not exists priuserdefnvc1 varchar(200), add column if not exists priuserdefnvc2 varchar(200),
  add column if not exists priuserdefnvc3 varchar(200), add column if not exists priuserdefnvc4 varchar(200),
  add column if not exists priuserdefnvc5 varchar(200), add column if not exists priuserdefdecm1 numeric(28,8),
  add column if not exists priuserdefdecm2 numeric(28,8), add column if not exists priuserdefdecm3 numeric(28,8),
  add column if not exists priuserdefdecm4 numeric(28,8), add column if not exists priuserdefdecm5 numeric(28,8);
-- the receipts that the trace lists through a delivery, an invoice or the order, and the product receipts through their trace
alter table arap_receivepayment add column if not exists voucherdate timestamp, add column if not exists idpartner varchar(36),
  add column if not exists idmarketingorgan varchar(36), add column if not exists idbusitype varchar(36),
  add column if not exists isreceiveflag smallint, add column if not exists sourcevoucherid varchar(36),
  add column if not exists saleorderid varchar(36), add column if not exists origamount numeric(28,8),
  add column if not exists origallowances numeric(28,8), add column if not exists cancelorigamount numeric(28,8);
alter table arap_detail add column if not exists voucherid varchar(36), add column if not exists businesscode varchar(50);
alter table sa_saledelivery_b add column if not exists saleorderdetailid varchar(36);
alter table sa_saleinvoice_b add column if not exists saleorderdetailid varchar(36);
create table if not exists st_rdrecord_trace (id varchar(36) primary key, idrdrecorddetaildto varchar(36), sourcevoucherdetailid varchar(36));
alter table st_rdrecord_b add column if not exists saleorderdetailid varchar(36), add column if not exists manhour numeric(28,8);
alter table aa_department add column if not exists name varchar(200);
alter table eap_reportcarrieditem add column if not exists updatedby varchar(50);
alter table pu_purchaseorder_sourcerelation add column if not exists voucherid varchar(36), add column if not exists sourcevoucherid varchar(36);
