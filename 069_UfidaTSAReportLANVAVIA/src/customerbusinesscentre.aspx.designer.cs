// The controls of site/SA/CharacterCentre/CustomerBusinessCentre.aspx that the page hands to its view (the designer file that ASP.NET
// would generate from the view).
namespace Ufida.T.SA.Report.LANVAVIA
{
    public partial class SA_CharacterCentre_CustomerBusinessCentre
    {
        protected global::Ufida.T.EAP.WebControls.Grid.TongGrid grid;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl searchContainer;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl SimpleSearchControl1;
        protected global::System.Web.UI.HtmlControls.HtmlInputButton btnSearch;
        protected global::System.Web.UI.HtmlControls.HtmlInputButton btnFilterSet;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl gridBottom;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl gridHeader;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden selectId;
        protected global::System.Web.UI.HtmlControls.HtmlInputHidden selectRowId;
    }
}
