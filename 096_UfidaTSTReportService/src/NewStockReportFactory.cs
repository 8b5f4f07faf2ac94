/*
 * Routes a report query to the report class chosen by the report name in the context. Each
 * recognised name creates a new instance of the matching class and returns that object's Execute
 * result for the same context. No state is kept between calls, so report objects never share data
 * across queries. Names are matched exactly, and any name not listed ends in an exception.
 */
using System;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.BusinessApplication.Report;

namespace Ufida.T.ST.Report.Service
{
    /// <summary>
    /// 存货核算报表工厂，通过输入的报表名称动态调用报表实现类。
    /// </summary>
    public class NewStockReportFactory : IReportQuery
    {
        /// <summary>
        /// The context c is passed on unchanged to the chosen report, so filters, paging and other
        /// settings in c reach that report's Execute as they are.
        /// </summary>
        public Ufida.T.BAP.Base.Report.ReportQueryResult Execute(Ufida.T.BAP.Base.Report.ReportQueryContext c)
        {
            // A C# string switch compares ordinally and is case-sensitive, so a name such as
            // "st_rdstracerpt" does not match its case and falls through to default.
            switch (c.ReportName)
            {
                // Each case name is "ST_" followed by the name of the class it creates. Adding a
                // report takes a new case here plus a class that has an
                // Execute(ReportQueryContext) method.
                case "ST_RDSInventoryDetailRpt":
                    // A fresh report object is built for every call and is not cached, so state
                    // kept inside a report only lasts for one query.
                    return new RDSInventoryDetailRpt().Execute(c);
                case "ST_RDSPositionDetailRpt":
                    return new RDSPositionDetailRpt().Execute(c);
                case "ST_RDSRunningAccountRpt":
                    return new RDSRunningAccountRpt().Execute(c);
                case "ST_RDSPositionTotalRpt":
                    return new RDSPositionTotalRpt().Execute(c);
                case "ST_RDSInventoryTotalRpt":
                    return new RDSInventoryTotalRpt().Execute(c);
                case "ST_PurchaseReceiveSumRpt":
                    return new PurchaseReceiveSumRpt().Execute(c);
                case "ST_ProductReceiveSumRpt":
                    return new ProductReceiveSumRpt().Execute(c);
                case "ST_DelegateReceiveSumRpt":
                    return new DelegateReceiveSumRpt().Execute(c);
                case "ST_OtherReceiveSumRpt":
                    return new OtherReceiveSumRpt().Execute(c);
                case "ST_SaleDispatchSumRpt":
                    return new SaleDispatchSumRpt().Execute(c);
                case "ST_RetailDispatchSumRpt":
                    return new RetailDispatchSumRpt().Execute(c);
                case "ST_MaterialDispatchSumRpt":
                    return new MaterialDispatchSumRpt().Execute(c);
                case "ST_DelegateDispatchSumRpt":
                    return new DelegateDispatchSumRpt().Execute(c);
                case "ST_AssemDetachSumRpt":
                    return new AssemDetachSumRpt().Execute(c);
                case "ST_ShapeVoucherSumRpt":
                    return new ShapeVoucherSumRpt().Execute(c);
                case "ST_TransVoucherSumRpt":
                    return new TransVoucherSumRpt().Execute(c);
                case "ST_OtherDispatchSumRpt":
                    return new OtherDispatchSumRpt().Execute(c);
                case "ST_PurchaseReceiveDetailRpt":
                    return new PurchaseReceiveDetailRpt().Execute(c);
                case "ST_ProductReceiveDetailRpt":
                    return new ProductReceiveDetailRpt().Execute(c);
                case "ST_DelegateReceiveDetailRpt":
                    return new DelegateReceiveDetailRpt().Execute(c);
                case "ST_SaleDispatchDetailRpt":
                    return new SaleDispatchDetailRpt().Execute(c);
                case "ST_RetailDispatchDetailRpt":
                    return new RetailDispatchDetailRpt().Execute(c);
                case "ST_TransVoucherDetailRpt":
                    return new TransVoucherDetailRpt().Execute(c);
                case "ST_OtherReceiveDetailRpt":
                    return new OtherReceiveDetailRpt().Execute(c);
                case "ST_MaterialDispatchDetailRpt":
                    return new MaterialDispatchDetailRpt().Execute(c);
                case "ST_DelegateDispatchDetailRpt":
                    return new DelegateDispatchDetailRpt().Execute(c);
                case "ST_OtherDispatchDetailRpt":
                    return new OtherDispatchDetailRpt().Execute(c);
                case "ST_AssemDetachDetailRpt":
                    return new AssemDetachDetailRpt().Execute(c);
                case "ST_ShapeVoucherDetailRpt":
                    return new ShapeVoucherDetailRpt().Execute(c);
                case "ST_RDSTraceRpt":
                    return new RDSTraceRpt().Execute(c);    //商品历史出入库记录
                case "ST_ObsoleteMaterialRpt":
                    return new ObsoleteMaterialRpt().Execute(c);    //呆滞料呆废料表
                case "ST_RDSTempValueRpt":
                    return new RDSTempValueRpt().Execute(c);
                case "ST_TempValueBalanceRpt":
                    return new TempValueBalanceRpt().Execute(c);
                case "ST_DelegateReceiveExecuteRpt":
                    return new DelegateReceiveExecuteRpt().Execute(c);
                case "ST_RevenueCostAnalysisRpt":
                    return new RevenueCostAnalysisRpt().Execute(c);
                // "ST_RDSSummaryRpt" uses a class separate from the Detail reports above it; it
                // does not share their implementations.
                case "ST_RDSSummaryRpt":
                    return new RDSSummaryRpt().Execute(c);      //商品明细表
                case "ST_CapitalOccupancyRpt":
                    return new CapitalOccupancyRpt().Execute(c);//资金占用排行表
                case "ST_MaterialTurnoverRpt":
                    return new MaterialTurnoverRpt().Execute(c);//物料周转率排行表
                case "ST_PeriodStartOfStockRpt":
                    return new PeriodStartOfStockRpt().Execute(c);  //期初结存表
                case "ST_CurrentStockMessageRpt":
                    return new CurrentStockMessageRpt().Execute(c);//现存量属性统计表
                case "ST_StockAgeRpt":
                    return new StockAgeRpt().Execute(c);//库龄分析表
                case "ST_CurrentStockRpt":
                    return new CurrentStockRpt().Execute(c);//现存量统计表
                case "ST_InvCostAnalysisRpt":
                    return new InvCostAnalysisRpt().Execute(c);//同比环比分析表
                case "ST_ExpiredRpt":
                    return new ExpiredRpt().Execute(c);//即将过期库存清单
                // Reached for a null or unlisted ReportName. No fallback report exists.
                default:
                    // The exception carries no message, so the failing report name must be read
                    // from the caller's context.
                    throw new Exception();
            }
        }
    }
}
