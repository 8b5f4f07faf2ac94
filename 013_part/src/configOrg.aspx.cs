/*
 * Renders a page showing an organization's CSP bind state and last connection time, and exposes
 * two AjaxPro methods its script can call. Each load emits a client "url" array, shows divShow
 * while binding is pending, and fills the last-connection text. GetCheckConnectionRet returns a
 * status code and display text, and GetOrgBindState returns the bind state name. Both Ajax methods
 * only read session state.
 */
using AjaxPro;
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.SessionState;
using Ufida.T.EAP.GZQ.LANVAVIA;
using Ufida.T.EAP.GZQ.DTO;

public class ConfigOrg : ConfigOrgPageBase, IRequiresSessionState {
    protected HtmlGenericControl divShow;
    protected HtmlGenericControl divLastConnectTime;
    protected HtmlForm form1;

    protected new System.Web.Profile.DefaultProfile Profile {
        get {
            return (System.Web.Profile.DefaultProfile) base.Context.Profile;
        }
    }

    protected System.Web.HttpApplication ApplicationInstance {
        get {
            return this.Context.ApplicationInstance;
        }
    }

    protected void Page_Load (object sender, EventArgs e) {
        // The Ajax proxy scripts and the url array are written into each response, so they are
        // registered on every load, postbacks included.
        Utility.RegisterTypeForAjax(typeof(ConfigOrg));
        InitPage();
    }

    private void InitPage () {
        // Single quotes make the array item a script string literal, and non-managers get an empty
        // string.
        this.ClientScript.RegisterArrayDeclaration("url", "'" + (IsAccountManager ? GetRedirectUrl() : "") + "'");
        if (this.OrgRelationObj.BindState == CSPOrgBindState.Binding) {
            this.divShow.Style.Add(HtmlTextWriterStyle.Display, "");
        }
        DateTime? date = this.GetCSPLastConnectTime();
        if (date != null) {
            divLastConnectTime.InnerText = GetDivShowText(date);
        }
    }

    /// <summary>
    /// Returns an empty string for a null time, so no bare label is shown.
    /// </summary>
    private string GetDivShowText (DateTime? time) {
        string timeStr = GetTimeString(time);
        if (string.IsNullOrEmpty(timeStr)) {
            return "";
        }
        return "上次连接时间：" + timeStr;
    }

    private string GetTimeString (DateTime? time) {
        if (time == null) {
            return "";
        }
        // A 24-hour clock is used and seconds are dropped.
        return time.Value.ToString("yyyy-MM-dd HH:mm");
    }

    [AjaxMethod(HttpSessionStateRequirement.Read)]
    public string[] GetCheckConnectionRet () {
        // Slot 0 holds "2" while binding, when the connection is not tested, "1" if connected, and
        // "0" if not.
        string[] arr = new string[2];
        if (OrgRelationObj.BindState == CSPOrgBindState.Binding) {
            arr[0] = "2"; arr[1] = "";
            return arr;
        }
        bool ret = CheckCSPAppConnection();
        arr[0] = ret ? "1" : "0";
        if (ret) {
            // On success the text is stamped with the current server time, not a stored one.
            arr[1] = GetDivShowText(DateTime.Now);
        }
        else {
            arr[1] = "";
        }
        return arr;
    }

    [AjaxMethod(HttpSessionStateRequirement.Read)]
    public string GetOrgBindState () {
        // The enum name is lowercased, so Binding becomes "binding".
        return OrgRelationObj.BindState.ToString().ToLower();
    }
}
