// Stand-in for the platform's search manager of a report page (Ufida.T.BAP.Web.Report.SearchManager): the search's
// name, its control, and the filter controls by field name, one a plan item.
using System;
using System.Web.UI;
using Ufida.T.EAP.QueryExt.DTO;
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

        /// <summary>Takes the plan's items as the search's filters.</summary>
        public void BindSearchPlan(SearchPlanInfo plan)
        {
            foreach (SearchPlanItem item in plan.SearchPlanItems)
                SearchControl.FilterControls.Add(FilterOf(item));
        }

        /// <summary>The filter of a plan item, edited by the control its search item names.</summary>
        private static FilterControl FilterOf(SearchPlanItem item)
        {
            ControlType type = item.SearchItem == null ? ControlType.TextBox : item.SearchItem.CtrlInfo.ControlType;
            Func<Control> editor;
            switch (type)
            {
                case ControlType.Combo:
                    editor = () => new Ufida.T.EAP.WebControls.TextComboBox { Value = item.BeginValue, Text = item.BeginText }; break;
                case ControlType.Reference: case ControlType.ReferenceGrid: case ControlType.ComboBox: case ControlType.ComboBoxList:
                case ControlType.EnumComboBox: case ControlType.Select:
                    editor = () => new Ufida.T.EAP.WebControls.RefComboBox { Value = item.BeginValue, Text = item.BeginText }; break;
                case ControlType.MultiRefTextBox:
                    editor = () => new Ufida.T.EAP.WebControls.MultiRefTextBox { Value = item.BeginValue, Text = item.BeginText }; break;
                case ControlType.CheckBox: case ControlType.Bool:
                    editor = () => new System.Web.UI.WebControls.CheckBox { Checked = item.BeginValue == "1" || string.Equals(item.BeginValue, "true", StringComparison.OrdinalIgnoreCase) }; break;
                case ControlType.NumberEdit:
                    editor = () => new Ufida.T.EAP.WebControls.NumTextBox { Value = item.BeginValue }; break;
                case ControlType.DateTime: case ControlType.DatePicker: case ControlType.DateTimeWithTime: case ControlType.DateRangeDropDown:
                    editor = () => new Ufida.T.EAP.WebControls.DateSelectDropDown { Value = item.BeginValue, Value2 = item.EndValue }; break;
                default:
                    editor = () => new System.Web.UI.WebControls.TextBox { Text = item.BeginValue }; break;
            }
            bool between = item.SearchItem != null && item.SearchItem.IsBetween;
            var filter = new FilterControl { ID = item.FieldName, FieldName = item.FieldName, PlanItem = item, BeginControl = editor() };
            if (between)
                filter.EndControl = editor();
            return filter;
        }

        /// <summary>Keeps the search panel's plan, with the values given to it, as the user's current plan of the search.</summary>
        public void SaveCommonSearch()
        {
            if (SearchControl is SimpleSearchControl)
                ((SimpleSearchControl)SearchControl).SetAsCurrentPlan();
        }
    }
}
