/*
 * Sets up the sale invoice execution report's columns, where only the member balance-integral
 * entry is controlled. It shows only when the report is grouped by exactly one column,
 * SaleInvoice.VoucherCode, membership is on, IsInvoiceAccount is true and the user has the SA8009
 * member permission. The resulting display map is applied to the report solution.
 */
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.Report.LANVAVIA;
using Ufida.T.SA.Interface;
using Ufida.T.BAP.Web.Report;
using Ufida.T.BAP.Web;
using Ufida.T.LANVAVIA.Util;
using Ufida.T.EAP.ReportModel;
using Ufida.T.SM.IVUap.Temp;
using Ufida.T.BAP.Base.Auth;
using Ufida.T.EAP.Framework.DataStruct;
using Ufida.T.BAP.Web.Util;
using Ufida.T.EAP.Report.Model;
using Ufida.T.EAP.LANVAVIA.Report;
using Ufida.T.EAP.LANVAVIA.Report.Auth;


namespace Ufida.T.SA.Report.LANVAVIA
{
    public class SaleInvoiceExecuteRpt : SAReportWithSimpleSearchBase
    {
        public override void InitColumn()
        {
            string solutionID = Context.QueryString["SolutionID"];

            IList<string> controlCols = new List<string>();
            // GetControlCols returns an empty list, so the balance-integral entry added below is
            // the only control entry.
            controlCols = GetControlCols();

            
            bool isInvoiceAccount = SAAuthHelper.IsInvoiceAccount();  //是否开票核算
            bool isMemberOn = SAAuthHelper.IsMember();  //是否启用会员
            bool havememinfo = SAAuthHelper.IsHaveLatestAndInvSCostGroupAuth("SA8009", "Member.BalanceIntegral"); //是否有销售发票会员查看权限

            GroupColumnInfoCollection columnInfos = TReportControler.GetGroupColumnInfoCollectionFromReportSolution(Context.ReportSolution);
            if (columnInfos != null && columnInfos.GroupColumnInfos.Count == 1)
            {
                // Unlike the delivery report, this one requires IsInvoiceAccount to be true.
                if (columnInfos.GroupColumnInfos[0].FieldName == "SaleInvoice.VoucherCode" && isMemberOn == true && isInvoiceAccount == true && havememinfo==true)      //是否启用会员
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

            // The map is applied only when non-empty; the solution is still marked as changed
            // either way.
            Dictionary<string, bool> colDisplayDic = SAAuthHelper.GetColumnDisplayDic(controlCols);
            if (colDisplayDic.Count > 0)
            {
                Context.ReportService.SetCanDisplayForTableCol(Context.ReportSolution.ID.ToString(), colDisplayDic);
            }
            this.ReportSolutionChange = true;
        }
        /// <summary>
        /// 操作组
        /// </summary>
        /// <returns></returns>
        public IList<string> GetControlCols()
        {
            IList<string> colskeys = new List<string>();

            return colskeys;
        }

        /// <summary>
        /// Returns the URL, code and tab text unchanged as a three-element array, with no lookup or
        /// redirect.
        /// </summary>
        public string[] BeforeAssociate(Ufida.T.LANVAVIA.Util.UrlInfo url, string code, string tabText)
        {
            return new string[] { url.ToString(), code, tabText };
        }
    }
}
