/*
 * Shows the outcome of an earlier request on first load. With neither msg nor errorCode in the
 * query string it shows the success panel; otherwise it shows the error panel.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;

public class GZQ_ConfigOrgRet : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected HtmlGenericControl divSucc;
    protected HtmlGenericControl divErrorDes;
    protected HtmlForm form1;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            String ret = Request.QueryString["msg"];
            string errorCode = Request.QueryString["errorCode"];

            // Either value alone counts as failure. For example, errorCode=5 with no msg shows the
            // fixed prefix followed by 5, since a missing msg adds no text.
            if (String.IsNullOrEmpty(ret) && String.IsNullOrEmpty(errorCode))
            {
                ret = "成功停用协同办公";
                this.divSucc.InnerText = ret;
                this.divSucc.Visible = true;
            }
            else
            {

                // Setting InnerText HTML-encodes the decoded msg, so it appears as literal text
                // rather than markup.
                ret = "停用协同办公失败，" + HttpUtility.UrlDecode(ret) + errorCode;
                this.divErrorDes.InnerText = ret;
                this.divErrorDes.Visible = true;
            }
        }
    }
}
