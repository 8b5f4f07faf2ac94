/*
 * Defines a report page on SCMReportWithSimpleSearch that returns no filter context and decides
 * where drill-through clicks lead. Clicks carrying one specific code keep the report URL, and all
 * others are rewritten into a voucher URL.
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
    internal class PurchaseReceiveDetailRpt : SCMReportWithSimpleSearch
    {

        #region SendExecute触发方法
        /// <summary>
        /// Null here means this report builds no FilterContext of its own.
        /// </summary>
        public override FilterContext GetFilterContext()
        {
            return null;
        }
        #endregion

        #region 重写URL连接
        /// <summary>
        /// Code "AA6050" gets the report URL, code and title back unchanged as a three-element
        /// array. Any other code, including null, is handed to ST_ReportUrlHelper, which rewrites
        /// the report URL into a voucher URL.
        /// </summary>
        public override string[] SetBeforeAssociateSpecialInfo(UrlInfo url, string code, string title)
        {

            //OutPut:报表URL地址

            //判断并转换URL
            return code == "AA6050" ?
                (new string[] { url.ToString(), code, title }) : ST_ReportUrlHelper.TransferReportUrlToVoucherUrl(url);
        }
        #endregion

    }
}
