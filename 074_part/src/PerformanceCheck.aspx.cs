/*
 * Before rendering, runs the inherited pre-render step, then has a new BasePage apply RegCtlCss to
 * this page.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;

using Ufida.T.EAP;
using Ufida.T.EAP.LANVAVIA;
using Ufida.T.SM.LANVAVIA;

public partial class Tool_PerformanceCheck : TPerformanceContainer
{
    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);
        BasePage basepage = new BasePage();
        basepage.RegCtlCss(this.Page);
    }
}
