// Stand-in for the platform's view controller context (Ufida.T.BAP.Web.Base.ControllerContext): the view page, the controls it hands
// over by name, and the parameters of its view set (parameter code -> value).
using System.Collections.Generic;
using System.Web.UI;

namespace Ufida.T.BAP.Web.Base
{
    public class ControllerContext
    {
        /// <summary>The view set parameter that names the search of a view.</summary>
        public const string SearchNameParameter = "5A1D58AD-3462-49B8-897D-E335F9BBB1AD";
        /// <summary>The view set parameter that names the voucher template of a view.</summary>
        public const string VoucherNameParameter = "2459037C-69CC-40EA-8C36-91D3CCA74E78";

        public ControllerView View { get; set; }
        public Dictionary<string, Control> ViewControls { get; set; } = new Dictionary<string, Control>();
        public Dictionary<string, string> Parameters { get; set; } = new Dictionary<string, string>(System.StringComparer.OrdinalIgnoreCase);
    }
}
