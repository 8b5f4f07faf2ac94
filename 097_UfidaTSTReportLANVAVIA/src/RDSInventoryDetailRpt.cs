/*
 * Drives an inventory receipt/dispatch detail report page. BuildTable_UserDef looks at the filter
 * controls to decide whether to fetch the user's header and footer items. It passes them through
 * HandleTable_UserDef, which fills Specification, InventoryCode and BaseUnit from an inventory
 * record looked up by an ID kept in Session, and then files each item under the header or the
 * footer. OperateEntry switches column visibility and column totals for four display styles.
 * AddAndSetReportParameterDefine appends two parameters whose order Render depends on when it
 * flags grouping by SaleOrder.code alone, and the column hook and SetBeforeAssociateSpecialInfo
 * set up voucher links and drill-down targets.
 */
using System;
using System.Collections.Generic;
using System.Collections;

using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.EAP.Report.Model;
using Ufida.T.EAP.Base.LANVAVIA;
using Ufida.T.LANVAVIA.UA;
using Ufida.T.ST.Report.LANVAVIA.Util;
using IErrorInfo = Ufida.T.EAP.Global.Interface.UFIDA.U9.EAP.Base.ErrorInfo.IErrorInfo;
using Ufida.T.LANVAVIA.Privilege;
using Ufida.T.BAP.SDK;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.Web.Report;
using Ufida.T.BAP.Web;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.DataStruct;
using Ufida.T.LANVAVIA;
using Ufida.T.EAP.ReportModel;
using Ufida.T.EAP.Udf;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.SearchControl;
using Ufida.T.EAP.Report.Control;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.SM.Prediction.DTO;
namespace Ufida.T.ST.Report.LANVAVIA
{
    /// <summary>
    /// 核算账簿库存收发存明细表
    /// </summary>
    internal class RDSInventoryDetailRpt : SCMReportWithSimpleSearch
    {
        /// <summary>
        /// userdef(创建报表时的未知参数)
        /// </summary>
        protected override void BuildTable_UserDef()
        {
            // The result stays null, so nothing is added, in four cases: there are no filters, the
            // single filter is Warehouse, the single filter has any ID other than Inventory, or
            // there are three or more filters. Only a single Inventory filter or exactly two
            // filters of any kind fetch the items.
            IList<CarriedItemInfo> definedCarriedItems = null;
            // Resolved through ServiceFactory on every build, but called only in the Inventory
            // branch and the two-filter branch below.
            IReportCarriedItem iCarriedItem = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IReportCarriedItem)) as IReportCarriedItem;
            //货位收发存明细表时，收发存明细表中未定义显示字段或者发生异常
            //现在只处理单一过滤器为货位过滤器的情况
            if (this.ReportControl.FilterControls.Count > 0)
            {
                if (this.ReportControl.FilterControls.Count == 1)
                {
                    if (this.ReportControl.FilterControls[0].ID == "Warehouse")
                    {
                        definedCarriedItems = null;
                    }
                    else if (this.ReportControl.FilterControls[0].ID == "Inventory")
                    {
                        definedCarriedItems = iCarriedItem.GetShowedDefinedCarriedItems(this.Context.ReportName, this.Context.UserID);
                    }
                }
                else if (this.ReportControl.FilterControls.Count == 2)
                {
                    // With two filters the items are fetched whatever the two filter IDs are.
                    definedCarriedItems = iCarriedItem.GetShowedDefinedCarriedItems(this.Context.ReportName, this.Context.UserID);
                }
            }
            else
            {
                definedCarriedItems = null;
            }

            if (definedCarriedItems == null)
            {
                // Returning here leaves TableHeader_UserDef and TableFooter_UserDef untouched.
                return;
            }

            // The same list instance comes back with ShowedValue filled in place for the three
            // inventory keys, so the items added below carry those values.
            definedCarriedItems = this.HandleTable_UserDef(definedCarriedItems);//处理显示列定义集合...添加货位默认值...
            if (definedCarriedItems != null)
            {
                foreach (CarriedItemInfo definedItem in definedCarriedItems)
                {
                    // Position is an int compared against the ReportPosition values. An item with
                    // any other position goes into neither list but still reaches
                    // InsertReportUserDef.
                    if (definedItem.Position == (int)ReportPosition.Header)
                    {
                        Context.ReportHelper.Instance.TableHeader_UserDef.Add(this.ConvertToReportDataItem(definedItem));
                    }
                    else if (definedItem.Position == (int)ReportPosition.Footer)
                    {
                        Context.ReportHelper.Instance.TableFooter_UserDef.Add(this.ConvertToReportDataItem(definedItem));
                    }
                    // Runs for every item, after the header or footer list has been given its
                    // copy.
                    this.InsertReportUserDef(definedItem);//在表头表尾设置各个列的值...
                }
            }
        }

        protected override IList<CarriedItemInfo> HandleTable_UserDef(IList<CarriedItemInfo> userDefs)
        {
            // Other item keys keep their ShowedValue. If no filter has ID Inventory, inventory
            // stays the freshly constructed DTO, so the loop below still runs against that DTO's
            // default property values.
            string id = "";
            InventoryDTO inventory = new InventoryDTO();
            foreach (FilterControl filter in this.ReportControl.FilterControls)
            {
                if (filter.ID == "Inventory")
                {
                    // The Session key joins report name, solution ID, filter ID and "_ShowValue",
                    // so report R with solution ID 7 reads "R7Inventory_ShowValue". If nothing is
                    // stored, id stays empty, the lookup returns null and every item keeps its
                    // ShowedValue.
                    if (Session[this.Context.ReportName + this.Context.ReportSolution.ID.ToString() + filter.ID + "_ShowValue"] != null)
                    {
                        id = ((Ufida.T.EAP.Domains.DTO)Session[this.Context.ReportName + this.Context.ReportSolution.ID.ToString() + filter.ID + "_ShowValue"]).ID.ToString();
                        // An empty ID on the stored DTO falls back to the filter's SelectValue.
                        if (string.IsNullOrEmpty(id))
                        {
                            id = filter.SelectValue;
                        }
                    }
                    // When there are several Inventory filters, each one overwrites inventory, so
                    // the last one wins.
                    inventory = GetInventoryDTOByCode(id);
                }
            }
            if (inventory != null)
            {
                foreach (CarriedItemInfo ciInfo in userDefs)
                {
                    if (ciInfo.ItemKey == "Specification")
                    {
                        // A null property becomes an empty string instead of leaving an earlier
                        // shown value in place.
                        if (inventory.Specification != null)
                        {
                            ciInfo.ShowedValue = inventory.Specification;
                        }
                        else
                        {
                            ciInfo.ShowedValue = "";
                        }
                    }
                    if (ciInfo.ItemKey == "InventoryCode")
                    {
                        if (inventory.Code != null)
                        {
                            ciInfo.ShowedValue = inventory.Code;
                        }
                        else
                        {
                            ciInfo.ShowedValue = "";
                        }
                    }
                    if (ciInfo.ItemKey == "BaseUnit")
                    {
                        if (inventory.Unit != null)
                        {
                            // Only the unit's Name is shown.
                            ciInfo.ShowedValue = inventory.Unit.Name;
                        }
                        else
                        {
                            ciInfo.ShowedValue = "";
                        }
                    }
                }
            }
            return userDefs;
        }

        //根据存货编码查存货DTO
        private InventoryDTO GetInventoryDTOByCode(String id)
        {
            // Only the exact empty string skips the query and returns null. A null id passes this
            // check and is queried as an empty value through the ?? below.
            if (id != "")
            {
                IInventoryService service = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IInventoryService)) as IInventoryService;
                // Single quotes are doubled so the ID stays one quoted literal: an ID of a'b is
                // sent as 'a''b'. The condition compares InventoryDTO.id.
                IList list = service.FindList("InventoryDTO.id = '" + (id ?? "").Replace("'", "''") + "'");
                if (list.Count > 0)
                {
                    // Only the first match is used. An empty result falls through to null.
                    return list[0] as InventoryDTO;
                }
            }
            return null;

        }

        /// <summary>
        /// 启用选择性输出 [自定义报表]
        /// </summary>
        protected override bool ReportSolutionChange
        {
            get
            {
                // Always reports true; the getter reads no state.
                return true;
            }
        }
        /// <summary>
        /// 添加代理
        /// </summary>
        protected override void AddDelegateMethodToReportHelper()
        {
            // Every call adds one more subscription, so the handler runs once for each call made.
            Context.ReportHelper.Instance.onChangeColumnInfoBeforeModelBuilded += new ChangeColumnInfoBeforeModelBuilded(Instance_onChangeColumnInfoBeforeModelBuilded);
        }
        /// <summary>
        /// Visits only the top-level columns and matches FieldName VoucherCode case-insensitively;
        /// child columns are not searched here.
        /// </summary>
        void Instance_onChangeColumnInfoBeforeModelBuilded(IList<ReportTableColumnInfo> tcis)
        {
            foreach (ReportTableColumnInfo clInfo in tcis)
            {
                if ("VoucherCode".Equals(clInfo.FieldName, StringComparison.CurrentCultureIgnoreCase))
                {
                    IsCheckLinkUrl = true;
                    // The expression is true for rows whose VoucherTypeCode is "SYS0911" or whose
                    // VoucherCode is empty. It works together with the IsCheckLinkUrl flag set
                    // just above.
                    clInfo.LinkUrlIifExpression = "Fields!VoucherTypeCode.Value=\"SYS0911\" or Fields!VoucherCode.Value=\"\"";//动态链接会验证url
                    // For a row with VoucherTypeCode X and IDRDRecord 42, the expression gives
                    // Edit.aspx?SourceType=FromReport&VoucherTypeCode=X&ID=42.
                    clInfo.Linkurl = "=\"Edit.aspx?SourceType=FromReport&VoucherTypeCode=\" & System.Convert.ToString(Fields!VoucherTypeCode.Value)" +
        "&\"&ID=\" & System.Convert.ToString(Fields!IDRDRecord.Value)";
                }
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
                // Every style first makes all fifteen columns visible and then hides a subset, so
                // the result does not depend on the style chosen before. This style ends with the
                // six quantity columns visible.
                IList<string> visibleList = new List<string>();
                IList<string> totalsumList = new List<string>();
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
                // Removing the six quantity names leaves the nine price and amount columns, which
                // the next call hides.
                visibleList.Remove("ArrivalBaseQuantity");
                visibleList.Remove("ArrivalSubQuantity");
                visibleList.Remove("DispatchBaseQuantity");
                visibleList.Remove("DispatchSubQuantity");
                visibleList.Remove("BaseQuantity");
                visibleList.Remove("SubQuantity");
                Context.ReportService.SetTableColsVisibleToUser(this.Context.ReportName, this.Context.UserID, visibleList, false);//设置报表指定列的可见性
                // Totals are switched on for six columns and then off for the two amounts. Arrival
                // and dispatch base and sub quantities stay summed, and the unprefixed
                // BaseQuantity, SubQuantity and Amount are not touched.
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
                // Any Action other than the four styles falls through without changing columns or
                // this flag.
                base.ReportSolutionChange = true;//启用选择性输出
            }
            //金额单位实例化模型
            else if (args.Action == "AmountStyle")
            {
                // After all fifteen are shown, every column except ArrivalAmount, DispatchAmount
                // and Amount is hidden.
                IList<string> visibleList = new List<string>();
                IList<string> totalsumList = new List<string>();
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
                // Net result of the two totals calls: only ArrivalAmount and DispatchAmount keep
                // totals.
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
                // The list is cleared and refilled with the six price columns only, so quantities
                // and amounts stay visible.
                visibleList.Clear();
                visibleList.Add("ArrivalPrice");
                visibleList.Add("ArrivalSubPrice");
                visibleList.Add("DispatchPrice");
                visibleList.Add("DispatchSubPrice");
                visibleList.Add("Price");
                visibleList.Add("SubPrice");
                Context.ReportService.SetTableColsVisibleToUser(this.Context.ReportName, this.Context.UserID, visibleList, false);//设置报表指定列的可见性
                totalsumList.Add("ArrivalBaseQuantity");
                totalsumList.Add("ArrivalSubQuantity");
                totalsumList.Add("ArrivalAmount");
                totalsumList.Add("DispatchBaseQuantity");
                totalsumList.Add("DispatchSubQuantity");
                totalsumList.Add("DispatchAmount");
                // Nothing is switched off afterwards, so all six arrival and dispatch quantity and
                // amount columns are summed.
                Context.ReportService.SetTableColsTotalSumToUser(this.Context.ReportName, this.Context.UserID, totalsumList, true);//设置报表指定列的合计
                base.ReportSolutionChange = true;//启用选择性输出
            }
            else if (args.Action == "QuantityPriceAmountStyle")
            {
                // All fifteen columns stay visible because no hide call is made in this style.
                IList<string> visibleList = new List<string>();
                IList<string> totalsumList = new List<string>();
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
                totalsumList.Add("ArrivalBaseQuantity");
                totalsumList.Add("ArrivalSubQuantity");
                totalsumList.Add("ArrivalAmount");
                totalsumList.Add("DispatchBaseQuantity");
                totalsumList.Add("DispatchSubQuantity");
                totalsumList.Add("DispatchAmount");
                // This style also sums the unprefixed BaseQuantity, SubQuantity and Amount
                // columns, for nine totals in all.
                totalsumList.Add("BaseQuantity");
                totalsumList.Add("SubQuantity");
                totalsumList.Add("Amount");
                Context.ReportService.SetTableColsTotalSumToUser(this.Context.ReportName, this.Context.UserID, totalsumList, true);//设置报表指定列的合计
                base.ReportSolutionChange = true;//启用选择性输出
            }
        }

        public override void Render()
        {

            GroupColumnInfoCollection groupColumnInfoCollection = TReportControler.GetGroupColumnInfoCollectionFromReportSolution(Context.ReportSolution);
            // A null collection, or any group count other than one, leaves the parameters at their
            // defined defaults.
            if (groupColumnInfoCollection != null && (groupColumnInfoCollection.GroupColumnInfos.Count == 1))
            {
                // Exact, case-sensitive comparison with "SaleOrder.code".
                if (groupColumnInfoCollection.GroupColumnInfos[0].FieldName == "SaleOrder.code")
                {
                    int i = Context.ReportHelper.ReportParameters.Count;
                    // With fewer than two parameters there is no second-to-last slot, so nothing
                    // is set.
                    if (i > 1)
                    {

                        // This sets the second-to-last report parameter, which after
                        // AddAndSetReportParameterDefine is "groupByOnlyOrderCode", just before
                        // "reporttype"; adding parameters changes which one is hit.
                        Context.ReportHelper.ReportParameters[i - 2].DefaultValue = 1;
                    }
                }
            }
            // Runs after the default has been changed, so rendering sees 1 instead of the 0
            // defined for groupByOnlyOrderCode.
            base.Render();
        }

        protected override void AddAndSetReportParameterDefine()
        {
            // Base parameters come first, then groupByOnlyOrderCode with default 0, and reporttype
            // last. Render's index arithmetic relies on this order.
            base.AddAndSetReportParameterDefine();
            Context.ReportHelper.AddParameterDefinition("groupByOnlyOrderCode", 0, TDataType.integer_type);
            // Takes the helper's current ReportType as its value.
            Context.ReportHelper.AddParameterDefinition("reporttype", Context.ReportHelper.ReportType, TDataType.integer_type);
        }

        /// <summary>
        /// 初始化界面
        /// </summary>
        public override void InitPage()
        {
            base.InitPage();//初始化当前界面信息
            // Assigned after base.InitPage, so this is the value left in place once the base
            // initialisation has run.
            Context.ReportHelper.IsSort = false;//不使用SCM反思方法对SORTBY进行重构
        }
        /// <summary>
        /// 钻取操作
        /// </summary>
        /// <param name="url"></param>
        /// <param name="code"></param>
        /// <param name="title"></param>
        /// <returns></returns>
        public override string[] SetBeforeAssociateSpecialInfo(Ufida.T.BAP.Web.Util.UrlInfo url, string code, string title)
        {
            //调用库存查询实现检查检查
            if ("AA6050".Equals(code))
            {
                // For code AA6050, the URL, code and title pass through unchanged as a
                // three-element array. Every other code gets the array that ST_ReportUrlHelper
                // builds from the URL alone.
                string[] destination = new string[3];
                destination[0] = url.ToString();
                destination[1] = code;
                destination[2] = title;
                return destination;
            }
            return ST_ReportUrlHelper.TransferReportUrlToVoucherUrl(url);
        }
    }
}
