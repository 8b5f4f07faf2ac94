/*
 * Builds join maps for report SQL. Each public static method returns a new dictionary from alias
 * to the mapping that ReportSqlBuilder.GetLeftTableMapping produces. Its arguments are a table or
 * subquery, a join keyword, the alias or comma-separated aliases the entry's condition reads, the
 * join condition, and a flag. The flag is "true" only for the first entry, which carries the "
 * from" keyword and so is the base table. Every condition names tables by these dictionary keys,
 * so a key doubles as the SQL alias. Renaming a key means editing every condition that mentions
 * it. Nothing is shared between calls, and the methods do not depend on each other or on call
 * order.
 */
using Ufida.T.BAP.Util;
using Ufida.T.EAP.DataStruct.Entity;
using System;
using System.Collections.Generic;
namespace Ufida.T.ST.Report.Service
{

public partial class ST_ReportJoinDictionary
{
	/// <summary>
	/// Returns the map for the assembly and disassembly summary. The base is the detail table
	/// ST_AssemDetachVoucher_b under the alias AssemDetachVoucher_b, and the header, inventory,
	/// warehouse, units and lookups hang off it. Entries on the path to Project_ProjectClass chain
	/// Project to AssemDetachVoucher_b, and InventoryClass and Brand chain through Inventory. Each
	/// call builds a fresh dictionary, so callers may add or replace keys without affecting later
	/// calls.
	/// </summary>
	public static Dictionary<string, Dictionary<string, string>> GetAssemDetachSumLeftJoin()
	{
		Dictionary<string, Dictionary<string, string>> asemDetachSumLeftJoin = new Dictionary<string, Dictionary<string, string>>();
		// The base entry has no dependency and no condition, because it opens the FROM clause
		// rather than joining onto anything.
		asemDetachSumLeftJoin["AssemDetachVoucher_b"] = ReportSqlBuilder.GetLeftTableMapping("ST_AssemDetachVoucher_b ", " from", "", "", "true");
		// The header is inner-joined from the detail through idAssemDetachVoucherDTO. A detail row
		// whose header id finds no header row is dropped from any query that uses this alias.
		asemDetachSumLeftJoin["AssemDetachVoucher"] = ReportSqlBuilder.GetLeftTableMapping("ST_AssemDetachVoucher ", " inner join ", "AssemDetachVoucher_b", "AssemDetachVoucher.id=AssemDetachVoucher_b.idAssemDetachVoucherDTO", "false");
		asemDetachSumLeftJoin["AssemDetachVoucher_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan  ", " left join ", "AssemDetachVoucher", "AssemDetachVoucher.idmarketingOrgan=AssemDetachVoucher_MarketingOrgan.id", "false");
		// This is an inner join, so detail rows whose idinventory has no AA_Inventory row
		// disappear once Inventory is part of the query. InventoryClass and Brand depend on this
		// alias.
		asemDetachSumLeftJoin["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory  ", " inner join ", "AssemDetachVoucher_b", "AssemDetachVoucher_b.idinventory=Inventory.id", "false");
		asemDetachSumLeftJoin["InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass  ", " left join ", "Inventory", "Inventory.idInventoryClass=InventoryClass.id", "false");
		asemDetachSumLeftJoin["Department"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "AssemDetachVoucher", "AssemDetachVoucher.iddepartment=Department.id", "false");
		asemDetachSumLeftJoin["DispatchStyle"] = ReportSqlBuilder.GetLeftTableMapping("AA_RDStyle ", " left join ", "AssemDetachVoucher", "AssemDetachVoucher.idDispatchStyle=DispatchStyle.id", "false");
		asemDetachSumLeftJoin["ReceiveStyle"] = ReportSqlBuilder.GetLeftTableMapping("AA_RDStyle  ", " left join ", "AssemDetachVoucher", "AssemDetachVoucher.idReceiveStyle=ReceiveStyle.id", "false");
		// AA_Person is joined as a left join under the alias Clerk, so vouchers with no clerk keep
		// their row and get null clerk columns.
		asemDetachSumLeftJoin["Clerk"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person  ", " left join ", "AssemDetachVoucher", "AssemDetachVoucher.idClerk=Clerk.id", "false");
		asemDetachSumLeftJoin["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse  ", " inner join ", "AssemDetachVoucher_b", "AssemDetachVoucher_b.idwarehouse=Warehouse.id", "false");
		// VoucherType and BusinessType both read the header. VoucherType is an inner join and
		// BusinessType is a left join, so a missing voucher type drops the row while a missing
		// business type only nulls its columns.
		asemDetachSumLeftJoin["VoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " inner join ", "AssemDetachVoucher", "AssemDetachVoucher.idVoucherType= VoucherType.id", "false");
		// AA_Unit is joined twice, as BaseUnit with an inner join and as SubUnit with a left join.
		// The distinct keys let both copies coexist in one query, and a detail row without a sub
		// unit is still kept.
		asemDetachSumLeftJoin["BaseUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " inner join ", "AssemDetachVoucher_b", "AssemDetachVoucher_b.idBaseUnit=BaseUnit.id", "false");
		asemDetachSumLeftJoin["SubUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " left join ", "AssemDetachVoucher_b", "AssemDetachVoucher_b.idSubUnit=SubUnit.id", "false");
		// The subquery restricts eap_EnumItem to the items of a single enumeration, identified by
		// idEnum. VoucherState is then matched against the id of those items.
		asemDetachSumLeftJoin["State"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846' )  ", " left join ", "AssemDetachVoucher", "AssemDetachVoucher.VoucherState=State.id", "false");
		asemDetachSumLeftJoin["BusinessType"] = ReportSqlBuilder.GetLeftTableMapping("AA_BusiType  ", " left join ", "AssemDetachVoucher", "AssemDetachVoucher.idBusiType=BusinessType.id", "false");
		// This entry uses the same enum subquery pattern as State, but it is keyed by the detail
		// row's Type column and a different idEnum. For that reason it depends on
		// AssemDetachVoucher_b rather than on the header.
		asemDetachSumLeftJoin["AssemDetachType"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='63073F98-BAF7-4560-B52A-774FE7322260' ) ", " left join ", "AssemDetachVoucher_b", "AssemDetachVoucher_b.Type=AssemDetachType.id", "false");
		// Brand selects only ID, Code and Name from its enumeration's items and reads
		// Inventory.productInfo. Using it pulls Inventory's inner join into the query.
		asemDetachSumLeftJoin["Brand"] = ReportSqlBuilder.GetLeftTableMapping("(select ID,Code,Name from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37')  ", " left join ", "Inventory", "Inventory.productInfo = Brand.id", "false");
		asemDetachSumLeftJoin["Project"] = ReportSqlBuilder.GetLeftTableMapping("AA_Project", " left join ", "AssemDetachVoucher_b", "AssemDetachVoucher_b.idProject=Project.id", "false");
		asemDetachSumLeftJoin["Project_ProjectClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass ", " left join ", "Project", "Project.idclass=Project_ProjectClass.id", "false");
		return asemDetachSumLeftJoin;
	}

	/// <summary>
	/// Returns the map for the shape voucher summary. It has the same layout as the assembly map:
	/// the detail table ShapeVoucher_b is the base, the header is inner-joined, and lookups hang
	/// off either side. It differs in three places: the header condition, a TransformType entry,
	/// and BusinessType being an inner join.
	/// </summary>
	public static Dictionary<string, Dictionary<string, string>> GetShapeVoucherSumLeftJoin()
	{
		Dictionary<string, Dictionary<string, string>> shapeVoucherSumLeftJoin = new Dictionary<string, Dictionary<string, string>>();
		shapeVoucherSumLeftJoin["ShapeVoucher_b"] = ReportSqlBuilder.GetLeftTableMapping("ST_ShapeVoucher_b", " from", "", "", "true");
		// The header matches when either idShapeVoucherDTO or idShapeVoucher on the detail equals
		// its id. The parentheses keep the OR together when the builder combines this condition
		// with other SQL.
		shapeVoucherSumLeftJoin["ShapeVoucher"] = ReportSqlBuilder.GetLeftTableMapping("ST_ShapeVoucher  ", " inner join ", "ShapeVoucher_b", "(ShapeVoucher.id=ShapeVoucher_b.idShapeVoucherDTO or ShapeVoucher.id=ShapeVoucher_b.idShapeVoucher)", "false");
		shapeVoucherSumLeftJoin["ShapeVoucher_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan  ", " left join ", "ShapeVoucher", "ShapeVoucher.idmarketingOrgan=ShapeVoucher_MarketingOrgan.id", "false");
		shapeVoucherSumLeftJoin["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory  ", " inner join ", "ShapeVoucher_b", "ShapeVoucher_b.idinventory=Inventory.id", "false");
		shapeVoucherSumLeftJoin["InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass  ", " left join ", "Inventory", "Inventory.idInventoryClass=InventoryClass.id", "false");
		shapeVoucherSumLeftJoin["Department"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "ShapeVoucher", "ShapeVoucher.iddepartment=Department.id", "false");
		shapeVoucherSumLeftJoin["DispatchStyle"] = ReportSqlBuilder.GetLeftTableMapping("AA_RDStyle ", " left join ", "ShapeVoucher", "ShapeVoucher.idDispatchStyle=DispatchStyle.id", "false");
		shapeVoucherSumLeftJoin["ReceiveStyle"] = ReportSqlBuilder.GetLeftTableMapping("AA_RDStyle  ", " left join ", "ShapeVoucher", "ShapeVoucher.idReceiveStyle=ReceiveStyle.id", "false");
		shapeVoucherSumLeftJoin["Clerk"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person  ", " left join ", "ShapeVoucher", "ShapeVoucher.idClerk=Clerk.id", "false");
		// The warehouse is read from the detail row, not the header, and it is an inner join.
		// Detail rows without a matching AA_Warehouse row are dropped when Warehouse is used.
		shapeVoucherSumLeftJoin["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse  ", " inner join ", "ShapeVoucher_b", "ShapeVoucher_b.idwarehouse=Warehouse.id", "false");
		shapeVoucherSumLeftJoin["VoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " inner join ", "ShapeVoucher", "ShapeVoucher.idVoucherType= VoucherType.id", "false");
		shapeVoucherSumLeftJoin["BaseUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " inner join ", "ShapeVoucher_b", "ShapeVoucher_b.idBaseUnit=BaseUnit.id", "false");
		shapeVoucherSumLeftJoin["SubUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " left join ", "ShapeVoucher_b", "ShapeVoucher_b.idSubUnit=SubUnit.id", "false");
		shapeVoucherSumLeftJoin["State"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846' )  ", " left join ", "ShapeVoucher", "ShapeVoucher.VoucherState=State.id", "false");
		// TransformType joins the whole eap_EnumItem table, with no idEnum subquery. The match
		// rests only on the detail's TransformType equalling an item id.
		shapeVoucherSumLeftJoin["TransformType"] = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem  ", " left join ", "ShapeVoucher_b", "ShapeVoucher_b.TransformType=TransformType.id", "false");
		// Unlike the assembly map, BusinessType is an inner join here. Shape vouchers whose
		// idBusiType has no AA_BusiType row are excluded whenever this alias is selected.
		shapeVoucherSumLeftJoin["BusinessType"] = ReportSqlBuilder.GetLeftTableMapping("AA_BusiType  ", " inner join ", "ShapeVoucher", "ShapeVoucher.idBusiType=BusinessType.id", "false");
		shapeVoucherSumLeftJoin["Brand"] = ReportSqlBuilder.GetLeftTableMapping("(select ID,Code,Name from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37')  ", " left join ", "Inventory", "Inventory.productInfo = Brand.id", "false");
		shapeVoucherSumLeftJoin["Project"] = ReportSqlBuilder.GetLeftTableMapping("AA_Project", " left join ", "ShapeVoucher_b", "ShapeVoucher_b.idProject=Project.id", "false");
		shapeVoucherSumLeftJoin["Project_ProjectClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass ", " left join ", "Project", "Project.idclass=Project_ProjectClass.id", "false");
		return shapeVoucherSumLeftJoin;
	}

	/// <summary>
	/// Returns the map for the transfer voucher summary. TransVoucher_b is the base, the header is
	/// inner-joined through idTransVoucherDTO, and warehouses come from the header instead of the
	/// detail. A SourceVoucherType lookup on the detail is included.
	/// </summary>
	public static Dictionary<string, Dictionary<string, string>> GetTransVoucherSumLeftJoin()
	{
		Dictionary<string, Dictionary<string, string>> transVoucherSumLeftJoin = new Dictionary<string, Dictionary<string, string>>();
		transVoucherSumLeftJoin["TransVoucher_b"] = ReportSqlBuilder.GetLeftTableMapping("ST_TransVoucher_b", " from", "", "", "true");
		transVoucherSumLeftJoin["TransVoucher"] = ReportSqlBuilder.GetLeftTableMapping("ST_TransVoucher  ", " inner join ", "TransVoucher_b", "TransVoucher.id=TransVoucher_b.idTransVoucherDTO", "false");
		transVoucherSumLeftJoin["TransVoucher_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan  ", " left join ", "TransVoucher", "TransVoucher.idmarketingOrgan=TransVoucher_MarketingOrgan.id", "false");
		transVoucherSumLeftJoin["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory  ", " inner join ", "TransVoucher_b", "TransVoucher_b.idinventory=Inventory.id", "false");
		transVoucherSumLeftJoin["InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass  ", " left join ", "Inventory", "Inventory.idInventoryClass=InventoryClass.id", "false");
		transVoucherSumLeftJoin["Department"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "TransVoucher", "TransVoucher.iddepartment=Department.id", "false");
		transVoucherSumLeftJoin["DispatchStyle"] = ReportSqlBuilder.GetLeftTableMapping("AA_RDStyle ", " left join ", "TransVoucher", "TransVoucher.idDispatchStyle=DispatchStyle.id", "false");
		transVoucherSumLeftJoin["ReceiveStyle"] = ReportSqlBuilder.GetLeftTableMapping("AA_RDStyle  ", " left join ", "TransVoucher", "TransVoucher.idReceiveStyle=ReceiveStyle.id", "false");
		transVoucherSumLeftJoin["Clerk"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person  ", " left join ", "TransVoucher", "TransVoucher.idClerk=Clerk.id", "false");
		// AA_Warehouse is aliased twice, through the header's idInwarehouse and idOutwarehouse.
		// Both are inner joins, so selecting either one drops transfers whose corresponding
		// warehouse id matches no row.
		transVoucherSumLeftJoin["InWarehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse  ", " inner join ", "TransVoucher", "TransVoucher.idInwarehouse=InWarehouse.id", "false");
		transVoucherSumLeftJoin["OutWarehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse  ", " inner join ", "TransVoucher", "TransVoucher.idOutwarehouse=OutWarehouse.id", "false");
		transVoucherSumLeftJoin["VoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " inner join ", "TransVoucher", "TransVoucher.idVoucherType= VoucherType.id", "false");
		transVoucherSumLeftJoin["BaseUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " inner join ", "TransVoucher_b", "TransVoucher_b.idBaseUnit=BaseUnit.id", "false");
		transVoucherSumLeftJoin["SubUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " left join ", "TransVoucher_b", "TransVoucher_b.idSubUnit=SubUnit.id", "false");
		transVoucherSumLeftJoin["State"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846' )  ", " left join ", "TransVoucher", "TransVoucher.VoucherState=State.id", "false");
		transVoucherSumLeftJoin["BusinessType"] = ReportSqlBuilder.GetLeftTableMapping("AA_BusiType  ", " inner join ", "TransVoucher", "TransVoucher.idBusiType=BusinessType.id", "false");
		transVoucherSumLeftJoin["Brand"] = ReportSqlBuilder.GetLeftTableMapping("(select ID,Code,Name from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37')  ", " left join ", "Inventory", "Inventory.productInfo = Brand.id", "false");
		// The join keyword here is passed as "left join" without the surrounding spaces the other
		// entries carry.
		transVoucherSumLeftJoin["Project"] = ReportSqlBuilder.GetLeftTableMapping("AA_Project", "left join", "TransVoucher_b", "TransVoucher_b.idProject=Project.id", "false");
		transVoucherSumLeftJoin["Project_ProjectClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass ", " left join ", "Project", "Project.idclass=Project_ProjectClass.id", "false");
		// SourceVoucherType is a third alias of SM_VoucherType, beside VoucherType, and is
		// left-joined from the detail's idSourceVoucherType. Rows without a source type keep null
		// columns.
		transVoucherSumLeftJoin["SourceVoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " left join ", "TransVoucher_b", "TransVoucher_b.idSourceVoucherType=SourceVoucherType.id", "false");
		return transVoucherSumLeftJoin;
	}

	/// <summary>
	/// Returns the map for the receipt and dispatch summary, where the single table ST_RDDetail,
	/// aliased RDRecord, is the base. Every other entry reads RDRecord directly, except
	/// InventoryClass, PartnerClass and Project_ProjectClass, which chain one step further.
	/// </summary>
	public static Dictionary<string, Dictionary<string, string>> GetRDSSummaryLeftJoinDictionary()
	{
		Dictionary<string, Dictionary<string, string>> dictionary = new Dictionary<string, Dictionary<string, string>>();
		dictionary["RDRecord"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDDetail", " from ", "", "", "true");
		dictionary["RDRecord_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan  ", " left join ", "RDRecord", "RDRecord.idmarketingOrgan=RDRecord_MarketingOrgan.id", "false");
		dictionary["Clerk"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person  ", " left join  ", "RDRecord", "RDRecord.idClerk=Clerk.id", "false");
		dictionary["RDStyle"] = ReportSqlBuilder.GetLeftTableMapping("AA_RDStyle  ", " left join  ", "RDRecord", "RDRecord.idRDStyle=RDStyle.id", "false");
		dictionary["Department"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join  ", "RDRecord", "RDRecord.iddepartment=Department.id", "false");
		// Inventory and Warehouse are the inner joins among RDRecord's direct lookups, along with
		// VoucherType. Selecting any of them drops detail rows whose id finds no match.
		dictionary["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory  ", " inner join  ", "RDRecord", "RDRecord.idinventory=Inventory.id", "false");
		dictionary["InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass  ", " left join  ", "Inventory", "Inventory.idInventoryClass=InventoryClass.id", "false");
		dictionary["Partner"] = ReportSqlBuilder.GetLeftTableMapping("AA_Partner  ", " left join  ", "RDRecord", "RDRecord.idpartner=Partner.id", "false");
		// This is a left join onto a left-joined partner. When the partner is null, the class
		// columns are null and the row is kept, so records without a partner still appear.
		dictionary["PartnerClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", " left join  ", "Partner", "Partner.idpartnerClass=PartnerClass.id", "false");
		// In this map both unit aliases are left joins, so a row missing its base unit is kept,
		// whereas the voucher summaries above inner-join BaseUnit.
		dictionary["BaseUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " left join  ", "RDRecord", "RDRecord.idBaseUnit=BaseUnit.id", "false");
		dictionary["SubUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " left join  ", "RDRecord", "RDRecord.idSubUnit=SubUnit.id", "false");
		dictionary["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse ", " inner join  ", "RDRecord", "RDRecord.idwarehouse=Warehouse.id", "false");
		dictionary["VoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " inner join  ", "RDRecord", "RDRecord.idVoucherType= VoucherType.id", "false");
		// SourceVoucherType and VoucherType are both SM_VoucherType and both read RDRecord. They
		// differ in the id column and in the join kind, left versus inner.
		dictionary["SourceVoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " left join  ", "RDRecord", "RDRecord.idSourceVoucherType=SourceVoucherType.id", "false");
		dictionary["BusinessType"] = ReportSqlBuilder.GetLeftTableMapping("AA_BusiType  ", " left join  ", "RDRecord", "RDRecord.idBusiType=BusinessType.id", "false");
		dictionary["State"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846' )  ", " left join  ", "RDRecord", "RDRecord.VoucherState=State.id", "false");
		dictionary["Project"] = ReportSqlBuilder.GetLeftTableMapping("AA_Project", " left join  ", "RDRecord", "RDRecord.idProject=Project.id", "false");
		// This entry hangs off the alias Project, so it can only be joined when Project is joined.
		dictionary["Project_ProjectClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass ", " left join ", "Project", "Project.idclass=Project_ProjectClass.id", "false");
		return dictionary;
	}

	/// <summary>
	/// Returns the map for the receipt-to-dispatch trace report, whose base is the table or
	/// expression named by tempDBName under the alias RDSTrace. The receipt side is ST_RDRecord and
	/// ST_RDRecord_b joined as RRecord and RRecord_b through the trace's inVoucherID and
	/// inVoucherDetailID. The dispatch side is the same tables joined as DRecord and DRecord_b
	/// through OutVoucherID and OutVoucherDetailID. Lookups are prefixed or named to keep the two
	/// sides apart. VoucherType and DVoucherType embed the system begin date read once per call.
	/// </summary>
	public static Dictionary<string, Dictionary<string, string>> GetRDSTraceLeftJoin(string tempDBName)
	{
		Dictionary<string, Dictionary<string, string>> dictionary = new Dictionary<string, Dictionary<string, string>>();
		// The begin date is fetched and converted on every call, then written into the VoucherType
		// and DVoucherType conditions through string interpolation. The SQL text therefore uses
		// DateTime's default string form for the current culture.
		DateTime dateTime = Convert.ToDateTime(ReportDateHelper.GetSysBeginDate());
		// A null tempDBName is replaced by an empty string, so the base mapping is always given a
		// string rather than null.
		dictionary["RDSTrace"] = ReportSqlBuilder.GetLeftTableMapping(tempDBName ?? "", " from", "", "", "true");
		// Header and detail are joined separately from the trace row, not header to detail.
		// RRecord_b does not depend on RRecord, and either can be selected alone.
		dictionary["RRecord"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord  ", " left join ", "RDSTrace", "RDSTrace.inVoucherID=RRecord.id", "false");
		dictionary["RRecord_b"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord_b  ", " left join ", "RDSTrace", "RDSTrace.inVoucherDetailID=RRecord_b.id", "false");
		dictionary["RRecord_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan  ", " left join ", "RRecord", "RRecord.idmarketingOrgan=RRecord_MarketingOrgan.id", "false");
		// ReceiveStyle here wraps AA_RDStyle in a subquery and reads the receipt header's
		// IDRDStyle. DispatchStyle does the same for the dispatch header.
		dictionary["ReceiveStyle"] = ReportSqlBuilder.GetLeftTableMapping("(Select * from AA_RDStyle)", " left join ", "RRecord", "RRecord.IDRDStyle=ReceiveStyle.id", "false");
		// The business type comes from the receipt detail's idbusiTypeByMergedFlow column, not
		// from a header column as in the summary maps.
		dictionary["BusinessType"] = ReportSqlBuilder.GetLeftTableMapping("AA_Busitype  ", " left join ", "RRecord_b", "RRecord_b.idbusiTypeByMergedFlow=BusinessType.id", "false");
		dictionary["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse  ", " left join ", "RDSTrace", "RDSTrace.IDWarehouse=Warehouse.id", "false");
		dictionary["RClerk"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person  ", " left join ", "RRecord", "RRecord.IDClerk=RClerk.id", "false");
		// Vendor is AA_Partner minus the rows of one PartnerType value. Customer excludes a
		// different PartnerType value, so a partner absent from both exclusions can match either
		// alias.
		dictionary["Vendor"] = ReportSqlBuilder.GetLeftTableMapping("(select * from AA_Partner where PartnerType<>'0C90A0C3-960D-493A-869D-72D97189E4FC' )  ", " left join ", "RRecord", "RRecord.idpartner=Vendor.id", "false");
		dictionary["VendorClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", " left join ", "Vendor", "Vendor.idpartnerClass=VendorClass.id", "false");
		dictionary["Department"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "RRecord", "RRecord.iddepartment=Department.id", "false");
		// The alias is written SourceVouchertype in this condition, differing only in case from
		// the key.
		dictionary["SourceVoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " left join ", "RRecord_b", "RRecord_b.idsourceVoucherTypeByMergedFlow=SourceVouchertype.ID", "false");
		// The alias depends on RRecord, which its condition reads. RRecord itself is joined
		// through RDSTrace.
		dictionary["XVoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " left join ", "RRecord", "RRecord.idVoucherType=XVoucherType.id ", "false");
		// The condition picks the voucher type by comparing each trace row's VoucherDate to the
		// begin date. datediff(second, VoucherDate, begin) is begin minus VoucherDate, so a
		// voucher five seconds after the begin date gives -5 and takes the first two branches.
		// From the begin date on, ismergedflow '0' matches RRecord.idVoucherType. Value '1'
		// matches idVouchertypeFlowUnite, but only if SourceVoucherType's code differs from the
		// interpolated TransVoucher value. Before it, null or '0' matches idVouchertypeFlowUnite,
		// and '1' maps two listed flow ids to fixed type ids and any other id to itself. Rows
		// fitting no branch get null type columns, so SourceVoucherType must be joined too.
		dictionary["VoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " left join ", "RRecord,RDSTrace,SourceVoucherType", $"( datediff(second, RDSTrace.VoucherDate, '{dateTime}') <= 0 and RRecord.ismergedflow = '0' AND RRecord.idVoucherType=VoucherType.id )  or ( datediff(second, RDSTrace.VoucherDate, '{dateTime}') <= 0 and RRecord.ismergedflow = '1' and SourceVoucherType.code <>  '{BusinessVoucherTypeEnum.ST.TransVoucher}' and RDSTrace.idVouchertypeFlowUnite=VoucherType.id )  or ( datediff(second, RDSTrace.VoucherDate, '{dateTime}') > 0 and isnull(RRecord.ismergedflow, '0') = '0' and RDSTrace.idVouchertypeFlowUnite=VoucherType.id)  or ( datediff(second, RDSTrace.VoucherDate, '{dateTime}') > 0 and RRecord.ismergedflow = '1' and RDSTrace.idVouchertypeFlowUnite = '5399D7A6-8B61-459A-AC53-5C208D1BC871' AND '8813103D-65D9-4B58-8888-DBD028D4005F' = VoucherType.id)  or ( datediff(second, RDSTrace.VoucherDate, '{dateTime}') > 0 and RRecord.ismergedflow = '1' and RDSTrace.idVouchertypeFlowUnite = '5794D3DD-7FE4-4B5C-AF53-D21DDC13BF16' AND '201720E7-82F9-4C1F-AEA9-0892A121EACD' = VoucherType.id)  or ( datediff(second, RDSTrace.VoucherDate, '{dateTime}') > 0 and RRecord.ismergedflow = '1' and RDSTrace.idVouchertypeFlowUnite not in ('5399D7A6-8B61-459A-AC53-5C208D1BC871', '5794D3DD-7FE4-4B5C-AF53-D21DDC13BF16')   AND RDSTrace.idVouchertypeFlowUnite=VoucherType.id) ", "false");
		// The dispatch side mirrors the receipt side through the trace's OutVoucherID and
		// OutVoucherDetailID. Its lookups carry a D prefix or other names, such as DispatchStyle
		// and Customer, so both sides' copies of the same tables can appear in one query.
		dictionary["DRecord"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord  ", " left join ", "RDSTrace", "RDSTrace.OutVoucherID=DRecord.id", "false");
		dictionary["DRecord_b"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord_b  ", " left join ", "RDSTrace", "RDSTrace.OutVoucherDetailID=DRecord_b.id", "false");
		dictionary["DRecord_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan  ", " left join ", "DRecord", "DRecord.idmarketingOrgan=DRecord_MarketingOrgan.id", "false");
		dictionary["DispatchStyle"] = ReportSqlBuilder.GetLeftTableMapping("(Select * from AA_RDStyle)  ", " left join ", "DRecord", "DRecord.IDRDStyle=DispatchStyle.id", "false");
		dictionary["DBusinessType"] = ReportSqlBuilder.GetLeftTableMapping("AA_BusiType  ", " left join ", "DRecord_b", "DRecord_b.idbusiTypeByMergedFlow=DBusinessType.id", "false");
		dictionary["DClerk"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person  ", " left join ", "DRecord", "DRecord.IDClerk=DClerk.id", "false");
		dictionary["Customer"] = ReportSqlBuilder.GetLeftTableMapping("(select * from AA_Partner Where PartnerType<>'8E849744-D6F6-4A46-9428-7B438DF6BE54' )  ", " left join ", "DRecord", "DRecord.idpartner=Customer.id", "false");
		dictionary["CustomerClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", " left join ", "Customer", "Customer.idpartnerClass=CustomerClass.id", "false");
		dictionary["DDepartment"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "DRecord", "DRecord.iddepartment=DDepartment.id", "false");
		// The equality is written with the lookup alias first. SQL equality is symmetric, so it
		// matches the same rows as the receipt-side form.
		dictionary["DSourceVoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " left join ", "DRecord_b", "DSourceVoucherType.ID=DRecord_b.idsourceVoucherTypeByMergedFlow", "false");
		// This follows VoucherType's six branches, with three differences. The date test reads
		// DRecord.VoucherDate instead of the trace's. The later-dated merged case checks the
		// joined type's own code and matches DRecord.idSourceVoucherType. The earlier-dated
		// branches use RDSTrace.idOUTvouchertype with their own pair of mapped ids. With
		// ismergedflow '1' after the begin date, a type whose code equals the TransVoucher value
		// is never matched, leaving null columns.
		dictionary["DVoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " left join ", "RDSTrace,DRecord", $"( datediff(second, DRecord.VoucherDate, '{dateTime}') <= 0 and  DRecord.ismergedflow = '0' and DRecord.idVoucherType=DVoucherType.id)  or ( datediff(second, DRecord.VoucherDate, '{dateTime}') <= 0 and DRecord.ismergedflow = '1' and DVOUCHERType.code <> '{BusinessVoucherTypeEnum.ST.TransVoucher}' and  DRecord.idSourceVoucherType=DVoucherType.id)  or ( datediff(second, DRecord.VoucherDate, '{dateTime}') > 0 and isnull(DRecord.ismergedflow, '0') = '0' and RDSTrace.idOUTvouchertype=dVoucherType.id)  or ( datediff(second, DRecord.VoucherDate, '{dateTime}') > 0 and DRecord.ismergedflow = '1' and RDSTrace.idOUTvouchertype = '9A2C7C5A-A428-4669-AA40-0AA07758241B' AND '8813103D-65D9-4B58-8888-DBD028D4005F' = DVoucherType.id)  or ( datediff(second, DRecord.VoucherDate, '{dateTime}') > 0 and DRecord.ismergedflow = '1' and RDSTrace.idOUTvouchertype = 'BB007F33-C0F0-4A19-8588-1E0E314D1F56' AND '201720E7-82F9-4C1F-AEA9-0892A121EACD' = DVoucherType.id)  or ( datediff(second, DRecord.VoucherDate, '{dateTime}') > 0 and DRecord.ismergedflow = '1' and RDSTrace.idOUTvouchertype not in ('9A2C7C5A-A428-4669-AA40-0AA07758241B', 'BB007F33-C0F0-4A19-8588-1E0E314D1F56' ) AND RDSTrace.idOUTvouchertype=dVoucherType.id) ", "false");
		// Inventory is the only inner join in this map. Trace rows whose idinventory matches no
		// AA_Inventory row are removed whenever Inventory, or Brand, which depends on it, is
		// selected.
		dictionary["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory ", " inner join ", "RDSTrace", "RDSTrace.idinventory=Inventory.id", "false");
		// BaseUnit and Project read only the receipt detail RRecord_b. A trace row with no receipt
		// detail gets null unit and project columns even if it has a dispatch detail.
		dictionary["BaseUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", " left join ", "RRecord_b", "RRecord_b.idbaseunit=BaseUnit.id", "false");
		dictionary["Project"] = ReportSqlBuilder.GetLeftTableMapping("AA_Project", " Left  JOIN ", "RRecord_b", "RRecord_b.IDProject = Project.id", "false");
		dictionary["Project_ProjectClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass ", " left join ", "Project", "Project.idclass=Project_ProjectClass.id", "false");
		// Brand selects all columns of its enumeration's items here, whereas the summary maps
		// select only ID, Code and Name.
		dictionary["Brand"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37' )   ", " left join ", "Inventory", "Brand.ID=Inventory.productInfo", "false");
		return dictionary;
	}
}
}
