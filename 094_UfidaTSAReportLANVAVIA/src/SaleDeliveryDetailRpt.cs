/*
 * Sale delivery detail report page. It supplies no filter context and lets the thisBalanceIntegral
 * column show only for members outside invoice accounting who hold the SA4002
 * Member.BalanceIntegral right. It writes those display flags onto the current report solution.
 * BeforeAssociate reroutes a drill-through on saleDeliveryCode to SYS0921 when the delivery
 * predates the system open date.
 */
using System;
using System.Collections.Generic;
using Ufida.T.BAP.Web.Report;
using Ufida.T.DI.Helper;
using Ufida.T.BAP.Web.Report.Helper;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataBase;
using Ufida.T.EAP.Domains;
using System.Collections;
using Ufida.T.BAP.Web.Util;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.EAP.ReportModel;
using Ufida.T.SA.Report.Business;
using Ufida.T.SA.Report.DTO;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.Excel;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.DTO;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.BAP.Constant;
using Ufida.T.EAP.Report.Model;
using Ufida.T.SA.Report.Interface;
using ISaleDeliveryService = Ufida.T.SA.Interface.ISaleDeliveryService;
using Ufida.T.BAP.Web.Report.UITemplate;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Report.Business;
using Ufida.T.SA.DTO;
using Ufida.T.ST.DTO;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Report.Interface;
using Ufida.T.LANVAVIA.Util;
using Ufida.T.EAP.Util;
using System.Web;
using Ufida.T.SA.Util;

namespace Ufida.T.SA.Report.LANVAVIA
{
    public class SaleDeliveryDetailRpt : SAReportWithSimpleSearchBase,IBeforeAssociate
    {
        /// <summary>
        /// 报表获取过滤器上下文时触发。
        /// </summary>
        /// <returns></returns>
        public override Ufida.T.BAP.Base.Report.FilterContext GetFilterContext()
        {
            return null;
        }
        
        /// <summary>
        /// Starts from GetControlCols, adds one flag for thisBalanceIntegral, and converts the
        /// entries into a column-to-visibility map.
        /// </summary>
        public override void InitColumn()
        {
            string strSolutionID = this.Context.QueryString["SolutionID"];
            IList<String> boolItems = new List<string>();
            boolItems = GetControlCols();

            bool bIsAccount = SAAuthHelper.IsInvoiceAccount();
            bool bIsMember = SAAuthHelper.IsMember();
            bool bIsBalanceIntegral = SAAuthHelper.IsHaveLatestAndInvSCostGroupAuth("SA4002", "Member.BalanceIntegral");
            GroupColumnInfoCollection groupInfos = TReportControler.GetGroupColumnInfoCollectionFromReportSolution(this.Context.ReportSolution);
            // Example: a member with the right in delivery accounting gets
            // "thisBalanceIntegral:1"; the same user in invoice accounting gets ":0".
            if (bIsMember && !bIsAccount && bIsBalanceIntegral != false)
            {
                boolItems.Add("thisBalanceIntegral:1");
            }
            else
            {
                boolItems.Add("thisBalanceIntegral:0");
            }

            Dictionary<string, bool> columnDisplayDic = SAAuthHelper.GetColumnDisplayDic(boolItems);
            if (columnDisplayDic.Count > 0)
            {
                // The map is stored on the solution identified by the ReportSolution ID; an empty
                // map skips the write.
                this.Context.ReportService.SetCanDisplayForTableCol((((Ufida.T.EAP.Domains.DTO)this.Context.ReportSolution).ID).ToString(), columnDisplayDic);
            }

            ReportSolutionChange = true;
        }

        //隐藏列
        public IList<string> GetControlCols()
        {
            IList<string> boolItems = new List<string>();

            return boolItems;
        }

        /// <summary>
        /// Rerouting applies only when there is no SaleOrderID and FromField is exactly
        /// "saleDeliveryCode"; in every other case the URL, code and title come back unchanged.
        /// </summary>
        public string[] BeforeAssociate(Ufida.T.BAP.Web.Util.UrlInfo url, string code, string title)
        {
            string strPeriod = null;
            string strId = url.QueryString["Id"];
            string strField = url.QueryString["FromField"];
            string strSearchId = url.QueryString["SaleOrderID"];
            string strUrl = url.ToString();
            DateTime openDate = GetSystemOption.GetOpenDate();
            //strField不为null strField.Equals(saleDeliveryCode)
            if (string.IsNullOrEmpty(strSearchId) && !string.IsNullOrEmpty(strField) && strField.Equals("saleDeliveryCode"))
            {
                ISaleDeliveryService oSM = ServiceFactory.getService(typeof(ISaleDeliveryService)) as ISaleDeliveryService;
                // The id has its quotes doubled; a null id formats as an empty string, giving
                // Id=''.
                UFTable table = ((IEntityFindService<SaleDeliveryDTO>)oSM).FindTable(@"[SaleDeliveryDTO].voucherDate", string.Format(@" [SaleDeliveryDTO].Id='{0}'", strId == null ? null : strId.Replace("'", "''")));

                if (table.Count > 0)
                {
                    strPeriod = table[0][0].ToString();
                }
            }
            // Also requires a voucher date to have been found.
            if (string.IsNullOrEmpty(strSearchId) && !string.IsNullOrEmpty(strField) && strField == "saleDeliveryCode" && !string.IsNullOrEmpty(strPeriod))
            {
                //获取启用日期
               if (Convert.ToDateTime(strPeriod) < openDate)
                {                   
                    // Replaces every case-sensitive "SA04" in the URL text, and takes the title
                    // from the SA resource.
                    strUrl = strUrl.Replace("SA04", "SYS0921");
                    code = "SYS0921";
                    title = HttpContext.GetGlobalResourceObject("SA", "ClientTip_Common_OrigSaleDeliveryEdit").ToString();
                }
            }
            string[] strResult = { strUrl, code, title };
            return strResult;
        }

    }
}
