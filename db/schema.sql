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

-- Voucher templates and their parts, as 087's ExportTableDataToSQL scripts them
create table if not exists eap_voucher (id int primary key, name varchar(100), vouchername varchar(100));
create table if not exists eap_vouchertab (id int primary key, voucherid int, name varchar(100));
create table if not exists eap_vouchercontrols (id int primary key, voucherid int, name varchar(100));
create table if not exists eap_voucherwebcontrols (id int primary key, voucherid int, name varchar(100));
create table if not exists eap_vouchertable (id int primary key, voucherid int, name varchar(100));
create table if not exists eap_vouchertablecolumn (id int primary key, tableid int, name varchar(100));
create table if not exists eap_vouchertablecolumngroup (id int primary key, tableid int, name varchar(100));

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
create table if not exists sm_period (
  id serial primary key,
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
