/*
 * Defines a report page on SCMReportWithSimpleSearch that returns no filter context and customises
 * drill-through links. Clicks on rows of two voucher types go straight to a voucher URL, and
 * everything else follows the base class behaviour.
 */
using Ufida.T.LANVAVIA.UA;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.Web.Report;
using System.Web.UI;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.Voucher.WebComponent;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.Privilege.DTO;

using Ufida.T.EAP.Domains.SearchDataStructure;
using Ufida.T.EAP.Domains;

using Ufida.T.EAP.Report.Model;
using Ufida.T.EAP.QueryExt;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.EAP.Report.DTO;
using EAP.Voucher.CtrlSolution;
using Ufida.T.EAP.ReportModel;


using Ufida.T.ST.BD;
using Ufida.T.SM.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.SM.Interface;
using Ufida.T.DI.DTO;
using Ufida.T.EAP.SearchControl;
using Ufida.T.DI.Interface;
using Ufida.T.LANVAVIA.UA.RecordQuery;
using Ufida.T.AA.Interface;

using Ufida.T.Approval.DTO;
using Ufida.T.Validate.Interface;
using Ufida.T.EAP.Util.BAPUtils;
using Ufida.T.AA.BaseProfile;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.BAP.Web.Report;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.EAP.Pkm;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.LANVAVIA.Util;
using Ufida.T.LANVAVIA.TraceBack;
using Ufida.T.ST.Report.LANVAVIA.Util;
namespace Ufida.T.ST.Report.LANVAVIA
{
    internal class SaleDispatchDetailRpt : SCMReportWithSimpleSearch
    {

        #region SendExecute触发方法
        /// <summary>
        /// Returns null, so this class builds no FilterContext.
        /// </summary>
        public override FilterContext GetFilterContext()
        {

            return null;
        }
        #endregion

        #region 重写URL连接
        /// <summary>
        /// Reads VoucherTypeCode from the clicked URL's query string. ST1021 and SYS0932 are
        /// converted to a voucher URL by ST_ReportUrlHelper. A missing or empty code, or any other
        /// code, falls through to base.SetBeforeAssociateSpecialInfo with the original arguments.
        /// </summary>
        public override string[] SetBeforeAssociateSpecialInfo(UrlInfo url, string code, string title)
        {

            //OutPut:报表URL地址

            string vtCode = url.QueryString["VoucherTypeCode"];
            if (!string.IsNullOrEmpty(vtCode))
            {
                if (vtCode == "ST1021" || vtCode == "SYS0932")
                {
                    return ST_ReportUrlHelper.TransferReportUrlToVoucherUrl(url);
                }
            }
            return base.SetBeforeAssociateSpecialInfo(url, code, title);
        }
        #endregion



    }
}
