// The controls of site/SM/FC/FcWizardStep3.aspx that the step hands to the wizard (the designer file that ASP.NET would generate from the view).
namespace Ufida.T.SM.FC
{
    public partial class FcWizardStep3
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl gridContainer;
        protected global::System.Web.UI.WebControls.CheckBox isMergePurchaseArrivalAndRdRecive;
        protected global::System.Web.UI.WebControls.CheckBox IsMergePurchaseInvoiceAndRdRecive;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl docTypeSpan2;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl DropDownGrid2;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl DocType2;
        protected global::System.Web.UI.HtmlControls.HtmlImage img2;
        protected global::System.Web.UI.WebControls.CheckBox cbDocData1;
        protected global::System.Web.UI.WebControls.CheckBox EntryOrder;
    }
}
