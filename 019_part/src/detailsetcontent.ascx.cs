/*
 * Sets up a detail-row settings panel. On load it changes the panel for template type "2". It also
 * attaches browser click scripts to the two row-mode radio buttons, so the fixed-row count box and
 * the blank-row checkbox update without a postback.
 */
using System;
using System.Web.UI.WebControls;

public class DetailSetContent : System.Web.UI.UserControl
{
    protected RadioButton RowsAdaptive;
    protected CheckBox FillBlankRow;
    protected RadioButton RowsFixed;
    protected Label Label1;
    protected TextBox FixRows;
    protected CheckBox PrintTotal;
    protected CheckBox PrintPageSubTotal;
    protected CheckBox PrintPageTotal;
    protected CheckBox PrintPaging;

    public string DetailTitle = "";

    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return (System.Web.Profile.DefaultProfile)this.Context.Profile;
        }
    }

    protected System.Web.HttpApplication ApplicationInstance
    {
        get
        {
            return this.Context.ApplicationInstance;
        }
    }

    public string DetailName
    {
        get
        {
            return "";
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // Only a _templatetype value of exactly "2" shows paging and locks blank-row filling off;
        // a missing parameter keeps the markup defaults.
        if (Request.Params["_templatetype"] != null &&
            Request.Params["_templatetype"] == "2")
        {
            PrintPaging.Visible = true;
            FillBlankRow.Checked = false;
            FillBlankRow.Enabled = false;
        }

        // ClientID is embedded so the script finds the rendered ids. Checking adaptive clears the
        // count box; unchecking focuses it.
        string js = "var txtBox = document.getElementById('" + FixRows.ClientID
                    + "');SetDisabled(txtBox,!this.checked);"
                    + "if(this.checked){SetDisabled(txtBox,checked);txtBox.value=\"\";}else{SetDisabled(txtBox,checked);txtBox.focus();}";
        // Blank-row filling is available only while adaptive rows is checked.
        js += "var chkfillBlank = document.getElementById('" + FillBlankRow.ClientID + "');" +
            "if(this.checked){chkfillBlank.disabled =false;} else {chkfillBlank.checked = false;chkfillBlank.disabled =true;}";
        RowsAdaptive.Attributes.Add("onclick", js);

        // Fixed rows clears and disables blank-row filling, then enables and focuses the count
        // box; script errors are silently caught.
        js = "var txtBoxs = document.getElementById('" + FixRows.ClientID +
             "');var fillBlank = document.getElementById('" + FillBlankRow.ClientID +
             "');{ try {fillBlank.checked=false;fillBlank.disabled=true;txtBoxs.disabled=false;txtBoxs.focus();} catch(e){} }";
        RowsFixed.Attributes.Add("onclick", js);
    }
}
