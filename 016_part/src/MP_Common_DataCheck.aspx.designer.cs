public partial class MP_Common_DataCheck
{
    protected global::Smart.Web.UI.WebControls.SmartGrid grid;

    protected global::System.Web.UI.WebControls.Button btnCancel;
}
