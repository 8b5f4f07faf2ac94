// Stand-in for the platform's search control of a report (its plan, grouping and option panels): the plan control with the name the report dialogs use for its plan part.
namespace Ufida.T.EAP.SearchControl
{
    public class ReportSearchControl : SearchPlanControl
    {
        /// <summary>The plan part: the control itself.</summary>
        public SearchPlanControl SearchPlanControl
        {
            get { return this; }
        }
    }
}
