// Stand-in for the platform's wizard step page (Ufida.T.BAP.Web.Navigator.NavigatorStepPage): a step page hands its controls, by the
// names the wizard looks them up by, to the wizard (StepControls) once they are loaded. The wizard keeps what the steps' check boxes
// say in the session (one state a wizard, that is a folder of step pages) and shows it again when a step is opened; a post with
// NavigatorAction=next or previous goes on to the step numbered one more or one less (FcWizardStep3.aspx, FcWizardStep4.aspx, ...).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;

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
            string wizard = "Navigator:" + System.Web.VirtualPathUtility.GetDirectory(Request.Path).ToLowerInvariant();
            var state = Session[wizard] as Dictionary<string, bool>;
            if (state == null)
                Session[wizard] = state = new Dictionary<string, bool>();
            foreach (KeyValuePair<string, Control> control in StepControls)
            {
                var box = control.Value as CheckBox;
                if (box == null)
                    continue;
                if (IsPostBack)
                    state[control.Key] = box.Checked;
                else if (state.ContainsKey(control.Key))
                    box.Checked = state[control.Key];
            }
            string action = Request.Form["NavigatorAction"];
            Match step = Regex.Match(Path.GetFileNameWithoutExtension(Request.Path), @"^(.*?)(\d+)$");
            if (IsPostBack && step.Success && (action == "next" || action == "previous"))
            {
                string target = step.Groups[1].Value + (int.Parse(step.Groups[2].Value) + (action == "next" ? 1 : -1)) + ".aspx";
                if (File.Exists(Server.MapPath(target)))
                    Response.Redirect(target);
            }
        }
    }
}
