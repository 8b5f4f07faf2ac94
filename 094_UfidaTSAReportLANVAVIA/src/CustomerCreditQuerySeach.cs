/*
 * Wires the client change handler "AnalysisByChanged" onto the analysis-direction control of this
 * report's search view. SetControlState looks at each filter control. For the AnalysisBy item of
 * reference type, it subscribes to the combo's PreRender event, and that handler sets
 * OnRefChanged.
 */
using System;

using Ufida.T.BAP.Web;
using Ufida.T.BAP.Web.Report;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.SA.DTO;
using Ufida.T.SA.DTO.Request;
using Ufida.T.SA.Interface;
using Ufida.T.SM.DTO.Request;
using Ufida.T.SM.DTO.Response;
using Ufida.T.SM.Interface;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SA.DTO.Response;
using Ufida.T.EAP.SearchControl;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.QueryExt.DTO;



namespace Ufida.T.SA.Report.LANVAVIA
{
    public class CustomerCreditQuerySeach : TReportSearchViewBase
    {
        /// <summary>
        /// 初始化查询控件
        /// </summary>
        /// <param name="o"></param>
        protected override void SetControlState(FilterControl o, EventArgs ev)
        {
            RefComboBox refCombo = null;
            // Only the AnalysisBy column is handled; all other columns pass through unchanged.
            switch (o.PlanItem.SearchItem.ColumnName)
            {
                case "AnalysisBy": //分析方向
                    if (o.PlanItem.SearchItem.CtrlInfo.ControlType == ControlType.Reference)//表头用
                    {
                        refCombo = o.SearcherControl1 as RefComboBox;
                        // The handler name is assigned at PreRender instead of here, after the
                        // earlier page events have run.
                        if (refCombo != null) refCombo.PreRender += new EventHandler(SearcherControl1_PreRender);
                    }

                    break;
            }
        }

        private void SearcherControl1_PreRender(object sender, EventArgs e)
        {
            RefComboBox refCombo = sender as RefComboBox;
            if (refCombo != null) refCombo.OnRefChanged = "AnalysisByChanged";
        }

    }
}
