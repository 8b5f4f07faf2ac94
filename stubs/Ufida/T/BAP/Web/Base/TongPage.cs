// Stand-in for the platform's view page (Ufida.T.BAP.Web.Base.TongPage): a page that hosts a named view and hands the view's
// controls, by name, to the framework (ViewControls) once they are loaded.
using System;
using System.Collections.Generic;
using System.Web.UI;

namespace Ufida.T.BAP.Web.Base
{
    public class TongPage : Page
    {
        /// <summary>The controls the page handed over, by the names the view's controller looks them up by.</summary>
        public Dictionary<string, Control> ViewControls { get; private set; }

        protected virtual string ViewName
        {
            get { return GetType().Name; }
        }

        protected virtual Dictionary<string, Control> CollectControls()
        {
            return new Dictionary<string, Control>();
        }

        /// <summary>The controller of the view: the platform's view controllers are absent here, so none.</summary>
        protected virtual IController GetController(ControllerContext ctx)
        {
            return null;
        }

        protected override void OnLoadComplete(EventArgs e)
        {
            base.OnLoadComplete(e);
            ViewControls = CollectControls();
        }
    }
}
