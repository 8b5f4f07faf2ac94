// Stand-in for the platform's search plan control (Ufida.T.EAP.SearchControl.SearchPlanControl): its filters by field name
// and its panels.
using System;
using System.Collections.Generic;
using System.Web.UI.WebControls;

namespace Ufida.T.EAP.SearchControl
{
    public class SearchPlanControl : WebControl
    {
        public SearchPlanControl()
        {
            FilterControls = new FilterControlCollection();
            ReportFilterItemControl = new Panel();
            GroupSumItemControl = new GroupSumItemControl();
            ReportOptionControl = new ReportOptionControl();
        }

        public FilterControlCollection FilterControls { get; private set; }
        public FilterControl FilterControl { get; set; }
        public Panel ReportFilterItemControl { get; private set; }
        public GroupSumItemControl GroupSumItemControl { get; private set; }
        public ReportOptionControl ReportOptionControl { get; private set; }
    }
}
