/*
 * Builds SQL condition strings that apply a user's row-level permissions to several sales reports.
 * Each static method resolves the IAuthHelper service and asks it for the row-auth value of a
 * fixed set of permission keys. It wraps each answer it keeps in a column-specific IN condition
 * and joins the conditions with AND. When no condition is kept, the method returns "1=1", so the
 * result can always be spliced into a WHERE clause. The methods share no state and can be called
 * in any order; the table aliases they name must exist in the query that uses the string.
 */
using System.Collections.Generic;

using Ufida.T.BAP.Base;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DBLayer;
using Ufida.T.SA.BE;


namespace Ufida.T.SA.Report.Service
{
    /// <summary>
    /// It has no access modifier, so it is internal to its assembly; it has no fields and every
    /// member is static.
    /// </summary>
    class SaleReportAuthHelper
    {
        /// <summary>
        /// 获得订单执行明细的行级权限（客户(销售订单),部门,业务员,制单人(编辑), 存货）
        /// </summary>
        /// <returns></returns>
        public static string GetSaleOrderDetailAuth()
        {
            // The service is looked up again on every call. If the lookup returns something that
            // is not an IAuthHelper, the as-cast yields null and the first GetRowAuth call throws
            // a NullReferenceException.
            IAuthHelper SaleAuthHelper = ServiceFactory.getService(typeof(IAuthHelper)) as IAuthHelper;
            List<string> result = new List<string>();

            // Whatever GetRowAuth returns is pasted verbatim between the parentheses of an IN
            // list; the permission key argument selects which dimension is being restricted.
            string ret = SaleAuthHelper.GetRowAuth("8af4c088-d60d-4223-b57b-63d7cc935c19"); //限制销售订单客户
            // In this method both null and a trimmed "1=1" mean no restriction, so no condition is
            // added; for example " 1=1 " trims to "1=1" and is skipped. The other methods skip a
            // key only when the value is null.
            if (ret != null && ret.Trim() != "1=1") {
                result.Add("SaleOrder.idcustomer in (" + ret + " )");
            }

            ret = SaleAuthHelper.GetRowAuth("e33ed318-c068-43f1-ba06-a337b8426224"); //限制部门
            if (ret != null && ret.Trim() != "1=1")
            {
                // The department and clerk conditions also let through rows whose column is NULL,
                // so orders with no department or clerk stay visible. The customer and maker
                // conditions have no such allowance.
                result.Add("(SaleOrder.idDepartment is Null or SaleOrder.idDepartment in (" + ret + " ))");
            }

            ret = SaleAuthHelper.GetRowAuth("a432622c-bb3e-4b25-bb7b-aff537656801"); //限制业务员
            if (ret != null && ret.Trim() != "1=1")
            {
                result.Add("(SaleOrder.idClerk is Null OR SaleOrder.idClerk in (" + ret + " ))");
            }

            ret = SaleAuthHelper.GetRowAuth("ba89437e-0dd8-4994-b37e-141bbe1dfe20"); //限制制单人
            if (ret != null && ret.Trim() != "1=1")
            {
                result.Add("SaleOrder.makerId in (" + ret + " )");
            }

            ret = SaleAuthHelper.GetRowAuth("a0908e13-3226-455d-a449-b673cffff454"); //限制存货
            if (ret != null && ret.Trim() != "1=1")
            {
                // This condition names the Inventory alias rather than a detail DTO, so the
                // consuming query must join a table under that alias.
                result.Add("Inventory.id IN (" + ret + ")");
            }

            // Example: if all five lookups return null or "1=1", the list stays empty and the
            // method returns "1=1", which keeps "... AND <result>" valid SQL.
            if (result.Count == 0)
            {
                result.Add("1=1");
            }

            // With customer and clerk restrictions only, the result is "SaleOrder.idcustomer in
            // (…) AND (SaleOrder.idClerk is Null OR SaleOrder.idClerk in (…))". The OR conditions
            // carry their own parentheses so they do not break the AND chain.
            return string.Join(" AND ", result.ToArray());
        }

        /// <summary>
        /// 获得订单执行汇总的行级权限（客户(销售订单),部门,业务员, 存货）
        /// </summary>
        /// <returns></returns>
        public static string GetSaleOrderSumAuth()
        {
            // From here on, any non-null value becomes part of an IN condition, including the text
            // "1=1"; only null leaves a key unrestricted.
            var auth = ServiceFactory.getService(typeof(IAuthHelper)) as IAuthHelper;
            List<string> result = new List<string>();
            
            string ret = auth.GetRowAuth("8af4c088-d60d-4223-b57b-63d7cc935c19"); //限制销售订单客户
            if (ret != null)
            {
                result.Add("SaleOrder.idcustomer in (" + ret + " )");
            }

            ret = auth.GetRowAuth("e33ed318-c068-43f1-ba06-a337b8426224"); //限制部门
            if (ret != null)
            {
                // Unlike the detail variant, department has no NULL allowance here. Rows with a
                // NULL idDepartment are therefore dropped whenever a department restriction is
                // returned.
                result.Add("SaleOrder.idDepartment in (" + ret + " )");
            }

            ret = auth.GetRowAuth("a432622c-bb3e-4b25-bb7b-aff537656801"); //限制业务员
            if (ret != null)
            {
                result.Add("(SaleOrder.idClerk is Null OR SaleOrder.idClerk in (" + ret + " ))");
            }

            ret = auth.GetRowAuth("a0908e13-3226-455d-a449-b673cffff454"); //限制存货
            if (ret != null)
            {
                // Inventory is matched through the SaleOrderDetailDTO alias, so the summary query
                // must expose order lines under that name.
                result.Add("SaleOrderDetailDTO.idinventory IN (" + ret + ")");
            }

            if (result.Count == 0)
            {
                result.Add("1=1");
            }

            return string.Join(" AND ", result.ToArray());
        }

        /// <summary>
        /// 获得销售发货执行明细的行级权限（客户(发货对象),部门,业务员,制单人(编辑), 存货, 仓库）
        /// </summary>
        /// <returns></returns>
        public static string GetSaleDeliveryDetailAuth()
        {
            // This method queries six keys: the five used for order detail plus a warehouse key.
            // Conditions are split between the SaleDelivery header alias and the
            // SaleDeliveryDetailDTO line alias.
            var auth = ServiceFactory.getService(typeof(IAuthHelper)) as IAuthHelper;
            List<string> result = new List<string>();

            string ret = auth.GetRowAuth("8af4c088-d60d-4223-b57b-63d7cc935c19"); //限制客户
            if (ret != null)
            {
                result.Add("SaleDelivery.idcustomer in (" + ret + " )");
            }

            ret = auth.GetRowAuth("e33ed318-c068-43f1-ba06-a337b8426224"); //限制部门
            if (ret != null)
            {
                result.Add("SaleDelivery.iddepartment in (" + ret + " )");
            }

            ret = auth.GetRowAuth("a432622c-bb3e-4b25-bb7b-aff537656801"); //限制业务员
            if (ret != null)
            {
                result.Add("(SaleDelivery.idclerk is Null OR SaleDelivery.idclerk in (" + ret + " ))");
            }

            ret = auth.GetRowAuth("ba89437e-0dd8-4994-b37e-141bbe1dfe20"); //限制制单人
            if (ret != null)
            {
                result.Add("SaleDelivery.makerId in (" + ret + " )");
            }

            ret = auth.GetRowAuth("a0908e13-3226-455d-a449-b673cffff454"); //限制存货
            if (ret != null)
            {
                result.Add("SaleDeliveryDetailDTO.idinventory IN (" + ret + ")");
            }

            // For the warehouse, rows whose line has a NULL idwarehouse remain visible alongside
            // those in the permitted list.
            ret = auth.GetRowAuth("8482afb1-5844-4a8f-93d6-78ed5f023a29"); //限制仓库
            if (ret != null)
            {
                result.Add("(SaleDeliveryDetailDTO.idwarehouse is Null or SaleDeliveryDetailDTO.idwarehouse IN (" + ret + "))");
            }

            if (result.Count == 0)
            {
                result.Add("1=1");
            }

            return string.Join(" AND ", result.ToArray());
        }

        /// <summary>
        /// 获得销售发货执行汇总的行级权限（客户(发货对象),部门,业务员, 存货, 仓库）
        /// </summary>
        /// <returns></returns>
        public static string GetSaleDeliverySumAuth()
        {
            // Same keys and condition text as GetSaleDeliveryDetailAuth except the maker key, so
            // the summary is not limited by who created the document.
            var auth = ServiceFactory.getService(typeof(IAuthHelper)) as IAuthHelper;
            List<string> result = new List<string>();

            string ret = auth.GetRowAuth("8af4c088-d60d-4223-b57b-63d7cc935c19"); //限制发货对象
            if (ret != null)
            {
                result.Add("SaleDelivery.idcustomer in (" + ret + " )");
            }

            ret = auth.GetRowAuth("e33ed318-c068-43f1-ba06-a337b8426224"); //限制部门
            if (ret != null)
            {
                result.Add("SaleDelivery.iddepartment in (" + ret + " )");
            }

            ret = auth.GetRowAuth("a432622c-bb3e-4b25-bb7b-aff537656801"); //限制业务员
            if (ret != null)
            {
                result.Add("(SaleDelivery.idclerk is Null OR SaleDelivery.idclerk in (" + ret + " ))");
            }

            ret = auth.GetRowAuth("a0908e13-3226-455d-a449-b673cffff454"); //限制存货
            if (ret != null)
            {
                result.Add("SaleDeliveryDetailDTO.idinventory IN (" + ret + ")");
            }

            ret = auth.GetRowAuth("8482afb1-5844-4a8f-93d6-78ed5f023a29"); //限制仓库
            if (ret != null)
            {
                result.Add("(SaleDeliveryDetailDTO.idwarehouse is Null or SaleDeliveryDetailDTO.idwarehouse IN (" + ret + "))");
            }

            if (result.Count == 0)
            {
                result.Add("1=1");
            }

            return string.Join(" AND ", result.ToArray());
        }

        /// <summary>
        /// 获得销售价格波动分析的行级权限（发货对象，存货）
        /// </summary>
        /// <returns></returns>
        public static string GetSalePriceFluctuationAuth()
        {
            // Only the customer and inventory keys are queried, so the result has at most two
            // conditions, or "1=1" when both lookups return null.
            var auth = ServiceFactory.getService(typeof(IAuthHelper)) as IAuthHelper;
            List<string> result = new List<string>();

            string ret = auth.GetRowAuth("8af4c088-d60d-4223-b57b-63d7cc935c19"); //限制客户
            if (ret != null)
            {
                result.Add("SaleDelivery.idcustomer in (" + ret + " )");
            }

            ret = auth.GetRowAuth("a0908e13-3226-455d-a449-b673cffff454"); //限制存货
            if (ret != null)
            {
                result.Add("SaleDeliveryDetailDTO.idinventory IN (" + ret + ")");
            }

            if (result.Count == 0)
            {
                result.Add("1=1");
            }

            return string.Join(" AND ", result.ToArray());
        }

        /// <summary>
        /// 获得销售毛利分析的行级权限（发货对象，部门，业务员，存货， 仓库）
        /// </summary>
        /// <returns></returns>
        public static string GetSaleGrossProfitAnalysisAuth()
        {
            // This method queries the same five keys and builds the same conditions as
            // GetSaleDeliverySumAuth, so both produce identical strings for the same user.
            var auth = ServiceFactory.getService(typeof(IAuthHelper)) as IAuthHelper;
            List<string> result = new List<string>();

            string ret = auth.GetRowAuth("8af4c088-d60d-4223-b57b-63d7cc935c19"); //限制客户
            if (ret != null)
            {
                result.Add("SaleDelivery.idcustomer in (" + ret + " )");
            }

            ret = auth.GetRowAuth("e33ed318-c068-43f1-ba06-a337b8426224"); //限制部门
            if (ret != null)
            {
                result.Add("SaleDelivery.iddepartment in (" + ret + " )");
            }

            ret = auth.GetRowAuth("a432622c-bb3e-4b25-bb7b-aff537656801"); //限制业务员
            if (ret != null)
            {
                result.Add("(SaleDelivery.idclerk is Null OR SaleDelivery.idclerk in (" + ret + " ))");
            }

            ret = auth.GetRowAuth("a0908e13-3226-455d-a449-b673cffff454"); //限制存货
            if (ret != null)
            {
                result.Add("SaleDeliveryDetailDTO.idinventory IN (" + ret + ")");
            }

            ret = auth.GetRowAuth("8482afb1-5844-4a8f-93d6-78ed5f023a29"); //限制仓库
            if (ret != null)
            {
                result.Add("(SaleDeliveryDetailDTO.idwarehouse is Null or SaleDeliveryDetailDTO.idwarehouse IN (" + ret + "))");
            }

            if (result.Count == 0)
            {
                result.Add("1=1");
            }

            return string.Join(" AND ", result.ToArray());
        }

        /// <summary>
        /// 获得销售订单执行统计表的行级权限（客户(销售订单),部门,业务员,存货）
        /// </summary>
        /// <returns></returns>
        public static string GetSaleOrderExecuteAuth()
        {
            // This method queries the same keys and builds the same condition text as
            // GetSaleOrderSumAuth, including the SaleOrderDetailDTO inventory alias.
            var auth = ServiceFactory.getService(typeof(IAuthHelper)) as IAuthHelper;
            List<string> result = new List<string>();

            string ret = auth.GetRowAuth("8af4c088-d60d-4223-b57b-63d7cc935c19"); //限制销售订单客户
            if (ret != null)
            {
                result.Add("SaleOrder.idcustomer in (" + ret + " )");
            }

            ret = auth.GetRowAuth("e33ed318-c068-43f1-ba06-a337b8426224"); //限制部门
            if (ret != null)
            {
                result.Add("SaleOrder.idDepartment in (" + ret + " )");
            }

            ret = auth.GetRowAuth("a432622c-bb3e-4b25-bb7b-aff537656801"); //限制业务员
            if (ret != null)
            {
                result.Add("(SaleOrder.idClerk is Null OR SaleOrder.idClerk in (" + ret + " ))");
            }

            ret = auth.GetRowAuth("a0908e13-3226-455d-a449-b673cffff454"); //限制存货
            if (ret != null)
            {
                result.Add("SaleOrderDetailDTO.idinventory IN (" + ret + ")");
            }

            if (result.Count == 0)
            {
                result.Add("1=1");
            }

            return string.Join(" AND ", result.ToArray());
        }

        /// <summary>
        /// 获得销售发出商品统计表的行级权限（客户,部门,业务员,存货）
        /// </summary>
        /// <returns></returns>
        public static string GetSaleInvoiceExecuteAuth()
        {
            // Conditions here name the SaleInvoice header alias and the SaleInvoice_b line alias,
            // so the consuming query must use those names.
            var auth = ServiceFactory.getService(typeof(IAuthHelper)) as IAuthHelper;
            List<string> result = new List<string>();

            string ret = auth.GetRowAuth("8af4c088-d60d-4223-b57b-63d7cc935c19"); //限制发货客户
            if (ret != null)
            {
                result.Add("SaleInvoice.idcustomer in (" + ret + " )");
            }

            ret = auth.GetRowAuth("e33ed318-c068-43f1-ba06-a337b8426224"); //限制部门
            if (ret != null)
            {
                result.Add("SaleInvoice.idDepartment in (" + ret + " )");
            }

            ret = auth.GetRowAuth("a432622c-bb3e-4b25-bb7b-aff537656801"); //限制业务员
            if (ret != null)
            {
                result.Add("(SaleInvoice.idClerk is Null OR SaleInvoice.idClerk in (" + ret + " ))");
            }

            ret = auth.GetRowAuth("a0908e13-3226-455d-a449-b673cffff454"); //限制存货
            if (ret != null)
            {
                // Inventory is matched on the invoice line alias SaleInvoice_b, not on a DTO alias
                // as in the other methods.
                result.Add("SaleInvoice_b.idinventory IN (" + ret + ")");
            }

            if (result.Count == 0)
            {
                result.Add("1=1");
            }

            // Example: with only a department restriction, the result is "SaleInvoice.idDepartment
            // in (… )", with no leading or trailing AND.
            return string.Join(" AND ", result.ToArray());
        }

    }
}
