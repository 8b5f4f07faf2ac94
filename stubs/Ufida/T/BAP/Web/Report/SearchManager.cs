// Stand-in for the platform's search manager of a report page (Ufida.T.BAP.Web.Report.SearchManager): the search's
// name, its control, and the filter controls by field name.
using Ufida.T.EAP.SearchControl;

namespace Ufida.T.BAP.Web.Report
{
    public class SearchManager
    {
        /// <summary>The begin and end editing controls of a range filter on the field (null when the search has no such filter).</summary>
        public T[] FindBetweenControl<T>(string fieldName) where T : class
        {
            FilterControl filter = SearchControl.FilterControls[fieldName];
            return filter == null ? null : new T[] { filter.BeginControl as T, filter.EndControl as T };
        }
        public SearchManager()
        {
            SearchControl = new ReportSearchControl();
        }

        public string SearchName { get; set; }
        public SearchPlanControl SearchControl { get; set; }

        /// <summary>The editing control of the filter on the field, or null when the search has no such filter.</summary>
        public T FindFilterControlByName<T>(string fieldName) where T : class
        {
            FilterControl filter = SearchControl.FilterControls[fieldName];
            return filter == null ? null : filter.BeginControl as T;
        }

        public void SaveCommonSearch()
        {
        }
    }
}
