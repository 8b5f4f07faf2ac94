/*
 * A user control that holds a theme name and, just before rendering while visible, replaces an
 * empty name with a fixed default.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public class CommonPage_RefStyleSheet : System.Web.UI.UserControl
{

    protected global::System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            // The cast throws if the request's profile is not a DefaultProfile.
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
    private string _themes = "";
    public string Themes
    {
        get { return _themes; }
        set { _themes = value; }
    }
    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);
        // A hidden control skips the default, so Themes can stay empty.
        if (this.Visible == false)
        {
            return;
        }

        // Only the empty string is replaced; a null assigned through the setter stays null.
        if (this.Themes == "")
        {
            this.Themes = "Ufida";
        }
        
    }
}
