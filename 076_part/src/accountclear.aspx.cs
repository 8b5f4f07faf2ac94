/*
 * Page code that exposes the request's profile and application instance as typed properties, and
 * registers control styles on itself through a separate BasePage just before rendering.
 */
using System;
using Ufida.T.EAP;
using Ufida.T.SM.LANVAVIA;
using Ufida.T.SM.LANVAVIA.Tool;

public partial class Tool_AccountClear : AccountClearControler
{
	/// <summary>
	/// 获取用户个性化配置的HttpContext.Current.Profile
	/// </summary>
	protected System.Web.Profile.DefaultProfile Profile
	{
		// The cast throws if the context's profile is not a DefaultProfile.
		get { return (System.Web.Profile.DefaultProfile)this.Context.Profile; }
	}

	/// <summary>
	/// 获取当前ASP.NET实例
	/// </summary>
	protected System.Web.HttpApplication ApplicationInstance
	{
		get { return this.Context.ApplicationInstance; }
	}

	protected override void OnPreRender(EventArgs e)
	{
		base.OnPreRender(e);
		BasePage basePage = new BasePage();
		basePage.RegCtlCss(this.Page);
	}
}
