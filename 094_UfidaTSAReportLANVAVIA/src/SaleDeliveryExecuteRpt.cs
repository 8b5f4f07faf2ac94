/*
 * Sets up the sale delivery execution report: which execution columns may show, which report
 * parameters exist, and where drill-down links lead. Init first runs SetDefItemStatus, which
 * updates one search-item row in the database, and then calls the base Init. InitColumn merges the
 * entries from GetControlCols with a member balance-integral entry and pushes the resulting
 * display map to the report service. AddAndSetReportParameterDefine appends two parameters after
 * the base ones. BeforeAssociate reads voucher dates from services and may switch a link's target
 * code, menu id and title; after an advanced search, a PreRender hook clears numeric and mask
 * filters.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;
using System.Web;
using System.Web.UI;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.Base.Auth;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.Query.DTO;
using Ufida.T.SA.Interface;
using Ufida.T.SA.Report.Interface;
using Ufida.T.BAP.Web.Report;
using Ufida.T.BAP.Report.LANVAVIA;
using Ufida.T.BAP.Web;
using Ufida.T.LANVAVIA.Util;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.EAP.ReportModel;
using Ufida.T.SM.IVUap.Temp;
using Ufida.T.EAP.Framework.DataStruct;
using Ufida.T.BAP.Web.Util;
using Ufida.T.EAP.Report.Model;
using Ufida.T.EAP.SearchControl;
using Ufida.T.EAP.LANVAVIA.Report;
using Ufida.T.EAP.LANVAVIA.Report.Auth;
using Ufida.T.SM.Interface;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.VoucherSetting.Interface;

namespace Ufida.T.SA.Report.LANVAVIA
{
    /// <summary>
    /// Report page that also implements IBeforeAssociate, so links opened from its rows go through
    /// BeforeAssociate first.
    /// </summary>
    public class SaleDeliveryExecuteRpt : SAReportWithSimpleSearchBase, Ufida.T.BAP.Web.Report.IBeforeAssociate
    {
        public override FilterContext GetFilterContext()
        {
            return null;
        }
        /// <summary>
        /// Builds the column-control list, turns it into a display map and applies that map to the
        /// current report solution by its ID.
        /// </summary>
        public override void InitColumn()
        {
            string solutionID = Context.QueryString["SolutionID"];

            IList<string> controlCols = new List<string>();
            controlCols = GetControlCols();

            // These three flags decide only the member balance-integral entry below.
            bool isInvoiceAccount = SAAuthHelper.IsInvoiceAccount();
            bool isMemberOn = SAAuthHelper.IsMember();       //是否启用会员
            bool havememinfo = SAAuthHelper.IsHaveLatestAndInvSCostGroupAuth("SA8007", "Member.BalanceIntegral");  //是否有销售出库单会员查看权限
            GroupColumnInfoCollection columnInfos = TReportControler.GetGroupColumnInfoCollectionFromReportSolution(Context.ReportSolution);
            // Any grouping other than exactly one column, including missing group info, hides the
            // integral column. With one column it shows only for SaleDelivery.Code when membership
            // is on, IsInvoiceAccount is false and the user has the SA8007 member permission.
            if (columnInfos != null && columnInfos.GroupColumnInfos.Count == 1)
            {
                if (columnInfos.GroupColumnInfos[0].FieldName == "SaleDelivery.Code" && isMemberOn == true && !isInvoiceAccount && havememinfo == true)      //是否启用会员
                {
                    controlCols.Add("thisBalanceIntegral:1");
                }
                else
                {
                    controlCols.Add("thisBalanceIntegral:0");
                }
            }
            else
            {
                controlCols.Add("thisBalanceIntegral:0");
            }
            // When the map is empty, no display update is sent to the report service.
            Dictionary<string, bool> colDisplayDic = SAAuthHelper.GetColumnDisplayDic(controlCols);
            if (colDisplayDic.Count > 0)
            {

                Context.ReportService.SetCanDisplayForTableCol(Context.ReportSolution.ID.ToString(), colDisplayDic);

            }
            // Set whether or not a display map was sent.
            this.ReportSolutionChange = true;

        }


        /// <summary>
        /// Builds the column-control entries from the workflow, multi-currency, multi-unit,
        /// invoice-account, distribution and smart-replenish options and from four status filters
        /// in the current search plan. Each JoinAndFlags call passes a semicolon-separated group of
        /// column keys together with the flags that govern that group.
        /// </summary>
        public IList<string> GetControlCols()
        {
            IList<string> colskeys = new List<string>();


            bool isFlow = SAAuthHelper.IsSAWorkFlow();
            //多币种
            bool isMuti = SAAuthHelper.IsMultiCurrency();
            //多计量单位
            bool usedMultiUnit = SAAuthHelper.HaveUsedMultiUnit();


            bool isInvoiceAccount = SAAuthHelper.IsInvoiceAccount();

            #region 是否启用分销

            bool isCooperation = false;

            IAccountOptionService AccountOptionService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            // Distribution counts as enabled only when the SM/Distribution option value is exactly
            // "1".
            Ufida.T.SM.AccountInfo.DTO.AccInformationDTO cooperation = AccountOptionService.GetAccountInfo("SM", "Distribution") as Ufida.T.SM.AccountInfo.DTO.AccInformationDTO;
            if (cooperation.Value == "1")
            {
                isCooperation = true;
            }
            #endregion


            #region 是否启用智能配补货

            bool isSmartReplenish = false;
            // Smart replenishment is enabled only when the option exists and its value is "1"; a
            // missing option leaves it false.
            Ufida.T.SM.AccountInfo.DTO.AccInformationDTO SmartReplenish = AccountOptionService.GetAccountInfo("APP", "App_lanmeria_SmartReplenish") as Ufida.T.SM.AccountInfo.DTO.AccInformationDTO;
            if (SmartReplenish != null && SmartReplenish.Value == "1")
            {
                isSmartReplenish = true;
            }


            #endregion



            // A status filter counts as selected when it is absent from the search plan or its
            // begin value is "1". For example, a saleOutStatus item with BeginValue "0" gives
            // false, while no saleOutStatus item gives true.
            bool saleOutStatus = Context.SearchPlanInfo.SearchPlanItems["saleOutStatus"] == null ||
                                 Context.SearchPlanInfo.SearchPlanItems["saleOutStatus"].BeginValue == "1";//出库状态

            bool receivePaymentStatus = Context.SearchPlanInfo.SearchPlanItems["receivePaymentStatus"] == null ||
                                        Context.SearchPlanInfo.SearchPlanItems["receivePaymentStatus"].BeginValue == "1";

            bool saleInvoiceStatus = Context.SearchPlanInfo.SearchPlanItems["saleInvoiceStatus"] == null ||
                                     Context.SearchPlanInfo.SearchPlanItems["saleInvoiceStatus"].BeginValue == "1";

            bool distributionStatus = Context.SearchPlanInfo.SearchPlanItems["distributionStatus"] == null ||
                                      Context.SearchPlanInfo.SearchPlanItems["distributionStatus"].BeginValue == "1";

            // Out-bound cost passes one combined flag, workflow off OR out-bound status selected.
            // With workflow off it is true whatever the status filter says.
            SAAuthHelper.JoinAndFlags(ref colskeys, "saleOutCost", !isFlow || saleOutStatus);
            // The out-bound code, quantity and amount columns pass workflow-off and the status as
            // separate flags. The unit and sub-quantity group on the next call also adds the
            // multi-unit flag.
            SAAuthHelper.JoinAndFlags(ref colskeys, "rDRecordCode;rDRecordBaseQuantity;noRDRecordBaseQuantity;saleOutAmount", !isFlow, saleOutStatus);

            SAAuthHelper.JoinAndFlags(ref colskeys, "rDRecordQuantity;rDRecordSubQuantity;noRDRecordQuantity;noRDRecordSubQuantity", !isFlow, saleOutStatus, usedMultiUnit);

            // The settled amount adds multi-currency. The unsettled amounts are split by
            // IsInvoiceAccount: the noOrig/noSettle pair is passed with it false, the
            // Invoice-prefixed pair with it true, and each local-currency variant also needs
            // multi-currency.
            SAAuthHelper.JoinAndFlags(ref colskeys, "receivePaymentCode;detailOrigSettleAmount", receivePaymentStatus);
            SAAuthHelper.JoinAndFlags(ref colskeys, "settleAmount", receivePaymentStatus, isMuti);

            SAAuthHelper.JoinAndFlags(ref colskeys, "noOrigSettleAmount", receivePaymentStatus, !isInvoiceAccount);
            SAAuthHelper.JoinAndFlags(ref colskeys, "noSettleAmount", receivePaymentStatus, !isInvoiceAccount, isMuti);

            SAAuthHelper.JoinAndFlags(ref colskeys, "InvoiceNoOrigSettleAmount", receivePaymentStatus, isInvoiceAccount);
            SAAuthHelper.JoinAndFlags(ref colskeys, "InvoiceNoSettleAmount", receivePaymentStatus, isInvoiceAccount, isMuti);


            // Invoice columns use the same pattern. The base set depends on the invoice status,
            // local-currency amounts add multi-currency, and unit quantities add multi-unit.
            SAAuthHelper.JoinAndFlags(ref colskeys, "saleInvoiceCode;saleInvoiceBaseQuantity;noSaleInvoiceBaseQuantity;saleInvoiceOrigTaxAmount;noSaleInvoiceOrigTaxAmount;saleInvoiceOrigTax", saleInvoiceStatus);
            SAAuthHelper.JoinAndFlags(ref colskeys, "saleInvoiceTaxAmount;noSaleInvoiceTaxAmount;saleInvoiceTax", saleInvoiceStatus, isMuti);
            SAAuthHelper.JoinAndFlags(ref colskeys, "saleInvoiceQuantity;saleInvoiceSubQuantity;noSaleInvoiceQuantity;noSaleInvoiceSubQuantity", saleInvoiceStatus, usedMultiUnit);

            // Distribution columns pass the distribution status, the distribution option, workflow
            // off and smart replenish. The unit quantities also add multi-unit.
            SAAuthHelper.JoinAndFlags(ref colskeys, "distributionCode;distributionBaseQuantity;noDistributionBaseQuantity", distributionStatus, isCooperation, !isFlow, isSmartReplenish);
            SAAuthHelper.JoinAndFlags(ref colskeys, "distributionSubQuantity;noDistributionSubQuantity;distributionQuantity;noDistributionQuantity", distributionStatus, usedMultiUnit, isCooperation, !isFlow, isSmartReplenish);

            return colskeys;
        }
        #region IBeforeAssociate 成员

        /// <summary>
        /// Reads Id, FromField, SaleOrderID and the URL-decoded IDVouchertype from the link, looks
        /// up the source voucher date, and returns a three-element array: URL, target code and tab
        /// title, possibly redirected.
        /// </summary>
        public string[] BeforeAssociate(Ufida.T.BAP.Web.Util.UrlInfo url, string code, string title)
        {
            string rDRecorddateStr = null;
            string Id = url.QueryString["Id"];
            string headField = url.QueryString["FromField"];
            string saleorderID = url.QueryString["SaleOrderID"];
            string voucherType = System.Web.HttpUtility.UrlDecode(url.QueryString["IDVouchertype"]);
            DateTime openDate = GetSystemOption.GetOpenDate();
            // Single quotes are doubled because the Id is placed inside a quoted condition string
            // for FindTable.
            string safeId = Id == null ? null : Id.Replace("'", "''");

            // The delivery date is looked up only for code sa04 (case-insensitive) with no sale
            // order ID. For st1021 the dispatch record date is looked up instead.
            if (string.IsNullOrEmpty(saleorderID) && code.ToLower() == "sa04")
            {
                ISaleDeliveryService saleDeliveryService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(ISaleDeliveryService)) as ISaleDeliveryService;
                // Takes the first cell of the first row. An empty result leaves the date null, and
                // that blocks the SYS0921 redirect below.
                UFTable resultTable = saleDeliveryService.FindTable("[SaleDeliveryDTO].VoucherDate", string.Format("[SaleDeliveryDTO].Id='{0}'", safeId));
                if (resultTable.Count > 0)
                {
                    rDRecorddateStr = resultTable[0][0].ToString();
                }
            }
            else if (code.ToLower() == "st1021")
            {
                Ufida.T.ST.Interface.ISaleDispatch srdService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.ST.Interface.ISaleDispatch)) as Ufida.T.ST.Interface.ISaleDispatch;
                UFTable resultTable = srdService.FindTable("[RDRecordDTO].VoucherDate", string.Format("[RDRecordDTO].Id='{0}'", safeId));
                if (resultTable.Count > 0)
                {
                    rDRecorddateStr = resultTable[0][0].ToString();
                }
            }
            // Redirects to SYS0921 when the link comes from saleDeliveryCode, a date was found,
            // that date is strictly before the open date, and there is no sale order ID. For
            // example, a voucher dated the day before the open date switches the target, while one
            // dated on the open date does not.
            if (!string.IsNullOrEmpty(headField) && headField == "saleDeliveryCode" && !string.IsNullOrEmpty(rDRecorddateStr) && Convert.ToDateTime(rDRecorddateStr) < openDate
                && string.IsNullOrEmpty(saleorderID))
            {
                // The code, the mId query value carried by the rebuilt URL, and the title from the
                // SA global resource change together.
                code = "SYS0921";
                url.QueryString["mId"] = "SYS0921";
                title = HttpContext.GetGlobalResourceObject("SA", "ClientTip_Common_OrigSaleDeliveryEdit").ToString();
            }
            else if (code.ToLower() == "st1021")
            {
                // For st1021 links not redirected above, switching to SYS0932 needs either an
                // rDRecordvoucherdate value or rDRecordCode as the source field. The decoded
                // voucher type must also equal the localized dispatch-edit title.
                NameValueCollection queryValues = url.QueryString;
                if (!string.IsNullOrEmpty(queryValues["rDRecordvoucherdate"]) || headField == "rDRecordCode")
                {
                    DateTime Rdrecorddate = Convert.ToDateTime(queryValues["rDRecordvoucherdate"]);
                    ISaleOptionService saleOptionService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(ISaleOptionService)) as ISaleOptionService;
                    DateTime currentDate = saleOptionService.GetSystemInuseDate();
                    if (voucherType == HttpContext.GetGlobalResourceObject("SA", "ClientTip_Common_PSSaleDispatchVoucherEditTitle").ToString())
                    {
                        code = "SYS0932";
                        url.QueryString["mId"] = "SYS0932";
                        title = HttpContext.GetGlobalResourceObject("SA", "ClientTip_Common_PSSaleDispatchVoucherEditTitle").ToString();
                    }
                }
            }


            // Doubled ampersands in the rebuilt URL are collapsed to one before it is returned
            // with the code and title.
            return new string[] { url.ToString().Replace("&&", "&"), code, title };
        }

        #endregion
        /// <summary>
        /// The clearing handler is attached only when report data may be shown and the current
        /// style is not CommonSearch; it then runs when the search control pre-renders.
        /// </summary>
        protected override void ClearSimpleSearchValueWhenAdvancedSearchClick()
        {
            if (Context.CtxState["CanShowReportData"] && this.CurrentSearchStyle != Ufida.T.EAP.QueryExt.DTO.SearchStyle.CommonSearch)
            {
                this.SearchControl.PreRender += UIPage_PreRender;
            }
        }

        /// <summary>
        /// Clears every number-edit and mask-edit filter control; filters of other control types
        /// keep their values.
        /// </summary>
        private void UIPage_PreRender(object sender, EventArgs e)
        {
            foreach (FilterControl filterControl in ((SearchPlanControl)this.SearchControl).FilterControls)
            {
                if (filterControl.PlanItem.SearchItem.CtrlInfo.ControlType == Ufida.T.EAP.QueryExt.DTO.ControlType.NumberEdit || filterControl.PlanItem.SearchItem.CtrlInfo.ControlType == Ufida.T.EAP.QueryExt.DTO.ControlType.MaskEdit)
                {
                    filterControl.ClearValue();
                }
            }
        }
        /// <summary>
        /// Adds the group-by parameters. When grouping only by order code, the last parameter
        /// defined is set to 1; this depends on "groupByOnlyOrderCode" being added last.
        /// </summary>
        protected override void AddAndSetReportParameterDefine()
        {
            // The base parameters go first, so the two added below end up last, with
            // groupByOnlyOrderCode in the final position.
            base.AddAndSetReportParameterDefine();
            GroupColumnInfoCollection columnInfos = TReportControler.GetGroupColumnInfoCollectionFromReportSolution(Context.ReportSolution);
            Context.ReportHelper.AddParameterDefinition("reporttype", Context.ReportHelper.ReportType, TDataType.Int);
            Context.ReportHelper.AddParameterDefinition("groupByOnlyOrderCode", 0, TDataType.Int);  //不仅按照订单编号分组
            ReportParameter parameter = new ReportParameter();
            if (columnInfos != null && columnInfos.GroupColumnInfos.Count == 1)
            {
                if (columnInfos.GroupColumnInfos[0].FieldName == "SaleOrder.code")
                {
                    // For example, with 5 definitions, index 4 (groupByOnlyOrderCode) gets default
                    // 1. The match is exact on "SaleOrder.code", so any other single grouping
                    // column keeps the default of 0.
                    int defLength = Context.ReportHelper.ReportParameters.Count;
                    if (defLength > 0)
                    {
                        Context.ReportHelper.ReportParameters[defLength - 1].DefaultValue = 1;
                    }
                }
            }
            else
            {
                parameter = new ReportParameter("groupByOnlyOrderCode", "0");
            }
        }
        public override void Render()
        {           
            base.Render();
        }
        /// <summary>
        /// The search-item row is updated before base initialization runs.
        /// </summary>
        public override void Init(TReportControllerContext reportContext)
        {
            SetDefItemStatus();
            base.Init(reportContext);
        }
        /// <summary>
        /// Sets issystem on the voucherState search item of SA_SaleDeliveryExecuteRpt through a SQL
        /// update run by the sale price detail service. The value is 1 when neither SYS0921 nor
        /// SA04 needs audit, and 0 when either one does.
        /// </summary>
        private void SetDefItemStatus()
        {
            bool hasSaleDelivery = SaleDeliveryExecuteRpt.HasVoucherAudit("SYS0921");     //判断是否启用销售出库单
            bool hasSaleOrder = SaleDeliveryExecuteRpt.HasVoucherAudit("SA04");         //判断订单是否启用
            StringBuilder sb = new StringBuilder();
            ISalePriceDetailListService saPriceDetailInterface = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(ISalePriceDetailListService)) as ISalePriceDetailListService;
            if (!hasSaleDelivery && !hasSaleOrder)
            {
                sb.Append(@"
                    update [EAP_SearchItem_Ext] set issystem=1
                    where [SearchId] in(select  id  from [EAP_SearchInfo_Ext] where [Name]='SA_SaleDeliveryExecuteRpt')
                    and ColumnName='voucherState'");
                saPriceDetailInterface.executeNonQuery(sb.ToString());
            }
            else
            {
                sb.Append(@"
                    update [EAP_SearchItem_Ext] set issystem=0
                    where [SearchId] in(select  id  from [EAP_SearchInfo_Ext] where [Name]='SA_SaleDeliveryExecuteRpt')
                    and ColumnName='voucherState'");
                saPriceDetailInterface.executeNonQuery(sb.ToString());
            }
        }
        /// <summary>
        /// Returns whatever the voucher type service reports for whether the given menu code needs
        /// audit.
        /// </summary>
        public static bool HasVoucherAudit(string menuCode)
        {
            IVoucherTypeService voucherTypeService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IVoucherTypeService)) as IVoucherTypeService;
            bool result = false;
            result = voucherTypeService.IsNeedAudit(menuCode);
            return result;
        }
    }
}
