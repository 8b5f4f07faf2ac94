// Stand-in for the platform's filter of a search control (Ufida.T.EAP.SearchControl.FilterControl): the field it filters
// and the controls that edit its begin and end values.
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Ufida.T.EAP.SearchControl
{
    public class FilterControl : WebControl
    {
        /// <summary>The value chosen in the filter (the id of the chosen row).</summary>
        public string SelectValue { get; set; }
        public Control SearcherControl2 { get { return EndControl; } }
        /// <summary>The plan item the filter edits.</summary>
        public Ufida.T.EAP.QueryExt.DTO.SearchPlanItem PlanItem { get; set; }
        public Control SearcherControl1 { get { return BeginControl; } }
        /// <summary>Empties the filter: its plan item's values.</summary>
        public void ClearValue()
        {
            if (PlanItem != null)
                PlanItem.BeginValue = PlanItem.EndValue = PlanItem.BeginText = PlanItem.EndText = null;
        }
        public string FieldName { get; set; }
        public Control BeginControl { get; set; }
        public Control EndControl { get; set; }
    }
}
