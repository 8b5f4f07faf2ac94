/*
 * A material turnover report on the simple-search base. It supplies no filter context and sends
 * drill-through URLs to the voucher URL helper. It keeps simple-search values when the advanced
 * search is opened. After the base sets control state, it restores the AnalysisMethod reference
 * box from the saved search plan.
 */
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.Web;
using Ufida.T.BAP.Web.Report;
using Ufida.T.BAP.Web.Util;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.Report.Model;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.ST.Report.LANVAVIA.Util;
using Ufida.T.ST.Interface;
using Ufida.T.EAP.Report.DTO.SearchModel;
using Ufida.T.EAP.ReportModel;
using Ufida.T.BAP.Web.WebComponent;
using Ufida.T.LANVAVIA.UA;
using Ufida.T.EAP.SearchControl;
using Ufida.T.EAP.WebControls;
using Ufida.T.QueryRef.DTO;
using Ufida.T.CommonSearch.Model;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Common;
using Ufida.T.EAP.QueryExt.Model;
using Ufida.T.EAP.QueryExt.DTO;

namespace Ufida.T.ST.Report.LANVAVIA
{
    class MaterialTurnoverRpt : ReportWithSimpleSearch
    {
        public override FilterContext GetFilterContext()
        {
            return null;
        }

        #region IBeforeAssociate 成员
        /// <summary>
        /// 前置报表查询
        /// </summary>
        /// <param name="url"></param>
        /// <param name="code"></param>
        /// <param name="title"></param>
        /// <returns></returns>
        public string[] BeforeAssociate(UrlInfo url, string code, string title)
        {
            return ST_ReportUrlHelper.TransferReportUrlToVoucherUrl(url);
        }
        #endregion

        /// <summary>
        /// Left empty so values typed in the simple search survive a switch to advanced search.
        /// </summary>
        protected override void ClearSimpleSearchValueWhenAdvancedSearchClick()
        {
        }

        public override void SetState()
        {
            base.SetState();
            // Restores the control only if the plan has the item and the control exists on the
            // page.
            if (Context.SearchPlanInfo.SearchPlanItems["AnalysisMethod"] != null)
            {
                RefComboBox refAnalysisMethods = SearchManager.FindFilterControlByName<RefComboBox>("AnalysisMethod");
                if (refAnalysisMethods != null)
                {
                    // Value and Text are both copied so the stored key and the displayed label
                    // agree.
                    refAnalysisMethods.Value = Context.SearchPlanInfo.SearchPlanItems["AnalysisMethod"].BeginValue;
                    refAnalysisMethods.Text = Context.SearchPlanInfo.SearchPlanItems["AnalysisMethod"].BeginText;
                }
            }
        }
    }
}
