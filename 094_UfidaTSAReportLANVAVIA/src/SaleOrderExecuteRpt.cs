/*
 * Configures a sales order execution report on top of a simple-search report base, covering its
 * parameters, column formulas, visible columns, search reset and drill-through links. Setup hooks
 * run in order: parameters are defined, then a callback is registered that rewrites two
 * amount-column formulas just before the report model is built. The formulas depend on the
 * account's pricing option and on whether the saved search plan groups by order code alone. Column
 * visibility comes from search-plan states and account feature switches through GetControlCols and
 * InitColumn. BeforeAssociate redirects links on delivery or outbound codes to other voucher pages
 * when the source voucher predates the system open date.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.ReportModel;
using Ufida.T.BAP.Base.Report;
using Ufida.T.EAP.ReportModel.ReportModelDesign;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.SM.AccountInfo.DTO;
using System.Data;
using Ufida.T.EAP.LANVAVIA;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.EAP.DataStruct;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.Web;
using Ufida.T.BAP.Web.Report;
using Ufida.T.SA.Report.Interface;
using Ufida.T.BAP.Web.Util;
using Ufida.T.LANVAVIA.Util;
using UrlInfo = Ufida.T.BAP.Web.Util.UrlInfo;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.SA.Interface;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.EAP.SearchControl;
using Ufida.T.LANVAVIA;
namespace Ufida.T.SA.Report.LANVAVIA
{
    /// <summary>
    /// 销售订单执行情况表
    /// </summary>
    class SaleOrderExecuteRpt : SAReportWithSimpleSearchBase, IBeforeAssociate
    {
        /// <summary>
        /// Returns null, so this report supplies no filter context of its own through this
        /// override.
        /// </summary>
        public override FilterContext GetFilterContext()
        {
            return null;
        }

        /// <summary>
        /// Adds two parameters and raises the first one's default to 1 when the report solution
        /// groups by exactly one column and that column is the order code.
        /// </summary>
        protected override void AddAndSetReportParameterDefine()
        {
            //增加参数
            GroupColumnInfoCollection collection = TReportControler.GetGroupColumnInfoCollectionFromReportSolution(Context.ReportSolution);
            // Defaults to 0 and stays 0 unless the single-group check below finds grouping on
            // SaleOrder.code.
            Context.ReportHelper.AddParameterDefinition("groupByOnlyOrderCode", 0, TDataType.INT);
            // Passes the helper's current report type through as a report parameter.
            Context.ReportHelper.AddParameterDefinition("reporttype", Context.ReportHelper.ReportType, TDataType.INT);
            ReportParameter p = new ReportParameter();
            // A null collection or any group count other than one leaves groupByOnlyOrderCode at
            // its default of 0.
            if (null != collection && collection.GroupColumnInfos.Count == 1)
            {
                if (collection.GroupColumnInfos[0].FieldName == "SaleOrder.code")
                {
                    // Index Count - 2 assumes the two definitions above were appended last, so it
                    // targets groupByOnlyOrderCode rather than reporttype; with only one parameter
                    // the guard skips the assignment.
                    int i = Context.ReportHelper.ReportParameters.Count;
                    if (i > 1)
                        Context.ReportHelper.ReportParameters[i - 2].DefaultValue = 1;
                }
            }
            else
                new ReportParameter("groupByOnlyOrderCode", "0");
        }

        /// <summary>
        /// Subscribes the formula rewriter so it runs each time column info is finalised, before
        /// the model is built.
        /// </summary>
        protected override void AddDelegateMethodToReportHelper()
        {
            Context.ReportHelper.Instance.onChangeColumnInfoBeforeModelBuilded += Instance_onChangeColumnInfoBeforeModelBuilded;
        }

        /// <summary>
        /// Replaces OutputValue and FootOutputValue on the origSettleAmount and
        /// saleOrderNoSettleAmount columns, recursing into child columns. Each column's expression
        /// is chosen from two settings, the pricing option and whether the search plan groups only
        /// by order code, giving four variants per column.
        /// </summary>
        private void Instance_onChangeColumnInfoBeforeModelBuilded(IList<ReportTableColumnInfo> tcis)
        {
            //账表设置，销售发货单费用问题
            bool isFactNumByNoTax = false;          //是否按未税计算实际出库完成金额 //
            // The SA account option read here decides whether actual amounts are taken from
            // delivery or invoice fields.
            IAccountOptionService service = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            AccInformationDTO Curr = service.GetAccountInfo("SA", "SAAccount");
            //添加查询方案
            ISearchService searchService = ServiceFactory.getService(typeof(ISearchService)) as ISearchService;
            // Reads the current user's saved plan for this report, whose group items drive the
            // branch choice below.
            SearchPlanInfo plan = searchService.GetCurrentSearchPlan("SA_SaleOrderExecuteRpt", SearchStyle.SingleTable, Context.UserID);
            //账套取价=0
            if (Curr.Value == "0")
                isFactNumByNoTax = true;

            //判断是否分组字段是订单号
            int ColCount = 0;
            // Set only when SaleOrder.code exists in the plan and is marked as a group field.
            bool Isgroupbyorder = false;
            // Counts group fields but stops once a second one is seen, so ColCount ends as 0, 1 or
            // 2. For example, grouping by order code and customer gives 2, which selects the
            // retained formulas below.
            foreach (GroupItemInfo var in plan.GroupItemInfos)
            {
                if (var.IsGroup) ColCount++;
                if (ColCount > 1)
                    break;
            }
            // FindByFieldName is called twice, and the first call's null check guards the IsGroup
            // read in the second.
            if (null != plan.GroupItemInfos.FindByFieldName("SaleOrder.code"))
                if (plan.GroupItemInfos.FindByFieldName("SaleOrder.code").IsGroup)
                    Isgroupbyorder = true;

            foreach (ReportTableColumnInfo var in tcis)
            {
                // Field names are matched ignoring case, so any casing of origSettleAmount in the
                // column info is rewritten.
                if ("origSettleAmount".Equals(var.FieldName, StringComparison.CurrentCultureIgnoreCase))
                {
                    // Both conditions are needed. Order code must be the only group field, because
                    // grouping by another single field leaves Isgroupbyorder false.
                    if (Isgroupbyorder && ColCount == 1)
                    {
                        //分组数为1，为订单编号，实际金额按明细行取
                        if (isFactNumByNoTax)
                        {
                            // The delivery-based variant also subtracts noCancelOrigAmount. The
                            // footer repeats the same row expression wrapped in sum.
                            var.OutputValue = "=cdec(Fields!saleDeliveryOrigTaxAmount.Value)-cdec(Fields!saleOrderNoSettleOrigAmount.Value)+cdec(Fields!noSaleDeliveryOrigTaxAmount.Value)-cdec(Fields!noCancelOrigAmount.Value)";
                            var.FootOutputValue = "=sum(cdec(Fields!saleDeliveryOrigTaxAmount.Value)-cdec(Fields!saleOrderNoSettleOrigAmount.Value)+cdec(Fields!noSaleDeliveryOrigTaxAmount.Value)-cdec(Fields!noCancelOrigAmount.Value))";
                        }
                        else
                        {
                            // The invoice-based variant uses the same structure with invoice
                            // amounts in place of delivery amounts.
                            var.OutputValue = "=cdec(Fields!saleInvoiceOrigTaxAmount.Value)-cdec(Fields!saleOrderNoSettleOrigAmount.Value)+cdec(Fields!noSaleInvoiceOrigTaxAmount.value)-cdec(Fields!noCancelOrigAmount.Value)";
                            var.FootOutputValue = "=sum(cdec(Fields!saleInvoiceOrigTaxAmount.Value)-cdec(Fields!saleOrderNoSettleOrigAmount.Value)+cdec(Fields!noSaleInvoiceOrigTaxAmount.value)-cdec(Fields!noCancelOrigAmount.Value))";
                        }
                    }
                    else
                    {
                        //分组不止订单时，保留公式
                        if (isFactNumByNoTax)
                        {
                            // Without sole order grouping, the undelivered part is recomputed as
                            // noSaleDeliveryQuantity times origTaxPrice rounded to 2 places, and
                            // no cancelled amount is subtracted.
                            var.OutputValue = "=cdec(Fields!saleDeliveryOrigTaxAmount.Value)-cdec(Fields!saleOrderNoSettleOrigAmount.Value)+Round(cdec(Fields!noSaleDeliveryQuantity.Value)*cdec(Fields!origTaxPrice.Value),2)";
                            var.FootOutputValue = "=sum(cdec(Fields!saleDeliveryOrigTaxAmount.Value)-cdec(Fields!saleOrderNoSettleOrigAmount.Value)+Round(cdec(Fields!noSaleDeliveryQuantity.Value)*cdec(Fields!origTaxPrice.Value),2))";
                        }
                        else
                        {
                            // Here the invoice-based variant drops the noCancelOrigAmount term and
                            // keeps only invoice, settlement and uninvoiced amounts.
                            var.OutputValue = "=cdec(Fields!saleInvoiceOrigTaxAmount.Value)-cdec(Fields!saleOrderNoSettleOrigAmount.Value)+cdec(Fields!noSaleInvoiceOrigTaxAmount.value)";
                            var.FootOutputValue = "=sum(cdec(Fields!saleInvoiceOrigTaxAmount.Value)-cdec(Fields!saleOrderNoSettleOrigAmount.Value)+cdec(Fields!noSaleInvoiceOrigTaxAmount.value))";
                        }
                    }
                }
                // Mirrors the origSettleAmount logic with non-original amounts. Even under sole
                // order grouping, its delivery variant computes the undelivered part from quantity
                // times TaxPrice.
                if ("saleOrderNoSettleAmount".Equals(var.FieldName, StringComparison.CurrentCultureIgnoreCase))
                {
                    if (Isgroupbyorder && ColCount == 1)
                    {
                        //分组数为1，为订单编号，实际金额按明细行取
                        if (isFactNumByNoTax)
                        {
                            var.OutputValue = "=cdec(Fields!saleDeliveryTaxAmount.Value)-cdec(Fields!settleAmount.Value)+Round(cdec(Fields!noSaleDeliveryQuantity.Value)*cdec(Fields!TaxPrice.Value),2)-cdec(Fields!noCancelAmount.Value)";
                            var.FootOutputValue = "=sum(cdec(Fields!saleDeliveryTaxAmount.Value)-cdec(Fields!settleAmount.Value)+Round(cdec(Fields!noSaleDeliveryQuantity.Value)*cdec(Fields!TaxPrice.Value),2)-cdec(Fields!noCancelAmount.Value))";
                        }
                        else
                        {
                            var.OutputValue = "=cdec(Fields!saleInvoiceTaxAmount.Value)-cdec(Fields!settleAmount.Value)+cdec(Fields!noSaleInvoiceTaxAmount.value)-cdec(Fields!noCancelAmount.Value)";
                            var.FootOutputValue = "=sum(cdec(Fields!saleInvoiceTaxAmount.Value)-cdec(Fields!settleAmount.Value)+cdec(Fields!noSaleInvoiceTaxAmount.value)-cdec(Fields!noCancelAmount.Value))";
                        }
                    }
                    else
                    {
                        //分组不止订单时，保留公式
                        if (isFactNumByNoTax)
                        {
                            var.OutputValue = "=cdec(Fields!saleDeliveryTaxAmount.Value)-cdec(Fields!settleAmount.Value)+Round(cdec(Fields!noSaleDeliveryQuantity.Value)*cdec(Fields!TaxPrice.Value),2)";
                            var.FootOutputValue = "=sum(cdec(Fields!saleDeliveryTaxAmount.Value)-cdec(Fields!settleAmount.Value)+Round(cdec(Fields!noSaleDeliveryQuantity.Value)*cdec(Fields!TaxPrice.Value),2))";
                        }
                        else
                        {
                            var.OutputValue = "=cdec(Fields!saleInvoiceTaxAmount.Value)-cdec(Fields!settleAmount.Value)+cdec(Fields!noSaleInvoiceTaxAmount.value)";
                            var.FootOutputValue = "=sum(cdec(Fields!saleInvoiceTaxAmount.Value)-cdec(Fields!settleAmount.Value)+cdec(Fields!noSaleInvoiceTaxAmount.value))";
                        }
                    }
                }
                // Recursion reaches nested header columns, so matching fields under grouped
                // headers are rewritten as well.
                if (var.Childs.Count > 0)
                {
                    Instance_onChangeColumnInfoBeforeModelBuilded((IList<ReportTableColumnInfo>)var.Childs);
                }
            }
        }

        /// <summary>
        /// Builds the list of controllable column keys and turns it into a display map. The map is
        /// pushed to the report service only when it has entries, and then the report solution is
        /// marked as changed.
        /// </summary>
        public override void InitColumn()
        {
            IList<string> cols = new List<string>();
            cols = GetControlCols();

            // The helper derives show or hide flags from the semicolon-grouped keys returned by
            // GetControlCols.
            Dictionary<string, bool> displayDic = SAAuthHelper.GetColumnDisplayDic(cols);
            if (displayDic.Count > 0)
                Context.ReportService.SetCanDisplayForTableCol(Context.ReportSolution.ID.ToString(), displayDic);

            // Set unconditionally, even when no display settings were sent to the service.
            this.ReportSolutionChange = true;
        }

        /// <summary>
        /// 获取可控的字段，此方法可能会被调用，返回String数组，注意，报表所有涉及字段Key都记录在此处：
        ///"ColKey1;ColKey2;ColKey3"，各字段之间以分号隔开(不允许有其他多余符号)，字段不区分大小写(返回后进行了转小写)；
        ///注意，同一组中的字段，如采购请求表：【采购请求单号；采购请求主数量；采购请求辅数量】，这个组里的请写成这样：
        /// "PRCode;PRQty;PRExtQty",(以便找到“PRQty;PRExtQty”进行联合控制).
        /// </summary>
        /// <returns></returns>
        public IList<string> GetControlCols()
        {
            // Passed by ref to every JoinAndFlags call below, each of which receives one key group
            // together with its governing flags.
            IList<string> keys = new List<string>();

            bool isInvoice = SAAuthHelper.IsInvoiceAccount();               //是否启用发票控件组
            bool isSAWorkFlow = SAAuthHelper.IsSAWorkFlow();                  //是否启用了工作流
            bool isMultiCurr = SAAuthHelper.IsMultiCurrency();               //是否启用多币种
            bool isUseUom = SAAuthHelper.HaveUsedMultiUnit();               //是否使用了多计量单位（辅计量单位）
            // These three flags stay false unless the matching account option below equals exactly
            // "1".
            bool isMR = false;                                              //生产制造是否启用
            bool isDR = false;                                              //分销是否启用
            bool isRep = false;                                             //智能补货是否启用

            IAccountOptionService Service = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            AccInformationDTO isMRAcc = Service.GetAccountInfo("SM", "Manufacture");
            if (isMRAcc.Value == "1")
                isMR = true;

            AccInformationDTO isDRAcc = Service.GetAccountInfo("SM", "Distribution");
            if (isDRAcc.Value == "1")
                isDR = true;

            // Smart replenishment is one of the conditions for the two distribution column groups.
            AccInformationDTO isRepAcc = Service.GetAccountInfo("APP", "App_lanmeria_SmartReplenish");
            if (isRepAcc.Value == "1")
                isRep = true;

            #region 简单方案
            //上级销售发货  true对应正数
            bool SDShow = (Context.SearchPlanInfo.SearchPlanItems["SaleDeliveryState"] == null || Context.SearchPlanInfo.SearchPlanItems["SaleDeliveryState"].BeginValue == "1");
            // Each state flag is true when its search item is missing or its BeginValue is "1".
            // For example, SaleOutState with BeginValue "0" makes RDShow false.
            bool RDShow = (Context.SearchPlanInfo.SearchPlanItems["SaleOutState"] == null || Context.SearchPlanInfo.SearchPlanItems["SaleOutState"].BeginValue == "1");
            bool ReceivePaymentShow = (Context.SearchPlanInfo.SearchPlanItems["GatheringState"] == null || Context.SearchPlanInfo.SearchPlanItems["GatheringState"].BeginValue == "1");
            //是否显示发票控件组，用发票的简单方案点击时传递的参数进行判断
            bool invInfoShow = (Context.SearchPlanInfo.SearchPlanItems["SaleInvoiceState"] == null || Context.SearchPlanInfo.SearchPlanItems["SaleInvoiceState"].BeginValue == "1");

            //后续单据
            bool MRInfoShow = (Context.SearchPlanInfo.SearchPlanItems["manufactureState"] == null || Context.SearchPlanInfo.SearchPlanItems["manufactureState"].BeginValue == "1");
            // Read like the other states, this flag applies to the two distribution groups
            // together with isDR, the workflow setting and isRep.
            bool DRInfoShow = (Context.SearchPlanInfo.SearchPlanItems["DistributionState"] == null || Context.SearchPlanInfo.SearchPlanItems["DistributionState"].BeginValue == "1");

            #endregion

            // Base-quantity delivery columns depend only on the delivery state, while the next
            // group also needs multi-unit use.
            string controlOne = "saleDeliveryCode;SaleBaseQuantity;SaleBaseReturnQuantity;SaleBaseFactQuantity;noSaleDeliverybaseQuantity";
            SAAuthHelper.JoinAndFlags(ref keys, controlOne, SDShow);

            string controlTwo = "SaleQuantity;SaleSubQuantity;SaleReturnQuantity;SaleSubReturnQuantity;SaleFactQuantity;SaleSubFactQuantity;noSaleDeliveryQuantity;noSaleDeliverySubQuantity";
            SAAuthHelper.JoinAndFlags(ref keys, controlTwo, SDShow, isUseUom);

            // Outbound columns are passed the negated workflow flag, so enabling SA workflow
            // changes how they are governed.
            string controlThree = "rDRecordBaseQuantity;rDRecordReturnBaseQuantity;realRDRecordBaseQuantity;noRDRecordBaseQuantity;rDRecordCode";
            SAAuthHelper.JoinAndFlags(ref keys, controlThree, RDShow, !isSAWorkFlow);

            string controlFour = "rDRecordQuantity;rDRecordSubQuantity;rDRecordReturnQuantity;rDRecordReturnSubQuantity;realRDRecordQuantity;realRDRecordSubQuantity;noRDRecordQuantity;noRDRecordSubQuantity";
            SAAuthHelper.JoinAndFlags(ref keys, controlFour, RDShow, isUseUom, !isSAWorkFlow);

            // These keys include origSettleAmount and saleOrderNoSettleOrigAmount, the
            // original-currency counterparts of the settleAmount group below.
            string controlFive = "ReceivePaymentCode;origSettleAmount;saleOrderNoSettleOrigAmount";
            SAAuthHelper.JoinAndFlags(ref keys, controlFive, ReceivePaymentShow);

            // The local-currency settlement columns add the multi-currency flag on top of the
            // payment state.
            string controlSix = "settleAmount;saleOrderNoSettleAmount";
            SAAuthHelper.JoinAndFlags(ref keys, controlSix, ReceivePaymentShow, isMultiCurr);

            // The invoice and delivery unsettled-amount columns take opposite isInvoice flags, so
            // at most one pair applies at a time.
            string controlSeven = "InvoiceNoOrigSettleAmount";
            SAAuthHelper.JoinAndFlags(ref keys, controlSeven, ReceivePaymentShow, isInvoice);

            string controlEight = "InvoiceNoSettleAmount";
            SAAuthHelper.JoinAndFlags(ref keys, controlEight, ReceivePaymentShow, isInvoice, isMultiCurr);

            string controlNine = "saleDeliveryNoOrigSettleAmount";
            SAAuthHelper.JoinAndFlags(ref keys, controlNine, ReceivePaymentShow, !isInvoice);

            string controlTen = "saleDeliveryNoSettleAmount";
            SAAuthHelper.JoinAndFlags(ref keys, controlTen, ReceivePaymentShow, !isInvoice, isMultiCurr);

            // Invoice columns follow the SaleInvoiceState item, with further groups adding
            // multi-currency and multi-unit flags.
            string controlEleven = "saleInvoiceCode;saleInvoiceNo;saleInvoiceBaseQuantity;noSaleInvoiceBaseQuantity;saleInvoiceOrigTaxAmount;noSaleInvoiceOrigTaxAmount";
            SAAuthHelper.JoinAndFlags(ref keys, controlEleven, invInfoShow);

            string controlTwelve = "saleInvoiceTaxAmount;noSaleInvoiceTaxAmount";
            SAAuthHelper.JoinAndFlags(ref keys, controlTwelve, invInfoShow, isMultiCurr);

            string controlThirteen = "saleInvoiceQuantity;saleInvoiceSubQuantity;noSaleInvoiceQuantity;noSaleInvoiceSubQuantity";
            SAAuthHelper.JoinAndFlags(ref keys, controlThirteen, invInfoShow, isUseUom);

            // Manufacture columns combine the manufacture state with the Manufacture account
            // option, and the unit-quantity group also adds multi-unit use.
            string controlFourteen = "manufactureCode;manufactureBaseQuantity;noManufactureBaseQuantity";
            SAAuthHelper.JoinAndFlags(ref keys, controlFourteen, MRInfoShow, isMR);

            string controlFifteen = "manufactureQuantity;manufactureSubQuantity;noManufactureQuantity;noManufactureSubQuantity";
            SAAuthHelper.JoinAndFlags(ref keys, controlFifteen, MRInfoShow, isUseUom, isMR);

            string controlSixteen = "distributionCode;distributionBaseQuantity;noDistributionBaseQuantity";
            // Distribution requires the most flags: state, distribution enabled, workflow off and
            // smart replenishment.
            SAAuthHelper.JoinAndFlags(ref keys, controlSixteen, DRInfoShow, isDR, !isSAWorkFlow, isRep);

            string controlSeventeen = "distributionSubQuantity;noDistributionSubQuantity;distributionQuantity;noDistributionQuantity";
            SAAuthHelper.JoinAndFlags(ref keys, controlSeventeen, DRInfoShow, isUseUom, isDR, !isSAWorkFlow, isRep);

            return keys;
        }

        /// <summary>
        /// Hooks PreRender only when report data may be shown and the search is not a direct one.
        /// The clearing must happen after parsing has filled in values, and PreRender is the
        /// earliest point after that.
        /// </summary>
        protected override void ClearSimpleSearchValueWhenAdvancedSearchClick()
        {
            //清空单据类型启用状态的值
            //在Prase之后，需要将值清空，这里进行时间默认值设置，且为外面方法Prase后向里设置，因此最早需要对PreRender事件进行置空操作
            if (Context.CtxState["CanShowReportData"] && (CurrentSearchStyle != SearchStyle.DirectSearch))
                //高级Search
                SearchControl.PreRender += UIPage_PreRender;
        }

        /// <summary>
        /// Clears every select and fixed-condition filter control before render and leaves other
        /// control types untouched.
        /// </summary>
        void UIPage_PreRender(object sender, EventArgs e)
        {
            foreach (FilterControl control in this.SearchControl.FilterControls)
            {
                if (control.PlanItem.SearchItem.CtrlInfo.ControlType == ControlType.Select || control.PlanItem.SearchItem.CtrlInfo.ControlType == ControlType.FixedCondition)
                {
                    control.ClearValue();
                }
            }
        }

        #region IBeforeAssociate 成员

        /// <summary>
        /// Returns a three-element array of url, code and title. By default the caller's values
        /// pass through unchanged. Links from saleDeliveryCode or rDRecordCode are redirected when
        /// the source voucher's date is earlier than the system open date.
        /// </summary>
        string[] IBeforeAssociate.BeforeAssociate(UrlInfo url, string code, string title)
        {
            // A missing FromField yields null, which matches neither field name and so falls to
            // the pass-through branch.
            string fromField = url.QueryString["FromField"];

            //默认情况下，使用原始单据的Url和编码
            string outUrl = string.Empty;
            string outCode = string.Empty;
            string outTitle = title;

            // Parsed once per call and compared below against each voucher's own date.
            DateTime OpenDate = Convert.ToDateTime(GetSystemOption.GetOpenDate());
            if ("saleDeliveryCode" == fromField || "rDRecordCode" == fromField)
            {
                // The service is used only for its findTable query, which reads the voucher date.
                ISalePriceDetailListService service = ServiceFactory.getService(typeof(ISalePriceDetailListService)) as ISalePriceDetailListService;
                ServiceFactory.getService();
                string id = url.QueryString["ID"];
                string origVoucherDate = "";
                string sql = origVoucherDate;
                // The code is lower-cased to match the dictionary keys. A code absent from
                // InitCodeToTableName makes the indexer throw.
                string tableName = InitCodeToTableName()[code.ToLower()];
                // Single quotes in the ID are doubled before it is embedded in the quoted literal;
                // a null ID stays null.
                string safeId = id == null ? id : id.Replace("'", "''");
                // The query selects only voucherDate by ID, and only the first row's first column
                // is read below.
                sql = " select  voucherDate from " + tableName + " where id='" + safeId + "' ";
                UFTable result = service.findTable(sql);
                // When no row matches, the original link is returned unchanged.
                if (result.Count > 0)
                {
                    origVoucherDate = result.DataTable.Rows[0][0].ToString();
                    // Convert.ToDateTime throws if the stored value is not a parseable date.
                    DateTime voucherDate = Convert.ToDateTime(origVoucherDate);
                    // An early-dated delivery link goes to the first branch. An early outbound
                    // link, from rDRecordCode, always lands in the else-if, since saleDeliveryCode
                    // with an early date never reaches it.
                    if (fromField == "saleDeliveryCode" && voucherDate < OpenDate)
                    {
                        //生成销售发货单的URL
                        outUrl = url.ToString().Replace("SA04", "SYS0921");
                        // The code is replaced even if the URL did not contain SA04 and so was
                        // left unchanged.
                        outCode = "SYS0921";
                        outTitle = HttpContext.GetGlobalResourceObject("SA", "ClientTip_Common_OrigSaleDeliveryEdit").ToString();//原始期初销售发货单修改;
                    }
                    else if (voucherDate < OpenDate)
                    {
                        //生成零售出库单的URL
                        outUrl = url.ToString().Replace("ST1021", "SYS0932");
                        // The code becomes SYS0932 whether or not ST1021 appeared in the URL.
                        outCode = "SYS0932";
                        outTitle = HttpContext.GetGlobalResourceObject("ST", "ClientTip_Common_PSSaleDispatchVoucherEditTitle").ToString();//历史零售出库单修改;
                    }
                    else
                    {
                        // Vouchers dated on or after the open date keep their original link.
                        outUrl = url.ToString();
                        outCode = code;
                        outTitle = title;
                    }
                }
                else
                {
                    outUrl = url.ToString();
                    outCode = code;
                    outTitle = title;
                }
            }
            else
            {
                outUrl = url.ToString();
                outCode = code;
                outTitle = title;
            }
            return new string[] { outUrl, outCode, outTitle };
        }

        /// <summary>
        /// Maps lower-case voucher codes to database table names for the date lookup. Two outbound
        /// codes share ST_RDRecord, and a new dictionary is built on each call.
        /// </summary>
        private Dictionary<string, string> InitCodeToTableName()
        {
            Dictionary<string, string> dic = new Dictionary<string, string>();
            dic["sa03"] = "sa_saleorder";
            dic["sa04"] = "sa_saledelivery";
            dic["pu01"] = "Pu_PurchaseRequisition";
            dic["pu02"] = "PU_PurchaseOrder";
            dic["pu03"] = "PU_PurchaseArrival";
            dic["st1001"] = "ST_RDRecord";
            dic["st1021"] = "ST_RDRecord";
            return dic;
        }
        #endregion
    }
}
