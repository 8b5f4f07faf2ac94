/*
 * Provides a base for sale-order trace views, supplying a column list written against SaleOrder
 * aliases. Derived classes set the protected name fields, and GetSelectFields turns the template
 * into their own document's aliases, voucher type and amount column by plain text replacement on
 * the joined string. A field left null or empty keeps the template text unchanged, except
 * menuCode, which is always substituted.
 */
using System;
using System.Linq;
using System.Web;
using Ufida.T.SA.DTO;

namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// 销售跟踪-客户焦点下的销售视图
    /// </summary>
    public abstract class SaleOrderTraceSaleQuery : AbstractSaleOrderTraceQuery
    {
        /// <summary>
        /// 菜单编码
        /// </summary>
        protected string menuCode = string.Empty;

        /// <summary>
        /// 表头DTO名称
        /// </summary>
        protected string headerRoleName;

        /// <summary>
        /// 表体DTO名称
        /// </summary>
        protected string detailDTOName;

        /// <summary>
        /// 单据类型名称
        /// </summary>
        protected string voucherType;
        /// <summary>
        /// 客户角色名称
        /// </summary>
        protected string customerRoleName;
        /// <summary>
        /// 表体订单金额字段
        /// </summary>
        protected string origTaxAmountName;

        /// <summary>
        /// Returns the columns as one comma-separated string. Names and order up to Amount match
        /// the receipt and strike-balance trace queries.
        /// </summary>
        protected virtual string GetSelectFields()
        {
            // Quantity and Amount turn NULL into 0 through isnull.
            var rs = new string[]
            {
                "SaleOrderDetailDTO.ID as VoucherDetailID",
                "SaleOrder.ID as VoucherID",
                "MenuCode='{menuCode}'",
                "VoucherType='{strSaleOrder}'",
                "CAST(SaleOrder.VoucherDate as nvarchar(10)) as VoucherDate",
                "SaleOrder.Code as Code",
                "[SaleOrder.Customer].Code as CustomerCode",
                "[SaleOrder.Customer].Name as CustomerName",
                "[SaleOrder.Customer].priuserdefnvc1 as CustomerPriuserdefnvc1",
                "[SaleOrder.Customer].priuserdefdecm1 as CustomerPriuserdefdecm1",
                "[SaleOrder.Customer].priuserdefnvc2 as CustomerPriuserdefnvc2",
                "[SaleOrder.Customer].priuserdefdecm2 as CustomerPriuserdefdecm2",
                "[SaleOrder.Customer].priuserdefnvc3 as CustomerPriuserdefnvc3",
                "[SaleOrder.Customer].priuserdefdecm3 as CustomerPriuserdefdecm3",
                "[SaleOrder.Customer].priuserdefnvc4 as CustomerPriuserdefnvc4",
                "[SaleOrder.Customer].priuserdefdecm4 as CustomerPriuserdefdecm4",
                "[SaleOrder.Customer].priuserdefnvc5 as CustomerPriuserdefnvc5",
                "[SaleOrder.Customer].priuserdefdecm5 as CustomerPriuserdefdecm5",
                "[SaleOrder.MarketingOrgan].Code as marketingOrganCode",
                "[SaleOrder.MarketingOrgan].Name as marketingOrganName",
                "[SaleOrder.Customer.CustomerType].Name as CustomerType",
                "Inventory.Code as InventoryCode",
                "Inventory.Name as InventoryName",
                "Inventory.Specification as InventorySpecification",
                "SaleOrderDetailDTO.freeItem0 as FreeItem0",
                "SaleOrderDetailDTO.freeItem1 as FreeItem1",
                "SaleOrderDetailDTO.freeItem2 as FreeItem2",
                "SaleOrderDetailDTO.freeItem3 as FreeItem3",
                "SaleOrderDetailDTO.freeItem4 as FreeItem4",
                "SaleOrderDetailDTO.freeItem5 as FreeItem5",
                "SaleOrderDetailDTO.freeItem6 as FreeItem6",
                "SaleOrderDetailDTO.freeItem7 as FreeItem7",
                "SaleOrderDetailDTO.freeItem8 as FreeItem8",
                "SaleOrderDetailDTO.freeItem9 as FreeItem9",
                "Inventory.priuserdefnvc1 as InventoryPriuserdefnvc1",
                "Inventory.priuserdefdecm1 as InventoryPriuserdefdecm1",
                "Inventory.priuserdefnvc2 as InventoryPriuserdefnvc2",
                "Inventory.priuserdefdecm2 as InventoryPriuserdefdecm2",
                "Inventory.priuserdefnvc3 as InventoryPriuserdefnvc3",
                "Inventory.priuserdefdecm3 as InventoryPriuserdefdecm3",
                "Inventory.priuserdefnvc4 as InventoryPriuserdefnvc4",
                "Inventory.priuserdefdecm4 as InventoryPriuserdefdecm4",
                "Inventory.priuserdefnvc5 as InventoryPriuserdefnvc5",
                "Inventory.priuserdefdecm5 as InventoryPriuserdefdecm5",
                "BaseUnit.Name as UnitName",
                "isnull(SaleOrderDetailDTO.BaseQuantity,0) as Quantity",
                "isnull(SaleOrderDetailDTO.OrigTaxAmount,0) as Amount"  
            };
            string fieldsStr = string.Join(",", rs);
            // Replacements run in this order on purpose: SaleOrder is a substring of
            // SaleOrderDetailDTO. If headerRoleName ran first, the detail alias would become
            // headerRoleName followed by DetailDTO and detailDTOName would no longer match. A
            // detailDTOName that itself contains SaleOrder is still rewritten by the next step.
            if (!string.IsNullOrEmpty(detailDTOName))
                fieldsStr = fieldsStr.Replace("SaleOrderDetailDTO", detailDTOName);
            // Rewrites every remaining SaleOrder occurrence, including the bracketed
            // [SaleOrder.Customer] and [SaleOrder.MarketingOrgan] join aliases.
            if (!string.IsNullOrEmpty(headerRoleName))
                fieldsStr = fieldsStr.Replace("SaleOrder", headerRoleName);
            if (!string.IsNullOrEmpty(voucherType))
                fieldsStr = fieldsStr.Replace("{strSaleOrder}", voucherType);
            // Replaces by substring, so every occurrence of .Customer anywhere in the string is
            // rewritten.
            if (!string.IsNullOrEmpty(customerRoleName))
                fieldsStr = fieldsStr.Replace(".Customer", "." + customerRoleName);
            // Only the Amount column uses OrigTaxAmount, so this changes which detail column
            // supplies the amount.
            if (!string.IsNullOrEmpty(origTaxAmountName))
                fieldsStr = fieldsStr.Replace("OrigTaxAmount", origTaxAmountName);

            // Runs without a check, so the {menuCode} placeholder never remains in the returned
            // text.
            fieldsStr = fieldsStr.Replace("{menuCode}", menuCode);

            return fieldsStr;
        }
    }
}
