/*
 * Maps a fixed set of string keys ending in DTO to qualified Table.column strings, with one
 * dictionary per detail or summary stock report. Every method is static, takes no input and builds
 * a new Dictionary on each call, so there is no shared state and no call order to respect. In the
 * RDRecord-based reports, department, clerk, maker and (where set) partner keys point at RDRecord,
 * while warehouse and inventory keys point at RDRecord_b. The TransVoucher, ShapeVoucher and
 * AssemDetachVoucher reports use their own tables, and PeriodStartOfStock keeps only two keys. A
 * key that a method does not set is simply absent from its result.
 */
using System.Collections.Generic;

namespace Ufida.T.ST.Report.Service
{
    /// <summary>
    /// Holds no fields. The methods differ only in which keys they set and which column string each
    /// key gets, so editing one report's mapping leaves every other report's result unchanged.
    /// </summary>
    public class ST_AuthFieldMapping
    {
        /// <summary>
        /// Returns all six keys, including PartnerDTO mapped to RDRecord.idpartner. The dictionary
        /// uses the default ordinal, case-sensitive string comparer, so a lookup of "warehouseDTO"
        /// misses. Reading an absent key through the indexer throws KeyNotFoundException rather
        /// than returning null.
        /// </summary>
        public static Dictionary<string, string> GetPurchaseReceiveDetailAuthFieldMapping()
        {
            // A new instance per call means a caller may add or remove entries without affecting
            // later calls or other reports.
            Dictionary<string, string> Auths = new Dictionary<string, string>();
            // Uses indexer assignment rather than Add, so setting the same key twice keeps the
            // last value instead of throwing ArgumentException.
            Auths["DepartmentDTO"] = "RDRecord.iddepartment";
            Auths["PersonDTO"] = "RDRecord.idclerk";
            Auths["UserDTO"] = "RDRecord.makerId";
            // Warehouse and inventory point at RDRecord_b while the other keys point at RDRecord,
            // so whatever resolves these strings needs both tables available under exactly those
            // names.
            Auths["WarehouseDTO"] = "RDRecord_b.idwarehouse";
            Auths["PartnerDTO"] = "RDRecord.idpartner";
            Auths["InventoryDTO"] = "RDRecord_b.idinventory";
            return Auths;
        }
        /// <summary>
        /// Same six keys and column strings as the purchase receive detail mapping.
        /// </summary>
        public static Dictionary<string, string> GetDelegateDispatchDetailAuthFieldMapping()
        {
            Dictionary<string, string> Auths = new Dictionary<string, string>();
            Auths["DepartmentDTO"] = "RDRecord.iddepartment";
            Auths["PersonDTO"] = "RDRecord.idclerk";
            Auths["UserDTO"] = "RDRecord.makerId";
            Auths["WarehouseDTO"] = "RDRecord_b.idwarehouse";
            Auths["PartnerDTO"] = "RDRecord.idpartner";
            Auths["InventoryDTO"] = "RDRecord_b.idinventory";
            return Auths;
        }
        /// <summary>
        /// Also six keys with PartnerDTO. Only purchase receive, sale dispatch and the two delegate
        /// reports set PartnerDTO, in both their detail and summary forms.
        /// </summary>
        public static Dictionary<string, string> GetDelegateReceiveDetailAuthFieldMapping()
        {
            Dictionary<string, string> Auths = new Dictionary<string, string>();
            Auths["DepartmentDTO"] = "RDRecord.iddepartment";
            Auths["PersonDTO"] = "RDRecord.idclerk";
            Auths["UserDTO"] = "RDRecord.makerId";
            Auths["WarehouseDTO"] = "RDRecord_b.idwarehouse";
            Auths["PartnerDTO"] = "RDRecord.idpartner";
            Auths["InventoryDTO"] = "RDRecord_b.idinventory";
            return Auths;
        }
        /// <summary>
        /// Five keys, with PartnerDTO not set, so TryGetValue for it returns false and the indexer
        /// throws.
        /// </summary>
        public static Dictionary<string, string> GetMaterialDispatchDetailAuthFieldMapping()
        {
            Dictionary<string, string> Auths = new Dictionary<string, string>();
            Auths["DepartmentDTO"] = "RDRecord.iddepartment";
            Auths["PersonDTO"] = "RDRecord.idclerk";
            Auths["UserDTO"] = "RDRecord.makerId";
            Auths["WarehouseDTO"] = "RDRecord_b.idwarehouse";
            Auths["InventoryDTO"] = "RDRecord_b.idinventory";
            return Auths;
        }
        public static Dictionary<string, string> GetSaleDispatchDetailAuthFieldMapping()
        {
            Dictionary<string, string> Auths = new Dictionary<string, string>();
            Auths["DepartmentDTO"] = "RDRecord.iddepartment";
            Auths["PersonDTO"] = "RDRecord.idclerk";
            Auths["UserDTO"] = "RDRecord.makerId";
            Auths["WarehouseDTO"] = "RDRecord_b.idwarehouse";
            Auths["PartnerDTO"] = "RDRecord.idpartner";
            Auths["InventoryDTO"] = "RDRecord_b.idinventory";
            return Auths;
        }
        /// <summary>
        /// Five keys, no PartnerDTO, and the same column strings as the material dispatch detail
        /// mapping.
        /// </summary>
        public static Dictionary<string, string> GetProductReceiveDetailAuthFieldMapping()
        {
            Dictionary<string, string> Auths = new Dictionary<string, string>();
            Auths["DepartmentDTO"] = "RDRecord.iddepartment";
            Auths["PersonDTO"] = "RDRecord.idclerk";
            Auths["UserDTO"] = "RDRecord.makerId";
            Auths["WarehouseDTO"] = "RDRecord_b.idwarehouse";
            Auths["InventoryDTO"] = "RDRecord_b.idinventory";
            return Auths;
        }
        /// <summary>
        /// Other dispatch and other receive detail both return the five RDRecord/RDRecord_b keys
        /// without PartnerDTO.
        /// </summary>
        public static Dictionary<string, string> GetOtherDispatchDetailAuthFieldMapping()
        {
            Dictionary<string, string> Auths = new Dictionary<string, string>();
            Auths["DepartmentDTO"] = "RDRecord.iddepartment";
            Auths["PersonDTO"] = "RDRecord.idclerk";
            Auths["UserDTO"] = "RDRecord.makerId";
            Auths["WarehouseDTO"] = "RDRecord_b.idwarehouse";
            Auths["InventoryDTO"] = "RDRecord_b.idinventory";
            return Auths;
        }
        public static Dictionary<string, string> GetOtherReceiveDetailAuthFieldMapping()
        {
            Dictionary<string, string> Auths = new Dictionary<string, string>();
            Auths["DepartmentDTO"] = "RDRecord.iddepartment";
            Auths["PersonDTO"] = "RDRecord.idclerk";
            Auths["UserDTO"] = "RDRecord.makerId";
            Auths["WarehouseDTO"] = "RDRecord_b.idwarehouse";
            Auths["InventoryDTO"] = "RDRecord_b.idinventory";
            return Auths;
        }
        /// <summary>
        /// Department, clerk, maker and warehouse all come from TransVoucher; only inventory comes
        /// from TransVoucher_b.
        /// </summary>
        public static Dictionary<string, string> GetTransVoucherDetailAuthFieldMapping()
        {
            Dictionary<string, string> Auths = new Dictionary<string, string>();
            Auths["DepartmentDTO"] = "TransVoucher.iddepartment";
            Auths["PersonDTO"] = "TransVoucher.idclerk";
            Auths["UserDTO"] = "TransVoucher.makerid";
            // The warehouse column here is idinwarehouse on the TransVoucher table itself, whereas
            // the transfer summary mapping uses idoutwarehouse. The two transfer reports therefore
            // resolve WarehouseDTO to different columns.
            Auths["WarehouseDTO"] = "TransVoucher.idinwarehouse";
            Auths["InventoryDTO"] = "TransVoucher_b.idinventory";
            return Auths;
        }
        /// <summary>
        /// Department, clerk and maker map to ShapeVoucher, and warehouse and inventory map to
        /// ShapeVoucher_b, following the RDRecord pattern. No PartnerDTO is set.
        /// </summary>
        public static Dictionary<string, string> GetShapeVoucherDetailAuthFieldMapping()
        {
            Dictionary<string, string> Auths = new Dictionary<string, string>();
            Auths["DepartmentDTO"] = "ShapeVoucher.iddepartment";
            Auths["PersonDTO"] = "ShapeVoucher.idclerk";
            Auths["UserDTO"] = "ShapeVoucher.makerid";
            Auths["WarehouseDTO"] = "ShapeVoucher_b.idwarehouse";
            Auths["InventoryDTO"] = "ShapeVoucher_b.idinventory";
            return Auths;
        }
        /// <summary>
        /// Same layout as the ShapeVoucher mapping but over AssemDetachVoucher and
        /// AssemDetachVoucher_b. The assembly summary mapping returns identical strings.
        /// </summary>
        public static Dictionary<string, string> GetAssemDetachDetailAuthFieldMapping()
        {
            Dictionary<string, string> Auths = new Dictionary<string, string>();
            Auths["DepartmentDTO"] = "AssemDetachVoucher.iddepartment";
            Auths["PersonDTO"] = "AssemDetachVoucher.idclerk";
            Auths["UserDTO"] = "AssemDetachVoucher.makerid";
            Auths["WarehouseDTO"] = "AssemDetachVoucher_b.idwarehouse";
            Auths["InventoryDTO"] = "AssemDetachVoucher_b.idinventory";
            return Auths;
        }
        /// <summary>
        /// Summary counterpart of purchase receive detail, with the same six keys and columns.
        /// </summary>
        public static Dictionary<string, string> GetPurchaseReceiveSumAuthFieldMapping()
        {
            Dictionary<string, string> Auths = new Dictionary<string, string>();
            Auths["DepartmentDTO"] = "RDRecord.iddepartment";
            Auths["PersonDTO"] = "RDRecord.idclerk";
            Auths["UserDTO"] = "RDRecord.makerId";
            Auths["WarehouseDTO"] = "RDRecord_b.idwarehouse";
            Auths["PartnerDTO"] = "RDRecord.idpartner";
            Auths["InventoryDTO"] = "RDRecord_b.idinventory";
            return Auths;
        }
        /// <summary>
        /// Only WarehouseDTO and InventoryDTO are set, both on RDRecord_b, so the result's Count is
        /// 2. A lookup for department, person, user or partner keys finds no entry.
        /// </summary>
        public static Dictionary<string, string> GetPeriodStartOfStockAuthFieldMapping()
        {
            Dictionary<string, string> Auths = new Dictionary<string, string>();
            Auths["WarehouseDTO"] = "RDRecord_b.idwarehouse";
            Auths["InventoryDTO"] = "RDRecord_b.idinventory";
            return Auths;
        }
        /// <summary>
        /// Six keys, identical to the sale dispatch detail mapping.
        /// </summary>
        public static Dictionary<string, string> GetSaleDispatchSumAuthFieldMapping()
        {
            Dictionary<string, string> Auths = new Dictionary<string, string>();
            Auths["DepartmentDTO"] = "RDRecord.iddepartment";
            Auths["PersonDTO"] = "RDRecord.idclerk";
            Auths["UserDTO"] = "RDRecord.makerId";
            Auths["WarehouseDTO"] = "RDRecord_b.idwarehouse";
            Auths["PartnerDTO"] = "RDRecord.idpartner";
            Auths["InventoryDTO"] = "RDRecord_b.idinventory";
            return Auths;
        }
        /// <summary>
        /// Five keys without PartnerDTO. The other dispatch and material dispatch summaries below
        /// return the same five strings.
        /// </summary>
        public static Dictionary<string, string> GetOtherReceiveSumAuthFieldMapping()
        {
            Dictionary<string, string> Auths = new Dictionary<string, string>();
            Auths["DepartmentDTO"] = "RDRecord.iddepartment";
            Auths["PersonDTO"] = "RDRecord.idclerk";
            Auths["UserDTO"] = "RDRecord.makerId";
            Auths["WarehouseDTO"] = "RDRecord_b.idwarehouse";
            Auths["InventoryDTO"] = "RDRecord_b.idinventory";
            return Auths;
        }
        public static Dictionary<string, string> GetOtherDispatchSumAuthFieldMapping()
        {
            Dictionary<string, string> Auths = new Dictionary<string, string>();
            Auths["DepartmentDTO"] = "RDRecord.iddepartment";
            Auths["PersonDTO"] = "RDRecord.idclerk";
            Auths["UserDTO"] = "RDRecord.makerId";
            Auths["WarehouseDTO"] = "RDRecord_b.idwarehouse";
            Auths["InventoryDTO"] = "RDRecord_b.idinventory";
            return Auths;
        }
        public static Dictionary<string, string> GetMaterialDispatchSumAuthFieldMapping()
        {
            Dictionary<string, string> Auths = new Dictionary<string, string>();
            Auths["DepartmentDTO"] = "RDRecord.iddepartment";
            Auths["PersonDTO"] = "RDRecord.idclerk";
            Auths["UserDTO"] = "RDRecord.makerId";
            Auths["WarehouseDTO"] = "RDRecord_b.idwarehouse";
            Auths["InventoryDTO"] = "RDRecord_b.idinventory";
            return Auths;
        }
        /// <summary>
        /// Delegate dispatch and delegate receive summaries both keep PartnerDTO, giving six
        /// entries each.
        /// </summary>
        public static Dictionary<string, string> GetDelegateDispatchSumAuthFieldMapping()
        {
            Dictionary<string, string> Auths = new Dictionary<string, string>();
            Auths["DepartmentDTO"] = "RDRecord.iddepartment";
            Auths["PersonDTO"] = "RDRecord.idclerk";
            Auths["UserDTO"] = "RDRecord.makerId";
            Auths["WarehouseDTO"] = "RDRecord_b.idwarehouse";
            Auths["PartnerDTO"] = "RDRecord.idpartner";
            Auths["InventoryDTO"] = "RDRecord_b.idinventory";
            return Auths;
        }
        public static Dictionary<string, string> GetDelegateReceiveSumAuthFieldMapping()
        {
            Dictionary<string, string> Auths = new Dictionary<string, string>();
            Auths["DepartmentDTO"] = "RDRecord.iddepartment";
            Auths["PersonDTO"] = "RDRecord.idclerk";
            Auths["UserDTO"] = "RDRecord.makerId";
            Auths["WarehouseDTO"] = "RDRecord_b.idwarehouse";
            Auths["PartnerDTO"] = "RDRecord.idpartner";
            Auths["InventoryDTO"] = "RDRecord_b.idinventory";
            return Auths;
        }
        /// <summary>
        /// Five keys, matching the product receive detail mapping.
        /// </summary>
        public static Dictionary<string, string> GetProductReceiveSumAuthFieldMapping()
        {
            Dictionary<string, string> Auths = new Dictionary<string, string>();
            Auths["DepartmentDTO"] = "RDRecord.iddepartment";
            Auths["PersonDTO"] = "RDRecord.idclerk";
            Auths["UserDTO"] = "RDRecord.makerId";
            Auths["WarehouseDTO"] = "RDRecord_b.idwarehouse";
            Auths["InventoryDTO"] = "RDRecord_b.idinventory";
            return Auths;
        }
        /// <summary>
        /// Same strings as the assembly detail mapping.
        /// </summary>
        public static Dictionary<string, string> GetAssemDetachSumAuthFieldMapping()
        {
            Dictionary<string, string> Auths = new Dictionary<string, string>();
            Auths["DepartmentDTO"] = "AssemDetachVoucher.iddepartment";
            Auths["PersonDTO"] = "AssemDetachVoucher.idclerk";
            Auths["UserDTO"] = "AssemDetachVoucher.makerid";
            Auths["WarehouseDTO"] = "AssemDetachVoucher_b.idwarehouse";
            Auths["InventoryDTO"] = "AssemDetachVoucher_b.idinventory";
            return Auths;
        }
        public static Dictionary<string, string> GetTransVoucherSumAuthFieldMapping()
        {
            Dictionary<string, string> Auths = new Dictionary<string, string>();
            Auths["DepartmentDTO"] = "TransVoucher.iddepartment";
            Auths["PersonDTO"] = "TransVoucher.idclerk";
            Auths["UserDTO"] = "TransVoucher.makerId";
            // Here WarehouseDTO resolves to TransVoucher.idoutwarehouse, while the transfer detail
            // mapping resolves it to idinwarehouse.
            Auths["WarehouseDTO"] = "TransVoucher.idoutwarehouse";
            Auths["InventoryDTO"] = "TransVoucher_b.idinventory";
            return Auths;
        }
        /// <summary>
        /// Uses the same tables as the shape detail mapping, with warehouse and inventory taken
        /// from ShapeVoucher_b.
        /// </summary>
        public static Dictionary<string, string> GetShapeVoucherSumAuthFieldMapping()
        {
            Dictionary<string, string> Auths = new Dictionary<string, string>();
            Auths["DepartmentDTO"] = "ShapeVoucher.iddepartment";
            Auths["PersonDTO"] = "ShapeVoucher.idclerk";
            Auths["UserDTO"] = "ShapeVoucher.makerId";
            Auths["WarehouseDTO"] = "ShapeVoucher_b.idwarehouse";
            Auths["InventoryDTO"] = "ShapeVoucher_b.idinventory";
            return Auths;
        }
    }
}
