// Stand-in for the platform's simple search panel (Ufida.T.EAP.SearchControl.SimpleSearchControl): the filter its search plan makes.
using System;
using System.Web.UI.WebControls;

namespace Ufida.T.EAP.SearchControl
{
    public class SimpleSearchControl : SearchPlanControl
    {
        /// <summary>The plan's filter as a SQL condition ("1=1" and one condition an item with a value).</summary>
        public string SearchPlanSQLWhere { get; set; }

        /// <summary>The plan whose items the panel shows: one filter a plan item, edited by a text box, a check box, a multi-reference box, two date boxes, a name box or a combo
        /// box as the item's control type says; the page fills them in PreRenderFilterControl.</summary>
        public Ufida.T.EAP.QueryExt.DTO.SearchPlanInfo SearchPlan { get; set; }

        public event EventHandler PreRenderFilterControl;

        /// <summary>On a postback the values posted from the plan's editors (a range's end from its end editor) go into its items (a check box not posted is off), and
        /// the filter is made again from them.</summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            MakeFilters();
            if (SearchPlan == null || !Page.IsPostBack)
                return;
            for (int n = 0; n < SearchPlan.SearchPlanItems.Count; n++)
            {
                // posted under the name of the item's editor (the filters are the plan's items in order)
                Ufida.T.EAP.QueryExt.DTO.SearchPlanItem item = SearchPlan.SearchPlanItems[n];
                string name = FilterControls[n].BeginControl.UniqueID;
                string value = Page.Request.Form[name];
                if (item.SearchItem.CtrlInfo.ControlType == Ufida.T.EAP.QueryExt.DTO.ControlType.CheckBox)
                    item.BeginValue = value == null ? "0" : "1";
                else if (value != null)
                    item.BeginValue = item.BeginText = value;
                string end = Page.Request.Form[name + "_End"];
                if (end != null)
                    item.EndValue = item.EndText = end;
            }
            var service = (Ufida.T.EAP.QueryExt.Interface.ISearchService)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.QueryExt.Interface.ISearchService));
            SearchPlanSQLWhere = "1=1" + service.GetSearchPlanSQLWhere(SearchPlan);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            MakeFilters();
            if (SearchPlan != null && PreRenderFilterControl != null)
                PreRenderFilterControl(this, EventArgs.Empty);
        }

        /// <summary>The plan's filters, made once the plan is known: one a plan item, its kind and editor as the item's control type
        /// says (a range's end in a second editor), showing the item's value; a reference box of an enumeration lists the enumeration's items.</summary>
        private void MakeFilters()
        {
            if (SearchPlan == null || FilterControls.Count > 0)
                return;
            foreach (Ufida.T.EAP.QueryExt.DTO.SearchPlanItem item in SearchPlan.SearchPlanItems)
            {
                var type = item.SearchItem.CtrlInfo.ControlType;
                System.Web.UI.Control editor = type == Ufida.T.EAP.QueryExt.DTO.ControlType.CheckBox ? new CheckBox()
                    : type == Ufida.T.EAP.QueryExt.DTO.ControlType.TextBox ? (System.Web.UI.Control)new TextBox() : new Ufida.T.EAP.WebControls.RefComboBox();
                // the editors of a multi-reference, a date range (begin and end) and a person's name
                if (type == Ufida.T.EAP.QueryExt.DTO.ControlType.MultiRefTextBox) editor = new Ufida.T.EAP.WebControls.MultiRefTextBox();
                if (type == Ufida.T.EAP.QueryExt.DTO.ControlType.DateRangeDropDown) editor = new Ufida.T.EAP.WebControls.DateDropDown();
                if (type == Ufida.T.EAP.QueryExt.DTO.ControlType.PersonNameTextBox) editor = new Ufida.T.EAP.WebControls.TextComboBox();
                // a field that an earlier item's differs from in case alone (ids and posted names ignore case) is told apart by its order
                editor.ID = FilterControls[item.SearchItem.FieldName] == null ? item.SearchItem.FieldName : item.SearchItem.FieldName + "_" + item.OrderNum;
                var combo = editor as Ufida.T.EAP.WebControls.RefComboBox;
                if (editor is CheckBox)
                    ((CheckBox)editor).Checked = item.BeginValue == "1" || string.Equals(item.BeginValue, "true", StringComparison.OrdinalIgnoreCase);
                else if (editor is TextBox)
                    ((TextBox)editor).Text = item.BeginValue;
                else if (combo != null)
                {
                    combo.Value = item.BeginValue;
                    combo.Code = item.BeginValue;
                    combo.Text = item.BeginText ?? item.BeginValue;
                    combo.RefDataSource = item.SearchItem.CtrlInfo.RefDataSource;
                    combo.RefWhere = item.SearchItem.CtrlInfo.RefWhere;
                    combo.EnumName = item.SearchItem.CtrlInfo.EnumName;
                    if (!string.IsNullOrEmpty(combo.EnumName))
                        combo.EnumItems = ((Ufida.T.EAP.Interface.IEnumService)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.Interface.IEnumService))).getEnumValuesByName(combo.EnumName, "", int.MaxValue);
                }
                FilterControl filter = type == Ufida.T.EAP.QueryExt.DTO.ControlType.CheckBox ? new FilterCheckBox()
                    : type == Ufida.T.EAP.QueryExt.DTO.ControlType.MultiRefTextBox ? new FilterMultiRefTextBox() : combo != null ? new FilterRefComboBox() : new FilterControl();
                filter.FieldName = item.SearchItem.FieldName;
                filter.PlanItem = item;
                filter.BeginControl = editor;
                if (type == Ufida.T.EAP.QueryExt.DTO.ControlType.DateRangeDropDown) filter.EndControl = new Ufida.T.EAP.WebControls.DateDropDown { ID = editor.ID + "_End" };
                else if (item.SearchItem.IsBetween) filter.EndControl = new TextBox { ID = editor.ID + "_End", Text = item.EndValue };
                filter.Controls.Add(new System.Web.UI.LiteralControl(System.Web.HttpUtility.HtmlEncode(item.SearchItem.FieldTitle)));
                filter.Controls.Add(editor);
                if (filter.EndControl != null) filter.Controls.Add(filter.EndControl);
                FilterControls.Add(filter);
                Controls.Add(filter);
            }
        }

        /// <summary>Takes the user's current plan of that search (the search service's), its filters and its filter.</summary>
        public void LoadSearchPlan(string searchName, Ufida.T.EAP.QueryExt.DTO.SearchStyle style)
        {
            var service = (Ufida.T.EAP.QueryExt.Interface.ISearchService)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.QueryExt.Interface.ISearchService));
            Ufida.T.EAP.QueryExt.DTO.SearchPlanInfo plan = service.GetCurrentSearchPlan(searchName, style, (string)Ufida.T.BAP.Base.Util.LoginInfoHelper.GetUserID());
            SearchPlanSQLWhere = plan == null ? "" : service.GetSearchPlanSQLWhere(plan);
            SearchPlan = plan;
            MakeFilters();
            if (AfterBindSearchPlan != null)
                AfterBindSearchPlan(this, EventArgs.Empty);
        }

        /// <summary>The search the control loads (its id when not set).</summary>
        public string SearchName { get; set; }

        /// <summary>Raised once the plan is loaded.</summary>
        public event EventHandler AfterBindSearchPlan;

        public void LoadSearchPlan()
        {
            LoadSearchPlan(SearchName ?? ID, Ufida.T.EAP.QueryExt.DTO.SearchStyle.All);
        }

        /// <summary>Keeps the loaded plan as the user's current plan of the search.</summary>
        public void SetAsCurrentPlan()
        {
            if (SearchPlan == null)
                return;
            new Ufida.T.EAP.QueryExt.Interface.SearchService().SetCurrentSearchPlan(SearchName ?? ID, Ufida.T.EAP.QueryExt.DTO.SearchStyle.All, SearchPlan, Ufida.T.BAP.Base.Util.LoginInfoHelper.GetUserID());
        }
    }
}
