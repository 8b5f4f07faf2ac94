/*
 * Finds the page and the position on that page where each row matching a stored filter falls, for
 * a grid paged by a given size. Page_Load reads the page size, detail flag and title key from the
 * query string and the filter text from the "sqlwhere" session entry. It then asks the
 * IArapOriginalAmount service for the row numbers of matching AR or AP detail rows. Each row
 * number becomes a page and a position, and the resulting two-column table is bound to Grid.
 * ClearSession is exposed through AjaxPro so that script can null a session entry by name.
 */
using System;
using System.Data;
using System.Web.Profile;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.WebControls.Grid;
using Ufida.T.EAP.Aop;
using Ufida.T.ARAP.Interface;
using AjaxPro;
using System.Collections.Specialized;
using Smart.Web.UI.WebControls;

/// <summary>
/// Script on the page calls the AjaxMethod members through the client-side name "OAResult".
/// </summary>
[AjaxPro.AjaxNamespace("OAResult")]
public class ARAP_OAResult : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
{
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.WebControls.Label titleName;
    protected TongGrid Grid;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    /// <summary>
    /// Gives a typed view of the profile; the cast throws InvalidCastException if Context.Profile
    /// is not a DefaultProfile.
    /// </summary>
    protected new DefaultProfile Profile
    {
        get { return (DefaultProfile)Context.Profile; }
    }

    protected new System.Web.HttpApplication ApplicationInstance 
    {
        get { return this.Context.ApplicationInstance; }
    }
    protected void Page_Load(object sender, EventArgs e)
    {

            // Lets long cell text break anywhere, so it wraps instead of widening its column.
            Grid.Attributes.Add("style", "word-break:break-all;word-wrap:break-word");
        
        // Registering the page type is what makes ClearSession callable from the rendered page.
        AjaxPro.Utility.RegisterTypeForAjax(GetType());
        Grid.ColumnSizeable = true;
        Smart.Web.UI.WebControls.SmartGrid grid = Grid;
        IArapOriginalAmount service = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IArapOriginalAmount)) as IArapOriginalAmount;
        int rowIndex = 0;
        int rowIndex1 = 0;
        // An empty PageSize value falls back to 50 rows per page; the value must be positive,
        // since row numbers are divided by it below.
        int pageSize =(this.QueryString["PageSize"].ToString()!=string.Empty)?Convert.ToInt32(this.QueryString["PageSize"].ToString()):50;
        DataTable oldTable = new DataTable();
        // These two localized strings are both the column names and the grid headers: the page
        // number, and the position within that page.
        string pagerecord =this.GetGlobalResourceObject("ARAP", "ARAP_OriginalAmount_00029").ToString();
        string beilunginpagerecord =this.GetGlobalResourceObject("ARAP", "ARAP_OriginalAmount_00030").ToString();
        UFTable Result = null;
        string detailFlag = this.QueryString["DetailFlag"].ToString();
        string sqlWhere = Session["sqlwhere"].ToString();
        string sqlWhere1 = sqlWhere.Replace("ESCAPE '/'", " ");
        string ARorAPauth;
        if (sqlWhere1 != null)
        {
            ARorAPauth = service.GetAuthArapOriginalAmount();
            // The filter refers to PartnerDTO.code and PartnerDTO.name, but the outer query sees
            // those columns only through the alias temp, so the prefix is stripped.
            sqlWhere = sqlWhere.Replace("PartnerDTO.", "");
            if (detailFlag.Equals("selected"))
            {
                // The authorization clause sits inside the inner query, so it limits rows before
                // ROW_NUMBER runs. sqlWhere filters afterwards and keeps each row's original
                // number. A flag of "selected" numbers AR detail rows by detail code.
                Result = service.FindDetailTable("select rowIndex from(select ROW_NUMBER()over(order by ardetail.code) rowIndex,PartnerDTO.code,PartnerDTO.name from ARAP_OriginalAmount_ArDetail ardetail \r\n" +
                                                 "                                                                             left join ARAP_OriginalAmount oa  on ardetail.idArapOriginalAmountDTO=oa.id \r\n" +
                                                 "                                                                             left join AA_Partner PartnerDTO on ardetail.idpartner=PartnerDTO.id\r\n" +
                                                 "                                                                             where 1=1 " + ARorAPauth + ")temp where " + sqlWhere);
            }
            else if (detailFlag.Equals(""))
            {
                // An empty flag numbers AP detail rows the same way.
                Result = service.FindDetailTable("select rowIndex from(select ROW_NUMBER()over(order by apdetail.code) rowIndex,PartnerDTO.code,PartnerDTO.name from ARAP_OriginalAmount_ApDetail apdetail \r\n" +
                                                 "                                                                             left join ARAP_OriginalAmount oa  on apdetail.idArapOriginalAmountDTO=oa.id \r\n" +
                                                 "                                                                             left join AA_Partner PartnerDTO on apdetail.idpartner=PartnerDTO.id\r\n" +
                                                 "                                                                             where 1=1 " + ARorAPauth + ")temp where " + sqlWhere);
            }
        }

        DataColumnCollection columns = oldTable.Columns;
        columns.Add(pagerecord, typeof(string));
        columns.Add(beilunginpagerecord, typeof(string));
        foreach (DataRow aRow in Result)
        {
            // ROW_NUMBER starts at 1, so this is ceiling division. With pageSize 50, row 100 gives
            // page 2 and position 100-50=50, while row 101 gives page 3 and position 1.
            rowIndex = Convert.ToInt32(aRow[0].ToString());
            if (rowIndex % pageSize == 0)
            {
                rowIndex1 = rowIndex / pageSize;
            }
            else
            {
                rowIndex1 = rowIndex / pageSize + 1;
            }
            DataRow newRow = oldTable.NewRow();
            newRow[pagerecord] = rowIndex1.ToString();
            newRow[beilunginpagerecord] = (rowIndex - (rowIndex1 - 1) * pageSize).ToString();
            oldTable.Rows.Add(newRow);

        }
        grid.DataSource = oldTable;
        grid.DataBind();

        // The titleName query value is a key in the ARAP resources, not display text.
        titleName.Text = this.GetGlobalResourceObject("ARAP",this.QueryString["titleName"].ToString()).ToString();
        this.Page.Title = titleName.Text;

    }
    protected NameValueCollection QueryString
    {
        get { return System.Web.HttpContext.Current.Request.QueryString; }
    }

    [AjaxPro.AjaxMethod]
    public void ClearSession(string sessionName)
    {
        // The entry is set to null rather than removed from the session.
        Session[sessionName] = null;
    }
}
