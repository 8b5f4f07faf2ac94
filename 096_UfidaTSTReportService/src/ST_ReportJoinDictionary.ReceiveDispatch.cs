/*
 * Builds, for each kind of stock receive or dispatch report, a map from table alias to the join
 * description returned by ReportSqlBuilder.GetLeftTableMapping, with every map rooted at the
 * detail table ST_RDRecord_b. Each entry passes the source table or subquery, the join keyword,
 * the parent alias it hangs from and an ON condition written in terms of the dictionary keys, so a
 * key is the alias the SQL uses. Other receive reuses the base map as is; the purchase, product,
 * other-dispatch and material-dispatch maps are built separately, repeat the shared core and add
 * or drop aliases. No state is shared and each call builds a new dictionary, so the methods can be
 * called in any order.
 */
using System.Collections.Generic;
using System.Linq;
using Ufida.T.BAP.Util;

namespace Ufida.T.ST.Report.Service
{
    /// <summary>
    /// 报表左连接关系
    /// </summary>
    public partial class ST_ReportJoinDictionary
    {
        #region 获取不同报表的左连接关系

         /// <summary>
        /// 获取单据基础的左连接关系
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, Dictionary<string, string>> GetBaseRDLeftJoinDictionary()
        {
            // A new dictionary is created on every call, so a caller that adds or removes aliases
            // changes only its own copy. Dictionary.Add throws ArgumentException on a repeated
            // key, so each alias can appear only once.
            Dictionary<string, Dictionary<string, string>> dic = new Dictionary<string, Dictionary<string, string>>();
            // Root entry: the detail table gets the " from" keyword with an empty parent and an
            // empty condition, and it is the only entry passed "true". Every other entry chains
            // back to this alias through its parent argument.
            dic.Add("RDRecord_b", ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord_b", " from", "", "", "true"));
            // Inner join to the header: a detail row whose idRDRecordDTO matches no header row is
            // dropped from the report. The left joins below instead keep the row and leave the
            // joined columns null.
            dic.Add("RDRecord", ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord  ", " inner join ", "RDRecord_b", "RDRecord_b.idRDRecordDTO=RDRecord.id", "false"));
            dic.Add("RDRecord_MarketingOrgan", ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan  ", " left join ", "RDRecord", "RDRecord.idmarketingOrgan=RDRecord_MarketingOrgan.id", "false"));
            // Clerk is a left join, so a header with no idClerk still yields its detail rows, with
            // the Clerk columns null.
            dic.Add("Clerk", ReportSqlBuilder.GetLeftTableMapping("AA_Person  ", " left join ", "RDRecord", "RDRecord.idClerk=Clerk.id", "false"));
            // Inventory, Unit and Warehouse are inner joins on the detail row, so a line missing
            // any of these three references does not appear at all.
            dic.Add("Inventory", ReportSqlBuilder.GetLeftTableMapping("AA_Inventory", " inner join ", "RDRecord_b", "RDRecord_b.idinventory=Inventory.id", "false"));
            // Second-level join: InventoryClass hangs off the Inventory alias rather than the
            // detail row. Each entry here is added after the alias it names as its parent.
            dic.Add("InventoryClass", ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass  ", " left join ", "Inventory", "Inventory.idInventoryClass=InventoryClass.id", "false"));
            dic.Add("Department", ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "RDRecord", "RDRecord.iddepartment=Department.id", "false"));
            dic.Add("ReceiveStyle", ReportSqlBuilder.GetLeftTableMapping("AA_RDStyle", " left join ", "RDRecord", "RDRecord.idRDStyle=ReceiveStyle.id", "false"));
            // Unit and Unit2 both read AA_Unit under different aliases. Example: a line with
            // idunit set and idunit2 null passes the inner join on Unit and stays in the result,
            // with every Unit2 column null.
            dic.Add("Unit", ReportSqlBuilder.GetLeftTableMapping("AA_Unit", " inner join ", "RDRecord_b", "RDRecord_b.idunit=Unit.id", "false"));
            dic.Add("Unit2", ReportSqlBuilder.GetLeftTableMapping("AA_Unit", " left join ", "RDRecord_b", "RDRecord_b.idunit2=Unit2.id", "false"));
            dic.Add("Warehouse", ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse", " inner join ", "RDRecord_b", "RDRecord_b.idwarehouse=Warehouse.id", "false"));
            // VoucherType is an inner join from the header, while SourceVoucherType reads the same
            // SM_VoucherType table as a left join from the detail row. A line with no source
            // voucher type is therefore kept.
            dic.Add("VoucherType", ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType", " inner join ", "RDRecord", "RDRecord.idVoucherType=VoucherType.id", "false"));
            dic.Add("SourceVoucherType", ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " left join ", "RDRecord_b", "RDRecord_b.idSourceVoucherType=SourceVoucherType.id", "false"));
            dic.Add("BusinessType", ReportSqlBuilder.GetLeftTableMapping("AA_BusiType ", " inner join ", "RDRecord", "RDRecord.idBusiType=BusinessType.id", "false"));
            // The idEnum filter sits inside the derived table rather than in an outer WHERE. A
            // header whose VoucherState matches no item keeps its rows with State columns null,
            // whereas filtering after the left join would remove those rows.
            dic.Add("State", ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846' )  ", " left join ", "RDRecord", "RDRecord.VoucherState=State.id", "false"));
            // Same pattern as State, this time joined on the header's AccountState column and
            // filtered to a different idEnum.
            dic.Add("AccountState", ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='C536E71C-9021-48C1-B217-E2B8523E1E8E'  )  ", " left join ", "RDRecord", "RDRecord.AccountState=AccountState.id", "false"));
            // Brand selects only ID, Code and Name, so only those three columns can be reached
            // through the Brand alias. It joins from Inventory.productInfo, so it depends on the
            // Inventory entry.
            dic.Add("Brand", ReportSqlBuilder.GetLeftTableMapping("(select ID,Code,Name from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37')  ", " left join ", "Inventory", "Inventory.productInfo = Brand.id", "false"));
            dic.Add("Project", ReportSqlBuilder.GetLeftTableMapping("AA_Project", " left join ", "RDRecord_b", "RDRecord_b.idProject=Project.id", "false"));
            // Project_ProjectClass chains through Project. When a line has no idProject, both the
            // Project and the Project_ProjectClass columns come back null.
            dic.Add("Project_ProjectClass", ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass ", " left join ", "Project", "Project.idclass=Project_ProjectClass.id", "false"));
            return dic;
        }

        /// <summary>
        /// 获取其他收发的左连接关系
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, Dictionary<string, string>> GetOtherReveiceLeftJoin()
        {
            // Returns the base map unchanged. Because the base method builds a new dictionary on
            // each call, the result can be modified without affecting any other report.
            return GetBaseRDLeftJoinDictionary();
        }

        /// <summary>
        /// 获取采购收发的左连接关系
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, Dictionary<string, string>> GetPurchaseReveiceLeftJoin()
        {
             // Contains every alias of the base map plus Vendor, CustomerType, VendorClass,
             // SaleMan and Currency. It is built independently, so a change to the base map does
             // not reach it.
             Dictionary<string, Dictionary<string, string>> dic = new Dictionary<string, Dictionary<string, string>>();
             dic.Add("RDRecord_b", ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord_b", " from", "", "", "true"));
             dic.Add("RDRecord", ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord  ", " inner join ", "RDRecord_b", "RDRecord_b.idRDRecordDTO=RDRecord.id", "false"));
             dic.Add("RDRecord_MarketingOrgan", ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan  ", " left join ", "RDRecord", "RDRecord.idmarketingOrgan=RDRecord_MarketingOrgan.id", "false"));
             dic.Add("Inventory", ReportSqlBuilder.GetLeftTableMapping("AA_Inventory  ", " inner join ", "RDRecord_b", "RDRecord_b.idinventory=Inventory.id", "false"));
             dic.Add("InventoryClass", ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass  ", " left join ", "Inventory", "Inventory.idInventoryClass=InventoryClass.id", "false"));
             // Vendor is AA_Partner reached through the header's idpartner as a left join.
             // CustomerType, VendorClass and SaleMan chain from Vendor, so for a header with no
             // partner all four aliases yield null columns while the rows remain.
             dic.Add("Vendor", ReportSqlBuilder.GetLeftTableMapping("AA_Partner  ", " left join ", "RDRecord", "RDRecord.idpartner=Vendor.id", "false"));
             dic.Add("CustomerType", ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem ", " left join ", "Vendor", "Vendor.CustomerType=CustomerType.id", "false"));
             dic.Add("VendorClass", ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", " left join ", "Vendor", "Vendor.idpartnerClass=VendorClass.id", "false"));
             dic.Add("Department", ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "RDRecord", "RDRecord.iddepartment=Department.id", "false"));
             dic.Add("ReceiveStyle", ReportSqlBuilder.GetLeftTableMapping("AA_RDStyle ", " left join ", "RDRecord", "RDRecord.idRDStyle=ReceiveStyle.id", "false"));
             dic.Add("Clerk", ReportSqlBuilder.GetLeftTableMapping("AA_Person  ", " left join ", "RDRecord", "RDRecord.idClerk=Clerk.id", "false"));
             // SaleMan and Clerk both read AA_Person but through different paths: Clerk through
             // the header's idClerk, and SaleMan through the partner's idSaleMan.
             dic.Add("SaleMan", ReportSqlBuilder.GetLeftTableMapping("AA_Person  ", " left join ", "Vendor", "Vendor.idSaleMan=SaleMan.id", "false"));
             dic.Add("Unit", ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " inner join ", "RDRecord_b", "RDRecord_b.idunit=Unit.id", "false"));
             dic.Add("Unit2", ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " left join ", "RDRecord_b", "RDRecord_b.idunit2=Unit2.id", "false"));
             // Currency is a left join on the header's idCurrency, so headers without a currency
             // keep their rows.
             dic.Add("Currency", ReportSqlBuilder.GetLeftTableMapping("AA_Currency  ", " left join ", "RDRecord", "RDRecord.idCurrency=Currency.id", "false"));
             dic.Add("Project", ReportSqlBuilder.GetLeftTableMapping("AA_Project", " left join ", "RDRecord_b", "RDRecord_b.idProject=Project.id", "false"));
             dic.Add("Project_ProjectClass", ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass ", " left join ", "Project", "Project.idclass=Project_ProjectClass.id", "false"));
            // The insertion order differs from the base map, but each entry is still added after
            // the alias its condition refers to as parent.
            dic.Add("Warehouse", ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse  ", " inner join ", "RDRecord_b", "RDRecord_b.idwarehouse=Warehouse.id", "false"));
             dic.Add("VoucherType", ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " inner join ", "RDRecord", "RDRecord.idVoucherType=VoucherType.id", "false"));
             dic.Add("SourceVoucherType", ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " left join ", "RDRecord_b", "RDRecord_b.idSourceVoucherType=SourceVoucherType.id", "false"));
             // Here BusinessType is a left join, whereas the base, product, other-dispatch and
             // material-dispatch maps use an inner join. Purchase rows whose idBusiType matches
             // nothing therefore stay in the result.
             dic.Add("BusinessType", ReportSqlBuilder.GetLeftTableMapping("AA_BusiType  ", " left join ", "RDRecord", "RDRecord.idBusiType=BusinessType.id", "false"));
             dic.Add("State", ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846' )  ", " left join ", "RDRecord", "RDRecord.VoucherState=State.id", "false"));
             dic.Add("AccountState", ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='C536E71C-9021-48C1-B217-E2B8523E1E8E'  )  ", " left join ", "RDRecord", "RDRecord.AccountState=AccountState.id", "false"));
             dic.Add("Brand", ReportSqlBuilder.GetLeftTableMapping("(select ID,Code,Name from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37')  ", " left join ", "Inventory", "Inventory.productInfo = Brand.id", "false"));
             return dic;
        }

        /// <summary>
        /// 获取生产收发的左连接关系
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, Dictionary<string, string>> GetProductReveiceLeftJoin()
        {
            // Holds the same aliases, join keywords and conditions as the base map; only the
            // insertion order and the padding in some table names differ. It does not call the
            // base method, so edits to one map must be repeated in the other.
            Dictionary<string, Dictionary<string, string>> dic = new Dictionary<string, Dictionary<string, string>>();
            dic.Add("RDRecord_b", ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord_b", " from", "", "", "true"));
            dic.Add("RDRecord", ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord  ", " inner join ", "RDRecord_b", "RDRecord_b.idRDRecordDTO=RDRecord.id", "false"));
            dic.Add("RDRecord_MarketingOrgan", ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan  ", " left join ", "RDRecord", "RDRecord.idmarketingOrgan=RDRecord_MarketingOrgan.id", "false"));
            dic.Add("Clerk", ReportSqlBuilder.GetLeftTableMapping("AA_Person  ", " left join ", "RDRecord", "RDRecord.idClerk=Clerk.id", "false"));
            dic.Add("Inventory", ReportSqlBuilder.GetLeftTableMapping("AA_Inventory  ", " inner join ", "RDRecord_b", "RDRecord_b.idinventory=Inventory.id", "false"));
            dic.Add("InventoryClass", ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass  ", " left join ", "Inventory", "Inventory.idInventoryClass=InventoryClass.id", "false"));
            dic.Add("Department", ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "RDRecord", "RDRecord.iddepartment=Department.id", "false"));
            dic.Add("ReceiveStyle", ReportSqlBuilder.GetLeftTableMapping("AA_RDStyle", " left join ", "RDRecord", "RDRecord.idRDStyle=ReceiveStyle.id", "false"));
            dic.Add("Unit", ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " inner join ", "RDRecord_b", "RDRecord_b.idunit=Unit.id", "false"));
            dic.Add("Unit2", ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " left join ", "RDRecord_b", "RDRecord_b.idunit2=Unit2.id", "false"));
            dic.Add("Project", ReportSqlBuilder.GetLeftTableMapping("AA_Project", " left join ", "RDRecord_b", "RDRecord_b.idProject=Project.id", "false"));
            dic.Add("Project_ProjectClass", ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass ", " left join ", "Project", "Project.idclass=Project_ProjectClass.id", "false"));
           // Warehouse stays an inner join from the detail row, so production lines without a
           // matching warehouse are excluded.
           dic.Add("Warehouse", ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse  ", " inner join ", "RDRecord_b", "RDRecord_b.idwarehouse=Warehouse.id", "false"));
                dic.Add("VoucherType", ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " inner join ", "RDRecord", "RDRecord.idVoucherType=VoucherType.id", "false"));
            dic.Add("SourceVoucherType", ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " left join ", "RDRecord_b", "RDRecord_b.idSourceVoucherType=SourceVoucherType.id", "false"));
            // BusinessType is an inner join here, as in the base map, so rows must match a
            // business type to appear.
            dic.Add("BusinessType", ReportSqlBuilder.GetLeftTableMapping("AA_BusiType  ", " inner join ", "RDRecord", "RDRecord.idBusiType=BusinessType.id", "false"));
            dic.Add("State", ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846' )  ", " left join ", "RDRecord", "RDRecord.VoucherState=State.id", "false"));
            dic.Add("AccountState", ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='C536E71C-9021-48C1-B217-E2B8523E1E8E' )  ", " left join ", "RDRecord", "RDRecord.AccountState=AccountState.id", "false"));
            dic.Add("Brand", ReportSqlBuilder.GetLeftTableMapping("(select ID,Code,Name from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37')  ", " left join ", "Inventory", "Inventory.productInfo = Brand.id", "false"));
            return dic;  
        }

        /// <summary>
        /// 获取其他发货的左连接关系
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, Dictionary<string, string>> GetOrtherDispatchLeftJoin()
        {
            // Follows the base core, but uses the alias DispatchStyle in place of ReceiveStyle and
            // has no AccountState entry.
            Dictionary<string, Dictionary<string, string>> dic = new Dictionary<string, Dictionary<string, string>>();
            dic.Add("RDRecord_b", ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord_b", " from", "", "", "true"));
            dic.Add("RDRecord", ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord  ", " inner join ", "RDRecord_b", "RDRecord_b.idRDRecordDTO=RDRecord.id", "false"));
            dic.Add("RDRecord_MarketingOrgan", ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan  ", " left join ", "RDRecord", "RDRecord.idmarketingOrgan=RDRecord_MarketingOrgan.id", "false"));
            dic.Add("Clerk", ReportSqlBuilder.GetLeftTableMapping("AA_Person  ", " left join ", "RDRecord", "RDRecord.idClerk=Clerk.id", "false"));
            dic.Add("Inventory", ReportSqlBuilder.GetLeftTableMapping("AA_Inventory  ", " inner join ", "RDRecord_b", "RDRecord_b.idinventory=Inventory.id", "false"));
            dic.Add("InventoryClass", ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass  ", " left join ", "Inventory", "Inventory.idInventoryClass=InventoryClass.id", "false"));
            dic.Add("Department", ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "RDRecord", "RDRecord.iddepartment=Department.id", "false"));
            // Same AA_RDStyle join as ReceiveStyle elsewhere, keyed as DispatchStyle. Any lookup
            // of this join in this map must use the DispatchStyle key, and the ON condition names
            // that alias.
            dic.Add("DispatchStyle", ReportSqlBuilder.GetLeftTableMapping("AA_RDStyle", " left join ", "RDRecord", "RDRecord.idRDStyle=DispatchStyle.id", "false"));
            dic.Add("Unit", ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " inner join ", "RDRecord_b", "RDRecord_b.idunit=Unit.id", "false"));
            dic.Add("Unit2", ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " left join ", "RDRecord_b", "RDRecord_b.idunit2=Unit2.id", "false"));
           dic.Add("Warehouse", ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse  ", " inner join ", "RDRecord_b", "RDRecord_b.idwarehouse=Warehouse.id", "false"));
            dic.Add("VoucherType", ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " inner join ", "RDRecord", "RDRecord.idVoucherType=VoucherType.id", "false"));
            dic.Add("SourceVoucherType", ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " left join ", "RDRecord_b", "RDRecord_b.idSourceVoucherType=SourceVoucherType.id", "false"));
            dic.Add("BusinessType", ReportSqlBuilder.GetLeftTableMapping("AA_BusiType  ", " inner join ", "RDRecord", "RDRecord.idBusiType=BusinessType.id", "false"));
            // Only the voucher-state enum is joined. With no AccountState key, that alias cannot
            // be resolved for this report.
            dic.Add("State", ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846' )  ", " left join ", "RDRecord", "RDRecord.VoucherState=State.id", "false"));
            dic.Add("Brand", ReportSqlBuilder.GetLeftTableMapping("(select ID,Code,Name from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37')  ", " left join ", "Inventory", "Inventory.productInfo = Brand.id", "false"));
            dic.Add("Project", ReportSqlBuilder.GetLeftTableMapping("AA_Project  ", " left join ", "RDRecord_b", "RDRecord_b.idProject=Project.id", "false"));
            dic.Add("Project_ProjectClass", ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass ", " left join ", "Project", "Project.idclass=Project_ProjectClass.id", "false"));
            return dic;
        }

        /// <summary>
        /// 获取材料出库的左连接关系
        /// </summary>
        /// <returns></returns>
        public static Dictionary<string, Dictionary<string, string>> GetMatrialDispatchLeftJoin()
        {
            // Follows the other-dispatch layout, adds AccountState back, and adds two further
            // AA_Inventory aliases reached through the detail row's product inventory column.
            Dictionary<string, Dictionary<string, string>> dic = new Dictionary<string, Dictionary<string, string>>();
            dic.Add("RDRecord_b", ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord_b", " from", "", "", "true"));
            dic.Add("RDRecord", ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord  ", " inner join ", "RDRecord_b", "RDRecord_b.idRDRecordDTO=RDRecord.id", "false"));
            dic.Add("RDRecord_MarketingOrgan", ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan  ", " left join ", "RDRecord", "RDRecord.idmarketingOrgan=RDRecord_MarketingOrgan.id", "false"));
            dic.Add("Clerk", ReportSqlBuilder.GetLeftTableMapping("AA_Person  ", " left join ", "RDRecord", "RDRecord.idClerk=Clerk.id", "false"));
            dic.Add("Inventory", ReportSqlBuilder.GetLeftTableMapping("AA_Inventory  ", " inner join ", "RDRecord_b", "RDRecord_b.idinventory=Inventory.id", "false"));
            // Product joins AA_Inventory a second time, as a left join on IdProductInventory, so
            // lines without a product inventory are kept. This is distinct from the Inventory
            // alias, which uses idinventory as an inner join.
            dic.Add("Product", ReportSqlBuilder.GetLeftTableMapping("AA_Inventory  ", " left join ", "RDRecord_b", "RDRecord_b.IdProductInventory=Product.id", "false"));
            dic.Add("InventoryClass", ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass  ", " left join ", "Inventory", "Inventory.idInventoryClass=InventoryClass.id", "false"));
            dic.Add("Department", ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "RDRecord", "RDRecord.iddepartment=Department.id", "false"));
            // The dispatch style is keyed as DispatchStyle, matching the other-dispatch map rather
            // than the receive maps.
            dic.Add("DispatchStyle", ReportSqlBuilder.GetLeftTableMapping("AA_RDStyle ", " left join ", "RDRecord", "RDRecord.idRDStyle=DispatchStyle.id", "false"));
            dic.Add("Unit", ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " inner join ", "RDRecord_b", "RDRecord_b.idunit=Unit.id", "false"));
            dic.Add("Unit2", ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " left join ", "RDRecord_b", "RDRecord_b.idunit2=Unit2.id", "false"));
            dic.Add("Warehouse", ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse  ", " inner join ", "RDRecord_b", "RDRecord_b.idwarehouse=Warehouse.id", "false"));
            dic.Add("VoucherType", ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " inner join ", "RDRecord", "RDRecord.idVoucherType=VoucherType.id", "false"));
            dic.Add("SourceVoucherType", ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " left join ", "RDRecord_b", "RDRecord_b.idSourceVoucherType=SourceVoucherType.id", "false"));
            dic.Add("BusinessType", ReportSqlBuilder.GetLeftTableMapping("AA_BusiType  ", " inner join ", "RDRecord", "RDRecord.idBusiType=BusinessType.id", "false"));
            dic.Add("State", ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846' )  ", " left join ", "RDRecord", "RDRecord.VoucherState=State.id", "false"));
            // AccountState is present here, unlike in the other-dispatch map, using the same
            // subquery and column as the base map.
            dic.Add("AccountState", ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='C536E71C-9021-48C1-B217-E2B8523E1E8E'  )  ", " left join ", "RDRecord", "RDRecord.AccountState=AccountState.id", "false"));
            dic.Add("Brand", ReportSqlBuilder.GetLeftTableMapping("(select ID,Code,Name from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37')  ", " left join ", "Inventory", "Inventory.productInfo = Brand.id", "false"));
            dic.Add("Project", ReportSqlBuilder.GetLeftTableMapping("AA_Project  ", " left join ", "RDRecord_b", "RDRecord_b.idProject=Project.id", "false"));
            dic.Add("Project_ProjectClass", ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass ", " left join ", "Project", "Project.idclass=Project_ProjectClass.id", "false"));
            // ProductInventory is a third alias on AA_Inventory with the same join column as
            // Product, written IDProductInventory. Both keys exist, so either alias resolves to
            // the same row.
            dic.Add("ProductInventory", ReportSqlBuilder.GetLeftTableMapping("AA_Inventory  ", " left join ", "RDRecord_b", "RDRecord_b.IDProductInventory =ProductInventory.id", "false"));
            // Returns the new dictionary. With ProductInventory added last, every parent alias it
            // references is already present.
            return dic;
        }
        #endregion
    }
}
