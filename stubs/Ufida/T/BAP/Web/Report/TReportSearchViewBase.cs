// Stand-in for the platform's report search dialog (Ufida.T.BAP.Web.Report.TReportSearchViewBase): the page calls
// SetControlState for each filter control it builds and PersonalizeReportSearchControl once they are built.
using System;
using System.Web.UI;
using Ufida.T.EAP.SearchControl;

namespace Ufida.T.BAP.Web.Report
{
    public class TReportSearchViewBase : Page
    {
        public System.Web.UI.WebControls.Panel BtnPanel { get; set; }
        public System.Web.UI.WebControls.Button SearchButton { get; set; }
        public System.Web.UI.WebControls.Button SearchSetButton { get; set; }
        public System.Web.UI.WebControls.Button ReportColumnSetButton { get; set; }
        public SearchManager SearchManager { get; set; }
        public ReportSearchControl SearchControl { get { return SearchManager == null ? null : SearchManager.SearchControl as ReportSearchControl; } }

        protected virtual void SetControlState(FilterControl o, EventArgs ev)
        {
        }

        protected virtual void PersonalizeReportSearchControl()
        {
        }

        public TReportSearchControllerContext SearchContext { get; set; }

        /// <summary>The host hands the dialog its report and search.</summary>
        public new virtual void Init(TReportSearchControllerContext searchContext)
        {
            SearchContext = searchContext;
        }

        public virtual void InitPage()
        {
        }
    }
}
