// Stand-in for the platform's report search dialog (Ufida.T.BAP.Web.Report.TReportSearchViewBase): the report page hands it
// its search (Personalize), and it calls SetControlState for each filter control and PersonalizeReportSearchControl once they
// are built; the report page's search panel shows the filters and buttons as the dialog leaves them.
using System;
using System.Web.UI;
using Ufida.T.EAP.SearchControl;

namespace Ufida.T.BAP.Web.Report
{
    public class TReportSearchViewBase : Page
    {
        public TReportSearchViewBase()
        {
            BtnPanel = new System.Web.UI.WebControls.Panel();
            SearchButton = new System.Web.UI.WebControls.Button();
            SearchSetButton = new System.Web.UI.WebControls.Button();
            ReportColumnSetButton = new System.Web.UI.WebControls.Button();
        }

        /// <summary>The dialog's steps over the report page's search: Init, InitPage, each filter's state, the personal settings.</summary>
        public void Personalize(SearchManager searchManager, TReportSearchControllerContext searchContext)
        {
            SearchManager = searchManager;
            Init(searchContext);
            InitPage();
            foreach (FilterControl filter in searchManager.SearchControl.FilterControls)
                SetControlState(filter, EventArgs.Empty);
            PersonalizeReportSearchControl();
        }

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
