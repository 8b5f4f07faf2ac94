/*
 * Shows, on first load only, a table that another page left in session under a per-user key, with
 * columns laid out by a column set named in the query string. The session entry is removed after
 * binding, so the data must be stored again before each opening. Postbacks skip all of this.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Comm.Server;
using Ufida.T.EAP.Metadata.Service;
using Ufida.T.Comp;
using Ufida.T.EAP.LANVAVIA;
using Ufida.T.EAP.WebControls.Grid;
using Smart.Web.UI.WebControls;
using Ufida.T.BAP.Base;

public partial class MP_Common_DataCheck : System.Web.UI.Page
{
    /// <summary>
    /// Column set identifier; it is assigned only on first load, so it stays null during postbacks.
    /// </summary>
    public string ColumnSetName;
    protected void Page_Load(object sender, EventArgs e)
    {
        this.Title=this.GetGlobalResourceObject("MP", "MP_Common_DataCheckTitle").ToString();
        if (!this.Page.IsPostBack)
        {
            //控制页面缓存设置
            Response.Cache.SetCacheability(HttpCacheability.NoCache);
            // The key joins a fixed prefix with the current user's ID, so each user's table is
            // kept apart; a missing entry stops the page with an exception.
            if (Session["MP_Common_DataCheck" + BusinessContext.Current.UserInfo.UserID] == null)
              
            {
                throw new Exception("Session Control Is Null");
            }
            UFTable dt=Session["MP_Common_DataCheck" + BusinessContext.Current.UserInfo.UserID] as UFTable;
            ColumnSetName = Request.QueryString["ColumnSetName"];//列方案标识
            if (string.IsNullOrEmpty(ColumnSetName))
            {
                // Fallback used when ColumnSetName is absent from the query string or empty.
                ColumnSetName = "MPDataCheck";
            }
            this.btnCancel.Text = this.GetGlobalResourceObject("UA", "UA_Common_ClientTip_OK").ToString();
            this.btnCancel.ToolTip = this.btnCancel.Text + "(Alt+O)";

            ColumnSetHelp.SetGridColumns(this.grid, BusinessContext.Current.UserInfo.UserID, ColumnSetName, ColumnSetName, "", "", "");//列方案设置
            this.grid.ColumnSizeable = true;

            this.grid.DataSource = dt.DataTable;
            this.grid.DataBind();
            // Removing the entry makes the data single-use: opening the page again without
            // refilling the session hits the exception above.
            Session.Remove("MP_Common_DataCheck" + BusinessContext.Current.UserInfo.UserID);
        }
    }
}
