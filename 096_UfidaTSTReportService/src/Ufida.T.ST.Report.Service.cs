/*
 * Provides row-permission SQL filters for stock reports and groups of constant identifiers.
 * STAuthHelper has one static method per report. Only GetDelegateDispatchDetailAuth and
 * GetStockAgeAuth ask IAuthHelper.GetRowAuth about six keys and join the resulting conditions into
 * text that starts with " And ". Every other report method returns string.Empty, and
 * IsHaveFieldAuth returns true. The remaining classes hold only constant GUID strings, grouped as
 * their own comments describe: unit conversion types, partner types, receive/dispatch direction,
 * voucher states, voucher types and cost kinds. Nothing keeps state between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.DataStruct.Instance;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.ST.Interface;
using System.Data.Common;
using Ufida.T.EAP.DBLayer;
using Ufida.T.EAP.Report.Common;
using Ufida.T.SM.PeriodSetting.DTO;

namespace Ufida.T.ST.Report.Service
{
    /// <summary>
    /// Static helpers with no fields. The text from the two filtering methods refers to the aliases
    /// RDRecord and RDRecord_b, so it fits only a query that defines both aliases.
    /// </summary>
    public class STAuthHelper
    {
        /// <summary>
        /// 物料调配明细表権限
        /// </summary>
        /// <returns></returns>
        public static string GetDelegateDispatchDetailAuth()
        {
            // Resolved on every call; if ServiceFactory gives nothing of this type, the as-cast
            // yields null and the first GetRowAuth call throws NullReferenceException.
            IAuthHelper authHelper = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IAuthHelper)) as IAuthHelper;
            // Holds one condition per restricted dimension. They are joined with AND at the end,
            // so a row must meet all of them.
            List<string> filters = new List<string>();
            string returnValue;

            // GetRowAuth takes a fixed key and returns subquery text or null. Null adds no
            // condition. So does text that, after ToLower and Trim, equals the plain select of
            // every Id from the table named in the comparison, because that list restricts
            // nothing.
            returnValue = authHelper.GetRowAuth("e33ed318-c068-43f1-ba06-a337b8426224");
            if (returnValue != null && returnValue.ToLower().Trim() != "select Id as RowObjectId from AA_Department".ToLower())
            {
                // isnull turns a null department id into the same literal that the union adds to
                // the allowed set. Rows with no department therefore pass, and rows with one pass
                // only if the subquery returns it. Example: a subquery yielding A and B keeps A, B
                // and empty, and drops C.
                filters.Add(string.Format("( isnull(RDRecord.iddepartment,'00000000-0000-0000-0000-000000000000')  in (select '00000000-0000-0000-0000-000000000000' union all  {0} ))", returnValue));
            }
            // Each later block repeats the same check with its own key and table name; the block
            // order only sets the order of conditions in the output.
            returnValue = authHelper.GetRowAuth("a432622c-bb3e-4b25-bb7b-aff537656801");
            if (returnValue != null && returnValue.ToLower().Trim() != "select Id as RowObjectId from AA_Person".ToLower())
            {
                // The clerk column uses the same null-tolerant wrapper as the department column.
                filters.Add(string.Format("( isnull(RDRecord.idclerk,'00000000-0000-0000-0000-000000000000')  in (select '00000000-0000-0000-0000-000000000000' union all  {0} ))", returnValue));
            }
            returnValue = authHelper.GetRowAuth("ba89437e-0dd8-4994-b37e-141bbe1dfe20");
            if (returnValue != null && returnValue.ToLower().Trim() != "select Id as RowObjectId from Eap_User".ToLower())
            {
                // This condition has no isnull or union, so under SQL three-valued logic a row
                // with a null makerId fails the IN test and is dropped once this filter is added.
                filters.Add(string.Format("(RDRecord.makerId in ({0} ))", returnValue));
            }
            returnValue = authHelper.GetRowAuth("8482afb1-5844-4a8f-93d6-78ed5f023a29");
            if (returnValue != null && returnValue.ToLower().Trim() != "select Id as RowObjectId from AA_Warehouse".ToLower())
            {
                // Warehouse is tested on the detail alias RDRecord_b, not the header, with a plain
                // IN, so a null warehouse id fails it.
                filters.Add(string.Format("(RDRecord_b.idwarehouse IN ({0}))", returnValue));
            }
            returnValue = authHelper.GetRowAuth("8af4c088-d60d-4223-b57b-63d7cc935c19");
            if (returnValue != null && returnValue.ToLower().Trim() != "select Id as RowObjectId from AA_Partner".ToLower())
            {
                // Partner follows the null-tolerant header pattern of department and clerk.
                filters.Add(string.Format("( isnull(RDRecord.idpartner,'00000000-0000-0000-0000-000000000000')  in (select '00000000-0000-0000-0000-000000000000' union all  {0} ))", returnValue));
            }
            returnValue = authHelper.GetRowAuth("a0908e13-3226-455d-a449-b673cffff454");
            if (returnValue != null && returnValue.ToLower().Trim() != "select Id as RowObjectId from AA_Inventory".ToLower())
            {
                // Inventory, like warehouse, is a plain IN on the detail alias.
                filters.Add(string.Format("(RDRecord_b.idinventory IN ({0}))", returnValue));
            }
            // When no condition was added, 1=1 stands in, so the text after " And " is still a
            // complete predicate and the result is exactly " And 1=1".
            if (filters.Count == 0)
            {
                filters.Add("1=1");
            }
            // Example with only warehouse and inventory restricted, and S1 and S2 the returned
            // subqueries: " And (RDRecord_b.idwarehouse IN (S1)) AND (RDRecord_b.idinventory IN
            // (S2))".
            return " And " + string.Join(" AND ", filters.ToArray());
        }

        /// <summary>
        /// 采购入库明细表権限
        /// </summary>
        /// <returns></returns>
        public static string GetPurchaseReceiveDetailAuth()
        {
            // Returns string.Empty without consulting IAuthHelper, so unlike
            // GetDelegateDispatchDetailAuth it yields no text at all, not even " And 1=1".
            return string.Empty;
        }

        /// <summary>
        /// 委托加工收货统计明细表 
        /// </summary>
        /// <returns></returns>
        public static string GetDelegateReceiveDetailAuth()
        {
            return string.Empty;
        }

        /// <summary>
        /// 材料发出统计明细表
        /// </summary>
        /// <returns></returns>
        public static string GetMaterialDispatchDetailAuth()
        {
            return string.Empty;
        }

        /// <summary>
        /// 销售发货明细表
        /// </summary>
        /// <returns></returns>
        public static string GetSaleDispatchDetailAuth()
        {
            // Empty for every caller; the result does not depend on user or settings.
            return string.Empty;
        }

        /// <summary>
        /// 产品入库明细表
        /// </summary>
        /// <returns></returns>
        public static string GetProductReceiveDetailAuth()
        {
            return string.Empty;
        }

        /// <summary>
        /// 其他出库明细表
        /// </summary>
        /// <returns></returns>
        public static string GetOtherDispatchDetailAuth()
        {
            return string.Empty;
        }

        /// <summary>
        /// 转库单明细表
        /// </summary>
        /// <returns></returns>
        public static string GetTransVoucherDetailAuth()
        {
            return string.Empty;
        }

        /// <summary>
        /// 形态转换单明细表
        /// </summary>
        /// <returns></returns>
        public static string GetShapeVoucherDetailAuth()
        {
            return string.Empty;
        }

        /// <summary>
        /// 拆装单明细表
        /// </summary>
        /// <returns></returns>
        public static string GetAssemDetachDetailAuth()
        {
            return string.Empty;
        }

        /// <summary>
        /// 期初库存表
        /// </summary>
        /// <returns></returns>
        public static string GetPeriodStartOfStockAuth()
        {
            // Same empty result as the other detail and summary methods around it.
            return string.Empty;
        }
        /// <summary>
        /// 销售发货单统计表
        /// </summary>
        /// <returns></returns>
        public static string GetSaleDispatchSummaryAuth()
        {
            return string.Empty;
        }

        /// <summary>
        /// 其他入库明细表
        /// </summary>
        /// <returns></returns>
        public static string GetOtherReceiveDetailAuth()
        {
            return string.Empty;
        }

        /// <summary>
        /// 其他入库统计表
        /// </summary>
        /// <returns></returns>
        public static string GetOtherReceiveSummaryAuth()
        {
            return string.Empty;
        }

        /// <summary>
        /// 其他出库统计表
        /// </summary>
        /// <returns></returns>
        public static string GetOtherDispatchSummaryAuth()
        {
            return string.Empty;
        }

        /// <summary>
        /// 材料发出统计表
        /// </summary>
        /// <returns></returns>
        public static string GetMaterialDispatchSummaryAuth()
        {
            return string.Empty;
        }

        /// <summary>
        /// 委托加工发出统计表
        /// </summary>
        /// <returns></returns>
        public static string GetDelegateDispatchSummaryAuth()
        {
            return string.Empty;
        }

        /// <summary>
        /// 委托加工收货统计表
        /// </summary>
        /// <returns></returns>
        public static string GetDelegateReceiveSummaryAuth()
        {
            return string.Empty;
        }

        /// <summary>
        /// 产品入库统计表
        /// </summary>
        /// <returns></returns>
        public static string GetProductReceiveSummaryAuth()
        {
            return string.Empty;
        }

        /// <summary>
        /// 采购入库统计表
        /// </summary>
        /// <returns></returns>
        public static string GetPurchaseReceiveSummaryAuth()
        {
            return string.Empty;
        }

        /// <summary>
        /// 拆装单统计表
        /// </summary>
        /// <returns></returns>
        public static string GetAssemDetachSummaryAuth()
        {
            return string.Empty;
        }

        /// <summary>
        /// 形态转换统计表
        /// </summary>
        /// <returns></returns>
        public static string GetShapeVoucherSummaryAuth()
        {
            return string.Empty;
        }

        /// <summary>
        /// 转库单统计表
        /// </summary>
        /// <returns></returns>
        public static string GetTransVoucherSummaryAuth()
        {
            return string.Empty;
        }

        /// <summary>
        /// 商品明细账
        /// </summary>
        /// <returns></returns>
        public static string GetRDSInventoryDetailAuth()
        {
            // The ledger and position methods from here down also return string.Empty on every
            // call.
            return string.Empty;
        }

        /// <summary>
        /// 库存总账
        /// </summary>
        /// <returns></returns>
        public static string GetRDSOverViewAuth()
        {
            return string.Empty;
        }

        /// <summary>
        /// 货位盘点报告表
        /// </summary>
        /// <returns></returns>
        public static string GetRDSPositionFromPositionInitAuth()
        {
            return string.Empty;
        }

        /// <summary>
        /// 货位盘点表
        /// </summary>
        /// <returns></returns>
        public static string GetRDSPositionFromCheckVoucherAuth()
        {
            return string.Empty;
        }

        /// <summary>
        /// 货位调整表
        /// </summary>
        /// <returns></returns>
        public static string GetRDSPositionFromPositionAdjustVoucherAuth()
        {
            return string.Empty;
        }

        /// <summary>
        /// 货位明细账
        /// </summary>
        /// <returns></returns>
        public static string GetRDSPositionDetailAuth()
        {
            return string.Empty;
        }

        /// <summary>
        /// 往来结算账簿 
        /// </summary>
        /// <returns></returns>
        public static string GetRDSRunningAccountAuth()
        {
            return string.Empty;
        }

        /// <summary>
        /// 账簿
        /// </summary>
        /// <returns></returns>
        public static string GetRDSSummaryAuth()
        {
            return string.Empty;
        }

        /// <summary>
        /// 在途物资查询
        /// </summary>
        /// <returns></returns>
        public static string GetRDSTempValueAuth()
        {
            return string.Empty;
        }

        /// <summary>
        /// 商品统计表
        /// </summary>
        /// <returns></returns>
        public static string GetRDSInventoryTotalAuth()
        {
            return string.Empty;
        }

        /// <summary>
        /// 批次跟踪表
        /// </summary>
        /// <returns></returns>
        public static string GetRDSTraceAuth()
        {
            return string.Empty;
        }

        /// <summary>
        /// 现存量查询
        /// </summary>
        /// <returns></returns>
        public static string GetCurrentStockAuth()
        {
            // No IAuthHelper lookup is made here either, so this method cannot throw from a
            // missing service.
            return string.Empty;
        }

        /// <summary>
        /// Returns true for every userId, businessCode and fieldCode without any lookup.
        /// </summary>
        public static bool IsHaveFieldAuth(string userId, string businessCode, string fieldCode)
        {
            return true;
        }

        /// <summary>
        /// 商品存货账龄查询
        /// </summary>
        /// <returns></returns>
        public static string GetStockAgeAuth()
        {
            // Builds the same six conditions as GetDelegateDispatchDetailAuth, with the same keys,
            // table comparisons, aliases and order. The two bodies are separate copies, so a
            // change to one filter has to be made in both for the outputs to stay the same.
            IAuthHelper authHelper = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IAuthHelper)) as IAuthHelper;
            List<string> filters = new List<string>();
            string returnValue;

            // As above, null text or the plain select of the whole table adds nothing.
            returnValue = authHelper.GetRowAuth("e33ed318-c068-43f1-ba06-a337b8426224");
            if (returnValue != null && returnValue.ToLower().Trim() != "select Id as RowObjectId from AA_Department".ToLower())
            {
                // Rows with no department stay included, as in the dispatch detail filter.
                filters.Add(string.Format("( isnull(RDRecord.iddepartment,'00000000-0000-0000-0000-000000000000')  in (select '00000000-0000-0000-0000-000000000000' union all  {0} ))", returnValue));
            }
            returnValue = authHelper.GetRowAuth("a432622c-bb3e-4b25-bb7b-aff537656801");
            if (returnValue != null && returnValue.ToLower().Trim() != "select Id as RowObjectId from AA_Person".ToLower())
            {
                filters.Add(string.Format("( isnull(RDRecord.idclerk,'00000000-0000-0000-0000-000000000000')  in (select '00000000-0000-0000-0000-000000000000' union all  {0} ))", returnValue));
            }
            returnValue = authHelper.GetRowAuth("ba89437e-0dd8-4994-b37e-141bbe1dfe20");
            if (returnValue != null && returnValue.ToLower().Trim() != "select Id as RowObjectId from Eap_User".ToLower())
            {
                // Again a plain IN, so rows with a null makerId are excluded once this condition
                // applies.
                filters.Add(string.Format("(RDRecord.makerId in ({0} ))", returnValue));
            }
            returnValue = authHelper.GetRowAuth("8482afb1-5844-4a8f-93d6-78ed5f023a29");
            if (returnValue != null && returnValue.ToLower().Trim() != "select Id as RowObjectId from AA_Warehouse".ToLower())
            {
                // A detail-level condition; the query that receives this text must define the
                // RDRecord_b alias.
                filters.Add(string.Format("(RDRecord_b.idwarehouse IN ({0}))", returnValue));
            }
            returnValue = authHelper.GetRowAuth("8af4c088-d60d-4223-b57b-63d7cc935c19");
            if (returnValue != null && returnValue.ToLower().Trim() != "select Id as RowObjectId from AA_Partner".ToLower())
            {
                filters.Add(string.Format("( isnull(RDRecord.idpartner,'00000000-0000-0000-0000-000000000000')  in (select '00000000-0000-0000-0000-000000000000' union all  {0} ))", returnValue));
            }
            returnValue = authHelper.GetRowAuth("a0908e13-3226-455d-a449-b673cffff454");
            if (returnValue != null && returnValue.ToLower().Trim() != "select Id as RowObjectId from AA_Inventory".ToLower())
            {
                filters.Add(string.Format("(RDRecord_b.idinventory IN ({0}))", returnValue));
            }
            // The 1=1 fallback keeps the " And " prefix valid when no dimension is restricted.
            if (filters.Count == 0)
            {
                filters.Add("1=1");
            }
            // Conditions are joined by " AND " in the order they were added; a single condition
            // gives " And " followed by that condition.
            return " And " + string.Join(" AND ", filters.ToArray());
        }

    }

    /// <summary>
    /// 计量单位换算类型（ 固定换算率、浮动换算率 ）
    /// </summary>
    public class UnitChangeTypeEnum
    {
        /// <summary>
        /// 固定换算率
        /// </summary>
        public const string fixedchangetypeID = "2B546B32-645F-4194-9D60-095680384982";

        /// <summary>
        /// 浮动换算率
        /// </summary>
        public const string floatchangetypeID = "176EAF90-D977-41A5-98AB-4FCADB4612D7";
    }

    /// <summary>
    /// 往来单位类型（客户、供应商）
    /// </summary>
    public class PartnerTypeEnum
    {
        /// <summary>
        /// 客户
        /// </summary>
        public const string CustomerTypeID = "0C90A0C3-960D-493A-869D-72D97189E4FC";

        /// <summary>
        /// 供应商
        /// </summary>
        public const string VendorTypeID = "8E849744-D6F6-4A46-9428-7B438DF6BE54";

        /// <summary>
        /// 客户/供应商
        /// </summary>
        public const string PartnerTypeID = "45A62402-6AAF-42DE-9A27-7BA96B9B9D2C";
    }

    /// <summary>
    /// 收发标志（ 收、发 ）
    /// </summary>
    public class RDStyleTypeEnum
    {
        /// <summary>
        /// 收
        /// </summary>
        public const string ReceiveTypeID = "94430A76-DB87-468D-B417-4BB25DC33AEB";

        /// <summary>
        /// 发
        /// </summary>
        public const string DispatchTypeID = "B08E180C-8DF0-4AA3-A899-5D4DB6EEEB1F";
    }

    /// <summary>
    /// 拆装形态转换类型（ 拆装、库形态转换、库内搬运 ）
    /// </summary>
    public class AssemDetchShapeTypeEnum
    {
        /// <summary>
        /// 拆装
        /// </summary>
        public const string AssemDetchTypeID = "63073F98-BAF7-4560-B52A-774FE7322260";

        /// <summary>
        /// 库形态转换
        /// </summary>
        public const string TransformTypeID = "10BD74E5-FEAA-4210-AD00-EFB86A1A58DA";

        /// <summary>
        /// 库内搬运
        /// </summary>
        public const string TransPortTypeID = "9CDE6B76-266C-47F3-AAF6-347D3B23F10B";

    }

    /// <summary>
    /// 单据状态
    /// </summary>
    public class StateTypeEnum
    {
        /// <summary>
        /// 未审核
        /// </summary>
        public const string VoucherStateTypeID = "5FAFB816-D4EC-4A04-883B-C45F7B8AB846";

        /// <summary>
        /// 已记账
        /// </summary>
        public const string AccountStateTypeID = "C536E71C-9021-48C1-B217-E2B8523E1E8E";

        /// <summary>
        /// 部分发货
        /// </summary>
        public const string SaleDeliveryStateTypeID = "D9A530F7-CC6B-44BA-9787-9AEE6D4CBB6B";

    }

    /// <summary>
    /// 销售发货类型
    /// </summary>
    public class VoucherTypeEnum
    {
        /// <summary>
        /// 采购入库
        /// </summary>
        public const string PurchaseArrivalID = "5399D7A6-8B61-459A-AC53-5C208D1BC871";

        /// <summary>
        /// 销售出库
        /// </summary>
        public const string SaleDeliveryID = "5794D3DD-7FE4-4B5C-AF53-D21DDC13BF16";

        /// <summary>
        /// 个体采购到货
        /// </summary>
        public const string perPurchaseArrivalID = "8813103D-65D9-4B58-8888-DBD028D4005F";

        /// <summary>
        /// 个体销售出库
        /// </summary>
        public const string perSaleDeliveryID = "201720E7-82F9-4C1F-AEA9-0892A121EACD";

        /// <summary>
        /// 采购入库单
        /// </summary>
        public const string PurchaseReceiveID = "9A2C7C5A-A428-4669-AA40-0AA07758241B";

        /// <summary>
        /// 销售发货单
        /// </summary>
        public const string SaleDispatchID = "BB007F33-C0F0-4A19-8588-1E0E314D1F56";

        /// <summary>
        /// 商品零售
        /// </summary>
        public const string perPurchaseReceiveID = "0CD1BD25-C2E3-4015-8044-6891F33A75CD";

        /// <summary>
        /// 商品零售退回
        /// </summary>
        public const string perSaleDispatchID = "EB475F0D-3379-4568-BB37-77877E830594";

        /// <summary>
        /// 零售
        /// </summary>
        public const string perRDRecordID = "AC3E4CA8-18ED-4E48-8464-F64379BCB10D";
    }

    /// <summary>
    /// 根据核算类型获取库存成本-已过时
    /// </summary>
    public class StockInventoryCost_expired
    {
        /// <summary>
        /// 最近售价
        /// </summary>
        public const string LatestSalePrice = "DEF394E4-6694-4DA4-B53D-BD1682CEDFC5";
        /// <summary>
        /// 零售价
        /// </summary>
        public const string RetailPrice = "68D3B5B9-DEBD-40E2-BF58-4323CAC392EB";

        /// <summary>
        /// 最近单价
        /// </summary>
        public const string LatestCost = "72C5149E-604C-4287-95F3-54061D0E81C7";

        #region 按照核算类型读取成本
        /// <summary>
        /// 移动平均平价
        /// </summary>
        public const string InvSCost = "D258A1C3-D3C8-4358-BD15-610217A33074";

        /// <summary>
        /// 移动平均实价
        /// </summary>
        public const string InvSCost1 = "E44735C6-59F2-4220-96B5-FC616C0FF7BD";

        /// <summary>
        /// 全月平均实价
        /// </summary>
        public const string InvSCost2 = "610D5A65-179C-45A1-ABDE-B3DD92230396";

        /// <summary>
        /// 全月平均平价
        /// </summary>
        public const string InvSCost3 = "C68C1C00-6255-48FB-8609-5BF795FAD608";

        /// <summary>
        /// 先进先出计价实价
        /// </summary>
        public const string InvSCost4 = "C5007408-891F-48BF-998A-DF04CDF9ACCF";

        /// <summary>
        /// 先进先出计价平价
        /// </summary>
        public const string InvSCost5 = "BB295104-95D5-4BFF-B551-48E90404B691";

        /// <summary>
        /// 后进先出计价实价
        /// </summary>
        public const string InvSCost6 = "533E127F-B5B5-41A1-9566-35481BC95E5F";

        /// <summary>
        /// 后进先出计价平价
        /// </summary>
        public const string InvSCost7 = "1F22F7A4-3A74-4DB8-8B09-C19A3545C13A";

        /// <summary>
        /// 个别计价平均实价
        /// </summary>
        public const string InvSCost8 = "306610DD-DCEC-4522-9866-D8D4BE19ADA9";

        /// <summary>
        /// 先进先出个别计价实价
        /// </summary>
        public const string InvSCost9 = "B12304AD-1C41-4277-89DA-2FE49F0E772B";

        /// <summary>
        /// 先进先出个别计价平价
        /// </summary>
        public const string InvSCost10 = "8781B404-6F17-460D-AB5B-F094170F98B5";

        #endregion
    }
}
