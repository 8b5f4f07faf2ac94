/*
 * Builds the join layouts for five stock-document summary reports. Each layout starts from the
 * stock detail table ST_RDRecord_b and links it to its header and to the lookup tables that report
 * can show. Each static method creates a new dictionary on every call and fills it through
 * ReportSqlBuilder.GetLeftTableMapping, keyed by the alias that the join conditions refer to.
 * Every entry passes a table or subquery, a join keyword, the alias it hangs from and an ON
 * condition, so the entries form a tree rooted at the RDRecord_b entry. The methods share no state
 * and differ only in which aliases they add: vendor joins for purchase receipts, and customer,
 * settlement and store joins for sales dispatch.
 */
using System.Collections.Generic;
using System.Linq;

using Ufida.T.BAP.Util;
namespace Ufida.T.ST.Report.Service
{



    public partial class ST_ReportJoinDictionary
    {
        #region T+ 采购管理域联表

        /// <summary>
        /// 采购入库统计连接
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, Dictionary<string, string>> GetPurchaseReveiceSumLeftJoin()
        {
            #region 左连接字典
            // A new dictionary is created per call, so a caller that adds or removes aliases for
            // one query does not change what the next call returns. Keys are SQL aliases, and each
            // value is the mapping GetLeftTableMapping builds from the five strings.
            Dictionary<string, Dictionary<string, string>> leftJoinTables = new Dictionary<string, Dictionary<string, string>>();


            // Root of the join tree. The detail table is passed with the " from" keyword, an empty
            // parent alias and an empty condition. It is the only entry in each method whose last
            // argument is "true", and every other entry reaches this alias directly or through a
            // chain of parents.
            leftJoinTables["RDRecord_b"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord_b", " from", "", "", "true");
            // The header is joined to the detail through the detail's idRDRecordDTO. With inner
            // join, a detail row without a matching header does not survive the join. Many later
            // entries name RDRecord as their parent.
            leftJoinTables["RDRecord"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord  ", " inner join ", "RDRecord_b", "RDRecord_b.idRDRecordDTO=RDRecord.id", "false");
            // The left join keeps detail rows whose header points at no marketing organ. The
            // condition compares against the alias RDRecord_MarketingOrgan, not the table name.
            leftJoinTables["RDRecord_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan  ", " left join ", "RDRecord", "RDRecord.idmarketingOrgan=RDRecord_MarketingOrgan.id", "false");
            // Inventory is inner-joined, so every summarised row must point at an existing
            // inventory record. InventoryClass and Brand below name Inventory as their parent.
            leftJoinTables["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory  ", " inner join ", "RDRecord_b", "RDRecord_b.idinventory=Inventory.id", "false");
            // Second level of the tree. The parent argument is Inventory rather than the detail
            // table, so the chain runs RDRecord_b, then Inventory, then InventoryClass.
            leftJoinTables["InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass  ", " left join ", "Inventory", "Inventory.idInventoryClass=InventoryClass.id", "false");


            // The partner table is aliased Vendor here and matched on the header's idpartner.
            // VendorClass, SaleMan and CustomerType all hang from this alias.
            leftJoinTables["Vendor"] = ReportSqlBuilder.GetLeftTableMapping("AA_Partner  ", " left join ", "RDRecord", "RDRecord.idpartner=Vendor.id", "false");
            leftJoinTables["VendorClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", " left join ", "Vendor", "Vendor.idpartnerClass=VendorClass.id", "false");
            leftJoinTables["Department"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "RDRecord", "RDRecord.iddepartment=Department.id", "false");
            leftJoinTables["ReceiveStyle"] = ReportSqlBuilder.GetLeftTableMapping("AA_RDStyle ", " left join ", "RDRecord", "RDRecord.idRDStyle=ReceiveStyle.id", "false");
            // AA_Person is joined twice under different keys: Clerk from the header's idClerk, and
            // SaleMan from the vendor's idSaleMan. Distinct keys let both copies sit in one query,
            // whereas assigning to an existing key would replace the earlier entry.
            leftJoinTables["Clerk"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person  ", " left join ", "RDRecord", "RDRecord.idClerk=Clerk.id", "false");

            // This join runs through Vendor, so a row gets a SaleMan only if its header has a
            // partner and that partner has idSaleMan set. Both hops are left joins, so rows are
            // kept either way.
            leftJoinTables["SaleMan"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person  ", " left join ", "Vendor", "Vendor.idSaleMan=SaleMan.id", "false");
            // AA_Unit is joined twice. BaseUnit uses inner join, so a line whose base unit finds
            // no match is dropped. SubUnit uses left join, so an unmatched idSubUnit only leaves
            // its columns null.
            leftJoinTables["BaseUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " inner join ", "RDRecord_b", "RDRecord_b.idBaseUnit=BaseUnit.id", "false");
            leftJoinTables["SubUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " left join ", "RDRecord_b", "RDRecord_b.idSubUnit=SubUnit.id", "false");
            // The warehouse comes from the detail line, not the header, and the inner join
            // requires a match.
            leftJoinTables["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse  ", " inner join ", "RDRecord_b", "RDRecord_b.idwarehouse=Warehouse.id", "false");
            // VoucherType reads the header's idVoucherType with an inner join. SourceVoucherType
            // reads the detail's idSourceVoucherType with a left join, so lines without a source
            // type stay in the result.
            leftJoinTables["VoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " inner join ", "RDRecord", "RDRecord.idVoucherType=VoucherType.id", "false");
            leftJoinTables["SourceVoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " left join ", "RDRecord_b", "RDRecord_b.idSourceVoucherType=SourceVoucherType.id", "false");

            // In this purchase set BusinessType is a left join. The other four methods pass inner
            // join for the same condition, which drops rows whose idBusiType finds no AA_BusiType
            // record.
            leftJoinTables["BusinessType"] = ReportSqlBuilder.GetLeftTableMapping("AA_BusiType  ", " left join ", "RDRecord", "RDRecord.idBusiType=BusinessType.id", "false");
            // Enumeration lookups are passed as parenthesised subqueries on eap_EnumItem, each
            // narrowed by an idEnum value, and the alias names the subquery. Here the header's
            // VoucherState is matched against the item id.
            leftJoinTables["State"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846' )  ", " left join ", "RDRecord", "RDRecord.VoucherState=State.id", "false");
            // Same subquery pattern with a different idEnum value, matched on the header's
            // AccountState column.
            leftJoinTables["AccountState"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='C536E71C-9021-48C1-B217-E2B8523E1E8E'  )  ", " left join ", "RDRecord", "RDRecord.AccountState=AccountState.id", "false");
            // Brand's subquery selects only ID, Code and Name, so only those columns are reachable
            // through this alias. It hangs from Inventory through productInfo, not from the detail
            // line.
            leftJoinTables["Brand"] = ReportSqlBuilder.GetLeftTableMapping("(select ID,Code,Name from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37')  ", " left join ", "Inventory", "Inventory.productInfo = Brand.id", "false");         
            // Currency is read from the header's idCurrency. A left join keeps rows whose currency
            // is unset or unmatched.
            leftJoinTables["Currency"] = ReportSqlBuilder.GetLeftTableMapping("AA_Currency  ", " left join ", "RDRecord", "RDRecord.idCurrency=Currency.id", "false");

            // Project comes from the detail row, so different lines of one document can carry
            // different projects. Project_ProjectClass sits one level below it.
            leftJoinTables["Project"] = ReportSqlBuilder.GetLeftTableMapping("AA_Project", " left join ", "RDRecord_b", "RDRecord_b.idProject=Project.id", "false");
            leftJoinTables["Project_ProjectClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass ", " left join ", "Project", "Project.idclass=Project_ProjectClass.id", "false");
            // Unlike State and AccountState, this entry passes the whole eap_enumitem table with
            // no idEnum filter and writes the new alias first in the condition. The match rests
            // only on the item id compared with the header's accountState.
            leftJoinTables["isCostAccounted"] = ReportSqlBuilder.GetLeftTableMapping("eap_enumitem", " left join ", "RDRecord", "isCostAccounted.id=RDRecord.accountState", "false");

            // CustomerType is also an unfiltered eap_EnumItem join, hung from Vendor through its
            // CustomerType column. It can therefore only be filled for rows whose header has a
            // partner.
            leftJoinTables["CustomerType"] = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join ", "Vendor", "Vendor.CustomerType=CustomerType.id", "false");

            #endregion

            // Nothing is cached, so each call repeats the whole construction.
            return leftJoinTables;


        }

        /// <summary>
        /// 产成品入库左连接
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, Dictionary<string, string>> GetProductReveiceSumLeftJoin()
        {
            #region 左连接字典
            // Finished-goods receipt set. It has the same root and header joins as the purchase
            // set but holds no Vendor, Currency, Clerk-free or cost-accounting keys beyond those
            // listed below.
            Dictionary<string, Dictionary<string, string>> leftJoinTables = new Dictionary<string, Dictionary<string, string>>();
            leftJoinTables["RDRecord_b"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord_b", " from", "", "", "true");
            leftJoinTables["RDRecord"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord  ", " inner join ", "RDRecord_b", "RDRecord_b.idRDRecordDTO=RDRecord.id", "false");
            leftJoinTables["RDRecord_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan  ", " left join ", "RDRecord", "RDRecord.idmarketingOrgan=RDRecord_MarketingOrgan.id", "false");
            // Clerk is assigned before Inventory here. Each entry carries its own parent alias in
            // the third argument, so the link between aliases comes from that argument, not from
            // where the assignment appears.
            leftJoinTables["Clerk"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person  ", " left join ", "RDRecord", "RDRecord.idClerk=Clerk.id", "false");
            leftJoinTables["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory  ", " inner join ", "RDRecord_b", "RDRecord_b.idinventory=Inventory.id", "false");
            leftJoinTables["InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass  ", " left join ", "Inventory", "Inventory.idInventoryClass=InventoryClass.id", "false");
            leftJoinTables["Department"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "RDRecord", "RDRecord.iddepartment=Department.id", "false");
            leftJoinTables["ReceiveStyle"] = ReportSqlBuilder.GetLeftTableMapping("AA_RDStyle ", " left join ", "RDRecord", "RDRecord.idRDStyle=ReceiveStyle.id", "false");
            leftJoinTables["BaseUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " inner join ", "RDRecord_b", "RDRecord_b.idBaseUnit=BaseUnit.id", "false");
            leftJoinTables["SubUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " left join ", "RDRecord_b", "RDRecord_b.idSubUnit=SubUnit.id", "false");
            leftJoinTables["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse  ", " inner join ", "RDRecord_b", "RDRecord_b.idwarehouse=Warehouse.id", "false");
            leftJoinTables["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse  ", " inner join ", "RDRecord_b", "RDRecord_b.idwarehouse=Warehouse.id", "false");
            leftJoinTables["VoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " inner join ", "RDRecord", "RDRecord.idVoucherType=VoucherType.id", "false");
            leftJoinTables["SourceVoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " left join ", "RDRecord_b", "RDRecord_b.idSourceVoucherType=SourceVoucherType.id", "false");
            // BusinessType is an inner join in this set, so rows whose header's idBusiType matches
            // no AA_BusiType record are not summarised.
            leftJoinTables["BusinessType"] = ReportSqlBuilder.GetLeftTableMapping("AA_BusiType  ", " inner join ", "RDRecord", "RDRecord.idBusiType=BusinessType.id", "false");

            // Uses the same idEnum values as the purchase set for voucher state and account state.
            leftJoinTables["State"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846' )  ", " left join ", "RDRecord", "RDRecord.VoucherState=State.id", "false");
            leftJoinTables["AccountState"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='C536E71C-9021-48C1-B217-E2B8523E1E8E' )  ", " left join ", "RDRecord", "RDRecord.AccountState=AccountState.id", "false");
            // Brand again reads only ID, Code and Name, keyed through Inventory.productInfo.
            leftJoinTables["Brand"] = ReportSqlBuilder.GetLeftTableMapping("(select ID,Code,Name from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37')  ", " left join ", "Inventory", "Inventory.productInfo = Brand.id", "false");
            // Project and its class follow the same two-level chain from the detail line as in the
            // purchase set.
            leftJoinTables["Project"] = ReportSqlBuilder.GetLeftTableMapping("AA_Project", " left join ", "RDRecord_b", "RDRecord_b.idProject=Project.id", "false");
            leftJoinTables["Project_ProjectClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass ", " left join ", "Project", "Project.idclass=Project_ProjectClass.id", "false");
            #endregion

            // Returns the newly filled dictionary to the caller.
            return leftJoinTables;
        }

        #endregion

        #region T+ 物流管理域联表

        /// <summary>
        /// 其它出库统计连接
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, Dictionary<string, string>> GetOrtherDispatchSumLeftJoin()
        {
            #region 左连接字典
            // Other-dispatch set. It matches the finished-goods set except that the style alias is
            // DispatchStyle and there is no AccountState entry. Among the enumeration lookups,
            // only State and Brand are joined.
            Dictionary<string, Dictionary<string, string>> leftJoinTables = new Dictionary<string, Dictionary<string, string>>();
            leftJoinTables["RDRecord_b"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord_b", " from", "", "", "true");
            leftJoinTables["RDRecord"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord  ", " inner join ", "RDRecord_b", "RDRecord_b.idRDRecordDTO=RDRecord.id", "false");
            leftJoinTables["RDRecord_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan  ", " left join ", "RDRecord", "RDRecord.idmarketingOrgan=RDRecord_MarketingOrgan.id", "false");
            leftJoinTables["Clerk"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person  ", " left join ", "RDRecord", "RDRecord.idClerk=Clerk.id", "false");

            leftJoinTables["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory  ", " inner join ", "RDRecord_b", "RDRecord_b.idinventory=Inventory.id", "false");
            leftJoinTables["InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass  ", " left join ", "Inventory", "Inventory.idInventoryClass=InventoryClass.id", "false");
            leftJoinTables["Department"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "RDRecord", "RDRecord.iddepartment=Department.id", "false");
            // AA_RDStyle is aliased DispatchStyle in the dispatch sets instead of ReceiveStyle,
            // with the same idRDStyle condition. Columns and filters must use the alias that
            // belongs to the set being queried.
            leftJoinTables["DispatchStyle"] = ReportSqlBuilder.GetLeftTableMapping("AA_RDStyle ", " left join ", "RDRecord", "RDRecord.idRDStyle=DispatchStyle.id", "false");
            leftJoinTables["BaseUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " inner join ", "RDRecord_b", "RDRecord_b.idBaseUnit=BaseUnit.id", "false");
            leftJoinTables["SubUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " left join ", "RDRecord_b", "RDRecord_b.idSubUnit=SubUnit.id", "false");
            leftJoinTables["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse  ", " inner join ", "RDRecord_b", "RDRecord_b.idwarehouse=Warehouse.id", "false");
            leftJoinTables["VoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " inner join ", "RDRecord", "RDRecord.idVoucherType=VoucherType.id", "false");
            leftJoinTables["SourceVoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " left join ", "RDRecord_b", "RDRecord_b.idSourceVoucherType=SourceVoucherType.id", "false");
            // Inner join, as in the other dispatch sets, so an unmatched business type removes the
            // row.
            leftJoinTables["BusinessType"] = ReportSqlBuilder.GetLeftTableMapping("AA_BusiType  ", " inner join ", "RDRecord", "RDRecord.idBusiType=BusinessType.id", "false");

            // Voucher state lookup, matched on the header's VoucherState.
            leftJoinTables["State"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846' )  ", " left join ", "RDRecord", "RDRecord.VoucherState=State.id", "false");
            leftJoinTables["Brand"] = ReportSqlBuilder.GetLeftTableMapping("(select ID,Code,Name from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37')  ", " left join ", "Inventory", "Inventory.productInfo = Brand.id", "false");
            // Project hangs from the detail line, and Project_ProjectClass hangs from Project.
            leftJoinTables["Project"] = ReportSqlBuilder.GetLeftTableMapping("AA_Project", " left join ", "RDRecord_b", "RDRecord_b.idProject=Project.id", "false");
            leftJoinTables["Project_ProjectClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass ", " left join ", "Project", "Project.idclass=Project_ProjectClass.id", "false");
            #endregion

            // Returns the newly filled dictionary to the caller.
            return leftJoinTables;
        }

        /// <summary>
        /// 领料出库统计连接
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, Dictionary<string, string>> GetMatrialDispatchSumLeftJoin()
        {
            #region 左连接字典
            // Material-requisition set. It is the other-dispatch set plus a Product alias and the
            // AccountState lookup.
            Dictionary<string, Dictionary<string, string>> leftJoinTables = new Dictionary<string, Dictionary<string, string>>();
            leftJoinTables["RDRecord_b"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord_b", " from", "", "", "true");
            leftJoinTables["RDRecord"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord  ", " inner join ", "RDRecord_b", "RDRecord_b.idRDRecordDTO=RDRecord.id", "false");
            leftJoinTables["RDRecord_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan  ", " left join ", "RDRecord", "RDRecord.idmarketingOrgan=RDRecord_MarketingOrgan.id", "false");
            leftJoinTables["Clerk"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person  ", " left join ", "RDRecord", "RDRecord.idClerk=Clerk.id", "false");

            leftJoinTables["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory  ", " inner join ", "RDRecord_b", "RDRecord_b.idinventory=Inventory.id", "false");
            leftJoinTables["InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass  ", " left join ", "Inventory", "Inventory.idInventoryClass=InventoryClass.id", "false");
            // AA_Inventory is joined a second time as Product, from the detail's
            // IdProductInventory, while Inventory remains the item picked on the line. The left
            // join keeps lines where IdProductInventory matches nothing.
            leftJoinTables["Product"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory  ", " left join ", "RDRecord_b", "RDRecord_b.IdProductInventory=Product.id", "false");
            leftJoinTables["Department"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "RDRecord", "RDRecord.iddepartment=Department.id", "false");
            leftJoinTables["DispatchStyle"] = ReportSqlBuilder.GetLeftTableMapping("AA_RDStyle ", " left join ", "RDRecord", "RDRecord.idRDStyle=DispatchStyle.id", "false");
            leftJoinTables["BaseUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " inner join ", "RDRecord_b", "RDRecord_b.idBaseUnit=BaseUnit.id", "false");
            leftJoinTables["SubUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " left join ", "RDRecord_b", "RDRecord_b.idSubUnit=SubUnit.id", "false");
            leftJoinTables["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse  ", " inner join ", "RDRecord_b", "RDRecord_b.idwarehouse=Warehouse.id", "false");
            leftJoinTables["VoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " inner join ", "RDRecord", "RDRecord.idVoucherType=VoucherType.id", "false");
            leftJoinTables["SourceVoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " left join ", "RDRecord_b", "RDRecord_b.idSourceVoucherType=SourceVoucherType.id", "false");
            // Inner join on business type, so unmatched rows drop out.
            leftJoinTables["BusinessType"] = ReportSqlBuilder.GetLeftTableMapping("AA_BusiType  ", " inner join ", "RDRecord", "RDRecord.idBusiType=BusinessType.id", "false");

            leftJoinTables["State"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846' )  ", " left join ", "RDRecord", "RDRecord.VoucherState=State.id", "false");
            // The AccountState subquery uses the same idEnum value as the purchase set.
            leftJoinTables["AccountState"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='C536E71C-9021-48C1-B217-E2B8523E1E8E'  )  ", " left join ", "RDRecord", "RDRecord.AccountState=AccountState.id", "false");
            leftJoinTables["Brand"] = ReportSqlBuilder.GetLeftTableMapping("(select ID,Code,Name from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37')  ", " left join ", "Inventory", "Inventory.productInfo = Brand.id", "false");
            leftJoinTables["Project"] = ReportSqlBuilder.GetLeftTableMapping("AA_Project", " left join ", "RDRecord_b", "RDRecord_b.idProject=Project.id", "false");
            leftJoinTables["Project_ProjectClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass ", " left join ", "Project", "Project.idclass=Project_ProjectClass.id", "false");
            #endregion

            // Returns the newly filled dictionary to the caller.
            return leftJoinTables;
        }
        /// <summary>
        /// 销售出库统计连接
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, Dictionary<string, string>> GetSaleDispatchSumLeftJoin()
        {
            #region 左连接字典
            // Sales-dispatch set, the largest here. On top of the common joins it adds Customer,
            // CustomerClass, SaleMan, SettleCustomer, DeliveryState, Currency, CustomerType and
            // Store.
            Dictionary<string, Dictionary<string, string>> leftJoinTables = new Dictionary<string, Dictionary<string, string>>();
            leftJoinTables["RDRecord_b"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord_b", " from", "", "", "true");
            leftJoinTables["RDRecord"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord  ", " inner join ", "RDRecord_b", "RDRecord_b.idRDRecordDTO=RDRecord.id", "false");
            leftJoinTables["RDRecord_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan  ", " left join ", "RDRecord", "RDRecord.idmarketingOrgan=RDRecord_MarketingOrgan.id", "false");
            leftJoinTables["Clerk"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person  ", " left join ", "RDRecord", "RDRecord.idClerk=Clerk.id", "false");

            leftJoinTables["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory  ", " inner join ", "RDRecord_b", "RDRecord_b.idinventory=Inventory.id", "false");
            leftJoinTables["InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass  ", " left join ", "Inventory", "Inventory.idInventoryClass=InventoryClass.id", "false");
            // Here the partner table is aliased Customer and uses the same header idpartner column
            // that the purchase set aliases as Vendor.
            leftJoinTables["Customer"] = ReportSqlBuilder.GetLeftTableMapping("AA_Partner  ", " left join ", "RDRecord", "RDRecord.idpartner=Customer.id", "false");
            // CustomerClass hangs from Customer through idpartnerClass, forming a two-level chain
            // from the header.
            leftJoinTables["CustomerClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", " left join ", "Customer", "Customer.idpartnerClass=CustomerClass.id", "false");
            leftJoinTables["Department"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "RDRecord", "RDRecord.iddepartment=Department.id", "false");
            leftJoinTables["DispatchStyle"] = ReportSqlBuilder.GetLeftTableMapping("AA_RDStyle ", " left join ", "RDRecord", "RDRecord.idRDStyle=DispatchStyle.id", "false");
            // SaleMan is reached through Customer's idSaleMan rather than a column on the document
            // itself.
            leftJoinTables["SaleMan"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person  ", " left join ", "Customer", "Customer.idSaleMan=SaleMan.id", "false");
            leftJoinTables["BaseUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " inner join ", "RDRecord_b", "RDRecord_b.idBaseUnit=BaseUnit.id", "false");
            leftJoinTables["SubUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " left join ", "RDRecord_b", "RDRecord_b.idSubUnit=SubUnit.id", "false");
            leftJoinTables["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse  ", " inner join ", "RDRecord_b", "RDRecord_b.idwarehouse=Warehouse.id", "false");
            leftJoinTables["VoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " inner join ", "RDRecord", "RDRecord.idVoucherType=VoucherType.id", "false");
            leftJoinTables["SourceVoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " left join ", "RDRecord_b", "RDRecord_b.idSourceVoucherType=SourceVoucherType.id", "false");
            // Inner join, so a row whose idBusiType finds no match is left out of the summary.
            leftJoinTables["BusinessType"] = ReportSqlBuilder.GetLeftTableMapping("AA_BusiType  ", " inner join ", "RDRecord", "RDRecord.idBusiType=BusinessType.id", "false");

            leftJoinTables["State"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846' )  ", " left join ", "RDRecord", "RDRecord.VoucherState=State.id", "false");
            // Delivery state lookup uses its own idEnum value and is matched on the header's
            // DeliveryState column.
            leftJoinTables["DeliveryState"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='D9A530F7-CC6B-44BA-9787-9AEE6D4CBB6B' )  ", " left join ", "RDRecord", "RDRecord.DeliveryState=DeliveryState.id", "false");
            leftJoinTables["Brand"] = ReportSqlBuilder.GetLeftTableMapping("(select ID,Code,Name from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37')  ", " left join ", "Inventory", "Inventory.productInfo = Brand.id", "false");
            leftJoinTables["Project"] = ReportSqlBuilder.GetLeftTableMapping("AA_Project  ", " left join ", "RDRecord_b", "RDRecord_b.idProject=Project.id", "false");
            leftJoinTables["Project_ProjectClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass ", " left join ", "Project", "Project.idclass=Project_ProjectClass.id", "false");
            // AA_Partner is joined a second time as SettleCustomer, from the header's
            // idsettleCustomer. It is independent of Customer, so the two aliases can name
            // different partners on the same row.
            leftJoinTables["SettleCustomer"] = ReportSqlBuilder.GetLeftTableMapping("AA_Partner  ", " left join ", "RDRecord", "RDRecord.idsettleCustomer =SettleCustomer.id", "false");

            // Currency is taken from the header's idCurrency, as in the purchase set.
            leftJoinTables["Currency"] = ReportSqlBuilder.GetLeftTableMapping("AA_Currency  ", " left join ", "RDRecord", "RDRecord.idCurrency=Currency.id", "false");
            // CustomerType is an unfiltered eap_EnumItem join hung from Customer, so it is only
            // filled when the header has a partner.
            leftJoinTables["CustomerType"] = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join ", "Customer", "Customer.CustomerType=CustomerType.id", "false");
            // Store is read from the header's IdStore through a left join, so documents without a
            // store keep their rows with null store columns.
            leftJoinTables["Store"] = ReportSqlBuilder.GetLeftTableMapping("AA_DR_Store ", " left join ", "RDRecord", "RDRecord.IdStore =Store.id", "false");
            #endregion

            // Returns the newly filled dictionary to the caller.
            return leftJoinTables;
        }
        #endregion

    
}
}
