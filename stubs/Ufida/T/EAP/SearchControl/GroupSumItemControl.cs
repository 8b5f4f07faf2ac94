// Stand-in for the platform's grouping panel of a report search (Ufida.T.EAP.SearchControl.GroupSumItemControl).
using System.Web.UI.WebControls;

namespace Ufida.T.EAP.SearchControl
{
    public class GroupSumItemControl : Panel
    {
        /// <summary>How many groupings may be spread across the report.</summary>
        public int MaxHorizontalCount { get; set; }
        /// <summary>A field cannot be both a grouping and a filter.</summary>
        public bool IsMutexWithFilter { get; set; }
    }
}
