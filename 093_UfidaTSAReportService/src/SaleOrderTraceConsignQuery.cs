/*
 * Shared base for the sale-order trace queries that reuse one select-column template written
 * against the SaleOrder and SaleOrderDetailDTO aliases. Subclasses set the protected fields in
 * their constructors. GetSelectFields rewrites the template by plain text replacement, so the same
 * columns read from each voucher's own header and detail aliases.
 */
using System;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.SA.DTO;

namespace Ufida.T.SA.Report.Service
{
    public abstract class SaleOrderTraceConsignQuery : AbstractSaleOrderTraceQuery
    {

        /// <summary>
        /// Header alias substituted for "SaleOrder". Left empty, the SaleOrder alias stays in the
        /// columns.
        /// </summary>
        protected string headerRoleName;
        /// <summary>
        /// Detail alias substituted for "SaleOrderDetailDTO". Left empty, that alias stays in the
        /// columns.
        /// </summary>
        protected string detailDTOName;
        /// <summary>
        /// Written into the VoucherType column. If empty, the literal {voucherType} stays in the
        /// SQL text.
        /// </summary>
        protected string voucherType;
        /// <summary>
        /// 原通用方法中的OrigTaxAmount换成相对应单据明细表的字段名（默认是OrigTaxAmount）
        /// </summary>
        protected string origTaxAmountName;
        /// <summary>
        /// Replaced unconditionally. A null value makes string.Replace remove the placeholder,
        /// leaving MenuCode=''.
        /// </summary>
        protected string menuCode;

        /// <summary>
        /// 获得查询字段
        /// </summary>
        /// <returns></returns>
        protected virtual string GetSelectFields() {
            // Quantity and Amount are wrapped in isnull, so a missing detail value reads as 0.
            string[] selectFieldArr ={
                                         "SaleOrderDetailDTO.ID as VoucherDetailID"
                                         ,"SaleOrder.ID as VoucherID"
                                         ,"MenuCode='{menuCode}'"
                                         ,"VoucherType='{voucherType}'"
                                         ,"SaleOrder.VoucherDate as VoucherDate"
                                         ,"SaleOrder.Code as Code"
                                         ,"Inventory.Code as InventoryCode"
                                         ,"Inventory.Name as InventoryName"
                                         ,"Inventory.Specification as InventorySpecification"
                                         ,"SaleOrderDetailDTO.freeItem0 as FreeItem0"
                                         ,"SaleOrderDetailDTO.freeItem1 as FreeItem1"
                                         ,"SaleOrderDetailDTO.freeItem2 as FreeItem2"
                                         ,"SaleOrderDetailDTO.freeItem3 as FreeItem3"
                                         ,"SaleOrderDetailDTO.freeItem4 as FreeItem4"
                                         ,"SaleOrderDetailDTO.freeItem5 as FreeItem5"
                                         ,"SaleOrderDetailDTO.freeItem6 as FreeItem6"
                                         ,"SaleOrderDetailDTO.freeItem7 as FreeItem7"
                                         ,"SaleOrderDetailDTO.freeItem8 as FreeItem8"
                                         ,"SaleOrderDetailDTO.freeItem9 as FreeItem9"
                                         ,"Inventory.priuserdefnvc1 as InventoryPriuserdefnvc1"
                                         ,"Inventory.priuserdefdecm1 as InventoryPriuserdefdecm1"
                                         ,"Inventory.priuserdefnvc2 as InventoryPriuserdefnvc2"
                                         ,"Inventory.priuserdefdecm2 as InventoryPriuserdefdecm2"
                                         ,"Inventory.priuserdefnvc3 as InventoryPriuserdefnvc3"
                                         ,"Inventory.priuserdefdecm3 as InventoryPriuserdefdecm3"
                                         ,"Inventory.priuserdefnvc4 as InventoryPriuserdefnvc4"
                                         ,"Inventory.priuserdefdecm4 as InventoryPriuserdefdecm4"
                                         ,"Inventory.priuserdefnvc5 as InventoryPriuserdefnvc5"
                                         ,"Inventory.priuserdefdecm5 as InventoryPriuserdefdecm5"
                                         ,"BaseUnit.Name as UnitName"
                                         ,"isnull(SaleOrderDetailDTO.BaseQuantity,0) as Quantity"
                                         ,"isnull(SaleOrderDetailDTO.OrigTaxAmount,0) as Amount"
                                     };

            string selectFields = string.Join(",", selectFieldArr);

            //函数重载: 根据参数替换DTO类名
            if (!string.IsNullOrEmpty(detailDTOName)) {
                // The detail alias is replaced first because "SaleOrder" is also the start of
                // "SaleOrderDetailDTO". Once the detail names are gone, the next step rewrites
                // only the header columns. For example, with RDRecord as header, "SaleOrder.ID as
                // VoucherID" becomes "RDRecord.ID as VoucherID".
                selectFields = selectFields.Replace("SaleOrderDetailDTO",detailDTOName);
            }

            //函数重载: 根据参数替换主DTO类名
            if (!string.IsNullOrEmpty(headerRoleName)) {
                selectFields = selectFields.Replace("SaleOrder",headerRoleName);
            }

            //函数重载: 根据参数替换VoucherType
            if (!string.IsNullOrEmpty(voucherType)) {
                selectFields = selectFields.Replace("{voucherType}", voucherType);
            }

            //函数重载: 根据参数替换原通用方法中的OrigTaxAmount换成相对应单据明细表的字段
            if (!string.IsNullOrEmpty(origTaxAmountName)) {
                // This runs after the detail alias swap. With origTaxAmountName "Amount", the
                // column becomes isnull(RDRecordDetailDTO.Amount,0) as Amount. Left unset,
                // OrigTaxAmount is read.
                selectFields = selectFields.Replace("OrigTaxAmount", origTaxAmountName);
            }

            //替换MenuCode
            selectFields = selectFields.Replace("{menuCode}", menuCode);

            return selectFields;
        }
    }
}
