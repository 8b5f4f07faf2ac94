/*
 * Drives an inventory receipt/dispatch summary report page with simple search. BeforeAssociate
 * allows drill-down only with read privilege on ST9021: without it the method returns null, and
 * with it it returns the URL and tab text. AddAndSetReportParameterDefine passes a boolean
 * isPeriodGrouped that tells the report whether the Period group column has Gather set.
 * OperateEntry switches column visibility and totals for four display styles over twenty columns:
 * the Begin, Arrival and Dispatch columns and the unprefixed ones.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Ufida.T.ST.Report.LANVAVIA.Util;
using Ufida.T.BAP.Web;
using Ufida.T.BAP.Web.Report;
using Ufida.T.ST.DTO.SpecialBizReferDTO;
using Ufida.T.LANVAVIA.Util;
using IErrorInfo = Ufida.T.EAP.Global.Interface.UFIDA.U9.EAP.Base.ErrorInfo.IErrorInfo;
using Ufida.T.LANVAVIA.Privilege;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.ReportModel;

namespace Ufida.T.ST.Report.LANVAVIA
{
    /// <summary>
    /// 库存收发存汇总表[报表格式化]
    /// </summary>
    internal class RDSInventoryTotalRpt : ReportWithSimpleSearch
    {
        /// <summary>
        /// 报表
        /// </summary>
        /// <param name="url"></param>
        /// <param name="tabText"></param>
        /// <returns></returns>
        public string[] BeforeAssociate(UrlInfo url, string tabText)
        {
            // A new PrivilegeManager for ST9021 is built on every call. Without read privilege the
            // method returns null and builds no destination array.
            bool hasReadPrivilege = new PrivilegeManager("ST9021").HasReadPrivilege;//库存余额查询[报表格式化这里需要ST9021]
            if (!hasReadPrivilege)
            {
                return null;
            }
            // The array has two elements only: the URL string and the tab text.
            string[] destination = new string[2];
            destination[0] = url.ToString();
            destination[1] = tabText;
            return destination;
        }

        /// <summary>
        /// 初始化报表界面
        /// </summary>
        public override void InitPage()
        {
            base.InitPage();//初始化报表界面
            // Set after base.InitPage, so this is the value in force once base initialisation has
            // finished.
            base.IsFilterLinkage = true;
        }

        /// <summary>
        /// 报表格式化解决显示列的部分
        /// </summary>
        protected override void AddAndSetReportParameterDefine()
        {
            // Only isPeriodGrouped is defined here, and the base version of this method is not
            // called. The parameter is true only when a Period group column exists and its Gather
            // is true; a missing column and Gather false both give false.
            GroupColumnInfoCollection groupColumnInfoCollection = TReportControler.GetGroupColumnInfoCollectionFromReportSolution(Context.ReportSolution);
            GroupColumnInfo groupColu = groupColumnInfoCollection.GetGroupInfo("Period");
            if (groupColu != null)
            {
                if (groupColu.Gather == true)
                {
                    Context.ReportHelper.AddParameterDefinition("isPeriodGrouped", true, TDataType.boolean_type);
                }
                else
                {
                    Context.ReportHelper.AddParameterDefinition("isPeriodGrouped", false, TDataType.boolean_type);
                }
            }
            else
            {
                Context.ReportHelper.AddParameterDefinition("isPeriodGrouped", false, TDataType.boolean_type);
            }
        }

        /// <summary>
        ///数量单位是否实时的绑定操作实现 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        protected override void OperateEntry(object sender, ActionEventArgs args)
        {
            //数量单价实例化模型
            if (args.Action == "QuantityStyle")
            {
                // Same pattern as every style here: all twenty columns are made visible and then a
                // subset is hidden. This style leaves the eight quantity columns visible and hides
                // the twelve price and amount columns.
                IList<string> visibleList = new List<string>();
                IList<string> totalsumList = new List<string>();
                visibleList.Add("BeginBaseQuantity");
                visibleList.Add("BeginSubQuantity");
                visibleList.Add("BeginPrice");
                visibleList.Add("BeginSubPrice");
                visibleList.Add("BeginAmount");
                visibleList.Add("ArrivalBaseQuantity");
                visibleList.Add("ArrivalSubQuantity");
                visibleList.Add("ArrivalPrice");
                visibleList.Add("ArrivalSubPrice");
                visibleList.Add("ArrivalAmount");
                visibleList.Add("DispatchBaseQuantity");
                visibleList.Add("DispatchSubQuantity");
                visibleList.Add("DispatchPrice");
                visibleList.Add("DispatchSubPrice");
                visibleList.Add("DispatchAmount");
                visibleList.Add("BaseQuantity");
                visibleList.Add("SubQuantity");
                visibleList.Add("Price");
                visibleList.Add("SubPrice");
                visibleList.Add("Amount");
                Context.ReportService.SetTableColsVisibleToUser(this.Context.ReportName, this.Context.UserID, visibleList, true);//设置报表指定列的可见性
                visibleList.Remove("BeginBaseQuantity");
                visibleList.Remove("BeginSubQuantity");
                visibleList.Remove("ArrivalBaseQuantity");
                visibleList.Remove("ArrivalSubQuantity");
                visibleList.Remove("DispatchBaseQuantity");
                visibleList.Remove("DispatchSubQuantity");
                visibleList.Remove("BaseQuantity");
                visibleList.Remove("SubQuantity");
                Context.ReportService.SetTableColsVisibleToUser(this.Context.ReportName, this.Context.UserID, visibleList, false);//设置报表指定列的可见性
                // The totals net out to arrival and dispatch base and sub quantities. The Begin
                // and unprefixed columns get no total changes.
                totalsumList.Add("ArrivalBaseQuantity");
                totalsumList.Add("ArrivalSubQuantity");
                totalsumList.Add("ArrivalAmount");
                totalsumList.Add("DispatchBaseQuantity");
                totalsumList.Add("DispatchSubQuantity");
                totalsumList.Add("DispatchAmount");
                Context.ReportService.SetTableColsTotalSumToUser(this.Context.ReportName, this.Context.UserID, totalsumList, true);//设置报表指定列的合计
                totalsumList.Clear();
                totalsumList.Add("ArrivalAmount");
                totalsumList.Add("DispatchAmount");
                Context.ReportService.SetTableColsTotalSumToUser(this.Context.ReportName, this.Context.UserID, totalsumList, false);//设置报表指定列的合计
                // Any other Action changes nothing.
                base.ReportSolutionChange = true;//启用选择性输出
            }
            //金额单位实例化模型
            else if (args.Action == "AmountStyle")
            {
                // This style leaves BeginAmount, ArrivalAmount, DispatchAmount and Amount visible
                // and hides the other sixteen columns.
                IList<string> visibleList = new List<string>();
                IList<string> totalsumList = new List<string>();
                visibleList.Add("BeginBaseQuantity");
                visibleList.Add("BeginSubQuantity");
                visibleList.Add("BeginPrice");
                visibleList.Add("BeginSubPrice");
                visibleList.Add("BeginAmount");
                visibleList.Add("ArrivalBaseQuantity");
                visibleList.Add("ArrivalSubQuantity");
                visibleList.Add("ArrivalPrice");
                visibleList.Add("ArrivalSubPrice");
                visibleList.Add("ArrivalAmount");
                visibleList.Add("DispatchBaseQuantity");
                visibleList.Add("DispatchSubQuantity");
                visibleList.Add("DispatchPrice");
                visibleList.Add("DispatchSubPrice");
                visibleList.Add("DispatchAmount");
                visibleList.Add("BaseQuantity");
                visibleList.Add("SubQuantity");
                visibleList.Add("Price");
                visibleList.Add("SubPrice");
                visibleList.Add("Amount");
                Context.ReportService.SetTableColsVisibleToUser(this.Context.ReportName, this.Context.UserID, visibleList, true);//设置报表指定列的可见性
                visibleList.Remove("BeginAmount");
                visibleList.Remove("ArrivalAmount");
                visibleList.Remove("DispatchAmount");
                visibleList.Remove("Amount");
                Context.ReportService.SetTableColsVisibleToUser(this.Context.ReportName, this.Context.UserID, visibleList, false);//设置报表指定列的可见性
                totalsumList.Add("ArrivalBaseQuantity");
                totalsumList.Add("ArrivalSubQuantity");
                totalsumList.Add("ArrivalAmount");
                totalsumList.Add("DispatchBaseQuantity");
                totalsumList.Add("DispatchSubQuantity");
                totalsumList.Add("DispatchAmount");
                Context.ReportService.SetTableColsTotalSumToUser(this.Context.ReportName, this.Context.UserID, totalsumList, true);//设置报表指定列的合计
                // After this second call, only ArrivalAmount and DispatchAmount are still summed.
                totalsumList.Clear();
                totalsumList.Add("ArrivalBaseQuantity");
                totalsumList.Add("ArrivalSubQuantity");
                totalsumList.Add("DispatchBaseQuantity");
                totalsumList.Add("DispatchSubQuantity");
                Context.ReportService.SetTableColsTotalSumToUser(this.Context.ReportName, this.Context.UserID, totalsumList, false);//设置报表指定列的合计
                base.ReportSolutionChange = true;//启用选择性输出
            }
            //数量单价、数量金额报表实例化模型
            else if (args.Action == "QuantityAmountStyle")
            {
                IList<string> visibleList = new List<string>();
                IList<string> totalsumList = new List<string>();
                visibleList.Add("BeginBaseQuantity");
                visibleList.Add("BeginSubQuantity");
                visibleList.Add("BeginPrice");
                visibleList.Add("BeginSubPrice");
                visibleList.Add("BeginAmount");
                visibleList.Add("ArrivalBaseQuantity");
                visibleList.Add("ArrivalSubQuantity");
                visibleList.Add("ArrivalPrice");
                visibleList.Add("ArrivalSubPrice");
                visibleList.Add("ArrivalAmount");
                visibleList.Add("DispatchBaseQuantity");
                visibleList.Add("DispatchSubQuantity");
                visibleList.Add("DispatchPrice");
                visibleList.Add("DispatchSubPrice");
                visibleList.Add("DispatchAmount");
                visibleList.Add("BaseQuantity");
                visibleList.Add("SubQuantity");
                visibleList.Add("Price");
                visibleList.Add("SubPrice");
                visibleList.Add("Amount");
                Context.ReportService.SetTableColsVisibleToUser(this.Context.ReportName, this.Context.UserID, visibleList, true);//设置报表指定列的可见性
                // The list is refilled with the eight price columns only, so quantities and
                // amounts stay visible.
                visibleList.Clear();
                visibleList.Add("BeginPrice");
                visibleList.Add("BeginSubPrice");
                visibleList.Add("ArrivalPrice");
                visibleList.Add("ArrivalSubPrice");
                visibleList.Add("DispatchPrice");
                visibleList.Add("DispatchSubPrice");
                visibleList.Add("Price");
                visibleList.Add("SubPrice");
                Context.ReportService.SetTableColsVisibleToUser(this.Context.ReportName, this.Context.UserID, visibleList, false);//设置报表指定列的可见性
                // The six arrival and dispatch columns are summed. The Begin and unprefixed
                // columns get no totals call in this style.
                totalsumList.Add("ArrivalBaseQuantity");
                totalsumList.Add("ArrivalSubQuantity");
                totalsumList.Add("ArrivalAmount");
                totalsumList.Add("DispatchBaseQuantity");
                totalsumList.Add("DispatchSubQuantity");
                totalsumList.Add("DispatchAmount");
                Context.ReportService.SetTableColsTotalSumToUser(this.Context.ReportName, this.Context.UserID, totalsumList, true);//设置报表指定列的合计
                base.ReportSolutionChange = true;//启用选择性输出
            }
            else if (args.Action == "QuantityPriceAmountStyle")
            {
                IList<string> visibleList = new List<string>();
                IList<string> totalsumList = new List<string>();
                visibleList.Add("BeginBaseQuantity");
                visibleList.Add("BeginSubQuantity");
                visibleList.Add("BeginPrice");
                visibleList.Add("BeginSubPrice");
                visibleList.Add("BeginAmount");
                visibleList.Add("ArrivalBaseQuantity");
                visibleList.Add("ArrivalSubQuantity");
                visibleList.Add("ArrivalPrice");
                visibleList.Add("ArrivalSubPrice");
                visibleList.Add("ArrivalAmount");
                visibleList.Add("DispatchBaseQuantity");
                visibleList.Add("DispatchSubQuantity");
                visibleList.Add("DispatchPrice");
                visibleList.Add("DispatchSubPrice");
                visibleList.Add("DispatchAmount");
                visibleList.Add("BaseQuantity");
                visibleList.Add("SubQuantity");
                visibleList.Add("Price");
                visibleList.Add("SubPrice");
                visibleList.Add("Amount");
                Context.ReportService.SetTableColsVisibleToUser(this.Context.ReportName, this.Context.UserID, visibleList, true);//设置报表指定列的可见性
                // All twenty columns stay visible, and twelve get totals: every quantity and
                // amount column, Begin and unprefixed ones included.
                totalsumList.Add("BeginBaseQuantity");
                totalsumList.Add("BeginSubQuantity");
                totalsumList.Add("BeginAmount");
                totalsumList.Add("ArrivalBaseQuantity");
                totalsumList.Add("ArrivalSubQuantity");
                totalsumList.Add("ArrivalAmount");
                totalsumList.Add("DispatchBaseQuantity");
                totalsumList.Add("DispatchSubQuantity");
                totalsumList.Add("DispatchAmount");
                totalsumList.Add("BaseQuantity");
                totalsumList.Add("SubQuantity");
                totalsumList.Add("Amount");
                Context.ReportService.SetTableColsTotalSumToUser(this.Context.ReportName, this.Context.UserID, totalsumList, true);//设置报表指定列的合计
                base.ReportSolutionChange = true;//启用选择性输出
            }
        }
    }
}
