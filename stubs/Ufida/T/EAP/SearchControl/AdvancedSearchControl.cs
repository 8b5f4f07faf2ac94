// Stand-in for the platform's advanced search control (Ufida.T.EAP.SearchControl.AdvancedSearchControl): a search plan control within a panel.
using System.Web.UI.WebControls;

namespace Ufida.T.EAP.SearchControl
{
    public class AdvancedSearchControl : WebControl
    {
        public SearchPlanControl SearchPlanControl { get; set; } = new SearchPlanControl();
    }
}
