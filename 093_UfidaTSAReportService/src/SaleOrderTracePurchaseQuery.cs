/*
 * Gives derived trace queries a sale-order condition helper and a column list written for purchase
 * orders. GetSelectFields rewrites that list by string replacement using the protected name
 * fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.SA.DTO;

namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// 销售跟踪-采购视图: base of the traced purchase and stock vouchers. Subclasses set the names
    /// below in their constructors, and GetSelectFields rewrites the purchase-order column list with them.
    /// </summary>
    public abstract class SaleOrderTracePurchaseQuery : AbstractSaleOrderTraceQuery
    {
        /// <summary>
        /// menuCode starts empty, so an unset code gives MenuCode=''. The other names start null,
        /// and a null name leaves its part of the column list unchanged.
        /// </summary>
        protected string menuCode = string.Empty;
        protected string headerRoleName;
        protected string detailDTOName;
        protected string voucherType;
        protected string customerRoleName;
        /// <summary>
        /// 表体金额字段 (默认是TaxAmount)
        /// </summary>
        protected string origTaxAmountName;

        /// <summary>
        /// 采购单据的销售订单in条件 (trace table column, no customer restriction)
        /// </summary>
        protected string GetSaleOrderInWhereStringForPu(Dictionary<string, object> queryParameters)
        {
            return GetSaleOrderInWhereStringForPu(queryParameters, "");
        }

        /// <summary>
        /// Replacements run on the joined string in a fixed order. For example, with detailDTOName
        /// PurchaseArrivalDetailDTO and headerRoleName PurchaseArrival, PurchaseOrderDetailDTO.ID
        /// becomes PurchaseArrivalDetailDTO.ID, and then PurchaseOrder.ID becomes
        /// PurchaseArrival.ID.
        /// </summary>
        protected virtual string GetSelectFields()
        {
            var rs = new string[]
            {
                "PurchaseOrderDetailDTO.ID as VoucherDetailID",
                "PurchaseOrder.ID as VoucherID",
                "MenuCode='{menuCode}'",
                "VoucherType='{voucherType}'",
                "CAST(PurchaseOrder.VoucherDate as nvarchar(10)) as VoucherDate",
                "PurchaseOrder.Code as Code",
                "[PurchaseOrder.Partner].Code as PartnerCode",
                "[PurchaseOrder.Partner].Name as PartnerName",
                "[PurchaseOrder.MarketingOrgan].Code as marketingOrganCode",
                "[PurchaseOrder.MarketingOrgan].Name as marketingOrganName",
                "Inventory.id as IdInventory",
                "Inventory.Code as InventoryCode",
                "Inventory.Name as InventoryName",
                "Inventory.Specification as InventorySpecification",
                "BaseUnit.Name as UnitName",
                "isnull(PurchaseOrderDetailDTO.BaseQuantity,0) as Quantity",
                "isnull(PurchaseOrderDetailDTO.TaxAmount,0) as Amount"
            };
            string fieldsStr = string.Join(",", rs);
            // The detail name goes first: "PurchaseOrder" is a prefix of "PurchaseOrderDetailDTO".
            if (!string.IsNullOrEmpty(detailDTOName))
                fieldsStr = fieldsStr.Replace("PurchaseOrderDetailDTO", detailDTOName);
            if (!string.IsNullOrEmpty(headerRoleName))
                fieldsStr = fieldsStr.Replace("PurchaseOrder", headerRoleName);
            // When voucherType is empty, the {voucherType} placeholder stays in the text as
            // written.
            if (!string.IsNullOrEmpty(voucherType))
                fieldsStr = fieldsStr.Replace("{voucherType}", voucherType);
            // Only a role name preceded by a dot is renamed, so the role inside [X.Partner]
            // changes while the PartnerCode and PartnerName aliases keep their names.
            if (!string.IsNullOrEmpty(customerRoleName))
                fieldsStr = fieldsStr.Replace(".Partner", "." + customerRoleName);
            // This renames the amount column inside isnull(...TaxAmount,0); the output alias
            // Amount stays the same.
            if (!string.IsNullOrEmpty(origTaxAmountName))
                fieldsStr = fieldsStr.Replace("TaxAmount", origTaxAmountName);
            fieldsStr = fieldsStr.Replace("{menuCode}", menuCode);
            return fieldsStr;
        }
    }
}
