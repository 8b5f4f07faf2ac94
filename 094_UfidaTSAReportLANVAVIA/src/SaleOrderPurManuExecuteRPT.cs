/*
 * Supports a report that follows sales orders through quotation, purchase, delivery, dispatch and
 * production vouchers. GetControlCols builds the column groups to show or hide from workflow, unit
 * and search-plan settings, and InitColumn applies each entry's flag to the user's column display.
 * BeforeAssociate runs before a drill-down link opens. It looks up the date of the linked voucher
 * and, when that date is before the system in-use date, sends some voucher types to their
 * opening-balance forms instead.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.Web.Util;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.SA.Report.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.QueryExt.DTO;
using System.Collections;
using Ufida.T.EAP.Query.Interface;
using Ufida.T.ST.DTO;
using Ufida.T.ST.Interface;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.SA.Interface;
using Ufida.T.SM.Interface;
using Ufida.T.EAP.Data;

namespace Ufida.T.SA.Report.LANVAVIA
{
    ///<summary>
    ///销售订单备货执行情况
    ///</summary>
    public class SaleOrderPurManuExecuteRPT : SAReportWithSimpleSearchBase
    {
        /// <summary>
        /// 获取过滤上下文
        /// </summary>
        /// <returns></returns>
        public override FilterContext GetFilterContext()
        {
            return null;
        }

        /// <summary>
        /// 初始化设置栏目是否可见
        /// </summary>
        public override void InitColumn()
        {
            // The new list is replaced by GetControlCols on the next line.
            IList<string> addList = new List<string>();                                                            // add table column list
            addList = this.GetControlCols();                                                                       // add table column list
            IList<string> hideList = new List<string>();                                                            // hide table column list
            IList<string> displayList = new List<string>();                                                          // add table column list
            foreach (string strTmp in addList)
            {
                // Each entry is split on ',', ';' or ':'; part 0 is the column name and part 1 the
                // flag. An entry such as "X,0" is hidden, and any other flag value displays the
                // column. An entry without a separator makes strings[1] throw.
                string[] strings = strTmp.Split(',', ';', ':');
                if (strings[1] == "0")
                {
                    hideList.Add(strings[0]);
                }
                else
                {
                    displayList.Add(strings[0]);
                }
            }

            // Each list is sent only when it is non-empty: one call hides columns and the other
            // shows them, both for the current user and report.
            if (hideList.Count >= 1)
            {
                Context.ReportService.SetCanDisplayForTableColsByUser(Context.ReportName, Context.UserID, hideList, false);
            }
            if (displayList.Count >= 1)
            {
                Context.ReportService.SetCanDisplayForTableColsByUser(Context.ReportName, Context.UserID, displayList, true);
            }
            // Marks the report solution as changed after the column settings are written.
            this.ReportSolutionChange = true;
        }

        /// <summary>
        /// 需要控制显示列名的数据
        /// </summary>
        ///<returns></returns>
        public IList<string> GetControlCols()
        {
            IList<string> ColsBox = new List<string>();
            bool saleWorkFlow = SAAuthHelper.IsSAWorkFlow();                               // 是否销售工作流
            bool purchaseWorkFlow = SAAuthHelper.IsPUWorkFlow();                      // 是否采购工作流
            // The multi-currency result is not stored, so no column group below depends on it.
            SAAuthHelper.IsMultiCurrency();                                           // 是否多币种
            bool quantityDisplay = SAAuthHelper.HaveUsedMultiUnit();                // 显示数量列

            // Each situation flag is true when the plan has no such item or its begin value is
            // "1". A missing filter therefore shows that group.
            bool quotationDisplay = Context.SearchPlanInfo.SearchPlanItems["PurchaseSituation"] == null || Context.SearchPlanInfo.SearchPlanItems["PurchaseSituation"].BeginValue == "1";   // 报价单列
            bool deliveryDisplay = Context.SearchPlanInfo.SearchPlanItems["SaleSituation"] == null || Context.SearchPlanInfo.SearchPlanItems["SaleSituation"].BeginValue == "1";     // 发货单列
            bool productDisplay = Context.SearchPlanInfo.SearchPlanItems["ProductSituation"] == null || Context.SearchPlanInfo.SearchPlanItems["ProductSituation"].BeginValue == "1";   // 产成品入库单明细列

            bool isStandardIERP = SAAuthHelper.IsStdIERP();

            // 报价单
            string STRQuotationCol = "SaleQuotationCode;QuotationBaseQuantity;";
            // Each JoinAndFlags call passes one semicolon-separated column group together with the
            // conditions that govern it. Quotation columns depend on the purchase situation and on
            // not running standard IERP; the quantity variant also needs multi-unit use.
            SAAuthHelper.JoinAndFlags(ref ColsBox, STRQuotationCol, new bool[] { quotationDisplay, !isStandardIERP });

            // 报价单数量
            string STRQuotationQuantity = "QuotationQuantity;QuotationSubQuantity;";
            SAAuthHelper.JoinAndFlags(ref ColsBox, STRQuotationQuantity, new bool[] { quotationDisplay, quantityDisplay, !isStandardIERP });


            // 预算定购单
            string STRPurchaseOrder = "PurchaseOrderCode;PurchaseOrderBaseQuantity;PurchaseArrivalCode;PurchaseArrivalBaseQuantity;";
            SAAuthHelper.JoinAndFlags(ref ColsBox, STRPurchaseOrder, new bool[] { quotationDisplay });

            // 预算定购数量
            string STRPurchaseOrderQuantity = "PurchaseOrderSubQuantity;PurchaseOrderQuantity;PurchaseArrivalQuantity;PurchaseArrivalSubQuantity;";
            SAAuthHelper.JoinAndFlags(ref ColsBox, STRPurchaseOrderQuantity, new bool[] { quotationDisplay, quantityDisplay });


            //采购入库单
            string STRPurchaseReceive = "PurchaseReceiveCode;PurchaseReceiveBaseQuantity";
            // Purchase receipt columns also depend on purchase workflow being off; the quantity
            // variant adds the multi-unit condition.
            SAAuthHelper.JoinAndFlags(ref ColsBox, STRPurchaseReceive, new bool[] { quotationDisplay, !purchaseWorkFlow });

            // 采购入库单数量
            string STRPurchaseReceiveQuantity = "PurchaseReceiveQuantity;PurchaseReceiveSubQuantity;";
            SAAuthHelper.JoinAndFlags(ref ColsBox, STRPurchaseReceiveQuantity, new bool[] { quotationDisplay, !purchaseWorkFlow, quantityDisplay });


            // 发货单
            string STRSaleDelivery = "SaleDeliveryCode;SaleDeliveryBaseQuantity";
            SAAuthHelper.JoinAndFlags(ref ColsBox, STRSaleDelivery, new bool[] { deliveryDisplay });

            // 发货单数量
            string STRSaleDeliveryQuantity = "SaleDeliveryQuantity;SaleDeliverySubQuantity";
            SAAuthHelper.JoinAndFlags(ref ColsBox, STRSaleDeliveryQuantity, new bool[] { deliveryDisplay, quantityDisplay });


            // 销货单
            string STRSaleDispatch = "SaleDispatchCode;SaleDispatchBaseQuantity";
            // Dispatch columns follow the delivery situation and require sales workflow to be off;
            // their quantity columns also need multi-unit use.
            SAAuthHelper.JoinAndFlags(ref ColsBox, STRSaleDispatch, new bool[] { deliveryDisplay, !saleWorkFlow });

            // 销货单数量
            string STRSaleDispatchQuantity = "SaleDispatchQuantity;SaleDispatchSubQuantity";
            SAAuthHelper.JoinAndFlags(ref ColsBox, STRSaleDispatchQuantity, new bool[] { deliveryDisplay, !saleWorkFlow, quantityDisplay });


            // 产成品入库单明细
            string STRRDRecord = "ManufactureOrderCode;ProcessManufactureBaseQuantity;RDRecordCode;ProductReceiveBaseQuantity;";
            // Production columns follow only the product situation, plus multi-unit use for the
            // quantity group.
            SAAuthHelper.JoinAndFlags(ref ColsBox, STRRDRecord, new bool[] { productDisplay });

            // 产成品入库单明细数量
            string STRRDRecordQuantity = "ProcessManufactureQuantity;ProcessManufactureSubQuantity;ProductReceiveQuantity;ProductReceiveSubQuantity;";
            SAAuthHelper.JoinAndFlags(ref ColsBox, STRRDRecordQuantity, new bool[] { productDisplay, quantityDisplay });

            return ColsBox;
        }

        /// <summary>
        /// 下钻行按钮的回调函数
        /// </summary>
        public string[] BeforeAssociate(UrlInfo url, string code, string title)
        {
            // The link's query string, so "ID" is found wherever it stands in it.
            NameValueCollection nameValues = url.QueryString;
            string formId = nameValues["ID"];
            // Without an ID, the url, code and title are returned unchanged.
            if (!string.IsNullOrEmpty(formId))
            {
                ISalePriceDetailListService findService = ServiceFactory.getService(typeof(ISalePriceDetailListService)) as ISalePriceDetailListService;
                ISaleOptionService saleOptionService = ServiceFactory.getService(typeof(ISaleOptionService)) as ISaleOptionService;
                string voucherDate = "";
                // The code is lowercased before the lookup. A code missing from the map makes the
                // Dictionary indexer throw KeyNotFoundException.
                string tableName = InitCodeToTableName()[code.ToLower()];
                // The id is quoted with its single quotes doubled. Only the first row's
                // voucherDate is read.
                string tableSql = " select  voucherDate from " + tableName + " where id='" + formId.Replace("'", "''") + "' ";
                UFTable table = findService.findTable(tableSql);
                if (table.Count > 0)
                {
                    voucherDate = table.DataTable.Rows[0][0].ToString();
                    DateTime? t1 = Convert.ToDateTime(voucherDate);
                    DateTime dateTime = saleOptionService.GetSystemInuseDate();
                    // Only vouchers dated before the system in-use date are redirected; later
                    // vouchers keep the original link.
                    if (t1 < dateTime)
                    {
                        // Requisitions, purchase orders and sales orders keep their link. The four
                        // voucher types below get a new mId query value, code and opening-balance
                        // title, and the returned array carries them to the caller.
                        switch (code.ToLower())
                        {
                            case "pu01": //请购单
                            case "pu02": //采购订单
                            case "sa03": //销售订单
                                break;

                            case "sa04": //发货单
                                url.QueryString["mId"] = "SYS0921";
                                code = "SYS0921";
                                title = "期初销货单";
                                break;

                            case "pu03": //进货单
                                url.QueryString["mId"] = "SYS0923";
                                code = "SYS0923";
                                title = "期初进货单";
                                break;

                            case "st1001": //采购入库单
                                url.QueryString["mId"] = "SYS0931";
                                code = "SYS0931";
                                title = "期初暂估入库单";
                                break;

                            case "st1021": // 销售出库单
                                url.QueryString["mId"] = "SYS0932";
                                code = "SYS0932";
                                title = "期初销售出库单";
                                break;
                            default: break;
                        }
                    }
                }
            }
            // The result order is fixed: url text, then code, then title.
            return new string[] { url.ToString(), code, title };
        }
        
        private Dictionary<string, string> InitCodeToTableName()
        {
            // The map is rebuilt on every call. Both inbound and outbound stock codes map to the
            // same ST_RDRecord table.
            Dictionary<string, string> codeToTable = new Dictionary<string, string>();
            codeToTable["sa03"] = "sa_saleorder";
            codeToTable["sa04"] = "sa_saledelivery";
            codeToTable["pu01"] = "Pu_PurchaseRequisition";
            codeToTable["pu02"] = "PU_PurchaseOrder";
            codeToTable["pu03"] = "PU_PurchaseArrival";
            codeToTable["st1001"] = "ST_RDRecord";
            codeToTable["st1021"] = "ST_RDRecord";
            return codeToTable;
        }
    }
}
