// Stand-in for the platform's wizard step page (Ufida.T.BAP.Web.Navigator.NavigatorStepPage): a step page hands its controls, by the
// names the wizard looks them up by, to the wizard (StepControls) once they are loaded.
using System;
using System.Collections.Generic;
using System.Web.UI;

namespace Ufida.T.BAP.Web.Navigator
{
    public class NavigatorStepPage : Page
    {
        /// <summary>The controls the step handed over, by name.</summary>
        public Dictionary<string, Control> StepControls { get; private set; }

        protected virtual Dictionary<string, Control> CollectControls()
        {
            return new Dictionary<string, Control>();
        }

        protected override void OnLoadComplete(EventArgs e)
        {
            base.OnLoadComplete(e);
            StepControls = CollectControls();
        }
    }
}
