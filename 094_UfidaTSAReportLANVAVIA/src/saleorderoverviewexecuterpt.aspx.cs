/*
 * Builds a sale order overview execution report that tracks orders through delivery, stock out,
 * collection, invoicing and manufacture. GetControlCols turns account options and the state items
 * of the current search plan into column entries. InitColumn uses those entries to mark carried
 * items as system items and to set column visibility in the report solution. Before the report
 * model is built, a column callback rewrites the unsettled-amount expressions. The rewrite depends
 * on whether stock accounting applies and whether grouping is by sale order code alone.
 * HandleTable_UserDef fills user-defined carried items with formatted totals from the report
 * service.
 */
using Ufida.T.BAP.Web.Report;
using System;
using Ufida.T.EAP.ReportModel;
using Ufida.T.BAP.Base.Report;
using Ufida.T.EAP.Query;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.ReportModel.LANVAVIA;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.EAP.Aop;
using System.Web;
using AjaxPro;
using Ufida.T.StdWeb.Query;
using System.Collections.Generic;
using Ufida.T.SA.Report.DTO.SaleUserExTemp;
using Ufida.T.SA.Report.Interface;
using Ufida.T.SM.AccountInfo.DTO;
using System.Data;
using System.Text;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SA.DTO.Sale.Report;
using Ufida.T.SA.Report.LANVAVIA;
using Ufida.T.SA.Report.DTO.SaleOrderExecuteRpt;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.Report.Model;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.SA.Report.DTO.SaleOrderOverviewExecuteRpt;
using Ufida.T.SA.DTO;
using Ufida.T.EAP.Report.DTO.ReportDefine;

namespace Ufida.T.SA.Report.LANVAVIA
{
    internal class SaleOrderOverViewExecuteRpt : ReportBasic
    {
        public override void PreLoad()
        {
            // Turns off the help link before the base preload runs.
            this.HasHelpLink = false;
            base.PreLoad();
        }
        public override void Render()
        {
            base.Render();
        }

        public override FilterContext GetFilterContext()
        {
            // No filter context is supplied for this report.
            return null;
        }

        protected override void AddJsFile2View()
        {
            base.AddJsFile2View();
            // The report-specific script is added after the base scripts.
            base.AddJsFile("SA/Js/ReportJs/SaleOrderOverViewExecuteRpt.js");
        }

        protected override void AddAndSetReportParameterDefine()
        {
            GroupColumnInfoCollection groupcols = TReportControler.GetGroupColumnInfoCollectionFromReportSolution(base.Context.ReportSolution);
            // groupByOnlyOrderCode is added before reporttype with default 0, which puts it at
            // Count - 2 for the update below.
            base.Context.ReportHelper.AddParameterDefinition("groupByOnlyOrderCode", 0, TDataType.System_Int32);
            base.Context.ReportHelper.AddParameterDefinition("reporttype", base.Context.ReportHelper.ReportType, TDataType.System_Int32);
            ReportParameter rParam = new ReportParameter();
            // Only a single group column that is SaleOrder.code turns the default to 1; a null
            // collection or any other count leaves it at 0. Example: with four parameters, the
            // entry at index 2 is updated.
            if (groupcols != null && groupcols.GroupColumnInfos.Count == 1)
            {
                if (groupcols.GroupColumnInfos[0].FieldName == "SaleOrder.code")
                {
                    int paraIndex = base.Context.ReportHelper.ReportParameters.Count;
                    if (paraIndex > 1)
                    {
                        // When the saved solution groups by SaleOrder.code alone, this sets
                        // DefaultValue to 1 on groupByOnlyOrderCode, which sits just before
                        // reporttype in ReportParameters at this point.
                        base.Context.ReportHelper.ReportParameters[paraIndex - 2].DefaultValue = 1;
                    }
                }
            }
            else
            {
                rParam = new ReportParameter("groupByOnlyOrderCode", "0");
            }

        }

        protected override void AddDelegateMethodToReportHelper()
        {
            // Hooks the column callback so the amount expressions are rewritten before the report
            // model is built from the column infos.
            base.Context.ReportHelper.Instance.onChangeColumnInfoBeforeModelBuilded += new ChangeColumnInfoBeforeModelBuilded(Instance_onChangeColumnInfoBeforeModelBuilded);
        }

        /// <summary>
        /// Rewrites the detail and footer expressions of the origSettleAmount and
        /// saleOrderNoSettleAmount columns, matched case-insensitively, and walks nested child
        /// columns by recursion. The SA/SAAccount option value "0" selects the delivery-based
        /// formulas; any other value selects invoice-based ones. When the plan groups by
        /// SaleOrder.code and nothing else, each formula also subtracts the not-cancelled amount.
        /// </summary>
        private void Instance_onChangeColumnInfoBeforeModelBuilded(IList<ReportTableColumnInfo> tcis)
        {
            bool isStock = false;//是否启用库存
            IAccountOptionService accOptionService = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            AccInformationDTO incountInformation = accOptionService.GetAccountInfo("SA", "SAAccount");
            ISearchService searchService = ServiceFactory.getService(typeof(ISearchService)) as ISearchService;
            // Grouping is read from the user's current grouped-entity plan for the overview
            // report, not from the report solution.
            SearchPlanInfo planInfo = searchService.GetCurrentSearchPlan("SA_SaleOrderOverViewExecuteRpt", SearchStyle.GroupedEntity, base.Context.UserID);
            if (incountInformation.Value == "0")//库存
            {
                isStock = true;
            }
            int groupCount = 0;
            bool isOnlyCode = false;
            // Counting stops once it passes 1, so groupCount ends as 0, 1 or 2; only the value 1
            // matters below.
            foreach (GroupItemInfo info in planInfo.GroupItemInfos)
            {
                if (info.IsGroup)
                {
                    groupCount++;
                }
                if (groupCount > 1)
                {
                    break;
                }
            }
            // isOnlyCode only says that SaleOrder.code is grouped; together with groupCount == 1
            // it means the code is the sole group. Example: grouping by order code and customer
            // gives groupCount 2, so the subtraction is left out.
            if (planInfo.GroupItemInfos.FindByFieldName("SaleOrder.code") != null && planInfo.GroupItemInfos.FindByFieldName("SaleOrder.code").IsGroup)
            {
                isOnlyCode = true;
            }
            foreach (ReportTableColumnInfo info in tcis)
            {
                if ("origSettleAmount".Equals(info.FieldName, StringComparison.CurrentCultureIgnoreCase))
                {
                    if (isOnlyCode && groupCount == 1) //销售订单号分组时
                    {
                        if (isStock)
                        {
                            // Delivery-based: saleDeliveryOrigTaxAmount minus
                            // saleOrderNoSettleOrigAmount, plus noSaleDeliveryQuantity times
                            // origTaxPrice rounded to 2 places, minus noCancelOrigAmount. The
                            // footer sums the same expression.
                            info.OutputValue = @"=cdec(Fields!saleDeliveryOrigTaxAmount.Value)-cdec(Fields!saleOrderNoSettleOrigAmount.Value)+Round(cdec(Fields!noSaleDeliveryQuantity.Value)*cdec(Fields!origTaxPrice.Value),2)-cdec(Fields!noCancelOrigAmount.Value)";
                            info.FootOutputValue = @"=sum(cdec(Fields!saleDeliveryOrigTaxAmount.Value)-cdec(Fields!saleOrderNoSettleOrigAmount.Value)+Round(cdec(Fields!noSaleDeliveryQuantity.Value)*cdec(Fields!origTaxPrice.Value),2)-cdec(Fields!noCancelOrigAmount.Value))";
                        }
                        else
                        {
                            // Invoice-based: adds noSaleInvoiceOrigTaxAmount instead of a
                            // quantity-times-price term, so no rounding is applied.
                            info.OutputValue = "=cdec(Fields!saleInvoiceOrigTaxAmount.Value)-cdec(Fields!saleOrderNoSettleOrigAmount.Value)+cdec(Fields!noSaleInvoiceOrigTaxAmount.value)-cdec(Fields!noCancelOrigAmount.Value)";
                            info.FootOutputValue = "=sum(cdec(Fields!saleInvoiceOrigTaxAmount.Value)-cdec(Fields!saleOrderNoSettleOrigAmount.Value)+cdec(Fields!noSaleInvoiceOrigTaxAmount.value)-cdec(Fields!noCancelOrigAmount.Value))";
                        }
                    }
                    else
                    {
                        // These are the same formulas without the noCancelOrigAmount term, used
                        // for any grouping other than order code alone.
                        if (isStock)
                        {
                            info.OutputValue = @"=cdec(Fields!saleDeliveryOrigTaxAmount.Value)-cdec(Fields!saleOrderNoSettleOrigAmount.Value)+Round(cdec(Fields!noSaleDeliveryQuantity.Value)*cdec(Fields!origTaxPrice.Value),2)";
                            info.FootOutputValue = @"=sum(cdec(Fields!saleDeliveryOrigTaxAmount.Value)-cdec(Fields!saleOrderNoSettleOrigAmount.Value)+Round(cdec(Fields!noSaleDeliveryQuantity.Value)*cdec(Fields!origTaxPrice.Value),2))";
                        }
                        else
                        {
                            info.OutputValue = "=cdec(Fields!saleInvoiceOrigTaxAmount.Value)-cdec(Fields!saleOrderNoSettleOrigAmount.Value)+cdec(Fields!noSaleInvoiceOrigTaxAmount.value)";
                            info.FootOutputValue = "=sum(cdec(Fields!saleInvoiceOrigTaxAmount.Value)-cdec(Fields!saleOrderNoSettleOrigAmount.Value)+cdec(Fields!noSaleInvoiceOrigTaxAmount.value))";
                        }
                    }
                }
                // The local-currency column repeats the same four cases with
                // saleDeliveryTaxAmount, settleAmount, TaxPrice and the invoice tax amounts in
                // place of the original-currency fields.
                if ("saleOrderNoSettleAmount".Equals(info.FieldName, StringComparison.CurrentCultureIgnoreCase))
                {
                    if (isOnlyCode && groupCount == 1)
                    {
                        if (isStock)
                        {
                            info.OutputValue = @"=cdec(Fields!saleDeliveryTaxAmount.Value)-cdec(Fields!settleAmount.Value)+Round(cdec(Fields!noSaleDeliveryQuantity.Value)*cdec(Fields!TaxPrice.Value),2)-cdec(Fields!noCancelAmount.Value)";
                            info.FootOutputValue = @"=sum(cdec(Fields!saleDeliveryTaxAmount.Value)-cdec(Fields!settleAmount.Value)+Round(cdec(Fields!noSaleDeliveryQuantity.Value)*cdec(Fields!TaxPrice.Value),2)-cdec(Fields!noCancelAmount.Value))";
                        }
                        else
                        {
                            info.OutputValue = "=cdec(Fields!saleInvoiceTaxAmount.Value)-cdec(Fields!settleAmount.Value)+cdec(Fields!noSaleInvoiceTaxAmount.value)-cdec(Fields!noCancelAmount.Value)";
                            info.FootOutputValue = "=sum(cdec(Fields!saleInvoiceTaxAmount.Value)-cdec(Fields!settleAmount.Value)+cdec(Fields!noSaleInvoiceTaxAmount.value)-cdec(Fields!noCancelAmount.Value))";
                        }
                    }
                    else
                    {
                        if (isStock)
                        {
                            info.OutputValue = @"=cdec(Fields!saleDeliveryTaxAmount.Value)-cdec(Fields!settleAmount.Value)+Round(cdec(Fields!noSaleDeliveryQuantity.Value)*cdec(Fields!TaxPrice.Value),2)";
                            info.FootOutputValue = @"=sum(cdec(Fields!saleDeliveryTaxAmount.Value)-cdec(Fields!settleAmount.Value)+Round(cdec(Fields!noSaleDeliveryQuantity.Value)*cdec(Fields!TaxPrice.Value),2))";
                        }
                        else
                        {
                            info.OutputValue = "=cdec(Fields!saleInvoiceTaxAmount.Value)-cdec(Fields!settleAmount.Value)+cdec(Fields!noSaleInvoiceTaxAmount.value)";
                            info.FootOutputValue = "=sum(cdec(Fields!saleInvoiceTaxAmount.Value)-cdec(Fields!settleAmount.Value)+cdec(Fields!noSaleInvoiceTaxAmount.value))";
                        }
                    }
                }
                // Child columns get the same rewrite, so matching fields under a grouped header
                // are also handled.
                if (info.Childs.Count > 0)
                {
                    Instance_onChangeColumnInfoBeforeModelBuilded(info.Childs);
                }
            }
        }

        /// <summary>
        /// 初始化栏目不需要再走列配置
        /// </summary>
        public override void InitColumn()
        {
            IList<string> haveChanged = new List<string>();

            // Entries are read as name and flag split on comma, semicolon or colon; every entry
            // must contain a separator, since part 1 is read directly.
            haveChanged = GetControlCols();
            #region 显示控制项
            IReportCarriedItem reportCarriedItemService = ServiceFactory.getService(typeof(IReportCarriedItem)) as IReportCarriedItem;
            string[] needChanged;
            foreach (var item in haveChanged)
            {
                needChanged = item.Split(',', ';', ':');
                // A flag of "0" marks the carried item as a system item and any other flag clears
                // that mark; entries with an empty name are skipped.
                if (needChanged[1] == "0")//不能显示
                {
                    if (!string.IsNullOrEmpty(needChanged[0]))
                        reportCarriedItemService.SetDefinedCarriedItemIsSystem(this.Context.ReportName, needChanged[0], true);
                }
                else
                {
                    if (!string.IsNullOrEmpty(needChanged[0]))
                        reportCarriedItemService.SetDefinedCarriedItemIsSystem(this.Context.ReportName, needChanged[0], false);
                    //设置自定义的字段是否为系统类型
                }
            }
            #endregion
            // The same entries are turned into a column-to-display map and applied to the current
            // report solution by its ID; an empty map skips the call.
            Dictionary<string, bool> columnDisplayDic = SAAuthHelper.GetColumnDisplayDic(haveChanged);
            if (columnDisplayDic.Count > 0)
                base.Context.ReportService.SetCanDisplayForTableCol(this.Context.ReportSolution.ID.ToString(), columnDisplayDic);
            ReportSolutionChange = true;
        }

        /// <summary>
        /// 根据所启用的功能的情况来设定列是否可以显示 只控制加载的时候，后面用户还可以设置显示
        /// 添加}需要先判断是否启用相关的控件，然后再判断是否被选中
        /// </summary>
        /// <returns></returns>
        public IList<string> GetControlCols()
        {

            // Each state item missing from the search plan counts as selected, and so does a
            // BeginValue of "1". Example: with no SaleOutState item and sales workflow off, cols2
            // is passed true and true; with sales workflow on, its second flag is false.
            IList<string> haveChanged = new List<string>();
            bool isInvoiceAccount = SAAuthHelper.IsInvoiceAccount();//是否启用销售发票
            bool isSaleWFControl = SAAuthHelper.IsSAWorkFlow();//是否启用销售工作流
            bool isMultiCurrency = SAAuthHelper.IsMultiCurrency();//是否启用多币种
            bool isUsed = SAAuthHelper.HaveUsedMultiUnit(); //是否启用多计量单位

            #region 控制相关
            bool isMfg = false;
            IAccountOptionService accOptionService = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            AccInformationDTO acountinfomation = accOptionService.GetAccountInfo("SM", "Manufacture");
            // Manufacture counts as enabled only when the SM/Manufacture option is exactly "1".
            if (acountinfomation.Value == "1")//启用生产制造
            {
                isMfg = true;
            }
            AccInformationDTO acountinfomation2 = accOptionService.GetAccountInfo("SM", "Distribution");
            bool saleDeliveryState = base.Context.SearchPlanInfo.SearchPlanItems["SaleDeliveryState"] == null || base.Context.SearchPlanInfo.SearchPlanItems["SaleDeliveryState"].BeginValue == "1";//判断点击的是已审核还是未审核
            bool saleOutState = base.Context.SearchPlanInfo.SearchPlanItems["SaleOutState"] == null || base.Context.SearchPlanInfo.SearchPlanItems["SaleOutState"].BeginValue == "1";
            bool gatheringState = base.Context.SearchPlanInfo.SearchPlanItems["GatheringState"] == null || base.Context.SearchPlanInfo.SearchPlanItems["GatheringState"].BeginValue == "1";
            bool saleinvoiceState = base.Context.SearchPlanInfo.SearchPlanItems["SaleInvoiceState"] == null || base.Context.SearchPlanInfo.SearchPlanItems["SaleInvoiceState"].BeginValue == "1";
            bool manufactureState = base.Context.SearchPlanInfo.SearchPlanItems["manufactureState"] == null || base.Context.SearchPlanInfo.SearchPlanItems["manufactureState"].BeginValue == "1";

            string cols = "SaleQuantity;SaleReturnQuantity;SaleFactQuantity;saleDeliveryOrigTaxAmount";
            SAAuthHelper.JoinAndFlags(ref haveChanged, cols, new bool[] { saleDeliveryState });

            string cols2 = "rDRecordQuantity;rDRecordReturnQuantity;realRDRecordQuantity;";
            SAAuthHelper.JoinAndFlags(ref haveChanged, cols2, new bool[] { saleOutState, !isSaleWFControl });

            string cols3 = "origSettleAmount;saleOrderNoSettleOrigAmount";
            SAAuthHelper.JoinAndFlags(ref haveChanged, cols3, new bool[] { gatheringState });

            string cols4 = "SaleInvoiceQuantity;saleInvoiceOrigTaxAmount";
            SAAuthHelper.JoinAndFlags(ref haveChanged, cols4, new bool[] { saleinvoiceState });

            string cols5 = "manufactureQuantity;";
            // The manufacture quantity needs both the manufactureState search item and the
            // manufacture option.
            SAAuthHelper.JoinAndFlags(ref haveChanged, cols5, new bool[] { manufactureState, isMfg });
            #endregion
            return haveChanged;
        }

        protected override IList<CarriedItemInfo> HandleTable_UserDef(IList<CarriedItemInfo> userDefs)
        {
            // Formats the first row of the report service's totals table and copies each value
            // into the user-defined carried item with the same key.
            ISaleOrderOverViewExecuteRpt reportService = ServiceFactory.getService(typeof(ISaleOrderOverViewExecuteRpt)) as ISaleOrderOverViewExecuteRpt;
            DataTable dt = reportService.FindTotalValue(base.Context.ReportName, base.Context.UserID);
            IAccountOptionService accOptionService = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            AccInformationDTO quantityPrecision = accOptionService.GetAccountInfo("UA", "QuantityPrecision");
            // The quantity format has one zero per decimal place: precision 3 gives "0.000" and
            // precision 0 gives "0". The option value must parse as an integer.
            int precisionValue = int.Parse(quantityPrecision.Value);
            StringBuilder sb = new StringBuilder("0");
            for (int i = 1; i <= precisionValue; i++)
            {
                if (i == 1)
                    sb.Append(".0");
                else
                    sb.Append("0");
            }
            #region 处理自定义项数据
            Dictionary<string, string> totalValue = new Dictionary<string, string>();
            if (dt.Rows.Count > 0)
            {
                foreach (DataColumn totalCol in dt.Rows[0].Table.Columns)
                {
                    // Column names containing "quantity" in any case use the quantity format, and
                    // all other totals use two decimals. Each cell is cast to decimal, so it must
                    // hold a decimal value.
                    if (totalCol.ColumnName.ToLower().Contains("quantity"))
                    {
                        totalValue[totalCol.ColumnName] = ((decimal)dt.Rows[0][totalCol]).ToString(sb.ToString());
                    }
                    else
                    {
                        totalValue[totalCol.ColumnName] = ((decimal)dt.Rows[0][totalCol]).ToString("0.00");
                    }
                }
                foreach (CarriedItemInfo info in userDefs)
                {
                    // Every item key must be a column of the totals table, since the dictionary
                    // indexer is used without a check. With no total rows, the items are returned
                    // untouched.
                    if (!string.IsNullOrEmpty(totalValue[info.ItemKey]))
                    {
                        info.ShowedValue = totalValue[info.ItemKey];
                    }
                }
            }
            #endregion
            return userDefs;

        }
    }
}
