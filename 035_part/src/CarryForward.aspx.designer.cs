// The controls of site/CommonPage/CarryForward/CarryForward.aspx that the page's code uses (the designer file that ASP.NET would generate from the view).
public partial class CommonPage_CarryForward_CarryForward
{
    protected global::Ufida.T.EAP.WebControls.DropDownComboList ddlAccountCode;
    protected global::Ufida.T.EAP.WebControls.DropDownComboList ddllbAccountCarryForwardPeriod;
    protected global::System.Web.UI.WebControls.TextBox tbAccountName;
    protected global::System.Web.UI.WebControls.TextBox tbNewAccountCode;
    protected global::System.Web.UI.WebControls.TextBox tbNewAccountName;
    protected global::System.Web.UI.WebControls.Label tdllbNewAccountPeriod;
    protected global::System.Web.UI.WebControls.CheckBox CheckBoxCarryForward;
    protected global::System.Web.UI.WebControls.CheckBox CheckBoxSale;
    protected global::System.Web.UI.WebControls.CheckBox CheckBoxStock;
    protected global::System.Web.UI.WebControls.HiddenField HiddenCarryForwardDetail;
    protected global::System.Web.UI.WebControls.Button ButtCancelCarryForward;
    protected global::System.Web.UI.WebControls.Button btnSave;
    protected global::System.Web.UI.WebControls.Button btnCancel;
}
