/*
 * On the first load, shows any failure reason passed in the query string in divErrorDes, then
 * hands the page a client-side "url" array built from the request address. An errorCode wins over
 * msg, and any exception shows its own message instead.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Ufida.T.EAP.GZQ.LANVAVIA
{
    /// <summary>
    /// 百度市场应用授权返回页面。
    /// </summary>
    public class BaiduMarketAppRetF : BaiduMarketAppPageBase, System.Web.SessionState.IRequiresSessionState
    {
        /// <summary>
        /// 当前请求上下文关联的 <see cref="System.Web.Profile.DefaultProfile"/> 对象。
        /// </summary>
        protected new System.Web.Profile.DefaultProfile Profile =>
            (System.Web.Profile.DefaultProfile)Context.Profile;

        /// <summary>
        /// 当前 HTTP 请求的 <see cref="HttpApplication"/> 对象。
        /// </summary>
        protected new HttpApplication ApplicationInstance =>
            Context.ApplicationInstance;

        protected System.Web.UI.HtmlControls.HtmlGenericControl divErrorDes;

        protected System.Web.UI.HtmlControls.HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            // InitPage runs only on the initial request, not on postbacks.
            if (!IsPostBack)
            {
                this.InitPage();
            }
        }
        private void InitPage()
        {
            try
            {
                string strErrorCode = this.Request.QueryString["errorCode"];
                if (!string.IsNullOrEmpty(strErrorCode))
                {
                    this.divErrorDes.InnerText = "开通失败，" + GetErrorMsg(strErrorCode);
                }
                else
                {
                    // msg is read only when errorCode is absent or empty.
                    string msg = this.Request.QueryString["msg"];
                    if (!string.IsNullOrEmpty(msg))
                    {
                        this.divErrorDes.InnerText = "开通失败，" + HttpUtility.UrlDecode(msg);
                    }
                }


                string workUrl = this.Request.Url.AbsoluteUri.Substring(0, this.Request.Url.AbsoluteUri.LastIndexOf("/GZQ") + 1);
                bool isInternal = false;
                // Single quotes make the URL a JavaScript string literal inside the registered
                // array.
                ClientScript.RegisterArrayDeclaration("url", "'" + GetPageUrl(workUrl, ref isInternal) + "'");
            }
            catch (Exception exp)
            {
                divErrorDes.InnerText = "开通失败," + exp.Message;
            }
        }
    }
}
