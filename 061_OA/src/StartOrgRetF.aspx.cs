/*
 * Shows a failure message on first request: a fixed prefix plus the URL-decoded "msg" query-string
 * value, written into the error div.
 */
namespace OA
{
	public class StartOrgRetF : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
	{
		protected System.Web.UI.HtmlControls.HtmlGenericControl divErrorDes;
		protected global::System.Web.UI.HtmlControls.HtmlForm form1;

		protected global::System.Web.Profile.DefaultProfile Profile
		{
			get
			{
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

		protected void Page_Load(object sender, System.EventArgs e)
		{
			if(!this.IsPostBack)
			{
				// If "msg" is absent, the decoded value is null and only the prefix shows;
				// InnerText is HTML-encoded on render, so markup in "msg" shows as text.
				this.divErrorDes.InnerText = "启用协同办公失败，" + System.Web.HttpUtility.UrlDecode(Request.QueryString["msg"]);
			}
		}
	}
}
