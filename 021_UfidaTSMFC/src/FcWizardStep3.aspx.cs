/*
 * A wizard step page that reads its profile and application instance from the current HTTP context
 * and, through its CollectControls override, supplies a name-to-control map of its page controls.
 * It also marks itself as needing read/write session state.
 */
using Ufida.T.BAP.Web.Navigator;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.SessionState;

using Ufida.T.EAP.Voucher.WebComponent;

namespace Ufida.T.SM.FC
{
    public partial class FcWizardStep3 : NavigatorStepPage, IRequiresSessionState
    {
        protected global::System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                // The cast throws InvalidCastException if the context's profile is not a
                // DefaultProfile.
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        protected global::System.Web.HttpApplication ApplicationInstance
        {
            get
            {
                return this.Context.ApplicationInstance;
            }
        }

        #region CollectControls

        /// <summary>
        /// 收集页面控件
        /// </summary>
        protected override Dictionary<string, Control> CollectControls()
        {
            Dictionary<string, Control> controlsCollection = new Dictionary<string, Control>();
            // Add throws ArgumentException on a repeated key, so every name must be unique; the
            // default comparer is case-sensitive.
            controlsCollection.Add("gridContainer", gridContainer);
            controlsCollection.Add("isMergePurchaseArrivalAndRdRecive", isMergePurchaseArrivalAndRdRecive);
            controlsCollection.Add("IsMergePurchaseInvoiceAndRdRecive", IsMergePurchaseInvoiceAndRdRecive);
            controlsCollection.Add("docTypeSpan2", docTypeSpan2);
            controlsCollection.Add("DropDownGrid2", DropDownGrid2);
            controlsCollection.Add("DocType2", DocType2);
            controlsCollection.Add("img2", img2);
            controlsCollection.Add("cbDocData1", cbDocData1);
            controlsCollection.Add("EntryOrder", EntryOrder);

            // Each call builds and returns a new dictionary.
            return controlsCollection;
        }
        #endregion
    }
}
