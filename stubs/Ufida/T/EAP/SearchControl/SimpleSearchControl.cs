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

        /// <summary>On a postback the values posted from the plan's editors go into its items (a check box not posted is off), and
        /// the filter is made again from them.</summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            if (SearchPlan == null || !Page.IsPostBack)
                return;
            string prefix = NamingContainer is System.Web.UI.Page ? "" : NamingContainer.UniqueID + IdSeparator;
            foreach (Ufida.T.EAP.QueryExt.DTO.SearchPlanItem item in SearchPlan.SearchPlanItems)
            {
                string value = Page.Request.Form[prefix + item.SearchItem.FieldName];
                if (item.SearchItem.CtrlInfo.ControlType == Ufida.T.EAP.QueryExt.DTO.ControlType.CheckBox)
                    item.BeginValue = value == null ? "0" : "1";
                else if (value != null)
                    item.BeginValue = item.BeginText = value;
            }
            var service = (Ufida.T.EAP.QueryExt.Interface.ISearchService)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.QueryExt.Interface.ISearchService));
            SearchPlanSQLWhere = "1=1" + service.GetSearchPlanSQLWhere(SearchPlan);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (SearchPlan == null)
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
                editor.ID = item.SearchItem.FieldName;
                if (editor is CheckBox)
                    ((CheckBox)editor).Checked = item.BeginValue == "1" || string.Equals(item.BeginValue, "true", StringComparison.OrdinalIgnoreCase);
                else if (editor is TextBox)
                    ((TextBox)editor).Text = item.BeginValue;
                else if (editor is Ufida.T.EAP.WebControls.RefComboBox)
                    ((Ufida.T.EAP.WebControls.RefComboBox)editor).Value = item.BeginValue;
                var filter = new FilterControl { FieldName = item.SearchItem.FieldName, PlanItem = item, BeginControl = editor };
                if (type == Ufida.T.EAP.QueryExt.DTO.ControlType.DateRangeDropDown) filter.EndControl = new Ufida.T.EAP.WebControls.DateDropDown { ID = editor.ID + "_End" };
                filter.Controls.Add(new System.Web.UI.LiteralControl(System.Web.HttpUtility.HtmlEncode(item.SearchItem.FieldTitle)));
                filter.Controls.Add(editor);
                if (filter.EndControl != null) filter.Controls.Add(filter.EndControl);
                FilterControls.Add(filter);
                Controls.Add(filter);
            }
            if (PreRenderFilterControl != null)
                PreRenderFilterControl(this, EventArgs.Empty);
        }

        /// <summary>Takes the user's current plan of that search (the search service's) and its filter.</summary>
        public void LoadSearchPlan(string searchName, Ufida.T.EAP.QueryExt.DTO.SearchStyle style)
        {
            var service = (Ufida.T.EAP.QueryExt.Interface.ISearchService)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.QueryExt.Interface.ISearchService));
            Ufida.T.EAP.QueryExt.DTO.SearchPlanInfo plan = service.GetCurrentSearchPlan(searchName, style, (string)Ufida.T.BAP.Base.Util.LoginInfoHelper.GetUserID());
            SearchPlanSQLWhere = plan == null ? "" : service.GetSearchPlanSQLWhere(plan);
            plan_ = plan;
            if (AfterBindSearchPlan != null)
                AfterBindSearchPlan(this, EventArgs.Empty);
        }

        private Ufida.T.EAP.QueryExt.DTO.SearchPlanInfo plan_;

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
            if (plan_ == null)
                return;
            new Ufida.T.EAP.QueryExt.Interface.SearchService().SetCurrentSearchPlan(SearchName ?? ID, Ufida.T.EAP.QueryExt.DTO.SearchStyle.All, plan_, Ufida.T.BAP.Base.Util.LoginInfoHelper.GetUserID());
        }
    }
}
