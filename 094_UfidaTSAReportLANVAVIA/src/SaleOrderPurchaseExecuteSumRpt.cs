/*
 * Configures a sales-document execution tracking report that follows a sale or purchase order into
 * its downstream quotation, purchase order, arrival, stock record and delivery documents.
 * InitColumn takes the column entries built by GetControlCols and writes per-user visibility for
 * each column. GetControlCols builds those entries from system options and from the
 * PurchaseSituation and SaleSituation items of the current search plan. BeforeAssociate runs
 * before a drill-through link opens. It looks up the clicked document's date through the table map
 * from InitCodeToTableName, and for a document dated before the system start date it swaps in the
 * menu ID, code and title of the matching opening document. The search and parameter overrides
 * clear lookup filters after an advanced search and flag grouping by order code alone.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using Ufida.T.BAP.Web.Report;
using Ufida.T.EAP.SearchControl;
using Ufida.T.EAP.ReportModel;
using System.Data;
using Ufida.T.EAP.DataStruct;
using System.Collections;
using Ufida.T.DLT14_V1;
using Ufida.T.EAP.Query;
using Ufida.T.EAP.Report.Model;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct.Base;
using Ufida.T.EAP.Domains.Auth;
using System.Web;
using Ufida.T.EAP.Data;
using Ufida.T.BAP.Web.Util;
using Ufida.T.SA.Report.Interface;
using Ufida.T.SA.Interface;
using Ufida.T.SA.DTO.Sale;
using Ufida.T.EAP.ReportModel.LANVAVIA;

namespace Ufida.T.SA.Report.LANVAVIA
{
    /// <summary>
    /// 销售单据执行跟踪表
    /// </summary>
    public class SaleOrderPurchaseExecuteSumRpt : SAReportWithSimpleSearchBase, IBeforeAssociate
    {
        /// <summary>
        /// 初始化栏目
        /// </summary>
        public override void InitColumn()
        {
            // The empty list is replaced at once by GetControlCols, whose entries carry a column
            // name and a display flag.
            IList<string> colName = new List<string>();
            colName = GetControlCols();
            #region 显示控制项
            IList<string> cantDisplay = new List<string>();
            IList<string> canDisplay = new List<string>();
            string[] strArr;
            foreach (var item in colName)
            {
                // Each entry is split on comma, semicolon or colon: part 0 is the column name and
                // part 1 the flag. A flag of "0" sends the column to the hidden list and any other
                // value sends it to the shown list. Every entry must contain a separator, since
                // part 1 is read directly.
                strArr = item.Split(',', ';', ':');
                if (strArr[1] == "0")
                {
                    cantDisplay.Add(strArr[0]);
                    continue;
                }
                canDisplay.Add(strArr[0]);
            }
            // Each service call is skipped when its list is empty, and hidden columns are written
            // before shown ones.
            if (cantDisplay.Count >= 1)
                this.Context.ReportService.SetCanDisplayForTableColsByUser(this.Context.ReportName, this.Context.UserID, cantDisplay, false);
            if (canDisplay.Count >= 1)
                this.Context.ReportService.SetCanDisplayForTableColsByUser(this.Context.ReportName, this.Context.UserID, canDisplay, true);
            ReportSolutionChange = true;
            #endregion
        }
        /// <summary>
        /// 获取需要配置的列
        /// </summary>
        /// <returns></returns>
        public IList<string> GetControlCols()
        {
            IList<string> haveChanged = new List<string>();
            bool isSaleWFControl = SAAuthHelper.IsSAWorkFlow(); //销售工作流控制
            bool isPUWFControl = SAAuthHelper.IsPUWorkFlow(); //采购工作流控制
            bool isMultiCurrency = SAAuthHelper.IsMultiCurrency();//是否启用多币种
            bool isUsed = SAAuthHelper.HaveUsedMultiUnit(); //是否启用多计量单位


            #region 控制相关
            // A missing PurchaseSituation item counts as true, and so does a BeginValue of "1";
            // any other BeginValue gives false. SaleSituation follows the same rule for the
            // sale-side groups below.
            bool purchaseorderState = base.Context.SearchPlanInfo.SearchPlanItems["PurchaseSituation"] == null || base.Context.SearchPlanInfo.SearchPlanItems["PurchaseSituation"].BeginValue == "1";//判断点击的是已审核还是未审核
            bool saleorderState = base.Context.SearchPlanInfo.SearchPlanItems["SaleSituation"] == null || base.Context.SearchPlanInfo.SearchPlanItems["SaleSituation"].BeginValue == "1";
            bool IsStdIERP = SAAuthHelper.IsStdIERP(); //行业版

            // Every purchase-side group is passed purchaseorderState. Quotation groups also take
            // !IsStdIERP, quantity and sub-quantity groups also take isUsed, and stock record
            // groups take !isPUWFControl. Example: with purchase workflow on, cols5 and cols6 are
            // passed a false second flag.
            string cols = "SaleQuotationCode;QuotationBaseQuantity;";
            SAAuthHelper.JoinAndFlags(ref haveChanged, cols, new bool[] { purchaseorderState, !IsStdIERP });
            string cols2 = "QuotationQuantity;QuotationSubQuantity;";
            SAAuthHelper.JoinAndFlags(ref haveChanged, cols2, new bool[] { purchaseorderState, isUsed, !IsStdIERP });
            string cols3 = "pu_purcahseorder_relationforcode_code;pu_purcahseorder_relation_basequantity;pu_purcahsearrival_relationforcode_code;pu_purcahsearrival_relation_basequantity";
            SAAuthHelper.JoinAndFlags(ref haveChanged, cols3, new bool[] { purchaseorderState });
            string cols4 = "pu_purcahseorder_relation_quantity;pu_purcahseorder_relation_subquantity;pu_purcahsearrival_relation_quantity;pu_purcahsearrival_relation_subquantity";
            SAAuthHelper.JoinAndFlags(ref haveChanged, cols4, new bool[] { purchaseorderState, isUsed });
            string cols5 = "st_rdrecord_relationforcode_code1;st_rdrecord_relation_basequantity1";
            SAAuthHelper.JoinAndFlags(ref haveChanged, cols5, new bool[] { purchaseorderState, !isPUWFControl });
            string cols6 = "st_rdrecord_relation_quantity1;st_rdrecord_relation_subquantity1";
            SAAuthHelper.JoinAndFlags(ref haveChanged, cols6, new bool[] { purchaseorderState, !isPUWFControl, isUsed });

            // The sale-side groups mirror the purchase side on saleorderState, and their stock
            // record groups take !isSaleWFControl. Their st_rdrecord names have no trailing 1,
            // which keeps them apart from the purchase-side ones.
            string cols7 = "sa_saledelivery_relationforcode_code;sa_saledelivery_relation_basequantity";
            SAAuthHelper.JoinAndFlags(ref haveChanged, cols7, new bool[] { saleorderState });
            string cols8 = "sa_saledelivery_relation_quantity;sa_saledelivery_relation_subquantity";
            SAAuthHelper.JoinAndFlags(ref haveChanged, cols8, new bool[] { saleorderState, isUsed });
            string cols9 = "st_rdrecord_relationforcode_code;st_rdrecord_relation_basequantity";
            SAAuthHelper.JoinAndFlags(ref haveChanged, cols9, new bool[] { saleorderState, !isSaleWFControl });
            string cols10 = "st_rdrecord_relation_quantity;st_rdrecord_relation_subquantity";
            SAAuthHelper.JoinAndFlags(ref haveChanged, cols10, new bool[] { saleorderState, !isSaleWFControl, isUsed });
            #endregion
            return haveChanged;
        }

        /// <summary>
        /// Returns the URL, code and title as a three-element array in that order. When the URL has
        /// no ID, no row matches, or the document is not an opening one, the code and title come
        /// back as passed and the URL in its ToString form.
        /// </summary>
        public string[] BeforeAssociate(UrlInfo url, string code, string title)
        {
            //如果点击了期初单据，则需要将URL中的菜单ID改成对应期初单据的菜单ID
            string urlText = url.ToString();
            // Only the text after the first '?' is parsed as the query string; with no '?', the
            // whole URL text is parsed.
            int queryStart = urlText.IndexOf('?');
            NameValueCollection nvc = HttpUtility.ParseQueryString(queryStart >= 0 ? urlText.Substring(queryStart + 1) : urlText);
            string id = nvc["ID"];
            if (!string.IsNullOrEmpty(id))
            {
                ISalePriceDetailListService salePriceDetailListService = ServiceFactory.getService(typeof(ISalePriceDetailListService)) as ISalePriceDetailListService;
                ISaleOptionService saleOptionService = ServiceFactory.getService(typeof(ISaleOptionService)) as ISaleOptionService;
                string voudate = ""; //单据日期
                // The code is lowercased for the lookup, so it must be one of the seven keys in
                // InitCodeToTableName or the dictionary indexer throws.
                string tableName = InitCodeToTableName()[code.ToLower()];
                // Single quotes in the ID are doubled before it is placed inside the quoted
                // literal.
                string sql = " select  voucherDate from " + tableName + " where id='" + id.Replace("'", "''") + "' ";
                UFTable ufTable = salePriceDetailListService.findTable(sql);
                if (ufTable.Count > 0)
                {
                    voudate = ufTable.DataTable.Rows[0][0].ToString();
                    // The first column of the first row is taken as the voucher date and converted
                    // from its string form.
                    DateTime? vouDate = Convert.ToDateTime(voudate);
                    DateTime iDate = saleOptionService.GetSystemInuseDate(); //系统启用日期
                    // A document dated before the system start date counts as an opening document.
                    // Example: code "SA04" with an earlier voucher date sets mId to SYS0921 and
                    // the title to 期初销货单, while "pu01", "pu02" and "sa03" keep their values.
                    if (vouDate < iDate)//期初单据
                    {
                        switch (code.ToLower())
                        {
                            case "pu01":
                            case "pu02":
                            case "sa03":
                                break;
                            case "sa04":
                                url.QueryString["mId"] = "SYS0921";
                                code = "SYS0921";
                                title = "期初销货单";
                                break;
                            case "pu03":
                                url.QueryString["mId"] = "SYS0923";
                                code = "SYS0923";
                                title = "期初进货单";
                                break;
                            case "st1001":
                                url.QueryString["mId"] = "SYS0931";
                                code = "SYS0931";
                                title = "期初暂估入库单";
                                break;
                            case "st1021":
                                url.QueryString["mId"] = "SYS0932";
                                code = "SYS0932";
                                title = "期初销售出库单";
                                break;
                        }
                    }

                }
            }
            return new string[] { url.ToString(), code, title };
        }
        /// <summary>
        /// 相应的code和单据名称
        /// </summary>
        /// <returns></returns>
        private Dictionary<string, string> InitCodeToTableName()
        {
            // The stock codes st1001 and st1021 both map to the same stock record table. The keys
            // are lowercase to match the lowered code in BeforeAssociate.
            Dictionary<string, string> typeToTableName = new Dictionary<string, string>(); //相应的code和单据名称
            typeToTableName["sa03"] = "sa_saleorder";
            typeToTableName["sa04"] = "sa_saledelivery";
            typeToTableName["pu01"] = "Pu_PurchaseRequisition";
            typeToTableName["pu02"] = "PU_PurchaseOrder";
            typeToTableName["pu03"] = "PU_PurchaseArrival";
            typeToTableName["st1001"] = "ST_RDRecord";
            typeToTableName["st1021"] = "ST_RDRecord";
            return typeToTableName;
        }
        /// <summary>滤
        /// 当保存方案的时候，只重置简单条件
        /// </summary>
        protected override void ClearSimpleSearchValueWhenAdvancedSearchClick()
        {
            // UIPage_PreRender is subscribed only when report data can be shown and the search
            // style is not Simple, so the clearing happens during the search control's pre-render.
            if (base.Context.CtxState["CanShowReportData"] && base.CurrentSearchStyle != Ufida.T.EAP.QueryExt.DTO.SearchStyle.Simple)
            {
                ((System.Web.UI.Control)this.SearchControl).PreRender += UIPage_PreRender;
            }
        }

        private void UIPage_PreRender(object sender, EventArgs e)
        {
            // Only reference-grid and search-box filters are cleared; every other filter control
            // keeps its value.
            foreach (FilterControl ctl in ((SearchPlanControl)this.SearchControl).FilterControls)
            {
                if (ctl.PlanItem.SearchItem.CtrlInfo.ControlType == Ufida.T.EAP.QueryExt.DTO.ControlType.ReferenceGrid ||
                    ctl.PlanItem.SearchItem.CtrlInfo.ControlType == Ufida.T.EAP.QueryExt.DTO.ControlType.SearchBox)
                {
                    ctl.ClearValue();
                }
            }
        }

        protected override void AddAndSetReportParameterDefine()
        {
            GroupColumnInfoCollection groupFields = TReportControler.GetGroupColumnInfoCollectionFromReportSolution(this.Context.ReportSolution);
            // groupByOnlyOrderCode is added first with 0 and reporttype second, so right after
            // these calls the former sits at Count - 2; the index used below depends on this
            // order.
            base.Context.ReportHelper.AddParameterDefinition("groupByOnlyOrderCode", 0, TDataType.System_Int32);
            base.Context.ReportHelper.AddParameterDefinition("reporttype", base.Context.ReportHelper.ReportType, TDataType.System_Int32);

            ReportParameter rParam = new ReportParameter();
            // Only a solution with exactly one group column, and that column SaleOrder.code,
            // changes the default; a null collection or any other count leaves it at 0.
            if (groupFields != null && groupFields.GroupColumnInfos.Count == 1)
            {
                if (groupFields.GroupColumnInfos[0].FieldName == "SaleOrder.code")
                {
                    // Requiring more than one parameter keeps Count - 2 from going negative.
                    // Example: with five parameters, the entry at index 3 is updated.
                    int paraIndex = base.Context.ReportHelper.ReportParameters.Count;
                    if (paraIndex > 1)
                    {
                        // When the saved solution groups by SaleOrder.code alone, this sets
                        // DefaultValue to 1 on groupByOnlyOrderCode, added just before reporttype.
                        base.Context.ReportHelper.ReportParameters[paraIndex - 2].DefaultValue = 1;
                    }
                }
            }
            else
            {
                rParam = new ReportParameter("groupByOnlyOrderCode", "0");
            }


        }
    }
}
