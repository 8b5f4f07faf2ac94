/*
 * Supplies the join layouts for five stock reports that read document lines from ST_RDRecord_b.
 * Each public static method returns a new outer dictionary keyed by table alias. Each value comes
 * from ReportSqlBuilder.GetLeftTableMapping, given a table or parenthesised subquery, a join
 * keyword, the alias it hangs off and an ON condition written with those aliases. Every non-root
 * entry names a parent that is itself a key in the same dictionary, so the aliases form a tree
 * rooted at RDRecord_b. The methods share no state and need no call order. The four delegate
 * layouts share one core, and the temp-value balance layout keeps its own alias set.
 */
using System.Collections.Generic;
using System.Linq;
using Ufida.T.BAP.Util;
namespace Ufida.T.ST.Report.Service
{

/// <summary>
/// 存放报表LeftJoin配置的静态类
/// </summary>
public partial class ST_ReportJoinDictionary
{
    #region 已发货明细表——LeftJoin配置

    /// <summary>
    /// 已发货明细表——LeftJoin配置
    /// </summary>
    public static Dictionary<string, Dictionary<string, string>> GetDelegateDispatchDetailLeftJoin()
    {
        // A new outer dictionary is built on every call, so a caller that adds or removes aliases
        // does not change what the next call returns.
        Dictionary<string, Dictionary<string, string>> leftJoinDictionary = new Dictionary<string, Dictionary<string, string>>();
        // Root entry: the parent alias and condition are empty because nothing precedes it, and
        // only this entry gets " from" and the fifth argument "true". Every ON condition below
        // leads back to the RDRecord_b alias through its chain of parents.
        leftJoinDictionary["RDRecord_b"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord_b", " from","","","true");//主表：已发货单明细表
        // Inner join, so a line whose idRDRecordDTO matches no ST_RDRecord row drops out entirely.
        // RDRecord then serves as parent for currency, partner, department, clerk, style, voucher
        // type, business type and the two state aliases.
        leftJoinDictionary["RDRecord"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord  ", " inner join ", "RDRecord_b", "RDRecord_b.idRDRecordDTO=RDRecord.id");
        // The same key is assigned again near the end of this method, and the indexer replaces
        // rather than adds, so this value is not the one returned.
        leftJoinDictionary["Currency"] = ReportSqlBuilder.GetLeftTableMapping("AA_Currency  ", " left join ", "RDRecord", "RDRecord.idcurrency=Currency.id");
        // Inner join, so lines with no matching inventory row are excluded. Inventory is the
        // parent of InventoryClass and Brand, two levels below the root.
        leftJoinDictionary["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory  ", " inner join ", "RDRecord_b", "RDRecord_b.idinventory=Inventory.id");
        // Left join, so a line whose inventory has no class still appears, with InventoryClass
        // columns null.
        leftJoinDictionary["InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass  ", " left join ", "Inventory", "Inventory.idInventoryClass=InventoryClass.id");
        // AA_Partner is exposed under the alias Vendor. If a header has no partner, VendorClass,
        // PartnerDistrict, SaleDepartment and SaleMan are null too, because their conditions
        // compare against Vendor columns.
        leftJoinDictionary["Vendor"] = ReportSqlBuilder.GetLeftTableMapping("AA_Partner  ", " left join ", "RDRecord", "RDRecord.idpartner=Vendor.id");
        leftJoinDictionary["VendorClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", " left join ", "Vendor", "Vendor.idpartnerClass=VendorClass.id");
        // AA_Department is joined twice in this layout, here from the header and as SaleDepartment
        // from the partner. Distinct keys let both copies coexist, which is why aliases need not
        // equal table names.
        leftJoinDictionary["Department"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "RDRecord", "RDRecord.iddepartment=Department.id");
        leftJoinDictionary["PartnerDistrict"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerDistrict  ", " left join ", "Vendor", "Vendor.iddistrict=PartnerDistrict.id");
        // This comes from the partner's idsaledepartment, not the document's department, so it can
        // differ from Department on the same row.
        leftJoinDictionary["SaleDepartment"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "Vendor", "Vendor.idsaledepartment=SaleDepartment.id");
        // ReceiveStyle and the later RDStyle both join AA_RDStyle on the header's idRDStyle, so
        // both aliases resolve to the same row.
        leftJoinDictionary["ReceiveStyle"] = ReportSqlBuilder.GetLeftTableMapping("AA_RDStyle ", " left join ", "RDRecord", "RDRecord.idRDStyle=ReceiveStyle.id");
        // Clerk and SaleMan both read AA_Person. Clerk follows the header's idClerk, and SaleMan
        // follows the partner's idSaleMan.
        leftJoinDictionary["Clerk"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person  ", " left join ", "RDRecord", "RDRecord.idClerk=Clerk.id");
        leftJoinDictionary["SaleMan"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person  ", " left join ", "Vendor", "Vendor.idSaleMan=SaleMan.id");
        // Inner join on the base unit, so lines without a matching unit are excluded. SubUnit,
        // next, is a left join, so a missing sub-unit only leaves its columns null.
        leftJoinDictionary["BaseUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " inner join ", "RDRecord_b", "RDRecord_b.idBaseUnit=BaseUnit.id");
        leftJoinDictionary["SubUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " left join ", "RDRecord_b", "RDRecord_b.idSubUnit=SubUnit.id");
        // Inner join, so a line whose warehouse id matches no AA_Warehouse row does not appear.
        leftJoinDictionary["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse  ", " inner join ", "RDRecord_b", "RDRecord_b.idwarehouse=Warehouse.id");
        // This inner join drops headers whose idVoucherType has no match. SourceVoucherType reads
        // the same table from the line's idSourceVoucherType as a left join, null for lines
        // without a source.
        leftJoinDictionary["VoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " inner join ", "RDRecord", "RDRecord.idVoucherType=VoucherType.id");
        leftJoinDictionary["SourceVoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " left join ", "RDRecord_b", "RDRecord_b.idSourceVoucherType=SourceVoucherType.id");
        leftJoinDictionary["BusinessType"] = ReportSqlBuilder.GetLeftTableMapping("AA_BusiType  ", " left join ", "RDRecord", "RDRecord.idBusiType=BusinessType.id");
        // The first argument is a subquery restricting eap_EnumItem to one idEnum, so State
        // matches only items of that enumeration. Because of select *, every eap_EnumItem column
        // is reachable through State.
        leftJoinDictionary["State"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846' )  ", " left join ", "RDRecord", "RDRecord.VoucherState=State.id");
		// Same pattern with a different idEnum, keyed by the header's AccountState column. A
		// separate alias is needed because each subquery is limited to its own enumeration.
		leftJoinDictionary["AccountState"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='C536E71C-9021-48C1-B217-E2B8523E1E8E'  )  ", " left join ", "RDRecord", "RDRecord.AccountState=AccountState.id");		
		// Only ID, Code and Name are selected, so no other eap_EnumItem column can be referenced
		// through Brand. It hangs off Inventory through productInfo, not off the header.
		leftJoinDictionary["Brand"] = ReportSqlBuilder.GetLeftTableMapping("(select ID,Code,Name from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37')  ", " left join ", "Inventory", "Inventory.productInfo = Brand.id");
        // This assignment replaces the earlier Currency entry and is the one returned. It differs
        // only in the casing of idCurrency.
        leftJoinDictionary["Currency"] = ReportSqlBuilder.GetLeftTableMapping("AA_Currency  ", " left join ", "RDRecord", "RDRecord.idCurrency=Currency.id");
        // Left join from the line's idProject, so lines without a project keep null Project
        // columns.
        leftJoinDictionary["Project"] = ReportSqlBuilder.GetLeftTableMapping("AA_Project  ", " left join ", "RDRecord_b", "RDRecord_b.idProject=Project.id");
        // Depends on Project, so it is null whenever Project is null. The class comes from
        // Project.idclass.
        leftJoinDictionary["Project_ProjectClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass ", " left join ", "Project", "Project.idclass=Project_ProjectClass.id");
        // Same table and join column as ReceiveStyle, so a field list may use either alias and get
        // the same style row.
        leftJoinDictionary["RDStyle"] = ReportSqlBuilder.GetLeftTableMapping("AA_RDStyle  ", " left join ", "RDRecord", "Rdrecord.idrdstyle = RDStyle.ID");
        // Matched on the barcode text rather than an id. If several AA_InventoryBarCode rows share
        // one barCode, the line appears once per match.
        leftJoinDictionary["InventoryBar"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryBarCode  ", " left join ", "RDRecord_b", "RDRecord_b.InvBarCode=InventoryBar.barCode");
		// The returned dictionary holds 26 distinct aliases: the 22 of the dispatch summary layout
		// plus Project, Project_ProjectClass, RDStyle and InventoryBar.
		return leftJoinDictionary;
	}

    #endregion

    #region 已发货汇总表——LeftJoin配置

    /// <summary>
    /// 已发货汇总表——LeftJoin配置
    /// </summary>
    public static Dictionary<string, Dictionary<string, string>> GetDelegateDispatchSumLeftJoin()
    {
        // Holds the same 22 aliases with the same arguments as the first block of the dispatch
        // detail layout, without the project, style and barcode joins. Each layout is a separate
        // copy, so editing one leaves the others unchanged.
        Dictionary<string, Dictionary<string, string>> leftJoinDictionary = new Dictionary<string, Dictionary<string, string>>();
        // Root entry, the same as in every other method: empty parent and condition, " from", and
        // "true".
        leftJoinDictionary["RDRecord_b"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord_b", " from", "", "", "true");//主表：已发货单明细表
        // Inner join to the header. Lines without a header row are dropped before any header-level
        // alias can match.
        leftJoinDictionary["RDRecord"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord  ", " inner join ", "RDRecord_b", "RDRecord_b.idRDRecordDTO=RDRecord.id");
        leftJoinDictionary["Currency"] = ReportSqlBuilder.GetLeftTableMapping("AA_Currency  ", " left join ", "RDRecord", "RDRecord.idcurrency=Currency.id");
        leftJoinDictionary["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory  ", " inner join ", "RDRecord_b", "RDRecord_b.idinventory=Inventory.id");
        leftJoinDictionary["InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass  ", " left join ", "Inventory", "Inventory.idInventoryClass=InventoryClass.id");
        // Partner-level aliases VendorClass, PartnerDistrict, SaleDepartment and SaleMan all
        // depend on this left join.
        leftJoinDictionary["Vendor"] = ReportSqlBuilder.GetLeftTableMapping("AA_Partner  ", " left join ", "RDRecord", "RDRecord.idpartner=Vendor.id");
        leftJoinDictionary["VendorClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", " left join ", "Vendor", "Vendor.idpartnerClass=VendorClass.id");
        leftJoinDictionary["Department"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "RDRecord", "RDRecord.iddepartment=Department.id");
        leftJoinDictionary["PartnerDistrict"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerDistrict  ", " left join ", "Vendor", "Vendor.iddistrict=PartnerDistrict.id");
        leftJoinDictionary["SaleDepartment"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "Vendor", "Vendor.idsaledepartment=SaleDepartment.id");
        leftJoinDictionary["ReceiveStyle"] = ReportSqlBuilder.GetLeftTableMapping("AA_RDStyle ", " left join ", "RDRecord", "RDRecord.idRDStyle=ReceiveStyle.id");
        leftJoinDictionary["Clerk"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person  ", " left join ", "RDRecord", "RDRecord.idClerk=Clerk.id");
        leftJoinDictionary["SaleMan"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person  ", " left join ", "Vendor", "Vendor.idSaleMan=SaleMan.id");
        // BaseUnit and Warehouse, next, are inner joins, while SubUnit is a left join. Only the
        // first two can remove lines from the summary.
        leftJoinDictionary["BaseUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " inner join ", "RDRecord_b", "RDRecord_b.idBaseUnit=BaseUnit.id");
        leftJoinDictionary["SubUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " left join ", "RDRecord_b", "RDRecord_b.idSubUnit=SubUnit.id");
        leftJoinDictionary["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse  ", " inner join ", "RDRecord_b", "RDRecord_b.idwarehouse=Warehouse.id");
        // Inner join, so headers whose voucher type has no SM_VoucherType row are excluded from
        // the totals.
        leftJoinDictionary["VoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " inner join ", "RDRecord", "RDRecord.idVoucherType=VoucherType.id");
        leftJoinDictionary["SourceVoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " left join ", "RDRecord_b", "RDRecord_b.idSourceVoucherType=SourceVoucherType.id");
        leftJoinDictionary["BusinessType"] = ReportSqlBuilder.GetLeftTableMapping("AA_BusiType  ", " left join ", "RDRecord", "RDRecord.idBusiType=BusinessType.id");
        // Enumeration subquery as in the detail layout. Only items with this idEnum can match
        // VoucherState.
        leftJoinDictionary["State"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846' )  ", " left join ", "RDRecord", "RDRecord.VoucherState=State.id");
		leftJoinDictionary["AccountState"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='C536E71C-9021-48C1-B217-E2B8523E1E8E'  )  ", " left join ", "RDRecord", "RDRecord.AccountState=AccountState.id");		
        // Brand selects only ID, Code and Name and is reached through Inventory.productInfo.
        leftJoinDictionary["Brand"] = ReportSqlBuilder.GetLeftTableMapping("(select ID,Code,Name from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37')  ", " left join ", "Inventory", "Inventory.productInfo = Brand.id");
		// Returns 22 aliases. The Currency key is assigned once here, with lowercase idcurrency.
		return leftJoinDictionary;
	}

    #endregion

    #region 已收货明细表——LeftJoin配置

    /// <summary>
    /// 已收货明细表——LeftJoin配置
    /// </summary>
    public static Dictionary<string, Dictionary<string, string>> GetDelegateReceiveDetailLeftJoin()
    {
        // Alias for alias and argument for argument, this layout matches the dispatch summary one.
        // Nothing in these mappings separates receipt lines from dispatch lines, since the root
        // table and every join are identical.
        Dictionary<string, Dictionary<string, string>> leftJoinDictionary = new Dictionary<string, Dictionary<string, string>>();
        // Root entry on ST_RDRecord_b, built with the same arguments as in the dispatch methods.
        leftJoinDictionary["RDRecord_b"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord_b", " from", "", "", "true");//主表：已发货单明细表
        leftJoinDictionary["RDRecord"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord  ", " inner join ", "RDRecord_b", "RDRecord_b.idRDRecordDTO=RDRecord.id");
        leftJoinDictionary["Currency"] = ReportSqlBuilder.GetLeftTableMapping("AA_Currency  ", " left join ", "RDRecord", "RDRecord.idcurrency=Currency.id");
        // Inner join on inventory, so lines lacking an AA_Inventory match are excluded.
        leftJoinDictionary["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory  ", " inner join ", "RDRecord_b", "RDRecord_b.idinventory=Inventory.id");
        leftJoinDictionary["InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass  ", " left join ", "Inventory", "Inventory.idInventoryClass=InventoryClass.id");
        // AA_Partner appears under the alias Vendor here too, and the partner-level aliases hang
        // off it.
        leftJoinDictionary["Vendor"] = ReportSqlBuilder.GetLeftTableMapping("AA_Partner  ", " left join ", "RDRecord", "RDRecord.idpartner=Vendor.id");
        leftJoinDictionary["VendorClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", " left join ", "Vendor", "Vendor.idpartnerClass=VendorClass.id");
        leftJoinDictionary["Department"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "RDRecord", "RDRecord.iddepartment=Department.id");
        leftJoinDictionary["PartnerDistrict"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerDistrict  ", " left join ", "Vendor", "Vendor.iddistrict=PartnerDistrict.id");
        leftJoinDictionary["SaleDepartment"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "Vendor", "Vendor.idsaledepartment=SaleDepartment.id");
        leftJoinDictionary["ReceiveStyle"] = ReportSqlBuilder.GetLeftTableMapping("AA_RDStyle ", " left join ", "RDRecord", "RDRecord.idRDStyle=ReceiveStyle.id");
        leftJoinDictionary["Clerk"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person  ", " left join ", "RDRecord", "RDRecord.idClerk=Clerk.id");
        leftJoinDictionary["SaleMan"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person  ", " left join ", "Vendor", "Vendor.idSaleMan=SaleMan.id");
        leftJoinDictionary["BaseUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " inner join ", "RDRecord_b", "RDRecord_b.idBaseUnit=BaseUnit.id");
        leftJoinDictionary["SubUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " left join ", "RDRecord_b", "RDRecord_b.idSubUnit=SubUnit.id");
        leftJoinDictionary["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse  ", " inner join ", "RDRecord_b", "RDRecord_b.idwarehouse=Warehouse.id");
        // Inner join, so a header's voucher type must exist for its lines to appear.
        leftJoinDictionary["VoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " inner join ", "RDRecord", "RDRecord.idVoucherType=VoucherType.id");
        leftJoinDictionary["SourceVoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " left join ", "RDRecord_b", "RDRecord_b.idSourceVoucherType=SourceVoucherType.id");
        leftJoinDictionary["BusinessType"] = ReportSqlBuilder.GetLeftTableMapping("AA_BusiType  ", " left join ", "RDRecord", "RDRecord.idBusiType=BusinessType.id");
        // Enumeration subquery joined on the header's VoucherState, under the alias State.
        leftJoinDictionary["State"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846' )  ", " left join ", "RDRecord", "RDRecord.VoucherState=State.id");
		leftJoinDictionary["AccountState"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='C536E71C-9021-48C1-B217-E2B8523E1E8E'  )  ", " left join ", "RDRecord", "RDRecord.AccountState=AccountState.id");		
        leftJoinDictionary["Brand"] = ReportSqlBuilder.GetLeftTableMapping("(select ID,Code,Name from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37')  ", " left join ", "Inventory", "Inventory.productInfo = Brand.id");
		// Returns 22 aliases, identical to the dispatch summary layout.
		return leftJoinDictionary;
	}

    #endregion

    #region 已收货汇总表——LeftJoin配置

    /// <summary>
    /// 已收货汇总表——LeftJoin配置
    /// </summary>
    public static Dictionary<string, Dictionary<string, string>> GetDelegateReceiveSumLeftJoin()
    {
        // A fourth copy of the 22-alias core layout. A change to any shared join has to be
        // repeated in each copy for the layouts to stay the same.
        Dictionary<string, Dictionary<string, string>> leftJoinDictionary = new Dictionary<string, Dictionary<string, string>>();
        // Root entry on ST_RDRecord_b with " from" and "true".
        leftJoinDictionary["RDRecord_b"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord_b", " from", "", "", "true");//主表：已发货单明细表
        leftJoinDictionary["RDRecord"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord  ", " inner join ", "RDRecord_b", "RDRecord_b.idRDRecordDTO=RDRecord.id");
        leftJoinDictionary["Currency"] = ReportSqlBuilder.GetLeftTableMapping("AA_Currency  ", " left join ", "RDRecord", "RDRecord.idcurrency=Currency.id");
        // Inner join, so only lines whose inventory exists are summed.
        leftJoinDictionary["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory  ", " inner join ", "RDRecord_b", "RDRecord_b.idinventory=Inventory.id");
        leftJoinDictionary["InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass  ", " left join ", "Inventory", "Inventory.idInventoryClass=InventoryClass.id");
        leftJoinDictionary["Vendor"] = ReportSqlBuilder.GetLeftTableMapping("AA_Partner  ", " left join ", "RDRecord", "RDRecord.idpartner=Vendor.id");
        leftJoinDictionary["VendorClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", " left join ", "Vendor", "Vendor.idpartnerClass=VendorClass.id");
        leftJoinDictionary["Department"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "RDRecord", "RDRecord.iddepartment=Department.id");
        leftJoinDictionary["PartnerDistrict"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerDistrict  ", " left join ", "Vendor", "Vendor.iddistrict=PartnerDistrict.id");
        leftJoinDictionary["SaleDepartment"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "Vendor", "Vendor.idsaledepartment=SaleDepartment.id");
        leftJoinDictionary["ReceiveStyle"] = ReportSqlBuilder.GetLeftTableMapping("AA_RDStyle ", " left join ", "RDRecord", "RDRecord.idRDStyle=ReceiveStyle.id");
        leftJoinDictionary["Clerk"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person  ", " left join ", "RDRecord", "RDRecord.idClerk=Clerk.id");
        leftJoinDictionary["SaleMan"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person  ", " left join ", "Vendor", "Vendor.idSaleMan=SaleMan.id");
        // Inner join on the base unit, as in the other delegate layouts.
        leftJoinDictionary["BaseUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " inner join ", "RDRecord_b", "RDRecord_b.idBaseUnit=BaseUnit.id");
        leftJoinDictionary["SubUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " left join ", "RDRecord_b", "RDRecord_b.idSubUnit=SubUnit.id");
        leftJoinDictionary["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse  ", " inner join ", "RDRecord_b", "RDRecord_b.idwarehouse=Warehouse.id");
        leftJoinDictionary["VoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " inner join ", "RDRecord", "RDRecord.idVoucherType=VoucherType.id");
        leftJoinDictionary["SourceVoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " left join ", "RDRecord_b", "RDRecord_b.idSourceVoucherType=SourceVoucherType.id");
        leftJoinDictionary["BusinessType"] = ReportSqlBuilder.GetLeftTableMapping("AA_BusiType  ", " left join ", "RDRecord", "RDRecord.idBusiType=BusinessType.id");
        // Enumeration subquery filtered by idEnum, exposed as State.
        leftJoinDictionary["State"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846' )  ", " left join ", "RDRecord", "RDRecord.VoucherState=State.id");
		leftJoinDictionary["AccountState"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='C536E71C-9021-48C1-B217-E2B8523E1E8E'  )  ", " left join ", "RDRecord", "RDRecord.AccountState=AccountState.id");		
		leftJoinDictionary["Brand"] = ReportSqlBuilder.GetLeftTableMapping("(select ID,Code,Name from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37')  ", " left join ", "Inventory", "Inventory.productInfo = Brand.id");
        // Returns 22 aliases. Project, style-by-RDStyle and barcode joins are absent.
        return leftJoinDictionary;
    }

    #endregion

    #region 出入库余额表_临时报表——LeftJoin配置
    /// <summary>
    /// 出入库余额表_临时报表静态表
    /// </summary>
    /// <returns></returns>
    public static Dictionary<string, Dictionary<string, string>> GetTempValueBalanceLeftJoinDictionary()
    {
        // This layout has its own alias set: it adds RDRecord_MarketingOrgan and Unit and names
        // the voucher-state alias VoucherState. It has no VoucherType, SourceVoucherType, RDStyle
        // or InventoryBar. Without the VoucherType inner join, lines are not dropped for a missing
        // voucher type here.
        Dictionary<string, Dictionary<string, string>> leftJoinDictionary = new Dictionary<string, Dictionary<string, string>>();
        // Root entry on ST_RDRecord_b with " from", empty parent and condition, and "true".
        leftJoinDictionary["RDRecord_b"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord_b", " from", "", "", "true");
        // Inner join to the header, the only header-level join that can remove lines in this
        // layout.
        leftJoinDictionary["RDRecord"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord  ", " inner join ", "RDRecord_b", "RDRecord_b.idRDRecordDTO=RDRecord.id");
        // Only this layout joins AA_MarketingOrgan. It is a left join from the header's
        // idmarketingOrgan.
        leftJoinDictionary["RDRecord_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan  ", " left join ", "RDRecord", "RDRecord.idmarketingOrgan=RDRecord_MarketingOrgan.id");
        leftJoinDictionary["Clerk"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person  ", " left join ", "RDRecord", "RDRecord.idClerk=Clerk.id");
        leftJoinDictionary["Department"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "RDRecord", "RDRecord.iddepartment=Department.id");
        leftJoinDictionary["Vendor"] = ReportSqlBuilder.GetLeftTableMapping("AA_Partner  ", " left join ", "RDRecord", "RDRecord.idpartner=Vendor.id");
        leftJoinDictionary["VendorClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", " left join ", "Vendor", "Vendor.idpartnerClass=VendorClass.id");
        // The alias PartnerDistrict reads AA_District here, not AA_PartnerDistrict as in the
        // delegate layouts. A field expression using PartnerDistrict therefore reads a different
        // table in this report.
        leftJoinDictionary["PartnerDistrict"] = ReportSqlBuilder.GetLeftTableMapping("AA_District ", " left join ", "Vendor", "Vendor.IDDistrict=PartnerDistrict.id");
        // SaleMan and SaleDepartment hang off Vendor through its IDSaleman and IDSaledepartment
        // columns.
        leftJoinDictionary["SaleMan"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person ", " left join ", "Vendor", "Vendor.IDSaleman=SaleMan.id");
        leftJoinDictionary["SaleDepartment"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "Vendor", "Vendor.IDSaledepartment=SaleDepartment.id");
        leftJoinDictionary["Currency"] = ReportSqlBuilder.GetLeftTableMapping("AA_Currency  ", " left join ", "RDRecord", "RDRecord.idcurrency=Currency.id");
        // Inner join on inventory, so lines lacking an AA_Inventory match are excluded.
        leftJoinDictionary["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory  ", " inner join ", "RDRecord_b", "RDRecord_b.idinventory=Inventory.id");
        // The operands are written in reverse order to the other layouts. Equality is symmetric,
        // so the rows matched are the same.
        leftJoinDictionary["InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass  ", " left join ", "Inventory", "InventoryClass.id=Inventory.idInventoryClass");
        leftJoinDictionary["Project"] = ReportSqlBuilder.GetLeftTableMapping("AA_Project  ", " left join ", "RDRecord_b", "RDRecord_b.idProject=Project.id");
        // Depends on Project and is null whenever the line has no project.
        leftJoinDictionary["Project_ProjectClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass ", " left join ", "Project", "Project.idclass=Project_ProjectClass.id");
        leftJoinDictionary["Brand"] = ReportSqlBuilder.GetLeftTableMapping("(select ID,Code,Name from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37')  ", " left join ", "Inventory", "Inventory.productInfo = Brand.id");
        // Unit exists only in this layout, giving three AA_Unit aliases from the line's idUnit,
        // idBaseUnit and idSubUnit.
        leftJoinDictionary["Unit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " left join ", "RDRecord_b", "RDRecord_b.idUnit=Unit.id");
        // BaseUnit and Warehouse stay inner joins here, so lines missing either are excluded.
        leftJoinDictionary["BaseUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " inner join ", "RDRecord_b", "RDRecord_b.idBaseUnit=BaseUnit.id");
        leftJoinDictionary["SubUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " left join ", "RDRecord_b", "RDRecord_b.idSubUnit=SubUnit.id");
        leftJoinDictionary["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse  ", " inner join ", "RDRecord_b", "RDRecord_b.idwarehouse=Warehouse.id");
        // A subquery selecting all of AA_RDStyle, which yields the same rows as the plain table.
        leftJoinDictionary["ReceiveStyle"] = ReportSqlBuilder.GetLeftTableMapping("(Select * from AA_RDStyle)  ", " left join ", "RDRecord", "RDRecord.idRDStyle=ReceiveStyle.id");
        leftJoinDictionary["BusinessType"] = ReportSqlBuilder.GetLeftTableMapping("AA_BusiType  ", " left join ", "RDRecord", "RDRecord.idBusiType=BusinessType.id");
        // Same enumeration subquery as State in the delegate layouts, but keyed as VoucherState,
        // so field references must use that alias here.
        leftJoinDictionary["VoucherState"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846' )  ", " left join ", "RDRecord", "RDRecord.VoucherState=VoucherState.id");
        leftJoinDictionary["AccountState"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='C536E71C-9021-48C1-B217-E2B8523E1E8E'  )  ", " left join ", "RDRecord", "RDRecord.AccountState=AccountState.id");
        // Returns 24 aliases. AccountState is the last one, using the same enumeration subquery as
        // elsewhere.
        return leftJoinDictionary;
    }
    #endregion
}
}
