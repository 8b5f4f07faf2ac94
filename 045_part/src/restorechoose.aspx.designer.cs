// The controls of site/SM/BackUpRestore/RestoreChoose.aspx that the page's code uses (the designer file that ASP.NET would generate from the view).
public partial class RestoreChoose
{
    protected global::System.Web.UI.WebControls.Label Label4;
    protected global::Ufida.T.EAP.WebControls.DropDownComboList ddlAccount;
    protected global::System.Web.UI.WebControls.RadioButton RButtNew;
    protected global::System.Web.UI.WebControls.RadioButton rdoCoverAccount;
    protected global::System.Web.UI.WebControls.Panel PanelRestoreNew;
    protected global::System.Web.UI.WebControls.TextBox TxtBoxCode;
    protected global::System.Web.UI.WebControls.TextBox TxtBoxName;
    protected global::System.Web.UI.WebControls.FileUpload RadUpload1;
    protected global::System.Web.UI.WebControls.FileUpload fuFile;
    protected global::System.Web.UI.WebControls.HiddenField HiddenFileName;
    protected global::System.Web.UI.WebControls.HiddenField txtValue;
    protected global::Ufida.T.EAP.WebControls.Grid.TongGrid RestorePlanGrid;
}
