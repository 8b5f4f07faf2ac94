/*
 * Controls which result columns a simple-search report shows, and maps drill-through links to
 * voucher pages. For each of IsArrival, IsInvoice and IsPayment that is present in the search
 * plan, InitColumn builds a column list, widens it according to the multi-unit and multi-currency
 * account settings, and marks those columns shown or hidden for the current user.
 * SetBeforeAssociateSpecialInfo sends a clicked link to a voucher URL, a payment-document page or
 * its unchanged URL, depending on its voucher type code.
 */
using System;
using System.Collections.Generic;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.Web.Report;
using Ufida.T.BAP.Web;
using Ufida.T.BAP.Web.WebControl;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.Query.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.LANVAVIA.UA;
using System.Collections;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.BAP.Web.Util;

namespace Ufida.T.ST.Report.LANVAVIA
{
    class RDSTempValueRpt : SCMReportWithSimpleSearch
    {
        /// <summary>
        /// One list object is cleared and refilled for each flag, so each
        /// SetCanDisplayForTableColsByUser call gets only that flag's columns. A flag that is
        /// absent from the search plan leaves its columns untouched.
        /// </summary>
        public override void InitColumn()
        {
            // Both settings are read once here and reused for all three column groups.
            bool bIsMulti = IsMultiCurrency();
            bool bIsUsedMultiUnit = HaveUsedMultiUnit();
            List<string> list = new List<string>();
            Hashtable solutions = new Hashtable();
            if (this.Context.SearchPlanInfo.SearchPlanItems["IsArrival"] != null)
            {
                list.Clear();
                /*期初暂估单*关联暂估单到达*/
                list.Add("ArrivalVoucherCode");
                list.Add("ArrivalBaseQuantity");//到达(暂估单确认)数量-主
                list.Add("ArrivalOrigAmount");//到达(暂估单确认)金额
                list.Add("ArrivalOrigTaxAmount");//到达(暂估单确认)价税合计
                list.Add("UnArrivalBaseQuantity");//未到达(暂估单确认)数量-主
                list.Add("UnArrivalOrigAmount");//未到达(暂估单确认)金额 
                list.Add("UnArrivalTaxAmount");//未到达(暂估单确认)价税合计 
                if (bIsUsedMultiUnit)
                {
                    list.Add("ArrivalQuantity");//到达数量 
                    list.Add("ArrivalSubQuantity");//到达辅计量数量 
                    list.Add("UnArrivalQuantity");//未到达数量  
                    list.Add("UnArrivalSubQuantity");//未到达辅计量数量
                }
                if (bIsMulti)
                {
                    list.Add("ArrivalAmount");//到达(暂估单确认)本位币金额
                    list.Add("ArrivalTaxAmount");//到达(暂估单确认)本位币价税合计
                }
                // Only BeginValue "1" shows the columns, and any other value hides them. For
                // example, with IsArrival "1", multi-unit on and multi-currency off, 7 + 4 = 11
                // arrival columns are made displayable.
                if (Context.SearchPlanInfo.SearchPlanItems["IsArrival"].BeginValue == "1")
                {
                    this.Context.ReportService.SetCanDisplayForTableColsByUser(
                        Context.ReportName, Context.UserID, list, true);
                }
                else
                {
                    this.Context.ReportService.SetCanDisplayForTableColsByUser(
                        Context.ReportName, Context.UserID, list, false);
                }
                // Set after each column group that was processed.
                this.ReportSolutionChange = true;
            }

            if (this.Context.SearchPlanInfo.SearchPlanItems["IsInvoice"] != null)
            {
                list.Clear();
                /*期初暂估单*关联暂估单发票*/
                list.Add("InvoiceVoucherCode");//关联发票单据号 
                list.Add("InvoiceBaseQuantity");//发票结算数量-主
                list.Add("InvoiceOrigAmount");//发票结算金额
                list.Add("InvoiceOrigTaxAmount");//发票价税合计
                list.Add("UnInvoiceBaseQuantity"); //未结算数量-主
                list.Add("UnInvoiceOrigAmount");//未结算金额 
                list.Add("UnInvoiceOrigTaxAmount");//未结算价税合计

                if (bIsUsedMultiUnit)
                {
                    list.Add("InvoiceQuantity");//发票结算数量 
                    list.Add("InvoiceSubQuantity");//发票结算辅计量数量 
                    list.Add("UnInvoiceQuantity");//未结算数量 
                    list.Add("UnInvoiceSubQuantity");//未结算辅计量数量
                }
                if (bIsMulti)
                {
                    list.Add("InvoiceAmount");//发票结算本位币金额
                    list.Add("InvoiceTaxAmount");//发票本位币价税合计
                }

                // Invoice group: 7 base columns, 4 more with multi-unit and 2 more with
                // multi-currency, so at most 13.
                if (Context.SearchPlanInfo.SearchPlanItems["IsInvoice"].BeginValue == "1")
                {
                    this.Context.ReportService.SetCanDisplayForTableColsByUser(
                        Context.ReportName, Context.UserID, list, true);
                }
                else
                {
                    this.Context.ReportService.SetCanDisplayForTableColsByUser(
                        Context.ReportName, Context.UserID, list, false);
                }
                this.ReportSolutionChange = true;
            }

            if (this.Context.SearchPlanInfo.SearchPlanItems["IsPayment"] != null)
            {
                list.Clear();
                /*期初暂估单*关联上下游单据的暂估单*/
                list.Add("PaymentVoucherCode");//关联应付付款单号 
                list.Add("PaymentOrigAmount");//关联支付金额
                list.Add("UnPaymentOrigAmount");//未关联支付金额
                if (bIsMulti)
                {
                    list.Add("PaymentAmount");//关联支付本位币金额
                    list.Add("UnPaymentAmount");//未关联支付本位币金额
                }

                // The payment group has no quantity columns, so only multi-currency widens it: 3
                // columns, or 5 with it.
                if (Context.SearchPlanInfo.SearchPlanItems["IsPayment"].BeginValue == "1")
                {
                    this.Context.ReportService.SetCanDisplayForTableColsByUser(
                        Context.ReportName, Context.UserID, list, true);
                }
                else
                {
                    this.Context.ReportService.SetCanDisplayForTableColsByUser(
                        Context.ReportName, Context.UserID, list, false);
                }
                this.ReportSolutionChange = true;
            }

        }

        // 判断是否启用多币种
        public static bool IsMultiCurrency()
        {
            // Only the exact value "1" counts as enabled; any other value gives false.
            IAccountOptionService service = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            AccInformationDTO acc = service.GetAccountInfo("", "IsMultiCurrency");
            if (acc.Value == "1")
                return true;

            return false;
        }

        //判断单据是否都是单计量的
        public static bool HaveUsedMultiUnit()
        {
            // Same check for HaveUsedMultiUnit: only "1" adds the multi-unit columns.
            IAccountOptionService service = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            AccInformationDTO acc = service.GetAccountInfo("", "HaveUsedMultiUnit");
            if (acc.Value == "1")
                return true;
            return false;
        }

        /// <summary>
        /// Empty body with no base call, so nothing happens at this point.
        /// </summary>
        protected override void ClearSimpleSearchValueWhenAdvancedSearchClick()
        {
        }

        public override String[] SetBeforeAssociateSpecialInfo(UrlInfo url,
                                                           String code,
                                                           String title)
        {
            #region 单据关联界面
            // These voucher types go through the shared helper that turns a report URL into a
            // voucher URL.
            if (url.QueryString["vouchertypecode"] == "gl0101"
                || url.QueryString["vouchertypecode"] == "SYS0931"
                || url.QueryString["vouchertypecode"] == "SYS0923"
                || url.QueryString["vouchertypecode"] == "ST1001"
                || url.QueryString["vouchertypecode"] == "ST1001"
                || url.QueryString["vouchertypecode"] == "SA03"
                || url.QueryString["vouchertypecode"] == "PU03"
                || url.QueryString["vouchertypecode"] == "PU04")
            {
                return Util.ST_ReportUrlHelper.TransferReportUrlToVoucherUrl(url);
            }

            else if (url.QueryString["vouchertypecode"] == "ARAP02")
            {
                //付款单关联
                string id = string.Empty;

                string url2 = string.Empty;
                System.Collections.Specialized.NameValueCollection urlQueryString = url.QueryString;
                // The payment code from the URL is looked up, with quotes doubled, to get the
                // document id, and the first match is used. That id goes into a fixed ARAP02
                // voucher-view URL marked SourceType=FromReport.
                String paymentVoucherCode = urlQueryString["paymentVoucherCode"].ToString();
                Ufida.T.ARAP.Interface.IArapReceivePayment openReceivePaymentService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.ARAP.Interface.IArapReceivePayment)) as Ufida.T.ARAP.Interface.IArapReceivePayment;
                System.Collections.IList list = openReceivePaymentService.FindList(" ArapReceivePaymentDTO.ID ", " ArapReceivePaymentDTO.Code='" + paymentVoucherCode.Replace("'", "''") + "'");
                Ufida.T.ARAP.DTO.ArapReceivePaymentDTO paymentvoucher = list[0] as Ufida.T.ARAP.DTO.ArapReceivePaymentDTO;

                id = paymentvoucher.ID.ToString();

                url2 = "BAPView/Voucher.aspx?mId=ARAP02&sysId=ARAP&pId=voucherView&SourceType=FromReport";
                // Same three-part result as the other branches: URL, code, title.
                return new string[] { UrlInfo.GetRelationPath() + url2 + "&ID=" + id, code, title };
            }
            else
            {
                // Any other voucher type keeps its original URL.
                return new string[] { url.ToString(), code, title };
            }

            #endregion
        }

    }
}
