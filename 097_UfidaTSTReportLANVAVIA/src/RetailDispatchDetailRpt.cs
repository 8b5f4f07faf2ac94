/*
 * Declares a retail dispatch detail report on the simple-search base whose only change is the
 * filter context it supplies.
 */
using Ufida.T.BAP.Lib.Report.Common;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.WCFServiceTest.ContractReportService;
using Ufida.T.BAP.Lib.Report.Framework;
using Ufida.T.EAP.Report.Model;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.BAP.Lib;
using Ufida.T.EAP.ReportModel;
using Ufida.T.ST.DTO;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.LANVAVIA.UA;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.BAP.WCFServiceTest.CommonService;
namespace Ufida.T.ST.Report.LANVAVIA
{
    class RetailDispatchDetailRpt : SCMReportWithSimpleSearch
    {
        /// <summary>
        /// Returns null on every call in place of the filter context the base class would provide.
        /// </summary>
        public override Ufida.T.BAP.Base.Report.FilterContext GetFilterContext()
        {
            return null;
        }
    }
}
