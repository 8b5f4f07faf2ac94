// The controls of site/SM/FC/FcWizardStep4.aspx that the step hands to the wizard (the designer file that ASP.NET would generate from the view).
namespace Ufida.T.SM.FC
{
    public partial class FcWizardStep4
    {
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl gridContainer;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl docTypeSpan;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl DropDownGrid1;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl DocType;
        protected global::System.Web.UI.HtmlControls.HtmlImage img1;
        protected global::System.Web.UI.WebControls.CheckBox cbDocData2;
        protected global::System.Web.UI.WebControls.CheckBox EntryOrder;
    }
}
