/*
 * Decides, when a report's columns are set up, whether the column thisBalanceIntegral may be
 * shown. InitColumn starts from the empty list that GetControlCols returns and adds one
 * "name:flag" entry. It sets flag 1 only when the report solution is grouped by VoucherCode alone
 * and three SAAuthHelper checks pass. SAAuthHelper.GetColumnDisplayDic then turns the list into a
 * display dictionary. That dictionary is sent to the report service for the current solution, and
 * the solution is marked as changed.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.ReportModel;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.SA.Report.Interface;
using Ufida.T.EAP.Domains;
using Ufida.T.BAP.Base.Report;
using System.Collections;
using Ufida.T.BAP.Web.SearchControl;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Report.Model;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.SearchControl;

namespace Ufida.T.SA.Report.LANVAVIA
{
    public class SaleInvoiceSumRpt : SAReportWithSimpleSearchBase
    {
        /// <summary>
        /// No filter context is supplied for this report.
        /// </summary>
        public override FilterContext GetFilterContext()
        {
            return null;
        }

        public override void InitColumn()
        {
            String solutionId = this.Context.QueryString["SolutionID"];
            IList<String> controledCols = new List<String>();
            controledCols = GetControlCols();

            {
                bool isInvoiceAccount = SAAuthHelper.IsInvoiceAccount();
                bool isMemberBalanceIntegral = SAAuthHelper.IsMember();
                bool isShowLatestCost = SAAuthHelper.IsHaveLatestAndInvSCostGroupAuth("SA6010", "Member.BalanceIntegral");
                // A null collection, no grouping column or several grouping columns all lead to
                // thisBalanceIntegral:0.
                GroupColumnInfoCollection groupCols = TReportControler.GetGroupColumnInfoCollectionFromReportSolution(this.Context.ReportSolution);
                if (groupCols != null && groupCols.GroupColumnInfos.Count == 1)
                {
                    if (groupCols.GroupColumnInfos[0].FieldName == "VoucherCode")
                    {
                        // All three checks must be true for flag 1. For example, with invoice
                        // accounting and membership on but no SA6010 "Member.BalanceIntegral"
                        // permission, the entry is thisBalanceIntegral:0.
                        if (isMemberBalanceIntegral != false && isInvoiceAccount != false && isShowLatestCost != false)
                        {
                            controledCols.Add("thisBalanceIntegral:1");
                        }
                        else
                        {
                            controledCols.Add("thisBalanceIntegral:0");
                        }
                    }
                    else
                    {
                        controledCols.Add("thisBalanceIntegral:0");
                    }
                }
                else
                {
                    controledCols.Add("thisBalanceIntegral:0");
                }
            }

            // With an empty dictionary the service is not called, so stored display settings stay
            // as they are.
            Dictionary<string, bool> dic = SAAuthHelper.GetColumnDisplayDic(controledCols);
            if (dic.Count > 0)
            {
                this.Context.ReportService.SetCanDisplayForTableCol(this.Context.ReportSolution.ID.ToString(), dic);
            }
            ReportSolutionChange = true;

        }

        /// <summary>
        /// Always returns an empty list, so InitColumn's only entry is the thisBalanceIntegral one.
        /// </summary>
        public IList<String> GetControlCols()
        {
            return new List<String>();
        }

        /// <summary>
        /// Returns the URL text, the code and the tab text unchanged, in that order.
        /// </summary>
        public string[] BeforeAssociate(Ufida.T.LANVAVIA.Util.UrlInfo url, string code, string tabText)
        {
            return new string[] { url.ToString(), code, tabText };
        }
    }
}
