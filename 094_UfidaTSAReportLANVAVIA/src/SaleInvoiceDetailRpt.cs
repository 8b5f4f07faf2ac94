/*
 * Sale invoice detail report page. It supplies no filter context and lets the thisBalanceIntegral
 * column show only for members in invoice accounting who hold the SA4010 Member.BalanceIntegral
 * right. Those display flags are written onto the current report solution. Its BeforeAssociate
 * takes Ufida.T.LANVAVIA.Util.UrlInfo and always returns an empty array.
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
    public class SaleInvoiceDetailRpt : SAReportWithSimpleSearchBase
    {
        /// <summary>
        /// 报表获取过滤器上下文时触发。
        /// </summary>
        /// <returns></returns>
        public override Ufida.T.BAP.Base.Report.FilterContext GetFilterContext()
        {
            return null;
        }
        
        public override void InitColumn()
        {
            string strSolutionID = this.Context.QueryString["SolutionID"];
            IList<String> boolItems = new List<string>();
            boolItems = GetControlCols();

            bool bIsAccount = SAAuthHelper.IsInvoiceAccount();
            bool bIsMember = SAAuthHelper.IsMember();
            bool bIsBalanceIntegral = SAAuthHelper.IsHaveLatestAndInvSCostGroupAuth("SA4010", "Member.BalanceIntegral");
            GroupColumnInfoCollection groupInfos = TReportControler.GetGroupColumnInfoCollectionFromReportSolution(this.Context.ReportSolution);
            // Mirrors SaleDeliveryDetailRpt, but requires invoice accounting instead of excluding
            // it.
            if (bIsMember && bIsAccount != false && bIsBalanceIntegral != false)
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
                // An empty map skips the write to the solution.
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

        public string[] BeforeAssociate(Ufida.T.LANVAVIA.Util.UrlInfo url, string code, string tabText)
        {
            // Returns an array of length zero, not the usual URL, code and title triple.
            return new string[] { };
        }
    }
}
