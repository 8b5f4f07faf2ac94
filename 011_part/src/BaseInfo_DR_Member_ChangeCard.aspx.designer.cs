public partial class BaseInfo_DR_Member_ChangeCard
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;

    protected global::System.Web.UI.HtmlControls.HtmlGenericControl voucherContainer;

    protected global::System.Web.UI.WebControls.Button btnReadCard;

    protected global::System.Web.UI.WebControls.Button btnOK;

    protected global::System.Web.UI.WebControls.Button btnCancle;
}
