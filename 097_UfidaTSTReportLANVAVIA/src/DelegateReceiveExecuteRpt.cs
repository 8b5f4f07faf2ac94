/*
 * Declares a simple-search report that adds nothing to its base class.
 */
using Ufida.T.BAP.Web.Report;
using Ufida.T.BAP.Base.Report;
using Ufida.T.LANVAVIA.UA;
using Ufida.T.BAP.Web;

namespace Ufida.T.ST.Report.LANVAVIA
{
    class DelegateReceiveExecuteRpt : SCMReportWithSimpleSearch
    {
    }
}
