/*
 * Declares a report page whose search panel, querying and display all come from
 * SCMReportWithSimpleSearch, with one member overridden. That override makes the report supply no
 * filter context, so how filtering proceeds depends on what the base class does when
 * GetFilterContext yields null.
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
namespace Ufida.T.ST.Report.LANVAVIA
{
    internal class DelegateDispatchDetailRpt : SCMReportWithSimpleSearch
    {

        #region SendExecute触发方法
        /// <summary>
        /// Returns null on every call, whatever the search state, instead of building a
        /// FilterContext. No other member of the base class is replaced here.
        /// </summary>
        public override FilterContext GetFilterContext()
        {

            return null;
        }

        #endregion
    }
}
