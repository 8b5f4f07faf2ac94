/*
 * Builds one dictionary per report data source, keyed by table alias, each value made by
 * ReportSqlBuilder.GetLeftTableMapping from a table or subquery, a join keyword, a parent alias,
 * an ON condition and a "true"/"false" root flag. Each map has one root entry, with " from", no
 * parent and "true"; every other entry names a parent that is itself a key, and its ON condition
 * writes columns as Alias.column using those keys. All position sources put their line table under
 * the alias RDRecord_b, so AddPositionInventoryLeftJoin can add the same inventory, unit, project
 * and brand joins to each. Four getters share GetPositionRDRecordLeftJoin and six share
 * GetPositionAdjustLeftJoin, and those six differ only in the location column they pass.
 */
using System.Collections.Generic;
using Ufida.T.BAP.Util;

namespace Ufida.T.ST.Report.Service
{
    /// <summary>
    /// 报表左连接关系：进销存汇总表、货位汇总表/货位明细表各数据来源
    /// </summary>
    public partial class ST_ReportJoinDictionary
    {
        /// <summary>
        /// 进销存汇总表（存货明细账 ST_SubsidiaryBook）
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> GetRDSInventoryToTalLeftJoinDictionary()
        {
            Dictionary<string, Dictionary<string, string>> dictionary = new Dictionary<string, Dictionary<string, string>>();
            // Root of the inventory total source: ST_SubsidiaryBook rows under the alias RDDetail,
            // which every other entry here reaches through its chain of parents.
            dictionary["RDDetail"] = ReportSqlBuilder.GetLeftTableMapping("ST_SubsidiaryBook", " from", "", "", "true");
            // Inner join: a book row whose idinventory matches no AA_Inventory row drops out,
            // whereas the left joins below keep the row and give nulls; Warehouse below is an
            // inner join too.
            dictionary["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory ", " INNER JOIN ", "RDDetail", "RDDetail.idinventory=Inventory.id", "false");
            // Hangs on Inventory rather than RDDetail, so it needs the Inventory entry;
            // inventories without a class keep their rows.
            dictionary["InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass ", " Left JOIN ", "Inventory", "Inventory.idInventoryClass=InventoryClass.id", "false");
            dictionary["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse ", " inner JOIN ", "RDDetail", "RDDetail.idwarehouse=Warehouse.id", "false");
            dictionary["BaseUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", " Left JOIN ", "RDDetail", "RDDetail.idBaseUnit=BaseUnit.id", "false");
            dictionary["Department"] = ReportSqlBuilder.GetLeftTableMapping("AA_Department", " Left JOIN ", "RDDetail", "RDDetail.iddepartment=Department.id", "false");
            dictionary["Partner"] = ReportSqlBuilder.GetLeftTableMapping("AA_Partner ", " Left JOIN ", "RDDetail", "RDDetail.idpartner=Partner.id", "false");
            dictionary["PartnerClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", " LEFT JOIN ", "Partner", "Partner.idpartnerClass=PartnerClass.id", "false");
            dictionary["Project"] = ReportSqlBuilder.GetLeftTableMapping("AA_Project", " Left JOIN ", "RDDetail", "RDDetail.IDProject = Project.id", "false");
            dictionary["Project_ProjectClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass ", " left join ", "Project", "Project.idclass=Project_ProjectClass.id", "false");
            // Brand is an inline subquery over enum items limited to one enum id, aliased Brand
            // and matched on Inventory.productInfo.
            dictionary["Brand"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37' ) ", " left join ", "Inventory", "Brand.ID=Inventory.productInfo", "false");
            // Voucher header and line are reached through voucherID and voucherDetailID as left
            // joins, so book rows without a voucher stay.
            dictionary["RDRecord"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord  ", " left join ", "RDDetail", "RDDetail.voucherID=RDRecord.id", "false");
            dictionary["RDRecord_b"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord_b  ", " left join ", "RDDetail", "RDDetail.voucherDetailID=RDRecord_b.id", "false");
            // The marketing organ comes from the warehouse here, whereas the voucher-based
            // position sources take it from the voucher header.
            dictionary["RDRecord_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan_Ext ", " left join ", "Warehouse", "Warehouse.idmarketingOrgan=RDRecord_MarketingOrgan.id", "false");
            return dictionary;
        }

        /// <summary>
        /// 货位期初（货位期初单 ST_PositionInitDetail + 多货位明细 ST_MultiLocationDetail）
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> GetRDSPositionTotalHWBLQCLeftJoinDictionary()
        {
            Dictionary<string, Dictionary<string, string>> dictionary = new Dictionary<string, Dictionary<string, string>>();
            // Opening position balances: ST_PositionInitDetail is the root but takes the line
            // alias RDRecord_b, so the shared joins added at the end fit it unchanged.
            dictionary["RDRecord_b"] = ReportSqlBuilder.GetLeftTableMapping("ST_PositionInitDetail", " from", "", "", "true");
            // Inner join on IDPositionInitDetailDTO: an init line with no multi-location rows
            // drops out, and a line spread over three locations yields three rows.
            dictionary["LocationDetail"] = ReportSqlBuilder.GetLeftTableMapping("ST_MultiLocationDetail ", " inner join ", "RDRecord_b", "RDRecord_b.ID=LocationDetail.IDPositionInitDetailDTO", "false");
            dictionary["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse ", " left join ", "RDRecord_b", "RDRecord_b.idwarehouse=Warehouse.id", "false");
            // The location master hangs on LocationDetail, not on the line; as an inner join it
            // drops location rows whose IDInvLocation matches no location.
            dictionary["InventoryLocation"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryLocation ", " inner join ", "LocationDetail", "LocationDetail.IDInvLocation=InventoryLocation.ID", "false");
            // Taken through the left-joined warehouse, so a line with no warehouse gets a null
            // organ.
            dictionary["RDRecord_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan_Ext ", " left join ", "Warehouse", "Warehouse.idmarketingOrgan=RDRecord_MarketingOrgan.id", "false");
            // None of the keys it sets is used above, so nothing here is overwritten.
            AddPositionInventoryLeftJoin(dictionary);
            return dictionary;
        }

        /// <summary>
        /// 货位明细（出入库单 ST_RDRecord_b + 货位明细 ST_LocationDetail）：期间发生
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> GetRDSPositionTotalRptPOSPositionPeriodDetailLeftJoinDictionary()
        {
            // Each call builds a new map, so a caller that edits its copy leaves the other sources
            // untouched; the four getters all return the same layout.
            return GetPositionRDRecordLeftJoin();
        }

        /// <summary>
        /// 货位明细：盘点
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> GetRDSPositionTotalRptPOSCheckDetailLeftJoinDictionary()
        {
            return GetPositionRDRecordLeftJoin();
        }

        /// <summary>
        /// 货位明细：期初结存
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> GetRDSPositionTotalRptPOSQCPDLeftJoinDictionary()
        {
            return GetPositionRDRecordLeftJoin();
        }

        /// <summary>
        /// 货位明细表：期间发生
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> GetRDSPositionDetailRptPOSPeriodDetailLeftJoinDictionary()
        {
            return GetPositionRDRecordLeftJoin();
        }

        /// <summary>
        /// 货位调整单：调出货位（期间）
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> GetRDSPositionTotalRptPOSPositionAdjustOutDetailLeftJoinDictionary()
        {
            // Adjustment sources differ only in the location column: here the ON text becomes
            // RDRecord_b.idadjustfromlocation=InventoryLocation.ID, while the adjust-in getters
            // pass idadjustTolocation.
            return GetPositionAdjustLeftJoin("RDRecord_b.idadjustfromlocation");
        }

        /// <summary>
        /// 货位调整单：调出货位（期初）
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> GetRDSPositionTotalRptPOSPeriodPositionAdjustOutDetailLeftJoinDictionary()
        {
            return GetPositionAdjustLeftJoin("RDRecord_b.idadjustfromlocation");
        }

        /// <summary>
        /// 货位明细表：货位调整单调出货位
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> GetRDSPositionDetailRptPOSPositionAdjustOutDetailLeftJoinDictionary()
        {
            return GetPositionAdjustLeftJoin("RDRecord_b.idadjustfromlocation");
        }

        /// <summary>
        /// 货位调整单：调入货位（期间）
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> GetRDSPositionTotalRptPOSPositionAdjustInDetailLeftJoinDictionary()
        {
            return GetPositionAdjustLeftJoin("RDRecord_b.idadjustTolocation");
        }

        /// <summary>
        /// 货位调整单：调入货位（期初）
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> GetRDSPositionTotalRptPOPeriodSPositionAdjustInDetailLeftJoinDictionary()
        {
            return GetPositionAdjustLeftJoin("RDRecord_b.idadjustTolocation");
        }

        /// <summary>
        /// 货位明细表：货位调整单调入货位
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> GetRDSPositionDetailRptPOSPositionAdjustInDetailLeftJoinDictionary()
        {
            return GetPositionAdjustLeftJoin("RDRecord_b.idadjustTolocation");
        }

        /// <summary>
        /// Voucher-line source: ST_RDRecord_b is the root, its header ST_RDRecord is inner-joined
        /// by IDRDRecordDTO, and ST_LocationDetail is inner-joined as well, so only lines with
        /// location detail appear, once per location row.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> GetPositionRDRecordLeftJoin()
        {
            Dictionary<string, Dictionary<string, string>> dictionary = new Dictionary<string, Dictionary<string, string>>();
            dictionary["RDRecord_b"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord_b", " from", "", "", "true");
            dictionary["RDRecord"] = ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord ", " inner join ", "RDRecord_b", "RDRecord_b.IDRDRecordDTO=RDRecord.ID", "false");
            dictionary["LocationDetail"] = ReportSqlBuilder.GetLeftTableMapping("ST_LocationDetail ", " inner join ", "RDRecord_b", "RDRecord_b.ID=LocationDetail.idRDRecordDetailDTO", "false");
            dictionary["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse ", " left join ", "RDRecord_b", "RDRecord_b.idwarehouse=Warehouse.id", "false");
            dictionary["InventoryLocation"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryLocation ", " inner join ", "LocationDetail", "LocationDetail.IDInvLocation=InventoryLocation.ID", "false");
            // Inner join on the header's idVoucherType: a header with no matching SM_VoucherType
            // row drops all of its lines.
            dictionary["VoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType ", " inner join ", "RDRecord", "RDRecord.idVoucherType=VoucherType.id", "false");
            // Unlike the inventory total and opening sources, the marketing organ comes from the
            // voucher header, not from the warehouse.
            dictionary["RDRecord_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan_Ext ", " left join ", "RDRecord", "RDRecord.idmarketingOrgan=RDRecord_MarketingOrgan.id", "false");
            AddPositionInventoryLeftJoin(dictionary);
            return dictionary;
        }

        /// <summary>
        /// Adjustment-voucher source: ST_PositionAdjustVoucher_b takes the line alias RDRecord_b
        /// and its header takes the alias RDRecord, so the shared joins fit; there is no
        /// LocationDetail entry, because InventoryLocation joins straight on locationField.
        /// </summary>
        private static Dictionary<string, Dictionary<string, string>> GetPositionAdjustLeftJoin(string locationField)
        {
            Dictionary<string, Dictionary<string, string>> dictionary = new Dictionary<string, Dictionary<string, string>>();
            dictionary["RDRecord_b"] = ReportSqlBuilder.GetLeftTableMapping("ST_PositionAdjustVoucher_b", " from", "", "", "true");
            dictionary["RDRecord"] = ReportSqlBuilder.GetLeftTableMapping("ST_PositionAdjustVoucher ", " inner join ", "RDRecord_b", "RDRecord_b.idPositionAdjustVoucherDTO=RDRecord.ID", "false");
            // The warehouse comes from the adjustment header here, not from the line.
            dictionary["Warehouse"] = ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse ", " left join ", "RDRecord", "RDRecord.idwarehouse=Warehouse.id", "false");
            // locationField is placed verbatim before =InventoryLocation.ID, so it must be a
            // column qualified by an alias of this map.
            dictionary["InventoryLocation"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryLocation ", " inner join ", "RDRecord_b", locationField + "=InventoryLocation.ID", "false");
            dictionary["VoucherType"] = ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType ", " inner join ", "RDRecord", "RDRecord.idVoucherType=VoucherType.id", "false");
            dictionary["RDRecord_MarketingOrgan"] = ReportSqlBuilder.GetLeftTableMapping("AA_MarketingOrgan_Ext ", " left join ", "RDRecord", "RDRecord.idmarketingOrgan=RDRecord_MarketingOrgan.id", "false");
            AddPositionInventoryLeftJoin(dictionary);
            return dictionary;
        }

        /// <summary>
        /// 存货、单位、项目、品牌（各货位来源共用，挂在 RDRecord_b 上）
        /// </summary>
        private static void AddPositionInventoryLeftJoin(Dictionary<string, Dictionary<string, string>> dictionary)
        {
            // Indexer assignment replaces any entry with the same key, so a key set before this
            // call would be lost; all three callers call it last.
            dictionary["Inventory"] = ReportSqlBuilder.GetLeftTableMapping("AA_Inventory ", " inner join ", "RDRecord_b", "RDRecord_b.IDInventory=Inventory.ID", "false");
            dictionary["InventoryClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass ", " left join ", "Inventory", "Inventory.idInventoryClass=InventoryClass.id", "false");
            // Base unit is an inner join here, dropping lines without a matching unit, whereas the
            // inventory total source uses a left join; SubUnit reuses AA_Unit under its own alias
            // as a left join.
            dictionary["BaseUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", " inner join ", "RDRecord_b", "RDRecord_b.idBaseUnit=BaseUnit.id", "false");
            dictionary["SubUnit"] = ReportSqlBuilder.GetLeftTableMapping("AA_Unit ", " left join ", "RDRecord_b", "RDRecord_b.idSubUnit=SubUnit.id", "false");
            dictionary["Project"] = ReportSqlBuilder.GetLeftTableMapping("AA_Project ", " left join ", "RDRecord_b", "RDRecord_b.IDProject=Project.id", "false");
            dictionary["Project_ProjectClass"] = ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass ", " left join ", "Project", "Project.idclass=Project_ProjectClass.id", "false");
            dictionary["Brand"] = ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37' ) ", " left join ", "Inventory", "Brand.ID=Inventory.productInfo", "false");
        }
    }
}
