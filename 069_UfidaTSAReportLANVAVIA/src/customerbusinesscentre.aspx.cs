/*
 * Web page class that hands its TongPage base a name-keyed map of its grid, search, filter and
 * hidden selection controls, and fixes the view name it reports.
 */
using System.Collections.Generic;

namespace Ufida.T.SA.Report.LANVAVIA
{
    public partial class SA_CharacterCentre_CustomerBusinessCentre : Ufida.T.BAP.Web.Base.TongPage, System.Web.SessionState.IRequiresSessionState
    {
        protected new System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                // The explicit cast throws InvalidCastException if the context profile is not a
                // DefaultProfile.
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }


        protected new System.Web.HttpApplication ApplicationInstance
        {
            get
            {
                return this.Context.ApplicationInstance;
            }
        }

        /// <summary>
        /// A new dictionary is built on each call, keyed by the fixed strings below.
        /// </summary>
        protected override Dictionary<string, System.Web.UI.Control> CollectControls()
        {
            Dictionary<string, System.Web.UI.Control> controls = new Dictionary<string, System.Web.UI.Control>();
            controls.Add("grid", grid);
            // Dictionary.Add throws on a repeated key, so each name added here must stay unique.
            controls.Add("searchContainer",searchContainer);controls.Add("search", SimpleSearchControl1);    controls.Add("searchButton",btnSearch);    controls.Add("filterSetButton",btnFilterSet);    controls.Add("grid-footer",gridBottom);    controls.Add("grid-header",gridHeader);    controls.Add("hidden-selectId", selectId);controls.Add("hidden-selectRowId", selectRowId);
            return controls;
        }
        /// <summary>
        /// Always returns the same constant.
        /// </summary>
        protected override string ViewName {
            get{
                return "queryCustomerListView";
            }
        }


    }
}
