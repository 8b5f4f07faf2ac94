// Stand-in for the platform's report option panel of a search control (Ufida.T.EAP.SearchControl.ReportOptionControl).
using System.Web.UI.WebControls;

namespace Ufida.T.EAP.SearchControl
{
    public class ReportOptionControl : WebControl
    {
        public ReportOptionControl()
        {
            DisplayStylePanel = new Panel();
        }

        public Panel DisplayStylePanel { get; private set; }
    }
}
