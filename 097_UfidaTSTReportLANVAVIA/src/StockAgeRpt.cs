/*
 * Drives a report page on ReportWithSimpleSearch whose VoucherCode column links to a voucher view,
 * with some methods exposed to client script through AjaxPro. During model building the column
 * handler sets that link and refreshes isUseUrl from the report solution. BeforeAssociate rewrites
 * clicked URLs, and SetState restores the IsIncludeRedVoucher checkbox from the search plan.
 * SetSpecialReportColumn records a marker in the report solution and saves it.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.WebControls;
using Ufida.T.BAP.Web.Report;
using Ufida.T.BAP.Base.Report;
using System.Collections;
using Ufida.T.EAP.Report.Interface;
using System.Web.UI.WebControls;
using System.Web.UI;
using Ufida.T.EAP.Aop;
using AjaxPro;
using Ufida.T.BAP.Web;
using Ufida.T.ST.Interface;
using Ufida.T.EAP.ReportModel;
using Ufida.T.ST.Report.LANVAVIA.Util;
using Ufida.T.BAP.Web.Util;
namespace Ufida.T.ST.Report.LANVAVIA
{
    internal class StockAgeRpt : ReportWithSimpleSearch, IBeforeAssociate
    {
        #region 成员变量
        // 在汇总行上添加url连接
        private bool isUseUrl;
        /// <summary>
        /// 进行设置，配置在汇总行上添加URL连接
        /// </summary>
        public bool IsUseUrl
        {
            get
            {
                return this.isUseUrl;
            }
            set
            {
                this.isUseUrl = value;
            }
        }
        #endregion

        /// <summary>
        /// Returns the stock start date for the current stock function as zero-padded
        /// year-month-day text for client script.
        /// </summary>
        [AjaxMethod]
        public static string GetSystemBeginFormatDate()
        {
            ICommonOfStock icos = ServiceFactory.getService(typeof(ICommonOfStock)) as ICommonOfStock;
            int stockFunction = icos.GetStockFunction();
            DateTime dtBegin = icos.GetSystemBeginDateTime(stockFunction);
            return dtBegin.ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// Overridden to return true unconditionally.
        /// </summary>
        protected override bool ReportSolutionChange
        {
            get
            {
                return true;
            }
        }


        protected override void AddDelegateMethodToReportHelper()
        {

            this.Context.ReportHelper.Instance.onChangeColumnInfoBeforeModelBuilded +=
                new ChangeColumnInfoBeforeModelBuilded(Instance_onChangeColumnInfoBeforeModelBuilded);
        }

        /// <summary>
        /// Only refreshes isUseUrl from the current report solution. The column handler below does
        /// the same on every model build.
        /// </summary>
        protected void CreateRDLC()
        {
            this.isUseUrl = this.Context.ReportSolution.IsUseUrl;
        }

        private void Instance_onChangeColumnInfoBeforeModelBuilded(IList<ReportTableColumnInfo> tcis)
        {
            this.isUseUrl = this.Context.ReportSolution.IsUseUrl;

            foreach (ReportTableColumnInfo ti in tcis)
            {

                if ("VoucherCode".Equals(ti.FieldName, StringComparison.CurrentCultureIgnoreCase))
                {
                    // IsCheckLinkUrl becomes true only when a VoucherCode column exists at some
                    // level.
                    this.IsCheckLinkUrl = true;

                    // The link's voucher-type code and ID come from each row. For example, type
                    // ST1004 and voucherId 57 give
                    // BAPView/Voucher.aspx?mId=ST1004&pId=voucherView&sysId=ST&SourceType=FromReport&VoucherTypeCode=ST1004&ID=57.
                    // The condition pairs the link with VoucherTypeCode equalling SYS0911.
                    ti.LinkUrlIifExpression = "Fields!VoucherTypeCode.Value=\"SYS0911\"";
                    //转换单据
                    ti.Linkurl = "=\"BAPView/Voucher.aspx?mId=\"&System.Convert.ToString(Fields!VoucherTypeCode.Value)&\"&pId=voucherView&sysId=ST&SourceType=FromReport&VoucherTypeCode=\" & System.Convert.ToString(Fields!VoucherTypeCode.Value)&\"&ID=\" & System.Convert.ToString(Fields!voucherId.Value)";
                }

                // Recursion covers columns nested under header groups.
                if (ti.Childs.Count > 0)
                    Instance_onChangeColumnInfoBeforeModelBuilded(ti.Childs);
            }
        }

        #region IBeforeAssociate Members

        /// <summary>
        /// Code "AA6050" passes the URL, code and title through unchanged. Every other code is
        /// turned into a voucher URL by ST_ReportUrlHelper.
        /// </summary>
        public string[] BeforeAssociate(UrlInfo url, string code, string title)
        {

            //判断并转换URL
            if (code == "AA6050")
            {
                string[] reportRet = new string[] { url.ToString(), code, title };
                return reportRet;
            }
            else
            {
                return ST_ReportUrlHelper.TransferReportUrlToVoucherUrl(url);
            }
        }

        #endregion

        // <summary>
        // 在报表方案的自定义信息中记下ReportColumnClick并保存方案。
        // </summary>
        // <param name="urlInfo"></param>
        [AjaxMethod]
        public void SetSpecialReportColumn(UrlInfo urlInfo)
        {
            // Contains is a substring test on the whole Userdefined text, so the marker is
            // appended and the solution saved at most once. For example, "A" becomes
            // "A;ReportColumnClick", and later calls find the marker and do nothing.
            if (!this.Context.ReportSolution.Userdefined.Contains("ReportColumnClick"))
            {
                this.Context.ReportSolution.Userdefined = this.Context.ReportSolution.Userdefined + ";" + "ReportColumnClick";
                this.Context.ReportService.EditReportSolution(this.Context.ReportSolution);
            }
        }

        /// <summary>
        /// The empty body replaces the base implementation, so none of its code runs when advanced
        /// search is clicked on this page.
        /// </summary>
        protected override void ClearSimpleSearchValueWhenAdvancedSearchClick()
        {
        }

        public override void SetState()
        {
            base.SetState();
            // Runs after base.SetState. The checkbox is touched only when the search plan has an
            // IsIncludeRedVoucher item, and it ends up checked only for a begin value of exactly
            // "1".
            if (this.Context.SearchPlanInfo.SearchPlanItems["IsIncludeRedVoucher"] != null)
            {
                CheckBox cbRedo = this.SearchManager.FindFilterControlByName<CheckBox>("IsIncludeRedVoucher");
                if (cbRedo != null)
                {
                    if (this.Context.SearchPlanInfo.SearchPlanItems["IsIncludeRedVoucher"].BeginValue == "1")
                    {
                        cbRedo.Checked = true;
                    }
                    else
                    {
                        cbRedo.Checked = false;
                    }
                }
            }
        }
    }
}
