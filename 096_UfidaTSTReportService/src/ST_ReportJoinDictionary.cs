/*
 * Builds one set of table-join mappings for each of several stock voucher reports. Every mapping
 * comes from ReportSqlBuilder.GetLeftTableMapping and is stored under a string key that also
 * serves as the SQL alias in the join conditions. Each method makes a fresh dictionary and starts
 * with a root detail-table entry, which passes " from", an empty parent and the flag "true". It
 * then adds header and reference tables, each with its join keyword, the key of the entry it hangs
 * off, its ON condition and "false". The other-receive summary reuses the base receive/dispatch
 * mapping instead of building its own.
 */
using System.Collections.Generic;
using System.Linq;
using Ufida.T.BAP.Util;
namespace Ufida.T.ST.Report.Service
{

public partial class ST_ReportJoinDictionary {
    #region 销售出库单
    /// <summary>
    /// Mappings for the sales dispatch report. They form a tree rooted at the detail table
    /// RDRecord_b. The header RDRecord hangs off the root through idRDRecordDTO, and most master
    /// data hangs off the header. Three branches go one level deeper: Customer leads to
    /// CustomerClass, SaleMan and CustomerType, Inventory leads to InventoryClass and Brand, and
    /// Project leads to Project_ProjectClass. RDRecord, Inventory, Unit, Warehouse, VoucherType and
    /// BusinessType are passed " inner join ", so a detail row whose idwarehouse has no Warehouse
    /// match drops out. A row with no Department match is kept and gets empty department columns.
    /// </summary>
    public static Dictionary<string, Dictionary<string, string>> GetSaleDispatchLeftJoin() {
        // A new dictionary is made on every call, so callers can add or remove entries without
        // touching later results. Entries are stored through the indexer, so a repeated key
        // silently replaces the earlier mapping instead of throwing. The default string comparer
        // is ordinal and case-sensitive, so each key must match the alias spelled in the ON
        // conditions exactly.
        Dictionary<string, Dictionary<string, string>> dictionary = new Dictionary<string, Dictionary<string, string>>();
        // 销售出库单从表
        dictionary["RDRecord_b"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord_b" , " from" , "" , "",
                                                                        "true");
        // 销售出库单主表
        dictionary["RDRecord"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord" , " inner join " , "RDRecord_b" ,
                                                                      "RDRecord_b.idRDRecordDTO=RDRecord.id" , "false");
        // 主表-营销组织
        dictionary["RDRecord_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan  " ,
                                                                                     " left join " , "RDRecord" ,
                                                                                     "RDRecord.idmarketingOrgan=RDRecord_MarketingOrgan.id" ,
                                                                                     "false");

        // 主表-业务员
        dictionary["Clerk"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person  " , " left join " , "RDRecord" ,
                                                                   "RDRecord.idClerk=Clerk.id" , "false");

        // 从表-存货
        dictionary["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory  " , " inner join " , "RDRecord_b" ,
                                                                       "RDRecord_b.idinventory=Inventory.id" , "false");

        // 从表-存货-存货分类
        dictionary["InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass  " , " left join " ,
            "Inventory" , "Inventory.idInventoryClass=InventoryClass.id" , "false");

        // 主表-客户
        dictionary["Customer"] = ReportSqlBuilder.GetLeftTableMapping("AA_Partner  " , " left join " , "RDRecord" ,
                                                                      "RDRecord.idpartner=Customer.id" , "false");

        // 客户-客户分类
        dictionary["CustomerClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass " , " left join " ,
            "Customer" , "Customer.idpartnerClass=CustomerClass.id" , "false");

        // 主表-部门
        dictionary["Department"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department" , " left join " , "RDRecord" ,
                                                                        "RDRecord.iddepartment=Department.id" , "false");

        // 主表-出库类型
        dictionary["DispatchStyle"] = ReportSqlBuilder.GetLeftTableMapping("AA_RDStyle " , " left join " , "RDRecord" ,
                                                                           "RDRecord.idRDStyle=DispatchStyle.id" , "false");

        // 客户-销售业务员
        dictionary["SaleMan"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person  " , " left join " , "Customer" ,
                                                                     "Customer.idSaleMan=SaleMan.id" , "false");

        // 从表-存货-主计量单位
        dictionary["Unit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  " , " inner join " , "RDRecord_b" ,
                                                                  "RDRecord_b.idunit=Unit.id" , "false");

        // 从表-存货-销售计量单位
        dictionary["Unit2"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  " , " left join " , "RDRecord_b" ,
                                                                   "RDRecord_b.idunit2=Unit2.id" , "false");

        // 从表-仓库
        dictionary["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse  " , " inner join " ,
            "RDRecord_b" , "RDRecord_b.idwarehouse=Warehouse.id" , "false");

        // 主表-单据类型
        dictionary["VoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  " , " inner join " ,
            "RDRecord" , "RDRecord.idVoucherType=VoucherType.id" , "false");

        // 从表-来源单据类型
        dictionary["SourceVoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  " , " left join " ,
            "RDRecord_b" , "RDRecord_b.idSourceVoucherType=SourceVoucherType.id" , "false");

        // 主表-业务类型
        dictionary["BusinessType"] = ReportSqlBuilder.GetLeftTableMapping("AA_BusiType  " , " inner join " , "RDRecord" ,
                                                                          "RDRecord.idBusiType=BusinessType.id" , "false");

        // 主表-单据状态
        dictionary["State"] = ReportSqlBuilder.GetLeftTableMapping(
            "(select * from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846' )  " , " left join " ,
            "RDRecord" , "RDRecord.VoucherState=State.id" , "false");
        // 主表-发货单状态
        dictionary["DeliveryState"] = ReportSqlBuilder.GetLeftTableMapping(
            "(select * from eap_EnumItem where idEnum='D9A530F7-CC6B-44BA-9787-9AEE6D4CBB6B' )  " , " left join " ,
            "RDRecord" , "RDRecord.DeliveryState=DeliveryState.id" , "false");
        // 存货-品牌
        dictionary["Brand"] = ReportSqlBuilder.GetLeftTableMapping(
            "(select ID,Code,Name from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37')  " , " left join " ,
            "Inventory" , "Inventory.productInfo = Brand.id" , "false");
        // 主表-币种
        dictionary["Currency"] = ReportSqlBuilder.GetLeftTableMapping(
            "AA_Currency  " , " left join " , "RDRecord" , "RDRecord.idCurrency=Currency.id" , "false");
        // 从表-项目
        dictionary["Project"] = ReportSqlBuilder.GetLeftTableMapping(
            "AA_Project  " , " left join " , "RDRecord_b" , "RDRecord_b.idProject=Project.id" , "false");
        // 从表-项目-项目分类
        dictionary["Project_ProjectClass"] = ReportSqlBuilder.GetLeftTableMapping(
            "AA_ProjectClass " , " left join " , "Project" , "Project.idclass=Project_ProjectClass.id" , "false");

        //结算客户
        dictionary["SettleCustomer"] = ReportSqlBuilder.GetLeftTableMapping(
            "AA_Partner  " , " left join " , "RDRecord" , "RDRecord.idsettleCustomer =SettleCustomer.id" , "false");
        //客户类型
        dictionary["CustomerType"] = ReportSqlBuilder.GetLeftTableMapping(
            "eap_EnumItem " , " left join " , "Customer" , "Customer.CustomerType=CustomerType.id" , "false");
        //主表-店铺
        dictionary["Store"] = ReportSqlBuilder.GetLeftTableMapping(
            "AA_DR_Store " , " left join " , "RDRecord" , "RDRecord.IdStore =Store.id" , "false");
        // Returns 26 entries. The same physical table appears under more than one key so it can be
        // joined twice under different aliases. AA_Person is joined as Clerk and as SaleMan,
        // AA_Unit as Unit and Unit2, AA_Partner as Customer and SettleCustomer, and SM_VoucherType
        // as VoucherType and SourceVoucherType. Each enum-backed entry (State, DeliveryState,
        // Brand) joins a subquery over eap_EnumItem filtered by its own idEnum value. This keeps
        // ids from different enums apart.
        return dictionary;
    }
    #endregion

    #region 组装拆卸单
    /// <summary>
    /// Mappings for the assembly/disassembly report. The detail table AssemDetachVoucher_b is the
    /// root. The header is joined through
    /// AssemDetachVoucher.id=AssemDetachVoucher_b.idAssemDetachVoucherDTO. AA_RDStyle is joined
    /// twice off the header, as DispatchStyle on idDispatchStyle and as ReceiveStyle on
    /// idReceiveStyle, so one row carries both styles. Unlike the sales dispatch mapping,
    /// BusinessType is a left join here, so a header with no business type still shows its lines.
    /// The header, Inventory, Warehouse, VoucherType and Unit are inner joins, and any detail row
    /// lacking one of them is left out. AssemDetachType maps the detail Type column onto its own
    /// filtered enum subquery.
    /// </summary>
    public static Dictionary<string, Dictionary<string, string>> GetAssemDetachLeftJoin() {
        // This is a fresh dictionary per call, filled through the indexer. A later assignment to
        // an existing key would overwrite the earlier one. The parent key given to each mapping
        // must name an entry in this same dictionary, for example Project_ProjectClass names
        // Project.
        Dictionary<string, Dictionary<string, string>> dictionary = new Dictionary<string, Dictionary<string, string>>();
        // 组装拆卸单从表
        dictionary["AssemDetachVoucher_b"] = ReportSqlBuilder.GetLeftTableMapping("ST_AssemDetachVoucher_b" , " from" ,
            "" , "" , "true");
        // 组装拆卸单主表
        dictionary["AssemDetachVoucher"] = ReportSqlBuilder.GetLeftTableMapping("ST_AssemDetachVoucher" ,
            " inner join " , "AssemDetachVoucher_b" ,
            "AssemDetachVoucher.id=AssemDetachVoucher_b.idAssemDetachVoucherDTO" , "false");
        // 主表-营销组织
        dictionary["AssemDetachVoucher_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping(
            "AA_MarketingOrgan  " , " left join " , "AssemDetachVoucher" ,
            "AssemDetachVoucher.idmarketingOrgan=AssemDetachVoucher_MarketingOrgan.id" , "false");
        // 从表-存货
        dictionary["Inventory"] = ReportSqlBuilder.GetLeftTableMapping(
            "AA_Inventory  " , " inner join " , "AssemDetachVoucher_b" ,
            "AssemDetachVoucher_b.idinventory=Inventory.id" , "false");
        // 从表-存货-存货分类
        dictionary["InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping(
            "AA_InventoryClass  " , " left join " , "Inventory" , "Inventory.idInventoryClass=InventoryClass.id" ,
            "false");
        // 主表-部门
        dictionary["Department"] = ReportSqlBuilder.GetLeftTableMapping(
            "AA_Department" , " left join " , "AssemDetachVoucher" ,
            "AssemDetachVoucher.iddepartment=Department.id" , "false");
        // 主表-出库类型
        dictionary["DispatchStyle"] = ReportSqlBuilder.GetLeftTableMapping(
            "AA_RDStyle " , " left join " , "AssemDetachVoucher" ,
            "AssemDetachVoucher.idDispatchStyle=DispatchStyle.id" , "false");
        // 主表-入库类型
        dictionary["ReceiveStyle"] = ReportSqlBuilder.GetLeftTableMapping(
            "AA_RDStyle " , " left join " , "AssemDetachVoucher" ,
            "AssemDetachVoucher.idReceiveStyle=ReceiveStyle.id" , "false");
        // 主表-业务员
        dictionary["Clerk"] = ReportSqlBuilder.GetLeftTableMapping(
            "AA_Person  " , " left join " , "AssemDetachVoucher" , "AssemDetachVoucher.idClerk=Clerk.id" , "false");
        // 从表-仓库
        dictionary["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping(
            "AA_Warehouse  " , " inner join " , "AssemDetachVoucher_b" ,
            "AssemDetachVoucher_b.idwarehouse=Warehouse.id" , "false");
        // 主表-单据类型
        dictionary["VoucherType"] = ReportSqlBuilder.GetLeftTableMapping(
            "SM_VoucherType  " , " inner join " , "AssemDetachVoucher" ,
            "AssemDetachVoucher.idVoucherType= VoucherType.id" , "false");
        // 从表-存货-主计量单位
        dictionary["Unit"] = ReportSqlBuilder.GetLeftTableMapping(
            "AA_Unit  " , " inner join " , "AssemDetachVoucher_b" , "AssemDetachVoucher_b.idUnit=Unit.id" , "false");
        // 从表-存货-销售计量单位
        dictionary["Unit2"] = ReportSqlBuilder.GetLeftTableMapping(
            "AA_Unit  " , " left join " , "AssemDetachVoucher_b" , "AssemDetachVoucher_b.idUnit2=Unit2.id" , "false");
        // 主表-单据状态
        dictionary["State"] =
            ReportSqlBuilder.GetLeftTableMapping(
                "(select * from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846' )  " , " left join " ,
                "AssemDetachVoucher" , "AssemDetachVoucher.VoucherState=State.id" , "false");
        // 主表-业务类型
        dictionary["BusinessType"] = ReportSqlBuilder.GetLeftTableMapping(
            "AA_BusiType  " , " left join " , "AssemDetachVoucher" , "AssemDetachVoucher.idBusiType=BusinessType.id" ,
            "false");
        // 从表-组装拆卸类型
        dictionary["AssemDetachType"] =
            ReportSqlBuilder.GetLeftTableMapping(
                "(select * from eap_EnumItem where idEnum='63073F98-BAF7-4560-B52A-774FE7322260' ) " , " left join " ,
                "AssemDetachVoucher_b" , "AssemDetachVoucher_b.Type=AssemDetachType.id" , "false");
        // 存货-品牌
        dictionary["Brand"] = ReportSqlBuilder.GetLeftTableMapping(
            "(select ID,Code,Name from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37')  " , " left join " ,
            "Inventory" , "Inventory.productInfo = Brand.id" , "false");
        // 从表-项目
        dictionary["Project"] =
            ReportSqlBuilder.GetLeftTableMapping(
                "AA_Project  " , " left join " , "AssemDetachVoucher_b" , "AssemDetachVoucher_b.idProject=Project.id" ,
                "false");
        // 从表-项目-项目分类
        dictionary["Project_ProjectClass"] = ReportSqlBuilder.GetLeftTableMapping(
            "AA_ProjectClass " , " left join " , "Project" , "Project.idclass=Project_ProjectClass.id" , "false");
        // Returns 19 entries. There is no customer, currency, store or delivery-state branch,
        // because those keys are never assigned in this method. Brand and Project_ProjectClass sit
        // two levels below the root, through Inventory and Project.
        return dictionary;
    }
    #endregion

    #region 形态转换单
    /// <summary>
    /// Mappings for the shape conversion report. They follow the same layout as the assembly
    /// report, but the header is joined with an OR condition. A detail row matches a header when
    /// either idShapeVoucherDTO or idShapeVoucher equals the header id. For example, a detail row
    /// with idShapeVoucherDTO 7 and idShapeVoucher 7 pairs with header 7. A row whose
    /// idShapeVoucherDTO has no match but whose idShapeVoucher is 7 still pairs with header 7. The
    /// parentheses keep the two alternatives together as one condition. TransformType and Brand
    /// name eap_EnumItem directly rather than a subquery filtered by idEnum, so their match rests
    /// only on the id in the ON condition.
    /// </summary>
    public static Dictionary<string, Dictionary<string, string>> GetShapeVoucherLeftJoin() {
        // A new dictionary is made for each call, keyed case-sensitively by alias, and later
        // assignments to the same key replace earlier ones.
        Dictionary<string, Dictionary<string, string>> dictionary = new Dictionary<string, Dictionary<string, string>>();
        // 形态转换单从表
        dictionary["ShapeVoucher_b"] = ReportSqlBuilder.GetLeftTableMapping("ST_ShapeVoucher_b" , " from" , "" , "" ,
                                                                            "true");
        // 形态转换单主表
        dictionary["ShapeVoucher"] = ReportSqlBuilder.GetLeftTableMapping("ST_ShapeVoucher" , " inner join " ,
            "ShapeVoucher_b" , "(ShapeVoucher.id=ShapeVoucher_b.idShapeVoucherDTO or ShapeVoucher.id=ShapeVoucher_b.idShapeVoucher)" ,
            "false");
        // 主表-营销组织
        dictionary["ShapeVoucher_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan  " ,
                                                                                         " left join " , "ShapeVoucher" ,
                                                                                         "ShapeVoucher.idmarketingOrgan=ShapeVoucher_MarketingOrgan.id" ,
                                                                                         "false");
        // 从表-存货
        dictionary["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory  " , " inner join " ,
            "ShapeVoucher_b" , "ShapeVoucher_b.idinventory=Inventory.id" , "false");
        // 从表-存货-存货分类
        dictionary["InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping(
            "AA_InventoryClass  " , " left join " , "Inventory" , "Inventory.idInventoryClass=InventoryClass.id" ,
            "false");
        // 主表-部门
        dictionary["Department"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department" , " left join " ,
            "ShapeVoucher" , "ShapeVoucher.iddepartment=Department.id" , "false");
        // 主表-出库类型
        dictionary["DispatchStyle"] = ReportSqlBuilder.GetLeftTableMapping(
            "AA_RDStyle " , " left join " , "ShapeVoucher" , "ShapeVoucher.idDispatchStyle=DispatchStyle.id" , "false");
        // 主表-入库类型
        dictionary["ReceiveStyle"] = ReportSqlBuilder.GetLeftTableMapping(
            "AA_RDStyle " , " left join " , "ShapeVoucher" , "ShapeVoucher.idReceiveStyle=ReceiveStyle.id" , "false");
        // 主表-业务员
        dictionary["Clerk"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person  " ,
            " left join " , "ShapeVoucher" , "ShapeVoucher.idClerk=Clerk.id" , "false");
        // 从表-仓库
        dictionary["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse  " , " inner join " ,
            "ShapeVoucher_b" , "ShapeVoucher_b.idwarehouse=Warehouse.id" , "false");
        // 主表-单据类型
        dictionary["VoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  " , " inner join " ,
            "ShapeVoucher" , "ShapeVoucher.idVoucherType= VoucherType.id" , "false");
        // 从表-存货-主计量单位
        dictionary["Unit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  " , " inner join " , "ShapeVoucher_b" ,
            "ShapeVoucher_b.idUnit=Unit.id" , "false");
        // 从表-存货-销售计量单位
        dictionary["Unit2"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  " , " left join " , "ShapeVoucher_b" ,
            "ShapeVoucher_b.idUnit2=Unit2.id" , "false");
        // 主表-单据状态
        dictionary["State"] =
            ReportSqlBuilder.GetLeftTableMapping(
                "(select * from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846' )  " , " left join " ,
                "ShapeVoucher" , "ShapeVoucher.VoucherState=State.id" , "false");
        // 从表-转换类型
        dictionary["TransformType"] = ReportSqlBuilder.GetLeftTableMapping(
            "eap_EnumItem  " , " left join " , "ShapeVoucher_b" , "ShapeVoucher_b.TransformType=TransformType.id" ,
            "false");
        // 主表-业务类型
        dictionary["BusinessType"] = ReportSqlBuilder.GetLeftTableMapping(
            "AA_BusiType  " , " inner join " , "ShapeVoucher" , "ShapeVoucher.idBusiType=BusinessType.id" , "false");
        // 存货-品牌
        dictionary["Brand"] = ReportSqlBuilder.GetLeftTableMapping("eap_EnumItem " , " left join " , "Inventory" ,
            "Inventory.productInfo = Brand.id" , "false");
        // 从表-项目
        dictionary["Project"] = ReportSqlBuilder.GetLeftTableMapping("AA_Project  " , " left join " , "ShapeVoucher_b" ,
            "ShapeVoucher_b.idProject=Project.id" , "false");
        // 从表-项目-项目分类
        dictionary["Project_ProjectClass"] = ReportSqlBuilder.GetLeftTableMapping(
            "AA_ProjectClass " , " left join " , "Project" , "Project.idclass=Project_ProjectClass.id" , "false");
        // Returns 19 entries. The inner joins are the header, Inventory, Warehouse, VoucherType,
        // Unit and BusinessType. A detail row with no matching business type is excluded here,
        // while the same gap is tolerated in the assembly report.
        return dictionary;
    }
    #endregion

    #region 调拨单
    /// <summary>
    /// Mappings for the transfer voucher report. Warehouses hang off the header rather than the
    /// detail. InWarehouse and OutWarehouse both join AA_Warehouse, through idInwarehouse and
    /// idOutwarehouse, and both are inner joins. If either id is missing, every line of that
    /// voucher drops out. Storage locations hang off the detail as left joins from
    /// AA_InventoryLocation, so lines without a location are kept. The keys inInvLocation and
    /// OutInvLocation differ in the case of their first letter. Because the comparer is
    /// case-sensitive, each key must match the alias in its own ON condition as written. There is
    /// no detail-level Warehouse key in this mapping.
    /// </summary>
    public static Dictionary<string, Dictionary<string, string>> GetTransVoucherLeftJoin() {
        // The dictionary is built afresh on each call. Its keys are the aliases the ON conditions
        // below refer to, so renaming a key means renaming it in every condition that uses it.
        Dictionary<string, Dictionary<string, string>> dictionary = new Dictionary<string, Dictionary<string, string>>();
        // 调拨单从表
        dictionary["TransVoucher_b"] = ReportSqlBuilder.GetLeftTableMapping("ST_TransVoucher_b" , " from" , "" , "" ,
                                                                            "true");
        // 调拨单单主表
        dictionary["TransVoucher"] = ReportSqlBuilder.GetLeftTableMapping("ST_TransVoucher" , " inner join " ,
            "TransVoucher_b" , "TransVoucher.id=TransVoucher_b.idTransVoucherDTO" , "false");
        // 主表-营销组织
        dictionary["TransVoucher_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan  " ,
                                                                                         " left join " , "TransVoucher" ,
                                                                                         "TransVoucher.idmarketingOrgan=TransVoucher_MarketingOrgan.id" ,
                                                                                         "false");
        // 从表-存货
        dictionary["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory  " , " inner join " ,
            "TransVoucher_b" , "TransVoucher_b.idinventory=Inventory.id" , "false");
        // 从表-存货-存货分类
        dictionary["InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping(
            "AA_InventoryClass  " , " left join " , "Inventory" , "Inventory.idInventoryClass=InventoryClass.id" ,
            "false");
        // 主表-部门
        dictionary["Department"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department" , " left join " ,
            "TransVoucher" , "TransVoucher.iddepartment=Department.id" , "false");
        // 主表-出库类型
        dictionary["DispatchStyle"] = ReportSqlBuilder.GetLeftTableMapping(
            "AA_RDStyle " , " left join " , "TransVoucher" , "TransVoucher.idDispatchStyle=DispatchStyle.id" , "false");
        // 主表-入库类型
        dictionary["ReceiveStyle"] = ReportSqlBuilder.GetLeftTableMapping(
            "AA_RDStyle " , " left join " , "TransVoucher" , "TransVoucher.idReceiveStyle=ReceiveStyle.id" , "false");
        // 主表-业务员
        dictionary["Clerk"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person  " ,
            " left join " , "TransVoucher" , "TransVoucher.idClerk=Clerk.id" , "false");
        // 主表-转入仓库
        dictionary["InWarehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse  " , " inner join " ,
            "TransVoucher" , "TransVoucher.idInwarehouse=InWarehouse.id" , "false");
        // 主表-转出仓库
        dictionary["OutWarehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse  " , " inner join " ,
            "TransVoucher" , "TransVoucher.idOutwarehouse=OutWarehouse.id" , "false");
        // 从表-转入货位
        dictionary["inInvLocation"] = ReportSqlBuilder.GetLeftTableMapping(
            "AA_InventoryLocation  " , " left join " , "TransVoucher_b" , "TransVoucher_b.idinOfInvLocation=inInvLocation.id" ,
            "false");
        // 从表-转出货位
        dictionary["OutInvLocation"] = ReportSqlBuilder.GetLeftTableMapping(
            "AA_InventoryLocation  " , " left join " , "TransVoucher_b" , "TransVoucher_b.idOutOfInvLocation=OutInvLocation.id" ,
            "false");
        // 主表-单据类型
        dictionary["VoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  " , " inner join " ,
            "TransVoucher" , "TransVoucher.idVoucherType= VoucherType.id" , "false");
        // 从表-存货-主计量单位
        dictionary["Unit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  " , " inner join " , "TransVoucher_b" ,
            "TransVoucher_b.idUnit=Unit.id" , "false");
        // 从表-存货-销售计量单位
        dictionary["Unit2"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  " , " left join " , "TransVoucher_b" ,
            "TransVoucher_b.idUnit2=Unit2.id" , "false");
        // 主表-单据状态
        dictionary["State"] =
            ReportSqlBuilder.GetLeftTableMapping(
                "(select * from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846' )  " , " left join " ,
                "TransVoucher" , "TransVoucher.VoucherState=State.id" , "false");
        // 主表-业务类型
        dictionary["BusinessType"] = ReportSqlBuilder.GetLeftTableMapping(
            "AA_BusiType  " , " inner join " , "TransVoucher" , "TransVoucher.idBusiType=BusinessType.id" , "false");
        // 存货-品牌
        dictionary["Brand"] = ReportSqlBuilder.GetLeftTableMapping(
            "(select ID,Code,Name from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37')  " , " left join " ,
            "Inventory" , "Inventory.productInfo = Brand.id" , "false");
        // 从表-项目
        dictionary["Project"] =
            ReportSqlBuilder.GetLeftTableMapping(
                "AA_Project  " , " left join " , "TransVoucher_b" , "TransVoucher_b.idProject=Project.id" , "false");
        // 从表-项目-项目分类
        dictionary["Project_ProjectClass"] = ReportSqlBuilder.GetLeftTableMapping(
            "AA_ProjectClass " , " left join " , "Project" , "Project.idclass=Project_ProjectClass.id" , "false");
        // 从表-来源单据类型
        dictionary["SourceVoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  " , " left join " ,
            "TransVoucher_b" , "TransVoucher_b.idSourceVoucherType=SourceVoucherType.id" , "false");
        // Returns 22 entries. This is the only mapping here with two warehouse and two location
        // aliases. Like the sales dispatch mapping, it ends with a SourceVoucherType left join off
        // the detail, so lines without a source voucher are kept.
        return dictionary;
    }
    #endregion

    #region 其他入库单统计-底表
    /// <summary>
    /// Base mappings for the other-receive summary. They use the same ST_RDRecord_b to ST_RDRecord
    /// pair as the sales dispatch report, through idRDRecordDTO. The AA_RDStyle join on idRDStyle
    /// is keyed ReceiveStyle here, while the sales dispatch mapping keys the same column as
    /// DispatchStyle. Units come from idBaseUnit as BaseUnit (inner join) and idSubUnit as SubUnit
    /// (left join), instead of Unit and Unit2. An AccountState enum join is added. There are no
    /// customer, currency, store or delivery-state entries.
    /// </summary>
    public static Dictionary<string, Dictionary<string, string>> GetBaseRDSumLeftJoinDictionary() {
        // A new dictionary is made per call. Because the summary method returns this result
        // directly, each of its calls also gets an independent dictionary.
        Dictionary<string, Dictionary<string, string>> dictionary = new Dictionary<string, Dictionary<string, string>>();

        // 其他出库单-其他入库单从表
        dictionary["RDRecord_b"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord_b" , " from" , "" , "" ,
                                                                        "true");
        // 其他出库单-其他入库单主表
        dictionary["RDRecord"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord  " , " inner join " , "RDRecord_b" ,
                                                                      "RDRecord_b.idRDRecordDTO=RDRecord.id" , "false");
        // 主表-营销组织
        dictionary["RDRecord_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan  " ,
                                                                                     " left join " , "RDRecord" ,
                                                                                     "RDRecord.idmarketingOrgan=RDRecord_MarketingOrgan.id" ,
                                                                                     "false");
        // 主表-业务员
        dictionary["Clerk"] = ReportSqlBuilder.GetLeftTableMapping("AA_Person  " , " left join " , "RDRecord" ,
                                                                   "RDRecord.idClerk=Clerk.id" , "false");
        // 从表-存货
        dictionary["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory  " , " inner join " , "RDRecord_b" ,
                                                                       "RDRecord_b.idinventory=Inventory.id" , "false");
        // 从表-存货-存货分类
        dictionary["InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass  " , " left join " ,
            "Inventory" , "Inventory.idInventoryClass=InventoryClass.id" , "false");
        // 主表-部门
        dictionary["Department"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department" , " left join " , "RDRecord" ,
                                                                        "RDRecord.iddepartment=Department.id" , "false");
        // 主表-入库类型
        dictionary["ReceiveStyle"] = ReportSqlBuilder.GetLeftTableMapping("AA_RDStyle " , " left join " , "RDRecord" ,
                                                                          "RDRecord.idRDStyle=ReceiveStyle.id" , "false");
        // 从表-存货-基本计量单位
        dictionary["BaseUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  " , " inner join " , "RDRecord_b" ,
                                                                      "RDRecord_b.idBaseUnit=BaseUnit.id" , "false");
        // 从表-存货-辅计量单位
        dictionary["SubUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit  " , " left join " , "RDRecord_b" ,
                                                                     "RDRecord_b.idSubUnit=SubUnit.id" , "false");
        // 从表-仓库
        dictionary["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse  " , " inner join " , "RDRecord_b" ,
                                                                       "RDRecord_b.idwarehouse=Warehouse.id" , "false");
        // 主表-单据类型
        dictionary["VoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  " , " inner join " ,
            "RDRecord" , "RDRecord.idVoucherType=VoucherType.id" , "false");
        // 从表-来源单据类型
        dictionary["SourceVoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  " , " left join " ,
            "RDRecord_b" , "RDRecord_b.idSourceVoucherType=SourceVoucherType.id" , "false");
        // 主表-业务类型
        dictionary["BusinessType"] = ReportSqlBuilder.GetLeftTableMapping("AA_BusiType " , " inner join " , "RDRecord" ,
                                                                          "RDRecord.idBusiType=BusinessType.id" , "false");
        // 主表-单据状态
        dictionary["State"] = ReportSqlBuilder.GetLeftTableMapping(
            "(select * from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846' )  " , " left join " ,
            "RDRecord" , "RDRecord.VoucherState=State.id" , "false");
        // 主表-记账状态
        dictionary["AccountState"] = ReportSqlBuilder.GetLeftTableMapping(
            "(select * from eap_EnumItem where idEnum='C536E71C-9021-48C1-B217-E2B8523E1E8E'  )  " , " left join " ,
            "RDRecord" , "RDRecord.AccountState=AccountState.id" , "false");
        // 存货-品牌
        dictionary["Brand"] = ReportSqlBuilder.GetLeftTableMapping(
            "(select ID,Code,Name from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37')  " , " left join " ,
            "Inventory" , "Inventory.productInfo = Brand.id" , "false");
        // 从表-项目
        dictionary["Project"] = ReportSqlBuilder.GetLeftTableMapping(
            "AA_Project  " , " left join " , "RDRecord_b" , "RDRecord_b.idProject=Project.id" , "false");
        // 从表-项目-项目分类
        dictionary["Project_ProjectClass"] = ReportSqlBuilder.GetLeftTableMapping(
            "AA_ProjectClass " , " left join " , "Project" , "Project.idclass=Project_ProjectClass.id" , "false");
        // Returns 19 entries. The inner joins are RDRecord, Inventory, BaseUnit, Warehouse,
        // VoucherType and BusinessType. A record line missing its base unit is excluded, while a
        // missing sub unit only leaves the SubUnit columns empty.
        return dictionary;
    }
    #endregion

    #region 其他入库单统计
    /// <summary>
    /// Entry point for the other-receive summary. It forwards to the base receive/dispatch mapping
    /// unchanged, so any edit to that base method also changes this report.
    /// </summary>
    public static Dictionary<string, Dictionary<string, string>> GetOtherReveiceSumLeftJoin() {
        // Each call builds and returns a fresh dictionary, so callers may change the result
        // without affecting other callers.
        return GetBaseRDSumLeftJoinDictionary();
    }
    #endregion
}
}
